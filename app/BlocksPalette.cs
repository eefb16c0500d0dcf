// The host's blocks palette; stands in for the host program's blocks palette plug-in; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.BitmapApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonListView;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ContentManagement;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Palette of the active document's blocks: a navigation list of its pages (the drawing's
	/// blocks, then one page for each block search filter), the commands of the page shown and
	/// the page's list of blocks. A new filter's page is shown when the search dialog asks the
	/// content palette to show it. When the document's contents are replaced (new, open) the
	/// palette shows the blocks and filters of the replacing contents.
	/// </summary>
	public class BlocksPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.BlocksPalette";
		public const string NavigationListActionID = "Action.Programming.ToggleBlockNavigationList";

		private static bool msNavigationListShown = true;

		private readonly ListBox mNavigation;
		private readonly FlowLayoutPanel mCommands;
		private readonly Panel mContent;
		private readonly BlocksContentUI mDrawingPage;
		private readonly List<BlocksContentUI> mFilterPages = new List<BlocksContentUI>();
		private BlocksContentUI mActivePage;
		private Document mDocument;
		private SearchFilterManager mManager;

		public BlocksPalette()
			: base(AutoLayoutPanelStyle.Column)
		{
			Text = "Blocks";
			MinimumWidth = 240;
			MinimumHeight = 160;
			Panel body = new Panel();
			mContent = new Panel();
			mContent.Dock = DockStyle.Fill;
			mNavigation = new ListBox();
			mNavigation.Dock = DockStyle.Left;
			mNavigation.Width = 90;
			mNavigation.IntegralHeight = false;
			mNavigation.DisplayMember = "UIName";
			mNavigation.Visible = msNavigationListShown;
			mNavigation.SelectedIndexChanged += delegate { Activate(mNavigation.SelectedItem as BlocksContentUI); };
			mCommands = new FlowLayoutPanel();
			mCommands.Dock = DockStyle.Top;
			mCommands.Height = 30;
			// Docked in reverse order of adding: the commands along the top, the list at the left.
			body.Controls.Add(mContent);
			body.Controls.Add(mNavigation);
			body.Controls.Add(mCommands);
			AddControlLeftRightTopBottom(body);

			mDrawingPage = new BlocksContentUI(ContentPalettePageID.SavedBlocks, "Drawing");
			UIEventsManager.AddHandler("LANDEFEN.UIEvents.ContentPalette.SetActivePage", new EventHandler<SetActivePageEventArgs>(SetActivePage));
			UIEventsManager.AddHandler(BlocksContentUI.ChangeViewOptionsID, new EventHandler<ViewOptionsChangedEventArgs>(ViewOptionsChanged));
			Core.UIContextManager.UIContextChangedEvent += UIContextChanged;
			Link();
		}

		/// <summary>True while the palette shows its navigation list.</summary>
		public static bool NavigationListShown
		{
			get { return msNavigationListShown; }
		}

		[ActionDesc(ID = NavigationListActionID, UIName = "Block Navigation List", Description = "Shows or hides the navigation list of the blocks palette",
			CategoryID = "Category.Actions.Programming")]
		private static void ToggleBlockNavigationList(bool show)
		{
			msNavigationListShown = show;
			BlocksPalette palette = App.GetPalette(ActionID) as BlocksPalette;
			if (palette != null)
			{
				palette.mNavigation.Visible = show;
			}
		}

		/// <summary>Places the block at the page's centre on the layer new objects go on, as one undo step.</summary>
		internal static void Place(BlockDefinition block)
		{
			Core.UndoManager.Begin();
			Layer layer = ObjectCreationManager.GetObjectCreationLayer();
			BlockRef reference = new BlockRef(block);
			reference.Name = block.Name;
			Figure figure = Document.FindFigure(layer);
			if (figure != null)
			{
				Matrix3 transform = new Matrix3();
				transform.Translation = (Point3.Zero * figure.ViewTransform.FigureToPage.Inverse()).AsVector3;
				reference.SetActualTransform(transform, false);
			}
			layer.AddItem(reference);
			Core.UndoManager.Accept("Place " + block.Name);
			App.DisplayManager.RequestRedrawViews(LANDEFEN.Display.ADisplayManager.RedrawModeType.Invalidate);
		}

		/// <summary>The block's entities drawn to fit a square of the size.</summary>
		internal static Image Thumbnail(BlockDefinition block, int size)
		{
			using (IBitmapRenderer renderer = ((IBitmapRender)Core.GetService(typeof(IBitmapRender))).CreateRenderer(App.DisplayManager))
			{
				return renderer.RenderSwatch(TimeValue.Zero, Core.Scene.Document, block.Nodes, null, 1, new Size(size, size), new Size(4, 4), Color.White, true);
			}
		}

		private void Link()
		{
			if (mDocument != null)
			{
				mDocument.BlocksChanged -= BlocksChanged;
				mManager.SearchFilterListChanged -= FiltersChanged;
			}
			mDocument = Core.ActiveUIContext.Document;
			mDocument.BlocksChanged += BlocksChanged;
			mManager = SearchFilterManager.GetBlockSearchFilterManager(mDocument);
			mManager.SearchFilterListChanged += FiltersChanged;
			mDrawingPage.Show(mDocument.Blocks);
			FillPages();
			Activate(mDrawingPage);
		}

		private void UIContextChanged(object source, UIContextChangedEventArgs args)
		{
			if (args.Reason == UIContextChangedReason.Created && Core.ActiveUIContext.Document != null)
			{
				Link();
			}
		}

		private void BlocksChanged(object sender, BlocksChangedEventArgs args)
		{
			mDrawingPage.Show(mDocument.Blocks);
			// A changed block that a filter still finds stays in its results unchanged: its page shows it anew.
			foreach (BlocksContentUI page in mFilterPages)
			{
				page.Show(page.Filter.Data);
			}
		}

		private void FiltersChanged(object sender, BindingListChangedEventArgs<SearchFilter> args)
		{
			FillPages();
		}

		/// <summary>One page per filter of the manager (a filter keeps its page); the drawing's page first.</summary>
		private void FillPages()
		{
			List<BlocksContentUI> pages = new List<BlocksContentUI>();
			foreach (SearchFilter filter in mManager)
			{
				BlocksContentUI page = mFilterPages.Find(p => p.Filter == filter);
				pages.Add(page ?? new BlocksContentUI((BlockSearchFilter)filter));
			}
			BlocksContentUI active = mActivePage;
			if (active != mDrawingPage && !pages.Contains(active))
			{
				Activate(mDrawingPage);
			}
			foreach (BlocksContentUI page in mFilterPages)
			{
				if (!pages.Contains(page))
				{
					page.Dispose();
				}
			}
			mFilterPages.Clear();
			mFilterPages.AddRange(pages);
			mNavigation.Items.Clear();
			mNavigation.Items.Add(mDrawingPage);
			mNavigation.Items.AddRange(mFilterPages.ToArray());
			mNavigation.SelectedItem = mActivePage;
		}

		/// <summary>Shows the page: its list of blocks and its commands.</summary>
		private void Activate(BlocksContentUI page)
		{
			if (page == null || page == mActivePage)
			{
				return;
			}
			if (mActivePage != null)
			{
				mActivePage.IsActive = false;
			}
			mActivePage = page;
			page.IsActive = true;
			mContent.Controls.Clear();
			page.ContentUI.Dock = DockStyle.Fill;
			mContent.Controls.Add(page.ContentUI);
			mCommands.Controls.Clear();
			mCommands.Controls.AddRange(page.Commands);
			mNavigation.SelectedItem = page;
		}

		/// <summary>Shows the page the event names (the newest of pages of one name).</summary>
		private void SetActivePage(object sender, SetActivePageEventArgs args)
		{
			BlocksContentUI found = null;
			foreach (BlocksContentUI page in mNavigation.Items)
			{
				if (page.PageID == args.PageID)
				{
					found = page;
				}
			}
			Activate(found);
		}

		/// <summary>Every page takes the view options a page's menu changed; that page stores them as the default.</summary>
		private void ViewOptionsChanged(object sender, ViewOptionsChangedEventArgs args)
		{
			foreach (BlocksContentUI page in mNavigation.Items)
			{
				page.SetViewOptions(args.CurrentOptions, page == sender);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UIEventsManager.RemoveHandler("LANDEFEN.UIEvents.ContentPalette.SetActivePage", new EventHandler<SetActivePageEventArgs>(SetActivePage));
				UIEventsManager.RemoveHandler(BlocksContentUI.ChangeViewOptionsID, new EventHandler<ViewOptionsChangedEventArgs>(ViewOptionsChanged));
				Core.UIContextManager.UIContextChangedEvent -= UIContextChanged;
				mDocument.BlocksChanged -= BlocksChanged;
				mManager.SearchFilterListChanged -= FiltersChanged;
				mDrawingPage.Dispose();
				foreach (BlocksContentUI page in mFilterPages)
				{
					page.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// A page of the blocks palette: the drawing's blocks, or those a block search filter finds,
	/// in a list view shown with the palette's view options (view mode and thumbnail size, chosen
	/// from the list's menu and kept as the default). Its commands place the chosen block and
	/// open the block search dialog.
	/// </summary>
	public class BlocksContentUI : AContentUI
	{
		public const string ChangeViewOptionsID = "LANDEFEN.UIEvents.BlocksPalette.ChangeViewOptions";

		private readonly string mPageID;
		private readonly string mUIName;
		private readonly BlockSearchFilter mFilter;
		private readonly CaltetroListView mList = new CaltetroListView();
		private readonly CommonToolBarButton[] mCommands;
		private IEnumerable<IBlockMetadata> mBlocks;
		private ViewOptions2 mViewOptions;

		public BlocksContentUI(string pageID, string uiName)
		{
			mPageID = pageID;
			mUIName = uiName;
			mList.BackColor = Color.White;
			mList.ItemDoubleClicked += delegate { PlaceSelected(); };
			mCommands = new CommonToolBarButton[] { Command("Place", delegate { PlaceSelected(); }), Command("Search...", delegate { Search(); }) };
			Initialize();
		}

		/// <summary>The page of what the filter finds.</summary>
		public BlocksContentUI(BlockSearchFilter filter)
			: this(ContentPalettePageID.GetBlockSearchFilterPageID(filter.Name), filter.Name)
		{
			mFilter = filter;
			mFilter.Data.MetaDataCollectionChanged += DataChanged;
			Show(mFilter.Data);
		}

		private static CommonToolBarButton Command(string text, EventHandler click)
		{
			CommonToolBarButton button = new CommonToolBarButton();
			button.Text = text;
			button.Size = new Size(70, 24);
			button.Click += click;
			return button;
		}

		/// <summary>The filter of the page, or null for the drawing's page.</summary>
		public BlockSearchFilter Filter
		{
			get { return mFilter; }
		}

		public override Control ContentUI
		{
			get { return mList; }
		}

		public override string PageID
		{
			get { return mPageID; }
		}

		public override string UIName
		{
			get { return mUIName; }
		}

		public override CommonToolBarButton[] Commands
		{
			get { return mCommands; }
		}

		public override ViewOptions2 ViewOptions
		{
			get { return mViewOptions; }
			set { mViewOptions = value; }
		}

		protected override string ChangeViewOptionsEventID
		{
			get { return ChangeViewOptionsID; }
		}

		/// <summary>The view options stored as the default (or the first ones).</summary>
		public override void Initialize()
		{
			ViewOptions2 options = InitViewOptions();
			ViewOptionsDefaults2.LoadDefaults(GetType(), options);
			SetViewOptions(options, false);
		}

		public override void SetViewOptions(ViewOptions2 viewOptions, bool shouldPersist)
		{
			mViewOptions = viewOptions;
			SetListView(mList, viewOptions);
			if (shouldPersist)
			{
				ViewOptionsDefaults2.SaveDefaults(GetType(), viewOptions);
			}
			UpdateContextMenu();
		}

		/// <summary>Place, the view modes, the thumbnail sizes and the navigation list switch.</summary>
		public override void UpdateContextMenu()
		{
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Add(new V12MenuItem("Place", delegate { PlaceSelected(); }));
			menu.MenuItems.Add(new V12MenuItem("-"));
			mModeDic = new Dictionary<MenuItem, int>();
			for (int i = 0; i < mViewOptions.ViewModeDescs.Count; i++)
			{
				V12MenuItem mode = new V12MenuItem(mViewOptions.ViewModeDescs[i].UIName, ViewModeChanged);
				mode.Tag = mViewOptions.ViewModeDescs[i];
				mode.Checked = i == mViewOptions.ViewModeDescSelectedIndex;
				mModeDic.Add(mode, i);
				menu.MenuItems.Add(mode);
			}
			menu.MenuItems.Add(CreateThumnailSizeMenuItem());
			menu.MenuItems.Add(new V12MenuItem("-"));
			V12MenuItem navigation = new V12MenuItem("Navigation List", delegate
			{
				Core.ActionManager[BlocksPalette.NavigationListActionID].Invoke(null, !BlocksPalette.NavigationListShown);
			});
			menu.MenuItems.Add(navigation);
			menu.Popup += delegate { navigation.Checked = BlocksPalette.NavigationListShown; };
			mList.ContextMenu = menu;
		}

		/// <summary>Lists the blocks (and lists them again as they change).</summary>
		internal void Show(IEnumerable<IBlockMetadata> blocks)
		{
			mBlocks = blocks;
			mList.Items.Clear();
			foreach (IBlockMetadata data in mBlocks)
			{
				mList.Items.Add(new BlockItem(mList, (BlockDefinition)data));
			}
		}

		private void DataChanged(object sender, BindingListChangedEventArgs<IBlockMetadata> args)
		{
			Show(mBlocks);
		}

		/// <summary>Places the first chosen block.</summary>
		private void PlaceSelected()
		{
			foreach (ICommonListViewItem item in mList.SelectedItems)
			{
				BlocksPalette.Place(((BlockItem)item).Block);
				return;
			}
		}

		private void Search()
		{
			using (BlockSearchFilterDialog dialog = new BlockSearchFilterDialog())
			{
				dialog.ShowDialog(App.TopLevelForm);
			}
		}

		public override void Dispose()
		{
			if (mFilter != null)
			{
				mFilter.Data.MetaDataCollectionChanged -= DataChanged;
			}
			foreach (CommonToolBarButton command in mCommands)
			{
				command.Dispose();
			}
			mList.Dispose();
			base.Dispose();
		}

		/// <summary>A block, shown by its name and thumbnail, with its description as the tip.</summary>
		private class BlockItem : AContentItem
		{
			public readonly BlockDefinition Block;
			private Image mImage;

			public BlockItem(CommonListView parent, BlockDefinition block)
				: base(parent)
			{
				Block = block;
				ItemName = block.Name;
				ToolTipText = block.Description ?? block.Name;
			}

			public override Image ItemImage
			{
				get
				{
					if (mImage == null)
					{
						mImage = BlocksPalette.Thumbnail(Block, 100);
					}
					return mImage;
				}
				set { mImage = value; }
			}
		}
	}
}

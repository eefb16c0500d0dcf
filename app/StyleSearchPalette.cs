// The host's style search palette; stands in for the host program's styles palette plug-in; not part of the product.
using System;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ContentManagement;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Palette with the style search filters of the active document: a list of the filters, the
	/// styles the chosen one finds, and a button that makes a new filter with the UI's search
	/// dialog. A new filter becomes the chosen one when the dialog asks the content palette to
	/// show its page. When the document's contents are replaced (new, open) the palette shows
	/// the filters of the replacing contents.
	/// </summary>
	public class StyleSearchPalette : PaletteContentBase
	{
		public const string ActionID = "Action.Palettes.StyleSearch";

		private readonly ComboBox mFilters;
		private readonly ListBox mResults;
		private SearchFilterManager mManager;
		private StyleSearchFilter mShown;

		public StyleSearchPalette()
			: base(AutoLayoutPanelStyle.Column)
		{
			Text = "Style Search";
			MinimumWidth = 200;
			MinimumHeight = 120;
			Button search = new Button();
			search.Text = "Search Styles...";
			search.Click += delegate
			{
				using (StyleSearchFilterDialog dialog = new StyleSearchFilterDialog())
				{
					dialog.ShowDialog(App.TopLevelForm);
				}
			};
			AddControlLeftRightTop(search, search.Height);
			mFilters = new ComboBox();
			mFilters.DropDownStyle = ComboBoxStyle.DropDownList;
			mFilters.DisplayMember = "Name";
			mFilters.SelectedIndexChanged += delegate { Show(mFilters.SelectedItem as StyleSearchFilter); };
			AddControlLeftRightTop(mFilters, mFilters.Height);
			mResults = new ListBox();
			AddControlLeftRightTop(mResults, 120);

			UIEventsManager.AddHandler("LANDEFEN.UIEvents.ContentPalette.SetActivePage", new EventHandler<SetActivePageEventArgs>(SetActivePage));
			Core.UIContextManager.UIContextChangedEvent += UIContextChanged;
			Link();
		}

		private void Link()
		{
			if (mManager != null)
			{
				mManager.SearchFilterListChanged -= FiltersChanged;
			}
			mManager = SearchFilterManager.GetStyleSearchFilterManager(Core.ActiveUIContext.Document);
			mManager.SearchFilterListChanged += FiltersChanged;
			Show(null);
			FillFilters();
		}

		private void UIContextChanged(object source, UIContextChangedEventArgs args)
		{
			if (args.Reason == UIContextChangedReason.Created && Core.ActiveUIContext.Document != null)
			{
				Link();
			}
		}

		private void FiltersChanged(object sender, BindingListChangedEventArgs<SearchFilter> args)
		{
			FillFilters();
		}

		private void FillFilters()
		{
			object chosen = mFilters.SelectedItem;
			mFilters.Items.Clear();
			foreach (SearchFilter filter in mManager)
			{
				mFilters.Items.Add(filter);
			}
			mFilters.SelectedItem = chosen;
		}

		/// <summary>Chooses the filter whose page the event names.</summary>
		private void SetActivePage(object sender, SetActivePageEventArgs args)
		{
			foreach (SearchFilter filter in mManager)
			{
				if (ContentPalettePageID.GetStyleSearchFilterPageID(filter.Name) == args.PageID)
				{
					mFilters.SelectedItem = filter;
				}
			}
		}

		/// <summary>Lists what the filter finds, and follows its changes.</summary>
		private void Show(StyleSearchFilter filter)
		{
			if (mShown != null)
			{
				mShown.Data.MetaDataCollectionChanged -= ResultsChanged;
			}
			mShown = filter;
			if (mShown != null)
			{
				mShown.Data.MetaDataCollectionChanged += ResultsChanged;
			}
			FillResults();
		}

		private void ResultsChanged(object sender, BindingListChangedEventArgs<IStyleMetadata> args)
		{
			FillResults();
		}

		private void FillResults()
		{
			mResults.Items.Clear();
			if (mShown != null)
			{
				foreach (IStyleMetadata data in mShown.Data)
				{
					mResults.Items.Add(((IAppearanceStyle)data).Name);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UIEventsManager.RemoveHandler("LANDEFEN.UIEvents.ContentPalette.SetActivePage", new EventHandler<SetActivePageEventArgs>(SetActivePage));
				Core.UIContextManager.UIContextChangedEvent -= UIContextChanged;
				mManager.SearchFilterListChanged -= FiltersChanged;
				Show(null);
			}
			base.Dispose(disposing);
		}
	}
}

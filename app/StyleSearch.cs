// The host's style search filters; stand in for the host program's styles palette plug-in; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ContentManagement;
using LANDEFEN.UI.UILib.ContentManagement.FilterPredicate;

namespace LANDEFEN.Host
{
	/// <summary>Includes the styles whose name contains a text, ignoring case; the text may hold the wildcards of the UI's name match (commas are plain characters).</summary>
	public class StyleNamePredicate : AStyleFilterPredicate
	{
		private string mText;

		/// <summary>For reading a saved predicate.</summary>
		public StyleNamePredicate()
		{
		}

		public StyleNamePredicate(string text)
		{
			mText = text;
		}

		protected override bool IncludeStyle(IStyleMetadata data)
		{
			IAppearanceStyle style = data as IAppearanceStyle;
			return style != null && NameMatcher.IsMatch(style.Name, "*" + mText + "*", true, true);
		}

		public override bool Equals(AStyleFilterPredicate data)
		{
			return base.Equals(data) && ((StyleNamePredicate)data).mText == mText;
		}

		protected override void LoadFilterPredicate(IOProvider info)
		{
			mText = info.GetString("Text");
		}

		protected override void SaveFilterPredicate(IOProvider info)
		{
			info.AddString("Text", mText);
		}
	}

	/// <summary>The "name contains" choice of the style search dialog.</summary>
	public class StyleNameFilterCreator : ASearchFilterCreator
	{
		public static readonly StyleNameFilterCreatorDesc msCD = new StyleNameFilterCreatorDesc();
		private static readonly StyleNameFilterCreator msCreator = new StyleNameFilterCreator();

		private Panel mOptions;
		private TextBox mText;

		public static void ClassInit(Type thisType)
		{
			NewSearchFilterDialog.RegisterCategory(thisType);
		}

		public override string Category
		{
			get { return SearchFilterCreatorCategory.Styles.ToString(); }
		}

		public override Image Image
		{
			get { return new LANDEFEN.UI.CustomControls.V12Icon(Tools.ToolIcons.File, Tools.ToolIcons.TextIndex, Tools.ToolIcons.Size, Tools.ToolIcons.Size).Bitmap; }
		}

		public override int UIPriority
		{
			get { return 0; }
		}

		public override string Name
		{
			get { return "Name contains"; }
		}

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}

		/// <summary>The text the style names must contain (the dialog disposes it when it closes).</summary>
		public override Control GetOptionUI()
		{
			if (mOptions == null || mOptions.IsDisposed)
			{
				mOptions = new Panel();
				mOptions.Size = new Size(240, 28);
				mText = new TextBox();
				mText.Location = new Point(4, 2);
				mText.Width = 232;
				mOptions.Controls.Add(mText);
			}
			return mOptions;
		}

		public override SearchFilter CreateFilter()
		{
			return new StyleSearchFilter(new StyleNamePredicate(mText.Text), "Name contains " + mText.Text);
		}

		public class StyleNameFilterCreatorDesc : ASearchFilterCreatorDesc
		{
			public StyleNameFilterCreatorDesc()
			{
				Name = "Style Name Search";
			}

			public override ASearchFilterCreator SearchFilterCreator
			{
				get { return msCreator; }
			}
		}
	}

	/// <summary>
	/// Fills the style search filters of the active document with the document's styles (block
	/// styles only for filters that include them) and keeps them current as styles are added,
	/// removed or changed.
	/// </summary>
	public class StyleSearchDataSource : ASearchFilterDataSource
	{
		private static StyleSearchDataSource msSource;
		private IAppearanceStyleCollection mStyles;
		private SearchFilterManager mManager;

		public static void ClassInit(Type thisType)
		{
			msSource = new StyleSearchDataSource();
		}

		public override void FillSearchFilters(IEnumerable<SearchFilter> filters)
		{
			foreach (SearchFilter filter in filters)
			{
				StyleSearchFilter styleFilter = filter as StyleSearchFilter;
				if (styleFilter == null)
				{
					continue;
				}
				styleFilter.Data.Clear();
				foreach (IAppearanceStyle style in mStyles)
				{
					IStyleMetadata data = style as IStyleMetadata;
					if (data != null && (styleFilter.IncludeBlockStyles || data.StyleBlock == null) && styleFilter.IncludeObject(data))
					{
						styleFilter.Data.Add(data);
					}
				}
			}
		}

		protected override SearchFilterManager GetTargetSearchFilterManager(Document doc)
		{
			return SearchFilterManager.GetStyleSearchFilterManager(doc);
		}

		protected override void LinkDocument(Document doc)
		{
			if (mStyles != null)
			{
				mStyles.Changed -= StylesChanged;
			}
			mStyles = StyleManager.MakeCollection(doc, AppearanceStyleCollectionIDs.DocumentStyles);
			mStyles.Changed += StylesChanged;
			mManager = GetTargetSearchFilterManager(doc);
			base.LinkDocument(doc);
		}

		private void StylesChanged(object sender, AppearanceCollectionChangeEventArgs args)
		{
			DataSourceChangeType type;
			switch (args.Type)
			{
				case AppearanceCollectionChangeEventArgs.ChangeType.AddReason:
					type = DataSourceChangeType.Added;
					break;
				case AppearanceCollectionChangeEventArgs.ChangeType.RemoveReason:
					type = DataSourceChangeType.Removed;
					break;
				case AppearanceCollectionChangeEventArgs.ChangeType.Changed:
					type = DataSourceChangeType.Changed;
					break;
				default:
					return;
			}
			List<IStyleMetadata> styles = new List<IStyleMetadata>();
			foreach (StyleAndObjects item in args.StylesAndObjects)
			{
				if (item.Style is IStyleMetadata)
				{
					styles.Add((IStyleMetadata)item.Style);
				}
			}
			mManager.NotifyChanges(new StyleDataSourceChangeNotification(type, styles));
		}
	}
}

// The host's block search filters; stand in for the host program's blocks palette plug-in; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ContentManagement;
using LANDEFEN.UI.UILib.ContentManagement.FilterPredicate;

namespace LANDEFEN.Host
{
	/// <summary>Includes the blocks whose name contains a text, ignoring case; the text may hold the wildcards of the UI's name match (commas are plain characters).</summary>
	public class BlockNamePredicate : ABlockFilterPredicate
	{
		private string mText;

		/// <summary>For reading a saved predicate.</summary>
		public BlockNamePredicate()
		{
		}

		public BlockNamePredicate(string text)
		{
			mText = text;
		}

		protected override bool IncludeBlock(IBlockMetadata data)
		{
			return data.Name != null && NameMatcher.IsMatch(data.Name, "*" + mText + "*", true, true);
		}

		public override bool Equals(ABlockFilterPredicate data)
		{
			return base.Equals(data) && ((BlockNamePredicate)data).mText == mText;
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

	/// <summary>
	/// The "name contains" choice of the block search dialog: the words typed, all of them (And),
	/// any of them (Or) or none of them (Not of Or). The dialog makes no filter while no word is
	/// typed.
	/// </summary>
	public class BlockNameFilterCreator : ASearchFilterCreator
	{
		public static readonly BlockNameFilterCreatorDesc msCD = new BlockNameFilterCreatorDesc();
		private static readonly BlockNameFilterCreator msCreator = new BlockNameFilterCreator();
		private static readonly string[] msMatches = { "All of the words", "Any of the words", "None of the words" };

		private Panel mOptions;
		private TextBox mText;
		private ComboBox mMatch;

		public static void ClassInit(Type thisType)
		{
			NewSearchFilterDialog.RegisterCategory(thisType);
		}

		public override string Category
		{
			get { return SearchFilterCreatorCategory.Blockes.ToString(); }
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

		/// <summary>The words and how they combine (the dialog disposes it when it closes).</summary>
		public override Control GetOptionUI()
		{
			if (mOptions == null || mOptions.IsDisposed)
			{
				mOptions = new Panel();
				mOptions.Size = new Size(240, 56);
				mText = new TextBox();
				mText.Location = new Point(4, 2);
				mText.Width = 232;
				mText.Validating += delegate(object sender, System.ComponentModel.CancelEventArgs e)
				{
					e.Cancel = Words().Length == 0;
				};
				mMatch = new ComboBox();
				mMatch.DropDownStyle = ComboBoxStyle.DropDownList;
				mMatch.Location = new Point(4, 30);
				mMatch.Width = 232;
				mMatch.Items.AddRange(msMatches);
				mMatch.SelectedIndex = 0;
				mOptions.Controls.Add(mText);
				mOptions.Controls.Add(mMatch);
			}
			return mOptions;
		}

		private string[] Words()
		{
			return mText.Text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public override SearchFilter CreateFilter()
		{
			string[] words = Words();
			List<AFilterPredicate> predicates = new List<AFilterPredicate>();
			foreach (string word in words)
			{
				predicates.Add(new BlockNamePredicate(word));
			}
			switch (mMatch.SelectedIndex)
			{
				case 1:
					return new BlockSearchFilter(new Or(predicates), "Name contains " + string.Join(" or ", words));
				case 2:
					return new BlockSearchFilter(new Not(new Or(predicates)), "Name contains none of " + string.Join(", ", words));
				default:
					return new BlockSearchFilter(new And(predicates), "Name contains " + string.Join(" and ", words));
			}
		}

		public class BlockNameFilterCreatorDesc : ASearchFilterCreatorDesc
		{
			public BlockNameFilterCreatorDesc()
			{
				Name = "Block Name Search";
			}

			public override ASearchFilterCreator SearchFilterCreator
			{
				get { return msCreator; }
			}
		}
	}

	/// <summary>
	/// Fills the block search filters of the active document with the document's blocks and keeps
	/// them current as blocks come in by a merge, are renamed or are substituted.
	/// </summary>
	public class BlockSearchDataSource : ASearchFilterDataSource
	{
		private static BlockSearchDataSource msSource;
		private Document mDocument;
		private SearchFilterManager mManager;

		public static void ClassInit(Type thisType)
		{
			msSource = new BlockSearchDataSource();
		}

		public override void FillSearchFilters(IEnumerable<SearchFilter> filters)
		{
			foreach (SearchFilter filter in filters)
			{
				BlockSearchFilter blockFilter = filter as BlockSearchFilter;
				if (blockFilter == null)
				{
					continue;
				}
				blockFilter.Data.Clear();
				foreach (BlockDefinition block in mDocument.Blocks)
				{
					if (blockFilter.IncludeObject(block))
					{
						blockFilter.Data.Add(block);
					}
				}
			}
		}

		protected override SearchFilterManager GetTargetSearchFilterManager(Document doc)
		{
			return SearchFilterManager.GetBlockSearchFilterManager(doc);
		}

		protected override void LinkDocument(Document doc)
		{
			if (mDocument != null)
			{
				mDocument.BlocksChanged -= BlocksChanged;
			}
			mDocument = doc;
			mDocument.BlocksChanged += BlocksChanged;
			mManager = GetTargetSearchFilterManager(doc);
			base.LinkDocument(doc);
		}

		private void BlocksChanged(object sender, BlocksChangedEventArgs args)
		{
			DataSourceChangeType type = args.Type == BlocksChangedEventArgs.ChangeType.Added ? DataSourceChangeType.Added : DataSourceChangeType.Changed;
			mManager.NotifyChanges(new BlockDataSourceChangeNotification(type, new List<IBlockMetadata>(args.Blocks)));
		}
	}
}

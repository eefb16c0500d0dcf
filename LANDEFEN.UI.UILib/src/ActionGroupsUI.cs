using System;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Registers the action groups editor; Customize UI's "Action Groups" button opens it
	/// floating through the floater action.
	/// </summary>
	internal class ActionGroupsUIClassDesc : ACustomControlClassDesc
	{
		/// <summary>
		/// Shared instance returned by ClassDesc.
		/// </summary>
		public static ActionGroupsUIClassDesc msCD = new ActionGroupsUIClassDesc();

		#region Constructor

		public ActionGroupsUIClassDesc()
		{
			Name = StringTable.GetString("CUI_Action Groups");
			ActionCategoryID = "Category.Actions.UserInterface";
			ActionID = "Action.CustomControls.ActionGroupsUI";
			ActionDescription = StringTable.GetString("CUI_Action GroupsDesc");
			FixedWidth = false;
			FixedHeight = false;
			Dockable = true;
			Floatable = true;
			CreateFloaterAction = true;
			CreateSecondaryViewAction = false;
			// The floating window opens at this size rather than at the size of a view.
			FixedCreationWidth = true;
			FixedCreationHeight = true;
			Width = 640;
			Height = 420;
		}

		#endregion Constructor

		#region Overrided methods

		public override Control GetCustomControl()
		{
			return new ActionGroupsUI();
		}

		#endregion Overrided methods

		#region Inherited from ClassDesc class

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}

		#endregion Inherited from ClassDesc class
	}

	/// <summary>
	/// Editor of the action groups (the menus and toolbars): the groups, the items of the chosen
	/// group and the actions that can be added to it. Add puts the chosen action after the chosen
	/// item (or at the end), Delete takes the chosen item out; the menus are rebuilt after each
	/// change. Save Groups writes the groups to the standard action groups file.
	/// </summary>
	internal class ActionGroupsUI : UserControl
	{
		#region Members

		/// <summary>
		/// A list entry: an action (or group) ID shown by its UI name.
		/// </summary>
		private class Entry
		{
			public readonly string ID;
			private readonly string mText;

			public Entry(string id, string text)
			{
				ID = id;
				mText = text != null ? text : id;
			}

			public override string ToString()
			{
				return mText;
			}
		}

		private ListBox mGroupsList;
		private ListBox mItemsList;
		private ListBox mActionsList;
		private Button mAddButton;
		private Button mDeleteButton;
		private Button mSaveButton;

		#endregion Members

		#region Constructor

		public ActionGroupsUI()
		{
			InitializeComponent();

			for (int i = 0; i < ActionGroupManager.Count; i++)
			{
				ActionGroup group = ActionGroupManager.GetGroup(i);
				mGroupsList.Items.Add(new Entry(group.ActionID, group.UIName));
			}

			ICategoryProvider[] actions = Core.CategoryManager.GetCategorizedObjects("Category.Actions", typeof(AActionItem), true);
			Array.Sort(actions);
			foreach (AActionItem ai in actions)
			{
				// Actions without a UI name cannot be shown in a menu or toolbar.
				if (ai.UIName != null)
				{
					mActionsList.Items.Add(new Entry(ai.ID, ai.UIName));
				}
			}
		}

		private void InitializeComponent()
		{
			mGroupsList = new ListBox();
			mItemsList = new ListBox();
			mActionsList = new ListBox();
			mAddButton = new Button();
			mDeleteButton = new Button();
			mSaveButton = new Button();

			mGroupsList.Name = "mGroupsList";
			mGroupsList.SelectedIndexChanged += new EventHandler(GroupsListSelectedIndexChanged);
			mItemsList.Name = "mItemsList";
			mActionsList.Name = "mActionsList";

			mAddButton.Name = "mAddButton";
			mAddButton.Text = StringTable.GetString("CUI_Add");
			mAddButton.Click += new EventHandler(AddButtonClick);
			mDeleteButton.Name = "mDeleteButton";
			mDeleteButton.Text = StringTable.GetString("CUI_Delete");
			mDeleteButton.Click += new EventHandler(DeleteButtonClick);
			mSaveButton.Name = "mSaveButton";
			mSaveButton.Text = StringTable.GetString("CUI_Save Groups");
			mSaveButton.AutoSize = true;
			mSaveButton.Click += new EventHandler(SaveButtonClick);

			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.ColumnCount = 3;
			table.RowCount = 3;
			for (int i = 0; i < 3; i++)
			{
				table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
			}
			table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			table.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			table.Controls.Add(NewLabel("CUI_Action Groups"), 0, 0);
			table.Controls.Add(NewLabel("CUI_Group Items"), 1, 0);
			table.Controls.Add(NewLabel("CUI_Actions"), 2, 0);
			mGroupsList.Dock = DockStyle.Fill;
			mItemsList.Dock = DockStyle.Fill;
			mActionsList.Dock = DockStyle.Fill;
			table.Controls.Add(mGroupsList, 0, 1);
			table.Controls.Add(mItemsList, 1, 1);
			table.Controls.Add(mActionsList, 2, 1);
			table.Controls.Add(mSaveButton, 0, 2);
			table.Controls.Add(mDeleteButton, 1, 2);
			table.Controls.Add(mAddButton, 2, 2);

			Controls.Add(table);
		}

		private static Label NewLabel(string id)
		{
			Label label = new Label();
			label.Text = StringTable.GetString(id);
			label.AutoSize = true;
			return label;
		}

		#endregion Constructor

		#region Private methods

		private ActionGroup SelectedGroup
		{
			get
			{
				Entry entry = mGroupsList.SelectedItem as Entry;
				if (entry == null)
					return null;
				return ActionGroupManager.GroupFromAction(Core.ActionManager[entry.ID]);
			}
		}

		/// <summary>
		/// Lists the items of the chosen group and selects the one at index.
		/// </summary>
		private void FillItems(int index)
		{
			mItemsList.Items.Clear();
			ActionGroup group = SelectedGroup;
			if (group == null)
				return;

			foreach (string id in group)
			{
				AActionItem ai = Core.ActionManager[id];
				mItemsList.Items.Add(new Entry(id, ai != null ? ai.UIName : null));
			}
			if (index < mItemsList.Items.Count)
			{
				mItemsList.SelectedIndex = index;
			}
		}

		/// <summary>
		/// True when the group with groupID shows the action toID itself or through its submenus.
		/// A group is never added where it would end up inside itself, since its menu would then
		/// never finish building.
		/// </summary>
		private static bool Reaches(string groupID, string toID)
		{
			if (groupID == toID)
				return true;

			AActionItem ai = Core.ActionManager[groupID];
			ActionGroup group = ai != null ? ActionGroupManager.GroupFromAction(ai) : null;
			if (group == null)
				return false;

			foreach (string id in group)
			{
				if (Reaches(id, toID))
					return true;
			}
			return false;
		}

		private void GroupsListSelectedIndexChanged(object sender, EventArgs e)
		{
			FillItems(0);
		}

		private void AddButtonClick(object sender, EventArgs e)
		{
			ActionGroup group = SelectedGroup;
			Entry action = mActionsList.SelectedItem as Entry;
			if (group == null || action == null || Reaches(action.ID, group.ActionID))
				return;

			// After the chosen item, or at the end when none is chosen.
			int index = mItemsList.SelectedIndex + 1;
			if (index == 0)
			{
				index = group.Count;
			}
			group.Insert(index, action.ID);
			FillItems(index);
			App.UpdateMainMenu();
		}

		private void DeleteButtonClick(object sender, EventArgs e)
		{
			ActionGroup group = SelectedGroup;
			int index = mItemsList.SelectedIndex;
			if (group == null || index < 0)
				return;

			group.RemoveAt(index);
			FillItems(Math.Min(index, group.Count - 1));
			App.UpdateMainMenu();
		}

		private void SaveButtonClick(object sender, EventArgs e)
		{
			ActionGroupManager.SaveFile(ActionGroupManager.StandardActionGroupFile);
		}

		#endregion Private methods
	}
}

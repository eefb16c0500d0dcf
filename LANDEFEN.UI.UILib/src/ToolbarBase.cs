/*
 * Base class for toolbars that mirror an ActionGroup. Assigning ActionGroup rebuilds the controls
 * through the subclass's PopulateToolbar and subscribes to GroupChanged, so later group edits
 * rebuild the toolbar again. ButtonAdded and ButtonRemoved copy edits made on the toolbar back
 * into the group. They set mIgnoreChanges around the change so the resulting GroupChanged does not
 * trigger a rebuild. Control state is saved as the group's action ID and restored by invoking that
 * action to get the group.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	public abstract class ToolbarBase : AutoLayoutPanel, ISaveCustomControlState
	{
		#region Abstract methods

		protected abstract void PopulateToolbar();

		#endregion Abstract methods

		#region Constructors

		public ToolbarBase(AutoLayoutPanelStyle style) : base(style)
		{
		}

		#endregion Constructors

		protected override void OnParentChanged(System.EventArgs e)
		{
			if (Parent == null)
				return;

			AutoLayoutPanel panel = Parent as AutoLayoutPanel;
			if (panel == null)
				return;

			// A toolbar placed inside a ColumnToolbar turns scrolling back on for that parent.
			if (panel is ColumnToolbar)
				panel.Scrollable = true;
		}

		#region Properties

		public ActionGroup ActionGroup
		{
			get
			{
				return mActionGroup;
			}
			set
			{
				// The handler is detached from the previous group first, so a replaced group no
				// longer rebuilds this toolbar.
				if (mActionGroup != null)
					mActionGroup.GroupChanged -= new EventHandler(GroupChangedHandler);
				mActionGroup = value;
				if (mActionGroup != null)
				{
					if (Style == AutoLayoutPanelStyle.Column)
					{
						// Column toolbars start their content at 26 pixels, below the 20-pixel
						// header and its 2-pixel gap that ColumnToolbar paints.
						OffsetTop = kHeaderHeight + kHeaderRoom + 4;
						Scrollable = false;
					}
					PopulateToolbar();
					mActionGroup.GroupChanged += new EventHandler(GroupChangedHandler);
				}
			}
		}

		#endregion Properties

		protected override void Dispose(bool disposing)
		{
			if (disposing && mActionGroup != null)
				mActionGroup.GroupChanged -= new EventHandler(GroupChangedHandler);
			base.Dispose(disposing);
		}
		
		private void GroupChangedHandler(object sender, EventArgs args)
		{
			if (mIgnoreChanges)
				return;

			PopulateToolbar();
		}

		#region ISaveCustomControlState Members

		public IOSupport GetControlState()
		{
			if(mActionGroup == null)
				return null;
			return new StringContainer(mActionGroup.ActionID);
		}

		public void SetControlState(IOSupport state)
		{
			// The saved state must be a StringContainer holding an action ID. The action is
			// invoked, and its result is cast to ActionGroup and assigned, which also populates
			// the toolbar.
			AActionItem action = Core.ActionManager[((StringContainer)state).String];
				
			if (action != null)
				ActionGroup = (ActionGroup)action.Invoke(null, new object[0]);
            if (mActionGroup != null)
            {
                PopulateToolbar();
            }
		}

		#endregion

		#region Internal methods

		internal void ButtonAdded(Control cont, int index)
		{
			if (mActionGroup == null)
				return;

			if (cont is Separator)
			{
				// A separator is inserted without setting mIgnoreChanges, so its GroupChanged
				// event rebuilds the toolbar.
				mActionGroup.Insert(index, "Action.UI.Separator");
				return;
			}

			ActionItemButton button = cont as ActionItemButton;
			if (button == null || button.ActionItem == null)
				return;

			// Suppresses the rebuild that the insert's GroupChanged event would otherwise cause,
			// since the button is already on the toolbar.
			mIgnoreChanges = true;
			mActionGroup.Insert(index, button.ActionItem.ID);
			mIgnoreChanges = false;
		}

		internal void ButtonRemoved(int index)
		{
			if (mActionGroup == null)
				return;

			mIgnoreChanges = true;
			mActionGroup.RemoveAt(index);
			mIgnoreChanges = false;
		}

		#endregion Internal methods

		#region Fields

		internal const int kHeaderHeight = 20;
		internal const int kHeaderRoom = 2;

		internal const int kOffsetTop = 4;
		internal const int kOffsetLeft = 4;

		private ActionGroup mActionGroup;

		internal bool mIgnoreChanges = false;

		#endregion Fields
	}
}

/*
 * A user control that stacks the VisualMenuPanelItem controls from MenuItems, docked to the
 * bottom, at equal heights, and tracks one selected item. Only the first OnLoad adds the items to
 * Controls, so items put into MenuItems after that are not added by this class. Later layouts
 * resize the items only while Controls holds exactly as many controls as MenuItems. An item is
 * selected when the panel receives focus with nothing selected, and the selection is cleared on
 * every visibility change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace LANDEFEN.UI.CustomControls
{
	public class VisualMenuPanel : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Stays true until the first OnLoad copies MenuItems into Controls; OnLayout leaves sizes
        /// alone while it is true.
        /// </summary>
        private bool mNeedAddMenuItems;
        private List<VisualMenuPanelItem> mMenuItems;
        private VisualMenuPanelItem mSelectedItem;

        public VisualMenuPanel()
        {
            mMenuItems = new List<VisualMenuPanelItem>();
            InitializeComponent();
            mNeedAddMenuItems = true;
        }

        /// <summary>
        /// Content serialization lets the designer save the items themselves. The getter returns
        /// the live list, so edits go straight into it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<VisualMenuPanelItem> MenuItems
        {
            get { return mMenuItems; }
        }

        public VisualMenuPanelItem SelectedItem
        {
            get { return mSelectedItem; }
            set
            {
                // The previous item is deselected before the new one is stored. Setting null
                // clears both the selection and ActiveControl.
                if(mSelectedItem!=null)
                    mSelectedItem.Selected = false;
                mSelectedItem = value;
                this.ActiveControl = value;
                if (mSelectedItem != null)
                    mSelectedItem.Selected = true;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (mNeedAddMenuItems)
            {
                // Any existing child controls are removed, so only the menu items remain.
                Controls.Clear();

                for (int i = 0; i < mMenuItems.Count; i++)
                {
                    mMenuItems[i].Dock = DockStyle.Bottom;
                    Controls.Add(mMenuItems[i]);
                }
                mNeedAddMenuItems = false;
            }

            base.OnLoad(e);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {

            // Resizing happens only after the items were added and while the child count still
            // equals the item count.
            if (!mNeedAddMenuItems && Controls.Count == mMenuItems.Count)
                AdjustSize();

            base.OnLayout(e);
        }

        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);
            // Focus arriving with nothing selected selects the first item.
            if (Visible && SelectedItem == null)
            {
                SelectedItem = mMenuItems[0];
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Showing and hiding both clear the selection, so the next Select picks the first item
            // again.
            if (mSelectedItem != null)
            {
                SelectedItem = null;
            }
        }

        private void AdjustSize()
        {
            int count = Controls.Count;
            if (count == 0)
                return;

            // Integer division: a height of 100 with 3 items gives each item 33 pixels, leaving 1
            // pixel unfilled.
            int avgHeight = Height / count;
            int totalheight = 0;

            for (int i = 0; i < count; i++)
            {
                Controls[i].Height = avgHeight;
                totalheight += avgHeight;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    if (mMenuItems != null && mMenuItems.Count > 0)
                    {
                        // Items are taken from the end, so each index stays valid as RemoveAt
                        // shortens the list. Each item is removed from Controls and from the list
                        // before it is disposed.
                        for (int i = mMenuItems.Count - 1; i >= 0;i-- )
                        {
                            Controls.Remove(mMenuItems[i]);
                            VisualMenuPanelItem disposed = mMenuItems[i];
                            mMenuItems.RemoveAt(i);
                            disposed.Dispose();
                            disposed = null;
                        }
                    }
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisualMenuPanel));
            this.SuspendLayout();
            // 
            // VisualMenuPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "VisualMenuPanel";
            this.ResumeLayout(false);

		}
		#endregion
	}
}

/*
 * Hosts a tab strip, a CommonTabHeader docked to the top, above a panel that fills the rest of the
 * control, with a page collection built from both. Header clicks, drag-drops and the lazily built
 * Close, Move Left and Move Right menu items all change the selected index. OnSelectedIndexChanged
 * then shows only the selected page and raises SelectedIndexChanged, which the constructor also
 * wires to the header's own handler. Drag-drop and the move items remove and reinsert a page and
 * then select it. The layout-hint members forward to an AutoLayoutControl helper.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonTabControl
{
	/// <summary>
	/// Summary description for CommonTabControl.
	/// </summary>
	public class OldCommonTabControl : System.Windows.Forms.UserControl, LANDEFEN.UI.CustomControls.IAutoLayoutControl
	{
		/// <summary>
		/// Each menu item is created on the first read of its property and cached here, so it is
		/// built and wired to its handlers once.
		/// </summary>
		V12MenuItem		mVirtualCloseMenuItem;
		V12MenuItem		mVirtualMoveLeftMenuItem;
		V12MenuItem		mVirtualMoveRightMenuItem;
		
		CommonTabHeader mTabHeader;
		Panel			mPageContainer;
		CommonTabPageCollection mPagesCollection;
		/// <summary>
		/// Index of the shown page. The menu handlers sometimes write it directly to shift it
		/// without raising the event, so it can differ from what is on screen until
		/// OnSelectedIndexChanged runs.
		/// </summary>
		int				mSelectedIndex;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Only the getter is overridden: reading ContextMenu returns the header's menu, so a menu
        /// attached to the header is the one callers see.
        /// </summary>
        public override System.Windows.Forms.ContextMenu ContextMenu
        {
            get
            {
                return mTabHeader.ContextMenu;
            }
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The ItemSelected handler is detached only inside this branch. InitializeComponent
			// creates components, so it is non-null for any instance built through the
			// constructor.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
					mTabHeader.ItemSelected -= new CommonTabHeader.ItemSelectedEventHandler(OnItemSelected);
				}
			}
			base.Dispose( disposing );
		}
    
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// mTabHeader
			// 
			this.mTabHeader = new CommonTabHeader();

			this.mTabHeader.SuspendLayout();
			this.mPageContainer = new System.Windows.Forms.Panel();
			this.mPageContainer.SuspendLayout();
			this.SuspendLayout();


			// mTabHeader
			//        
			this.mTabHeader.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mTabHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.mTabHeader.Height = this.mTabHeader.PageHeaderHeight;
			// 
			// mPageContainer
			// 
			this.mPageContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mPageContainer.BorderStyle = System.Windows.Forms.BorderStyle.None;
			// 
			// CommonTabControl
			//        
			this.Controls.Add(this.mPageContainer);
			this.Controls.Add(this.mTabHeader);

			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.mTabHeader.ResumeLayout(true);
			this.mPageContainer.ResumeLayout(true);
			this.ResumeLayout(true);

		}
		#endregion
		/// <summary>
		/// Raised with the new index only after the selected page has been shown.
		/// </summary>
		public delegate void SelectedIndexChangedEventHandler(object sender, ItemSelectedEventArgs e);
		public event SelectedIndexChangedEventHandler SelectedIndexChanged;
		public event TabPageReorderedEventHandler TabPageReordered;

		protected virtual void OnTabPageReordered(int from, int to)
		{
			if(TabPageReordered != null)
				TabPageReordered(from, to);
		}


		public OldCommonTabControl()
		{
			InitializeComponent();

			mAutoLayoutControl = new AutoLayoutControl(this, 0, true);

			mPagesCollection = new CommonTabPageCollection(mPageContainer, mTabHeader);
			mTabHeader.ItemSelected += new CommonTabHeader.ItemSelectedEventHandler(OnItemSelected);
			
			mTabHeader.Drop += new  CommonTabHeader.DropEventHandler(OnDrop);

			// This subscription gives SelectedIndexChanged at least one handler unless it is
			// removed. OnSelectedIndexChanged needs a handler before it shows any page.
			SelectedIndexChanged +=new SelectedIndexChangedEventHandler(mTabHeader.OnSelectedIndexChanged);

			// Double-buffered user painting cuts flicker when the header, the panel and this
			// control are invalidated together on resize.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public int  SelectedIndex
		{
			get { return mSelectedIndex;}
			set 
			{ 
				// An index out of range resets to 0 without raising the event. Count itself fails
				// this check.
				if(value < 0 || value >= TabPages.Count) 
				{ 
					mSelectedIndex = 0; 
					return;
				}
				
				// Setting the current index again does nothing, so re-selecting the shown tab
				// neither re-shows pages nor raises the event.
				if(mSelectedIndex != value) 
				{ 
					mSelectedIndex = value; 
					OnSelectedIndexChanged();
			}

			}
		}

		public CommonTabPageCollection TabPages
        {
			get 
			{ 
				return mPagesCollection; 
			}
		}

		public CommonTabPage SelectedTab
		{
			get
			{
				return TabPages[mSelectedIndex];
			}

			set
			{
				// The index goes through the SelectedIndex setter, so any index outside 0..Count-1
				// falls back to 0 without raising the event.
				int index = TabPages.IndexOf(value);

				SelectedIndex = index;
			}
		}

		public Size TabHeaderSize
		{
			get
			{
				return mTabHeader.Size;
			}
		}

        public int ClickedTabPageIndex 
        {
            get
            {
                return mTabHeader.CurrentClickedPageIndex;
            }
        }
		public bool IsAllowReorder
		{
			get { return mTabHeader.IsAllowReorder; }
			set { mTabHeader.IsAllowReorder = value; }
		}

		void OnItemSelected(object sender, ItemSelectedEventArgs se)
		{
			int index = se.Index;
			
			SelectedIndex = index;
		}

		protected override void OnResize(EventArgs e)
		{
			// The header height is reapplied on every resize so it stays at PageHeaderHeight. Then
			// the panel, the header and this control are all repainted.
			mTabHeader.Height = mTabHeader.PageHeaderHeight;
			mPageContainer.Invalidate();
			mTabHeader.Invalidate();
			Invalidate();
			base.OnResize (e);
		}

		/// <summary>
		/// Hides every page except the one at index and shows that one. Does nothing when there are
		/// no pages.
		/// </summary>
		void ShowSelectedPage(int index)
		{
			if(mPagesCollection.Count > 0)
			{
				for(int i = 0; i < index; i++)
				{
					TabPages[i].Hide();
				}
				TabPages[index].Show();
				for(int i = index+1; i < TabPages.Count; i ++)
				{
					TabPages[i].Hide();
				}
			}
		}
		void OnDrop(DropEventArgs e)
		{
			int		startDragIndex = e.StartDragIndex;
			int		endDropIndex = e.EndDropIndex;
			
			// endDropIndex is an insertion slot: the page lands before the page at that slot, and
			// Count means after the last page. Dropping onto its own slot or the slot just after
			// it leaves the order unchanged, so only the selection moves.
			if(startDragIndex == endDropIndex|| startDragIndex == endDropIndex - 1)
			{
				SelectedIndex = startDragIndex; 
				return;
			}

			// A drag that starts or ends at slot 0 never reorders; it only selects the dragged
			// page, so the first page keeps its place.
			if(startDragIndex == 0 || endDropIndex == 0)
			{
				SelectedIndex = startDragIndex;
				return;
			}
			
			CommonTabPage page = TabPages[startDragIndex];

			// Moving left: removing the page does not shift the target slot, so the page goes
			// straight into endDropIndex. Example: with A B C D, dragging D (3) to slot 1 gives A
			// D B C, with 1 selected.
			if(startDragIndex >= endDropIndex)
			{
				TabPages.RemoveAt(startDragIndex);
				TabPages.Insert(endDropIndex, page);
				SelectedIndex = endDropIndex;
			}
			else
			{
				// Moving right: removing the page shifts later pages down by one, so the slot
				// becomes endDropIndex - 1, or an append when the slot is Count. Example: with A B
				// C D, dragging B (1) to slot 3 gives A C B D with 2 selected; dragging it to slot
				// 4 gives A C D B with 3 selected.
				if(endDropIndex == TabPages.Count)
				{
					TabPages.RemoveAt(startDragIndex);
					TabPages.Add(page);
					SelectedIndex = TabPages.Count - 1;
				}
				else
				{
					TabPages.RemoveAt(startDragIndex);
					TabPages.Insert(endDropIndex - 1, page);
					SelectedIndex = endDropIndex - 1;
				}
			}

			// The event reports the raw drag and drop slots, not the page's final index. The
			// no-move cases above return before it.
			OnTabPageReordered(startDragIndex,endDropIndex);
		}
		
		public virtual V12MenuItem CloseMenuItem
		{
			get
			{
				if(mVirtualCloseMenuItem == null)
				{
					mVirtualCloseMenuItem = new V12MenuItem();
					mVirtualCloseMenuItem.Text = StringTable.CloseTabPage;
					mVirtualCloseMenuItem.Click += new System.EventHandler(this.VirtualCloseMenuItemClick);
					mVirtualCloseMenuItem.Popup += new  System.EventHandler(this.VirtualCloseMenuItemPopup);
				}
				return mVirtualCloseMenuItem;
			}
		}

		public virtual V12MenuItem MoveLeftMenuItem
		{
			get
			{
				if(mVirtualMoveLeftMenuItem == null)
				{
					mVirtualMoveLeftMenuItem = new V12MenuItem();
					mVirtualMoveLeftMenuItem.Text = StringTable.MoveTabPageLeft;
					mVirtualMoveLeftMenuItem.Click += new System.EventHandler(this.VirtualMoveLeftMenuItemClick);
					mVirtualMoveLeftMenuItem.Popup += new  System.EventHandler(this.VirtualMoveLeftMenuItemPopup);
				}
				return mVirtualMoveLeftMenuItem;
			}
		}

		public virtual V12MenuItem MoveRightMenuItem
		{
			get
			{
				if(mVirtualMoveRightMenuItem == null)
				{
					mVirtualMoveRightMenuItem = new V12MenuItem();
					mVirtualMoveRightMenuItem.Text = StringTable.MoveTabPageRight;
					mVirtualMoveRightMenuItem.Click += new System.EventHandler(this.VirtualMoveRightMenuItemClick);
					mVirtualMoveRightMenuItem.Popup += new  System.EventHandler(this.VirtualMoveRightMenuItemPopup);
				}
				return mVirtualMoveRightMenuItem;
			}
		}

		void VirtualCloseMenuItemPopup(object sender, EventArgs e)
		{
		}

		void VirtualCloseMenuItemClick(object sender, EventArgs e)
		{
		
                // The clicked tab is closed, not necessarily the selected one. When it is the
                // selected tab, selection first steps back one; from 0 that would be -1, which the
                // setter turns into 0 without an event. Example: with four tabs and tab 2 selected
                // and closed, selection becomes 1 and then tab 2 is removed.
                int tabIndex = mTabHeader.CurrentClickedPageIndex;
				if(mSelectedIndex == tabIndex)
				{
					SelectedIndex -= 1;
					SelectedIndex = (mSelectedIndex > 0 )? mSelectedIndex  : 0;
				}

				// Closing a tab left of the selection shifts the selected page down by one, so the
				// index is decremented directly, without an event, to keep the same page selected.
				// Example: with tab 2 selected and tab 0 closed, the index becomes 1, which is the
				// old tab 2.
				if(tabIndex < mSelectedIndex)
					mSelectedIndex--;
				TabPages.RemoveAt(tabIndex);
				// Raised after the removal so the page now at the index is shown, even when the
				// index value did not change.
				OnSelectedIndexChanged();
		}

		void VirtualMoveLeftMenuItemClick(object sender, EventArgs e)
		{
		
                // The first tab cannot move left. Any other page swaps places with its left
                // neighbour and becomes the selected page.
                int tabIndex = mTabHeader.CurrentClickedPageIndex;
				if(tabIndex == 0)
					return;
				
				CommonTabPage page = mPagesCollection[tabIndex];
				mPagesCollection.RemoveAt(tabIndex);
				tabIndex--;
				if(tabIndex < 0)
					tabIndex = 0;
				mPagesCollection.Insert(tabIndex, page);

				mSelectedIndex = tabIndex;
				OnSelectedIndexChanged();
			

		}
		void VirtualMoveLeftMenuItemPopup(object sender, EventArgs e)
		{
		}

		void VirtualMoveRightMenuItemClick(object sender, EventArgs e)
		{
		
                // The last tab cannot move right. Any other page swaps places with its right
                // neighbour and becomes the selected page.
                int tabIndex = mTabHeader.CurrentClickedPageIndex;
				if(tabIndex == mPagesCollection.Count-1)
					return;
				
				CommonTabPage page = mPagesCollection[tabIndex];
				mPagesCollection.RemoveAt(tabIndex);
				tabIndex++;
				mPagesCollection.Insert(tabIndex, page);

				mSelectedIndex = tabIndex;
				OnSelectedIndexChanged();
			
		}
		void VirtualMoveRightMenuItemPopup(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The page is shown only when there is a subscriber, which the constructor's header
		/// subscription normally provides.
		/// </summary>
		void OnSelectedIndexChanged()
		{
			if(SelectedIndexChanged != null)
			{
				ShowSelectedPage(mSelectedIndex);
				ItemSelectedEventArgs ev = new ItemSelectedEventArgs();
				ev.Index = mSelectedIndex;
				SelectedIndexChanged(this,ev);
			}
		}
		#region AutoLayoutControl Code
		/// <summary>
		/// Helper that owns the layout-hint state; every member below forwards to it. The
		/// constructor creates it right after InitializeComponent.
		/// </summary>
		AutoLayoutControl	mAutoLayoutControl;

		public bool ShowControl { get { return mAutoLayoutControl.ShowControl; } set { mAutoLayoutControl.ShowControl = value; } }
		public Point LocationHint { get { return mAutoLayoutControl.LocationHint; } set { mAutoLayoutControl.LocationHint = value; } }
		public int LocationHintX { get { return mAutoLayoutControl.LocationHintX; } set { mAutoLayoutControl.LocationHintX = value; } }
		public int LocationHintY { get { return mAutoLayoutControl.LocationHintY; } set { mAutoLayoutControl.LocationHintY = value; } }

		public Size SizeHint { get { return mAutoLayoutControl.SizeHint; } set { mAutoLayoutControl.SizeHint = value; } }
		public int SizeHintWidth { get { return mAutoLayoutControl.SizeHintWidth; } set { mAutoLayoutControl.SizeHintWidth = value; } }
		public int SizeHintHeight { get { return mAutoLayoutControl.SizeHintHeight; } set { mAutoLayoutControl.SizeHintHeight = value; } }

		public void SetFlag(AutoLayoutControlFlags flag) { mAutoLayoutControl.SetFlag(flag); }
		public void ClearFlag(AutoLayoutControlFlags flag) { mAutoLayoutControl.ClearFlag(flag); }
		public bool TestFlag(AutoLayoutControlFlags flag) { return mAutoLayoutControl.TestFlag(flag); }

		public int MarginLeft { get { return mAutoLayoutControl.MarginLeft; } set { mAutoLayoutControl.MarginLeft = value; } }
		public int MarginRight { get { return mAutoLayoutControl.MarginRight; } set { mAutoLayoutControl.MarginRight = value; } }
		public int MarginTop { get { return mAutoLayoutControl.MarginTop; } set { mAutoLayoutControl.MarginTop = value; } }
		public int MarginBottom { get { return mAutoLayoutControl.MarginBottom; } set { mAutoLayoutControl.MarginBottom = value; } }

		#endregion

	}
}

/*
 * Builds a tab control whose pages live in one shared selection list: a custom-painted header
 * strip docked at the top draws a header per page, and a fill-docked container shows only the
 * selected page. The control and its header both subscribe to the list's change and selection
 * events. The control selects index 0 whenever pages exist without a selection, and swaps the
 * container's child on each selection change. The header repaints and writes clicks, arrow keys
 * and name-list choices back into the list. Header mouse events are re-raised as the control's own
 * events, and lazily built menu items close or move the tab recorded at the last right-click.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls.CommonTabControl
{
    /// <summary>
    /// Composes a CommonTabHeader docked on top and a plain UserControl container filling the rest,
    /// with mTabList as the state both observe. The container's content is rebuilt from the list's
    /// selected item on every selection change, so a control added to the container directly is
    /// cleared at the next change.
    /// </summary>
    public class CommonTabControl : UserControl
    {
        /// <summary>
        /// Subscribers receive an ItemSelectedEventArgs built from the list's SelectedIndex at the
        /// moment of the change, which is -1 when nothing is selected.
        /// </summary>
        public delegate void SelectedIndexChangedEventHandler(object sender, ItemSelectedEventArgs e);

        /// <summary>
        /// Backing delegate for SelectedIndexChanged; SelectedTabChangedHandler invokes it only
        /// after the container already hosts the new page.
        /// </summary>
        private SelectedIndexChangedEventHandler mSelectedIndexChangedHandler;

        /// <summary>
        /// The accessors are marked Synchronized, so each add or remove locks on this instance
        /// while the delegate is recombined; two threads subscribing at once cannot lose one of the
        /// handlers.
        /// </summary>
        public event SelectedIndexChangedEventHandler SelectedIndexChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mSelectedIndexChangedHandler += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mSelectedIndexChangedHandler -= value;
            }
        }

        /// <summary>
        /// Keys into the Events list inherited from Component; being static, one key object per
        /// event is shared by all instances, and lookups match by reference identity.
        /// </summary>
        private static readonly object msTabHeaderMouseEnter = new object();
        private static readonly object msTabHeaderMouseLeave = new object();
        private static readonly object msTabHeaderMouseDown = new object();
        private static readonly object msTabHeaderMouseMove = new object();
        private static readonly object msTabHeaderMouseUp = new object();
        /// <summary>
        /// Created in InitializeData and owned by this control; the header receives the same
        /// instance, so both see every change and selection made through it.
        /// </summary>
        private ISelectionList<CommonTabPage> mTabList;
        private CommonTabHeader mTabHeader;
        private UserControl mTabContainer;
        /// <summary>
        /// Created on first read of the matching property and kept for the control's lifetime, so
        /// every read returns the same item with its handlers attached exactly once.
        /// </summary>
        private V12MenuItem mVirtualCloseMenuItem;
        private V12MenuItem mVirtualMoveLeftMenuItem;
        private V12MenuItem mVirtualMoveRightMenuItem;

        public event EventHandler TabHeaderMouseEnter
        {
            add
            {
                Events.AddHandler(msTabHeaderMouseEnter, value);
            }

            remove
            {
                Events.RemoveHandler(msTabHeaderMouseEnter, value);
            }
        }

        public event EventHandler TabHeaderMouseLeave
        {
            add
            {
                Events.AddHandler(msTabHeaderMouseLeave, value);
            }

            remove
            {
                Events.RemoveHandler(msTabHeaderMouseLeave, value);
            }
        }

        public event MouseEventHandler TabHeaderMouseDown
        {
            add
            {
                Events.AddHandler(msTabHeaderMouseDown, value);
            }

            remove
            {
                Events.RemoveHandler(msTabHeaderMouseDown, value);
            }
        }

        public event MouseEventHandler TabHeaderMouseMove
        {
            add
            {
                Events.AddHandler(msTabHeaderMouseMove, value);
            }

            remove
            {
                Events.RemoveHandler(msTabHeaderMouseMove, value);
            }
        }

        public event MouseEventHandler TabHeaderMouseUp
        {
            add
            {
                Events.AddHandler(msTabHeaderMouseUp, value);
            }

            remove
            {
                Events.RemoveHandler(msTabHeaderMouseUp, value);
            }
        }

        /// <summary>
        /// The first get creates the item, sets its text from StringTable and wires Click and
        /// Popup. Later gets return that same instance, so putting it in a menu twice reuses one
        /// object rather than wiring a second copy.
        /// </summary>
        public virtual V12MenuItem CloseMenuItem
        {
            get
            {
                if (mVirtualCloseMenuItem == null)
                {
                    mVirtualCloseMenuItem = new V12MenuItem();
                    mVirtualCloseMenuItem.Text = StringTable.CloseTabPage;
                    mVirtualCloseMenuItem.Click += VirtualCloseMenuItemClick;
                    mVirtualCloseMenuItem.Popup += VirtualCloseMenuItemPopup;
                }
                return mVirtualCloseMenuItem;
            }
        }

        public virtual V12MenuItem MoveLeftMenuItem
        {
            get
            {
                if (mVirtualMoveLeftMenuItem == null)
                {
                    mVirtualMoveLeftMenuItem = new V12MenuItem();
                    mVirtualMoveLeftMenuItem.Text = StringTable.MoveTabPageLeft;
                    mVirtualMoveLeftMenuItem.Click += VirtualMoveLeftMenuItemClick;
                    mVirtualMoveLeftMenuItem.Popup += VirtualMoveLeftMenuItemPopup;
                }
                return mVirtualMoveLeftMenuItem;
            }
        }

        public virtual V12MenuItem MoveRightMenuItem
        {
            get
            {
                if (mVirtualMoveRightMenuItem == null)
                {
                    mVirtualMoveRightMenuItem = new V12MenuItem();
                    mVirtualMoveRightMenuItem.Text = StringTable.MoveTabPageRight;
                    mVirtualMoveRightMenuItem.Click += VirtualMoveRightMenuItemClick;
                    mVirtualMoveRightMenuItem.Popup += VirtualMoveRightMenuItemPopup;
                }
                return mVirtualMoveRightMenuItem;
            }
        }

        private void VirtualCloseMenuItemPopup(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Acts on ClickedTabPageIndex, which the header sets just before showing its context menu:
        /// the tab under a right-click, or the selected tab when the blank area was right-clicked.
        /// </summary>
        private void VirtualCloseMenuItemClick(object sender, EventArgs e)
        {
            // The removal goes through the list, so any change notification it raises reaches
            // TabListChangedHandler here and the header's repaint handler.
            mTabList.RemoveAt(ClickedTabPageIndex);
        }

        private void VirtualMoveLeftMenuItemClick(object sender, EventArgs e)
        {
            // Guards the left edge so no move targets index -1; for example, with clicked index 3
            // this calls Move(3, 2), and with index 0 nothing happens.
            if (ClickedTabPageIndex > 0)
                mTabList.Move(ClickedTabPageIndex, ClickedTabPageIndex - 1);
        }

        private void VirtualMoveLeftMenuItemPopup(object sender, EventArgs e)
        {
        }

        private void VirtualMoveRightMenuItemClick(object sender, EventArgs e)
        {
            // Guards the right edge against moving past the last index; with 5 tabs, clicked index
            // 2 calls Move(2, 3), while index 4 is left in place.
            if (ClickedTabPageIndex < mTabList.Count - 1)
                mTabList.Move(ClickedTabPageIndex, ClickedTabPageIndex + 1);
        }

        private void VirtualMoveRightMenuItemPopup(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The ISelectionList is returned as IBindingList&lt;CommonTabPage&gt;, which the language
        /// allows only because it converts implicitly. Callers can edit the pages here, but
        /// selection is reached through SelectedIndex and SelectedTab.
        /// </summary>
        public IBindingList<CommonTabPage> TabPages
        {
            get
            {
                return mTabList;
            }
        }

        /// <summary>
        /// Hidden from the property grid and from designer code because the value only exists at
        /// run time. Setting it writes the list's selection, and the handlers here and in the
        /// header react only as the list reports that change.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int SelectedIndex
        {
            get
            {
                return mTabList.SelectedIndex;
            }

            set
            {
                mTabList.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Same forwarding as SelectedIndex, but by item; the list maps the page to its index.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CommonTabPage SelectedTab
        {
            get
            {
                return mTabList.SelectedItem;
            }
            set
            {
                mTabList.SelectedItem = value;
            }
        }

        /// <summary>
        /// Reports the header's current size; its height is set once in InitializeUI from
        /// PageHeaderHeight, which is 18.
        /// </summary>
        public Size TabHeaderSize
        {
            get
            {
                return mTabHeader.Size;
            }
        }

        /// <summary>
        /// Reads the header's recorded index, which stays -1 until the header's first right-click
        /// over a tab or the blank area.
        /// </summary>
        public int ClickedTabPageIndex
        {
            get
            {
                return mTabHeader.LastClickedTabIndex;
            }
        }

        /// <summary>
        /// Always reports false; any value assigned is discarded.
        /// </summary>
        public bool IsAllowReorder
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Reads and writes go to the header, so the menu belongs to the header strip and appears
        /// from its OnMouseUp after the clicked index has been recorded, not over the page area.
        /// </summary>
        public override ContextMenu ContextMenu
        {
            get
            {
                return mTabHeader.ContextMenu;
            }
            set
            {
                mTabHeader.ContextMenu = value;
            }
        }

        /// <summary>
        /// Delegates to the header with a point in header client coordinates. The result is a tab
        /// index, or -1 for the stacked-pages marker, -2 for blank space and -3 for anything else.
        /// </summary>
        public int HitTest(Point pt)
        {
            return mTabHeader.HitTest(pt);
        }

        /// <summary>
        /// Each On* raiser looks up the delegate for its static key and invokes it with this
        /// control as sender. Nothing happens when no handler is registered, and being virtual it
        /// lets a subclass act before or instead of subscribers.
        /// </summary>
        protected virtual void OnTabHeaderMouseEnter(EventArgs e)
        {
            EventHandler handler = Events[msTabHeaderMouseEnter] as EventHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnTabHeaderMouseLeave(EventArgs e)
        {
            EventHandler handler = Events[msTabHeaderMouseLeave] as EventHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnTabHeaderMouseDown(MouseEventArgs e)
        {
            MouseEventHandler handler = Events[msTabHeaderMouseDown] as MouseEventHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnTabHeaderMouseMove(MouseEventArgs e)
        {
            MouseEventHandler handler = Events[msTabHeaderMouseMove] as MouseEventHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnTabHeaderMouseUp(MouseEventArgs e)
        {
            MouseEventHandler handler = Events[msTabHeaderMouseUp] as MouseEventHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Making the container the active control sends initial focus to the page area instead of
        /// the header strip; it runs before base.OnLoad so Load subscribers already see it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            ActiveControl = mTabContainer;
            base.OnLoad(e);
        }

        /// <summary>
        /// InitializeData must come first: InitializeUI passes mTabList to the header's
        /// constructor, which subscribes to it at once, so a reversed order would hand it null and
        /// fail there.
        /// </summary>
        public CommonTabControl()
        {
            InitializeData();
            InitializeUI();
        }

        private void InitializeUI()
        {
            // Scales child dimensions by screen DPI relative to the design-time DPI.
            AutoScaleMode = AutoScaleMode.Dpi;

            // The header keeps a reference to the same list it observes; it is created before the
            // mouse handlers below can be attached.
            mTabHeader = new CommonTabHeader(mTabList);
            mTabContainer = new UserControl();

            mTabHeader.MouseEnter += TabHeaderMouseEnterHandler;
            mTabHeader.MouseLeave += TabHeaderMouseLeaveHandler;
            mTabHeader.MouseDown += TabHeaderMouseDownHandler;
            mTabHeader.MouseMove += TabHeaderMouseMoveHandler;
            mTabHeader.MouseUp += TabHeaderMouseUpHandler;

            // Layout is suspended on all three controls so docking and sizing are computed once,
            // when layout resumes.
            mTabHeader.SuspendLayout();
            mTabContainer.SuspendLayout();
            SuspendLayout();

            // The header docks to the top at PageHeaderHeight, which is 18. This overrides the 20
            // its own InitializeUI assigned, while the container takes whatever area is left.
            mTabHeader.Dock = DockStyle.Top;
            mTabHeader.Height = mTabHeader.PageHeaderHeight;
            mTabContainer.Dock = DockStyle.Fill;
            mTabContainer.BorderStyle = BorderStyle.None;

            // WinForms docks children from the back of the z-order to the front, and later entries
            // in the collection sit further back. The header therefore claims the top strip first
            // and the Fill container gets the remainder; swapping the entries would let the
            // container lie under the header.
            Controls.AddRange(new Control[] { mTabContainer, mTabHeader});
            // Tab order puts the header first, so keyboard focus reaches the arrow-key handling in
            // ProcessDialogKey before it reaches the page.
            mTabHeader.TabIndex = 0;
            mTabContainer.TabIndex = 1;

            // ResumeLayout(true) performs the pending layout immediately instead of waiting for
            // the next layout event.
            mTabHeader.ResumeLayout(true);
            mTabContainer.ResumeLayout(true);
            ResumeLayout(true);
        }

        /// <summary>
        /// Forwarded to the header. Being Localizable, the designer can store a value per culture,
        /// and the header reads it in CalculatePageHeaderWidth at its next resize or paint.
        /// </summary>
        [Localizable(true)]
        public int MaxPageHeaderWidth
        {
            get
            {
                return mTabHeader.MaxPageHeaderWidth;
            }

            set
            {
                mTabHeader.MaxPageHeaderWidth = value;
            }
        }

        /// <summary>
        /// Lower bound for each tab header's width, forwarded to the header just as the maximum is;
        /// it takes effect at the header's next width calculation.
        /// </summary>
        [Localizable(true)]
        public int MinPageHeaderWidth
        {
            get
            {
                return mTabHeader.MinPageHeaderWidth;
            }

            set
            {
                mTabHeader.MinPageHeaderWidth = value;
            }
        }

        /// <summary>
        /// The list raises SelectedIndexChanged for selection changes and BindingListChanged for
        /// edits; this control needs both, one to swap the hosted page and one to restore a
        /// selection.
        /// </summary>
        private void InitializeData()
        {
            mTabList = new SelectionList<CommonTabPage>();

            mTabList.SelectedIndexChanged += SelectedTabChangedHandler;
            mTabList.BindingListChanged += TabListChangedHandler;
        }

        /// <summary>
        /// The container is emptied first so no page is parented to it when disposed. Then every
        /// page in the list is disposed, including pages never shown. Last, the forwarding handlers
        /// are detached and the header is disposed, which also drops its own list subscriptions.
        /// </summary>
        private void UninitializeUI()
        {
            mTabContainer.Controls.Clear();

            foreach (CommonTabPage childPage in mTabList)
            {
                childPage.Dispose();
            }

            mTabHeader.MouseEnter -= TabHeaderMouseEnterHandler;
            mTabHeader.MouseLeave -= TabHeaderMouseLeaveHandler;
            mTabHeader.MouseDown -= TabHeaderMouseDownHandler;
            mTabHeader.MouseMove -= TabHeaderMouseMoveHandler;
            mTabHeader.MouseUp -= TabHeaderMouseUpHandler;

            mTabHeader.Dispose();
        }

        /// <summary>
        /// Detaches this control's handlers from the list; the list and its pages stay as they are,
        /// the pages having been disposed just before in UninitializeUI.
        /// </summary>
        private void UninitializeData()
        {
            mTabList.SelectedIndexChanged -= SelectedTabChangedHandler;
            mTabList.BindingListChanged -= TabListChangedHandler;
        }

        /// <summary>
        /// Teardown runs only on the managed disposing path. The UI goes first, so pages are
        /// disposed while the list subscriptions still exist, and base disposal comes last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UninitializeUI();
                UninitializeData();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Each forwarding handler drops the header as sender; the On* method then raises the event
        /// with this control as sender.
        /// </summary>
        private void TabHeaderMouseEnterHandler(object sender, EventArgs e)
        {
            OnTabHeaderMouseEnter(e);
        }

        private void TabHeaderMouseLeaveHandler(object sender, EventArgs e)
        {
            OnTabHeaderMouseLeave(e);
        }

        private void TabHeaderMouseDownHandler(object sender, MouseEventArgs e)
        {
            OnTabHeaderMouseDown(e);
        }

        private void TabHeaderMouseMoveHandler(object sender, MouseEventArgs e)
        {
            OnTabHeaderMouseMove(e);
        }

        private void TabHeaderMouseUpHandler(object sender, MouseEventArgs e)
        {
            OnTabHeaderMouseUp(e);
        }

        /// <summary>
        /// Keeps a selection whenever pages exist. For example, adding the first page to an empty
        /// list leaves Count 1 and SelectedIndex -1, so index 0 is selected; once the list reports
        /// that selection change, the page appears in the container.
        /// </summary>
        private void TabListChangedHandler(object sender, BindingListChangedEventArgs<CommonTabPage> args)
        {
            if (mTabList.Count > 0 && mTabList.SelectedIndex == -1)
            {
                mTabList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The container is updated before subscribers are told, so a handler reading SelectedTab
        /// finds the page already hosted. When nothing is subscribed the delegate is null and only
        /// the container changes.
        /// </summary>
        private void SelectedTabChangedHandler(object sender, EventArgs args)
        {
            UpdateContainer();
            if (mSelectedIndexChangedHandler != null)
            {
                mSelectedIndexChangedHandler(this, new ItemSelectedEventArgs(mTabList.SelectedIndex));
            }
        }

        /// <summary>
        /// Controls.Clear detaches the previous page without disposing it, so pages survive being
        /// switched away from. When the selection is empty (index -1) the container is left blank.
        /// Sizing to the container's client area and docking Fill make the page cover the whole
        /// content area.
        /// </summary>
        private void UpdateContainer()
        {
            mTabContainer.Controls.Clear();
            CommonTabPage selectTabPage = mTabList.SelectedItem;
            if (selectTabPage != null)
            {
                selectTabPage.Size = mTabContainer.ClientSize;
                selectTabPage.Dock = DockStyle.Fill;
                mTabContainer.Controls.Add(selectTabPage);
            }
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "CommonTabControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// Draws equal-width tab headers, each between the minimum and maximum width. When not all
        /// fit, it shows a window of consecutive tabs that always includes the selection, plus a
        /// stacked-pages marker at the right edge that opens a list of all page names. Layout
        /// fields set during OnPaint are read by HitTest and the menus, so hit testing always
        /// reflects the last painted layout.
        /// </summary>
        private class CommonTabHeader : UserControl
        {
            /// <summary>
            /// Pixel constants: kPageHeight (20) is used for the brushes, the control's initial
            /// height and the marker and blank rectangles. kPageOutlineHeight (18) is the height of
            /// each tab shape; the margin shifts drawing right and the padding is kept free at the
            /// right edge.
            /// </summary>
            private const int kMarginLeft = 2;

            private const int kPageHeight = 20;
            private const int kPageOutlineHeight = 18;
            private const int kRoundRadius = 2;
            private const int kStackedRecatangleWidth = 10;
            private const int kPadingRight = 2;

            /// <summary>
            /// HitTest result codes: any non-negative value is a tab index, -1 is the stacked
            /// marker, -2 is blank space beside the tabs, and -3 is outside all of these.
            /// </summary>
            private const int HIT_TEST_ON_NOTHING = -1;
            private const int HIT_TEST_ON_STATICK = -2;
            private const int HIT_TEST_ON_NOTHING_AT_ALL = -3;

            private ISelectionList<CommonTabPage> mTabList;

            private ContextMenu mNameListMenu;
            private ContextMenu mContextMenu;
            /// <summary>
            /// Tab index the context menu should act on; -1 until the first qualifying right-click
            /// in OnMouseUp.
            /// </summary>
            private int mLastClickedTabIndex;
            /// <summary>
            /// Width of every tab header in pixels; it stays 0 until ChangePageHeaderWidth first
            /// runs with at least one page.
            /// </summary>
            private int mPageHeaderWidth;
            private int mVisiblePageNumber;
            /// <summary>
            /// Inclusive first and last list index of the visible window, recomputed on each paint.
            /// </summary>
            private int mStartPosition;
            private int mEndPosition;
            /// <summary>
            /// Index under the mouse from the last HitTest in OnMouseMove; negative values mean no
            /// tab is hovered and draw nothing extra.
            /// </summary>
            private int mMouseOverIndex = -1;
            /// <summary>
            /// Default bounds for CalculatePageHeaderWidth; either can be changed through the
            /// properties, taking effect at the next resize or paint.
            /// </summary>
            private int mMaxPageHeaderWidth = 100;
            private int mMinPageHeaderWidth = 85;

            /// <summary>
            /// Exists only while a tooltip is pending; it is null both before scheduling and after
            /// the tooltip has been shown.
            /// </summary>
            private Timer mToolTipTimer;
            private V12ToolTip mV12ToolTip;
            /// <summary>
            /// Screen point of the last scheduled tooltip, used to skip rescheduling at the same
            /// place; it starts at (-1, -1) and is replaced by the first scheduled point.
            /// </summary>
            private Point mToolTipLocation = new Point(-1, -1);
            private Point mLastCursorPosition = Point.Empty;

            /// <summary>
            /// Tab outline cached for the current mPageHeaderWidth; it is rebuilt, with the old
            /// path disposed, whenever that width changes.
            /// </summary>
            private GraphicsPath mPageHeaderPath;
            private Rectangle mPageHeaderRectangle;
            /// <summary>
            /// Set during a paint that cannot show all tabs and reset to empty on resize; while
            /// empty, HitTest never reports the marker.
            /// </summary>
            private Rectangle mStackedRectangle;
            /// <summary>
            /// Area to the right of the drawn headers, recomputed on each paint; HitTest reports -2
            /// for it.
            /// </summary>
            private Rectangle mBlankSpaceRectangle;
            /// <summary>
            /// Fills and pens are created once in InitializeGDIObjects with gradients fixed to the
            /// 20-pixel height; their coordinates are in world space, so horizontal translation
            /// leaves the vertical gradient unchanged.
            /// </summary>
            private LinearGradientBrush mSelectedFill;
            private LinearGradientBrush mMouseOverFill;
            private LinearGradientBrush mNormalFill;
            private Pen mSelectedOutlinePen;
            private Pen mMouseOverOutlinePen;
            private StringFormat mStringFormat;
            private Font mFont;


            /// <summary>
            /// Focus changes repaint the strip so DrawSelectedPage can add or remove the focus
            /// rectangle; the message still goes to base processing either way.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == NativeMethods.kWM_SETFOCUS || m.Msg == NativeMethods.kWM_KILLFOCUS)
                {
                    Invalidate();
                }

                base.WndProc(ref m);
            }

            /// <summary>
            /// Left and Right move the selection one step and stop at the ends. With 4 tabs and
            /// index 3 selected, Right sets min(4, 3) = 3, and Left at index 0 sets max(0, -1) = 0.
            /// Returning true consumes the key so focus stays put; other keys fall through to the
            /// base.
            /// </summary>
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if (keyData == Keys.Left)
                {
                    mTabList.SelectedIndex = Math.Max(0, mTabList.SelectedIndex - 1);
                    return true;
                }
                else if (keyData == Keys.Right)
                {
                    mTabList.SelectedIndex = Math.Min(mTabList.SelectedIndex + 1, mTabList.Count - 1);
                    return true;
                }
                else
                {
                    return base.ProcessDialogKey(keyData);
                }
            }

            /// <summary>
            /// The menu is kept in a private field. OnMouseUp shows it explicitly, after recording
            /// which tab it should act on.
            /// </summary>
            public override ContextMenu ContextMenu
            {
                get
                {
                    return mContextMenu;
                }
                set
                {
                    mContextMenu = value;
                }
            }

            public int LastClickedTabIndex
            {
                get
                {
                    return mLastClickedTabIndex;
                }
            }

            /// <summary>
            /// Returns the 18-pixel tab outline height, not the 20 pixels kPageHeight gives the
            /// control initially; the owning control uses it for the header's docked height.
            /// </summary>
            public int PageHeaderHeight
            {
                get
                {
                    return kPageOutlineHeight;
                }
            }

            /// <summary>
            /// Setting either bound does not repaint or recompute; the new value is used when
            /// ChangePageHeaderWidth next runs from Resize or OnPaint.
            /// </summary>
            [Localizable(true)]
            public int MaxPageHeaderWidth
            {
                get { return mMaxPageHeaderWidth; }
                set
                {
                    mMaxPageHeaderWidth = value;
                }
            }

            [Localizable(true)]
            public int MinPageHeaderWidth
            {
                get { return mMinPageHeaderWidth; }
                set { mMinPageHeaderWidth = value; }
            }

            /// <summary>
            /// The index starts at -1 so the context menu has no target before any right-click. The
            /// handlers are attached to the shared list, and GDI objects are created before
            /// InitializeUI, so the brushes and fonts exist before any layout or paint it triggers.
            /// </summary>
            public CommonTabHeader(ISelectionList<CommonTabPage> tabList)
            {
                mLastClickedTabIndex = -1;
                mTabList = tabList;
                mTabList.BindingListChanged += TabListChangedHandler;
                mTabList.SelectedIndexChanged += SelectedTabChangedHandler;
                InitializeGDIObjects();
                InitializeUI();
            }

            private void InitializeUI()
            {
                // All drawing happens in OnPaint through an off-screen buffer, skipping the
                // separate background erase so the strip does not flicker on the frequent repaints
                // from mouse moves.
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BorderStyle = BorderStyle.None;

                // A font change only resets the height to the constant, because headers are drawn
                // with mFont rather than the control's Font.
                FontChanged += FontChangedHandler;
                // Resize is attached before Height is assigned, so if that assignment changes the
                // size, the tab width is computed right away.
                Resize += SizeChangedHandler;

                mNameListMenu = new ContextMenu();
                mContextMenu = new ContextMenu();

                Height = kPageHeight;

                if (mTabList != null)
                {
                    ChangePageHeaderWidth();
                }
            }

            /// <summary>
            /// Builds the fills, pens, text format and font once per header. The selected and hover
            /// fills run from y=2 to y=20 with stops at 0, 0.5, 0.75 and 1, and the normal fill is
            /// a two-color gradient from y=0 to y=20.
            /// </summary>
            private void InitializeGDIObjects()
            {
                mSelectedFill = new LinearGradientBrush(
                         new Point(0, kMarginLeft),
                         new Point(0, kPageHeight),
                         Color.White,
                         Color.Black);
                Color[] colors = new Color[4] { Color.FromArgb(239, 241, 253), Color.FromArgb(210, 215, 227), Color.FromArgb(239, 241, 253), Color.FromArgb(223, 237, 236) };
                float[] positions = new float[4] { 0.0f, 0.5f, 0.75f, 1.0f };
                ColorBlend colorBlend = new ColorBlend();
                colorBlend.Colors = colors;
                colorBlend.Positions = positions;
                mSelectedFill.InterpolationColors = colorBlend;

                mMouseOverFill = new LinearGradientBrush(
                        new Point(0, kMarginLeft),
                        new Point(0, kPageHeight),
                        Color.White,
                        Color.Black);
                // The same ColorBlend object, still holding the four positions, receives the
                // selected colors with alpha 128 before being assigned to the hover brush, so
                // hovered tabs show a half-transparent version of the selected fill.
                colors = new Color[4] { Color.FromArgb(128, 239, 241, 253), Color.FromArgb(128, 210, 215, 227), Color.FromArgb(128, 239, 241, 253), Color.FromArgb(128, 223, 237, 236) };
                colorBlend.Colors = colors;
                mMouseOverFill.InterpolationColors = colorBlend;

                mNormalFill = new LinearGradientBrush(new Point(0, 0),
                    new Point(0, kPageHeight),
                    Color.FromArgb(239, 241, 253),
                    Color.FromArgb(195, 202, 218));

                mSelectedOutlinePen = new Pen(Color.FromArgb(63, 63, 63));
                mMouseOverOutlinePen = new Pen(Color.FromArgb(128, 63, 63, 63));

                // Header text is centered both ways on a single line, with an ellipsis where it is
                // too long for the tab.
                mStringFormat = new StringFormat();
                mStringFormat.Alignment = StringAlignment.Center;
                mStringFormat.LineAlignment = StringAlignment.Center;
                mStringFormat.Trimming = StringTrimming.EllipsisCharacter;
                mStringFormat.FormatFlags = StringFormatFlags.NoWrap;

                // Font comes from CustomControlDefaults at 10 points; FontChangedHandler shows the
                // control's Font does not affect header text.
                mFont = CustomControlDefaults.GetUIFont(10.0f, FontStyle.Regular);
            }

            /// <summary>
            /// Each object is null-checked before disposal, so this also works when creation
            /// stopped partway.
            /// </summary>
            private void UnInitializeGDIObjects()
            {
                if (mSelectedFill != null)
                {
                    mSelectedFill.Dispose();
                }
                if (mMouseOverFill != null)
                {
                    mMouseOverFill.Dispose();
                }
                if (mNormalFill != null)
                {
                    mNormalFill.Dispose();
                }
                if (mSelectedOutlinePen != null)
                {
                    mSelectedOutlinePen.Dispose();
                }
                if (mStringFormat != null)
                {
                    mStringFormat.Dispose();
                }
            }

            /// <summary>
            /// List handlers are removed first, so list changes after disposal no longer call
            /// Invalidate on this control. Then the GDI objects, the cached path and the menus are
            /// released before base disposal.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (mTabList != null)
                    {
                        mTabList.BindingListChanged -= TabListChangedHandler;
                        mTabList.SelectedIndexChanged -= SelectedTabChangedHandler;
                    }
                    UnInitializeGDIObjects();
                    if (mPageHeaderPath != null)
                    {
                        mPageHeaderPath.Dispose();
                    }
                    if (mNameListMenu != null)
                    {
                        mNameListMenu.Dispose();
                    }
                    if (mContextMenu != null)
                    {
                        mContextMenu.Dispose();
                    }
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// OnSizeChanged runs the base resize path, which raises Resize and so
            /// SizeChangedHandler, recomputing the tab width for the new page count. Invalidate
            /// plus Update then repaints synchronously rather than at the next idle paint.
            /// </summary>
            private void TabListChangedHandler(object sender, BindingListChangedEventArgs<CommonTabPage> args)
            {
                OnSizeChanged(EventArgs.Empty);
                Invalidate();
                Update();
            }

            /// <summary>
            /// Repaints synchronously so the highlighted tab and the visible window follow the new
            /// selection before control returns to the caller.
            /// </summary>
            private void SelectedTabChangedHandler(object sender, EventArgs args)
            {
                Invalidate();
                Update();
            }

            /// <summary>
            /// Splits the width, minus the marker and the right padding, evenly among the pages and
            /// clamps the result. Width 400 gives 388 to share: 3 pages get 129, clamped to 100; 4
            /// pages get 97; 8 pages get 48, raised to 85. No pages returns 0, which callers read
            /// as "keep the current width".
            /// </summary>
            private int CalculatePageHeaderWidth(int totalWidth, int pageNumber)
            {
                if (pageNumber <= 0)
                {
                    return 0;
                }

                int headerWidth = (totalWidth - kStackedRecatangleWidth - kPadingRight) / pageNumber;

                if (headerWidth > MaxPageHeaderWidth)
                {
                    headerWidth = MaxPageHeaderWidth;
                }
                else if (headerWidth < MinPageHeaderWidth)
                {
                    headerWidth = MinPageHeaderWidth;
                }

                return headerWidth;
            }

            private void ChangePageHeaderWidth()
            {
                int newPageHeaderWidth = CalculatePageHeaderWidth(Width, mTabList.Count);
                // With an empty list the previous width and path are kept; OnPaint draws no
                // headers while Count is 0, so the stale geometry is not drawn.
                if (newPageHeaderWidth == 0)
                {
                    return;
                }

                // OnPaint calls this on every paint, so the path is rebuilt only when the width
                // actually changes.
                if (mPageHeaderWidth != newPageHeaderWidth)
                {
                    mPageHeaderWidth = newPageHeaderWidth;
                    OnPageHeaderWidthChanged();
                }
            }

            /// <summary>
            /// The rectangle and path sit at the origin; callers translate the Graphics to each
            /// tab's slot instead of building per-tab shapes.
            /// </summary>
            private void OnPageHeaderWidthChanged()
            {
                mPageHeaderRectangle = new Rectangle(Point.Empty, new Size(mPageHeaderWidth, kPageOutlineHeight));

                if (mPageHeaderPath != null)
                {
                    mPageHeaderPath.Dispose();
                }

                mPageHeaderPath = CreatePageHeadPath(mPageHeaderWidth, kPageOutlineHeight, kRoundRadius);
            }

            /// <summary>
            /// Builds an open outline with rounded top corners and no bottom edge, so the tab looks
            /// open toward the page. For width 100, height 18 and radius 2: left edge (0,18) to
            /// (0,1), arc in (0,0,4,4) from 180 through 90, top (1,0) to (97,0), arc in (95,0,4,4)
            /// from 270 through 90, right edge (99,2) to (99,18), spanning x 0 to 99.
            /// </summary>
            private GraphicsPath CreatePageHeadPath(int width, int height, int radius)
            {
                GraphicsPath path = new GraphicsPath();

                Point baseLeft = Point.Empty;

                Point leftUp = new Point(baseLeft.X, height);
                Point leftDown = new Point(baseLeft.X, baseLeft.Y + radius - 1);
                path.AddLine(leftUp, leftDown);

                Rectangle leftArc = new Rectangle(baseLeft, new Size(2 * radius, 2 * radius));
                path.AddArc(leftArc, 180, 90);

                Point middleLeft = new Point(baseLeft.X + radius - 1, baseLeft.Y);
                Point baseRight = new Point(baseLeft.X + width - 1 - 2 * radius, baseLeft.Y);
                Point middleRight = new Point(baseRight.X + radius, baseRight.Y);
                path.AddLine(middleLeft, middleRight);

                Rectangle rightArc = new Rectangle(baseRight, new Size(2 * radius, 2 * radius));
                path.AddArc(rightArc, 270, 90);

                Point rightDown = new Point(middleRight.X + radius, middleRight.Y + radius);
                Point rightUp = new Point(rightDown.X, leftUp.Y);
                path.AddLine(rightDown, rightUp);

                return path;
            }

            /// <summary>
            /// Restores the constant height after a font change, which would otherwise let base
            /// layout resize the strip.
            /// </summary>
            private void FontChangedHandler(object sender, EventArgs e)
            {
                Height = kPageHeight;
            }

            /// <summary>
            /// The marker rectangle is cleared until the next paint decides whether it is needed;
            /// the width is recomputed for the new size before repainting.
            /// </summary>
            private void SizeChangedHandler(object sender, EventArgs e)
            {
                mStackedRectangle = Rectangle.Empty;

                if (mTabList != null)
                {
                    ChangePageHeaderWidth();
                }

                Invalidate();
            }

            /// <summary>
            /// Paints the background, fixes the tab width, then picks how many tabs fit. Width 400
            /// with 6 pages: the width is 85, 398 / 85 = 4 visible with 58 left over, which fits
            /// the marker. Width 352 with 6 pages: the width is 85, 350 / 85 = 4 with only 10 left,
            /// so one tab is dropped to make room and 3 are shown.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                g.FillRectangle(mNormalFill, ClientRectangle);

                // The right padding is excluded from the usable width; the left margin is not
                // subtracted here.
                int canViewWidth = Width - kPadingRight;
                if (mTabList != null && mTabList.Count > 0)
                {
                    ChangePageHeaderWidth();
                    if (canViewWidth > mPageHeaderWidth)
                    {
                        // Integer division floors, and the else branch guarantees at least one tab
                        // even when the strip is narrower than one header.
                        mVisiblePageNumber = canViewWidth / mPageHeaderWidth;
                    }
                    else
                    {
                        mVisiblePageNumber = 1;
                    }

                    // Everything fits, so the window is the whole list and no stacked marker is
                    // drawn.
                    if (mVisiblePageNumber >= mTabList.Count)
                    {
                        mStartPosition = 0;
                        mEndPosition = mTabList.Count - 1;
                        DrawPageHeader(g, mStartPosition, mEndPosition, true);
                    }
                    else
                    {
                        int remainingWidth = canViewWidth % mPageHeaderWidth;
                        // A tab is dropped only when at least two are visible, so a single tab is
                        // always drawn even if the marker overlaps it.
                        if (remainingWidth <= kStackedRecatangleWidth && mVisiblePageNumber >= 2)
                        {
                            --mVisiblePageNumber;
                        }

                        // Scrolls the window so the selected tab is inside it, writing the new
                        // bounds straight into the fields HitTest and the name menu read.
                        TestStartAndEndPosition(ref mStartPosition, ref mEndPosition, mVisiblePageNumber);

                        DrawPageHeader(g, mStartPosition, mEndPosition, false);
                    }
                }
                // Base painting runs after the custom drawing, so Paint subscribers draw on top of
                // the headers.
                base.OnPaint(e);
            }

            /// <summary>
            /// Shifts the origin by the left margin, then lets each visible page draw its own
            /// header in the path's bounds, moving one tab width right per page. The blank-space
            /// rectangle is laid out from the current window fields, and the selected and hovered
            /// tabs are drawn last, over the plain row.
            /// </summary>
            private void DrawPageHeader(Graphics g, int startPosition, int endPosition, bool canDrawAll)
            {
                g.TranslateTransform(kMarginLeft, 0);

                int i;
                for (i = startPosition; i <= endPosition; ++i)
                {
                    // Each page gets a fresh context carrying the Graphics, the header bounds, the
                    // font, the format and a black brush, and draws its own header contents
                    // through it.
                    CustomDrawContext drawContext = new CustomDrawContext(g, mPageHeaderPath.GetBounds(),
                        mFont, mStringFormat, Brushes.Black);
                    mTabList[i].DrawPageHeader(drawContext);
                    g.TranslateTransform(mPageHeaderWidth, 0);
                }
                int headerWidth = mPageHeaderWidth * (mEndPosition - mStartPosition);

                int blankSpaceWidth;

                if (!canDrawAll)
                {
                    // The transform is cleared so the marker is placed in client coordinates.
                    // Right is in parent coordinates and equals Width when the header sits at the
                    // parent's left edge, and the marker ends kMarginLeft pixels short of it.
                    g.ResetTransform();
                    mStackedRectangle = new Rectangle(new Point(Right - kStackedRecatangleWidth - kMarginLeft, 0),
                        new Size(kStackedRecatangleWidth, kPageHeight));
                    blankSpaceWidth = Width - headerWidth - kStackedRecatangleWidth;
                    DrawTriangle(g, mStackedRectangle);
                }
                else
                {
                    blankSpaceWidth = Width - headerWidth;
                }
                // HitTest returns -2 for points here; when the marker is shown this area's width
                // leaves out the marker.
                mBlankSpaceRectangle = new Rectangle(headerWidth, 0, blankSpaceWidth, kPageHeight);

                // The selected tab is painted after the plain row so its fill covers its slot. The
                // hover overlay is skipped for the selected tab and for stale indexes outside the
                // list.
                DrawSelectedPage(g, mSelectedFill, mSelectedOutlinePen);
                if (mMouseOverIndex >= 0 && mMouseOverIndex < mTabList.Count && mMouseOverIndex != mTabList.SelectedIndex)
                {
                    DrawSpecifyPage(g, mMouseOverIndex, mMouseOverFill, mMouseOverOutlinePen);
                }
            }

            /// <summary>
            /// Draws the selected tab in its slot relative to the window start, adds a focus
            /// rectangle 2 pixels inside it while the header has focus, then draws the baseline at
            /// y=17 everywhere except under the tab. With pos 2 and width 85, the lines run from -2
            /// to 170 and from 255 to Right, both shifted by the margin.
            /// </summary>
            private void DrawSelectedPage(Graphics g, Brush backgroundBrush, Pen outlinePen)
            {
                int index = mTabList.SelectedIndex;
                int pos = index - mStartPosition;
                DrawSpecifyPage(g, index, backgroundBrush, outlinePen);
                // The focus rectangle relies on DrawSpecifyPage leaving the Graphics translated to
                // this tab's slot.
                if (Focused)
                {
                    Rectangle r = mPageHeaderRectangle;
                    r.Inflate(-2, -2);
                    ControlPaint.DrawFocusRectangle(g, r);
                }

                g.ResetTransform();
                g.TranslateTransform(kMarginLeft, 0);

                // At pos 0 only the 2-pixel stub left of the first tab is drawn, closing the gap
                // the margin leaves.
                if (pos == 0)
                {
                    g.DrawLine(outlinePen, -2, kPageOutlineHeight - 1, 0, kPageOutlineHeight - 1);
                }
                if (pos > 0)
                {
                    g.DrawLine(outlinePen, -2, kPageOutlineHeight - 1, pos * mPageHeaderWidth, kPageOutlineHeight - 1);
                }
                g.DrawLine(outlinePen, (pos + 1) * mPageHeaderWidth, kPageOutlineHeight - 1, Right, kPageOutlineHeight - 1);
            }

            /// <summary>
            /// Resets the transform, moves to the tab's slot (margin plus pos times the width),
            /// fills the full rectangle, outlines the path and lets the page draw its text. The
            /// translation is left in place for the caller.
            /// </summary>
            private void DrawSpecifyPage(Graphics g, int index, Brush backgroundBrush, Pen outlinePen)
            {
                g.ResetTransform();
                g.TranslateTransform(kMarginLeft, 0);
                int pos = index - mStartPosition;
                g.TranslateTransform(pos * mPageHeaderWidth, 0);
                g.FillRectangle(backgroundBrush, mPageHeaderRectangle);
                g.DrawPath(outlinePen, mPageHeaderPath);

                CustomDrawContext drawContext = new CustomDrawContext(g, mPageHeaderPath.GetBounds(),
                    mFont, mStringFormat, Brushes.Black);
                mTabList[index].DrawPageHeader(drawContext);
            }

            /// <summary>
            /// Draws a bar with a downward triangle under it, both in black. For the 10 by 20
            /// marker: gap 5 and y 10, so the bar is at y=5 from X to X+10 and the triangle is
            /// (X,7), (X+10,7), (X+5,13). The vertical position ignores rectangle.Y, which is 0 for
            /// the marker.
            /// </summary>
            private void DrawTriangle(Graphics g, Rectangle rectangle)
            {
                int gap = rectangle.Width / 2;
                int y = rectangle.Height / 2;

                Point a = new Point(rectangle.X, y - 5);
                Point b = new Point(rectangle.Right, y - 5);
                g.DrawLine(Pens.Black, a, b);

                Point[] triPointArray = new Point[3] { new Point(a.X, a.Y + 2),
                                                           new Point(b.X, a.Y + 2),
                                                           new Point(rectangle.X + gap, a.Y + 8)};
                g.FillPolygon(Brushes.Black, triPointArray);
            }

            /// <summary>
            /// Moves the window the least distance that brings the selection into view, then clamps
            /// it to the list end. With 10 tabs, 4 visible and start 0, selecting 6 gives start 3
            /// and end 6; selecting 1 then gives start 1 and end 4. If the list shrinks to 7 tabs
            /// with start 5, end 8 is clamped to 6 and start to 3.
            /// </summary>
            private void TestStartAndEndPosition(ref int startPosition, ref int endPosition, int totalDrawNum)
            {
                int index = mTabList.SelectedIndex;
                if (index > startPosition + totalDrawNum - 1)
                {
                    startPosition = index - totalDrawNum + 1;
                }
                else if (index < startPosition)
                {
                    startPosition = index;
                }
                endPosition = startPosition + totalDrawNum - 1;
                if (endPosition > mTabList.Count - 1)
                {
                    endPosition = mTabList.Count - 1;
                    startPosition = endPosition - totalDrawNum + 1;
                }
            }

            /// <summary>
            /// Only a left click on a tab changes selection; the negative codes for the marker and
            /// blank areas are ignored here. Base runs afterwards, so MouseDown subscribers,
            /// including the owning control's forwarding, already see the new selection.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                int index = HitTest(e.Location);

                if (e.Button == MouseButtons.Left && index > -1 && index < mTabList.Count)
                {
                    mTabList.SelectedIndex = index;
                }

                base.OnMouseDown(e);
            }

            /// <summary>
            /// Right-click on a tab records that index before showing the context menu, whose items
            /// act on it. Left or right click on the marker builds and shows a fresh page-name
            /// menu. Right-click on blank space records the selected index and shows the same
            /// context menu. Any other case only reaches base processing.
            /// </summary>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                int index = HitTest(e.Location);

                if (index >= 0 && index < mTabList.Count && e.Button == MouseButtons.Right)
                {
                    mLastClickedTabIndex = index;
                    mContextMenu.Show(this, new Point(e.X, e.Y));
                }
                else if (index == HIT_TEST_ON_NOTHING
                    && (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right))
                {
                    ContextMenu listContextMenu = CreateNameListMenu();
                    listContextMenu.Show(this, new Point(e.X, e.Y));

                }
                else if (index == HIT_TEST_ON_STATICK && e.Button == MouseButtons.Right)
                {
                    mLastClickedTabIndex = mTabList.SelectedIndex;
                    mContextMenu.Show(this, e.Location);
                }

                base.OnMouseUp(e);
            }


            /// <summary>
            /// Base runs first so forwarding to the owning control happens even for ignored moves.
            /// Events where the screen cursor has not moved are dropped; otherwise any pending
            /// tooltip is cancelled, a new one is scheduled only over a tab with no button held,
            /// and the hover index is updated for repainting.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);

                Point currentCursorPosition = Cursor.Position;
                if (currentCursorPosition == mLastCursorPosition)
                {
                    return;
                }

                mLastCursorPosition = currentCursorPosition; // remember location

                // stop the current timer
                StopToolTipTimer();

                
                int index = HitTest(e.Location);
                if (index >= 0 && index < mTabList.Count && e.Button == MouseButtons.None)
                {
                    StartToolTipTimer(mTabList[index].ToolTipContent, PointToScreen(new Point(e.X, e.Y)));
                }

                mMouseOverIndex = index;
                Invalidate();
            }

            /// <summary>
            /// Clears the hover highlight and cancels both a pending and a visible tooltip when the
            /// pointer leaves the strip.
            /// </summary>
            protected override void OnMouseLeave(EventArgs e)
            {
                mMouseOverIndex = -1;
                Invalidate();
                HideToolTip();
                base.OnMouseLeave(e);
            }

            /// <summary>
            /// Lists every page by its text with the index in Tag, and adds separators around the
            /// visible window. With 10 tabs and window 3 to 6 the menu reads 0, 1, 2, separator, 3
            /// to 6, separator, 7, 8, 9; no separator is added at an edge the window already
            /// touches. A new menu is built on every call.
            /// </summary>
            private ContextMenu CreateNameListMenu()
            {
                ContextMenu nameListMenu = new ContextMenu();
                for (int index = 0; index < mTabList.Count; ++index)
                {
                    if (index == mStartPosition && mStartPosition > 0)
                    {
                        nameListMenu.MenuItems.Add(new V12MenuItem("-"));
                    }

                    string pageName = mTabList[index].Text;
                    V12MenuItem menuItem = new V12MenuItem(pageName, NameListMenuHandler);
                    menuItem.Tag = index;
                    nameListMenu.MenuItems.Add(menuItem);

                    if (index == mEndPosition && mEndPosition < mTabList.Count - 1)
                    {
                        nameListMenu.MenuItems.Add(new V12MenuItem("-"));
                    }
                }

                return nameListMenu;
            }

            /// <summary>
            /// Tag holds a boxed int set in CreateNameListMenu; selecting that index makes the next
            /// paint scroll the window to show it.
            /// </summary>
            private void NameListMenuHandler(object sender, EventArgs e)
            {
                V12MenuItem menuItem = (V12MenuItem)sender;
                int index = (int)menuItem.Tag;
                mTabList.SelectedIndex = index;
            }

            /// <summary>
            /// Walks the visible window's slots from the origin, then checks the marker and finally
            /// the blank area, all using the geometry from the last paint. With width 85 and window
            /// 3 to 6, x 0 to 84 returns 3 and x 85 to 169 returns 4. Tab slots are 18 high, so y
            /// 18 or 19 falls through to the blank-space check, whose rectangle is 20 high.
            /// </summary>
            public int HitTest(Point pt)
            {
                Rectangle rectangle = mPageHeaderRectangle;

                for (int i = mStartPosition; i <= mEndPosition; ++i)
                {
                    if (rectangle.Contains(pt))
                    {
                        return i;
                    }
                    rectangle.Offset(mPageHeaderWidth, 0);
                }

                Rectangle stackedRectangle = mStackedRectangle;
                if (!stackedRectangle.IsEmpty && stackedRectangle.Contains(pt))
                {
                    return HIT_TEST_ON_NOTHING;
                }

                if (!mBlankSpaceRectangle.IsEmpty && mBlankSpaceRectangle.Contains(pt))
                {
                    return HIT_TEST_ON_STATICK;
                }

                return HIT_TEST_ON_NOTHING_AT_ALL;
            }

            /// <summary>
            /// The tooltip object is created on first use and then reused; Show receives the text
            /// and 2000 as its second argument.
            /// </summary>
            private void ShowToolTip(string tooltip)
            {
                if(mV12ToolTip == null)
                {
                    mV12ToolTip = new V12ToolTip();
                }
                mV12ToolTip.Active = true;
                mV12ToolTip.Show(tooltip, 2000);
            }

            /// <summary>
            /// Cancels a pending show by stopping the timer and dropping the reference, then hides
            /// and deactivates a tooltip that already exists.
            /// </summary>
            private void HideToolTip()
            {
                if (mToolTipTimer != null)
                {
                    mToolTipTimer.Stop();
                    mToolTipTimer = null;
                }
                if(mV12ToolTip != null)
                {
                    mV12ToolTip.Hide();
                    mV12ToolTip.Active = false;
                }
            }

            /// <summary>
            /// Waits StandardDelay before showing, restarting the wait on each new point. The same
            /// point with an active tooltip is left alone; any other point first hides the current
            /// tooltip. The WinForms timer ticks on the UI message loop, so storing the text in Tag
            /// right after Start still happens before the first tick.
            /// </summary>
            private void StartToolTipTimer(string tooltip, Point point)
            {
                if (point == mToolTipLocation
                    && mV12ToolTip != null 
                    && mV12ToolTip.Active)
                {
                    return; // already showing tooltip for this location
                }

                mToolTipLocation = point; // remember location

                if (mV12ToolTip != null)
                {
                    mV12ToolTip.Hide();
                    mV12ToolTip.Active = false;
                }


                // create the timer if needed and start it
                if (mToolTipTimer == null)
                {
                    mToolTipTimer = new Timer();
                    mToolTipTimer.Interval = V12ToolTip.StandardDelay;
                    mToolTipTimer.Tick += ToolTipTimerTickHandler;
                }
                mToolTipTimer.Start();

                mToolTipTimer.Tag = tooltip; // Remember the toolTip to show when the time comes

            }

            /// <summary>
            /// Fires at most once per scheduling: the timer stops before showing, then is detached,
            /// disposed and nulled, so the next mouse move creates a fresh one.
            /// </summary>
            private void ToolTipTimerTickHandler(object sender, EventArgs e)
            {
                mToolTipTimer.Stop();

                // Set the tooltip and show it programmatically
                ShowToolTip(mToolTipTimer.Tag as string);

                // clean up
                mToolTipTimer.Tick -= ToolTipTimerTickHandler;
                mToolTipTimer.Dispose();
                mToolTipTimer = null;
            }

            /// <summary>
            /// Only a pending timer is cancelled here. After a tooltip has been shown the timer is
            /// already null, so a visible tooltip is left for StartToolTipTimer or HideToolTip to
            /// hide.
            /// </summary>
            private void StopToolTipTimer()
            {
                if (mToolTipTimer != null)
                {
                    mToolTipTimer.Stop();
                    mToolTipTimer = null;
                    if(mV12ToolTip != null && mV12ToolTip.Active)
                    {
                        mV12ToolTip.Active = false;
                    }
                }
            }
        }

        /// <summary>
        /// Second header drawing style: a larger corner radius, a height taken from the control's
        /// Font, a gray gradient rebuilt per height, and a stacked area drawn as four offset
        /// outlines. It uses the same window and scrolling logic with no margin or padding. HitTest
        /// returns -1 for the stacked area and -2 for anything that is not a tab.
        /// </summary>
        private class OldUICommonTabHeader : UserControl
        {
            /// <summary>
            /// Pixel sizes: the tab height is Font.Height plus the top and bottom gaps, and the
            /// stacked area is 30 wide with its outlines 10 apart.
            /// </summary>
            private const int kRoundRadius = 8;
            private const int kMaxPageHeaderWidth = 100;
            private const int kMinPageHeaderWidth = 50;
            private const int kDistanceToTop = 6;
            private const int kDistanceToBottom = 3;
            private const int kStackedAreaWidth = 30;
            private const int kInsertionMarkWidth = 2;

            /// <summary>
            /// HitTest codes for this style: -1 is the stacked area and -2 is anything else; any
            /// non-negative value is a tab index.
            /// </summary>
            private const int DRAW_ON_STACKED_AREA = -1;
            private const int NOT_TAB_PAGE = -2;

            private ISelectionList<CommonTabPage> mTabList;
            private ContextMenu mNameListMenu;
            private ContextMenu mContextMenu;
            private int mLastClickedTabIndex;
            private int mPageHeaderWidth;
            private int mPageHeaderHeight;
            private Rectangle mStackedAreaRectangle;
            private Rectangle mPageHeaderRectangle;
            private int mStartPosition;
            private int mEndPosition;
            private int mVisiblePageNumber;
            private LinearGradientBrush mForeColorBrush;
            private Region mStackedRegion;
            private GraphicsPath mStackedBoundaryPath;
            private GraphicsPath mPageHeaderPath;
            /// <summary>
            /// Bitmap sized to one tab header, recreated with the old one disposed whenever the
            /// width or height changes.
            /// </summary>
            private Bitmap mThumbnailImage;

            public override ContextMenu ContextMenu
            {
                get
                {
                    return mContextMenu;
                }
                set
                {
                    mContextMenu = value;
                }
            }

            public int LastClickedTabIndex
            {
                get
                {
                    return mLastClickedTabIndex;
                }
            }

            /// <summary>
            /// Recomputed from the current Font on every read rather than taken from the cached
            /// mPageHeaderHeight.
            /// </summary>
            public int PageHeaderHeight
            {
                get
                {
                    return CalculatePageHeaderHeight();
                }
            }

            public OldUICommonTabHeader(ISelectionList<CommonTabPage> tabList)
            {
                mLastClickedTabIndex = -1;
                mTabList = tabList;
                mTabList.BindingListChanged += TabListChangedHandler;
                mTabList.SelectedIndexChanged += SelectedTabChangedHandler;
                InitializeUI();
            }

            /// <summary>
            /// The height is computed before the width because OnPageHeaderWidthChanged sizes its
            /// rectangle, path and bitmap from mPageHeaderHeight.
            /// </summary>
            private void InitializeUI()
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                BorderStyle = BorderStyle.None;

                FontChanged += FontChangedHandler;
                Resize += SizeChangedHandler;

                mNameListMenu = new ContextMenu();
                mContextMenu = new ContextMenu();

                ChangedPageHeaderHeight();

                if (mTabList != null)
                {
                    ChangePageHeaderWidth();
                }
            }

            /// <summary>
            /// Releases the brush, region, paths, name menu and bitmap this header created, each
            /// null-checked, before base disposal.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    mTabList.BindingListChanged -= TabListChangedHandler;
                    if (mForeColorBrush != null)
                    {
                        mForeColorBrush.Dispose();
                    }
                    if (mStackedRegion != null)
                    {
                        mStackedRegion.Dispose();
                    }
                    if (mStackedBoundaryPath != null)
                    {
                        mStackedBoundaryPath.Dispose();
                    }
                    if (mPageHeaderPath != null)
                    {
                        mPageHeaderPath.Dispose();
                    }
                    if (mNameListMenu != null)
                    {
                        mNameListMenu.Dispose();
                    }
                    if (mThumbnailImage != null)
                    {
                        mThumbnailImage.Dispose();
                    }
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Same outline algorithm as the other header with a larger radius. For width 100,
            /// height 30 and radius 8: left edge (0,30) to (0,7), arc in (0,0,16,16), top (7,0) to
            /// (91,0), arc in (83,0,16,16), right edge (99,8) to (99,30).
            /// </summary>
            private GraphicsPath CreatePageHeadPath(int width, int height, int radius)
            {
                GraphicsPath path = new GraphicsPath();

                Point baseLeft = Point.Empty;

                Point leftUp = new Point(baseLeft.X, height);
                Point leftDown = new Point(baseLeft.X, baseLeft.Y + radius - 1);
                path.AddLine(leftUp, leftDown);

                Rectangle leftArc = new Rectangle(baseLeft, new Size(2 * radius, 2 * radius));
                path.AddArc(leftArc, 180, 90);

                Point middleLeft = new Point(baseLeft.X + radius - 1, baseLeft.Y);
                Point baseRight = new Point(baseLeft.X + width - 1 - 2 * radius, baseLeft.Y);
                Point middleRight = new Point(baseRight.X + radius, baseRight.Y);
                path.AddLine(middleLeft, middleRight);

                Rectangle rightArc = new Rectangle(baseRight, new Size(2 * radius, 2 * radius));
                path.AddArc(rightArc, 270, 90);

                Point rightDown = new Point(middleRight.X + radius, middleRight.Y + radius);
                Point rightUp = new Point(rightDown.X, leftUp.Y);
                path.AddLine(rightDown, rightUp);

                return path;
            }

            /// <summary>
            /// An open curve lying left of the origin that ends on x=0. With radius 8: a line from
            /// (-24,0) to (-8,0), the top-right quarter of the circle in (-16,0,16,16), then a line
            /// from (0,7) down to the bottom. DrawStackedPages repeats it at 10-pixel steps.
            /// </summary>
            private GraphicsPath CreateStackedBoundaryPath(int height, int radius)
            {
                GraphicsPath path = new GraphicsPath();

                Point up = new Point(-3 * radius, 0);
                Point middle = new Point(up.X + radius, 0);
                Point bottomRight = new Point(middle.X + radius, 0);
                path.AddLine(up, bottomRight);

                Rectangle arc1 = new Rectangle(middle, new Size(2 * radius, 2 * radius));
                path.AddArc(arc1, 270, 90);

                Point right = new Point(bottomRight.X + radius, bottomRight.Y + radius - 1);
                Point bottom = new Point(right.X, height);
                path.AddLine(right, bottom);

                return path;
            }

            /// <summary>
            /// Outline of the stacked area as a region. With width 30 and radius 8: up the left
            /// edge (0,h) to (0,7), an arc in (-16,0,16,16) swept from 0 through -90, top (-8,0) to
            /// (21,0), an arc in (13,0,16,16), down (29,8) to (29,h), and back along the bottom to
            /// (0,h).
            /// </summary>
            private Region CreateStackedRegion(int width, int height, int radius)
            {
                GraphicsPath path = new GraphicsPath();

                Point arc1 = new Point(-2 * radius, 0);
                Point bottom1 = new Point(0, height);
                Point bottomRight = new Point(0, radius - 1);
                path.AddLine(bottom1, bottomRight);

                Rectangle bottomLeftArc = new Rectangle(arc1, new Size(2 * radius, 2 * radius));
                path.AddArc(bottomLeftArc, 0, -90);

                Point bottomLeft = new Point(-radius, 0);
                Point bottomRight1 = new Point(bottomLeft.X + width - 1, 0);
                path.AddLine(bottomLeft, bottomRight1);

                Point arc2 = new Point(arc1.X + width - 1, 0);
                Rectangle bottomRightArc = new Rectangle(arc2, new Size(2 * radius, 2 * radius));
                path.AddArc(bottomRightArc, 270, 90);

                Point right = new Point(width - 1, bottomRight1.Y + radius);
                Point top = new Point(right.X, bottom1.Y);
                path.AddLine(right, top);
                path.AddLine(top, bottom1);

                return new Region(path);
            }

            /// <summary>
            /// No background is filled here, and the visible count uses the full Width. Width 420
            /// with 6 pages gives width 70, and all 6 fit; with 10 pages the width is 50, 420 / 50
            /// = 8 with 20 left, which is at most 30, so 7 are shown.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                Graphics g = e.Graphics;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                if (mTabList != null && mTabList.Count > 0)
                {
                    if (Width > mPageHeaderWidth)
                    {
                        mVisiblePageNumber = Width / mPageHeaderWidth;
                    }
                    else
                    {
                        mVisiblePageNumber = 1;
                    }

                    if (mVisiblePageNumber >= mTabList.Count)
                    {
                        mStartPosition = 0;
                        mEndPosition = mTabList.Count - 1;
                        DrawPageHeader(g, mStartPosition, mEndPosition, true);
                    }
                    else
                    {
                        int remainingWidth = Width % mPageHeaderWidth;
                        if (remainingWidth <= kStackedAreaWidth && mVisiblePageNumber >= 2)
                        {
                            --mVisiblePageNumber;
                        }

                        TestStartAndEndPosition(ref mStartPosition, ref mEndPosition, mVisiblePageNumber);

                        DrawPageHeader(g, mStartPosition, mEndPosition, false);
                    }

                }
                base.OnPaint(e);
            }

            /// <summary>
            /// After the loop the origin sits just past the last visible tab, so the stacked area
            /// is drawn there. Its rectangle is stored at the origin and HitTest later moves it to
            /// that spot. The transform is then reset before the selected tab is drawn over the
            /// row.
            /// </summary>
            private void DrawPageHeader(Graphics g, int startPosition, int endPosition, bool canDrawAll)
            {
                Pen outlinePen = new Pen(Color.FromArgb(122, 122, 122));

                for (int i = startPosition; i <= endPosition; ++i)
                {
                    g.FillPath(mForeColorBrush, mPageHeaderPath);
                    g.DrawPath(outlinePen, mPageHeaderPath);
                    DrawPageName(g, i, Font);
                    g.TranslateTransform(mPageHeaderWidth, 0);
                }

                if (!canDrawAll)
                {
                    DrawStackedPages(g);
                    mStackedAreaRectangle = new Rectangle(Point.Empty, new Size(kStackedAreaWidth, mPageHeaderHeight));
                }

                g.ResetTransform();

                DrawSelectedPageHeader(g, mTabList.SelectedIndex);

                outlinePen.Dispose();
            }

            /// <summary>
            /// Draws the page text inside the header path's bounds under whatever translation is
            /// current; the format is created and disposed on each call.
            /// </summary>
            private void DrawPageName(Graphics g, int index, Font font)
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.LineLimit;

                string name = mTabList[index].Text;

                g.DrawString(name, font, Brushes.Black, mPageHeaderPath.GetBounds(), format);
                format.Dispose();
            }

            /// <summary>
            /// Expects a reset transform: it moves to the selected slot, draws a white tab with its
            /// name, then resets and draws the bottom line on both sides of the tab, leaving a gap
            /// under it.
            /// </summary>
            private void DrawSelectedPageHeader(Graphics g, int index)
            {
                int pos = index - mStartPosition;
                g.TranslateTransform(pos * mPageHeaderWidth, 0);

                Pen outlinePen = new Pen(Color.FromArgb(0, 51, 153));
                Pen linePen = new Pen(Color.FromArgb(51, 102, 204));

                g.FillPath(Brushes.White, mPageHeaderPath);
                g.DrawPath(outlinePen, mPageHeaderPath);
                DrawPageName(g, mTabList.SelectedIndex, Font);

                g.ResetTransform();
                // No left segment is needed when the selected tab is the first visible one,
                // because nothing lies to its left.
                if (pos > 0)
                {
                    g.DrawLine(linePen, 0, mPageHeaderHeight - 1, pos * mPageHeaderWidth, mPageHeaderHeight - 1);
                }
                g.DrawLine(linePen, (pos + 1) * mPageHeaderWidth, mPageHeaderHeight - 1, Right, mPageHeaderHeight - 1);

                outlinePen.Dispose();
                linePen.Dispose();
            }

            /// <summary>
            /// Same window scrolling as the other header: the window moves just enough to include
            /// the selection, then is clamped so it does not run past the last index.
            /// </summary>
            private void TestStartAndEndPosition(ref int startPosition, ref int endPosition, int totalDrawNum)
            {
                int index = mTabList.SelectedIndex;
                if (index > startPosition + totalDrawNum - 1)
                {
                    startPosition = index - totalDrawNum + 1;
                }
                else if (index < startPosition)
                {
                    startPosition = index;
                }
                endPosition = startPosition + totalDrawNum - 1;
                if (endPosition > mTabList.Count - 1)
                {
                    endPosition = mTabList.Count - 1;
                    startPosition = endPosition - totalDrawNum + 1;
                }
            }

            /// <summary>
            /// Fills the stacked region at the current origin, then draws the boundary curve four
            /// times, moving 10 pixels (30 / 3) each time. The transform is left 40 pixels further
            /// right, and the caller resets it afterwards.
            /// </summary>
            private void DrawStackedPages(Graphics g)
            {
                Pen outlinePen = new Pen(Color.FromArgb(122, 122, 122));

                g.FillRegion(mForeColorBrush, mStackedRegion);
                for (int i = 0; i < 4; ++i)
                {
                    g.DrawPath(outlinePen, mStackedBoundaryPath);
                    g.TranslateTransform(kStackedAreaWidth / 3, 0);
                }

                outlinePen.Dispose();
            }

            private void TabListChangedHandler(object sender, BindingListChangedEventArgs<CommonTabPage> args)
            {
                Invalidate();
                Update();
            }

            private void SelectedTabChangedHandler(object sender, EventArgs args)
            {
                Invalidate();
                Update();
            }

            /// <summary>
            /// Rebuilds the height-dependent objects for the new font, then resizes the control to
            /// the new tab height.
            /// </summary>
            private void FontChangedHandler(object sender, EventArgs e)
            {
                ChangedPageHeaderHeight();
                Height = mPageHeaderHeight;
            }

            private void SizeChangedHandler(object sender, EventArgs e)
            {
                // Cleared so HitTest ignores the stacked area until a paint that cannot fit all
                // tabs sets it again.
                mStackedAreaRectangle = Rectangle.Empty;

                if (mTabList != null)
                {
                    ChangePageHeaderWidth();
                }

                Invalidate();
            }

            /// <summary>
            /// For example, a Font.Height of 15 gives 15 + 3 + 6 = 24.
            /// </summary>
            private int CalculatePageHeaderHeight()
            {
                return Font.Height + kDistanceToBottom + kDistanceToTop;
            }

            /// <summary>
            /// Unlike the other header, nothing is subtracted before dividing. Width 420 shared by
            /// 10 pages gives 42, raised to the minimum of 50; 3 pages give 140, clamped to 100.
            /// </summary>
            private int CalculatePageHeaderWidth(int totalWidth, int pageNumber)
            {
                if (pageNumber <= 0)
                {
                    return 0;
                }

                int headerWidth = totalWidth / pageNumber;
                if (headerWidth > kMaxPageHeaderWidth)
                {
                    headerWidth = kMaxPageHeaderWidth;
                }
                else if (headerWidth < kMinPageHeaderWidth)
                {
                    headerWidth = kMinPageHeaderWidth;
                }
                
                return headerWidth;
            }

            /// <summary>
            /// A result of 0 (no pages) leaves the width and its shapes as they were; the shapes
            /// are rebuilt only when the width really changes.
            /// </summary>
            private void ChangePageHeaderWidth()
            {
                int newPageHeaderWidth = CalculatePageHeaderWidth(Width, mTabList.Count);
                if (newPageHeaderWidth == 0)
                {
                    return;
                }

                if (mPageHeaderWidth != newPageHeaderWidth)
                {
                    mPageHeaderWidth = newPageHeaderWidth;
                    OnPageHeaderWidthChanged();
                }
            }

            /// <summary>
            /// Rebuilds the rectangle, outline path and bitmap for the new width at the current
            /// height, disposing the previous path and bitmap.
            /// </summary>
            private void OnPageHeaderWidthChanged()
            {
                mPageHeaderRectangle = new Rectangle(Point.Empty, new Size(mPageHeaderWidth, mPageHeaderHeight));

                if (mPageHeaderPath != null)
                {
                    mPageHeaderPath.Dispose();
                }

                mPageHeaderPath = CreatePageHeadPath(mPageHeaderWidth, mPageHeaderHeight, kRoundRadius);

                if (mThumbnailImage != null)
                {
                    mThumbnailImage.Dispose();
                }
                mThumbnailImage = new Bitmap(mPageHeaderWidth, mPageHeaderHeight);
            }

            /// <summary>
            /// Only a real change in the computed height rebuilds the height-dependent objects.
            /// </summary>
            private void ChangedPageHeaderHeight()
            {
                int newPageHeaderHeight = CalculatePageHeaderHeight();

                if (mPageHeaderHeight != newPageHeaderHeight)
                {
                    mPageHeaderHeight = newPageHeaderHeight;
                    OnPageHeaderHeightChanged();
                }
            }

            /// <summary>
            /// Rebuilds the gradient brush, the stacked boundary and the stacked region for the new
            /// height. Width-dependent shapes are rebuilt only once a width exists, since at
            /// construction the height is computed before any width.
            /// </summary>
            private void OnPageHeaderHeightChanged()
            {
                if (mForeColorBrush != null)
                {
                    mForeColorBrush.Dispose();
                }
                mForeColorBrush = CreateGradientBrush(mPageHeaderHeight);

                if (mStackedBoundaryPath != null)
                {
                    mStackedBoundaryPath.Dispose();
                }
                mStackedBoundaryPath = CreateStackedBoundaryPath(mPageHeaderHeight, kRoundRadius);

                if (mStackedRegion != null)
                {
                    mStackedRegion.Dispose();
                }
                mStackedRegion = CreateStackedRegion(kStackedAreaWidth, mPageHeaderHeight, kRoundRadius);
                
                if (mPageHeaderWidth > 0)
                {
                    mPageHeaderRectangle = new Rectangle(Point.Empty, new Size(mPageHeaderWidth, mPageHeaderHeight));

                    if (mPageHeaderPath != null)
                    {
                        mPageHeaderPath.Dispose();
                    }

                    mPageHeaderPath = CreatePageHeadPath(mPageHeaderWidth, mPageHeaderHeight, kRoundRadius);

                    if (mThumbnailImage != null)
                    {
                        mThumbnailImage.Dispose();
                    }
                    mThumbnailImage = new Bitmap(mPageHeaderWidth, mPageHeaderHeight);
                }
                
            }

            /// <summary>
            /// Left click on a tab selects it; marker and non-tab codes are ignored, and base
            /// MouseDown subscribers see the new selection.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                int index = HitTest(e.Location);

                if (e.Button == MouseButtons.Left && index > -1 && index < mTabList.Count)
                {
                    mTabList.SelectedIndex = index;
                }

                base.OnMouseDown(e);
            }

            /// <summary>
            /// The hit result is recorded on every mouse up, including the negative codes, before
            /// deciding which menu, if any, to show.
            /// </summary>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                int index = HitTest(e.Location);
                mLastClickedTabIndex = index;

                if (index >= 0 && 
                    index < mTabList.Count && 
                    e.Button == MouseButtons.Right)
                {
                    mContextMenu.Show(this, new Point(e.X, e.Y));
                }
                else if (index == DRAW_ON_STACKED_AREA
                    && (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right))
                {
                    ContextMenu listContextMenu = CreateNameListMenu();
                    listContextMenu.Show(this, new Point(e.X, e.Y));

                }

                base.OnMouseUp(e);
            }

            /// <summary>
            /// One item per page tagged with its index, with separators bracketing the visible
            /// window exactly as in the other header.
            /// </summary>
            private ContextMenu CreateNameListMenu()
            {
                ContextMenu nameListMenu = new ContextMenu();
                for (int index = 0; index < mTabList.Count; ++index)
                {
                    if (index == mStartPosition && mStartPosition > 0)
                    {
                        nameListMenu.MenuItems.Add(new V12MenuItem("-"));
                    }

                    string pageName = mTabList[index].Text;
                    V12MenuItem menuItem = new V12MenuItem(pageName, NameListMenuHandler);
                    menuItem.Tag = index;
                    nameListMenu.MenuItems.Add(menuItem);

                    if (index == mEndPosition && mEndPosition < mTabList.Count - 1)
                    {
                        nameListMenu.MenuItems.Add(new V12MenuItem("-"));
                    }
                }

                return nameListMenu;
            }

            /// <summary>
            /// Unboxes the index stored in Tag and selects that page; the window scrolls to it on
            /// the next paint.
            /// </summary>
            private void NameListMenuHandler(object sender, EventArgs e)
            {
                V12MenuItem menuItem = (V12MenuItem)sender;
                int index = (int)menuItem.Tag;
                mTabList.SelectedIndex = index;
            }

            /// <summary>
            /// After the loop the rectangle sits just past the last visible tab, and the stacked
            /// area is moved there before testing. With width 70 and window 0 to 5, tabs cover x 0
            /// to 419 and the stacked area x 420 to 449.
            /// </summary>
            public int HitTest(Point pt)
            {
                Rectangle rectangle = mPageHeaderRectangle;

                for (int i = mStartPosition; i <= mEndPosition; ++i)
                {
                    if (rectangle.Contains(pt))
                    {
                        return i;
                    }
                    rectangle.Offset(mPageHeaderWidth, 0);
                }

                Rectangle stackedRectangle = mStackedAreaRectangle;
                if (!stackedRectangle.IsEmpty)
                {
                    stackedRectangle.Location = rectangle.Location;
                    if (stackedRectangle.Contains(pt))
                    {
                        return DRAW_ON_STACKED_AREA;
                    }
                }

                return NOT_TAB_PAGE;
            }

            /// <summary>
            /// Vertical gradient over the given height with seven stops. Six of them fall in the
            /// top half (0 to 0.5 in steps of 0.1) and the last at 1.0, so most of the shading
            /// change is near the top. The caller owns the brush and disposes the previous one.
            /// </summary>
            private LinearGradientBrush CreateGradientBrush(int height)
            {
                LinearGradientBrush gradientBrush = new LinearGradientBrush(Point.Empty,
                    new Point(0, height),
                    Color.White,
                    Color.Black);
                Color[] colors = new Color[] {
                        Color.FromArgb(255, 255, 255),
                        Color.FromArgb(241, 241, 241),
                        Color.FromArgb(234, 234, 234),
                        Color.FromArgb(227, 227, 227),
                        Color.FromArgb(221, 221, 221),
                        Color.FromArgb(215, 215, 215),
                        Color.FromArgb(204, 204, 204)
                    };
                float[] positions = new float[] { 0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 1.0f };
                ColorBlend colorBlend = new ColorBlend(7);
                colorBlend.Colors = colors;
                colorBlend.Positions = positions;
                gradientBrush.InterpolationColors = colorBlend;

                return gradientBrush;
            }

            public delegate void DropEventHandler(DropEventArgs e);
        }
    }
}

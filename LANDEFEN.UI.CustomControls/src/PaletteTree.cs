/*
 * Implements a scrollable, owner-drawn tree panel that lays out, paints and hit-tests
 * PaletteTreeItem rows through a PaletteTreeItemRoot, and adds collapse animation, splitter
 * dragging, keyboard navigation and drag-and-drop feedback on top of them. Item rectangles are
 * kept in tree coordinates by ComputeRects; painting, invalidation and hit tests shift them by
 * ScrollOffset, the negated scroll bar value. A SizeCacheValid flag lets OnPaint and
 * OnPaintBackground skip layout until a resize, a height change or an open-state change clears it.
 * The vertical scroll bar is created when the tree grows taller than the panel and removed when it
 * becomes shorter. Opening or closing an item goes through the shared mOpenItem, mAnimItem and
 * mAnimHeight fields, which timer ticks read until the last tick toggles Open and clears them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public class PaletteTree : System.Windows.Forms.Panel
    {
        #region data

        private const int kScollPadding = 0;

        /// <summary>
        /// Fallback row height returned by GetRowHeight when the root has no children; that row
        /// height sets the scroll bar's SmallChange and the step size for keyboard scrolling.
        /// </summary>
        internal const int kRowHeight = 36;
        private const int kDragInsertArrowHeight = 10;
        /// <summary>
        /// Pixel step used by the subtree scroll-into-view loop and ScrollAnimTick, and also the
        /// distance from the top of the view at which that scrolling stops.
        /// </summary>
        private const int kScrollIncrement = 5;
        /// <summary>
        /// Vertical distance by which DragAndDropHitTest re-probes around the pointer, and the
        /// width of the near-top and near-bottom drop zones it recognises.
        /// </summary>
        private const int kDragAndDropEpsilon = 10;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Root of the item hierarchy, created in the constructor; layout, painting, hit testing,
        /// selection and clearing calls all start from it.
        /// </summary>
        private PaletteTreeItemRoot mTopLevelItem;

        /// <summary>
        /// Bits kept in mFlags and read or changed only through GetFlag and SetFlag.
        /// </summary>
        [Flags]
        private enum TreeFlags
        {
            /// <summary>
            /// Set by CheckForScrollbar right after a layout pass; cleared on resize, on
            /// height-changing invalidation and on every open-state step so the next paint lays the
            /// tree out again.
            /// </summary>
            SizeCacheValid = 0x0001,
            /// <summary>
            /// Records whether the item was open when DoAnimation started; AnimTick uses it to
            /// choose between Percent and 1 - Percent, and OpenFlag exposes it.
            /// </summary>
            AnimOpen = 0x0002
        }

        private PaletteTree.TreeFlags mFlags = 0;
        /// <summary>
        /// Current animation offset in pixels, mAnimHeight times the tick's fraction; with
        /// mAnimHeight 144 and a fraction of 0.25 it is 36. ComputeRects also uses it to place
        /// mLastItemAnimItem.
        /// </summary>
        internal int mCurAnimOffset;
        /// <summary>
        /// Row after the animating item, or mLastItemAnimItem when that item has no next row. While
        /// it is non-null an animation is running and OnMouseDown and OnMouseUp return at once.
        /// </summary>
        internal PaletteTreeItem mAnimItem;
        /// <summary>
        /// Item whose Open state is being toggled; cleared when the toggle finishes.
        /// </summary>
        internal PaletteTreeItem mOpenItem;
        /// <summary>
        /// ChildrenHeight of the animating item captured when the animation starts, so later layout
        /// changes do not alter the animation distance.
        /// </summary>
        private int mAnimHeight;

        /// <summary>
        /// Exists only while the tree is taller than the panel; members that scroll check it for
        /// null first.
        /// </summary>
        private VScrollBar mScrollBar;

        /// <summary>
        /// Total tree height as returned by the root's ComputeRects; compared against Height to
        /// decide whether a scroll bar is needed.
        /// </summary>
        private int mTreeHeight;

        /// <summary>
        /// Item whose collapse button is under the pointer; its button is repainted when the
        /// pointer arrives and again when it leaves.
        /// </summary>
        private PaletteTreeItem mRolloverItem;

        /// <summary>
        /// Item that last received OnMouseEnter, so OnMouseMove and OnMouseLeave can send the
        /// matching OnMouseLeave exactly once.
        /// </summary>
        private PaletteTreeItem mMouseOverItem;
        /// <summary>
        /// Anchor for arrow-key navigation and letter capture; keyboard handling falls back to the
        /// base class while it is null.
        /// </summary>
        private PaletteTreeItem mLastSelected;

        /// <summary>
        /// Cached result of GetSelection; null means the cache is stale and the next call walks the
        /// tree again.
        /// </summary>
        internal List<PaletteTreeItem> mSelList;

        public enum HitType
        {
            OnTopOfItem,
            BetweenItemsTopCloser,
            BetweenItemsBottomCloser,
            AboveTree,
            JustBelowTree,
            CompletelyBelowTree
        }

        /// <summary>
        /// Result of DragAndDropHitTest. What TopItem and BottomItem hold depends on HitType;
        /// AboveTree and CompletelyBelowTree carry no items, and JustBelowTree and OnTopOfItem
        /// carry only TopItem.
        /// </summary>
        public class DragAndDropHitRecord
        {
            public DragAndDropHitRecord(PaletteTree.HitType type,
                                        PaletteTreeItem topItem,
                                        PaletteTreeItem bottomItem)
            {
                mHitType = type;
                mTopItem = topItem;
                mBottomItem = bottomItem;
            }

            private PaletteTree.HitType mHitType;

            public PaletteTree.HitType HitType
            {
                get { return mHitType; }
            }

            private PaletteTreeItem mTopItem;

            public PaletteTreeItem TopItem
            {
                get { return mTopItem; }
            }

            private PaletteTreeItem mBottomItem;

            public PaletteTreeItem BottomItem
            {
                get { return mBottomItem; }
            }
        }

        /// <summary>
        /// Key into the control's Events list, so no delegate field is stored until a handler is
        /// attached.
        /// </summary>
        private static readonly object ScrollChangedEvent = new object();

        public event System.EventHandler ScrollChanged
        {
            add { this.Events.AddHandler(ScrollChangedEvent, value); }
            remove { this.Events.RemoveHandler(ScrollChangedEvent, value); }
        }

        private static readonly object OpenChangedEvent = new object();

        public event System.EventHandler OpenChanged
        {
            add { this.Events.AddHandler(OpenChangedEvent, value); }
            remove { this.Events.RemoveHandler(OpenChangedEvent, value); }
        }

        private int mTreeLineIndentOffset = 25;

        [Localizable(true)]
        public int TreeLineIndentOffset
        {
            get { return mTreeLineIndentOffset; }
            set { mTreeLineIndentOffset = value; }
        }

        public PaletteTreeItem LastSelected
        {
            get { return mLastSelected; }
            set { mLastSelected = value; }
        }

        static System.Windows.Forms.Splitter msSplitter = new Splitter();
        private int mLevelOffset = 10;
        private bool mScrollBarOnRight = true;
        private int mCollapseButtonSize = 11;
        /// <summary>
        /// Splitter position as a fraction of the width; CheckForSplitterLocation and splitter
        /// dragging keep each column at least MinColumnWidth wide.
        /// </summary>
        private float mSplitterLocation = 0.5f;
        private int mMinColumnWidth = 100;

        private System.Drawing.Color mDefaultItemBackColor
            = System.Drawing.Color.FromArgb(245, 245, 248);
        private System.Drawing.Color mDefaultItemForeColor
            = System.Drawing.Color.Black;
        private System.Drawing.Color mDefaultItemActiveBorderColor
            = System.Drawing.Color.FromArgb(255, 153, 0);
        private System.Drawing.Color mDefaultItemSelectedForeColor
            = System.Drawing.Color.Black;
        private System.Drawing.Color mDefaultItemSelectedBackColor
            = System.Drawing.Color.FromArgb(255, 229, 191);

        private System.Drawing.Color mBorderColor = System.Drawing.Color.Red;
        private System.Drawing.Color mDividersColor = System.Drawing.Color.White;
        private float mBorderWidth = 4f;
        private bool mAnimation = true;
        private bool mKeySupport = true;
        private bool mShowBorder;
        private bool mDraggingSplitter;
        private bool mShowTreeLines;
        private int mRightMargin;
        private bool mUseSolidSelectionFill;
        /// <summary>
        /// Pending MakeVisible scroll timer; each MakeVisible call stops and replaces it.
        /// </summary>
        internal System.Windows.Forms.Timer mTimer;
        /// <summary>
        /// While true, OnSelectionChanged only drops the selection cache and raises no event.
        /// </summary>
        internal bool mIgnoreSelChange;
        private int mLeftMargin;
        private V12ToolTip mTooltip;
        private bool mOwnToolTip;
        private bool mCaptureItemByLetter;
        /// <summary>
        /// Placeholder row used as mAnimItem when the item being animated is the last one;
        /// ComputeRects moves it to the tree bottom minus the current animation offset.
        /// </summary>
        private PaletteTreeItem mLastItemAnimItem;
        private bool mShowSplitter;
        /// <summary>
        /// Together with mFastDoubleClickTimer and mSlowDoubleClickItem this detects a slow double
        /// click: a second plain left press on the same item after the system double-click time has
        /// passed but within 1500 ms.
        /// </summary>
        private System.Windows.Forms.Timer mSlowDoubleClickTimer;
        private System.Windows.Forms.Timer mFastDoubleClickTimer;
        private PaletteTreeItem mSlowDoubleClickItem;
        private bool mDrawFocusIndicator;

        #endregion data

        #region construction
        /// <summary>
        /// Enables double-buffered user painting with a full repaint on resize, then makes the
        /// panel selectable and a tab stop so it can take focus and receive keys.
        /// </summary>
        public PaletteTree()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // The root is created before InitializeComponent and before any layout, because every
            // later member reaches items through it.
            mTopLevelItem = new PaletteTreeItemRoot(this);

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.SetStyle(ControlStyles.Selectable, true);
            this.TabStop = true;

            mLastItemAnimItem = new PaletteTreeItem();
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Clears the root's children before disposing the designer container.
            if (disposing)
            {
                mTopLevelItem.Children.Clear();

                if (components != null)
                {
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
            components = new System.ComponentModel.Container();
        }
        #endregion
        #endregion

        [Localizable(true)]
        public int CollapseButtonSize
        {
            get { return mCollapseButtonSize; }
            set { mCollapseButtonSize = value; }
        }

        [Localizable(true)]
        public int RightMargin
        {
            get { return mRightMargin; }
            set { mRightMargin = value; }
        }

        public bool UseSolidSelectionFill
        {
            get { return mUseSolidSelectionFill; }
            set { mUseSolidSelectionFill = value; }
        }

        [Localizable(true)]
        public int LeftMargin
        {
            get { return mLeftMargin; }
            set { mLeftMargin = value; }
        }

        [Localizable(true)]
        public int MinColumnWidth
        {
            get { return mMinColumnWidth; }
            set { mMinColumnWidth = value; }
        }

        public bool DrawFocusIndicator
        {
            get { return mDrawFocusIndicator; }
            set { mDrawFocusIndicator = value; }
        }

        #region scrollchanged

        /// <summary>
        /// Raised after every scroll change, whether from the scroll bar, the wheel, the keys or
        /// animation, so listeners can follow the scroll position.
        /// </summary>
        protected virtual void OnScrollChanged(System.EventArgs e)
        {
            System.EventHandler a = (System.EventHandler)(this.Events[ScrollChangedEvent]);
            if (a != null)
            {
                a(this, e);
            }
        }
        #endregion

        /// <summary>
        /// Forces the next GetSelection call to rebuild its list from the items.
        /// </summary>
        protected internal void InvalidateSelection()
        {
            mSelList = null;
        }

        #region OpenChanged

        protected internal virtual void OnOpenChanged(System.EventArgs e, PaletteTreeItem item)
        {
            System.EventHandler a = (System.EventHandler)(this.Events[OpenChangedEvent]);
            if (a != null)
            {
                a(this, e);
            }
        }
        #endregion

        [Localizable(true)]
        public int LevelOffset
        {
            get { return mLevelOffset; }
            set { mLevelOffset = value; }
        }

        public bool ShowTreeLines
        {
            get { return mShowTreeLines; }
            set { mShowTreeLines = value; }
        }

        public System.Windows.Forms.VScrollBar ScrollBar
        {
            get { return mScrollBar; }
        }

        public bool ScrollBarOnRight
        {
            get { return mScrollBarOnRight; }
            // Rebuilds the scroll bar on the other side while keeping its position, capped at
            // Maximum - Height; a value of 300 with Maximum 410 and Height 200 becomes 210.
            set
            {
                if (mScrollBarOnRight == value)
                    return;

                // Without a scroll bar only the preference is stored; AddScrollBar reads it later.
                if (mScrollBar == null)
                {
                    mScrollBarOnRight = value;
                    return;
                }

                int scrollValue = mScrollBar.Value;
                RemoveScrollBar();

                mScrollBarOnRight = value;

                CheckForScrollbar();
                if (mScrollBar != null)
                    mScrollBar.Value = Math.Min((mScrollBar.Maximum - Height), scrollValue);

                Invalidate();
            }
        }

        public bool CaptureItemByLetter
        {
            get { return mCaptureItemByLetter; }
            set { mCaptureItemByLetter = value; }
        }

        public bool ShowBorder
        {
            get { return mShowBorder; }
            set { mShowBorder = value; Invalidate(); }
        }

        public bool ShowSplitter
        {
            get { return mShowSplitter; }
            set { mShowSplitter = value; Invalidate(); }
        }

        [Localizable(true)]
        public float SplitterLocation
        {
            get { return mSplitterLocation; }
            set { mSplitterLocation = value; Invalidate(); }
        }

        public Color BorderColor
        {
            get { return mBorderColor; }
            set { mBorderColor = value; Invalidate(); }
        }

        public Color DividersColor
        {
            get { return mDividersColor; }
            set { mDividersColor = value; Invalidate(); }
        }

        [Localizable(true)]
        public float BorderWidth
        {
            get { return mBorderWidth; }
            set { mBorderWidth = value; Invalidate(); }
        }

        public int TreeHeight
        {
            get { return mTreeHeight; }
        }

        public Color DefaultItemForeColor
        {
            get { return mDefaultItemForeColor; }
            set { mDefaultItemForeColor = value; }
        }

        public Color DefaultItemActiveBorderColor
        {
            get { return mDefaultItemActiveBorderColor; }
            set { mDefaultItemActiveBorderColor = value; }
        }

        public Color DefaultItemSelectedForeColor
        {
            get { return mDefaultItemSelectedForeColor; }
            set { mDefaultItemSelectedForeColor = value; }
        }

        public Color DefaultItemSelectedBackColor
        {
            get { return mDefaultItemSelectedBackColor; }
            set { mDefaultItemSelectedBackColor = value; }
        }

        public Color DefaultItemBackColor
        {
            get { return mDefaultItemBackColor; }
            set { mDefaultItemBackColor = value; }
        }

        public bool OwnToolTip
        {
            get { return mOwnToolTip; }
            set { mOwnToolTip = value; }
        }

        public V12ToolTip ToolTip
        {
            get { return mTooltip; }
            set { mTooltip = value; }
        }

        public void ClearSelection()
        {
            mTopLevelItem.ClearSelectionInChildren();
        }

        public void ClearSelectionExcept(PaletteTreeItem skipItem)
        {
            mTopLevelItem.ClearSelectionExcept(skipItem);
        }

        public void ClearIndication()
        {
            mTopLevelItem.ClearIndications();
        }

        public void ClearActive()
        {
            mTopLevelItem.ClearActive();
        }

        /// <summary>
        /// True when any bit of the given flag is set in mFlags.
        /// </summary>
        private bool GetFlag(PaletteTree.TreeFlags flag)
        {
            return ((mFlags & flag) != 0);
        }

        private void SetFlag(PaletteTree.TreeFlags flag, bool val)
        {
            if (val)
                mFlags |= flag;
            else
                mFlags &= ~flag;
        }

        public PaletteTreeItem RootItem
        {
            get { return mTopLevelItem; }
        }

        internal bool OpenFlag
        {
            get { return GetFlag(TreeFlags.AnimOpen); }
        }

        /// <summary>
        /// Exposes the root item as the top-level collection, so adding or removing children here
        /// changes the tree directly.
        /// </summary>
        public IPaletteTreeIndexer Children
        {
            get
            {
                return mTopLevelItem;
            }
        }

        /// <summary>
        /// Fires when the collection changes.
        /// </summary>
        public event System.EventHandler<ChildrenChangedEventArgs> ChildrenChanged
        {
            // Subscribers are attached to the root's own event, so only changes to top-level
            // children reach them through this event.
            add { mTopLevelItem.ChildrenChanged += value; }
            remove { mTopLevelItem.ChildrenChanged -= value; }
        }

        /// <summary>
        /// Subtracts the scroll bar width whenever the bar exists, on either side; with Width 300,
        /// LeftMargin 4 and a 17-pixel bar it is 279.
        /// </summary>
        public int ClientWidth
        {
            get
            {
                return this.Width - mLeftMargin - (mScrollBar == null ? 0 : mScrollBar.Width);
            }
        }

        /// <summary>
        /// Starts past the scroll bar only when the bar is visible and on the left.
        /// </summary>
        public int ClientLeft
        {
            get
            {
                if (IsScrollBarVisibleAndOnLeft)
                    return mScrollBar.Width + mLeftMargin;

                return mLeftMargin;
            }
        }

        public int ClientRight
        {
            get
            {
                if (IsScrollBarVisibleAndOnRight)
                    return ClientRectangle.Right - mScrollBar.Width;

                return ClientRectangle.Right;
            }
        }

        public bool IsScrollBarVisibleAndOnLeft
        {
            get { return mScrollBar != null && mScrollBar.Visible && !mScrollBarOnRight; }
        }

        public bool IsScrollBarVisibleAndOnRight
        {
            get { return mScrollBar != null && mScrollBar.Visible && mScrollBarOnRight; }
        }

        public void ClearSubtleHighlights()
        {
            mTopLevelItem.ClearSubtleHighlights();
            Invalidate();
        }

        #region properties
        public bool Animation
        {
            get { return mAnimation; }
            set { mAnimation = value; }
        }

        public bool KeySupport
        {
            get { return mKeySupport; }
            set { mKeySupport = value; }
        }
        #endregion properties

        #region scrolling

        /// <summary>
        /// Animated scroll that brings the item's bottom edge to the panel's bottom edge. The
        /// timer's Tag holds the start value in X and the target value in Y; an item with top 500
        /// and height 36 in a 300-pixel panel gives a target of 236.
        /// </summary>
        internal void MakeVisible(PaletteTreeItem item)
        {
            if (mScrollBar == null)
                return;

            // Stops and drops any earlier scroll animation so two timers never move the bar at
            // once.
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer = null;
            }

            mTimer = new FloatTimer(200, 10);
            mTimer.Tag = item.Rect.Top;
            mTimer.Tick += new EventHandler(timer_Tick);

            Point p = new Point(mScrollBar.Value, item.Rect.Top - Height + item.Rect.Height);
            mTimer.Tag = p;
            mTimer.Start();
        }

        internal void MakeVisible(PaletteTreeItem item, bool withAnimation)
        {
            if (withAnimation)
                MakeVisible(item);
            else
                MakeVisibleWithoutAnimation(item);
        }

        /// <summary>
        /// Moves the bar from start to target by the timer's Percent; from 0 to 236 at 0.5 it sets
        /// 118, and the last tick snaps to the target exactly.
        /// </summary>
        private void timer_Tick(object sender, System.EventArgs e)
        {
            if (mScrollBar == null)
                return;

            FloatTimer timer = (FloatTimer)sender;

            if (timer == null)
                return;

            mTimer = null;

            Point p = (Point)timer.Tag;

            try
            {
                if (timer.LastTick)
                {
                    mScrollBar.Value = p.Y;
                    ScrollBarChanged(this, new System.Windows.Forms.ScrollEventArgs(ScrollEventType.SmallIncrement, 0));
                }
                else
                {
                    int dist = (int)((p.Y - p.X) * timer.Percent);

                    mScrollBar.Value = p.X + dist;
                    ScrollBarChanged(this, new System.Windows.Forms.ScrollEventArgs(ScrollEventType.SmallIncrement, 0));
                }

            }
            catch (System.ArgumentOutOfRangeException)
            {
            }

            // Raised after each animation tick, whether or not the value could be set.
            if (AutoScrollTick != null)
                AutoScrollTick(this, new System.EventArgs());

            Invalidate();
        }

        /// <summary>
        /// Setting a hit repaints at once, through Invalidate and Update, so the drop indicator
        /// follows the drag without waiting for idle painting.
        /// </summary>
        public PaletteTree.DragAndDropHitRecord CurrentHit
        {
            get { return mCurrentHit; }
            set
            {
                mCurrentHit = value;
                Invalidate();
                Update();
            }
        }
        #endregion scrolling

        #region size and shape

        /// <summary>
        /// Does nothing while the size cache is valid; otherwise CheckForScrollbar performs layout
        /// and marks the cache valid again.
        /// </summary>
        private void ComputeSizes()
        {
            if (GetFlag(TreeFlags.SizeCacheValid))
                return;

            CheckForScrollbar();
        }

        /// <summary>
        /// Lays out every item and stores the resulting height; if the animation placeholder is in
        /// use it is moved to the bottom of the tree minus the current offset.
        /// </summary>
        public void ComputeRects()
        {
            mTreeHeight = mTopLevelItem.ComputeRects();

            if (mAnimItem == mLastItemAnimItem)
                mLastItemAnimItem.Rect = new Rectangle(ClientLeft, (mTreeHeight - mCurAnimOffset), 1, 1);
        }

        /// <summary>
        /// The scroll bar is added when the tree is taller than the panel and removed when it is
        /// shorter; at exactly equal heights the current state is kept.
        /// </summary>
        protected virtual void CheckForScrollbar()
        {
            ComputeRects();
            SetFlag(TreeFlags.SizeCacheValid, true);

            if (mTreeHeight > Height && mScrollBar == null)
                AddScrollBar();

            else if (mTreeHeight < Height && mScrollBar != null)
                RemoveScrollBar();

            if (mScrollBar != null)
                AdjustScrollBar();
        }

        /// <summary>
        /// Negated scroll value, added to a tree Y to get a panel Y; with the bar at 120, an item
        /// whose top is 200 is drawn at 80.
        /// </summary>
        public int ScrollOffset
        {
            get
            {
                return mScrollBar != null ? -mScrollBar.Value : 0;
            }
        }

        /// <summary>
        /// Keeps the bar inside the border by padding with the border width rounded up; a 4-pixel
        /// border gives an offset of 4 and a bar height of Height - 8.
        /// </summary>
        private void AddScrollBar()
        {
            int offset = 0;

            if (mShowBorder)
                offset = (int)Math.Ceiling(mBorderWidth);

            Padding = new System.Windows.Forms.Padding(offset, offset, offset, offset);

            mScrollBar = new VScrollBar();
            mScrollBar.BackColor = Color.LightGray;
            mScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;

            if (mScrollBarOnRight)
            {
                mScrollBar.Anchor |= AnchorStyles.Right;
                mScrollBar.Location = new Point(ClientRectangle.Right - mScrollBar.Width - offset, offset);
            }
            else
            {
                mScrollBar.Anchor |= AnchorStyles.Left;
                mScrollBar.Location = new Point(offset, offset);
            }

            mScrollBar.Height = Height - offset * 2;
            mScrollBar.Value = 0;
            mScrollBar.Scroll += new ScrollEventHandler(ScrollBarChanged);

            // Items are laid out again because adding the bar narrows the client area.
            mTreeHeight = mTopLevelItem.ComputeRects();
            Controls.Add(mScrollBar);
        }

        private void ScrollBarChanged(object sender, ScrollEventArgs e)
        {
            Invalidate();
            OnScrollChanged(new System.EventArgs());
        }

        /// <summary>
        /// Sets Maximum to the tree height plus 10 and LargeChange to the panel height. Code that
        /// scrolls caps values at Maximum - Height; with a tree of 800 and a panel of 300 that
        /// limit is 510.
        /// </summary>
        private void AdjustScrollBar()
        {
            int offset = 0;

            if (mShowBorder)
                offset = (int)Math.Ceiling(mBorderWidth);

            if (mScrollBarOnRight)
                ScrollBar.Location = new Point(ClientRectangle.Right - mScrollBar.Width - offset, offset);
            else
                ScrollBar.Location = new Point(offset, offset);

            mScrollBar.Height = Height - offset * 2;

            mScrollBar.Minimum = 0;
            mScrollBar.Maximum = mTreeHeight + 10;
            mScrollBar.LargeChange = Height;
            mScrollBar.SmallChange = GetRowHeight();

            // when shrinking the height of the tree, the scrollbar position may be below the max scroll value
            if (mScrollBar.Value + Height > mTreeHeight)
            {
                mScrollBar.Value = mScrollBar.Maximum - Height;
                Invalidate();
                Update();

                OnScrollChanged(new System.EventArgs());
            }
        }

        /// <summary>
        /// Uses the first top-level row's height as the step for SmallChange and keyboard
        /// scrolling.
        /// </summary>
        private int GetRowHeight()
        {
            if (RootItem.Children.Count > 0)
                return RootItem.Children[0].Height;

            return kRowHeight;
        }

        /// <summary>
        /// Restores zero padding and lays out again, because the client area widens once the bar is
        /// gone.
        /// </summary>
        private void RemoveScrollBar()
        {
            Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            Controls.Remove(mScrollBar);
            mScrollBar = null;
            mTreeHeight = mTopLevelItem.ComputeRects();
        }

        #endregion size and shape

        #region drawing
        /// <summary>
        /// Layout runs before any item paints, so painting always sees current rectangles.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            ComputeSizes();
            mTopLevelItem.OnPaint(e);

            // fix up clipping
            Rectangle rect = new Rectangle(0, 0, Width, Height);
            e.Graphics.SetClip(rect);

            if (mCurrentHit != null)
                DrawDragAndDropBars(e);

            if (mShowBorder)
                DrawBorder(e);

            if (mShowTreeLines)
                DrawTreeLines(e);
        }

        /// <summary>
        /// Dotted pen: one pixel on, two off.
        /// </summary>
        private void DrawTreeLines(PaintEventArgs e)
        {
            Pen p;
            p = new Pen(Color.Black, 1);
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            p.DashPattern = new float[] { 1, 2 };

            DrawTreeLines(mTopLevelItem, e, p);
            p.Dispose();
        }

        /// <summary>
        /// For each child, draws a vertical segment from the previous Y down to the child's middle
        /// and then a branch to TreeBranchRight, then recurses into open children. A child spanning
        /// 100 to 136 with ScrollOffset -50 has its branch at 68.
        /// </summary>
        private void DrawTreeLines(PaletteTreeItem item, PaintEventArgs e, Pen p)
        {
            if (item.Children == null)
                return;

            int lastY;
            Point top, bot, right;

            // Lines under a non-root parent start 4 pixels above its bottom edge; under the root
            // they start at the scrolled top of the tree.
            if (item == mTopLevelItem)
                lastY = ScrollOffset;
            else
            {
                Rectangle rect = item.Rect;
                lastY = rect.Bottom - 4 + ScrollOffset;
            }

            // Y values above the view are clamped to 0 so vertical lines for rows scrolled off the
            // top still start at the panel's top edge.
            if (lastY < 0)
                lastY = 0;

            int x = item.TreeLinePosition;
            for (int i = 0; i < item.Children.Count; ++i)
            {
                PaletteTreeItem it = item.Children[i];
                Rectangle r = it.Rect;
                int y = (r.Top + it.Rect.Bottom) / 2 + ScrollOffset;
                if (y < 0)
                    y = 0;

                top = new Point(x, lastY);
                bot = new Point(x, y);
                right = new Point(it.TreeBranchRight, y);

                e.Graphics.DrawLine(p, top, bot);

                // A branch whose row has been clamped to 0 is scrolled out of view, so only its
                // vertical part is drawn.
                if (y > 0)
                    e.Graphics.DrawLine(p, bot, right);

                lastY = y;

                if (it.Open)
                    DrawTreeLines(it, e, p);
            }
        }

        protected virtual void DrawBorder(PaintEventArgs e)
        {
            Pen p = new Pen(mBorderColor, mBorderWidth);

            // One pixel less in each size keeps the right and bottom edges inside the panel.
            Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);

            e.Graphics.DrawRectangle(p, rect);
            p.Dispose();
        }

        /// <summary>
        /// For a hit between rows, draws a double line at the boundary with a triangle at each end;
        /// for OnTopOfItem, draws a triangle at each side spanning the target row's full height.
        /// </summary>
        private void DrawDragAndDropBars(PaintEventArgs e)
        {
            int y;

            if (mCurrentHit.HitType != PaletteTree.HitType.OnTopOfItem)
            {
                // The line sits at the bottom of TopItem, otherwise at the top of BottomItem,
                // otherwise at the top of the panel for AboveTree or below the last row.
                if (mCurrentHit.TopItem != null)
                    y = mCurrentHit.TopItem.Rect.Bottom + ScrollOffset;

                else if (mCurrentHit.BottomItem != null)
                    y = mCurrentHit.BottomItem.Rect.Top + ScrollOffset;

                else if (mCurrentHit.HitType == PaletteTree.HitType.AboveTree)
                    y = 0;

                else
                    y = TreeHeight + ScrollOffset;

                int indent;

                // Whole-width hits start at ClientLeft; the other cases start 5 pixels left of the
                // relevant item's IndentLevel. JustBelowTree lands in the final case and always
                // carries a TopItem from DragAndDropHitTest.
                if (mCurrentHit.HitType == PaletteTree.HitType.AboveTree ||
                    mCurrentHit.HitType == PaletteTree.HitType.CompletelyBelowTree)
                    indent = ClientLeft;

                else if (mCurrentHit.HitType == PaletteTree.HitType.BetweenItemsTopCloser)
                    indent = mCurrentHit.TopItem.IndentLevel + 10 - 15;

                else if (mCurrentHit.HitType == PaletteTree.HitType.BetweenItemsBottomCloser)
                    indent = mCurrentHit.BottomItem.IndentLevel + 10 - 15;

                else
                    indent = mCurrentHit.TopItem.IndentLevel + 10 - 15;

                Pen p = new Pen(Color.Black, 1);
                // Two horizontal lines, 2 pixels apart, centred on y.
                e.Graphics.DrawLine(p, new Point(indent, y - 1), new Point(ClientRight - 10, y - 1));
                e.Graphics.DrawLine(p, new Point(indent, y + 1), new Point(ClientRight - 10, y + 1));
                p.Dispose();

                Brush b = new SolidBrush(Color.Black);

                // The arrow triangles are 20 pixels tall and 10 pixels deep.
                Point p1 = new Point(indent, y - 10);
                Point p2 = new Point(indent, y + 10);
                Point p3 = new Point(indent + 10, y);

                e.Graphics.FillPolygon(b, new Point[] { p1, p2, p3 });

                p1 = new Point(ClientRight - 1, y - 10);
                p2 = new Point(ClientRight - 1, y + 10);
                p3 = new Point(ClientRight - 10 - 1, y);

                e.Graphics.FillPolygon(b, new Point[] { p1, p2, p3 });

                b.Dispose();

                return;
            }

            Rectangle rTop = mCurrentHit.TopItem.Rect;
            int top = rTop.Top + ScrollOffset;

            Rectangle bTop = mCurrentHit.TopItem.Rect;
            int bottom = bTop.Bottom + ScrollOffset;

            Brush brush = new SolidBrush(Color.Black);
            Point p11 = new Point(ClientLeft, top);
            Point p12 = new Point(ClientLeft, bottom);
            Point p13 = new Point(ClientLeft + 10, (top + bottom) / 2);

            e.Graphics.FillPolygon(brush, new Point[] { p11, p12, p13 });

            p11 = new Point(ClientRight - 1, top);
            p12 = new Point(ClientRight - 1, bottom);
            p13 = new Point(ClientRight - 10 - 1, (top + bottom) / 2);
            e.Graphics.FillPolygon(brush, new Point[] { p11, p12, p13 });

            brush.Dispose();
        }

        /// <summary>
        /// Fills the panel white first, then lets the items paint their backgrounds over it after a
        /// layout pass.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // fix up clipping
            Rectangle rect = new Rectangle(0, 0, Width, Height);
            e.Graphics.SetClip(rect);

            Brush brush = new SolidBrush(Color.White);
            e.Graphics.FillRectangle(brush, rect);
            brush.Dispose();

            ComputeSizes();
            mTopLevelItem.OnPaintBackground(e);

            // fix up clipping
            Rectangle rect1 = new Rectangle(0, 0, Width, Height);
            e.Graphics.SetClip(rect1);
        }
        #endregion drawing

        #region handling a resize
        /// <summary>
        /// CheckForScrollbar lays out with the new size and sets the cache flag; the flag is then
        /// cleared so the next paint lays out again.
        /// </summary>
        protected override void OnResize(System.EventArgs eventargs)
        {
            base.OnResize(eventargs);
            CheckForScrollbar();
            CheckForSplitterLocation();
            SetFlag(TreeFlags.SizeCacheValid, false);
        }

        /// <summary>
        /// Keeps both columns at least MinColumnWidth wide. At width 300 with a minimum of 100, 0.2
        /// becomes 0.333 and 0.8 becomes 0.667; a panel narrower than the minimum leaves the
        /// fraction unchanged.
        /// </summary>
        private void CheckForSplitterLocation()
        {
            if (Width < MinColumnWidth)
                return;

            int test = (int)(Width * mSplitterLocation);

            if (test < MinColumnWidth)
            {
                mSplitterLocation = (float)MinColumnWidth / (float)Width;
                return;
            }

            if (Width - test < MinColumnWidth)
                mSplitterLocation = (float)(Width - MinColumnWidth) / (float)Width;
        }
        #endregion handling a resize

        #region invalidation

        /// <summary>
        /// A height change invalidates the layout and the whole panel; otherwise only the item's
        /// rectangle, moved into panel coordinates, is repainted.
        /// </summary>
        internal void Invalidate(PaletteTreeItem item, bool heightChange)
        {
            if (heightChange)
            {
                SetFlag(TreeFlags.SizeCacheValid, false);
                Invalidate();
                return;
            }

            Rectangle rect = item.Rect;

            if (mScrollBar != null)
                rect.Offset(new Point(0, -mScrollBar.Value));

            Invalidate(rect);
        }
        #endregion invalidation

        #region handling the mouse

        /// <summary>
        /// The pointer counts as over the splitter within 3 pixels of it; at 0.5 of a 280-pixel
        /// client width starting at 0, any X from 137 to 143 matches.
        /// </summary>
        private bool OverSplitter(MouseEventArgs e)
        {
            if (!ShowSplitter)
                return false;

            int width = ClientWidth;
            int x = (int)(SplitterLocation * width + ClientLeft);

            return (Math.Abs(x - e.X) < 4);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (mDraggingSplitter)
            {
                // Positions that would make either column narrower than MinColumnWidth are
                // ignored; with ClientLeft 0, a width of 300 and a minimum of 100, an X of 180
                // sets 0.6, and an X of 250 is ignored.
                if (e.X < ClientLeft + mMinColumnWidth || e.X > ClientRight - mMinColumnWidth)
                    return;

                float test = (float)(e.X - ClientLeft) / ClientWidth;
                SplitterLocation = test;
                return;
            }

            if (OverSplitter(e))
            {
                Cursor = Cursors.VSplit;
                return;
            }

            Cursor = Cursors.Default;

            // A collapse button under the pointer shows the hand cursor; its button is repainted
            // when the pointer arrives and when it leaves.
            PaletteTreeItem item = mTopLevelItem.FindCollapseButton(e);

            if (item != null)
            {
                Cursor = Cursors.Hand;

                if (mRolloverItem != item)
                {
                    item.InvalidateTreeButton(ScrollOffset);
                    mRolloverItem = item;
                }

            }
            else
            {
                Cursor = Cursors.Default;

                if (mRolloverItem != null)
                {
                    mRolloverItem.InvalidateTreeButton(ScrollOffset);
                    mRolloverItem = null;
                }
            }

            // Forwards the move to the item under the pointer and converts changes of that item
            // into leave and enter calls.
            item = mTopLevelItem.FindItem(e, ScrollOffset);
            if (item != null)
                item.OnMouseMove(e);

            if (item != mMouseOverItem)
            {
                if (mMouseOverItem != null)
                    mMouseOverItem.OnMouseLeave(new System.EventArgs());

                mMouseOverItem = item;

                if (mMouseOverItem != null)
                    mMouseOverItem.OnMouseEnter(new System.EventArgs());
            }
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);

            if (mMouseOverItem != null)
            {
                mMouseOverItem.OnMouseLeave(e);
                mMouseOverItem = null;
            }
        }

        /// <summary>
        /// Restarts both windows for a new item: the slow one lasts 1500 ms and the fast one lasts
        /// the system double-click time.
        /// </summary>
        private void StartSlowDoubleClickTimer(PaletteTreeItem item)
        {
            if (mSlowDoubleClickTimer != null)
            {
                mSlowDoubleClickTimer.Stop();
                mSlowDoubleClickTimer = null;
                mSlowDoubleClickItem = null;
            }

            if (mFastDoubleClickTimer != null)
            {
                mFastDoubleClickTimer.Stop();
                mFastDoubleClickTimer = null;
            }

            mSlowDoubleClickItem = item;
            mSlowDoubleClickTimer = new System.Windows.Forms.Timer();
            mSlowDoubleClickTimer.Interval = 1500;
            mSlowDoubleClickTimer.Tick += new EventHandler(SlowDoubleClickHandler);
            mSlowDoubleClickTimer.Start();

            mFastDoubleClickTimer = new System.Windows.Forms.Timer();
            mFastDoubleClickTimer.Interval = SystemInformation.DoubleClickTime;
            mFastDoubleClickTimer.Tick += new EventHandler(FastDoubleClickHandler);
            mFastDoubleClickTimer.Start();

        }

        /// <summary>
        /// The slow window expired, so the next click starts over.
        /// </summary>
        private void SlowDoubleClickHandler(object sender, System.EventArgs e)
        {
            mSlowDoubleClickTimer.Stop();
            mSlowDoubleClickTimer = null;
            mSlowDoubleClickItem = null;
        }

        /// <summary>
        /// Once the fast window closes, a further click on the same item can count as a slow double
        /// click.
        /// </summary>
        private void FastDoubleClickHandler(object sender, System.EventArgs e)
        {
            mFastDoubleClickTimer.Stop();
            mFastDoubleClickTimer = null;
        }

        /// <summary>
        /// A normal double click cancels slow-double-click detection; double clicks on a collapse
        /// button do not reach the item.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            StopSlowDoubleClickTimers();

            PaletteTreeItem item = mTopLevelItem.FindCollapseButton(e);

            if (item != null)
                return;

            item = mTopLevelItem.FindItem(e, ScrollOffset);

            if (item != null)
                item.OnMouseDoubleClick(e);

        }

        private void StopSlowDoubleClickTimers()
        {
            if (mSlowDoubleClickTimer != null)
            {
                mSlowDoubleClickTimer.Stop();
                mSlowDoubleClickTimer = null;
            }

            if (mFastDoubleClickTimer != null)
            {
                mFastDoubleClickTimer.Stop();
                mFastDoubleClickTimer = null;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus so the keyboard handlers below receive keys after a click.
            Focus();

            // Presses during a collapse animation are ignored, so layout cannot change in the
            // middle of a step.
            if (mAnimItem != null)
                return;

            if (OverSplitter(e))
            {
                mDraggingSplitter = true;
                return;
            }

            PaletteTreeItem item1 = mTopLevelItem.FindCollapseButton(e);

            PaletteTreeItem item = mTopLevelItem.FindItem(e, ScrollOffset);

            if (e.Button == MouseButtons.Left
                 && (ModifierKeys & Keys.Shift) == 0
                 && (ModifierKeys & Keys.Control) == 0
                 && (ModifierKeys & Keys.Alt) == 0)
            {
                // If the system double-click time is 500 ms, a second plain left press on the same
                // item at 800 ms is a slow double click; one at 300 ms restarts the timers
                // instead.
                if (mSlowDoubleClickTimer != null
                     && (mSlowDoubleClickItem == item)
                     && mFastDoubleClickTimer == null
                     && item1 == null)
                {
                    mSlowDoubleClickTimer.Stop();
                    mSlowDoubleClickTimer = null;
                    mSlowDoubleClickItem = null;
                    OnMouseSlowDoubleClick(e);
                }
                else if (item1 != null)
                {
                    StopSlowDoubleClickTimers();
                }
                else
                {
                    StartSlowDoubleClickTimer(item);
                }

            }

            // A collapse button press toggles the item's open state, and the item under the
            // pointer still receives OnMouseDown.
            if (item1 != null)
                DoAnimation(item1);

            if (item != null)
                item.OnMouseDown(e);
        }

        private bool IsLastItem(PaletteTreeItem item)
        {
            if (item.NextItem == null)
                return true;

            return false;
        }

        /// <summary>
        /// Toggles a last item at once, without animation, lays out again and scrolls its new
        /// children into view. After closing, the scroll bar is rechecked, because the tree may now
        /// fit.
        /// </summary>
        private void UpdateLastItemOpenState(PaletteTreeItem item, bool withAnimation)
        {
            mOpenItem = item;
            item.Open = !item.Open;
            SetFlag(TreeFlags.SizeCacheValid, false);
            ComputeRects();

            MakeWholeSubTreeVisible(mOpenItem, withAnimation);

            Invalidate();

            bool wasOpen = mOpenItem.Open;
            mOpenItem = null;

            if (!wasOpen)
            {
                CheckForScrollbar();
                Invalidate();
                Update();

                OnScrollChanged(new System.EventArgs());
            }
        }

        private void MakeWholeSubTreeVisible(PaletteTreeItem topItem, bool withAnimation)
        {
            if (withAnimation)
                MakeWholeSubTreeVisibleWithAnimation(topItem);

            else
                MakeWholeSubTreeVisibleWithoutAnimation(topItem);
        }

        /// <summary>
        /// Animation timer that remembers the item whose subtree it scrolls into view, so clearing
        /// mOpenItem afterwards does not affect it.
        /// </summary>
        private class ScrollTimer : FloatTimer
        {
            private PaletteTreeItem mTopItem;

            public PaletteTreeItem TopItem
            {
                get { return mTopItem; }
            }

            public ScrollTimer(int interval, int numSteps, PaletteTreeItem topItem) : base(interval, numSteps)
            {
                mTopItem = topItem;
            }
        }

        /// <summary>
        /// Only starts scrolling when the item is open, its subtree extends below the view and a
        /// scroll bar exists.
        /// </summary>
        private void MakeWholeSubTreeVisibleWithAnimation(PaletteTreeItem topItem)
        {
            if (topItem != null
                 && topItem.Open
                 && !IsWholeSubTreeVisible(topItem)
                 && ScrollBar != null)
            {
                ScrollTimer timer = new ScrollTimer(200, 100, mOpenItem);
                timer.Tick += new EventHandler(ScrollAnimTick);
                timer.Start();
            }
        }

        /// <summary>
        /// Same conditions as the animated form, but the scrolling finishes before returning, with
        /// a single repaint and notification at the end.
        /// </summary>
        private void MakeWholeSubTreeVisibleWithoutAnimation(PaletteTreeItem topItem)
        {
            if (topItem != null
                && topItem.Open
                && !IsWholeSubTreeVisible(topItem)
                && ScrollBar != null)
            {
                // Steps down 5 pixels at a time until the whole subtree shows. It stops when the
                // opened item's top would scroll above the view, so the parent row stays visible.
                // It runs only while the value is below the farthest reachable value.
                while (ScrollBar.Value >= ScrollBar.Minimum && ScrollBar.Value < mScrollBar.Maximum - Height)
                {
                    if (topItem.Rect.Top + ScrollOffset < kScrollIncrement)
                        break;

                    if (ScrollBar != null)
                        ScrollBar.Value = Clamp(ScrollBar.Value + kScrollIncrement,
                            ScrollBar.Minimum, mScrollBar.Maximum - Height);

                    if (IsWholeSubTreeVisible(topItem))
                        break;
                }

                Invalidate();
                OnScrollChanged(new System.EventArgs());
            }
        }

        /// <summary>
        /// Each step sets the offset to mAnimHeight times the fraction, for example 144 times 0.3
        /// gives 43. The last step toggles Open, scrolls the subtree into view and clears the
        /// animation state, which lets mouse input through again.
        /// </summary>
        private void UpdateItemOpenStateOnPercent(float percent, bool lastPercent, bool withAnimation)
        {
            if (mOpenItem == null || mAnimItem == null)
                return;

            mCurAnimOffset = (int)(mAnimHeight * percent);

            if (lastPercent)
            {
                mOpenItem.Open = !mOpenItem.Open;

                Invalidate();
                MakeWholeSubTreeVisible(mOpenItem, withAnimation);

                mAnimItem = null;
                mOpenItem = null;
            }

            SetFlag(TreeFlags.SizeCacheValid, false);
            Invalidate();
            Update();

            OnScrollChanged(new System.EventArgs());
        }

        /// <summary>
        /// Opens a closed item immediately without animation; null or already open items are
        /// ignored. The animation fields are filled only so the final step can run at once.
        /// </summary>
        public void OpenItem(PaletteTreeItem item)
        {
            if (item == null)
                return;

            if (!item.Open)
            {
                if (IsLastItem(item))
                {
                    UpdateLastItemOpenState(item, false);
                    return;
                }

                mOpenItem = item;
                mAnimItem = item.NextItem;
                mAnimHeight = item.ChildrenHeight;
                UpdateItemOpenStateOnPercent(1, true, false);
            }
        }
        /// <summary>
        /// Starts an open or close toggle. With animation, ticks call UpdateItemOpenStateOnPercent
        /// until the last tick; without it the final step runs at once.
        /// </summary>
        public void DoAnimation(PaletteTreeItem item)
        {
            if (item == null)
                return;

            if (IsLastItem(item))
                mAnimItem = mLastItemAnimItem;

            else
                mAnimItem = item.NextItem;

            mOpenItem = item;
            mAnimHeight = item.ChildrenHeight;

            SetFlag(TreeFlags.AnimOpen, item.Open);

            if (mAnimation)
            {
                FloatTimer timer = new FloatTimer(200, 10);
                timer.Tick += new EventHandler(AnimTick);

                timer.Start();
            }
            else
            {
                UpdateItemOpenStateOnPercent(1, true, true);
            }
        }

        protected virtual void OnMouseSlowDoubleClick(MouseEventArgs e)
        {
            PaletteTreeItem item = mTopLevelItem.FindCollapseButton(e);

            if (item != null)
                return;

            item = mTopLevelItem.FindItem(e, ScrollOffset);

            if (item != null)
                item.OnMouseSlowDoubleClick(e);

        }

        /// <summary>
        /// Ends any splitter drag, unless an animation is running, and forwards the release to the
        /// item under the pointer; releases on collapse buttons are not forwarded.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (mAnimItem != null)
                return;

            mDraggingSplitter = false;

            PaletteTreeItem item = mTopLevelItem.FindCollapseButton(e);

            if (item != null)
                return;

            item = mTopLevelItem.FindItem(e, ScrollOffset);

            if (item != null)
                item.OnMouseUp(e);
        }

        /// <summary>
        /// When closing an item that was open, the offset grows from 0 to mAnimHeight; when
        /// opening, it shrinks from mAnimHeight to 0.
        /// </summary>
        private void AnimTick(object sender, System.EventArgs e)
        {
            FloatTimer timer = (FloatTimer)sender;

            if (GetFlag(TreeFlags.AnimOpen))
                UpdateItemOpenStateOnPercent(timer.Percent, timer.LastTick, true);
            else
                UpdateItemOpenStateOnPercent(1 - timer.Percent, timer.LastTick, true);

        }

        /// <summary>
        /// Follows the last child down through open descendants and tests only the bottom of the
        /// deepest row; a bottom of 520 at ScrollOffset -250 lies at 270, which is visible in a
        /// 300-pixel panel.
        /// </summary>
        public bool IsWholeSubTreeVisible(PaletteTreeItem item)
        {
            if (item.Children.Count == 0)
                return true;

            PaletteTreeItem lastItem = item.Children[item.Children.Count - 1];

            if (lastItem.HasAnyChildren && lastItem.Open)
                return IsWholeSubTreeVisible(lastItem);
            else
                return (lastItem.Rect.Bottom + ScrollOffset) < Height;
        }

        /// <summary>
        /// Scrolls down 5 pixels per tick and stops when the opened item's top comes within 5
        /// pixels of the view's top or the whole subtree is visible.
        /// </summary>
        private void ScrollAnimTick(object sender, System.EventArgs e)
        {
            ScrollTimer timer = (ScrollTimer)sender;

            if (timer.TopItem.Rect.Top + ScrollOffset < kScrollIncrement)
            {
                timer.Stop();
                return;
            }

            if (ScrollBar != null)
            {
                ScrollBar.Value = Clamp(ScrollBar.Value + kScrollIncrement, ScrollBar.Minimum,
                                                              mScrollBar.Maximum - Height);
                Invalidate();
                Update();
                OnScrollChanged(new System.EventArgs());
            }
            if (IsWholeSubTreeVisible(timer.TopItem))
                timer.Stop();
        }

        /// <summary>
        /// Limits value to the range from minimum to maximum; Clamp(515, 0, 510) returns 510.
        /// </summary>
        private int Clamp(int value, int minimum, int maximum)
        {
            return System.Math.Max(minimum, System.Math.Min(value, maximum));
        }


        #region SelectioChanged

        public event System.EventHandler SelectionChanged;

        /// <summary>
        /// The cache is always dropped; the event and clearing of indications are skipped while
        /// mIgnoreSelChange is set.
        /// </summary>
        protected internal virtual void OnSelectionChanged(System.EventArgs e)
        {
            mSelList = null;

            if (mIgnoreSelChange)
                return;

            ClearIndication();

            if (SelectionChanged != null)
            {
                this.SelectionChanged(this, e);
            }
        }
        #endregion ActiveChanged
        #region active Changd

        protected internal virtual void OnActiveChanged(System.EventArgs e)
        {
        }
        #endregion ActiveChanged

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            if (mScrollBar != null)
            {
                // Each 120-unit wheel notch moves by one SmallChange, and rolling away from the
                // user scrolls up; Delta 120 with a SmallChange of 36 moves from 100 to 64.
                // Integer division makes deltas under 120 scroll nothing.
                int delta = mScrollBar.Value - (((e.Delta / 120) * mScrollBar.SmallChange));

                if (delta > mScrollBar.Maximum - Height)
                    delta = mScrollBar.Maximum - Height;
                else if (delta < mScrollBar.Minimum)
                    delta = mScrollBar.Minimum;
                mScrollBar.Value = delta;

                Invalidate();
                Update();
                OnScrollChanged(new System.EventArgs());
            }
        }

        /// <summary>
        /// Walks every ancestor up to the root; later matches overwrite earlier ones, so the
        /// outermost selected ancestor is returned, or the item itself if none is selected.
        /// </summary>
        public PaletteTreeItem GetParentInSelection(PaletteTreeItem item)
        {
            PaletteTreeItem orig = item;
            List<PaletteTreeItem> list = GetSelection();

            while (item.Parent != null && !(item is PaletteTreeItemRoot))
            {
                foreach (PaletteTreeItem i in list)
                {
                    if (i == item.Parent)
                    {
                        orig = i;
                        break;
                    }
                }

                item = item.Parent;
            }

            return orig;
        }
        #endregion handling the mouse

        #region handling the keyboard

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (!KeySupport)
                return base.ProcessDialogKey(keyData);


            if (keyData == Keys.F2)
            {
                // F2 renames only when exactly one item is selected; otherwise the key continues
                // to the checks below.
                List<PaletteTreeItem> selectedItems = GetSelection();
                if (selectedItems.Count == 1)
                    return selectedItems[0].EditItemNameOnF2Down();
            }

            if (mLastSelected == null)
                return base.ProcessDialogKey(keyData);

            switch (keyData)
            {
                case Keys.Left:
                    mLastSelected.OnLeftKeyDown();
                    break;

                case Keys.Right:
                    mLastSelected.OnRightKeyDown();
                    break;

                case Keys.Up:
                    mLastSelected.OnUpkeyDown();
                    break;

                case Keys.Down:
                    mLastSelected.OnDownKeyDown();
                    break;
            }

            // Reads mLastSelected again, so the view scrolls to the item it refers to once the key
            // handler has returned, and the arrow key is reported as handled.
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    MakeVisibleWithoutAnimation(mLastSelected);
                    return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Moves down a row at a time until the item's bottom fits, then up until its top shows.
        /// With Height 300, a bottom of 400 and rows of 36, the value goes 36, 72, 108 and stops at
        /// 292.
        /// </summary>
        private void MakeVisibleWithoutAnimation(PaletteTreeItem item)
        {
            if (mScrollBar != null)
            {
                while (item.Rect.Bottom - mScrollBar.Value > Height)
                {
                    // Stops at the farthest value code allows, so an item that can never fit does
                    // not loop forever.
                    if (mScrollBar.Value == (mScrollBar.Maximum - Height))
                        break;

                    mScrollBar.Value = Math.Min((mScrollBar.Maximum - Height),
                                                              mScrollBar.Value + GetRowHeight());
                }

                while (item.Rect.Top - mScrollBar.Value < 0 && mScrollBar.Value != 0)
                {
                    mScrollBar.Value = Math.Max(mScrollBar.Value - GetRowHeight(), 0);
                }

                Invalidate();
                OnScrollChanged(new System.EventArgs());
            }
        }

        protected override bool ProcessDialogChar(char charCode)
        {
            if (!mCaptureItemByLetter)
                return base.ProcessDialogChar(charCode);

            if (mLastSelected == null)
                return base.ProcessDialogChar(charCode);

            // Letters are captured only when the anchor's parent is open and no modifier key is
            // held.
            if (mLastSelected.Parent != null &&
                 mLastSelected.Parent.Open &&
                 ModifierKeys == 0)
            {
                mLastSelected.CaptureItembyLetter(charCode);
                MakeVisibleWithoutAnimation(mLastSelected);
                return true;
            }

            return base.ProcessDialogChar(charCode);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Repaints so the focus indicator is drawn or removed when focus changes.
            if (DrawFocusIndicator)
                Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            if (DrawFocusIndicator)
                Invalidate();
        }
        #endregion handling the keyboard

        #region drag and drop

        /// <summary>
        /// Returns the same list instance until the cache is invalidated, so changing the returned
        /// list changes what later callers get.
        /// </summary>
        public List<PaletteTreeItem> GetSelection()
        {
            if (mSelList != null)
                return mSelList;

            mSelList = new List<PaletteTreeItem>();
            mTopLevelItem.GetSelection(mSelList);
            return mSelList;
        }

        /// <summary>
        /// Returns the root followed by every descendant in depth-first order, including children
        /// of closed items.
        /// </summary>
        public List<PaletteTreeItem> FindAllTreeItems()
        {
            PaletteTreeItem rootItem = RootItem;
            List<PaletteTreeItem> childItems = new List<PaletteTreeItem>();

            childItems.Add(rootItem);

            FindAllChildrenItem(rootItem, ref childItems);

            return childItems;
        }

        /// <summary>
        /// Adds each child before that child's own descendants, giving pre-order.
        /// </summary>
        private void FindAllChildrenItem(PaletteTreeItem item, ref List<PaletteTreeItem> childrenItems)
        {
            for (int i = 0; i < item.Children.Count; ++i)
            {
                childrenItems.Add(item.Children[i]);

                if (item.Children[i].Children.Count != 0)
                    FindAllChildrenItem(item.Children[i], ref childrenItems);
            }
        }
        /// <summary>
        /// Auto-scroll forms are created only when the tree can scroll; if showing one fails, that
        /// form is disposed and left null while the other is still tried.
        /// </summary>
        public void StartDragAndDrop()
        {
            if (ScrollBar == null)
                return;

            try
            {
                mTopAutoScrollForm = new AutoScrollForm(this, true);
                mTopAutoScrollForm.Show();
            }
            catch (Win32Exception)
            {
                if (mTopAutoScrollForm != null)
                {
                    mTopAutoScrollForm.Dispose();
                    mTopAutoScrollForm = null;
                }
            }

            try
            {
                mBottomAutoScrollForm = new AutoScrollForm(this, false);
                mBottomAutoScrollForm.Show();
            }
            catch (Win32Exception)
            {
                if (mBottomAutoScrollForm != null)
                {
                    mBottomAutoScrollForm.Dispose();
                    mBottomAutoScrollForm = null;
                }
            }
        }

        public void EndDragAndDrop()
        {
            if (mTopAutoScrollForm != null)
            {
                mTopAutoScrollForm.Close();
                mTopAutoScrollForm = null;
            }

            if (mBottomAutoScrollForm != null)
            {
                mBottomAutoScrollForm.Close();
                mBottomAutoScrollForm = null;
            }
        }

        /// <summary>
        /// Borderless, almost fully transparent strip placed above or along the bottom of the tree;
        /// AllowDrop lets drag enter and leave start and stop its scroll timer.
        /// </summary>
        private class AutoScrollForm : Form
        {
            private const int kFormHeight = 15;

            private PaletteTree mTree;
            private bool mScrollUp;
            private System.Windows.Forms.Timer mTimer;

            /// <summary>
            /// After the first 200 ms delay it ticks every 10 ms, moving 2 pixels up or down, and
            /// stops at either limit or when the value no longer changes.
            /// </summary>
            private void ScrollTimer(object sender, System.EventArgs e)
            {
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)sender;

                if (mTree.ScrollBar == null)
                {
                    timer.Stop();
                    return;
                }

                timer.Interval = 10;

                int change = 0;

                if (mScrollUp)
                    change = -2;

                else
                    change = 2;

                int candidate = mTree.ScrollBar.Value + change;

                if (candidate <= mTree.ScrollBar.Maximum &&
                     candidate >= mTree.ScrollBar.Minimum)
                {
                    // Caps scrolling 20 pixels past the tree's end; with a tree of 800 and a panel
                    // of 300, a candidate of 530 becomes 520 and the timer stops.
                    if (candidate + mTree.Height > mTree.TreeHeight + 20)
                    {
                        candidate = mTree.TreeHeight - mTree.Height + 20;
                        timer.Stop();
                        mTimer = null;
                    }

                    int prev = mTree.ScrollBar.Value;
                    mTree.ScrollBar.Value = candidate;

                    // The scroll bar refused the value, so there is nothing left to scroll.
                    if (prev == mTree.ScrollBar.Value)
                    {
                        timer.Stop();
                        mTimer = null;
                    }

                    mTree.Invalidate();
                }
                else
                {
                    timer.Stop();
                    mTimer = null;
                }
            }

            /// <summary>
            /// Sizes the strip to the tree's width and 15 pixels high, and positions it in screen
            /// coordinates from the tree's location in its parent.
            /// </summary>
            public AutoScrollForm(PaletteTree tree, bool scrollUp)
            {
                mTree = tree;
                mScrollUp = scrollUp;
                Point location = mTree.Location;
                location = mTree.Parent.PointToScreen(location);

                MaximumSize = MinimumSize = new System.Drawing.Size(mTree.Width, kFormHeight);
                Size = MinimumSize;

                StartPosition = FormStartPosition.Manual;

                if (mScrollUp)
                {
                    // The upward strip sits just above the tree's top edge.
                    location.Y -= kFormHeight;
                }
                else
                {
                    location = mTree.Location;
                    location.Y = mTree.Bottom;
                    location = mTree.Parent.PointToScreen(location);

                    location.Y -= 7;    // this is not the row height, its 3 less to compensate for partial row on the bottom.
                }

                Location = location;
                Opacity = 0.01;
                // Owning the strip by the tree's top-level form keeps it in front of that form.
                Owner = (System.Windows.Forms.Form)mTree.TopLevelControl;
                this.AllowDrop = true;
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;

                // in the off chance the parent control changes size or shape
                mTree.Resize += new EventHandler(mTree_Resize);
            }

            /// <summary>
            /// Repositions the strip with the same rules used in the constructor.
            /// </summary>
            private void mTree_Resize(object sender, EventArgs e)
            {
                Point location = mTree.Location;
                location = mTree.Parent.PointToScreen(location);

                if (mScrollUp)
                {
                    location.Y -= kFormHeight;
                }
                else
                {
                    location = mTree.Location;
                    location.Y = mTree.Bottom;
                    location = mTree.Parent.PointToScreen(location);

                    location.Y -= 7;    // this is not the row height, its 3 less to compensate for partial row on the bottom.
                }

                Location = location;
            }

            /// <summary>
            /// Detaches from the tree's Resize event so the tree stops calling into a disposed
            /// form.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);

                if (disposing)
                {
                    mTree.Resize -= new EventHandler(mTree_Resize);
                }
            }

            /// <summary>
            /// Starts scrolling with a 200 ms delay before the first step once a drag enters the
            /// strip.
            /// </summary>
            protected override void OnDragEnter(DragEventArgs drgevent)
            {
                base.OnDragEnter(drgevent);
                mTimer = new System.Windows.Forms.Timer();
                mTimer.Interval = 200;
                mTimer.Tick += new EventHandler(ScrollTimer);
                mTimer.Start();
            }

            protected override void OnDragLeave(System.EventArgs e)
            {
                base.OnDragLeave(e);

                if (mTimer != null)
                {
                    mTimer.Stop();
                    mTimer = null;
                }
            }
        }

        /// <summary>
        /// Drop indicator drawn by OnPaint while non-null.
        /// </summary>
        private DragAndDropHitRecord mCurrentHit;

        private AutoScrollForm mTopAutoScrollForm;
        private AutoScrollForm mBottomAutoScrollForm;
        /// <summary>
        /// Raised after each tick of the MakeVisible scroll animation.
        /// </summary>
        public EventHandler AutoScrollTick;
        #region paintfreezing
        /// <summary>
        /// Number of unmatched freezes; redraw is off while it is above zero.
        /// </summary>
        private int mPaintFrozen;

        /// <summary>
        /// Freezes the painting of this tree. Each freeze is counted,
        /// <br/>so matching calls must be made to eventually unfreeze the painting.
        /// </summary>
        public bool FreezePainting
        {
            get { return mPaintFrozen > 0; }
            set
            {
                // Freezes count only when the handle exists and the control is visible; true,
                // true, false leaves painting frozen, and a further false turns it back on and
                // repaints the control and its children.
                if (value && this.IsHandleCreated && Visible)
                {
                    if (mPaintFrozen++ == 0)
                    {
                        Win32.SendMessage(this.Handle, Win32.WM_SETREDRAW, 0, 0);
                    }
                }

                // Sometimes end calls stay in the message loop and get executed after another (legit) beginUpdate.
                // Checking for a Visible handle with count.
                if (!value && mPaintFrozen != 0)
                {
                    if ((--mPaintFrozen) == 0)
                    {
                        Win32.SendMessage(this.Handle, Win32.WM_SETREDRAW, 1, 0);
                        this.Invalidate(true);
                    }
                }
            }
        }
        #endregion paintfreezing
        /// <summary>
        /// Finds the item under the point, then probes again with the offset moved by plus and
        /// minus kDragAndDropEpsilon; a probe that finds a different item means the point is within
        /// that distance of a row boundary.
        /// </summary>
        public DragAndDropHitRecord DragAndDropHitTest(Point p)
        {
            MouseEventArgs mouseArgs = new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0);
            PaletteTreeItem topItem = RootItem.FindItem(mouseArgs, ScrollOffset);
            PaletteTreeItem topBelowTop = RootItem.FindItem(mouseArgs, ScrollOffset + kDragAndDropEpsilon);
            if (topBelowTop == topItem)
                topBelowTop = null;

            PaletteTreeItem abovetopItem = RootItem.FindItem(mouseArgs, ScrollOffset - kDragAndDropEpsilon);
            if (abovetopItem == topItem)
                abovetopItem = null;

            DragAndDropHitRecord hitRec = null;

            // No row under the point: a shifted probe's item gives JustBelowTree; otherwise a
            // point above the tree's top gives AboveTree and anything else gives
            // CompletelyBelowTree.
            if (topItem == null)
            {
                if (topBelowTop != null)
                {
                    hitRec = new DragAndDropHitRecord(PaletteTree.HitType.JustBelowTree, topBelowTop, null);
                    return hitRec;
                }

                if (p.Y - ScrollOffset < 0)
                {
                    hitRec = new DragAndDropHitRecord(PaletteTree.HitType.AboveTree, null, null);
                    return hitRec;
                }

                hitRec = new DragAndDropHitRecord(PaletteTree.HitType.CompletelyBelowTree, null, null);
                return hitRec;
            }

            if (topBelowTop != null) // precedence over abovetoptem
            {
                hitRec = new DragAndDropHitRecord(PaletteTree.HitType.BetweenItemsBottomCloser, topBelowTop, topItem);
                return hitRec;
            }

            if (abovetopItem != null)
            {
                // Returns null when the probed item is a child of the item under the point;
                // CurrentHit accepts null, and OnPaint then draws no indicator.
                hitRec = null;

                if (abovetopItem.Parent != topItem)
                    hitRec = new DragAndDropHitRecord(PaletteTree.HitType.BetweenItemsTopCloser, topItem, abovetopItem);

                return hitRec;
            }

            // Inside the top 10 pixels of the panel while scrolled less than 10 pixels from the
            // top counts as a drop above the tree.
            if (p.Y <= kDragAndDropEpsilon && -ScrollOffset < kDragAndDropEpsilon)
            {
                hitRec = new DragAndDropHitRecord(PaletteTree.HitType.AboveTree, null, null);
                return hitRec;
            }

            // Within 10 pixels of the tree's end in tree coordinates; with TreeHeight 400,
            // ScrollOffset -100 and a Y of 295, the tree Y is 395, giving JustBelowTree.
            if (TreeHeight - (p.Y - ScrollOffset) <= kDragAndDropEpsilon)
            {
                hitRec = new DragAndDropHitRecord(PaletteTree.HitType.JustBelowTree, topItem, null);
                return hitRec;
            }

            hitRec = new DragAndDropHitRecord(PaletteTree.HitType.OnTopOfItem, topItem, null);
            return hitRec;
        }
        #endregion drag and drop
    }
}

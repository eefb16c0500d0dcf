using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;

namespace LANDEFEN.UI.CustomControls
{
    #region DockedFrame

    /// <summary>
    /// Represents a docked frame that groups some docked palettes into a whole.
    /// </summary>
    public class DockedFrame : FloatWindowContent, IDragSource, IDockProvider
    {
        #region Constructors

        /// <summary>
        /// Creates a new group of docked palettes.
        /// </summary>
        public DockedFrame() : this(false) { }

        /// <summary>
        /// Creates a new group of docked palettes.
        /// </summary>
        /// <param name="isMasterGroup">Indicates whether it's the master group of this palette container.</param>
        public DockedFrame(bool isMasterGroup)
        {
            InitializeComponent();

            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);

            AdjustParameters();

            // The top resize border is the full header height, so resize hits do not overlap the
            // header, which is used for dragging.
            mMouseResizeComponent.BorderWidth = new BorderWidth(mBorderWidth, mHeaderHeight,
                mBorderWidth, mBorderWidth);

            mDefaultResizeCaps = mMouseResizeComponent.ResizeCapabilities;
            mBackgroundBrush = new SolidBrush(msBackgroundColor);
            mBorderPen = new Pen(msBorderColor);

            mSplitters = new List<SplitterControl>();

            mPalettes = new BindingList<DockedPaletteItem>();
            mPalettes.BindingListChanged += PalettesListChanged;

            this.Size = new Size(mMouseResizeComponent.BorderWidth.Horizontal,
                mMouseResizeComponent.BorderWidth.Vertical);

            mIsMasterGroup = isMasterGroup;

            mContentWidth = 0;
            mCurrentContentHeight = mContentHeight = 0;
            // The master group keeps its height when a palette is compacted or expanded. Other
            // groups resize to follow.
            mChangeHeightInPaletteCompactExpand = isMasterGroup ? false : true;
            mMinimumHeight = mMouseResizeComponent.MinimumHeight;
            mMaximumHeight = mMouseResizeComponent.MaximumHeight;
        }

        #endregion

        #region fields

        /// <summary>
        /// Value section for event BorderChanging.
        /// </summary>
        private static readonly object BorderChangingEvent = new object();

        /// <summary>
        /// Border color.
        /// </summary>
        private static readonly Color msBorderColor = Color.FromArgb(208, 208, 208);

        /// <summary>
        /// Background color.
        /// </summary>
        private static readonly Color msBackgroundColor = Color.FromArgb(240, 240, 242);

        /// <summary>
        /// The color of the dock indicator.
        /// </summary>
        private static readonly Color msIndicatorColor = Color.FromArgb(50, 255, 255);

        /// <summary>
        /// Default height of header.
        /// </summary>
        private const int kDefaultHeaderHeight = 13;

        /// <summary>
        /// Border width of frame.
        /// </summary>
        private const int kBorderWidth = 5;

        /// <summary>
        /// The width of the frame's border line.
        /// </summary>
        private const int kBorderLineWidth = 1;

        /// <summary>
        /// Radius of the arc of the corner of the docked frame.
        /// </summary>
        private const int kCornerRadius = 3;

        /// <summary>
        /// The top margin of grip's graph.
        /// </summary>
        private const int kGripTopMargin = 4;

        /// <summary>
        /// The left margin of grip's graph.
        /// </summary>
        private const int kGripLeftMargin = 5;

        /// <summary>
        /// Grip's graph's width.
        /// </summary>
        private const int kGripWidth = 15;

        /// <summary>
        /// Grip's graph's height.
        /// </summary>
        private const int kGripHeight = 7;

        /// <summary>
        /// The space between two palettes.
        /// </summary>
        private const int kPaletteSpace = 5;

        /// <summary>
        /// The height of the dock indicator.
        /// </summary>
        private const int kDockIndicatorHeight = 2;

        // The graph of grip.
        private static V12Icon msGripIcon;

        /// <summary>
        /// Indicates if this docked frame is master group.
        /// </summary>
        private bool mIsMasterGroup;

        /// <summary>
        /// The docked palette list.
        /// </summary>
        private BindingList<DockedPaletteItem> mPalettes;

        /// <summary>
        /// A flag indicating whether to suspend the re-calculation of proportions when the palette list 
        /// is changed.
        /// </summary>
        private bool mSuspendPaletteListChange;

        /// <summary>
        /// A flag indicating that this container's size should be updated on palettes changing as well as the 
        /// proportions re-calculation.
        /// </summary>
        private bool mUpdateSizeInPalettesChanging;

        /// <summary>
        /// The splitter list.
        /// </summary>
        private List<SplitterControl> mSplitters;

        /// <summary>
        /// The default resize capabilities.
        /// </summary>
        private ResizeCapabilities mDefaultResizeCaps;

        /// <summary>
        /// Current dock state.
        /// </summary>
        private DockState mCurrentDockState;

        /// <summary>
        /// The expected top-level container that hosts the floating content viewer.
        /// </summary>
        private Control mContentTopLevelContainer;

        /// <summary>
        /// Indicates whether the dragging began while this frame was docked.
        /// </summary>
        private bool mBeginDragWhenDocked;

        /// <summary>
        /// Indicates whether the heights of all palettes are fixed.
        /// </summary>
        private bool mFixedHeight;

        /// <summary>
        /// Proportion.
        /// </summary>
        private float mProportion = 1;

        /// <summary>
        /// ID.
        /// </summary>
        private int mID = -1;

        /// <summary>
        /// The width of content.
        /// </summary>
        private int mContentWidth;

        /// <summary>
        /// The full height of content.
        /// </summary>
        private int mContentHeight;

        /// <summary>
        /// The current height of content.
        /// </summary>
        private int mCurrentContentHeight;

        /// <summary>
        /// A flag indicating whether to suspend the sizing the frame.
        /// </summary>
        private bool mSuspendSizeChange;

        /// <summary>
        /// A flag indicating whether a palette is getting its compact state changed.
        /// </summary>
        private bool mIsPaletteCompactStateChanging;

        /// <summary>
        /// Area where draging is allowed.
        /// </summary>
        private Rectangle mWorkingArea;

        /// <summary>
        /// The mouse position when dragging begins.
        /// </summary>
        private Point mMouseBase;

        /// <summary>
        /// Mouse position when last processing occurred.
        /// </summary>
        private Point mPrevioursMouse;

        /// <summary>
        /// Border bounds when dragging begins. In screen coordinate.
        /// </summary>
        private Rectangle mBoundsBase;

        /// <summary>
        /// Indicates whether in mouse dragging.
        /// </summary>
        private bool mIsDragging;

        /// <summary>
        /// The offset of the mouse from the frame's location when dragging begins.
        /// </summary>
        private Size mMouseOffset = Size.Empty;

        /// <summary>
        /// The current bounds of this frame, in screen coordinate.
        /// </summary>
        private Rectangle mCurrentBounds;

        /// <summary>
        /// Indicates whether this frame is hidden while docked.
        /// </summary>
        private bool mHidden;

        /// <summary>
        /// Indicates whether the dragging has finished.
        /// </summary>
        private bool mDockInDraggingFinished;

        /// <summary>
        /// Indicates whether to show the dock indicator.
        /// </summary>
        private bool mShowIndicator;

        /// <summary>
        /// The dock areas of this frame.
        /// </summary>
        private List<DockArea> mDockAreas = new List<DockArea>();

        /// <summary>
        /// The index of the hit dock area.
        /// </summary>
        private int mHitDockAreaIndex = -1;

        private GraphicsHelper.MonitorSide mCurrentMonitorSide = GraphicsHelper.MonitorSide.Right;

        /// <summary>
        /// The original opacity of the undocked content.
        /// </summary>
        private double mOrigOpacity = 1;

        /// <summary>
        /// The location of the undocked content viewer's window location, in screen.
        /// </summary>
        private Point mUndockedWindowLocation = Point.Empty;

        /// <summary>
        /// Specifies whether to change the height of the container when a 
        /// resizable palette is expanded or compacted.
        /// </summary>
        private bool mChangeHeightInPaletteCompactExpand = true;

        // Back ground brush ( use region ).
        private Brush mBackgroundBrush;

        // Border pen.
        private Pen mBorderPen;

        // Border region ( in client coordinate ).
        private Region mBorderRegion;

        // The height of the header.
        private int mHeaderHeight = kDefaultHeaderHeight;

        // The minimum height of this container.
        private int mMinimumHeight;

        // The maximum height of this container.
        private int mMaximumHeight;

        // The border width.
        private int mBorderWidth = kBorderWidth;

        // MouseResizeComponent, this control does mouse handing.
        private MouseResizeComponent mMouseResizeComponent;

        // Components.
        private System.ComponentModel.IContainer components;

        private PalettesManipulateAbilities mPalettesManipulateAbilities = PalettesManipulateAbilities.All;

        #endregion

        #region properties

        /// <summary>
        /// Whether this frame is master group.
        /// </summary>
        public bool IsMasterGroup
        {
            get { return mIsMasterGroup; }
        }

        /// <summary>
        /// The current region of border ( in clienti coordinate ).
        /// </summary>
        public override Region BorderRegion
        {
            get
            {
                if (mBorderRegion == null)
                { mBorderRegion = GraphicsHelper.CreateRoundRectRegion(this.ClientRectangle, kCornerRadius); }
                return mBorderRegion;
            }
            set
            {
                // Assigning a new region disposes the old one, so callers must not keep using a
                // region after replacing it.
                if (mBorderRegion == value) { return; }
                if (mBorderRegion != null)
                {
                    mBorderRegion.Dispose();
                    mBorderRegion = null;
                }
                mBorderRegion = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the content area of this dock container.
        /// </summary>
        public int ContentWidth
        {
            get { return mContentWidth; }
            set
            {
                // get a proper content width of this dock container.
                int newContentWidth = Math.Max(value, this.MinimumContentWidth);

                if (newContentWidth != mContentWidth)
                {
                    mContentWidth = newContentWidth;
                    ComputeSize(SizeChangeTypes.Width);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of the content area of this dock container.
        /// </summary>
        public int ContentHeight
        {
            get { return mContentHeight; }
            set
            {
                // get a proper content height of this dock container.
                int newContentHeight = Math.Max(value, this.MinimumContentHeight);

                if (newContentHeight != mContentHeight)
                {
                    mContentHeight = newContentHeight;
                    ComputeSize(SizeChangeTypes.Height);
                }
            }
        }

        /// <summary>
        /// Returns if the height of this docked frame is fixed.
        /// </summary>
        public bool FixedHeight
        {
            get { return mFixedHeight; }
        }

        /// <summary>
        /// Gets or sets whether to change the height of the container when a 
        /// resizable palette is expanded or compacted.
        /// </summary>
        public bool ChangeHeightInPaletteCompactExpand
        {
            get { return mChangeHeightInPaletteCompactExpand; }
            set { mChangeHeightInPaletteCompactExpand = value; }
        }

        /// <summary>
        /// The number of the palettes in this frame.
        /// </summary>
        public int PaletteCount
        {
            get { return mPalettes.Count; }
        }

        /// <summary>
        /// Check if the given palette can be inserted in this frame.
        /// </summary>
        /// <param name="palette">The palette to be checked.</param>
        /// <returns>True if the palette can be inserted in this frame, false otherwise.</returns>
        public bool CanInsert(DockPalette palette)
        {
            return true;
        }

        /// <summary>
        /// Returns the palette list of this frame.
        /// </summary>
        /// <returns>The palette list of this frame.</returns>
        public IEnumerable<DockPalette> GetPalettes()
        {
            List<DockPalette> result = new List<DockPalette>();

            foreach (DockedPaletteItem item in mPalettes)
            {
                result.Add(item.Palette);
            }

            return result;
        }

        /// <summary>
        /// Gets the palette at the specified index.
        /// </summary>
        /// <param name="index">The index of the palette to get.</param>
        /// <returns>The palette at the specified index.</returns>
        public DockPalette GetPalette(int index)
        {
            ThrowHelper.CheckArgumentOutOfRangeT<DockedPaletteItem>(mPalettes, index, "index");
            return mPalettes[index].Palette;
        }

        /// <summary>
        /// Gets the palette according to the contents.
        /// </summary>
        /// <param name="paletteContent">The palette contents to look for in the palettes of this group.</param>
        /// <returns>The palette that has the specified contents in this group, null if no such palette found.</returns>
        public DockPalette GetPalette(PaletteContentBase paletteContent)
        {
            ThrowHelper.CheckArgumentNull(paletteContent, "paletteContent");

            DockPalette result = null;

            foreach (DockedPaletteItem item in mPalettes)
            {
                if (item.Palette.Contents == paletteContent)
                {
                    result = item.Palette;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true if the given content is contained in this frame.
        /// </summary>
        /// <param name="paletteContent">The palette content to look for in the palettes of this group.</param>
        public bool Contains(PaletteContentBase paletteContent)
        {
            bool hit = false;

            if (paletteContent != null)
            {
                foreach (DockedPaletteItem item in mPalettes)
                {
                    if (item.Palette.Contents == paletteContent)
                    {
                        hit = true;
                        break;
                    }
                }
            }
            return hit;
        }

        /// <summary>
        /// Returns true if the given palette is contained in this frame.
        /// </summary>
        /// <param name="palette">The palette to look for in this group.</param>
        public bool Contains(DockPalette palette)
        {
            bool hit = false;

            if (palette != null)
            {
                foreach (DockedPaletteItem item in mPalettes)
                {
                    if (item.Palette == palette)
                    {
                        hit = true;
                        break;
                    }
                }
            }

            return hit;
        }

        /// <summary>
        /// Sets the initial palettes that this frame holds.
        /// This method is normally called when this frame is created.
        /// </summary>
        /// <param name="palettes">List of initial palettes.</param>
        public void SetInitialPalettes(IEnumerable<DockPalette> palettes)
        {
            // The clear is suppressed, so no removal handling or PaletteRemoved event runs for
            // palettes that were already there.
            mSuspendPaletteListChange = true;
            mPalettes.Clear();
            mSuspendPaletteListChange = false;

            List<DockPalette> paletteList = new List<DockPalette>();
            foreach (DockPalette palette in palettes)
            {
                paletteList.Add(palette);
            }
            // Palettes are ordered by their saved ID so the group comes back in its former order.
            paletteList.Sort(new DockPaletteComparer());

            if (paletteList.Count > 0)
            {
                this.mContentWidth = paletteList[0].FullWidth;
            }
            AddPalettes(paletteList);
        }

        /// <summary>
        /// Adds a palette at the end of the container.
        /// </summary>
        /// <param name="palette">The palette to be added.</param>
        public void AddPalette(DockPalette palette)
        {
            AddPalette(palette, palette.Proportion);
        }

        /// <summary>
        /// Adds a palette at the end of the container and specifies it's proportion.
        /// </summary>
        /// <param name="palette">The palette to be added.</param>
        /// <param name="proportion">The proportion of the new palette.</param>
        public void AddPalette(DockPalette palette, float proportion)
        {
            InsertPalette(mPalettes.Count, palette, proportion);
        }

        /// <summary>
        /// Adds a bunch of palettes at the end of this container.
        /// </summary>
        /// <param name="palettes">Palettes to be added.</param>
        public void AddPalettes(IEnumerable<DockPalette> palettes)
        {
            AddPalettes(palettes, 1f);
        }

        /// <summary>
        /// Adds a bunch of palettes at the end of this container.
        /// </summary>
        /// <param name="palettes">The palettes to be added.</param>
        /// <param name="totalProportion">The proportion of the newly added palettes.
        /// The proportion of each newly added palette is multiplied by this value.</param>
        public void AddPalettes(IEnumerable<DockPalette> palettes, float totalProportion)
        {
            InsertPalettes(mPalettes.Count, palettes, totalProportion);
        }

        /// <summary>
        /// Inserts a palette at the specified index.
        /// </summary>
        /// <param name="index">The position, where the palette will be inserted at.</param>
        /// <param name="palette">The palette to be inserted into this container.</param>
        public void InsertPalette(int index, DockPalette palette)
        {
            InsertPalette(index, palette, 1f);
        }

        /// <summary>
        /// Inserts a palette into this container.
        /// </summary>
        /// <param name="index">The position, where the palette will be inserted at.</param>
        /// <param name="palette">The palette to be inserted into this container.</param>
        /// <param name="proportion">The proportion of the inserted palette in this container.</param>
        public void InsertPalette(int index, DockPalette palette, float proportion)
        {
            ThrowHelper.CheckArgumentNull(palette, "palette");
            if (index < 0 || index > mPalettes.Count) { throw new ArgumentOutOfRangeException("index"); }

            mPalettes.Insert(index, new DockedPaletteItem(palette, proportion));
        }

        /// <summary>
        /// Inserts a bunch of palettes into the specified position of this container.
        /// </summary>
        /// <param name="index">The position, where the palette will be inserted at.</param>
        /// <param name="palettes">The palettes to be added.</param>
        public void InsertPalettes(int index, IEnumerable<DockPalette> palettes)
        {
            InsertPalettes(index, palettes, 1f);
        }

        /// <summary>
        /// Inserts a bunch of palettes into the specified position of this container.
        /// </summary>
        /// <param name="index">The position, where the palette will be inserted at.</param>
        /// <param name="palettes">The palettes to be added.</param>
        /// <param name="totalProportion">The proportion of the newly added palettes.
        /// The proportion of each newly added palette is multiplied by this value.</param>
        public void InsertPalettes(int index, IEnumerable<DockPalette> palettes, float totalProportion)
        {
            ThrowHelper.CheckArgumentNull(palettes, "palettes");
            if (index < 0 || index > mPalettes.Count) { throw new ArgumentOutOfRangeException("index"); }

            // The total proportion is clamped to the range 0 to 1. Each palette's own proportion
            // is scaled by it.
            totalProportion = Math.Max(0, Math.Min(totalProportion, 1));
            List<DockedPaletteItem> items = new List<DockedPaletteItem>();
            DockedPaletteItem item;

            foreach (DockPalette palette in palettes)
            {
                item = new DockedPaletteItem(palette, palette.Proportion * totalProportion);
                items.Add(item);
            }

            mPalettes.InsertRange(index, items);
        }

        /// <summary>
        /// Reorders the ordering of the specified palette.
        /// </summary>
        /// <param name="palette">The palette to be moved.</param>
        /// <param name="destIndex">The new position in this container for the palette to be moved into.</param>
        public void ReorderPalette(DockPalette palette, int destIndex)
        {
            ThrowHelper.CheckArgumentNull(palette, "palette");
            if (destIndex < 0 || destIndex > mPalettes.Count) { throw new ArgumentOutOfRangeException("index"); }

            int index = GetPaletteIndex(palette);
            if (index == -1) { throw new ArgumentException("Palette is not in the frame!", "palette"); }
            DockedPaletteItem item = mPalettes[index];

            // The remove and re-insert is hidden from PalettesListChanged, so it is not handled as
            // a real removal and addition. That keeps splitters, proportions and event
            // subscriptions in place.
            mSuspendPaletteListChange = true;
            // When moving down, the target index drops by one, because removing the item first
            // shifts the later items up.
            int curIndex = GetPaletteIndex(palette);
            if (curIndex < destIndex)
            { destIndex--; }
            mPalettes.Remove(item);
            mPalettes.Insert(destIndex, item);
            mSuspendPaletteListChange = false;

            this.SuspendLayout();
            this.ComputeSize();
            this.ResumeLayout();

            UpdatePaletteIDs();
        }

        /// <summary>
        /// Removes a palette from this container.
        /// </summary>
        /// <param name="palette">The palette to be removed from this container.</param>
        public void RemovePalette(DockPalette palette)
        {
            ThrowHelper.CheckArgumentNull(palette, "palette");

            List<DockPalette> removingList = new List<DockPalette>();
            removingList.Add(palette);
            RemovePalettes(removingList);
        }

        /// <summary>
        /// Removes the palette that has the specified content from this group.
        /// </summary>
        /// <param name="paletteContent">The content of the palette to be removed.</param>
        public void RemovePalette(PaletteContentBase paletteContent)
        {
            ThrowHelper.CheckArgumentNull(paletteContent, "paletteContent");

            List<PaletteContentBase> removingList = new List<PaletteContentBase>();
            removingList.Add(paletteContent);
            RemovePalettes(removingList);
        }

        /// <summary>
        /// Removes a palette at the specified index.
        /// </summary>
        /// <param name="index">The index of the palette to remove from this group.</param>
        public void RemovePaletteAt(int index)
        {
            ThrowHelper.CheckArgumentOutOfRangeT<DockedPaletteItem>(mPalettes, index, "index");
            mPalettes.RemoveAt(index);
        }

        /// <summary>
        /// Removes a bunch of palettes from this container.
        /// </summary>
        /// <param name="palettes">The palettes to be removed.</param>
        public void RemovePalettes(IEnumerable<DockPalette> palettes)
        {
            ThrowHelper.CheckArgumentNull(palettes, "palettes");

            List<DockedPaletteItem> removingList = new List<DockedPaletteItem>();
            foreach (DockPalette palette in palettes)
            {
                if (palette != null)
                {
                    foreach (DockedPaletteItem item in mPalettes)
                    {
                        if (item.Palette == palette)
                        {
                            removingList.Add(item);
                        }
                    }
                }
            }

            mPalettes.RemoveRange(removingList);
        }

        /// <summary>
        /// Removes the palettes that holds the specified contents from this group.
        /// </summary>
        /// <param name="paletteContents">The palette contents, which are held by the palettes in this group, to be removed.</param>
        public void RemovePalettes(IEnumerable<PaletteContentBase> paletteContents)
        {
            ThrowHelper.CheckArgumentNull(paletteContents, "paletteContents");

            List<DockedPaletteItem> removingList = new List<DockedPaletteItem>();
            foreach (PaletteContentBase paletteContent in paletteContents)
            {
                if (paletteContent != null)
                {
                    foreach (DockedPaletteItem item in mPalettes)
                    {
                        if (item.Palette.Contents != null && item.Palette.Contents == paletteContent)
                        {
                            removingList.Add(item);
                        }
                    }
                }
            }

            mPalettes.RemoveRange(removingList);
        }

        /// <summary>
        /// Clears the palette queue.
        /// </summary>
        public void ClearPalettes()
        {
            mPalettes.Clear();
        }

        /// <summary>
        /// Sets the avaliable resize capabilities when docked, for this docked frame.
        /// </summary>
        /// <param name="resizeCaps">The avaliable resize capabilities when docked.</param>
        public void SetResizeCapsWhenDocked(ResizeCapabilities resizeCaps)
        {
            if (this.CurrentDockState != DockState.Undocked)
            {
                mMouseResizeComponent.ResizeCapabilities = resizeCaps;
            }
        }

        /// <summary>
        /// Re-compute the container's size.
        /// </summary>
        internal override void ComputeSize()
        {
            ComputeSize(SizeChangeTypes.Both);
        }

        /// <summary>
        /// Re-computes container's size.
        /// </summary>
        /// <param name="updateProportions">A flag indicating that whether to update the 
        /// portions of each palette.</param>
        private void ComputeSize(bool updateProportions)
        {
            ComputeSize(false, Point.Empty, SizeChangeTypes.Both, updateProportions);
        }

        /// <summary>
        /// Computes container's size.
        /// </summary>
        /// <param name="sizeChangeTypes">The size change types.</param>
        private void ComputeSize(SizeChangeTypes sizeChangeTypes)
        {
            ComputeSize(false, Point.Empty, sizeChangeTypes);
        }

        /// <summary>
        /// Computes the container's size.
        /// </summary>
        /// <param name="updateLoc">A flag indicating whether to update the container's location.</param>
        /// <param name="newLoc">The new location of the container's border.. Only valide when updateLoc is true.</param>
        /// <param name="sizeChangeTypes">The size change types.</param>
        private void ComputeSize(bool updateLoc, Point newLoc, SizeChangeTypes sizeChangeTypes)
        {
            ComputeSize(updateLoc, newLoc, sizeChangeTypes, true);
        }

        /// <summary>
        /// Computes the container's size.
        /// </summary>
        /// <param name="updateLoc">A flag indicating whether to update the container's location.</param>
        /// <param name="newLoc">The new location of the container's border.. Only valide when updateLoc is true.</param>
        /// <param name="sizeChangeTypes">The size change types.</param>
        /// <param name="updateProportions">A flag indicating whether to update the palette proportions.</param>
        private void ComputeSize(bool updateLoc, Point newLoc, SizeChangeTypes sizeChangeTypes, bool updateProportions)
        {
            // Returns before any work while sizing is suspended or nothing changed, so no layout,
            // proportion update or BorderChanged event happens in those cases.
            if (mSuspendSizeChange || sizeChangeTypes == SizeChangeTypes.None) { return; }

            this.SuspendLayout();

            // Frame height is the current (visible) content height plus the header, the bottom
            // border and one kPaletteSpace gap between each pair of palettes. For example, with 3
            // palettes, a content height of 300, a header of 13 and a border of 5, the height is
            // 300 + 13 + 5 + 2*5 = 328.
            Size newSize = new Size(mContentWidth + 2 * mBorderWidth,
                mCurrentContentHeight + mHeaderHeight + mBorderWidth
                + Math.Max(0, mPalettes.Count - 1) * kPaletteSpace);
            this.Size = newSize;

            // update proportions first.
            if (updateProportions && (sizeChangeTypes & SizeChangeTypes.Height) != SizeChangeTypes.None)
            {
                // We have to set the proportion only when the vertical size is about to change or
                // changed. otherwise it may cause conflict when resetting the size because the 
                // changing of one proportion may affect other's size.
                UpdateProportions();
            }

            // update palette sizes and locations.
            DoLayout(sizeChangeTypes);

            // Get the current bounds of this frame.
            Form form = FindForm();
            if (form != null)
            { mCurrentBounds = this.RectangleToScreen(this.ClientRectangle); }

            this.ResumeLayout();

            UpdateSplitterOffsetLimits();

            BorderRegion = GraphicsHelper.CreateRoundRectRegion(this.ClientRectangle,
                kCornerRadius);

            // Fire border changed event so that the Dock may do the necessary adjustment. such as
            // sizing palette groups.
            OnBorderChanged(new BorderChangedEventArgs(updateLoc, newLoc));
        }

        /// <summary>
        /// Updates the proportions of palettes. Usually this method should be called when the 
        /// container's height changes.
        /// </summary>
        private void UpdateProportions()
        {
            // classify the palettes, find out those palettes which height are fixed and others.
            List<DockedPaletteItem> heightFixedPalettes = new List<DockedPaletteItem>();
            List<DockedPaletteItem> heightFlexablePalettes = new List<DockedPaletteItem>();
            foreach (DockedPaletteItem item in mPalettes)
            {
                if (item.IsHeightFixed)
                {
                    heightFixedPalettes.Add(item);
                }
                else
                {
                    heightFlexablePalettes.Add(item);
                }
            }

            if (heightFixedPalettes.Count > 0 && heightFlexablePalettes.Count > 0)
            {
                // calculate the proportions of the fixed height palettes.
                float totalProp = 0;
                float fixedHeightProps = 0;
                foreach (DockedPaletteItem item in heightFixedPalettes)
                {
                    totalProp += item.Proportion;
                    // A fixed-height palette's proportion is recalculated from its actual height
                    // over the new content height, so it keeps its pixel height while the frame is
                    // resized.
                    item.Proportion = (float)item.Palette.FullHeight / (float)mContentHeight;
                    fixedHeightProps += item.Proportion;
                }

                // update the proportion of the flexable height palettes so that
                // the sum of all proportions of all palettes will not exceed 1.
                if (Math.Abs(totalProp - fixedHeightProps) > 0.0001)
                {
                    foreach (DockedPaletteItem item in heightFlexablePalettes)
                    {
                        float prop = item.Proportion / (1 - totalProp);
                        prop *= (1 - fixedHeightProps);
                        item.Proportion = prop;
                    }
                }
            }
        }

        /// <summary>
        /// Gets minimum width of content.
        /// </summary>
        private int MinimumContentWidth
        {
            get { return Math.Max(0, this.MinimumWidth - 2 * mBorderWidth); }
        }

        /// <summary>
        /// Gets minimum height of content.
        /// </summary>
        private int MinimumContentHeight
        {
            get
            {
                return Math.Max(0, this.MinimumHeight - mHeaderHeight - mBorderWidth); // subtract as bottom border margin.
            }
        }

        /// <summary>
        /// Returns if there is only one palette in this group.
        /// </summary>
        public bool OnePaletteInGroup
        {
            get { return this.CurrentDockState == DockState.Undocked && mPalettes.Count == 1; }
        }

        /// <summary>
        /// A flag indicating that this container's size should be updated on palettes changing as well as the 
        /// proportions re-calculation.
        /// </summary>
        public bool UpdateSizeInPalettesChanging
        {
            get { return mUpdateSizeInPalettesChanging; }
            set { mUpdateSizeInPalettesChanging = value; }
        }

        /// <summary>
        /// The palette manipulate abilities.
        /// </summary>
        public PalettesManipulateAbilities PalettesManipulateAbilities
        {
            get { return mPalettesManipulateAbilities; }
            set { mPalettesManipulateAbilities = value; }
        }

        /// <summary>
        /// Gets the maximum width of this container.
        /// </summary>
        public int MaximumWidth
        {
            get { return mMouseResizeComponent.MaximumWidth; }
        }

        /// <summary>
        /// Gets the maximum height of this container.
        /// </summary>
        public int MaximumHeight
        {
            get
            {
                if (!mChangeHeightInPaletteCompactExpand)
                {
                    return mMaximumHeight;
                }
                else
                {
                    return mMouseResizeComponent.MaximumHeight;
                }
            }
        }

        /// <summary>
        /// Gets the minimum width of this container. This is the minimum of the container's bounds, neighter
        /// just the minimum of the content.
        /// </summary>
        public int MinimumWidth
        {
            get { return mMouseResizeComponent.MinimumWidth; }
        }

        /// <summary>
        /// Gets the minimum height of this container. This is the minimum of the container's bounds, neighter
        /// just the minimum of the content.
        /// </summary>
        public int MinimumHeight
        {
            get
            {
                if (!mChangeHeightInPaletteCompactExpand)
                {
                    return mMinimumHeight;
                }
                else
                {
                    return mMouseResizeComponent.MinimumHeight;
                }
            }
        }

        /// <summary>
        /// Gets or sets the ID of this docked palette frame. Note when setting the ID, all the palettes' group IDs
        /// will also be set to be the same.
        /// </summary>
        public int ID
        {
            get { return mID; }
            set
            {
                // A negative ID is rejected; -1 is kept only as the not-yet-assigned starting
                // value.
                if (value < 0) { throw new ArgumentOutOfRangeException("ID", "ID should not be set to a value less than 0."); }
                mID = value;
                foreach (DockedPaletteItem item in mPalettes)
                {
                    PaletteContentBase content = item.Palette.Contents;
                    if (content != null)
                    {
                        content.StateInfo.GroupID = mID;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the proportion of this palette group. Note when setting the proportion, all the 
        /// palettes' group proportion will also be set to be the same.
        /// </summary>
        public float Proportion
        {
            get { return mProportion; }
            set
            {
                // The proportion is clamped to the range 0 to 1 and copied into each palette's
                // saved state.
                mProportion = Math.Min(1, Math.Max(0, value));
                foreach (DockedPaletteItem item in mPalettes)
                {
                    PaletteContentBase content = item.Palette.Contents;
                    if (content != null)
                    {
                        content.StateInfo.GroupProportion = mProportion;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the dock state of this frame.
        /// </summary>
        public DockState CurrentDockState
        {
            get { return mCurrentDockState; }
            set
            {
                if (value == DockState.PaletteGroup)
                {
                    // PaletteGroup is only for palettes inside a frame, so a frame itself cannot
                    // be set to it.
                    throw new ArgumentException("Docked frame's dock state can't be set to PaletteGroup!");
                }

                if (mCurrentDockState != value)
                {
                    mCurrentDockState = value;
                    // Only an undocked frame grows or shrinks by the height of added or removed
                    // palettes. Docked frames share out their existing height instead.
                    mUpdateSizeInPalettesChanging = (mCurrentDockState == DockState.Undocked);

                    // A palette also has a dockstate of PaletteGroup.
                    DockState paletteDockState = mCurrentDockState;
                    Color backColor = msBackgroundColor;
                    if (mCurrentDockState == DockState.Undocked)
                    {
                        // Inside an undocked frame, palettes take the PaletteGroup state, and
                        // splitters become transparent so the floating window shows through.
                        paletteDockState = DockState.PaletteGroup;
                        backColor = Color.Transparent;
                        mMouseResizeComponent.ResizeCapabilities = mDefaultResizeCaps;
                        mChangeHeightInPaletteCompactExpand = mIsMasterGroup ? false : true;
                        SetUndockedSize();
                    }

                    foreach (SplitterControl splitter in mSplitters)
                    {
                        splitter.BackColor = backColor;
                    }

                    foreach (DockedPaletteItem item in mPalettes)
                    {
                        item.Palette.CurrentDockState = paletteDockState;
                    }
                    UpdatePaletteCompactAbility();
                }
            }
        }

        /// <summary>
        /// Sets the palettes to be maximum while undocked.
        /// </summary>
        private void SetUndockedSize()
        {
            this.SuspendLayout();

            // save the width of the container.
            int oldWidth = this.Width;

            // calculated the width and height that we want.
            int popingWidth = 0, popingHeight = 0;
            foreach (DockedPaletteItem item in mPalettes)
            {
                DockPalette palette = item.Palette;
                PaletteContentBase content = palette.Contents;
                if (content != null)
                {
                    Size fullSize = palette.GetUndockedFullSize();
                    // If the palettes disagree on their undocked width, the current content width
                    // is used instead of any one palette's width.
                    if (popingWidth == 0)
                    {
                        popingWidth = fullSize.Width;
                    }
                    else if (popingWidth != fullSize.Width)
                    {
                        popingWidth = mContentWidth;
                    }

                    popingHeight += fullSize.Height;

                    // When the frame keeps its height on compact or expand, a compacted palette
                    // adds only its collapsed height to the target.
                    if (!mChangeHeightInPaletteCompactExpand && palette.UndockedCompactState)
                    {
                        popingHeight -= palette.UndockedContentSize.Height;
                    }
                }
            }

            if (mChangeHeightInPaletteCompactExpand)
            {
                // When we change frame's height when a resizable palette is
                // compacted or expanded, we need to calculate a proportion for
                // each height fixed palette. First calculate proportion of the fixed height
                // ones, then calculate proportion for other palettes.

                // Calculate the total height of palettes that we want.
                int totalHeight = 0;
                int[] paletteHeights = new int[mPalettes.Count];
                for (int i = 0; i < mPalettes.Count; i++)
                {
                    DockedPaletteItem item = mPalettes[i];
                    DockPalette palette = item.Palette;
                    int height = (int)Math.Round((double)item.Proportion * (double)popingHeight);
                    height = Clamp(height, palette.MinimumHeight, palette.MaximumHeight);
                    paletteHeights[i] = height;
                    totalHeight += height;
                }

                // we may need to adjust until the total height is what we want.
                int heightChange = totalHeight - popingHeight;
                if (heightChange != 0)
                {
                    for (int i = 0; i < mPalettes.Count; i++)
                    {
                        DockedPaletteItem item = mPalettes[i];
                        DockPalette palette = item.Palette;
                        if (!item.IsHeightFixed)
                        {
                            int actualHeightChange =
                                GetActualPaletteHeightChange(item.Palette, paletteHeights[i], heightChange);
                            paletteHeights[i] -= actualHeightChange;
                            heightChange -= actualHeightChange;
                        }

                        if (Math.Abs(heightChange) <= 0) { break; }
                    }
                }
                // Any surplus that no palette could absorb is added to the target height, so the
                // frame grows or shrinks to fit the clamped palette heights.
                popingHeight += heightChange;

                mContentWidth = popingWidth;
                mContentHeight = popingHeight;
                mCurrentContentHeight = mContentHeight;

                // set the proper proportion and the undocked sizes of palettes.
                for (int i = 0; i < mPalettes.Count; i++)
                {
                    DockedPaletteItem item = mPalettes[i];
                    DockPalette palette = item.Palette;
                    item.Proportion = (float)paletteHeights[i] / (float)mContentHeight;
                    if (palette.InCompactState)
                    {
                        Size compactSize = palette.GetProposedContentSize(new Size(mContentWidth, paletteHeights[i]));
                        // The frame's visible content height drops by the part of each compacted
                        // palette that is hidden, while the full content height keeps that part.
                        mCurrentContentHeight -= compactSize.Height - palette.CompactContentHeight;
                    }
                }

                ComputeSize(false);
            }
            else
            {
                int popingContainerWidth = this.Width + popingWidth - mContentWidth;
                int popingContainerHeight = popingHeight + mHeaderHeight + mBorderWidth +
                    Math.Max(0, mPalettes.Count - 1) * kPaletteSpace;

                this.SetFullSize(new Size(popingContainerWidth, popingContainerHeight));
            }

            // We better to use the same mouse position as before.
            if (mIsDragging && mBeginDragWhenDocked && this.Width != oldWidth)
            {
                Point point = Cursor.Position - mMouseOffset;
                // For example, grabbing 50 px into a 200 px frame that becomes 100 px wide gives a
                // scale of 0.25, so the new left edge is the cursor position minus 25.
                float scale = (float)mMouseOffset.Width / (float)oldWidth;
                point.X = Cursor.Position.X - (int)(scale * this.Width);

                mBoundsBase.Location = point;
                mMouseBase = Cursor.Position;
                mMouseOffset.Width = mMouseBase.X - mBoundsBase.X;
            }

            this.ResumeLayout();
        }

        /// <summary>
        /// Sets the full size of this container, including the invisible content part.
        /// </summary>
        /// <param name="newSize">The new full size of this container's bounds.</param>
        public void SetFullSize(Size newSize)
        {
            int newWidth = Clamp(newSize.Width, this.MinimumWidth, this.MaximumWidth);
            int newHeight = Clamp(newSize.Height, this.MinimumHeight, this.MaximumHeight);

            SizeChangeTypes changedSizeTypes = SizeChangeTypes.None;

            // subtract the border width to get what we want.
            newWidth -= 2 * mBorderWidth;
            if (mContentWidth != newWidth)
            {
                mContentWidth = newWidth;
                changedSizeTypes |= SizeChangeTypes.Width;
            }

            if (!mFixedHeight)
            {
                // subtract header height and gaps between palettes.
                // subtract border width as bottom border.
                newHeight -= mHeaderHeight + mBorderWidth +
                    Math.Max(0, mPalettes.Count - 1) * kPaletteSpace;
                if (mCurrentContentHeight != newHeight)
                {
                    // The hidden part of the content (full height minus current height) stays the
                    // same, so the full height moves by the same delta as the visible height.
                    mContentHeight += newHeight - mCurrentContentHeight;
                    mCurrentContentHeight = newHeight;
                    changedSizeTypes |= SizeChangeTypes.Height;
                }
            }

            ComputeSize();
        }

        /// <summary>Set the monitor side of the controls.</summary>
        public override void SetMonitorSide(GraphicsHelper.MonitorSide monitorSide)
        {
            base.SetMonitorSide(monitorSide);

            // set the monitor side property of all palette contents.
            foreach (DockedPaletteItem item in mPalettes)
            {
                PaletteContentBase paletteContent = item.Palette.Contents;
                if (paletteContent != null)
                {
                    paletteContent.SetMonitorSide(monitorSide);
                }
            }

            mCurrentMonitorSide = monitorSide;
        }

        /// <summary>
        /// Gets the window location of the content viewer when it's in floating state.
        /// The floating viewer is not the PrimaryContainer window but a child window 
        /// that acts as a VMenu.
        /// </summary>
        public Point UndockedWindowLocation
        {
            get { return mUndockedWindowLocation; }
        }

        /// <summary>
        /// Gets the last recorded mouse offset of the titlebar.
        /// </summary>
        public Size MouseClickOffset
        {
            get { return mMouseOffset; }
        }

        /// <summary>Update undocked content state.</summary>
        public override void UpdateUndockedContentState(Point location)
        {
            base.UpdateUndockedContentState(location);
            mUndockedWindowLocation = location;

            foreach (DockedPaletteItem item in mPalettes)
            {
                PaletteContentBase paletteContent = item.Palette.Contents;
                if (paletteContent != null)
                {
                    paletteContent.StateInfo.Location = location;
                    paletteContent.StateInfo.UndockedContentWidth =
                        item.Palette.ContentWidth;
                    paletteContent.StateInfo.UndockedContentHeight =
                        item.Palette.ContentHeight;
                }
            }
        }

        /// <summary>Gets or sets the expected top-level container that hosts the floating content viewer.</summary>
        public override Control TopLevelContainer
        {
            get { return mContentTopLevelContainer; }
            set
            {
                base.TopLevelContainer = value;
                foreach (DockedPaletteItem item in mPalettes)
                {
                    PaletteContentBase paletteContent = item.Palette.Contents;
                    if (paletteContent != null)
                    {
                        paletteContent.TopLevelContainer = value;
                    }
                }

                mContentTopLevelContainer = value;
            }
        }

        /// <summary>
        /// Gets or sets the initial z-order of this docked frame.
        /// </summary>
        internal override int InitialZOrder
        {
            get
            {
                int zOrder = 0;
                foreach (DockedPaletteItem item in mPalettes)
                {
                    if (item.Palette != null)
                    {
                        zOrder = item.Palette.InitialZOrder;
                        break;
                    }
                }

                return zOrder;
            }
            set
            {
                base.InitialZOrder = value;
                foreach (DockedPaletteItem item in this.mPalettes)
                {
                    PaletteContentBase content = item.Palette.Contents;
                    if (content != null)
                    {
                        content.StateInfo.ZOrder = value;
                    }
                }
            }
        }

        /// <summary>Gets or sets the original opacity.</summary>
        public override double OriginalOpacity
        {
            get { return mOrigOpacity; }
            set
            {
                foreach (DockedPaletteItem item in mPalettes)
                {
                    PaletteContentBase content = item.Palette.Contents;
                    if (content != null)
                    {
                        content.StateInfo.Opacity = value;
                    }
                }
                mOrigOpacity = value;
            }
        }

        #endregion

        #region events

        /// <summary>Occurs when the container's border is being changed.</summary>
        public event BorderChangingEventHandler BorderChanging
        {
            add { Events.AddHandler(BorderChangingEvent, value); }
            remove { Events.RemoveHandler(BorderChangingEvent, value); }
        }

        /// <summary>Raises the BorderChanging event.</summary>
        /// <param name="e">Event argument.</param>
        protected virtual void OnBorderChanging(BorderChangingEventArgs e)
        {
            BorderChangingEventHandler handler =
                Events[BorderChangingEvent] as BorderChangingEventHandler;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region overridden methods

        /// <summary>
        /// Overrides to paint.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draw palette group dock indicator.
            DrawIndicator(e);

            // The border is drawn last so it lies on top of the indicator and the child painting.
            Win32.FrameRegion(e.Graphics, this.BorderRegion, msBorderColor, kBorderLineWidth, kBorderLineWidth);
        }

        /// <summary>
        /// Overrides to paint background.
        /// </summary>
        /// <param name="e">Event argument.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            e.Graphics.FillRectangle(mBackgroundBrush, this.ClientRectangle);

            // Draw grips.
            DrawGrips(e);
        }

        /// <summary>
        /// Draws grips.
        /// </summary>
        /// <param name="e">Event argument.</param>
        private void DrawGrips(PaintEventArgs e)
        {
            e.Graphics.DrawImage(GripIcon.Bitmap, GetGripRect());
        }

        /// <summary>Gets the grip icon.</summary>
        private static V12Icon GripIcon
        {
            get
            {
                if (msGripIcon == null)
                {
                    msGripIcon = new V12Icon("gripper.png", 0,
                        kGripWidth, kGripHeight);
                }
                return msGripIcon;
            }
        }

        #endregion

        #region mouse drag handling

        /// <summary>
        /// Overrides mouse down event.
        /// </summary>
        /// <param name="e">Argument of mouse event, to get mouse status.</param>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A drag starts only on a single left click inside the header. A double click is left
            // to other handling.
            if (e.Button == MouseButtons.Left && e.Clicks < 2 && this.HitHeader(e))
            {
                mMouseBase = this.PointToScreen(e.Location); // Calculate base mouse position, in screen coordinate.
                mPrevioursMouse = mMouseBase;
                mBoundsBase = this.RectangleToScreen(this.ClientRectangle); // Clien rectangle in screen coordinate.
                mCurrentBounds = mBoundsBase; // Initialize the current bounds.
                mIsDragging = true;
                mBeginDragWhenDocked = this.CurrentDockState != DockState.Undocked;

                mWorkingArea = this.GetWorkingArea();

                mMouseOffset = new Size(mMouseBase.X - mBoundsBase.X, mMouseBase.Y - mBoundsBase.Y);

                // Fire begin drag event.
                this.OnBeginDrag(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Overrides mouse move event.
        /// </summary>
        /// <param name="e">Argument of mouse event, to get mouse status.</param>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A drag ends if the move arrives without the left button held, for example when the
            // button was released outside the control.
            if (mIsDragging && e.Button != MouseButtons.Left)
            {
                mIsDragging = false;
                mBeginDragWhenDocked = false;
            }

            // Dragging ( in momemnt, means moving only ), cap work area.
            if (mIsDragging)
            { Capture = true; DoMouseDragToMove(e); }
        }

        /// <summary>
        /// Cleans up mouse status.
        /// In this method, implementation of movement is triggered.
        /// </summary>
        /// <param name="e">Event argument for event OnMouseUp.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButtons.Left)
            {
                mIsDragging = false;

                mMouseBase = Point.Empty;
                mPrevioursMouse = Point.Empty;
                mBoundsBase = Rectangle.Empty;
                mMouseOffset = Size.Empty;
                mBeginDragWhenDocked = false;

                // Fire end drag event.
                this.OnEndDrag(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the working area.
        /// </summary>
        private Rectangle GetWorkingArea()
        {
            Rectangle rectangle = GraphicsHelper.GetWorkingArea();
            // The working area is reduced by kPaletteSpace at the bottom.
            rectangle.Height -= kPaletteSpace; // for XP.

            return rectangle;
        }

        /// <summary>
        /// Dragging for movement.
        /// </summary>
        /// <param name="e">Event argument of mouse event.</param>
        private void DoMouseDragToMove(System.Windows.Forms.MouseEventArgs e)
        {
            // Mouse position, in screen coordinate.
            Point currentMouse = this.PointToScreen(e.Location);

            // The cursor is clamped to the working area, so the frame cannot be dragged past the
            // screen edges.
            if (!mWorkingArea.Contains(currentMouse))
            {
                currentMouse.X =
                    Math.Max(mWorkingArea.Left, Math.Min(currentMouse.X, mWorkingArea.Right));
                currentMouse.Y =
                    Math.Max(mWorkingArea.Top, Math.Min(currentMouse.Y, mWorkingArea.Bottom));
            }

            // Move distance of mouse.
            Size delta = new Size(currentMouse.X - mMouseBase.X,
                currentMouse.Y - mMouseBase.Y);

            if (delta.Height != 0 || delta.Width != 0)
            {
                // Mouse moved.
                if (currentMouse != mPrevioursMouse) // Mouse has changed since last sample.
                {
                    mPrevioursMouse = currentMouse;

                    Rectangle newBounds = new Rectangle(
                        mBoundsBase.Location + delta, mBoundsBase.Size);

                    BorderChangingEventArgs args = new BorderChangingEventArgs(BorderChangingType.Moving,
                        newBounds, ResizeDirection.None);

                    // Fire drag event. 
                    OnBorderChanging(args);
                    OnDragging(args);
                }
            }
        }

        /// <summary>
        /// Handles mouse resizing event.
        /// Raise BorderChanging event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event argument.</param>
        private void MouseResizeComponentResizing(object sender, ResizingEventArgs e)
        {
            BorderChangingType changingType = BorderChangingType.Resizing;
            BorderChangingEventArgs args = new BorderChangingEventArgs(changingType,
                e.ExpectBounds, e.Direction);
            OnDragging(args);
        }

        private void MouseResizeComponentBeginResize(object sender, EventArgs e)
        {
            OnBeginDrag(e);
        }

        private void MouseResizeComponentEndResize(object sender, EventArgs e)
        {
            OnEndDrag(e);
        }
        #endregion

        #region palette list change handling

        /// <summary>
        /// Handle the BindingListChanged event of the palette list.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">Event argument.</param>
        private void PalettesListChanged(object sender, BindingListChangedEventArgs<DockedPaletteItem> args)
        {
            if (mSuspendPaletteListChange) { return; }

            bool added = false;

            this.SuspendLayout();

            switch (args.ListChangeType)
            {
                case BindingListChangeTypes.Appended:
                case BindingListChangeTypes.Inserted:
                    added = true;
                    AddPaletteControls(args.AffectedItems);
                    AddSplitters(args);
                    break;
                case BindingListChangeTypes.Removed:
                    added = false;
                    RemovePaletteControls(args.AffectedItems);
                    RemoveSplitters(args);
                    break;
            }

            // When the affected items equal the whole list, the frame was empty before this
            // change, so an insert seeds the content width from the first new palette.
            if (args.AffectedItems.Count == mPalettes.Count)
            {
                // all of the old palettes are removed.
                if (added)
                {
                    this.UpdateFrameWidth(args.AffectedItems);
                }
            }

            // Only when this flag is set does the frame grow or shrink by the added or removed
            // palettes' heights; otherwise the existing content height is shared out again by
            // proportion.
            if (mUpdateSizeInPalettesChanging)
            {
                this.UpdateFrameHeight(args.AffectedItems, added);
            }

            // Proportions must be recalculated before ComputeSize, because DoLayout turns each
            // palette's proportion into its pixel height.
            this.CalculateProportions(args.AffectedItems, added);

            ComputeSize();

            // The fixed-height state and the size limits depend on the new palette set, so they
            // are refreshed after the layout; UpdateSizeLimits may call ComputeSize again if the
            // current size now falls outside the limits.
            CheckPaletteFixedHeightState();
            UpdateSizeLimits();
            UpdatePaletteIDs();

            this.ResumeLayout();
            UpdatePaletteCompactAbility();

            if (args.ListChangeType == BindingListChangeTypes.Removed)
            {
                OnPaletteRemoved(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Update the IDs of all palettes.
        /// </summary>
        private void UpdatePaletteIDs()
        {
            for (int i = 0; i < mPalettes.Count; i++)
            {
                mPalettes[i].Palette.ID = i;
            }
        }

        /// <summary>
        /// Updates frame's width from the items.
        /// </summary>
        /// <param name="items">Items to get width.</param>
        private void UpdateFrameWidth(IList<DockedPaletteItem> items)
        {
            if (items.Count > 0)
            {
                this.mContentWidth = items[0].Palette.FullWidth;
            }
        }

        /// <summary>
        /// Updates the size limits.
        /// </summary>
        private void UpdateSizeLimits()
        {
            Size minSize = this.GetMinimumSize();
            Size maxSize = this.GetMaximumSize();

            int newContentWidth = mContentWidth;
            int newCurrentContentHeight = mCurrentContentHeight;
            SizeChangeTypes sizeChange = SizeChangeTypes.None;

            // Ensure maximum size is big enough.
            this.SuspendLayout();
            // If the minimum is larger than the maximum, the maximum is raised to meet it.
            if (minSize.Width > maxSize.Width) { maxSize.Width = minSize.Width; }
            if (minSize.Height > maxSize.Height) { maxSize.Height = minSize.Height; }

            // Adjust the size of this dock container to fit the adjusted minimum and maximum values.
            // Adjust the width.
            if (this.MinimumWidth != minSize.Width || this.MaximumWidth != maxSize.Width)
            {
                mMouseResizeComponent.MinimumWidth = minSize.Width;
                mMouseResizeComponent.MaximumWidth = maxSize.Width;
                OnWidthLimitsChanged(EventArgs.Empty);

                int newWidth = this.Width;
                newWidth = Clamp(newWidth, mMouseResizeComponent.MinimumWidth, mMouseResizeComponent.MaximumWidth);

                if (newWidth != this.Width)
                {
                    // Adjust the width of this dock container.
                    newContentWidth = newWidth - 2 * mBorderWidth;
                    sizeChange |= SizeChangeTypes.Width;
                }
            }

            // Adjust the height.
            if (mMinimumHeight != minSize.Height || mMaximumHeight != maxSize.Height)
            {
                mMinimumHeight = minSize.Height;
                mMaximumHeight = maxSize.Height;
                UpdateMouseResizeHeightLimits();
                OnHeightLimitsChanged(EventArgs.Empty);

                if (!mFixedHeight)
                {
                    int newHeight = this.Height;
                    newHeight = Clamp(newHeight, this.MinimumHeight, this.MaximumHeight);

                    if (newHeight != this.Height)
                    {
                        newCurrentContentHeight = newHeight - mHeaderHeight - mBorderWidth -
                            Math.Max(0, mPalettes.Count - 1) * kPaletteSpace;
                        sizeChange |= SizeChangeTypes.Height;
                    }
                }
            }

            // Adjust dock container's size if needed.
            if (newContentWidth != mContentWidth || newCurrentContentHeight != mCurrentContentHeight)
            {
                mContentWidth = newContentWidth;
                mContentHeight += newCurrentContentHeight - mCurrentContentHeight;
                mCurrentContentHeight = newCurrentContentHeight;
                ComputeSize(sizeChange);
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// Updates the mouse resize height limits according to the compact states of the palettes.
        /// </summary>
        private void UpdateMouseResizeHeightLimits()
        {
            int min = mMinimumHeight;
            int max = mMaximumHeight;

            foreach (DockedPaletteItem item in mPalettes)
            {
                if (item.Palette.InCompactState)
                {
                    PaletteContentBase content = item.Palette.Contents;
                    // Each compacted palette lowers the resize minimum by the height it currently
                    // hides.
                    if (content != null)
                    { min = min - (content.MinimumHeight - content.CompactContentHeight); }
                }
            }

            mMouseResizeComponent.MinimumHeight = min;
            mMouseResizeComponent.MaximumHeight = max;
        }

        /// <summary>
        /// Updates the offset limits of the splitters.
        /// </summary>
        private void UpdateSplitterOffsetLimits()
        {
            int[] heightDecs = new int[mPalettes.Count];
            int[] heightIncs = new int[mPalettes.Count];

            for (int i = 0; i < mPalettes.Count; i++)
            {
                DockPalette palette = mPalettes[i].Palette;
                if (palette.InCompactState)
                {
                    heightDecs[i] = 0;
                    heightIncs[i] = 0;
                }
                else
                {
                    heightDecs[i] = palette.FullHeight - palette.MinimumHeight;
                    heightIncs[i] = palette.MaximumHeight - palette.FullHeight;
                }
            }

            for (int i = 0; i < mSplitters.Count; i++)
            {
                int prevDecs = 0;
                int prevIncs = 0;
                int nextDecs = 0;
                int nextIncs = 0;
                // Splitter i lies between palette i and palette i+1. Palettes 0..i are above it
                // and the rest are below it.
                for (int j = i; j >= 0; j--)
                {
                    prevDecs += heightDecs[j];
                    prevIncs += heightIncs[j];
                }

                for (int j = i + 1; j < mPalettes.Count; j++)
                {
                    nextIncs += heightIncs[j];
                    nextDecs += heightDecs[j];
                }

                // Moving up is limited by how much the palettes above can shrink and how much the
                // palettes below can grow. Moving down is limited the other way round. Compacted
                // palettes contribute nothing to either limit.
                mSplitters[i].MaximumPreviousOffset = Math.Min(prevDecs, nextIncs);
                mSplitters[i].MaximumNextOffset = Math.Min(prevIncs, nextDecs);
            }
        }

        /// <summary>
        /// Clamp the value of the specified range.
        /// </summary>
        /// <param name="value">The value to be clamped.</param>
        /// <param name="min">The minimum value in the range.</param>
        /// <param name="max">The maximum value in the range.</param>
        /// <returns>The clamped value.</returns>
        private int Clamp(int value, int min, int max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        /// <summary>
        /// Adds controls into the controll list of this frame.
        /// </summary>
        /// <param name="items">Items to be added.</param>
        private void AddPaletteControls(IList<DockedPaletteItem> items)
        {
            List<DockPalette> addList = new List<DockPalette>();

            // The opacity and floating location are taken from the first palettes only when the
            // frame was empty before this change.
            if (items.Count > 0 && items.Count == mPalettes.Count)
            {
                this.mOrigOpacity = items[0].Palette.OriginalOpacity;
                foreach (DockedPaletteItem item in items)
                {
                    PaletteContentBase content = item.Palette.Contents;
                    if (content != null)
                    {
                        this.mUndockedWindowLocation = content.StateInfo.Location;
                        break;
                    }
                }
            }

            foreach (DockedPaletteItem item in items)
            {
                addList.Add(item.Palette);

                DockState ds = CurrentDockState;
                if (CurrentDockState == DockState.Undocked)
                { ds = DockState.PaletteGroup; }
                item.Palette.CurrentDockState = ds;

                // Each of these subscriptions is removed again in RemovePaletteControls. Any new
                // one must be added there too.
                item.Palette.Dragging += PaletteBorderChanging;
                item.Palette.CompactStateChanging += PaletteCompactStateChanging;
                item.Palette.ContentSizeChanging += PaletteContentSizeChanging;
                item.Palette.CompactStateChanged += PaletteCompactStateChanged;
                item.Palette.WidthLimitsChanged += PaletteWidthLimitsChanged;
                item.Palette.HeightLimitsChanged += PaletteHeightLimitsChanged;

                PaletteContentBase paletteContent = item.Palette.Contents;
                if (paletteContent != null)
                {
                    paletteContent.StateInfo.GroupID = mID;
                    paletteContent.StateInfo.GroupProportion = mProportion;
                    paletteContent.StateInfo.Opacity = mOrigOpacity;
                    paletteContent.TopLevelContainer = mContentTopLevelContainer;
                    paletteContent.SetMonitorSide(mCurrentMonitorSide);
                }
            }

            this.Controls.AddRange(addList.ToArray());
        }

        /// <summary>
        /// When the palette border is being changed:  1. The palette collapses.  2. The palette expands.  3. The palette size changes.
        /// The dock should change the size and the position of the palettes below because the palette can expand or shrink.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The BorderChangingEventArgs, which should be BorderChangingType.Collapsing. Expanding or ContentSizeChanged.</param>
        private void PaletteBorderChanging(object sender, BorderChangingEventArgs e)
        {
            if (e.ChangingType == BorderChangingType.Collapsing
                || e.ChangingType == BorderChangingType.Expanding
                || e.ChangingType == BorderChangingType.ContentSizeChanged)
            {
                DockPalette palette = sender as DockPalette;
                int index = GetPaletteIndex(palette);
                this.SuspendLayout();

                if (palette.SizeChangeStep.Width != 0)
                {
                    this.mContentWidth += palette.SizeChangeStep.Width;
                    ComputeSize(SizeChangeTypes.Width);
                }

                // If this frame changes its own height on compact or expand, the palettes below
                // are moved by the palette's size step. Otherwise the change is absorbed by its
                // neighbours so the frame height stays the same.
                if (palette.SizeChangeStep.Height != 0)
                {
                    if (mChangeHeightInPaletteCompactExpand)
                    {
                        palette.SetBounds(e.ExpectBounds, e.ChangingType);

                        // change the location of other palettes and splitters below this palette.
                        for (int i = index + 1; i < mPalettes.Count; i++)
                        {
                            SplitterControl splitter = mSplitters[i - 1];
                            splitter.Location = new Point(splitter.Location.X, splitter.Location.Y +
                                palette.SizeChangeStep.Height);
                            Point loc = mPalettes[i].Palette.Location;
                            loc.Y += palette.SizeChangeStep.Height;
                            mPalettes[i].Palette.Location = loc;
                        }

                        if (this.CurrentDockState == DockState.Undocked)
                        {
                            int heightChange = palette.SizeChangeStep.Height;
                            // A content-size change always updates the full content height. A
                            // compacted palette's change is hidden, so the visible height and the
                            // frame do not move.
                            if (e.ChangingType == BorderChangingType.ContentSizeChanged)
                            {
                                if (palette.InCompactState)
                                {
                                    heightChange = 0;
                                }
                                mContentHeight += palette.SizeChangeStep.Height;
                            }

                            if (heightChange != 0)
                            {
                                mCurrentContentHeight += heightChange;
                                this.Height += heightChange;
                                mCurrentBounds.Height += heightChange;
                                UpdateSplitterOffsetLimits();

                                this.BorderRegion =
                                    GraphicsHelper.CreateRoundRectRegion(this.ClientRectangle, kCornerRadius);
                                // BorderChanged is raised here directly rather than through
                                // ComputeSize, so only the height and border are updated and the
                                // palettes are not laid out again.
                                OnBorderChanged(new BorderChangedEventArgs(false, Point.Empty));
                                this.Update();
                            }
                        }
                    }
                    else
                    {
                        // Adjust other palettes' heights.
                        int restHeightChange = 0;
                        Dictionary<DockedPaletteItem, int> changedPalettes =
                            this.AdjustHeightInCompactExpand(palette, palette.SizeChangeStep.Height, out restHeightChange);

                        Rectangle expectBounds = e.ExpectBounds;
                        // Whatever the neighbours could not absorb is taken away from the changing
                        // palette's own expected height, so the frame height stays the same.
                        expectBounds.Height -= restHeightChange;

                        if (e.ChangingType == BorderChangingType.Expanding &&
                            restHeightChange != 0)
                        {
                            // On an expand that was only partly met, the palette's full height is
                            // reduced to match, so it is not later laid out at the height it asked
                            // for.
                            palette.FullHeight -= restHeightChange;
                        }
                        palette.SetBounds(expectBounds, e.ChangingType);

                        // Adjust the locations of all palettes and splitters.
                        Point currentLoc = new Point(mBorderWidth, mHeaderHeight);
                        Size currentSize = Size.Empty;
                        int contentHeight = 0;
                        foreach (DockedPaletteItem item in mPalettes)
                        {
                            int itemIndex = mPalettes.IndexOf(item);
                            item.Palette.Location = currentLoc;

                            if (changedPalettes.ContainsKey(item))
                            {
                                item.Palette.FullHeight = changedPalettes[item];
                            }

                            if (itemIndex > 0)
                            {
                                SplitterControl splitter = mSplitters[itemIndex - 1];
                                splitter.Width = this.mContentWidth;
                                splitter.Location = new Point(mBorderWidth,
                                    item.Palette.Top - splitter.Height);
                            }

                            currentLoc.Y = item.Palette.Bottom + kPaletteSpace;

                            contentHeight += item.Palette.FullHeight;
                        }
                        this.mContentHeight = contentHeight;
                    }

                    if (e.ChangingType == BorderChangingType.ContentSizeChanged)
                    {
                        foreach (DockedPaletteItem item in mPalettes)
                        {
                            item.Proportion = (float)item.Palette.FullHeight / (float)mContentHeight;
                        }
                        UpdateSplitterOffsetLimits();
                    }
                }
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Adjusts the palettes' heights when compact or expanded, under the condition that container's height
        /// will not be changed.
        /// </summary>
        /// <param name="palette">The palette that is being compacted or expanded.</param>
        /// <param name="expectHeightChange">The expected height change of the changing palette.</param>
        /// <param name="restHeightChange">The height change that of the changing palette.</param>
        /// <returns>List of changed palettes and their new height as values.</returns>
        private Dictionary<DockedPaletteItem, int> AdjustHeightInCompactExpand(DockPalette palette,
            int expectHeightChange, out int restHeightChange)
        {
            ThrowHelper.CheckArgumentNull(palette, "palette");

            int index = this.GetPaletteIndex(palette);
            if (index < 0 || index >= mPalettes.Count)
            {
                throw new ArgumentException("The compacting/expanding palette doesn't belong to this frame.");
            }

            Dictionary<DockedPaletteItem, int> result = new Dictionary<DockedPaletteItem, int>();
            List<DockedPaletteItem> resizablePalettes = new List<DockedPaletteItem>();
            int restHeight = expectHeightChange;
            int actualChange = 0;
            restHeightChange = 0;

            // first, we try to enlarged/shrink other palettes below the changed one.
            for (int i = index + 1; i < mPalettes.Count; i++)
            {
                if (!mPalettes[i].IsHeightFixed)
                {
                    if (mPalettes[i].ChangeHeightOnlyInResizing)
                    {
                        resizablePalettes.Add(mPalettes[i]);
                    }
                    else
                    {
                        DockPalette changePalette = mPalettes[i].Palette;

                        // calculated the alloweded decremetation.
                        actualChange = GetActualPaletteHeightChange(changePalette,
                            changePalette.FullHeight, restHeight);

                        // A palette can be listed here with its height unchanged when it has no
                        // room to change.
                        result.Add(mPalettes[i], changePalette.FullHeight - actualChange);
                        restHeight -= actualChange;

                        if (Math.Abs(restHeight) <= 0) { break; }
                    }
                }
            }

            if (Math.Abs(restHeight) > 0)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    if (!mPalettes[i].IsHeightFixed)
                    {
                        if (mPalettes[i].ChangeHeightOnlyInResizing)
                        {
                            resizablePalettes.Add(mPalettes[i]);
                        }
                        else
                        {
                            DockPalette changePalette = mPalettes[i].Palette;

                            // calculated the alloweded decremetation.
                            actualChange = GetActualPaletteHeightChange(changePalette,
                                changePalette.FullHeight, restHeight);

                            result.Add(mPalettes[i], changePalette.FullHeight - actualChange);
                            restHeight -= actualChange;

                            if (Math.Abs(restHeight) <= 0) { break; }
                        }
                    }
                }
            }

            // second, we try to enlarged/shrink the palette which only changes its height
            // while resizing the container.
            if (expectHeightChange > 0 && restHeight > 0)
            {
                foreach (DockedPaletteItem item in resizablePalettes)
                {
                    DockPalette changePalette = item.Palette;
                    PaletteContentBase content = changePalette.Contents;

                    actualChange = GetActualPaletteHeightChange(changePalette,
                        changePalette.FullHeight, restHeight);

                    if (actualChange != 0)
                    {
                        result.Add(item, changePalette.FullHeight - actualChange);
                        restHeight -= actualChange;
                    }
                }
                restHeightChange = restHeight;
            }
            return result;
        }

        /// <summary>
        /// Gets the height that a palette can actually change.
        /// If the expected height is a positive value, then it can be as large as the expected height
        /// while the precondition is that the height after increasement can't exceed
        /// the palette's maximum height. 
        /// If the expected height change is a negative value, then it can't exceed the expected height
        /// while the precondition is that the height after decrement can't exceed the palette's minimum
        /// height.
        /// </summary>
        /// <param name="palette">The palette that is expected to change its height.</param>
        /// <param name="currentPaletteHeight">The current height of the palette.</param>
        /// <param name="expectedHeightChange">The expected height change of the palette.</param>
        /// <returns>The actually possible change of the palette's height.</returns>
        private int GetActualPaletteHeightChange(DockPalette palette, int currentPaletteHeight,
            int expectedHeightChange)
        {
            int diff = 0;
            int actual = 0;

            // A positive change means shrinking, limited by how far the palette is above its
            // minimum. A negative change means growing, limited by how far it is below its
            // maximum. For example, with a height of 120, a minimum of 100 and a request of 30,
            // the result is 20.
            if (expectedHeightChange > 0)
            {
                diff = currentPaletteHeight - palette.MinimumHeight;
                actual = Math.Min(expectedHeightChange, diff);
            }
            else
            {
                diff = currentPaletteHeight - palette.MaximumHeight;
                actual = Math.Max(expectedHeightChange, diff);
            }

            return actual;
        }

        private void PaletteCompactStateChanging(object sender, EventArgs e)
        {
            DockPalette palette = (DockPalette)sender;
            if (!palette.InCompactState)
                ExpandNextCompactedPalette(palette);
        }

        private void PaletteContentSizeChanging(object sender, EventArgs e)
        {
            DockPalette palette = (DockPalette)sender;
            if (palette.SizeChangeStep.Height < 0)
                ExpandNextCompactedPalette(palette);
            mIsPaletteCompactStateChanging = false;
        }

        private void ExpandNextCompactedPalette(DockPalette palette)
        {
            // The flag stops this from running again while one expansion is already underway. It
            // is cleared by the changed and content-size handlers.
            if (!mIsPaletteCompactStateChanging && !mChangeHeightInPaletteCompactExpand)
            {
                mIsPaletteCompactStateChanging = true;
                // When every other palette is fixed-height or resizable only with the frame, a
                // compacted neighbour, first below and then above, is expanded to take up the
                // space.
                if (IsRestPaletteFixedHeight(palette))
                {
                    int index = FindNextCompactedPalette(palette);
                    if (index >= 0 && index < mPalettes.Count)
                    {
                        mPalettes[index].Palette.Contents.SetRollupNoAnim(false);
                    }
                }
            }
        }

        private bool IsRestPaletteFixedHeight(DockPalette palette)
        {
            ThrowHelper.CheckArgumentNull(palette, "palette");

            foreach (DockedPaletteItem item in mPalettes)
            {
                if (item.Palette != palette &&
                    !item.IsHeightFixed && !item.ChangeHeightOnlyInResizing)
                    return false;
            }

            return true;
        }

        private int FindNextCompactedPalette(DockPalette palette)
        {
            ThrowHelper.CheckArgumentNull(palette, "palette");

            int index = -1;
            int paletteIndex = GetPaletteIndex(palette);
            // find the one that can be expanded after this one.
            for (int i = paletteIndex + 1; i < mPalettes.Count; i++)
            {
                DockPalette p = mPalettes[i].Palette;
                if (!mPalettes[i].IsHeightFixedInNormalState &&
                    (p.InCompactState && p.Contents != null))
                {
                    index = i;
                    break;
                }
            }

            if (index < 0)
            {
                // find the one that can be expanded before this one.
                for (int i = paletteIndex - 1; i >= 0; i--)
                {
                    DockPalette p = mPalettes[i].Palette;
                    if (!mPalettes[i].IsHeightFixedInNormalState &&
                        (p.InCompactState && p.Contents != null))
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        private void PaletteCompactStateChanged(object sender, EventArgs e)
        {
            mIsPaletteCompactStateChanging = false;
            CheckPaletteFixedHeightState();
            UpdatePaletteCompactAbility();
            if (!mChangeHeightInPaletteCompactExpand)
            {
                foreach (DockedPaletteItem item in mPalettes)
                {
                    item.Proportion = (float)item.Palette.FullHeight / (float)mContentHeight;
                }
            }
            UpdateMouseResizeHeightLimits();
            UpdateSplitterOffsetLimits();
        }

        private void PaletteWidthLimitsChanged(object sender, EventArgs e)
        {
            UpdateSizeLimits();
        }

        private void PaletteHeightLimitsChanged(object sender, EventArgs e)
        {
            CheckPaletteFixedHeightState();
            UpdatePaletteCompactAbility();
            UpdateSizeLimits();
        }

        /// <summary>
        /// Updates the compact abilities of the palettes: while this container is docked and there's
        /// only one resizable palette, that palette can't be compacted.
        /// </summary>
        private void UpdatePaletteCompactAbility()
        {
            // check the number of resizable palette.
            List<DockedPaletteItem> resizablePalettes = new List<DockedPaletteItem>();
            foreach (DockedPaletteItem item in mPalettes)
            {
                if (!item.IsHeightFixedInNormalState)
                {
                    resizablePalettes.Add(item);
                }
            }

            // check current state of the container, if it's in docked state and
            // there's only one resizable palette, then this palette must not allow compact.
            if (resizablePalettes.Count == 1 && mCurrentDockState != DockState.Undocked)
            {
                resizablePalettes[0].Palette.CanCompact = false;
                return;
            }

            // Every palette can be compacted.
            foreach (DockedPaletteItem item in mPalettes)
            {
                item.Palette.CanCompact = true;
            }
        }

        /// <summary>
        /// Check whether all the palettes height are fixed and update related information of the container.
        /// </summary>
        private void CheckPaletteFixedHeightState()
        {
            bool fixedHeight = true;
            foreach (DockedPaletteItem item in mPalettes)
            {
                if (!item.IsHeightFixed)
                {
                    fixedHeight = false;
                    break;
                }
            }
            mFixedHeight = fixedHeight;

            if (mCurrentDockState == DockState.Undocked)
            {
                // Remove or add the vertical resize capabilities if needed.
                if (fixedHeight)
                {
                    // An undocked frame loses vertical resizing when all palettes are
                    // fixed-height, but only the bottom edge is added back when they are not.
                    this.mMouseResizeComponent.ResizeCapabilities &= ~ResizeCapabilities.Vertical;
                }
                else
                {
                    this.mMouseResizeComponent.ResizeCapabilities |= ResizeCapabilities.Bottom;
                }
            }
        }

        /// <summary>
        /// Gets the index of the provided palette.
        /// </summary>
        /// <param name="palette">The palette to get the index.</param>
        /// <returns>The palette index.</returns>
        private int GetPaletteIndex(DockPalette palette)
        {
            // The loop keeps going after a match, so if the same palette appears twice the last
            // index is returned; -1 means not found.
            int index = -1;
            for (int i = 0; i < mPalettes.Count; i++)
            {
                if (mPalettes[i].Palette == palette)
                {
                    index = i;
                }
            }
            return index;
        }

        private int GetPaletteIndex(PaletteContentBase paletteContent)
        {
            int index = -1;
            if (paletteContent != null)
            {
                for (int i = 0; i < mPalettes.Count; i++)
                {
                    if (mPalettes[i].Palette.Contents == paletteContent)
                    {
                        index = i;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Removes controls of this frame.
        /// </summary>
        /// <param name="items">Items to be removed.</param>
        private void RemovePaletteControls(IList<DockedPaletteItem> items)
        {
            foreach (DockedPaletteItem item in items)
            {
                item.Palette.Dragging -= PaletteBorderChanging;
                item.Palette.CompactStateChanged -= PaletteCompactStateChanged;
                item.Palette.CompactStateChanging -= PaletteCompactStateChanging;
                item.Palette.ContentSizeChanging -= PaletteContentSizeChanging;
                item.Palette.HeightLimitsChanged -= PaletteHeightLimitsChanged;
                item.Palette.WidthLimitsChanged -= PaletteWidthLimitsChanged;
                this.Controls.Remove(item.Palette);
            }
        }

        /// <summary>
        /// Calculates the new proportions.
        /// </summary>
        /// <param name="items">Items to calculate.</param>
        /// <param name="added">Indicates that is it caused by adding?</param>
        private void CalculateProportions(IList<DockedPaletteItem> items, bool added)
        {
            // When we are changing palette between undocked frames, we need to update
            // sizes of all palettes, once we get the new proportions.
            if (mUpdateSizeInPalettesChanging)
            {
                foreach (DockedPaletteItem item in mPalettes)
                {
                    // We still need to update sizes of palettes that hold the 
                    // removed/added palette.
                    item.NeedUpdateSize = true;
                    // In this mode the content height has already been adjusted by
                    // UpdateFrameHeight, so each proportion comes straight from the palette's own
                    // full height.
                    item.Proportion = (float)item.Palette.FullHeight / (float)mContentHeight;
                }
            }
            else
            {
                float totalProportion = 0.0f;
                bool fullArrangeProportion = added && items.Count == mPalettes.Count;

                foreach (DockedPaletteItem item in items)
                {
                    totalProportion += item.Proportion;
                }

                foreach (DockedPaletteItem item in mPalettes)
                {
                    // We still need to update sizes of palettes that hold the 
                    // removed/added palette.
                    item.NeedUpdateSize = true;

                    // Only non-added or non-removed palettes' proportions should be recalculated.
                    if (!items.Contains(item))
                    {
                        if (added)
                        {
                            // After an insert, the existing palettes shrink to make room for the
                            // new share. For example, if the added palettes total 0.25, a palette
                            // at 0.4 becomes 0.4 * 0.75 = 0.3.
                            item.Proportion = item.Proportion * (1 - totalProportion);
                        }
                        else
                        {
                            // After a removal, the remaining palettes grow to fill the freed
                            // share. If the removed palettes totalled 0.25, a palette at 0.3
                            // becomes 0.3 / 0.75 = 0.4. If the removed share equals 1, this
                            // divides by zero.
                            item.Proportion = item.Proportion / (1 - totalProportion);
                        }
                    }
                    else
                    {
                        // If the palette group is empty, then all palettes that are added are rearrange
                        // proportions among them, so that the group's proportion won't change.
                        if (fullArrangeProportion)
                        {
                            // When the group was empty, the new palettes are normalized among
                            // themselves so their proportions add up to 1. For example, 0.2 and
                            // 0.3 become 0.4 and 0.6.
                            item.Proportion = item.Proportion / totalProportion;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the frame's height from the given item list.
        /// </summary>
        /// <param name="items">Item list to get changes from.</param>
        /// <param name="added">Indicates that whether it's caused by adding new items or just removing some items.</param>
        private void UpdateFrameHeight(IList<DockedPaletteItem> items, bool added)
        {
            int heightChange = 0;
            int curHeightChange = 0;

            foreach (DockedPaletteItem item in items)
            {
                heightChange += item.Palette.FullHeight;
                curHeightChange += item.Palette.Height;
            }

            mContentHeight += added ? heightChange : -heightChange;
            mCurrentContentHeight += added ? curHeightChange : -curHeightChange;
        }

        private void AddSplitters(BindingListChangedEventArgs<DockedPaletteItem> args)
        {
            if (mPalettes.Count > 1)
            {
                // There is one splitter between each pair of palettes. When the list was empty
                // before the insert, n new palettes need only n-1 splitters.
                int loop = args.AffectedItems.Count;
                if (args.AffectedItems.Count == mPalettes.Count) { loop--; }

                while (loop-- > 0)
                {
                    SplitterControl splitter = this.CreateSplitter();
                    mSplitters.Add(splitter);
                    this.Controls.Add(splitter);
                    splitter.SplitterMoving += SplitterMoving;
                    splitter.EndMove += SplitterEndMove;
                }
            }
        }

        private void RemoveSplitters(BindingListChangedEventArgs<DockedPaletteItem> args)
        {
            int loop = args.AffectedItems.Count;
            // Removing every palette removes one splitter fewer than the number of palettes.
            // Splitters are always taken off the end, and the positions in DoLayout set their
            // places again.
            if (mPalettes.Count == 0) { loop--; }

            while (loop-- > 0)
            {
                if (mSplitters.Count > 0)
                {
                    SplitterControl splitter = mSplitters[mSplitters.Count - 1];
                    splitter.EndMove -= SplitterEndMove;
                    splitter.SplitterMoving -= SplitterMoving;
                    mSplitters.Remove(splitter);
                    this.Controls.Remove(splitter);
                }
            }
        }

        private SplitterControl CreateSplitter()
        {
            SplitterControl result = new SplitterControl();
            if (this.CurrentDockState != DockState.Undocked)
            {
                result.BackColor = msBackgroundColor;
            }
            result.SplitterDirection = SplitterDirection.Vertical;
            result.Size = new Size(this.ContentWidth, 5);
            return result;
        }

        private void SplitterMoving(object sender, SplitterMovingEventArgs e)
        {
            SplitterControl splitter = (SplitterControl)sender;
            int offset = e.Offset;
            int index = mSplitters.IndexOf(splitter);

            // find the closest neighbour of this splitter.
            DockedPaletteItem prevPaletteItem;
            DockedPaletteItem nextPaletteItem;
            DockPalette prevPalette;
            DockPalette nextPalette;

            Dictionary<DockedPaletteItem, int> paletteItemToHeight =
                new Dictionary<DockedPaletteItem, int>();

            // The offset is first spread over the palettes above the splitter, going upward, with
            // each one clamped to its own limits.
            int restOffset = offset;
            // find the ones preceding this splitter.
            for (int i = index; i >= 0; i--)
            {
                prevPaletteItem = mPalettes[i];
                prevPalette = prevPaletteItem.Palette;
                if (!prevPaletteItem.IsHeightFixed)
                {
                    int newHeight = this.Clamp(prevPalette.FullHeight + restOffset,
                        prevPalette.MinimumHeight,
                        prevPalette.MaximumHeight);
                    if (newHeight != prevPalette.FullHeight)
                    {
                        paletteItemToHeight.Add(prevPaletteItem, newHeight);
                    }

                    restOffset -= (newHeight - prevPalette.FullHeight);
                    if (restOffset == 0) { break; }
                }
            }

            // The same offset is then taken from the palettes below, going downward. Whether both
            // sides absorb the same amount depends on the offset limits set in
            // UpdateSplitterOffsetLimits.
            restOffset = offset;
            // find the ones following this splitter.
            for (int i = index + 1; i < mPalettes.Count; i++)
            {
                nextPaletteItem = mPalettes[i];
                nextPalette = nextPaletteItem.Palette;
                if (!nextPaletteItem.IsHeightFixed)
                {
                    int newHeight = this.Clamp(nextPalette.FullHeight - restOffset,
                        nextPalette.MinimumHeight,
                        nextPalette.MaximumHeight);
                    if (newHeight != nextPalette.FullHeight)
                    {
                        paletteItemToHeight.Add(nextPaletteItem, newHeight);
                    }

                    restOffset -= (nextPalette.FullHeight - newHeight);
                    if (restOffset == 0) { break; }
                }
            }

            // change the size and location of the palettes in array list mPalettes.
            Point location = new Point(mBorderWidth, mHeaderHeight);
            this.SuspendLayout();
            for (int i = 0; i < mPalettes.Count; i++)
            {
                DockedPaletteItem paletteItem = mPalettes[i];

                // Change location.
                paletteItem.Palette.Location = location;

                // Change size.
                if (paletteItemToHeight.ContainsKey(paletteItem))
                {
                    paletteItem.Palette.FullHeight = paletteItemToHeight[paletteItem];
                }

                // Proportions are rebuilt from the new heights against the unchanged content
                // height, so the next DoLayout keeps the split the user dragged to.
                paletteItem.Proportion = (float)paletteItem.Palette.FullHeight / (float)mContentHeight;

                // Change location of the preceding splitter.
                if (i > 0)
                {
                    SplitterControl parentSplitter = mSplitters[i - 1];
                    parentSplitter.Location = new Point(mBorderWidth,
                        paletteItem.Palette.Top - parentSplitter.Height);
                }
                location.Y = paletteItem.Palette.Bottom + kPaletteSpace;
            }
            this.ResumeLayout();

            this.Update();
        }

        private void SplitterEndMove(object sender, EventArgs e)
        {
            UpdateSplitterOffsetLimits();
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Gets the minimum size of this container, neither of the width nor of the height can be
        /// less than this.
        /// </summary>
        /// <returns>Minimum size of this docked frame.</returns>
        private Size GetMinimumSize()
        {
            Size result = new Size(2 * mBorderWidth, mHeaderHeight + mBorderWidth);

            // find the maximum minimum width of the contents and the total minimum height of the panel.
            int minHeight = 0;
            int minWidth;
            foreach (DockedPaletteItem item in mPalettes)
            {
                minWidth = item.Palette.MinimumWidth + 2 * mBorderWidth;
                result.Width = Math.Max(minWidth, result.Width);
                minHeight += item.Palette.MinimumHeight;
            }
            // With no palettes this adds a negative gap of -kPaletteSpace. The result is then kept
            // at least as large as the bare header and border size.
            minHeight += mHeaderHeight + mBorderWidth + (mPalettes.Count - 1) * kPaletteSpace;

            result.Height = Math.Max(minHeight, result.Height);

            return result;
        }

        /// <summary>
        /// Gets the maximum size of this container, neither of the width nor of the height can exceed
        /// this.
        /// </summary>
        /// <returns>Maximum size of this docked frame.</returns>
        private Size GetMaximumSize()
        {
            Size result = new Size(mMouseResizeComponent.DefaultMaximumWidth,
                mMouseResizeComponent.DefaultMaximumHeight);

            // find the minimum maximum width of the contents and the total maximum height of the panel.
            int maxHeight = 0;
            int maxWidth;
            foreach (DockedPaletteItem item in mPalettes)
            {
                maxWidth = item.Palette.MaximumWidth + 2 * mBorderWidth;
                result.Width = Math.Min(maxWidth, result.Width);
                maxHeight += item.Palette.MaximumHeight;
            }
            maxHeight += mHeaderHeight + mBorderWidth + (mPalettes.Count - 1) * kPaletteSpace;

            result.Height = Math.Min(maxHeight, result.Height);

            return result;
        }

        /// <summary>
        /// Checks whether the mouse hits the header.
        /// </summary>
        /// <param name="e">Mouse event argument.</param>
        /// <returns>True mouse hits the header.</returns>
        private bool HitHeader(MouseEventArgs e)
        {
            return GetHeaderRectangle().Contains(e.Location);
        }

        /// <summary>
        /// Gets the header rectangle.
        /// </summary>
        private Rectangle GetHeaderRectangle()
        {
            return new Rectangle(mBorderWidth, 0, ContentWidth, mHeaderHeight);
        }

        /// <summary>
        /// Gets the grip rectangle.
        /// </summary>
        private Rectangle GetGripRect()
        {
            return new Rectangle(kGripLeftMargin, kGripTopMargin, kGripWidth, kGripHeight);
        }

        /// <summary>
        /// Adjusts parameters to match the DPI settings.
        /// </summary>
        private void AdjustParameters()
        {
            // Adjust parameters.
            if (!this.IsDisposed)
            {
                using (Graphics graphics = this.CreateGraphics())
                {
                    float dpiX = graphics.DpiX;
                    // Above 96 DPI the header and border become larger. This runs before the
                    // border widths are given to the resize component.
                    if (dpiX > 96)
                    {
                        mHeaderHeight = 16;
                        mBorderWidth = 7;
                    }
                }
            }
        }

        /// <summary>
        /// Cleans up GDI resources.
        /// </summary>
        private void CleanUpGDIResources()
        {
            if (mBackgroundBrush != null) { mBackgroundBrush.Dispose(); }
            if (mBorderPen != null) { mBorderPen.Dispose(); }
            if (mBorderRegion != null) { mBorderRegion.Dispose(); }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            mMouseResizeComponent = new MouseResizeComponent(components);

            this.SuspendLayout();

            mMouseResizeComponent.MaximumHeight = 1036;
            mMouseResizeComponent.MaximumWidth = 1292;
            mMouseResizeComponent.MinimumHeight = 0;
            mMouseResizeComponent.MinimumWidth = 0;
            mMouseResizeComponent.ResizeCapabilities = ResizeCapabilities.Left | ResizeCapabilities.Right | ResizeCapabilities.Bottom;
            mMouseResizeComponent.Target = this;
            mMouseResizeComponent.UpdateBoundsInDragging = false;
            mMouseResizeComponent.BeginResize += MouseResizeComponentBeginResize;
            mMouseResizeComponent.EndResize += MouseResizeComponentEndResize;
            mMouseResizeComponent.Resizing += MouseResizeComponentResizing;

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clean up resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) { components.Dispose(); }

                if (mPalettes != null)
                { mPalettes.BindingListChanged -= PalettesListChanged; }

                CleanUpGDIResources();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region IDragSource Members

        /// <summary>
        /// Gets the current bounds of this frame.
        /// </summary>
        public Rectangle CurrentBounds
        {
            get { return mCurrentBounds; }
        }

        /// <summary>
        /// Sets the bounds of this frame.
        /// Note that this frame will set REASONABLE bounds as much as it could. So if this method is called to set 
        /// a too small or too large bounds to the frame, the frame will adjust the bounds to its possible maximum or
        /// minimum and fires a resizing event. So it's necessary to re-set the bounds under the circumstances.
        /// </summary>
        /// <param name="newBounds">The new bounds of this frame.</param>
        public void SetBounds(Rectangle newBounds)
        {
            this.SetBounds(newBounds, BorderChangingType.Resizing);
        }

        /// <summary>
        /// Sets the bounds of this frame.
        /// Note that this frame will set REASONABLE bounds as much as it could. So if this method is called to set 
        /// a too small or too large bounds to the frame, the frame will adjust the bounds to its possible maximum or
        /// minimum and fires a resizing event. So it's necessary to re-set the bounds under the circumstances.
        /// </summary>
        /// <param name="newBounds">The new bounds of this frame.</param>
        /// <param name="changeType">How the bounds are being changed.</param>
        public void SetBounds(Rectangle newBounds, BorderChangingType changeType)
        {
            if (mCurrentBounds != newBounds)
            {
                switch (changeType)
                {
                    case BorderChangingType.Moving:
                        this.UpdateLocation(newBounds.Location); break;
                    case BorderChangingType.Resizing:
                        this.UpdateBoundsByResizing(newBounds); break;
                    case BorderChangingType.Collapsing:
                    case BorderChangingType.Expanding:
                        this.UpdateBoundsByCompactExpand(newBounds);
                        break;
                }
            }
        }
        /// <summary>Update the location.</summary>
        /// <param name="newLocation">The new location.</param>
        private void UpdateLocation(Point newLocation)
        {
            bool bLocChanged =
                (mCurrentBounds.Location != newLocation);
            mCurrentBounds.Location = newLocation;
            OnBorderChanged(new BorderChangedEventArgs(bLocChanged, newLocation));
        }

        /// <summary>
        /// Updates the border of this container with the specified new bounds.
        /// </summary>
        /// <param name="newBounds">The new border of this container.</param>
        private void UpdateBoundsByResizing(Rectangle newBounds)
        {
            // Location.
            bool bLocChanged = false;
            Point location = Point.Empty;

            // Size.
            Size sizeChange = new Size(newBounds.Left - mCurrentBounds.Left,
                newBounds.Top - mCurrentBounds.Top);
            int newWidth = newBounds.Width, newHeight = newBounds.Height;

            // Clamping any side zeroes the corresponding location delta, so the frame only reports
            // a new location when the requested size was accepted as given.
            if (newWidth < this.MinimumWidth)
            {
                newWidth = this.MinimumWidth;
                sizeChange.Width = 0;
            }
            if (newHeight < this.MinimumHeight)
            {
                newHeight = this.MinimumHeight;
                sizeChange.Height = 0;
            }

            if (newWidth > this.MaximumWidth)
            {
                newWidth = this.MaximumWidth;
                sizeChange.Width = 0;
            }
            if (newHeight > this.MaximumHeight)
            {
                newHeight = this.MaximumHeight;
                sizeChange.Height = 0;
            }

            if (sizeChange.Width != 0 || sizeChange.Height != 0)
            {
                bLocChanged = true;
                location = newBounds.Location;
            }

            // Adjust the width.
            SizeChangeTypes sizeChangeTypes = SizeChangeTypes.None;
            newWidth -= 2 * mBorderWidth;

            if (newWidth != this.mContentWidth)
            {
                sizeChangeTypes |= SizeChangeTypes.Width;
                this.mContentWidth = newWidth;
            }

            // Adjust the height.
            if (!mFixedHeight)
            {
                // subtract header height and gaps between palettes.
                // subtract border width as bottom border.
                newHeight -= mHeaderHeight + mBorderWidth +
                    Math.Max(0, mPalettes.Count - 1) * kPaletteSpace;
                if (mCurrentContentHeight != newHeight)
                {
                    // mContentHeight is changed here.
                    mContentHeight += newHeight - mCurrentContentHeight;
                    mCurrentContentHeight = newHeight;
                    sizeChangeTypes |= SizeChangeTypes.Height;
                }
            }

            ComputeSize(bLocChanged, location, sizeChangeTypes);

            this.Update();
        }

        /// <summary>
        /// Updates the border of this container with the specified new bounds in compact expand mode.
        /// </summary>
        /// <param name="newBounds">The new border of this container.</param>
        private void UpdateBoundsByCompactExpand(Rectangle newBounds)
        {
            // Collapsing and expanding only report the new location. The size is handled by the
            // palette events that drive the change.
            bool bLocChanged = (newBounds.Location != mCurrentBounds.Location);

            // Only location changes in compact expand mode.
            Point location = newBounds.Location;
            OnBorderChanged(new BorderChangedEventArgs(bLocChanged, location));
        }

        /// <summary>
        /// Do frame layout: set locations and sizes of palettes and splitters.
        /// </summary>
        /// <param name="sizeChangeTypes"></param>
        private void DoLayout(SizeChangeTypes sizeChangeTypes)
        {
            if (sizeChangeTypes == SizeChangeTypes.None) { return; }

            this.SuspendLayout();

            // A width-only change simply stretches the palettes and splitters. The proportions and
            // heights are left untouched.
            if (sizeChangeTypes == SizeChangeTypes.Width)
            {
                foreach (DockedPaletteItem item in mPalettes)
                {
                    item.Palette.FullWidth = mContentWidth;
                }
                foreach (SplitterControl splitter in mSplitters)
                {
                    splitter.Width = this.mContentWidth;
                }
            }
            else
            {
                // 1. arrange heights of palettes.
                int[] paletteHeights = new int[mPalettes.Count];
                int totalHeight = 0;
                for (int i = 0; i < mPalettes.Count; i++)
                {
                    DockPalette palette = mPalettes[i].Palette;
                    int height = (int)Math.Round((double)this.mContentHeight * (double)mPalettes[i].Proportion);
                    height = Clamp(height, palette.MinimumHeight, palette.MaximumHeight);

                    paletteHeights[i] = height;
                    totalHeight += height;
                }

                // the total height is different from the expected height, we need to adjust.
                int heightChange = totalHeight - this.mContentHeight;
                if (heightChange != 0)
                {
                    // If every flexible palette reaches its limit, the remaining heightChange is
                    // left over and the palettes no longer fill the content height exactly.
                    for (int i = mPalettes.Count - 1; i >= 0; i--)
                    {
                        if (!mPalettes[i].IsHeightFixed)
                        {
                            int actualHeightChange =
                                GetActualPaletteHeightChange(mPalettes[i].Palette, paletteHeights[i], heightChange);
                            paletteHeights[i] -= actualHeightChange;
                            heightChange -= actualHeightChange;
                        }

                        if (Math.Abs(heightChange) <= 0) { break; }
                    }
                }

                // 2. arrange locations and sizes of palettes and splitters.
                Point location = new Point(mBorderWidth, mHeaderHeight);
                Size size = Size.Empty;
                for (int i = 0; i < mPalettes.Count; i++)
                {
                    DockedPaletteItem paletteItem = mPalettes[i];

                    // arrange palette location and size.
                    paletteItem.Palette.Location = location;
                    size = new Size(this.mContentWidth, paletteHeights[i]);
                    paletteItem.Palette.SetFullSize(size);
                    // The stored proportion is rebuilt from the height the palette actually
                    // accepted, so clamping and rounding do not drift over repeated layouts.
                    paletteItem.Proportion = (float)paletteItem.Palette.FullHeight / (float)mContentHeight;

                    // arrange splitter location.
                    if (i > 0)
                    {
                        SplitterControl parentSplitter = mSplitters[i - 1];
                        parentSplitter.Width = this.mContentWidth;
                        parentSplitter.Location = new Point(mBorderWidth,
                            paletteItem.Palette.Top - parentSplitter.Height);
                    }
                    location.Y = paletteItem.Palette.Bottom + kPaletteSpace;
                }
            }
            this.ResumeLayout();
        }

        #endregion

        #region events

        /// <summary>A cache of the drag begin event that may be fired outside.</summary>
        private static readonly Object msBeginDragEventObject = new object();

        /// <summary>A cache of the end drag event that may be fired outside.</summary>
        private static readonly Object msEndDragEventObject = new object();

        /// <summary>A cache of the dragging event that may be fired outside.</summary>
        private static readonly Object msDraggingEventObject = new object();

        /// <summary>
        /// The BeginDrag event
        /// </summary>
        public event EventHandler BeginDrag
        {
            add { Events.AddHandler(msBeginDragEventObject, value); }
            remove { Events.RemoveHandler(msBeginDragEventObject, value); }
        }

        /// <summary>
        /// The Dragging event.
        /// </summary>
        public event EventHandler<BorderChangingEventArgs> Dragging
        {
            add { Events.AddHandler(msDraggingEventObject, value); }
            remove { Events.RemoveHandler(msDraggingEventObject, value); }
        }

        /// <summary>
        /// The EndDrag event
        /// </summary>
        public event EventHandler EndDrag
        {
            add { Events.AddHandler(msEndDragEventObject, value); }
            remove { Events.RemoveHandler(msEndDragEventObject, value); }
        }

        /// <summary>A cache of the width limits changed event that may be fired outside.</summary>
        private static readonly object msWidthLimitsChangedEventObject = new object();

        /// <summary>
        /// The WidthLimitsChanged event.
        /// </summary>
        public event EventHandler WidthLimitsChanged
        {
            add { Events.AddHandler(msWidthLimitsChangedEventObject, value); }
            remove { Events.RemoveHandler(msWidthLimitsChangedEventObject, value); }
        }

        /// <summary>A cache of the height limits changed event that may be fired outside.</summary>
        private static readonly object msHeightLimitsChangedEventObject = new object();

        /// <summary>
        /// The HeightLimitsChanged event.
        /// </summary>
        public event EventHandler HeightLimitsChanged
        {
            add { Events.AddHandler(msHeightLimitsChangedEventObject, value); }
            remove { Events.RemoveHandler(msHeightLimitsChangedEventObject, value); }
        }

        /// <summary>
        /// The PaletteRemoved event.
        /// </summary>
        private static readonly Object msPaletteRemovedEventObject = new object();

        /// <summary>Occurs when a palette is removed from this container.</summary>
        public event EventHandler PaletteRemoved
        {
            add { Events.AddHandler(msPaletteRemovedEventObject, value); }
            remove { Events.RemoveHandler(msPaletteRemovedEventObject, value); }
        }

        /// <summary>Raises the BeginDrag event.</summary>
        /// <param name="e">Event argument.</param>
        protected virtual void OnBeginDrag(EventArgs e)
        {
            EventHandler handler =
                Events[msBeginDragEventObject] as EventHandler;

            if (handler != null) { handler(this, e); }
        }

        /// <summary>Raises the Dragging event.</summary>
        /// <param name="e">Event argument.</param>
        protected virtual void OnDragging(BorderChangingEventArgs e)
        {
            EventHandler<BorderChangingEventArgs> handler =
                Events[msDraggingEventObject] as EventHandler<BorderChangingEventArgs>;

            if (handler != null) { handler(this, e); }
        }

        /// <summary>Raises the EndDrag event.</summary>
        /// <param name="e">Event argument.</param>
        protected virtual void OnEndDrag(EventArgs e)
        {
            EventHandler handler =
                Events[msEndDragEventObject] as EventHandler;

            if (handler != null) { handler(this, e); }
        }

        /// <summary>Raises the WidthLimitsChanged event.</summary>
        /// <param name="e">Event argument.</param>
        protected virtual void OnWidthLimitsChanged(EventArgs e)
        {
            EventHandler handler =
                Events[msWidthLimitsChangedEventObject] as EventHandler;

            if (handler != null) { handler(this, e); }
        }

        /// <summary>Raises the HeightLimitsChanged event.</summary>
        /// <param name="e">Event argument.</param>
        protected virtual void OnHeightLimitsChanged(EventArgs e)
        {
            EventHandler handler =
                Events[msHeightLimitsChangedEventObject] as EventHandler;

            if (handler != null) { handler(this, e); }
        }

        /// <summary>Raises the PaletteRemoved event.</summary>
        /// <param name="e">Event argument.</param>
        protected virtual void OnPaletteRemoved(EventArgs e)
        {
            EventHandler handler =
                Events[msPaletteRemovedEventObject] as EventHandler;

            if (handler != null) { handler(this, e); }
        }

        #endregion

        #region IOtherDockSource Members

        /// <summary>Gets the dockable bounds, in screen coordinate.</summary>
        public Rectangle DockableBounds
        {
            get { return this.RectangleToScreen(this.ClientRectangle); }
        }

        /// <summary>
        /// Whether the dragging has finished, so the other's dragging will stop.
        /// </summary>
        public bool DockInDraggingFinished
        {
            get { return mDockInDraggingFinished; }
        }

        /// <summary>
        /// Gets whether dock in this source is allowed.
        /// </summary>
        public bool DockEnabled
        {
            get { return !this.Hidden; }
        }

        /// <summary>Gets a flag indicating whether the dock source is hidden from the view.</summary>
        public bool Hidden
        {
            get
            {
                // An undocked frame counts as hidden when it is not visible. A docked frame uses
                // the flag it was given.
                return this.CurrentDockState == DockState.Undocked ?
                    !this.Visible : mHidden;
            }
            internal set
            {
                mHidden = value;
                // Set the hidden flag of all palettes inside.
                foreach (DockedPaletteItem item in mPalettes)
                {
                    item.Palette.Hidden = mHidden;
                }
            }
        }

        /// <summary>Update the dock group's dock areas.</summary>
        /// <param name="dragSource">The dragged object.</param>
        public void UpdateDockArea(IDragSource dragSource)
        {
            mDockAreas.Clear();

            if (!this.IsDisposed)
            {
                // Each valid group should take their own dock area.
                BuildDockAreas();

                // Set mDockInDraggingFinished.
                if (dragSource.CurrentDockState == DockState.Undocked)
                {
                    mDockInDraggingFinished = (this.CurrentDockState == DockState.Undocked);
                }
                else
                {
                    DockPalette palette = dragSource as DockPalette;
                    int paletteIndex = GetPaletteIndex(palette);
                    // Dragging one of this frame's own palettes resets the finished flag.
                    if (paletteIndex >= 0) { mDockInDraggingFinished = false; }
                }
            }
        }

        /// <summary>Build dock areas in this group.</summary>
        private void BuildDockAreas()
        {
            // The first dock area starts above the header. Each palette's area then runs from the
            // previous bottom to the middle of the palette, so the upper half of a palette targets
            // the slot before it.
            int prevBottom = mHeaderHeight - DockParameters.DockAreaVerticalSpace - kPaletteSpace;

            // Dock areas locates along the right edge of the control.
            int dockAreaX = this.Width - DockParameters.DockAreaWidth;
            for (int i = 0; i < mPalettes.Count; i++)
            {
                DockArea dockArea = new DockArea();
                DockPalette palette = mPalettes[i].Palette;

                // Gets the edge of the palette, top and bottom.
                int currentTop = mHeaderHeight - kPaletteSpace;
                int currentBottom = palette.Bottom - (palette.Height + DockParameters.DockAreaVerticalSpace) / 2;
                if (i > 0) { currentTop = palette.Top - (DockParameters.DockAreaHeight + kPaletteSpace) / 2; }

                // The dock hints.
                // Rectangle in client coordinate.
                Rectangle overlay = new Rectangle(0,
                    currentTop,
                    this.Width,
                    DockParameters.DockAreaHeight);

                Rectangle dockArea1 = new Rectangle(0,
                    prevBottom + DockParameters.DockAreaVerticalSpace,
                    DockParameters.DockAreaWidth,
                    currentBottom - prevBottom);
                Rectangle dockArea2 = dockArea1;
                dockArea2.Offset(dockAreaX, 0);

                // Add to dock areas.
                dockArea.AddArea(this.RectangleToScreen(overlay)); // in screen coordinate.
                dockArea.AddArea(this.RectangleToScreen(dockArea1));
                dockArea.AddArea(this.RectangleToScreen(dockArea2));

                prevBottom = currentBottom;

                mDockAreas.Add(dockArea);
            }


            // The last garbage part.
            DockArea left = new DockArea();
            Rectangle leftDockArea = new Rectangle(0,
                   prevBottom + DockParameters.DockAreaVerticalSpace,
                    DockParameters.DockAreaWidth,
                    this.Bottom - prevBottom - DockParameters.DockAreaVerticalSpace);
            Rectangle leftOverlay = new Rectangle(0,
                this.Height - DockParameters.DockAreaHeight,
                this.Width,
                DockParameters.DockAreaHeight);
            Rectangle rightArea = leftDockArea;
            rightArea.Offset(dockAreaX, 0);

            // Add to dock areas.
            // In screen coordinate.
            left.AddArea(this.RectangleToScreen(leftOverlay));
            left.AddArea(this.RectangleToScreen(leftDockArea));
            left.AddArea(this.RectangleToScreen(rightArea));
            mDockAreas.Add(left);
        }

        /// <summary>Test the hit status of the given point.</summary>
        private int HitTestDockArea(Point point)
        {
            int result = -1;

            for (int i = 0; i < mDockAreas.Count; i++)
            {
                if (mDockAreas[i].Contains(point))
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>Check new drag source's state.</summary>
        /// <param name="dockPanel">The dock panel, use to query.</param>
        /// <param name="dragSource">Current drag source.</param>
        /// <param name="borderChangeType">Indicates how the drag source is changing.</param>
        /// <param name="expectedBounds">The expected border bounds of the drag source.</param>
        /// <returns>New state of the drag source of null.</returns>
        public DragSourceState CheckDragSourceState(IDockPanel dockPanel, IDragSource dragSource,
            BorderChangingType borderChangeType, Rectangle expectedBounds)
        {
            // Default current state.
            DragSourceState result = new DragSourceState(dragSource.CurrentDockState, dragSource.ID,
                dragSource.Proportion, expectedBounds,
                borderChangeType, null);

            mHitDockAreaIndex = -1;
            mShowIndicator = false;
            this.Invalidate();

            if (borderChangeType == BorderChangingType.Moving)
            {
                Point point = Cursor.Position;

                // Undocked.
                DockedFrame frame = dragSource as DockedFrame;
                DockPalette palette = dragSource as DockPalette;

                if (dragSource.CurrentDockState == DockState.Undocked)
                {
                    // Add palette to an existing palette group.
                    // Undocked frame can be only palette( not content ), and its'n master one.
                    bool addPalette = (palette != null && !palette.ForToolbar) ||
                        (frame != null && (!frame.IsMasterGroup && !frame.OnePaletteInGroup));

                    if (addPalette)
                    {
                        mHitDockAreaIndex = HitTestDockArea(point);
                        if (mHitDockAreaIndex != -1)
                        {
                            result.AffectedProvider = this;
                            result.ChangeType = DragSourceStateChangeType.DockStateChanged;
                            result.DockState = this.CurrentDockState == DockState.Undocked ? DockState.PaletteGroup
                                : this.CurrentDockState;
                            result.ID = mHitDockAreaIndex;

                            // If a frame is inserted into current frame. The counter.
                            int count = (frame == null ? 1 : frame.PaletteCount);
                            // The new palettes' share is their count over the total after the
                            // insert. For example, adding a 2-palette frame to 3 palettes gives
                            // 2/5 = 0.4.
                            result.Proportion = (float)count / (float)(mPalettes.Count + count);
                        }
                    }
                }
                else
                {
                    // In the same group, move palette around, only support palette.
                    int index = GetPaletteIndex(palette);

                    if (index >= 0)
                    {
                        // Check if the palette is out of the frame's dockable bounds.
                        Rectangle containerRectangle = this.RectangleToScreen(this.ClientRectangle);
                        DockPane existingPane = dockPanel.GetDockPane(this.CurrentDockState);
                        if (existingPane != null)
                        {
                            containerRectangle = existingPane.RectangleToScreen(existingPane.ClientRectangle);
                        }
                        // A docked palette dragged outside its pane, or outside this frame when
                        // there is no pane, becomes undocked.
                        if (!containerRectangle.Contains(point))
                        {
                            result.AffectedProvider = this;
                            result.ChangeType = DragSourceStateChangeType.DockStateChanged;
                            result.DockState = DockState.Undocked;
                        }
                        else
                        {
                            int dockAreaIndex = HitTestDockArea(point);
                            // Dropping in the area just above or just below the palette's own slot
                            // would leave the order unchanged, so those areas are ignored.
                            if (dockAreaIndex != -1 && dockAreaIndex != index && dockAreaIndex != index + 1)
                            {
                                result.AffectedProvider = this;
                                result.ChangeType = DragSourceStateChangeType.IDChanged;
                                result.ID = dockAreaIndex;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>Show dock indicator.</summary>
        public void ShowDockIndicator(IDockPanel dockPanel, IDragSource dragSource, DragSourceState newState)
        {
            if (newState.ChangeType == DragSourceStateChangeType.DockStateChanged ||
                newState.ChangeType == DragSourceStateChangeType.ProviderStateChanged ||
                newState.ChangeType == DragSourceStateChangeType.IDChanged)
            {
                mShowIndicator = true;
                // There are PaletteCount + 1 indicator slots: one above each palette plus one
                // below the last.
                for (int i = 0; i <= mPalettes.Count; i++)
                {
                    this.Invalidate(GetIndicatorArea(i));
                }
            }
        }

        /// <summary>Gets the indicator area.</summary>
        /// <param name="index">Indicator index.</param>
        private Rectangle GetIndicatorArea(int index)
        {
            Rectangle rect = Rectangle.Empty;

            // Determine the location of indicator with actual palette bounds.

            if (index == 0)
            {
                rect = new Rectangle(mBorderWidth,
                    mHeaderHeight - kDockIndicatorHeight,
                    this.Width - 2 * mBorderWidth,
                    kDockIndicatorHeight);
            }
            else if (index == mPalettes.Count)
            {
                rect = new Rectangle(mBorderWidth,
                    this.Bottom - mBorderWidth + 1,
                    this.Width - 2 * mBorderWidth,
                    kDockIndicatorHeight);
            }
            else if (index > 0 && index < mPalettes.Count)
            {
                DockPalette palette = mPalettes[index - 1].Palette;
                int top = palette.Bottom + kBorderLineWidth + 1;
                rect = new Rectangle(mBorderWidth, top, this.Width - 2 * mBorderWidth, kDockIndicatorHeight);
            }

            return rect;
        }

        /// <summary>Draws docking indicator.</summary>
        /// <param name="e">Event argument.</param>
        private void DrawIndicator(PaintEventArgs e)
        {
            Graphics dc = e.Graphics;

            // All indicator slots are painted over with the background first, so an indicator from
            // an earlier hit does not stay on screen.
            CleanIndicators(dc);

            if (mShowIndicator && mHitDockAreaIndex != -1)
            {
                Rectangle rect = GetIndicatorArea(mHitDockAreaIndex);
                if (!rect.IsEmpty)
                {
                    using (SolidBrush brush = new SolidBrush(msIndicatorColor))
                    {
                        dc.FillRectangle(brush, rect);
                    }
                }
            }
        }

        /// <summary>Cleans indicators.</summary>
        /// <param name="g">Graphics.</param>
        private void CleanIndicators(Graphics g)
        {
            using (SolidBrush brush = new SolidBrush(msBackgroundColor))
            {
                for (int i = 0; i <= mPalettes.Count; i++)
                {
                    g.FillRectangle(brush, GetIndicatorArea(i));
                }
            }
        }

        /// <summary>Processes drag source's state changing.</summary>
        /// <param name="dockPanel">The dock panel, use to query.</param>
        /// <param name="dragSource">Current drag source.</param>
        /// <param name="newState">New drag source state.</param>
        public void ProcessDragSourceStateChange(IDockPanel dockPanel, IDragSource dragSource,
            DragSourceState newState)
        {
            DockPalette palette = dragSource as DockPalette;
            DockedFrame frame = dragSource as DockedFrame;

            mShowIndicator = false;
            mHitDockAreaIndex = -1;

            if (palette != null)
            {
                ProcessPaletteDocking(dockPanel, palette, newState);
            }

            if (frame != null)
            {
                ProcessFrameDocking(dockPanel, frame, newState);
            }
        }

        /// <summary>
        /// Docking for palette
        /// </summary>
        /// <param name="dockPanel">The dock panel, use to query.</param>
        /// <param name="palette"></param>
        /// <param name="newState"></param>
        private void ProcessPaletteDocking(IDockPanel dockPanel, DockPalette palette,
            DragSourceState newState)
        {
            if (palette.CurrentDockState == DockState.Undocked)
            {
                // Undocked palette.
                // Close old form.
                FloatPaletteForm oldForm = (FloatPaletteForm)palette.Contents.TopLevelContainer;
                Control oldActiveControl = oldForm.ActiveControl;
                // The panel is detached before the form closes, so closing the form does not take
                // the palette with it.
                oldForm.ContentPanel = null;

                // Insert this palette to current frame.
                mPalettes.Insert(newState.ID, new DockedPaletteItem(palette, newState.Proportion));

                oldForm.Close(false);
                Form currentForm = this.FindForm();
                if (currentForm != null)
                {
                    if (oldActiveControl == null)
                    {
                        currentForm.SelectNextControl(palette, true, true, true, false);
                    }
                    else if (currentForm.Contains(oldActiveControl))
                    {
                        currentForm.ActiveControl = oldActiveControl;
                    }

                    if (this.CurrentDockState == DockState.Undocked)
                    {
                        currentForm.BringToFront();
                    }
                }
            }
            else
            {
                // Docked palette.
                int index = GetPaletteIndex(palette);
                if (index >= 0)
                {
                    if (newState.ChangeType == DragSourceStateChangeType.DockStateChanged)
                    {
                        // Docked -> Undocked.
                        Control oldActiveControl = null;
                        Form currentForm = this.FindForm();
                        if (currentForm != null && currentForm.ActiveControl != null &&
                            palette.Contains(currentForm.ActiveControl))
                        {
                            oldActiveControl = currentForm.ActiveControl;
                        }

                        FloatPaletteForm newForm = dockPanel.PaletteContainerExtender.FloatPaletteFormFactory.CreatePaletteForm();

                        // The palette is removed before it is re-homed. The list-change handler
                        // unhooks its events and takes it out of this frame's controls.
                        RemovePalette(palette);
                        palette.CurrentDockState = newState.DockState;
                        palette.ID = 0;
                        palette.Proportion = 1; // Only one palette.
                        newForm.Location = Cursor.Position - palette.MouseClickOffset;
                        newForm.ContentPanel = palette;

                        if (oldActiveControl != null && newForm.Contains(oldActiveControl))
                        { newForm.ActiveControl = oldActiveControl; }

                        newForm.Open(false);
                    }
                    else if (newState.ChangeType == DragSourceStateChangeType.IDChanged)
                    {
                        // We are re-ordering the palettes in this container.
                        ReorderPalette(palette, newState.ID);
                    }
                }
            }
        }

        private void ProcessFrameDocking(IDockPanel dockPanel, DockedFrame frame,
            DragSourceState newState)
        {
            Form oldForm = frame.FindForm();
            Control oldActiveControl = oldForm.ActiveControl;

            // Docking inside current frame.
            InsertPalettes(newState.ID, frame.GetPalettes(), newState.Proportion);

            // Clear all palettes on undocked frame.
            frame.ClearPalettes();

            Form currentForm = this.FindForm();
            if (currentForm != null)
            {
                if (oldActiveControl == null)
                {
                    currentForm.SelectNextControl(frame, true, true, true, false);
                }

                // This check runs even when the control is null; Control.Contains returns false
                // for null.
                if (currentForm.Contains(oldActiveControl))
                {
                    currentForm.ActiveControl = oldActiveControl;
                }

                if (this.CurrentDockState == DockState.Undocked)
                {
                    currentForm.BringToFront();
                }
            }
        }

        #endregion
        #region classes

        /// <summary>The DockPaletteComparer class is for comparing the palettes to sort them.</summary>
        private class DockPaletteComparer : Comparer<DockPalette>
        {
            public override int Compare(DockPalette x, DockPalette y)
            {
                // Subtraction is used as the comparison, which assumes the IDs are small enough
                // not to overflow.
                return x.ID - y.ID;
            }
        }

        #endregion
    }
    #endregion
}

using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// custom palette control
    /// </summary>
    public class DockPalette : FloatWindowContent, IDragSource, IDockProvider
    {
        #region fields

        // tool tip timer interval
        private const int kTimerInterval = 500;
        // tool tip duration
        private const int kToolTipDuration = 4000;
        // title bar height
        private const int kDefaultTitleBarHeight = 20;
        // client height
        private const int kDefaultContentHeight = 150;
        // client width
        private const int kDefaultContentWidth = 300;
        // bounding rectangle corner radius
        private const int kCornerRadius = 3;
        // title string left and right margin
        private const int kTextMargin = 3;
        // icon left margin
        private const int kIconLeftMargin = 8;
        // icon and title text space
        private const int kIconTextSpace = 8;
        // close button right margin
        private const int kCloseButtonRightMargin = 4;
        // title bar top padding
        private const int kTopHeaderMargin = 0;
        // infor icon right margin
        const int kInfoIconMargin = 25;
        // default button size
        private const int kDefaultButtonSize = 16;
        // default icon size
        private const int kDefaultIconSize = 16;
        // small space between two buttons
        private const int kButtonSpaceSmall = 2;
        // large space between two buttons
        private const int kButtonSpaceLarge = 4;
        // default border width
        private const int kBorderWidth = 6;
        // border line width
        private const int kBorderLineWidth = 1;
        // width of dock indicator area which is on the border
        private const int kDockIndicatorHeight = 2;

        // palette animation executor
        private class PaletteAnimationExecutor : UIAnimationExecutor
        {
            /// <summary>
            /// Set by animation jobs during a frame and consumed in OnFrameEnd, so however many
            /// jobs ask for a relayout in one frame, ComputeSize runs only once at the end of that
            /// frame.
            /// </summary>
            private bool mUpdateSize;
            private DockPalette mPalette;

            /// <summary>
            /// Reads the static DockPalette.Animate switch, so changing it affects every palette's
            /// executor at once; msAnimate starts as false.
            /// </summary>
            public override bool Animate
            {
                get { return DockPalette.Animate; }
            }
            public override int FrameRate
            {
                get { return 60; }
            }

            public bool NeedUpdateSize
            {
                get { return mUpdateSize; }
                set { mUpdateSize = value; }
            }

            /// <summary>
            /// The base frame end runs first; the flag is cleared before ComputeSize so the next
            /// frame starts with no pending request.
            /// </summary>
            protected override void OnFrameEnd(EventArgs e)
            {
                base.OnFrameEnd(e);
                if (mUpdateSize)
                {
                    mUpdateSize = false;
                    mPalette.ComputeSize();
                }
            }

            public PaletteAnimationExecutor(DockPalette palette)
            {
                mPalette = palette;
            }
        }

        // abstract animation task
        private abstract class APaletteAnimationJob: AAnimationJob
        {
            private DockPalette mPalette;

            protected DockPalette Palette
            {
                get { return mPalette; }
            }

            /// <summary>
            /// Looked up through FindForm on every access, so it is null while the palette is not
            /// placed inside a form.
            /// </summary>
            protected Form Form
            {
                get { return mPalette.FindForm(); }
            }

            /// <summary>
            /// Casts the job's Context, so these jobs must be queued on a PaletteAnimationExecutor;
            /// any other executor type makes the cast throw InvalidCastException.
            /// </summary>
            protected PaletteAnimationExecutor PaletteContext
            {
                get
                {
                    return (PaletteAnimationExecutor)this.Context;
                }
            }

            public APaletteAnimationJob(DockPalette palette)
            {
                mPalette = palette;
            }
        }

        /// <summary>
        /// Animates the content height over 5 frames from the height seen at Begin to the end
        /// height. Its ticks never write mCurrentContentHeight; each frame raises Dragging with
        /// Collapsing or Expanding bounds, and SetBounds with those types adds the height
        /// difference in UpdateBoundsByCompactExpand.
        /// </summary>
        private class ContentVerticalAnimation : APaletteAnimationJob
        {
            private int mEndContentHeight;
            private int mStartContentHeight;
            private int mDeltaContentHeight;

            public override string Name
            {
                get { return "PaletteVerticalAnimation"; }
            }

            public override int TotalFrames
            {
                get { return 5; }
            }

            public ContentVerticalAnimation(DockPalette palette,  int endContentHeight) : base(palette)
            {
                mEndContentHeight = endContentHeight;
            }

            public override void OnFrameTick(FrameTickEventArgs e)
            {
                base.OnFrameTick(e);

                if (Palette != null)
                {
                    // The screen position is taken again on every frame so the bounds reported
                    // below start from where the palette is now, even if it moved during the
                    // animation.
                    Palette.mPaletteLocation = Palette.PointToScreen(Point.Empty);
                }

                int startHeight = Palette.mCurrentContentHeight;
                // Target height for this frame. Example: start 150, end 30, delta -120; at a
                // Percent of 0.5 the target is 150 + (int)(-60) = 90.
                int currentContentHeight = mStartContentHeight + 
                    (int)(e.Percent * mDeltaContentHeight);
                // Measured against the palette's present height rather than the start height, so
                // if an earlier frame's bounds were not applied, this frame's delta still carries
                // the missing amount.
                int deltaHeight = currentContentHeight - startHeight;
                // Handlers of Dragging read this step through SizeChangeStep to learn how much the
                // height moves in this frame.
                Palette.mSizeChangeStep = new Size(0, deltaHeight);

                PaletteContext.NeedUpdateSize = true;

                Rectangle newBounds = new Rectangle(Palette.mPaletteLocation,
                    new Size(Palette.Width, Palette.Height + deltaHeight));
                // mInCompactState flips only in PostRolledUp, so during the animation it still
                // describes the starting state: a compact palette is Expanding, an expanded one
                // Collapsing.
                BorderChangingType changingType = Palette.InCompactState 
                                                ? BorderChangingType.Expanding
                                                : BorderChangingType.Collapsing;
                BorderChangingEventArgs args = new BorderChangingEventArgs(
                    changingType, newBounds, ResizeDirection.None);
                Palette.OnDragging(args);
            }

            /// <summary>
            /// The start height and the delta are fixed here for the whole run, and the step is
            /// zeroed so no stale value from an earlier change is reported.
            /// </summary>
            public override void Begin()
            {
                base.Begin();
                this.mStartContentHeight = Palette.mCurrentContentHeight;
                this.mDeltaContentHeight = mEndContentHeight - mStartContentHeight;
                Palette.mSizeChangeStep = new Size(0, 0);
            }
        }

        /// <summary>
        /// Animates the width of the title bar content over 5 frames between its compacted width
        /// and its preferred width; the left edge of the content slot moves while its right edge
        /// stays put.
        /// </summary>
        private class TitleBarContentHorizontalAnimation : APaletteAnimationJob
        {
            private int mEndContentWidth;
            private int mStartContentWidth;
            private int mDeltaContentWidth;

            public TitleBarContentHorizontalAnimation(DockPalette palette, int endContentWidth)
                : base(palette)
            {
                mEndContentWidth = endContentWidth;
            }

            public override string Name
            {
                get { return "PaletteTitleBarContentAnimation"; }
            }

            public override int TotalFrames
            {
                get { return 5; }
            }

            public override void Begin()
            {
                base.Begin();
                this.mStartContentWidth = Palette.mCurrentTitleBarContentWidth;
                this.mDeltaContentWidth = mEndContentWidth - mStartContentWidth;
                // While this flag is set, UpdateTitleBarContentSize leaves
                // mCurrentTitleBarContentWidth alone, so a resize during the animation cannot
                // overwrite the width the frames are stepping through.
                Palette.mTitleBarCompactStateChanging = true;
            }

            public override void End()
            {
                base.End();
                // Clearing the flag on End lets later size updates drive the content width again.
                Palette.mTitleBarCompactStateChanging = false;
            }

            public override void OnFrameTick(FrameTickEventArgs e)
            {
                base.OnFrameTick(e);
                // ComputeSize is called directly in this tick as well as flagged for frame end, so
                // the title bar content control is moved before the synchronous Update below.
                PaletteContext.NeedUpdateSize = true;
                Palette.Invalidate(Palette.GetTitleBarRect());
                // Example: from a compacted width of 24 to a preferred width of 120, delta 96; at
                // Percent 0.5 the width is 24 + 48 = 72.
                Palette.mCurrentTitleBarContentWidth = mStartContentWidth +
                    (int)(e.Percent * mDeltaContentWidth);
                Palette.Invalidate(Palette.GetTitleBarRect());
                Palette.ComputeSize();
                // Update paints the invalidated title bar at once instead of waiting for the
                // message queue, so each frame is visible before the next tick.
                Palette.Update();
            }
        }

        /// <summary>
        /// Single-frame job queued after the width animation that commits the new compacted flag,
        /// mirrors it into the content and repaints the compact button so its icon matches.
        /// </summary>
        private class PostTitleBarCompactStateChange : APaletteAnimationJob
        {
            private bool mCompacted;

            public PostTitleBarCompactStateChange(DockPalette palette, bool compacted)
                : base(palette)
            {
                mCompacted = compacted;
            }

            public override string Name
            {
                get { return "PostTitleBarCompactStateChange"; }
            }

            public override int TotalFrames
            {
                get { return 1; }
            }

            public override void End()
            {
                base.End();
                // The palette flag only changes here, after the width animation, so
                // DrawTitleBarCompactButton shows the old icon until the animation has finished.
                Palette.mTitleBarContentCompacted = mCompacted;
                if (Palette.mPalettePanel != null)
                {
                    Palette.mPalettePanel.TitleBarContentCompacted = mCompacted;
                }
                Palette.Invalidate(Palette.GetTitleBarCompactButtonRect());
            }
        }

        /// <summary>
        /// Single-frame job that on End adds the control as a child only when it is not one
        /// already, then makes it the palette's content panel; it does not hook the content events
        /// that SetContent hooks.
        /// </summary>
        private class AddContent : APaletteAnimationJob
        {
            private PaletteContentBase mNewContent;

            public override string Name
            {
                get { return "AddContent"; }
            }

            public override int TotalFrames
            {
                get { return 1; }
            }

            public AddContent(DockPalette palette, PaletteContentBase newContent) : base(palette)
            {
                mNewContent = newContent;
            }

            public override void End()
            {
                base.End();
                if (mNewContent != null && !Palette.Controls.Contains(mNewContent))
                {
                    Palette.Controls.Add(mNewContent);
                }
                Palette.mPalettePanel = mNewContent;
            }
        }

        /// <summary>
        /// Single-frame job that only takes the control out of Controls; mPalettePanel keeps
        /// whatever it referred to before.
        /// </summary>
        private class RemoveContent : APaletteAnimationJob
        {
            private PaletteContentBase mContent;

            public override string Name
            {
                get { return "RemoveContent"; }
            }

            public override int TotalFrames
            {
                get { return 1; }
            }

            public RemoveContent(DockPalette palette, PaletteContentBase content)
                : base(palette)
            {
                mContent = content;
            }

            public override void End()
            {
                base.End();
                if (mContent != null && Palette.Controls.Contains(mContent))
                {
                    Palette.Controls.Remove(mContent);
                }
            }
        }

        /// <summary>
        /// Single-frame job queued ahead of the height animation that raises CompactStateChanging
        /// before any size change is reported.
        /// </summary>
        private class PreRolledUp : APaletteAnimationJob
        {
            public override string Name
            {
                get { return "PreRolledUp"; }
            }

            public override int TotalFrames
            {
                get { return 1; }
            }

            public PreRolledUp(DockPalette palette) : base(palette)
            {
            }

            public override void End()
            {
                base.End();
                Palette.OnCompactStateChanging(EventArgs.Empty);
            }
        }

        private class PostRolledUp : APaletteAnimationJob
        {
            private bool mRollUp;

            public override string Name
            {
                get { return "PostRolledUp"; }
            }

            public override int TotalFrames
            {
                get { return 1; }
            }

            public PostRolledUp(DockPalette palette, bool rollup) : base(palette)
            {
                mRollUp = rollup;
            }

            /// <summary>
            /// Commits the roll-up state once the height animation has run: sets mInCompactState,
            /// adjusts resize capabilities, stores the state in the content, repaints the roll-up
            /// button and raises CompactStateChanged.
            /// </summary>
            public override void End()
            {
                base.End();
                Palette.mInCompactState = mRollUp;
                if (mRollUp)
                {
                    // A compact palette has a fixed height, so vertical and diagonal resizing are
                    // both taken away.
                    Palette.mMouseResizeComponent.ResizeCapabilities &= ~(ResizeCapabilities.Vertical
                                                                        | ResizeCapabilities.Diagonal);
                }
                else if (Palette.CurrentDockState == DockState.Undocked)
                {
                    // Expanding adds back only Vertical, and only while undocked; Diagonal is not
                    // added back here.
                    Palette.mMouseResizeComponent.ResizeCapabilities |= ResizeCapabilities.Vertical;
                }
                if (Palette.Contents != null)
                {
                    // Both the current compacted flag and the undocked one are stored in the
                    // content's state; the undocked one is only written while the dock state is
                    // Undocked or PaletteGroup.
                    Palette.Contents.StateInfo.Compacted = mRollUp;
                    Palette.UndockedCompactState = mRollUp;
                    Palette.Contents.EndCompactStateChange();
                }
                Palette.Invalidate(Palette.GetCollapseButtonRect());
                Palette.OnCompactStateChanged(EventArgs.Empty);
            }
        }

        // drag management flags
        [Flags]
        private enum DragState
        {
            /// <summary>
            /// NotDragging is a bit of its own, unlike None: hover bits are ORed onto it, so a test
            /// of (mDragging &amp; NotDragging) != 0 means no press is in progress even while a
            /// button is highlighted.
            /// </summary>
            None                = 0,
            NotDragging         = 1,
            Moving              = 0x2,
            SizeWest            = 0x4,
            SizeEast            = 0x8,
            SizeNorth           = 0x10,
            SizeSouth           = 0x20,
            HitClose            = 0x40,
            HitCollapse         = 0x80,
            HitDrawer           = 0x100,
            HitInfo             = 0x200,
            HitTitleBarCompact  = 0x400,
        };

        /// <summary>
        /// Shared by every palette through the static Animate property.
        /// </summary>
        private static bool msAnimate = false;
        /// <summary>
        /// Keys for the control's Events list; each custom event stores and looks up its handlers
        /// under its own key object.
        /// </summary>
        private static readonly object msCompactStateChangedEventObj = new object();
        private static readonly object msCompactStateChangingEventObj = new object();
        private static readonly object msWidthLimitsChangedEventObj = new object();
        private static readonly object msHeightLimitsChangedEventObj = new object();
        private static readonly object msContentSizeChangingEventObj = new object();
        private static readonly object msBeginDragEventObj = new object();
        private static readonly object msDraggingEventObj = new object();
        private static readonly object msEndDragEventObj = new object();
        private static readonly Color msBorderColor = Color.FromArgb(208, 208, 208);
        private static readonly Color msBackgroundColor = Color.FromArgb(240, 240, 242);
        private static readonly Color msTitleTextColor = Color.FromArgb(91, 91, 91);

        // icons used to draw titlebar
        private static V12Icon msMinimizeIcon;
        private static V12Icon msCloseIcon;
        private static V12Icon msInfoIcon;
        private static V12Icon msMiniRolloverIcon;
        private static V12Icon msCloseRolloverIcon;
        private static V12Icon msMaximizeIcon;
        private static V12Icon msMaxiRolloverIcon;
        private static V12Icon msInfoRolloverIcon;
        private static V12Icon msTitleBarCompactIcon;
        private static V12Icon msTitleBarCompactRolloverIcon;
        private static V12Icon msTitleBarExpandIcon;
        private static V12Icon msTitleBarExpandRolloverIcon;

        /// <summary>
        /// Created on demand in StartTipTimer and set back to null after its single tick or in
        /// HideToolTip, so a non-null value means a tip is waiting to be shown.
        /// </summary>
        private Timer mToolTipTimer;
        private V12ToolTip mToolTip;
        private Point mTipLocation = Point.Empty;
        /// <summary>
        /// The rounded outline built in ComputeSize; the BorderRegion setter disposes the previous
        /// region when a new one is assigned.
        /// </summary>
        private Region mBorderRegion;
        private Rectangle mPaletteBounds;
        private PaletteAnimationExecutor mAnimeExecutor;
        private bool mInCompactState;
        /// <summary>
        /// Set while several size properties are changed in a row so ComputeSize returns at once;
        /// the caller runs one ComputeSize after clearing it.
        /// </summary>
        private bool mSuspendUpdates;
        private int mTitleBarHeight = kDefaultTitleBarHeight;
        /// <summary>
        /// Content height shown while rolled up, taken from the content in SetContent.
        /// </summary>
        private int mCompactContentHeight;
        private int mContentWidth = kDefaultContentWidth;
        private int mContentHeight = kDefaultContentHeight;
        /// <summary>
        /// mContentHeight is the expanded height remembered across roll-ups; this is the height
        /// actually laid out, equal to mCompactContentHeight while compact and moved frame by frame
        /// while animating.
        /// </summary>
        private int mCurrentContentHeight = kDefaultContentHeight;
        private int mBorderWidth = kBorderWidth;
        /// <summary>
        /// Set around the assignment of the content's Bounds in ComputeSize so the SizeChanged
        /// raised by that assignment is not taken as a size request from the content.
        /// </summary>
        private bool mIgnorePanelSizeChange;
        private bool mUseTitle = true;
        private bool mUseRollupButton = true;
        private bool mCanCompact = true;
        private int mButtonSize = kDefaultButtonSize;
        private int mIconSize = kDefaultIconSize;
        private PaletteContentBase mPalettePanel;
        private bool mUseDefaultRightClickMenu = true;
        private ContextMenu mRightClickMenu;
        private ResizeCapabilities mInitResizeCapabilities;
        private BorderWidth mInitBorderWidth;
        /// <summary>
        /// Last change of content size, as (width delta, height delta), exposed to event handlers
        /// through SizeChangeStep.
        /// </summary>
        private Size mSizeChangeStep = new Size(0, 0);
        private IPaletteTitleBarContent mTitleBarContent;
        /// <summary>
        /// Width the title bar content slot has now; it differs from mTitleBarContentSize.Width
        /// while compacted or animating.
        /// </summary>
        private int mCurrentTitleBarContentWidth;
        /// <summary>
        /// Starts as true; SetContent replaces it with the state stored in the content when there
        /// is title bar content.
        /// </summary>
        private bool mTitleBarContentCompacted = true;
        private int mTitleBarCompactedWidth;
        private Size mTitleBarContentSize;
        private SizeF mTitleTextSize;
        private bool mTitleBarCompactStateChanging;
        private bool mIsFading;

        private BorderChangingType mBorderChangingType;
        /// <summary>
        /// Holds a press kind (Moving or one Hit flag alone) while the left button is down, or
        /// NotDragging with hover bits ORed in otherwise.
        /// </summary>
        private DragState mDragging = DragState.NotDragging;
        private LinearGradientBrush mHeaderBrush;
        private Pen mBorderPen;
        private Brush mTitleTextBrush;
        /// <summary>
        /// Screen-space mouse position at press; DoMouseDragToMove measures its offset from here
        /// and CurrentDockState may move it when a docked palette is pulled loose.
        /// </summary>
        private Point mMouseBase;
        /// <summary>
        /// Distance from the palette's top-left corner to the press point, Empty when no press is
        /// active.
        /// </summary>
        private Size mMouseOffset = Size.Empty;
        /// <summary>
        /// Screen bounds at press; each drag step proposes these bounds shifted by the mouse
        /// offset.
        /// </summary>
        private Rectangle mBoundsBase;
        private Point mPrevioursMouse;
        private Size mSize;
        private Point mPaletteLocation;
        private Rectangle mWorkingArea;
        /// <summary>
        /// True when the press began while docked WindowLeft or WindowRight; CurrentDockState then
        /// re-anchors the drag so the cursor keeps its relative spot on a title bar of another
        /// width.
        /// </summary>
        private bool mBeginDragWhenDocked;

        private MouseResizeComponent mMouseResizeComponent;
        private IContainer components;
        private DockState mCurrentDockState;
        private int mID;
        private float mProportion;
        /// <summary>
        /// Last screen bounds known to the palette; SetBounds compares against it and ComputeSize
        /// refreshes it while the palette is inside a form.
        /// </summary>
        private Rectangle mCurrentBounds;
        private bool mHidden;
        private bool mShowIndicator;
        /// <summary>
        /// Index into mDockAreas of the area under the cursor during a move: 0 is the top area, 1
        /// the bottom, -1 none.
        /// </summary>
        private int mHitDockAreaIndex = -1;
        /// <summary>
        /// Filled by UpdateDockArea only while undocked; empty otherwise, so HitTestDockAreas then
        /// finds nothing.
        /// </summary>
        private List<DockArea> mDockAreas = new List<DockArea>();

        #endregion

        /// <summary>
        /// With no content the palette lays itself out with the default 300 by 150 content size.
        /// </summary>
        public DockPalette() : this(null)
        {

        }

        #region life cycle

        public DockPalette(PaletteContentBase content)
        {
            // InitializeComponent must run first because it creates mMouseResizeComponent, which
            // every later size step reads.
            InitializeComponent();
            ForeColor = UIColorManager.GetColor("Color.PaletteHeaderText");

            // do memory optimizations
            SetStyle(ControlStyles.ResizeRedraw, true);
            // The whole surface is drawn in OnPaintBackground and OnPaint into one buffer, which
            // keeps the title bar and borders from flickering while resizing.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);

            // determine the highest dpi and set sizes accordingly
            using (Graphics g = CreateGraphics())
            {
                float dpi = g.DpiX;
                // Above 96 dpi the title bar, buttons, icons and border grow. Example at 120 dpi:
                // title bar height 25, buttons and icon 19, border 8, compared with 20, 16, 16 and
                // 6 at 96 dpi.
                if (dpi > 96)
                {
                    mTitleBarHeight = kInfoIconMargin;
                    mButtonSize = 19;
                    mIconSize = 19;
                    mBorderWidth = 8;
                }
            }

            // create pen
            mBorderPen = new Pen(msBorderColor, kBorderLineWidth);
            // Screen area a move may reach; OnMouseDown reads it again at every press.
            mWorkingArea = GetWorkingArea();

            // The border must be in place before SetContent because size limits and the clamped
            // content size are all derived from PaletteBorderWidth.
            mMouseResizeComponent.BorderWidth = new BorderWidth(mBorderWidth);

            // Assigned ahead of SetContent since SetContent and the properties it calls read
            // mPalettePanel, for example the CurrentDockState setter and UndockedCompactState.
            mPalettePanel = content;
            SetContent(content);
        }

        #endregion

        #region public properties

        public static bool Animate
        {
            get { return msAnimate; }
            set { msAnimate = value; }
        }

        public int ContentHeight
        {
            get { return mContentHeight; }
            set
            {
                // Clamped to the range left for content by the resize limits. Example: with
                // MinimumHeight 82, vertical border 12 and title bar 20 the smallest content
                // height is 50, so setting 30 stores 50. An unchanged result returns before any
                // relayout.
                int height = Clamp(value, MinimumContentHeight, MaximumContentHeight);
                if (height == mContentHeight)
                {
                    return;
                }
                mContentHeight = height;

                // While compact only the remembered expanded height changes; the laid-out height
                // stays compact until the palette is expanded.
                if (!mInCompactState)
                {
                    mCurrentContentHeight = mContentHeight;
                    ComputeSize();
                }
            }
        }

        public int FullHeight
        {
            // Example: content 150 + title bar 20 + vertical border 12 gives 182. This is always
            // the expanded height, even while compact.
            get { return mContentHeight + mTitleBarHeight + PaletteBorderWidth.Vertical; }
            set
            {
                // Routed through ContentHeight so the same clamping applies; setting 182 with the
                // figures above gives back a content height of 150.
                ContentHeight = value - mTitleBarHeight - PaletteBorderWidth.Vertical;
            }
        }

        public int FullWidth
        {
            // Example: content width 300 plus a horizontal border of 12 gives 312.
            get { return mContentWidth + PaletteBorderWidth.Horizontal; }
            set
            {
                ContentWidth = value - PaletteBorderWidth.Horizontal;
            }
        }

        /// <summary>
        /// Written by PalettePanelSizeChanged, PaletteContentSizeChanging, SetRollupNoAnim and the
        /// vertical animation before they notify handlers, so it describes the change being
        /// reported.
        /// </summary>
        public Size SizeChangeStep
        {
            get { return mSizeChangeStep; }
        }

        public int ContentWidth
        {
            get { return mContentWidth; }
            set
            {
                int width = Clamp(value, MinimumContentWidth, MaximumContentWidth);
                if (mContentWidth != width)
                {
                    mContentWidth = width;
                    
                    // The width left for title bar content depends on the content width, so the
                    // content is measured again before the layout.
                    UpdateTitleBarContentSize(false);
                    ComputeSize();
                }
            }
        }

        public BorderWidth PaletteBorderWidth
        {
            get { return mMouseResizeComponent.BorderWidth; }
            set
            {
                // Each of the four sides must be at least the 1-pixel border line, or the outline
                // would be drawn over the content.
                if (value.Left<kBorderLineWidth
                    || value.Right<kBorderLineWidth
                    || value.Top<kBorderLineWidth
                    || value.Bottom<kBorderLineWidth)
                {
                    throw new ArgumentOutOfRangeException("border width can't be less than border line width");
                }

                mMouseResizeComponent.BorderWidth = value;
                // The resize limits include the border, so they are derived again and the limit
                // change events are raised.
                UpdateSizeLimits(mPalettePanel, value, this.TitleBarHeight);
            }
        }

        public PaletteContentBase Contents
        {
            get { return mPalettePanel; }
            set
            {
                // Setting the same content is a no-op; otherwise the old content's three event
                // handlers are removed and it is taken out of Controls before the new one is set
                // up.
                if (mPalettePanel == value)
                {
                    return;
                }

                if (mPalettePanel != null)
                {
                    mPalettePanel.SizeChanged -= new EventHandler(PalettePanelSizeChanged);
                    mPalettePanel.PalettePropertyChanged -= 
                                    new EventHandler<PalettePropertyChangeEventArgs>(ContentPropertyChanged);
                    mPalettePanel.SizeChanging -=
                        new EventHandler<SizeChangingEventArgs>(PaletteContentSizeChanging);
                    Controls.Remove(mPalettePanel);
                }
                mPalettePanel = value;
                SetContent(mPalettePanel);
            }
        }

        internal bool ForToolbar
        {
            get
            {
                // True only for content whose state marks it as a toolbar; such palettes get a
                // 1-pixel border and DockEnabled turns false for them.
                return mPalettePanel != null && mPalettePanel.StateInfo.ContentType == 
                                                ContentType.Toolbar;
            }
        }

        public bool InCompactState
        {
            get { return mInCompactState; }
        }

        public bool IsFading
        {
            get { return mIsFading; }
        }

        public bool UseDefaultRightClickMenu
        {
            get { return mUseDefaultRightClickMenu; }
            set { mUseDefaultRightClickMenu = value; }
        }

        public ContextMenu RightClickMenu
        {
            get { return mRightClickMenu; }
            set { mRightClickMenu = value; }
        }

        public int TitleBarHeight
        {
            get { return mTitleBarHeight; }
            set
            {
                this.mHeaderBrush = null;

                mTitleBarHeight = Math.Max(value, 0);
                UpdateSizeLimits(mPalettePanel, PaletteBorderWidth, mTitleBarHeight);
                ComputeSize();
            }
        }

        public new int MinimumWidth
        {
            get { return mMouseResizeComponent.MinimumWidth; }
        }

        public new int MinimumHeight
        {
            get { return mMouseResizeComponent.MinimumHeight; }
        }

        public new int MaximumWidth
        {
            get { return mMouseResizeComponent.MaximumWidth; }
        }

        public new int MaximumHeight
        {
            get { return mMouseResizeComponent.MaximumHeight; }
        }

        public bool CanCompact
        {
            get
            {
                return mCanCompact;
            }
            set
            {
                // When the content cannot compact the request is ignored. Otherwise the roll-up
                // button is shown or hidden with it, which changes the title bar room, so the
                // title bar content is measured again and the button area repainted.
                if (mPalettePanel != null && !mPalettePanel.CanCompacted)
                {
                    return;
                }
                if (mCanCompact != value)
                {
                    mCanCompact = value;
                    mUseRollupButton = value;
                    UpdateTitleBarContentSize(true);
                    Invalidate(GetCollapseButtonRect());
                }
            }
        }

        public override double OriginalOpacity
        {
            get
            {
                // Without content the palette reports full opacity, 1.0; with content the value
                // lives in the content's state and writes go there.
                if (mPalettePanel == null)
                {
                    return 1.0;
                }
                return mPalettePanel.StateInfo.Opacity;
            }
            set
            {
                if (mPalettePanel != null)
                {
                    mPalettePanel.StateInfo.Opacity = value;
                }
            }
        }

        #endregion

        #region public methods

        public Size GetUndockedFullSize()
        {
            Size undockedContentSize = Size.Empty;
            if (mPalettePanel != null)
            {
                // Example: stored undocked content 300 by 150, horizontal and vertical border 12,
                // title bar 20 gives 312 by 182. Without content the result is Size.Empty.
                undockedContentSize.Width = mPalettePanel.StateInfo.UndockedContentWidth + PaletteBorderWidth.Horizontal;
                undockedContentSize.Height = mPalettePanel.StateInfo.UndockedContentHeight + TitleBarHeight + PaletteBorderWidth.Vertical;
            }
            return undockedContentSize;
        }

        public Size GetProposedContentSize(Size fullSize)
        {
            Size proposedContentSize = Size.Empty;
            if (mPalettePanel != null)
            {
                // Removes border and title bar from the full size, then clamps to the content's
                // own limits rather than the palette's resize limits. Example: full 312 by 182
                // gives 300 by 150 if those lie within the content's range.
                proposedContentSize.Width = Clamp(fullSize.Width - PaletteBorderWidth.Horizontal,
                    mPalettePanel.MinimumWidth, mPalettePanel.MaximumWidth);
                proposedContentSize.Height = Clamp(fullSize.Height - mTitleBarHeight - PaletteBorderWidth.Vertical,
                    mPalettePanel.MinimumHeight, mPalettePanel.MaximumHeight);
            }
            return proposedContentSize;
        }

        public void SetFullSize(Size newSize)
        {
            // Clamped to the resize limits before the border and title bar are taken off, so the
            // derived content size never falls below MinimumContentWidth or MinimumContentHeight.
            int newWidth = Math.Max(mMouseResizeComponent.MinimumWidth, Math.Min(newSize.Width, mMouseResizeComponent.MaximumWidth));
            int newHeight = Math.Max(mMouseResizeComponent.MinimumHeight, Math.Min(newSize.Height, mMouseResizeComponent.MaximumHeight));

            mContentWidth = newWidth - PaletteBorderWidth.Horizontal;
            mContentHeight = newHeight - PaletteBorderWidth.Vertical - mTitleBarHeight;

            // While compact the new height is only remembered for the next expand.
            if (!mInCompactState)
            {
                mCurrentContentHeight = mContentHeight;
            }
            UpdateTitleBarContentSize(false);

            ComputeSize();
        }

        #endregion

        #region Undocked frame, only used by DockPanel

        internal Size UndockedContentSize
        {
            get
            {
                // The content's remembered undocked size, or Size.Empty without content.
                Size sizeValue = Size.Empty;
                if (mPalettePanel != null)
                {
                    sizeValue.Width = mPalettePanel.StateInfo.UndockedContentWidth;
                    sizeValue.Height = mPalettePanel.StateInfo.UndockedContentHeight;
                }
                return sizeValue;
            }
        }

        internal bool UndockedCompactState
        {
            get
            {
                if (mPalettePanel == null)
                {
                    return false;
                }
                return mPalettePanel.StateInfo.UndockedCompactState;
            }
            private set
            {
                if (mPalettePanel != null)
                {
                    // Written only while the content's dock state is Undocked or PaletteGroup, so
                    // rolling up a palette while it is docked leaves the undocked state as it was.
                    if (mPalettePanel.StateInfo.DockState == DockState.Undocked
                        || mPalettePanel.StateInfo.DockState == DockState.PaletteGroup)
                    {
                        mPalettePanel.StateInfo.UndockedCompactState = value;
                    }
                }
            }
        }

        public override Control TopLevelContainer
        {
            get
            {
                // Read from the content, so without content this returns null even after a value
                // was set.
                if (mPalettePanel == null)
                {
                    return null;
                }
                return mPalettePanel.TopLevelContainer;
            }
            set
            {
                base.TopLevelContainer = value;
                if (mPalettePanel != null)
                {
                    mPalettePanel.TopLevelContainer =  value;
                }
            }
        }

        internal override int InitialZOrder
        {
            get
            {
                if (mPalettePanel == null)
                {
                    return 0;
                }
                return mPalettePanel.StateInfo.ZOrder;
            }
            set
            {
                base.InitialZOrder = value;
                if (mPalettePanel != null)
                {
                    mPalettePanel.StateInfo.ZOrder = value;
                }
            }
        }

        /// <summary>
        /// do some cleaning stuff
        /// </summary>
        internal override void Close()
        {
            // Only raises the content's closed notification; the palette itself is not hidden or
            // disposed here.
            if (mPalettePanel != null)
            {
                mPalettePanel.InvokePaletteClosed();
            }
        }

        #endregion

        public Size MouseClickOffset
        {
            // Offset of the press point from the palette's top-left corner; OnMouseUp resets it to
            // Empty.
            get { return mMouseOffset; }
        }

        public override void UpdateUndockedContentState(Point location)
        {
            // The content's state keeps the expanded content height, not the compact one, as the
            // size to use when undocked again.
            base.UpdateUndockedContentState(location);
            if (mPalettePanel != null)
            {
                mPalettePanel.StateInfo.Location = location;
                mPalettePanel.StateInfo.UndockedContentWidth = mContentWidth;
                mPalettePanel.StateInfo.UndockedContentHeight = mContentHeight;
            }
        }

        #region roll up/down

        /// <summary>
        /// Does at once what PreRolledUp, ContentVerticalAnimation and PostRolledUp do over frames:
        /// raises CompactStateChanging, switches heights and resize capabilities, relayouts,
        /// reports the new bounds through Dragging and raises CompactStateChanged. It lays itself
        /// out, unlike the animation which waits for SetBounds.
        /// </summary>
        private void SetRollupNoAnim(bool val)
        {
            OnCompactStateChanging(EventArgs.Empty);
            int oldContentHeight = mCurrentContentHeight;

            if (val)
            {
                mCurrentContentHeight = mCompactContentHeight;
                mInCompactState = true;
                // Compact palettes lose vertical and diagonal resizing; expanding adds back
                // Vertical only, and only while undocked.
                mMouseResizeComponent.ResizeCapabilities &= ~(ResizeCapabilities.Vertical
                                                            | ResizeCapabilities.Diagonal);
            }
            else
            {
                mCurrentContentHeight = mContentHeight;
                mInCompactState = false;
                if (CurrentDockState == DockState.Undocked)
                {
                    mMouseResizeComponent.ResizeCapabilities |= ResizeCapabilities.Vertical;
                }

            }
            UndockedCompactState = val;
            
            ComputeSize();
            // Taken after ComputeSize against the height before the change. Example: 150 down to a
            // compact 30 gives a step of (0, -120).
            mSizeChangeStep = new Size(0, mCurrentContentHeight - oldContentHeight);
            // Uses the state after the change, so compact means Collapsing; the animation reads
            // the state before the change, and both give the same type for the same transition.
            BorderChangingType bdChangingType = mInCompactState  ? BorderChangingType.Collapsing
                                                                : BorderChangingType.Expanding;
            Rectangle borderRect = this.RectangleToScreen(ClientRectangle);
            OnDragging(new BorderChangingEventArgs(bdChangingType, borderRect, ResizeDirection.None));
            OnCompactStateChanged(new EventArgs());
        }

        public override void SetMonitorSide(GraphicsHelper.MonitorSide monitorSide)
        {
            base.SetMonitorSide(monitorSide);
            if (mPalettePanel != null)
            {
                // The content is told the monitor side too so it can adjust its own layout.
                mPalettePanel.SetMonitorSide(monitorSide);
            }
        }

        #endregion

        #region draw

        /// <summary>
        /// draw title bar and dock state indicator
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Title bar parts and the dock indicator are drawn over the background painted in
            // OnPaintBackground; base.OnPaint then raises Paint for any subscribers.
            DrawTitleBar(e);
            DrawIndicator(e);

            base.OnPaint(e);
        }

        /// <summary>
        /// draw background
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;

            // draw background
            using (SolidBrush bkgBrush = new SolidBrush(msBackgroundColor))
            {
                // The whole client area is filled first so title bar, borders and indicator strips
                // all start from the same background color.
                g.FillRectangle(bkgBrush, ClientRectangle);
            }

            DrawTitleBarBackground(pevent);
            DrawBorderLines(pevent);
        }

        private Brush TitleTextBrush
        {
            get
            {
                // Created once and disposed in CleanUpGDIResources.
                if (mTitleTextBrush == null)
                {
                    mTitleTextBrush = new SolidBrush(msTitleTextColor);
                }
                return mTitleTextBrush;
            }
        }

        private Brush HeaderBrush
        {
            get
            {
                // Rebuilt after the TitleBarHeight setter or the CurrentDockState setter sets
                // mHeaderBrush back to null, so the gradient always spans the present title bar
                // height.
                if (this.mHeaderBrush == null)
                {
                    this.mHeaderBrush = (LinearGradientBrush)this.CreateHeaderBrush();
                }
                return mHeaderBrush;
            }
        }

        private Brush CreateHeaderBrush()
        {
            // Three-stop vertical gradient placed at 0, 15 percent and 100 percent of the title
            // bar height; the two end colors passed to the constructor are replaced by
            // InterpolationColors.
            Color[] HeaderColors = { Color.FromArgb(245, 245, 246), 
                                     Color.FromArgb(225, 225, 228),
                                     Color.FromArgb(242, 242, 243)
                                   };
            float[] HeaderPositions = { 0f, 0.15f, 1f };

            // draw background
            this.mHeaderBrush = new LinearGradientBrush(
                    new Point(PaletteBorderWidth.Left, PaletteBorderWidth.Top),
                    new Point(PaletteBorderWidth.Left, PaletteBorderWidth.Top + TitleBarHeight),
                    msBorderColor, msBorderColor);
            ColorBlend colorBlend = new ColorBlend(3);
            colorBlend.Colors = HeaderColors;
            colorBlend.Positions = HeaderPositions;
            mHeaderBrush.InterpolationColors = colorBlend;

            return this.mHeaderBrush;
        }

        private void DrawTitleBarBackground(PaintEventArgs pevent)
        {
            // draw title bar border lines
            Rectangle titleBarRect = GetTitleBarRect();
            // Grows the title bar by the line width on each side, then trims right and bottom so
            // the outline lies just outside the title area. Example: (6, 6, 300, 20) becomes (5,
            // 5, 302, 22) and then (5, 5, 301, 21).
            titleBarRect.Inflate(kBorderLineWidth, kBorderLineWidth);
            titleBarRect.Width -= kBorderLineWidth;
            titleBarRect.Height -= kBorderLineWidth;

            // The square title area is first filled with BackColor so the pixels outside the
            // rounded top corners show that color.
            pevent.Graphics.FillRectangle(new SolidBrush(this.BackColor), GetTitleBarRect());

            #region Draw title bar

            using (GraphicsPath rectPath = new GraphicsPath(FillMode.Winding))
            {
                // Builds a closed outline with square bottom corners and quarter arcs of radius 3,
                // in 6 by 6 boxes, at the two top corners; it is filled with the gradient and then
                // stroked with the border pen.
                rectPath.AddLine(titleBarRect.Left, titleBarRect.Top + kCornerRadius, titleBarRect.Left, titleBarRect.Bottom);
                rectPath.AddLine(titleBarRect.Left, titleBarRect.Bottom, titleBarRect.Right, titleBarRect.Bottom);
                rectPath.AddLine(titleBarRect.Right, titleBarRect.Bottom, titleBarRect.Right, titleBarRect.Top + kCornerRadius);
                rectPath.AddArc(titleBarRect.Right - kCornerRadius * 2, titleBarRect.Top
                        , kCornerRadius * 2, kCornerRadius * 2, 0f, -90f);
                rectPath.AddLine(titleBarRect.Right - kCornerRadius, titleBarRect.Top, titleBarRect.Left + kCornerRadius, titleBarRect.Top);
                rectPath.AddArc(titleBarRect.Left, titleBarRect.Top, kCornerRadius * 2, kCornerRadius * 2, -90f, -90f);

                pevent.Graphics.FillPath(HeaderBrush, rectPath);
                pevent.Graphics.DrawPath(mBorderPen, rectPath);
            }

            #endregion
        }

        private void DrawBorderLines(PaintEventArgs pevent)
        {
            // When the laid-out content height is 0 there is no content area to outline, so only
            // the outer region is framed.
            if (mCurrentContentHeight != 0)
            {
                // draw client rect
                Rectangle clientRect = new Rectangle(new Point(PaletteBorderWidth.Left,
                    PaletteBorderWidth.Top + mTitleBarHeight),
                    new Size(mContentWidth, mCurrentContentHeight));
                // Inflated by the line width so the outline falls outside the content, and the
                // content control never paints over it.
                clientRect.Inflate(kBorderLineWidth, kBorderLineWidth);

                ControlPaint.DrawBorder(pevent.Graphics, clientRect,
                    msBorderColor, ButtonBorderStyle.Solid);
            }
            // draw border
            Win32.FrameRegion(pevent.Graphics, BorderRegion, msBorderColor,
                kBorderLineWidth, kBorderLineWidth);
        }

        private void DrawTitleBar(PaintEventArgs pevent)
        {
            // Order matters only where parts overlap; every part checks its own switch and returns
            // when it is not in use.
            DrawIcon(pevent);
            DrawTitleString(pevent);
            DrawCloseButton(pevent);
            DrawCollapseButton(pevent);
            DrawInfoButton(pevent);
            DrawTitleBarCompactButton(pevent);
            DrawTitleBarContentBounds(pevent);
        }

        private void DrawIcon(PaintEventArgs pevent)
        {
            if (!UseIcon)
            {
                return;
            }
            // With no content or a null bitmap no icon is drawn; nothing draws in its place.
            Bitmap iconBmp = mPalettePanel != null ? mPalettePanel.Icon.Bitmap : null;
            if (iconBmp == null)
            {
                return;
            }

            pevent.Graphics.DrawImage(iconBmp, GetIconRect());
        }

        private void DrawTitleString(PaintEventArgs pevent)
        {
            if (!mUseTitle)
            {
                return;
            }

            Graphics g = pevent.Graphics;
            Font textFont = CustomControlDefaults.GetUIFont(9, System.Drawing.FontStyle.Bold);
            g.TextRenderingHint = V12Control.TextRenderingHint;

            #region Draw text
            Rectangle textRect = GetTextAreaRect();

            // Measuring is limited to the text area width so long titles are trimmed with an
            // ellipsis instead of running under the buttons.
            SizeF areaSize = new SizeF(textRect.Width, TitleBarHeight);
            StringFormat textFormat = new StringFormat(StringFormatFlags.NoWrap);
            textFormat.Alignment = StringAlignment.Near;
            textFormat.Trimming = StringTrimming.EllipsisCharacter;

            // The measured size is cached in mTitleBarContent-independent mTitleTextSize, which
            // GetTitleBarControlAvailableSize reads, so painting also refreshes that layout input.
            mTitleTextSize = g.MeasureString(Text, textFont, areaSize, textFormat);
            // Centers the text vertically in the title bar. Example: title bar 20, text height 14,
            // top border 6 gives a top of 6 + 3 = 9.
            RectangleF actualTextRect = new RectangleF(textRect.Left, PaletteBorderWidth.Top
                                    + (TitleBarHeight - mTitleTextSize.Height) / 2, mTitleTextSize.Width, mTitleTextSize.Height);

            g.DrawString(Text, textFont, TitleTextBrush, actualTextRect, textFormat);

            #endregion
        }

        private static V12Icon MinimizeIcon
        {
            get
            {
                // Created once and shared by every palette; all button images are loaded at
                // kDefaultButtonSize and drawn scaled into rectangles of mButtonSize.
                if (msMinimizeIcon == null)
                {
                    msMinimizeIcon = new V12Icon("chevron_opened.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msMinimizeIcon;
            }
        }

        private static V12Icon MiniRolloverIcon
        {
            get
            {
                if (msMiniRolloverIcon == null)
                {
                    msMiniRolloverIcon = new V12Icon("chevron_opened_rollover.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msMiniRolloverIcon;
            }
        }

        private static V12Icon CloseIcon
        {
            get
            {
                if (msCloseIcon == null)
                {
                    msCloseIcon = new V12Icon("palette_close.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msCloseIcon;
            }
        }

        private static V12Icon CloseRolloverIcon
        {
            get
            {
                if (msCloseRolloverIcon == null)
                {
                    msCloseRolloverIcon = new V12Icon("palette_close_rollover.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msCloseRolloverIcon;
            }
        }

        private static V12Icon InfoIcon
        {
            get
            {
                if (msInfoIcon == null)
                {
                    msInfoIcon = new V12Icon("help.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msInfoIcon;
            }
        }

        private static V12Icon InfoRolloverIcon
        {
            get
            {
                if (msInfoRolloverIcon == null)
                {
                    msInfoRolloverIcon = new V12Icon("help_rollover.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msInfoRolloverIcon;
            }
        }

        private static V12Icon MaximizeIcon
        {
            get
            {
                if (msMaximizeIcon == null)
                {
                    msMaximizeIcon = new V12Icon("chevron_closed.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msMaximizeIcon;
            }
        }

        private static V12Icon MaxiRolloverIcon
        {
            get
            {
                if (msMaxiRolloverIcon == null)
                {
                    msMaxiRolloverIcon = new V12Icon("chevron_closed_rollover.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msMaxiRolloverIcon;
            }
        }

        private static V12Icon TitleBarCompactIcon
        {
            get
            {
                if (msTitleBarCompactIcon == null)
                {
                    msTitleBarCompactIcon = new V12Icon("Search Filter Box_Collapse.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msTitleBarCompactIcon;
            }
        }

        private static V12Icon TitleBarExpandIcon
        {
            get
            {
                if (msTitleBarExpandIcon == null)
                {
                    msTitleBarExpandIcon = new V12Icon("Search Filter Box_Expand.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msTitleBarExpandIcon;
            }
        }

        private static V12Icon TitleBarCompactRolloverIcon
        {
            get
            {
                if (msTitleBarCompactRolloverIcon == null)
                {
                    msTitleBarCompactRolloverIcon = new V12Icon("Search Filter Box_Collapse_Rollover.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msTitleBarCompactRolloverIcon;
            }
        }

        private static V12Icon TitleBarExpandRolloverIcon
        {
            get
            {
                if (msTitleBarExpandRolloverIcon == null)
                {
                    msTitleBarExpandRolloverIcon = new V12Icon("Search Filter Box_Expand_Rollover.png", 0, kDefaultButtonSize, kDefaultButtonSize);
                }
                return msTitleBarExpandRolloverIcon;
            }
        }

        private void DrawCollapseButton(PaintEventArgs pevent)
        {
            if (!mUseRollupButton)
            {
                return;
            }
            Bitmap icon;
            // if mouse is currently hover on it, draw rollover icon
            if (mInCompactState)
            {
                if ((mDragging & DragState.HitCollapse) != 0)
                {
                    icon = MaxiRolloverIcon.Bitmap;
                }
                else
                {
                    icon = MaximizeIcon.Bitmap;
                }
               
            }
            else if ((mDragging & DragState.HitCollapse) != 0)
            {
                icon = MiniRolloverIcon.Bitmap;
            }
            else
            {
                icon = MinimizeIcon.Bitmap;
            }

            pevent.Graphics.DrawImage(icon, GetCollapseButtonRect());
        }

        private void DrawCloseButton(PaintEventArgs pevent)
        {
            if (!UseCloseButton)
            {
                return;
            }
            Bitmap icon;
            // if mouse is currently hover on it, draw rollover icon
            if ((mDragging & DragState.HitClose) != 0)
            {
                icon = CloseRolloverIcon.Bitmap;
            }
            else
            {
                icon = CloseIcon.Bitmap;
            }

            pevent.Graphics.DrawImage(icon, GetCloseButtonRect());
        }

        private void DrawInfoButton(PaintEventArgs pevent)
        {
            if (!UseInfoButton)
            {
                return;
            }
            Bitmap icon;
            // if mouse is currently hover on it, draw rollover icon
            if ((mDragging & DragState.HitInfo) != 0)
            {
                icon = InfoRolloverIcon.Bitmap;
            }
            else
            {
                icon = InfoIcon.Bitmap;
            }
            pevent.Graphics.DrawImage(icon, GetInfoButtonRect());
        }

        private void DrawTitleBarCompactButton(PaintEventArgs pevent)
        {
            if (!UseTitleBarStateButton)
            {
                return;
            }

            Bitmap icon;
            // While the title bar content is compacted the button offers expansion, so the expand
            // image and its rollover are used.
            if (mTitleBarContentCompacted)
            {
                if ((mDragging & DragState.HitTitleBarCompact) != 0)
                {
                    icon = TitleBarExpandRolloverIcon.Bitmap;
                }
                else
                {
                    icon = TitleBarExpandIcon.Bitmap;
                }
                
            }
            else if ((mDragging & DragState.HitTitleBarCompact) != 0)
            {
                icon = TitleBarCompactRolloverIcon.Bitmap;
            }
            else
            {
                icon = TitleBarCompactIcon.Bitmap;
            }

            pevent.Graphics.DrawImage(icon, GetTitleBarCompactButtonRect());
        }


        /// <summary>
        /// Draws a vertical line at each side of the title bar content slot; a zero-width slot, as
        /// when fully compacted to 0, draws nothing.
        /// </summary>
        private void DrawTitleBarContentBounds(PaintEventArgs pevent)
        {
            if (mTitleBarContent == null)
            {
                return;
            }
            Rectangle titleBarContentRect = GetTitleBarContentRect();
            if (titleBarContentRect.Width > 0)
            {
                // The same inflate-and-trim as the title bar outline, so the side lines match its
                // border lines.
                titleBarContentRect.Inflate(kBorderLineWidth, kBorderLineWidth);
                titleBarContentRect.Width -= kBorderLineWidth;
                titleBarContentRect.Height -= kBorderLineWidth;

                pevent.Graphics.DrawLine(mBorderPen, 
                    titleBarContentRect.Left, titleBarContentRect.Top, titleBarContentRect.Left, titleBarContentRect.Bottom);
                pevent.Graphics.DrawLine(mBorderPen,  
                    titleBarContentRect.Right, titleBarContentRect.Top, titleBarContentRect.Right, titleBarContentRect.Bottom);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Any press hides a pending or shown tip and puts focus into the palette when docked,
            // before hit tests run.
            HideToolTip();
            SetActiveControl();

            // Clicks < 2 keeps the second press of a double click from starting a drag; that press
            // is left to OnMouseDoubleClick.
            if (e.Button == MouseButtons.Left && e.Clicks < 2)
            {
                // All drag bases are screen values taken at the same moment, so later moves
                // compute the proposed bounds as base bounds plus mouse offset.
                mMouseBase = this.PointToScreen(e.Location);
                mPrevioursMouse = mMouseBase;
                mBoundsBase = this.RectangleToScreen(this.ClientRectangle);
                mCurrentBounds = mBoundsBase;
                mSize = new Size(mContentWidth, mCurrentContentHeight);
                mMouseOffset = new Size(mMouseBase.X - mBoundsBase.X, mMouseBase.Y - mBoundsBase.Y);

                // Remembered here because the dock state may change during the drag;
                // CurrentDockState uses it to re-anchor the cursor.
                mBeginDragWhenDocked = this.CurrentDockState == DockState.WindowLeft 
                    || this.CurrentDockState == DockState.WindowRight;
                mWorkingArea = GetWorkingArea();

                // HitTitleBar already excludes the button rectangles, so the order of the checks
                // below does not matter for the buttons themselves.
                if (HitTitleBar(e))
                {
                    // Assigning replaces any hover bits and the NotDragging bit, so OnMouseMove
                    // now sees a press in progress.
                    mDragging = DragState.Moving;
                    OnBeginDrag(EventArgs.Empty);
                }
                else if (HitCloseButton(e))
                {
                    mDragging = DragState.HitClose;
                }
                else if (HitInfoButton(e))
                {
                    mDragging = DragState.HitInfo;
                }
                else if (HitRollupButton(e))
                {
                    mDragging = DragState.HitCollapse;
                }
                else if (HitTitleBarCompactButton(e))
                {
                    mDragging = DragState.HitTitleBarCompact;
                }
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right 
                                && HitTitleBar(e) && mPalettePanel != null)
            {
                // A right click on the free title bar area hands the context menu to the content
                // at the click point; with no content nothing is shown.
                mPalettePanel.ShowContextMenu(this, e.Location);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Hover highlighting and tips are updated only when no mouse button is held.
            if (e.Button == MouseButtons.None)
            {
                DoMouseRollOver(e);
            }

            // if mouse button was already release, cancel dragging
            if ((mDragging & DragState.NotDragging) == 0 && e.Button != MouseButtons.Left)
            {
                mDragging = DragState.NotDragging;
                mBeginDragWhenDocked = false;
            }

            if ((mDragging & DragState.Moving) != 0)
            {
                // Moving the palette into or out of a floating form can drop the mouse capture
                // (the window is unviewable for a moment); taking it back keeps the drag going.
                Capture = true;
                // Each move while Moving turns into a Dragging event with the bounds wanted; the
                // palette is not moved here.
                DoMouseDragToMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left && e.Clicks < 2)
            {
                // The press offset only lives for the length of one press.
                mMouseOffset = Size.Empty;

                // A button acts only when both the press and the release happened on it; releasing
                // elsewhere cancels the action. Close returns at once, skipping the reset below.
                if (HitCloseButton(e) && (mDragging & DragState.HitClose) != 0)
                {
                    Close();
                    return;
                }
                if (HitRollupButton(e) && (mDragging & DragState.HitCollapse) != 0)
                {
                    RollUp();
                }
                if (HitInfoButton(e) && (mDragging & DragState.HitInfo) != 0)
                {
                    if (mPalettePanel != null)
                    {
                        // The help request goes to the content; without content nothing happens.
                        mPalettePanel.InvodeHelpRequested();
                    }
                }
                if (HitTitleBarCompactButton(e) && (mDragging & DragState.HitTitleBarCompact) != 0)
                {
                    ChangeTitleBarCompactState();
                }

                // notify dock manager
                if ((mDragging & DragState.Moving) != 0)
                {
                    OnEndDrag(EventArgs.Empty);
                }
            }

            // Reset for any button and any outcome, which also clears hover bits until the next
            // move sets them again.
            mDragging = DragState.NotDragging;
            this.Cursor = Cursors.Default;
            mBeginDragWhenDocked = false;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Every hover bit is cleared and, where it was set, its button repainted so no
            // rollover image stays after the cursor leaves.
            if ((mDragging & DragState.HitCollapse) != 0)
            {
                this.Invalidate(GetCollapseButtonRect());
            }
            mDragging &= ~DragState.HitCollapse;
            if ((mDragging & DragState.HitClose) != 0)
            {
                this.Invalidate(GetCloseButtonRect());
            }
            mDragging &= ~DragState.HitClose;
            if ((mDragging & DragState.HitInfo) != 0)
            {
                this.Invalidate(GetInfoButtonRect());
            }
            mDragging &= ~DragState.HitInfo;
            if ((mDragging & DragState.HitTitleBarCompact) != 0)
            {
                this.Invalidate(GetTitleBarCompactButtonRect());
            }
            mDragging &= ~DragState.HitTitleBarCompact;

            this.Cursor = Cursors.Default;
            HideToolTip();
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            // A double click on the free title bar area toggles the roll-up like the roll-up
            // button.
            if (HitTitleBar(e))
            {
                RollUp();
            }
        }

        #endregion

        #region private methods

        private void SetActiveControl()
        {
            // Only docked palettes need this: if focus is not already inside the palette, the next
            // selectable control in it gets focus.
            if (mPalettePanel != null && CurrentDockState != DockState.Undocked)
            {
                bool activated = false;

                Form form = this.FindForm();
                if (form != null && form.ActiveControl != null)
                {
                    if (this.Contains(form.ActiveControl))
                    {
                        activated = true;
                    }
                }

                if (!activated)
                {
                    this.SelectNextControl(this, true, true, true, false);
                }
            }
        }

        private void DoMouseRollOver(MouseEventArgs e)
        {
            // All four hits are tested first, then the old hover bits are cleared and set again
            // from those results, so mDragging keeps only the press and NotDragging bits from
            // before.
            bool hitRollupButton = HitRollupButton(e);
            bool hitCloseButton = HitCloseButton(e);
            bool hitInfoButton = HitInfoButton(e);
            bool hitTitleBarCompact = HitTitleBarCompactButton(e);

            mDragging &= ~DragState.HitCollapse;
            mDragging &= ~DragState.HitClose;
            mDragging &= ~DragState.HitInfo;
            mDragging &= ~DragState.HitTitleBarCompact;

            if (hitRollupButton || hitCloseButton || hitInfoButton || hitTitleBarCompact)
            {
                if (hitRollupButton)
                {
                    mDragging |= DragState.HitCollapse;
                    this.Invalidate(GetCollapseButtonRect());
                }
                if (hitCloseButton)
                {
                    mDragging |= DragState.HitClose;
                    this.Invalidate(GetCloseButtonRect());
                }
                if (hitInfoButton)
                {
                    mDragging |= DragState.HitInfo;
                    this.Invalidate(GetInfoButtonRect());
                }
                if (hitTitleBarCompact)
                {
                    mDragging |= DragState.HitTitleBarCompact;
                    this.Invalidate(GetTitleBarCompactButtonRect());
                }

                this.Cursor = Cursors.Default;
                // The tip timer gets the combined state, so the tip shows the text of the hovered
                // button once the timer fires.
                StartTipTimer(e.Location, mDragging);
            }
            else
            {
                // Off the buttons the state is plain NotDragging, so the tip shows the title; all
                // four buttons are repainted to drop any rollover image.
                StartTipTimer(e.Location, mDragging);

                this.Invalidate(GetCollapseButtonRect());
                this.Invalidate(GetCloseButtonRect());
                this.Invalidate(GetInfoButtonRect());
                this.Invalidate(GetTitleBarCompactButtonRect());
            }
        }

        private void DoMouseDragToMove(MouseEventArgs e)
        {
            Point ptScreen = this.PointToScreen(e.Location);
            // Clamped to the working area so the palette cannot be pulled beyond it. Example: area
            // (0, 0, 1920, 1034) and a cursor at (2000, 500) gives (1920, 500).
            if (!mWorkingArea.Contains(ptScreen))
			{
                ptScreen.X = Math.Max(mWorkingArea.Left, Math.Min(ptScreen.X, mWorkingArea.Right));
                ptScreen.Y = Math.Max(mWorkingArea.Top, Math.Min(ptScreen.Y, mWorkingArea.Bottom));
			}

            // Offset from the press point; the proposed bounds are the bounds at press shifted by
            // it, so rounding errors do not build up across moves.
            Size sizeOffset = new Size(ptScreen.X - mMouseBase.X, ptScreen.Y - mMouseBase.Y);

            // Repeated move messages at the same clamped point raise no event.
            if (ptScreen != mPrevioursMouse)
            {
                if (sizeOffset.Height != 0 || sizeOffset.Width != 0)
                {
                    mPrevioursMouse = ptScreen;

                    mBorderChangingType = BorderChangingType.Moving;
                    Rectangle expectedRect = new Rectangle(mBoundsBase.Location + sizeOffset, mBoundsBase.Size);
                    BorderChangingEventArgs args = new BorderChangingEventArgs(mBorderChangingType, 
                                                                    expectedRect, ResizeDirection.None);
                    OnDragging(args);
                }
            }
        }

        private void MouseResizeComponentResizing(object sender, ResizingEventArgs e)
        {
            // Resizes from the border component are reported through the same Dragging event as
            // moves, with the resize direction kept.
            BorderChangingEventArgs args = new BorderChangingEventArgs(BorderChangingType.Resizing,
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

        private void RollUp()
        {
            if (mPalettePanel != null)
            {
                // Only flips the content's flag; the palette's own compact change runs from
                // ContentPropertyChanged when the content reports RolledUp or RolledUpNoAnim.
                mPalettePanel.RolledUp = !mPalettePanel.RolledUp;
            }
        }

        private void ChangeTitleBarCompactState()
        {
            // Queues the width animation and the commit job for the opposite of the present
            // compacted state, then starts the executor.
            AppendTitleBarCompactStateChangeTasks(AnimationExecutor, !mTitleBarContentCompacted);
            AnimationExecutor.BeginAnimation();
        }

        private void ShowTooltip(DragState currentDragState)
        {
            if (mToolTip == null)
            {
                mToolTip = new V12ToolTip();
            }
            mToolTip.Show(GetTipString(currentDragState), kToolTipDuration);
        }

        private string GetTipString(DragState currentDragState)
        {
            // Exact equality means no hover bit is set, so the title is shown; NotDragging with
            // HitClose, for example, falls through to the close tip.
            if (currentDragState == DragState.NotDragging)
            {
                return Text;
            }
            else if ((currentDragState & DragState.HitClose) != 0)
            {
                return StringTable.ClosePalette;
            }
            else if ((currentDragState & DragState.HitCollapse) != 0)
            {
                return this.GetCompactButtonToolTip();
            }
            else if ((currentDragState & DragState.HitInfo) != 0)
            {
                return StringTable.PaletteInfo;
            }
            else if ((currentDragState & DragState.HitTitleBarCompact) != 0 && mPalettePanel != null)
            {
                // The title bar compact tip comes from the content, so it needs content to show
                // anything other than an empty string.
                return mPalettePanel.TitleBarCompactButtonToolTip;
            }
            else
            {
                return string.Empty;
            }
        }

        private string GetCompactButtonToolTip()
        {
            StringBuilder builder = new StringBuilder();
            if (mInCompactState)
            {
                builder.Append(StringTable.MaximizePalette);
            }
            else
            {
                builder.Append(StringTable.MinimizePalette);
            }
            if (mPalettePanel != null)
            {
                string shortcutString = mPalettePanel.CompactStateShortcutString;
                if (!string.IsNullOrEmpty(shortcutString))
                {
                    // With a shortcut string the tip becomes the base text followed by a space and
                    // the shortcut in parentheses.
                    builder.AppendFormat(" ({0})", shortcutString);
                }
            }
            return builder.ToString();
        }

        private void HideToolTip()
        {
            if (mToolTipTimer != null)
            {
                mToolTipTimer.Stop();
                // The timer is dropped, so the next StartTipTimer builds a new one.
                mToolTipTimer = null;
            }
            if (mToolTip != null)
            {
                mToolTip.Hide();
            }
        }

        private void StartTipTimer(Point mousePoint, DragState currentDragState)
        {
            // No new timer start while the cursor rests on the same point, so a tip already shown
            // is not requested again.
            if (mousePoint == mTipLocation)
            {
                return;
            }

            if (mToolTipTimer == null)
            {
                mToolTipTimer = new Timer();
                mToolTipTimer.Interval = V12ToolTip.StandardDelay;
                mToolTipTimer.Tick += new EventHandler(TipTimerTickHander);
            }

            mToolTipTimer.Start();
            // tip string will be updated after timer tick.
            mToolTipTimer.Tag = currentDragState;
            mTipLocation = mousePoint;
        }
        
        private void TipTimerTickHander(object sender, EventArgs e)
        {
            // One-shot: the timer is stopped and dropped after showing the tip.
            mToolTipTimer.Stop();
            ShowTooltip((DragState)mToolTipTimer.Tag);
            mToolTipTimer = null;
        }

        private void PalettePanelSizeChanged(object sender, EventArgs e)
        {
            // Skips size changes caused by ComputeSize itself, which sets mIgnorePanelSizeChange
            // while it moves the content.
            if (!mIgnorePanelSizeChange && mPalettePanel != null)
            {
                // Suspending keeps the ContentWidth and ContentHeight setters from each running a
                // layout; a single ComputeSize runs once both are stored.
                mSuspendUpdates = true;

                int contentWidth = Clamp(mPalettePanel.Width, MinimumContentWidth, MaximumContentWidth);
                int contentHeight = Clamp(mPalettePanel.Height, MinimumContentHeight, MaximumContentHeight);

                // Taken before the setters below change mContentWidth and mContentHeight, so it is
                // the difference between the clamped request and the old size.
                mSizeChangeStep = new Size(contentWidth - mContentWidth, 
                                        contentHeight - mContentHeight);

                ContentWidth = contentWidth;
                ContentHeight = contentHeight;

                mSuspendUpdates = false;
                ComputeSize();
                // Reported as ContentSizeChanged with the palette's new screen bounds.
                BorderChangingEventArgs args = new BorderChangingEventArgs(BorderChangingType.ContentSizeChanged,
                                        this.RectangleToScreen(this.ClientRectangle), ResizeDirection.None);
                OnDragging(args);
            }
        }

        public override Region BorderRegion
        {
            get
            {
                // Built lazily, so reading the region before the first layout runs ComputeSize.
                if (mBorderRegion == null)
                {
                    ComputeSize();
                }
                return mBorderRegion;
            }
            set
            {
                if (mBorderRegion == value)
                {
                    return;
                }

                // The old region is disposed before the new one is stored; assigning the same
                // region leaves it untouched.
                if (mBorderRegion != null)
                {
                    mBorderRegion.Dispose();
                    mBorderRegion = null;
                }
                mBorderRegion = value;
            }
        }

        private Rectangle PaletteBounds
        {
            get { return mPaletteBounds; }
        }

        private int MinimumContentWidth
        {
            // Resize limits minus border, floored at 0. Example: MinimumWidth 112 with a
            // horizontal border of 12 gives 100. The maximum properties below are not floored.
            get { return Math.Max(0, mMouseResizeComponent.MinimumWidth - PaletteBorderWidth.Horizontal); }
        }

        private int MinimumContentHeight
        {
            get { return Math.Max(0, mMouseResizeComponent.MinimumHeight - PaletteBorderWidth.Vertical - mTitleBarHeight); }
        }

        private int MaximumContentWidth
        {
            get { return mMouseResizeComponent.MaximumWidth - PaletteBorderWidth.Horizontal; }
        }

        private int MaximumContentHeight
        {
            get { return mMouseResizeComponent.MaximumHeight - PaletteBorderWidth.Vertical - mTitleBarHeight; }
        }

        public int CompactContentHeight
        {
            // Read live from the content, unlike mCompactContentHeight, which is copied in
            // SetContent.
            get
            {
                if (mPalettePanel == null)
                {
                    return 0;
                }
                return mPalettePanel.CompactContentHeight;
            }
        }

        private bool UseCloseButton
        {
            get
            {
                if (mPalettePanel == null)
                {
                    // Without content the close button is shown; the info button, icon and title
                    // bar state button are hidden.
                    return true;
                }
                return mPalettePanel.HasCloseButton;
            }
        }

        private bool UseInfoButton
        {
            get
            {
                if (mPalettePanel == null)
                {
                    return false;
                }
                return mPalettePanel.HasInfoButton;
            }
        }

        private bool UseIcon
        {
            get
            {
                if (mPalettePanel == null)
                {
                    return false;
                }
                return mPalettePanel.ShowIcon;
            }
        }

        private bool UseTitleBarStateButton
        {
            get
            {
                if (mPalettePanel == null)
                {
                    return false;
                }
                // Needs both the content's permission and title bar content to exist.
                return mPalettePanel.CanTitleBarContentCompacted 
                    && mTitleBarContent != null;
            }
        }

        #endregion

        #region update size
        internal override void ComputeSize()
        {
            // Layout without moving the palette on screen: updateLoc is false and the location
            // empty.
            ComputeSize(false, Point.Empty);
        }

        private void ComputeSize(bool updateLoc, Point location)
        {
            // Returns without any work while several sizes are being changed together.
            if (mSuspendUpdates)
            {
                return;
            }
            this.SuspendLayout();
            // we draw the entire palette in Owner draw mode
            mPaletteBounds = new Rectangle(0, 0, mContentWidth + PaletteBorderWidth.Horizontal,
                              mCurrentContentHeight + mTitleBarHeight + PaletteBorderWidth.Vertical);

            if (mPalettePanel != null)
            {
                mIgnorePanelSizeChange = true;
                // The content sits below the title bar inside the border, with the laid-out
                // height, which is the compact height while compact.
                mPalettePanel.Bounds = new Rectangle(PaletteBorderWidth.Left,
                                                     PaletteBorderWidth.Top + mTitleBarHeight,
                                                     mContentWidth, mCurrentContentHeight);
                mIgnorePanelSizeChange = false;
            }

            if (mTitleBarContent != null)
            {
                Rectangle titleBarContentRect = this.GetTitleBarContentRect();
                // The title bar content control follows the current slot, which the width
                // animation changes frame by frame.
                mTitleBarContent.ContentControl.Bounds = titleBarContentRect;
            }

            Size = new Size(mPaletteBounds.Width, mPaletteBounds.Height);
            // A new rounded region for the new size; the BorderRegion setter disposes the old one.
            BorderRegion = GraphicsHelper.CreateRoundRectRegion(mPaletteBounds, kCornerRadius);

            if (mPalettePanel != null)
            {
                // The content's state gets the expanded content height, not the compact one.
                mPalettePanel.StateInfo.ContentWidth = mContentWidth;
                mPalettePanel.StateInfo.ContentHeight = mContentHeight;
            }

            Form form = this.FindForm();
            if (form != null)
            {
                // Screen bounds can only be taken once the palette is inside a form; otherwise
                // mCurrentBounds keeps its old value.
                mCurrentBounds = RectangleToScreen(this.ClientRectangle);
            }
            this.ResumeLayout();
            // Raised after layout resumes; updateLoc and location tell the handler whether to move
            // the palette as well.
            OnBorderChanged(new BorderChangedEventArgs(updateLoc, location));
        }

        #endregion

        #region content related members

        private void SetContent(PaletteContentBase content)
        {
            // Every new content starts with full resize capability; the CurrentDockState setter
            // and roll-up later take some away.
            mMouseResizeComponent.ResizeCapabilities = ResizeCapabilities.All;

            if (content != null)
            {
                // These three handlers are the ones the Contents setter removes when the content
                // is replaced.
                content.SizeChanging += new EventHandler<SizeChangingEventArgs>(PaletteContentSizeChanging);
                content.SizeChanged += new EventHandler(PalettePanelSizeChanged);
                content.PalettePropertyChanged += 
                                      new EventHandler<PalettePropertyChangeEventArgs>(ContentPropertyChanged);
                
                if (content.TitleBarContent != null)
                {
                    mTitleBarContent = content.TitleBarContent;
                    Controls.Add(mTitleBarContent.ContentControl);
                }

                Controls.Add(content);
                // Toolbar content gets a 1-pixel border; this must come before UpdateSizeLimits,
                // which adds the border to the limits.
                if (content.StateInfo.ContentType == ContentType.Toolbar)
                {
                    mMouseResizeComponent.BorderWidth = new BorderWidth(kBorderLineWidth);
                }

                // The limits must be current before the Minimum* properties are read below.
                UpdateSizeLimits(content, PaletteBorderWidth, TitleBarHeight);

                // Captured here so the CurrentDockState setter can restore them when the palette
                // is undocked again.
                mInitResizeCapabilities = mMouseResizeComponent.ResizeCapabilities;
                mInitBorderWidth = PaletteBorderWidth;

                mCompactContentHeight = content.CompactContentHeight;
                // Stored sizes are raised to the minimum, never lowered to the maximum.
                mContentWidth = Math.Max(content.StateInfo.ContentWidth, MinimumContentWidth);
                mContentHeight = Math.Max(content.StateInfo.ContentHeight, MinimumContentHeight);
                mCanCompact = content.CanCompacted;
                mUseRollupButton = mCanCompact;

                mCurrentContentHeight = mInCompactState ? mCompactContentHeight : mContentHeight;

                // May change borders and resize capabilities, and when moving to Undocked replaces
                // the content size with the stored undocked size.
                this.CurrentDockState = content.StateInfo.DockState;
                this.ID = content.StateInfo.ID;
                this.Proportion = content.StateInfo.Proportion;
                Text = content.Text;

                // The title text must be measured before the title bar content, which takes the
                // room the text leaves.
                mTitleTextSize = GetActualTextSize();

                content.SetRollupNoAnim(content.StateInfo.Compacted);

                if (mTitleBarContent != null)
                {
                    UpdateTitleBarContentSize(false);
                    mTitleBarCompactedWidth = mTitleBarContent.CompactedWidth;
                    content.TitleBarContentCompacted = content.StateInfo.TitleBarContentCompacted;
                    mTitleBarContentCompacted = content.TitleBarContentCompacted;
                    // The slot starts at the compacted width or the full preferred width according
                    // to the stored state, with no animation.
                    mCurrentTitleBarContentWidth = mTitleBarContentCompacted
                                                    ?  mTitleBarCompactedWidth : mTitleBarContentSize.Width;
                }
            }
            else
            {
                // Without content the default sizes are used, raised to the minimums; in compact
                // state the compact height is set instead of the expanded one.
                mContentWidth = Math.Max(kDefaultContentWidth, MinimumContentWidth);
                int minHeight = Math.Max(kDefaultContentHeight, MinimumContentHeight);
                if (mInCompactState)
                {
                    mCompactContentHeight = minHeight;
                }
                else
                {
                    mContentHeight = minHeight;
                }
                mCurrentContentHeight = minHeight;
            }

            ComputeSize();
            // Screen bounds are taken again after layout, whether or not the palette is in a form
            // yet.
            mCurrentBounds = this.RectangleToScreen(this.ClientRectangle);
        }

        private Size GetTitleBarControlAvailableSize()
        {
            Rectangle titleBarRect = GetTitleBarRect();
            // Room left in the title bar for title bar content. Example: width 300 minus line and
            // margin gives 295; close button 20 gives 275; roll-up 18 gives 257; state button 18
            // gives 239; then the measured title width comes off.
            int width = titleBarRect.Width - kBorderLineWidth - kCloseButtonRightMargin;

            width -= UseCloseButton ? mButtonSize + kCloseButtonRightMargin : 0;
            width -= UseInfoButton ? mButtonSize + kButtonSpaceSmall : 0;
            width -= mUseRollupButton ? mButtonSize + kButtonSpaceSmall : 0;
            width -= UseTitleBarStateButton ? mButtonSize + kButtonSpaceSmall : 0;
            width -= UseIcon ? mIconSize + kIconLeftMargin + kIconTextSpace : 0;
            if (mUseTitle && !string.IsNullOrEmpty(Text))
            {
                width -= (int)mTitleTextSize.Width;
            }

            // The height leaves out the bottom line of the title bar.
            int height = titleBarRect.Height - kBorderLineWidth;
            return new Size(width, height);
        }

        private void UpdateTitleBarContentSize(bool forceUpdate)
        {
            if (mTitleBarContent != null)
            {
                if (forceUpdate)
                {
                    // Forced updates measure the title again first, since the text or button set
                    // may have changed.
                    mTitleTextSize = GetActualTextSize();
                }

                Size titleBarControlAvailableSize = GetTitleBarControlAvailableSize();
                // The content picks its preferred size within the room left; the laid-out width
                // follows it only while not compacted and not animating.
                mTitleBarContentSize = mTitleBarContent.GetPreferredSize(titleBarControlAvailableSize);

                if (!mTitleBarContentCompacted && !mTitleBarCompactStateChanging)
                {
                    mCurrentTitleBarContentWidth = mTitleBarContentSize.Width;
                    if (forceUpdate)
                    {
                        // Only forced updates lay out here; the other callers run ComputeSize
                        // themselves right after.
                        ComputeSize();
                    }
                }
            }
        }

        private void UpdateSizeLimits(PaletteContentBase content, BorderWidth borderWidth
                                        , int titleBarHeight)
        {
            if (content != null)
            {
                // Content limits plus border, and title bar for heights. Example: content minimum
                // 100 by 50, border 12 and 12, title bar 20 gives 112 by 82. Without content the
                // limits are left as they are.
                mMouseResizeComponent.MinimumWidth = content.MinimumWidth + borderWidth.Horizontal;
                mMouseResizeComponent.MinimumHeight = content.MinimumHeight + borderWidth.Vertical + titleBarHeight;
                mMouseResizeComponent.MaximumWidth = content.MaximumWidth + borderWidth.Horizontal;
                mMouseResizeComponent.MaximumHeight = content.MaximumHeight + borderWidth.Vertical + titleBarHeight;

                OnWidthLimitsChanged(EventArgs.Empty);
                OnHeightLimitsChanged(EventArgs.Empty);
            }
        }

        private void ContentPropertyChanged(object sender, PalettePropertyChangeEventArgs e)
        {
            // sender is cast with as, so a sender of another type gives null.
            PaletteContentBase content = sender as PaletteContentBase;

            if (e.ChangeType == PalettePropertyChangeType.MinimumWidth
                || e.ChangeType == PalettePropertyChangeType.MaximumWidth)
            {
                // Only the limit named by the change is taken again from the content; the other
                // keeps its value.
                if (e.ChangeType == PalettePropertyChangeType.MaximumWidth)
                {
                    mMouseResizeComponent.MaximumWidth = content.MaximumWidth + PaletteBorderWidth.Horizontal;
                }
                else
                {
                    mMouseResizeComponent.MinimumWidth = content.MinimumWidth + PaletteBorderWidth.Horizontal;
                }
                OnWidthLimitsChanged(EventArgs.Empty);
            }

            if (e.ChangeType == PalettePropertyChangeType.MinimumHeight
                || e.ChangeType == PalettePropertyChangeType.MaximumHeight)
            {
                if (e.ChangeType == PalettePropertyChangeType.MaximumHeight)
                {
                    mMouseResizeComponent.MaximumHeight = content.MaximumHeight
                                                        + PaletteBorderWidth.Vertical + TitleBarHeight;

                }
                else
                {
                    mMouseResizeComponent.MinimumHeight = content.MinimumHeight
                                                        + PaletteBorderWidth.Vertical + TitleBarHeight;
                }
                OnHeightLimitsChanged(EventArgs.Empty);
            }
            
            switch (e.ChangeType)
            {
                case PalettePropertyChangeType.Text:
                    this.Text = content.Text;
                    break;
                case PalettePropertyChangeType.RolledUp:
                    // Animated roll-up runs only when the palette can compact; otherwise the
                    // content's flag changes but the palette keeps its height.
                    if (mCanCompact)
                    {
                        AppendCompactStateChangeTasks(AnimationExecutor, content.RolledUp);
                        AnimationExecutor.BeginAnimation();
                    }
                    break;
                case PalettePropertyChangeType.RolledUpNoAnim:
                    // The immediate roll-up is applied whatever mCanCompact says.
                    SetRollupNoAnim(content.RolledUp);
                    break;
                default:
                    break;
            }
        }

        private void PaletteContentSizeChanging(object sender, SizeChangingEventArgs e)
        {
            // Clamps the size the content asks for and reports the step before any size changes,
            // so handlers can act ahead of it.
            int width = Clamp(e.ExpectedSize.Width, MinimumContentWidth, MaximumContentWidth);
            int height = Clamp(e.ExpectedSize.Height, MinimumContentHeight, MaximumContentHeight);
            mSizeChangeStep = new Size(width - mContentWidth, height - mContentHeight);
            OnContentSizeChanging(EventArgs.Empty);
        }
        #endregion

        protected override void OnTextChanged(EventArgs e)
        {
            // The title bar rect does not depend on the text; the title is measured again and the
            // title bar content moved before the repaint.
            Rectangle titleBarRect = GetTitleBarRect();
            UpdateTitleBarContentSize(true);
            Invalidate(titleBarRect);
            base.OnTextChanged(e);
        }

        private Rectangle GetWorkingArea()
		{
            Rectangle offScreenBounds = GraphicsHelper.GetWorkingArea();
            // The height is reduced by 6 so moves stop short of the bottom edge of the working
            // area.
            offScreenBounds.Height -= 6;
            return offScreenBounds;
		}

        private void CleanUpGDIResources()
        {
            if (mHeaderBrush != null)
            {
                mHeaderBrush.Dispose();
            }
            if (mBorderPen != null)
            {
                mBorderPen.Dispose();
            }
            if (mTitleTextBrush != null)
            {
                mTitleTextBrush.Dispose();
            }
        }

        #region Gem

        /// <summary>
        /// clamp a value into a range
        /// </summary>
        private int Clamp(int value, int min, int max)
        {
            // When min exceeds max the max wins. Example: Clamp(5, 10, 8) returns 8; Clamp(50, 10,
            // 80) returns 50.
            return Math.Min(max, Math.Max(value, min));
        }

        private bool HitTitleBar(MouseEventArgs e)
        {
            // A point counts as title bar only when no visible button covers it, which is what
            // starts a move.
            return GetTitleBarRect().Contains(e.Location)
                   && !HitCloseButton(e)
                   && !HitInfoButton(e)
                   && !HitRollupButton(e) 
                   && !HitTitleBarCompactButton(e);
        }

        private bool HitCloseButton(MouseEventArgs e)
        {
            // Hidden buttons are never hit, so their rectangles can overlap other parts without
            // effect.
            if (!UseCloseButton)
            {
                return false;
            }

            return GetCloseButtonRect().Contains(e.Location);
        }

        private bool HitInfoButton(MouseEventArgs e)
        {
            if (!UseInfoButton)
            {
                return false;
            }
            return GetInfoButtonRect().Contains(e.Location);
        }

        private bool HitRollupButton(MouseEventArgs e)
        {
            if (!mUseRollupButton)
            {
                return false;
            }
            return GetCollapseButtonRect().Contains(e.Location);
        }

        private bool HitTitleBarCompactButton(MouseEventArgs e)
        {
            if (!UseTitleBarStateButton)
            {
                return false;
            }
            return GetTitleBarCompactButtonRect().Contains(e.Location);
        }

        private Rectangle GetTitleBarRect()
        {
            // The title bar spans the content width inside the border, not the border itself.
            return new Rectangle(
                PaletteBorderWidth.Left,
                PaletteBorderWidth.Top,
                mContentWidth,
                mTitleBarHeight);
        }

        /// <summary>
        /// Get info button's rectangle
        /// </summary>
        private Rectangle GetInfoButtonRect()
        {
            Rectangle titleBarRect = GetTitleBarRect();
            // Buttons are placed from the right edge leftwards. Example: left border 6 and width
            // 300 give a right edge of 306; 306 - 4 - 16 + 1 = 287, and a close button moves it 20
            // further left to 267.
            int l = titleBarRect.Right - kCloseButtonRightMargin - mButtonSize
                    + kBorderLineWidth;

            l -= UseCloseButton ? mButtonSize + kCloseButtonRightMargin : 0;

            // Vertically centered on the title bar, offset by the bottom border width. Example:
            // border 6, title bar 20, button 16 gives 6 + 10 - 8 = 8.
            int top = PaletteBorderWidth.Bottom + mTitleBarHeight / 2 - mButtonSize / 2;

            return new Rectangle(l, top, mButtonSize, mButtonSize);
        }

        private Rectangle GetCollapseButtonRect()
        {
            Rectangle titleBarRect = GetTitleBarRect();
            // Same start as the info button, then shifted past close and, when shown, info.
            // Example: with close but no info, 287 - 20 = 267.
            int l = titleBarRect.Right - kCloseButtonRightMargin - mButtonSize
                    + kBorderLineWidth;

            l -= UseCloseButton ? mButtonSize + kCloseButtonRightMargin : 0;
            l -= UseInfoButton ? mButtonSize + kButtonSpaceSmall : 0;

            int top = PaletteBorderWidth.Bottom + mTitleBarHeight / 2 - mButtonSize / 2;
            
            return new Rectangle(l, top, mButtonSize, mButtonSize);
        }

        private Rectangle GetTitleBarContentRect()
        {
            Rectangle titleBarRect = GetTitleBarRect();
            // The width is the current, possibly animated, slot width and the height the content's
            // preferred height.
            int width = mCurrentTitleBarContentWidth;
            int height = mTitleBarContentSize.Height;

            int l = titleBarRect.Right - kCloseButtonRightMargin - mButtonSize + kBorderLineWidth;
            l -= UseCloseButton ? mButtonSize + kCloseButtonRightMargin : 0;
            l -= UseInfoButton ? mButtonSize + kButtonSpaceSmall : 0;
            l -= mUseRollupButton ? mButtonSize + kButtonSpaceSmall : 0;
            // Starting from the slot after close, info and roll-up, the right edge is kept at one
            // button width past l. Example: 287 - 20 - 18 = 249; a width of 100 gives 249 - 84 =
            // 165, then one line width less, 164, so the slot spans 164 to 264.
            l -= width - mButtonSize;
            // A zero-width slot takes no border line space.
            l -= width == 0 ? 0 : kBorderLineWidth;

            int top = PaletteBorderWidth.Bottom + (mTitleBarHeight - height) / 2;

            return new Rectangle(l, top, width, height);
        }

        private Rectangle GetTitleBarCompactButtonRect()
        {
            Rectangle titleBarRect = GetTitleBarRect();
            int l = titleBarRect.Right - kCloseButtonRightMargin - mButtonSize + kBorderLineWidth
                    - (UseCloseButton ? mButtonSize + kCloseButtonRightMargin : 0)
                    - (UseInfoButton ? mButtonSize + kButtonSpaceSmall : 0)
                    - (mUseRollupButton ? mButtonSize + kButtonSpaceSmall : 0);

            if (UseTitleBarStateButton)
            {
                Rectangle titleBarContentRect = GetTitleBarContentRect();
                // The button sits left of the title bar content slot. Example: with the figures
                // above, 249 - (100 + 2 + 1) = 146; a zero-width slot leaves it at 249.
                l -= titleBarContentRect.Width != 0 ? titleBarContentRect.Width + kButtonSpaceSmall
                                                      + kBorderLineWidth : 0;
            }

            int top = PaletteBorderWidth.Bottom + mTitleBarHeight / 2 - mButtonSize / 2;

            return new Rectangle(l, top, mButtonSize, mButtonSize);
        }

        private Rectangle GetCloseButtonRect()
        {
            Rectangle titleBarRect = GetTitleBarRect();
            // The close button is the rightmost part. Example: 306 - 4 - 16 = 290, one pixel to
            // the right of where the other buttons start their count.
            int l = titleBarRect.Right - kCloseButtonRightMargin - mButtonSize;
            int top = PaletteBorderWidth.Bottom + mTitleBarHeight / 2 - mButtonSize / 2;

            return new Rectangle(l, top, mButtonSize, mButtonSize);
        }

        private Rectangle GetIconRect()
        {
            Rectangle titleBarRect = GetTitleBarRect();
            // Example: left border 6 plus margin 8 gives 14.
            int l = titleBarRect.Left + kIconLeftMargin;
            int top = PaletteBorderWidth.Bottom + mTitleBarHeight / 2 - mIconSize / 2;

            return new Rectangle(l, top, mIconSize, mIconSize);
        }

        /// <summary>
        /// Get text area rectangle
        /// </summary>
        private Rectangle GetTextAreaRect()
        {
            int l = PaletteBorderWidth.Left + kTextMargin;
            if (UseIcon)
            {
                // Text starts after the icon when one is shown. Example: 6 + 8 + 16 + 8 = 38;
                // otherwise 6 + 3 = 9.
                l = PaletteBorderWidth.Left + kIconLeftMargin + mIconSize + kIconTextSpace;
            }
            // Example without icon or info: 300 - 6 = 294, minus close 20 gives 274, minus roll-up
            // 18 gives 256.
            int width = mContentWidth - 2 * kTextMargin;
            if (UseIcon)
            {
                // Shrinks by the icon block less the text margin already taken; with the default
                // sizes 8 + 16 + 8 - 3 = 29.
                width -= kIconLeftMargin + mIconSize + kIconTextSpace - kTextMargin;
            }
            if (UseCloseButton)
            {
                width -= kCloseButtonRightMargin + mButtonSize;
            }
            if (UseInfoButton)
            {
                width -= kCloseButtonRightMargin + mButtonSize;
            }
            if (mUseRollupButton)
            {
                width -= kButtonSpaceSmall + mButtonSize;
            }

            return new Rectangle(l, 
                PaletteBorderWidth.Top, 
                width, 
                mTitleBarHeight);
        }

        private SizeF GetActualTextSize()
        {
            SizeF actualTextSize = SizeF.Empty;
            // Measures with the same font, area and format as DrawTitleString, so layout and
            // painting agree on the title size.
            using (Graphics g = this.CreateGraphics())
            {
                try
                {
                    Rectangle textRect = GetTextAreaRect();
                    Font textFont = CustomControlDefaults.GetUIFont(9, System.Drawing.FontStyle.Bold);
                    g.TextRenderingHint = V12Control.TextRenderingHint;

                    SizeF areaSize = new SizeF(textRect.Width, TitleBarHeight);
                    StringFormat textFormat = new StringFormat(StringFormatFlags.NoWrap);
                    textFormat.Alignment = StringAlignment.Near;
                    textFormat.Trimming = StringTrimming.EllipsisCharacter;
                    actualTextSize = g.MeasureString(Text, textFont, areaSize, textFormat);
                }
                catch
                {
                    // Any failure while measuring yields an empty size instead of an exception.
                    return actualTextSize;
                }
            }
            return actualTextSize;
        }
        #endregion

        #region events

        public event EventHandler CompactStateChanging
        {
            // Handlers are kept in the control's Events list under a static key, so no field per
            // event is needed.
            add { Events.AddHandler(msCompactStateChangingEventObj, value); }
            remove { Events.RemoveHandler(msCompactStateChangingEventObj, value); }
        }

        public event EventHandler CompactStateChanged
        {
            add { Events.AddHandler(msCompactStateChangedEventObj, value); }
            remove { Events.RemoveHandler(msCompactStateChangedEventObj, value); }
        }

        public event EventHandler WidthLimitsChanged
        {
            add { Events.AddHandler(msWidthLimitsChangedEventObj, value); }
            remove { Events.RemoveHandler(msWidthLimitsChangedEventObj, value); }
        }

        public event EventHandler HeightLimitsChanged
        {
            add { Events.AddHandler(msHeightLimitsChangedEventObj, value); }
            remove { Events.RemoveHandler(msHeightLimitsChangedEventObj, value); }
        }

        public event EventHandler ContentSizeChanging
        {
            add { Events.AddHandler(msContentSizeChangingEventObj, value); }
            remove { Events.RemoveHandler(msContentSizeChangingEventObj, value); }
        }

        protected virtual void OnCompactStateChanging(EventArgs e)
        {
            // Each raise method reads the handler list again at call time, so handlers added or
            // removed during a frame apply at once.
            EventHandler e1 = (EventHandler)(Events[msCompactStateChangingEventObj]);
            if (e1 != null)
            {
                e1(this, e);
            }
        }


        protected virtual void OnCompactStateChanged(EventArgs e)
        {
            EventHandler e1 = (EventHandler)(Events[msCompactStateChangedEventObj]);
            if (e1 != null)
            {
                e1(this, e);
            }
        }

        /// <summary>
        /// called after mContent's min/max witdh changed
        /// </summary>
        protected virtual void OnWidthLimitsChanged(EventArgs e)
        {
            EventHandler e1 = (EventHandler)(Events[msWidthLimitsChangedEventObj]);
            if (e1 != null)
            {
                e1(this, e);
            }
        }

        /// <summary>
        /// called after mContent's min/max height changed
        /// </summary>
        protected virtual void OnHeightLimitsChanged(EventArgs e)
        {
            EventHandler e1 = (EventHandler)(Events[msHeightLimitsChangedEventObj]);
            if (e1 != null)
            {
                e1(this, e);
            }
        }

        protected virtual void OnContentSizeChanging(EventArgs e)
        {
            EventHandler e1 = (EventHandler)(Events[msContentSizeChangingEventObj]);
            if (e1 != null)
            {
                e1(this, e);
            }
        }
        #endregion

        #region palette functional animation methods

        private void AppendCompactStateChangeTasks(PaletteAnimationExecutor context, 
                                                  bool rollup)
        {
            // Rolling up animates to the compact height, expanding back to the remembered expanded
            // height.
            int endContentHeight = rollup ? mCompactContentHeight 
                                              : mContentHeight;

            // Three jobs are queued together: the changing event, the height animation and the
            // commit in PostRolledUp that sets the final state.
            context.AppendTask(0, new PreRolledUp(this));
            context.AppendTask(0, new ContentVerticalAnimation(this, endContentHeight));
            context.AppendTask(0, new PostRolledUp(this, rollup));

        }

        private void AppendTitleBarCompactStateChangeTasks(PaletteAnimationExecutor context, bool compact)
        {
            // Compacting ends at the compacted width, expanding at the preferred width measured
            // last.
            int endWidth = compact ? mTitleBarCompactedWidth : mTitleBarContentSize.Width;
            context.AppendTask(0, new TitleBarContentHorizontalAnimation(this, endWidth));
            context.AppendTask(0, new PostTitleBarCompactStateChange(this, compact));
        }

        private void AppendResizeContentTasks(PaletteAnimationExecutor context,
                                                   Control content)
        {
            // Null content queues nothing; otherwise ContentWidth takes the content's width at
            // once and only the height change is queued.
            if (content == null)
            {
                return;
            }

            ContentWidth = content.Width;

            int endContentHeight = Math.Max(content.Height + TitleBarHeight + PaletteBorderWidth.Vertical,
                                            mMouseResizeComponent.MinimumHeight);

            context.AppendTask(0, new ContentVerticalAnimation(this, 
                                                              endContentHeight));
        }

        private PaletteAnimationExecutor AnimationExecutor
        {
            get
            {
                // One executor per palette, created on first use; roll-up and title bar compaction
                // jobs share it.
                if (mAnimeExecutor == null)
                {
                    mAnimeExecutor = new PaletteAnimationExecutor(this);
                }
                return mAnimeExecutor;
            }
        }
        #endregion

        #region Designer Stuff

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing Contents removes the content's event handlers and takes it out of
                // Controls before the container and GDI objects are disposed.
                Contents = null;

                if (components != null)
                {
                    components.Dispose();
                }
                CleanUpGDIResources();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the resize component inside the designer container and routes its begin,
        /// resizing and end events to BeginDrag, Dragging and EndDrag; these starting limits hold
        /// until UpdateSizeLimits replaces them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mMouseResizeComponent = new MouseResizeComponent(this.components);
            this.SuspendLayout();
            // 
            // mMouseResizeComponent
            // 
            this.mMouseResizeComponent.MaximumHeight = 1036;
            this.mMouseResizeComponent.MaximumWidth = 1292;
            this.mMouseResizeComponent.MinimumHeight = 0;
            this.mMouseResizeComponent.MinimumWidth = 0;
            this.mMouseResizeComponent.ResizeCapabilities = LANDEFEN.UI.CustomControls.ResizeCapabilities.All;
            this.mMouseResizeComponent.Target = this;
            this.mMouseResizeComponent.UpdateBoundsInDragging = false;
            this.mMouseResizeComponent.BeginResize += new System.EventHandler(this.MouseResizeComponentBeginResize);
            this.mMouseResizeComponent.EndResize += new System.EventHandler(this.MouseResizeComponentEndResize);
            this.mMouseResizeComponent.Resizing += new System.EventHandler<ResizingEventArgs>(this.MouseResizeComponentResizing);
            this.ResumeLayout(false);

        }

        #endregion

        public int ID
        {
            get { return mID; }
            set
            {
                // Mirrored into the content's state so it survives with the content.
                mID = value;
                if (mPalettePanel != null)
                {
                    mPalettePanel.StateInfo.ID = mID;
                }
            }
        }

        public float Proportion
        {
            get { return mProportion; }
            set
            {
                // Kept between 0 and 1. Example: 1.3 becomes 1 and -0.2 becomes 0.
                mProportion = Math.Max(0, Math.Min(value, 1));
                if (mPalettePanel != null)
                {
                    mPalettePanel.StateInfo.Proportion = mProportion;
                }
            }
        }

        public DockState CurrentDockState
        {
            get { return mCurrentDockState; }
            set
            {
                if (mCurrentDockState != value)
                {
                    // The title bar width is taken before the border changes so the cursor can be
                    // re-anchored below.
                    int oldWidth = GetTitleBarRect().Width;
                    // Leaving Undocked saves the undocked border, turns resizing off and shrinks
                    // the border to 1 pixel.
                    if (mCurrentDockState == DockState.Undocked)
                    {
                        mInitBorderWidth = PaletteBorderWidth;
                        mMouseResizeComponent.ResizeCapabilities = ResizeCapabilities.None;
                        // The PaletteBorderWidth setter also recomputes the size limits and raises
                        // the limit events.
                        PaletteBorderWidth = new BorderWidth(1);
                    }
                    else if (value == DockState.Undocked)
                    {
                        // Entering Undocked restores the capabilities saved in SetContent, minus
                        // vertical and diagonal when compact, and the saved border.
                        mMouseResizeComponent.ResizeCapabilities = mInitResizeCapabilities;
                        if (InCompactState)
                        {
                            mMouseResizeComponent.ResizeCapabilities &= ~(ResizeCapabilities.Vertical
                                                         | ResizeCapabilities.Diagonal);
                        }
                        PaletteBorderWidth = mInitBorderWidth;
                        // Undocked palettes can always compact, unless the content forbids it, in
                        // which case the setter ignores this.
                        CanCompact = true;
                        if (mPalettePanel != null)
                        {
                            // Width and height come from the stored undocked size with layout
                            // suspended, then one ComputeSize runs below.
                            mSuspendUpdates = true;
                            ContentWidth = mPalettePanel.StateInfo.UndockedContentWidth;
                            ContentHeight = mPalettePanel.StateInfo.UndockedContentHeight;
                            mSuspendUpdates = false;
                        }
                    }
                    if (this.mHeaderBrush != null)
                    {
                        // The border width may have changed, so the gradient is dropped and
                        // rebuilt on the next paint.
                        this.mHeaderBrush.Dispose();
                        this.mHeaderBrush = null;
                    }
                    // Layout runs before mCurrentDockState is changed, so handlers of
                    // BorderChanged still see the old dock state.
                    ComputeSize();

                    mCurrentDockState = value;
                    if (mPalettePanel != null)
                    {
                        mPalettePanel.StateInfo.DockState = mCurrentDockState;
                    }
                    // Uses the new dock state, so the undocked flag is only written when the new
                    // state is Undocked or PaletteGroup.
                    UndockedCompactState = InCompactState;

                    Rectangle newTitleRect = GetTitleBarRect();
                    if (mCurrentDockState == DockState.Undocked
                        && (mDragging & DragState.Moving) != 0
                        && mBeginDragWhenDocked
                        && oldWidth != newTitleRect.Width)
                    {
                        // When a docked palette is pulled loose during a move and its title bar
                        // width changes, the press point is moved so the cursor keeps its relative
                        // spot. Example: offset 50 on a 200 wide bar gives ratio 0.25; on a 300
                        // wide bar the left edge goes 75 left of the cursor.
                        Point newLocation = Cursor.Position - mMouseOffset;
                        float ratio = (float)mMouseOffset.Width / (float)oldWidth;
                        newLocation.X = Cursor.Position.X - (int)(ratio * newTitleRect.Width);

                        mBoundsBase.Location = newLocation;
                        mMouseBase = Cursor.Position;
                        mMouseOffset.Width = mMouseBase.X - mBoundsBase.X;
                    }
                }
            }
        }

        public Rectangle CurrentBounds
        {
            // Screen bounds as last set by layout or SetBounds.
            get { return mCurrentBounds; }
        }

        public void SetBounds(Rectangle newBounds)
        {
            // A plain SetBounds is treated as a resize.
            SetBounds(newBounds, BorderChangingType.Resizing);
        }

        public void SetBounds(Rectangle newBounds, BorderChangingType changeType)
        {
            // Equal bounds do nothing; otherwise the change type chooses between moving, resizing
            // and the roll-up height step.
            if (mCurrentBounds != newBounds)
            {

                switch (changeType)
                {
                    case BorderChangingType.Moving:
                        UpdateLocation(newBounds.Location);
                        break;
                    case BorderChangingType.Resizing:
                    case BorderChangingType.ContentSizeChanged:
                        UpdateBoundsByResizing(newBounds);
                        break;
                    case BorderChangingType.Collapsing:
                    case BorderChangingType.Expanding:
                        UpdateBoundsByCompactExpand(newBounds);
                        break;
                    default:
                        break;
                }
            }
        }

        private void UpdateLocation(Point newLocation)
        {
            // Only the stored location changes here; the handler of BorderChanged moves the window
            // when actualChanged is true.
            bool actualChanged = mCurrentBounds.Location != newLocation;
            mCurrentBounds.Location = newLocation;
            OnBorderChanged(new BorderChangedEventArgs(actualChanged, newLocation));
        }

        private void UpdateBoundsByResizing(Rectangle newBounds)
        {
            Point newLocation = Point.Empty;
            // Offset of the top-left corner, nonzero when a west or north edge is dragged.
            Size offset = new Size(newBounds.Left - mCurrentBounds.Left, newBounds.Top - mCurrentBounds.Top);
            bool updateLocation = false;
            int width = newBounds.Width - PaletteBorderWidth.Horizontal;
            int height = newBounds.Height - mTitleBarHeight - PaletteBorderWidth.Vertical;
            // When a limit clamps a side, the offset on that axis is zeroed, so dragging a left or
            // top edge past a limit does not keep moving the palette.
            if (width < MinimumContentWidth)
            {
                width = MinimumContentWidth;
                offset.Width = 0;
            }
            if (height < MinimumContentHeight)
            {
                height = MinimumContentHeight;
                offset.Height = 0;
            }

            if (width > MaximumContentWidth)
            {
                width = MaximumContentWidth;
                offset.Width = 0;
            }
            // While compact the maximum height is not enforced and, below, the content height
            // stays unchanged; only the width follows the resize.
            if (!mInCompactState && height > MaximumContentHeight)
            {
                height = MaximumContentHeight;
                offset.Height = 0;
            }

            // The location is updated only when the top-left corner really moves.
            if (offset.Width != 0 || offset.Height != 0)
            {
                updateLocation = true;
                newLocation = newBounds.Location;
            }
            mContentWidth = width;
            if (!mInCompactState)
            {
                mContentHeight = height;
                mCurrentContentHeight = mContentHeight;
            }
            
            UpdateTitleBarContentSize(false);
            ComputeSize(updateLocation, newLocation);
            // Paints at once so the resize looks smooth while dragging.
            this.Update();
        }

        private void UpdateBoundsByCompactExpand(Rectangle newBounds)
        {
            bool updateLocation = newBounds.Location != mCurrentBounds.Location;
            Point newLocation = newBounds.Location;
            // Adds the height difference to the laid-out height. Example: current bounds height
            // 182, new 62, so the content height drops by 120.
            mCurrentContentHeight += newBounds.Height - mCurrentBounds.Height;

            ComputeSize(updateLocation, newLocation);
        }

        public event EventHandler BeginDrag
        {
            add { Events.AddHandler(msBeginDragEventObj, value); }
            remove { Events.RemoveHandler(msBeginDragEventObj, value); }
        }

        public event EventHandler<BorderChangingEventArgs> Dragging
        {
            add { Events.AddHandler(msDraggingEventObj, value); }
            remove { Events.RemoveHandler(msDraggingEventObj, value); }
        }

        public event EventHandler EndDrag
        {
            add { Events.AddHandler(msEndDragEventObj, value); }
            remove { Events.RemoveHandler(msEndDragEventObj, value); }
        }

        protected virtual void OnBeginDrag(EventArgs e)
        {
            EventHandler e1 = (EventHandler)(Events[msBeginDragEventObj]);
            if (e1 != null)
            {
                e1(this, e);
            }
        }

        protected virtual void OnEndDrag(EventArgs e)
        {
            EventHandler e1 = (EventHandler)(Events[msEndDragEventObj]);
            if (e1 != null)
            {
                e1(this, e);
            }
        }

        /// <summary>
        /// dragging palette borders
        /// </summary>
        protected virtual void OnDragging(BorderChangingEventArgs e)
        {
            EventHandler<BorderChangingEventArgs> e1 = (EventHandler<BorderChangingEventArgs>)(Events[msDraggingEventObj]);
            if (e1 != null)
            {
                e1(this, e);
            }
        }

        #region IDockProvider

        public Rectangle DockableBounds
        {
            get
            {
                // Docking hit tests use the palette's own screen bounds.
                return this.RectangleToScreen(this.ClientRectangle);
            }
        }

        public bool DockInDraggingFinished
        {
            get { return true; }
        }

        public bool DockEnabled
        {
            get
            {
                // Hidden palettes and toolbar palettes do not accept docking.
                return !Hidden && !ForToolbar;
            }
        }

        public bool Hidden
        {
            get
            {
                // Docked palettes use the stored flag; undocked and grouped ones report the
                // inverse of Visible, so the internal setter has no effect for them.
                if (CurrentDockState != DockState.Undocked
                    && CurrentDockState != DockState.PaletteGroup)
                {
                    return mHidden;
                }
                else
                {
                    return !Visible;
                }
            }
            internal set
            {
                mHidden = value;
            }
        }

        public void UpdateDockArea(IDragSource dragSource)
        {
            // The drag source is only checked here; the areas depend on this palette alone.
            ThrowHelper.CheckArgumentNull(dragSource, "Drag source");

            mDockAreas.Clear();
            if (mCurrentDockState == DockState.Undocked)
            {
                // Each side gets a band across the full width plus a strip at each end that runs
                // to the middle line, which is half the height left after the vertical spacing;
                // the top set becomes index 0 and the bottom set index 1.
                int middleLine = (this.Height - DockParameters.DockAreaVerticalSpace) / 2;
                Rectangle topLeft = new Rectangle(0, 0, DockParameters.DockAreaWidth, middleLine);
                Rectangle topMid = new Rectangle(0, 0, this.Width, DockParameters.DockAreaHeight);
                Rectangle topRight = new Rectangle(this.Width - DockParameters.DockAreaWidth,
                                                0, DockParameters.DockAreaWidth, middleLine);
                DockArea area1 = new DockArea();
                area1.AddArea(this.RectangleToScreen(topMid));
                area1.AddArea(this.RectangleToScreen(topLeft));
                area1.AddArea(this.RectangleToScreen(topRight));
                mDockAreas.Add(area1);

                Rectangle bottomLeft = new Rectangle(0, this.Height - middleLine, 
                                                DockParameters.DockAreaWidth, middleLine);
                Rectangle bottomMid = new Rectangle(0, this.Height - DockParameters.DockAreaHeight,
                                                this.Width, DockParameters.DockAreaHeight);
                Rectangle bottomRight = new Rectangle(this.Width - DockParameters.DockAreaWidth,
                                this.Height - middleLine, DockParameters.DockAreaWidth, middleLine);
                DockArea area2 = new DockArea();
                area2.AddArea(this.RectangleToScreen(bottomMid));
                area2.AddArea(this.RectangleToScreen(bottomLeft));
                area2.AddArea(this.RectangleToScreen(bottomRight));
                mDockAreas.Add(area2);
            }
        }

        public DragSourceState CheckDragSourceState(IDockPanel dockPanel, IDragSource dragSource,
                                                    BorderChangingType borderChangeType,
                                                    Rectangle expectedBounds)
        {
            ThrowHelper.CheckArgumentNull(dragSource, "Drag source");

            DragSourceState resultState = new DragSourceState(dragSource.CurrentDockState,
                                              dragSource.ID, dragSource.Proportion, expectedBounds, 
                                              borderChangeType, null);
            // Every check starts with no hit and erases both indicator strips, so a previous hit
            // is not left on screen.
            mHitDockAreaIndex = -1;
            mShowIndicator = false;
            Invalidate(GetDockIndicatorArea(0));
            Invalidate(GetDockIndicatorArea(1));

            // Only undocked sources being moved can dock here, and the hit test uses the live
            // cursor position.
            if (borderChangeType == BorderChangingType.Moving
                && dragSource.CurrentDockState == DockState.Undocked)
            {
                Point screenPoint = Cursor.Position;
                mHitDockAreaIndex = HitTestDockAreas(screenPoint);

                if (mHitDockAreaIndex != -1)
                {
                    // dock to a palette group, and show its dock indicator
                    resultState.DockState = DockState.PaletteGroup;
                    resultState.AffectedProvider = this;
                    // The dragged palette's share of the combined height. Example: source 200
                    // high, this palette 300, gives 0.4.
                    resultState.Proportion = (float)dragSource.CurrentBounds.Height / 
                                (float)(dragSource.CurrentBounds.Height + this.Height);

                    if (dragSource is DockPalette)
                    {
                        // A plain palette docks into a new group, using the hit index as its ID;
                        // toolbar palettes get no change type and so no indicator.
                        if (!((DockPalette)dragSource).ForToolbar)
                        {
                            resultState.ChangeType = DragSourceStateChangeType.DockStateChanged;
                            resultState.ID = mHitDockAreaIndex;
                        }
                    }
                    else
                    {
                        DockedFrame dockedFrame = dragSource as DockedFrame;
                        if (dockedFrame != null)
                        {
                            // Groups dock only if they are not the master group and hold more than
                            // one palette; this palette then joins the group.
                            if (!dockedFrame.IsMasterGroup && !dockedFrame.OnePaletteInGroup)
                            {
                                resultState.ChangeType = DragSourceStateChangeType.ProviderStateChanged;
                                resultState.AffectedProviderProportion = (float)this.Height 
                                            / (float)(this.Height + dragSource.CurrentBounds.Height);
                                // A hit at the top puts this palette after all of the group's
                                // palettes, at index PaletteCount; a hit at the bottom puts it
                                // first, at index 0.
                                if (mHitDockAreaIndex == 0)
                                {
                                    resultState.AffectedProviderID = dockedFrame.PaletteCount;
                                }
                                else if (mHitDockAreaIndex == 1)
                                {
                                    resultState.AffectedProviderID = 0;
                                }
                            }

                        }
                    }
                    
                }
            }
            return resultState;
        }

        public void ShowDockIndicator(IDockPanel dockPanel, IDragSource dragSource,
                                      DragSourceState newState)
        {
            // The indicator is shown only for the two change types CheckDragSourceState sets on a
            // hit; both strips are repainted.
            if (newState.ChangeType == DragSourceStateChangeType.DockStateChanged
                || newState.ChangeType == DragSourceStateChangeType.ProviderStateChanged)
            {
                mShowIndicator = true;
                Invalidate(GetDockIndicatorArea(0));
                Invalidate(GetDockIndicatorArea(1));
            }
        }

        private int HitTestDockAreas(Point point)
        {
            int index = -1;
            // Returns the first area containing the point, so the top area wins if both overlap.
            for (int i = 0; i < mDockAreas.Count; i++)
            {
                if (mDockAreas[i].Contains(point))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        private Rectangle GetDockIndicatorArea(int index)
        {
            Rectangle area = Rectangle.Empty;
            if (index == 0)
            {
                // A strip of kDockIndicatorHeight just above the title bar inside the top border.
                // Example: top border 6 gives y = 6 - 1 - 2 = 3, so rows 3 and 4.
                area = new Rectangle(PaletteBorderWidth.Left, 
                                     PaletteBorderWidth.Top - kBorderLineWidth - kDockIndicatorHeight,
                                     this.Width - PaletteBorderWidth.Horizontal, kDockIndicatorHeight);
            }
            else if (index == 1)
            {
                // Positioned from the control's Bottom minus the bottom border, widened like the
                // top strip; any other index returns Rectangle.Empty.
                area = new Rectangle(PaletteBorderWidth.Left, 
                    Bottom - PaletteBorderWidth.Bottom + kDockIndicatorHeight,
                                     this.Width - PaletteBorderWidth.Horizontal, kDockIndicatorHeight);
            }
            return area;
        }

        private void DrawIndicator(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;

            // Both strips are always repainted with the background first, so a strip from a
            // previous hit disappears.
            CleanIndicators(graphics);

            if (mShowIndicator && mHitDockAreaIndex != -1)
            {
                Rectangle indicatorRect = GetDockIndicatorArea(mHitDockAreaIndex);
                if (!indicatorRect.IsEmpty)
                {
                    using (SolidBrush indicatorBrush = new SolidBrush(msIndicatorColor))
                    {
                        graphics.FillRectangle(indicatorBrush, indicatorRect);
                    }
                }
            }
        }

        private void CleanIndicators(Graphics g)
        {
            Rectangle indicatorRect1 = GetDockIndicatorArea(0);
            Rectangle indicatorRect2 = GetDockIndicatorArea(1);

            using (SolidBrush bkgBrush = new SolidBrush(msBackgroundColor))
            {
                g.FillRectangle(bkgBrush, indicatorRect1);
                g.FillRectangle(bkgBrush, indicatorRect2);
            }
        }

        private static readonly Color msIndicatorColor = Color.FromArgb(50, 255, 255);

        public void ProcessDragSourceStateChange(IDockPanel dockPanel, IDragSource dragSource,
                                                 DragSourceState newState)
        {
            ThrowHelper.CheckArgumentNull(dockPanel, "Dock panel");
            ThrowHelper.CheckArgumentNull(dragSource, "Drag source");
            ThrowHelper.CheckArgumentNull(newState, "Drag source state");

            // The indicator state is cleared before the merge so nothing is drawn afterwards.
            mShowIndicator = false;
            mHitDockAreaIndex = -1;

            DockPalette sourcePalette = dragSource as DockPalette;
            DockedFrame sourceFrame = dragSource as DockedFrame;

            // Plain palettes and docked frames are handled apart; any other drag source does
            // nothing.
            if (sourcePalette != null)
            {
                ProcessPaletteDocking(dockPanel, sourcePalette, newState);
            }
            else if (sourceFrame != null)
            {
                ProcessPaletteGroupDocking(dockPanel, sourceFrame, newState);
            }
        }

        private void ProcessPaletteDocking(IDockPanel dockPanel, DockPalette sourcePalette,
                                     DragSourceState newState)
        {
            // Both palettes must be hosted in FloatPaletteForm windows; another container type
            // makes these casts throw.
            FloatPaletteForm sourceForm = (FloatPaletteForm)sourcePalette.Contents.TopLevelContainer;
            FloatPaletteForm targetForm = (FloatPaletteForm)Contents.TopLevelContainer;

            // Saved so focus can stay in the dragged palette after it moves to the target window.
            Control oldActiveControl = sourceForm.ActiveControl;
            DockedFrame newFrame = dockPanel.PaletteContainerExtender.DockedFrameFactory.
                                    CreateDockedFrame(DockState.Undocked);

            // The target window lets go of this palette, a new frame holds this palette and the
            // dragged one at the chosen index, and the frame becomes the target window's content.
            targetForm.ContentPanel = null;
            newFrame.AddPalette(this, 1);
            newFrame.InsertPalette(newState.ID, sourcePalette, newState.Proportion);
            targetForm.ContentPanel = newFrame;

            // With no focus in the source, focus moves to the next control after the moved
            // palette; otherwise the old focus is restored if it now lives in the target window.
            if (oldActiveControl == null)
            {
                targetForm.SelectNextControl(sourcePalette, true, true, true, false);
            }
            else if (targetForm.Contains(oldActiveControl))
            {
                targetForm.ActiveControl = oldActiveControl;
            }
            sourcePalette.ID = newState.ID;
            sourcePalette.Proportion = newState.Proportion;
            // The source window is emptied before closing so the palette it hosted, now in the new
            // frame, stays alive.
            sourceForm.ContentPanel = null;
            sourceForm.Close(false);
            targetForm.BringToFront();
        }

        private void ProcessPaletteGroupDocking(IDockPanel dockPanel, DockedFrame dockedFrame,
                                     DragSourceState newState)
        {
            FloatPaletteForm sourceForm = (FloatPaletteForm)dockedFrame.TopLevelContainer;
            FloatPaletteForm targetForm = (FloatPaletteForm)Contents.TopLevelContainer;

            // The reverse case: this palette joins the dragged group, the group's window takes
            // this window's place on screen, and this window is emptied and closed.
            dockedFrame.InsertPalette(newState.AffectedProviderID, this, newState.AffectedProviderProportion);
            this.ID = newState.AffectedProviderID;
            this.Proportion = newState.AffectedProviderProportion;
            sourceForm.Location = targetForm.Location;

            targetForm.ContentPanel = null;
            targetForm.Close(false);
            sourceForm.BringToFront();
        }
        #endregion
    }
}

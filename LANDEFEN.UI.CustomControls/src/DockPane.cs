/*
 * Hosts a vertical stack of DockedFrame controls in a panel docked to one side of a window. Each
 * frame's height comes from a stored fraction of the available height, and a SplitterControl fills
 * each gap between neighbours. An insertion or removal first rebalances proportions
 * (CalculateProportions), then recomputes the pane's width limits (AdjustWidth, SetActualWidth),
 * then positions everything (DoLayout) and renumbers frame IDs to match list order. Collapsing
 * shrinks the pane to a one-pixel strip while ActualWidth keeps reporting the remembered width,
 * and frames can be parked in a hidden list whose proportions share one whole with the visible
 * ones. As a dock provider it builds screen-space drop slots during a drag, decides whether a
 * palette or frame should dock, reorder or float, and then carries that change out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using LANDEFEN.UI;

namespace LANDEFEN.UI.CustomControls
{
    #region DockPane

    /// <summary>
    /// Keeps one splitter fewer than visible frames once any exist, with splitter i below frame i;
    /// after each insert, remove or reorder the frame IDs equal their list positions.
    /// </summary>
    public class DockPane : Panel, IDockProvider
    {
        #region Fields

        /// <summary>
        /// Gap above the first frame; it and the bottom gap are both subtracted in ContentHeight.
        /// </summary>
        private const int kTopMargin = 3; // (Top of the window)
        private const int kBottomMargin = 3; // (Bottom of the window)
        /// <summary>
        /// Added to frame widths when computing the pane's width limits and subtracted for
        /// ContentWidth; DoLayout puts it on the left only when docked left.
        /// </summary>
        private const int kHorizontalMargin = 4; // (Left + Right)
        /// <summary>
        /// Height of each gap between frames, which is also the height of the splitter that fills
        /// it.
        /// </summary>
        private const int kFrameSpace = 5;
        /// <summary>
        /// Width used when the pane is collapsed or holds no frames, and the floor for
        /// MinimumWidth.
        /// </summary>
        private const int kDefaultMiniWidth = 1;

        /// <summary>
        /// Visible frames in top-to-bottom order; DoLayout places mSplitters[i] directly below the
        /// frame at index i.
        /// </summary>
        private List<DockedFrame> mDockedFrames;
        /// <summary>
        /// DoLayout assigns all positions, so which splitter object sits in which gap carries no
        /// meaning.
        /// </summary>
        private List<SplitterControl> mSplitters;
        /// <summary>
        /// Set to the screen width when the handle is created and recomputed from the frames'
        /// limits by AdjustWidth.
        /// </summary>
        private int mMaximumWidth;
        private int mMinimumWidth = kDefaultMiniWidth;
        private DockState mDockState;
        /// <summary>
        /// Right when docked right, left for any other state; pushed to each frame as it is
        /// inserted.
        /// </summary>
        private GraphicsHelper.MonitorSide mCurrentMonitorSide = GraphicsHelper.MonitorSide.Right;

        /// <summary>
        /// Drop slots rebuilt by UpdateDockArea: slot i means insertion before visible frame i, and
        /// the last slot means after all of them.
        /// </summary>
        private List<DockArea> mDockAreas = new List<DockArea>();

        /// <summary>
        /// True while the pane is collapsed; see ActualWidth.
        /// </summary>
        private bool mHidden;
        /// <summary>
        /// Width to restore when the collapsed pane is shown again; while collapsed, SetActualWidth
        /// writes here instead of resizing.
        /// </summary>
        private int mHiddenWidth;
        /// <summary>
        /// Set only while collapsing, so OnLayout does not lay frames out in the one-pixel-wide
        /// pane.
        /// </summary>
        private bool mIgnoreLayout;
        /// <summary>
        /// Frames parked by HideCurrentFrames; their IDs continue after the visible ones, and their
        /// Proportion shares the whole with the visible frames.
        /// </summary>
        private List<DockedFrame> mHiddenFrames; // hidden frames
        /// <summary>
        /// Fraction of ContentHeight each visible frame should get, read by DoLayout; it differs
        /// from DockedFrame.Proportion, which is scaled down by the hidden frames' share.
        /// </summary>
        private Dictionary<DockedFrame, float> mFrameProportionMap; // used for layout

        // Used for panel-expand aniamtion in file browser.
        private int mStartWidth;

        #endregion

        #region Constructor

        public DockPane()
	    {
            mDockedFrames = new List<DockedFrame>();
            mSplitters = new List<SplitterControl>();
            mHiddenFrames = new List<DockedFrame>();
            mFrameProportionMap = new Dictionary<DockedFrame, float>();

            InitializeComponent();

            BackColor = UIColorManager.GetColor("UIBackground");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Lowering the limit below the current width shrinks the pane at once, while raising it
        /// never widens it. The value is replaced when the handle is created and whenever
        /// AdjustWidth recomputes limits from the frames.
        /// </summary>
        public int MaximumWidth
        {
            get
            {
                return mMaximumWidth;
            }
            set
            {
                if (mMaximumWidth != value)
                {
                    mMaximumWidth = value;
                    if (ActualWidth > mMaximumWidth)
                    {
                        SetActualWidth(WidthChangeReason.SizeLimitsChanged, mMaximumWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Widest frame minimum plus the margin, never below kDefaultMiniWidth; recomputed by
        /// AdjustWidth.
        /// </summary>
        public int MinimumWidth
        {
            get
            {
                return mMinimumWidth;
            }
        }

        /// <summary>
        /// A new state and the monitor side derived from it go to the visible frames only; frames
        /// in the hidden list keep their old values.
        /// </summary>
        public DockState CurrentDockState
        {
            get
            {
                return mDockState;
            }
            set
            {
                if (mDockState != value)
                {
                    mDockState = value;
                    mCurrentMonitorSide = GetMonitorSide(mDockState);

                    foreach (DockedFrame frame in mDockedFrames)
                    {
                        frame.CurrentDockState = mDockState;
                        frame.SetMonitorSide(mCurrentMonitorSide);
                    }
                }
            }
        }

        /// <summary>
        /// Exposes the live list of visible frames, without the hidden ones; copy it before passing
        /// it to methods that remove frames, as ClearDockedFrames does.
        /// </summary>
        public IEnumerable<DockedFrame> Frames
        {
            get
            {
                return mDockedFrames;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every frame is accepted, so the check in InsertDockedFrame never stops an insertion.
        /// </summary>
        public bool CanInsert(DockedFrame frame)
        {
            return true;
        }

        /// <summary>
        /// Replaces the whole stack. Frames are ordered by ID, and a duplicate ID throws before any
        /// new frame is inserted.
        /// </summary>
        public void SetInitFrames(IEnumerable<DockedFrame> frames)
        {
            // Remove old frames, if any.
            if (mDockedFrames.Count > 0)
            {
                ClearDockedFrames();
            }

            List<DockedFrame> sortedFrames = SortDockedFrames(frames);
            if (sortedFrames.Count == 0)
            {
                return;
            }

            // With a share of 1.0 the new frames keep their Proportion values, and since no
            // visible frames remain, the map gets each value divided by their sum: two frames at
            // 1.0 get 0.5 each.
            CalculateProportions(sortedFrames, 1.0f, true);
            InsertDockedFrames(0, sortedFrames);
        }

        /// <summary>
        /// Works on a copy because RemoveDockedFrames removes each frame from mDockedFrames while
        /// walking its argument; passing the live list would change it during enumeration.
        /// </summary>
        public void ClearDockedFrames()
        {
            List<DockedFrame> frames = new List<DockedFrame>();
            frames.AddRange(mDockedFrames);

            RemoveDockedFrames(frames);
        }

        /// <summary>
        /// Places the frame before the first visible frame with a larger ID. With IDs 0, 1, 2, a
        /// frame with ID 1 lands at index 2, after the frame that already has that ID.
        /// </summary>
        public void AddDockedFrame(DockedFrame frame, float proportion)
        {
            int index = GetIndex(frame);
            InsertDockedFrame(index, frame, proportion);
        }

        /// <summary>
        /// Index may equal Count to append. The clamped proportion becomes the new frame's share:
        /// with two frames at 0.5 each and proportion 0.2 on a frame whose Proportion is 1.0, the
        /// new frame gets 0.2 and the others 0.4 each.
        /// </summary>
        public void InsertDockedFrame(int index, DockedFrame frame, float proportion)
        {
            ThrowHelper.CheckArgumentNull(frame, "Docked frame");
            if (index < 0 || index > mDockedFrames.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (!this.CanInsert(frame))
            {
                return;
            }

            List<DockedFrame> frames = new List<DockedFrame>();
            frames.Add(frame);
            proportion = Clamp(proportion, 0.0f, 1.0f);
            // Runs before the frame joins mDockedFrames, so only the existing frames are scaled
            // down to make room.
            CalculateProportions(frames, proportion, true);

            InsertDockedFrames(index, frames);
        }

        /// <summary>
        /// destIndex is a slot in the list as it stands before the move (0 to Count), matching the
        /// slot numbering used while dragging.
        /// </summary>
        public void ReorderDockedFrame(DockedFrame frame, int destIndex)
        {
            ThrowHelper.CheckArgumentNull(frame, "frame");
            if (destIndex < 0 || destIndex > mDockedFrames.Count)
                throw new ArgumentOutOfRangeException("destIndex");

            int sourceIndex = mDockedFrames.IndexOf(frame);
            if (sourceIndex == -1)
                throw new ArgumentException("The reordering frame isn't in this pane.", "frame");

            // Removing the frame first shifts later slots up by one: moving A in [A,B,C] to slot 2
            // becomes index 1 after removal, giving [B,A,C].
            if (sourceIndex < destIndex)
                destIndex--;

            mDockedFrames.Remove(frame);
            mDockedFrames.Insert(destIndex, frame);
            // Proportions travel with the frames, so only positions change; IDs are then
            // renumbered to the new order.
            DoLayout();
            UpdateFrameIDs();
        }

        public void RemoveDockedFrame(DockedFrame frame)
        {
            ThrowHelper.CheckArgumentNull(frame, "Docked frame");
            List<DockedFrame> frames = new List<DockedFrame>();
            frames.Add(frame);
            RemoveDockedFrames(frames);
        }

        public void RemoveDockedFrameAt(int index)
        {
            // The index must address a visible frame; hidden frames cannot be removed by index.
            ThrowHelper.CheckArgumentOutOfRange(mDockedFrames, index, "Docked frame index");
            DockedFrame frame = mDockedFrames[index];
            RemoveDockedFrame(frame);
        }

        /// <summary>
        /// Shared tail of every insertion. Callers must already have map entries for the new
        /// frames, because DoLayout looks one up for each visible frame.
        /// </summary>
        private void InsertDockedFrames(int index, List<DockedFrame> frames)
        {
            // Decided before InsertRange, since afterwards the list is never empty.
            FrameListChangeType listChangeType = (mDockedFrames.Count == 0) ? FrameListChangeType.FirstFrameAdded : FrameListChangeType.FrameAdded;

            mDockedFrames.InsertRange(index, frames);
            this.SuspendLayout();

            foreach (DockedFrame frame in frames)
            {
                frame.BeginDrag += new EventHandler(DockedFrameBeginDrag);
                frame.Dragging += new EventHandler<BorderChangingEventArgs>(DockedFrameBorderChanging);
                frame.EndDrag += new EventHandler(DockedFrameEndDrag);
                frame.WidthLimitsChanged += new EventHandler(FrameWidthLimitsChanged);
                frame.CurrentDockState = this.CurrentDockState;
                // A docked frame is its own top-level container; for a floating frame,
                // ProcessFrameDocking reads TopLevelContainer as its float form.
                frame.TopLevelContainer = frame;
                frame.ChangeHeightInPaletteCompactExpand = false;
                frame.SetMonitorSide(mCurrentMonitorSide);
            }

            // Width limits are recomputed once the frames are in the list, so the first frame's
            // width can size a previously empty pane.
            AdjustWidth(listChangeType);

            this.Controls.AddRange(frames.ToArray());
            // Adds one splitter per new frame, minus one when the pane was empty: three frames
            // into an empty pane need two, while one frame added to two existing ones needs one
            // more.
            if (mDockedFrames.Count > 1)
            {
                int count = frames.Count;
                if (count == mDockedFrames.Count)
                {
                    count--;
                }
                while (count-- > 0)
                {
                    SplitterControl splitter = CreateSplitter();
                    mSplitters.Add(splitter);
                    this.Controls.Add(splitter);
                }
            }

            DoLayout();
            this.ResumeLayout();

            // IDs become list positions, so GetIndex and the drag slots agree with the on-screen
            // order.
            UpdateFrameIDs();
        }

        /// <summary>
        /// Null entries and frames that are not visible are skipped, but any of them found in the
        /// hidden list is still dropped from it. The handlers attached in InsertDockedFrames are
        /// detached, so a removed frame no longer drives this pane.
        /// </summary>
        public void RemoveDockedFrames(IEnumerable<DockedFrame> frames)
        {
            ThrowHelper.CheckArgumentNull(frames, "frames");

            List<DockedFrame> removedFrames = new List<DockedFrame>();
            this.SuspendLayout();

            foreach (DockedFrame frame in frames)
            {
                if (frame != null)
                {
                    if (mDockedFrames.Contains(frame))
                    {
                        removedFrames.Add(frame);
                        mDockedFrames.Remove(frame);
                        this.Controls.Remove(frame);

                        frame.EndDrag -= new EventHandler(DockedFrameEndDrag);
                        frame.Dragging -= new EventHandler<BorderChangingEventArgs>(DockedFrameBorderChanging);
                        frame.BeginDrag -= new EventHandler(DockedFrameBeginDrag);
                        frame.WidthLimitsChanged -= new EventHandler(FrameWidthLimitsChanged);

                        mFrameProportionMap.Remove(frame);
                    }

                    if (mHiddenFrames.Contains(frame))
                    {
                        mHiddenFrames.Remove(frame);
                    }
                }
            }

            // No visible frame was removed, but the hidden list may have changed, so IDs are still
            // renumbered.
            if (removedFrames.Count == 0)
            {
                this.ResumeLayout();
                UpdateFrameIDs();
                return;
            }

            // Runs after the frames have left the list, so the remaining frames are divided by one
            // minus the removed share: removing a 0.2 frame turns two 0.4 frames into 0.5 each.
            CalculateProportions(removedFrames, false);

            FrameListChangeType listChangeType = (mDockedFrames.Count == 0) ? FrameListChangeType.LastFrameRemoved : FrameListChangeType.FrameRemoved;

            AdjustWidth(listChangeType);

            // Splitters are taken from the front, and DoLayout repositions the rest. When no
            // frames remain, one fewer splitter is removed than frames, since n frames had only n
            // - 1 splitters.
            int count = removedFrames.Count;
            if (mDockedFrames.Count == 0)
            {
                count--;
            }
            for (int i = 0; i < count; i++)
            {
                SplitterControl splitter = mSplitters[0];
                splitter.EndMove -= new EventHandler(SplitterEndMove);
                splitter.SplitterMoving -= new EventHandler<SplitterMovingEventArgs>(SplitterMoving);
                mSplitters.Remove(splitter);

                this.Controls.Remove(splitter);
            }

            DoLayout();
            this.ResumeLayout();

            UpdateFrameIDs();
        }

        /// <summary>
        /// Undoes one level of hiding per call. A collapsed pane gets back its remembered width
        /// with its frames; only an already expanded pane appends the frames parked in the hidden
        /// list.
        /// </summary>
        public void ShowFrames()
        {
            if (Hidden)
            {
                Hidden = false;
                SetActualWidth(WidthChangeReason.ShowPalettes, mHiddenWidth);
            }
            else if (mHiddenFrames.Count > 0)
            {
                List<DockedFrame> frames = new List<DockedFrame>();
                // The hidden list is cleared before the insert so these frames no longer count as
                // hidden; the copy keeps them for the insert.
                frames.AddRange(mHiddenFrames);
                mHiddenFrames.Clear();

                // backup proportion.
                foreach (DockedFrame frame in frames)
                {
                    if (mFrameProportionMap.ContainsKey(frame))
                    {
                        mFrameProportionMap[frame] = frame.Proportion;
                    }
                    else
                    {
                        mFrameProportionMap.Add(frame, frame.Proportion);
                    }
                    frame.Hidden = false;
                }

                foreach (DockedFrame frame in mDockedFrames)
                {
                    mFrameProportionMap[frame] = frame.Proportion;
                }

                // Appended at the end, so restored frames land below the visible ones whatever
                // their earlier positions.
                InsertDockedFrames(mDockedFrames.Count, frames);
            }
        }

        /// <summary>
        /// Collapses the pane to kDefaultMiniWidth without removing any frame; the current width is
        /// saved first so ShowFrames can restore it.
        /// </summary>
        public void HideFrames()
        {
            if (!Hidden)
            {
                mHiddenWidth = this.Width;
                // Called while mHidden is still false so the control really shrinks, and
                // HidePalettes skips the min/max clamp; setting Hidden afterwards makes
                // ActualWidth report the saved width.
                SetActualWidth(WidthChangeReason.HidePalettes, kDefaultMiniWidth);
                Hidden = true;
            }
        }

        /// <summary>
        /// The parameter is the hidden state, not visibility, and only the visible frames are
        /// flagged.
        /// </summary>
        private void SetFramesVisible(bool hidden)
        {
            foreach (DockedFrame frame in mDockedFrames)
            {
                frame.Hidden = hidden;
            }
        }

        #endregion

        #region UI Events

        /// <summary>
        /// When Tab is pressed on the last tab stop inside the pane, the pane selects onward from
        /// itself without wrapping and reports the key as handled; any other key goes to the base
        /// handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            //1. Tab key 在本fromwork已被拦截，转交给子项处理
            //2. 如果最后一个子项为当前项，且按下Tab键的话，则选择Pane中的下一个子项
            if (keyData == Keys.Tab && IsLastSelectableControlFocused())
            {
                this.SelectNextControl(this, true, true, true, false);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// The base layout runs first. The frame layout is skipped while the pane is collapsing,
        /// when the pane has no form, and when its form is minimized.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            if (mIgnoreLayout)
            {
                return;
            }

            Form form = this.FindForm();
            if (form != null && form.WindowState != FormWindowState.Minimized)
            {
                DoLayout();
            }
        }

        /// <summary>
        /// The default maximum width is the width of the screen showing the pane, and it replaces
        /// any earlier value.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            InitializeMaximumWidth();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks every descendant in tab order from the pane and keeps the last one that can be
        /// selected and is a tab stop. The answer is true only if that control has focus.
        /// </summary>
        private bool IsLastSelectableControlFocused()
        {
            if (!this.ContainsFocus)
                return false;

            Control lastSelectableControl = null;
            for (Control control = this; control != null; control = GetNextControl(control, true))
            {
                if (control.CanSelect && control.TabStop)
                {
                    lastSelectableControl = control;
                }
            }

            return lastSelectableControl != null && lastSelectableControl.Focused;
        }

        private void InitializeMaximumWidth()
        {
            Screen screen = Screen.FromControl(this);
            mMaximumWidth = screen.Bounds.Width;
        }

        /// <summary>
        /// Only WindowRight maps to the right side; every other dock state, including undocked,
        /// maps to the left.
        /// </summary>
        private GraphicsHelper.MonitorSide GetMonitorSide(DockState dockState)
        {
            GraphicsHelper.MonitorSide side = GraphicsHelper.MonitorSide.Left;
            if (dockState == DockState.WindowRight)
            {
                side = GraphicsHelper.MonitorSide.Right;
            }
            return side;
        }

        /// <summary>
        /// Returns a new list in ascending ID order; the input enumerable is read once.
        /// </summary>
        private List<DockedFrame> SortDockedFrames(IEnumerable<DockedFrame> frames)
        {
            // Check the nullity of frames and uses a list to cache the checked frames,
            // so if the IEnumerator has been changed while iterating, we can still go on.
            List<DockedFrame> frameList = CheckFrameIDs(frames);

            // According to the frame IDs to sort.
            frameList.Sort(new DockedFrameComparer());

            return frameList;
        }

        /// <summary>
        /// Pairwise check against the frames seen so far; a repeated ID throws ArgumentException.
        /// </summary>
        private List<DockedFrame> CheckFrameIDs(IEnumerable<DockedFrame> frames)
        {
            // Check the duplication of frame IDs.
            
            List<DockedFrame> checkedFrames = new List<DockedFrame>();
            foreach (DockedFrame frame in frames)
            {
                foreach (DockedFrame frame2 in checkedFrames)
                {
                    if (frame.ID == frame2.ID)
                    {
                        throw new ArgumentException("The frame that has the same ID has already been added.");
                    }
                }
                checkedFrames.Add(frame);
            }
            return checkedFrames;
        }

        private int GetIndex(DockedFrame frame)
        {
            // Count is kept when no visible frame has a larger ID, so the frame is appended.
            int index = mDockedFrames.Count;
            for (int i = 0; i < mDockedFrames.Count; i++)
            {
                if (mDockedFrames[i].ID > frame.ID)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// Visible frames get IDs 0 to n - 1 in list order, and hidden frames continue from n: two
        /// visible frames and one hidden frame become 0, 1 and 2.
        /// </summary>
        private void UpdateFrameIDs()
        {
            int j;
            for (j = 0; j < mDockedFrames.Count; j++)
            {
                mDockedFrames[j].ID = j;
            }
            int j2 = mDockedFrames.Count;
            for (int i = 0; i < mHiddenFrames.Count; i++)
            {
                mHiddenFrames[i].ID = i + j2;
            }
        }

        /// <summary>
        /// Math.Max is applied last, so if min exceeds max the result is min; the float overload
        /// below follows the same rule.
        /// </summary>
        private int Clamp(int value, int min, int max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        private float Clamp(float value, float min, float max)
        {
            return Math.Max(min, Math.Min(value, max));
        }

        /// <summary>
        /// Removal form: the changed share is the sum of the given frames' current Proportion
        /// values.
        /// </summary>
        private void CalculateProportions(IList<DockedFrame> changedFrames, bool added)
        {
            float totalChangedProportion = 0.0f;
            foreach (DockedFrame frame in changedFrames)
            {
                totalChangedProportion += frame.Proportion;
            }
            CalculateProportions(changedFrames, totalChangedProportion, added);
        }

        /// <summary>
        /// Keeps visible plus hidden Proportions as one whole. On add, the new frames are scaled by
        /// the given share and every other frame by the remainder; on removal, the survivors are
        /// divided by one minus the removed share. The map then gets each visible frame's
        /// Proportion over the visible total, which DoLayout turns into pixels.
        /// </summary>
        private void CalculateProportions(IList<DockedFrame> changedFrames, float changedProportion, bool added)
        {
            // A share outside 0..1 leaves every proportion and the map untouched.
            if (changedProportion < 0.0f || changedProportion > 1.0f)
            {
                return;
            }

            float totalChangedProportion = changedProportion;

            // Two new frames with Proportion 1 under a share of 0.4 become 0.4 each, so the total
            // they take is 0.8.
            if (added)
            {
                totalChangedProportion = 0.0f;
                foreach (DockedFrame frame in changedFrames)
                {
                    frame.Proportion *= changedProportion;
                    totalChangedProportion += frame.Proportion;
                }
            }

            // Only visible frames add to totalProportion, so the map is normalised over what is on
            // screen.
            float totalProportion = 0.0f;
            foreach (DockedFrame frame in mDockedFrames)
            {
                if (added)
                {
                    frame.Proportion *= (1.0f - totalChangedProportion);
                }
                else
                {
                    frame.Proportion /= (1.0f - totalChangedProportion);
                }
                totalProportion += frame.Proportion;
            }
            // Hidden frames are rescaled the same way but left out of the map, since they are not
            // laid out.
            foreach (DockedFrame frame in mHiddenFrames)
            {
                if (added)
                {
                    frame.Proportion *= (1.0f - totalChangedProportion);
                }
                else
                {
                    frame.Proportion /= (1.0f - totalChangedProportion);
                }
            }

            if (added)
            {
                foreach (DockedFrame frame in changedFrames)
                {
                    // The new frames are not in mDockedFrames yet, so their map entries are
                    // written here from their share of the combined total.
                    float proportion = frame.Proportion / (totalChangedProportion + totalProportion);
                    if (mFrameProportionMap.ContainsKey(frame))
                    {
                        mFrameProportionMap[frame] = proportion;
                    }
                    else
                    {
                        mFrameProportionMap.Add(frame, proportion);
                    }
                }
            }
            foreach (DockedFrame frame in mDockedFrames)
            {
                float proportion;
                if (added)
                {
                    proportion = frame.Proportion / (totalChangedProportion + totalProportion);
                }
                else
                {
                    // On removal the divisor is the survivors' own sum, so their entries add up to
                    // 1.
                    proportion = frame.Proportion / totalProportion;
                }
                mFrameProportionMap[frame] = proportion;
            }
        }

        /// <summary>
        /// Turns map fractions into pixel heights and settles what rounding and clamping leave
        /// over. It then places frames and splitters from top to bottom and writes the heights
        /// actually applied back into the map and into the frames' Proportion.
        /// </summary>
        private void DoLayout()
        {
            // A left-docked pane keeps its margin on the left; otherwise frames start at 0 and the
            // margin ends up on the right, because ContentWidth already leaves it out.
            int x = CurrentDockState == DockState.WindowLeft ? kHorizontalMargin : 0;
            Point location = new Point(x, kTopMargin);
            Size size = Size.Empty;

            this.SuspendLayout();

            int[] heights = new int[mDockedFrames.Count];
            int actualHeightSum = 0;
            for (int i = 0; i < mDockedFrames.Count; i++)
            {
                DockedFrame frame = mDockedFrames[i];
                // Math.Round rounds halves to even: with ContentHeight 301 and two 0.5 frames,
                // each gets 150, leaving one pixel to hand out below.
                int expectHeight = (int)Math.Round(ContentHeight * mFrameProportionMap[frame]);
                expectHeight = Clamp(expectHeight, frame.MinimumHeight, frame.MaximumHeight);

                heights[i] = expectHeight;
                actualHeightSum += expectHeight;
            }

            // Positive means the frames ask for more than fits; negative means less.
            int heightChange = actualHeightSum - ContentHeight;

            if (heightChange != 0)
            {
                // Leftover is settled from the bottom frame upward, each frame taking only what
                // its limits allow; in the 301 example the last frame grows to 151 if its maximum
                // permits. Whatever no frame can absorb is left as it is.
                for (int i = mDockedFrames.Count - 1; i >= 0; i--)
                {
                    int change = GetActualFrameHeightChange(mDockedFrames[i], heights[i], heightChange);
                    heights[i] -= change;
                    heightChange -= change;

                    if (Math.Abs(heightChange) <= 0)
                    {
                        break;
                    }
                }
            }

            // Share of the whole held by hidden frames; visible Proportions are scaled into the
            // remaining part so ShowFrames can merge both sets directly.
            float hiddenFrameProportion = 0.0f;
            foreach (DockedFrame frame in mHiddenFrames)
            {
                hiddenFrameProportion += frame.Proportion;
            }

            for (int i = 0; i < mDockedFrames.Count; i++)
            {
                DockedFrame frame = mDockedFrames[i];
                frame.Location = location;
                size = new Size(ContentWidth, heights[i]);
                frame.SetFullSize(size); // This will cause the layout event of DockPane.

                // The last frame has no splitter below it.
                if (i + 1 < mDockedFrames.Count)
                {
                    SplitterControl splitter = mSplitters[i];
                    splitter.Location = new Point(x, frame.Bottom);
                    splitter.Size = new Size(ContentWidth, kFrameSpace);
                }
                // Recorded from the height the frame actually took, so any clamp by its limits
                // carries into the next layout.
                float proportion = (float)frame.Height / (float)ContentHeight;
                mFrameProportionMap[frame] = proportion;
                // A frame filling half the content while hidden frames hold 0.2 gets Proportion
                // 0.4.
                frame.Proportion = (proportion + 0) * (1.0f - hiddenFrameProportion);

                location.Y = frame.Bottom + kFrameSpace;
            }

            this.ResumeLayout();
            // Splitter limits depend on the final heights, so they are refreshed last.
            UpdateSplitterOffsetLimits();
        }

        /// <summary>
        /// Returns how much of the leftover this frame can take, keeping the sign. Shrinking stops
        /// at MinimumHeight: height 120, minimum 100 and excess 30 give 20. Growing stops at
        /// MaximumHeight: height 150, maximum 151 and shortfall -5 give -1.
        /// </summary>
        private int GetActualFrameHeightChange(DockedFrame frame, int currentFrameHeight, int expectedHeightChange)
        {
            int validHeightChange = 0;
            int limitedFrameHeightChange = 0;
            if (expectedHeightChange > 0)
            {
                limitedFrameHeightChange = currentFrameHeight - frame.MinimumHeight;
                validHeightChange = Math.Min(expectedHeightChange, limitedFrameHeightChange);
            }
            else
            {
                limitedFrameHeightChange = currentFrameHeight - frame.MaximumHeight;
                validHeightChange = Math.Max(expectedHeightChange, limitedFrameHeightChange);
            }
            return validHeightChange;
        }

        private void UpdateMinimumWidth()
        {
            mMinimumWidth = kDefaultMiniWidth;
            foreach (DockedFrame frame in mDockedFrames)
            {
                mMinimumWidth = Math.Max(mMinimumWidth, frame.MinimumWidth + kHorizontalMargin);
            }
        }

        /// <summary>
        /// Starts again from the screen width and takes the narrowest frame maximum plus the
        /// margin, so a width set through MaximumWidth is replaced.
        /// </summary>
        private void UpdateMaximumWidth()
        {
            InitializeMaximumWidth();

            foreach (DockedFrame frame in mDockedFrames)
            {
                mMaximumWidth = Math.Min(mMaximumWidth, frame.MaximumWidth + kHorizontalMargin);
            }
        }

        /// <summary>
        /// For splitter i, frames 0..i lie above it and the rest below. Moving it up needs shrink
        /// room above and grow room below, so the limit is the smaller of the two sums; moving down
        /// is the mirror. For example, 30 pixels of shrink room above and 50 of grow room below
        /// allow an upward move of 30.
        /// </summary>
        private void UpdateSplitterOffsetLimits()
        {
            int[] frameSubHeightAry = new int[mDockedFrames.Count];
            int[] frameExtHeightAry = new int[mDockedFrames.Count];
            for (int i = 0; i < mDockedFrames.Count; i++)
            {
                DockedFrame frame = mDockedFrames[i];
                frameSubHeightAry[i] = frame.Height - frame.MinimumHeight;
                frameExtHeightAry[i] = frame.MaximumHeight - frame.Height;
            }

            for (int i = 0; i < mSplitters.Count; i++)
            {
                int subSum1 = 0;
                int extSum1 = 0;
                int subSum2 = 0;
                int extSum2 = 0;
                for (int j = i; j >= 0; j--)
                {
                    subSum1 += frameSubHeightAry[j];
                    extSum1 += frameExtHeightAry[j];
                }
                for (int j = i + 1; j < mDockedFrames.Count; j++)
                {
                    extSum2 += frameExtHeightAry[j];
                    subSum2 += frameSubHeightAry[j];
                }

                mSplitters[i].MaximumPreviousOffset = Math.Min(subSum1, extSum2);
                mSplitters[i].MaximumNextOffset = Math.Min(extSum1, subSum2);
            }
        }

        /// <summary>
        /// Takes the width after the drag as the new start width, which also covers width changes
        /// made during the drag.
        /// </summary>
        private void DockedFrameEndDrag(object sender, EventArgs e)
        {
            // Under normal circumstance(not the palette-compact state), this variable
            // shouldn't change in the dragging procedure.
            if (ActualWidth != mStartWidth)
            {
                mStartWidth = ActualWidth;
            }
        }

        private void DockedFrameBeginDrag(object sender, EventArgs e)
        {
            // Used for the panel-expand animation in file browser.
            mStartWidth = ActualWidth;
        }

        /// <summary>
        /// Only resizes that move a left or right edge change the pane width: the frame's expected
        /// width plus the margin, clamped by SetActualWidth.
        /// </summary>
        private void DockedFrameBorderChanging(object sender, BorderChangingEventArgs e)
        {
            if (e.ChangingType == BorderChangingType.Resizing)
            {
                if ((e.Direction & ResizeDirection.Left) != 0 || (e.Direction & ResizeDirection.Right) != 0)
                {
                    int newWidth = e.ExpectBounds.Width + kHorizontalMargin;
                    SetActualWidth(WidthChangeReason.MouseResizing, newWidth);

                    // Update scroller bar.
                    this.Update();
                }
            }
        }

        /// <summary>
        /// A frame's width limits changed, so the pane's limits and width are recomputed without
        /// any list change.
        /// </summary>
        private void FrameWidthLimitsChanged(object sender, EventArgs e)
        {
            AdjustWidth(FrameListChangeType.FrameWidthLimitsChanged);
        }

        /// <summary>
        /// Rebuilds the width limits from the visible frames and applies a new width. It uses the
        /// first frame's width plus the margin when the pane just gained its first frame,
        /// kDefaultMiniWidth when the last one left, and otherwise the current width clamped to the
        /// new limits.
        /// </summary>
        private void AdjustWidth(FrameListChangeType listChangeType)
        {
            if (listChangeType == FrameListChangeType.None)
            {
                return;
            }

            UpdateMaximumWidth();
            UpdateMinimumWidth();

            // On the docking environment, sometimes the maximum width will be smaller than default width,
            // it's from the items, this will cause wired problems, so here check it and set a valid value
            // for the maximum width, make sure it equal or greater than minimum width.
            if (mMinimumWidth > mMaximumWidth)
            {
                mMaximumWidth = mMinimumWidth;
            }

            int newWidth = ActualWidth;
            WidthChangeReason changeType = WidthChangeReason.SizeLimitsChanged;

            switch (listChangeType)
            {
                case FrameListChangeType.FirstFrameAdded:
                    newWidth = mDockedFrames[0].Width + kHorizontalMargin;
                    changeType = WidthChangeReason.FirstFrameAdded;
                    break;
                case FrameListChangeType.LastFrameRemoved:
                    newWidth = kDefaultMiniWidth;
                    changeType = WidthChangeReason.LastFrameRemoved;
                    break;
            }

            SetActualWidth(changeType, newWidth);

            // Update frames resize capabilities.
            UpdateFramesResizeCaps();
        }

        /// <summary>
        /// Frames may drag only the edge away from the docked side: the right edge when docked left
        /// and the left edge when docked right. No edge is resizable when the width limits are
        /// equal or the pane is docked neither way.
        /// </summary>
        private void UpdateFramesResizeCaps()
        {
            ResizeCapabilities resizeCaps = ResizeCapabilities.None;
            if (mMaximumWidth > mMinimumWidth)
            {
                if (CurrentDockState == DockState.WindowLeft)
                {
                    resizeCaps = ResizeCapabilities.Right;
                }
                else if (CurrentDockState == DockState.WindowRight)
                {
                    resizeCaps = ResizeCapabilities.Left;
                }
            }
            foreach (DockedFrame frame in mDockedFrames)
            {
                frame.SetResizeCapsWhenDocked(resizeCaps);
            }
        }

        #region Splitter

        /// <summary>
        /// Splitters take the pane colour and content width and are wired to this pane's move
        /// handlers, which RemoveDockedFrames detaches again.
        /// </summary>
        private SplitterControl CreateSplitter()
        {
            SplitterControl splitter = new SplitterControl();
            splitter.BackColor = this.BackColor;
            splitter.SplitterDirection = SplitterDirection.Vertical;
            splitter.SplitterMoving += new EventHandler<SplitterMovingEventArgs>(SplitterMoving);
            splitter.EndMove += new EventHandler(SplitterEndMove);
            splitter.Size = new Size(ContentWidth, kFrameSpace);

            return splitter;
        }

        /// <summary>
        /// A positive offset grows the frames above the splitter and shrinks those below; a
        /// negative one does the reverse. Each side is walked outward from the splitter, and each
        /// frame takes what its limits allow before the rest passes on.
        /// </summary>
        private void SplitterMoving(object sender, SplitterMovingEventArgs e)
        {
            SplitterControl splitter = (SplitterControl)sender;
            int offset = e.Offset;
            int index = mSplitters.IndexOf(splitter);

            #region Try allocate spaces

            Dictionary<DockedFrame, int> frameHeightMap = new Dictionary<DockedFrame, int>();
            int actualOffset = offset;
            float hiddenFrameProportion = 0.0f;
            foreach (DockedFrame frame in mHiddenFrames)
            {
                hiddenFrameProportion += frame.Proportion;
            }

            // With offset +20 and the frame just above at height 100 with maximum 110, that frame
            // becomes 110 and the remaining 10 goes to the next frame up.
            for (int i = index; i >= 0; i--)
            {
                DockedFrame frame = mDockedFrames[i];
                int height = frame.Height + actualOffset;
                int actualHeight = Math.Min(Math.Max(height, frame.MinimumHeight), frame.MaximumHeight);

                if (actualHeight != frame.Height)
                {
                    frameHeightMap.Add(frame, actualHeight);
                }

                actualOffset -= (actualHeight - frame.Height);
                if (actualOffset == 0)
                {
                    break;
                }
            }

            // The lower side starts again from the full offset, separately from what the upper
            // side absorbed.
            actualOffset = offset;

            for (int i = index + 1; i < mDockedFrames.Count; i++)
            {
                DockedFrame frame = mDockedFrames[i];
                int height = frame.Height - actualOffset;
                int actualHeight = Math.Min(Math.Max(height, frame.MinimumHeight), frame.MaximumHeight);

                if (actualHeight != frame.Height)
                {
                    frameHeightMap.Add(frame, actualHeight);
                }

                actualOffset -= (frame.Height - actualHeight);
                if (actualOffset == 0)
                {
                    break;
                }
            }

            #endregion

            #region Do layout

            // Re-stacks every frame from the top with the new heights; widths stay as they are.
            int x = CurrentDockState == DockState.WindowLeft ? kHorizontalMargin : 0;
            Point location = new Point(x, kTopMargin);

            this.SuspendLayout();

            for (int i = 0; i < mDockedFrames.Count; i++)
            {
                DockedFrame frame = mDockedFrames[i];
                frame.Location = location;
                if (frameHeightMap.ContainsKey(frame))
                {
                    frame.SetFullSize(new Size(frame.Width, frameHeightMap[frame]));
                }
                // Map and Proportion are refreshed as in DoLayout, so a later layout keeps the
                // dragged heights.
                float proportion = (float)frame.Height / (float)ContentHeight;
                mFrameProportionMap[frame] = proportion;
                frame.Proportion = (proportion + 0) * (1.0f - hiddenFrameProportion);

                // Splitter i - 1 sits directly above frame i.
                if (i > 0)
                {
                    SplitterControl previousSplitter = mSplitters[i - 1];
                    previousSplitter.Location = new Point(x, frame.Top - previousSplitter.Height);
                }

                location.Y = frame.Bottom + kFrameSpace;
            }

            this.ResumeLayout();

            // Repaints right away so the frames follow the mouse.
            this.Update();
            #endregion
        }

        /// <summary>
        /// Limits are recomputed only when the drag ends, from the heights it left behind.
        /// </summary>
        private void SplitterEndMove(object sender, EventArgs e)
        {
            UpdateSplitterOffsetLimits();
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Width given to every frame; based on ActualWidth, so it stays the expanded width while
        /// the pane is collapsed.
        /// </summary>
        private int ContentWidth
        {
            get
            {
                return ActualWidth - kHorizontalMargin;
            }
        }

        /// <summary>
        /// Height left for frames after both margins and one gap per splitter: a 400-pixel pane
        /// with three frames leaves 400 - 3 - 3 - 10 = 384.
        /// </summary>
        private int ContentHeight
        {
            get
            {
                int height = this.Height - kTopMargin - kBottomMargin;
                if (mDockedFrames.Count > 0) // P.S: if mDockedFrames.Count == 0, the splitter count will be zero.
                {
                    height -= (mDockedFrames.Count - 1) * kFrameSpace;
                }
                return height;
            }
        }

        /// <summary>
        /// While collapsed this reports the remembered width instead of the one-pixel control
        /// width, so limit checks and frame sizes keep using the expanded width.
        /// </summary>
        private int ActualWidth
        {
            get
            {
                return mHidden ? mHiddenWidth : this.Width;
            }
        }

        /// <summary>
        /// Clamps the new width to the limits unless hiding. While collapsed it only updates the
        /// width to restore, with no events. Otherwise WidthChanging fires before and WidthChanged
        /// after the change, both carrying the difference, such as +100 from 204 to 304; an
        /// unchanged width fires neither.
        /// </summary>
        private void SetActualWidth(WidthChangeReason changeType, int newWidth)
        {
            if (changeType == WidthChangeReason.HidePalettes)
            {
                // reset the layout event handler to avoid bugs.
                mIgnoreLayout = true;
            }
            else
            {
                // If the minimum exceeds the maximum, the minimum wins.
                newWidth = Clamp(newWidth, mMinimumWidth, mMaximumWidth);
            }

            if (mHidden)
            {
                mHiddenWidth = newWidth;
            }
            else if (this.Width != newWidth)
            {
                WidthChangeEventArgs e = new WidthChangeEventArgs(changeType, newWidth - this.Width);

                OnWidthChanging(e);
                this.Width = newWidth;
                OnWidthChanged(e);
            }

            // Layout is re-enabled on every path, so the ignore flag never outlives this call.
            mIgnoreLayout = false;
        }

        #endregion

        #region Events

        /// <summary>
        /// Keys into the control's shared Events list, where the handlers for the two width events
        /// are stored.
        /// </summary>
        private static readonly object msWidthChangedEventObject = new object();
        private static readonly object msWidthChangingEventObject = new object();

        public event EventHandler<WidthChangeEventArgs> WidthChanging
        {
            add
            {
                Events.AddHandler(msWidthChangingEventObject, value);
            }
            remove
            {
                Events.RemoveHandler(msWidthChangingEventObject, value);
            }
        }

        public event EventHandler<WidthChangeEventArgs> WidthChanged
        {
            add
            {
                Events.AddHandler(msWidthChangedEventObject, value);
            }
            remove
            {
                Events.RemoveHandler(msWidthChangedEventObject, value);
            }
        }

        /// <summary>
        /// Raised before Width changes, so handlers still see the old width.
        /// </summary>
        protected virtual void OnWidthChanging(WidthChangeEventArgs e)
        {
            EventHandler<WidthChangeEventArgs> handler = (EventHandler<WidthChangeEventArgs>)Events[msWidthChangingEventObject];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnWidthChanged(WidthChangeEventArgs e)
        {
            EventHandler<WidthChangeEventArgs> handler = (EventHandler<WidthChangeEventArgs>)Events[msWidthChangedEventObject];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Others

        /// <summary>
        /// Applies the resources stored for this type to the pane.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new
                System.ComponentModel.ComponentResourceManager(typeof(DockPane));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Orders frames by ascending ID.
        /// </summary>
        private class DockedFrameComparer : Comparer<DockedFrame>
        {
            public override int Compare(DockedFrame x, DockedFrame y)
            {
                return x.ID - y.ID;
            }
        }

        /// <summary>
        /// Kinds of change passed to AdjustWidth; FirstFrameAdded and LastFrameRemoved also choose
        /// a specific width there.
        /// </summary>
        private enum FrameListChangeType
        {
            None,
            FirstFrameAdded,
            FrameAdded,
            FrameRemoved,
            LastFrameRemoved,
            FrameWidthLimitsChanged
        }

        #endregion

        #region IDockProvider Members

        /// <summary>
        /// Whole client area in screen coordinates.
        /// </summary>
        public System.Drawing.Rectangle DockableBounds
        {
            get { return this.RectangleToScreen(ClientRectangle); }
        }

        public bool DockInDraggingFinished
        {
            get { return false; }
        }

        public bool DockEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Collapsed state; setting it also flags every visible frame, while frames in the hidden
        /// list are untouched.
        /// </summary>
        public bool Hidden
        {
            get
            {
                return mHidden;
            }
            private set
            {
                mHidden = value;
                SetFramesVisible(mHidden);
            }
        }

        /// <summary>
        /// Rebuilds the drop slots for the current drag: a single edge strip when the pane is empty
        /// or collapsed, otherwise one slot before each visible frame plus one after the last.
        /// </summary>
        public void UpdateDockArea(IDragSource dragSource)
        {
            mDockAreas.Clear();

            if (mDockedFrames.Count == 0 || Hidden)
            {
                AddVerticalDockArea();
            }
            else
            {
                BuildDockAreas();
            }
        }

        /// <summary>
        /// Slot 0 is a strip DockAreaWidth wide over the pane's full height, against the right edge
        /// when docked right and the left edge otherwise.
        /// </summary>
        private void AddVerticalDockArea()
        {
            DockArea area = new DockArea();
            Rectangle clientRect = Rectangle.Empty;
            int left = 0;
            if (CurrentDockState == DockState.WindowRight)
            {
                left = this.Width - DockParameters.DockAreaWidth;
            }
            clientRect = this.RectangleToScreen(new Rectangle(left, 0, DockParameters.DockAreaWidth, this.Height));
            area.AddArea(clientRect);
            mDockAreas.Add(area);
        }

        /// <summary>
        /// Slot i joins two rectangles. One is a full-width band DockAreaHeight tall around the top
        /// of frame i, at the pane top for the first frame. The other is a strip along the docked
        /// edge from where the previous slot's strip ended down to near the middle of frame i.
        /// </summary>
        private void BuildDockAreas()
        {
            int areaTop = -DockParameters.DockAreaVerticalSpace;
            int areaLeft = 0;
            int areaHeight = 0;
            int dockAreaLeft = 0;
            
            if (CurrentDockState == DockState.WindowRight)
            {
                dockAreaLeft = this.Width - DockParameters.DockAreaWidth;
            }

            for (int i = 0; i < mDockedFrames.Count; i++)
            {
                DockArea area = new DockArea();

                int top = 0;
                // A y coordinate rather than a size: the middle of the frame less half of
                // DockAreaVerticalSpace, used as the boundary between this slot's edge strip and
                // the next one.
                int height = mDockedFrames[i].Bottom - DockParameters.DockAreaVerticalSpace - (mDockedFrames[i].Height - DockParameters.DockAreaVerticalSpace) / 2;

                if (i > 0)
                {
                    // Centres the band on the gap above frame i.
                    top = mDockedFrames[i].Top - (DockParameters.DockAreaHeight + kFrameSpace) / 2;
                }

                Rectangle clientRect1 = new Rectangle(areaLeft, top, this.Width, DockParameters.DockAreaHeight);
                // Runs from DockAreaVerticalSpace below the previous boundary (from 0 for the
                // first slot) to DockAreaVerticalSpace below this slot's boundary.
                Rectangle clientRect2 = new Rectangle(dockAreaLeft, areaTop + DockParameters.DockAreaVerticalSpace, DockParameters.DockAreaWidth, height - areaTop);

                area.AddArea(this.RectangleToScreen(clientRect1));
                area.AddArea(this.RectangleToScreen(clientRect2));

                areaTop = height;

                mDockAreas.Add(area);
            }

            // Trailing slot: the rest of the edge strip plus a band along the pane bottom.
            DockArea lastArea = new DockArea();
            Rectangle lastClientRect1 = new Rectangle(dockAreaLeft, areaTop + DockParameters.DockAreaVerticalSpace, DockParameters.DockAreaWidth, this.Bottom - areaTop - DockParameters.DockAreaVerticalSpace);
            Rectangle lastClientRect2 = new Rectangle(areaLeft, this.Height - DockParameters.DockAreaHeight, this.Width, DockParameters.DockAreaHeight);

            lastArea.AddArea(this.RectangleToScreen(lastClientRect1));
            lastArea.AddArea(this.RectangleToScreen(lastClientRect2));

            mDockAreas.Add(lastArea);
        }

        /// <summary>
        /// Returns the first slot containing the screen point, or -1; where rectangles overlap, the
        /// earlier slot wins.
        /// </summary>
        private int HitTestDockArea(Point point)
        {
            int index = -1;
            for(int i = 0; i < mDockAreas.Count; i++)
            {
                if (mDockAreas[i].Contains(point))
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        public void ShowDockIndicator(IDockPanel dockPanel, IDragSource dragSource, DragSourceState newState)
        {
        }

        /// <summary>
        /// Decides what a move would do without changing anything; a resize, or a move that matches
        /// no rule, returns the state built from the source's current values.
        /// </summary>
        public DragSourceState CheckDragSourceState(IDockPanel dockPanel, IDragSource dragSource, BorderChangingType borderChangeType, Rectangle expectedBounds)
        {
            DragSourceState dragSourceState = new DragSourceState(dragSource.CurrentDockState, dragSource.ID, dragSource.Proportion, expectedBounds, borderChangeType, null);

            if (borderChangeType == BorderChangingType.Moving)
            {
                Point point = Cursor.Position;

                DockPalette dockPalette = dragSource as DockPalette;
                DockedFrame dockedFrame = dragSource as DockedFrame;

                if (dragSource.CurrentDockState == DockState.Undocked)
                {
                    // Only sources with adjustable height may dock here: palettes not for
                    // toolbars, with a height range and not compact, or frames without a fixed
                    // height.
                    if ((dockPalette != null && !dockPalette.ForToolbar && dockPalette.MaximumHeight != dockPalette.MinimumHeight && !dockPalette.InCompactState) ||
                         (dockedFrame != null && !dockedFrame.FixedHeight))
                    {
                        int index = HitTestDockArea(point);
                        if (index != -1)
                        {
                            dragSourceState.AffectedProvider = this;
                            dragSourceState.ChangeType = DragSourceStateChangeType.DockStateChanged;
                            dragSourceState.DockState = CurrentDockState;
                            dragSourceState.ID = index;

                            // The new frame's share is one part more than the frames present: two
                            // visible and one hidden on an expanded pane give 1/4. On a collapsed
                            // pane only the visible frames count.
                            int totalCount = Hidden ? mDockedFrames.Count : mDockedFrames.Count + mHiddenFrames.Count;
                            dragSourceState.Proportion = 1.0f / (totalCount + 1);
                        }
                    }
                }
                else if (dragSource.CurrentDockState == CurrentDockState)
                {
                    if (dockedFrame != null)
                    {
                        // Dragging a docked frame outside the pane floats it. Inside, slots index
                        // and index + 1 lie directly above and below the frame itself, so they
                        // would not move it and are ignored.
                        bool mouseInPane = RectangleToScreen(ClientRectangle).Contains(point);
                        int index = mDockedFrames.IndexOf(dockedFrame);
                        if (!mouseInPane)
                        {
                            dragSourceState.AffectedProvider = this;
                            dragSourceState.ChangeType = DragSourceStateChangeType.DockStateChanged;
                            dragSourceState.DockState = DockState.Undocked;
                        }
                        else
                        {
                            int newIndex = HitTestDockArea(point);
                            if (newIndex != -1 && newIndex != index && newIndex != index + 1)
                            {
                                dragSourceState.AffectedProvider = this;
                                dragSourceState.ChangeType = DragSourceStateChangeType.IDChanged;
                                dragSourceState.ID = newIndex;
                            }
                        }
                    }
                }
            }

            return dragSourceState;
        }

        /// <summary>
        /// Palettes and frames are handled separately; a source that is neither has no effect.
        /// </summary>
        public void ProcessDragSourceStateChange(IDockPanel dockPanel, IDragSource dragSource, DragSourceState newState)
        {
            DockPalette dockPalette = dragSource as DockPalette;
            DockedFrame dockedFrame = dragSource as DockedFrame;

            if (dockPalette != null)
            {
                ProcessPaletteDocking(dockPanel, dockPalette, newState);
            }

            if (dockedFrame != null)
            {
                ProcessFrameDocking(dockPanel, dockedFrame, newState);
            }
        }

        /// <summary>
        /// Docks only a floating palette. The palette is wrapped in a new frame from the dock
        /// panel's factory, the existing frames are parked if the pane is collapsed, and the frame
        /// goes in at the chosen slot. The float form is then closed, and focus returns to its
        /// earlier control if that now belongs to this form.
        /// </summary>
        private void ProcessPaletteDocking(IDockPanel dockPanel, DockPalette palette, DragSourceState newState)
        {
            if (palette.CurrentDockState == DockState.Undocked)
            {
                FloatPaletteForm paletteForm = (FloatPaletteForm)palette.Contents.TopLevelContainer;
                Control oldActiveControl = paletteForm.ActiveControl;
                // do not draw palette form at current location, because it will be redrew at new location.
                paletteForm.ContentPanel = null;

                DockedFrame frame = dockPanel.PaletteContainerExtender.DockedFrameFactory.CreateDockedFrame(newState.DockState);
                frame.AddPalette(palette, 1.0f);

                // this will hide all current dock frames in this provider.
                HideCurrentFrames();

                InsertDockedFrame(newState.ID, frame, newState.Proportion);
                // The palette is alone in its new frame, so it takes ID 0 and the full height.
                palette.ID = 0;
                palette.Proportion = 1.0f;

                // close palette form.
                paletteForm.Close(false);

                Form thisForm = FindForm();
                if (thisForm != null && thisForm.Contains(oldActiveControl))
                {
                    thisForm.ActiveControl = oldActiveControl;
                }
            }
        }

        /// <summary>
        /// A floating frame dropped for this pane's side is docked at the chosen slot. A frame
        /// already here is either floated into a new form at the cursor or moved to a new slot.
        /// </summary>
        private void ProcessFrameDocking(IDockPanel dockPanel, DockedFrame frame, DragSourceState newState)
        {
            if (frame.CurrentDockState == DockState.Undocked && newState.DockState == this.CurrentDockState)
            {
                FloatPaletteForm paletteForm = (FloatPaletteForm)frame.TopLevelContainer;
                Control oldActiveControl = paletteForm.ActiveControl;
                // do not draw palette form at current location, because it will be redrew at new location.
                paletteForm.ContentPanel = null;

                // this will hide all current dock frames in this provider.
                HideCurrentFrames();

                InsertDockedFrame(newState.ID, frame, newState.Proportion);

                // close palette form.
                paletteForm.Close(false);

                Form thisForm = FindForm();
                if (thisForm != null)
                {
                    // With no earlier active control, focus moves forward in tab order from the
                    // frame.
                    if (oldActiveControl == null)
                    {
                        thisForm.SelectNextControl(frame, true, true, true, false);
                    }
                    else
                    {
                        if (thisForm.Contains(oldActiveControl))
                        {
                            thisForm.ActiveControl = oldActiveControl;
                        }
                    }
                }
            }
            else if (frame.CurrentDockState == this.CurrentDockState)
            {
                if (newState.ChangeType == DragSourceStateChangeType.DockStateChanged && newState.DockState == DockState.Undocked)
                {
                    // Focus is remembered only if it was inside the frame, so it can follow the
                    // frame into the new form.
                    Control preFocusingControl = null;

                    Form thisForm = FindForm();
                    if (thisForm != null && thisForm.ActiveControl != null && frame.Contains(thisForm.ActiveControl))
                    {
                        preFocusingControl = thisForm.ActiveControl;
                    }

                    // The form is created before the frame leaves the pane.
                    FloatPaletteForm form = dockPanel.PaletteContainerExtender.FloatPaletteFormFactory.CreatePaletteForm();
                    RemoveDockedFrame(frame);

                    frame.CurrentDockState = newState.DockState;
                    // The dock panel issues a new ID for the undocked state, and the frame takes
                    // the full proportion inside its float form.
                    frame.ID = dockPanel.GenerateDockedFrameID(frame.CurrentDockState);
                    frame.Proportion = 1.0f;
                    // Offsets the form from the cursor by the frame's recorded click offset.
                    form.Location = Cursor.Position - frame.MouseClickOffset;
                    form.ContentPanel = frame;

                    if (form.Contains(preFocusingControl))
                    {
                        form.ActiveControl = preFocusingControl;
                    }

                    form.Open(false);
                }
                else if (newState.ChangeType == DragSourceStateChangeType.IDChanged)
                {
                    // newState.ID is a slot in the current order, as ReorderDockedFrame expects.
                    ReorderDockedFrame(frame, newState.ID);
                }
            }
        }

        /// <summary>
        /// Runs before a drop. On a collapsed pane it clears the collapsed flag without changing
        /// the width or the frames' flags and moves the visible frames to the hidden list. The
        /// empty stack lets the dropped frame become the first one and set the width. On an
        /// expanded pane it does nothing.
        /// </summary>
        private void HideCurrentFrames()
        {
            if (mHidden)
            {
                mHidden = false;

                if (mDockedFrames.Count > 0)
                {
                    List<DockedFrame> frames = new List<DockedFrame>();
                    frames.AddRange(mDockedFrames);
                    ClearDockedFrames();
                    // Added after the clear, because RemoveDockedFrames also removes these frames
                    // from the hidden list.
                    mHiddenFrames.AddRange(frames);
                }
            }
        }

        #endregion
    }

    #endregion
}

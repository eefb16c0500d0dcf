/*
 * A transparent drag handle that moves nothing itself and instead reports drag distances as
 * events. A left-button press records the screen start point and raises BeginMove. Each mouse move
 * measures the displacement along one axis, clamps it to the remaining backward and forward room,
 * and raises SplitterMoving with only the change since the last event. Releasing the button or
 * losing capture folds the total into the room limits and raises EndMove. Direction and limits
 * cannot change during a drag, and the cursor shows resize arrows only while some room remains.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public class SplitterControl : UserControl
    {
        #region Constants

        private static readonly object msSplitterMovingEventObject = new object();
        private static readonly object msSplitterBeginMoveEventObject = new object();
        private static readonly object msSplitterEndMoveEventObject = new object();

        #endregion

        #region Members

        /// <summary>
        /// Replaced with Vertical by the constructor.
        /// </summary>
        private SplitterDirection mSplitterDirection = default(SplitterDirection);
        private bool mIsDragging = false;
        /// <summary>
        /// Pixels the splitter may still move backward (negative offsets) and forward; the setters
        /// keep both at zero or above.
        /// </summary>
        private int mMaxiPreviousOffset = 0;
        private int mMaxiNextOffset = 0;
        /// <summary>
        /// Held in screen coordinates, so the start point stays fixed even when SplitterMoving
        /// handlers move this control.
        /// </summary>
        private Point mBaseMousePoint = Point.Empty;
        /// <summary>
        /// Clamped total offset already reported during the current drag; each event carries only
        /// the difference from this value.
        /// </summary>
        private int mOffsetToBase = 0;

        #region Designer Generated Code

        private System.ComponentModel.IContainer components = null;

        #endregion

        #endregion

        public SplitterControl()
        {
            InitializeComponent();
            this.SplitterDirection = SplitterDirection.Vertical;
        }

        #region Access Methods

        public SplitterDirection SplitterDirection
        {
            get
            {
                return mSplitterDirection;
            }
            set
            {
                // Changes are ignored during a drag so the axis and limits stay consistent with
                // mOffsetToBase.
                if (!mIsDragging)
                {
                    mSplitterDirection = value;
                    SetCursor();
                }
            }
        }

        public int MaximumPreviousOffset
        {
            get
            {
                return mMaxiPreviousOffset;
            }
            set
            {
                if (!mIsDragging)
                {
                    // Negative values become 0; the cursor is recomputed because zero room on both
                    // sides shows the default cursor.
                    mMaxiPreviousOffset = Math.Max(0, value);
                    SetCursor();
                }
            }
        }

        public int MaximumNextOffset
        {
            get
            {
                return mMaxiNextOffset;
            }
            set
            {
                if (!mIsDragging)
                {
                    mMaxiNextOffset = Math.Max(0, value);
                    SetCursor();
                }
            }
        }

        #region Events

        public event EventHandler<SplitterMovingEventArgs> SplitterMoving
        {
            add
            {
                this.Events.AddHandler(msSplitterMovingEventObject, value);
            }
            remove
            {
                this.Events.RemoveHandler(msSplitterMovingEventObject, value);
            }
        }


        public event EventHandler BeginMove
        {
            add
            {
                this.Events.AddHandler(msSplitterBeginMoveEventObject, value);
            }
            remove
            {
                this.Events.RemoveHandler(msSplitterBeginMoveEventObject, value);
            }
        }

        public event EventHandler EndMove
        {
            add
            {
                this.Events.AddHandler(msSplitterEndMoveEventObject, value);
            }
            remove
            {
                this.Events.RemoveHandler(msSplitterEndMoveEventObject, value);
            }
        }

        protected virtual void OnSplitterMoving(SplitterMovingEventArgs e)
        {
            EventHandler<SplitterMovingEventArgs> eh = (EventHandler<SplitterMovingEventArgs>)this.Events[msSplitterMovingEventObject];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected virtual void OnBeginMove(EventArgs e)
        {
            EventHandler eh = (EventHandler)this.Events[msSplitterBeginMoveEventObject];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        public virtual void OnEndMove(EventArgs e)
        {
            EventHandler eh = (EventHandler)this.Events[msSplitterEndMoveEventObject];
            if (eh != null)
            {
                eh(this, e);
            }
        }
        #endregion

        #endregion

        #region UI Actions

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // Starts a drag with nothing reported yet.
                mBaseMousePoint = this.PointToScreen(e.Location);
                mOffsetToBase = 0;
                mIsDragging = true;
                OnBeginMove(EventArgs.Empty);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A move without the left button, such as after a release that was not seen, ends the
            // drag without updating the limits or raising EndMove.
            if (e.Button != MouseButtons.Left && mIsDragging)
            {
                mIsDragging = false;
            }
            if (mIsDragging)
            {
                Point newPoint = this.PointToScreen(e.Location);
                Size offsetBuffer = new Size(newPoint.X - mBaseMousePoint.X, newPoint.Y - mBaseMousePoint.Y);

                if (!offsetBuffer.IsEmpty)
                {
                    // Horizontal uses the X displacement and Vertical uses Y; movement only along
                    // the other axis gives 0 and no event.
                    int offset = mSplitterDirection == SplitterDirection.Horizontal ? offsetBuffer.Width : offsetBuffer.Height;
                    if (offset < 0)
                    {
                        // Backward movement is capped by the backward room; with 30 pixels of
                        // room, a 50-pixel drag back gives -30.
                        offset = -1 * Math.Min(Math.Abs(offset), mMaxiPreviousOffset);
                    }
                    else if (offset > 0)
                    {
                        offset = Math.Min(offset, mMaxiNextOffset);
                    }

                    // If 10 was already reported and the clamped offset is now 25, the event
                    // carries 15, so the deltas always add up to the clamped total.
                    int offsetDelta = offset - mOffsetToBase;

                    if (offsetDelta != 0)
                    {
                        mOffsetToBase = offset;
                        OnSplitterMoving(new SplitterMovingEventArgs(offsetDelta));
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                mIsDragging = false;
                mBaseMousePoint = Point.Empty;
                if (mOffsetToBase != 0)
                {
                    // The room shifts by the distance moved; with 30 back and 40 forward, a drag
                    // ending at +25 leaves 55 back and 15 forward.
                    mMaxiPreviousOffset = mMaxiPreviousOffset + mOffsetToBase;
                    mMaxiNextOffset = mMaxiNextOffset - mOffsetToBase;
                }
                mOffsetToBase = 0;
                OnEndMove(EventArgs.Empty);
            }
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            // Losing capture mid-drag ends the drag and shifts the limits by the deltas already
            // sent, which are not undone.
            if (!Capture && mIsDragging)
            {
                mIsDragging = false;
                mMaxiPreviousOffset = mMaxiPreviousOffset + mOffsetToBase;
                mMaxiNextOffset = mMaxiNextOffset - mOffsetToBase;
                mOffsetToBase = 0;
                OnEndMove(EventArgs.Empty);
            }
        }

        #endregion

        #region Methods

        private void SetCursor()
        {
            // With no room in either direction the control cannot move, so the default cursor is
            // shown.
            if (mMaxiNextOffset == 0 && mMaxiPreviousOffset == 0)
            {
                this.Cursor = Cursors.Default;
            }
            else if (mSplitterDirection == SplitterDirection.Horizontal)
            {
                this.Cursor = Cursors.SizeWE;
            }
            else
            {
                this.Cursor = Cursors.SizeNS;
            }
        }

        #endregion


        #region Dispose Code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Generated Code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplitterControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "SplitterControl";
            this.ResumeLayout(false);
        }

        #endregion
        #endregion
    }

    #region External Event Classes

    /// <summary>
    /// Carries one increment of splitter movement in pixels along the splitter's axis, positive
    /// toward the next side and negative toward the previous side.
    /// </summary>
    public class SplitterMovingEventArgs : EventArgs
    {
        private int mOffset;
        public SplitterMovingEventArgs(int offset)
        {
            mOffset = offset;
        }

        public int Offset
        {
            get
            {
                return mOffset;
            }
        }
    }

    #endregion
}

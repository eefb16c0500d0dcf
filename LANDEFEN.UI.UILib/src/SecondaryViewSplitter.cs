/*
 * Provides the vertical bars between frames in the secondary view and the drag logic that resizes
 * them. SecondarySplitter is a Splitter that forwards its IAutoLayoutControl members to a private
 * AutoLayoutControl, so auto-layout panels can position it like any other child. ViewSplitter adds
 * dragging. Mouse down shows a preview bar over the parent, mouse move slides it within the limits
 * from ClampX, and mouse up turns the distance moved into a new width hint for the left frame and
 * lays out App.SecondaryView again. A right click cancels. Layout of App.SecondaryView is
 * suspended from the start of a drag until it ends or is cancelled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{

    /// <summary>
    /// Descriptor registered for the splitter: it is not public and creates no actions.
    /// </summary>
    class ViewSplitterClassDesc : ACustomControlClassDesc
    {
        public ViewSplitterClassDesc()
        {
            Name = "Secondary View Splitter";
            ActionCategoryID = "Category.Actions.Debug";
            ActionID = "Action.CustomControls.SecondaryViewSplitter";
            ActionDescription = "Secondary View Splitter";
            FixedWidth = true;
            FixedHeight = false;
            Dockable = false;
            Floatable = false;
            CreateFloaterAction = false;
            CreateSecondaryViewAction = false;
            Width = 5;
            Public = false;
        }

        public override Control GetCustomControl()
        {
            return new ViewSplitter();
        }

        public override ClassDesc ClassDesc
        {
            get { return msCD; }
        }

        /// <summary>
        /// Shared instance passed to CustomControlsManager.RegisterInstance when InsertFrame
        /// creates a splitter.
        /// </summary>
        public static ViewSplitterClassDesc msCD = new ViewSplitterClassDesc(); 
    }

    /// <summary>
    /// Also used on its own as the drag preview bar that ViewSplitter adds to the parent.
    /// </summary>
    class SecondarySplitter : Splitter, IAutoLayoutControl
    {
        public SecondarySplitter()
        {
            mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, true);
            // Bottom docking is the default here, and ViewSplitter changes it to Left.
            Dock = DockStyle.Bottom;
            BackColor = UIColorManager.GetColor("SplitterBar");
        }

        #region IAutoLayoutControl Members

        public bool ShowControl
        {
            get
            {
                return mAutoLayoutControl.ShowControl;
            }
            set
            {
                mAutoLayoutControl.ShowControl = value;
            }
        }

        public Point LocationHint
        {
            get
            {
                return mAutoLayoutControl.LocationHint;
            }
            set
            {
                mAutoLayoutControl.LocationHint = value;
            }
        }

        public int LocationHintX
        {
            get
            {
                return mAutoLayoutControl.LocationHintX;
            }
            set
            {
                mAutoLayoutControl.LocationHintX = value;
            }
        }

        public int LocationHintY
        {
            get
            {
                return mAutoLayoutControl.LocationHintY;
            }
            set
            {
                mAutoLayoutControl.LocationHintY = value;
            }
        }

        public Size SizeHint
        {
            get
            {
                return mAutoLayoutControl.SizeHint;
            }
            set
            {
                mAutoLayoutControl.SizeHint = value;
            }
        }

        public int SizeHintWidth
        {
            get
            {
                return mAutoLayoutControl.SizeHintWidth;
            }
            set
            {
                mAutoLayoutControl.SizeHintWidth = value;
            }
        }

        public int SizeHintHeight
        {
            get
            {
                return mAutoLayoutControl.SizeHintHeight;
            }
            set
            {
                mAutoLayoutControl.SizeHintHeight = value;
            }
        }

        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }

        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        public int MarginLeft
        {
            get
            {
                return mAutoLayoutControl.MarginLeft;
            }
            set
            {
                mAutoLayoutControl.MarginLeft = value;
            }
        }

        public int MarginRight
        {
            get
            {
                return mAutoLayoutControl.MarginRight;
            }
            set
            {
                mAutoLayoutControl.MarginRight = value;
            }
        }

        public int MarginTop
        {
            get
            {
                return mAutoLayoutControl.MarginTop;
            }
            set
            {
                mAutoLayoutControl.MarginTop = value;
            }
        }

        public int MarginBottom
        {
            get
            {
                return mAutoLayoutControl.MarginBottom;
            }
            set
            {
                mAutoLayoutControl.MarginBottom = value;
            }
        }

        #endregion

        /// <summary>
        /// Holds the auto-layout state: each IAutoLayoutControl member above only reads or writes
        /// through this helper.
        /// </summary>
        private AutoLayoutControl mAutoLayoutControl;
    }

    /// <summary>
    /// Splitter between two ViewFrames. LeftSide and RightSide are assigned by SecondaryView
    /// whenever it sets sizes or initialises splitters.
    /// </summary>
    class ViewSplitter : SecondarySplitter
    {
        public ViewSplitter()
        {
            BackColor = UIColorManager.GetColor("SplitterBar");
            Dock = DockStyle.Left;
        }

        public ViewFrame LeftSide
        {
            get { return mLeftSide; }
            set { mLeftSide = value; }
        }

        public ViewFrame RightSide
        {
            get { return mRightSide; }
            set { mRightSide = value; }
        }

        /// <summary>
        /// Fixed width used for the preview bar here and for splitter width hints and insertion in
        /// SecondaryView.
        /// </summary>
        public static int SplitterWidth
        {
            get { return 5; }
        }

        protected override void OnMouseDown(MouseEventArgs args)
        {
            // Without a LeftSide there are no frames to resize, so no drag starts.
            if(mLeftSide == null)
            {
                // we are in the custom control design area
                return;
            }

            // A right-button press during a drag cancels it: the preview is removed and layout
            // resumes with no width changed. With no drag in progress, the press is ignored.
            if((args.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                if(mSplitterPreview == null)
                {
                    return;
                }

                // abort splitter change
                Parent.Controls.Remove(mSplitterPreview);
                App.SecondaryView.ResumeLayout();
                mSplitterPreview = null;
                return;
            }

            

            // get mouse position relative to parent
            Point screen = PointToScreen( new Point(args.X, args.Y) );
            Point pos = Parent.PointToClient(screen);

            // get top location of stack
            Point sav = App.SecondaryView.Parent.PointToScreen( App.SecondaryView.Location);
            // The preview's top lines up with the top of the secondary view, converted into the
            // parent's coordinates.
            Point stackStart = Parent.PointToClient(sav);

            mSplitterTop = stackStart.Y;
            // Remembered as the drag origin; ClampX and mouse up measure the change in width from
            // this point.
            mSplitterBase = pos.X;

            mSplitterPreview = new SecondarySplitter();
            mSplitterPreview.Size = new Size(SplitterWidth, App.SecondaryView.ClientSize.Height);
            mSplitterPreview.BackColor = UIColorManager.GetColor("LightBorderColor");
            // Stays suspended until mouse up or a right-click cancel resumes it, so adding the
            // preview to the parent does not relayout the panel.
            App.SecondaryView.SuspendLayout();
            Parent.Controls.Add(mSplitterPreview);

            // Brought to the front so the preview draws over the frames.
            mSplitterPreview.BringToFront();

            mSplitterPreview.Location = new Point(mSplitterBase, mSplitterTop);
        }

        protected override void OnMouseUp(MouseEventArgs args)
        {
            if(mSplitterPreview != null)
            {
                 // get mouse position relative to parent
                Point screen = PointToScreen( new Point(args.X, args.Y) );
                Point pos = Parent.PointToClient(screen);

                // Example: a drag that starts at x 400 and ends at 350 gives a delta of 50, so the
                // left frame's width hint drops by 50.
                int x = ClampX(pos.X);
                int delta = mSplitterBase - x;

                mLeftSide.SizeHintWidth -= delta;

                // Removing the preview and resuming layout ends the drag, and PerformLayout then
                // applies the new hint.
                Parent.Controls.Remove(mSplitterPreview);
                App.SecondaryView.ResumeLayout();
                App.SecondaryView.PerformLayout();

                mSplitterPreview = null;
            }
        }

        protected override void OnMouseMove(MouseEventArgs args)
        {
            if(mSplitterPreview != null)
            {
                // get mouse position relative to parent
                Point screen = PointToScreen( new Point(args.X, args.Y) );
                Point pos = Parent.PointToClient(screen);

                // The preview follows the mouse only horizontally, after clamping, and its top
                // stays fixed at mSplitterTop.
                int x = ClampX(pos.X);
            

                mSplitterPreview.Location = new Point(x, mSplitterTop);
            }
        }

        /// <summary>
        /// Keeps either neighbour from going below msMinWidth. Example: base 400 and both hints
        /// 300, mouse at 200: the delta is 200 and the left width would be 100, so it returns 400 -
        /// 300 + 170 = 270, where the left width is exactly 170. With the mouse at 600, the right
        /// width would be 100, so it returns 400 + 300 - 170 = 530.
        /// </summary>
        private int ClampX(int x)
        {
            int delta = mSplitterBase - x;

            int leftWidth = mLeftSide.SizeHintWidth - delta;
            int rightWidth = mRightSide.SizeHintWidth + delta;
            if(leftWidth < msMinWidth)
            {
                // constrain to minimum width
                return mSplitterBase - mLeftSide.SizeHintWidth + msMinWidth; 
            }
            if(rightWidth < msMinWidth)
            {
                // constrain to minimum width
                return mSplitterBase + mRightSide.SizeHintWidth - msMinWidth; 
            }

            return x;
        }

        /// <summary>
        /// Smallest width hint, in pixels, that a drag may leave on either neighbouring frame.
        /// </summary>
        private static int msMinWidth = 170;

        private int mSplitterBase; // position of original splitter along X axis
        private int mSplitterTop; // top edge of dragger

        /// <summary>
        /// Non-null while a drag is in progress; the move and up handlers do nothing without it.
        /// </summary>
        private Control mSplitterPreview;
        private ViewFrame mLeftSide;
        private ViewFrame mRightSide;
    }
}

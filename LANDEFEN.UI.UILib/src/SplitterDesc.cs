/*
 * Places a divider on the shared edge of two neighbouring children in a splittable view and
 * converts its endpoints from the parent's coordinates to the view's client coordinates, once, in
 * the constructor. HitTest stores the mouse position and sets the hit flag when the point lies
 * within half the splitter width of the line. Paint draws the line white when hit and yellow
 * otherwise. MoveSplitter changes the owning child's size hint and relays out the parent. The
 * endpoints are never recomputed, so after a move the line keeps its old position until a new
 * descriptor is built.
 */
using System.Windows.Forms;
using System.Drawing;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    using LANDEFEN.UI.CustomControls;

	/// <summary>
	/// A draggable divider between two neighbouring children of a splittable view, drawn in view
	/// coordinates.
	/// </summary>
	class SplitterDesc
	{
        /// <summary>
        /// Used as both the pen width and the hit band width, so the drawn line and the clickable
        /// area match: a radius of 5 gives a 10 pixel band.
        /// </summary>
        const int kSplitterWidth = 10;
        Control mControl;
        Point mP0;
        Point mP1;
        bool mHit;
        /// <summary>
        /// Records whether the divider belongs to c0 before the stretching pane or to c1 after it.
        /// MoveSplitter uses this to pick the sign of the size change.
        /// </summary>
        bool mPreRubber;
        int mMouseX;
        int mMouseY;

        SplittableView mView;

        public SplitterDesc(Control c0, ACustomControlClassDesc cd0, Control c1, ACustomControlClassDesc cd1, bool preRubber, SplittableView view)
        {
            mView = view;
            mPreRubber = preRubber;
            SplittableView parent = (SplittableView)c0.Parent;
            IAutoLayoutControl alc0 = (IAutoLayoutControl)c0;
            IAutoLayoutControl alc1 = (IAutoLayoutControl)c1;

            // The divider belongs to the fixed child beside it: the trailing edge of c0 when c0
            // comes before the stretching pane, else the leading edge of c1.
            if (preRubber)
            {
                mControl = c0;
                if (parent.Style == AutoLayoutPanelStyle.Row)
                {
                    mP0 = new Point(c0.Location.X + c0.Size.Width, c0.Location.Y);
                    mP1 = new Point(c0.Location.X + c0.Size.Width, c0.Location.Y + c0.Height);
                }
                else
                {
                    mP0 = new Point(c0.Location.X, c0.Location.Y + c0.Height);
                    mP1 = new Point(c0.Location.X + c0.Width, c0.Location.Y + c0.Height);
                }
            }
            else
            {
                mControl = c1;
                if (parent.Style == AutoLayoutPanelStyle.Row)
                {
                    mP0 = new Point(c1.Location.X, c1.Location.Y);
                    mP1 = new Point(c1.Location.X, c1.Location.Y + c1.Height);
                }
                else
                {
                    mP0 = new Point(c1.Location.X, c1.Location.Y);
                    mP1 = new Point(c1.Location.X + c1.Width, c1.Location.Y);
                }
            }

            // mControl must be assigned before this point, because LocalToView converts through
            // mControl.Parent. The points come from child Locations in parent coordinates, while
            // Paint draws in the view.
            mP0 = LocalToView(mP0);
            mP1 = LocalToView(mP1);
        }

        public void Paint(PaintEventArgs pea)
        {
            Color col = mHit ? Color.White : Color.Yellow;
            Pen p = new Pen(col, kSplitterWidth);
            pea.Graphics.DrawLine(p, mP0, mP1);
            p.Dispose();
        }

        public bool HitTest(int x, int y, bool dragging)
        {
            mMouseX = x;
            mMouseY = y;

            int radius = kSplitterWidth / 2;
            SplittableView parent = (SplittableView)mControl.Parent;
            // A Row panel has a vertical divider: x must be within radius of the line, and y
            // between the endpoints. For example, a line at x=100 is hit for x from 95 to 105. A
            // Column panel uses the same test with the axes swapped.
            if (parent.Style == AutoLayoutPanelStyle.Row)
                mHit = y >= mP0.Y && y <= mP1.Y && x >= (mP0.X - radius) && x <= (mP0.X + radius);
            else
                mHit = x >= mP0.X && x <= mP1.X && y >= mP0.Y-radius && y <= (mP0.Y + radius);

            return mHit;
        }

        /// <summary>
        /// Dragging grows a control placed before the stretching pane and shrinks one after it;
        /// e.g. deltaX 5 adds 5 to the first and takes 5 from the second.
        /// </summary>
        public void MoveSplitter(int deltaX, int deltaY)
        {
            SplittableView parent = (SplittableView)mControl.Parent;
            IAutoLayoutControl alc = (IAutoLayoutControl)mControl;

            if (parent.Style == AutoLayoutPanelStyle.Row)
            {
                if (mPreRubber)
                    alc.SizeHintWidth += deltaX;
                else
                    alc.SizeHintWidth -= deltaX;
            }
            else
            {
                if (mPreRubber)
                    alc.SizeHintHeight += deltaY;
                else
                    alc.SizeHintHeight -= deltaY;
            }

            // Relayout applies the changed size hint to the children right away.
            parent.PerformLayout();
        }

        Point LocalToView(Point p)
        {
            Point p0 = mControl.Parent.PointToScreen(p);
            return mView.PointToClient(p0);
        }

        public bool Hit
        {
            get
            {
                return mHit;
            }
        }

    }

}

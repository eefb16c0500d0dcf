/*
 * Helpers that size images to fit a box, build rounded-rectangle and triangle outlines and regions
 * for drawing custom controls, and work out the desktop working area and which half of a monitor a
 * control or point lies in. The methods don't share any state. The overloads that take a Rectangle
 * convert or wrap their input and then call the float or out-parameter version, which does the
 * work.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public static class GraphicsHelper
    {
        /// <summary>
        /// Scales the image to fill the bounds along its longer side and keeps its aspect ratio.
        /// Integer math multiplies before dividing and truncates. For example, a 200x100 image in
        /// 50x40 bounds takes the else branch: height = 100*50/200 = 25 and width = 50. A null
        /// image or one with a zero side returns 0x0, which also prevents division by zero.
        /// </summary>
        public static void AutoFitItemImage(Image image, Rectangle bounds, out int width, out int height)
        {
            if (image == null || image.Height == 0 || image.Width == 0)
            {
                width = 0;
                height = 0;
                return;
            }

            int imageHeight = image.Height;
            int imageWidth = image.Width;

            if (imageHeight >= imageWidth)
            {
                //the height is the limiting factor
                imageWidth = imageWidth * bounds.Height / imageHeight;
                imageHeight = bounds.Height;
            }
            else
            {
                imageHeight = imageHeight * bounds.Width / imageWidth;
                imageWidth = bounds.Width;
            }
            width = imageWidth;
            height = imageHeight;
        }

        /// <summary>
        /// Wraps the width/height overload so callers get the result as one Size.
        /// </summary>
        public static void AutoFitItemImage(Image image, Rectangle bounds, out Size size)
        {
            int height, width;
            AutoFitItemImage(image, bounds, out width, out height);
            size = new Size(width, height);
        }

        public static GraphicsPath CreateRoundRectangle(Rectangle bounds, float radius)
        {
            RectangleF rf = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            return CreateRoundRectangleF(rf, radius);
        }

        /// <summary>
        /// Traces the outline clockwise from the top-left corner, one 90-degree arc per corner on a
        /// 2*radius square, joined by the straight edges. The arcs follow the GDI+ angle convention
        /// of 0 at east and 90 at south.
        /// </summary>
        public static GraphicsPath CreateRoundRectangleF(RectangleF bounds, float radius)
        {
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();

            float x = bounds.Left;
            float y = bounds.Top;
            float right = bounds.Right;
            float bottom = bounds.Bottom;

            PointF topLeft = new PointF(x + radius, y);
            PointF topRight = new PointF(right - radius, y);
            PointF topRightCorner = new PointF(right, y + radius);
            PointF bottomRightCorner = new PointF(right, bottom - radius);
            PointF bottomRight = new PointF(right - radius, bottom);
            PointF bottomLeftCorner = new PointF(x, y + radius);
            PointF bottomLeft = new PointF(x, bottom - radius);
            PointF bottomLeftCornerStart = new PointF(x + radius, bottom);

            path.AddArc(x, y, 2 * radius, 2 * radius, 180, 90);
            path.AddLine(topLeft, topRight);
            path.AddArc(right - 2 * radius, y, 2 * radius, 2 * radius, 270, 90);
            path.AddLine(topRightCorner, bottomRightCorner);
            path.AddArc(right - 2 * radius, bottom - 2 * radius, 2 * radius, 2 * radius, 0, 90);
            path.AddLine(bottomRight, bottomLeftCornerStart);
            path.AddArc(x, bottom - 2 * radius, 2 * radius, 2 * radius, 90, 90);
            path.AddLine(bottomLeft, bottomLeftCorner);
            // Closing the figure adds the final segment back to the first arc, so the outline is
            // closed when filled or stroked.
            path.CloseFigure();

            return path;
        }

        public static Region CreateRoundRectRegion(Rectangle bounds, int radius)
        {
            // GDI regions leave out the right and bottom edges, so adding 1 makes the region cover
            // the full bounds. The radius is passed as both ellipse width and height.
            IntPtr ptr = Win32.CreateRoundRectRgn(bounds.Left, bounds.Top, bounds.Right + 1, bounds.Bottom + 1, radius, radius);
            // A zero handle means the region could not be created, so it falls back to a plain
            // rectangular region.
            if (ptr == IntPtr.Zero)
                return new Region(bounds);
            else
            {
                Region region = Region.FromHrgn(ptr);
                // The native handle is freed once Region.FromHrgn has built the managed region, so
                // no GDI region handle is left open.
                Win32.DeleteObject(ptr);
                return region;
            }
        }

        /// <summary>
        /// The third point is always the tip in the named direction, at the midpoint of the
        /// opposite side. For example, Left with bounds X=0, Width=10, Top=0, Height=10 gives the
        /// tip (0,5).
        /// </summary>
        public static GraphicsPath CreateTriangle(Rectangle bounds, TrianglePointDirection direction)
        {
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();

            Point first = Point.Empty;
            Point second = Point.Empty;
            Point third = Point.Empty;

            // A direction that matches no case leaves all three points at Point.Empty, so the path
            // collapses to the origin.
            switch (direction)
            {
                case TrianglePointDirection.Down:
                    first = bounds.Location;
                    second = new Point(bounds.Right, bounds.Top);
                    third = new Point(first.X + bounds.Width / 2, first.Y + bounds.Height);
                    break;
                case TrianglePointDirection.Up:
                    first = new Point(bounds.Left, bounds.Bottom);
                    second = new Point(bounds.Right, bounds.Bottom);
                    third = new Point(bounds.Left + bounds.Width / 2, bounds.Top);
                    break;
                case TrianglePointDirection.Left:
                    first = new Point(bounds.Right, bounds.Top);
                    second = new Point(bounds.Right, bounds.Bottom);
                    third = new Point(bounds.Left, bounds.Top + bounds.Height / 2);
                    break;
                case TrianglePointDirection.Right:
                    first = bounds.Location;
                    second = new Point(bounds.Left, bounds.Bottom);
                    third = new Point(bounds.Right, bounds.Top + bounds.Height / 2);
                    break;
            }

            path.AddLine(first, second);
            path.AddLine(second, third);
            path.AddLine(third, first);

            return path;
        }

        /// <summary>
        /// Retrieves the working area based on all monitors.
        /// </summary>
        public static Rectangle GetWorkingArea()
        {
            Rectangle screenBounds = SystemInformation.WorkingArea;
            int top = screenBounds.Top;
            int bottom = screenBounds.Bottom;
            int left = screenBounds.Left;
            int right = screenBounds.Right;

            // When the virtual screen differs from the primary screen's bounds, there is more than
            // one monitor. The working areas of all screens are then merged into their bounding
            // box, and any gaps between monitors fall inside it.
            if (SystemInformation.VirtualScreen != Screen.PrimaryScreen.Bounds)
            {
                foreach (Screen screen in Screen.AllScreens)
                {
                    left = Math.Min(screen.WorkingArea.Left, left);
                    right = Math.Max(screen.WorkingArea.Right, right);
                    top = Math.Min(screen.WorkingArea.Top, top);
                    bottom = Math.Max(screen.WorkingArea.Bottom, bottom);
                }
                screenBounds = new Rectangle(left, top, right - left, bottom - top);
            }
            return screenBounds;
        }

        public enum MonitorSide { Left, Right };

        public static MonitorSide ControlOnLeftOrRight(Control c)
        {
            // Uses the control's top-centre point converted to screen coordinates.
            Point p = c.PointToScreen(new Point(c.Width / 2, 0));
            return PointOnLeftOrRight(p);
        }

        /// <summary>
        /// Checks the point against the first screen whose bounds contain it. A point that lies on
        /// no screen is judged against the primary working area.
        /// </summary>
        public static MonitorSide PointOnLeftOrRight(Point p)
        {
            foreach (Screen q in Screen.AllScreens)
            {
                var r = q.Bounds;
                if (r.Contains(p))
                {
                    return LeftOrRight(r, p);
                }
            }
            return LeftOrRight(SystemInformation.WorkingArea, p);
        }

        private static MonitorSide LeftOrRight(Rectangle r, Point p)
        {
            // For bounds from 0 to 1920 the centre is 960. A point exactly on the centre counts as
            // Right.
            int center = (r.Right + r.Left) / 2;
            if (p.X >= center)
            {
                return MonitorSide.Right;
            }
            return MonitorSide.Left;
        }
    }
}

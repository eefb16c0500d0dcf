/*
 * User control that paints a rounded-rectangle outline inside its client area. The outline path is
 * rebuilt on every layout so it tracks the current size. It is drawn with antialiasing during
 * background painting, in the colour of the pen passed in.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls {

	public class RoundRectPanel : UserControl {

		public RoundRectPanel() : this(new Pen(Brushes.Black), 5) {
		}

		/// <summary>
		/// RecreateBorder runs before the pen is stored, since it uses only the radius and the
		/// current size.
		/// </summary>
		public RoundRectPanel(Pen borderPen, int radius) {
			mRadius = radius;
			RecreateBorder();
			mBorderPen = borderPen;
		}

		protected override void OnLayout(LayoutEventArgs e) {
			base.OnLayout(e);
			RecreateBorder();
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			if (disposing)
			{
				if (mBorderPath != null)
				{
					mBorderPath.Dispose();
				}
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e) {
			base.OnPaintBackground(e);
			DrawBorder(e.Graphics);
		}

		private int					mRadius;
		private GraphicsPath		mBorderPath;
		private Pen					mBorderPen;

		private void RecreateBorder() {
			if (mBorderPath != null)
			{
				mBorderPath.Dispose();
			}

			// Width - 1 and Height - 1 keep the right and bottom edges inside the client area.
			mBorderPath = GraphicsHelper.CreateRoundRectangle(new Rectangle(0, 0, Width - 1, Height - 1), mRadius);
		}

		private void DrawBorder(Graphics g) {
			Pen pen = new Pen(mBorderPen.Color);

			PenAlignment oldAlignment = pen.Alignment;

			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			pen.Alignment = PenAlignment.Inset;

			g.DrawPath(pen, mBorderPath);

			pen.Alignment = oldAlignment;
		}

        private void UpdateRegion()
        {
            Region = GetRoundRectRegion(new Rectangle(0, 0, Width + 1, Height + 1), mRadius);
        }

        private Region GetRoundRectRegion(Rectangle bounds, int radius)
        {
            // The GDI region handle is deleted once the managed Region has been built from it.
            IntPtr r = Win32.CreateRoundRectRgn(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom, radius, radius);
            Region retval = Region.FromHrgn(r);
            Win32.DeleteObject(r);
            return retval;
        }
	}
}

/*
 * A borderless, topmost 8x8 form that fills itself with CurrentColor and outlines the fill with
 * that color's RGB inverse. For example, red (255, 0, 0) gets a (0, 255, 255) border, so the edge
 * stays distinct from the fill.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.UILib.ColorUILib
{
	public class PickerForm : Form
	{
		private Color mCurrentColor;
		private SolidBrush mColorBrush;
		private Pen mColorPen;
		private const int kMaximumRGBValue = 255;
		private const int kFormSize = 8;

		public PickerForm()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);

			FormBorderStyle = FormBorderStyle.None;
			TopMost = true;
			ShowInTaskbar = false;

			mColorBrush = new SolidBrush(System.Drawing.Color.Empty);
			mColorPen = new Pen(System.Drawing.Color.Empty);

			MinimumSize = new Size(1, 1);
			Size = new Size(kFormSize, kFormSize);
		}

		public System.Drawing.Color CurrentColor
		{
			get 
			{
				return mCurrentColor;
			}
			set 
			{
				mCurrentColor = value;
				// The inverse ignores alpha; FromArgb with three components always yields an
				// opaque color.
				Color inverse = Color.FromArgb(kMaximumRGBValue - mCurrentColor.R,
					kMaximumRGBValue - mCurrentColor.G, kMaximumRGBValue - mCurrentColor.B);

				mColorBrush.Color = mCurrentColor;
				mColorPen.Color = inverse;
				// Queues a repaint so the new fill and border show without waiting for another
				// paint trigger.
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			g.FillRectangle(mColorBrush, ClientRectangle);
			// Width and height minus one keep the border's right and bottom edges inside the
			// client area.
			g.DrawRectangle(mColorPen, new Rectangle(ClientRectangle.X, ClientRectangle.Y,
				ClientRectangle.Width - 1, ClientRectangle.Height - 1));

			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				mColorBrush.Dispose();
			}

			if (disposing)
			{
				mColorPen.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}

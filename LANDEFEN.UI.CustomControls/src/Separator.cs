/*
 * Paints the whole control in OnPaintBackground, first with a solid BackColor fill and then with
 * the gradient brush over it. The constructor takes the default BackColor from UIColorManager's
 * "UIBackground" entry.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
	// A bar filled with an elliptical gradient from ForeColor to BackColor.
	public class Separator : V12Control
	{
		public Separator()
		{
			this.BackColor = UIColorManager.GetColor("UIBackground");
		}

		protected override void OnPaintBackground(PaintEventArgs pea)
		{
			using (Brush background = new SolidBrush(this.BackColor))
			{
				pea.Graphics.FillRectangle(background, 0, 0, this.Width, this.Height);
			}
			using (Brush gradient = GradientBackgroundBrush.CreateElliptical(this.Height, this.Width, this.ForeColor, this.BackColor))
			{
				pea.Graphics.FillRectangle(gradient, 0, 0, this.Width, this.Height);
			}
		}
	}
}

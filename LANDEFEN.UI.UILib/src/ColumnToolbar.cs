/*
 * Lays out a toolbar's buttons in a vertical column under a painted header tab that shows the
 * action group's UIName. PopulateToolbar rebuilds the children from the ActionGroup, adding a
 * registered Separator for each separator ID and an ActionItemButton for every other ID. OnPaint
 * fills the header with a gradient from the theme colour to a darker shade, outlines it, then
 * draws the title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	public class ColumnToolbar : ToolbarBase
	{
        #region Constructors

		/// <summary>
		/// These offsets and scrolling apply only until an ActionGroup is assigned. The setter then
		/// raises OffsetTop to clear the header and turns scrolling off.
		/// </summary>
		public ColumnToolbar() : base(AutoLayoutPanelStyle.Column)
		{
			OffsetLeft = 5;
			OffsetTop = 4;
			Scrollable = true;
		}

        #endregion Constructors

        #region Interface ToolbarBase Implementation

		protected override void PopulateToolbar()
		{
			// Suspending layout while all children are cleared and re-added avoids a relayout
			// after each Append.
			this.SuspendLayout();

			// clean the controls
			Controls.Clear();

			// iterate through the actiongroup list
			foreach (string actionID in ActionGroup)
			{
				// if this string is a separator, we will just need to create a separator
				if (actionID == "Action.UI.Separator")
				{
					AddSeparator();
				}
				else
				{
					// if the string is not a separator, we will create an itembutton out of it.
					ActionItemButton itemButton = new ActionItemButton(actionID);
					Append(itemButton);
					
				}
			}
			this.ResumeLayout();
		}

        #endregion

        #region Protected Methods

		protected override void OnPaint(PaintEventArgs pea)
		{
			base.OnPaint(pea);

			if (ActionGroup == null)
				return;

			int offsetLeft = kOffsetLeft;
			// The header is a tab with a slanted right edge. With Width 125 the polygon runs
			// (4,25), (4,4), (101,4), (121,25).
			int rightMargin = this.Width - kOffsetLeft - kHeaderHeight;
			int boxRightMargin = this.Width - kOffsetLeft;
		
			int boxTop = kHeaderHeight + kHeaderRoom + 3;
			int contentTop = kOffsetTop;

			Point p1 = new Point(offsetLeft, boxTop);
			Point p2 = new Point(offsetLeft, contentTop);
			Point p3 = new Point(rightMargin, contentTop);
			Point p4 = new Point(boxRightMargin, boxTop);

			Point[] fillPoints = { p1, p2, p3, p4 };
			Brush brush = CreateGradientBrush();
			pea.Graphics.FillPolygon(brush, fillPoints);
			brush.Dispose();
			// The outline is drawn one pixel higher, at y 24, as an open line through the same
			// points, so its bottom edge is left undrawn.
			boxTop--;
			p1 = new Point(offsetLeft, boxTop);
			p4 = new Point(boxRightMargin, boxTop);

			Point[] outlinePoints = { p1, p2, p3, p4 };
			Pen pen = UIColorManager.GetPen("DarkBorderColor");
			pea.Graphics.DrawLines(pen, outlinePoints);

			DrawText(pea);
		}

        #endregion

        #region Private Methods

		/// <summary>
		/// Keeps 75% of each colour channel and the alpha, so R 200 becomes 150.
		/// </summary>
		private Color DimColor(Color col)
		{
			int keptPercent = 25 * 3;
			int fullPercent = 100;
			
			return Color.FromArgb((int)col.A, (col.R * keptPercent) / fullPercent, (col.G * keptPercent) / fullPercent, (col.B * keptPercent) / fullPercent);
		}

		private Brush CreateGradientBrush()
		{
			Color col = UIColorManager.GetColor("RollupTitleBar");
			Color col2 = DimColor(col);
			
			Point p1 = new Point(4, 4);
			Point p2 = new Point(4, 25);

			// The gradient runs vertically from y 4 to y 25, matching the header tab's height.
			return new System.Drawing.Drawing2D.LinearGradientBrush(p1, p2, col, col2);
		}

		private void DrawText(PaintEventArgs pea)
		{
			string text = ActionGroup.UIName;

			pea.Graphics.TextRenderingHint = V12Control.TextRenderingHint;

			// The title is measured without wrapping inside the width minus 8 pixels and the
			// header height, then drawn from (9, 7).
			int maxTextWidth = this.Width - (2 * (4));

			Brush foreBrush;
			if (UIColorManager.UseWindowsColors)
				foreBrush = new SolidBrush(SystemColors.ControlText);
			else
				foreBrush = UIColorManager.GetBrush("RollupForeground");

			SizeF stringSize = new SizeF((float)maxTextWidth, (float)kHeaderHeight);
			StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap);
			SizeF layoutSize = pea.Graphics.MeasureString(text, this.Font, stringSize, stringFormat);

			// Draw the text
			float x = (24 - 15);
			float y = 7;
			RectangleF rectF = new RectangleF(x, y, layoutSize.Width, layoutSize.Height);
			pea.Graphics.DrawString(text, this.Font, foreBrush, rectF, stringFormat);
		}

		private void AddSeparator()
		{
			Separator sep = new Separator();
			CustomControlsManager.RegisterInstance(sep, SeparatorClassDesc.msCD);
			this.AddControlLeftRightTop(sep, 10);
		}
        #endregion
    }
}

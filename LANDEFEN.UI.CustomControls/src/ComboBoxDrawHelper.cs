/*
 * Draws combo-box parts for owner-drawn controls. When visual styles are supported the calls go
 * straight to ComboBoxRenderer; otherwise the text box frame and the drop-down button are drawn by
 * hand with system colors, and DrawDropDownButton reuses DrawTextBox for its raised frame.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace LANDEFEN.UI.CustomControls
{
    public class ComboBoxDrawHelper
    {
        /// <summary>
        /// In the styled path only bound is used, with the Normal state. isButton, enabled and
        /// backColor affect only the fallback, where isButton true draws a raised frame (light
        /// top-left, dark bottom-right) and false draws a sunken one.
        /// </summary>
        public static void DrawTextBox(Graphics g, Rectangle bound, bool isButton, bool enabled, Color backColor)
        {
            if (ComboBoxRenderer.IsSupported)
            {
                ComboBoxRenderer.DrawTextBox(g, bound, ComboBoxState.Normal);
                return;
            }

            using (Brush back = new SolidBrush(enabled ? backColor : SystemColors.Control))
            {
                g.FillRectangle(back, bound);
            }

            int left = bound.Left;
            int top = bound.Top;
            // Rectangle.Right and Bottom are exclusive, so one is subtracted to keep the lines
            // inside bound.
            int right = bound.Right - 1;
            int bottom = bound.Bottom - 1;

            // Two nested one-pixel frames are drawn: first the outer top-left and bottom-right
            // pair, then the inner pair one pixel in.
            Color color = isButton ? SystemColors.Control : SystemColors.ControlDark;
            Pen pen = SystemPens.FromSystemColor(color);
            g.DrawLine(pen, left, top, left, bottom);
            g.DrawLine(pen, left, top, right, top);

            color = isButton ? SystemColors.ControlDarkDark : SystemColors.Window;
            pen = SystemPens.FromSystemColor(color);
            g.DrawLine(pen, left, bottom, right, bottom);
            g.DrawLine(pen, right, bottom, right, top);

            color = isButton ? SystemColors.Window : SystemColors.ControlDarkDark;
            pen = SystemPens.FromSystemColor(color);
            g.DrawLine(pen, left + 1, top + 1, left + 1, bottom - 1);
            g.DrawLine(pen, left + 1, top + 1, right - 1, top + 1);

            color = isButton ? SystemColors.ControlDark : SystemColors.Control;
            pen = SystemPens.FromSystemColor(color);

            g.DrawLine(pen, left + 1, bottom - 1, right - 1, bottom - 1);
            g.DrawLine(pen, right - 1, bottom - 1, right - 1, top + 1);
        }

        public static void DrawDropDownButton(Graphics g, Rectangle bounds, ComboBoxState state)
        {
            if (ComboBoxRenderer.IsSupported)
            {
                ComboBoxRenderer.DrawDropDownButton(g, bounds, state);
                return;
            }

            Brush brush;
            Pen pen;

            // Pressed draws a flat face with a single dark outline; every other state draws the
            // raised frame.
            if (state == ComboBoxState.Pressed)
            {
                pen = SystemPens.FromSystemColor(SystemColors.ControlDark);
                brush = SystemBrushes.Control;
                g.FillRectangle(brush, bounds);
                g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            }

            else
            {
                g.FillRectangle(SystemBrushes.Control, bounds);
                DrawTextBox(g, bounds, true, state != ComboBoxState.Disabled, SystemColors.Control);
            }

            brush = state != ComboBoxState.Disabled ? SystemBrushes.ControlText : SystemBrushes.ControlDark;

            // The arrow is a filled triangle 7 pixels wide and 4 tall, centred one pixel above the
            // middle. For bounds (0, 0, 17, 21) the middle is (8, 9) and the points are (5, 8),
            // (12, 8) and (8, 12).
            Point middle = new Point(bounds.Left + bounds.Width / 2,
                                     bounds.Top + bounds.Height / 2 - 1);
            Point[] arrow = new Point[]
            {
                new Point(middle.X - 3, middle.Y - 1),
                new Point(middle.X + 4, middle.Y - 1),
                new Point(middle.X, middle.Y + 3)
            };

            g.FillPolygon(brush, arrow);
        }
    }
}

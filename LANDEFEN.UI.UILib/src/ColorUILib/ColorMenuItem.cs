/*
 * An owner-drawn menu item for the color book menu. An item whose text is "-" draws as a
 * 6-pixel-high horizontal line. Other items draw their text on a white background, or a highlight
 * background when selected. Every item reports the width of the widest text among its siblings, so
 * all rows line up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    internal class ColorMenuItem : MenuItem
    {
        private const int kSeparatorWidth = 6;

        public ColorMenuItem(string text) : base(text)
        {
            // OwnerDraw makes the menu call OnMeasureItem and OnDrawItem instead of drawing the
            // item itself.
            base.OwnerDraw = true;
            base.Text = text;
        }

        public ColorMenuItem(string text, EventHandler onClick) : base(text, onClick)
        {
            base.OwnerDraw = true;
            base.Text = text;
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            base.OnMeasureItem(e);
            // Height for draw to call OnDrawItem
            if (Text == "-")
            {
                e.ItemHeight = kSeparatorWidth;
            }
            else
            {
                e.ItemHeight = SystemInformation.MenuHeight;
            }

            // Width for Parent to call OnDrawItem
            e.ItemWidth = CalculateParentWidth(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            Brush br, tBr;
            tBr = Brushes.Black;

            // Only the exact combination of NoAccelerator and Selected draws highlighted; any
            // other set of state flags draws as unselected.
            if (e.State == (DrawItemState.NoAccelerator | DrawItemState.Selected))
            {
                br = new SolidBrush(SystemColors.Highlight);
                tBr = Brushes.White;
            }
            else
            {
                br = new SolidBrush(Color.White);
                tBr = Brushes.Black;
            }

            if (Text == "-")
            {
                DrawSeperator(e);
            }
            else
            {
                // The text is drawn at the top-left of the bounds with no padding.
                e.Graphics.FillRectangle(br, e.Bounds);
                e.Graphics.DrawString(Text, SystemInformation.MenuFont,
                                      tBr, e.Bounds.X, e.Bounds.Y);
            }
            // Only the background brush is disposed; the text brushes are shared system brushes.
            br.Dispose();
        }

        private void DrawSeperator(DrawItemEventArgs e)
        {
            // The line spans the full item width at its vertical middle; the separator's
            // background is not filled.
            int midY = e.Bounds.Y + (e.Bounds.Height / 2);
            int leftX = e.Bounds.X;
            int rightX = e.Bounds.X + e.Bounds.Width;
            Pen p = Pens.Black;
            e.Graphics.DrawLine(p, leftX, midY, rightX, midY);
        }

        /// <summary>
        /// Needs the item to belong to a parent menu. It measures every sibling with the menu font
        /// and returns the largest width, so texts of 40 and 95 pixels give 95 to each item.
        /// </summary>
        private int CalculateParentWidth(MeasureItemEventArgs e)
        {
            int maxWidth = 0, actualWidth = 0;
            foreach (MenuItem item in Parent.MenuItems)
            {
                actualWidth = (int)e.Graphics.MeasureString(item.Text, SystemInformation.MenuFont).Width;
                maxWidth = (actualWidth > maxWidth) ? actualWidth : maxWidth;
            }
            return maxWidth;
        }
    }
}

/*
 * Lays out and paints one list item as an icon only, for a CommonListView parent whose margins,
 * icon size, state-image settings and back color it reads through mParent. ItemSize and
 * GetItemTextBound give the item's size and a one-line text strip along its bottom edge. DrawItem
 * clears the item rectangle and, for enabled items, fills or outlines a rounded path according to
 * the selected, indicated and rollover state. It then draws the item image at the top-left inside
 * the margins, and the state image pinned to that icon's bottom-right corner. Disabled items are
 * drawn greyed through ControlPaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
    public class IconOnlyItemUI : AItemViewUI
    {
        public IconOnlyItemUI(CommonListView parent)
            : base(parent)
        {
        }

        /// <summary>
        /// The font is ignored; the size is the icon plus both margins, so a 32x32 icon with a
        /// margin of 4 on every side gives 40x40.
        /// </summary>
        public override Size ItemSize(System.Drawing.Size iconSize, System.Drawing.Font font)
        {
            return iconSize + mParent.ItemBoundMargin.Size;
        }

        /// <summary>
        /// Returns a strip one font line high, inset by the margins and resting on the bottom
        /// margin; for a 40x40 rect at (0,0) with margin 4 and font height 13 this is width 32 at
        /// (4,23).
        /// </summary>
        public override Rectangle GetItemTextBound(Rectangle rect)
        {
            Rectangle r = new Rectangle();
            r.Height = mParent.Font.Height;
            r.Width = rect.Width - mParent.ItemBoundMargin.Horizontal;
            r.Location = new Point(rect.Left + mParent.ItemBoundMargin.Left,
                                   rect.Bottom - r.Height - mParent.ItemBoundMargin.Bottom);

            return r;
        }

        public override void DrawItem(Graphics g, ICommonListViewItem item, Rectangle r)
        {
            // Rectangles one pixel or less in either direction are skipped, since the one-pixel
            // shrink below would leave nothing to draw.
            if (r.Width <= 1 || r.Height <= 1)
            {
                return;
            }

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // clear background
            g.FillRectangle(new SolidBrush(mParent.BackColor), r);

            // icon bound
            Rectangle iconBound = new Rectangle();
            iconBound.Size = mParent.IconSize;
            // The icon sits at the top-left corner inside the margins, using the parent's IconSize
            // rather than the image's own size.
            iconBound.Location = new Point(r.Location.X + mParent.ItemBoundMargin.Left,
                                           r.Location.Y + mParent.ItemBoundMargin.Top);

            // draw details rounded rectangle outline
            Rectangle rect = r;
            // Shrinking by one keeps the right and bottom edges of the outline inside r.
            rect.Width -= 1;
            rect.Height -= 1;
            GraphicsPath path = GraphicsHelper.CreateRoundRectangle(rect, 1);

            if (item.Enabled)
            {
                // A selected item gets the gradient fill and the outline, while an item that is
                // only indicated gets just the outline; rollover applies only when neither holds.
                if (item.Selected || item.Indicated)
                {
                    if (item.Selected)
                    {
                        ColorBlend colorBlend = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;
                        // The two white colors are replaced by the InterpolationColors blend on
                        // the next line; the 90 degree angle runs the gradient from top to bottom.
                        LinearGradientBrush brush = new LinearGradientBrush(r, Color.White, Color.White, 90);
                        brush.InterpolationColors = colorBlend;
                        g.FillPath(brush, path);
                        brush.Dispose();
                    }

                    Pen pen = new Pen(Color.FromArgb(155, 200, 235));
                    pen.Alignment = PenAlignment.Inset;
                    g.DrawPath(pen, path);
                    pen.Dispose();
                }
                else if (item.Rollovered)
                {
                    Pen pen = new Pen(Color.FromArgb(185, 220, 250), 1);
                    pen.Alignment = PenAlignment.Inset;

                    Brush brush = new SolidBrush(Color.FromArgb(230, 240, 250));
                    g.FillPath(brush, path);
                    g.DrawPath(pen, path);
                    pen.Dispose();
                    brush.Dispose();
                }

                path.Dispose();
            }

            if (item.ItemImage != null)
            {
                if (item.Enabled)
                {
                    g.DrawImage(item.ItemImage, iconBound);
                }
                else
                {
                    // Disabled images are first scaled to the icon bound, because
                    // DrawImageDisabled draws at the image's own size.
                    Image img = item.ItemImage.GetThumbnailImage(iconBound.Width,
                                                                 iconBound.Height,
                                                                 null,
                                                                 IntPtr.Zero);

                    ControlPaint.DrawImageDisabled(g, img, iconBound.Location.X, iconBound.Location.Y, mParent.BackColor);
                    img.Dispose();
                }
            }

            if (item.StateImage != null)
            {
                Image img = item.StateImage;
                // With StateIconAutoSize the parent's StateImageSize is used; otherwise the
                // image's native size is used.
                Size size = mParent.StateIconAutoSize ? mParent.StateImageSize : img.Size;
                // Shifting by the size difference aligns the state image's bottom-right corner
                // with the icon's, before the extra StateImageOffset; a 32x32 icon at (4,4) with a
                // 12x12 state image puts it at (24,24) plus the offset.
                iconBound.Offset(iconBound.Size.Width - size.Width, iconBound.Size.Height - size.Height);
                iconBound.Offset(mParent.StateImageOffset);
                iconBound.Size = size;

                if (item.Enabled)
                {
                    g.DrawImage(img, iconBound);
                }
                else
                {
                    Image disImg = img.GetThumbnailImage(size.Width, size.Height, null, IntPtr.Zero);
                    ControlPaint.DrawImageDisabled(g, disImg, iconBound.Location.X, iconBound.Location.Y, mParent.BackColor);
                    disImg.Dispose();
                }
            }
        }
    }
}

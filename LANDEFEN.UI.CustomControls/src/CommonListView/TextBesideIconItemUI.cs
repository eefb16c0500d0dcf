/*
 * Draws a list item as a full-width row, with the icon on the left and a single line of text to
 * its right, vertically centred. ItemSize sets the row size, GetItemTextBound places the text, and
 * DrawItem paints the background, the selection, indication or hover decoration, the icon, an
 * optional state overlay, and the text. Every measurement is read from the parent CommonListView,
 * including margins, icon size, font and colours. Disabled items get grayed images and gray text,
 * and no decoration.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
    public class TextBesideIconItemUI : AItemViewUI
    {
        /// <summary>
        /// This is the gap in pixels between the right margin of the icon and the start of the
        /// text.
        /// </summary>
        private const int kTextSwatchEdgeSpace = 15;
        /// <summary>
        /// The text stays on one line and gets an ellipsis when it is too long. Ampersands are
        /// drawn literally and are not treated as mnemonic prefixes.
        /// </summary>
        private TextFormatFlags mTextFormatFlags =  TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine  | TextFormatFlags.NoPadding;

        public TextBesideIconItemUI(CommonListView parent) : base(parent)
        { 
        }

        /// <summary>
        /// Both arguments' widths are ignored: each row spans the client width less the side
        /// margins and the scrollbar. For example, a client width of 400, ItemMarginX of 5 and a
        /// scrollbar of 17 give 400 - 10 - 17 = 373. The height is the icon height plus the
        /// vertical item margins.
        /// </summary>
        public override Size ItemSize(Size iconSize, Font font)
        {
            Size result;
            result = new Size();
            int vscrollBarWidth = mParent.VScrollBarWidth;
            result.Width = mParent.ClientSize.Width - mParent.ItemMarginX * 2 - vscrollBarWidth;
            result.Height = iconSize.Height + mParent.ItemBoundMargin.Vertical;
            return result;
        }

        public override Rectangle GetItemTextBound(Rectangle rect)
        {
            Rectangle result;
            result = new Rectangle();
            result.Height = mParent.Font.Height;
            // The right margin is subtracted twice here but added only once to x, so the text
            // stops one right margin short of the row's edge. For example, with a rect left of 10,
            // width 300, margins of 4 and an icon width of 32: the width is 300-4-32-4-15-4 = 241,
            // x is 10+4+32+4+15 = 65, and the text ends at 306, which is 310 minus 4.
            result.Width = rect.Width - mParent.ItemBoundMargin.Left - mParent.IconSize.Width - mParent.ItemBoundMargin.Right - kTextSwatchEdgeSpace - mParent.ItemBoundMargin.Right;
            int x = rect.Left + mParent.ItemBoundMargin.Left + mParent.IconSize.Width + mParent.ItemBoundMargin.Right + kTextSwatchEdgeSpace;
            // This centres one line of text vertically. For a row from 0 to 40 with a font height
            // of 14, y = (0 + 40 - 14) / 2 = 13.
            int y = (rect.Top + rect.Bottom - result.Height) / 2;
            result.Location = new Point(x, y);
            return result;
        }

        public override void DrawItem(Graphics g, ICommonListViewItem item, Rectangle r)
        {
            // Degenerate rectangles are skipped, because the border rectangle below shrinks by one
            // pixel and would end up with zero or negative size.
            if (r.Width <= 1 || r.Height <= 1)
                return;

            Rectangle drawingArea = r;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.FillRectangle(new SolidBrush(mParent.BackColor), r);
            Rectangle iconRectangle;
            iconRectangle = new Rectangle();
            iconRectangle.Size = mParent.IconSize;
            iconRectangle.Location = new Point(r.Location.X + mParent.ItemBoundMargin.Left, r.Location.Y + mParent.ItemBoundMargin.Top);
            Rectangle textBounds = GetItemTextBound(r);
            Rectangle borderRect = r;
            // Shrinking by one pixel keeps the right and bottom edges of the rounded path inside
            // r, so the inset pen is not clipped.
            borderRect.Width -= 1;
            borderRect.Height -= 1;
            GraphicsPath gPath = GraphicsHelper.CreateRoundRectangle(borderRect, 2);

            if (item.Enabled)
            {
                if (item.Selected || item.Indicated)
                {
                    // Only a selected item gets the gradient fill. An item that is indicated but
                    // not selected gets just the blue outline drawn below. The White/White colours
                    // passed to the brush are replaced by the named colour blend, and the 90
                    // degree angle makes the gradient run vertically.
                    if (item.Selected)
                    {
                        System.Drawing.Drawing2D.ColorBlend ColorBlend = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;
                        System.Drawing.Drawing2D.LinearGradientBrush gBrushTop = new System.Drawing.Drawing2D.LinearGradientBrush(r, Color.White, Color.White, 90);
                        gBrushTop.InterpolationColors = ColorBlend;                        
                        g.FillPath(gBrushTop, gPath);
                        gBrushTop.Dispose();
                    }
                    Pen gPenTop = new Pen(Color.FromArgb(155, 200, 235), 1f);
                    gPenTop.Alignment = PenAlignment.Inset;
                    g.DrawPath(gPenTop, gPath);
                    gPenTop.Dispose();
                }
                else if (item.Rollovered)
                {
                    Pen gPenTop = new Pen(Color.FromArgb(185, 220, 250), 1f);
                    gPenTop.Alignment = PenAlignment.Inset;
                    Brush bgBrush = new SolidBrush(Color.FromArgb(230, 240, 250));
                    g.FillPath(bgBrush, gPath);
                    g.DrawPath(gPenTop, gPath);
                    gPenTop.Dispose();
                    bgBrush.Dispose();
                }

                // The clip is set only for enabled items, but the ResetClip at the end runs in
                // both cases.
                g.SetClip(drawingArea);
            }

            if (item.ItemImage != null)
            {
                if (item.Enabled)
                {
                    g.DrawImage(item.ItemImage, iconRectangle);
                }
                else
                {
                    // The image is first scaled to the icon size, because DrawImageDisabled takes
                    // only a position and draws at the image's own size.
                    Image grayImg = item.ItemImage.GetThumbnailImage(iconRectangle.Width, iconRectangle.Height, null, System.IntPtr.Zero);
                    ControlPaint.DrawImageDisabled(g, grayImg, iconRectangle.Location.X, iconRectangle.Location.Y, mParent.BackColor);
                    grayImg.Dispose();
                }
            }

            if (item.StateImage != null)
            {
                Image stateImg = item.StateImage;
                // With StateIconAutoSize set, every state image is drawn at the parent's
                // StateImageSize. Otherwise it is drawn at its own pixel size.
                Size sizeStateIcon = (mParent.StateIconAutoSize) ? mParent.StateImageSize : stateImg.Size;
                // This aligns the state image with the icon's bottom-right corner before the
                // parent's extra offset is applied. For example, an icon of 32x32 at (4,4) with a
                // 12x12 state image moves to (24,24).
                iconRectangle.Offset(iconRectangle.Size.Width - sizeStateIcon.Width, iconRectangle.Size.Height - sizeStateIcon.Height);
                iconRectangle.Offset(mParent.StateImageOffset);
                // The size is assigned after the offsets, because those offsets use the icon's
                // full size.
                iconRectangle.Size = sizeStateIcon;
                if (item.Enabled)
                {
                    g.DrawImage(stateImg, iconRectangle);
                }
                else
                {
                    Image grayImg = stateImg.GetThumbnailImage(sizeStateIcon.Width,sizeStateIcon.Height, null, System.IntPtr.Zero);
                    ControlPaint.DrawImageDisabled(g, grayImg, iconRectangle.Location.X, iconRectangle.Location.Y, mParent.BackColor);
                    grayImg.Dispose();
                }
            }

            if (item.Enabled)
            {
                TextRenderer.DrawText(g, item.ItemName, mParent.Font, textBounds, mParent.ForeColor, mTextFormatFlags);
            }
            else
            {
                TextRenderer.DrawText(g, item.ItemName, mParent.Font, textBounds, Color.Gray, mTextFormatFlags);
            }

            g.ResetClip();
        }
    }
}

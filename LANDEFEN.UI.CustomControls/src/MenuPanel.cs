/*
 * An owner-drawn vertical menu whose rows are MenuPanelItems held in a SelectionList. Each row's
 * rectangle is found by stacking item heights down from the top padding, and that rectangle drives
 * hit-testing, highlighting, image placement and text placement. Changes to the list resize the
 * panel to fit its rows and clear the selection. Mouse movement moves the selection to the row
 * under the pointer, and each selection change drops the cached gradient brush and repaints. Pens,
 * brushes and the string format are created lazily on first use, and the Dispose helpers null them
 * so they can be rebuilt.
 */
namespace LANDEFEN.UI.CustomControls
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Windows.Forms;

    public class MenuPanel : Panel
    {
        #region Fields
        /// <summary>
        /// Width of the image column at the left. Text starts at 25 + 5 + 3 + 3 = 36 px, and the
        /// separator line is at 25 + 3 + 3 = 31 px.
        /// </summary>
        private const int kMenuImageWidth = 25;
        private const int kMarginBeforeText = 5;
        private const int kMarginBeforeImage = 3;
        private const int kMarginBeforeLine = 3;
        /// <summary>
        /// Inset of the image inside its row. Images start at x = 4 + 3 = 7 and are at most 25 - 2
        /// * 4 = 17 px wide.
        /// </summary>
        private const int kImageBorder = 4;
        private const int kPadding = 0;

        private const float kSelectedPenWidth = 1.0f;

        private SelectionList<MenuPanelItem> mMenuList = new SelectionList<MenuPanelItem>();

        private Color mSelectedPenColor   = Color.FromArgb(155, 200, 235);
        /// <summary>
        /// Replaced by the "SelectionColorBlend" entry each time the selection brush is rebuilt.
        /// </summary>
        private ColorBlend mSelectedBrushColorBlend = new ColorBlend();
        private Color mBorderColor = Color.FromArgb(208, 208, 208);

        private Pen mSelectedPen;
        private Pen mBorderPen;
        private LinearGradientBrush mSelectedBrush;
        private Brush mEnabledTextBrush;
        private Brush mDisabledTextBrush;
        private StringFormat mTextFormat;
        private bool mDrawBorder = true;
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="MenuPanel"/> class.
        /// </summary>
        public MenuPanel()
        {
            this.DoubleBuffered = true;
            this.Padding = new Padding(kPadding);

            // Keeps the panel height and the highlight in step with the list. See the two handlers
            // below.
            mMenuList.BindingListChanged += MenuListBindingListChanged;
            mMenuList.SelectedIndexChanged += MenuListSelectedIndexChanged;
        }

        void MenuListSelectedIndexChanged(object sender, EventArgs e)
        {
            // The gradient brush is built from the selected row's rectangle, so it must be rebuilt
            // for the new row before repainting.
            DisposeSelectedBrush();
            this.Invalidate();
        }

        void MenuListBindingListChanged(object sender, BindingListChangedEventArgs<MenuPanelItem> args)
        {
            // The height is the vertical padding plus every item's height. For example, three 25
            // px items with zero padding give 75.
            int height = this.Padding.Top + this.Padding.Bottom;
            foreach (MenuPanelItem item in mMenuList)
            {
                height += item.Height;
            }
            this.Height = height;
            // After the list changes, the old selection could point at a removed or moved row, so
            // hovering has to pick a row again.
            mMenuList.SelectedItem = null;
        }

        #region Items
        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>The items.</value>
        public SelectionList<MenuPanelItem> Items
        {
            get { return mMenuList; }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Returns the row containing the point, or null for points in the padding or below the
        /// last row. If rows ever overlapped, the last matching row would win, because the loop
        /// does not stop early.
        /// </summary>
        private MenuPanelItem GetItemAt(Point point)
        {
            MenuPanelItem result = null;
            foreach (MenuPanelItem item in mMenuList)
            {
                Rectangle bounds = GetItemBounds(item);
                if (bounds.Contains(point))
                {
                    result = item;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns Rectangle.Empty for an item that is not in the list. Otherwise it sums the
        /// heights of the earlier rows. For example, index 2 with 25 px rows and top padding 0
        /// gives y = 50, and the width is the panel width minus the side padding.
        /// </summary>
        private Rectangle GetItemBounds(MenuPanelItem item)
        {
            Rectangle bounds = Rectangle.Empty;
            int index = mMenuList.IndexOf(item);
            if (index > -1)
            {
                int x, y, width, height;
                y = this.Padding.Top;
                for (int i = 0; i < index; i++)
                {
                    y += mMenuList[i].Height;
                }
                width = this.Width - this.Padding.Left - this.Padding.Right;
                height = item.Height;
                x = this.Padding.Left;
                bounds = new Rectangle(x, y, width, height);
            }
            return bounds;
        }

        private Pen SelectedPen
        {
            get
            {
                if (mSelectedPen == null)
                {
                    mSelectedPen = new Pen(mSelectedPenColor, kSelectedPenWidth);
                }
                return mSelectedPen;
            }
        }

        private Brush SelectedBrush
        {
            get
            {
                // Built only for the currently selected row. The two White end colours are
                // overridden by InterpolationColors, and the 90 degree angle makes the gradient
                // run top to bottom.
                if (mSelectedBrush == null)
                {
                    mSelectedBrushColorBlend = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;

                    Rectangle bounds = GetItemBounds(mMenuList.SelectedItem);
                    mSelectedBrush = new LinearGradientBrush(bounds, Color.White, Color.White, 90.0f);
                    mSelectedBrush.InterpolationColors = mSelectedBrushColorBlend;
                }

                return mSelectedBrush;
            }
        }

        /// <summary>
        /// The stock Brushes instances are shared by the framework, which is why these two fields
        /// are never passed to the Dispose helpers.
        /// </summary>
        private Brush EnabledTextBrush
        {
            get
            {
                if (mEnabledTextBrush == null)
                {
                    mEnabledTextBrush = Brushes.Black;
                }
                return mEnabledTextBrush;
            }
        }

        private Brush DisabledTextBrush
        {
            get
            {
                if (mDisabledTextBrush == null)
                {
                    mDisabledTextBrush = Brushes.Gray;
                }
                return mDisabledTextBrush;
            }
        }

        private StringFormat TextFormat
        {
            get
            {
                if (mTextFormat == null)
                {
                    // The text stays on one line and is cut off with an ellipsis.
                    // HotkeyPrefix.Show draws an '&' in item text as an underline under the next
                    // character.
                    mTextFormat = new StringFormat(StringFormatFlags.NoWrap);
                    mTextFormat.Alignment = StringAlignment.Near;
                    mTextFormat.Trimming = StringTrimming.EllipsisCharacter;
                    mTextFormat.HotkeyPrefix = HotkeyPrefix.Show;
                }
                return mTextFormat;
            }
        }

        private void DrawSelectedRectangle(PaintEventArgs e, MenuPanelItem item)
        {
            if (item != null)
            {
                Rectangle rect = GetItemBounds(item);
                // Shrinks the row so the 1 px outline stays inside it. For example, (0,25,200,25)
                // becomes (1,26,197,22).
                rect = new Rectangle(rect.Left + 1, rect.Top + 1, rect.Width - 3, rect.Height - 3);

                GraphicsPath path = GraphicsHelper.CreateRoundRectangle(rect, 1.0f);

                e.Graphics.FillPath(SelectedBrush, path);
                e.Graphics.DrawPath(SelectedPen, path);

                path.Dispose();
            }
        }

        private void DrawImage(PaintEventArgs e, MenuPanelItem item)
        {
            Rectangle rect = GetItemBounds(item);
            Rectangle imageRect = GetImageBounds(rect, item.Image.Width, item.Image.Height);

            if (item.Enabled)
            {
                e.Graphics.DrawImage(item.Image, imageRect);
            }
            else
            {
                // DrawImageDisabled draws the image at its own size, so the image is first scaled
                // to the clamped bounds through a thumbnail, which is disposed afterwards.
                Image image = item.Image.GetThumbnailImage(imageRect.Width, imageRect.Height, null, IntPtr.Zero);
                ControlPaint.DrawImageDisabled(e.Graphics, image, imageRect.X, imageRect.Y, this.BackColor);
                image.Dispose();
            }
        }

        /// <summary>
        /// Only the row's Y is used, because the image column's X is fixed by the constants. Width
        /// and height are clamped separately. For example, a 32x32 image in a 25 px row at y = 25
        /// gives (7,29,17,17), while a 16x16 image keeps 16x16.
        /// </summary>
        private Rectangle GetImageBounds(Rectangle itemBounds, int imageWidth, int imageHeight)
        {
            int x = kImageBorder + kMarginBeforeImage;
            int y = itemBounds.Y + kImageBorder;
            int width = kMenuImageWidth - 2 * kImageBorder;
            int height = itemBounds.Height - 2 * kImageBorder;
            width = width > imageWidth ? imageWidth : width;
            height = height > imageHeight ? imageHeight : height;
            return new Rectangle(x, y, width, height);
        }

        private void DrawText(PaintEventArgs e, MenuPanelItem item)
        {
            Rectangle rect = GetItemBounds(item);
            
            // The usable text width is the row width minus the 36 px taken by the image column,
            // the margins and the separator.
            int width = rect.Width - kMenuImageWidth - kMarginBeforeText - kMarginBeforeImage - kMarginBeforeLine;
            SizeF layoutSize = new SizeF(width, rect.Height);
            SizeF stringSize = e.Graphics.MeasureString(item.Text, this.Font, layoutSize, TextFormat);
            // Centres the measured text vertically. For example, a row at y = 25 that is 25 px
            // tall, with text 13 px tall, gives 25 + 12 - 6.5 = 30.5, because rect.Height / 2 is
            // integer division.
            RectangleF layoutRect = new RectangleF(kMenuImageWidth + kMarginBeforeText + kMarginBeforeImage + kMarginBeforeLine, rect.Y + rect.Height / 2 - stringSize.Height / 2, stringSize.Width, stringSize.Height);
            Brush brush = item.Enabled ? this.EnabledTextBrush : this.DisabledTextBrush;

            e.Graphics.DrawString(item.Text, this.Font, brush, layoutRect, TextFormat); 
        }

        private Pen BorderPen
        {
            get
            {
                if (mBorderPen == null)
                {
                    mBorderPen = new Pen(mBorderColor);
                    // Inset alignment keeps the line inside the control's bounds, so the bottom
                    // border at Height - 1 stays visible.
                    mBorderPen.Alignment = PenAlignment.Inset;
                }
                return mBorderPen;
            }
        }

        /// <summary>
        /// Turns only the top and bottom border lines on or off. The separator line is drawn either
        /// way.
        /// </summary>
        public bool DrawBoder
        {
            get
            {
                return mDrawBorder;
            }
            set
            {
                mDrawBorder = value;
            }
        }
        #endregion

        #region Dispose Resource
        /// <summary>
        /// Each helper nulls its field after disposing it, so the lazy property getters create a
        /// fresh object on the next paint.
        /// </summary>
        private void DisposeSelectedPen()
        {
            if (mSelectedPen != null)
            {
                mSelectedPen.Dispose();
                mSelectedPen = null;
            }
        }

        private void DisposeSelectedBrush()
        {
            if (mSelectedBrush != null)
            {
                mSelectedBrush.Dispose();
                mSelectedBrush = null;
            }
        }

        private void DisposeBorderPen()
        {
            if (mBorderPen != null)
            {
                mBorderPen.Dispose();
                mBorderPen = null;
            }
        }
        #endregion

        #region Override Functions
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
        /// <remarks>MenuPanel will draw selection rectangle,image and text</remarks>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // High-quality smoothing gives antialiased edges to the rounded selection outline.
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            foreach (MenuPanelItem item in mMenuList)
            {
                // A disabled row can still become selected by hovering, but it gets no highlight.
                if (mMenuList.SelectedItem == item && item.Enabled)
                {
                    DrawSelectedRectangle(e, item);
                }
                if (item.Image != null)
                {
                    DrawImage(e, item);
                }
                // Text is drawn for a non-null value, including an empty string.
                if (item.Text != null)
                {
                    DrawText(e, item);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:PaintBackground"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            if (mDrawBorder)
            {
                Point start = new Point(0, 0);
                Point end = new Point(this.Width, 0);
                e.Graphics.DrawLine(BorderPen, start, end);
                start = new Point(0, this.Height - 1);
                end = new Point(this.Width, this.Height - 1);
                e.Graphics.DrawLine(BorderPen, start, end);
            }

            // The vertical separator between the image column and the text sits at x = 31 and is
            // always drawn.
            Point start2 = new Point(kMenuImageWidth + kMarginBeforeImage + kMarginBeforeLine, 0);
            Point end2 = new Point(kMenuImageWidth + kMarginBeforeImage + kMarginBeforeLine, this.Height);
            e.Graphics.DrawLine(BorderPen, start2, end2);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseMove"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Setting the selection to the row under the pointer, or to null over empty space,
            // triggers the brush reset and repaint through the SelectedIndexChanged handler.
            mMenuList.SelectedItem = GetItemAt(e.Location);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseLeave"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            mMenuList.SelectedItem = null;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseClick"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            // Only the left button activates a row. Clicking empty space does nothing.
            if (e.Button == MouseButtons.Left)
            {
                MenuPanelItem item = GetItemAt(e.Location);
                if (item != null)
                {
                    item.PerformClick();
                }
            }
        }

        /// <summary>
        /// Processes a dialog key.
        /// </summary>
        /// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys"/> values that represents the key to process.</param>
        /// <returns>
        /// true if the character was processed by the control; otherwise, false.
        /// </returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            foreach (MenuPanelItem item in mMenuList)
            {
                // Matches when the item's shortcut equals the pressed key with the Alt bit ignored
                // on both sides, and Alt is the only modifier held. Every matching item is
                // clicked, and the key is still passed on to the base handler afterwards.
                if ((item.ShortcutKeys & ~Keys.Alt) == (keyData & ~Keys.Alt) && ModifierKeys == Keys.Alt)
                {
                    item.PerformClick();
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A new width changes the selected row's rectangle, so the gradient brush would no
            // longer fit it.
            DisposeSelectedBrush();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // The stock text brushes and the string format are not released here.
                DisposeSelectedPen();
                DisposeSelectedBrush();
                DisposeBorderPen();
            }
        }
        #endregion
    }
}

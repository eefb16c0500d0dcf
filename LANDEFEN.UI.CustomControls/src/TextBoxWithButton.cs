/*
 * A control that looks like a text box and paints its own box, an optional image, its Text and a
 * row of coloured StringInfo segments, with a drop-down arrow button at the right edge. Painting
 * decides whether anything was cut off and records it in mShowTooltip; the next mouse move then
 * shows a tooltip holding the full Text and segments, and leaving the control hides it. Mouse down
 * and up on the arrow are re-raised as ButtonDown and ButtonUp, with this control as sender. The
 * button is resized on every layout and size change.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using LANDEFEN.UI.CustomControls;
using VisualStyles = System.Windows.Forms.VisualStyles;

namespace LANDEFEN.UI.CustomControls
{
    public class TextBoxWithButton : UserControl
    {
        const int kButtonWidth = 17;
        const int kDuration = 2000;

        static TextFormatFlags msTextFormatFlags =
            TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine |
            TextFormatFlags.TextBoxControl | TextFormatFlags.VerticalCenter;

        /// <summary>
        /// A panel drawn as a combo-box drop-down button; mArrowState follows the mouse and
        /// Enabled, so each repaint shows the matching visual state.
        /// </summary>
        class ArrowButton : Panel
        {
            VisualStyles.ComboBoxState mArrowState = VisualStyles.ComboBoxState.Normal;

            public ArrowButton()
            {
                DoubleBuffered = true;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Rectangle rect = new Rectangle(0, 0, Width, Height);
                ComboBoxDrawHelper.DrawDropDownButton(e.Graphics, rect, mArrowState);
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                // This is set on each move, so the button shows the arrow cursor whatever cursor
                // the surrounding control uses.
                Cursor.Current = Cursors.Arrow;
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                base.OnMouseEnter(e);
                mArrowState = VisualStyles.ComboBoxState.Hot;
                Invalidate();
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                mArrowState = VisualStyles.ComboBoxState.Pressed;
                Invalidate();
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                // Release returns the button to Normal even while the pointer is still over it,
                // until the next MouseEnter makes it Hot again.
                mArrowState = VisualStyles.ComboBoxState.Normal;
                Invalidate();
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                mArrowState = VisualStyles.ComboBoxState.Normal;
                Invalidate();
            }

            protected override void OnEnabledChanged(EventArgs e)
            {
                base.OnEnabledChanged(e);
                mArrowState = Enabled ? VisualStyles.ComboBoxState.Normal :
                    VisualStyles.ComboBoxState.Disabled;
                Invalidate();
            }
        }

        V12ToolTip mToolTip;
        /// <summary>
        /// This is recomputed from scratch on each paint; it is true when the text or a segment was
        /// drawn narrower than its measured width.
        /// </summary>
        bool mShowTooltip = false;
        ArrowButton mButton;
        Image mImage;
        StringInfo[] mStringInfoList;
        /// <summary>
        /// -1 means no cap on the width given to Text.
        /// </summary>
        int mTextWidth = -1;
        Color mBorderColor = Color.FromArgb(127, 157, 185);

        public int TextWidth
        {
            get { return mTextWidth; }
            set { mTextWidth = value; }
        }

        public StringInfo[] StringInfoList
        {
            get { return mStringInfoList; }
            set 
            {
                mStringInfoList = value;
                Invalidate();
                // Invalidate followed by Update repaints immediately instead of waiting for the
                // next paint message.
                Update();
            }
        }

        [System.ComponentModel.Browsable(true)] 
        public override string Text
        {
            get { return base.Text; }
            set
            {
                if (base.Text != value)
                {
                    base.Text = value;
                    Invalidate();
                    Update();
                }
            }
        }

        public Image Image
        {
            get { return mImage; }
            set
            {
                mImage = value;
                Invalidate();
                Update();
            }
        }

        public Rectangle ButtonBound
        {
            get
            {
                // The position is relative to this control's client area, as set by UpdateButton.
                return new Rectangle(mButton.Location, mButton.Size);
            }
        }

        public event MouseEventHandler ButtonDown;
        public event MouseEventHandler ButtonUp;

        public TextBoxWithButton()
        {
            SetStyle(ControlStyles.Selectable, true);
            Margin = new System.Windows.Forms.Padding(3);
            AutoScaleMode = AutoScaleMode.None;
            AutoSize = false;
            DoubleBuffered = true;

            mButton = new ArrowButton();
            // The arrow button is a child control, so its mouse events do not reach this control's
            // own mouse handlers; these handlers re-raise them.
            mButton.MouseDown += new MouseEventHandler(ButtonMouseDown);
            mButton.MouseUp += new MouseEventHandler(ButtonMouseUp);
            Controls.Add(mButton);
        }

        void ButtonMouseUp(object sender, MouseEventArgs e)
        {
            if (ButtonUp != null)
            {
                ButtonUp(this, e);
            }
        }

        void ButtonMouseDown(object sender, MouseEventArgs e)
        {
            if (ButtonDown != null)
            {
                ButtonDown(this, e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The tooltip is created once per hover: mToolTip stays non-null until OnMouseLeave
            // clears it, so further moves do nothing.
            if (mShowTooltip && mToolTip == null)
            {
                mToolTip = new V12ToolTip();
                StringBuilder str = new StringBuilder();
                str.Append(this.Text);
                if (mStringInfoList != null)
                {
                    foreach (StringInfo si in mStringInfoList)
                    {
                        // Segments are joined to Text with two spaces; for example, Text "ab" with
                        // segments "c" and "d" gives "ab  c  d".
                        str.Append("  " + si.Text);
                    }
                }
                mToolTip.Show(str.ToString(), kDuration);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (mToolTip != null && mToolTip.Active)
            {
                mToolTip.Hide();
                mToolTip = null;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateButton();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            UpdateButton();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                // Returning false leaves the arrow keys unprocessed as dialog keys, so they are
                // not used for dialog navigation.
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void UpdateButton()
        {
            if (mButton != null)
            {
                int offset = 1;
                // Without visual-style combo rendering the inset doubles from 1 to 2. At Height 21
                // the button is 17 by 19 at x = Width - 18, y = 1; otherwise it is 17 by 17 at x =
                // Width - 19, y = 2.
                if (!ComboBoxRenderer.IsSupported)
                {
                    offset *= 2;
                }
                mButton.Size = new Size(kButtonWidth, Height - offset * 2);
                mButton.Location = new Point(Width - kButtonWidth - offset, offset);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            mShowTooltip = false;

            ComboBoxDrawHelper.DrawTextBox(e.Graphics, ClientRectangle, false, Enabled,BackColor);

            // This is the area left for content. With the Margin of 3 set in the constructor and
            // Width 120, it starts 3 pixels in and is 120 - 6 - 17 = 97 wide; each drawn piece
            // advances X and shrinks Width.
            Rectangle rectText = new Rectangle(Margin.Left, Margin.Top, 
                Width - Margin.Horizontal - kButtonWidth, Height - Margin.Vertical);
            if (mImage != null)
            {
                Size size;
                GraphicsHelper.AutoFitItemImage(mImage, rectText, out size);
                e.Graphics.DrawImage(mImage, new Rectangle(rectText.Left, rectText.Top, 
                    size.Width, size.Height), 0, 0, mImage.Width, mImage.Height, GraphicsUnit.Pixel);
                rectText.X += size.Width;
                rectText.Width -= size.Width;
            }
            if (!string.IsNullOrEmpty(Text))
            {
                Size size = TextRenderer.MeasureText(Text, Font);
                int width = size.Width; 
                if (mTextWidth < width)
                {
                    mShowTooltip = true;
                }
                // The drawn width is the measured width capped by TextWidth, then clipped to the
                // space left, with an ellipsis if the text is cut.
                width = mTextWidth == -1 ? width : Math.Min(width, mTextWidth);
                Rectangle rect = new Rectangle(rectText.X, 0, Math.Min(width, rectText.Width),
                    Height >> 1 << 1);// make it even, or in some dpi it draw up a pixel
                TextRenderer.DrawText(e.Graphics, Text, Font, rect, Color.Black, msTextFormatFlags);

                // X advances by the capped width even if clipping drew less, so the remaining
                // width can reach zero or go below it.
                rectText.X += width;
                rectText.Width -= width;
            }
            if (mStringInfoList != null)
            {
                for (int i = 0; i < mStringInfoList.Length; i++)
                {
                    // Once no room is left, the remaining segments are skipped and marked as
                    // clipped.
                    if (rectText.Width <= 0)
                    {
                        mShowTooltip = true;
                        return;
                    }
                    StringInfo si = mStringInfoList[i];
                    int twidth = TextRenderer.MeasureText(si.Text, Font).Width;
                    // Each segment gets at most its own Width, except the last, which may use all
                    // the remaining space; both are then limited to the measured width. For
                    // example, 50 pixels left, Width 40 and text 60 wide draws 40 pixels and sets
                    // the tooltip flag.
                    int textWidth = (i == mStringInfoList.Length - 1) ? rectText.Width : Math.Min(rectText.Width, si.Width);
                    textWidth = Math.Min(textWidth,twidth);
                    if (textWidth < twidth)
                    {
                        mShowTooltip = true;
                    }

                    TextRenderer.DrawText(e.Graphics, si.Text, Font, new Rectangle(
                        rectText.X, 0, textWidth, Height >> 1 << 1), si.Color, msTextFormatFlags);
                    rectText.X += textWidth;
                    rectText.Width -= textWidth;
                }
            }
        }
    }
}

/*
 * Combines a borderless TextBox and an image button into one control that looks like a single text
 * box with a clear button at its right edge. The constructor builds both children, wires their
 * events and lays them out, and the layout runs again on every size change. The control's Text
 * property and TextChanged event forward to the inner text box. Typing shows the clear button and
 * emptying the text hides it. Clicking the button empties the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace LANDEFEN.UI.CustomControls
{
    public class ResetTextBox : UserControl
    {
        private const int kPadding = 2;
        private const int kClearButtonWidth = 18;

        private ToolTip mToolTip;
        private TextBox mInputTextBox;
        private Button mClearButton;

        public ResetTextBox()
        {
            // The one-pixel padding keeps the right-docked clear button inside the border drawn in
            // OnPaintBackground.
            Padding = new Padding(1);
            BackColor = Color.White;

            InitializeInputTextBox();
            InitializeClearButton();
            InitializeToolTip();

            Controls.Add(mInputTextBox);
            Controls.Add(mClearButton);

            AlignInputTextBoxAndClearButton();
        }

        public new String Text
        {
            get { return mInputTextBox.Text; }
            set { mInputTextBox.Text = value; }
        }

        public new event EventHandler TextChanged
        {
            add { mInputTextBox.TextChanged += value; }
            remove { mInputTextBox.TextChanged -= value; }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            var bounds = new Rectangle(ClientRectangle.Location,
                new Size(ClientRectangle.Width, ClientRectangle.Height));
            // Visual-style rendering is used when it is available; otherwise a plain inset border
            // in the Control color is drawn over the same client rectangle.
            if (TextBoxRenderer.IsSupported)
            {
                TextBoxRenderer.DrawTextBox(e.Graphics, bounds,
                    TextBoxState.Normal);
            }
            else
            {
                ControlPaint.DrawBorder(e.Graphics, bounds,
                    SystemColors.Control, ButtonBorderStyle.Inset);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            AlignInputTextBoxAndClearButton();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (mToolTip != null) mToolTip.Dispose();
            }
        }

        private void AlignInputTextBoxAndClearButton()
        {
            // Example: with Height 24 and an inner box 20 high, the box sits at (2, 2). With Width
            // 200 and a right padding of 1, its width is 200 - 2 - 18 - 2 - 1 = 177, which leaves
            // room for the 18-pixel button.
            mInputTextBox.Location = new Point(kPadding, (Height - mInputTextBox.Height)/2);
            mInputTextBox.Width = Width - mInputTextBox.Location.X - kClearButtonWidth - kPadding - Padding.Right;
            mClearButton.Dock = DockStyle.Right;
            mClearButton.Width = kClearButtonWidth;
        }

        private void ClearButtonClickedHandler(Object sender, EventArgs e)
        {
            mInputTextBox.Text = "";
            // After clearing, focus moves back to the input box.
            mInputTextBox.Focus();
        }

        private void ClearButtonMouseEnterHandler(Object sender, EventArgs e)
        {
            Cursor = Cursors.Default;
        }

        private void InputTextBoxTextChangedHandler(Object sender, EventArgs e)
        {
            Text = mInputTextBox.Text;
            // The clear button is shown only while there is text to clear.
            mClearButton.Visible = mInputTextBox.Text.Length != 0;
        }

        private void InitializeInputTextBox()
        {
            mInputTextBox = new TextBox();
            mInputTextBox.Margin = new Padding(0);
            mInputTextBox.TabIndex = 0;
            mInputTextBox.BorderStyle = BorderStyle.None;
            mInputTextBox.TextChanged += InputTextBoxTextChangedHandler;
        }

        private void InitializeClearButton()
        {
            mClearButton = new Button();
            mClearButton.BackgroundImage = Properties.Resources._124_Delete_16;
            mClearButton.BackgroundImageLayout = ImageLayout.Center;
            mClearButton.FlatStyle = FlatStyle.Standard;
            mClearButton.Text = "";
            mClearButton.Margin = new Padding(0);
            mClearButton.TabIndex = 1;
            mClearButton.Click += ClearButtonClickedHandler;
            mClearButton.MouseEnter += ClearButtonMouseEnterHandler;
            // The button starts hidden because the input box starts empty; the TextChanged handler
            // toggles it from then on.
            mClearButton.Visible = false;
        }

        private void InitializeToolTip()
        {
            mToolTip = new ToolTip();
            // AutoPopDelay is in milliseconds, so the tip stays up for four seconds. Reshowing
            // waits half the standard initial delay.
            mToolTip.AutoPopDelay = 4000;
            mToolTip.InitialDelay = V12ToolTip.StandardDelay;
            mToolTip.ReshowDelay = V12ToolTip.StandardDelay/2;
            mToolTip.SetToolTip(mClearButton, StringTable.ClearButtonToolTip);
        }
    }
}

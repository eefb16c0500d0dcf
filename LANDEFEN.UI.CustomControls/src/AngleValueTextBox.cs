/*
 * Text box for typing an AngleSlider angle. Keystrokes are narrowed to digits, minus, point and
 * backspace. Each edit that parses moves the slider's circle tick to the clamped value straight
 * away, but the slider's AngleValue changes only when Enter is pressed or focus leaves. At that
 * point the text is committed and rewritten rounded to two decimals. IsInputKey claims Enter,
 * Delete, Backspace, digit and clipboard keys so they reach the box instead of being taken as
 * navigation or dialog keys.
 */
using System;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    internal class AngleValueTextBox : TextBox
    {
        private AngleSlider mAngleSlider;
        /// <summary>
        /// Last value parsed in OnTextChanged; a failed TryParse leaves it at 0.
        /// </summary>
        private float mUIValue;

        private const char kMinusKey = '-';
        private const char kZeroKey = '0';
        private const char kNineKey = '9';
        private const char kPointKey = '.';
        /// <summary>
        /// Characters with codes below backspace are rejected by OnKeyPress, so control characters
        /// other than backspace never reach the text.
        /// </summary>
        private const char kBackSpaceKey = (char)8;

        static AngleValueTextBox()
        {
            // A static constructor runs once for the type before its first use, so this
            // registration happens once however many boxes are created.
            LANDEFEN.UI.CustomControls.MessageFilter.RegisterFocusType(typeof(AngleValueTextBox), false);
        }

        public AngleValueTextBox(AngleSlider slider)
            : base()
        {
            mAngleSlider = slider;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Accepted characters are backspace, '-' and '.' (adjacent codes, so nothing lies
            // between them), and '0' to '9'. Any other key is marked Handled and dropped. '-' and
            // '.' can still land anywhere and repeat, so the text may not parse; the commit step
            // handles that.
            if ((e.KeyChar < kBackSpaceKey)
                || (e.KeyChar > kBackSpaceKey && e.KeyChar < kMinusKey)
                || (e.KeyChar > kPointKey && e.KeyChar < kZeroKey)
                || (e.KeyChar > kNineKey))
            {
                e.Handled = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                UpdateValueFromTextBox();
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Leaving the box tells the circle widget first and then commits, so losing focus has
            // the same effect as pressing Enter.
            mAngleSlider.AngleWidget.LostCircleFocus();
            UpdateValueFromTextBox();
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            SelectAll();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Preview only: the tick follows the text but the slider's value is untouched until
            // commit. With Minimum -90 and Maximum 90, typing 120 moves the tick to 90.
            if (float.TryParse(Text, out mUIValue))
            {
                float roundValue = mAngleSlider.AngleMap.CheckInputAngleValue(mUIValue);
                mAngleSlider.CirclePanel.UpdateTickPosition(roundValue);               
            }
            base.OnTextChanged(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Get the key value.
            Keys k = keyData;

            // Determine if Ctrl is pressed.
            bool ctrlPressed = (k & Keys.Control) != Keys.None;

            // Remove modifier keys.
            k &= ~Keys.Control;
            k &= ~Keys.Alt;
            k &= ~Keys.Shift;

            if (k == Keys.Enter)
            {
                return true;
            }
            if (k == Keys.Delete || k == Keys.Back)
            {
                return true;
            }
            // This uses keyData with the modifiers still set, so a held modifier pushes the number
            // above these ranges and the key falls through to the checks below.
            int keyNumber = ((int)keyData);
            if ((keyNumber >= 0x60 && keyNumber <= 0x6f) || (keyNumber >= 0xba && keyNumber <= 0xe2) ||
                ((keyNumber >= 0x30) && (keyNumber <= 0x39)))
            {
                return true;
            }
            if (ctrlPressed)
            {
                switch (k)
                {
                    // Ctrl+A too: Mono's text box selects all only once the key reaches it.
                    case Keys.A:
                    case Keys.C:
                        return true;

                    case Keys.V:
                        return true;

                    case Keys.X:
                        return true;
                }
            }

            // Keys not claimed above keep the standard TextBox decision.
            if (base.IsInputKey(keyData))
            {
                return true;
            }
            return false;
        }
        
        private void UpdateValueFromTextBox()
        {    
            float newAngleValue = 0.0f;
         
            try
            {
                // Text that float.Parse rejects, such as an empty box or a lone '-', goes to the
                // catch, which restores the slider's current value.
                newAngleValue = float.Parse(this.Text);
                mAngleSlider.AngleValue = newAngleValue;
                // The value is read back from the slider rather than reusing newAngleValue, so the
                // box shows what the slider holds after the assignment. Setting Text runs
                // OnTextChanged again, which moves the tick to match.
                Text = Math.Round(mAngleSlider.AngleValue, 2).ToString();
            }
            catch (System.Exception)
            {
                // On a bad entry the box reverts to the slider's value, rounded to two decimals.
                float actualValue = (float)Math.Round(mAngleSlider.AngleValue, 2);
                Text = actualValue.ToString();
            }
        }
    }
}

using System;
using System.Windows.Forms;


namespace LANDEFEN.UI.CustomControls {
    /// <summary>
    /// A textbox control designed to display numeric values
    /// <para>Users may select the number of decimal places to display</para>
    /// </summary>
    public class ValueTextBox : V12TextBox {
        private const char kPointKey = '.';
        private const char kNegativeKey = '-';

        ///<summary>Raised when the Value property of the ValueTextBox is changed</summary>
        private EventHandler mValueChanged;

        /// <summary>
        /// When true, UpdateValue skips clamping even when both limits are set.
        /// </summary>
        private bool mIgnoreValueRange;
        ///<summary>Behavior flag to enable responses to up and down cursor keys</summary>
        private bool mUpDownKeyUpdateValue;
        ///<summary>Maximum value displayed by the ValueTextBox</summary>
        private float mMaximum;
        ///<summary>Minimum value displayed by the ValueTextBox</summary>
        private float mMinimum;
        ///<summary>Value displayed by the ValueTextBox</summary>
        private float mValue;
        ///<summary>Decimal places displayed in the ValueTextBox</summary>
        private int mDecimalPlaces;

        protected bool mSupportCharacters;

        ///<summary>Set/get the maximum value allowed in the ValueTextBox</summary>
        public float Maximum {
            get {
                return mMaximum;
            }
            set {
                mMaximum = value;
                // Changing a limit re-clamps the current value, which may raise ValueChanged. Text
                // is not refreshed until UpdateText runs.
                UpdateValue(mValue);
            }
        }

        ///<summary>Set/get the minimum value allowed in the ValueTextBox</summary>
        public float Minimum {
            get {
                return mMinimum;
            }
            set {
                mMinimum = value;
                UpdateValue(mValue);
            }
        }

        /// <summary>
        /// Clamps value to be within [minimum, maximum]
        /// </summary>
        public float Clamp(float value, float maximum, float minimum) {
            // Argument order is maximum, then minimum. When minimum is above maximum, minimum
            // wins. For example, Clamp(12, 10, 0) gives 10.
            return Math.Max(Math.Min(maximum, value), minimum);
        }

        public event EventHandler ValueChanged {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                mValueChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                mValueChanged -= value;
            }
        }

        /// <summary>
        /// Raises the ValueChanged event.
        /// <para>Called when the Value property of the ValueTextBox has been changed.</para>
        /// </summary>
        protected void OnValueChanged(EventArgs e) {
            if (mValueChanged != null) {
                mValueChanged(this, e);
            }
        }

        ///<summary>Returns or sets the current value of the control</summary>
        public float Value {
            get {
                return mValue;
            }
            set {
                // Text is reformatted even when the clamped value did not change.
                UpdateValue(value);
                UpdateText();
            }
        }

        ///<summary>Specifies how many decimal places this control displays</summary>
        public int DecimalPlaces {
            get {
                return mDecimalPlaces;
            }
            set {
                if (mDecimalPlaces != value) {
                    mDecimalPlaces = value;
                    UpdateText();
                }
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e) {
            base.OnKeyPress(e);

            if (mSupportCharacters) {
                return;
            }

            // Only digits, backspace, '.' and '-' get through while no modifier is held. Their
            // position is not checked; parsing decides later.
            if (ModifierKeys == 0 && !Char.IsDigit(e.KeyChar) && e.KeyChar != 0x08 && e.KeyChar != kPointKey && e.KeyChar != kNegativeKey) {
                e.Handled = true;
            }
        }

        public bool UpDownKeyUpdateValue {
            get {
                return mUpDownKeyUpdateValue;
            }
            set {
                mUpDownKeyUpdateValue = value;
            }
        }

        public float Increment {
            get {
                return mIncrement;
            }
            set {
                mIncrement = value;
            }
        }

        /// <summary>
        /// Returning false lets Up and Down reach ProcessDialogKey instead of moving the caret.
        /// </summary>
        protected override bool IsInputKey(Keys keyData) {
            if (mUpDownKeyUpdateValue) {
                if (keyData == Keys.Up || keyData == Keys.Down) {
                    return false;
                }
            }
            return base.IsInputKey(keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData) {
            if (mUpDownKeyUpdateValue) {
                if (keyData == Keys.Up) {
                    // Steps from the stored value, not the typed text, so unconfirmed edits are
                    // overwritten.
                    float temp = mValue + mIncrement;
                    UpdateValue(temp);
                    UpdateText();
                    return true;
                }
                else if (keyData == Keys.Down) {
                    float temp = mValue - mIncrement;
                    UpdateValue(temp);
                    UpdateText();
                    return true;
                }
            }
           

            // Enter commits the typed text and Escape restores the stored value. Both apply only
            // while edited; otherwise the keys go on to the form.
            if (Modified) {
                if (keyData == Keys.Enter) {
                    GetValueFromText();
                    UpdateText();
                    Modified = false;
                    return true;
                }
                else if (keyData == Keys.Escape) {
                    UpdateText();
                    Modified = false;
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        private void GetValueFromText() {
            try {
                if (Modified) { 
                    ProcessTextInput();
                }
            }
            catch(ArgumentException) {
				Modified = false;
                UpdateText();
            }
		}

        protected override void OnLostFocus(EventArgs e) {
            GetValueFromText();
            UpdateText();
			Modified = false;
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Converts the text in the textbox to a value
        /// </summary>
        protected virtual void ProcessTextInput() {
            float num;
            // Text that does not parse in the current culture leaves the value unchanged. The
            // caller's UpdateText then restores the old text.
            if (!String.IsNullOrEmpty(Text) && float.TryParse(Text, out num)) {
                UpdateValue(num);
            }
        }

        protected void UpdateValue(float newValue) {
            if (!mIgnoreValueRange) {
                // -1 means "no limit". Clamping needs both limits set, so Minimum -1 with Maximum
                // 10 does not clamp, and a real limit of -1 cannot be used.
                if (mMinimum != -1 && mMaximum != -1) {
                    newValue = Clamp(newValue, mMaximum, mMinimum);
                }
            }

            // ValueChanged fires only when the stored value actually changes.
            if (mValue != newValue) {
                mValue = newValue;
                OnValueChanged(EventArgs.Empty);
            }
        }

        ///<summary>Changes the text based on the state of the control</summary>
        public virtual void UpdateText() {
            Text = FormatValue(mValue);
        }

        private string FormatValue(double value) {
            // Math.Round rounds halves to even and throws when DecimalPlaces is outside 0 to 15.
            // ToString drops trailing zeros, so 2.50 shows as "2.5".
            value = Math.Round(value, mDecimalPlaces);
            return value.ToString();
        }

        private bool mKeyDownUpdateValue = true;
        private float mIncrement = 1.0f;

        /// <summary>
        /// Constructor for ValueTextBox.
        /// <para>Initializes the value and value limits</para>
        /// </summary>
        public ValueTextBox() {
            // Both limits start at -1, so no clamping happens until both are set.
            mValue = 0;
            mMaximum = -1;
            mMinimum = -1;
            BackColor = System.Drawing.Color.White;
		}

        ///<summary>Behavior flag to enable responses to certain key pressed</summary>
        public virtual bool KeyDownUpdateValue {
            get {
                return mKeyDownUpdateValue;
            }
            set {
                mKeyDownUpdateValue = value;
            }
        }

        public virtual bool IgnoreValueRange {
            get { return mIgnoreValueRange; }
            set { mIgnoreValueRange = value; }
        }
    }
}

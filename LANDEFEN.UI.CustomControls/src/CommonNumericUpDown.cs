/*
 * Holds a decimal value that Constrain keeps within [Minimum, Maximum], and mirrors it into Text
 * through UpdateEditText. The text shows the value with DecimalPlaces, or is empty while
 * Indeterminate. Text the user types is read back only when needed: while UserEdit is set, the
 * Value getter, the up and down buttons and UpdateEditText first call ParseEditText. ParseEditText
 * parses with the current culture and keeps the old value on bad input. Setting Minimum or Maximum
 * pulls the other bound along when the two would cross, then assigns Value again so the value is
 * clamped. Between BeginInit and EndInit the text is not updated.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Numeric up-down box on CommonUpDownBase: a decimal value kept between Minimum and Maximum,
    /// stepped by Increment and shown with DecimalPlaces. While Indeterminate
    /// the box shows no number.
    /// </summary>
    public class CommonNumericUpDown : CommonUpDownBase, ISupportInitialize
    {
        /// <summary>
        /// Key of the ValueChanged handler in the component's Events list.
        /// </summary>
        private static readonly object msValueChangedEvent = new object();

        private decimal mValue;
        private decimal mMinimum;
        /// <summary>
        /// With these defaults the range is 0 to 100 and each step is 1.
        /// </summary>
        private decimal mMaximum = 100m;
        private decimal mIncrement = 1m;
        private int mDecimalPlaces;
        private bool mIndeterminate;
        private bool mInitializing;

        public event EventHandler ValueChanged
        {
            add { Events.AddHandler(msValueChangedEvent, value); }
            remove { Events.RemoveHandler(msValueChangedEvent, value); }
        }

        public decimal Value
        {
            get
            {
                // A pending typed text is parsed and reformatted before the value is returned, so
                // reading Value commits the user's edit.
                if (UserEdit)
                {
                    ValidateEditText();
                }
                return mValue;
            }
            set
            {
                decimal val = Constrain(value);
                // ValueChanged is raised only when the value actually changes after clamping. The
                // text is rebuilt either way, so a typed number outside the range is replaced by
                // the clamped one.
                if (mValue != val)
                {
                    mValue = val;
                    OnValueChanged(EventArgs.Empty);
                }
                UpdateEditText();
            }
        }

        public decimal Minimum
        {
            get { return mMinimum; }
            set
            {
                mMinimum = value;
                // Example: with range 0..100, setting Minimum to 150 moves Maximum to 150 as well,
                // and Value = mValue then raises the value to 150.
                if (mMaximum < mMinimum)
                {
                    mMaximum = mMinimum;
                }
                Value = mValue;
            }
        }

        public decimal Maximum
        {
            get { return mMaximum; }
            set
            {
                mMaximum = value;
                if (mMinimum > mMaximum)
                {
                    mMinimum = mMaximum;
                }
                // Assigning the stored value again clamps it to the new range and raises
                // ValueChanged only if clamping moved it.
                Value = mValue;
            }
        }

        public decimal Increment
        {
            get { return mIncrement; }
            // Not checked: a zero increment makes the buttons do nothing, and a negative one
            // reverses them.
            set { mIncrement = value; }
        }

        public int DecimalPlaces
        {
            get { return mDecimalPlaces; }
            set
            {
                mDecimalPlaces = value;
                UpdateEditText();
            }
        }

        /// <summary>
        /// The box shows decimal numbers only.
        /// </summary>
        public bool Hexadecimal
        {
            get { return false; }
        }

        public bool Indeterminate
        {
            get { return mIndeterminate; }
            set
            {
                mIndeterminate = value;
                UpdateEditText();
            }
        }

        /// <summary>
        /// Between BeginInit and EndInit the text is not rebuilt; EndInit shows the value.
        /// </summary>
        public void BeginInit()
        {
            mInitializing = true;
        }

        public void EndInit()
        {
            mInitializing = false;
            // Assigning the stored value clamps it to the bounds set during initialisation. Now
            // that mInitializing is false, it also writes the text.
            Value = mValue;
        }

        public override void UpButton()
        {
            // The typed text is read first, so the step starts from what the user sees. Example:
            // typed 7.5 with Increment 1 gives 8.5, which is then clamped.
            if (UserEdit)
            {
                ParseEditText();
            }
            Value = mValue + mIncrement;
        }

        public override void DownButton()
        {
            if (UserEdit)
            {
                ParseEditText();
            }
            Value = mValue - mIncrement;
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[msValueChangedEvent];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// Takes the number the user typed; text that is not a number leaves the value as it was.
        /// </summary>
        protected virtual void ParseEditText()
        {
            try
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    // Uses the current culture, so the decimal separator follows the user's
                    // regional settings.
                    decimal val = decimal.Parse(Text, CultureInfo.CurrentCulture);
                    // Cleared before Value is set; otherwise the setter's UpdateEditText would
                    // call ParseEditText again on the same text.
                    UserEdit = false;
                    Value = val;
                }
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }
            finally
            {
                // Cleared on every path, including empty or unparsable text, so that text is
                // dropped and the next UpdateEditText shows the old value.
                UserEdit = false;
            }
        }

        protected virtual string GetNumberText(decimal num)
        {
            return NumberToStringHelper.GetStringFromNumber(num, mDecimalPlaces);
        }

        protected override void ValidateEditText()
        {
            ParseEditText();
            // Rewrites the text from the value, so text that did not parse is replaced by the last
            // good number.
            UpdateEditText();
        }

        protected override void UpdateEditText()
        {
            // During initialisation the text is left alone; EndInit writes it once at the end.
            if (mInitializing)
            {
                return;
            }
            if (UserEdit)
            {
                ParseEditText();
            }
            // An indeterminate box shows empty text, but mValue is kept and comes back when
            // Indeterminate is cleared.
            Text = mIndeterminate ? string.Empty : GetNumberText(mValue);
        }

        private decimal Constrain(decimal value)
        {
            // Minimum is checked first. The bound setters keep Minimum <= Maximum, so the two
            // checks never pull the value in opposite directions.
            if (value < mMinimum)
            {
                value = mMinimum;
            }
            if (value > mMaximum)
            {
                value = mMaximum;
            }
            return value;
        }
    }
}

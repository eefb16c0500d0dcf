/*
 * Shows a numeric value converted through an optional units converter, with the unit abbreviation
 * appended, and parses typed text back into the value. Typed input is checked by CheckInputValue,
 * which falls back to the last converted text when parsing fails.
 */
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.CoreImp;
using LANDEFEN.UI.CustomControls;
 
namespace LANDEFEN.UI.UILib
{
    public class UnitValueTextBox : ValueTextBox
    {
        private const char kEnterKey = (char)13;
        private const char kESCKey = (char)27;

        private AUnitsConverter mConverter = null;
        private string mText = string.Empty;

        public UnitValueTextBox()
        {
            mSupportCharacters = true;
        }

        public AUnitsConverter CurrentConverter
        {
            get { return mConverter; }
            set { mConverter = value; }
        }

        public override void UpdateText()
        {
            if (mConverter == null)
            {
                this.Text = base.Value.ToString("F" + base.DecimalPlaces.ToString());
                return;
            }

            Text = mConverter.ConvertTo(base.Value).ToString("F" + base.DecimalPlaces.ToString()) + mConverter.AbbreviativeName;
            // mText is recorded only on the converter path, so without a converter, rejected input
            // falls back to whatever mText last held.
            mText = this.Text;
        }

        protected override void ProcessTextInput()
        {
            CheckInputValue();
        }

        private void CheckInputValue()
        {
            if (string.IsNullOrEmpty(this.Text))
            {
                UpdateText();
                SelectAll();
                Focus();
                return;
            }

            AUnitsConverter converter;

            // Text the parser reports as unitless gets the current unit appended, so the typed
            // number is read in that unit.
            if (mConverter != null && UnitParser.TryParseUnit(Text, out converter) && (converter == Core.UnitsManager.UnitlessConverter))
                Text += mConverter.AbbreviativeName;

            // Unchanged text skips parsing entirely.
            if (mText != this.Text)
            {
                float v;
                if (UnitParser.TryParse(Text, out v))
                    base.UpdateValue(v);
                else
                    Text = mText;
            }
        }

        public override bool KeyDownUpdateValue
        {
            get
            {
                 return false; 
            }
        }
    }
}

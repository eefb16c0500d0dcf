/*
 * Offers line weights in a number combo box that combines a fixed list of standard weights with
 * custom values typed by the user. Custom values go into a static list shared by every instance.
 * Boxes created later list them first, and an existing box inserts one when its text parses to a
 * value from that list. Parsing strips a trailing unit text before converting to float, and the
 * bounds given to the base class are 0.1 and 500.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
    public class LineWeightComboBox : NumberComboBox
    {
        private static Regex msRegex;
        private static List<float> msCustomSizeList = new List<float>();
        static LineWeightComboBox()
        {
            // Built once for the class. The Value group takes everything before the trimmed unit
            // text, which may be followed by whitespace at the end; matching ignores case and runs
            // right to left, from the end of the string.
            string pattern = String.Format(@"(?<Value>.*)(?<Unit>{0}\s*$)", PostFix.Trim());
            msRegex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
        }
        public LineWeightComboBox()
        {            
            this.BeginUpdate();
            // Custom values come first, newest first, followed by the standard weights.
            foreach (float num in msCustomSizeList)
            {
                this.Add(new NumberComboBoxItem(num, PostFix));
            }
            foreach (float num in LineWeightComboBox.kLineWeights)
            {
                this.Add(new NumberComboBoxItem(num, PostFix));
            }
            this.EndUpdate();
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            float num;
            // Inserts the value only when it is already in the shared custom list and this box
            // does not yet show it, which updates boxes created before the value was added.
            if (TryParseString(Text, out num) && msCustomSizeList.Contains(num))
            {
                foreach (IComboBoxItem item in this)
                {
                    if (num == (float)item.Tag)
                        return;
                }
                this.Insert(0, new NumberComboBoxItem(num, PostFix));
            }
        }
        protected override string ToolTip
        {
            get { return String.Empty; }
        }
        protected override int CustomNumberCount
        {
            get { return msCustomSizeList.Count; }
        }
        protected override string OverFlowMsg
        {
            get
            {
                return StringTable.LineWeightOverFlowMsg;
            }
        }
        /// <summary>
        /// Skips a value this box already lists. Otherwise it records the value at the front of the
        /// shared list and of this box.
        /// </summary>
        protected override void AddCustomNumber(float num)
        {
            foreach (IComboBoxItem item in this)
            {
                if (num == (float)item.Tag)
                    return;
            }
            msCustomSizeList.Insert(0, num);
            this.Insert(0, new NumberComboBoxItem(num, PostFix));
        }
        protected override bool TryParseString(string str, out float result)
        {
            // Without a trailing unit the whole string is parsed; float.TryParse follows the
            // current culture.
            Match match = msRegex.Match(str);
            if (match.Success)
            {
                str = match.Groups["Value"].Value;
            }
            return float.TryParse(str, out result);
        }
        protected override float MaxValue
        {
            get { return 500.0f; }
        }
        protected override float MinValue
        {
            get { return 0.1f; }
        }
        private static string PostFix
        {
            get { return StringTable.PtText; }
        }
        private static readonly float[] kLineWeights = new float[]{.1f, .5f, .71f, 1, 1.5f, 2, 3, 4, 6, 8, 10};
    }
}

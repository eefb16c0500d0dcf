using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
    /// <summary>
    /// A custom control representing the font size combo box where the user  can change the font size property of text.
    /// </summary>
    public class FontSizeComboBox : NumberComboBox
    {
		/// <summary>
		/// Font size post fix.
		/// </summary>
		private static string PostFix
		{
			get
			{
                return StringTable.PtText;
			}
		}

		/// <summary>
		/// Font size regex.
		/// </summary>
		private static Regex msRegex;

		 /// <summary>
		 /// Custom font size list.
		 /// </summary>
		 private static List<float> msCustomSizeList;

		/// <summary>
		/// Fixed font size list.
		/// </summary>
		private static readonly float[] kFontSizes;

		/// <summary>
		/// The custom list is static, so sizes a user adds in one combo box appear in every combo
		/// box created afterwards in this process.
		/// </summary>
		static FontSizeComboBox()
		{
			msCustomSizeList = new List<float>();
			kFontSizes = new float[] { 6f, 7f, 8f, 9f, 10f, 11f, 12f, 14f, 18f, 21f, 24f, 36f, 48f, 60f, 72f };
            // Matches any text ending in the point unit, e.g. "12.5 pt" gives Value "12.5 " and
            // Unit "pt"; the unit is trimmed so trailing blanks after it still match.
            string ptext = string.Format(@"(?<Value>.*)(?<Unit>{0}\s*$)", PostFix.Trim());
            // RightToLeft anchors the match at the end of the text, so only the trailing unit is
            // split off and everything before it becomes Value.
            msRegex = new Regex(ptext, RegexOptions.IgnoreCase | RegexOptions.RightToLeft);
		}

        /// <summary>
        /// Initializes a new instance of the FontSizeComboBox class.
        /// </summary>
        public FontSizeComboBox()
        {
            // Custom sizes go in before the fixed ones, so the most recently added custom size is
            // listed first.
            this.BeginUpdate();

            //add custom fontsizes
            foreach (float value in msCustomSizeList)
            {
                var size = value;
                this.Add(new NumberComboBoxItem(size, PostFix));
            }

            //add fixed fontsizes
            foreach (float value in kFontSizes)
            {
                var size = value;
                this.Add(new NumberComboBoxItem(size, PostFix));
            }
            this.EndUpdate();
        }
		/// <summary>
		/// Parses the text.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			float size;
			// Typing a size that another combo box made custom adds it here too, unless an item
			// with that size is already listed.
			if (TryParseString(this.Text, out size))
			{
				if (msCustomSizeList.Contains(size))
				{
					foreach (IComboBoxItem item in this)
					{
						// Exact float comparison; 12 and 12.0 parse to the same value, but a size
						// differing only by rounding counts as new.
						if (size == (float)item.Tag)
						{
							return;
						}
					}
					// Inserted at the top to keep custom sizes ahead of the fixed list, as the
					// constructor orders them.
					this.Insert(0, new NumberComboBoxItem(size, PostFix));
				}
			}
		}

        /// <summary>
        /// Gets the toolTip for FontSizeComboBox.
        /// </summary>
        protected override string ToolTip
        {
            get
            {
                return StringTable.FontSizeComboBoxToolTip;
            }
        }

        /// <summary>
        /// Gets the number of items containing custom fontsizes.
        /// </summary>
        protected override int CustomNumberCount
        {
            get
            {
                return msCustomSizeList.Count;
            }
        }

        /// <summary>
        /// Gets the overflow message.
        /// </summary>
        protected override string OverFlowMsg
        {
            get
            {
                return StringTable.FontSizeOverFlowMsg;
            }
        }

        /// <summary>
        /// Adds the custom fontsize.
        /// </summary>
        /// <param name="size">The fontsize to add.</param>
        protected override void AddCustomNumber(float size)
        {
            //check if the inserted item is already accessible (fixed fonts)
            foreach (IComboBoxItem item in this)
            {
                if (size == (float)item.Tag)
                {
                    return;
                }
            }

            // The shared list and this box's items are both prepended, keeping their order the
            // same.
            msCustomSizeList.Insert(0, size);
            this.Insert(0, new NumberComboBoxItem(size, PostFix));
        }

        /// <summary>
        /// Tries to retrieve the result from parsing the string.
        /// </summary>
        /// <param name="str">The string to be parsed.</param>
        /// <param name="result">The object sent back to the ValueChangedEventArgs.</param>
        /// <returns>True or false depending on whether the string could be parsed.</returns>
        protected override bool TryParseString(string str, out float result)
        {
            //check the text value pattern
            var value = "";
            // Without the unit the whole text is parsed as is, so "12" and "12pt" both give 12.
            Match match = msRegex.Match(str);
            if (match.Success)
            {
                // Get the size and unit
                value = match.Groups["Value"].Value;
                str = value;
            }

            // Parsing uses the current culture, so the decimal separator follows the user's
            // locale; text like "abc pt" fails and returns false.
            if (float.TryParse(str, out result))
                return true;

            // Did not parse size.

            return false;
        }
    }
}

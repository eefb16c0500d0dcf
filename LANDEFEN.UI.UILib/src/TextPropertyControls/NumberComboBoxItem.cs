/*
 * Wraps a float as a combo box entry. Its text is the number rounded to two decimals plus an
 * optional suffix, while Tag returns the unrounded float as an object.
 */
using System;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
    public class NumberComboBoxItem : IComboBoxItem
    {
        private string mPostFixStr;
        private float mTag = 0.0f;
        public NumberComboBoxItem(float num)
            : this(num, "")
        { }

        public NumberComboBoxItem(float num, string postfix)
        {
            mTag = num;
            mPostFixStr = postfix;
        }

        public override string ToString()
        {
            // For example, 10.256 with suffix "%" shows as "10.26%", using the current culture's
            // number format.
            return (System.Math.Round(mTag, 2).ToString() + mPostFixStr);
        }

        #region IComboBoxItem Members

        public string Text
        {
            get { return ToString(); }
        }

        public object Tag
        {
            get { return mTag; }
        }

        #endregion
    }
}

/*
 * Holds one entry for the common combo box: an optional image, the display text and a caller-owned
 * tag. MarkedText and MarkerColor make the owner draw the text in the marker color instead of its
 * normal brush.
 */
using System.Drawing;
using System;

namespace LANDEFEN.UI.CustomControls
{
    public class CommonComboBoxItem : ICommonComboBoxItem
    {
        private Image mImage;
        private string mText;
        private object mTag;
        private bool mMarkedText;
        /// <summary>
        /// Red unless changed, and used only while MarkedText is true.
        /// </summary>
        private Color mMarkerColor = Color.Red;

        /// <summary>
        /// Leaves image, text and tag null.
        /// </summary>
        public CommonComboBoxItem()
        { }

        public CommonComboBoxItem(string text)
            : this(null, text, null)
        { }

        public CommonComboBoxItem(string text, Object tag)
            : this(null, text, tag)
        { }

        public CommonComboBoxItem(Image image, string text)
            : this(image, text, null)
        { }

        public CommonComboBoxItem(Image image, string text, Object tag)
        {
            mImage = image;
            mText = text;
            mTag = tag;
        }

        /// <summary>
        /// The combo box formats the item through this, so the display text stands for the item;
        /// null text yields null.
        /// </summary>
        public override string ToString()
        {
            return mText;
        }

        #region ITextImageItem 成员

        public Image Image
        {
            get { return mImage; }
            set { mImage = value; }
        }

        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        #endregion

        public Object Tag
        {
            get { return mTag; }
            set { mTag = value; }
        }

        public virtual bool MarkedText
        {
            get { return mMarkedText; }
            set { mMarkedText = value; }
        }

        public virtual Color MarkerColor
        {
            get { return mMarkerColor; }
            set { mMarkerColor = value; }
        }
    }
}

using System.Drawing;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    ///<summary>
    ///Visual item holding a text and a tag that can be shown in a combo box.
    ///</summary>
    public class CommonTextItem : ICommonComboBoxItem
    {
        private string mText;
        private object mTag;

        #region ICommonComboListItem Members

        /// <summary>
        /// Always returns null and ignores assignments, so the combo box shows this item as text
        /// only.
        /// </summary>
        public Image Image
        {
            get { return (null); }
            set {}
        }

        /// <summary>
        /// Text and ToString both read the same field, so changing Text also changes what the combo
        /// box displays.
        /// </summary>
        public string Text
        {
            get { return (mText); }
            set { mText = value; }
        }

        #endregion ICommonComboListItem Members

        /// <summary>
        /// Initializes a new instance of a LANDEFEN.UI.UILib.CommonTextItem
        /// </summary>
        public CommonTextItem(string text)
            : this(text, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of a LANDEFEN.UI.UILib.CommonTextItem
        /// </summary>
        public CommonTextItem(string text, object tag)
        {
            mText = text;
            mTag = tag;
        }

        /// <summary>
        /// Gets the item's tag
        /// </summary>
        public object Tag
        {
            // The tag is never used by this class and is kept only for the caller to read back.
            get { return (mTag); }
            set { mTag = value; }
        }

        /// <summary>
        /// Overrides ToString
        /// </summary>
        public override string ToString()
        {
            return (mText);
        }
	}
}

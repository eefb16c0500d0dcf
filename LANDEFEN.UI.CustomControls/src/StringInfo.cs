/*
 * Holds a piece of text together with the color and width to draw it with, as a plain value type
 * with no logic.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public struct StringInfo
    {
        string mText;
        public string Text
        {
            get
            {
                return mText;
            }

            set
            {
                mText = value;
            }
        }

        Color mColor;
        public Color Color
        {
            get
            {
                return mColor;
            }

            set
            {
                mColor = value;
            }
        }

        int mWidth;
        public int Width
        {
            get
            {
                return mWidth;
            }

            set
            {
                mWidth = value;
            }
        }
        /// <summary>
        /// default(StringInfo) leaves Text null, Color empty and Width 0, so this constructor is
        /// the way to set all three at once.
        /// </summary>
        public StringInfo(string text, Color color, int width)
        {
            mText = text;
            mColor = color;
            mWidth = width;
        }
    }
}

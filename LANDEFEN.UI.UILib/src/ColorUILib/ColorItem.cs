using System.Drawing;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// Colour entry of a colour combo box: a swatch image of the colour and its name. IsDefault
    /// marks the colours the box was given at creation, as opposed to colours the user added.
    /// </summary>
    public class ColorItem : CommonComboBoxItem
    {
        private const int kSwatchSize = 16;

        private FColor mFColor;
        private bool mIsDefault;

        public ColorItem(FColor color, string text)
            : this(color, text, false)
        {
        }

        public ColorItem(FColor color, string text, bool isDefault)
            : base(CreateSwatch(color), text)
        {
            mFColor = color;
            mIsDefault = isDefault;
        }

        public FColor FColor
        {
            get { return mFColor; }
        }

        public bool IsDefault
        {
            get { return mIsDefault; }
            set { mIsDefault = value; }
        }

        private static Image CreateSwatch(FColor color)
        {
            Bitmap swatch = new Bitmap(kSwatchSize, kSwatchSize);
            using (Graphics g = Graphics.FromImage(swatch))
            using (SolidBrush brush = new SolidBrush(color.SystemColor))
            {
                g.FillRectangle(brush, 0, 0, kSwatchSize, kSwatchSize);
                g.DrawRectangle(Pens.Gray, 0, 0, kSwatchSize - 1, kSwatchSize - 1);
            }
            return swatch;
        }
    }
}

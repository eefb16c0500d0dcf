/*
 * Holds the color being edited in two linked models: RGB with channels 0 to 255, and HSL with hue
 * 0 to 360 and saturation and luminance 0 to 100. Setting any channel, or calling SetRGB or
 * SetHSL, recomputes the other model through RGBToHSL or HSLToRGB. It then raises ColorChanged
 * with all six values, which listeners such as the swatch control use to redraw. The document also
 * keeps an original color for comparison and the book and color names that tag CurrentColor. It
 * further holds the predefined books loaded from ColorLibrary at construction and the user-defined
 * books kept in the scene document's custom objects.
 */
using System;
using System.Collections.Generic;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// Shared editing state for the color UI; after every public change, the fields below keep RGB
    /// and HSL in step.
    /// </summary>
    public class ColorDocument
    {
        /// <summary>
        /// Upper bounds of each channel range, used both to validate input and to scale to and from
        /// 0 to 1.
        /// </summary>
        public const int kMaximumHueValue = 360;
        public const int kMaximumSatValue = 100;
        public const int kMaximumLumValue = 100;
        public const int kMaximumRGBValue = 255;

        private FColor mOriginalColor;
        private int mRed;
        private int mGreen;
        private int mBlue;
        private int mHue;
        private int mSaturation;
        private int mLuminance;
        private string mBookName;
        private string mColorName;
        private List<ColorBook> mPredefinedColorBooks;

        /// <summary>
        /// Loads the predefined books first, then starts at black with every channel at 0. That is
        /// also the HSL of black, so the two models agree without a conversion and without raising
        /// ColorChanged.
        /// </summary>
        public ColorDocument()
        {
            mPredefinedColorBooks = new List<ColorBook>();
            AddPredefinedColorBooks();
            mOriginalColor = new FColor(System.Drawing.Color.Black);
            mRed = 0;
            mGreen = 0;
            mBlue = 0;
            mHue = 0;
            mSaturation = 0;
            mLuminance = 0;
        }

        /// <summary>
        /// Only stored; changing it raises no ColorChanged. A new value is taken when it differs
        /// from the current one or carries different color book information.
        /// </summary>
        public FColor OriginalColor
        {
            get { return mOriginalColor; }
            set 
            {
                if (value != mOriginalColor || !mOriginalColor.ColorBookInfoEquals(value))
                {
                    mOriginalColor = value;
                }
            }
        }

        /// <summary>
        /// Builds a fresh FColor on each read from the RGB channels and tags it with BookName and
        /// ColorName. Setting it passes only the 0 to 1 R, G and B of the value to SetRGB; the
        /// value's book information is not copied.
        /// </summary>
        public FColor CurrentColor
        {
            get 
            {
                FColor col = new FColor(System.Drawing.Color.FromArgb(Red, Green, Blue));
                col.SetColorBookInfo(BookName, ColorName);
                return col;
            }
            set { SetRGB(value.R, value.G, value.B); }
        }

        /// <summary>
        /// Each RGB setter ignores an unchanged value. Otherwise it stores the channel, recomputes
        /// all three HSL fields from the full RGB triple and raises ColorChanged; RGBToHSL throws
        /// for a value outside 0 to 255.
        /// </summary>
        public int Red
        {
            get { return mRed; }
            set
            {
                if (value != mRed)
                {
                    mRed = value;
                    RGBToHSL(mRed, mGreen, mBlue, out mHue, out mSaturation, out mLuminance);
                    OnColorChanged(mRed, mGreen, mBlue, mHue, mSaturation, mLuminance);
                }
            }
        }

        public int Green
        {
            get { return mGreen; }
            set
            {
                if (value != mGreen)
                {
                    mGreen = value;
                    RGBToHSL(mRed, mGreen, mBlue, out mHue, out mSaturation, out mLuminance);
                    OnColorChanged(mRed, mGreen, mBlue, mHue, mSaturation, mLuminance);
                }
            }
        }

        public int Blue
        {
            get { return mBlue; }
            set
            {
                if (value != mBlue)
                {
                    mBlue = value;
                    RGBToHSL(mRed, mGreen, mBlue, out mHue, out mSaturation, out mLuminance);
                    OnColorChanged(mRed, mGreen, mBlue, mHue, mSaturation, mLuminance);
                }
            }
        }

        /// <summary>
        /// The HSL setters mirror the RGB ones: a changed value recomputes all three RGB fields
        /// through HSLToRGB, which throws when any HSL field is outside its range.
        /// </summary>
        public int Hue
        {
            get { return mHue; }
            set
            {
                if (value != mHue)
                {
                    mHue = value;
                    HSLToRGB(mHue, mSaturation, mLuminance, out mRed, out mGreen, out mBlue);
                    OnColorChanged(mRed, mGreen, mBlue, mHue, mSaturation, mLuminance);
                }
            }
        }

        public int Saturation
        {
            get { return mSaturation; }
            set
            {
                if (value != mSaturation)
                {
                    mSaturation = value;
                    HSLToRGB(mHue, mSaturation, mLuminance, out mRed, out mGreen, out mBlue);
                    OnColorChanged(mRed, mGreen, mBlue, mHue, mSaturation, mLuminance);
                }
            }
        }

        public int Luminance
        {
            get { return mLuminance; }
            set
            {
                if (value != mLuminance)
                {
                    mLuminance = value;
                    HSLToRGB(mHue, mSaturation, mLuminance, out mRed, out mGreen, out mBlue);
                    OnColorChanged(mRed, mGreen, mBlue, mHue, mSaturation, mLuminance);
                }
            }
        }

        /// <summary>
        /// Stored labels only; nothing here changes them when the color changes, and CurrentColor
        /// copies them into its result.
        /// </summary>
        public string BookName 
        {
            get { return mBookName; }
            set { mBookName = value; }
        }
        public string ColorName 
        {
            get { return mColorName; }
            set { mColorName = value; }
        }

        /// <summary>
        /// Looks up the custom object named "ColorBook" in the current scene document, creating and
        /// registering an empty CustomColorBookManager under that name on first use. It returns the
        /// manager's own list, so changes to the list change what the document saves.
        /// </summary>
        public List<ColorBook> UserDefinedColorBooks
        {
            get 
            {
                INamedObject manager = Core.Scene.Document.CustomObjects.FindObject("ColorBook");
                if (manager == null)
                {
                    manager = new CustomColorBookManager();
                    manager.Name = "ColorBook";
                    Core.Scene.Document.CustomObjects.AddObject(manager);
                }
                return (manager as CustomColorBookManager).UserDefinedColorBooks; 
            }
        }

        /// <summary>
        /// The list built at construction; LoadFullBook swaps items in it in place.
        /// </summary>
        public List<ColorBook> PredefinedColorBooks
        {
            get { return mPredefinedColorBooks; }
        }
        
        /// <summary>
        /// ratio of red to redMax, green to greenMax, blue to blueMax; values range from 0 to 1
        /// </summary>
        public void SetRGB(float redF, float greenF, float blueF)
        {
            // Scaling truncates rather than rounds: 0.5 gives 127, not 128, and only 1.0 reaches
            // 255. A fraction above 1 or below 0 yields a channel outside 0 to 255, which RGBToHSL
            // rejects with an ArgumentException. Unlike the property setters, this and the two
            // methods below raise ColorChanged even when nothing changed.
            mRed = (int)(redF * kMaximumRGBValue);
            mGreen = (int)(greenF * kMaximumRGBValue);
            mBlue = (int)(blueF * kMaximumRGBValue);
            RGBToHSL(mRed, mGreen, mBlue, out mHue, out mSaturation, out mLuminance);
            OnColorChanged(mRed, mGreen, mBlue, mHue, mSaturation, mLuminance);
        }

        /// <summary>
        /// Sets all three channels before one conversion, so listeners see a single ColorChanged
        /// rather than one per channel.
        /// </summary>
        public void SetRGB(int red, int green, int blue)
        {
            mRed = red;
            mGreen = green;
            mBlue = blue;
            RGBToHSL(mRed, mGreen, mBlue, out mHue, out mSaturation, out mLuminance);
            OnColorChanged(red, green, blue, mHue, mSaturation, mLuminance);
        }

        /// <summary>
        /// Sets all three HSL fields, then derives RGB. For example, SetHSL(1, 1, 1) gives RGB (3,
        /// 3, 3), a grey that RGBToHSL would report as (0, 0, 1), because the RGB channels are
        /// rounded to whole numbers.
        /// </summary>
        public void SetHSL(int hue, int sat, int lum)
        {
            mHue = hue;
            mSaturation = sat;
            mLuminance = lum;
            HSLToRGB(mHue, mSaturation, mLuminance, out mRed, out mGreen, out mBlue);
            OnColorChanged(mRed, mGreen, mBlue, hue, sat, lum);
        }

        /// <summary>
        /// Listeners receive only the event arguments, with no sender.
        /// </summary>
        public delegate void ColorChangedEventHandler(ColorChangedEventArgs e);
        public event ColorChangedEventHandler ColorChanged;

        /// <summary>
        /// Packs the given values into one argument object and calls the subscribers; with no
        /// subscribers nothing is raised.
        /// </summary>
        protected void OnColorChanged(int r, int g, int b, int h, int s, int l)
        {
            ColorChangedEventArgs args = new ColorChangedEventArgs(r,g,b,h,s,l);
            if (ColorChanged != null)
            {
                ColorChanged(args);
            }
        }

        /// <summary>
        /// Validates each channel, then lets System.Drawing.Color compute hue in degrees and
        /// saturation and brightness as 0 to 1 values. The latter two are scaled to 0 to 100 and
        /// all three are rounded. For (255, 0, 0) this gives hue 0, saturation 100 and luminance
        /// 50. The result is always true; bad input is reported only by exception.
        /// </summary>
        public static bool RGBToHSL(int red, int green, int blue, out int hue, out int sat, out int lum)
        {
            if (red < 0 || red > kMaximumRGBValue)
            {
                throw new ArgumentException("Invalid red value. Valid values are from 0 to " + kMaximumRGBValue.ToString());
            }
            else if (green < 0 || green > kMaximumRGBValue)
            {
                throw new ArgumentException("Invalid green value. Valid values are from 0 to " + kMaximumRGBValue.ToString());
            }
            else if (blue < 0 || blue > kMaximumRGBValue)
            {
                throw new ArgumentException("Invalid blue value. Valid values are from 0 to " + kMaximumRGBValue.ToString());
            }

            System.Drawing.Color color = System.Drawing.Color.FromArgb(red, green, blue);
            hue = (int)System.Math.Round(color.GetHue());
            sat = (int)System.Math.Round(color.GetSaturation() * 100.0);
            lum = (int)System.Math.Round(color.GetBrightness() * 100.0);

            return true;
        }

        /// <summary>
        /// Checks ranges, then scales each value to 0 to 1 for ScaledHSLToRGB. A hue of 360 scales
        /// to 1.0 and produces the same RGB as hue 0.
        /// </summary>
        public static bool HSLToRGB(int hue, int sat, int lum, out int red, out int green, out int blue)
        {
            if (hue < 0 || hue > kMaximumHueValue)
            {
                throw new ArgumentException("Invalid hue value. Valid values are from 0 to " + kMaximumHueValue.ToString());
            }
            else if (sat < 0 || sat > kMaximumSatValue)
            {
                throw new ArgumentException("Invalid saturation value. Valid values are from 0 to " + kMaximumSatValue.ToString());
            }
            else if (lum < 0 || lum > kMaximumLumValue)
            {
                throw new ArgumentException("Invalid luminance value. Valid values are from 0 to " + kMaximumLumValue.ToString());
            }

            double scaledHue = (double)hue / (double)kMaximumHueValue;
            double scaledSat = (double)sat / (double)kMaximumSatValue;
            double scaledLum = (double)lum / (double)kMaximumLumValue;

            ScaledHSLToRGB(scaledHue, scaledSat, scaledLum, out red, out green, out blue);
            return true;
        }

        /// <summary>
        /// Converts normalized HSL to RGB. Zero lightness gives black and zero saturation gives a
        /// grey at the lightness level. Otherwise temp2 and temp1 are the highest and lowest
        /// channel levels, and each channel is read from a piecewise curve at the hue shifted by
        /// +1/3 for red, 0 for green and -1/3 for blue.
        /// </summary>
        private static void ScaledHSLToRGB(double scaledH, double scaledS, double scaledL, out int red, out int green, out int blue)
        {
            double r, g, b;

            if (scaledL == 0.0)
            {
                r = 0;
                g = 0;
                b = 0;
            }
            else if (scaledS == 0)
            {
                r = scaledL;
                g = scaledL;
                b = scaledL;
            }
            else
            {
                double temp1, temp2;
                // For L = 0.5 and S = 1, temp2 is 1.0 and temp1 is 0.0; for L = 0.75 and S = 0.5
                // (upper branch), temp2 is 0.875 and temp1 is 0.625.
                if (scaledL <= 0.5)
                {
                    temp2 = scaledL * (1.0 + scaledS);
                }
                else
                {
                    temp2 = scaledL + scaledS - scaledL * scaledS;
                }
                temp1 = 2.0 * scaledL - temp2;

                double[] tempRGB = { scaledH + 1.0 / 3.0, scaledH, scaledH - 1.0 / 3.0 };
                double[] rgb = { 0.0, 0.0, 0.0 };
                for (int i = 0; i <= 2; i++)
                {
                    // Wraps the shifted hue back into 0 to 1, so at hue 0 blue's position becomes
                    // 2/3.
                    if (tempRGB[i] < 0)
                    {
                        tempRGB[i] += 1.0;
                    }
                    if (tempRGB[i] > 1)
                    {
                        tempRGB[i] -= 1.0;
                    }

                    // The curve rises from temp1 below 1/6, stays at temp2 up to 1/2, falls back
                    // toward temp1 up to 2/3, then stays at temp1. For pure red (H = 0, S = 1, L =
                    // 0.5), red sits at 1/3 and takes temp2 = 1, green at 0 takes temp1 = 0, and
                    // blue comes out 0, giving (255, 0, 0).
                    if (6.0 * tempRGB[i] < 1.0)
                    {
                        rgb[i] = temp1 + (temp2 - temp1) * tempRGB[i] * 6.0;
                    }
                    else if (2.0 * tempRGB[i] < 1.0)
                    {
                        rgb[i] = temp2;
                    }
                    else if (3.0 * tempRGB[i] < 2.0)
                    {
                        rgb[i] = (temp1 + (temp2 - temp1) * ((2.0 / 3.0) - tempRGB[i]) * 6.0);
                    }
                    else
                    {
                        rgb[i] = temp1;
                    }
                }

                r = rgb[0];
                g = rgb[1];
                b = rgb[2];
            }

            // Scales to 0 to 255, rounding to the nearest whole number.
            red = (int)System.Math.Round(r * kMaximumRGBValue);
            green = (int)System.Math.Round(g * kMaximumRGBValue);
            blue = (int)System.Math.Round(b * kMaximumRGBValue);
        }

        /// <summary>
        /// Appends one book per ColorLibraryBook value, loaded with false, which LoadFullBook later
        /// replaces by reloading the book by name with true. Each call appends another full set.
        /// </summary>
        public void AddPredefinedColorBooks()
        {
            Array arrayValues = Enum.GetValues(typeof(ColorLibraryBook));
            foreach (ColorLibraryBook element in arrayValues)
            {
                mPredefinedColorBooks.Add(ColorLibrary.LoadColorLibraryBook(element, false));
            }
        }

        /// <summary>
        /// Returns null for null. It returns the argument itself when the argument is not in the
        /// predefined list, or when reloading by name returns null; the lookup is by reference,
        /// since ColorBook does not override equality. Otherwise the reloaded book replaces the
        /// argument at the same index, keeping the list order, and is returned.
        /// </summary>
        public ColorBook LoadFullBook(ColorBook currentColorBook)
        {
            if (currentColorBook == null)
            {
                return null;
            }

            ColorBook book;
            int index = mPredefinedColorBooks.IndexOf(currentColorBook);
            if (index >= 0)
            {
                book = ColorLibrary.LoadColorBookFromName(currentColorBook.Name, true);
                if (book != null)
                {
                    mPredefinedColorBooks.Remove(currentColorBook);
                    mPredefinedColorBooks.Insert(index, book);
                    return book;
                }
            }

            return currentColorBook;
        }
    }

    /// <summary>
    /// Snapshot of both color models at the moment of a change; the values cannot be changed after
    /// construction.
    /// </summary>
    public class ColorChangedEventArgs : EventArgs
    {
        private int mR;
        private int mG;
        private int mB;
        private int mH;
        private int mS;
        private int mL;

        public ColorChangedEventArgs(int r, int g, int b, int h, int s, int l)
        {
            mR = r;
            mG = g;
            mB = b;
            mH = h;
            mS = s;
            mL = l;
        }

        public int R { get { return mR; } }
        public int G { get { return mG; } }
        public int B { get { return mB; } }
        public int H { get { return mH; } }
        public int S { get { return mS; } }
        public int L { get { return mL; } }
    }
}

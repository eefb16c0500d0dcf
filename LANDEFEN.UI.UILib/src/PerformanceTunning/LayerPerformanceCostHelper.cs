/*
 * Draws a horizontal cost bar into a bitmap, with lengths proportional to each count divided by
 * largestCount. For a packed layer, the unpacked count is drawn in light grey and the packed count
 * is drawn over it in dark grey, so the light tail shows the difference. An unpacked layer shows
 * only the unpacked count in dark grey.
 */
using System;
using System.Drawing;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
    class LayerPerformanceCostHelper
    {
        static Color msDarkGrey = Color.FromArgb(208, 208, 208);       // (211, 211, 211) is light grey
        static Color msLightGrey = Color.FromArgb(237, 237, 237);

        public static void DrawPerformanceCostBar(Bitmap bitmap, int largestCount, int packedCount, int unpackedCount, bool packed)
        {
            // Bad input throws; CheckParameters requires a non-empty bitmap and 0 <= packed <=
            // unpacked <= largest.
            if (!CheckParameters(bitmap, largestCount, packedCount, unpackedCount))
            {
                throw new Exception("The parameters are invalid.");
            }

            // A zero largest count passes the check but would divide by zero below, so nothing is
            // drawn.
            if (largestCount == 0)
            {
                return;
            }

            Graphics graphics = Graphics.FromImage(bitmap);

            Brush brush;
            int length;
            Rectangle cost;

            Size bitmapSize = bitmap.Size;

            if (packed)
            {
                brush = new SolidBrush(msLightGrey);
                // Integer math truncates: width 100, unpacked 3 and largest 7 give 300 / 7 = 42
                // pixels.
                length = bitmapSize.Width * unpackedCount / largestCount;
                cost = new Rectangle(0, 0, length, bitmapSize.Height);
                graphics.FillRectangle(brush, cost);
                brush.Dispose();

                brush = new SolidBrush(msDarkGrey);
                // The packed bar is drawn second so it covers the start of the light bar; the
                // parameter check guarantees it is never longer.
                length = bitmapSize.Width * packedCount / largestCount;
                cost = new Rectangle(0, 0, length, bitmapSize.Height);
                graphics.FillRectangle(brush, cost);
            }
            else
            {
                brush = new SolidBrush(msDarkGrey);
                length = bitmapSize.Width * unpackedCount / largestCount;
                cost = new Rectangle(0, 0, length, bitmapSize.Height);
                graphics.FillRectangle(brush, cost);
            }

            brush.Dispose();
            graphics.Dispose();
        }

        private static bool CheckParameters(Bitmap bitmap, int largestCount, int packedCount, int unpackedCount)
        {
            if (bitmap == null || bitmap.Size.Width <= 0 || bitmap.Size.Height <= 0)
            {
                return false;
            }

            if (largestCount < 0)
            {
                return false;
            }

            if (unpackedCount < 0 || unpackedCount > largestCount)
            {
                return false;
            }

            if (packedCount < 0 || packedCount > unpackedCount)
            {
                return false;
            }

            return true;
        }
    }
}

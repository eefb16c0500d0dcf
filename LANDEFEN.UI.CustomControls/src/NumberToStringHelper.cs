/*
 * Formats a decimal with at most the given number of decimal places in the current culture,
 * dropping trailing zeros and any separator left dangling at the end.
 */
namespace LANDEFEN.UI.CustomControls
{
    using System;
    using System.Globalization;

    public class NumberToStringHelper
    {
        public static string GetStringFromNumber(decimal num, int decimalPlaces)
        {
            // decimal.Round rounds half to even by default and accepts only 0 to 28 places,
            // throwing for values outside that range.
            decimal rounded = decimal.Round(num, decimalPlaces);
            string result = rounded.ToString("F" + decimalPlaces.ToString(), CultureInfo.CurrentCulture);
            // Trimming is skipped for zero places, which keeps "10" from losing its zero. With two
            // places in a culture that uses ".", 2.50 becomes "2.5" and 3.00 becomes "3." and then
            // "3".
            if (decimalPlaces > 0)
            {
                string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                result = result.TrimEnd(new char[] { '0' });
                if (result.EndsWith(separator))
                {
                    result = result.Remove(result.Length - 1, 1);
                }
            }
            return result;
        }
    }
}

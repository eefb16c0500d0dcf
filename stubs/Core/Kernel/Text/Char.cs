// Stand-in for the application core (LANDEFEN.GeomTypes.Text); not part of the product.
using System.Collections.Generic;

namespace LANDEFEN.GeomTypes.Text
{
	/// <summary>
	/// One character of formatted text with its font, colour and tracking. A stacked character
	/// (a fraction) holds the characters above and below its bar.
	/// </summary>
	public class Char
	{
		public const float DefaultTracking = 1f;
		public const float MinTrackingValue = 0.75f;
		public const float MaxTrackingValue = 4f;

		/// <summary>The character that separates the upper and lower parts of a stack.</summary>
		private const char kStackSeparator = '/';

		private char mValue;
		private V12Font mFont;
		private TextColor mColor;
		private float mTracking = DefaultTracking;
		private StackType mStackType = StackType.Normal;
		private List<Char> mUpper;
		private List<Char> mLower;

		public Char(char value, V12Font font, TextColor color)
		{
			mValue = value;
			mFont = font;
			mColor = color;
		}

		public char Value
		{
			get { return mValue; }
		}

		public V12Font Font
		{
			get { return mFont; }
			set { mFont = value; }
		}

		public TextColor Color
		{
			get { return mColor; }
			set { mColor = value; }
		}

		public float Tracking
		{
			get { return mTracking; }
			set { mTracking = value; }
		}

		public StackType StackType
		{
			get { return mStackType; }
		}

		/// <summary>
		/// True for plain characters with one separator that has characters on both sides,
		/// such as "1/2".
		/// </summary>
		public static bool CanConvert2Stacked(IList<Char> chars)
		{
			int separator = -1;
			for (int i = 0; i < chars.Count; i++)
			{
				if (chars[i].mStackType != StackType.Normal)
					return false;
				if (chars[i].mValue == kStackSeparator)
				{
					if (separator >= 0)
						return false;
					separator = i;
				}
			}
			return separator > 0 && separator < chars.Count - 1;
		}

		/// <summary>One stacked character with the characters before the separator above the bar and those after it below.</summary>
		public static Char Convert2Stacked(IList<Char> chars)
		{
			Char stacked = new Char(kStackSeparator, chars[0].mFont, chars[0].mColor);
			stacked.mTracking = chars[0].mTracking;
			stacked.mStackType = StackType.Fraction;
			stacked.mUpper = new List<Char>();
			stacked.mLower = new List<Char>();
			List<Char> part = stacked.mUpper;
			foreach (Char c in chars)
			{
				if (c.mValue == kStackSeparator)
					part = stacked.mLower;
				else
					part.Add(c);
			}
			return stacked;
		}

		/// <summary>The plain characters a stacked character stands for (upper, separator, lower); a plain character gives itself.</summary>
		public static IList<Char> Convert2Normanl(Char chr)
		{
			List<Char> list = new List<Char>();
			if (chr.mStackType == StackType.Normal)
			{
				list.Add(chr);
				return list;
			}
			list.AddRange(chr.mUpper);
			Char separator = new Char(kStackSeparator, chr.mFont, chr.mColor);
			separator.mTracking = chr.mTracking;
			list.Add(separator);
			list.AddRange(chr.mLower);
			return list;
		}
	}
}

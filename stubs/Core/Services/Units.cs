// Stand-in for the application core (LANDEFEN.CoreApi units); not part of the product.
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using LANDEFEN.CoreApi;

namespace LANDEFEN.CoreApi
{
	/// <summary>Groups of units. Length, kLength, Lineal, eLength and English all name the length units.</summary>
	public enum Units
	{
		Length,
		kLength = Length,
		Lineal = Length,
		eLength = Length,
		English = Length
	}

	/// <summary>
	/// Converts between a unit and the core's internal length unit, the metre: ConvertTo gives
	/// the value in this unit, ConvertFrom gives metres.
	/// </summary>
	public abstract class AUnitsConverter
	{
		private int mDecimalPlaces = 2;

		public abstract string Name { get; }
		public abstract string AbbreviativeName { get; }
		public abstract float ConvertTo(float value);
		public abstract float ConvertFrom(float value);

		/// <summary>Decimal places values in this unit are shown with.</summary>
		public int DecimalPlaces
		{
			get { return mDecimalPlaces; }
			set { mDecimalPlaces = value; }
		}
	}

	/// <summary>A unit that is a fixed number of metres (1 for the unitless converters).</summary>
	internal class ScaleUnitsConverter : AUnitsConverter
	{
		private string mName;
		private string mAbbreviativeName;
		private double mMetres;

		public ScaleUnitsConverter(string name, string abbreviativeName, double metres)
		{
			mName = name;
			mAbbreviativeName = abbreviativeName;
			mMetres = metres;
		}

		public override string Name { get { return mName; } }
		public override string AbbreviativeName { get { return mAbbreviativeName; } }

		public override float ConvertTo(float value)
		{
			return (float)(value / mMetres);
		}

		public override float ConvertFrom(float value)
		{
			return (float)(value * mMetres);
		}
	}

	/// <summary>The unit converters.</summary>
	public class UnitsManager
	{
		private const double kInch = 0.0254;

		private AUnitsConverter mInches = new ScaleUnitsConverter("Inches", "in", kInch);
		private AUnitsConverter mFeet = new ScaleUnitsConverter("Feet", "ft", 12 * kInch);
		private AUnitsConverter mYards = new ScaleUnitsConverter("Yards", "yd", 36 * kInch);
		private AUnitsConverter mMiles = new ScaleUnitsConverter("Miles", "mi", 63360 * kInch);
		private AUnitsConverter mMillimeters = new ScaleUnitsConverter("Millimeters", "mm", 0.001);
		private AUnitsConverter mCentimeters = new ScaleUnitsConverter("Centimeters", "cm", 0.01);
		private AUnitsConverter mDecimeters = new ScaleUnitsConverter("Decimeters", "dm", 0.1);
		private AUnitsConverter mMeters = new ScaleUnitsConverter("Meters", "m", 1);
		private AUnitsConverter mDekameters = new ScaleUnitsConverter("Dekameters", "dam", 10);
		private AUnitsConverter mHectometers = new ScaleUnitsConverter("Hectometers", "hm", 100);
		private AUnitsConverter mKilometers = new ScaleUnitsConverter("Kilometers", "km", 1000);
		private AUnitsConverter mPoints = new ScaleUnitsConverter("Points", "pt", kInch / 72);
		private AUnitsConverter mPicas = new ScaleUnitsConverter("Picas", "pc", kInch / 6);
		private AUnitsConverter mUnitless = new ScaleUnitsConverter("Unitless", "", 1);
		private AUnitsConverter mDimensionless = new ScaleUnitsConverter("Dimensionless", "", 1);

		public AUnitsConverter InchesConverter { get { return mInches; } }
		public AUnitsConverter FeetConverter { get { return mFeet; } }
		public AUnitsConverter YardsConverter { get { return mYards; } }
		public AUnitsConverter MilesConverter { get { return mMiles; } }
		public AUnitsConverter MillimetersConverter { get { return mMillimeters; } }
		public AUnitsConverter CentimetersConverter { get { return mCentimeters; } }
		public AUnitsConverter DecimetersConverter { get { return mDecimeters; } }
		public AUnitsConverter MetersConverter { get { return mMeters; } }
		public AUnitsConverter DekametersConverter { get { return mDekameters; } }
		public AUnitsConverter HectometersConverter { get { return mHectometers; } }
		public AUnitsConverter KilometersConverter { get { return mKilometers; } }
		public AUnitsConverter PointsConverter { get { return mPoints; } }
		public AUnitsConverter PicasConverter { get { return mPicas; } }
		/// <summary>For numbers typed without a unit.</summary>
		public AUnitsConverter UnitlessConverter { get { return mUnitless; } }
		public AUnitsConverter DefaultDimensionlessConverter { get { return mDimensionless; } }

		/// <summary>
		/// The length converters, a new list each call; it ends with points and picas.
		/// </summary>
		public ArrayList GetConverters(Units units)
		{
			ArrayList list = new ArrayList();
			list.Add(mInches);
			list.Add(mFeet);
			list.Add(mYards);
			list.Add(mMiles);
			list.Add(mMillimeters);
			list.Add(mCentimeters);
			list.Add(mDecimeters);
			list.Add(mMeters);
			list.Add(mDekameters);
			list.Add(mHectometers);
			list.Add(mKilometers);
			list.Add(mPoints);
			list.Add(mPicas);
			return list;
		}
	}
}

namespace LANDEFEN.Kernel.CoreImp
{
	/// <summary>
	/// Reads a number optionally followed by a unit ("12", "3.5 mm", "2ft", "4\"", "1'").
	/// </summary>
	public static class UnitParser
	{
		private static readonly Regex msPattern = new Regex(@"^\s*([-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)\s*([^\d\s]*)\s*$");

		/// <summary>The unit written after the number; the unitless converter when there is none.</summary>
		public static bool TryParseUnit(string text, out AUnitsConverter converter)
		{
			float value;
			return TryParse(text, out value, out converter);
		}

		/// <summary>The value in metres, or the bare number when no unit is written.</summary>
		public static bool TryParse(string text, out float value)
		{
			AUnitsConverter converter;
			return TryParse(text, out value, out converter);
		}

		/// <summary>The value in metres; a bare number is taken in defaultConverter's unit.</summary>
		public static float Parse(string text, AUnitsConverter defaultConverter)
		{
			float value;
			AUnitsConverter converter;
			if (!TryParse(text, out value, out converter))
				throw new FormatException("Not a length: " + text);
			if (converter == Core.UnitsManager.UnitlessConverter)
				value = defaultConverter.ConvertFrom(value);
			return value;
		}

		private static bool TryParse(string text, out float value, out AUnitsConverter converter)
		{
			value = 0;
			converter = null;
			if (text == null)
				return false;
			Match m = msPattern.Match(text);
			if (!m.Success)
				return false;
			float number;
			if (!float.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return false;
			converter = FindUnit(m.Groups[2].Value);
			if (converter == null)
				return false;
			value = converter.ConvertFrom(number);
			return true;
		}

		private static AUnitsConverter FindUnit(string unit)
		{
			UnitsManager um = Core.UnitsManager;
			if (unit.Length == 0)
				return um.UnitlessConverter;
			if (unit == "\"")
				return um.InchesConverter;
			if (unit == "'")
				return um.FeetConverter;
			foreach (AUnitsConverter c in um.GetConverters(Units.Length))
			{
				if (string.Equals(unit, c.AbbreviativeName, StringComparison.OrdinalIgnoreCase) ||
				    string.Equals(unit, c.Name, StringComparison.OrdinalIgnoreCase))
					return c;
			}
			return null;
		}
	}
}

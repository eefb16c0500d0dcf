// Stand-in for the application core (LANDEFEN.GeomTypes.Text); not part of the product.
using System;

namespace LANDEFEN.GeomTypes.Text
{
	/// <summary>Where a text's insertion point sits on its box.</summary>
	public enum TextAlign
	{
		BottomLeft,
		BottomCenter,
		BottomRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		TopLeft,
		TopCenter,
		TopRight
	}

	/// <summary>Horizontal alignment of a paragraph's lines.</summary>
	public enum JustificationType
	{
		Left,
		Center,
		Right,
		DefaultJustification = Left
	}

	[Flags]
	public enum V12FontStyle
	{
		Regular = 0,
		Bold = 1,
		Italic = 2,
		Underline = 4
	}

	/// <summary>How a character is laid out: a plain character, or a stacked fraction (upper over lower).</summary>
	public enum StackType
	{
		Normal,
		Fraction
	}
}

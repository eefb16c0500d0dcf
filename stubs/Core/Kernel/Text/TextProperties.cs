// Stand-in for the application core (LANDEFEN.GeomTypes.Text); not part of the product.
using System.Drawing;

namespace LANDEFEN.GeomTypes.Text
{
	/// <summary>The formatting of a text selection, as shown in the text palette.</summary>
	public struct TextProperties
	{
		public string FontFamily;
		public float FontSize;
		/// <summary>Unit text shown after the size, such as "pt".</summary>
		public string SizePostfix;
		public FontStyle FontStyle;
		public TextColor TextColor;
		public float WidthFactor;
		public float Tracking;
		public float Leading;
		public JustificationType JustifyType;
		public float LineWeight;
		public bool HasSHXFont;
		public bool HasTrueTypeFont;
		public bool IsStacked;
		public bool CanStack;
		public bool IsVertical;
	}
}

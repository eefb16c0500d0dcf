// Stand-in for the application core (LANDEFEN.GeomTypes.Text); not part of the product.
using System.Drawing;

namespace LANDEFEN.GeomTypes.Text
{
	/// <summary>
	/// The colour of text: a colour, or "by layer" (the layer's colour). Two text colours are
	/// equal when both are by layer, or when they hold the same colour.
	/// </summary>
	public class TextColor
	{
		/// <summary>The colour of the text's layer.</summary>
		public static readonly TextColor ByLayerColor = new TextColor(Color.Empty, true);

		/// <summary>No colour; stands for "another colour" in lists.</summary>
		public static readonly TextColor Empty = new TextColor(Color.Empty, false);

		/// <summary>The colour new text gets.</summary>
		public static readonly TextColor DefaultColor = new TextColor(Color.Black);

		private readonly Color mColor;
		private readonly bool mByLayer;

		public TextColor(Color color) : this(color, false) { }

		private TextColor(Color color, bool byLayer)
		{
			mColor = color;
			mByLayer = byLayer;
		}

		/// <summary>Empty when the colour is by layer.</summary>
		public Color Color
		{
			get { return mColor; }
		}

		public bool ByLayer
		{
			get { return mByLayer; }
		}

		public override bool Equals(object obj)
		{
			TextColor other = obj as TextColor;
			if ((object)other == null || mByLayer != other.mByLayer)
				return false;
			return mByLayer || (mColor.IsEmpty == other.mColor.IsEmpty && mColor.ToArgb() == other.mColor.ToArgb());
		}

		public override int GetHashCode()
		{
			return mByLayer ? 1 : (mColor.IsEmpty ? 2 : mColor.ToArgb());
		}

		public static bool operator ==(TextColor a, TextColor b)
		{
			return (object)a == null ? (object)b == null : a.Equals(b);
		}

		public static bool operator !=(TextColor a, TextColor b)
		{
			return !(a == b);
		}
	}
}

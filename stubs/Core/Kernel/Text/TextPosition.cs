// Stand-in for the application core (LANDEFEN.GeomTypes.Text); not part of the product.
namespace LANDEFEN.GeomTypes.Text
{
	/// <summary>A place in a text channel: a paragraph and a character index within it.</summary>
	public struct TextPosition
	{
		public static readonly TextPosition Zero = new TextPosition(0, 0);

		public int ParagraphIndex;
		public int CharIndex;

		public TextPosition(int paragraphIndex, int charIndex)
		{
			ParagraphIndex = paragraphIndex;
			CharIndex = charIndex;
		}

		public override bool Equals(object obj)
		{
			return obj is TextPosition && this == (TextPosition)obj;
		}

		public override int GetHashCode()
		{
			return ParagraphIndex * 397 ^ CharIndex;
		}

		public static bool operator ==(TextPosition a, TextPosition b)
		{
			return a.ParagraphIndex == b.ParagraphIndex && a.CharIndex == b.CharIndex;
		}

		public static bool operator !=(TextPosition a, TextPosition b)
		{
			return !(a == b);
		}
	}
}

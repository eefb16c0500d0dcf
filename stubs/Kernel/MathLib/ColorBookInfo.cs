// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
namespace LANDEFEN.MathLib
{
	/// <summary>Where an FColor came from: the colour book and the colour's name in it (null when none).</summary>
	public class ColorBookInfo
	{
		public ColorBookInfo(string colorBook, string colorName)
		{
			ColorBook = colorBook;
			ColorName = colorName;
		}

		public string ColorBook { get; private set; }

		public string ColorName { get; private set; }
	}
}

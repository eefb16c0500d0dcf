// Stand-in for the application core (LANDEFEN.BitmapApi); not part of the product.
namespace LANDEFEN.BitmapApi
{
	/// <summary>One 32-bit pixel with 8-bit red, green, blue and alpha channels.</summary>
	public struct ColorA32
	{
		public byte R, G, B, A;

		public ColorA32(byte r, byte g, byte b, byte a)
		{
			R = r; G = g; B = b; A = a;
		}
	}
}

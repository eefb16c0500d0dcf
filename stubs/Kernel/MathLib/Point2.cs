// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
namespace LANDEFEN.MathLib
{
	public struct Point2
	{
		public float X, Y;

		public Point2(float x, float y)
		{
			X = x; Y = y;
		}
	}
}

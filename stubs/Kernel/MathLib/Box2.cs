// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
namespace LANDEFEN.MathLib
{
	/// <summary>An axis-aligned 2D box from Min to Max.</summary>
	public struct Box2
	{
		public Point2 Min, Max;

		public Box2(float minX, float minY, float maxX, float maxY)
		{
			Min = new Point2(minX, minY);
			Max = new Point2(maxX, maxY);
		}

		/// <summary>True when the boxes overlap or touch.</summary>
		public bool Intersects(Box2 other)
		{
			return Min.X <= other.Max.X && other.Min.X <= Max.X && Min.Y <= other.Max.Y && other.Min.Y <= Max.Y;
		}

		/// <summary>True when other lies wholly inside this box.</summary>
		public bool Contains(Box2 other)
		{
			return other.Min.X >= Min.X && other.Max.X <= Max.X && other.Min.Y >= Min.Y && other.Max.Y <= Max.Y;
		}
	}
}

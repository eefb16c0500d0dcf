// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
using System;

namespace LANDEFEN.MathLib
{
	public struct Vector3
	{
		public double X, Y, Z;

		public Vector3(double x, double y, double z)
		{
			X = x; Y = y; Z = z;
		}

		/// <summary>Counter-clockwise angle in radians (0..2π) from a to b, seen from +Z.</summary>
		public static double CCWAngle(Vector3 a, Vector3 b)
		{
			double angle = Math.Atan2(b.Y, b.X) - Math.Atan2(a.Y, a.X);
			return angle < 0 ? angle + 2 * Math.PI : angle;
		}
	}
}

// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
using System;

namespace LANDEFEN.MathLib
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z)
		{
			X = x; Y = y; Z = z;
		}

		/// <summary>Counter-clockwise angle in radians (0..2π) from a to b, seen from +Z.</summary>
		public static double CCWAngle(Vector3 a, Vector3 b)
		{
			double angle = Math.Atan2(b.Y, b.X) - Math.Atan2(a.Y, a.X);
			return angle < 0 ? angle + 2 * Math.PI : angle;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 operator *(Vector3 v, float s)
		{
			return new Vector3(v.X * s, v.Y * s, v.Z * s);
		}
	}
}

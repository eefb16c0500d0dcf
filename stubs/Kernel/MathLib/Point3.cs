// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
namespace LANDEFEN.MathLib
{
	/// <summary>A position in 3D; Vector3 is the matching offset type.</summary>
	public struct Point3
	{
		public float X, Y, Z;

		public static readonly Point3 Zero = new Point3(0, 0, 0);

		public Point3(float x, float y, float z)
		{
			X = x; Y = y; Z = z;
		}

		public Vector3 AsVector3
		{
			get { return new Vector3(X, Y, Z); }
		}

		/// <summary>Maps the point through a projective transform (row vector times matrix).</summary>
		public static Point3 operator *(Point3 p, Matrix4 m)
		{
			return m.TransformPoint(p);
		}

		/// <summary>Maps the point through an affine transform (row vector times matrix).</summary>
		public static Point3 operator *(Point3 p, Matrix3 m)
		{
			return m.TransformPoint(p);
		}
	}
}

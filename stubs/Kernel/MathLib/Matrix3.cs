// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
using System;

namespace LANDEFEN.MathLib
{
	/// <summary>
	/// An affine transform for row vectors: rows 0..2 hold the linear part and row 3 the
	/// translation, so p' = p * M. A new matrix is the identity.
	/// </summary>
	public class Matrix3 : ICloneable
	{
		float[,] m = new float[4, 3];

		public Matrix3()
		{
			m[0, 0] = m[1, 1] = m[2, 2] = 1;
		}

		/// <summary>Element at row (0..3, row 3 is the translation) and column (0..2).</summary>
		public float this[int row, int col]
		{
			get { return m[row, col]; }
			set { m[row, col] = value; }
		}

		public Vector3 Translation
		{
			get { return new Vector3(m[3, 0], m[3, 1], m[3, 2]); }
			set { m[3, 0] = value.X; m[3, 1] = value.Y; m[3, 2] = value.Z; }
		}

		/// <summary>Scales after this transform, so the translation is scaled too.</summary>
		public void PostScale(Vector3 scale)
		{
			for (int r = 0; r < 4; r++)
			{
				m[r, 0] *= scale.X;
				m[r, 1] *= scale.Y;
				m[r, 2] *= scale.Z;
			}
		}

		public Point3 TransformPoint(Point3 p)
		{
			return new Point3(
				p.X * m[0, 0] + p.Y * m[1, 0] + p.Z * m[2, 0] + m[3, 0],
				p.X * m[0, 1] + p.Y * m[1, 1] + p.Z * m[2, 1] + m[3, 1],
				p.X * m[0, 2] + p.Y * m[1, 2] + p.Z * m[2, 2] + m[3, 2]);
		}

		/// <summary>a then b.</summary>
		public static Matrix3 operator *(Matrix3 a, Matrix3 b)
		{
			Matrix3 r = new Matrix3();
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 3; col++)
				{
					float v = row == 3 ? b.m[3, col] : 0;
					for (int k = 0; k < 3; k++)
						v += a.m[row, k] * b.m[k, col];
					r.m[row, col] = v;
				}
			return r;
		}

		public object Clone()
		{
			Matrix3 c = new Matrix3();
			c.m = (float[,])m.Clone();
			return c;
		}
	}
}

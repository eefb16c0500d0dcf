// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
namespace LANDEFEN.MathLib
{
	/// <summary>
	/// A projective 4x4 transform for row vectors (p' = p * M, then divided by w). A new matrix
	/// is the identity.
	/// </summary>
	public class Matrix4
	{
		double[,] m = new double[4, 4];

		public Matrix4()
		{
			m[0, 0] = m[1, 1] = m[2, 2] = m[3, 3] = 1;
		}

		public double this[int row, int col]
		{
			get { return m[row, col]; }
			set { m[row, col] = value; }
		}

		/// <summary>Takes the affine transform, with (0, 0, 0, 1) as the last column.</summary>
		public void Set(Matrix3 a)
		{
			for (int row = 0; row < 4; row++)
			{
				for (int col = 0; col < 3; col++)
					m[row, col] = a[row, col];
				m[row, 3] = row == 3 ? 1 : 0;
			}
		}

		/// <summary>this = this * b, so b is applied after this transform.</summary>
		public void PostMultiply(Matrix4 b)
		{
			m = Multiply(m, b.m);
		}

		/// <summary>The inverse by Gauss-Jordan elimination; a singular matrix gives the identity.</summary>
		public Matrix4 Inverse()
		{
			double[,] a = (double[,])m.Clone();
			Matrix4 inv = new Matrix4();
			double[,] r = inv.m;
			for (int c = 0; c < 4; c++)
			{
				int pivot = c;
				for (int i = c + 1; i < 4; i++)
					if (System.Math.Abs(a[i, c]) > System.Math.Abs(a[pivot, c]))
						pivot = i;
				if (System.Math.Abs(a[pivot, c]) < 1e-300)
					return new Matrix4();
				for (int j = 0; j < 4; j++)
				{
					double t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t;
					t = r[c, j]; r[c, j] = r[pivot, j]; r[pivot, j] = t;
				}
				double d = a[c, c];
				for (int j = 0; j < 4; j++)
				{
					a[c, j] /= d;
					r[c, j] /= d;
				}
				for (int i = 0; i < 4; i++)
				{
					if (i == c) continue;
					double f = a[i, c];
					for (int j = 0; j < 4; j++)
					{
						a[i, j] -= f * a[c, j];
						r[i, j] -= f * r[c, j];
					}
				}
			}
			return inv;
		}

		public Point3 TransformPoint(Point3 p)
		{
			double x = p.X * m[0, 0] + p.Y * m[1, 0] + p.Z * m[2, 0] + m[3, 0];
			double y = p.X * m[0, 1] + p.Y * m[1, 1] + p.Z * m[2, 1] + m[3, 1];
			double z = p.X * m[0, 2] + p.Y * m[1, 2] + p.Z * m[2, 2] + m[3, 2];
			double w = p.X * m[0, 3] + p.Y * m[1, 3] + p.Z * m[2, 3] + m[3, 3];
			if (w != 0 && w != 1)
			{
				x /= w; y /= w; z /= w;
			}
			return new Point3((float)x, (float)y, (float)z);
		}

		public static Matrix4 operator *(Matrix4 a, Matrix4 b)
		{
			Matrix4 r = new Matrix4();
			r.m = Multiply(a.m, b.m);
			return r;
		}

		static double[,] Multiply(double[,] a, double[,] b)
		{
			double[,] r = new double[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					double v = 0;
					for (int k = 0; k < 4; k++)
						v += a[i, k] * b[k, j];
					r[i, j] = v;
				}
			return r;
		}
	}
}

// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
namespace LANDEFEN.MathLib
{
	/// <summary>
	/// An axis-aligned 3D box. A new box is empty (Min above Max); adding a box grows it to the
	/// union.
	/// </summary>
	public class Box3
	{
		public Point3 Min;
		public Point3 Max;

		public Box3()
		{
			Min = new Point3(float.MaxValue, float.MaxValue, float.MaxValue);
			Max = new Point3(-float.MaxValue, -float.MaxValue, -float.MaxValue);
		}

		public Box3(Point3 min, Point3 max)
		{
			Min = min;
			Max = max;
		}

		public bool IsEmpty
		{
			get { return Min.X > Max.X || Min.Y > Max.Y || Min.Z > Max.Z; }
		}

		public Point3 Center
		{
			get { return new Point3((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2); }
		}

		/// <summary>The extent along each axis (Max - Min).</summary>
		public Vector3 Width
		{
			get { return new Vector3(Max.X - Min.X, Max.Y - Min.Y, Max.Z - Min.Z); }
		}

		/// <summary>Grows this box to hold the given point.</summary>
		public void Add(Point3 p)
		{
			if (p.X < Min.X) Min.X = p.X;
			if (p.Y < Min.Y) Min.Y = p.Y;
			if (p.Z < Min.Z) Min.Z = p.Z;
			if (p.X > Max.X) Max.X = p.X;
			if (p.Y > Max.Y) Max.Y = p.Y;
			if (p.Z > Max.Z) Max.Z = p.Z;
		}

		/// <summary>Grows this box to the union with the given one; an empty box adds nothing.</summary>
		public void Add(Box3 box)
		{
			if (box == null || box.IsEmpty)
				return;
			Add(box.Min);
			Add(box.Max);
		}

		public static Box3 operator +(Box3 a, Box3 b)
		{
			Box3 r = new Box3();
			r.Add(a);
			r.Add(b);
			return r;
		}

		/// <summary>The box around the eight transformed corners.</summary>
		public static Box3 operator *(Box3 box, Matrix3 m)
		{
			Box3 r = new Box3();
			if (!box.IsEmpty)
				foreach (Point3 p in box.Corners())
					r.Add(m.TransformPoint(p));
			return r;
		}

		/// <summary>The box around the eight transformed corners.</summary>
		public static Box3 operator *(Box3 box, Matrix4 m)
		{
			Box3 r = new Box3();
			if (!box.IsEmpty)
				foreach (Point3 p in box.Corners())
					r.Add(m.TransformPoint(p));
			return r;
		}

		Point3[] Corners()
		{
			Point3[] c = new Point3[8];
			for (int i = 0; i < 8; i++)
				c[i] = new Point3((i & 1) == 0 ? Min.X : Max.X, (i & 2) == 0 ? Min.Y : Max.Y, (i & 4) == 0 ? Min.Z : Max.Z);
			return c;
		}
	}
}

// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph shapes); not part of the product.
using System.Collections.Generic;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>A shape made of closed contours (such as the outlines of a text's glyphs), in its own space.</summary>
	public class PathEntity : Entity
	{
		private readonly List<Point3[]> mContours;

		public PathEntity(IEnumerable<Point3[]> contours)
		{
			mContours = new List<Point3[]>(contours);
		}

		public IList<Point3[]> Contours
		{
			get { return mContours.AsReadOnly(); }
		}

		public override Box3 GetBoundingBox()
		{
			Box3 box = new Box3();
			foreach (Point3[] contour in mContours)
			{
				foreach (Point3 p in contour)
				{
					box.Add(p);
				}
			}
			return box;
		}
	}
}

// Stand-in for the application core (LANDEFEN.GeomTypes.GizmoGraphics); not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using LANDEFEN.MathLib;

namespace LANDEFEN.GeomTypes.GizmoGraphics
{
	/// <summary>Shapes a gizmo marker can have.</summary>
	public enum EMarkerType
	{
		EMarkerSolidSquare
	}

	[Flags]
	public enum GizmoFlags
	{
		None = 0,
		/// <summary>Drawn facing the screen whatever the view's rotation.</summary>
		ScreenAligned = 1,
		/// <summary>Sized in screen pixels scaled by the display's DPI, not in page units.</summary>
		DpiScale = 2
	}

	/// <summary>A polyline through the vertices added, in order.</summary>
	public class SimpleLine
	{
		private readonly List<Point3> mVertices = new List<Point3>();

		public void AddVertex(Point3 vertex)
		{
			mVertices.Add(vertex);
		}

		internal IList<Point3> Vertices
		{
			get { return mVertices; }
		}
	}

	/// <summary>One element of a gizmo: a marker or a line, in a colour, placed by Transform.</summary>
	public class GizmoItem
	{
		private readonly object mShape;
		private readonly Color mColor;
		private GizmoFlags mFlags;
		private readonly Matrix3 mTransform = new Matrix3();

		public GizmoItem(EMarkerType marker, Color color)
		{
			mShape = marker;
			mColor = color;
		}

		public GizmoItem(SimpleLine line, Color color)
		{
			mShape = line;
			mColor = color;
		}

		/// <summary>The marker type or the SimpleLine.</summary>
		internal object Shape
		{
			get { return mShape; }
		}

		internal Color Color
		{
			get { return mColor; }
		}

		public GizmoFlags Flags
		{
			get { return mFlags; }
			set { mFlags = value; }
		}

		/// <summary>Places the item; starts as the identity and is changed in place.</summary>
		public Matrix3 Transform
		{
			get { return mTransform; }
		}
	}

	/// <summary>The drawable items of a gizmo; disposing releases them.</summary>
	public class GizmoGraphics : IDisposable
	{
		private readonly List<GizmoItem> mItems = new List<GizmoItem>();

		public void AddGizmoItem(GizmoItem item)
		{
			mItems.Add(item);
		}

		internal IList<GizmoItem> Items
		{
			get { return mItems; }
		}

		public void Dispose()
		{
			mItems.Clear();
		}
	}

	/// <summary>A gizmo as scene geometry, holding its graphics.</summary>
	public class GizmoObject
	{
		private readonly GizmoGraphics mGizmo = new GizmoGraphics();

		public static GizmoObject CreateNewGizmo()
		{
			return new GizmoObject();
		}

		public GizmoGraphics Gizmo
		{
			get { return mGizmo; }
		}
	}
}

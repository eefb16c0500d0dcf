// Stand-in for the application core (LANDEFEN.Components.UI.CommandModes); not part of the product.
using System;
using System.Windows.Forms;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;

namespace LANDEFEN.Components.UI.CommandModes
{
	/// <summary>
	/// An on-screen handle drawn over the scene as gizmo geometry. It is a dependency node, so
	/// it hears about changes to the nodes it watches (Targets) through NotifyProc.
	/// </summary>
	public abstract class AManipulator : ADependencyNode
	{
		/// <summary>The type of geometry GeometryContainer holds.</summary>
		public abstract Type GeometryType { get; }

		public abstract GeometryContainer GeometryContainer { get; }

		/// <summary>Places the geometry in the page.</summary>
		public abstract Matrix3 Transform { get; }

		/// <summary>True when the mouse is over the manipulator; hitDist may be narrowed to the distance found.</summary>
		public abstract bool HitTest(AView3D viewport, MouseEventArgs mea, bool mouseWheel, ref float hitDist);

		/// <summary>Called when the manipulator is taken off the screen.</summary>
		public virtual void ExitMode()
		{
		}
	}
}

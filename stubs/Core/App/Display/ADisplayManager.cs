// Stand-in for the application core (LANDEFEN.Display); not part of the product.
using System.Windows.Forms;
using LANDEFEN.Components.DeviceManager;

namespace LANDEFEN.Display
{
	/// <summary>Draws the scene in the views and finds what lies under a region of a view.</summary>
	public abstract class ADisplayManager
	{
		/// <summary>How much of the views to redraw.</summary>
		public enum RedrawModeType
		{
			/// <summary>Mark the views for redrawing.</summary>
			Invalidate,
			/// <summary>Redraw the views now.</summary>
			Render,
			SimpleRedraw,
			Full,
			ThreeDim,
			kRenderDisplayAndData,
			REDRAW_SELECT_COPY,
			/// <summary>Redraw after zooming each viewport to the whole page.</summary>
			ZoomExtents
		}

		/// <summary>The window the display runs in.</summary>
		public abstract Control MainWindow { get; }

		/// <summary>Asks every view to redraw on its next paint.</summary>
		public abstract void RequestRedrawViews(RedrawModeType mode);

		/// <summary>Does the pending redraws now.</summary>
		public abstract void FlushChanges(bool waitForCompletion);

		/// <summary>
		/// The entities under the region of the visualizer's view, frontmost first (only the
		/// frontmost unless needFullList), or null when nothing is hit. level is the nesting depth at which hits are reported;
		/// 1 reports the entities of the view's root, a block reference counting as one.
		/// </summary>
		public abstract HitItems HitTestSceneRegion(SceneVisualizer visualizer, int level, HitRegion region, bool needFullList);
	}
}

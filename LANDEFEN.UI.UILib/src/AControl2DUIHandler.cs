using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// UI handler of an element shown in a 2D animation editor (track or curve control): it tells
	/// the editor the element's time range, hit tests and paints the element's keys, and edits them
	/// (select, move, delete). Handlers are registered with UIManager under the editor's
	/// UIHandlerCategory and looked up per element.
	/// </summary>
	public abstract class AControl2DUIHandler : AUIHandler
	{
		/// <summary>
		/// Extra pixels on each side of a point that still count as a hit on a key or range end.
		/// </summary>
		public const int HitDelta = 2;

		/// <summary>
		/// True when the editor also traverses the elements below this one; false keeps the
		/// traversal to the element itself.
		/// </summary>
		public abstract bool EditSubTree { get; }

		/// <summary>
		/// Time range of the element's keys; of the selected keys only when selectionOnly is set.
		/// </summary>
		public abstract Interval GetRange(ISceneElement element, bool selectionOnly);

		/// <summary>
		/// Moves the element's key times through map (view params give snapping); only selected
		/// keys when selectionOnly is set. hit is the record being dragged, or null.
		/// </summary>
		public abstract void MapX(ISceneElement element, IValueMap map, IControl2DViewParams viewParams, bool selectionOnly, ControlHitRecord hit);

		/// <summary>
		/// Moves the element's key values through map, as MapX does for times.
		/// </summary>
		public abstract void MapY(ISceneElement element, IValueMap map, IControl2DViewParams viewParams, bool selectionOnly, ControlHitRecord hit);

		/// <summary>
		/// Deselects all keys of the element.
		/// </summary>
		public abstract void ClearSelection(ISceneElement element);

		/// <summary>
		/// Deletes the selected keys of the element.
		/// </summary>
		public abstract void DeleteSelection(ISceneElement element);

		/// <summary>
		/// Adds a ControlHitRecord to hits for each part of the element inside rect (view
		/// coordinates).
		/// </summary>
		public abstract void HitTest(ISceneElement element, ArrayList hits, Rectangle rect, IControl2DViewParams viewParams);

		/// <summary>
		/// Draws the element inside rect; returns false to let the editor draw its default.
		/// </summary>
		public abstract bool Paint(ISceneElement element, Graphics g, Rectangle rect, IControl2DViewParams viewParams);

		/// <summary>
		/// Handles a hit for the given button (None when the mouse only hovers), for example by
		/// selecting the key; returns true when handled. undoString receives the undo text.
		/// </summary>
		public abstract bool ProcessHit(ControlHitRecord hit, MouseButtons button, ref string undoString);
	}
}

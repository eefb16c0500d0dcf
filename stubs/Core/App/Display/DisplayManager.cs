// Stand-in for the application core (LANDEFEN.Display); not part of the product.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.DeviceManager;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;

namespace LANDEFEN.Display
{
	/// <summary>The display of the application's views (App.DisplayManager).</summary>
	public class DisplayManager : ADisplayManager
	{
		public override Control MainWindow
		{
			get { return App.TopLevelForm; }
		}

		public override void RequestRedrawViews(RedrawModeType mode)
		{
			foreach (AView3D view in new List<AView3D>(AView3D.Views))
			{
				if (mode == RedrawModeType.ZoomExtents && view is AViewport)
				{
					((AViewport)view).ZoomPageSize();
				}
				view.SceneVisualizer.Window.Invalidate();
				if (mode == RedrawModeType.Render)
				{
					view.SceneVisualizer.Window.Update();
				}
			}
		}

		public override void FlushChanges(bool waitForCompletion)
		{
			foreach (AView3D view in new List<AView3D>(AView3D.Views))
			{
				view.SceneVisualizer.Window.Update();
			}
		}

		/// <summary>
		/// Tests the page boxes of the shown entities against the region mapped onto the page: a
		/// pick box or a crossing window hits what it touches, a plain window what lies inside it.
		/// Null when nothing is hit.
		/// </summary>
		public override HitItems HitTestSceneRegion(SceneVisualizer visualizer, int level, HitRegion region, bool needFullList)
		{
			HitItems hits = new HitItems();
			AView3D view = visualizer.View;
			Point3 corner1 = view.MapScreenToPage((int)Math.Floor(region.Box.Min.X), (int)Math.Floor(region.Box.Min.Y));
			Point3 corner2 = view.MapScreenToPage((int)Math.Ceiling(region.Box.Max.X), (int)Math.Ceiling(region.Box.Max.Y));
			Box2 pageRegion = new Box2(Math.Min(corner1.X, corner2.X), Math.Min(corner1.Y, corner2.Y),
				Math.Max(corner1.X, corner2.X), Math.Max(corner1.Y, corner2.Y));
			bool inside = region.Type == HitRegion.HitType.Window && !region.UseCrossing;

			List<KeyValuePair<AEntityNode, Box3>> entities = AViewport.ShownEntities(Core.ActiveUIContext);
			for (int i = entities.Count - 1; i >= 0; i--)
			{
				Box3 box = entities[i].Value;
				Box2 entityBox = new Box2(box.Min.X, box.Min.Y, box.Max.X, box.Max.Y);
				if (inside ? pageRegion.Contains(entityBox) : pageRegion.Intersects(entityBox))
				{
					hits.List.Add(new HitNode(entities[i].Key, null));
					if (!needFullList)
					{
						break;
					}
				}
			}
			return hits.List.Count > 0 ? hits : null;
		}
	}
}

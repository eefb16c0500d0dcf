// Stand-in for the application core (LANDEFEN.Components.Viewport.ViewPanelAPI); not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.GizmoGraphics;
using LANDEFEN.MathLib;

namespace LANDEFEN.Components.Viewport.ViewPanelAPI
{
	/// <summary>
	/// The viewport of the main window: paints the active document's page at the current zoom,
	/// with each visible entity as its outline on the page (selected ones in the selection colour,
	/// highlighted ones thicker). One page unit is shown at its real size on the screen at a zoom
	/// factor of 1. The viewport last clicked (or the first one made) is the active one.
	/// Manipulators added to it are drawn over the scene: their gizmo lines and markers, placed
	/// on the page.
	/// </summary>
	public class AViewport : AView3D
	{
		private const float kPageMargin = 0.9f;

		private static AViewport msActiveViewport;

		private float mPixelsPerUnit;
		private readonly List<AManipulator> mManipulators = new List<AManipulator>();

		public AViewport()
		{
			if (msActiveViewport == null)
			{
				msActiveViewport = this;
			}
		}

		/// <summary>The viewport that has the user's attention, or null.</summary>
		public static AViewport ActiveViewport
		{
			get { return msActiveViewport; }
			set { msActiveViewport = value; }
		}

		/// <summary>Screen pixels per page unit at a zoom of 1: the unit's length in inches times the screen resolution.</summary>
		public override float PixelsPerUnit
		{
			get
			{
				if (mPixelsPerUnit == 0)
				{
					float dpi = 96f;
					if (SceneVisualizer.Window.IsHandleCreated)
					{
						using (Graphics g = SceneVisualizer.Window.CreateGraphics())
						{
							dpi = g.DpiX;
						}
					}
					mPixelsPerUnit = Core.UnitsManager.InchesConverter.ConvertTo(1f) * dpi;
				}
				return mPixelsPerUnit;
			}
		}

		/// <summary>Centres the page and zooms so that it fills the view, less a small margin.</summary>
		public void ZoomPageSize()
		{
			Document document = ActiveDocument;
			Size client = SceneVisualizer.Window.ClientSize;
			if (document == null || client.Width <= 0 || client.Height <= 0)
			{
				return;
			}
			SizeF page = document.PageSize;
			if (page.Width <= 0 || page.Height <= 0)
			{
				return;
			}
			float pixels = Math.Min(client.Width / page.Width, client.Height / page.Height) * kPageMargin;
			Center = PointF.Empty;
			ZoomFactor = pixels / PixelsPerUnit;
		}

		/// <summary>Shows the manipulator over the scene until it is removed.</summary>
		public void AddManipulator(AManipulator manipulator)
		{
			mManipulators.Add(manipulator);
			SceneVisualizer.Window.Invalidate();
		}

		/// <summary>Takes the manipulator off the screen; it leaves its mode.</summary>
		public void RemoveManipulator(AManipulator manipulator)
		{
			if (mManipulators.Remove(manipulator))
			{
				manipulator.ExitMode();
				SceneVisualizer.Window.Invalidate();
			}
		}

		private static Document ActiveDocument
		{
			get { return Core.ActiveUIContext == null ? null : Core.ActiveUIContext.Document; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && msActiveViewport == this)
			{
				msActiveViewport = null;
			}
			base.Dispose(disposing);
		}

		protected override void OnViewMouseDown(MouseEventArgs e)
		{
			msActiveViewport = this;
			SceneVisualizer.Window.Focus();
		}

		protected override void PaintScene(Graphics g)
		{
			g.Clear(SystemColors.AppWorkspace);
			Document document = ActiveDocument;
			if (document == null)
			{
				return;
			}

			SizeF page = document.PageSize;
			PointF topLeft = MapPageToScreen(-page.Width / 2, page.Height / 2);
			PointF bottomRight = MapPageToScreen(page.Width / 2, -page.Height / 2);
			RectangleF pageRect = RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
			using (Brush canvas = new SolidBrush(document.CanvasColor.SystemColor))
			{
				g.FillRectangle(canvas, pageRect);
			}
			g.DrawRectangle(Pens.Black, pageRect.X, pageRect.Y, pageRect.Width, pageRect.Height);

			List<KeyValuePair<AEntityNode, Box3>> entities = ShownEntities(Core.ActiveUIContext);
			for (int i = 0; i < entities.Count; i++)
			{
				AEntityNode entity = entities[i].Key;
				Box3 box = entities[i].Value;
				PointF min = MapPageToScreen(box.Min.X, box.Max.Y);
				PointF max = MapPageToScreen(box.Max.X, box.Min.Y);
				Color color = entity.Selected ? SystemColors.Highlight : Color.Black;
				ATextObject text = entity is TextEntity ? ((TextEntity)entity).GetGeometry() as ATextObject : null;
				if (text != null)
				{
					PaintText(g, text.TextChannel, min, (max.Y - min.Y) / text.TextChannel.Count);
				}
				if (text == null || entity.Selected || entity.IsHighlighted)
				{
					using (Pen pen = new Pen(color, entity.IsHighlighted ? 3f : 1f))
					{
						g.DrawRectangle(pen, min.X, min.Y, Math.Max(1f, max.X - min.X), Math.Max(1f, max.Y - min.Y));
					}
				}
				ReportProgress((i + 1) / (float)entities.Count);
			}

			foreach (AManipulator manipulator in mManipulators)
			{
				GizmoObject gizmo = manipulator.GeometryContainer.Geometry as GizmoObject;
				if (gizmo != null)
				{
					PaintGizmo(g, gizmo.Gizmo);
				}
			}
		}

		/// <summary>Draws each paragraph on a line of the height given, in its first character's font and colour.</summary>
		private static void PaintText(Graphics g, GeomTypes.Text.TextChannel channel, PointF topLeft, float lineHeight)
		{
			for (int i = 0; i < channel.Count; i++)
			{
				GeomTypes.Text.Char first = channel[i][0];
				StringBuilder line = new StringBuilder();
				foreach (GeomTypes.Text.Char c in channel[i])
				{
					line.Append(c.Value);
				}
				Color color = first.Color == null || first.Color.ByLayer || first.Color.Color.IsEmpty ? Color.Black : first.Color.Color;
				using (Font font = new Font(first.Font.Name, Math.Max(1f, lineHeight * 0.75f), first.Font.WinStyle, GraphicsUnit.Pixel))
				using (Brush brush = new SolidBrush(color))
				{
					g.DrawString(line.ToString(), font, brush, topLeft.X, topLeft.Y + i * lineHeight);
				}
			}
		}

		/// <summary>Draws the lines and the square markers (5 pixels wide) of a gizmo on the page.</summary>
		private void PaintGizmo(Graphics g, GizmoGraphics gizmo)
		{
			foreach (GizmoItem item in gizmo.Items)
			{
				SimpleLine line = item.Shape as SimpleLine;
				if (line != null)
				{
					if (line.Vertices.Count < 2)
					{
						continue;
					}
					PointF[] points = new PointF[line.Vertices.Count];
					for (int i = 0; i < points.Length; i++)
					{
						points[i] = MapPageToScreen(line.Vertices[i].X, line.Vertices[i].Y);
					}
					using (Pen pen = new Pen(item.Color))
					{
						g.DrawLines(pen, points);
					}
				}
				else
				{
					PointF p = MapPageToScreen(item.Transform.Translation.X, item.Transform.Translation.Y);
					using (Brush brush = new SolidBrush(item.Color))
					{
						g.FillRectangle(brush, p.X - 2.5f, p.Y - 2.5f, 5f, 5f);
					}
				}
			}
		}

		/// <summary>
		/// The entities of the context's root that are shown (not deleted, not in a hidden figure
		/// or layer), with their boxes on the page, in drawing order.
		/// </summary>
		internal static List<KeyValuePair<AEntityNode, Box3>> ShownEntities(AUIContext context)
		{
			List<KeyValuePair<AEntityNode, Box3>> entities = new List<KeyValuePair<AEntityNode, Box3>>();
			if (context != null && context.RootNode != null)
			{
				AddShownEntities(context, context.RootNode, entities);
			}
			return entities;
		}

		private static void AddShownEntities(AUIContext context, ANodeContainer container, List<KeyValuePair<AEntityNode, Box3>> entities)
		{
			AttributedNodeContainer attributed = container as AttributedNodeContainer;
			if (attributed != null && !attributed.Visibility)
			{
				return;
			}
			foreach (INode node in container.Nodes)
			{
				AEntityNode entity = node as AEntityNode;
				if (entity != null)
				{
					if (!entity.IsDeleted)
					{
						Box3 box = entity.GetBoundingBox() * entity.Transform;
						ViewTransform view = context.GetViewTransform(entity);
						if (view != null)
						{
							box = box * view.FigureToPage;
						}
						if (!box.IsEmpty)
						{
							entities.Add(new KeyValuePair<AEntityNode, Box3>(entity, box));
						}
					}
				}
				else if (node is ANodeContainer)
				{
					AddShownEntities(context, (ANodeContainer)node, entities);
				}
			}
		}
	}
}

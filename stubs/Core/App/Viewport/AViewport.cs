// Stand-in for the application core (LANDEFEN.Components.Viewport.ViewPanelAPI); not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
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
	/// on the page. A viewport that is gone or no longer shown (its desktop switched or reset,
	/// its secondary view closed) gives way to one that is shown, the main window's first.
	/// </summary>
	public class AViewport : AView3D
	{
		private const float kPageMargin = 0.9f;

		private static AViewport msActiveViewport;
		private static readonly List<AViewport> msViewports = new List<AViewport>();

		private float mPixelsPerUnit;
		private readonly List<AManipulator> mManipulators = new List<AManipulator>();

		public AViewport()
		{
			if (msActiveViewport == null)
			{
				msActiveViewport = this;
			}
			msViewports.Add(this);
		}

		/// <summary>The viewport that has the user's attention, or null.</summary>
		public static AViewport ActiveViewport
		{
			get
			{
				if (msActiveViewport == null || !msActiveViewport.Shown)
				{
					AViewport shown = msViewports.Find(v => v.Shown && v.FindForm() == LANDEFEN.AppApi.App.TopLevelForm) ?? msViewports.Find(v => v.Shown);
					if (shown != null)
					{
						msActiveViewport = shown;
					}
				}
				return msActiveViewport;
			}
			set { msActiveViewport = value; }
		}

		/// <summary>True while the viewport is seen in a shown window.</summary>
		private bool Shown
		{
			get
			{
				Form form = FindForm();
				return !IsDisposed && Visible && form != null && form.Visible;
			}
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
			msViewports.Remove(this);
			base.Dispose(disposing);
		}

		protected override void OnViewMouseDown(MouseEventArgs e)
		{
			msActiveViewport = this;
			SceneVisualizer.Window.Focus();
		}

		protected override IEnumerable<float> PaintScene(Graphics g)
		{
			g.Clear(SystemColors.AppWorkspace);
			Document document = ActiveDocument;
			if (document == null)
			{
				yield break;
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
				bool drawn = false;
				if (entity is TextEntity && ((TextEntity)entity).GetGeometry() is ATextObject)
				{
					PaintText(g, (TextEntity)entity, EntityToPage(entity));
					drawn = true;
				}
				else if (entity is PathEntity)
				{
					PaintPath(g, (PathEntity)entity, EntityToPage(entity), color);
					drawn = true;
				}
				if (!drawn || entity.Selected || entity.IsHighlighted)
				{
					using (Pen pen = new Pen(color, entity.IsHighlighted ? 3f : 1f))
					{
						g.DrawRectangle(pen, min.X, min.Y, Math.Max(1f, max.X - min.X), Math.Max(1f, max.Y - min.Y));
					}
				}
				yield return (i + 1) / (float)entities.Count;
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

		/// <summary>The transform from the entity's own space to the page.</summary>
		private static Matrix4 EntityToPage(AEntityNode entity)
		{
			Matrix4 m = new Matrix4();
			m.Set(entity.Transform);
			ViewTransform view = Core.ActiveUIContext.GetViewTransform(entity);
			if (view != null)
			{
				m.PostMultiply(view.FigureToPage);
			}
			return m;
		}

		/// <summary>The screen rectangle showing a box of the page.</summary>
		private RectangleF ScreenRect(Box3 box)
		{
			PointF min = MapPageToScreen(box.Min.X, box.Max.Y);
			PointF max = MapPageToScreen(box.Max.X, box.Min.Y);
			return RectangleF.FromLTRB(min.X, min.Y, max.X, max.Y);
		}

		/// <summary>
		/// Draws each character in its box, in its font, style (bold, italic, underline) and
		/// colour, stretched to the box's width; while the text is edited its selected characters
		/// are marked, or the caret is drawn when none is selected.
		/// </summary>
		private void PaintText(Graphics g, TextEntity text, Matrix4 toPage)
		{
			GeomTypes.Text.TextChannel channel = ((ATextObject)text.GetGeometry()).TextChannel;
			if (text.Editing)
			{
				for (int i = 0; i < channel.Count; i++)
				{
					for (int j = 0; j < channel[i].Count; j++)
					{
						if (TextEntity.Selected(channel, i, j))
						{
							g.FillRectangle(SystemBrushes.Highlight, ScreenRect(text.CharBox(i, j) * toPage));
						}
					}
				}
				if (channel.SelectStart == channel.SelectEnd)
				{
					RectangleF caret = ScreenRect(text.CharBox(channel.EditPosition.ParagraphIndex, channel.EditPosition.CharIndex) * toPage);
					g.DrawLine(Pens.Black, caret.Left, caret.Top, caret.Left, caret.Bottom);
				}
			}
			text.ForEachGlyphs(delegate(string glyphs, GeomTypes.Text.Char c, Box3 box, Box3 glyphBox)
			{
				RectangleF rect = ScreenRect(box * toPage);
				RectangleF glyphRect = ScreenRect(glyphBox * toPage);
				if (glyphRect.Height < 1f)
				{
					return;
				}
				Color color = c.Color == null || c.Color.ByLayer || c.Color.Color.IsEmpty ? Color.Black : c.Color.Color;
				GraphicsState state = g.Save();
				g.TranslateTransform(rect.X + rect.Width / 2, glyphRect.Y);
				g.ScaleTransform(rect.Width * 2 / rect.Height, 1f);
				using (Font font = new Font(c.Font.Name, glyphRect.Height * TextEntity.kEmPerLine, c.Font.WinStyle, GraphicsUnit.Pixel))
				using (Brush brush = new SolidBrush(color))
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = StringAlignment.Center;
					g.DrawString(glyphs, font, brush, 0f, 0f, format);
				}
				g.Restore(state);
			});
		}

		/// <summary>Draws the contours of a path.</summary>
		private void PaintPath(Graphics g, PathEntity path, Matrix4 toPage, Color color)
		{
			using (Pen pen = new Pen(color))
			{
				foreach (Point3[] contour in path.Contours)
				{
					if (contour.Length < 2)
					{
						continue;
					}
					PointF[] points = new PointF[contour.Length];
					for (int i = 0; i < points.Length; i++)
					{
						Point3 p = contour[i] * toPage;
						points[i] = MapPageToScreen(p.X, p.Y);
					}
					g.DrawPolygon(pen, points);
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

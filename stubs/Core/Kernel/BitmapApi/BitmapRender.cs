// Stand-in for the application core (LANDEFEN.BitmapApi); not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;

namespace LANDEFEN.BitmapApi
{
	/// <summary>The core service that makes off-screen renderers (Core.GetService(typeof(IBitmapRender))).</summary>
	public interface IBitmapRender
	{
		IBitmapRenderer CreateRenderer(object displayManager);
	}

	/// <summary>Draws a document, or some of its entities, into a bitmap.</summary>
	public interface IBitmapRenderer : IDisposable
	{
		/// <summary>The entities drawn to fit an image of the given size on the background colour.</summary>
		Image RenderSwatch(TimeValue time, Document document, IEnumerable entities, object viewTransform, int passes,
			Size size, Size margin, Color background, bool antialias);

		/// <summary>Sets the document RenderToBitmap draws.</summary>
		void SetRenderScene(TimeValue time, Document document, int passes, bool antialias);

		/// <summary>Draws the document's page to fill the allocated storage.</summary>
		void RenderToBitmap(ACLSCompliantBitmapStorage storage, bool antialias);
	}

	public class BitmapRender : IBitmapRender
	{
		public IBitmapRenderer CreateRenderer(object displayManager)
		{
			return new BitmapRenderer();
		}
	}

	/// <summary>
	/// Draws a page on its canvas colour and each entity as the outline of its page-space
	/// bounding box (the stand-in entities carry no other geometry).
	/// </summary>
	internal class BitmapRenderer : IBitmapRenderer
	{
		private Document mDocument;

		public Image RenderSwatch(TimeValue time, Document document, IEnumerable entities, object viewTransform, int passes,
			Size size, Size margin, Color background, bool antialias)
		{
			List<Box3> boxes = new List<Box3>();
			Box3 all = new Box3();
			foreach (object o in entities)
			{
				AEntityNode entity = o as AEntityNode;
				if (entity == null)
					continue;
				ViewTransform vt = Core.ActiveUIContext.GetViewTransform(entity);
				Box3 box = BoundingBoxCalculator.CalculateBox(entity, null, vt != null ? vt.FigureToPage : new Matrix4());
				boxes.Add(box);
				all.Add(box);
			}
			Bitmap bitmap = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(background);
				if (!all.IsEmpty)
				{
					RectangleF target = new RectangleF(margin.Width, margin.Height, size.Width - 2 * margin.Width, size.Height - 2 * margin.Height);
					DrawBoxes(g, boxes, all, target, antialias);
				}
			}
			return bitmap;
		}

		public void SetRenderScene(TimeValue time, Document document, int passes, bool antialias)
		{
			mDocument = document;
		}

		public void RenderToBitmap(ACLSCompliantBitmapStorage storage, bool antialias)
		{
			Size size = storage.Size;
			using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(mDocument.CanvasColor.SystemColor);
					SizeF page = mDocument.PageSize;
					Box3 pageBox = new Box3(new Point3(-page.Width / 2, -page.Height / 2, 0), new Point3(page.Width / 2, page.Height / 2, 0));
					EntityBoxVisitor visitor = new EntityBoxVisitor();
					ForwardTraverser.Traverse(mDocument, visitor);
					DrawBoxes(g, visitor.Boxes, pageBox, new RectangleF(0, 0, size.Width, size.Height), antialias);
				}
				storage.CopyFromSystemBitmap(bitmap);
			}
		}

		/// <summary>Outlines the boxes, with the area of frame (page units, Y up) scaled to fit target.</summary>
		internal static void DrawBoxes(Graphics g, List<Box3> boxes, Box3 frame, RectangleF target, bool antialias)
		{
			Vector3 extent = frame.Width;
			float scale = Math.Min(target.Width / Math.Max(extent.X, 1e-6f), target.Height / Math.Max(extent.Y, 1e-6f));
			Point3 center = frame.Center;
			float cx = target.X + target.Width / 2, cy = target.Y + target.Height / 2;
			g.SmoothingMode = antialias ? SmoothingMode.AntiAlias : SmoothingMode.None;
			foreach (Box3 box in boxes)
			{
				if (box.IsEmpty)
					continue;
				float left = cx + (box.Min.X - center.X) * scale;
				float top = cy - (box.Max.Y - center.Y) * scale;
				g.DrawRectangle(Pens.DimGray, left, top, Math.Max(box.Width.X * scale, 1), Math.Max(box.Width.Y * scale, 1));
			}
		}

		public void Dispose()
		{
			mDocument = null;
		}

		/// <summary>Collects each entity's box in page space; a block reference counts as one entity.</summary>
		internal class EntityBoxVisitor : SceneGraphVisitor
		{
			private Matrix4 mFigureToPage = new Matrix4();
			public readonly List<Box3> Boxes = new List<Box3>();

			public override TraversalAction PreVisitFigure(Figure figure)
			{
				mFigureToPage = figure.ViewTransform != null ? figure.ViewTransform.FigureToPage : new Matrix4();
				return TraversalAction.Continue;
			}

			public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
			{
				Boxes.Add(BoundingBoxCalculator.CalculateBox(blockRef, null, mFigureToPage));
				return TraversalAction.Prune;
			}

			public override TraversalAction VisitEntity(Entity entity)
			{
				Boxes.Add(BoundingBoxCalculator.CalculateBox(entity, null, mFigureToPage));
				return TraversalAction.Continue;
			}
		}
	}
}

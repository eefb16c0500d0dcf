using System;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls.SchematicControl
{

	/// <summary>
	/// A wire between two symbols, drawn as a Bezier curve.
	/// </summary>
	public class BezierWire : ASVWire
	{
		public BezierWire(ASVNode source, ASVNode target, string name)
            : base (source, target, name)
		{
		}

		public override void Draw(Graphics gfx, Color col)
		{

			// A fixed 40-unit control-arm length in model space, scaled to view pixels.
			int rad = (int) Source.SchematicControl.TransformToView( 40.0f );

			Point p1 = Source.SchematicControl.TransformToView(Start);
			Point p2 = Target.SchematicControl.TransformToView(End);

            float deltaX = Math.Abs(p2.X - p1.X);
            float deltaY = Math.Abs(p2.Y - p1.Y);
            float dist = (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
            // Arms are capped at half the endpoint distance; e.g. endpoints 50 px apart give rad
            // 25 instead of 40.
            if (dist < 2 * rad)
                rad = (int)(dist / 2);

            // The first control point lies below the start and the second above the end, so the
            // curve leaves downward and enters from above.
            Point pt1 = new Point( p1.X, p1.Y + rad );
            Point pt2 = new Point( p2.X, p2.Y - rad );

			// Bezier drawing is done at 1:1 scale, rounding to an integer coordinate
			// then deforming it, so you see aliasing effects in the line drawing where
			// it crosses the chosen grid.
			// Instead we just draw at 8x scale, zooming back after
			sGraphRef.Color = col;
			sGraphRef.ArrowHeadScale = Source.SchematicControl.Zoom;
			sGraphRef.DrawBezier(gfx, new IPoint2(p1.X, p1.Y), new IPoint2(pt1.X, pt1.Y), new IPoint2(pt2.X, pt2.Y),
				new IPoint2(p2.X, p2.Y) );
		}

		public override System.Drawing.Rectangle BoundingBox
		{
			get
			{
				// Padding is added before hit testing, so clicks a few units off the straight span
				// still reach the curve test.
				int boundx = 12;
				int boundy = 5;
				// boundy pads X and boundx pads Y, so the box grows 5 left/right and 12 up/down,
				// plus 1 more from Inflate.
				Rectangle r = new Rectangle(
					Math.Min(Start.X, End.X)-boundy, 
					Math.Min(Start.Y, End.Y)-boundx, 
					Math.Max(Start.X,End.X)-Math.Min(Start.X, End.X) + 2*boundy, 
					Math.Max(Start.Y,End.Y)-Math.Min(Start.Y, End.Y) + 2*boundx);
						r.Inflate(1,1);
				return r;
			}
		}
		public override bool HitTest(System.Drawing.Point pt)
		{
			if (!BoundingBox.Contains(pt))
				return false;
			
			// The point is moved to view space so it matches the transformed endpoints and the
			// pixel tolerances in HitTestLine.
			Point hitpt = Source.SchematicControl.TransformToView(pt);
			int rad = (int) Source.SchematicControl.TransformToView( 40.0f );

			Point p1 = Source.SchematicControl.TransformToView(Start);
			Point p2 = Target.SchematicControl.TransformToView(End);

			// Must mirror Draw exactly, or the hit area would follow a different curve from the
			// one on screen.
			float deltaX = Math.Abs(p2.X - p1.X);
			float deltaY = Math.Abs(p2.Y - p1.Y);
			float dist = (float)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
			if (dist < 2 * rad)
				rad = (int)(dist / 2);

			Point pt1 = new Point( p1.X, p1.Y + rad );
			Point pt2 = new Point( p2.X, p2.Y - rad );

			sGraphRef.ArrowHeadScale = Source.SchematicControl.Zoom;
			bool isHit = sGraphRef.HitTestBezier(new IPoint2(hitpt.X, hitpt.Y),
				new IPoint2(p1.X, p1.Y), new IPoint2(pt1.X, pt1.Y), new IPoint2(pt2.X, pt2.Y),
				new IPoint2(p2.X, p2.Y) );

			return isHit;
		}

		/// <summary>
		/// One renderer shared by all wires; it keeps per-call state in fields, so draw and hit
		/// test must not run at the same time.
		/// </summary>
		static DrawGraphRef sGraphRef = new DrawGraphRef();
	}
}

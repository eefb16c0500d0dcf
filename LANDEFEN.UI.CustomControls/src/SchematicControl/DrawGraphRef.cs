using System;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls.SchematicControl
{
	#region Point Structs
	
	struct IPoint2
	{
		public int x;
		public int y;
		
		public IPoint2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
		
		static public IPoint2 operator*(IPoint2 p, int i)
		{
			return new IPoint2(p.x * i, p.y * i);
		}
		
		static public IPoint2 operator/(IPoint2 p, int i)
		{
			return new IPoint2(p.x / i, p.y / i);
		}
		
		static public IPoint2 operator+(IPoint2 p1, IPoint2 p2)
		{
			return new IPoint2(p1.x + p2.x, p1.y + p2.y);
		}
		
		static public IPoint2 operator-(IPoint2 p1, IPoint2 p2)
		{
			return new IPoint2(p1.x - p2.x, p1.y - p2.y);
		}
	}

	struct FPoint2
	{
		public float x;
		public float y;
		
		public FPoint2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
		
		public float Length()
		{
			return (float) Math.Sqrt(x * x + y * y);
		}
		
		public void Normalize()
		{
			float m = x * x + y * y;
			if (m == 0.0f || m == 1.0f)
				return;
			
			m = (float) Math.Sqrt(m);
			x /= m;
			y /= m;
		}
		
		static public FPoint2 operator*(FPoint2 p, float i)
		{
			return new FPoint2(p.x * i, p.y * i);
		}
		
		static public FPoint2 operator/(FPoint2 p, float i)
		{
			return new FPoint2(p.x / i, p.y / i);
		}
		
		static public FPoint2 operator+(FPoint2 p1, FPoint2 p2)
		{
			return new FPoint2(p1.x + p2.x, p1.y + p2.y);
		}
		
		static public FPoint2 operator-(FPoint2 p1, FPoint2 p2)
		{
			return new FPoint2(p1.x - p2.x, p1.y - p2.y);
		}
	}
	
	#endregion

	internal class DrawGraphRef
	{
		/// <summary>
		/// Curve math runs on coordinates scaled by 8 so integer midpoints keep three bits of
		/// sub-pixel precision.
		/// </summary>
		const int SUBPIXEL_RESOLUTION = 8;
		const int DGR_M_MID_SEGMENT = 0x02;
		const int DGR_M_LAST_SEGMENT = 0x01;
		const int BEZ_RECURSION_DEPTH = 10;				// 32 max. Used for all bezier subdivision
		const int BEZ_CURVE_THRESHOLD = 2;              // This + DEPTH only used for arrowhead visib
		const int DEGENERATE_LINE_LENGTH = 32;			// = SUBPIXEL_RESOLUTION * number_of_pixels_max
		/// <summary>
		/// Compared with squared sub-pixel length: 1024 = 32², i.e. chords under 32 sub-pixel units
		/// (4 pixels) stop subdividing.
		/// </summary>
		const int DEGENERATE_LINE_LENGTH2 = 1024;		// SUBPIXEL_RESOLUTION*SUBPIXEL_RESOLUTION*n_o_p...
		const float VERY_SMALL = 0.0000000001f;			// used for vector-related denom checks

		public DrawGraphRef()
		{
			translateAmount = new IPoint2(0,0);		// defaults = don't translate
		}
		
		public Color Color
		{
			get
			{
				return mColor;
			}
			set
			{
				mColor = value;
			}
		}
		
		public float ArrowHeadScale
		{
			get
			{
				// Width is stored as 4x the scale, so the getter divides by 4 to return the value
				// last set.
				return arrowheadWidth/4;
			}
			set
			{
				// At scale 1 the head is 8 px long and 4 px half-width; both follow the zoom.
				arrowheadWidth = value * 4;
				arrowheadLength = value * 8;
			}
		}

		private void DrawBezierSegmentTo(IntPtr hdc, IPoint2 p3, int flags)
		{
			//declaration here to use when needed
			IPoint2 pt3t = p3/SUBPIXEL_RESOLUTION + translateAmount;

			// now, draw a line
			Win32.LineTo(hdc, pt3t.x, pt3t.y); 
			
			//set flags so we draw valid arrowheads (but not too big)
			if ((drawArrowheadFlags & (flags&(DGR_M_MID_SEGMENT | DGR_M_LAST_SEGMENT))) != 0)
			{
				FPoint2 p2_FP, p2;
				Win32.POINT[] vertices = new Win32.POINT[3];

				FPoint2 p3_FP = new FPoint2(
					p3.x/(float)SUBPIXEL_RESOLUTION, p3.y/(float)SUBPIXEL_RESOLUTION);
				FPoint2 diff;
				float length;

				//check to see that line is at least some minimum len, or else break
				p2_FP.x= pb1.x/(float)SUBPIXEL_RESOLUTION;
				p2_FP.y= pb1.y/(float)SUBPIXEL_RESOLUTION;
				p2 = new FPoint2(p2_FP.x, p2_FP.y); // 1st dup coord here

				diff = p3_FP - p2;
				length = diff.Length();

				// if curve is too tight, go back 1 vertex further
				if ((length < arrowheadLength) && (nSegs > 0))
				{
					p2_FP.x= pb2.x/(float)SUBPIXEL_RESOLUTION; //here we need to use pb2
					p2_FP.y= pb2.y/(float)SUBPIXEL_RESOLUTION;
					p2 = new FPoint2(p2_FP.x, p2_FP.y); // 2nd dup coord here

					diff = p3_FP - p2;
					length = diff.Length();
				}

				// for division's sake - vectors!
				if (length > 3 && arrowheadLength > 3)
				{

					// Unit vector from the tip back along the curve; the base sits arrowheadLength
					// behind the tip.
					FPoint2 dir = diff * (-1/length);

					// normals to the bearing
					FPoint2 normRight = new FPoint2(-arrowheadWidth * dir.y, arrowheadWidth * dir.x); 

					// basepoint
					FPoint2 baseP = p3_FP + dir * arrowheadLength;
					FPoint2 ah1_FP = baseP + normRight;
					FPoint2 ah2_FP = baseP - normRight;

					vertices[0].x = pt3t.x;
					vertices[0].y = pt3t.y;
					vertices[1].x = (int)ah1_FP.x + translateAmount.x;
					vertices[1].y = (int)ah1_FP.y + translateAmount.y;
					vertices[2].x = (int)ah2_FP.x + translateAmount.x;
					vertices[2].y = (int)ah2_FP.y + translateAmount.y;

					Win32.POINT oldlocation;
					oldlocation.x = 0;
					oldlocation.y = 0;
					Win32.MoveToEx(hdc, vertices[0].x, vertices[0].y, ref oldlocation);
					// Draw the triangle
					Win32.LineTo(hdc, vertices[1].x, vertices[1].y);
					Win32.LineTo(hdc, vertices[2].x, vertices[2].y);
					Win32.LineTo(hdc, vertices[0].x, vertices[0].y);

					// Fill the triangle
					System.Runtime.InteropServices.GCHandle handlea =
						System.Runtime.InteropServices.GCHandle.Alloc(vertices, 
						System.Runtime.InteropServices.GCHandleType.Pinned);
					IntPtr pvertices = handlea.AddrOfPinnedObject();
					Win32.Polygon(hdc, pvertices, 3);
					handlea.Free();
				}
			}

			// Keeps the two previous end points for the direction lookback on the next segment.
			pb2 = pb1;
			pb1 = p3; 
			nSegs++;
		}
		
		// aka DrawBezierBinary
		private void DrawBezierSection(IntPtr hdc, IPoint2 p0, IPoint2 p1, IPoint2 p2, IPoint2 p3, int depth, int flags)
		{
			// termination criterion
			IPoint2 first_diff = p3 - p0;
			// Squared length in sub-pixel units; compared with 1024, a chord under 4 pixels stops
			// splitting.
			ulong len2 = (ulong)(first_diff.x * first_diff.x + first_diff.y * first_diff.y);
			if (depth >= BEZ_RECURSION_DEPTH || len2 < DEGENERATE_LINE_LENGTH2)
			{
				DrawBezierSegmentTo(hdc, p3, flags);
				return;
			}
			//	midpoint subdivision of control points 0..3
			IPoint2 p01 = DrawGraphRef.MidPoint(p0, p1);
			IPoint2 p12 = DrawGraphRef.MidPoint(p1, p2);
			IPoint2 p23 = DrawGraphRef.MidPoint(p2, p3);
			IPoint2 p012 = DrawGraphRef.MidPoint(p01, p12);
			IPoint2 p123 = DrawGraphRef.MidPoint(p12, p23);
			IPoint2 p0123 = DrawGraphRef.MidPoint(p012, p123);
			
			int left_flags;
			int right_flags;

			// Check if the arrowheads are visible by checking that the beziers
			// 2nd control points are closer to the middle of the curve than
			// the endpoints (and their control points).
			// So instead of drawing an arrowhead on a bezier like this:
			// >---
			//     >---
			//         >------------------------->
			// it will be drawn if it's like this:
			// >---
			//    \ \ 
			//     \ \
			//      \ >
			//       \ \
			//        \ \
			//         \>
			//           >----
			//                >---
			// >-------------------------------->
			// The two cases are differentiated using the 'triangle area' test.
			// The 'best' way to check for error would be to check the error in
			// the normals (like glu does in its tessellations), but this is slower and more
			// complicated.
			if (depth > BEZ_CURVE_THRESHOLD)
			{
				IPoint2 check_diff = (p0123 - p0);
				// Cross product of the midpoint offset and the chord; small means the midpoint is
				// nearly on the chord, so the section is flat.
				ulong area = (ulong)(check_diff.x * first_diff.y - check_diff.y * first_diff.x);
				// arbitrary compare value here - 2 == standard (gives a little fuzzy bound)
				if (area * area <= 2 * len2)
				{
					DrawBezierSegmentTo(hdc, p3, flags);
					return;
				}
			}

			// Only the first split marks a segment for an arrowhead,
			// deeper subdivisions SHOULDN'T be for arrowheads
			if (depth == 0)
			{
				// At the top split the first half gets the mid-segment bit, so the arrowhead is
				// placed at the curve's midpoint.
				left_flags = (flags &~ DGR_M_LAST_SEGMENT) | DGR_M_MID_SEGMENT;
				right_flags = (flags &~ DGR_M_MID_SEGMENT);
			}
			else
			{
				left_flags = (flags &~ (DGR_M_MID_SEGMENT | DGR_M_LAST_SEGMENT));
				right_flags = flags;
			}

			depth++;
			DrawBezierSection(hdc, p0, p01, p012, p0123, depth, left_flags);
			DrawBezierSection(hdc, p0123, p123, p23, p3, depth, right_flags);
		}
		
		public void DrawBezier(System.Drawing.Graphics gfx, IPoint2 p0, IPoint2 p1, IPoint2 p2, IPoint2 p3)
		{

			// setup globals
			nSegs = 0;
			// start last in middle of the line's other end (FINISH arrowhead)
			// (binary subdiv will flip it if needed
			pb1 = p0*SUBPIXEL_RESOLUTION;
			drawArrowheadFlags = 0;
			if (drawArrowheads)
				drawArrowheadFlags |=  DGR_M_MID_SEGMENT;

			//multiply out the coordinates by the sub-pixel resolution constant
			IPoint2 p0_sr = p0 * SUBPIXEL_RESOLUTION;
			IPoint2 p1_sr = p1 * SUBPIXEL_RESOLUTION;
			IPoint2 p2_sr = p2 * SUBPIXEL_RESOLUTION;
			IPoint2 p3_sr = p3 * SUBPIXEL_RESOLUTION;

			//initialize the first point
			Win32.POINT oldlocation;
			oldlocation.x = 0;
			oldlocation.y = 0;

			// While the HDC is held, GDI+ drawing on gfx is not allowed; ReleaseHdc below ends
			// that state.
			IntPtr gfxDC = gfx.GetHdc();

			// default black pen, if the color isn't set to anything
			int colorargb = mColor.ToArgb();
			// Swaps red and blue from ARGB into a GDI COLORREF (0x00BBGGRR) and drops alpha.
			int colorref = ((colorargb & 0x000000ff) << 16) | (colorargb & 0x0000ff00) | ((colorargb & 0x00ff0000) >> 16);
			IntPtr hPen = Win32.CreatePen(0, 0, colorref);

			// select the pen
			IntPtr hOldPen = Win32.SelectObject(gfxDC, hPen);

			// set up the arrow brush
			IntPtr hBrush = Win32.CreateSolidBrush(colorref);
			IntPtr hOldBrush = Win32.SelectObject(gfxDC, hBrush);


			// specify the first line
			Win32.MoveToEx(gfxDC, p0.x + translateAmount.x, p0.y + translateAmount.y, ref oldlocation);

			// begin draw
			DrawBezierSection(gfxDC, p0_sr, p1_sr, p2_sr, p3_sr, 0, 0);

			// finish
			Win32.SelectObject(gfxDC, hOldPen);
			Win32.SelectObject(gfxDC, hOldBrush);

			Win32.DeleteObject(hPen);
			Win32.DeleteObject(hBrush);

			gfx.ReleaseHdc(gfxDC);
		}

		public bool HitTestBezier(IPoint2 hitpt, IPoint2 p0, IPoint2 p1, IPoint2 p2, IPoint2 p3)
		{
			// setup globals
			nSegs = 0;
			// start last in middle of the line's other end (FINISH arrowhead)
			// (binary subdiv will flip it if needed
			pb1 = p0*SUBPIXEL_RESOLUTION;
			drawArrowheadFlags = 0;
			if (drawArrowheads)
				drawArrowheadFlags |=  DGR_M_MID_SEGMENT;

			//multiply out the coordinates by the sub-pixel resolution constant
			IPoint2 p0_sr = p0 * SUBPIXEL_RESOLUTION;
			IPoint2 p1_sr = p1 * SUBPIXEL_RESOLUTION;
			IPoint2 p2_sr = p2 * SUBPIXEL_RESOLUTION;
			IPoint2 p3_sr = p3 * SUBPIXEL_RESOLUTION;

			// Seeds the previous point in pixel space so the first segment is tested from the
			// curve start.
			lastPoint = new IPoint2(p0.x + translateAmount.x, p0.y + translateAmount.y);

			// begin draw
			return HitTestBezierSection(hitpt, p0_sr, p1_sr, p2_sr, p3_sr, 0, 0);
		}
		
		// aka DrawBezierBinary
		private bool HitTestBezierSection(IPoint2 hitpt, IPoint2 p0, IPoint2 p1, IPoint2 p2, IPoint2 p3, int depth, int flags)
		{
			// termination criterion
			IPoint2 first_diff = p3 - p0;
			ulong len2 = (ulong)(first_diff.x * first_diff.x + first_diff.y * first_diff.y);
			if (depth >= BEZ_RECURSION_DEPTH || len2 < DEGENERATE_LINE_LENGTH2)
			{
				// Hit testing follows the same subdivision as drawing, so the tested chords match
				// the drawn ones.
				return HitTestBezierSegmentTo(hitpt, p3, flags);
			}
			//	midpoint subdivision of control points 0..3
			IPoint2 p01 = DrawGraphRef.MidPoint(p0, p1);
			IPoint2 p12 = DrawGraphRef.MidPoint(p1, p2);
			IPoint2 p23 = DrawGraphRef.MidPoint(p2, p3);
			IPoint2 p012 = DrawGraphRef.MidPoint(p01, p12);
			IPoint2 p123 = DrawGraphRef.MidPoint(p12, p23);
			IPoint2 p0123 = DrawGraphRef.MidPoint(p012, p123);
			
			int left_flags;
			int right_flags;

			// Check if the arrowheads are visible by checking that the beziers
			// 2nd control points are closer to the middle of the curve than
			// the endpoints (and their control points).
			// So instead of drawing an arrowhead on a bezier like this:
			// >---
			//     >---
			//         >------------------------->
			// it will be drawn if it's like this:
			// >---
			//    \ \ 
			//     \ \
			//      \ >
			//       \ \
			//        \ \
			//         \>
			//           >----
			//                >---
			// >-------------------------------->
			// The two cases are differentiated using the 'triangle area' test.
			// The 'best' way to check for error would be to check the error in
			// the normals (like glu does in its tessellations), but this is slower and more
			// complicated.
			if (depth > BEZ_CURVE_THRESHOLD)
			{
				IPoint2 check_diff = (p0123 - p0);
				ulong area = (ulong)(check_diff.x * first_diff.y - check_diff.y * first_diff.x);
				// arbitrary compare value here - 2 == standard (gives a little fuzzy bound)
				if (area * area <= 2 * len2)
				{
					return HitTestBezierSegmentTo(hitpt, p3, flags);
				}
			}

			// Only the first split marks a segment for an arrowhead,
			// deeper subdivisions SHOULDN'T be for arrowheads
			if (depth == 0)
			{
				left_flags = (flags &~ DGR_M_LAST_SEGMENT) | DGR_M_MID_SEGMENT;
				right_flags = (flags &~ DGR_M_MID_SEGMENT);
			}
			else
			{
				left_flags = (flags &~ (DGR_M_MID_SEGMENT | DGR_M_LAST_SEGMENT));
				right_flags = flags;
			}

			depth++;
			// Stops at the first hit; later segments are not visited and lastPoint is not advanced
			// further.
			if (HitTestBezierSection(hitpt, p0, p01, p012, p0123, depth, left_flags))
				return true;
			if (HitTestBezierSection(hitpt, p0123, p123, p23, p3, depth, right_flags))
				return true;
			
			return false;
		}

		private bool HitTestBezierSegmentTo(IPoint2 hitpt, IPoint2 p3, int flags)
		{
			//declaration here to use when needed
			IPoint2 pt3t = p3/SUBPIXEL_RESOLUTION + translateAmount;

			// now, test the line
			if (HitTestLine(hitpt, pt3t, lastPoint))
			{
				lastPoint = pt3t;
				return true;
			}

			lastPoint = pt3t;
			return false;
		}

		private bool HitTestLine(IPoint2 hitpt, IPoint2 p1, IPoint2 p2)
		{
			// A 6x6 box around the point is a cheap reject before the exact distance check.
			System.Drawing.Rectangle r1 = new System.Drawing.Rectangle(hitpt.x - 3, hitpt.y - 3, 6, 6);

			int maxx = p1.x, minx = p1.x;
			int maxy = p1.y, miny = p1.y;
			if (p2.x < minx) minx = p2.x;
			if (p2.x > maxx) maxx = p2.x;
			if (p2.y > maxy) maxy = p2.y;
			if (p2.y < miny) miny = p2.y;
			// Expands flat spans to 1 px so horizontal or vertical segments still form a non-empty
			// box.
			if ((maxx - minx) < 1) maxx = minx + 1;
			if ((maxy - miny) < 1) maxy = miny + 1;

			System.Drawing.Rectangle r2 = System.Drawing.Rectangle.FromLTRB(minx, miny, maxx, maxy);
			if (System.Drawing.Rectangle.Intersect(r1, r2).IsEmpty)
				return false;

			float d = Math.Abs( distToLine(hitpt.x, hitpt.y, p1, p2) );
			// Accepts within 6 px of the infinite line; the box check above keeps the hit near the
			// segment.
			if ( d < 6.0f )
				return true;
			
			return false;
		}

		float distToLine(float x, float y, IPoint2 p1, IPoint2 p2)
		{
			// Vector normal to the line from p1 to p2
			FPoint2 vNormal = new FPoint2(p1.y - p2.y, p2.x - p1.x);

			// Check that line is non zero
			float d = vNormal.Length();
			// Segments under 1 px use plain distance to p1 in place of a divide by a near-zero
			// normal.
			if (d < 1.0f)
				return (new FPoint2(x - p1.x, y - p1.y)).Length();

			vNormal.Normalize();

			// Vector from p1 to our point
			FPoint2 vPoint = new FPoint2(x - p1.x, y - p1.y);

			// This is the projection of vPoint onto the normal
			return vNormal.x * vPoint.x + vNormal.y * vPoint.y;
		}
		
		private static IPoint2 MidPoint(IPoint2 p0, IPoint2 p1)
		{
			return new IPoint2((p0.x + p1.x)/2, (p0.y + p1.y)/2);
		}

		bool drawArrowheads = true;
		int drawArrowheadFlags;
		IPoint2 pb1;
        IPoint2 pb2;
		IPoint2 lastPoint;
		int nSegs;				// number of segments drawn so far
		
		Color mColor;			// used for GDI
		IPoint2 translateAmount;	// offset added to the drawn points
		
		float arrowheadWidth;	// normal is 4.0f
		float arrowheadLength;	// normal is 8.0f
	}
}

/*
 * Draws curves for Control2D's tracks and hit-tests them by point or by rectangle. A move command
 * mode installed at construction handles mouse input. Painting renders the grid and curves once,
 * captures them into mBitmap, and then copies only the clip area from that bitmap until Control2D
 * drops it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	public class CurveControl : Control2D
	{
		public CurveControl()
		{
			mMovePanZoomCMode = new CurveControlMoveCMode(this);
			// Assigned through CommandMode, so EnterMode runs and mouse input has a mode to go to.
			CommandMode = mMovePanZoomCMode;
		}

        public override string UIHandlerCategory
        {
            get { return "Category.UIHandler.CurveControl"; }
        }

        public System.Collections.ArrayList HitTest(System.Drawing.Point p)
		{
			System.Collections.ArrayList hits = new System.Collections.ArrayList();

			foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
			{
				
				// Each track gets a fresh enumerator whose Proc is called directly, bypassing
				// EnumerateScene; hits are appended in track order.
				HitTestCurveEnum enumerator = new HitTestCurveEnum(UIHandlerCategory, p, ViewParams);
				enumerator.Proc(eInfo);

				if (enumerator.Hits.Count != 0)
				{
					foreach (ControlHitRecord record in enumerator.Hits)
					{
						hits.Add(record);
					}
				}
			}

			return hits;
		}

        public virtual System.Collections.ArrayList HitTest(System.Drawing.Point p1, System.Drawing.Point p2)
		{
			System.Collections.ArrayList hits = new System.Collections.ArrayList();
			
			foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
			{
				HitTestCurveEnum enumerator = new HitTestCurveEnum(UIHandlerCategory, p1, p2, ViewParams);
				enumerator.Proc(eInfo);
				if (enumerator.Hits.Count != 0)
				{
					foreach (ControlHitRecord record in enumerator.Hits)
					{
						hits.Add(record);
					}
				}
			}

			return hits;
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{

            // base.OnPaint runs after the capture, so the drag rectangle is drawn over the image
            // but never stored in the cache.
            if (mBitmap == null)
            {
                if (DrawGrid)
                {
                    DrawCEGrid(e);
                }

                foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
                {
                    DrawCurve(eInfo, e.Graphics, e.ClipRectangle);
                }

                mBitmap = Win32.CaptureBitmap(e.Graphics, this.Size);
            }
            else
            {
                e.Graphics.DrawImage(mBitmap, e.ClipRectangle,
                    e.ClipRectangle.Left, e.ClipRectangle.Top,
                    e.ClipRectangle.Width, e.ClipRectangle.Height, GraphicsUnit.Pixel);
            }
            base.OnPaint(e);
        }

		void DrawCEGrid(PaintEventArgs pea)
		{
			Graphics g = pea.Graphics;

			// The grid step is a power of ten chosen from YZoom. With YZoom 2, log10(50.5) ≈ 1.70
			// truncates to 1 and the step is 10; with YZoom 50, log10(2.5) ≈ 0.40 gives 0 and a
			// step of 1.
			int exp = (int)(Math.Log10(100 / ViewParams.YZoom + 0.5));
			float increment = (float)(Math.Pow(10, exp));
			if (increment < .001)
			{
				increment = .001f;
			}

			// convert values to graph space
			double start = ViewParams.YFromView(0);
			double end = ViewParams.YFromView(Height - Font.Height+2);
			// Values fall as y grows, so the loop steps downward from the top value. The remainder
			// aligns the top to the step: a top of 37 with step 10 becomes 30.
			double bumpDown = start % increment;

			start -= bumpDown;
			end -= bumpDown;

			while (start >= end)
			{
                int y = ViewParams.YToView(start);
                g.DrawLine(UIColorManager.GetPen("TrackViewGridLines"), IntPadding, y, base.Width, y);
                g.DrawString(start.ToString(), Font, UIColorManager.GetBrush("TrackViewForgroundText"),
                    new PointF(2, y - Font.Height / 2));
                start -= increment;
			}


            DrawVerticalGridLines(pea);

		}

		void DrawCurve(LANDEFEN.CoreApi.ElementInfo eInfo, Graphics gfx, Rectangle rect)
		{
			ACurveControlUIHandler handler = 
				(ACurveControlUIHandler)UIManager.GetUIHandler(UIHandlerCategory, eInfo.Element);
			if (handler != null)
			{
				LANDEFEN.CoreApi.ProcNodeInfoStack stackInfo = eInfo as LANDEFEN.CoreApi.ProcNodeInfoStack;

				// Cloned so this track's units converter leaves the shared ViewParams unchanged.
				IControl2DViewParams viewParams = (IControl2DViewParams)ViewParams.Clone();

				if (stackInfo != null && stackInfo.Socket.UnitsConverter != null)
				{
					viewParams.UnitsConverter = stackInfo.Socket.UnitsConverter;
				}
				else
				{
					viewParams.UnitsConverter = LANDEFEN.CoreApi.Core.UnitsManager.DefaultDimensionlessConverter;
				}
				
                handler.Paint(eInfo.Element, gfx, rect, viewParams);
			}
		}

		//Member variables
		private CurveControlMoveCMode mMovePanZoomCMode;
	}
}

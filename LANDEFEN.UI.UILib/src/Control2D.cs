/*
 * Provides the abstract base panel for two-dimensional track views. It holds an array of scene
 * elements (Tracks), a view-parameter object that maps data values to pixels, and a command mode
 * that receives the mouse input. Clear, delete, move and align each follow the same steps: they
 * build an enumerator for the control's category, run its Proc over every track through
 * DoEnumerateScene, and then call EndEnumeration. Derived controls such as CurveControl cache
 * their rendering in mBitmap. View changes, resizes and non-forced redraws set that cache to null,
 * and OnPaint here draws the drag-selection rectangle over the content.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Derived controls supply UIHandlerCategory, the key UIManager uses to look up handlers for
	/// each element; every selection enumerator is also built with it.
	/// </summary>
	public abstract class Control2D : LANDEFEN.UI.CustomControls.V12Panel
	{
		public abstract string UIHandlerCategory { get; }

		public delegate void ViewParamsChangedHandler(object sender, EventArgs e);
		public event Control2D.ViewParamsChangedHandler ParamsChanged;
		public event LANDEFEN.CoreApi.SceneEnumerator EnumerateScene;

		public Control2D()
		{
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			mTracks = new LANDEFEN.CoreApi.ElementInfo[0];
			mDragging = false;
			mViewParams = null;
			mEnumChildren = false;
			mDrawGrid = true;
            mBitmap = null;
            mDataCacheValid = false;
		}

		public virtual void ClearSelection()
		{
			// EndEnumeration is called once, after Proc has visited every track. DeleteSelection,
			// MoveSelection and AlignSelection follow the same order.
			ClearTrackSelectionEnum e = new ClearTrackSelectionEnum(UIHandlerCategory);
			
			foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
			{
				DoEnumerateScene(eInfo, new LANDEFEN.CoreApi.SceneElementProcessor(e.Proc), false, EditSubTree(eInfo));
			}

			e.EndEnumeration();
		}

		public virtual void DeleteSelection()
		{
			DeleteTrackSelectionEnum e = new DeleteTrackSelectionEnum(UIHandlerCategory);
			
			foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
			{
				DoEnumerateScene(eInfo, new LANDEFEN.CoreApi.SceneElementProcessor(e.Proc), false, EditSubTree(eInfo));
			}

			e.EndEnumeration();
		}
  
		public virtual void MoveSelection(Size offset, ControlHitRecord hit)
		{
		
			double timeOffset = ViewParams.XOffsetFromView(offset.Width);
			double valueOffset = ViewParams.YOffsetFromView(offset.Height);

			MoveKeysEnum e = new MoveKeysEnum(UIHandlerCategory, timeOffset, valueOffset, ViewParams, hit);
			
			foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
			{
				DoEnumerateScene(eInfo, new LANDEFEN.CoreApi.SceneElementProcessor(e.Proc), 
					false, EditSubTree(eInfo));
			}

			e.EndEnumeration();
		}

		public virtual void AlignSelection(double x)
		{
			AlignSelectionEnum e = new AlignSelectionEnum(UIHandlerCategory, x, ViewParams);
			
			foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
			{
				DoEnumerateScene(eInfo, new LANDEFEN.CoreApi.SceneElementProcessor(e.Proc), 
					false, EditSubTree(eInfo));
			}

			e.EndEnumeration();
		}

		public virtual double GetNextKey(double t)
		{
			GetKeyTimesEnumerator gkte = new GetKeyTimesEnumerator(UIHandlerCategory, null);
			
			foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
			{
				if (eInfo.Selected)
				{
					DoEnumerateScene(eInfo, new LANDEFEN.CoreApi.SceneElementProcessor(gkte.Proc), false, EditSubTree(eInfo));
				}
			}

			if (gkte.KeyTimes.Count == 0)
			{
				return t;
			}

			
			int idx = gkte.GetNextKeyIndex(new LANDEFEN.CoreApi.TimeValue(t));
			// An index at or past the count means no key follows t, so it wraps to the first key
			// and next-key navigation cycles.
			if (idx >= gkte.KeyTimes.Count)
			{
				idx = 0;
			}
			
			return ((LANDEFEN.CoreApi.TimeValue)gkte.KeyTimes.GetKey(idx)).Seconds;
		}

		public virtual double GetPreviousKey(double t)
		{
			GetKeyTimesEnumerator gkte = new GetKeyTimesEnumerator(UIHandlerCategory, null);
			
			foreach (LANDEFEN.CoreApi.ElementInfo eInfo in Tracks)
			{
				if (eInfo.Selected)
				{
					DoEnumerateScene(eInfo, new LANDEFEN.CoreApi.SceneElementProcessor(gkte.Proc), false, EditSubTree(eInfo));
				}
			}

			if (gkte.KeyTimes.Count == 0)
			{
				return t;
			}

			// The index returned is that of the next key, so subtracting 1 gives the key at or
			// before t; when that key sits exactly at t, the one before it is taken instead.
			// For example, keys 1, 2 and 3 with t at 2.5 give a next index of 2 (the key at 3),
			// and 2 - 1 = 1 gives the key at 2. A negative result wraps to the last key.
			int idx = gkte.GetNextKeyIndex(new LANDEFEN.CoreApi.TimeValue(t)) - 1;
			if (idx >= 0 && ((LANDEFEN.CoreApi.TimeValue)gkte.KeyTimes.GetKey(idx)).Seconds >= t)
			{
				idx--;
			}
			if (idx < 0)
			{
				idx = gkte.KeyTimes.Count - 1;
			}

			return ((LANDEFEN.CoreApi.TimeValue)gkte.KeyTimes.GetKey(idx)).Seconds;
		}

		//Properties
		public LANDEFEN.CoreApi.ElementInfo[] Tracks
		{
			get { return mTracks; }
			set { mTracks = value; }
		}

		public bool EnumerateChildren
		{
			get { return mEnumChildren; }
			set { mEnumChildren = value; }
		}
		
		public IControl2DViewParams ViewParams
		{
			get { return mViewParams; }
			// Moves the ParamsChanged subscription from the old object to the new one, so a
			// replaced view stops driving this control. It then calls the handler directly, which
			// drops the cached bitmap and raises ParamsChanged even when the new value is null.
			set
			{
				if (mViewParams != null)
				{
					mViewParams.ParamsChanged -= 
						new Control2D.ViewParamsChangedHandler(
						mViewParams_ParamsChanged);
				}
                mViewParams = value;

					if (mViewParams != null)
				{
					mViewParams.ParamsChanged +=			
						new Control2D.ViewParamsChangedHandler(
						mViewParams_ParamsChanged);
				}

				mViewParams_ParamsChanged(mViewParams, new System.EventArgs());
			}
		}

		/// <summary>
		/// Returns true when the element should go through the EnumerateScene event rather than
		/// straight to the processor. Without a registered handler the element's Selected flag
		/// decides; with one, the handler's EditSubTree decides. A handler that is not an
		/// AControl2DUIHandler makes the cast throw InvalidCastException.
		/// </summary>
		public virtual bool EditSubTree(LANDEFEN.CoreApi.ElementInfo eInfo)
		{
			AControl2DUIHandler NodeUIHandler = 
				(AControl2DUIHandler)UIManager.GetUIHandler(UIHandlerCategory, eInfo.Element);
			if (NodeUIHandler == null)
			{
				return eInfo.Selected;
			}
			else
			{
				return NodeUIHandler.EditSubTree;
			}
		}

        private int mPadding = 30;
		public int IntPadding { get { return mPadding; } set { mPadding = value; } }
		public Point DragStart { get { return mDragStart; } }
		public Point DragEnd { get { return mDragEnd; } }
		public bool Dragging { get { return mDragging; } }

		public bool DrawGrid
		{
			get { return mDrawGrid; }
			set { mDrawGrid = value; Redraw(false); }
		}

		/// <summary>
		/// With false, the cached bitmap is dropped and only a deferred repaint is queued, so the
		/// content is rebuilt. With true, the cache is kept and Update paints at once, so in
		/// CurveControl the repaint reuses the cached image.
		/// </summary>
		public void Redraw(bool forceRedraw)
		{
            if (!forceRedraw)
            {
                mBitmap = null;
            }

			Invalidate();
            if (forceRedraw)
            {
                Update();
            }
		}

		public void SetDragRect(bool dragging, Point start, Point end)
		{
			mDragging = dragging;
			mDragStart = start;
			mDragEnd = end;
		}

		public Control2DCommandMode CommandMode
		{
			get { return mCommandMode; }
			set 
			{
				if (mCommandMode != null)
					mCommandMode.ExitMode();
				mCommandMode = value;
				if (mCommandMode != null)
					mCommandMode.EnterMode();
			}
		}

		/// <summary>
		/// Fits start..end into the width between the two paddings, using XZoom = (width - 2 *
		/// padding) / (end - start) and pan = start * zoom - padding. For a 660-pixel-wide control
		/// with padding 30, start 2 and end 12, the zoom is 600 / 10 = 60 and the pan is 2 * 60 -
		/// 30 = 90. end must exceed start for a finite, positive zoom.
		/// </summary>
		public void SetXRange(double start, double end)
		{
			ViewParams.Pan = new Point((int)(start * ViewParams.XZoom) - IntPadding, ViewParams.Pan.Y);			
			ViewParams.XZoom = (ClientRectangle.Width - (2 * IntPadding)) / (float)(end - start);
			ViewParams.Pan = new Point((int)(((float)start) * ViewParams.XZoom) - IntPadding, ViewParams.Pan.Y);
			Redraw(false);
		}

		public void SetYRange(double start, double end)
		{
		}

		/// <summary>
		/// One object shared by every instance and used as the identity key for key-time data in
		/// TempAppDataManager. ClearDataCaches removes everything stored under it, whereas
		/// InvalidateDataCaches only clears a flag.
		/// </summary>
		public static object KeyTimeDataID
		{
			get { return mKeyTimeDataID; }
		}

		protected void ClearDataCaches()
		{
			LANDEFEN.CoreApi.Core.TempAppDataManager.RemoveAll( Control2D.KeyTimeDataID );
		}

        public void InvalidateDataCaches()
        {
            mDataCacheValid = false;
        }

		/// <summary>
		/// Mouse input reaches the command mode before the base class raises the event, so a mode
		/// must be set before the control gets mouse input. MouseMove and MouseUp use the same
		/// order.
		/// </summary>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
            mCommandMode.OnMouseDown(this, e);

			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
            mCommandMode.OnMouseMove(this, e);

			base.OnMouseMove (e);
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
            mCommandMode.OnMouseUp(this, e);

			base.OnMouseUp (e);
		}

        protected override void OnResize(System.EventArgs e)
        {
            mBitmap = null;
            base.OnResize(e);
        }

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
			// draw the mouse drag selection window here.
			if (Dragging == true)
			{
                Point p = DragStart;
				Point p2 = DragEnd;
				
				// order the points to reduce the number of calculations
                int tmpX = (p.X < p2.X) ? p.X : p2.X;
                int tmpX2 = (p.X > p2.X) ? p.X : p2.X;
                int tmpY = (p.Y < p2.Y) ? p.Y : p2.Y;
                int tmpY2 = (p.Y > p2.Y) ? p.Y : p2.Y;
						
                e.Graphics.FillRectangle(UIColorManager.GetBrush("TrackViewSelectionWindow"), tmpX, tmpY, tmpX2-tmpX, tmpY2-tmpY);
				// we also want to draw a box around the perimeter of the selection window for easier user visibility
                e.Graphics.DrawRectangle(UIColorManager.GetPen("TrackViewSelectionOutline"), tmpX, tmpY, tmpX2 - tmpX, tmpY2 - tmpY);
			}
            base.OnPaint(e);
        }

		protected virtual void DrawVerticalGridLines(PaintEventArgs pea)
		{
            //Draw the vertical grid lines
            int pixelsBetweenFrames = 5;
            int labelEvery = 1;
            int minLabelSpacing = 50;
            double fr = Core.TimeManager.FrameRate;

            Rectangle cr = ClientRectangle;
            Rectangle clip = pea.ClipRectangle;

            double numPixelsPerFrame = ViewParams.XZoom;
            if (numPixelsPerFrame > fr)
            {
                pixelsBetweenFrames = 15;
            }
            // pixelsBetweenFrames is a frame count. iv is how many such steps fit in 50 pixels,
            // and when it exceeds 1 the step is multiplied by the next integer, rounded up to an
            // even number. At 30 fps with XZoom 2, the step is 5 and iv = 50 / 10 = 5, so (long)6
            // stays 6, the step becomes 30 and labelEvery is 3. With iv 2.5, 3 rounds up to 4 and
            // the step becomes 20.
            double iv = ((double)minLabelSpacing) / (pixelsBetweenFrames*numPixelsPerFrame);

            if (iv > 1)
            {
                long longValue = (long) (iv +1);

                longValue += (longValue % 2);
                pixelsBetweenFrames *= (int)longValue;
            }

            // labelEvery is the loop stride in frames: a tenth of the step when the step is a
            // multiple of 10, otherwise a fifth, and never below 1, so the loop always advances.
            if (pixelsBetweenFrames % 10 == 0)
            {
                labelEvery = pixelsBetweenFrames / 10;
            }
            else
            {
                labelEvery = pixelsBetweenFrames / 5;
            }
            labelEvery = Math.Max(labelEvery, 1);

            int x = System.Math.Max(cr.Left + IntPadding, clip.Left);
            int endX = clip.Right;
            TimeValue tv = new TimeValue(ViewParams.XFromView(x));
            long jumpToFrame = Core.TimeManager.TimeValueToFrame(tv);
            // The first frame is rounded down to a multiple of the stride. Because the stride
            // divides the step in every case above, stepping by the stride lands on each multiple
            // of the step, where a line is drawn.
            jumpToFrame -= jumpToFrame % labelEvery;
            tv = Core.TimeManager.FrameToTimeValue((int)jumpToFrame);

            while (x < endX)
            {
                if (jumpToFrame % pixelsBetweenFrames == 0)
                {
                    pea.Graphics.DrawLine(UIColorManager.GetPen("TrackViewGridLines"), x, cr.Top + 1, 
                        x, cr.Bottom - 1);
                }
                
                jumpToFrame += labelEvery;
                
                tv = Core.TimeManager.FrameToTimeValue((int)jumpToFrame);
                x = ViewParams.XToView(tv.Seconds);
            }

		}

		/// <summary>
		/// When enumerate is false, the processor is called twice on this one element, first with
		/// true and then with false, and nothing else is traversed. Otherwise the EnumerateScene
		/// subscriber does the traversal, with EnumerateChildren as the children flag. With no
		/// subscriber, nothing is processed.
		/// </summary>
		protected void DoEnumerateScene(LANDEFEN.CoreApi.ElementInfo eInfo, LANDEFEN.CoreApi.SceneElementProcessor proc, 
			bool doChildren, bool enumerate)
		{
			if (enumerate == false)
			{
				object[] param = { eInfo, true };
				proc.DynamicInvoke( param );
				param[1] = false;
				proc.DynamicInvoke( param );
				return;
			}

			if (EnumerateScene != null)
			{
				EnumerateScene(eInfo, proc, EnumerateChildren);
			}
		}

		/// <summary>
		/// Drops the cached bitmap because the pixel mapping may have changed, then re-raises
		/// ParamsChanged with this control as the sender.
		/// </summary>
		private void mViewParams_ParamsChanged(object sender, System.EventArgs args)
		{
            mBitmap = null;

			if (ParamsChanged != null)
			{
				ParamsChanged(this, args);
			}
		}

		private bool mDragging;
		private Point mDragStart;
		private Point mDragEnd;
		private LANDEFEN.CoreApi.ElementInfo[] mTracks;
		private Control2DCommandMode mCommandMode;
		private IControl2DViewParams mViewParams;
		private bool mEnumChildren;
		private bool mDrawGrid;
		protected bool mDataCacheValid;
		protected Bitmap mBitmap;
        private static object mKeyTimeDataID = new object();
	}
}

/*
 * Draws and edits one horizontal track row per scene element in a time view. Rows come from the
 * GetTrack event: given a y position, it returns the element, the row height and the selection
 * state. The first paint renders the grid and the clip rows and captures them into a cached
 * bitmap, and later paints copy from that bitmap. Hit testing, range queries and range adjustment
 * each walk the scene subtree under a row with DoEnumerateScene, using a small nested enumerator
 * whose Proc runs before and after each element's children and passes the work to the UI handler
 * registered for that element under this control's category. While a row is processed,
 * ViewParams.SceneTreeInfo holds the row's element stack so that WarpX can unwarp key times.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;
namespace LANDEFEN.UI.UILib
{
	public class TrackControl : Control2D
	{
		/// <summary>
		/// The handler may move location, for example to the row's top, and DrawClips uses the
		/// moved value as the row top. A null result ends row scanning.
		/// </summary>
		public delegate ElementInfo GetTrackHandler(ref int location, out int height, out bool selected);
		public event GetTrackHandler GetTrack;
		private TrackControlMoveCMode mMovePanZoomCMode;
		/// <summary>
		/// Only stored and returned here.
		/// </summary>
		private bool mTrimClips;

		public TrackControl() : base()
		{
			mTrimClips = false;
			// The move, pan and zoom mode is installed as the starting command mode.
			mMovePanZoomCMode = new TrackControlMoveCMode(this);
			this.CommandMode = mMovePanZoomCMode;
		}

		public bool TrimClips
		{
			get
			{
				return mTrimClips;
			}
			set
			{
				mTrimClips = value;
			}
		}

		// our interface
		public override string UIHandlerCategory
		{
			get
			{
				return "Category.UIHandler.TrackControl";
			}
		}

		#region Control Event Handlers

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!this.mDataCacheValid)
			{
				ClearDataCaches();
				mDataCacheValid = true;
			}

			// With no cached bitmap, the grid and clips are rendered and the control surface is
			// captured; otherwise only the invalid clip rectangle is copied from the cache.
			// base.OnPaint runs in both cases.
			if (mBitmap == null)
			{
				// Draw the vertical invariant grid lines
				if (this.DrawGrid)
				{
					this.DrawVerticalGridLines(e);
				}
				this.DrawClips(e);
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

		/// <summary>
		/// Normalizes the two points into a rectangle and scans rows from its top until past its
		/// bottom or the control's height. elementInfo receives the first row's element, which may
		/// be null. Handlers under each row append to hits; when they find nothing and a single
		/// click lies within 2 px of the row's vertical centre, the range bar's ends and body are
		/// tested.
		/// </summary>
		public virtual ArrayList HitTest(Point p1, Point p2, out ElementInfo elementInfo)
		{
			ArrayList hits = new ArrayList();
			Rectangle rect = InitRectangle(p1, p2);
			int top = rect.Top;
			int height;
			elementInfo = null;
			bool first = true;

			while (top <= rect.Bottom && top < this.ClientRectangle.Height)
			{
				// GetNode may adjust top to the row's start.
				ElementInfo eInfo = GetNode(ref top, out height, out bool selected);
				if (first)
				{
					elementInfo = eInfo;
					first = false;
				}
				// no more nodes to process
				if (eInfo == null)
				{
					break;
				}

				// The test rectangle spans the selection horizontally but the whole row
				// vertically.
				Rectangle r = new Rectangle(new Point(rect.Left, top), new Size(rect.Width, height));

				// Lets handlers' WarpX calls unwarp through this row's ancestors; it is cleared at
				// the end of the iteration.
				ViewParams.SceneTreeInfo = eInfo as ElementInfoStack;

				// process all nodes in range
				HitTestTrackEnumerator e = new HitTestTrackEnumerator(this.UIHandlerCategory, hits, r, ViewParams);
				this.DoEnumerateScene(eInfo, new SceneElementProcessor(e.Proc), false, this.EditSubTree(eInfo));
				
				// test the hit with the range
				if (hits.Count == 0 &&
					p1.Y >= top + height/2 - 2 && p2.Y <= top + height/2+2)
				{
					// get the range bar
					Interval range = GetRange(eInfo, true, this.EditSubTree(eInfo));
					// Only a single click on a range of nonzero length is tested against the bar.
					if (range.IsInstant == false && p1 == p2)
					{
						int hitDelta = AControl2DUIHandler.HitDelta;
						double val = range.Start.Seconds;
						// The click window runs from 3+HitDelta px left to 3+HitDelta px right:
						// with HitDelta 2 and a click at x 100, it covers pixels 95 to 105,
						// converted to seconds. The start is tested first, so when both ends fall
						// inside the window, RangeStart wins.
						double xHit1 = ViewParams.XFromView(p1.X-3-hitDelta);
						double xHit2 = ViewParams.XFromView(p1.X+3+hitDelta);
						if (xHit1 < val && xHit2 > val)
						{
							// hit the start of the range
							hits.Add(new ControlHitRecord(eInfo.Element, ControlHitRecord.HitType.RangeStart,0));
							return hits;
						}
						val = range.End.Seconds;
						if (xHit1 < val && xHit2 > val)
						{
							// hit the end of the range
							hits.Add(new ControlHitRecord(eInfo.Element, ControlHitRecord.HitType.RangeEnd,0));
							return hits;
						}
						if (range.InInterval(new TimeValue(xHit1 +(xHit2-xHit1))))
						{
							// hit the bar
							hits.Add(new ControlHitRecord(eInfo.Element, ControlHitRecord.HitType.RangeBar,0));
							return hits;
						}
					}
				}
				// increment to the next node

				top += height;

				ViewParams.SceneTreeInfo = null;
			}
			return hits;
		}

		/// <summary>
		/// Counts only selected data.
		/// </summary>
		public Interval GetRange(ElementInfo eInfo, bool warpRange)
		{
			return this.GetRange(eInfo, warpRange, true);
		}

		/// <summary>
		/// Merges the handler ranges of the subtree. When the warp debug flag is set, it optionally
		/// unwarps them through ancestor time warps. It then replaces an infinite range and puts
		/// reversed ends in order.
		/// </summary>
		public Interval GetRange(ElementInfo eInfo, bool warpRange, bool selectionOnly)
		{
			// get the range of the current element. The no detail is filtered since we only care about visual elements
			GetRangeEnumerator e = new GetRangeEnumerator(this.UIHandlerCategory, selectionOnly, warpRange);
			bool editSubTree = true;
			// The root element's handler decides whether descendants are visited; when there is no
			// handler, the whole subtree is visited.
			AControl2DUIHandler control2DHandler = (AControl2DUIHandler)UIManager.GetUIHandler(UIHandlerCategory, eInfo.Element);
			if(control2DHandler != null)
				editSubTree = control2DHandler.EditSubTree;
			this.DoEnumerateScene(eInfo, new SceneElementProcessor(e.Proc), false, editSubTree);
			Interval range = e.Range;

			bool widgetKeysNotWarped = Core.CorePreferencesManager.DebugFlag["WarpKeyTimesinTrackEditor"];
			if(widgetKeysNotWarped && !range.IsEmpty)
			{
				if(warpRange && eInfo is ElementInfoStack)
				{
					// This uses the same upward walk as WarpX: the first non-socket ancestor is
					// passed over, and each ITimeWarp above it unwarps both ends.
					ElementInfo eInfoStackPrev = ((ElementInfoStack)eInfo).ParentInfo;
					bool skip = true;
					while(eInfoStackPrev != null)
					{
						ITimeWarp TW;
						// warp range data using parent's time warp
						if(!(eInfoStackPrev.Element is ASocket))
						{
                           if(!skip && eInfoStackPrev.Element is ITimeWarp)
                            {
                                TW = (ITimeWarp)eInfoStackPrev.Element;
                                range.Start = TW.UnWarp(range.Start, Interval.Never);
                                range.End = TW.UnWarp(range.End, Interval.Never);
                            }
                            skip = false;
                        }
						ElementInfoStack eInfoStack = eInfoStackPrev as ElementInfoStack;
						if(eInfoStack == null)
							break;
						eInfoStackPrev = eInfoStack.ParentInfo;
					}
				}				
			}

			// fix other error case
			if (range.IsInfinite)
			{
				// An infinite range falls back to the animation range of the timeline named
				// "Global Time".
				range = Core.TimeManager.Timelines["Global Time"].AnimationRange;
			}
			else if (range.Start > range.End)
			{
				// The ends are swapped, so [5,2] becomes [2,5].
				TimeValue t = new TimeValue(range.Start);
				range.Start = range.End;
				range.End = t;
			}
			return range;
		}

		/// <summary>
		/// Builds a time map from the drag offset, the original range and the hit record, then lets
		/// each handler under eInfo remap its X data with MapX.
		/// </summary>
		public void AdjustRange(double offset, Interval range, ElementInfo eInfo, ControlHitRecord hitData)
		{    
			AdjustRangeTimeMap map = new AdjustRangeTimeMap(offset, range, hitData, this.ViewParams);
			AdjustRangeEnumerator e = new AdjustRangeEnumerator(this.UIHandlerCategory, map,this.EditSubTree(eInfo));
			bool editSubTree = true;
			AControl2DUIHandler control2DHandler = (AControl2DUIHandler)UIManager.GetUIHandler(UIHandlerCategory, eInfo.Element);
			if(control2DHandler != null)
				editSubTree = control2DHandler.EditSubTree;
			this.DoEnumerateScene(eInfo, new SceneElementProcessor(e.Proc), false, editSubTree);
		}

		/// <summary>
		/// Acts only on an ASocket. Both traversals run with a time context at x. The first clears
		/// V12FLAG_TEMP2 on visited objects before the trim pass runs. The trim pass uses negative
		/// infinity when trimming the start and positive infinity when trimming the end.
		/// </summary>
		public void TrimClip(object node, double x, bool trimStart)
		{
			ASocket s = node as ASocket;
			if(s != null)
			{
				TimeContext tc = new TimeContext(new TimeValue(x));
				tc.TraversalID = "V12SetRange";
                V12ObjectFlagClearingVisitor cv = new V12ObjectFlagClearingVisitor(V12ObjectFlags.V12FLAG_TEMP2);
				DFTraverser.Traverse(s, cv, tc, null, 0);
				
				TrimRangeVisitor trimer = new TrimRangeVisitor(this.UIHandlerCategory, trimStart ? TimeValue.NegativeInfinity : TimeValue.PositiveInfinity);
				DFTraverser.Traverse(s, trimer, tc, null, 0);
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Accumulates the union of the handler ranges across a traversal.
		/// </summary>
		class GetRangeEnumerator
		{
			private Interval mRange;
			private bool mSelOnly;
			private bool mWarpRange;
			string mUICategory;
			public GetRangeEnumerator(string uiHandlerCategory, bool selectionOnly, bool warpRange)
			{
				this.mUICategory = uiHandlerCategory;
                mSelOnly = selectionOnly;
				// While mRange reports IsEmpty, the first handler range replaces it instead of
				// being merged.
				this.mRange = new Interval(false);
				this.mWarpRange = warpRange;
			}
			public FilterFlags Proc(ElementInfo eInfo, bool preChildTraversal)
			{
				ISceneElement element = eInfo.Element;
				if(preChildTraversal)
				{
					// When not limited to the selection, a time warp replaces the accumulated
					// range with its playback range and returns FilterFlags.None instead of
					// TraverseAll.
					if (element is ITimeWarp && !mSelOnly)
					{
						// This guy is visually overriding the range
						mRange = ((ITimeWarp)element).GetPlaybackRange(mRange);
						return FilterFlags.None;
					}
					AControl2DUIHandler control2DHandler = (AControl2DUIHandler)UIManager.GetUIHandler(mUICategory,element);
					if(control2DHandler != null)
					{
						bool editSubTree = control2DHandler.EditSubTree;
						// A handler that does not edit its subtree limits traversal to the element
						// itself.
						if(!editSubTree)
							return FilterFlags.Regular_ElementOnly;
					}
				}
				else
				{
					// After the children are visited, the element's handler range is merged: [1,3]
					// and [2,6] give [1,6]. An element with no handler adds nothing.
					Interval range = new Interval(false);
					AControl2DUIHandler control2DHandler = (AControl2DUIHandler)UIManager.GetUIHandler(mUICategory,element);
					if( control2DHandler != null)
						range = control2DHandler.GetRange(element, mSelOnly);
					if (mRange.IsEmpty)
					{
						mRange = range;
					}
					else if (!range.IsEmpty)
					{
						// concatenate non empty ranges
						TimeValue start = range.Start < mRange.Start ? range.Start : mRange.Start;
						TimeValue end = range.End > mRange.End ? range.End : mRange.End;
                        mRange = new Interval(start, end);
					}
				}
				return  FilterFlags.TraverseAll;
			}
			public Interval Range
			{
				get
				{
					return mRange;
				}
			}
		}

		/// <summary>
		/// Works only before children are visited, asking each handler to remap its X values
		/// through the shared time map.
		/// </summary>
		class AdjustRangeEnumerator
		{
			private AdjustRangeTimeMap mMap;
			private bool mSelOnly;
			string mUICategory;
			public AdjustRangeEnumerator(string uiHandlerCategory, AdjustRangeTimeMap map,bool selectionOnly)
			{
				this.mUICategory = uiHandlerCategory;
				this.mMap = map;
				this.mSelOnly = selectionOnly;
			}
			public FilterFlags Proc(ElementInfo eInfo, bool preChildTraversal)
			{
				ISceneElement element = eInfo.Element;
				if (preChildTraversal)
				{
					ATrackControlUIHandler control2DHandler = (ATrackControlUIHandler)UIManager.GetUIHandler(mUICategory,element);
					if(control2DHandler != null)
					{
						bool selOnly = mSelOnly;
						// A handler that does not edit its subtree maps all of its data rather
						// than only the selection, and traversal then stops at that element.
						if(!control2DHandler.EditSubTree)
							selOnly = false;
						control2DHandler.MapX(element, this.mMap, this.mMap.ViewParams, selOnly,null);
						if(!control2DHandler.EditSubTree)
							return FilterFlags.Regular_ElementOnly;
					}
				}
				return FilterFlags.TraverseAll;
			}
		}

		/// <summary>
		/// Appends hits to the list owned by HitTest and sets SceneTreeInfo to each visited
		/// element's stack, both before and after its children.
		/// </summary>
		class HitTestTrackEnumerator
		{
			ArrayList mHits;
			Rectangle mRect;
			IControl2DViewParams mViewParams;
			string mUICategory;

			public HitTestTrackEnumerator(string uiHandlerCategory, ArrayList hits, Rectangle r, IControl2DViewParams vp)
			{
				this.mUICategory = uiHandlerCategory;
				mHits = hits;
				mRect = r;
				mViewParams = vp;
			}

			public FilterFlags Proc(ElementInfo eInfo, bool preChildTraversal)
			{
				ISceneElement element = eInfo.Element;
				mViewParams.SceneTreeInfo = eInfo as ElementInfoStack;
				
				if(preChildTraversal)
				{
					ATrackControlUIHandler control2DHandler = (ATrackControlUIHandler)UIManager.GetUIHandler(mUICategory,element);
					if(control2DHandler != null)
					{
						control2DHandler.HitTest(element, mHits, mRect, mViewParams);
						if(!control2DHandler.EditSubTree)
							return FilterFlags.Regular_ElementOnly;
					}
				}
				return  FilterFlags.TraverseAll;
			}
			
		}

		#region Geometry
		/// <summary>
		/// Orders the corners: p1 (10,50) and p2 (4,20) give a rectangle at (4,20) of size 6x30.
		/// Equal points give a zero-size rectangle, and HitTest's loop still tests that one row.
		/// </summary>
		private Rectangle InitRectangle(Point p1, Point p2)
		{
			if (p2.X < p1.X)
			{
				int x = p1.X;
				p1.X = p2.X;
				p2.X = x;
			}
			if (p2.Y < p1.Y)
			{
				int y = p1.Y;
				p1.Y = p2.Y;
				p2.Y = y;
			}
			Rectangle rect = new Rectangle(p1, new Size(p2.X - p1.X, p2.Y-p1.Y));
			return rect;
		}
		#endregion

		#region Drawing

		/// <summary>
		/// Walks the rows covering the clip rectangle's vertical span. A handler whose Paint
		/// returns true has drawn the row itself. Otherwise this method draws the default range bar
		/// with end triangles, or a value label, followed by the key marks.
		/// </summary>
		private void DrawClips(PaintEventArgs pea)
		{
			Rectangle clipRect = pea.ClipRectangle;

			int initialOffset = clipRect.Top;
			int lastpos = clipRect.Bottom;
			bool selected;
			// When GetNode returns null, the previous offset and height are restored, so the loop
			// keeps drawing grid lines at the last row height (20 at the start) down to the clip
			// bottom.
			int height = 20;
			while (initialOffset < lastpos)
			{
				int oldHeight = height;
				int oldOffset = initialOffset;
				ElementInfo eInfo = GetNode(ref initialOffset, out height, out selected);
				if (eInfo != null)
				{
					Rectangle rect = new Rectangle(clipRect.Left, initialOffset, clipRect.Width, height);
					
					ViewParams.SceneTreeInfo = eInfo as ElementInfoStack;

					ATrackControlUIHandler uiHandler = (ATrackControlUIHandler)UIManager.GetUIHandler(this.UIHandlerCategory,eInfo.Element);
					if(uiHandler == null || !uiHandler.Paint(eInfo.Element, pea.Graphics, rect, ViewParams))
					{
						Interval range = this.GetRange(eInfo, true, this.EditSubTree(eInfo));
						double range1 = range.Start.Seconds;
						double range2 = range.End.Seconds;

						#region Draw the Range Bar
						if (range1 != range2)
						{
							int xStart = ViewParams.XToView(range1);
							int xEnd = ViewParams.XToView(range2);
							bool bStartVisible = true;
							bool bEndVisible = true;

							// An end lying left of the clip area is clamped to its edge, and its
							// triangle is not drawn.
							if (xStart < clipRect.Left)
							{
								xStart = clipRect.Left;
								bStartVisible = false;
							}
							if (xEnd < clipRect.Left)
							{
								xEnd = clipRect.Left;
								bEndVisible = false;
							}
							Pen pen = new Pen(UIColorManager.GetColor("TrackViewRangeBar"), 2.0f);
							// The bar extends 3 px past each end, under the triangles.
							pea.Graphics.DrawLine(pen, xStart-3, initialOffset+height/2, xEnd+3, initialOffset+height/2);

							if(bStartVisible)
							{
								pea.Graphics.FillPolygon(UIColorManager.GetBrush("TrackViewRangeBarEndPoints"), new Point[]{
																											new Point(xStart-4, initialOffset+height/2-3),
																											new Point(xStart-4, initialOffset+height/2+3),
																											new Point(xStart-7, initialOffset+height/2)});
								pea.Graphics.DrawPolygon(UIColorManager.GetPen("TrackViewRangeBarEndPointsOutline"), new Point[]{
																																new Point(xStart-3, initialOffset+height/2-4),
																																new Point(xStart-3, initialOffset+height/2+4),
																																new Point(xStart-8, initialOffset+height/2)});
							}
							if(bEndVisible)
							{
								pea.Graphics.FillPolygon(UIColorManager.GetBrush("TrackViewRangeBarEndPoints"), new Point[]{
																											new Point(xEnd+4, initialOffset+height/2-3),
																											new Point(xEnd+4, initialOffset+height/2+3),
																											new Point(xEnd+7, initialOffset+height/2)});
								pea.Graphics.DrawPolygon(UIColorManager.GetPen("TrackViewRangeBarEndPointsOutline"), new Point[]{
																																new Point(xEnd+3, initialOffset+height/2-4),
																																new Point(xEnd+3, initialOffset+height/2+4),
																																new Point(xEnd+8,initialOffset+height/2)});
							}
						}
						else
						{
							// if its an empty range, then draw the value
							if(range.IsEmpty && eInfo is ProcNodeInfoStack)
							{									
								object val = ((ProcNodeInfoStack)eInfo).Socket.GetValue(Core.AnimationManager.ReferenceTime);
								if(val!=null)
								{
									pea.Graphics.DrawString(val.ToString(),this.Font,UIColorManager.GetBrush("TrackViewForgroundText"),10,initialOffset+2);
								}
							}
						}
						#endregion
						
						// The element is passed to the key enumerator only when its subtree is
						// edited.
						GetKeyTimesEnumerator keys = new GetKeyTimesEnumerator(this.UIHandlerCategory, this.EditSubTree(eInfo) ? eInfo : null);
						this.DoEnumerateScene(eInfo, new SceneElementProcessor(keys.Proc), false, this.EditSubTree(eInfo));
						DrawDopeSheetTrack(keys.KeyTimes, pea.Graphics, rect, ViewParams);
					}
					ViewParams.SceneTreeInfo = null;
				}
				else
				{
					height = oldHeight;
					initialOffset = oldOffset;
				}
                // A grid line is drawn at the top of each row.
                pea.Graphics.DrawLine(UIColorManager.GetPen("TrackViewGridLines"), 0, initialOffset, this.Width, initialOffset);
				initialOffset = initialOffset + height;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ClearDataCaches();
			}
			base.Dispose (disposing);
		}
		
		/// <summary>
		/// keyTimes maps TimeValue keys to boxed bools, and a null entry counts as unselected. Each
		/// key is drawn as a 4 px wide bar centred on its x and inset 4 px from the row's top and
		/// bottom, with the outline 1 px taller.
		/// </summary>
		public static void DrawDopeSheetTrack(SortedList keyTimes, Graphics gfx, Rectangle rect, IControl2DViewParams viewParams)
		{
			int keyCount = keyTimes.Count;
			if (keyCount == 0)
			{
				return;
			}

			foreach (TimeValue t in keyTimes.Keys)
			{
				bool selected = false;
				if (keyTimes[t] != null)
				{
					selected = (bool)keyTimes[t];
				}
				TimeValue val = t;
				// A lone key is drawn at its unwarped time.
				if (keyCount > 1)
				{
					// no need to warp if we are drawing one point
					val = new TimeValue(viewParams.WarpX(t.Seconds));
				}
				int x = viewParams.XToView(val.Seconds);
				if (selected)
				{
					gfx.FillRectangle(UIColorManager.GetBrush("TrackViewSelectedKey"), x-2, rect.Top+4, 4, rect.Bottom-rect.Top-8);
					gfx.DrawRectangle(UIColorManager.GetPen("TrackViewSelectedKeyOutline"), x-2, rect.Top+3, 4, rect.Bottom-rect.Top-6);
				}
				else
				{
					gfx.FillRectangle(UIColorManager.GetBrush("TrackViewUnselectedKey"), x-2, rect.Top+4, 4, rect.Bottom-rect.Top-8);
					gfx.DrawRectangle(UIColorManager.GetPen("TrackViewUnselectedKeyOutline"), x-2, rect.Top+3, 4, rect.Bottom-rect.Top-6);
				}
			}
		}

		#endregion

		/// <summary>
		/// With no GetTrack subscriber, returns null and height 18, which makes callers stop or
		/// reuse their last height.
		/// </summary>
		private ElementInfo GetNode(ref int location, out int height, out bool selected)
		{
			if (this.GetTrack != null)
			{
				return GetTrack(ref location, out height, out selected);
			}
			else
			{
				selected = false;
				height = 18;
				return null;
			}
		}
		#endregion
	}
}

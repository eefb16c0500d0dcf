 /*
  * Turns mouse input on a TrackControl into one of five states: idle hover, moving keys or ranges,
  * horizontal pan, horizontal zoom, or rubber-band selection. OnMouseDown picks the state from the
  * button and a hit test, opens undo scopes through Core.UndoManager, and records the press point,
  * hit record and node. OnMouseMove applies the active state, rolling back the open undo before
  * each step so edits are rebuilt from the press-time state. OnMouseUp accepts the pending undo
  * and resets everything to None, while a right click during Move or DragSelect cancels the
  * pending undo instead.
  */
 using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;
using LANDEFEN.Display;


namespace LANDEFEN.UI.UILib
{
	internal class TrackControlMoveCMode : Control2DCommandMode
	{
		private enum ActiveMode
		{
			None,
			Move,
			Pan,
			Zoom,
			DragSelect
		};

		/// <summary>
		/// Set by OnMouseDown and cleared to None by every OnMouseUp, whichever button is released.
		/// </summary>
		private ActiveMode mActive;
		/// <summary>
		/// Holds the mouse position of the left press in Move and DragSelect, but the view pan at
		/// press time in Pan and Zoom, where only its Y is used to pin vertical pan.
		/// </summary>
		private Point mBasePoint;
		private Control2DPanCMode mPanMode;
		private Control2DZoomCMode mZoomMode;
		private TrackControl mTrackControl;
		private ControlHitRecord mHitData;
		private ElementInfo mHitNode;
		/// <summary>
		/// Range of the hit node captured at press and reset to Interval.Never on release; range
		/// drags and trim limits are measured against it, not against the current range.
		/// </summary>
		private Interval mOrigRange;
		/// <summary>
		/// Label passed to UndoManager.Accept; filled by the handlers' ProcessHit or by the move
		/// branches.
		/// </summary>
		private string mUndoString;
		private double mYZoom;
		/// <summary>
		/// When true, redraw requests are skipped during move drags and issued once on release or
		/// right-click cancel.
		/// </summary>
		private bool mDeferredUpdate;

		public TrackControlMoveCMode(TrackControl tc)
		{
			mBasePoint = new Point(0, 0);
			mTrackControl = tc;
			mActive = ActiveMode.None;
			mPanMode = new Control2DPanCMode(tc);
			mZoomMode = new Control2DZoomCMode(tc);
			mHitData = null;
			mHitNode = null;
			mOrigRange = Interval.Never;
			mDeferredUpdate = false;
		}

		public bool DeferredUpdate
		{
			get
			{
				return mDeferredUpdate;
			}

			set
			{
				mDeferredUpdate = value;
			}
		}


		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				mUndoString = "";
				mBasePoint = new Point(e.X, e.Y);
				Point p = new Point(e.X, e.Y);
				ArrayList hits = mTrackControl.HitTest(p, p, out mHitNode);
				ATrackControlUIHandler uih = null;
				ControlHitRecord selectedHit = null;

				// Every left press opens this scope, covering selection changes made by ProcessHit
				// below, so OnMouseUp or a right click must close it.
				Core.UndoManager.Begin();

				if (hits.Count > 0)
				{
					mHitData = (ControlHitRecord)hits[0];
					mActive = ActiveMode.Move;

					// Without Ctrl, pressing on a fully selected set keeps it so it can be dragged
					// as a whole; otherwise the selection is cleared unless the hit is a range
					// handle or bar.
					if ((Control.ModifierKeys & Keys.Control) == 0)
					{
						if (HitSelected(hits))
						{
							mActive = ActiveMode.Move;
							selectedHit = mHitData;
						}
						else if ((mHitData.Type != ControlHitRecord.HitType.RangeStart) &&
							(mHitData.Type != ControlHitRecord.HitType.RangeEnd) &&
							  (mHitData.Type != ControlHitRecord.HitType.RangeBar))
							mTrackControl.ClearSelection();
					}

					if (selectedHit == null) // selected hit is set when mouse down is on selected key and is later handled by move below also
					{
						// process new hits
						foreach (ControlHitRecord hit in hits)
						{
							// Each hit is offered to the handler registered for its node under the
							// control's category; nodes without a handler are skipped.
							uih = (ATrackControlUIHandler)UIManager.GetUIHandler(mTrackControl.UIHandlerCategory, hit.Node);

							// the node is not registered with a UIHandler
							if (uih == null)
								continue;

							// process the hit, but do not update anything yet since move may cancel out
							if (uih.ProcessHit(hit, MouseButtons.Left, ref mUndoString))
							{
								mActive = ActiveMode.Move;
								mHitData.Type = ControlHitRecord.HitType.SelectedKey; // special case to differentiate this type of hit
								selectedHit = mHitData;
							}
						}
					}
				}
				else
					mActive = ActiveMode.DragSelect;

				// Move gets a second, nested scope, so a move ends with two Accept or two Cancel
				// calls, DragSelect with one.
				if (mActive == ActiveMode.Move)
					Core.UndoManager.Begin(); // start an undo just for move

				// Unless the press landed on a selected key, the node's range is captured as the
				// reference for range drags and the cursor is set for the hit.
				if (selectedHit == null)
				{
					if (mHitNode != null)
						mOrigRange = mTrackControl.GetRange(mHitNode, false, mTrackControl.EditSubTree(mHitNode));

					if(mHitData != null)
						MouseHover(mHitData);
				}
			}
			else
				if (e.Button == MouseButtons.Middle && mActive != ActiveMode.Move && mActive != ActiveMode.DragSelect)
			{
				// Middle button pans only when no Move or DragSelect is in progress.
				mActive = ActiveMode.Pan;
				mBasePoint = mTrackControl.ViewParams.Pan;
				mPanMode.OnMouseDown(sender, e);
			}
			else if(e.Button == MouseButtons.Right)
			{
				switch (mActive)
				{
					case ActiveMode.Pan:
					case ActiveMode.Zoom:
						break;
					case ActiveMode.Move:
					{
						mActive = ActiveMode.None;

						Core.UndoManager.Cancel(); // cancel move

						Core.UndoManager.Cancel(); // cancel group ordering

						if (DeferredUpdate)
						{
							App.DisplayManager.RequestRedrawViews(
										ADisplayManager.RedrawModeType.SimpleRedraw);
						}
					}
						break;
					case ActiveMode.DragSelect:
						mTrackControl.SetDragRect(false, mBasePoint, mBasePoint);
						mActive = ActiveMode.None;
						Core.UndoManager.Cancel();
						mTrackControl.Redraw(true);
						break;
					// When idle, a right click first just switches off clip trimming; otherwise a
					// handler that accepts the right-click hit ends processing, and only then does
					// a right drag start zooming.
					case ActiveMode.None:
						if (mTrackControl.TrimClips)
							mTrackControl.TrimClips = false;
						else
						{
							// see if a keys context menu was to come up
							// if so let the normal control.contextmenu event handle it
							Point p = new Point(e.X, e.Y);
							ArrayList hits = mTrackControl.HitTest(p, p, out mHitNode);
							if (hits.Count > 0)
							{
								ControlHitRecord selectedHit = (ControlHitRecord)hits[0];

								if (selectedHit != null && selectedHit.Node != null)
								{
									ATrackControlUIHandler uih = (ATrackControlUIHandler)UIManager.GetUIHandler(mTrackControl.UIHandlerCategory, selectedHit.Node);
									// the node is not registered with a UIHandler
									if (uih != null)
									{
										// process the hit, but do not update anything yet
										if (uih.ProcessHit(selectedHit, MouseButtons.Right, ref mUndoString))
											break;
									}
								}
							}
								
								
				
							mActive = ActiveMode.Zoom;
							mYZoom = mTrackControl.ViewParams.YZoom;
							mBasePoint = mTrackControl.ViewParams.Pan;
							mZoomMode.OnMouseDown(sender, e);
						}
						break;
				}

			}
		}

		/// <summary>
		/// True only for a non-empty list whose records all report HitSelected; one unselected
		/// record among two gives false.
		/// </summary>
		static private bool HitSelected(ArrayList hits)
		{
			if (hits.Count == 0) // empty hit list cannot be selected
				return false;

			foreach(ControlHitRecord hit in hits)
				if (!hit.HitSelected())
					return false;

			return true; // all are selected
		}

		public override void OnMouseMove(object sender, MouseEventArgs e)
		{
			Point p;
			switch (mActive)
			{
				case ActiveMode.Move:
					if (mHitData != null)
					{
						// Offsets are measured from the press point, so returning to it exactly
						// does no work.
						if (e.X - mBasePoint.X != 0 || e.Y - mBasePoint.Y != 0)
						{
							if ((mHitData.Type == ControlHitRecord.HitType.RangeStart) ||
									(mHitData.Type == ControlHitRecord.HitType.RangeEnd) ||
										(mHitData.Type == ControlHitRecord.HitType.RangeBar))
							{
								// Both positions are converted from view pixels to track X so
								// AdjustRange receives the total offset since the press; the
								// rollback first discards the previous step's adjustment so
								// offsets do not stack.
								double startX = mTrackControl.ViewParams.XFromView(mBasePoint.X);

								double x = mTrackControl.ViewParams.XFromView(e.X);

								Core.SuspendUpdate();

								// Notifications are suspended only for the rollback, and the
								// finally resumes them even if Rollback throws.
								ADependencyNode.SuspendNotification();
								try
								{
									Core.UndoManager.Rollback();
								}
								finally
								{
									ADependencyNode.ResumeNotification();
								}

								// In trim mode only clip nodes are trimmed, and only inward: the
								// start moves only when x lies after the original start, the end
								// only when x lies before the original end; dragging the bar does
								// nothing.
								if (mTrackControl.TrimClips)
								{
									ProcNodeInfoStack clip = mHitNode as ProcNodeInfoStack;
									if (clip != null)
									{
										if ((mHitData.Type == ControlHitRecord.HitType.RangeStart) && (x > mOrigRange.Start.Seconds))
										{
											mTrackControl.TrimClip(clip.Socket, x, true);
											mUndoString = "Trim Start";
										}
										else if ((mHitData.Type == ControlHitRecord.HitType.RangeEnd) && (x < mOrigRange.End.Seconds))
										{
											mTrackControl.TrimClip(clip.Socket, x, false);
											mUndoString = "Trim End";
										}
									}
								}
								else
								{
									mTrackControl.AdjustRange(x - startX, mOrigRange, mHitNode, mHitData);
									mUndoString = "Adjust Range";
								}

								Core.ResumeUpdate();

								if (!DeferredUpdate)
								{
									App.DisplayManager.RequestRedrawViews(
										ADisplayManager.RedrawModeType.SimpleRedraw);
								}

								MouseHover(mHitData);

								mTrackControl.Redraw(true);
							}

							else // handle normal move on keys and groups
							{
								Cursor.Current = Cursors.SizeAll;

								Core.SuspendUpdate();
								// Keys and groups move horizontally only; pressing at X=100 and
								// moving to X=130 gives a delta of (30, 0), applied after the
								// rollback.
								Size delta = new Size(e.X - mBasePoint.X, 0); // X only move

								ADependencyNode.SuspendNotification();
								try
								{
									Core.UndoManager.Rollback();
								}
								finally
								{
									ADependencyNode.ResumeNotification();
								}

								mTrackControl.MoveSelection(delta, mHitData);

								Core.ResumeUpdate();

								if (!DeferredUpdate)
								{
									App.DisplayManager.RequestRedrawViews(
										ADisplayManager.RedrawModeType.SimpleRedraw);
								}

								mUndoString = "Move Selection";

								mTrackControl.Redraw(true);
							}
						}
					}
					break;
				case ActiveMode.DragSelect:
					if (e.X - mBasePoint.X != 0 || e.Y - mBasePoint.Y != 0)
					{
						// The rectangle spans from the press point to the current mouse position.
						mTrackControl.SetDragRect(true, mBasePoint, new Point(e.X, e.Y));
						mTrackControl.Redraw(true);
					}
					break;
				case ActiveMode.Pan:
					mPanMode.OnMouseMove(sender, e);
					// Restoring the press-time Y keeps panning horizontal only.
					mTrackControl.ViewParams.Pan = new Point(mTrackControl.ViewParams.Pan.X, mBasePoint.Y);
					break;
				case ActiveMode.Zoom:
					mZoomMode.OnMouseMove(sender, e);
					mTrackControl.ViewParams.Pan = new Point(mTrackControl.ViewParams.Pan.X, mBasePoint.Y);
					// Zoom likewise keeps the vertical pan and Y zoom from press time, so only the
					// horizontal view changes.
					mTrackControl.ViewParams.YZoom = mYZoom;
					break;

				default:
					{
						// While idle, hovering updates the cursor from the first hit.
						p = new Point(e.X, e.Y);
						ArrayList hits = mTrackControl.HitTest(p, p, out mHitNode);

						if (hits.Count > 0)
						{
							ControlHitRecord hit = (ControlHitRecord)hits[0];
							Cursor.Current = Cursors.Default;

							if (hit != null)
							{
								MouseHover(hit);
							}
			
						}
					}
					break;
			}
		}

		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			switch (mActive)
			{
				case ActiveMode.DragSelect:
					// An actual drag without Ctrl replaces the selection; each hit inside the
					// rectangle is then offered to its handler as a left click.
					if (mTrackControl.Dragging && (Control.ModifierKeys & Keys.Control) == 0)
						mTrackControl.ClearSelection();

					ArrayList hits = mTrackControl.HitTest(mTrackControl.DragStart,
							   mTrackControl.DragEnd, out mHitNode);

					foreach (ControlHitRecord hit in hits)
					{
						ATrackControlUIHandler uih = (ATrackControlUIHandler)UIManager.GetUIHandler(mTrackControl.UIHandlerCategory, hit.Node);
						if (uih != null)
							uih.ProcessHit(hit, MouseButtons.Left, ref mUndoString);
					}

					mTrackControl.SetDragRect(false, mBasePoint, mBasePoint);

					// ProcessHit can leave the label null, which becomes an empty string before
					// Accept.
					if (mUndoString == null)
						mUndoString = "";
					Core.UndoManager.Accept(mUndoString);
					mTrackControl.Redraw(true);
					break;
				// Two accepts match the two Begins opened for a move, inner move first, then the
				// selection scope.
				case ActiveMode.Move:
					Core.UndoManager.Accept(mUndoString); // group reorder

					Core.UndoManager.Accept(mUndoString); // move

					if (DeferredUpdate)
					{
						App.DisplayManager.RequestRedrawViews(
									ADisplayManager.RedrawModeType.SimpleRedraw);
					}
					break;
				case ActiveMode.Pan:
					mPanMode.OnMouseUp(sender, e);
					mTrackControl.ViewParams.Pan = new Point(mTrackControl.ViewParams.Pan.X, mBasePoint.Y);
					break;
				case ActiveMode.Zoom:
					mZoomMode.OnMouseUp(sender, e);
					mTrackControl.ViewParams.Pan = new Point(mTrackControl.ViewParams.Pan.X, mBasePoint.Y);
					mTrackControl.ViewParams.YZoom = mYZoom;
					break;

			}

			// Runs for any released button, so a release while idle also resets the hit state.
			Cursor.Current = Cursors.Default;
			mActive = ActiveMode.None;
			mOrigRange = Interval.Never;

			mHitData = null;
			mHitNode = null;
		}

		/// <summary>
		/// The node's handler gets the first chance with MouseButtons.None and a discarded undo
		/// label; only if it declines is the cursor chosen from the hit type.
		/// </summary>
		private void MouseHover(ControlHitRecord hitData)
		{
			bool handled = false;

			ATrackControlUIHandler uih = (ATrackControlUIHandler)UIManager.GetUIHandler(mTrackControl.UIHandlerCategory, hitData.Node);
			if (uih != null)
			{
				string undoString = null;
				handled = uih.ProcessHit(hitData, MouseButtons.None, ref undoString);
			}

			if (!handled)
			{
				switch (hitData.Type)
				{
					case ControlHitRecord.HitType.RangeEnd:
						Cursor.Current = Cursors.PanEast;
						break;
					case ControlHitRecord.HitType.RangeStart:
						Cursor.Current = Cursors.PanWest;
						break;
					case ControlHitRecord.HitType.RangeBar:
						Cursor.Current = Cursors.SizeWE;
						break;
					default:
						Cursor.Current = Cursors.Default;
						break;
				}
			}

			// While trimming, the range bar gets the default cursor, matching that bar drags do
			// nothing in trim mode.
			if(mTrackControl.TrimClips && (hitData.Type == ControlHitRecord.HitType.RangeBar))
				Cursor.Current = Cursors.Default;
		}

		public override void OnMouseWheel(object sender, MouseEventArgs e)
		{
		}

		public override void OnDoubleClick(object sender, MouseEventArgs e)
		{
		}

		#region CommandMode Members
		public override void EnterMode()
		{
		}

		public override void ExitMode()
		{
		}

		#endregion
	}

}

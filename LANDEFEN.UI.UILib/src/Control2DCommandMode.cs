/*
 * Mouse-driven command modes for 2D controls. The abstract base declares the mouse handlers and
 * enter/exit hooks; the pan and zoom modes change a control's ViewParams from a drag anchored at
 * the press; the curve mode is a state machine that sorts each press by button into move,
 * drag-select, pan or zoom. A press records base state, moves apply the offset from that base, and
 * a release ends whatever gesture is active. In the curve mode, left presses open transactions on
 * Core.UndoManager that the release accepts or a right press cancels. Pan and zoom are forwarded
 * to the two simpler modes built on the same control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.Display;
using LANDEFEN.UI.CustomControls;
using System.Collections;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Base class for all 2D control modes.  Modes that derive from this class will
    /// applies to all 2D controls (e.g. ParamSetControl)
    /// </summary>
    public abstract class Control2DCommandMode
    {
        #region Public Methods

        public abstract void OnMouseDown(object sender, MouseEventArgs e);
        public abstract void OnMouseUp(object sender, MouseEventArgs e);
        public abstract void OnMouseMove(object sender, MouseEventArgs e);
        public abstract void OnMouseWheel(object sender, MouseEventArgs e);
        public abstract void OnDoubleClick(object sender, MouseEventArgs e);

        /// <summary>
        /// Hooks for switching a mode on and off; every mode in this file leaves them empty.
        /// </summary>
        public abstract void EnterMode();
        public abstract void ExitMode();
        #endregion
    }

    /// <summary>
    /// Command mode to pan 
    /// </summary>
    /// <example><code>
    /// if(mActive == ActiveMode.Pan)
    /// {
    ///     mPanMode.OnMouseMove(sender, e);
    /// }
    /// </code></example>
    /// <seealso cref="Control2DBasicCMode"/>
    /// <seealso cref="Control2DZoomCMode"/>
    internal class Control2DPanCMode : Control2DCommandMode
    {
        #region Private Fields

        /// <summary>
        /// Pan value at the moment of the press; each move computes from it, not from the previous
        /// move.
        /// </summary>
        Point mPanBase;
        /// <summary>
        /// Holds the screen position of the press, the anchor for the drag offset.
        /// </summary>
        Point mPanDelta;
        Control2D mTimeWindow;

        #endregion

        #region Construction

        /// <summary>
        /// Both points start at the origin, so a move with no prior press sets the pan to the
        /// negated cursor position.
        /// </summary>
        public Control2DPanCMode(Control2D cc)
        {
            this.mPanBase = new Point(0, 0);
            this.mPanDelta = new Point(0, 0);
            this.mTimeWindow = cc;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Must run before OnMouseMove so that the drag is measured from this press.
        /// </summary>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            mPanBase = mTimeWindow.ViewParams.Pan;
            mPanDelta.X = e.X;
            mPanDelta.Y = e.Y;
        }

        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Pan becomes the press-time pan minus the cursor's travel: base (100,50), press (20,30),
        /// cursor (30,25) gives pan (90,55). The button state is not checked, so callers forward
        /// moves only while panning.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // get mouse cursor as required
            Cursor.Current = Cursors.NoMove2D;

            // pan to current mouse location
            mTimeWindow.ViewParams.Pan =
                new Point(mPanBase.X - (e.X - mPanDelta.X),
                    mPanBase.Y - (e.Y - mPanDelta.Y));

            // redraw
            mTimeWindow.Redraw(false);
        }

        public override void OnMouseWheel(object sender, MouseEventArgs e)
        {
        }

        public override void OnDoubleClick(object sender, MouseEventArgs e)
        {
        }

        #endregion

        #region Public Methods

        public override void EnterMode()
        {
        }

        public override void ExitMode()
        {
        }

        #endregion
    }

    /// <summary>
    /// Command mode the zoom in and out 
    /// </summary>
    /// <example><code>
    /// if(mActive == ActiveMode.Zoom)
    /// {
    ///     mZoomMode.OnMouseMove(sender, e);
    /// }
    /// </code></example>
    /// <seealso cref="Control2DBasicCMode"/>
    /// <seealso cref="Control2DPanCMode"/>
    internal class Control2DZoomCMode : Control2DCommandMode
    {
        #region Private Fields

        /// <summary>
        /// Zoom factors at the press; each move adds to these rather than to the current zoom.
        /// </summary>
        double mXZoomBase;
        double mYZoomBase;
        /// <summary>
        /// Press point converted to data coordinates by ViewParams; it scales the pan correction in
        /// OnMouseMove.
        /// </summary>
        PointF mZoomOrigin;
        /// <summary>
        /// Press position in screen pixels, kept as double.
        /// </summary>
        double mXZoomDelta;
        double mYZoomDelta;
        Control2D m2DWindow;
        #endregion

        #region Construction

        public Control2DZoomCMode(Control2D cont)
        {
            this.mXZoomBase = 0.0;
            this.mYZoomBase = 0.0;
            this.mXZoomDelta = 0.0;
            this.mYZoomDelta = 0.0;
            this.m2DWindow = cont;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Records the base zoom, the press pixel and the press point in data coordinates.
        /// </summary>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            // save base values
            mXZoomBase = m2DWindow.ViewParams.XZoom;
            mYZoomBase = m2DWindow.ViewParams.YZoom;
            mXZoomDelta = (float)e.X;
            mYZoomDelta = (float)e.Y;
            mZoomOrigin = new PointF(
                (float)m2DWindow.ViewParams.XFromView(e.X),
                (float)m2DWindow.ViewParams.YFromView(e.Y));
        }

        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Zoom grows linearly with drag distance from the press: each pixel right adds 0.01 to
        /// XZoom and each pixel down adds 0.01 to YZoom, so a 50-pixel right drag from 1.0 gives
        /// 1.5.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // get old values
            double prevX = m2DWindow.ViewParams.XZoom;
            double delta = .01 * (e.X - mXZoomDelta);
            m2DWindow.ViewParams.XZoom = mXZoomBase + delta;

            double prevY = m2DWindow.ViewParams.YZoom;
            // The Y factor is the float literal 0.01f widened to double, which is not exactly .01.
            delta = .01f * (e.Y - mYZoomDelta);
            m2DWindow.ViewParams.YZoom = mYZoomBase + delta;

            // delta of zoom
            double deltaX = (m2DWindow.ViewParams.XZoom - prevX);
            // Zoom is read back after assignment, so these are the changes ViewParams holds since
            // the previous move; Y is taken old minus new, the opposite order to X.
            double deltaY = (prevY - m2DWindow.ViewParams.YZoom);

            // re-center pan
            int deltaXAbs = (int)((double)mZoomOrigin.X * deltaX);
            int deltaYAbs = (int)((double)mZoomOrigin.Y * deltaY);
            // Pan shifts by the press point's data coordinate times the zoom change, truncated
            // toward zero on every move: origin.X 200 with XZoom 1.00 to 1.05 adds 10; origin.Y
            // 100 with YZoom 1.00 to 1.02 gives -0.02 and adds -2.
            m2DWindow.ViewParams.Pan =
                new Point(m2DWindow.ViewParams.Pan.X + deltaXAbs,
                        m2DWindow.ViewParams.Pan.Y + deltaYAbs);

            // redraw
            m2DWindow.Redraw(false);
        }

        public override void OnMouseWheel(object sender, MouseEventArgs e)
        {
        }

        public override void OnDoubleClick(object sender, MouseEventArgs e)
        {
        }

        #endregion

        #region Public Methods

        public override void EnterMode()
        {
        }

        public override void ExitMode()
        {
        }

        #endregion
    }

    /// <summary>
    /// Command mode to move the points in a curve control
    /// </summary>
    /// <seealso cref="CurveControl"/>
    internal class CurveControlMoveCMode : Control2DCommandMode
    {
        #region Active Mode Enum

        /// <summary>
        /// None is idle with hover handling; Move and DragSelect come from the left button, Pan
        /// from the middle, Zoom from the right.
        /// </summary>
        private enum ActiveMode
        {
            None,
            Move,
            Pan,
            Zoom,
            DragSelect
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Set by a press and reset to None by any release.
        /// </summary>
        private ActiveMode mActive;
        /// <summary>
        /// Left-press position; move offsets and the drag rectangle are measured from it.
        /// </summary>
        private Point mBasePoint;
        /// <summary>
        /// Pan and zoom events are forwarded to these helper modes, which act on the same control.
        /// </summary>
        private Control2DPanCMode mPanMode;
        private Control2DZoomCMode mZoomMode;
        private CurveControl mCurveControl;
        private Interval mOrigRange;
        /// <summary>
        /// Label handed to UndoManager.Accept; handlers may change it through ProcessHit, and a
        /// real move sets it to Move Keys.
        /// </summary>
        private string mUndoString;
        private bool mDeferredUpdate;
        /// <summary>
        /// Reference hit for the move: either the first already-selected hit or the first hit a
        /// handler accepted.
        /// </summary>
        private ControlHitRecord mLastHit;

        #endregion

        #region Construction
        
        /// <summary>
        /// CurveControlMoveCMode contructor
        /// </summary>
        /// <param name="cc">CurveControl</param>
        public CurveControlMoveCMode(CurveControl cc)
        {
            this.mBasePoint = new Point(0, 0);
            this.mCurveControl = cc;
            this.mActive = ActiveMode.None;
            this.mPanMode = new Control2DPanCMode(cc);
            this.mZoomMode = new Control2DZoomCMode(cc);
            this.mOrigRange = Interval.Never;
            this.mDeferredUpdate = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// When true, the 3D views are redrawn once when a move ends or is cancelled instead of
        /// after every move step.
        /// </summary>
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

        #endregion

        #region Public Methods

        /// <summary>
        /// Handles mouse down events in the curve control based on the mouse button
        /// pressed. <br />
        /// The following map defines the meaning of each mouse button:
        /// Left - Initiates a "move" on selected control points.  When the Control key
        ///        is not pressed, it also clears the current selection.
        /// Middle - Initiates a "pan" of the view.
        /// Right - Initiates a "zoom" of the view.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event arguments</param>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (MouseButtons.Left == e.Button)
            {
                // Reset so that the label reflects only this gesture.
                mUndoString = "";
                mBasePoint = new Point(e.X, e.Y);
                ArrayList hits = mCurveControl.HitTest(new Point(e.X, e.Y));
                // Outer transaction, opened on every left press. It holds selection changes made
                // here and by handlers and is closed by the release or by a right press.
                Core.UndoManager.Begin();

                // Default when nothing under the cursor starts a move, including when the hit list
                // is empty.
                mActive = ActiveMode.DragSelect;
                mLastHit = null;
                if (hits.Count > 0)
                {
                    // Without Ctrl, pressing on an already-selected item moves the current
                    // selection; if none of the hits is selected, the selection is cleared first.
                    if (((int)(Control.ModifierKeys & Keys.Control)) == 0)
                    {
                        foreach (ControlHitRecord hit in hits)
                        {
                            if (hit.HitSelected())
                            {
                                mActive = ActiveMode.Move;
                                mLastHit = hit;
                                break;
                            }
                        }
                        if (mLastHit == null)
                            mCurveControl.ClearSelection();
                    }
                    // With Ctrl held, or when no hit was selected, the first hit whose handler
                    // accepts it with the left button starts a move; handlers are looked up by the
                    // control's category and the hit node, and null handlers are skipped.
                    if (mLastHit == null)
                    {
                        foreach (ControlHitRecord hit in hits)
                        {
                            ACurveControlUIHandler handler
                                = (ACurveControlUIHandler)UIManager.GetUIHandler(
                                    mCurveControl.UIHandlerCategory, hit.Node);
                            if (handler != null
                                && handler.ProcessHit(hit, MouseButtons.Left, ref mUndoString))
                            {
                                // hit found: switch to move mode
                                mActive = ActiveMode.Move;
                                // The hit record is marked SelectedKey before it becomes the move
                                // reference.
                                hit.Type = ControlHitRecord.HitType.SelectedKey;
                                mLastHit = hit;
                                break;
                            }
                        }
                    }
                }
                // A move therefore holds two open transactions, and both are accepted on release
                // or cancelled by a right press.
                if (mActive == ActiveMode.Move)
                {
                    // start new undo, will sometime be rolled back for a move operation
                    Core.UndoManager.Begin();
                }
            }
            else if (MouseButtons.Middle == e.Button
                && mActive != ActiveMode.Move && mActive != ActiveMode.DragSelect)
            {
                // Middle starts a pan only when no left-button gesture is running; from Pan or
                // Zoom it restarts the pan at this press.
                mActive = ActiveMode.Pan;
                mPanMode.OnMouseDown(sender, e);
            }
            else if (MouseButtons.Right == e.Button)
            {
                // Right button is ignored while panning or zooming, cancels a move or drag-select,
                // and otherwise starts a zoom.
                switch (mActive)
                {
                    case ActiveMode.Pan:
                    case ActiveMode.Zoom:
                        break;
                    case ActiveMode.Move:
                        mActive = ActiveMode.None;
                        // Two cancels match the two Begin calls made for a move.
                        Core.UndoManager.Cancel();
                        Core.UndoManager.Cancel();
                        // With deferred updates the 3D views were not redrawn during the move, so
                        // a redraw is requested as the gesture ends.
                        if (DeferredUpdate)
                            App.DisplayManager.RequestRedrawViews(
                                ADisplayManager.RedrawModeType.ThreeDim);
                        break;
                    case ActiveMode.DragSelect:
                        // Hides the drag rectangle by collapsing it onto the press point.
                        mCurveControl.SetDragRect(false, mBasePoint, mBasePoint);
                        mActive = ActiveMode.None;
                        // A drag-select holds only the outer transaction.
                        Core.UndoManager.Cancel();
                        mCurveControl.Redraw(true);
                        break;
                    default:
                        mActive = ActiveMode.Zoom;
                        mZoomMode.OnMouseDown(sender, e);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles mouse move events in the curve control based on the current mode.<br />
        /// The following map defines the meaning of each mode:
        /// Move - Moves the current selection.
        /// Pan - Pans the view.
        /// Zoom - Zooms the view.
        /// None - Processes for potential hits on the current tangent and keys.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event arguments</param>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            switch (mActive)
            {
                case ActiveMode.Move:
                    // Nothing moves until the cursor leaves the press pixel, so a click without
                    // motion leaves the label unchanged.
                    if (e.X - mBasePoint.X != 0
                        || e.Y - mBasePoint.Y != 0)
                    {
                        Cursor.Current = System.Windows.Forms.Cursors.SizeAll;
                        Core.SuspendUpdate();
                        // Each step undoes the previous step and reapplies the full offset from
                        // the press: press (100,100) and cursor (105,98) move by (5,-2); at
                        // (110,95) that is rolled back and (10,-5) applied.
                        Core.UndoManager.Rollback();
                        Size ncDelta = new Size(e.X - mBasePoint.X,
                                            e.Y - mBasePoint.Y);
                        if (mLastHit != null)
                            mCurveControl.MoveSelection(ncDelta, mLastHit);
                        Core.ResumeUpdate();
                        // Without deferred updates the 3D views are asked to redraw on every step.
                        if (!DeferredUpdate)
                            App.DisplayManager.RequestRedrawViews(
                                ADisplayManager.RedrawModeType.ThreeDim);
                        mUndoString = "Move Keys";
                    }
                    // The curve is redrawn on every move event in this mode, even without motion.
                    mCurveControl.Redraw(true);
                    break;
                case ActiveMode.DragSelect:
                    if (e.X - mBasePoint.X != 0
                        || e.Y - mBasePoint.Y != 0)
                    {
                        // The rectangle is not shown while the cursor is still on the press pixel.
                        mCurveControl.SetDragRect(true, mBasePoint, new Point(e.X, e.Y));
                        mCurveControl.Redraw(true);
                    }
                    break;
                case ActiveMode.Pan:
                    mPanMode.OnMouseMove(sender, e);
                    break;
                case ActiveMode.Zoom:
                    mZoomMode.OnMouseMove(sender, e);
                    break;
                default:
                    // Idle hover: the cursor is reset to default, then each hit is offered to its
                    // handler with no button until one returns true.
                    ArrayList hits = mCurveControl.HitTest(new Point(e.X, e.Y));
                    Cursor.Current = System.Windows.Forms.Cursors.Default;
                    foreach (ControlHitRecord hit in hits)
                    {
                        ACurveControlUIHandler handler
                            = (ACurveControlUIHandler)UIManager.GetUIHandler(
                                mCurveControl.UIHandlerCategory, hit.Node);
                        if (handler != null
                            && handler.ProcessHit(hit, MouseButtons.None, ref mUndoString))
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles mouse up events in the curve control based on the current mode.<br />
        /// The following map defines the meaning of each mode:
        /// DragSelect - Selects the hits inside the drag rectangle.
        /// Move - Finishes moving the current selection.
        /// Pan - Finishes panning.
        /// Zoom - Finishes zooming.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event arguments</param>
        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends the active gesture; which button was released is not
            // checked.
            switch (mActive)
            {
                case ActiveMode.DragSelect:
                    // Without Ctrl, a real drag clears the selection before the rectangle's hits
                    // are processed; with Ctrl, or when no rectangle was dragged, the selection is
                    // not cleared here.
                    if (mCurveControl.Dragging
                        && ((int)(Control.ModifierKeys & Keys.Control)) == 0)
                        mCurveControl.ClearSelection();
                    // Every hit in the rectangle goes to its handler, and the return values are
                    // ignored.
                    ArrayList hits = mCurveControl.HitTest(mCurveControl.DragStart, mCurveControl.DragEnd);
                    foreach (ControlHitRecord hit in hits)
                    {
                        ACurveControlUIHandler handler
                            = (ACurveControlUIHandler)UIManager.GetUIHandler(
                                mCurveControl.UIHandlerCategory, hit.Node);
                        if (handler != null)
                        {
                            handler.ProcessHit(hit, MouseButtons.Left, ref mUndoString);
                        }
                    }
                    mCurveControl.SetDragRect(false, mBasePoint, mBasePoint);
                    // A handler may set the label to null through the ref parameter, so Accept
                    // gets an empty string instead.
                    if (mUndoString == null)
                        mUndoString = "";
                    Core.UndoManager.Accept(mUndoString);
                    mCurveControl.Redraw(true);
                    break;
                case ActiveMode.Move:
                    // accept both open undo transactions
                    Core.UndoManager.Accept(mUndoString);
                    Core.UndoManager.Accept(mUndoString);
                    // With deferred updates the 3D views are redrawn once, when the move is
                    // committed.
                    if (DeferredUpdate)
                        App.DisplayManager.RequestRedrawViews(
                                ADisplayManager.RedrawModeType.ThreeDim);
                    break;
                case ActiveMode.Pan:
                    mPanMode.OnMouseUp(sender, e);
                    break;
                case ActiveMode.Zoom:
                    mZoomMode.OnMouseUp(sender, e);
                    break;
            }
            // Reset for every mode, including after a right-press cancel, whose later release
            // arrives with None.
            mActive = ActiveMode.None;
            mOrigRange = Interval.Never;
            Cursor.Current = Cursors.Default;
        }

        public override void OnMouseWheel(object sender, MouseEventArgs e)
        {
        }

        public override void OnDoubleClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        public override void EnterMode()
        {
        }

        /// <summary>
        /// Does nothing
        /// </summary>
        public override void ExitMode()
        {
        }

        #endregion
    }
}

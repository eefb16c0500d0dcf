using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace LANDEFEN.UI.CustomControls.SchematicControl {
    /// <summary>
    /// Defines tree command mode to handle zoom events
    /// triggered by mouse messages.
    /// </summary>
    public class ZoomCMode : ASVCommandMode
    {
        /// <summary>
        /// A zoom delta from which speed can then be computed
        /// </summary>
        private float mZoomBase;

        /// <summary>
        /// In pan mode, we zoom according to a given speed factor
        /// </summary>
        private float mSpeedFactor;

        /// <summary>
        /// Where the zoom mode started
        /// </summary>
        private Point mZoomOrigin;

        /// <summary>
        /// Zoom delta
        /// </summary>
        private int mZoomDelta;


        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="control">Schematic control which owns this mode</param>
        public ZoomCMode(SchematicControl control)
            : base(control)
        {
        }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Query as zoom base a number that computing a correct zooming speed.
            mZoomBase = SchematicControl.Zoom;
            // Below zoom 1.0 the drag speed scales with the zoom itself, so zoomed-out views
            // change gently. At zoom 0.5, a 100 pixel drag adds 0.5; at zoom 1.0 or above it adds
            // 1.0.
            if (mZoomBase < 1.0)
            {
                mSpeedFactor = mZoomBase;
            }
            else
            {
                mSpeedFactor = 1.0f;
            }
            
            // Save start position
            mZoomOrigin = SchematicControl.TransformFromView(new Point(e.X, e.Y));
            // Only the vertical start position is kept. OnMouseMove measures the total vertical
            // drag from here, so the zoom is recomputed from mZoomBase each time rather than
            // accumulated.
            mZoomDelta = e.Y;
        }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseUp(object sender, MouseEventArgs e) { }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // We save this to keep track of the total change on zoom level
            float totalBase = SchematicControl.Zoom;

            // Compute deltaY which plays role of changeRate
            float changeRate = mSpeedFactor / 100.0f * (mZoomDelta - e.Y);

            // Set a new zoom level
            SchematicControl.Zoom = mZoomBase + changeRate;

            // Compute zoom level difference
            float zoomDelta = SchematicControl.Zoom - totalBase;
            // The control may clamp or ignore the assigned zoom, so the change is measured after
            // assignment. When it is zero, the pan is left as it is.
            if (zoomDelta != 0.0f)
            {
                // compute view coordinates of the zooming origin
                Point coordInView = new Point((int)(mZoomOrigin.X * zoomDelta), (int)(mZoomOrigin.Y * zoomDelta));

                // translate once more to remain at former zooming origin, setting up anchor position at where mouseDown happened.
                Point scrollPos = new Point(SchematicControl.Pan.X + coordInView.X, SchematicControl.Pan.Y + coordInView.Y);
                // The pan moves by the origin times the zoom change to keep the pressed schematic
                // point under the cursor. Origin (200, 100) with a change of +0.1 shifts the pan
                // by (20, 10).
                SchematicControl.Pan = scrollPos;
            }
        }
    }


    /// <summary>
    /// Defines null tree command mode to handle no event
    /// triggered by mouse messages.
    /// </summary>
    public class NullCMode : ASVCommandMode
    {
        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="control">Schematic control which owns this mode</param>
        public NullCMode(SchematicControl control)
            : base(control)
        {
        }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Nothing to do
        }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseUp(object sender, MouseEventArgs e) { }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Nothing to do
        }
    }



    /// <summary>
    /// Defines tree command mode to handle move events
    /// triggered by mouse messages.
    /// </summary>
    public class MoveCMode : ASVCommandMode
    {
        /// <summary>
        /// Node to be moved.
        /// </summary>
        private ASVNode mPickNode;

        /// <summary>
        /// Pick point of mouse down. Speeed up so that we only need to update
        /// position when mouse moving.
        /// </summary>
        private Point mPickPoint;

        /// <summary>
        /// If selection active, we don't move any node, use a selection mode instead
        /// </summary>
        private SelectCMode mSelectionMode;

        /// <summary>
        /// Whether we are making a selection
        /// </summary>
        private bool mSelectionActive;

        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="control">Schematic control which owns this mode</param>
        public MoveCMode(SchematicControl control)
            : base(control)
        {
            // One selection mode is created per move mode and reused for every empty-space drag,
            // so its enter/exit calls are forwarded to keep it in step.
            mSelectionMode = new SelectCMode(control);
        }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Reset on every press so a drag can never continue a rubber-band selection from the
            // previous gesture.
            mSelectionActive = false;
            mPickPoint = SchematicControl.TransformFromView(new Point(e.X, e.Y));
            
            // Take hit test with this point, select or deselect the picked node accordingly
            mPickNode = SchematicControl.HitTest(mPickPoint);

            // If not picked a node, then we prepare for a selection process
            if (mPickNode != null)
            {
                // Pressing an already selected node keeps the whole selection so the group moves
                // together. Pressing an unselected node replaces the selection with just that
                // node.
                if (!mPickNode.Selected)
                {
                    SchematicControl.ClearSelection();
                    SchematicControl.SelectNode(mPickNode);
                }
                // else do nothing...keep currently selected nodes!
            }
            else
            {
                // Pressing empty space hands the whole gesture to the selection mode until mouse
                // up.
                mSelectionActive = true;
                mSelectionMode.OnMouseDown(sender, e);
            }
        }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Continue selection process
            if (mSelectionActive)
            {
                // While a selection drag is active, node moving is skipped entirely.
                mSelectionMode.OnMouseMove(sender, e);
            }
            else
            {
                // Nothing to do
                if (mPickNode == null)
                    return;

                // The pick point is advanced on every move, so deltaPos is the step since the last
                // event, not since the press. MoveNode is therefore given small increments.
                Point mPos = SchematicControl.TransformFromView(new Point(e.X, e.Y));
                
                // Compute delta x and y
                Point deltaPos = new Point(mPos.X - mPickPoint.X, mPos.Y - mPickPoint.Y);
                
                // Save pick point
                mPickPoint = mPos;

                // Move control's Pan value.
                Point scrollDelta = new Point(0, 0);
                // The target is where the picked node will land after this step. When panning is
                // needed to keep it in view, the screen cursor is shifted back by the pan delta so
                // it stays over the node.
                Point newPos = new Point(mPickNode.Position.X + deltaPos.X, mPickNode.Position.Y + deltaPos.Y);
                if (SchematicControl.PanToPoint(newPos, out scrollDelta))
                {
                    // Move cursor in sync.
                    Point currPos = System.Windows.Forms.Cursor.Position;
                    System.Windows.Forms.Cursor.Position = new Point(currPos.X - scrollDelta.X, currPos.Y - scrollDelta.Y);
                }

                // Move all the selected nodes
                foreach (ASVNode node in SchematicControl.SelectionSet)
                {
                    // Every selected node moves, including the picked one, by the same step.
                    SchematicControl.MoveNode(node, deltaPos);
                }
            }
        }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseUp(object sender, MouseEventArgs e)
        {
            // The selection mode only sees mouse up for gestures it began, and the flag is cleared
            // afterwards so the next press starts fresh.
            if (mSelectionActive)
            {
                mSelectionMode.OnMouseUp(sender, e);
                mSelectionActive = false;
            }

            // Cleared so later move events without a press do nothing.
            mPickNode = null;
        }

        /// <summary>
        /// See baseclass description.
        /// </summary>
        public override void OnMouseFreeMove(object sender, MouseEventArgs e)
        {
            // Runs with no button held and only sets the cursor shape, which the move handler does
            // not change.
            Point pt = SchematicControl.TransformFromView(new Point(e.X, e.Y));
            if (SchematicControl.HitTest(pt) != null)
            {
                // Tell user this is a moveable one
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeAll;
            }
            else
            {
                // Restore the default cursor
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Forwarded because the inner selection mode is never made the control's active mode
        /// itself.
        /// </summary>
        public override void EnterMode()
        {
            // Make sure this select cmode is ready.
            mSelectionMode.EnterMode();
        }

        /// <summary>
        /// Paired with EnterMode so the inner selection mode is always left in the same state it
        /// was entered.
        /// </summary>
        public override void ExitMode()
        {
            mSelectionMode.ExitMode();
        }
    }


    /// <summary>
    /// Encapsulate schematic control wire widget
    /// </summary>
    public abstract class ASVWire
    {
        /// <summary>
        /// Start node
        /// </summary>
        private ASVNode mSource;

        /// <summary>
        /// End node
        /// </summary>
        private ASVNode mTarget;

        /// <summary>
        /// Start point
        /// </summary>
        private Point mStartPos;

        /// <summary>
        /// End point
        /// </summary>
        private Point mEndPos;

        /// <summary>
        /// Flags selection status.
        /// </summary>
        private bool mSelected;

        /// <summary>
        /// Provides a name to debug or specify order.
        /// </summary>
        private string mName;

       
        #region Constructors

        /// <summary>
        /// Create this widget with start and end nodes.
        /// </summary>
        /// <param name="source">Source end of the widget</param>
        /// <param name="target">Target end of the wdidget</param>
        /// <param name="name">Name of the widget</param>
        public ASVWire(ASVNode source, ASVNode target, string name)
        {
            // Both ends are stored as given; null is not checked here.
            mSource = source;
            mTarget = target;
            // A wire always starts unselected. Start and End stay at (0,0) until set from outside.
            mSelected = false;

            mName = name;
        }

        #endregion
        
        #region ASVWire Properties

        /// <summary>
        /// Source node get accessor
        /// </summary>
        public ASVNode Source
        {
            get { return mSource; }
        }

        /// <summary>
        /// Target node get accessor
        /// </summary>
        public ASVNode Target
        {
            get { return mTarget; }
        }

        /// <summary>
        /// Selected status set/get accessor
        /// </summary>
        public bool Selected
        {
            get
            {
                return mSelected;
            }
            set
            {
                mSelected = value;
            }
        }

        /// <summary>
        /// Name get accessor
        /// </summary>
        public string Name
        {
            get
            {
                return mName;
            }
        }


        /// <summary>
        /// Get/set accessor for start position
        /// </summary>
        public Point Start
        {
            get
            {
                return mStartPos;
            }
            set
            {
                mStartPos = value;
            }
        }

        /// <summary>
        /// Get/set accessor for end position
        /// </summary>
        public Point End
        {
            get
            {
                return mEndPos;
            }
            set
            {
                mEndPos = value;
            }
        }

        /// <summary>
        /// Derived class needs to supply a rectangle to bound this wire controller.
        /// </summary>
        public abstract Rectangle BoundingBox
        {
            get;
        }

        #endregion

        #region ASVWire methods

        /// <summary>
        /// Draw method override required of derived classes to display the wire
        /// </summary>
        /// <param name="g">A graphics context used to render this wire</param>
        /// <param name="col">Source and target node combined Color</param>
        public abstract void Draw(Graphics g, Color col);


        /// <summary>
        /// Hit test implementation override. Subclasses needs to support this function.
        /// </summary>
        /// <param name="pt">Picking point in schematic control coordinate</param>
        /// <returns>True if the point hits this wire</returns>
        public abstract bool HitTest(Point pt);

        #endregion
    }

}

/*
 * Base for nodes drawn in a SchematicControl, holding state bits, a position, a parent/child tree
 * and the wires entering and leaving the node. Subclasses supply size, bounds and drawing. Once
 * Initialize sets a host, position changes go to the host as offsets. SetPosition is the step that
 * stores the point, repaints and drags wire endpoints along. Wire and child lists are created on
 * first add.
 */
using System.Drawing;
using System.Collections;


namespace LANDEFEN.UI.CustomControls.SchematicControl {
    public abstract class ASVNode {
        public abstract Rectangle BoundingBox { get; }

        public abstract int Width { get; }
        public abstract int Height { get; }
        public SVNodeFlags Flags {
            get { return mFlags; }
        }
        public void SetFlag(SVNodeFlags flag) {
            mFlags = mFlags | flag;
        }
        public void ClearFlag(SVNodeFlags flag) {
            mFlags = mFlags & ~flag;
        }
        /// <summary>
        /// True if any bit of flag is set, so a combined mask does not require all of them.
        /// </summary>
        public bool TestFlag(SVNodeFlags flag) {
            return ((mFlags & flag) != 0);
        }

        public bool Frozen {
            get { return TestFlag (SVNodeFlags.Frozen); }
            set {
                if (value){
                    SetFlag (SVNodeFlags.Frozen);
                } else {
                    ClearFlag (SVNodeFlags.Frozen);
                }
            }
        }
        /// <summary>
        /// Hidden and Selected change only through SetFlag and ClearFlag.
        /// </summary>
        public bool Hidden {
            get { return TestFlag (SVNodeFlags.Hidden); }
        }
        public bool Selected {
            get { return TestFlag (SVNodeFlags.Selected); }
        }

        public virtual bool Capture {
            get { return false; }
        }

        /// <summary>
        /// Accepts every point unless overridden.
        /// </summary>
        public virtual bool HitTest(Point pt) {
            return true;
        }

        public Point Position {
            get { return mPosition; }
            // With a host the value is not stored here; the host gets the offset, so moving from
            // (10,10) to (15,8) passes (5,-2). Without a host, wire endpoints are not updated.
            set {
                if (SchematicControl != null) {
                    SchematicControl.MoveNode(this, new Point(value.X - mPosition.X, value.Y - mPosition.Y));
                } else {
                    mPosition = value;
                }
            }
        }
        internal void SetPosition(Point point) {
            if (this.SchematicControl != null) {
                // Invalidating before and after repaints the vacated area as well as the new one.
                SchematicControl.InvalidateNode(this, true);
            }
            mPosition = point;
            
            if (mInputWires != null) {
                foreach (ASVWire wire in mInputWires) {
                    // Example: with Height 20 at (100,50), input wires start at (100,56) and
                    // output wires end at (100,44).
                    Point pt = new Point (Position.X, Position.Y + Height / 2 - 4);
                    wire.Start = pt;
                }
            }
            if (mOutputWires != null) {
                foreach (ASVWire wire in mOutputWires) {
                    Point pt = new Point (Position.X, Position.Y - Height / 2 + 4);
                    wire.End = pt;
                }
            }
            if (SchematicControl != null) {
                SchematicControl.InvalidateNode(this, true);
            }
        }
        public SchematicControl SchematicControl { get { return mSchematicControl; } }
        public void Initialize(SchematicControl host) {
            mSchematicControl = host;
        }


        /// <summary>
        /// Detaching first keeps the node in at most one child list; null only detaches, and
        /// relinking to the same parent moves the node to the end.
        /// </summary>
        public void LinkToParent(ASVNode parent) {
            if (mParent != null) {
                //Removing from an old parent
                mParent.RemoveChild(this);
            }
            mParent = parent;
            if (mParent != null) {
                //Attaching to a new parent
                mParent.AttachChild(this);
            }
        }


        #region Child Accsess
        public int NumberOfChildren {
            get { if (mChildren == null) { return 0; } else { return mChildren.Count; } }
        }

        public IEnumerable Children {
            // Returns an empty list rather than null, unlike InputWires and OutputWires.
            get { if (mChildren == null) { mChildren = new ArrayList(0); } return mChildren; }
        }

        private void AttachChild(ASVNode child) {
            if (mChildren == null) {
                mChildren = new ArrayList();
            }
            mChildren.Add(child);
        }

        private void RemoveChild(ASVNode child) {
            mChildren.Remove(child);
            // Dropping the emptied list keeps NumberOfChildren at 0 and lets AttachChild recreate
            // it.
            if (mChildren.Count == 0) {
                mChildren = null;
            }
        }
        #endregion

        #region WireAccsess
        public IEnumerable InputWires {
            get {
                if (mInputWires != null) {
                    return mInputWires;
                }
                return null;
            }
        }
        public IEnumerable OutputWires {
            get {
                if (mOutputWires != null){
                    return mOutputWires;
                }
                return null;
            }
        }
        internal void AddInputWire(ASVWire wire) {
            if (mInputWires == null) {
                mInputWires = new ArrayList();
            }
            mInputWires.Add(wire);
            // The wire is placed at once from the current Position, with the same offset
            // SetPosition uses.
            Point pt = new Point (Position.X, Position.Y + Height / 2 - 4);
            wire.Start = pt;
        }
        internal void RemoveInputWire(ASVWire wire) {
            // Expects a prior AddInputWire, since the list is only created there.
            mInputWires.Remove(wire);
        }
        internal void AddOutputWire(ASVWire wire) {
            if (mOutputWires == null) {
                mOutputWires = new ArrayList();
            }
            mOutputWires.Add(wire);
            Point pt = new Point (Position.X, Position.Y - Height / 2 + 4);
            wire.End = pt;
        }
        internal void RemoveOutputWire(ASVWire wire) {
            mOutputWires.Remove(wire);
        }
        #endregion

        public abstract void Draw(Graphics g);
        public object Tag {
            get { return mTag; }
            set {
                object oldTag = mTag;
                mTag = value;
                // The host is told only when a previous tag existed; the first assignment from
                // null is not reported.
                if (oldTag != null && SchematicControl != null) {
                    SchematicControl.TagChanged (this, oldTag);
                }
            }
        }
        private SVNodeFlags mFlags;
        private object mTag;
        internal int DrawOrder { get { return mDrawOrder; } set { mDrawOrder = value; } }
        int mDrawOrder = 0;
        Point mPosition;
        SchematicControl mSchematicControl;
        ArrayList mInputWires;
        ArrayList mOutputWires;
        ASVNode mParent;
        ArrayList mChildren;
    }




}

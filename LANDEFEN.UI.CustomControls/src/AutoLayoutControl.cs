/*
 * Holds the layout data for one control in an AutoLayoutPanel: anchor and visibility flags, a
 * location hint, a size hint and four margins. AutoLayoutControlContainer is a Panel that wraps
 * any single control so it can join the same layout through IAutoLayoutControl. The container
 * passes every IAutoLayoutControl member to an AutoLayoutControl built over itself, and keeps its
 * one child sized to its client area. Setting ShowControl hides or shows the control, asks a
 * direct AutoLayoutPanel parent to lay out again and notifies every AutoLayoutPanel ancestor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LANDEFEN.UI.CustomControls {
    public class AutoLayoutControl {
        private Control mControl;
        /// <summary>
        /// Bit set of AutoLayoutControlFlags. TestFlag returns true when any bit of the value
        /// passed is set, so a combined mask passes as soon as one of its flags is on.
        /// </summary>
        private AutoLayoutControlFlags mFlags;
        /// <summary>
        /// The first constructor starts this at (-1, -1) and the size hint at 0 by 0.
        /// </summary>
        private Point mLocation;
        private Size mSize;

        private int   mMarginLeft;
        private int   mMarginTop;
        private int   mMarginRight;
        private int   mMarginBottom;

        /// <summary>
        /// With container true the four margins keep their default of 0, so the wrapper adds no
        /// spacing of its own. Otherwise they take the UIInfo defaults.
        /// </summary>
        public AutoLayoutControl(Control control, AutoLayoutControlFlags flags, bool container) {
            mControl = control;
            mFlags = flags;
            mLocation = new Point(-1, -1);
            mSize = new Size(0, 0);
            if (!container) {
                    mMarginTop = UIInfo.MarginTop;
                    mMarginBottom = UIInfo.MarginBottom;
                    mMarginRight = UIInfo.MarginRight;
                    mMarginLeft = UIInfo.MarginLeft;
            }
        }

        /// <summary>
        /// Copies state from an existing IAutoLayoutControl. mFlags starts at 0 here, so only the
        /// five flags tested below carry over: the four anchors and DontShow. Any other bit set on
        /// the source is dropped.
        /// </summary>
        public AutoLayoutControl(IAutoLayoutControl cont) {
            mControl = (Control)cont;
            if (cont.TestFlag(AutoLayoutControlFlags.AnchorLeft))
                SetFlag(AutoLayoutControlFlags.AnchorLeft);
            if (cont.TestFlag(AutoLayoutControlFlags.AnchorRight))
                SetFlag(AutoLayoutControlFlags.AnchorRight);
            if (cont.TestFlag(AutoLayoutControlFlags.AnchorTop))
                SetFlag(AutoLayoutControlFlags.AnchorTop);
            if (cont.TestFlag(AutoLayoutControlFlags.AnchorBottom))
                SetFlag(AutoLayoutControlFlags.AnchorBottom);
            if (cont.TestFlag(AutoLayoutControlFlags.DontShow))
                SetFlag(AutoLayoutControlFlags.DontShow);
            mLocation = cont.LocationHint;
            mSize = cont.SizeHint;
            mMarginTop = cont.MarginTop;
            mMarginBottom = cont.MarginBottom;
            mMarginRight = cont.MarginRight;
            mMarginLeft = cont.MarginLeft;
        }

        public bool ShowControl {
            // Reading returns the flag only, not Control.Visible. A control that is hidden only
            // because an ancestor is hidden still reads as shown.
            get { return !TestFlag(AutoLayoutControlFlags.DontShow); }
            set {
                if (value) {
                    ClearFlag(AutoLayoutControlFlags.DontShow);
                } else {
                    SetFlag(AutoLayoutControlFlags.DontShow);
                }
                mControl.Visible = value;
                // Only a direct AutoLayoutPanel parent is asked to lay out again; further
                // ancestors are only notified by the loop below.
                if (mControl.Parent is AutoLayoutPanel) {
                    mControl.Parent.PerformLayout();
                }

                // Walks every ancestor up to the top, not just the first panel. For example, a
                // control in a row panel inside a column panel notifies both panels.
                for (Control c = mControl.Parent; c != null; c = c.Parent) {
                    if (c is AutoLayoutPanel) {
                        (c as AutoLayoutPanel).TriggerShowControlChanged();
                    }
                }
            }
        }

        [Localizable(true)]
        public Point LocationHint {
            get { return mLocation; }
            set { mLocation = value; }
        }

        [Localizable(true)]
        public int LocationHintX {
            get { return mLocation.X; }
            // Assigning to mLocation.X works because mLocation is a field. The same assignment
            // through the Point-returning LocationHint property would not compile, since it would
            // change a copy.
            set { mLocation.X = value; }            
        }

        [Localizable(true)]
        public int LocationHintY {
            get { return mLocation.Y; }
            set { mLocation.Y = value; }
        }

        [Localizable(true)]
        public Size SizeHint {
            get { return mSize; }
            set { mSize = value; }
        }

        [Localizable(true)]
        public int SizeHintWidth {
            get { return mSize.Width; }
            set { mSize.Width = value; }
        }

        [Localizable(true)]
        public int SizeHintHeight {
            get { return mSize.Height; }
            set { mSize.Height = value; }
        }

        /// <summary>
        /// SetFlag and ClearFlag change only the bits passed. For example, with
        /// AnchorLeft|AnchorTop set, ClearFlag(AnchorTop) leaves AnchorLeft on.
        /// </summary>
        public void SetFlag(AutoLayoutControlFlags flag) {
            mFlags |= flag;
        }

        public void ClearFlag(AutoLayoutControlFlags flag) {
            mFlags &= ~flag;
        }

        public bool TestFlag(AutoLayoutControlFlags flag) {
            return ((mFlags & flag) != 0);
        }

        public Control Control {
            get { return mControl; }
            set { mControl = value; }
        }

        #region IAutoLayoutControl 成员

        [Localizable(true)]
        public int MarginLeft {
            get { return mMarginLeft; }
            set { mMarginLeft = value; }
        }

        [Localizable(true)]
        public int MarginRight {
            get { return mMarginRight; }
            set { mMarginRight = value; }
        }

        [Localizable(true)]
        public int MarginTop {
            get { return mMarginTop; }
            set { mMarginTop = value; }
        }

        [Localizable(true)]
        public int MarginBottom {
            get { return mMarginBottom; }
            set { mMarginBottom = value; }
        }

        #endregion
    }

    /// <summary>
    /// The constructor adds the wrapped control as child 0. The Control property and OnResize both
    /// rely on it staying first.
    /// </summary>
    public class AutoLayoutControlContainer : Panel, IAutoLayoutControl {
        private AutoLayoutControl mAutoLayoutControl;

        public AutoLayoutControlContainer(Control cont) {
            Controls.Add(cont);
            // Passing true leaves the container's own margins at 0. The AutoLayoutControl is built
            // over the container itself, so ShowControl hides the container together with the
            // wrapped child.
            mAutoLayoutControl = new AutoLayoutControl(this, 0, true);
        }

        public Control Control{
            get { return Controls[0]; }
        }

        /// <summary>
        /// Stretches the wrapped child to fill the client area after every resize. For example, a
        /// container with a 200 by 30 client area gives the child a 200 by 30 client area.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            if (Controls.Count > 0 && Controls[0] != null) {
                Controls[0].ClientSize = ClientSize;
            }
        }

        #region IAutoLayoutControl 成员

        /// <summary>
        /// Every member in this region forwards to mAutoLayoutControl, which holds all of the
        /// container's layout state.
        /// </summary>
        public bool ShowControl {
            get { return mAutoLayoutControl.ShowControl; }
            set { mAutoLayoutControl.ShowControl = value; }
        }

        [Localizable(true)]
        public Point LocationHint {
            get { return mAutoLayoutControl.LocationHint; }
            set { mAutoLayoutControl.LocationHint = value; }
        }

        [Localizable(true)]
        public int LocationHintX {
            get { return mAutoLayoutControl.LocationHintX; }
            set { mAutoLayoutControl.LocationHintX = value; }
        }

        [Localizable(true)]
        public int LocationHintY {
            get { return mAutoLayoutControl.LocationHintY; }
            set { mAutoLayoutControl.LocationHintY = value; }
        }

        [Localizable(true)]
        public Size SizeHint {
            get { return mAutoLayoutControl.SizeHint; }
            set { mAutoLayoutControl.SizeHint = value; }
        }

        [Localizable(true)]
        public int SizeHintWidth {
            get { return mAutoLayoutControl.SizeHintWidth; }
            set { mAutoLayoutControl.SizeHintWidth = value; }
        }

        [Localizable(true)]
        public int SizeHintHeight {
            get { return mAutoLayoutControl.SizeHintHeight; }
            set { mAutoLayoutControl.SizeHintHeight = value; }
        }

        public void SetFlag(AutoLayoutControlFlags flag) {
            mAutoLayoutControl.SetFlag(flag);
        }

        public void ClearFlag(AutoLayoutControlFlags flag) {
            mAutoLayoutControl.ClearFlag(flag);
        }

        public bool TestFlag(AutoLayoutControlFlags flag) {
            return mAutoLayoutControl.TestFlag(flag);
        }

        [Localizable(true)]
        public int MarginLeft {
            get { return mAutoLayoutControl.MarginLeft; }
            set { mAutoLayoutControl.MarginLeft = value; }
        }

        [Localizable(true)]
        public int MarginRight {
            get { return mAutoLayoutControl.MarginRight; }
            set { mAutoLayoutControl.MarginRight = value; }
        }

        [Localizable(true)]
        public int MarginTop {
            get { return mAutoLayoutControl.MarginTop; }
            set { mAutoLayoutControl.MarginTop = value; }
        }

        [Localizable(true)]
        public int MarginBottom {
            get { return mAutoLayoutControl.MarginBottom; }
            set { mAutoLayoutControl.MarginBottom = value; }
        }

        #endregion
    }
}

/*
 * Makes a Label take part in auto layout and act, for mouse input, as part of an AutoLayoutPanel
 * that hosts it. Painting uses the shared text rendering hint from V12Control. When the parent is
 * an AutoLayoutPanel, each mouse override first runs the base handler and then re-raises the event
 * on the panel. Down, up and move positions are rebased from label coordinates to the panel's
 * client coordinates; enter and leave pass their arguments unchanged. All layout hints, margins
 * and flags live in an AutoLayoutControl helper created in the constructor, and the interface
 * members only read or write through it.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Label that takes part in auto layout and forwards its mouse events to a parent
    /// AutoLayoutPanel, so panel handling works over the label too.
    /// </summary>
    public class V12Label : Label, IAutoLayoutControl
    {
        /// <summary>
        /// Assigned once in the constructor and not replaced afterwards, so every
        /// IAutoLayoutControl member below can use it without a null check.
        /// </summary>
        private AutoLayoutControl mAutoLayoutControl;

        public V12Label()
        {
            // All layout hints, margins and flags below are delegated to this helper.
            mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, false);
        }

        protected override void OnPaint(PaintEventArgs pea)
        {
            // The shared hint is applied before base painting so all custom controls render text
            // alike.
            pea.Graphics.TextRenderingHint = V12Control.TextRenderingHint;
            base.OnPaint(pea);
        }

        protected override void OnMouseDown(MouseEventArgs mea)
        {
            // The base call comes first, so the label's own MouseDown subscribers are raised
            // before the panel receives the forwarded event.
            base.OnMouseDown(mea);
            AutoLayoutPanel panel = this.Parent as AutoLayoutPanel;
            // Outside an AutoLayoutPanel the label behaves as a plain label.
            if (panel == null) return;

            // Coordinates are converted through screen space, since the panel expects positions in
            // its own client area.
            System.Drawing.Point p = this.PointToScreen(
                new System.Drawing.Point(mea.X, mea.Y));
            // For a label with no border at (10, 20) inside the panel, a press at (5, 5) on the
            // label arrives at the panel as (15, 25).
            System.Drawing.Point p2 = this.Parent.PointToClient(p);

            // Button, click count and wheel delta are copied unchanged; only the position is
            // rebased.
            MouseEventArgs reparentedMAE = new MouseEventArgs(
                mea.Button, mea.Clicks, p2.X, p2.Y, mea.Delta);
            panel.ForwardMouseDown(reparentedMAE);
        }

        /// <summary>
        /// Same translation as OnMouseDown, ending in the panel's up handler, so a press and
        /// release over the label both reach the panel in panel coordinates.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mea)
        {
            base.OnMouseUp(mea);
            AutoLayoutPanel panel = this.Parent as AutoLayoutPanel;
            if (panel == null) return;

            System.Drawing.Point p = this.PointToScreen(
                new System.Drawing.Point(mea.X, mea.Y));
            System.Drawing.Point p2 = this.Parent.PointToClient(p);

            MouseEventArgs reparentedMAE = new MouseEventArgs(
                mea.Button, mea.Clicks, p2.X, p2.Y, mea.Delta);
            panel.ForwardMouseUp(reparentedMAE);
        }

        /// <summary>
        /// Raised for each move over the label, so the panel keeps receiving positions in its own
        /// space while the pointer crosses the label.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);
            AutoLayoutPanel panel = this.Parent as AutoLayoutPanel;
            if (panel == null) return;

            System.Drawing.Point p = this.PointToScreen(
                new System.Drawing.Point(mea.X, mea.Y));
            System.Drawing.Point p2 = this.Parent.PointToClient(p);

            MouseEventArgs reparentedMAE = new MouseEventArgs(
                mea.Button, mea.Clicks, p2.X, p2.Y, mea.Delta);
            panel.ForwardMouseMove(reparentedMAE);
        }

        /// <summary>
        /// Enter and leave carry no position, so the same arguments are passed on without
        /// translation.
        /// </summary>
        protected override void OnMouseEnter(EventArgs ea)
        {
            base.OnMouseEnter(ea);
            AutoLayoutPanel panel = this.Parent as AutoLayoutPanel;
            if (panel == null) return;

            panel.ForwardMouseEnter(ea);
        }

        protected override void OnMouseLeave(EventArgs ea)
        {
            base.OnMouseLeave(ea);
            AutoLayoutPanel panel = this.Parent as AutoLayoutPanel;
            if (panel == null) return;

            panel.ForwardMouseLeave(ea);
        }

        #region IAutoLayoutControl Memebers

        /// <summary>
        /// Every member in this region is a pass-through; the values are stored in
        /// mAutoLayoutControl, not in the label itself.
        /// </summary>
        public bool ShowControl
        {
            get { return mAutoLayoutControl.ShowControl; }
            set { mAutoLayoutControl.ShowControl = value; }
        }

        public System.Drawing.Point LocationHint
        {
            get { return mAutoLayoutControl.LocationHint; }
            set { mAutoLayoutControl.LocationHint = value; }
        }

        public int LocationHintX
        {
            get { return mAutoLayoutControl.LocationHintX; }
            set { mAutoLayoutControl.LocationHintX = value; }
        }

        public int LocationHintY
        {
            get { return mAutoLayoutControl.LocationHintY; }
            set { mAutoLayoutControl.LocationHintY = value; }
        }

        public System.Drawing.Size SizeHint
        {
            get { return mAutoLayoutControl.SizeHint; }
            set { mAutoLayoutControl.SizeHint = value; }
        }

        public int SizeHintWidth
        {
            get { return mAutoLayoutControl.SizeHintWidth; }
            set { mAutoLayoutControl.SizeHintWidth = value; }
        }

        public int SizeHintHeight
        {
            get { return mAutoLayoutControl.SizeHintHeight; }
            set { mAutoLayoutControl.SizeHintHeight = value; }
        }

        /// <summary>
        /// Flags start from AutoLayoutControlFlags.None, as given to the helper in the constructor;
        /// set, clear and test act only on the helper's flag state.
        /// </summary>
        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }

        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        /// <summary>
        /// These margins are held by the helper, separately from the Margin property inherited from
        /// Control; nothing here copies values between the two.
        /// </summary>
        public int MarginLeft
        {
            get { return mAutoLayoutControl.MarginLeft; }
            set { mAutoLayoutControl.MarginLeft = value; }
        }

        public int MarginRight
        {
            get { return mAutoLayoutControl.MarginRight; }
            set { mAutoLayoutControl.MarginRight = value; }
        }

        public int MarginTop
        {
            get { return mAutoLayoutControl.MarginTop; }
            set { mAutoLayoutControl.MarginTop = value; }
        }

        public int MarginBottom
        {
            get { return mAutoLayoutControl.MarginBottom; }
            set { mAutoLayoutControl.MarginBottom = value; }
        }

        #endregion
    }
}

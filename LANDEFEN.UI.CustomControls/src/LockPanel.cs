/*
 * Implements a clickable lock toggle for WinForms. It also defines an immutable event-argument
 * type that carries a width change and its reason. LockPanel keeps a locked flag, which a mouse
 * release flips unless ReadOnly is set. Each change repaints the panel at once and then raises
 * LockedChanged. OnPaint first draws light-gray guide lines through the virtual DrawLine, then
 * draws the lock or unlock image centred, greyed through a shared colour matrix when the panel is
 * disabled. HorizontalLockPanel only replaces the guide lines. All auto-layout members are passed
 * through to one helper object created in the constructor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Holds a reason and a width, both fixed at construction and exposed read-only.
    /// </summary>
    public class WidthChangeEventArgs : EventArgs
    {
        public WidthChangeEventArgs(WidthChangeReason changeReason, int changedWidth)
        {
            this.mChangeReason = changeReason;
            this.mChangedWidth = changedWidth;
        }           

        public WidthChangeReason ChangeReason
        {
            get { return this.mChangeReason; }
        }

        public int ChangedWidth
        {
            get { return this.mChangedWidth; }
        }

        private int mChangedWidth;
        private WidthChangeReason mChangeReason;
    }

    public class LockPanel : Panel, IAutoLayoutControl
    {
        /// <summary>
        /// Handlers are kept in the control's Events list under the static msLockedChanged key
        /// rather than in a field of their own.
        /// </summary>
        public event EventHandler LockedChanged
        {
            add { this.Events.AddHandler(msLockedChanged, value); }
            remove { this.Events.RemoveHandler(msLockedChanged, value); }
        }

        /// <summary>
        /// Invalidate followed by Update forces the new image to paint before any handler runs, so
        /// handlers see the control already redrawn.
        /// </summary>
        protected virtual void OnLockedChanged(EventArgs args)
        {
            this.Invalidate();
            this.Update();
            EventHandler handler = (EventHandler)this.Events[msLockedChanged];
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// A single key object shared by every instance, so AddHandler, RemoveHandler and the
        /// lookup in OnLockedChanged all find the same entry.
        /// </summary>
        private static object msLockedChanged = new object();
        static ImageAttributes msDisabledImageAttributes;

        public bool Locked
        {
            get { return this.mLocked; }
            set
            {
                // Assigning the current value does nothing, so LockedChanged fires only on a real
                // change.
                if (this.mLocked != value)
                {
                    this.mLocked = value;
                    this.OnLockedChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Built on first use and then shared by all panels for disabled drawing.
        /// </summary>
        private static ImageAttributes DisabledImageAttrbiutes
        {
            get
            {
                if (msDisabledImageAttributes == null)
                {
                    // With this matrix each output red, green and blue becomes .2125R + .2577G +
                    // .0361B + 0.38, and alpha is unchanged. The image turns grey and lighter;
                    // white (1,1,1), for example, maps to .8863 in each channel.
                    ColorMatrix original = new ColorMatrix(new float[][] 
                    {
                        new float[] {.2125f, .2125f, .2125f, 0f, 0f},
                        new float[] {.2577f, .2577f, .2577f, 0f, 0f},
                        new float[] {.0361f, .0361f, .0361f, 0f, 0f},
                        new float[] {0f, 0f, 0f, 1f, 0f},
                        new float[] {0.38f, 0.38f, 0.38f, 0.0f, 1f},
                    });
                    msDisabledImageAttributes = new System.Drawing.Imaging.ImageAttributes();
                    msDisabledImageAttributes.ClearColorKey();
                    msDisabledImageAttributes.SetColorMatrix(original);
                }
                return msDisabledImageAttributes;
            }
        }

        /// <summary>
        /// Only blocks the mouse toggle in OnMouseUp; code can still set Locked freely.
        /// </summary>
        public bool ReadOnly
        {
            get { return this.mReadOnly; }
            set { this.mReadOnly = value; }
        }

        public LockPanel()
        {
            this.DoubleBuffered = true;
            this.mLockedImage = LANDEFEN.UI.CustomControls.Properties.Resources.Locked;
            this.mUnlockedImage = LANDEFEN.UI.CustomControls.Properties.Resources.Unlocked;
            this.mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, false);
            this.mLocked = false;
            this.mReadOnly = false;
        }

        /// <summary>
        /// Draws a bracket on the left half that stops short of the image. For a 40x60 panel and a
        /// 16x16 image, the lines run (2,4)-(20,4), (20,4)-(20,20), (20,40)-(20,56) and
        /// (20,56)-(2,56). The image spans y 22 to 38, so a 2-pixel gap remains above and below it.
        /// </summary>
        protected virtual void DrawLine(PaintEventArgs e)
        {
            if (!this.DesignMode)
            {
                Point beginPoint = new Point(2, 4);
                Point endPoint = new Point(this.Width / 2, 4);
                e.Graphics.DrawLine(Pens.LightGray, beginPoint, endPoint);

                beginPoint.X = endPoint.X;
                // (Height - imageHeight - 2) / 2 - 1 places the end of the upper segment 2 pixels
                // above the centred image's top edge.
                beginPoint.Y = (this.Height - this.mLockedImage.Height - 2) / 2 - 1;
                e.Graphics.DrawLine(Pens.LightGray, endPoint, beginPoint);

                // Skips over the image plus 4 pixels, leaving the same 2-pixel gap below the
                // image's bottom edge.
                beginPoint.Y += (this.mLockedImage.Height + 4);
                endPoint.Y = this.Height - 4;
                e.Graphics.DrawLine(Pens.LightGray, beginPoint, endPoint);

                beginPoint.X = 2;
                beginPoint.Y = endPoint.Y;
                e.Graphics.DrawLine(Pens.LightGray, endPoint, beginPoint);
            }
        }

        /// <summary>
        /// Base painting runs first, so the background lies under both the lines and the image.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.DrawLine(e);

            if (!this.DesignMode && this.mLockedImage != null)
            {
                if (this.Enabled)
                {
                    e.Graphics.DrawImage(this.mLocked ? this.mLockedImage : this.mUnlockedImage, this.ImageBound);
                }
                else
                {
                    // Draws the locked or unlocked image through the greyscale attributes, using
                    // the whole locked image's size as the source rectangle.
                    e.Graphics.DrawImage(this.mLocked ? this.mLockedImage : this.mUnlockedImage, this.ImageBound, 0, 0, this.mLockedImage.Width, this.mLockedImage.Height, GraphicsUnit.Pixel, DisabledImageAttrbiutes);
                }
            }
        }

        /// <summary>
        /// Centres the locked image's size in the panel with integer division. A 41-pixel width and
        /// a 16-pixel image give x = 12.
        /// </summary>
        protected Rectangle ImageBound
        {
            get
            {
                return new Rectangle((this.Width - mLockedImage.Width) / 2, (this.Height - this.mLockedImage.Height) / 2, this.mLockedImage.Width, this.mLockedImage.Height);                    
            }
        }

        /// <summary>
        /// Any mouse button toggles the state, because the button is not checked.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!mReadOnly)
            {
                this.Locked = !this.Locked;
            }
        }

        #region IAutoLayoutControl 成员

        /// <summary>
        /// This and the members below pass straight through to mAutoLayoutControl, so the layout
        /// state lives there and not in the panel.
        /// </summary>
        public bool ShowControl
        {
            get { return this.mAutoLayoutControl.ShowControl; }
            set { this.mAutoLayoutControl.ShowControl = value; }
        }

        [Browsable(false)]
        public Point LocationHint
        {
            get { return this.mAutoLayoutControl.LocationHint; }
            set { this.mAutoLayoutControl.LocationHint = value; }
        }

        [Browsable(false)]
        public int LocationHintX
        {
            get { return this.mAutoLayoutControl.LocationHintX; }
            set { this.mAutoLayoutControl.LocationHintX = value; }
        }

        [Browsable(false)]
        public int LocationHintY
        {
            get { return this.mAutoLayoutControl.LocationHintY; }
            set { this.mAutoLayoutControl.LocationHintY = value; }
        }

        [Browsable(false)]
        public Size SizeHint
        {
            get { return this.mAutoLayoutControl.SizeHint; }
            set { this.mAutoLayoutControl.SizeHint = value; }
        }

        [Browsable(false)]
        public int SizeHintWidth
        {
            get { return this.mAutoLayoutControl.SizeHintWidth; }
            set { this.mAutoLayoutControl.SizeHintWidth = value; }
        }

        [Browsable(false)]
        public int SizeHintHeight
        {
            get { return this.mAutoLayoutControl.SizeHintHeight; }
            set { this.mAutoLayoutControl.SizeHintHeight = value; }
        }

        public void SetFlag(AutoLayoutControlFlags flag)
        {
            this.mAutoLayoutControl.SetFlag(flag);
        }

        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            this.mAutoLayoutControl.ClearFlag(flag);
        }

        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return this.mAutoLayoutControl.TestFlag(flag);
        }

        [Browsable(false)]
        public int MarginLeft
        {
            get { return this.mAutoLayoutControl.MarginLeft; }
            set { this.mAutoLayoutControl.MarginLeft = value; }
        }

        [Browsable(false)]
        public int MarginRight
        {
            get { return this.mAutoLayoutControl.MarginRight; }
            set { this.mAutoLayoutControl.MarginRight = value; }
        }

        [Browsable(false)]
        public int MarginTop
        {
            get { return this.mAutoLayoutControl.MarginTop; }
            set { this.mAutoLayoutControl.MarginTop = value; }
        }

        [Browsable(false)]
        public int MarginBottom
        {
            get { return this.mAutoLayoutControl.MarginBottom; }
            set { this.mAutoLayoutControl.MarginBottom = value; }
        }

        #endregion
        private bool mLocked;
        private bool mReadOnly;

        private AutoLayoutControl mAutoLayoutControl;

        protected Image LockedImage
        {
            get { return this.mLockedImage; }
        }

        protected Image UnlockedImage
        {
            get { return this.mUnlockedImage; }
        }

        private Image mLockedImage;
        private Image mUnlockedImage;
    }

    public class HorizontalLockPanel : LockPanel
    {
        /// <summary>
        /// Draws a cross through the centre with a gap around the image. For a 60x40 panel and a
        /// 16x16 image, the vertical pieces run (30,10)-(30,0) and (30,30)-(30,39). The horizontal
        /// pieces run (21,20)-(0,20) and (59,20)-(39,20), while the image covers x 22 to 38 and y
        /// 12 to 28.
        /// </summary>
        protected override void DrawLine(PaintEventArgs e)
        {
            if (!this.DesignMode)
            {
                Point endPoint = new Point(this.Width / 2, 0);
                Point beginPoint = new Point(endPoint.X, (this.Height - this.LockedImage.Height - 2) / 2 - 1);
                e.Graphics.DrawLine(Pens.LightGray, beginPoint, endPoint);

                // Mirrors the top segment's gap offset from the bottom edge, so both gaps come out
                // the same size.
                endPoint.Y = this.Height - ((this.Height - this.LockedImage.Height - 2) / 2 - 1);
                beginPoint.Y = this.Height - 1;
                e.Graphics.DrawLine(Pens.LightGray, endPoint, beginPoint);

                endPoint = new Point(0, this.Height / 2);
                beginPoint = new Point((this.Width - this.LockedImage.Width) / 2 - 1, endPoint.Y);
                e.Graphics.DrawLine(Pens.LightGray, beginPoint, endPoint);

                endPoint.X = this.Width - 1;
                // Mirrors the left segment's gap offset from the right edge.
                beginPoint.X = this.Width - ((this.Width - this.LockedImage.Width) / 2 - 1);
                e.Graphics.DrawLine(Pens.LightGray, endPoint, beginPoint);
            }
        }
    }
}

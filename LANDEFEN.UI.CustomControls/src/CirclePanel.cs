/*
 * Draws the angle dial of an AngleSlider: a gradient-filled circle, a center dot and a line from
 * the center to the tick, and turns left-button drags inside the circle into angle changes on the
 * slider. A press inside the radius starts a drag on the slider, moves the tick and pushes the
 * value to the text box through AngleMap.OnUpdateUIEvent. Each move that leaves the drag box
 * measures the screen angle with Atan2. The turn direction comes from the previous and current
 * pointer vectors, and AngleMap maps the angle relative to the last mapped value before it is set
 * on AngleValue. Release or LostCircleFocus sets the final angle and ends the drag. The panel owns
 * its pens and brushes and disposes them in Dispose.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.CustomControls
{
    internal class CirclePanel : Panel
    {
        #region --- Fields ---

        /// <summary>
        /// Radius of the center dot; also the inset between the circle and the panel edge.
        /// </summary>
        private const int kCenterPointRadius = 2;
        private const float kPenWidth = 1.6f;
        private const int kBoundaryInterval = 2;
        private const int kCirclePanelWidth = 30;
        private const int kCirclePanelHeight = 30;
        /// <summary>
        /// Degrees per radian (180/π).
        /// </summary>
        private const double kAngleRadian = 57.29577951308232;
        /// <summary>
        /// Radians per degree (π/180).
        /// </summary>
        private const double kRadianAngle = 0.017453292519943295;
        // Parent control
        private AngleSlider mAngleSlider;
        // DragBox
        private Rectangle mDragBox;

        /// <summary>
        /// Raw screen angle of the last mouse point, in (-180, 180] with 0 to the right and
        /// counterclockwise positive.
        /// </summary>
        private float mInnerAngleValue;
        private float mOuterAngleValue;
        /// <summary>
        /// Angle that the next mapping is made relative to: AngleValue at mouse down, then the last
        /// mapped value after each mouse event.
        /// </summary>
        private float mMouseDownAngle;

        private AngleSlider.AngleRotationDirection mDirection;
        /// <summary>
        /// Pointer position from the previous mouse event, used to tell the turn direction.
        /// </summary>
        private Point mPreviousPoint;

        private Point mCircleCenterPoint;
        private int mRadius;
        private Point mPointOnCircle;

        // GDI+ resources
        private Pen mCirclePen;
        private Brush mCenterPointBrush;
        private Pen mLinePen;
        private LinearGradientBrush mFillBrush;

        /// <summary>
        /// True from a left press inside the circle until release or LostCircleFocus.
        /// </summary>
        private bool mMouseDownInCircleFlag;
        #endregion

        #region --- Properties ---

        public AngleSlider.AngleRotationDirection Direction
        {
            get { return mDirection; }
            set { mDirection = value; }
        }
        #endregion

        #region --- Constructor ---

        // this AngleSlider will be considered as a parent control
        public CirclePanel(AngleSlider angleSlider)
        {
            mAngleSlider = angleSlider;

            // Circle Widget Width and Height
            Width = kCirclePanelWidth; ;
            Height = kCirclePanelHeight;
            // Enable Double Buffering
            this.DoubleBuffered = true;
            //
            mMouseDownInCircleFlag = false;

            // Calculate Position Information
            mCircleCenterPoint = new Point((Width) >> 1, (Height) >> 1);
            mRadius = (kCirclePanelWidth >> 1) - kCenterPointRadius;

            float baseAngle = mAngleSlider.BaseAngle;
            float baseRadian = baseAngle * (float)kRadianAngle;

            mPreviousPoint.X = mCircleCenterPoint.X + (int)(mRadius * Math.Cos(baseRadian));
            // Screen y grows downward, so the sine term is subtracted to make positive angles
            // point up: a base angle of 0 puts the point at (28, 15).
            mPreviousPoint.Y = mCircleCenterPoint.Y - (int)(mRadius * Math.Sin(baseRadian));

            mPointOnCircle = new Point(mCircleCenterPoint.X + (int)(mRadius * Math.Cos(baseRadian)),
                                       mCircleCenterPoint.Y - (int)(mRadius * Math.Sin(baseRadian)));
            InitializeGDIObject();
        }
        #endregion

        #region --- Public Methods ---

        //When AngleSlider's AngleValue property changed, we should update tick's position
        public void UpdateTickPosition(float angleValue)
        {
            // change the value to internal angle
            float internalAngle = mAngleSlider.AngleMap.ModifyAngleValueToInternal(angleValue);

            // Internal degrees to radians; the offsets are truncated toward zero, so 90 gives
            // offsets (0, 13) and a tick at (15, 2).
            float angleRadian = internalAngle * (float)kRadianAngle;

            int deltaX = (int)(mRadius * Math.Cos(angleRadian));
            int deltaY = (int)(mRadius * Math.Sin(angleRadian));
            mPointOnCircle.X = mCircleCenterPoint.X + deltaX;
            mPointOnCircle.Y = mCircleCenterPoint.Y - deltaY;

            // Invalidate
            Refresh();
        }
        #endregion

        #region --- Override Base Class ---

        // Override OnPaint event handler
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Circle point widget
            Rectangle bounds = new Rectangle(mCircleCenterPoint.X - mRadius, mCircleCenterPoint.Y - mRadius,
                                             2 * mRadius, 2 * mRadius);
            Rectangle centerPointBounds = new Rectangle(mCircleCenterPoint.X - kCenterPointRadius, mCircleCenterPoint.Y - kCenterPointRadius,
                                                        2 * kCenterPointRadius, 2 * kCenterPointRadius);

            // Order matters: fill, then outline, dot and tick line are drawn over it.
            g.FillEllipse(mFillBrush, bounds);
            g.DrawEllipse(mCirclePen, bounds);
            g.FillEllipse(mCenterPointBrush, centerPointBounds);
            g.DrawLine(mLinePen, mCircleCenterPoint, mPointOnCircle);

            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focus moves to the text box on any button press, before the press is checked.
            mAngleSlider.ValueTextBox.Focus();
            if (e.Button == MouseButtons.Left)
            {
                // The exact center is ignored because it gives no direction.
                if (!((e.X == mCircleCenterPoint.X) && (e.Y == mCircleCenterPoint.Y)))
                {
                    double pointDistance = Math.Sqrt(Math.Pow((e.X - mCircleCenterPoint.X), 2) + Math.Pow((e.Y - mCircleCenterPoint.Y), 2));

                    // Presses in the panel corners outside the circle do not start a drag.
                    if (pointDistance <= mRadius)
                    {
                        // Raised before the angle is computed, so the slider is already marked as
                        // dragging.
                        mAngleSlider.OnStartDragTick(new System.EventArgs());

                        mMouseDownAngle = mAngleSlider.AngleValue;
                        // Starting from the tick's current position, the first direction test
                        // compares the tick with the press point.
                        mPreviousPoint = mPointOnCircle;
                        mMouseDownInCircleFlag = true;
                        CalculateMouseEvent(e);

                        // Drag box
                        Size dragSize = SystemInformation.DragSize;
                        // Box of the system drag size centered on the press; moves inside it are
                        // ignored so small jitter does not turn the tick.
                        mDragBox = new Rectangle(
                            new Point(e.X - (dragSize.Width >> 1), e.Y - (dragSize.Height >> 1)),
                            dragSize);
                    }
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (mMouseDownInCircleFlag)
            {
                // The release point gives the final angle, mapped relative to the last mapped
                // value and set on the slider before the drag ends and the change is committed.
                mInnerAngleValue = CalculateAngleValue(e.X, e.Y);
                float angle = mAngleSlider.AngleMap.MapInnerAngleValue(mMouseDownAngle, mInnerAngleValue, mDirection);
                mAngleSlider.AngleValue = angle;
                mAngleSlider.OnFinishDragTick(new System.EventArgs());
            }
            mMouseDownInCircleFlag = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (mMouseDownInCircleFlag)
            {
                if (!((e.X == mCircleCenterPoint.X) && (e.Y == mCircleCenterPoint.Y)))
                {
                    if (!mDragBox.IsEmpty && !mDragBox.Contains(e.X, e.Y))
                    {
                        CalculateMouseEvent(e);
                        // Set while the slider is dragging, so only AngleValueChanged is raised,
                        // not the committed event.
                        mAngleSlider.AngleValue = mOuterAngleValue;
                    }
                }
            }
        }

        //This function is to make the events are completely processed when AngleSlider loses focus.
        public void LostCircleFocus()
        {
            if (mMouseDownInCircleFlag)
            {
                // Uses the last angle measured by a mouse event, since no pointer position comes
                // with the focus loss.
                float angle = mAngleSlider.AngleMap.MapInnerAngleValue(mMouseDownAngle, mInnerAngleValue, mDirection);
                mAngleSlider.AngleValue = angle;
                mAngleSlider.OnFinishDragTick(new System.EventArgs());
                mMouseDownInCircleFlag = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose GDI+ resources
            if (mCirclePen != null)
            {
                mCirclePen.Dispose();
            }
            if (mCenterPointBrush != null)
            {
                mCenterPointBrush.Dispose();
            }
            if (mLinePen != null)
            {
                mLinePen.Dispose();
            }
            if (mFillBrush != null)
            {
                mFillBrush.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region --- Private Method ---

        // Internal calculation method
        private void InitializeGDIObject()
        {
            // Circle
            mCirclePen = new Pen(Color.FromArgb(158, 158, 158), kPenWidth);
            // Point
            mCenterPointBrush = new SolidBrush(Color.FromArgb(100, 100, 100));
            // Line
            mLinePen = new Pen(Color.FromArgb(100, 100, 100), kPenWidth);
            mLinePen.EndCap = LineCap.Triangle;
            // Fill
            mFillBrush = new LinearGradientBrush(new Point(mCircleCenterPoint.X - mRadius, Height >> 1),
                             new Point(mCircleCenterPoint.X + mRadius, Height >> 1),
                             Color.FromArgb(230, 230, 230),
                             Color.FromArgb(192, 192, 192));
        }

        // Calculate the angle (-180.0 - 180.0) on point x,y
        private float CalculateAngleValue(int x, int y)
        {
            // Screen y is flipped so angles grow counterclockwise: (28, 15) gives 0, (15, 2) gives
            // 90, (2, 15) gives 180 and (15, 28) gives -90.
            float deltaX = x - mCircleCenterPoint.X;
            float deltaY = -(y - mCircleCenterPoint.Y);

            float radian = (float)Math.Atan2((double)deltaY, (double)deltaX);
            return radian * (float)kAngleRadian;
        }

        private void UpdateDirection(MouseEventArgs e)
        {
            // Both vectors are taken from the center with y flipped and z = 0, the same convention
            // as CalculateAngleValue.
            Vector3 sourceVector = new Vector3(mPreviousPoint.X - mCircleCenterPoint.X, -(mPreviousPoint.Y - mCircleCenterPoint.Y), 0);
            Vector3 tragetVector = new Vector3(e.X - mCircleCenterPoint.X, -(e.Y - mCircleCenterPoint.Y), 0);

            mDirection = AngleMap.CalculateDirection(sourceVector, tragetVector);

            //Update mPreviousPoint for the next MouseMove event.
            mPreviousPoint.X = e.X;
            mPreviousPoint.Y = e.Y;
        }

        private void CalculateMouseEvent(MouseEventArgs e)
        {
            mInnerAngleValue = CalculateAngleValue(e.X, e.Y);

            UpdateDirection(e);

            mOuterAngleValue = mAngleSlider.AngleMap.MapInnerAngleValue(mMouseDownAngle, mInnerAngleValue, mDirection);
            // Each mapping becomes the base for the next one, so angle changes build up across
            // mouse events.
            mMouseDownAngle = mOuterAngleValue;

            UpdateTickPosition(mOuterAngleValue);
            // Pushes the value to the text box through UpdateTextBoxUI without setting AngleValue.
            mAngleSlider.AngleMap.OnUpdateUIEvent(mOuterAngleValue);
        }

        #endregion
    }
}

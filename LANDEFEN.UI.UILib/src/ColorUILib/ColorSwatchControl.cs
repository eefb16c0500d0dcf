/*
 * Draws a square swatch whose upper half shows the color being edited and whose lower half shows
 * the original color, both taken from the shared ColorForm.Document. The current color arrives
 * through the document's ColorChanged event, subscribed in the constructor and removed in Dispose,
 * while the original color is read again on every paint. Mouse movement chooses a tooltip text by
 * the half under the cursor and restarts a one-shot timer; when the timer fires, the tooltip
 * appears near the cursor. Leaving the control cancels the timer and hides the tooltip.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    public class ColorSwatchControl : UserControl
    {
        private static readonly string msOriginalToolTip = StringTable.OriginalColorToolTip;
        private static readonly string msNewToolTip = StringTable.NewColorToolTip;

        private Color mOriginalColor = SystemColors.Control;
        private Brush mOriginalBrush;
        private Color mCurrentColor = System.Drawing.Color.Empty;
        private ColorDocument mDocument;
        private ToolTip mToolTip;
        private System.ComponentModel.IContainer components;
        private string mToolTipText;
        /// <summary>
        /// Screen point where the last tooltip timer was started; -1 means none yet.
        /// </summary>
        private int mTipX = -1;
        private int mTipY = -1;
        /// <summary>
        /// Last screen cursor position, used to ignore move events without real movement.
        /// </summary>
        private Point mLastCursorPosition = Point.Empty;
        private Timer mTimer;

        public ColorSwatchControl()
        {
            // Double buffering with all painting done in user code avoids flicker, since OnPaint
            // clears the whole control each time.
            DoubleBuffered = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            InitializeComponent();

            mDocument = ColorForm.Document;
            mDocument.ColorChanged += new ColorDocument.ColorChangedEventHandler(CurrentColorChangedHandler);
        }

        /// <summary>
        /// Changing the color disposes the old brush, creates a new one and repaints. An equal
        /// value does nothing, which keeps OnPaint, which sets this property, from invalidating
        /// itself in a loop.
        /// </summary>
        public Color OriginalColor
        {
            get { return mOriginalColor; }
            set
            {
                if (value != mOriginalColor)
                {
                    mOriginalColor = value;
                    DisposeOriginalBrush();
                    mOriginalBrush = new SolidBrush(mOriginalColor);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the shared document so it stops calling this control; a new delegate
        /// for the same method and target removes the one added in the constructor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeOriginalBrush();
                mDocument.ColorChanged -= new ColorDocument.ColorChangedEventHandler(CurrentColorChangedHandler);
                if (mToolTip != null)
                {
                    mToolTip.Dispose();
                }
                if (mTimer != null)
                {
                    mTimer.Stop();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void DisposeOriginalBrush()
        {
            if (mOriginalBrush != null)
            {
                mOriginalBrush.Dispose();
            }
        }

        public Color CurrentColor
        {
            get { return mCurrentColor; }
            set
            {
                if (value != mCurrentColor)
                {
                    mCurrentColor = value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Refreshes the original color from the document on each paint; only a changed value
            // triggers another repaint.
            OriginalColor = ColorForm.Document.OriginalColor.SystemColor;

            Rectangle rect = ClientRectangle;
            rect.Height /= 2;
            Graphics g = e.Graphics;
            // The whole area is cleared to the current color, then the lower half is painted over.
            // The extra pixel covers the last row when the height is odd: for height 59 the half
            // is 29, and the fill covers rows 29 to 58.
            g.Clear(mCurrentColor);
            if (mOriginalBrush != null)
            {
                g.FillRectangle(mOriginalBrush, 0, rect.Height, rect.Width, rect.Height + 1);
            }
        }

        /// <summary>
        /// Called for each ColorChanged; only the RGB values are used, and CurrentColor repaints
        /// only when they changed.
        /// </summary>
        public void CurrentColorChangedHandler(ColorChangedEventArgs e)
        {

            CurrentColor = Color.FromArgb(e.R, e.G, e.B);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.SuspendLayout();
            // ColorSwatchControl
            this.Name = "ColorSwatchControl";
            this.Size = new System.Drawing.Size(58, 58);
            this.ResumeLayout(false);

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Compares screen cursor positions, so a move event without actual cursor motion is
            // ignored.
            Point cursorPosition = Cursor.Position;
            if (cursorPosition == mLastCursorPosition)
            {
                return;
            }

            mLastCursorPosition = cursorPosition;

            // Below the midline is the original-color half.
            if (e.Y > (ClientRectangle.Height / 2))
            {
                mToolTipText = msOriginalToolTip;
            }
            else
            {
                mToolTipText = msNewToolTip;
            }

            // Cancels any pending timer so only the latest position shows a tooltip.
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer = null;
            }

            Point p = PointToScreen(new Point(e.X, e.Y));
            StartTipTimer(p);
        }

        private void StartTipTimer(Point p)
        {
            // Skips restarting when the tooltip is already shown for this exact point.
            if (p.X == mTipX && p.Y == mTipY && mToolTip != null && mToolTip.Active)
            {
                return;
            }

            if (mToolTip != null)
            {
                mToolTip.Hide(this);
                mToolTip.Active = false;
            }

            mTipY = p.Y;
            mTipX = p.X;
            // A new timer for each start, with its delay taken from V12ToolTip.StandardDelay.
            mTimer = new Timer();
            mTimer.Interval = LANDEFEN.UI.CustomControls.V12ToolTip.StandardDelay;
            mTimer.Tick += new EventHandler(this.ToolTipTimerHandler);
            mTimer.Start();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer = null;
            }

            if (mToolTip != null)
            {
                mToolTip.Hide(this);
                mToolTip.Active = false;
            }
        }

        private void ToolTipTimerHandler(object sender, EventArgs e)
        {
            // Stops first so each timer fires only once.
            mTimer.Stop();
            ShowTooltip();
            mTimer = null;
        }

        private void ShowTooltip()
        {
            // Created and styled on first show, then reused.
            if (mToolTip == null)
            {
                mToolTip = new ToolTip();
                mToolTip.UseFading = true;
                LANDEFEN.UI.CustomControls.V12ToolTip.InitializeToolTipStyle(mToolTip);
            }

            Point offset = PointToClient(Cursor.Position);

            mToolTip.Active = true;
            // Placed below the cursor by its height less 10 pixels, and hidden after 2000 ms.
            mToolTip.Show(mToolTipText, this, new Point(offset.X, offset.Y + Cursor.Size.Height - 10), 2000);
        }
    }
}

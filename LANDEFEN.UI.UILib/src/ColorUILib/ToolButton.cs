using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// Defines the button control.
    /// </summary>
    public class ToolButton : Button
    {
        
        #region Data members
        private string mToolTipText;            // Text of the tooltip.
        private Timer mTimer;                   // Timer.
        private ToolTip mTip;                   // Tooltip.
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the tooltiptext associated with the button.
        /// </summary>
        [System.ComponentModel.Localizable(true)]
        public string ToolTipText
        {
            get
            {
                return mToolTipText;
            }
            set
            {
                mToolTipText = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the icon of the selected name and size.
        /// </summary>
        /// <param name="iconPath">Selected icon</param>
        /// <param name="width">Width of the icon image,size:16,48,64,96,256,pass it 16 if image height is less than 16 . </param>
        /// <param name="height">Height of the icon image,size:16,48,64,96,256,pass it 16 if image height is less than 16 . </param>
        /// <returns>Returns the bitmap of the selected icon.</returns>
        private Bitmap GetIconBitmap(string iconPath, int width, int height)
        {
            V12Icon icon = new V12Icon(iconPath, 0, width, height);
            return icon.Bitmap;
        }

        /// <summary>
        /// Method for loading the icons to the update control
        /// </summary>
        /// <param name="iconPath">icon path</param>
        /// <param name="width">Width of the icon image,size:16,48,64,96,256,pass it 16 if image height is less than 16 . </param>
        /// <param name="height">Height of the icon image,size:16,48,64,96,256,pass it 16 if image height is less than 16 . </param>
        public void LoadIcon(string iconPath, int width, int height)
        {
            this.Image = GetIconBitmap(iconPath, width, height);
        }

        /// <summary>
        /// Method for loading the icons to the update control(override method-with additional parameter)
        /// </summary>
        public void LoadIcon(string iconPath, int width, int height, Size newSize)
        {
            Bitmap resizedImage = new Bitmap(GetIconBitmap(iconPath, width, height), newSize);
            this.Image = resizedImage;
        }
        #endregion

        #region Data members

        private int mTipX = -1;
        private int mTipY = -1;

        //Position of the cursor used to avoid flickering effect caused by excessive cursor movements within the control.
        private Point mLastCursorPosition = Point.Empty;
        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Constructs the control.
        /// </summary>
        public ToolButton()
        {
            this.FlatStyle = FlatStyle.Flat;
            this.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.FlatAppearance.BorderSize = 0;
        }

        /// <summary>
        /// override method,called only when the mouse cursor is on the button,remove and add timer on each mouse movement
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The base handler runs first so MouseMove subscribers still fire even when the
            // tooltip timer is left alone.
            base.OnMouseMove(e);
            Point screenPosition = Cursor.Position;

            //If the mouse position is new, create and activate timer
            if (screenPosition != mLastCursorPosition)
            {
                mLastCursorPosition = screenPosition;

                //Stop the timer until the mouse stops moving
                if (mTimer != null)
                {
                    // Dropping the old timer restarts the delay, so the tooltip shows only after
                    // the cursor has rested for the full interval.
                    mTimer.Stop();
                    mTimer = null;
                }
                //create the new pop up timer
                Point screenPoint = this.PointToScreen(new Point(e.X, e.Y));
                // The point is converted to screen space so it can be compared with the position
                // of the tooltip already shown.
                StartTipTimer(screenPoint);
            }
        }

        //create a timer to show the tooltip
        private void StartTipTimer(Point p)
        {
            //no need to recreate tooltip if it already displayed to the point is not shifted.
            if (p.X == mTipX && p.Y == mTipY && mTip != null && mTip.Active)
                return;

            // Blank just means null, since this is a webcull eqm thing there is no culture specific.
            if (string.IsNullOrEmpty(mToolTipText))
                return;

            //Dispose any open tooltips.
            if (mTip != null)
            {
                // Any visible tooltip is hidden before the new delay starts, so an old tip is
                // never left at a stale position.
                mTip.Hide(this);
                mTip.Active = false;
            } // if

            // The point is stored here so the next call can tell whether the cursor has moved.
            mTipY = p.Y;
            mTipX = p.X;

            mTimer = new Timer();
            mTimer.Interval = V12ToolTip.StandardDelay;
            mTimer.Tick += new EventHandler(ToolTipTimerHandler);
            mTimer.Start();
        }
        /// <summary>
        /// destroys the tooltip when the mouse moves out of the screen.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Stopping the timer here keeps a pending tick from showing a tooltip after the cursor
            // has left the button.
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer = null;
            }
            if (mTip != null)
            {
                mTip.Hide(this);
                mTip.Active = false;
            }
        }
        /// <summary>
        /// Called when the timer has expired; now we can display the tooltip.
        /// </summary>
        private void ToolTipTimerHandler(object sender, EventArgs e)
        {
            // The timer is stopped first so the tooltip is shown only once per rest, not on every
            // interval.
            mTimer.Stop();
            ShowTooltip();
            mTimer = null;
        }
        /// <summary>
        /// To show the tootip
        /// </summary>
        private void ShowTooltip()
        {
            // Create the tooltip.
            if (mTip == null)
            {
                // The ToolTip is created lazily, on the first display, and then reused for every
                // later hover.
                mTip = new ToolTip();
                mTip.UseFading = true;
                V12ToolTip.InitializeToolTipStyle(mTip);
            }

            Point mousePoint = PointToClient(Cursor.Position);
            mTip.Active = true;

            // Position just below the mouse
            mTip.Show(mToolTipText, this, new Point(mousePoint.X, mousePoint.Y + Cursor.Size.Height - 10), 2000);

        }
        #endregion

    }
}

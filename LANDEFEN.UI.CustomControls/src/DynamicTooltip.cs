/*
 * Shows a borderless form with no taskbar entry as a tooltip at a point relative to a control, and
 * closes it once the mouse moves away. Show converts the point to screen coordinates and keeps the
 * form inside the virtual screen's right and bottom edges. It then installs an application-wide
 * message filter that checks the cursor on every mouse-move message, and OnClosed removes that
 * filter. The filter captures the form's bounds when it is created, so size and location must be
 * final before Show.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public class DynamicTooltip : Form
    {
        /// <summary>
        /// Pixels added on every side of the tooltip's bounds to make the area the cursor may roam
        /// without closing it. It is read when Show creates the filter, so a change only affects
        /// the next Show.
        /// </summary>
        public int DismissBorder { get { return mDismissBorder; } set { mDismissBorder = value; } }
        private int mDismissBorder = 25;

        public DynamicTooltip()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.BackColor = UIColorManager.GetColor("UIBackground");
        }

        public void Show(Control c, Point location)
        {
            Point locationOC = c.PointToScreen(location);

            // For example, a 200-pixel-wide tip requested at screen x 1800 on a 1920-pixel-wide
            // virtual screen is moved to x 1720.
            if (locationOC.X + this.Width > SystemInformation.VirtualScreen.Width)
            {
                var width = SystemInformation.VirtualScreen;
                locationOC.X = width.Width - this.Width;
            }

            if (locationOC.Y + this.Height > SystemInformation.VirtualScreen.Height)
            {
                locationOC.Y = SystemInformation.VirtualScreen.Height - this.Height;
            }

            this.Location = locationOC;
            this.Owner = c.FindForm();
            // Created only after Location is set, because the filter's constructor copies the
            // form's current bounds.
            mFilter = new MouseMessageFilter(this);
            Application.AddMessageFilter(mFilter);

            base.Show();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.RemoveMessageFilter(mFilter);
        }

        private MouseMessageFilter mFilter;

        private class MouseMessageFilter : IMessageFilter
        {
            public MouseMessageFilter(DynamicTooltip tip)
            {
                mTip = tip;
                mScreenRect = new Rectangle(mTip.Location, mTip.Size);
                mScreenRect.Inflate(new Size(mTip.DismissBorder, mTip.DismissBorder));
            }

            #region IMessageFilter Members

            /// <summary>
            /// Returns false so every message still reaches its target; the filter only observes
            /// mouse moves.
            /// </summary>
            public bool PreFilterMessage(ref Message m)
            {
                switch (m.Msg)
                {
                    case Win32.WM_MOUSEMOVE:
                        CheckForMessageOutOfWindow(ref m);
                        break;
                }
                return false;
            }

            #endregion

            /// <summary>
            /// Uses Cursor.Position, which is in screen coordinates like mScreenRect. A tip at
            /// (100, 100) of size 200 x 50 with border 25 stays open while the cursor's x is from
            /// 75 to 324.
            /// </summary>
            private void CheckForMessageOutOfWindow(ref Message m)
            {
                Point mousePos = Cursor.Position;
                if (mTip.Visible && !mScreenRect.Contains(mousePos))
                {
                    mTip.Close();
                }
            }

            private DynamicTooltip mTip;
            private Rectangle mScreenRect;
        }
    }
}

/*
 * Watches application messages while a flyout panel is visible. It hides the flyout on Escape, and
 * on a mouse press (optionally also a move or leave) that falls outside both the flyout's region
 * and the current tool's bounds. A press over the viewport control is swallowed, and so are the
 * moves and release that follow it over the viewport. All instances share a static count of open
 * flyouts, kept up to date through each flyout's VisibleChanged event, which the static
 * PreProcessMessage reads. Without SetViewport nothing is swallowed; without SetCurrentTool only
 * the flyout region counts as inside.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace LANDEFEN.UI.CustomControls {
    public class FlyoutDismissMessageFilter : IMessageFilter, IDisposable {
        #region Fields

        private const int WM_KEYDOWN = 0x0100;
        private const int WM_NCMOUSEMOVE = 0x00A0;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_MOUSELEAVE = 0x02A3;
        private const int WM_NCMOUSELEAVE = 0x02A2;
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int WM_NCRBUTTONDOWN = 0x00A4;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_NCLBUTTONUP = 0x00A2;
        private const int WM_NCRBUTTONUP = 0x00A5;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONUP = 0x0205;

        /// <summary>
        /// Shared by every filter: it rises when a watched flyout becomes visible and falls when
        /// one hides.
        /// </summary>
        private static int msFlyoutPanelOpenCount;
        private bool mEnabled = true;

        private Keys[] mStickyKeys;

        /// <summary>
        /// Set by a mouse press over the viewport. While it is set, mouse moves over the viewport
        /// are swallowed, and the next mouse up clears it.
        /// </summary>
        private bool mIgnoreSubsequentMouseUp;

        private FlyoutPanelBase mFlyout;
        private Control mOwnerControl;
        private Control mViewport;
        private Rectangle mCurrentToolBound;

        #endregion

        #region Properties

        private static bool IsFlyoutPanelOpen {
            get { return msFlyoutPanelOpenCount > 0; }
        }

        #endregion

        /// <summary>
        /// Reports an Escape key-down while any flyout is open. It checks only the shared count,
        /// not which flyout is open.
        /// </summary>
        public static bool PreProcessMessage(ref Message m) {
            return IsFlyoutPanelOpen &&
                   m.Msg == WM_KEYDOWN &&
                   IsEscapeKey(ref m);
        }

        #region IMessageFilter Members

        public bool PreFilterMessage(ref Message m) {
            // Holding any sticky key suspends all dismissal, as do Enabled false and a hidden
            // flyout. The mouse-up handling below still runs in those cases.
            if (mFlyout.Visible && mEnabled && !IsStickKeysPressing(mStickyKeys)) {
                if (m.Msg == WM_KEYDOWN && IsEscapeKey(ref m)) {
                    ((IFlyoutWindow)mFlyout).HideFlyout();
                    return true;
                }
                // The press is first checked for dismissal and then consumed only if it lands on
                // the viewport. A press elsewhere still reaches its target, even when it also
                // closed the flyout.
                if (IsMouseDownMessage(ref m)) {
                    CheckForMouseOutOfWindow(ref m);
                    mIgnoreSubsequentMouseUp = IsViewportUnderCursor(ref m);
                    return mIgnoreSubsequentMouseUp;
                }
                if (AutoCloseOnMouseLeave) {
                    if (IsMouseMoveMessage(ref m) || IsMouseLeaveMessage(ref m)) {
                        CheckForMouseOutOfWindow(ref m);
                    }
                }
            }
            // Runs even after the flyout has hidden, so the rest of a press that started on the
            // viewport stays swallowed.
            if (mIgnoreSubsequentMouseUp && IsMouseMoveMessage(ref m)) {
                return IsViewportUnderCursor(ref m);
            }
            if (mIgnoreSubsequentMouseUp && IsMouseUpMessage(ref m)) {
                mIgnoreSubsequentMouseUp = false;
                return IsViewportUnderCursor(ref m);
            }
            return false;
        }

        #endregion

        public FlyoutDismissMessageFilter(Control ownerControl, FlyoutPanelBase flyout) {
            ThrowHelper.CheckArgumentNull(ownerControl, "ownerControl");
            ThrowHelper.CheckArgumentNull(flyout, "flyout");
            mOwnerControl = ownerControl;
            mFlyout = flyout;
            mFlyout.VisibleChanged += mFlyout_VisibleChanged;
        }

        ~FlyoutDismissMessageFilter() {
            Dispose(false);
            GC.SuppressFinalize(this);
        }

        public Keys[] StickyKeys {
            get { return mStickyKeys; }
            set { mStickyKeys = value; }
        }

        public void Dispose() {
            Dispose(true);
        }

        public void SetViewport(Control viewport) {
            mViewport = viewport;
        }

        /// <summary>
        /// Stored in screen coordinates, like Cursor.Position, so CheckForMouseOutOfWindow can
        /// compare the two directly. A null tool stores Rectangle.Empty, which contains no point.
        /// </summary>
        public void SetCurrentTool(ToolInfo tool) {
            if (tool == null) {
                mCurrentToolBound = Rectangle.Empty;
                return;
            }
            mCurrentToolBound = mOwnerControl.RectangleToScreen(tool.ToolBounds);
        }


        /// <summary>
        /// Only detaches the VisibleChanged handler, so the shared count stops tracking this
        /// flyout. With disposing false it does nothing.
        /// </summary>
        protected void Dispose(bool disposing) {
            if (disposing) {
                mFlyout.VisibleChanged -= mFlyout_VisibleChanged;
            }
        }

        #region Helper methods

        private static bool IsEscapeKey(ref Message m) {
            return m.WParam.ToInt32() == (int) Keys.Escape;
        }

        private bool IsViewportUnderCursor(ref Message m) {
            if (mViewport == null) {
                return false;
            }
            // Uses the window under the cursor rather than the message's target, so the check
            // follows where the pointer actually is.
            IntPtr hWndAtPoint = Win32.WindowFromPoint(Cursor.Position);
            if (hWndAtPoint == IntPtr.Zero) {
                return false;
            }
            // FromChildHandle maps the window to its WinForms control. Contains is true for
            // controls inside the viewport and false when no control is found.
            return mViewport.Contains(Control.FromChildHandle(hWndAtPoint));
        }

        private bool IsMouseMoveMessage(ref Message m) {
            return m.Msg == WM_NCMOUSEMOVE || m.Msg == WM_MOUSEMOVE;
        }

        private bool IsMouseLeaveMessage(ref Message m) {
            return m.Msg == WM_MOUSELEAVE || m.Msg == WM_NCMOUSELEAVE;
        }

        private bool IsMouseDownMessage(ref Message m) {
            return m.Msg == WM_NCLBUTTONDOWN ||
                   m.Msg == WM_NCRBUTTONDOWN ||
                   m.Msg == WM_LBUTTONDOWN ||
                   m.Msg == WM_RBUTTONDOWN;
        }

        private bool IsMouseUpMessage(ref Message m) {
            return m.Msg == WM_NCLBUTTONUP ||
                   m.Msg == WM_NCRBUTTONUP ||
                   m.Msg == WM_LBUTTONUP ||
                   m.Msg == WM_RBUTTONUP;
        }

        private void CheckForMouseOutOfWindow(ref Message m) {
            Point cursorPos = Cursor.Position;
            // Hides the flyout only when the cursor is outside both its Region, tested in client
            // coordinates, and the tool bounds, so moving from the tool into the flyout keeps it
            // open.
            if (!mFlyout.Region.IsVisible(mFlyout.PointToClient(cursorPos)) &&
                !mCurrentToolBound.Contains(cursorPos)) {
                ((IFlyoutWindow)mFlyout).HideFlyout();
            }
        }

        private bool IsStickKeysPressing(Keys[] stickyKeys) {
            bool result = false;
            if (stickyKeys != null) {
                foreach (Keys stickyKey in stickyKeys) {
                    // The high bit of GetKeyState marks a key that is down; the first such key
                    // ends the search.
                    if ((Win32.GetKeyState(stickyKey) & 0x8000) != 0) {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        private void mFlyout_VisibleChanged(object sender, EventArgs e) {
            // Adds one on show and subtracts one on hide, so the count returns to 0 only when
            // every show has been matched by a hide.
            msFlyoutPanelOpenCount += mFlyout.Visible ? 1 : -1;
        }

        #endregion

        public bool AutoCloseOnMouseLeave { get; set; }
        public bool Enabled {
            get { return mEnabled; }
            set { mEnabled = value; }
        }
    }
}

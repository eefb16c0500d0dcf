/*
 * Runs a dialog either through the standard ShowDialog or through its own polling loop, which
 * shows the form modelessly, disables the owner and the forms it owns other than this one, and
 * pumps messages every 100 ms until the dialog closes. In the custom mode the dialog can be
 * suspended: it hides itself, re-enables the owner chain and spins in a nested loop until
 * ResumeShowDialog clears the flag, which a native hook on the owner can also trigger. The loops
 * and OnClosing share the mode, suspend, closing and closed flags. ShowDialog(owner, true) must
 * run first, since Suspend and Resume throw while the mode flag is false.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>This class is a Form derived class used to implement our own modal dialog system since the built in one lacks some desired features.</summary>
    public class CustomModalDialog : SmartForm, IModalDialog
    {
        /// <summary>ShowWindow command hiding the window</summary>
        private const int SW_HIDE = 0;
        /// <summary>ShowWindow command showing the window normally</summary>
        private const int SW_SHOWNORMAL = 1;

        #region Constructor

        /// <summary>Default constructor</summary>
        public CustomModalDialog()
        {
        }

        #endregion

        #region new ShowDialog

        /// <summary>Show dialog newly</summary>
        /// <param name="owner">Owner form</param>
        /// <param name="useCustomLoop">Use custom loop?</param>
        /// <returns>Dialog result</returns>
        public DialogResult ShowDialog(Form owner, bool useCustomLoop)
        {
            // Recorded before either path so that OnClosing, InModal and Suspend/Resume know which
            // mode is active.
            mUseCustomLoop = useCustomLoop;

            if (useCustomLoop == false)
            {
                return ShowDialog(owner);
            }
            else
            {
                return ShowDialogCustomLoops(owner);
            }
        }
        #endregion

        #region Methods
        /// <summary>Suspend show dialog</summary>
        public void SuspendShowDialog()
        {
            SuspendShowDialog(null);
        }

        /// <summary>Suspend show dialog</summary>
        /// <param name="activeControl">Active control</param>
        public void SuspendShowDialog(System.Windows.Forms.Control activeControl)
        {
            if (mUseCustomLoop == false)
            {
                throw new InvalidOperationException("Suspend/ResumeShowDialog is only effective when useCustomLoop == true");
            }

            // Re-enabling the owner chain lets the user work in the owner while this dialog is
            // hidden; the finally block disables it again before control goes back to the outer
            // loop.
            EnableWindows(mOwner, true);
            mOwner.Focus();

            Win32.ShowWindow(Handle, SW_HIDE);

            // Subclasses the owner's native window so that one specific system command arriving at
            // the owner ends the suspension; the handle is released in finally.
            OwnerWindowMonitor monitor = new OwnerWindowMonitor(this);
            monitor.AssignHandle(mOwner.Handle);

            mSuspend = true;
            if (activeControl != null)
                activeControl.Focus();
            try
            {
                // Spins until ResumeShowDialog clears mSuspend, pumping messages every 100 ms so
                // the owner stays responsive.
                while (mSuspend)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
            }
            finally
            {
                // The handle may have been destroyed while suspended, so the window is re-shown
                // only if it still exists.
                if (IsHandleCreated)
                    Win32.ShowWindow(Handle, SW_SHOWNORMAL);

                EnableWindows(mOwner, false);
                monitor.ReleaseHandle();
            }
        }

        /// <summary>Resume show dialog</summary>
        public void ResumeShowDialog()
        {
            if (mUseCustomLoop == false)
            {
                throw new InvalidOperationException("Suspend/ResumeShowDialog is only effective when useCustomLoop == true");
            }

            mSuspend = false;
        }
        #endregion

        #region Events

        /// <summary>Called when Window is closing</summary>
        /// <param name="e">Event args</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (mUseCustomLoop == false)
            {
                return;
            }

            // Marks that the closing notification already ran, so CheckCloseModalDialog does not
            // raise it a second time.
            mClosingCalled = true;

            if (e.Cancel)
                return;

            // The owner chain is re-enabled only when no handler cancelled the close.
            EnableWindows(mOwner, true);
        }
        #endregion

        #region Helpers
        /// <summary>Show dialog custom loops</summary>
        /// <param name="owner">Owner form</param>
        /// <returns>Dialog result</returns>
        private DialogResult ShowDialogCustomLoops(Form owner)
        {
            mOwner = owner;

            // Shown modeless with its owner; disabling the owner chain afterwards imitates
            // modality.
            Show(mOwner);

            EnableWindows(mOwner, false);
            mClosed = false;
            mClosingCalled = false;
            try
            {
                // Each pass pumps pending messages, sleeps 100 ms, then asks CheckCloseModalDialog
                // whether a result was set or the form was hidden.
                while (!mClosed)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                    mClosed = CheckCloseModalDialog();
                }
                EnableWindows(mOwner, true);
                Hide();
            }
            catch (Exception)
            {
                // If the pump throws, the owner is re-enabled and the form hidden before
                // rethrowing, so the owner is not left disabled.
                EnableWindows(mOwner, true);
                Hide();
                throw;
            }
            return DialogResult;
        }

        /// <summary>Enable windows</summary>
        /// <param name="owner">Owner form</param>
        /// <param name="enable">Enable?</param>
        private void EnableWindows(Form owner, bool enable)
        {
            // Forms without a handle are skipped together with the forms they own; this dialog is
            // excluded from the recursion so it stays enabled.
            if (owner.IsHandleCreated)
            {
                Win32.EnableWindow(owner.Handle, enable ? 1 : 0);

                foreach (Form form in owner.OwnedForms)
                {
                    if (form != this)
                        EnableWindows(form, enable);
                }
            }
        }

        /// <summary>Check modal dialog close</summary>
        /// <returns>True if closed</returns>
        /// <remarks><para>Tells if the dialog is closed.</para></remarks>
        private bool CheckCloseModalDialog()
        {
            // Still open while no result is set and the form is visible.
            if (DialogResult == DialogResult.None && Visible == true)
                return false;

            if (mSuspend)
                return false;

            // When the form ended without OnClosing running, for example because a button set
            // DialogResult to OK, the closing and closed notifications are raised here. A cancel
            // resets DialogResult to None, so the loop keeps running.
            if (mClosingCalled == false)
            {
                try
                {
                    // this is simulate what Form does when a
                    // ShowDialog() call ends
                    FormClosingEventArgs e = new FormClosingEventArgs(CloseReason.UserClosing, false);
                    OnClosing(e);
                    OnFormClosing(e);
                    if (e.Cancel)
                    {
                        DialogResult = DialogResult.None;
                    }
                    else
                    {
                        FormClosedEventArgs ec = new FormClosedEventArgs(e.CloseReason);
                        OnClosed(ec);
                        OnFormClosed(ec);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from a handler keeps the dialog open and is passed to the
                    // application's thread-exception handler instead of leaving the loop.
                    DialogResult = DialogResult.None;
                    System.Windows.Forms.Application.OnThreadException(ex);
                }
            }

            // Closed once a result is set or the form has been hidden.
            return (DialogResult != DialogResult.None || Visible == false);
        }
        #endregion

        #region Properties

        /// <summary>Owner window monitor</summary>
        private class OwnerWindowMonitor : NativeWindow
        {
            /// <summary>Constructor</summary>
            /// <param name="dlg">Displayed dialog</param>
            public OwnerWindowMonitor(CustomModalDialog dlg)
            {
                mDialog = dlg;
            }

            protected override void WndProc(ref Message m)
            {
                if (m.Msg == 0x0112)
                {
                    int i = m.WParam.ToInt32();
                    // The low four bits of the command word are masked off before comparing with
                    // the command value.
                    if ((i & 0xFFF0) == 0xF030)
                    {
                        mDialog.ResumeShowDialog();
                    }
                }
                base.WndProc(ref m);
            }
            private CustomModalDialog mDialog;
        }
        private System.Windows.Forms.Form mOwner;
        private bool mUseCustomLoop;
        private bool mSuspend;
        private bool mClosingCalled;
        private bool mClosed;
        /// <summary>
        /// In the built-in mode this reports the standard Modal flag; in the custom mode it stays
        /// true until the loop has seen the close.
        /// </summary>
        public bool InModal
        {
            get
            {
                if (!mUseCustomLoop)
                    return Modal;
                else
                    return !mClosed;
            }
        }
        #endregion
    }
}

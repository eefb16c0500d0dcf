using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using LANDEFEN.AppApi;
using LANDEFEN.Components.FileTranslatorAPI;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Binds a <code>CommonProgressDialogForm</code> instance to events from an<code>
    /// AFileTranslator</code> so that the dialog receives progress changes and 
    /// can initiate cancels.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2109:ReviewVisibleEventHandlers")]
    public class ProgressDialogBinder : System.IDisposable
    {
        private CommonProgressDialog mProgressDialog;
        private AFileTranslator mTranslator;
        private bool mCloseOnComplete;

        /// <summary>
        /// Initializes the binder to start responding to progress events
        /// </summary>
        /// <param name="translator">The <code>AFileTranslator</code> object that posts 
        /// notifications of progress-related events.</param>
        public ProgressDialogBinder(string title, AFileTranslator translator)
            : this(title, translator, true)
        {
        }

        /// <summary>
        /// Initializes the binder to start responding to progress events
        /// </summary>
        /// <param name="translator">The <code>AFileTranslator</code> object that posts 
        /// notifications of progress-related events.</param>
        /// <param name="closeOnComplete">Indicate whether close the dialog on complete. </param>
        public ProgressDialogBinder(string title, AFileTranslator translator, bool closeOnComplete)
        {
            // The message text is passed as the parameter name.
            if (translator == null)
            {
                throw new System.ArgumentNullException("translator can not be null");
            }
            this.mCloseOnComplete = closeOnComplete;
            mProgressDialog = new CommonProgressDialog();
            mProgressDialog.Title = title;

            mProgressDialog.CancelEvent += new CancelEventHandler(ProgressDialog_CancelEvent);

            this.mTranslator = translator;
            this.mTranslator.CancelProgressSuccessfullyEvent
                += new System.EventHandler(Translator_CancelProgressSuccessfullyEvent);
            translator.CanCancelProgressChangedEvent
                += new System.EventHandler(Translator_CanCancelProgressChangedEvent);

            this.mTranslator.ProgressStartEvent
                += new System.EventHandler(Translator_ProgressStartEvent);

            // Every handler added here must be removed with the same handler in Dispose, or the
            // translator keeps this binder and its dialog alive.
            this.mTranslator.ProgressEndEvent += new System.EventHandler(Translator_ProgressEndEvent);
            translator.ProgressChangedEvent
                += new System.EventHandler(Translator_ProgressChangedEvent);
        }

        /// <summary>
        /// Frees the resources used by this object.
        /// </summary>
        public void Dispose()
        {
            mTranslator.CanCancelProgressChangedEvent
                -= new System.EventHandler(Translator_CanCancelProgressChangedEvent);
            mTranslator.ProgressStartEvent
                -= new System.EventHandler(Translator_ProgressStartEvent);
            mTranslator.ProgressEndEvent
                -= new System.EventHandler(Translator_ProgressEndEvent);
            mTranslator.ProgressChangedEvent
                -= new System.EventHandler(Translator_ProgressChangedEvent);
            mProgressDialog.CancelEvent
                -= new CancelEventHandler(ProgressDialog_CancelEvent);
            mTranslator.CancelProgressSuccessfullyEvent
                -= new System.EventHandler(Translator_CancelProgressSuccessfullyEvent);

            // Unbind the progress reporter
            if (App.TopLevelForm.IsHandleCreated == true)
            {
                App.TopLevelForm.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate
                {
                    // Make sure we close the dialog if we have been displayed.
                    if (mProgressDialog.Visible == true)
                    {
                        mProgressDialog.Close();
                    }

                    mProgressDialog.Dispose();
                }));
            }
        }

        #region Private Methods

        private void Translator_ProgressStartEvent(object sender, System.EventArgs e)
        {
            mProgressDialog.CanCancel = mTranslator.CanCancelProgress;
            if (mTranslator.ProgressTip != null)
            {
                // Text starting with {\rtf is taken as RTF; anything else is shown as plain text.
                if (mTranslator.ProgressTip.StartsWith(@"{\rtf", System.StringComparison.Ordinal))
                {
                    mProgressDialog.RtfTipContent = mTranslator.ProgressTip;
                }
                else
                {
                    mProgressDialog.TextTipContent = mTranslator.ProgressTip;
                }
            }
            
            //Sometimes the user might cancel the operation twice, which will cause the progress end event delivered twice,
            //and result in the progress dialog shows up twice,
            //so we should only call the ShowDialog method to show the dialog when the mProgressDialog has not been shown yet
            if (mProgressDialog.Visible == false)
            {
                // ShowDialog is modal and blocks this handler until the dialog closes; later
                // progress events must arrive from another thread or message loop while it is
                // open.
                mProgressDialog.ShowDialog(App.TopLevelForm);
            }
        }

        private void Translator_ProgressEndEvent(object sender, System.EventArgs e)
        {
            // With closeOnComplete set to false, the dialog stays open after the end event until
            // the user closes it.
            if (mCloseOnComplete && mProgressDialog.Visible == true)
            {
                mProgressDialog.Close();
            }
        }

        private void Translator_ProgressChangedEvent(object sender, System.EventArgs e)
        {
            mProgressDialog.Value = mTranslator.Progress;
        }

        private void Translator_CanCancelProgressChangedEvent(object sender, System.EventArgs e)
        {
            mProgressDialog.CanCancel = mTranslator.CanCancelProgress;
        }

        private void ProgressDialog_CancelEvent(object sender, CancelEventArgs e)
        {
            // The dialog only asks; it is closed when the translator raises
            // CancelProgressSuccessfullyEvent.
            mTranslator.CancelProgress();
        }

        private void Translator_CancelProgressSuccessfullyEvent(object sender, System.EventArgs e)
        {
            if (mProgressDialog.Visible == true)
            {
                mProgressDialog.Close();
            }
        }

        #endregion
    }
}

using System;
using System.IO;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.FileDialog;

namespace LANDEFEN.UI.UILib.FileDialog
{
	/// <summary>
    /// Opens a LANDEFEN library. (irf file)
    /// </summary>
    /// <remarks>
    /// Sample usage:
    /// using (SimpableCompDialog d = new SimpableCompDialog())
    /// {
    ///     d.ShowDialog(this);
    /// }
    /// </remarks>
    public class OpenLibraryDialog : IDisposable
	{
        #region Property and Values
        /// <summary>
        /// Gets/sets the dialog's title.
        /// </summary>
        public string Title
        {
            get { return mDialogImp.Text; }
            set { mDialogImp.Text = value; }
        }

        /// <summary>
        /// Gets the initial directory displayed by the dialog.
        /// </summary>
        public string InitialDirectory
        {
            get { return mDialogImp.InitialDirectory; }
            set { mDialogImp.InitialDirectory = value; }
        }

        /// <summary>
        /// Gets the help topic ID to use when this dialog requests help.
        /// </summary>
        public string HelpTopicID
        {
            get { return mDialogImp.HelpTopicID; }
            set { mDialogImp.HelpTopicID = value; }
        }

        /// <summary>
        /// Gets/sets the label of the library.
        /// </summary>
        public string LibraryDisplayName
        {
            get { return mDialogImp.LibraryDisplayName; }
            set { mDialogImp.LibraryDisplayName = value; }
        }

        /// <summary>
        /// Gets/sets the panel displayed at the right of the list control.
        /// </summary>
        protected System.Windows.Forms.Control InfoPanel
        {
            get { return mDialogImp.InfoPanel; }
            set { mDialogImp.InfoPanel = value; }
        }

        /// <summary>
        /// Subclasses should override this property to supply their own default
        /// Directory. 
        /// </summary>
        protected virtual string DefaultPath
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Subclasses should override this property to supply their own string
        /// </summary>
        protected virtual string OpenLibraryButtonToolTipText
        {
            get
            {
                return null;
            }
        }


        /// <summary>
        /// Gets/sets the last directory that was opened by the user.
        /// </summary>
        protected string LastOpenedDirectory
        {
            // The value is stored per concrete dialog type, so each subclass remembers its own
            // folder. It falls back to DefaultPath when nothing is stored.
            get { return (string)CoreApi.Core.DefaultsManager.GetDefault(kFileDialogCategory, this.GetType(), kLastOpenedDirectoryId, DefaultPath); }
            set { CoreApi.Core.DefaultsManager.SetDefault(kFileDialogCategory, this.GetType(), kLastOpenedDirectoryId, value); }
        }

        /// <summary>
        /// The user can select a file on disk or a special string in place of a file name.
        /// When the selection is a special string SelectedFile will return that string.
        /// When the selection is a file on disk SelectedFile will return the path and file
        /// name of the selected file.
        /// When the selection is not valid SelectedFile will return null.
        /// </summary>
        protected string SelectedFilename
        {
            get { return mDialogImp.SelectedFilename; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initializes a new instance of <see cref="LANDEFEN.UI.UILib.FileDialog.OpenLibraryDialog"/>.
        /// </summary>
        protected OpenLibraryDialog()
        {
            mDialogImp = new OpenLibraryDialogImp();

            mDialogImp.FilterString = "IRF files|*.irf";
            mDialogImp.SelectedFilenameChanged += new EventHandler(DialogImp_SelectedFilenameChanged);
            // The virtual property is read from the base constructor, before the subclass
            // constructor has run, so overrides must not depend on subclass fields.
            mDialogImp.OpenLibraryButtonToolTipText = OpenLibraryButtonToolTipText; 
        }

        //*** IDisposable implementation
        public void Dispose()
        {
            mDialogImp.Dispose();
            mDialogImp.SelectedFilenameChanged -= new EventHandler(DialogImp_SelectedFilenameChanged);
        }
		
		/// <summary>
        /// Opens the dialog.
		/// </summary>
        /// <returns>A DialogResult value</returns>
		public OpenLibraryDialogResult ShowDialog()
		{
			return ShowDialog(null);
		}

		/// <summary>
        /// Opens the dialog.
		/// </summary>
        /// <param name="owner">Main window (owner) of the dialog</param>
        /// <returns>A DialogResult value</returns>
        public virtual OpenLibraryDialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            // The base class always returns Cancel. Subclasses override this and call
            // ShowDialogInternal.
            return OpenLibraryDialogResult.Cancel;
        }

        public event EventHandler OpenLibraryButtonClicked
        {
            add { mDialogImp.OpenLibraryButtonClicked += value; }
            remove { mDialogImp.OpenLibraryButtonClicked -= value; }
        }
        #endregion
        #region Internals
        /// <summary>
        /// Sets the dialog's initial directory to be the last opened folder when a valid initial directory has not been selected.
        /// Calls into the internal dialog's implementation of ShowDialog.
        ///  </summary>
        protected System.Windows.Forms.DialogResult ShowDialogInternal(System.Windows.Forms.IWin32Window owner)
        {
            // A stored folder is used only when the caller has not set one.
            if (mDialogImp.InitialDirectory == null)
            {
                mDialogImp.InitialDirectory = LastOpenedDirectory;
            }

            System.Windows.Forms.DialogResult res = mDialogImp.ShowDialog(owner);

            // The current directory is saved even when the dialog is cancelled.
            LastOpenedDirectory = mDialogImp.CurrentDirectory;

            return res;
        }

        /// <summary>
        /// Handles the dialog's SelectedFilenameChanged event
        /// </summary>
        protected virtual void OnSelectedFilenameChanged(EventArgs e)
        {
        }

        private void DialogImp_SelectedFilenameChanged(object sender, System.EventArgs e)
        {
            // Any exception from a subclass handler clears the selection instead of propagating
            // out of the dialog's event.
            try
            {
                OnSelectedFilenameChanged(e);
            }
            catch
            {
                mDialogImp.SelectedFilename = null;
                return;
            }
        }

        private const string kFileDialogCategory = "FileDialogCategory";
        // Peristent Object IDs
        private const string kLastOpenedDirectoryId = "LastOpenedDirectory";

        private OpenLibraryDialogImp mDialogImp;

        #endregion
    }
}

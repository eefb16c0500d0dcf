/*
 * Extends the shared file dialog so that it accepts only existing files. Typed names are split,
 * made absolute, given an extension from the selected filter, and checked for existence and write
 * access. Validation runs in two passes. The FileValidating handler can cancel and show message
 * boxes. Once the input is accepted, the FileValidated handler resolves the same text again and
 * stores the full paths that FileName and FileNames return. When the shell selection becomes a
 * single file, the info panel shows that file's translator preview and option panel, and a file
 * system watcher on that file refreshes them when the file changes or is renamed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.UI.CustomControls;
using static LANDEFEN.CoreApi.Core;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib.FileDialog
{
    public class OpenFileDialog : FileDialog
    {
        /// <summary>
        /// Chooses how CheckFileReadOnly reacts to a file that cannot be opened for writing.
        /// </summary>
        private ReadOnlyFileActions mReadOnlyFileActions;
        /// <summary>
        /// Full path of the single file whose preview is shown, or null when zero or several files
        /// are selected. Watcher events are compared with it to decide whether to refresh.
        /// </summary>
        private string mCurrentFileName;
        private FileInfoPanel mInfoPanel;
        /// <summary>
        /// Full paths accepted by the last successful validation; FileName and FileNames read from
        /// this list.
        /// </summary>
        private IList<string> mFileNames;
        /// <summary>
        /// Watches only the file in mCurrentFileName, so its preview can be refreshed when the file
        /// changes on disk.
        /// </summary>
        private FileSystemWatcher mFSWatcher;
        /// <summary>
        /// Set once the managed cleanup has run, so a second Dispose call does not detach handlers
        /// twice.
        /// </summary>
        private bool mDisposed;
        public ReadOnlyFileActions ReadOnlyFileActions
        {
            get { return mReadOnlyFileActions; }
            set { mReadOnlyFileActions = value; }
        }

        public OpenFileDialog() : base()
        {
            Title = StringTable.OpenFileDialogTitle;
            mInfoPanel = new FileInfoPanel();
            InfoPanel = mInfoPanel;
            
            mFileNames = new List< string>();

            mFSWatcher = new FileSystemWatcher();
            // With the dialog as synchronizing object, the watcher's events are marshalled to the
            // dialog's UI thread, so the handler can touch the info panel.
            mFSWatcher.SynchronizingObject = this;
            // Renamed and Changed share one handler because RenamedEventArgs derives from
            // FileSystemEventArgs.
            mFSWatcher.Renamed += new RenamedEventHandler(FSWatcher_Changed);
            mFSWatcher.Changed += new FileSystemEventHandler(FSWatcher_Changed);

            // Event Handler
            this.FileNamesInternal.BindingListChanged += new BindingListChangedEventHandler<ShellIDList>(this.SelectedFilesChanged);
            this.FileValidating += new CancelEventHandler(OpenFileDialog_FileValidating);
            this.FileValidated += new EventHandler(OpenFileDialog_FileValidated);
            
            this.HelpTopicID = "OpenDialog";        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A repeated Dispose returns here, before base.Dispose is reached again.
                if (mDisposed)
                    return;

                if (this.FileNamesInternal != null)
                {
                    // Removal matches delegates by target and method, so a new delegate instance
                    // detaches the handler added in the constructor.
                    this.FileNamesInternal.BindingListChanged -= new BindingListChangedEventHandler<ShellIDList>(this.SelectedFilesChanged);
                }
                this.FileValidating -= new CancelEventHandler(OpenFileDialog_FileValidating);
                this.FileValidated -= new EventHandler(OpenFileDialog_FileValidated);

                if (mFSWatcher != null)
                {
                    mFSWatcher.Renamed -= new RenamedEventHandler(FSWatcher_Changed);
                    mFSWatcher.Changed -= new FileSystemEventHandler(FSWatcher_Changed);
                    mFSWatcher.Dispose();
                    // Nulled so that the watcher is not touched again after disposal.
                    mFSWatcher = null;
                }

                if (mInfoPanel != null)
                {
                    mInfoPanel.Dispose();
                }

                mDisposed = true;
            }

            base.Dispose(disposing);
        }

        private void SelectedFilesChanged(object sender, BindingListChangedEventArgs<ShellIDList> args)
        {
            // Recomputes the preview for the current shell selection; nothing happens once the
            // info panel is gone.
            if (mInfoPanel != null)
            {
                string[] filenames = GetSelectedFilenames();
                OnSelectedFileNameChanged(filenames);
            }
        }

        public override string FileName
        {
            get
            {
                // Returns the first accepted path, or null before any validation has succeeded.
                if (mFileNames != null && mFileNames.Count > 0)
                    return this.FileNames[0];

                return null;
            }
            set
            {
                // NOTE: Do not use "this.FileName" here; the overridden property would recurse.
                mFileNames.Insert(0, value);
            }
        }


        public override IList<string> FileNames
        {
            // A read-only view over the live list: callers cannot edit it, but they see later
            // validation results through the same object.
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<string>(mFileNames); }

            
        }

        private void OpenFileDialog_FileValidating(object sender, CancelEventArgs e)
        {
            // Another handler has already rejected the input, so no further checks or message
            // boxes are shown.
            if (e.Cancel) return;

            // check whether the text contains extractly file's name
            string filenamesText = this.FilenamesText;
            if (!string.IsNullOrEmpty(filenamesText))
                filenamesText = filenamesText.Trim();
            // With MultiSelect, text such as "a.txt" "b.txt" becomes two names; otherwise the
            // whole trimmed text is one name.
            List<string> textnames = this.SplitFilenames(filenamesText);

            // check file is exist
            List<string> filenames = this.GetFullPathNames(textnames);
            // An empty name list, or any missing file, cancels the dialog. CheckFileExist warns
            // only about the first missing file, using the name as it was typed.
            if (filenames.Count == 0 || !this.CheckFileExist(filenames, textnames))
            {
                e.Cancel = true;
            }

            // check file is read-only
            if (filenames.Count>0 && !this.CheckFileReadOnly(filenames))
            {
                e.Cancel = true;
            }

        }
       
        /// <summary>
        /// Returns true if all files can be opened in read/write mode.
        /// User can se an option for read-only files to ignore, give an error, or give a warning dialog box
        /// </summary>
        /// <param name="filenames"> Array of file paths to attempt to open </param>
        /// <returns></returns>
        private bool CheckFileReadOnly(List<string> filenames)
        {
            // Stays true when checking is off or every file is writable. The first refusal ends
            // the loop, so later files are neither tested nor reported.
            bool canOpenAllFiles = true;
            if (ReadOnlyFileActions != ReadOnlyFileActions.DoNotCheck)
            {
                foreach (string filename in filenames)
                {
                    if (!CanOpenReadWrite(filename))
                    {
                        // For ShowWarning, answering Yes lets the loop continue with the next
                        // file.
                        canOpenAllFiles = ShowReadOnlyMessageBox(filename, this.ReadOnlyFileActions);
                        if (!canOpenAllFiles)
                            break;
                    }
                }
            }

            return canOpenAllFiles;
        }

        /// <summary>
        /// Returns true if user should continue with trying to open the file.  False otherwise.
        /// </summary>
        /// <param name="filename"> The name of the file attempting to open </param>
        /// <param name="action"> What to do if the file cannot be opened </param>
        /// <returns></returns>
        private bool ShowReadOnlyMessageBox(string filename, ReadOnlyFileActions action)
        {
            // ShowError always refuses, ShowWarning asks, and DoNotCheck or any other value
            // accepts the file.
            switch (action)
            { 
                case ReadOnlyFileActions.DoNotCheck:  //Do Nothing
                    return true;
                case ReadOnlyFileActions.ShowError: //Show error dialog
                    V12MessageBox.Show(this, string.Format(StringTable.ReadOnlyErrorMessage, filename), null,
                                 MessageBoxButtons.OK,
                                 MessageBoxIcon.Error,
                                 MessageBoxDefaultButton.Button1);
                    return false;
                case ReadOnlyFileActions.ShowWarning: //show warning dialog
                    DialogResult result = V12MessageBox.Show(this, string.Format(StringTable.ReadOnlyWarningMessage, filename), null,
                                             MessageBoxButtons.YesNo,
                                             MessageBoxIcon.Hand,
                                             MessageBoxDefaultButton.Button2);
                    // No is the default button, so pressing Enter refuses the read-only file.
                    return result == DialogResult.Yes;
                default:
                    return true;
            }                   
        }

        /// <summary>
        /// Returns true if file open gives no exceptions.  False otherwise.
        /// </summary>
        /// <param name="filename"> Filename to try to open in read/write mode </param>
        /// <returns></returns>
        private bool CanOpenReadWrite(string filename)
        {
            try
            {
                // The read-only attribute is checked first. The file is then opened for writing
                // and closed at once. FileShare.ReadWrite means only another handle that denies
                // sharing makes the open fail.
                FileInfo fi = new FileInfo(filename);
                if (fi.IsReadOnly)
                    return false;

                using (FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                { }
                return true;
            }
            catch
            {
                // Any exception, including a missing file or an invalid path, counts as not
                // writable.
                return false;
            }
        }

        /// <summary>
        /// Repeats the split and path resolution used during validation and replaces mFileNames, so
        /// FileName and FileNames reflect only accepted input.
        /// </summary>
        private void OpenFileDialog_FileValidated(object sender, EventArgs e)
        {
            // check whether the text contains extractly file's name
            
            string filenamesText = this.FilenamesText;
            if (!string.IsNullOrEmpty(filenamesText))
                filenamesText = filenamesText.Trim();
            List<string> textnames = this.SplitFilenames(filenamesText);

            // get full path file names
            List<string> filenames = this.GetFullPathNames(textnames);

            mFileNames.Clear();
            foreach (string filename in filenames)
            {
                mFileNames.Add(filename);
            }
        }


        /// <summary>
        /// Splits the input file names into a file collection
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private List<string> SplitFilenames(string text)
        {
            if (text == null)
            {
                throw new ArgumentException("text can not be null.");
            }

            List<string> textnames = new List<string>();

            if (MultiSelect)
            {
                // Quotes, semicolons and commas all separate names. For example, "a.txt" "b.txt"
                // splits into a.txt, a single space and b.txt, and the space entry is then
                // dropped.
                string[] texts = text.Split(new char[] { ';', ',','"' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in texts)
                {
                    // Only an entry that is exactly one space is dropped; longer runs of spaces
                    // are kept as names.
                    if (str != " ")
                        textnames.Add(str);
                }
            }
            else
            {
                // Single selection keeps the text whole, so separators inside a name are not
                // split.
                textnames.Add(text);
            }

            return textnames;
        }

        private List<string> GetFullPathNames(List<string> textnames)
        {
            if (textnames == null)
            {
                throw new ArgumentException("textnames can not be null.");
            }

            List<string> filenames = new List<string>();
            foreach (string textname in textnames)
            {
                string filename = textname;
                // Relative names are resolved against the dialog's current folder before the
                // extension is added.
                if (!Path.IsPathRooted(filename))
                {
                    filename = this.GetCurrentPath(filename);
                }

                filename = this.AppendExtension(filename);

                // Empty names skip EnsureRealPath but are still added, so the result has one entry
                // per input name.
                if (!string.IsNullOrEmpty(filename))
                {
                    filename = this.EnsureRealPath(filename);
                }

                filenames.Add(filename);
            }

            return filenames;
        }

        private string AppendExtension(string filename)
        {
            string realname = filename;
            // Only names without an extension are tried. Each pattern of the selected filter is
            // tested in order, and the first one that names an existing file wins. For example,
            // report with *.txt and *.csv tries report.txt and then report.csv. If no file
            // matches, the name is returned unchanged and the existence check reports it.
            if (!Path.HasExtension(realname))
            {
                AFileNameFilter filter = this.FiltersList.SelectedItem;
                if (filter != null)
                {
                    foreach (string extension in filter.Filters)
                    {
                        string temp = filename + Path.GetExtension(extension);
                        if (File.Exists(temp))
                        {
                            realname = temp;
                            break;
                        }
                    }
                }
            }

            return realname;
        }

        /// <summary>
        /// filenames and textnames must be parallel by index, which GetFullPathNames ensures, so a
        /// warning can show the name as the user typed it.
        /// </summary>
        private bool CheckFileExist(List<string> filenames, List<string> textnames)
        {
            if (filenames ==null)
            {
                throw new ArgumentException("filenames can not be null.");
            }

            bool exist = true;
            for (int m = 0; m < filenames.Count; m++)
            {
                if (!File.Exists(filenames[m]))
                {
                    V12MessageBox.Show(this,
                        string.Format(StringTable.FileNotFoundWarning, textnames[m]), null,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    exist = false;
                    // Stops at the first missing file, so only one warning is shown.
                    break;
                }
            }

            return exist;
        }

        private void OnSelectedFileNameChanged(string[] filenames)
        {
            // A repeated selection of the same single file returns early, so the preview is not
            // rebuilt on every selection event.
            if (filenames.Length == 1 && filenames[0] == mCurrentFileName)
                return;

            mInfoPanel.Preview = null;
            mInfoPanel.OptionPanel = null;

            mCurrentFileName = filenames.Length == 1 ? filenames[0] : null;

            // The watcher is switched off before its path changes. It stays off for empty or
            // multiple selections, or when the path cannot be resolved.
            mFSWatcher.EnableRaisingEvents = false;
            if (mCurrentFileName != null)
            {
                mCurrentFileName = this.EnsureRealPath(mCurrentFileName);

                if (!string.IsNullOrEmpty(mCurrentFileName))
                {
                    UpdateInfo(mCurrentFileName);
                    mFSWatcher.Path = Path.GetDirectoryName(mCurrentFileName);
                    // Directory plus exact file name as filter limits the watcher's events to this
                    // one file.
                    mFSWatcher.Filter = Path.GetFileName(mCurrentFileName);
                    mFSWatcher.EnableRaisingEvents = true;
                }
            }
        }

        private void FSWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Events handled on any thread other than the main thread are ignored and do not touch
            // the panel.
            if (Thread.CurrentThread != ThreadManager.MainThread)
                return;

            if (!string.IsNullOrEmpty(mCurrentFileName) && e.FullPath == mCurrentFileName)
            {
                // Events are paused while the translator reads the file, then resumed.
                mFSWatcher.EnableRaisingEvents = false;
                UpdateInfo(mCurrentFileName);
                mFSWatcher.EnableRaisingEvents = true;
            }
        }

        private void UpdateInfo(string fileName)
        {
            // The extension without its dot, for example txt for C:\a\plan.txt, selects an import
            // translator. Without a translator, the panel keeps whatever it currently shows.
            string extension = Path.GetExtension(fileName).TrimStart(new char[] { '.' });
            FileTranslatorCapabilities fileProperty = FileTranslatorCapabilities.Import;
            AFileTranslator trans = FileTranslatorManager.GetFileTranslator(extension, fileProperty);

            if (trans != null)
            {
                Image preview;
                // A failing preview or option panel is treated as null. A null result leaves the
                // panel as it is: cleared after a selection change, or still showing the previous
                // content on a watcher refresh.
                try
                {
                    preview = trans.GetPreview(fileName);
                }
                catch
                {
                    preview = null;
                }

                Control panel;
                try
                {
                    panel = GetOptionPanel(trans);
                }
                catch
                {
                    panel = null;
                }

                if (preview != null)
                    mInfoPanel.Preview = preview;

                if (panel != null)
                    mInfoPanel.OptionPanel = panel;
            }
        }

        /// <summary>
        /// Overridable hook; ImportFileDialog returns the translator's import options panel
        /// instead.
        /// </summary>
        protected virtual Control GetOptionPanel(AFileTranslator translator)
        {
            Control panel =  translator.GetOpenFileOptionsPanel();
            return panel;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpenFileDialog));
            this.SuspendLayout();
            // 
            // mCurrentComboBox
            // 
            resources.ApplyResources(this.mCurrentComboBox, "mCurrentComboBox");
            // 
            // mFilenameComboBox
            // 
            resources.ApplyResources(this.mFilenameComboBox, "mFilenameComboBox");
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "OpenFileDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    public class ImportFileDialog : OpenFileDialog
    {
        public ImportFileDialog() : base()
        {
            Title = StringTable.ImportFileDialogTitle;
            HelpTopicID = "ImportDialog";
        }

        protected override Control GetOptionPanel(AFileTranslator translator)   
        {
            return translator.GetImportFileOptionsPanel();
        }
    }
}

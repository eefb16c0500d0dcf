/*
 * Extends the file dialog for saving: it renders a small document preview on load, swaps in the
 * chosen format's option panel when the filter changes, and checks the typed name before the
 * dialog closes. FileValidating runs the checks in order (translator options, path length, current
 * folder, directory existence with the default extension appended, a name that is only the
 * extension, overwrite prompt), and the first failure cancels. FileValidated then resolves the
 * same path again and stores it as the single entry of mFileNames, which FileName and FileNames
 * read. FindTranslator maps the selected filter's patterns to a translator able to save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.BitmapApi;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;

using Image = System.Drawing.Image;
using Size = System.Drawing.Size;

namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    /// SaveFileDialog
    /// </summary>
    public class SaveFileDialog : FileDialog
    {
        /// <summary>
        /// Shows both the preview image and the selected format's option panel; this dialog creates
        /// it and disposes it.
        /// </summary>
        private FileInfoPanel mInfoPanel;
        /// <summary>
        /// Resolved target paths, empty until FileValidated fills it or FileName is set.
        /// </summary>
        private IList<string> mFileNames;
        /// <summary>
        /// Current application document
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Document PreviewDocument
        {
            get
            {
                return mPreviewDocument;
            }
            set
            {
                mPreviewDocument = value;
            }
        }
        private Document mPreviewDocument = null;

        /// <summary>
        /// Forwards to the info panel; OnLoad assigns it from GenerateDocumentPreview, so it is
        /// null when there is no document or rendering fails.
        /// </summary>
        public Image Preview
        {
            get
            {
                return mInfoPanel.Preview;
            }
            set
            {
                mInfoPanel.Preview = value;
            }
        }

        /// <summary>
        /// Sets the preview aspect. 1.0 will attempt to fit the document on a square canvas.
        /// Use zero or less to automatically use the paper aspect ratio.
        /// </summary>
        public float PreviewAspect
        {
            get { return mPreviewAspect; }
            set { mPreviewAspect = value; }
        }
        /// <summary>
        /// Negative means derive from the page size on the first preview; GenerateDocumentPreview
        /// stores the derived ratio back here, so later previews reuse it.
        /// </summary>
        private float mPreviewAspect = -1.0f;

        /// <summary>
        /// Constructor
        /// </summary>
        public SaveFileDialog()
            :base()
        {
            // This dialog supplies a missing extension itself, appending DefaultExtension while it
            // resolves the path.
            ValidateFileExtension = false;
            this.mOkButton.Text = StringTable.SaveFileDialogOKButtonText;
            this.mCurrentFolderLabel.Text = StringTable.SaveFileDialogCurrentFolderText;

            mInfoPanel = new FileInfoPanel();
            InfoPanel = mInfoPanel;
            mFileNames = new List<string>();

            // The filter handler refreshes the option panel; the validating handler may cancel,
            // and the validated handler records the resolved path.
            FiltersList.SelectedIndexChanged += SelectedFilterChanged;
            FileValidating += new CancelEventHandler(SaveFileDialog_FileValidating);
            FileValidated += new EventHandler(SaveFileDialog_FileValidated);
            HelpTopicID = "SaveAsDialog";
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // PreviewDocument and SetPreviewNodes must be set before the dialog loads, because the
            // preview is rendered only here.
            Preview = GenerateDocumentPreview();

            // The extension is removed from the initial name, e.g. "plan.abc" becomes "plan",
            // because validation appends the extension of the selected filter.
            if (!string.IsNullOrEmpty(FilenamesText))
                FilenamesText = Path.GetFileNameWithoutExtension(FilenamesText);
            // Mono gives the name box the focus already in base.OnLoad, where Windows selects its
            // text only when the shown dialog focuses it; the shortened name is selected again.
            mFilenameComboBox.SelectAll();
        }

        /// <summary>
        /// Handlers are detached only on an explicit dispose, together with the info panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mInfoPanel != null)
                    mInfoPanel.Dispose();
                FiltersList.SelectedIndexChanged -= SelectedFilterChanged;

                FileValidating -= SaveFileDialog_FileValidating;
                FileValidated -= SaveFileDialog_FileValidated;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// When set, the preview renders only these entities through RenderSwatch rather than the
        /// whole scene; null keeps the full-scene path.
        /// </summary>
        public void SetPreviewNodes(IEnumerable entityList)
        {
            mEntityList = entityList;
        }

        #region Private Methods

        /// <summary>
        /// Height is fixed at 100 pixels and width is 100 divided by the aspect; any exception is
        /// swallowed, so the result is null unless an image was produced.
        /// </summary>
        private Image GenerateDocumentPreview()
        {
            Image previewImage = null;
            try
            {
                Document currentDoc = mPreviewDocument;
                if(currentDoc == null)
                    return null;

                // Aspect is page height over page width, e.g. a 200 by 100 page gives 0.5.
                if (mPreviewAspect < 0.0f)
                {
                    //use paper aspect ratio
                    mPreviewAspect = currentDoc.PageSize.Height / currentDoc.PageSize.Width;
                }
                // With aspect 0.5 the width is 100 / 0.5 = 200, so the preview is 200 by 100; an
                // aspect of 1.0 gives a 100 by 100 square.
                int width = (int)(100.0f / mPreviewAspect);
                int height = 100;

                using (IBitmapRenderer renderer = 
                    ((IBitmapRender)Core.GetService(typeof(IBitmapRender))).CreateRenderer(App.DisplayManager))
                {
                    // Two render paths: a swatch of the chosen entities, or the full scene drawn
                    // into a temporary 32-bit colour bitmap that is copied to a system image.
                    if (mEntityList != null)
                    {
                        previewImage = renderer.RenderSwatch(TimeValue.Zero, currentDoc, mEntityList, null, 1, new Size(width, height),
                            new Size(1, 1), currentDoc.CanvasColor.SystemColor, false);
                    }
                    else
                    {
                        // Call the Swatch function on using ABitmap
                        ABitmapStorage bmpStorage = (ABitmapStorage)((ABitmapManager)Core.GetService(typeof(ABitmapManager)))
                            .CreateStorage(typeof(ColorA32));
                        ((ACLSCompliantBitmapStorage)bmpStorage).Allocate(width, height);
                        // The bitmap storage is released in finally, so it is freed even when
                        // rendering throws.
                        try
                        {
                            renderer.SetRenderScene(TimeValue.Zero, currentDoc, 0, false);
                            renderer.RenderToBitmap((ACLSCompliantBitmapStorage)bmpStorage, false);
                            previewImage = ((ACLSCompliantBitmapStorage)bmpStorage).CopyToSystemBitmap();
                        }
                        finally
                        {
                            ((ACLSCompliantBitmapStorage)bmpStorage).ReleaseRef(true);
                        }
                    }
                }
            }
            catch
            {
                // no-op
            }
            return previewImage;
        }


        private void SelectedFilterChanged(object sender, EventArgs e)
        {
            // The old panel is cleared first, so a filter with no translator leaves no option
            // panel showing.
            mInfoPanel.OptionPanel = null;
            AFileNameFilter selectFilter = FiltersList.SelectedItem;
            if (selectFilter != null)
            {
                AFileTranslator fileTranslator = FindTranslator(selectFilter);
                if (fileTranslator != null)
                {
                    Control controlPanel = fileTranslator.GetSaveFileOptionsPanel();    
                    mInfoPanel.OptionPanel = controlPanel;
                }
            }
        }

        #endregion

        #region FileDialog members
        /// <summary>
        /// Return the first selected filename
        /// </summary>
        public override string FileName
        {
            // Returns the first resolved path, or null before validation has added one.
            get 
            {
                if (mFileNames != null && mFileNames.Count > 0)
                    return FileNames[0];
                return null;
            }
            set
            {
                // Inserts at the front without removing older entries; FileValidated clears the
                // list before adding its path.
                mFileNames.Insert(0, value);
            }
        }

        /// <summary>
        /// Gets file name list
        /// </summary>
        public override IList<string> FileNames
        {
            get
            {
                // A read-only wrapper over the live list, so later validation changes show through
                // it.
                return new ReadOnlyCollection<string>(mFileNames);
            }
            
        }

        private void SaveFileDialog_FileValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // An earlier handler already cancelled, so the remaining checks and their messages are
            // skipped.
            if (e.Cancel)
            {
                return;
            }

            AFileNameFilter selectFilter = FiltersList.SelectedItem;
            if (selectFilter != null)
            {
                AFileTranslator fileTranslator = FindTranslator(selectFilter);
                if (fileTranslator != null)
                {
                    string errorMsg = string.Empty;
                    bool showMsg = false;
                    // A failure always cancels; the dialog shows errorMsg itself only when the
                    // translator leaves showMsg false.
                    if (!fileTranslator.ValidateSaveOptions(ref errorMsg, ref showMsg))
                    {
                        if (!showMsg)
                            V12MessageBox.Show(this, errorMsg);
                        e.Cancel = true;
                        return ;
                    }
                }
            }   

            // CheckMaxPath fails for any name GetFullPath rejects, not only one that is too long.
            if (!CheckMaxPath(FilenamesText))
            {
                // Long text is cut for the message: 257 characters plus "..." gives 260; shorter
                // text is shown whole.
                string shortText = (FilenamesText.Length < 260) ? FilenamesText : FilenamesText.Substring(0, 257) + "...";
                V12MessageBox.Show(string.Format(StringTable.PathTooLongWarning, shortText), null,
                    MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, true);
                e.Cancel = true;
                return;
            }

            //Show warning if current folder is not available
            if (!Path.IsPathRooted(FilenamesText)
                && string.IsNullOrEmpty(GetCurrentPath(FilenamesText)))
            {
                V12MessageBox.Show(string.Format(StringTable.FolderNotAvailableWarning), null,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
                return;
            }

            // An empty result means the directory does not exist or the name could not be
            // resolved.
            string path = CheckPathValid(FilenamesText);
            if (string.IsNullOrEmpty(path))
            {
                V12MessageBox.Show(this, string.Format(StringTable.PathNotFoundWarning, FilenamesText)
                    , null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
                return ;
            }
            else
            {
                // Catches a name that resolves to only the extension, e.g. "C:\work\" becomes
                // "C:\work\.abc", whose file name equals ".abc".
                if (Path.GetFileName(path) == DefaultExtension)
                {
                    V12MessageBox.Show(string.Format(StringTable.InvalidFileNameWarning, path),
                        null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return ;
                }
                else if (!OverrideExistFile(path))
                {
                    e.Cancel = true;
                    return;
                }   
            }
        }

        /// <summary>
        /// Returns true when GetFullPath accepts the name and false on any exception it throws.
        /// </summary>
        private bool CheckMaxPath(string filename)
        {
            ThrowHelper.CheckArgumentNull(filename, nameof(filename));

            try
            {
                var lFullPath = Path.GetFullPath(filename);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void SaveFileDialog_FileValidated(object sender, EventArgs e)
        {
            // The list is rebuilt from the text, so FileNames holds at most this one path.
            mFileNames.Clear();
            string path = CheckPathValid(FilenamesText);
            if (!string.IsNullOrEmpty(path))
            {
                mFileNames.Add(path);
            }
        }

        /// <summary>
        /// If filename has no path, return the correct path in current folder
        /// If filename has directory, directory must be exist
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string CheckPathValid(string filename)
        {
            // This check runs before the try block, so an empty name throws to the caller instead
            // of returning an empty string.
            ThrowHelper.CheckStringNullOrEmpty(filename, nameof(filename));

            string validatePath = string.Empty;
            try
            {
                if (HasDirectory(filename))
                {
                    validatePath = CheckFullPathValid(filename);
                }
                else
                {
                    validatePath = CheckCurrentPathValid(filename);
                }

                // A path whose directory name is null, such as a drive root, is treated as
                // invalid.
                if (!string.IsNullOrEmpty(validatePath)
                    && Path.GetDirectoryName(validatePath) == null)
                {
                    validatePath = string.Empty;
                }
            }
            catch (System.Exception)
            {
                validatePath = string.Empty;
            }

            return validatePath;
        }

        private bool HasDirectory(string filename)
        {
            ThrowHelper.CheckStringNullOrEmpty(filename, nameof(filename));
            // "plan.abc" has no directory and resolves against the current folder; "sub\plan.abc"
            // or "C:\work\plan.abc" does.
            string path = Path.GetDirectoryName(filename);

            return !string.IsNullOrEmpty(path);
        }

        /// <summary>
        /// If directory is not exist, an empty string is returned
        /// If directory is ok, return path it self
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string CheckFullPathValid(string filename)
        {
            if (filename == null)
            {
                throw new ArgumentException("filename can not be null.");
            }

            //check if directory is exist
            string validatePath = string.Empty;
            // Only an existing directory yields a path; otherwise the empty string is returned.
            string directory = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
            {
                // If IsCurrentExtension rejects "C:\work\plan.txt" while DefaultExtension is
                // ".abc", the result is "C:\work\plan.txt.abc".
                if (!Path.HasExtension(filename)
                    || !IsCurrentExtension(filename))
                {
                    filename += DefaultExtension;
                }
                validatePath = filename;
            }

            return validatePath;
        }

        /// <summary>
        /// If filename has no extension, return the path with extension.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string CheckCurrentPathValid(string filename)
        {
            ThrowHelper.CheckStringNullOrEmpty(filename, nameof(filename));
            string validatePath = string.Empty;
            // A name without an extension, e.g. "plan", becomes "plan.abc" and is then resolved in
            // the current folder through GetCurrentPath.
            if (!Path.HasExtension(filename)
                || !IsCurrentExtension(filename))
            {
                filename += DefaultExtension;
            }

            validatePath = GetCurrentPath(filename);

            return validatePath;
        }

        private bool OverrideExistFile(string filename)
        {
            bool override_file = true;

            // A file that does not exist needs no prompt and passes.
            if (File.Exists(filename))
            {
                //ask if user want to override the existed file
                DialogResult dialogResult = V12MessageBox.Show(this, 
                    string.Format(StringTable.OverrideExistFileWarning, filename),
                    null, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button3);

                // Only Yes allows the overwrite; No and Cancel both refuse, and Cancel is the
                // default button.
                if (dialogResult != DialogResult.Yes)
                {
                    override_file = false;
                }
            }

            return override_file;
        }

        /// <summary>
        /// Extension of the first pattern of the selected filter
        /// </summary>
        private string DefaultExtension { get{ return Path.GetExtension(FiltersList.SelectedItem.Filters[0]); } }

        #endregion
        /// <summary>
        /// Find file translator
        /// </summary>
        /// <param name="selectedFilter">current selected filter</param>
        /// <returns></returns>
        private AFileTranslator FindTranslator(AFileNameFilter selectedFilter)
        {
            // Patterns are tried in order, and the first one whose extension has a translator able
            // to save wins; null means none matched.
            AFileTranslator fileTranslator = null;
            foreach (string filter in selectedFilter.Filters)
            {
                string extension = System.IO.Path.GetExtension(filter);
                if (!string.IsNullOrEmpty(extension))
                {
                    // Path.GetExtension returns text starting with '.', so "*.abc" gives ".abc"
                    // and then "abc" for the lookup.
                    int index = extension.IndexOf("."); //substring after first '.'
                    if (index != (extension.Length - 1))
                    {
                        extension = extension.Substring(index + 1);
                    }
                    else
                    {
                        extension = null;
                    }
                }
                if (!string.IsNullOrEmpty(extension))
                {
                    fileTranslator = FileTranslatorManager.GetFileTranslator(extension, FileTranslatorCapabilities.SaveFile);

                    if (fileTranslator != null)
                    {
                        break;
                    }
                }
            }

            return fileTranslator;
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveFileDialog));
            this.SuspendLayout();

            //
            // mCurrentComboBox
            //
            resources.ApplyResources(this.mCurrentComboBox, "mCurrentComboBox");
            // 
            // SaveFileDialog
            // 
            this.AcceptButton = this.mOkButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.mCancelButton;
            this.Name = "SaveFileDialog";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Set by SetPreviewNodes; null makes the preview render the whole scene.
        /// </summary>
        private IEnumerable mEntityList = null;

    }

    public class ExportFileDialog : SaveFileDialog
    {
        /// <summary>
        /// The export dialog shares all of the save dialog, its Save button and folder label
        /// included.
        /// </summary>
        public ExportFileDialog() : base()
        {
        }
    }
}

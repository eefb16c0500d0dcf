/*
 * Implements a modal file-selection form that browses shell folders held as ShellIDList values and
 * hands back the chosen names when OK succeeds. The form owns the shared state: current folder,
 * selected items, file filters, places, recent folders, folder tree and back history. The nested
 * BrowserUI, PlaceListUI and FileInfoUI objects subscribe to its controls and events and keep each
 * view in step with that state. Folder changes go through the CurrentFolder setter, which raises
 * CurrentFolderChanging so the browser can load the folder or cancel, then CurrentFolderChanged so
 * history, tree, places, buttons and the process working directory follow. On load the saved
 * filter index is restored and a starting folder is chosen through a chain of fallbacks; OK runs
 * PreCheck and the validation events, and closing saves the place list and, after OK, the recent
 * folders.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using static LANDEFEN.UI.CustomControls.Win32;

namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    /// Represents File Dialog
    /// </summary>
    public class FileDialog : SmartForm
    {
        /// <summary>
        /// Starts as true, so names typed with an extension are checked against the filters by
        /// ExtensionCheck. When false, ExtensionCheck accepts any name without consulting the
        /// filter list.
        /// </summary>
        private bool mValidateFileExtension = true;

        #region fields

        // Data Members.
        ShellIDList mCurrentFolder;
        /// <summary>
        /// Items currently selected in the browser, stored relative to the current folder.
        /// OnBrowserSelectionChanged and MultiSelectionDefaultCommand add clones, and
        /// BrowserUI.FilenamesChanged disposes entries when the list reports them as removed, so
        /// the list owns what it holds.
        /// </summary>
        CustomControls.BindingList<ShellIDList> mFilenames;
        /// <summary>
        /// Helper that wires the browser, toolbar, filter combo and folder combos to this form;
        /// created in InitializeUI and disposed in UninitializeUI.
        /// </summary>
        BrowserUI mBrowserUI;
        /// <summary>
        /// Helper that connects the places view and its menus to Places and CurrentFolder; created
        /// and disposed together with the other UI helpers.
        /// </summary>
        PlaceListUI mPlaceListUI;
        /// <summary>
        /// Helper that installs the default information panel; its Dispose releases that panel.
        /// </summary>
        FileInfoUI mFileInfoUI;
        /// <summary>
        /// Back history of visited folders. BrowserUI.CurrentFolderChanged adds entries, the Back
        /// button calls GoBack, and its change event toggles the Back button.
        /// </summary>
        BrowseHistory mBrowseHistory;
        /// <summary>
        /// Recent folders loaded lazily from stored defaults; the first one that still exists can
        /// become the starting folder, and the current folder is added and saved when the dialog
        /// closes with OK.
        /// </summary>
        RecentFolderList mRecentFolders;
        /// <summary>
        /// Folder chain shown in mCurrentComboBox; BrowserUI feeds it a clone of each new current
        /// folder and GoUp asks it for the parent.
        /// </summary>
        FolderTreeList mFolderTreeList;
        /// <summary>
        /// Places shown in mPlacesListView; its History item is the folder where New Folder stays
        /// disabled.
        /// </summary>
        ShellPlacesList mShellPlaces;
        /// <summary>
        /// File filters shown in the file type combo; the selected one drives the browser filter
        /// and the MRU list in the filename box.
        /// </summary>
        FileFiltersList mFilters;

        /// <summary>
        /// Topic passed to the help action when F1 is pressed; null leaves help to the base form.
        /// </summary>
        string mHelpTopicID;
        /// <summary>
        /// Second choice for the starting folder, after the folder taken from FileName; also the
        /// directory restored on OK when RestoreDirectory is set.
        /// </summary>
        string mInitialDirectory;
        /// <summary>
        /// Holds the last value given to MultiSelect; the getter reads the browser instead of this
        /// field.
        /// </summary>
        bool mAllowMultiple;
        bool mRestoreDirectory;
        /// <summary>
        /// Backing field for DefaultDirectory; filled on first read when null or empty.
        /// </summary>
        string mDefaultDirectory;
        /// <summary>
        /// Defaults group under which the selected filter index is stored.
        /// </summary>
        const string kFileDialogCategory = "FileDialogCategory";
        /// <summary>
        /// Key suffix appended to mCategory, so a category of "Export" stores its filter index
        /// under "ExportFilterIndex".
        /// </summary>
        const string kFilterIndex = "FilterIndex";
        /// <summary>
        /// Null until Category is set; SaveDefaults and LoadDefaults do nothing while it is null or
        /// empty.
        /// </summary>
        string mCategory;

        /// <summary>
        /// Gets/Sets the category for current dialog. Will be used for last time search.
        /// </summary>
        public string Category
        {
            get
            {
                return mCategory;
            }
            set
            {
                // Null or empty input throws, so once a category is set it can be changed but not
                // cleared through this property.
                ThrowHelper.CheckStringNullOrEmpty(value, "Category");
                mCategory = value;
                if (mBrowserListView != null)
                    mBrowserListView.Category = value;
                // Passing the category on makes RecentFolderList reload from the new category's
                // stored list if it has already been loaded.
                if (this.RecentFolders != null)
                    this.RecentFolders.Category = value;
            }
        }

        #endregion fields

        #region constructors

        /// <summary>
        /// Creates the file dialog.
        /// </summary>
        public FileDialog()
        {
            // Order matters: InitializeComponent creates the controls, InitializeData creates the
            // lists, and InitializeUI builds helpers that subscribe to both, so running
            // InitializeUI earlier would reach null controls or lists.
            InitializeComponent();
            InitializeData();
            InitializeUI();
        }

        #endregion constructors

        #region events

        /// <summary>
        /// Represent FileValidating event.
        /// </summary>
        protected event CancelEventHandler FileValidating;

        /// <summary>
        /// Represent FileValidated event.
        /// </summary>
        protected event EventHandler FileValidated;

        #endregion events

        #region properties
        // Public Properties.
        /// <summary>
        /// The file extension checking flag.
        /// </summary>
        public bool ValidateFileExtension
        {
            get { return mValidateFileExtension; }
            set { mValidateFileExtension = value; }
        }

        /// <summary>
        /// The filter string of current dialog. 
        /// </summary>
        public string Filter
        {
            // Uses the "description|pattern|description|pattern" form; reading joins the current
            // filters, and setting replaces all of them, clears them for a blank string, or throws
            // for an odd number of parts.
            get { return mFilters.FilterString; }
            set { mFilters.FilterString = value; }
        }

        /// <summary>
        /// The current file filter index. 
        /// </summary>
        public int FilterIndex
        {
            get
            {
                // Index into the filter selection list; the setter below rejects negative values
                // and leaves any upper-bound check to that list.
                return mFilters.SelectedIndex;
            }
            set
            {
                if (value < 0)
                    throw new ArgumentException();
                mFilters.SelectedIndex = value;
            }
        }

        /// <summary>
        /// The flag to restore current directory. 
        /// </summary>
        public bool RestoreDirectory
        {
            get { return mRestoreDirectory; }
            set { mRestoreDirectory = value; }
        }

        /// <summary>
        /// The initial directory path.
        /// </summary>
        public string InitialDirectory
        {
            // Read only while the dialog loads, after the FileName step has failed to give an
            // existing folder, and again on OK when RestoreDirectory is set.
            get { return mInitialDirectory; }
            set { mInitialDirectory = value; }
        }

        /// <summary>
        /// The default folder.
        /// </summary>
        public string DefaultDirectory
        {
            get
            {
                // The first read that finds the field null or empty stores the user's Personal
                // folder path, and later reads return that stored value.
                if (string.IsNullOrEmpty(mDefaultDirectory))
                    mDefaultDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return mDefaultDirectory;
            }
            set { mDefaultDirectory = value; }
        }

        /// <summary>
        /// Selected filename.
        /// </summary>
        public virtual string FileName
        {
            // The base dialog returns null and ignores assignments, so InitializeCurrentFolder
            // skips its FileName step unless a derived dialog overrides this.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Selected filenames.
        /// </summary>
        public virtual IList<string> FileNames
        {
            // Returns null here; derived dialogs can build the list from GetSelectedFilenames.
            get { return null; }
        }

        /// <summary>
        /// The title shown in dialog.
        /// </summary>
        public string Title
        {
            // The title is the form's Text.
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Information panel.
        /// </summary>
        public System.Windows.Forms.UserControl InfoPanel
        {
            // Forwards to the info container; FileInfoUI assigns a ShellIDListInfoPanel during
            // construction, and a caller may replace it.
            get { return mInfoContainer.InfoPanel; }
            set { mInfoContainer.InfoPanel = value; }
        }

        /// <summary>
        /// Indicates whether multi selection is enabled.
        /// </summary>
        public virtual bool MultiSelect
        {
            // The getter reports the browser's flag, while the setter stores the value in
            // mAllowMultiple and pushes it to the browser.
            get { return mBrowserListView.SupportMultiSelection; }
            set
            {
                mAllowMultiple = value;
                mBrowserListView.SupportMultiSelection = mAllowMultiple;
            }
        }

        /// <summary>
        /// Add filter.
        /// </summary>
        /// <param name="extension"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public int AddFilter(string extension, string description)
        {
            // A position of -1 means append to the end of the filter list.
            return AddFilter(extension, description, -1);
        }

        /// <summary>
        /// Add filter.
        /// </summary>
        /// <param name="extension"></param>
        /// <param name="description"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public int AddFilter(string extension, string description, int position)
        {
            // Wraps the single extension in a one-element array and uses the array overload.
            return AddFilter(new string[] { extension }, description, position);
        }

        /// <summary>
        /// Add filter.
        /// </summary>
        /// <param name="extensions"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public int AddFilter(string[] extensions, string description)
        {
            // Appends, as position -1 does in the overload below.
            return AddFilter(extensions, description, -1);
        }

        /// <summary>
        /// Add filter.
        /// </summary>
        /// <param name="extensions"></param>
        /// <param name="description"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public int AddFilter(string[] extensions, string description, int position)
        {
            // The filter is built from the description and extensions before deciding where it
            // goes in the list.
            AFileNameFilter filter = AFileNameFilter.CreateFilter(description, extensions);

            // Append returns the new last index, for example 2 when two filters already existed.
            // Any other position is inserted and returned unchanged. FileFiltersList resets the
            // selection to the first filter on every append, and on an insert only when its count
            // is zero at that point.
            if (position == -1)
            {
                mFilters.Add(filter);
                return mFilters.Count - 1;
            }

            mFilters.Insert(position, filter);

            return position;
        }

        /// <summary>
        /// Indicates whether or not hidden files are displayed.
        /// </summary>
        public bool ShowHiddenFiles
        {
            // Passed straight to the browser, which the form's layout code starts with hidden
            // files shown.
            get { return mBrowserListView.ShowHiddenFiles; }
            set { mBrowserListView.ShowHiddenFiles = value; }
        }

        /// <summary>
        /// Raised by the CurrentFolder setter before the folder is stored; handlers may set Cancel,
        /// and BrowserUI does so when the browser cannot open the folder.
        /// </summary>
        internal event EventHandler<ShellIDListChangingEventArgs> CurrentFolderChanging;
        /// <summary>
        /// Raised after the new folder is stored; BrowserUI and PlaceListUI both listen to update
        /// buttons, history, tree and the selected place.
        /// </summary>
        internal event EventHandler<ShellIDListChangedEventArgs> CurrentFolderChanged;
        #endregion properties

        #region methods

        /// <summary>
        /// Raises CurrentFolderChanging event.
        /// </summary>
        /// <param name="args"></param>
        internal virtual void OnCurrentFolderChanging(ShellIDListChangingEventArgs args)
        {
            // CancelFolderChange raises this repeatedly while walking up a folder path, so
            // handlers must tolerate being asked again with a shortened list.
            if (this.CurrentFolderChanging != null)
                this.CurrentFolderChanging(this, args);
        }

        /// <summary>
        /// Raises CurrentFolderChanged event.
        /// </summary>
        /// <param name="args"></param>
        internal virtual void OnCurrentFolderChanged(ShellIDListChangedEventArgs args)
        {
            // Handlers run before the working directory changes. The process working directory
            // then follows the new folder only when it maps to an existing file system path;
            // folders without a path are skipped and an IOException leaves the old directory in
            // place.
            if (this.CurrentFolderChanged != null)
                this.CurrentFolderChanged(this, args);

            string path = ShellIDList.GetPath(this.CurrentFolder);
            if (!string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path))
            {
                try
                {
                    Environment.CurrentDirectory = path;
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

        /// <summary>
        /// Raises FileValidating event.
        /// </summary>
        /// <param name="args"></param>
        internal virtual void OnFileValidating(CancelEventArgs args)
        {
            // Does nothing if the arguments are already cancelled; OkButtonClick always passes a
            // fresh uncancelled instance.
            if (!args.Cancel && FileValidating != null)
                FileValidating(this, args);
        }

        /// <summary>
        /// Checks if the given filename is valid.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool CheckExtension(string item)
        {
            // Null throws here rather than returning false.
            ThrowHelper.CheckArgumentNull(item, "item");

            // A name without an extension passes; one with an extension passes only if some filter
            // includes it, so "report" passes while "report.xyz" needs a filter that includes it.
            return !System.IO.Path.HasExtension(item) || ContainsExtension(item);
        }

        /// <summary>
        /// Checks whether the file name is valid, including with and without extension. 
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        protected bool ContainsExtension(string filename)
        {
            bool result = false;
            // Every filter is tried, not just the selected one, stopping at the first that
            // includes the name; an empty filter list gives false.
            foreach (AFileNameFilter filter in FiltersList)
            {
                result = filter.IncludeFile(filename);
                if (result)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Indicates whether the file extension is in current filter scope.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        protected bool IsCurrentExtension(string filename)
        {
            // Only the selected filter counts here, unlike ContainsExtension.
            return FiltersList.SelectedItem.IncludeFile(filename);
        }

        /// <summary>
        /// Checks the current directory and filename and do some necessary operations.
        /// </summary>
        /// <returns></returns>
        bool PreCheck()
        {
            // Returns true only when the typed text names a file that passes the extension check;
            // navigation, wildcard filtering, blank text and every error return false, so
            // OkButtonClick leaves the dialog open.
            bool result = false;
            try
            {
                // Leading and trailing spaces are removed before parsing; text that is then empty
                // ends the check with false.
                string filename = mFilenameComboBox.Text.Trim();
                if (string.IsNullOrEmpty(filename))
                    return result;

                // Parses the given filename.
                ParseResult parseResult = FilenameParser.Parse(this, filename, (ShellIDList)this.CurrentFolder.Clone());

                // A wildcard entry only refilters the view, and the dialog stays open.
                if (parseResult.IsWildcard)
                {
                    // Only the browser's own filter is replaced, so the filter list and the file
                    // type combo keep their selection until the user picks a type again.
                    ApplyWildcard(parseResult.RemainText);
                    return result;
                }

                // A drive letter that does not exist becomes an exception, which the catch below
                // shows as a warning before returning false.
                if (parseResult.IsLetterDrive && !parseResult.IsExistDrive)
                    throw new System.IO.DriveNotFoundException(string.Format(StringTable.PathNotFoundWarning, parseResult.RemainText));

                // For a result that is not a file name but still has remaining text, text made
                // only of dots such as "." or ".." is let through, and anything else is reported
                // as an invalid name.
                if (!parseResult.IsFilename && !string.IsNullOrEmpty(parseResult.RemainText))
                {
                    // Checks the \\?\ special syntax, we allow place to handle this case.
                    if (parseResult.RemainText.TrimStart(new char[] { '.' }).Length > 0)
                        throw new InvalidNameException(string.Format(StringTable.InvalidFileNameWarning, parseResult.RemainText));
                }
                // Moves to the parsed target folder through the setter, which may refuse or
                // redirect it, and then leaves only the parser's remaining text in the filename
                // box.
                this.CurrentFolder = parseResult.TargetFolder;
                this.FilenamesText = parseResult.RemainText;

                // Entering a folder therefore navigates and returns false, while a file name must
                // also pass ExtensionCheck, which shows its own error when it fails.
                result = parseResult.IsFilename && ExtensionCheck(parseResult.RemainText);
            }
            catch (Exception e)
            {
                // Any exception from parsing, navigation or the checks is shown as a warning
                // message, and the method falls through to return false.
                V12MessageBox.Show(e.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return result;
        }

        /// <summary>
        /// Applies the wildcard to filter.
        /// </summary>
        /// <param name="wildcard"></param>
        void ApplyWildcard(string wildcard)
        {
            // Add wildcard string as filter.
            mBrowserListView.Filter = AFileNameFilter.CreateFilter("auto filter", new string[] { wildcard });
        }

        /// <summary>
        /// Checks if the given filename list are valid.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        bool IsValidFilename(string[] items)
        {
            // Create invalid char array.
            char[] invalid = System.IO.Path.GetInvalidFileNameChars();
            // Each entry's file-name part must be non-empty and free of invalid characters; the
            // first failure returns false, and an empty array returns true.
            foreach (string f in items)
            {
                string filename = System.IO.Path.GetFileName(f);
                if (string.IsNullOrEmpty(filename) || filename.IndexOfAny(invalid)
                   > -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks whether the given file extention match filter.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        bool ExtensionCheck(string item)
        {
            // With validation off the name is accepted as is; otherwise a failing name produces an
            // error box naming it and false is returned.
            bool result = true;
            if (ValidateFileExtension)
            {
                result = CheckExtension(item);
                if (!result)
                {
                    V12MessageBox.Show(this,
                        string.Format(StringTable.FileTypeNotSupportedWarning, item),
                        null,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks whether the given item list contain wildcard.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        bool IsWildcard(string[] items)
        {
            // Every item WildcardMatcher accepts is collected; if there is at least one, the
            // browser filter becomes a single filter over all of them, and the return value says
            // whether any were found.
            bool hasWildcard = false;
            List<string> wildcards = new List<string>();
            Array.ForEach(items, name =>
                {
                    if (WildcardMatcher.IsValid(name))
                    {
                        hasWildcard = true;
                        wildcards.Add(name);
                    }
                });

            if (hasWildcard)
            {
                // Add wildcard strings as filter.
                mBrowserListView.Filter = AFileNameFilter.CreateFilter("auto filter", wildcards.ToArray());
            }
            return hasWildcard;
        }

        /// <summary>
        /// Splits item list from text.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        static string[] SplitFilenames(string text)
        {
            // Splits on semicolons, commas and quotes and drops empty pieces but not blanks, so
            // the text "a.txt" "b.txt" with its quotes gives "a.txt", " " and "b.txt".
            string[] items = text.Split(new char[] { ';', ',', '"' }, StringSplitOptions.RemoveEmptyEntries);
            return items;
        }

        /// <summary>
        /// Raises FileValidated event.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnFileValidated(EventArgs args)
        {
            // OkButtonClick raises this after setting DialogResult to OK and before restoring the
            // directory and saving defaults.
            if (FileValidated != null)
                FileValidated(this, args);
        }

        #endregion methods

        /// <summary>
        /// Provides access to internal filters list in the UI.
        /// </summary>
        protected FileFiltersList FiltersList
        {
            get { return mFilters; }
        }

        #region business logic

        #region currentfolder support

        /// <summary>
        /// Provides the ability to set/get the current folder.
        /// </summary>
        protected ShellIDList CurrentFolder
        {
            // Holds the list object assigned last; BrowserUI, PlaceListUI and history entries pass
            // clones in, and the setter may dispose the previous list, so callers should not keep
            // using an object they passed in.
            get { return mCurrentFolder; }
            set
            {
                #region input checking
                // Only folders with a file system path are checked here. A path whose directory
                // does not exist shows an error and returns without changing anything or raising
                // events, and a malformed path is recorded through Core.CER and rethrown.
                string path = ShellIDList.GetPath(value);
                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(path);
                        if (!folder.Exists)
                        {
                            V12MessageBox.Show(string.Format(StringTable.FolderUnaccessibleWarning, path),
                                null,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
                            return;
                        }
                    }
                    catch (ArgumentException)
                    {
                        Core.CER.AddCDATA(string.Format("Invalid Path: {0}", path));
                        throw;
                    }
                }
                #endregion
                // Assigning a folder equal to the current one does nothing; the events run only
                // for the first folder or a different one.
                ShellIDList newIDList = value;
                // Verifies whether the folder need to change.
                if (mCurrentFolder == null ||
                    (mCurrentFolder != null && !mCurrentFolder.Equals(newIDList)))
                {
                    // Apply change, this step plugins will do folder filtering.
                    ShellIDListChangingEventArgs changingArgs = new ShellIDListChangingEventArgs(newIDList);
                    // If any changing handler cancels, CancelFolderChange is run on the current
                    // folder, not the requested one, and its result becomes the new folder.
                    OnCurrentFolderChanging(changingArgs);
                    if (changingArgs.Cancel)
                    {
                        // If the folder was filtered, should return the first folder in this
                        // folder path can be changed.
                        // For example, c:\foo\bar, foo is filtered, the result should be c:\.
                        newIDList = this.CancelFolderChange(mCurrentFolder);
                    }
                    // Use the possibly reset folder ID list as new folder
                    ShellIDListChangedEventArgs changedArgs =
                            new ShellIDListChangedEventArgs(mCurrentFolder, changingArgs.Cancel);
                    // The field is assigned before CurrentFolderChanged is raised, so handlers
                    // already see the new folder, while the event arguments carry the old list and
                    // whether the change was cancelled.
                    mCurrentFolder = newIDList;
                    OnCurrentFolderChanged(changedArgs);
                    // This compares references, not values. It is true only if a
                    // CurrentFolderChanged handler assigned CurrentFolder again during the call above.
                    // In that case the old list is disposed here; otherwise it is left alone,
                    // because the history entry clones it and other holders may still use it.
                    if (changedArgs.OldShellIDList != null && (object)mCurrentFolder != (object)newIDList)
                        changedArgs.OldShellIDList.Dispose();
                }
            }
        }

        /// <summary>
        /// Handles case where a folder change has been canceled.
        /// </summary>
        /// <param name="currentFolder"></param>
        /// <returns></returns>
        ShellIDList CancelFolderChange(ShellIDList currentFolder)
        {
            // With no current folder there is nothing to walk up from, and null is returned.
            if (currentFolder == null)
                return null;

            // RemoveLastID trims this same object in place, so the caller's list is shortened. The
            // loop asks handlers again after each removal, so if they reject \a\b and \a but
            // accept the root, two IDs are removed; it ends when RemoveLastID returns false even
            // if the last answer was still a cancel.
            ShellIDList newFolder = currentFolder;
            ShellIDListChangingEventArgs args = new ShellIDListChangingEventArgs(newFolder);
            OnCurrentFolderChanging(args);
            while (args.Cancel && newFolder.RemoveLastID())
            {
                args.Cancel = false;
                this.OnCurrentFolderChanging(args);
            }

            return newFolder;
        }
        #endregion

        /// <summary>
        /// Provides access to filenames text in the UI.
        /// </summary>
        protected string FilenamesText
        {
            get
            {
                return mFilenameComboBox.Text;
            }

            set
            {
                mFilenameComboBox.Text = value;
            }
        }

        /// <summary>
        /// Provides access to filename list internal.
        /// </summary>
        protected CustomControls.BindingList<ShellIDList> FileNamesInternal
        {
            get { return mFilenames; }
        }

        /// <summary>
        /// Provides access to folder tree internally.
        /// </summary>
        internal FolderTreeList FolderTree
        {
            get { return mFolderTreeList; }
        }

        /// <summary>
        /// Provides internal access to browser history list.
        /// </summary>
        internal BrowseHistory History
        {
            get { return mBrowseHistory; }
        }

        /// <summary>
        /// Provides access to internal place list in the UI.
        /// </summary>
        protected internal ShellPlacesList Places
        {
            get { return mShellPlaces; }
        }

        /// <summary>
        /// Provides access to recent folder list internal.
        /// </summary>
        protected RecentFolderList RecentFolders
        {
            get { return mRecentFolders; }
        }

        #endregion business logic

        #region default methods

        /// <summary>
        /// Releases the resources used by the dialog.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The teardown of the helpers and history runs only when disposing and when the
            // components container exists, which InitializeComponent always creates; the base form
            // is disposed last.
            if (disposing && components != null)
            {
                components.Dispose();
                UninitializeData();
                UninitializeUI();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The helpers are built after the controls and lists exist; PlaceListUI binds the places
        /// view and FileInfoUI installs the default information panel, and only then are the
        /// form-level events wired.
        /// </summary>
        void InitializeUI()
        {
            mBrowserUI = new BrowserUI(this);
            mPlaceListUI = new PlaceListUI(this);
            mFileInfoUI = new FileInfoUI(this);

            WireEvents();
        }

        /// <summary>
        /// Events are removed before the helpers are disposed, so no handler runs on a disposed
        /// helper.
        /// </summary>
        void UninitializeUI()
        {
            UnwireEvents();

            mBrowserUI.Dispose();
            mPlaceListUI.Dispose();
            mFileInfoUI.Dispose();
        }

        /// <summary>
        /// All lists are created before InitializeUI so the helpers can subscribe to them.
        /// </summary>
        void InitializeData()
        {
            mFilenames = new CustomControls.BindingList<ShellIDList>();
            mFilters = new FileFiltersList();
            mShellPlaces = new ShellPlacesList();
            mFolderTreeList = new FolderTreeList();
            mRecentFolders = new RecentFolderList();

            mBrowseHistory = new BrowseHistory();
        }

        /// <summary>
        /// Only the browse history is disposed here; the other lists have no release step in this
        /// form.
        /// </summary>
        void UninitializeData()
        {
            mBrowseHistory.Dispose();
        }

        /// <summary>
        /// Recent list changes are mirrored into the recent combo, and history changes turn the
        /// Back button on or off.
        /// </summary>
        void WireEvents()
        {
            this.RecentFolders.BindingListChanged += new BindingListChangedEventHandler<ShellIDList>(RecentFolderListChangedHandler);

            mBrowseHistory.BrowserHistoryChanged += new EventHandler<BrowserHistoryChangedEventArgs>(BrowserHistoryChangedHandler);
        }

        private void RecentFolders_SelectedIndexChanged(object sender, EventArgs e)
        {
            mRecentComboBox.SelectedIndex = this.RecentFolders.SelectedIndex;
        }

        void UnwireEvents()
        {
            this.RecentFolders.BindingListChanged -= new BindingListChangedEventHandler<ShellIDList>(RecentFolderListChangedHandler);

            mBrowseHistory.BrowserHistoryChanged -= new EventHandler<BrowserHistoryChangedEventArgs>(BrowserHistoryChangedHandler);
        }

        /// <summary>
        /// Handles FileDialog form load event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // The base form loads first, and the application's icon is copied only outside the
            // designer, where the application's top-level form exists.
            base.OnLoad(e);

            if (!DesignMode)
            {
                this.Icon = LANDEFEN.AppApi.App.TopLevelForm.Icon;
            }

            // In LANDEFEN ruby, the host is creating an empty instance of our FilenameComboBox control
            // class and assigning it to our FileDialog class. So check if it is null to avoid
            // getting a NullReferenceException
            if (this.mFilenameComboBox.Dialog == null)
            {
                mFilenameComboBox.Dialog = this;
            }

            // The saved filter index is restored before the starting folder is chosen, so the
            // filter selection is in place when the folder is first shown.
            LoadDefaults();

            InitializeCurrentFolder();

            // The toolbar takes the form's background colour.
            mToolBar.BackColor = this.BackColor;

            // The filename box gets focus with its text selected, so typing replaces a name placed
            // there by InitializeCurrentFolder.
            this.mFilenameComboBox.Focus();
            this.mFilenameComboBox.SelectAll();

            // Runs last, after InitializeCurrentFolder may have removed missing recent folders or
            // appended the default directory.
            InitializeRecentFolderComboBox();
        }

        private void InitializeRecentFolderComboBox()
        {
            // Loads the recent list if nothing has read it yet, then copies its selected index
            // into the combo.
            RecentFolders.EnsureInitialize();
            mRecentComboBox.SelectedIndex = this.RecentFolders.SelectedIndex;
        }

        private static void CheckDirPath(string dir)
        {
            // Null, empty or invalid path characters throw; this runs outside the try blocks in
            // InitializeCurrentFolder, so a malformed InitialDirectory ends the load with an
            // exception.
            ThrowHelper.CheckStringNullOrEmpty(dir, "dir");

            // Check the directory path string.
            if (dir.IndexOfAny(System.IO.Path.GetInvalidPathChars()) > -1)
                throw new ArgumentException(string.Format("{0}, path is not valid", dir));
        }

        private static void CheckFilePath(string filename)
        {
            // Besides the path characters, the file-name part must be non-empty and valid, so
            // "C:\dir\" throws because its file-name part is empty.
            ThrowHelper.CheckStringNullOrEmpty(filename, "filename");

            // Check the directory path string.
            if (filename.IndexOfAny(System.IO.Path.GetInvalidPathChars()) > -1)
                throw new ArgumentException(string.Format("{0}, path is not valid", filename));

            // Check filename.
            string justFilename = System.IO.Path.GetFileName(filename);
            if (string.IsNullOrEmpty(justFilename) || justFilename.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) > -1)
                throw new ArgumentException(string.Format("{0}, filename is not valid", filename));
        }

        /// <summary>
        /// Initializes current folder.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
            Justification = "This method needs verify so many kinds of cases, split not aid readability.")]
        private void InitializeCurrentFolder()
        {
            // Each step runs only while idList is still null, so the order is: the folder of
            // FileName, InitialDirectory, the first recent folder that still exists,
            // DefaultDirectory, then MyDocuments.
            ShellIDList idList = null;
            if (!string.IsNullOrEmpty(this.FileName))
            {
                // Checked outside the try, so an invalid FileName throws out of OnLoad instead of
                // falling through.
                CheckFilePath(this.FileName);

                try
                {
                    string filename = this.FileName;
                    // A relative name is placed under the first recent folder, so "a.txt" with
                    // C:\Work first in the list becomes C:\Work\a.txt; if C:\Work exists it
                    // becomes the start folder and the box shows "a.txt".
                    if (!System.IO.Path.IsPathRooted(filename))
                        filename = System.IO.Path.Combine(ShellIDList.GetPath(RecentFolders[0]), filename);

                    string dir = System.IO.Path.GetDirectoryName(filename);
                    System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(dir);
                    if (folder.Exists)
                    {
                        idList = ShellIDList.FromPath(dir);
                        this.FilenamesText = System.IO.Path.GetFileName(filename);
                    }
                }
                catch
                {
                    // Do nothing.
                }
            }

            if (idList == null && !string.IsNullOrEmpty(InitialDirectory))
            {
                // Like CheckFilePath above, this check is outside the try and throws for invalid
                // characters.
                CheckDirPath(this.InitialDirectory);

                // Tries with the InitileDirectory.
                try
                {
                    System.IO.DirectoryInfo initialFolder = new System.IO.DirectoryInfo(InitialDirectory);
                    if (initialFolder.Exists)
                    {
                        idList = ShellIDList.FromPath(this.InitialDirectory);
                    }
                }
                catch
                {
                    // Do nothing.
                }
            }

            if (idList == null)
            {
                // Tries getting default from recent list.
                // Removes the invalid directory.
                try
                {
                    // Missing recent folders are removed from the front until one exists or the
                    // list is empty; for [X missing, Y present], X is removed and a clone of Y is
                    // used. Any exception, such as reading an empty list, leaves idList null for
                    // the next step.
                    do
                    {
                        // A clone is taken so the recent list keeps its own instance while the
                        // dialog may dispose this one later.
                        idList = (ShellIDList)this.mRecentFolders[0].Clone();

                        string path = ShellIDList.GetPath(idList);
                        System.IO.DirectoryInfo recentFolder = new System.IO.DirectoryInfo(path);
                        if (!recentFolder.Exists)
                        {
                            idList = null;
                            this.mRecentFolders.RemoveAt(0);
                        }
                    } while (idList == null && this.mRecentFolders.Count > 0);
                }
                catch
                {
                    idList = null;
                }
            }

            if (idList == null)
            {
                // Tries default directory
                idList = ShellIDList.FromPath(DefaultDirectory);
                // When the default directory can be parsed, a clone is appended to the recent list
                // so the dialog shows it there.
                if (idList != null)
                    mRecentFolders.Add((ShellIDList)idList.Clone());
            }

            // Tries getting first accessible folder from desktop.
            if (idList == null)
                idList = ShellIDList.MyDocuments;

            // A final existence check sends a missing folder, or a path DirectoryInfo cannot take,
            // to MyDocuments.
            try
            {
                string path = ShellIDList.GetPath(idList);
                System.IO.DirectoryInfo pathInfo = new System.IO.DirectoryInfo(path);
                if (!pathInfo.Exists)
                    idList = ShellIDList.MyDocuments;
            }
            catch
            {
                idList = ShellIDList.MyDocuments;
            }

            try
            {
                // The setter may refuse a missing folder or substitute another after a cancel;
                // comparing references detects that the stored object is not the chosen one, and
                // MyDocuments is assigned instead.
                this.CurrentFolder = idList;
                if ((object)this.CurrentFolder != (object)idList)
                {
                    idList = ShellIDList.MyDocuments;
                    this.CurrentFolder = idList;
                }
                else if (!string.IsNullOrEmpty(this.FilenamesText))
                {
                    // Selects the target file.
                    int nEaten = 0;
                    SFGAOF attribute = 0;
                    ShellIDList dump = null;
                    // With a name already in the box, the browser parses it relative to the shown
                    // folder; if found it is scrolled into view and selected, and the returned
                    // list is then disposed.
                    mBrowserListView.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, this.FilenamesText, ref nEaten, out dump, ref attribute);
                    if (dump != null)
                    {
                        mBrowserListView.EnsureVisible(dump);
                        mBrowserListView.SelectItem(dump);
                        dump.Dispose();
                    }
                }
            }
            catch
            {
                // The chosen folder, FileName, InitialDirectory and recent-list count are recorded
                // through Core.CER before the exception is rethrown.
                if (idList == null)
                    Core.CER.AddCDATA("idList is null");
                else
                    Core.CER.AddCDATA(string.Format("idList {0}", ShellIDList.GetPath(idList)));
                Core.CER.AddCDATA(string.Format("Filename :{0}", this.FileName));
                Core.CER.AddCDATA(string.Format("InitialDirectory: {0}", this.InitialDirectory));
                Core.CER.AddCDATA(string.Format("RecentFolderList Count: {0}", this.RecentFolders.Count));
                throw;
            }
        }

        /// <summary>
        /// Handles Ok button clicking event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OkButtonClick(object sender, EventArgs e)
        {
            // Nothing happens unless PreCheck accepts the text. Validating handlers may then
            // cancel, which returns focus to the filename box; otherwise DialogResult OK closes
            // the modal form, FileValidated runs, and defaults are saved.
            if (PreCheck())
            {
                CancelEventArgs args = new CancelEventArgs(false);
                OnFileValidating(args);
                if (!args.Cancel)
                {
                    // Handle the follow operation.
                    base.DialogResult = DialogResult.OK;
                    OnFileValidated(args);
                    // OnCurrentFolderChanged moves the process working directory while browsing;
                    // with RestoreDirectory set it is put back to InitialDirectory, and when no
                    // initial directory was given it stays where browsing left it.
                    if (mRestoreDirectory && !string.IsNullOrEmpty(mInitialDirectory))
                        Environment.CurrentDirectory = mInitialDirectory;
                    SaveDefaults();
                }
                else
                {
                    this.mFilenameComboBox.Focus();
                    this.mFilenameComboBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Help topic ID to launch when F1 is hit.
        /// </summary>
        public string HelpTopicID
        {
            get { return mHelpTopicID; }
            set { mHelpTopicID = value; }
        }

        /// <summary>
        /// Handles dialog key press event.
        /// </summary>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // F5 refreshes the browser and still lets the base form process the key.
            if (keyData == Keys.F5)
            {
                if (mBrowserListView != null)
                    mBrowserListView.RefreshView();
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Handles help requested event.
        /// </summary>
        /// <param name="hevent"></param>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // With a topic set, the help action runs with that topic and the event is marked
            // handled before the base form sees it.
            if (mHelpTopicID != null)
            {
                Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, (object)mHelpTopicID);
                hevent.Handled = true;
            }
            base.OnHelpRequested(hevent);
        }

        /// <summary>
        /// Gets selected filenames.
        /// </summary>
        /// <returns></returns>
        protected string[] GetSelectedFilenames()
        {
            // Gives full names for the items in mFilenames, built against the current folder.
            return GetFilenames(mFilenames);
        }

        string[] GetFilenames(IList<ShellIDList> idLists)
        {
            List<string> nameList = new List<string>();
            // With no current folder the result is an empty array, whatever the list holds.
            if (mCurrentFolder != null)
            {
                using (ShellFolder folder = new ShellFolder(mCurrentFolder))
                {
                    foreach (ShellIDList idList in idLists)
                    {
                        string filename = ShellIDList.GetFullName(folder, idList);

                        nameList.Add(filename);
                    }
                }
            }

            return nameList.ToArray();
        }

        /// <summary>
        /// Gets the complete path for the given filename.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        protected string GetCurrentPath(string filename)
        {
            // Returns an empty string when the current folder is not a file system folder;
            // otherwise the name is joined to its path, so C:\Docs and "a.txt" give C:\Docs\a.txt.
            ThrowHelper.CheckStringNullOrEmpty(filename, "filename");

            string result = string.Empty;
            SFGAOF SFXATTRIBUTE = SFGAOF.SFGAO_FOLDER | SFGAOF.SFGAO_FILESYSTEM | SFGAOF.SFGAO_FILESYSANCESTOR;
            SFGAOF attributes = ShellIDList.GetAttributes(this.CurrentFolder, SFXATTRIBUTE);
            if (!ShellIDList.IsFsFolder(attributes))
                return result;

            string currentFolder = ShellIDList.GetPath(CurrentFolder);
            // The Desktop and MyDocuments shell folders are replaced by the paths Environment
            // reports for them before joining.
            if (CurrentFolder.Equals(ShellIDList.Desktop))
                currentFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            if (CurrentFolder.Equals(ShellIDList.MyDocuments))
                currentFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            result = System.IO.Path.Combine(currentFolder, filename);

            return result;
        }

        /// <summary>
        /// Ensures real path for the given path.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        protected string EnsureRealPath(string path)
        {
            // The path is returned as is when it is not a shortcut. Empty is returned when the
            // shell cannot parse it, when the shortcut cannot be resolved, or when its target is a
            // file system folder; otherwise the target's full name is returned.
            ThrowHelper.CheckStringNullOrEmpty(path, "path");

            using (ShellIDList idList = ShellIDList.FromPath(path))
            {
                if (idList == null)
                    return string.Empty;

                // FIX-94573 First must ensure the link (if it was) can be resolved.
                SFGAOF LINKATTRIBUTE = SFGAOF.SFGAO_LINK;
                SFGAOF linkAttribute = ShellIDList.GetAttributes(idList, LINKATTRIBUTE);
                // The attribute query asks only for the link flag, so non-links leave early and
                // nothing needs disposing beyond the using block.
                if (!ShellIDList.IsLink(linkAttribute))
                    return path;

                // FIX-82648 Second, must ensure the path is link, if not directly return.
                // FIX-85421 Second, must ensure the path can be resolved, if not return string.Empty.
                ShellIDList resolvedList = ShellIDList.ResolveLink(this, idList);
                try
                {
                    if (resolvedList == null)
                        return string.Empty;

                    SFGAOF RESOLVEDATTRIBUTE = SFGAOF.SFGAO_FILESYSTEM | SFGAOF.SFGAO_FILESYSANCESTOR;
                    linkAttribute = ShellIDList.GetAttributes(resolvedList, RESOLVEDATTRIBUTE);
                    // A shortcut to a folder gives an empty string, so only file targets come
                    // back.
                    if (ShellIDList.IsFsFolder(linkAttribute))
                        return string.Empty;

                    string targetPath = ShellIDList.GetFullName(resolvedList);
                    // As a side effect the process working directory moves to the target's folder.
                    if (!string.IsNullOrEmpty(targetPath))
                        System.Environment.CurrentDirectory = System.IO.Path.GetDirectoryName(targetPath);
                    return targetPath;
                }
                finally
                {
                    // The resolved list is released here and the parsed list by the using block,
                    // on every return path.
                    if (resolvedList != null)
                        resolvedList.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves dialog defaults.
        /// </summary>
        protected virtual void SaveDefaults()
        {
            // Stored only when a category is set and filters exist, under the category-prefixed
            // key.
            if (!string.IsNullOrEmpty(mCategory) && mFilters.Count > 0)
            {
                Core.DefaultsManager.SetDefault(
                            kFileDialogCategory,
                            this.GetType(),
                            mCategory + kFilterIndex,
                            this.mFilters.SelectedIndex);
            }
        }

        /// <summary>
        /// Loads dialog defaults.
        /// </summary>
        protected virtual void LoadDefaults()
        {
            if (!string.IsNullOrEmpty(mCategory) && mFilters.Count > 0)
            {
                // The current selection is the fallback when nothing is stored, and the result is
                // clamped so a stale value still fits: with five filters a stored 7 becomes 4 and
                // -1 becomes 0.
                int selected = (int)Core.DefaultsManager.GetDefault(
                            kFileDialogCategory,
                            this.GetType(),
                            mCategory + kFilterIndex,
                            this.mFilters.SelectedIndex);

                selected = Clamp(selected, 0, mFilters.Count - 1);
                this.mFilters.SelectedIndex = selected;
            }
        }

        int Clamp(int value, int low, int high)
        {
            // Applies the upper bound first and then the lower bound, so if low exceeds high the
            // result is low.
            return Math.Max(Math.Min(value, high), low);
        }

        #endregion default methods

        /// <summary>
        /// Setup initial window state.
        /// </summary>
        protected override void SetInitialWindowState()
        {
            // Places the dialog 50 pixels right of and below the application's top-level window.
            System.Drawing.Point point = App.TopLevelForm.Location;
            point.X += 50;
            point.Y += 50;
            base.Location = point;
        }

        /// <summary>
        /// Save place list if necessary.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // A changed place list is saved without asking after OK; otherwise the user is asked,
            // with Yes as the default button.
            if (Places.Modified)
            {
                DialogResult result = DialogResult.Yes;
                if (DialogResult != DialogResult.OK)
                    result = V12MessageBox.Show(StringTable.SavePlaceListWarning, null,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question,
                                    MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                    Places.Save();
            }
            // Only an OK close moves the current folder to the front of the recent list and writes
            // the list to defaults.
            if(DialogResult == DialogResult.OK)
            {
                RecentFolders.AddFolder(this.CurrentFolder);
                RecentFolders.Save();
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Handles recent folder list changed event.
        /// </summary>
        /// <param name="args"></param>
        void RecentFolderListChangedHandler(object sender, BindingListChangedEventArgs<ShellIDList> args)
        {
            // Keeps the recent combo in step with RecentFolders. Removed deletes the entry at
            // AffectedIndex once per affected item, skipped when the combo is empty, and then
            // clamps the old selection, so selection 3 with two entries left becomes 1 and an
            // empty combo gives -1. Other change types are ignored.
            switch (args.ListChangeType)
            {
                case BindingListChangeTypes.Appended:
                    foreach (ShellIDList f in args.AffectedItems)
                    {
                        mRecentComboBox.CommonItems.Add(new ShellComboBoxItem(ShellIDList.GetFullName(f), f));
                    }
                    break;
                case BindingListChangeTypes.Inserted:
                    foreach (ShellIDList f in args.AffectedItems)
                    {
                        mRecentComboBox.CommonItems.Insert(args.AffectedIndex,
                            new ShellComboBoxItem(ShellIDList.GetFullName(f), f));
                    }
                    break;
                case BindingListChangeTypes.Removed:
                    int oldSelectedIndex = mRecentComboBox.SelectedIndex;
                    foreach (ShellIDList f in args.AffectedItems)
                    {
                        if (mRecentComboBox.CommonItems.Count > 0)
                            mRecentComboBox.CommonItems.RemoveAt(args.AffectedIndex);
                    }
                    mRecentComboBox.SelectedIndex = Math.Max(-1, Math.Min(oldSelectedIndex, mRecentComboBox.CommonItems.Count - 1));
                    break;
            }
        }

        private void BrowserHistoryChangedHandler(object sender, BrowserHistoryChangedEventArgs args)
        {
            // Back is enabled only while the history holds entries.
            this.mBackButton.Enabled = !this.mBrowseHistory.IsEmpty;
        }

        #region designer

        /// <summary>
        /// Owns the two drop-down menus; Dispose runs the form's teardown only when this container
        /// exists.
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Button mOkButton;
        protected System.Windows.Forms.Button mCancelButton;
        protected System.Windows.Forms.Label mRecentLabel;
        protected System.Windows.Forms.Label mCurrentFolderLabel;
        protected System.Windows.Forms.Label mFilenameLabel;
        protected System.Windows.Forms.Label mFileTypeLabel;
        protected CommonComboBox mRecentComboBox;
        protected CommonComboBox mFileTypeComboBox;
        protected System.Windows.Forms.ToolStrip mToolBar;
        protected System.Windows.Forms.ToolStripButton mBackButton;
        protected System.Windows.Forms.ToolStripButton mUp;
        protected System.Windows.Forms.ToolStripButton mDelete;
        protected System.Windows.Forms.ToolStripDropDownButton mViewsDropdownMenu;
        protected System.Windows.Forms.ToolStripDropDownButton mToolsDropdownMenu;
        protected FileInfoContainer mInfoContainer;
        protected PlaceListView mPlacesListView;
        protected System.Windows.Forms.ToolStripButton mNewFolder;
        protected FilenameComboBox mFilenameComboBox;
        protected System.Windows.Forms.ContextMenuStrip mToolsContextMenu;
        protected System.Windows.Forms.ContextMenuStrip mViewsContextMenu;
        protected System.Windows.Forms.ToolStripMenuItem mThumbnailsMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem mListMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem mDetailsMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem mAddToPlacesMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem mAddToFavoritesMenuItem;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// The shell folder view that lists the current folder's contents.
        /// </summary>
        protected FileBrowser mBrowserListView;
        /// <summary>
        /// Shows the folder chain from FolderTree; choosing an entry navigates there.
        /// </summary>
        protected TreeComboBox mCurrentComboBox;

        /// <summary>
        /// Creates and lays out the controls, with texts, sizes and positions taken from the form's
        /// resources. OK is the AcceptButton and calls OkButtonClick, while Cancel carries
        /// DialogResult.Cancel and is the CancelButton, so Escape and Cancel close without any
        /// validation.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileDialog));
            this.mOkButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mRecentLabel = new System.Windows.Forms.Label();
            this.mCurrentFolderLabel = new System.Windows.Forms.Label();
            this.mFilenameLabel = new System.Windows.Forms.Label();
            this.mFileTypeLabel = new System.Windows.Forms.Label();
            this.mToolBar = new System.Windows.Forms.ToolStrip();
            this.mBackButton = new System.Windows.Forms.ToolStripButton();
            this.mUp = new System.Windows.Forms.ToolStripButton();
            this.mDelete = new System.Windows.Forms.ToolStripButton();
            this.mNewFolder = new System.Windows.Forms.ToolStripButton();
            this.mViewsDropdownMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.mViewsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mThumbnailsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mDetailsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mToolsDropdownMenu = new System.Windows.Forms.ToolStripDropDownButton();
            this.mToolsContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mAddToPlacesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mAddToFavoritesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mFileTypeComboBox = new CommonComboBox();
            this.mRecentComboBox = new CommonComboBox();
            this.mPlacesListView = new PlaceListView();
            this.mInfoContainer = new FileInfoContainer();
            this.mFilenameComboBox = new FilenameComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.mBrowserListView = new FileBrowser();
            this.mCurrentComboBox = new TreeComboBox();
            this.mToolBar.SuspendLayout();
            this.mViewsContextMenu.SuspendLayout();
            this.mToolsContextMenu.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mOkButton
            // 
            resources.ApplyResources(this.mOkButton, "mOkButton");
            this.mOkButton.Name = "mOkButton";
            this.mOkButton.UseVisualStyleBackColor = true;
            this.mOkButton.Click += new System.EventHandler(this.OkButtonClick);
            // 
            // mCancelButton
            // 
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // mRecentLabel
            // 
            resources.ApplyResources(this.mRecentLabel, "mRecentLabel");
            this.mRecentLabel.Name = "mRecentLabel";
            // 
            // mCurrentFolderLabel
            // 
            resources.ApplyResources(this.mCurrentFolderLabel, "mCurrentFolderLabel");
            this.mCurrentFolderLabel.Name = "mCurrentFolderLabel";
            // 
            // mFilenameLabel
            // 
            resources.ApplyResources(this.mFilenameLabel, "mFilenameLabel");
            this.mFilenameLabel.Name = "mFilenameLabel";
            // 
            // mFileTypeLabel
            // 
            resources.ApplyResources(this.mFileTypeLabel, "mFileTypeLabel");
            this.mFileTypeLabel.Name = "mFileTypeLabel";
            // 
            // mToolBar
            // 
            resources.ApplyResources(this.mToolBar, "mToolBar");
            this.mToolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mToolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mBackButton,
                this.mUp,
                this.mDelete,
                this.mNewFolder,
                this.mViewsDropdownMenu,
                this.mToolsDropdownMenu});
            this.mToolBar.Name = "mToolBar";
            this.mToolBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // mBackButton
            // 
            this.mBackButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.mBackButton, "mBackButton");
            this.mBackButton.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
            this.mBackButton.Name = "mBackButton";
            // 
            // mUp
            // 
            this.mUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.mUp, "mUp");
            this.mUp.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
            this.mUp.Name = "mUp";
            // 
            // mDelete
            // 
            this.mDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.mDelete, "mDelete");
            this.mDelete.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
            this.mDelete.Name = "mDelete";
            // 
            // mNewFolder
            // 
            this.mNewFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.mNewFolder, "mNewFolder");
            this.mNewFolder.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
            this.mNewFolder.Name = "mNewFolder";
            // 
            // mViewsDropdownMenu
            // 
            this.mViewsDropdownMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.mViewsDropdownMenu.DropDown = this.mViewsContextMenu;
            resources.ApplyResources(this.mViewsDropdownMenu, "mViewsDropdownMenu");
            this.mViewsDropdownMenu.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
            this.mViewsDropdownMenu.Name = "mViewsDropdownMenu";
            // 
            // mViewsContextMenu
            // 
            this.mViewsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mThumbnailsMenuItem,
                this.mListMenuItem,
                this.mDetailsMenuItem});
            this.mViewsContextMenu.Name = "mViewsContextMenu";
            this.mViewsContextMenu.OwnerItem = this.mViewsDropdownMenu;
            this.mViewsContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.mViewsContextMenu.ShowCheckMargin = true;
            this.mViewsContextMenu.ShowImageMargin = false;
            resources.ApplyResources(this.mViewsContextMenu, "mViewsContextMenu");
            // 
            // mThumbnailsMenuItem
            // 
            this.mThumbnailsMenuItem.Name = "mThumbnailsMenuItem";
            resources.ApplyResources(this.mThumbnailsMenuItem, "mThumbnailsMenuItem");
            // 
            // mListMenuItem
            // 
            this.mListMenuItem.Name = "mListMenuItem";
            resources.ApplyResources(this.mListMenuItem, "mListMenuItem");
            // 
            // mDetailsMenuItem
            // 
            this.mDetailsMenuItem.Name = "mDetailsMenuItem";
            resources.ApplyResources(this.mDetailsMenuItem, "mDetailsMenuItem");
            // 
            // mToolsDropdownMenu
            // 
            this.mToolsDropdownMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.mToolsDropdownMenu.DropDown = this.mToolsContextMenu;
            resources.ApplyResources(this.mToolsDropdownMenu, "mToolsDropdownMenu");
            this.mToolsDropdownMenu.Margin = new System.Windows.Forms.Padding(2, 1, 2, 2);
            this.mToolsDropdownMenu.Name = "mToolsDropdownMenu";
            // 
            // mToolsContextMenu
            // 
            this.mToolsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.mAddToPlacesMenuItem,
                this.mAddToFavoritesMenuItem});
            this.mToolsContextMenu.Name = "mToolsContextMenu";
            this.mToolsContextMenu.OwnerItem = this.mToolsDropdownMenu;
            this.mToolsContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.mToolsContextMenu.ShowImageMargin = false;
            resources.ApplyResources(this.mToolsContextMenu, "mToolsContextMenu");
            // 
            // mAddToPlacesMenuItem
            // 
            this.mAddToPlacesMenuItem.Name = "mAddToPlacesMenuItem";
            resources.ApplyResources(this.mAddToPlacesMenuItem, "mAddToPlacesMenuItem");
            // 
            // mAddToFavoritesMenuItem
            // 
            this.mAddToFavoritesMenuItem.Name = "mAddToFavoritesMenuItem";
            resources.ApplyResources(this.mAddToFavoritesMenuItem, "mAddToFavoritesMenuItem");
            // 
            // mFileTypeComboBox
            // 
            resources.ApplyResources(this.mFileTypeComboBox, "mFileTypeComboBox");
            this.mFileTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mFileTypeComboBox.FormattingEnabled = true;
            this.mFileTypeComboBox.Name = "mFileTypeComboBox";
            // 
            // mRecentComboBox
            // 
            resources.ApplyResources(this.mRecentComboBox, "mRecentComboBox");
            this.mRecentComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mRecentComboBox.DropDownHeight = 300;
            this.mRecentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mRecentComboBox.EllipsisCharacter = true;
            this.mRecentComboBox.FormattingEnabled = true;
            this.mRecentComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mRecentComboBox.LocationHintX = -1;
            this.mRecentComboBox.LocationHintY = -1;
            this.mRecentComboBox.MarginBottom = 1;
            this.mRecentComboBox.MarginLeft = 2;
            this.mRecentComboBox.MarginRight = 2;
            this.mRecentComboBox.MarginTop = 2;
            this.mRecentComboBox.Name = "mRecentComboBox";
            this.mRecentComboBox.OwnToolTip = true;
            this.mRecentComboBox.SelectedCommonItem = null;
            this.mRecentComboBox.ShowControl = true;
            this.mRecentComboBox.ShowImage = true;
            this.mRecentComboBox.ShowText = true;
            this.mRecentComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mRecentComboBox.SizeHintHeight = 0;
            this.mRecentComboBox.SizeHintWidth = 0;
            // 
            // mPlacesListView
            // 
            this.mPlacesListView.AllowDrop = true;
            this.mPlacesListView.AllowWindowSelect = false;
            resources.ApplyResources(this.mPlacesListView, "mPlacesListView");
            this.mPlacesListView.BackColor = System.Drawing.Color.White;
            this.mPlacesListView.BorderColor = System.Drawing.Color.FromArgb(127, 157, 185);
            this.mPlacesListView.BorderWidth = 1;
            this.mPlacesListView.DeselectedItemByClickingOnBlank = true;
            this.mPlacesListView.DragDataType = null;
            this.mPlacesListView.DrawBorder = true;
            this.mPlacesListView.IconSize = new System.Drawing.Size(36, 36);
            this.mPlacesListView.IgnoreSelectionChanges = false;
            this.mPlacesListView.ItemBoundMargin = new System.Windows.Forms.Padding(5);
            this.mPlacesListView.ItemMarginX = 1;
            this.mPlacesListView.ItemMarginY = 6;
            this.mPlacesListView.LabelEdit = false;
            this.mPlacesListView.LastSelectedIndex = -1;
            this.mPlacesListView.MultiSelect = false;
            this.mPlacesListView.Name = "mPlacesListView";
            this.mPlacesListView.SelectBoundColor = System.Drawing.Color.FromArgb(49, 106, 197);
            this.mPlacesListView.SelectStartDefine = 0.2f;
            this.mPlacesListView.ShowDragThumbnail = false;
            this.mPlacesListView.ShowItemToolTips = true;
            this.mPlacesListView.SkipCtrlMouseWheel = false;
            this.mPlacesListView.StateIconAutoSize = true;
            this.mPlacesListView.StateIconRatio = 0.2916667f;
            this.mPlacesListView.StateImageMinimumSize = 7;
            this.mPlacesListView.StateImageOffset = new System.Drawing.Point(0, 0);
            this.mPlacesListView.SupportRightButtonItemClick = false;
            this.mPlacesListView.VScrollBarOnRight = true;
            // 
            // mInfoContainer
            // 
            resources.ApplyResources(this.mInfoContainer, "mInfoContainer");
            this.mInfoContainer.InfoPanel = null;
            this.mInfoContainer.Name = "mInfoContainer";
            this.tableLayoutPanel1.SetRowSpan(this.mInfoContainer, 2);
            // 
            // mFilenameComboBox
            // 
            resources.ApplyResources(this.mFilenameComboBox, "mFilenameComboBox");
            this.mFilenameComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mFilenameComboBox.EllipsisCharacter = true;
            this.mFilenameComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mFilenameComboBox.LocationHintX = -1;
            this.mFilenameComboBox.LocationHintY = -1;
            this.mFilenameComboBox.MarginBottom = 1;
            this.mFilenameComboBox.MarginLeft = 2;
            this.mFilenameComboBox.MarginRight = 2;
            this.mFilenameComboBox.MarginTop = 2;
            this.mFilenameComboBox.Name = "mFilenameComboBox";
            this.mFilenameComboBox.OwnToolTip = true;
            this.mFilenameComboBox.SelectedCommonItem = null;
            this.mFilenameComboBox.ShowControl = true;
            this.mFilenameComboBox.ShowImage = true;
            this.mFilenameComboBox.ShowText = true;
            this.mFilenameComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mFilenameComboBox.SizeHintHeight = 0;
            this.mFilenameComboBox.SizeHintWidth = 0;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.mBrowserListView, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.mCurrentFolderLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.mRecentLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.mToolBar, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.mInfoContainer, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.mRecentComboBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.mCurrentComboBox, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // mBrowserListView
            // 
            resources.ApplyResources(this.mBrowserListView, "mBrowserListView");
            this.mBrowserListView.Category = "Default";
            this.tableLayoutPanel1.SetColumnSpan(this.mBrowserListView, 2);
            this.mBrowserListView.Filter = null;
            this.mBrowserListView.Name = "mBrowserListView";
            this.mBrowserListView.ShowHiddenFiles = true;
            this.mBrowserListView.SupportMultiSelection = false;
            // 
            // mCurrentComboBox
            // 
            resources.ApplyResources(this.mCurrentComboBox, "mCurrentComboBox");
            this.mCurrentComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mCurrentComboBox.DropDownHeight = 600;
            this.mCurrentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mCurrentComboBox.EllipsisCharacter = true;
            this.mCurrentComboBox.FormattingEnabled = true;
            this.mCurrentComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mCurrentComboBox.LocationHintX = -1;
            this.mCurrentComboBox.LocationHintY = -1;
            this.mCurrentComboBox.MarginBottom = 1;
            this.mCurrentComboBox.MarginLeft = 2;
            this.mCurrentComboBox.MarginRight = 2;
            this.mCurrentComboBox.MarginTop = 2;
            this.mCurrentComboBox.Name = "mCurrentComboBox";
            this.mCurrentComboBox.OwnToolTip = true;
            this.mCurrentComboBox.SelectedCommonItem = null;
            this.mCurrentComboBox.ShowControl = true;
            this.mCurrentComboBox.ShowImage = true;
            this.mCurrentComboBox.ShowText = true;
            this.mCurrentComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mCurrentComboBox.SizeHintHeight = 0;
            this.mCurrentComboBox.SizeHintWidth = 0;
            // 
            // FileDialog
            // 
            this.AcceptButton = this.mOkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mPlacesListView);
            this.Controls.Add(this.mFilenameLabel);
            this.Controls.Add(this.mFileTypeComboBox);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mFileTypeLabel);
            this.Controls.Add(this.mFilenameComboBox);
            this.Controls.Add(this.mOkButton);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FileDialog";
            this.mToolBar.ResumeLayout(false);
            this.mToolBar.PerformLayout();
            this.mViewsContextMenu.ResumeLayout(false);
            this.mToolsContextMenu.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion designer

        #region classes
        /// <summary>
        /// Represents file filter list.
        /// </summary>
        protected class FileFiltersList : SelectionList<AFileNameFilter>
        {
            /// <summary>
            /// Reading builds the pipe-separated string from the current filters, and writing
            /// parses one and replaces the whole list.
            /// </summary>
            public string FilterString
            {
                get { return GenerateFilters(); }
                set { ParseFilters(value); }
            }

            /// <summary>
            /// Pieces are split on '|' with empty ones dropped and must pair up as description and
            /// pattern, so "Text|*.txt|All|*.*" gives two filters while an odd count throws. The
            /// list is cleared and refilled only after every pair parses, so a failure leaves the
            /// old filters.
            /// </summary>
            void ParseFilters(string value)
            {
                string filterString = value.Trim();
                if (string.IsNullOrEmpty(filterString))
                {
                    Clear();
                    return;
                }

                List<AFileNameFilter> filters = new List<AFileNameFilter>();

                string[] filterStrings = filterString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                if (filterStrings.Length % 2 != 0)
                    throw new ArgumentException("Invalid FilterString");

                for (int i = 0; i < filterStrings.Length; i += 2)
                {
                    string description = filterStrings[i];
                    string extensions = filterStrings[i + 1];
                    filters.Add(AFileNameFilter.CreateFilterFromString(description, extensions));
                }

                Clear();
                AddRange(filters);
            }

            /// <summary>
            /// Joins each filter's own string with '|'; an empty list gives an empty string.
            /// </summary>
            string GenerateFilters()
            {
                if (Count <= 0)
                    return string.Empty;

                StringBuilder builder = new StringBuilder();
                builder.Append(this[0].FilterString);
                for (int i = 1; i < Count; i++)
                {
                    builder.Append('|');
                    builder.Append(this[i].FilterString);
                }
                return builder.ToString();
            }

            /// <summary>
            /// After the base class raises the event, an append always selects the first filter,
            /// and an insert does so only when the count is zero at that point.
            /// </summary>
            protected override void OnBindingListChanged(BindingListChangedEventArgs<AFileNameFilter> args)
            {
                base.OnBindingListChanged(args);
                if ((this.Count == 0 && args.ListChangeType == BindingListChangeTypes.Inserted)
                        || args.ListChangeType == BindingListChangeTypes.Appended)
                    SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Represents FileDialog browser history entry.
        /// </summary>
        class FileDialogBrowseHistoryEntry : AHistoryEntry, IDisposable
        {
            #region fields
            /// <summary>
            /// The dialog whose CurrentFolder this entry restores.
            /// </summary>
            FileDialog mDialog;
            ShellIDList mIdList;

            #endregion fields

            #region constructors
            public FileDialogBrowseHistoryEntry(FileDialog dialog, ShellIDList idList)
            {
                ThrowHelper.CheckArgumentNull(dialog, "dialog");
                ThrowHelper.CheckArgumentNull(idList, "idList");

                mDialog = dialog;
                // A clone is kept because the CurrentFolder setter may dispose the list it
                // replaces, and that list is the one handed in here.
                mIdList = (ShellIDList)idList.Clone();
            }

            #endregion constructors

            #region methods

            public override void GoBack()
            {
                // The stored instance itself becomes the current folder, so after GoBack the
                // dialog uses this entry's list.
                mDialog.CurrentFolder = mIdList;
            }

            #endregion methods

            void System.IDisposable.Dispose()
            {
                if (mIdList != null)
                {
                    mIdList.Dispose();
                    mIdList = null;
                }
            }
        }

        /// <summary>
        /// Represents filename combobox.
        /// </summary>
        protected class FilenameComboBox : CommonComboBox
        {
            #region fields
            /// <summary>
            /// Null when creation failed or the edit window was not available; every use checks for
            /// null first.
            /// </summary>
            IAutoComplete2 mAutoComplete2;
            /// <summary>
            /// Used to point the suggestions at the dialog's current folder.
            /// </summary>
            ICurrentWorkingDirectory mCurrentWorkingDirectory;
            /// <summary>
            /// Set in FileDialog.OnLoad when still null; SetFileNames and UpdateAutoCompleteList
            /// read the current folder through it.
            /// </summary>
            FileDialog mDialog;
            /// <summary>
            /// When null, every MRU file is listed.
            /// </summary>
            AFileNameFilter mFilenameFilter;

            /// <summary>
            /// COM class declared by its class id, so new creates the COM object directly.
            /// </summary>
            [ComImport, Guid("00BB2763-6A77-11D0-A535-00C04FD7D062")]
            class AutoComplete { }

            [ComImport, Guid("03C036F1-A186-11D0-824A-00AA005B4383")]
            class ACListISF { }
            #endregion fields

            #region properties
            /// <summary>
            /// MRU filter filename.
            /// </summary>
            public AFileNameFilter FilenameFilter
            {
                get { return mFilenameFilter; }
                // Setting the filter rebuilds the drop-down list at once.
                set { mFilenameFilter = value; UpdateFilenames(); }
            }
            #endregion properties

            #region constructors
            public FilenameComboBox()
            {
                // DropDown style keeps the text editable, which the auto-complete needs because it
                // attaches to the edit control.
                this.DropDownStyle = ComboBoxStyle.DropDown;
                InitializeAutoComplete();
            }

            #endregion constructors

            #region methods

            void UpdateFilenames()
            {
                // Without an MRU list the existing items are left unchanged.
                if (App.MRUFileList == null || App.MRUFileList.FileList == null)
                    return;

                // BeginUpdate and EndUpdate keep the box from redrawing for every item added.
                BeginUpdate();
                this.Items.Clear();
                foreach (string filename in App.MRUFileList.FileList)
                {
                    // With no filter, every MRU file is listed; otherwise only files the filter
                    // includes. Existing entries are cleared first, then items are appended.
                    if ((mFilenameFilter != null && mFilenameFilter.IncludeFile(filename))
                        || mFilenameFilter == null)
                    {
                        CommonComboBoxItem item = new CommonComboBoxItem(filename);
                        this.Items.Add(item);
                    }
                }
                EndUpdate();
            }

            void InitializeAutoComplete()
            {
                try
                {
                    // Without an edit control handle there is nothing to attach to, so the box
                    // works without suggestions.
                    IntPtr hwnd = GetEditControlHandle();
                    if (hwnd == IntPtr.Zero)
                        return;

                    // Auto-complete is created through COM by class id. Any failure leaves both
                    // fields null, and every later use checks for null, so the box then works
                    // without suggestions. The classes are made with new: Mono ends the program
                    // when a COM class made through Activator.CreateInstance cannot be created.
                    mAutoComplete2 = (IAutoComplete2)new AutoComplete();
                    object autoCompleteListObject = new ACListISF();
                    mCurrentWorkingDirectory = autoCompleteListObject as ICurrentWorkingDirectory;
                    IACList2 autoCompleteList = autoCompleteListObject as IACList2;
                    if (autoCompleteList != null)
                    {
                        // Suggestions come from the current directory and are limited to file
                        // system items.
                        AutoCompleteListOptions listOptions = AutoCompleteListOptions.CurrentDir
                            | AutoCompleteListOptions.FileSysOnly;
                        autoCompleteList.SetOptions((uint)listOptions);
                    }
                    // Binds the edit window to the list source with no registry key and no
                    // quick-complete format.
                    mAutoComplete2.Init(hwnd, autoCompleteListObject, string.Empty, string.Empty);
                    AutoCompleteOptions options = AutoCompleteOptions.AutoSuggest
                        | AutoCompleteOptions.UseTab;

                    // AutoSuggest shows the drop-down of matches, and UseTab lets Tab move into
                    // it.
                    mAutoComplete2.SetOptions((uint)options);
                }
                catch
                {
                    mAutoComplete2 = null;
                    mCurrentWorkingDirectory = null;
                }
            }

            [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
            public FileDialog Dialog
            {
                get { return mDialog; }
                set { mDialog = value; }
            }

            /// <summary>
            /// Builds the text from the given items relative to the dialog's current folder: one
            /// item gives its bare short name, several give each quoted and followed by a space,
            /// and an empty list clears the box.
            /// </summary>
            public void SetFileNames(IList<ShellIDList> filenames)
            {
                StringBuilder fileString = new StringBuilder();
                if (filenames.Count > 0)
                {
                    using (ShellFolder folder = new ShellFolder(Dialog.CurrentFolder))
                    {
                        if (filenames.Count == 1)
                            fileString.Append(ShellIDList.GetCompleteShortName(folder, filenames[0]));
                        else
                        {
                            foreach (ShellIDList f in filenames)
                            {
                                string filename = ShellIDList.GetCompleteShortName(folder, f);
                                filename = "\"" + filename + "\" ";
                                fileString.Append(filename);
                            }
                        }
                    }
                }
                this.Text = fileString.ToString();
            }

            /// <summary>
            /// Updates the auto complete list.
            /// </summary>
            public void UpdateAutoCompleteList()
            {
                // No-op without auto-complete; otherwise suggestions follow the current folder
                // only when it is an existing file system directory.
                if (mCurrentWorkingDirectory == null)
                    return;

                string path = ShellIDList.GetPath(mDialog.CurrentFolder);
                if (!string.IsNullOrEmpty(path) && System.IO.Directory.Exists(path))
                {
                    mCurrentWorkingDirectory.SetDirectory(path);
                }
            }

            #region Default methods
            /// <summary>
            /// Enter or Escape is consumed while the suggestion drop-down is open, so the form's
            /// Accept and Cancel buttons do not fire.
            /// </summary>
            protected override bool ProcessDialogKey(Keys keyData)
            {
                if (ProcessEnterOrEscKey(keyData))
                    return true;
                return base.ProcessDialogKey(keyData);
            }

            /// <summary>
            /// Returns false for other keys, with no auto-complete or drop-down interface, when the
            /// drop-down is hidden, or when Enter has no suggestion, letting normal key handling
            /// continue.
            /// </summary>
            private bool ProcessEnterOrEscKey(Keys keyData)
            {
                if (keyData != Keys.Escape && keyData != Keys.Return)
                    return false;
                if (mAutoComplete2 == null)
                    return false;

                IAutoCompleteDropDown autoCompleteDropDown = mAutoComplete2 as IAutoCompleteDropDown;
                if (autoCompleteDropDown == null)
                    return false;
                uint dropDownStatus;
                IntPtr ppwszString = IntPtr.Zero;
                try
                {
                    // The status call may return a string allocated with the COM allocator, which
                    // the finally block frees.
                    autoCompleteDropDown.GetDropDownStatus(out dropDownStatus, out ppwszString);
                    if (dropDownStatus == (uint)DropDownStatusFlags.Hide)
                        return false;

                    // Handles ENTER key type, apply the value within dropdown.
                    if (keyData == Keys.Return)
                    {
                        // Enter copies the highlighted suggestion into the box before the key
                        // messages are sent.
                        string suggestion = Marshal.PtrToStringUni(ppwszString);
                        if (string.IsNullOrEmpty(suggestion))
                            return false;
                        this.Text = suggestion;
                    }

                    // Dropdown the auto completion list.
                    IntPtr hwnd = GetEditControlHandle();
                    Win32.SendMessage(hwnd, Win32.WM_KEYDOWN, IntPtr.Zero, IntPtr.Zero);
                    Win32.SendMessage(hwnd, Win32.WM_KEYUP, IntPtr.Zero, IntPtr.Zero);

                    return true;
                }
                finally
                {
                    // Freed on every path, including the early returns above.
                    if (ppwszString != IntPtr.Zero)
                        Marshal.FreeCoTaskMem(ppwszString);
                }
            }

            #endregion Default methods
            #endregion methods
        }

        /// <summary>
        /// Connects the places view with the dialog's Places list and current folder, and supplies
        /// the right-click menu and the Tools menu items.
        /// </summary>
        class PlaceListUI : IDisposable
        {
            #region fields
            FileDialog mDialog;
            PlaceListView mPlaceListView;
            #endregion fields

            #region constructors
            /// <summary>
            /// The context menu is built first, then the view is bound, then events are hooked, and
            /// InitShellPlacesList runs last, after both handlers are in place.
            /// </summary>
            public PlaceListUI(FileDialog dialog)
            {
                mDialog = dialog;
                mPlaceListView = mDialog.mPlacesListView;

                InitializeUI();

                // Put it here as this occur before first time title dialog, then this bind will update the 
                // default selection.
                mPlaceListView.DataBind(mDialog.Places);

                // The two handlers form a loop: a folder change selects the matching place, and a
                // place selection changes the folder; mSuspendUpdate breaks that loop.
                mDialog.CurrentFolderChanged += new EventHandler<ShellIDListChangedEventArgs>(mDialog_CurrentFolderChanged);
                mDialog.Places.SelectedIndexChanged += new EventHandler(Places_SelectedIndexChanged);

                mDialog.Places.InitShellPlacesList(mPlaceListView);
            }

            #endregion constructors

            #region methods
            void InitializeUI()
            {
                // The menu items are created in CreateRightClickMenu before their Click handlers
                // are attached below.
                mPlaceListView.ContextMenu = CreateRightClickMenu();

                this.mRemoveItem.Click += new EventHandler(RemoveItem_Click);
                this.mAddCurrentItem.Click += new EventHandler(AddCurrentItem_Click);
                this.mAddItem.Click += new EventHandler(AddItem_Click);
                this.mPropertiesItem.Click += new EventHandler(PropertiesItem_Click);
                this.mRestoreItem.Click += new EventHandler(RestoreItem_Click);
                this.mContextMenu.Popup += new EventHandler(ContextMenu_Popup);

                this.mDialog.mToolsDropdownMenu.DropDownOpening += new EventHandler(ToolsDropdownMenu_DropDownOpening);
                this.mDialog.mAddToPlacesMenuItem.Click += new EventHandler(AddToPlacesMenuItem_Click);
                this.mDialog.mAddToFavoritesMenuItem.Click += new EventHandler(AddToFavoritesMenuItem_Click);
            }

            /// <summary>
            /// Skipped when no view was bound, since nothing was subscribed then.
            /// </summary>
            void UninitializeUI()
            {
                if (mPlaceListView != null)
                {
                    mPlaceListView.ContextMenu.Popup -= new EventHandler(ContextMenu_Popup);

                    mRemoveItem.Click -= new System.EventHandler(RemoveItem_Click);
                    mAddCurrentItem.Click -= new System.EventHandler(AddCurrentItem_Click);
                    mAddItem.Click -= new System.EventHandler(AddItem_Click);
                    mPropertiesItem.Click -= new System.EventHandler(PropertiesItem_Click);
                    mRestoreItem.Click -= new System.EventHandler(RestoreItem_Click);
                    this.mDialog.mToolsDropdownMenu.DropDownOpening -= new EventHandler(ToolsDropdownMenu_DropDownOpening);
                    this.mDialog.mAddToPlacesMenuItem.Click -= new EventHandler(AddToPlacesMenuItem_Click);
                    this.mDialog.mAddToFavoritesMenuItem.Click -= new EventHandler(AddToFavoritesMenuItem_Click);
                }
            }

            #region create rightclock menu

            ContextMenu mContextMenu;
            MenuItem mRemoveItem;
            MenuItem mAddCurrentItem;
            MenuItem mAddItem;
            MenuItem mPropertiesItem;
            MenuItem mRestoreItem;
            /// <summary>
            /// Items appear in this order: Remove, Add current folder, Add, Properties, a
            /// separator, then Restore standard folders.
            /// </summary>
            ContextMenu CreateRightClickMenu()
            {
                mContextMenu = new ContextMenu();
                mRemoveItem = new MenuItem(StringTable.RemoveString);
                mAddCurrentItem = new MenuItem(StringTable.AddCurrentFolderString);
                mAddItem = new MenuItem(StringTable.AddString);
                mPropertiesItem = new MenuItem(StringTable.PropertiesString);
                mRestoreItem = new MenuItem(StringTable.RestoreStandardFoldersString);

                mContextMenu.MenuItems.Add(mRemoveItem);
                mContextMenu.MenuItems.Add(mAddCurrentItem);
                mContextMenu.MenuItems.Add(mAddItem);
                mContextMenu.MenuItems.Add(mPropertiesItem);
                mContextMenu.MenuItems.Add(new MenuItem("-"));
                mContextMenu.MenuItems.Add(mRestoreItem);

                return mContextMenu;
            }

            /// <summary>
            /// Hit-tests the cursor and stores the item under it, or null over blank space, in the
            /// menu Tag for the click handlers. Remove needs an item, Properties needs a
            /// non-standard item, and Add current folder is disabled when the current folder is
            /// already a place.
            /// </summary>
            void ContextMenu_Popup(object sender, EventArgs e)
            {
                Point point = mDialog.mPlacesListView.PointToClient(Cursor.Position);
                CustomControls.CommonListView.CommonListViewHitTestInfo info = this.mDialog.mPlacesListView.ActiveViewMode.CommonListViewUI.HitTest(point);
                PlaceItem rightClickItem = (PlaceItem)info.Item;

                // Stores right click item.
                mContextMenu.Tag = rightClickItem;

                // Remove item.
                mRemoveItem.Enabled = (rightClickItem != null);

                // Properties form.
                mPropertiesItem.Enabled = (rightClickItem != null);
                if (rightClickItem != null)
                    mPropertiesItem.Enabled = !rightClickItem.IsStandardItem;

                // Add current folder.
                mAddCurrentItem.Enabled = true;
                if (this.mDialog.Places.FindIndex(this.mDialog.CurrentFolder) != -1)
                    this.mAddCurrentItem.Enabled = false;
            }

            /// <summary>
            /// The removal happens only after a Yes to the confirmation naming the place.
            /// </summary>
            void RemoveItem_Click(object sender, EventArgs e)
            {
                PlaceItem rightClickItem = (PlaceItem)mContextMenu.Tag;
                if (rightClickItem != null)
                {
                    DialogResult result = V12MessageBox.Show(
                        string.Format(StringTable.RemovePlacesWarning, rightClickItem.ItemName),
                        null,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning);

                    if (result == DialogResult.Yes)
                        mDialog.Places.Remove(rightClickItem);
                }
            }

            void AddCurrentItem_Click(object sender, EventArgs e)
            {
                PlaceItem rightClickItem = (PlaceItem)mContextMenu.Tag;
                AddCurrentPlace(rightClickItem);
            }

            /// <summary>
            /// The new place is added only when its path is not already in Places; it goes before
            /// the right-clicked item when that item is in the view, and at the end otherwise.
            /// </summary>
            void AddItem_Click(object sender, EventArgs e)
            {
                AddPlacesItemDialog dialog = new AddPlacesItemDialog();
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ShellIDList idList = ShellIDList.FromPath(dialog.PlacePath);
                    PlaceItem item = new PlaceItem(dialog.PlaceName, idList, mPlaceListView);
                    if (mDialog.Places.FindIndex(idList) == -1)
                    {
                        PlaceItem rightClickItem = (PlaceItem)mContextMenu.Tag;
                        if (rightClickItem != null)
                        {
                            int index = mPlaceListView.Items.IndexOf(rightClickItem);
                            if (index > -1)
                                mDialog.Places.Insert(index, item);
                            else
                                mDialog.Places.Add(item);
                        }
                        else
                            mDialog.Places.Add(item);
                    }
                }
            }

            /// <summary>
            /// Name and path are edited on the item object itself; the list slot is reassigned only
            /// for indexes above zero, and the view is repainted either way.
            /// </summary>
            void PropertiesItem_Click(object sender, EventArgs e)
            {
                PlaceItem rightClickItem = (PlaceItem)mContextMenu.Tag;
                if (rightClickItem != null)
                {
                    AddPlacesItemDialog dialog = new AddPlacesItemDialog(rightClickItem.ItemName, ShellIDList.GetFullName(rightClickItem.ItemPath));
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        rightClickItem.ItemName = dialog.PlaceName;
                        rightClickItem.ItemPath = ShellIDList.FromPath(dialog.PlacePath);

                        int index = mDialog.Places.IndexOf(rightClickItem);
                        if (index > 0)
                            mDialog.Places[index] = rightClickItem;
                        mPlaceListView.Invalidate();
                    }
                }
            }

            /// <summary>
            /// Clearing first drops every custom place before the standard folders are added back.
            /// </summary>
            void RestoreItem_Click(object sender, EventArgs e)
            {
                mDialog.Places.Clear();
                mDialog.Places.AddStandardFolders(mPlaceListView);
            }

            /// <summary>
            /// A clone of the current folder becomes the new place, inserted before the
            /// right-clicked item when that item is in the view and appended otherwise; no
            /// duplicate check happens here.
            /// </summary>
            void AddCurrentPlace(PlaceItem rightClickItem)
            {
                ShellIDList list = (ShellIDList)mDialog.CurrentFolder.Clone();
                PlaceItem item = new PlaceItem(list, mPlaceListView);
                if (rightClickItem != null)
                {
                    int index = mPlaceListView.Items.IndexOf(rightClickItem);
                    if (index > -1)
                        mDialog.Places.Insert(index, item);
                    else
                        mDialog.Places.Add(item);
                }
                else
                    mDialog.Places.Add(item);
            }

            /// <summary>
            /// Add to Places is enabled only when the current folder is not already a place.
            /// </summary>
            void ToolsDropdownMenu_DropDownOpening(object sender, EventArgs e)
            {
                mDialog.mAddToPlacesMenuItem.Enabled = true;
                if (this.mDialog.Places.FindIndex(this.mDialog.CurrentFolder) != -1)
                    this.mDialog.mAddToPlacesMenuItem.Enabled = false;
            }

            void AddToPlacesMenuItem_Click(object sender, EventArgs e)
            {
                AddCurrentPlace(null);
            }

            void AddToFavoritesMenuItem_Click(object sender, EventArgs e)
            {
                // Creates a shortcut to the current folder in the user's Favorites folder.
                ShortcutHelper.CreateLink(mDialog.CurrentFolder, Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
            }

            #endregion create rightclock menu

            /// <summary>
            /// Navigation is skipped while mSuspendUpdate is set and when nothing is selected; a
            /// clone is passed because the setter takes over the object it receives.
            /// </summary>
            void Places_SelectedIndexChanged(object sender, EventArgs e)
            {
                if (!mSuspendUpdate && mDialog.Places.SelectedIndex >= 0)
                {
                    ShellIDList idFolder = mDialog.Places.SelectedItem.ItemPath;
                    mDialog.CurrentFolder = (ShellIDList)idFolder.Clone();
                }
            }

            void mDialog_CurrentFolderChanged(object sender, ShellIDListChangedEventArgs e)
            {
                // The flag is held around SelectPlace so the resulting selection change does not
                // navigate back.
                mSuspendUpdate = true;
                mDialog.Places.SelectPlace(mDialog.CurrentFolder);
                mSuspendUpdate = false;
            }

            bool mSuspendUpdate;
            #endregion methods

            #region IDisposable
            /// <summary>
            /// Detaches the menu handlers, then the dialog and Places events.
            /// </summary>
            public void Dispose()
            {
                UninitializeUI();

                mDialog.CurrentFolderChanged -= new EventHandler<ShellIDListChangedEventArgs>(mDialog_CurrentFolderChanged);
                if (mDialog.Places != null)
                    mDialog.Places.SelectedIndexChanged -= new EventHandler(Places_SelectedIndexChanged);
            }
            #endregion
        }

        /// <summary>
        /// Information panel class.
        /// </summary>
        class ShellIDListInfoPanel : System.Windows.Forms.UserControl
        {
            /// <summary>
            /// Read-only text box listing the name and attributes of each selected item.
            /// </summary>
            TextBox mInfo;
            FileDialog mDialog;

            public ShellIDListInfoPanel()
            {
                // Properties form information.
                mInfo = new TextBox();
                mInfo.Multiline = true;
                // The colour is captured before ReadOnly is set and reapplied, because a read-only
                // TextBox otherwise switches to the control background colour.
                Color backColor = mInfo.BackColor;
                mInfo.ReadOnly = true;
                mInfo.BackColor = backColor;
                mInfo.Dock = DockStyle.Fill;
                this.Controls.Add(mInfo);
            }

            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                // The hosting form is cast to FileDialog, so the panel must be placed in a
                // FileDialog before it loads.
                mDialog = (FileDialog)this.FindForm();
                mDialog.FileNamesInternal.BindingListChanged += new BindingListChangedEventHandler<ShellIDList>(FileNamesInternal_BindingListChanged);
            }

            void FileNamesInternal_BindingListChanged(object sender, BindingListChangedEventArgs<ShellIDList> args)
            {
                OnFilenamesChanged(mDialog.FileNamesInternal);
            }

            /// <summary>
            /// The text is rebuilt from scratch on each change, stays empty with no current folder,
            /// and separates items with a blank line.
            /// </summary>
            public void OnFilenamesChanged(IList<ShellIDList> filenames)
            {
                mInfo.Clear();
                if (mDialog.CurrentFolder != null)
                {
                    StringBuilder builder = new StringBuilder();
                    using (ShellFolder folder = new ShellFolder(mDialog.CurrentFolder))
                    {
                        for (int i = 0; i < filenames.Count; i++)
                        {
                            ShellIDList idList = filenames[i];
                            string info = GetInfo(folder, idList);
                            builder.Append(info);
                            builder.Append("\n\n");
                        }
                    }
                    mInfo.Text = builder.ToString();
                }
            }

            /// <summary>
            /// All attribute bits are requested; if the call throws, attribute stays 0. Each enum
            /// value whose bits are all present in the result is listed on its own line.
            /// </summary>
            string GetInfo(ShellFolder folder, ShellIDList idList)
            {
                StringBuilder builder = new StringBuilder();
                SFGAOF attribute = 0;

                string info = string.Format("Name: {0}", ShellIDList.GetShortName(folder, idList));
                builder.AppendLine(info);

                builder.AppendLine("Attribute:");
                try
                {
                    attribute = folder.GetAttributesOf(idList, (SFGAOF)uint.MaxValue);
                }
                catch (Exception ex)
                {
                    Marshal.GetHRForException(ex);
                }

                foreach (SFGAOF atom in Enum.GetValues(typeof(SFGAOF)))
                {
                    if ((atom & attribute) == atom)
                        builder.AppendLine(string.Format("\t  {0}", atom.ToString()));
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Represents recent folder list.
        /// </summary>
        public class RecentFolderList : SelectionList<ShellIDList>, IDisposable
        {
            /// <summary>
            /// Holds at most mMaxCount folders, ten unless stored defaults say otherwise, under the
            /// "RecentFolders" group with keys prefixed by Category, so category "Img" uses
            /// "ImgMaxCount" and "ImgPathList".
            /// </summary>
            const int kDefaultMaxCount = 10;
            const string kMaxCount = "MaxCount";
            const string kPathList = "PathList";
            const string kRecentFolderCategory = "RecentFolders";

            /// <summary>
            /// Set only after a load completes; InitRecentList returns early without setting it
            /// when Core.CoreInterface is null, so a later access tries again.
            /// </summary>
            bool mInitialized;
            int mMaxCount = kDefaultMaxCount;
            string mCategory = string.Empty;

            /// <summary>
            /// Gets/Sets the recent folder list category name. 
            /// System support multiple category to save user set preferred folders.
            /// </summary>
            public string Category
            {
                get { return mCategory; }
                set
                {
                    // A new category reloads at once only if the list was already loaded;
                    // otherwise the next access loads with it.
                    if (mCategory != value)
                    {
                        mCategory = value;
                        if (mInitialized)
                            InitRecentList();
                    }
                }
            }

            /// <summary>
            /// Gets item by the given index.
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            public override ShellIDList this[int index]
            {
                // The indexer and the enumerator load the list first; Count is not overridden, so
                // it reflects stored folders only after one of these or EnsureInitialize has run.
                get
                {
                    EnsureInitialize();
                    return base[index];
                }
            }

            /// <summary>
            /// Gets list enumerator.
            /// </summary>
            /// <returns></returns>
            public override IEnumerator<ShellIDList> GetEnumerator()
            {
                EnsureInitialize();
                return base.GetEnumerator();
            }

            /// <summary>
            /// Ensures the initialization.
            /// </summary>
            public void EnsureInitialize()
            {
                if (!mInitialized)
                    InitRecentList();
            }

            void InitRecentList()
            {
                if (Core.CoreInterface == null)
                    return;
                this.Clear();

                // A stored MaxCount marks saved data; then up to that many stored paths are
                // parsed. With nothing stored, MyDocuments becomes the only entry.
                if (HasDefault(kMaxCount))
                {
                    mMaxCount = GetDefault(kMaxCount, mMaxCount);
                    string defaultStr = GetDefault(kPathList, string.Empty);
                    if (defaultStr != string.Empty)
                    {
                        AddRange(GetShellIDListsFormString(defaultStr, mMaxCount));
                    }
                }
                else
                {
                    ShellIDList docIdList = ShellIDList.MyDocuments;
                    if (docIdList != null && IndexOf(docIdList) == -1)
                        Add(docIdList);
                }

                // The first entry is selected whenever the list is not empty.
                if (Count > 0)
                    SelectedIndex = 0;
                mInitialized = true;
            }

            /// <summary>
            /// Disposes this object.
            /// </summary>
            public void Dispose()
            {
            }

            /// <summary>
            /// Gets the index of the given shellidlist.
            /// </summary>
            /// <param name="idList"></param>
            /// <returns></returns>
            public int IndexOf(ShellIDList idList)
            {
                // Linear search by Equals through the indexer, so calling it also loads the list;
                // -1 when absent.
                int result = -1;
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Equals(idList))
                    {
                        result = i;
                        break;
                    }
                }

                return result;
            }

            /// <summary>
            /// Saves the current recent list to defaults.
            /// </summary>
            public void Save()
            {
                // Writes the count limit and every entry, each followed by the "<&>" separator.
                SetDefault(kMaxCount, mMaxCount);
                SetDefault(kPathList, GetStringFormShellIDLists(this));
            }

            /// <summary>
            /// Adds new folder to recent list.
            /// </summary>
            /// <param name="recentPath"></param>
            public void AddFolder(ShellIDList recentPath)
            {
                // An existing entry moves to the front without dropping anything; a new one with
                // the list full drops the last, so with ten of ten entries the tenth is removed
                // and the new folder becomes entry zero.
                ThrowHelper.CheckArgumentNull(recentPath, "recentPath");

                int index = IndexOf(recentPath);
                if (index != -1)
                    RemoveAt(index);
                else if (Count >= mMaxCount)
                    RemoveAt(Count - 1);
                this.Insert(0, recentPath);
            }

            List<ShellIDList> GetShellIDListsFormString(string defaultStr, int maxCount)
            {
                List<ShellIDList> idLists = new List<ShellIDList>();
                // The trailing separator written by Save leaves an empty piece that
                // RemoveEmptyEntries drops, so "A<&>B<&>" gives two strings; at most maxCount are
                // parsed and unparseable ones are skipped.
                string[] pathes = defaultStr.Split(new string[] { "<&>" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0, end = Math.Min(pathes.Length, maxCount); i < end; i++)
                {
                    ShellIDList idList = ShellIDList.FromString(pathes[i]);
                    if (idList != null)
                        idLists.Add(idList);
                }
                return idLists;
            }

            string GetStringFormShellIDLists(RecentFolderList list)
            {
                StringBuilder builder = new StringBuilder();
                foreach (ShellIDList idList in list)
                {
                    builder.AppendFormat("{0}<&>", ShellIDList.ToStreamString(idList));
                }
                return builder.ToString();
            }

            /// <summary>
            /// These helpers all use the category-prefixed key inside the "RecentFolders" group;
            /// the typed getters cast whatever is stored.
            /// </summary>
            string GetDefault(string id, string defaultValue)
            {
                return (string)Core.DefaultsManager.GetDefault(
                    kRecentFolderCategory,
                    this.GetType(),
                    mCategory + id,
                    defaultValue);
            }

            int GetDefault(string id, int defaultValue)
            {
                return (int)Core.DefaultsManager.GetDefault(
                    kRecentFolderCategory,
                    this.GetType(),
                    mCategory + id,
                    defaultValue);
            }

            void SetDefault(string id, string value)
            {
                Core.DefaultsManager.SetDefault(
                    kRecentFolderCategory,
                    this.GetType(),
                    mCategory + id,
                    value);
            }

            void SetDefault(string id, int value)
            {
                Core.DefaultsManager.SetDefault(
                    kRecentFolderCategory,
                    this.GetType(),
                    mCategory + id,
                    value);
            }

            /// <summary>
            /// Used by InitRecentList to tell a saved list from a first run.
            /// </summary>
            bool HasDefault(string id)
            {
                return Core.DefaultsManager.HasDefault(
                    kRecentFolderCategory,
                    this.GetType(),
                    mCategory + id);
            }
        }

        /// <summary>
        /// Ties the FileBrowser, toolbar and combo boxes to the dialog's folder, filter and
        /// selection state.
        /// </summary>
        class BrowserUI : IDisposable
        {
            #region fields
            FileDialog mDialog;
            FileBrowser mBrowser;
            /// <summary>
            /// Cached place item fetched from the dialog's places list on first use by the History
            /// property.
            /// </summary>
            ShellIDList mHistory;
            #endregion fields

            #region constructors

            /// <summary>
            /// Every handler attached here is detached again in Dispose.
            /// </summary>
            public BrowserUI(FileDialog dialog)
            {
                mDialog = dialog;
                mBrowser = mDialog.mBrowserListView;

                mBrowser.KeyDown += new KeyEventHandler(Browser_KeyDown);
                mBrowser.DefaultCommand += new EventHandler<FileBrowserDefaultCommandEventArgs>(DefaultCommandHandler);
                mBrowser.StateChanged += new EventHandler<FileBrowserStateChangedEventArgs>(BrowserStateChangedHandler);
                mDialog.FiltersList.BindingListChanged += new BindingListChangedEventHandler<AFileNameFilter>(FiltersListChanged);
                mDialog.FiltersList.SelectedIndexChanged += new EventHandler(SelectedFilterChanged);
                mDialog.FileNamesInternal.BindingListChanged += new BindingListChangedEventHandler<ShellIDList>(FilenamesChanged);
                mDialog.CurrentFolderChanging += new EventHandler<ShellIDListChangingEventArgs>(CurrentFolderChanging);
                mDialog.CurrentFolderChanged += new EventHandler<ShellIDListChangedEventArgs>(CurrentFolderChanged);
                mDialog.mRecentComboBox.SelectionChangeCommitted += new EventHandler(mRecentComboBox_SelectionChangeCommitted);
                mDialog.mCurrentComboBox.SelectionChangeCommitted += new EventHandler(mCurrentComboBox_SelectionChangeCommitted);
                mDialog.FolderTree.BindingListChanged += new BindingListChangedEventHandler<ShellComboBoxItem>(FolderTree_BindingListChanged);
                mDialog.FolderTree.SelectedIndexChanged += new EventHandler(FolderTree_SelectedIndexChanged);

                // Each view menu item keeps its view mode in Tag, which ChangeViewModes reads
                // back.
                mDialog.mThumbnailsMenuItem.Tag = Win32.FolderViewMode.Thumbnail;
                mDialog.mListMenuItem.Tag = Win32.FolderViewMode.List;
                mDialog.mDetailsMenuItem.Tag = Win32.FolderViewMode.Details;
                mDialog.mViewsDropdownMenu.DropDownOpening += new EventHandler(ViewsDropdownMenu_DropDownOpening);
                mDialog.mThumbnailsMenuItem.Click += new EventHandler(ChangeViewModes);
                mDialog.mListMenuItem.Click += new EventHandler(ChangeViewModes);
                mDialog.mDetailsMenuItem.Click += new EventHandler(ChangeViewModes);

                mDialog.mFileTypeComboBox.SelectionChangeCommitted += new System.EventHandler(FileTypeComboBoxSelectionChangedCommitted);
                mDialog.mFilenameComboBox.TextChanged += new EventHandler(FilenameTextChanged);

                mDialog.mBackButton.Click += new EventHandler(GoBack);
                mDialog.mUp.Click += new EventHandler(GoUp);
                mDialog.mNewFolder.Click += new EventHandler(NewFolder);
                mDialog.mDelete.Click += new EventHandler(Delete);
            }

            #endregion constructors

            #region methods

            /// <summary>
            /// Checks the item matching the browser's mode; any other mode leaves all three
            /// unchecked and writes its name to the console.
            /// </summary>
            void ViewsDropdownMenu_DropDownOpening(object sender, EventArgs e)
            {
                mDialog.mThumbnailsMenuItem.Checked = false;
                mDialog.mListMenuItem.Checked = false;
                mDialog.mDetailsMenuItem.Checked = false;
                switch (mBrowser.ViewMode)
                {
                    case Win32.FolderViewMode.Thumbnail:
                        mDialog.mThumbnailsMenuItem.Checked = true;
                        break;
                    case Win32.FolderViewMode.List:
                        mDialog.mListMenuItem.Checked = true;
                        break;
                    case Win32.FolderViewMode.Details:
                        mDialog.mDetailsMenuItem.Checked = true;
                        break;
                    default:
                        System.Console.WriteLine(Enum.GetName(typeof(Win32.FolderViewMode), mBrowser.ViewMode));
                        break;
                }
            }

            /// <summary>
            /// Sets the browser to the view mode stored in the clicked item's Tag.
            /// </summary>
            void ChangeViewModes(object sender, EventArgs e)
            {
                ToolStripMenuItem item = (ToolStripMenuItem)sender;
                Win32.FolderViewMode mode = (Win32.FolderViewMode)item.Tag;
                mBrowser.ViewMode = mode;
            }

            /// <summary>
            /// SelectedItems holds the containing folder first and the selected items after it, so
            /// fewer than two entries means nothing is selected, exactly two means one item, and
            /// more means several. Every returned list is disposed in the finally block.
            /// </summary>
            void DefaultCommandHandler(object sender, FileBrowserDefaultCommandEventArgs args)
            {
                ShellIDList[] selectedItems = mBrowser.SelectedItems;

                try
                {
                    if (selectedItems.Length < 2)
                        return;

                    if (selectedItems.Length == 2)
                        SingleSelectionDefaultCommand(selectedItems[0], selectedItems[1]);
                    else
                        MultiSelectionDefaultCommand(selectedItems);
                }
                finally
                {
                    for (int i = 0; i < selectedItems.Length; i++)
                        selectedItems[i].Dispose();
                }
            }

            /// <summary>
            /// Each selected item is cloned and shortcuts are replaced by their targets when they
            /// resolve; non-folders are added to the dialog's file list, which owns them, and then
            /// OK processing runs as if the button had been clicked.
            /// </summary>
            void MultiSelectionDefaultCommand(ShellIDList[] selectedItems)
            {
                SFGAOF ATTRIBUTE = SFGAOF.SFGAO_FILESYSTEM | SFGAOF.SFGAO_FILESYSANCESTOR | SFGAOF.SFGAO_FOLDER | SFGAOF.SFGAO_LINK;
                for (int i = 1; i < selectedItems.Length; i++)
                {
                    ShellIDList original = selectedItems[i];
                    ShellIDList clonedIDList = (ShellIDList)original.Clone();
                    SFGAOF attributes = ShellIDList.GetAttributes(clonedIDList, ATTRIBUTE);
                    if (ShellIDList.IsLink(attributes))
                    {
                        ShellIDList resolvedList = ShellIDList.ResolveLink(mDialog, clonedIDList);
                        if (resolvedList != null)
                        {
                            clonedIDList.Dispose();
                            clonedIDList = resolvedList;
                        }
                        attributes = ShellIDList.GetAttributes(clonedIDList, ATTRIBUTE);
                    }
                    if (!ShellIDList.IsFolder(attributes))
                        mDialog.FileNamesInternal.Add(clonedIDList);
                }
                mDialog.OkButtonClick(mDialog, EventArgs.Empty);
            }

            /// <summary>
            /// The item is combined with its folder into a full list; if no attributes can be read
            /// nothing happens. Folders, including shortcut targets, are entered through a clone,
            /// while files refresh the selection and click the accept button. The combined list is
            /// disposed on every path.
            /// </summary>
            void SingleSelectionDefaultCommand(ShellIDList idFolder, ShellIDList idItem)
            {
                SFGAOF ATTRIBUTE =
                    SFGAOF.SFGAO_FILESYSTEM | SFGAOF.SFGAO_FILESYSANCESTOR | SFGAOF.SFGAO_FOLDER | SFGAOF.SFGAO_LINK;

                ShellIDList combined = idFolder.Combine(idItem);
                SFGAOF attributes = ShellIDList.GetAttributes(combined, ATTRIBUTE);
                if (attributes == 0)
                {
                    combined.Dispose();
                    return;
                }

                if (ShellIDList.IsLink(attributes))
                {
                    ShellIDList resolvedList = ShellIDList.ResolveLink(mDialog, combined);
                    if (resolvedList != null)
                    {
                        attributes = ShellIDList.GetAttributes(resolvedList, ATTRIBUTE);
                        combined.Dispose();
                        combined = resolvedList;
                    }
                }
                if (ShellIDList.IsFolder(attributes))
                {
                    mDialog.CurrentFolder = (ShellIDList)combined.Clone();
                }
                else
                {
                    OnBrowserSelectionChanged();
                    mDialog.AcceptButton.PerformClick();
                }

                combined.Dispose();
            }

            /// <summary>
            /// Renames and selection changes both rebuild the selected-file list; other changes are
            /// ignored after their name is written to the console.
            /// </summary>
            void BrowserStateChangedHandler(object sender, FileBrowserStateChangedEventArgs args)
            {
                System.Console.WriteLine(Enum.GetName(typeof(Win32.CDBOSC), args.Changes));
                switch (args.Changes)
                {
                    case Win32.CDBOSC.CDBOSC_RENAME:
                        OnRename();
                        break;
                    case Win32.CDBOSC.CDBOSC_SELCHANGE:
                        OnBrowserSelectionChanged();
                        break;
                    default:
                        break;
                }
            }

            void OnRename()
            {
                OnBrowserSelectionChanged();
            }

            /// <summary>
            /// Handles browser selection changed event.
            /// </summary>
            void OnBrowserSelectionChanged()
            {
                // Delete is enabled when anything is selected. The file list is cleared and
                // refilled with clones of items the shell reports as files, all returned lists are
                // disposed, and the filename box is rewritten only when at least one file was
                // found, so selecting only folders keeps the typed text.
                ShellIDList[] selectedItems = mBrowser.SelectedItems;

                mDialog.mDelete.Enabled = (selectedItems != null && selectedItems.Length >= 2);

                mDialog.mFilenames.Clear();

                if (selectedItems != null && selectedItems.Length >= 2)
                {
                    using (ShellFolder folder = new ShellFolder(selectedItems[0]))
                    {
                        for (int i = 1; i < selectedItems.Length; i++)
                        {
                            ShellIDList id = selectedItems[i];
                            SFGAOF ATTRIBUTE = SFGAOF.SFGAO_FILESYSTEM | SFGAOF.SFGAO_FILESYSANCESTOR | SFGAOF.SFGAO_LINK;
                            SFGAOF attributes = folder.GetAttributesOf(id, ATTRIBUTE);
                            if (ShellIDList.IsFile(attributes))
                                mDialog.mFilenames.Add((ShellIDList)id.Clone());
                        }
                    }
                    for (int i = 0; i < selectedItems.Length; i++)
                    {
                        ShellIDList idList = selectedItems[i];
                        idList.Dispose();
                    }
                }

                if (mDialog.mFilenames.Count > 0)
                    mDialog.mFilenameComboBox.SetFileNames(mDialog.mFilenames);
            }

            /// <summary>
            /// The chosen filter replaces any wildcard filter in the browser and the view is
            /// refreshed; the type combo and the filename box's MRU list then follow the same
            /// filter.
            /// </summary>
            void SelectedFilterChanged(object sender, EventArgs e)
            {
                mBrowser.Filter = mDialog.FiltersList.SelectedItem;
                mBrowser.RefreshView();

                CommonComboBox menu = mDialog.mFileTypeComboBox;
                if (menu != null)
                    menu.SelectedIndex = mDialog.FiltersList.SelectedIndex;

                mDialog.mFilenameComboBox.FilenameFilter = mDialog.FiltersList.SelectedItem;
            }

            /// <summary>
            /// Mirrors filter list changes into the file type combo. Removed entries are found by
            /// tag reference; sorts, moves and swaps rebuild the combo from the list; a replacement
            /// updates the first affected item; any other change type throws NotSupportedException.
            /// </summary>
            void FiltersListChanged(object sender, BindingListChangedEventArgs<AFileNameFilter> args)
            {
                CommonComboBox menu = mDialog.mFileTypeComboBox;
                if (menu != null)
                {
                    switch (args.ListChangeType)
                    {
                        case BindingListChangeTypes.Appended:
                            foreach (AFileNameFilter f in args.AffectedItems)
                            {
                                menu.CommonItems.Add(new CommonComboBoxItem(f.ToString(), f));
                            }
                            break;
                        case BindingListChangeTypes.Inserted:
                            // Items are inserted last-first at the same index, which keeps list
                            // order: inserting A and B at 1 puts B at 1 and then A at 1, giving A,
                            // B.
                            for (int i = args.AffectedItems.Count - 1; i >= 0; i--)
                            {
                                menu.CommonItems.Insert(args.AffectedIndex,
                                    new CommonComboBoxItem(args.AffectedItems[i].ToString(),
                                        args.AffectedItems[i]));
                            }
                            break;
                        case BindingListChangeTypes.Removed:
                            foreach (AFileNameFilter f in args.AffectedItems)
                            {
                                int index = GetIndexByTag(menu, f);
                                if (index != -1)
                                    menu.Items.RemoveAt(index);
                            }
                            break;
                        case BindingListChangeTypes.Sorted:
                        case BindingListChangeTypes.Moved:
                        case BindingListChangeTypes.Swaped:
                            menu.Items.Clear();
                            foreach (AFileNameFilter f in mDialog.FiltersList)
                            {
                                menu.CommonItems.Add(new CommonComboBoxItem(f.ToString(), f));
                            }
                            break;
                        case BindingListChangeTypes.Replaced:
                            if (args.AffectedItems != null && args.AffectedItems.Count > 0)
                            {
                                int index = GetIndexByTag(menu, args.AffectedItems[0]);
                                if (index != -1)
                                {
                                    menu.CommonItems[index] = new CommonComboBoxItem(args.AffectedItems[0].ToString(), args.AffectedItems[0]);
                                }
                            }
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
            }

            /// <summary>
            /// Compares tags by reference, searching from the end; -1 when no item carries the tag.
            /// </summary>
            int GetIndexByTag(CommonComboBox combobox, object tag)
            {
                for (int i = combobox.CommonItems.Count - 1; i >= 0; i--)
                {
                    CommonComboBoxItem item = combobox.CommonItems[i] as CommonComboBoxItem;
                    if (item != null && item.Tag == tag)
                        return i;
                }
                return -1;
            }

            void FileTypeComboBoxSelectionChangedCommitted(object sender, EventArgs e)
            {
                // Copies the combo choice into the filter list, whose selection change then
                // updates the browser filter.
                mDialog.FiltersList.SelectedIndex = mDialog.mFileTypeComboBox.SelectedIndex;
            }

            /// <summary>
            /// Lists removed from the selected-file list are disposed here, since the list owns the
            /// clones it holds.
            /// </summary>
            void FilenamesChanged(object sender, BindingListChangedEventArgs<ShellIDList> args)
            {
                switch (args.ListChangeType)
                {
                    case BindingListChangeTypes.Removed:
                        foreach (ShellIDList item in args.AffectedItems)
                            item.Dispose();
                        break;
                }
            }

            /// <summary>
            /// The browser gets a clone of the requested folder; any exception while loading it
            /// cancels the change, which makes the setter walk up from the current folder instead.
            /// </summary>
            void CurrentFolderChanging(object sender, ShellIDListChangingEventArgs args)
            {
                try
                {
                    mBrowser.CurrentFolder = (ShellIDList)args.NewShellIDList.Clone();
                }
                catch (System.Exception)
                {
                    args.Cancel = true;
                }
            }

            /// <summary>
            /// Fetched lazily because the places list may not yet have it when BrowserUI is
            /// constructed.
            /// </summary>
            ShellIDList History
            {
                get
                {
                    if (mHistory == null)
                    {
                        mHistory = mDialog.mShellPlaces.History;
                    }
                    return mHistory;
                }
            }

            /// <summary>
            /// Up and Delete start disabled. With a folder set, Up is enabled unless it is the
            /// root, New Folder needs browser support and a folder other than the places History
            /// item, auto-complete and the folder tree follow, and a history entry is added when
            /// the change was not cancelled and the old folder differs.
            /// </summary>
            void CurrentFolderChanged(object sender, ShellIDListChangedEventArgs e)
            {
                this.mDialog.mUp.Enabled = false;        //default
                this.mDialog.mDelete.Enabled = false;    //default
                if (this.mDialog.CurrentFolder != null)
                {

                    mDialog.mUp.Enabled = !mDialog.CurrentFolder.IsRoot;
                    mDialog.mNewFolder.Enabled = mBrowser.CanNewFolder() && !mDialog.CurrentFolder.Equals(History);
                    mDialog.mFilenameComboBox.UpdateAutoCompleteList();

                    mDialog.FolderTree.CurrentFolder = (ShellIDList)mDialog.CurrentFolder.Clone();

                    // Update history list.
                    if (!e.Cancelled && e.OldShellIDList != null
                        && !e.OldShellIDList.Equals(this.mDialog.CurrentFolder))
                    {
                        // The entry stores its own clone of the old list, so disposing the
                        // original later does not affect Back.
                        mDialog.History.AddHistory(new FileDialogBrowseHistoryEntry(this.mDialog, e.OldShellIDList));
                    }
                }
            }

            /// <summary>
            /// The combo's existing items are disposed and cleared, then the tree's items are
            /// added; the visible drop-down count is held between 1 and 100, so 3 entries give 3,
            /// 250 give 100 and an empty tree gives 1.
            /// </summary>
            void FolderTree_BindingListChanged(object sender, BindingListChangedEventArgs<ShellComboBoxItem> args)
            {
                foreach (ShellComboBoxItem item in mDialog.mCurrentComboBox.CommonItems)
                {
                    item.Dispose();
                }
                mDialog.mCurrentComboBox.CommonItems.Clear();
                mDialog.mCurrentComboBox.MaxDropDownItems = Math.Max(1, Math.Min(mDialog.FolderTree.Count, 100));
                foreach (ShellComboBoxItem item in mDialog.FolderTree)
                {
                    mDialog.mCurrentComboBox.CommonItems.Add(item);
                }
            }

            /// <summary>
            /// Keeps the folder combo's selection on the tree's selected entry.
            /// </summary>
            void FolderTree_SelectedIndexChanged(object sender, EventArgs e)
            {
                mDialog.mCurrentComboBox.SelectedIndex = mDialog.FolderTree.SelectedIndex;
            }

            /// <summary>
            /// Navigates to the chosen folder only when it differs, passing a clone because the
            /// setter takes over the object.
            /// </summary>
            void mCurrentComboBox_SelectionChangeCommitted(object sender, EventArgs e)
            {
                if (mDialog.mCurrentComboBox.SelectedIndex > -1)
                {
                    ShellIDList item = ((ShellComboBoxItem)mDialog.mCurrentComboBox.SelectedCommonItem).IDList;
                    if (!item.Equals(mDialog.CurrentFolder))
                    {
                        mDialog.CurrentFolder = (ShellIDList)item.Clone();
                    }
                }
            }

            /// <summary>
            /// Same as the folder combo: navigates only when different, with a clone of the recent
            /// entry.
            /// </summary>
            void mRecentComboBox_SelectionChangeCommitted(object sender, EventArgs e)
            {
                if (mDialog.mRecentComboBox.SelectedIndex > -1)
                {
                    ShellIDList item = ((ShellComboBoxItem)mDialog.mRecentComboBox.SelectedCommonItem).IDList;
                    if (!item.Equals(mDialog.CurrentFolder))
                    {
                        mDialog.CurrentFolder = (ShellIDList)item.Clone();
                    }
                }
            }

            void FilenameTextChanged(object sender, EventArgs e)
            {
                // OK stays disabled while the filename box is empty.
                mDialog.mOkButton.Enabled = !string.IsNullOrEmpty(mDialog.mFilenameComboBox.Text);
            }

            /// <summary>
            /// Handles BrowserUI without give sender.
            /// </summary>
            /// <param name="args"></param>
            void GoBack(object sender, EventArgs args)
            {
                // The history entry's GoBack assigns its stored folder through the dialog's
                // CurrentFolder setter.
                mDialog.History.GoBack();
            }

            void Browser_KeyDown(object sender, KeyEventArgs e)
            {
                // Backspace in the browser acts as the Up button.
                if (e.KeyCode == Keys.Back)
                    GoUp(this, EventArgs.Empty);
            }

            void GoUp(object sender, EventArgs args)
            {
                // This is checked because Browser_KeyDown also calls GoUp. The Up button
                // state is what keeps the root from being left.
                if (mDialog.mUp.Enabled)
                {
                    // The parent comes from the folder tree; when there is none the folder stays
                    // as it is.
                    ShellIDList parentID = mDialog.FolderTree.GetParent(mDialog.CurrentFolder);
                    if (parentID != null)
                    {
                        mDialog.CurrentFolder = parentID;
                    }
                }
            }

            void Delete(object sender, EventArgs args)
            {
                // Delete runs only while the button is enabled, which needs at least one selected
                // item.
                if (mDialog.mDelete.Enabled)
                {
                    mBrowser.Delete();
                }
            }

            void UpdateDeleteButtonState()
            {

            }

            void NewFolder(object sender, EventArgs args)
            {
                // Runs only while New Folder is enabled; any exception from creating the folder is
                // ignored.
                if (mDialog.mNewFolder.Enabled)
                {
                    try
                    {
                        mBrowser.NewFolder();
                    }
                    catch
                    {

                    }
                }
            }

            #endregion methods
            #region IDisposable Members

            /// <summary>
            /// Detaches the browser, list, dialog, combo, menu and toolbar handlers attached in the
            /// constructor.
            /// </summary>
            public void Dispose()
            {
                mBrowser.KeyDown -= new KeyEventHandler(Browser_KeyDown);
                mBrowser.DefaultCommand -= new EventHandler<FileBrowserDefaultCommandEventArgs>(DefaultCommandHandler);
                mBrowser.StateChanged -= new EventHandler<FileBrowserStateChangedEventArgs>(BrowserStateChangedHandler);
                mDialog.FiltersList.BindingListChanged -= new BindingListChangedEventHandler<AFileNameFilter>(FiltersListChanged);
                mDialog.FiltersList.SelectedIndexChanged -= new EventHandler(SelectedFilterChanged);
                mDialog.FileNamesInternal.BindingListChanged -= new BindingListChangedEventHandler<ShellIDList>(FilenamesChanged);
                mDialog.CurrentFolderChanging -= new EventHandler<ShellIDListChangingEventArgs>(CurrentFolderChanging);
                mDialog.CurrentFolderChanged -= new EventHandler<ShellIDListChangedEventArgs>(CurrentFolderChanged);
                mDialog.mRecentComboBox.SelectionChangeCommitted -= new EventHandler(mRecentComboBox_SelectionChangeCommitted);
                mDialog.mCurrentComboBox.SelectionChangeCommitted -= new EventHandler(mCurrentComboBox_SelectionChangeCommitted);
                mDialog.FolderTree.BindingListChanged -= new BindingListChangedEventHandler<ShellComboBoxItem>(FolderTree_BindingListChanged);
                mDialog.FolderTree.SelectedIndexChanged -= new EventHandler(FolderTree_SelectedIndexChanged);

                mDialog.mViewsDropdownMenu.DropDownOpening -= new EventHandler(ViewsDropdownMenu_DropDownOpening);
                mDialog.mThumbnailsMenuItem.Click -= new EventHandler(ChangeViewModes);
                mDialog.mListMenuItem.Click -= new EventHandler(ChangeViewModes);
                mDialog.mDetailsMenuItem.Click -= new EventHandler(ChangeViewModes);

                mDialog.mFileTypeComboBox.SelectedIndexChanged -= new EventHandler(FileTypeComboBoxSelectionChangedCommitted);
                mDialog.mFilenameComboBox.TextChanged -= new EventHandler(FilenameTextChanged);

                mDialog.mBackButton.Click -= new EventHandler(GoBack);
                mDialog.mUp.Click -= new EventHandler(GoUp);
                mDialog.mNewFolder.Click -= new EventHandler(NewFolder);
                mDialog.mDelete.Click -= new EventHandler(Delete);
            }

            #endregion
        }

        /// <summary>
        /// Supplies the default information panel for the dialog.
        /// </summary>
        class FileInfoUI : IDisposable
        {
            ShellIDListInfoPanel mInfoPanel;

            public FileInfoUI(FileDialog dialog)
            {
                // The dialog's own information panel until a derived dialog sets its own.
                mInfoPanel = new ShellIDListInfoPanel();
                dialog.InfoPanel = mInfoPanel;
            }

            public void Dispose()
            {
                // Disposes the panel this helper created, even if a derived dialog has since
                // replaced InfoPanel.
                mInfoPanel.Dispose();
            }
        }
        #endregion classes
    }
}

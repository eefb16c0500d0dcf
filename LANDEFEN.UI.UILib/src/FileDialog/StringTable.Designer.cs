namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LANDEFEN.UI.UILib.FileDialog.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add current folder.
        /// </summary>
        internal static string AddCurrentFolderString {
            get {
                return ResourceManager.GetString("AddCurrentFolderString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        internal static string AddString {
            get {
                return ResourceManager.GetString("AddString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter a valid file name.
        /// </summary>
        internal static string FileNameInvalidWarning {
            get {
                return ResourceManager.GetString("FileNameInvalidWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &quot;{0}&quot; does not exist.  Check the path and filename, and try again..
        /// </summary>
        internal static string FileNotFoundWarning {
            get {
                return ResourceManager.GetString("FileNotFoundWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file type &quot;{0}&quot; is not supported..
        /// </summary>
        internal static string FileTypeNotSupportedWarning {
            get {
                return ResourceManager.GetString("FileTypeNotSupportedWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select current folder.
        /// </summary>
        internal static string FolderBrowserDesc {
            get {
                return ResourceManager.GetString("FolderBrowserDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The &quot;{0}&quot; is not available, Do you want to remove it?.
        /// </summary>
        internal static string FolderNotAvailableWarning {
            get {
                return ResourceManager.GetString("FolderNotAvailableWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The &quot;{0}&quot; is unaccessible, Do you want to remove it?.
        /// </summary>
        internal static string FolderUnaccessibleWarning {
            get {
                return ResourceManager.GetString("FolderUnaccessibleWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to History.
        /// </summary>
        internal static string HistoryString {
            get {
                return ResourceManager.GetString("HistoryString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import File.
        /// </summary>
        internal static string ImportFileDialogTitle {
            get {
                return ResourceManager.GetString("ImportFileDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid file name.
        /// </summary>
        internal static string InvalidFileNameWarning {
            get {
                return ResourceManager.GetString("InvalidFileNameWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The path does not exist. Specify another path..
        /// </summary>
        internal static string InvalidPathWarning {
            get {
                return ResourceManager.GetString("InvalidPathWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string NameWarning {
            get {
                return ResourceManager.GetString("NameWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string NameWarningTitle {
            get {
                return ResourceManager.GetString("NameWarningTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Folder:.
        /// </summary>
        internal static string OpenFileDialogCurrentFolderText {
            get {
                return ResourceManager.GetString("OpenFileDialogCurrentFolderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        internal static string OpenFileDialogOKButtonText {
            get {
                return ResourceManager.GetString("OpenFileDialogOKButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open File.
        /// </summary>
        internal static string OpenFileDialogTitle {
            get {
                return ResourceManager.GetString("OpenFileDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The &quot;{0}&quot; already exists. Do you want to replace it?.
        /// </summary>
        internal static string OverrideExistFileWarning {
            get {
                return ResourceManager.GetString("OverrideExistFileWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid path.
        /// </summary>
        internal static string PathNotFoundWarning {
            get {
                return ResourceManager.GetString("PathNotFoundWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The path specified is too long. Specify another path..
        /// </summary>
        internal static string PathTooLongWarning {
            get {
                return ResourceManager.GetString("PathTooLongWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Place.
        /// </summary>
        internal static string PlaceModeName {
            get {
                return ResourceManager.GetString("PlaceModeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Properties.
        /// </summary>
        internal static string PropertiesString {
            get {
                return ResourceManager.GetString("PropertiesString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The &quot;{0}&quot; is already open and cannot be saved. Save the file under a different name..
        /// </summary>
        internal static string ReadOnlyErrorMessage {
            get {
                return ResourceManager.GetString("ReadOnlyErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The &quot;{0}&quot; already open and has been designated read-only. Do you want to open it read_only?.
        /// </summary>
        internal static string ReadOnlyWarningMessage {
            get {
                return ResourceManager.GetString("ReadOnlyWarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete &quot;{0}&quot; ?.
        /// </summary>
        internal static string RemovePlacesWarning {
            get {
                return ResourceManager.GetString("RemovePlacesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove from places.
        /// </summary>
        internal static string RemoveString {
            get {
                return ResourceManager.GetString("RemoveString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore standard folders.
        /// </summary>
        internal static string RestoreStandardFoldersString {
            get {
                return ResourceManager.GetString("RestoreStandardFoldersString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Folder:.
        /// </summary>
        internal static string SaveFileDialogCurrentFolderText {
            get {
                return ResourceManager.GetString("SaveFileDialogCurrentFolderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        internal static string SaveFileDialogOKButtonText {
            get {
                return ResourceManager.GetString("SaveFileDialogOKButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you also want to save your places list?.
        /// </summary>
        internal static string SavePlaceListWarning {
            get {
                return ResourceManager.GetString("SavePlaceListWarning", resourceCulture);
            }
        }
    }
}

/*
 * Declares, for P/Invoke and COM interop, the shell types the file dialogs use: constants and flag
 * enums, marshalled structures, COM interfaces, and functions from shell32, shlwapi, user32,
 * kernel32 and ole32. Methods marked PreserveSig return the raw HRESULT, which the caller tests
 * with HRESULT.SUCCEEDED. For the other methods, the runtime turns a failing HRESULT into an
 * exception. Item identifier lists travel as IntPtr; a function that returns a new list hands it
 * to the caller, who frees it with ILFree. Each interface lists its methods in native vtable
 * order, because the runtime calls them by slot position and a reordered method would call the
 * wrong native function.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// The Windows shell part of the P/Invoke wrapper, used by the file dialogs: the shell's COM
    /// interfaces (declared in the order of their native vtables), their flag enums and structures,
    /// the item identifier list (PIDL) functions of shell32, and the shlwapi, ole32 and kernel32
    /// calls that go with them.
    /// </summary>
    public static partial class Win32
    {
        #region Constants

        /// <summary>
        /// Length, in characters, of the path buffers. It also sets the byte size of STRRETUnion
        /// and the length of SHFILEINFO.szDisplayName.
        /// </summary>
        public const int MAX_PATH = 260;

        /// <summary>Window message: a nonsystem key is released.</summary>
        public const int WM_KEYUP = 0x0101;

        /// <summary>GlobalAlloc flags.</summary>
        public const int GHND = 0x0042;
        /// <summary>
        /// GHND above combines GMEM_MOVEABLE and GMEM_ZEROINIT (0x02 | 0x40).
        /// </summary>
        public const int GMEM_DDESHARE = 0x2000;

        /// <summary>Image list drawing flags.</summary>
        public const int ILD_TRANSPARENT = 0x0001;
        public const int ILD_IMAGE = 0x0020;
        /// <summary>Not a flag of the Windows SDK: it adds no bits, so the overlays the item's icon
        /// carries are drawn as they come.</summary>
        public const int ILD_ADDOVERLAYS = 0x0000;

        /// <summary>Shell item attributes, as plain values for masking.</summary>
        public const uint SFGAO_LINK = (uint)SFGAOF.SFGAO_LINK;
        /// <summary>
        /// Each constant is the matching SFGAOF member cast to uint, so the enum and the plain
        /// values always hold the same bits.
        /// </summary>
        public const uint SFGAO_HIDDEN = (uint)SFGAOF.SFGAO_HIDDEN;
        public const uint SFGAO_FILESYSANCESTOR = (uint)SFGAOF.SFGAO_FILESYSANCESTOR;
        public const uint SFGAO_FILESYSTEM = (uint)SFGAOF.SFGAO_FILESYSTEM;

        /// <summary>Predefined registry key HKEY_CURRENT_USER.</summary>
        public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));

        /// <summary>HRESULT values and test.</summary>
        public static class HRESULT
        {
            public const int S_OK = 0;
            /// <summary>
            /// S_FALSE counts as success under SUCCEEDED, so a caller that must tell it apart from
            /// S_OK compares the value directly.
            /// </summary>
            public const int S_FALSE = 1;
            public const int E_NOINTERFACE = unchecked((int)0x80004002);

            public static bool SUCCEEDED(int hr)
            {
                // Any non-negative HRESULT is success, because the sign bit marks failure. S_OK
                // and S_FALSE pass; E_NOINTERFACE, which is negative as an int, does not.
                return hr >= 0;
            }
        }

        #endregion

        #region Enums

        /// <summary>Shell item attributes (SFGAO_*).</summary>
        [Flags]
        public enum SFGAOF : uint
        {
            /// <summary>
            /// A mask of NONE asks GetAttributesOf or ParseDisplayName for no attributes.
            /// </summary>
            NONE = 0,
            SFGAO_LINK = 0x00010000,
            SFGAO_HIDDEN = 0x00080000,
            SFGAO_STORAGEANCESTOR = 0x00800000,
            SFGAO_FILESYSANCESTOR = 0x10000000,
            SFGAO_FOLDER = 0x20000000,
            SFGAO_FILESYSTEM = 0x40000000,
        }

        /// <summary>Which items IShellFolder.EnumObjects lists (SHCONTF_*).</summary>
        [Flags]
        public enum SHCONTF : uint
        {
            /// <summary>
            /// Only folders are listed; items that are not folders are left out of the enumeration.
            /// </summary>
            FOLDERS = 0x0020,
        }

        /// <summary>Kind of display name IShellFolder.GetDisplayNameOf returns (SHGDN_*).</summary>
        [Flags]
        public enum SHGNO : uint
        {
            /// <summary>
            /// The flags can be combined. FORPARSING gives a name that ParseDisplayName can read
            /// back, such as a full path for file-system items. INFOLDER makes the name relative to
            /// the parent folder.
            /// </summary>
            INFOLDER = 0x0001,
            FORADDRESSBAR = 0x4000,
            FORPARSING = 0x8000,
        }

        /// <summary>How IShellView.SelectItem selects (SVSI_*).</summary>
        [Flags]
        public enum SVSI
        {
            /// <summary>
            /// IShellView.SelectItem takes these as int. SVSI_SELECT | SVSI_ENSUREVISIBLE (9)
            /// selects the item and scrolls it into view.
            /// </summary>
            SVSI_SELECT = 0x0001,
            SVSI_ENSUREVISIBLE = 0x0008,
        }

        /// <summary>Which items IShellView.GetItemObject refers to (SVGIO_*).</summary>
        public enum SVGIO : uint
        {
            SVGIO_BACKGROUND = 0x0000,
            SVGIO_SELECTION = 0x0001,
        }

        /// <summary>Activation state passed to IShellView.UIActivate (SVUIA_*).</summary>
        public enum ActivationStates : uint
        {
            SVUIA_DEACTIVATE = 0,
            SVUIA_ACTIVATE_NOFOCUS = 1,
            SVUIA_ACTIVATE_FOCUS = 2,
        }

        /// <summary>Change reported by ICommDlgBrowser.OnStateChange (CDBOSC_*).</summary>
        public enum CDBOSC : uint
        {
            CDBOSC_SELCHANGE = 0x00000002,
            CDBOSC_RENAME = 0x00000003,
        }

        /// <summary>View mode of a shell folder view (FOLDERVIEWMODE). FolderViewModeClassic is
        /// no mode of its own: the value a view that reports none leaves in place.</summary>
        public enum FolderViewMode
        {
            FolderViewModeClassic = 0,
            Icon = 1,
            List = 3,
            Details = 4,
            Thumbnail = 5,
            Thumbstrip = 7,
        }

        /// <summary>Folder view options (FOLDERFLAGS, FWF_*).</summary>
        [Flags]
        public enum FolderFlags : uint
        {
            SingleSel = 0x00000040,
        }

        /// <summary>Storage access modes (STGM_*).</summary>
        [Flags]
        public enum STGM : uint
        {
            /// <summary>
            /// STGM_READ is zero and adds no bits, so any mode without STGM_WRITE is read-only.
            /// </summary>
            STGM_READ = 0x00000000,
            STGM_WRITE = 0x00000001,
        }

        /// <summary>Special folders (CSIDL_*). MYDOCUMENTS is PERSONAL in the current SDK;
        /// MYDOCUMENTS_LEGACY is the value CSIDL_MYDOCUMENTS had before, the virtual My Documents
        /// folder.</summary>
        public enum CSIDL
        {
            DESKTOP = 0x0000,
            PERSONAL = 0x0005,
            /// <summary>
            /// PERSONAL and MYDOCUMENTS share the value 5. Converting 5 back to a name, as ToString
            /// does, may give either one.
            /// </summary>
            MYDOCUMENTS = 0x0005,
            FAVORITES = 0x0006,
            MYDOCUMENTS_LEGACY = 0x000C,
            DRIVES = 0x0011,
        }

        /// <summary>Input flags of IExtractIcon.GetIconLocation. NOTFILENAME carries the value of
        /// GIL_NOTFILENAME, which the SDK defines among the output flags only.</summary>
        [Flags]
        public enum GILInput : uint
        {
            NOTFILENAME = 0x0008,
        }

        /// <summary>Output flags of IExtractIcon.GetIconLocation (GIL_*).</summary>
        [Flags]
        public enum GILOutput : uint
        {
            PERCLASS = 0x0004,
            NOTFILENAME = 0x0008,
        }

        /// <summary>Flags of SHGetFileInfo (SHGFI_*).</summary>
        [Flags]
        public enum SHGFI : uint
        {
            /// <summary>
            /// LargeIcon is zero, so it applies whenever SmallIcon is not set. Example: Icon |
            /// SmallIcon | SysIconIndex is 0x4101.
            /// </summary>
            LargeIcon = 0x000000000,
            SmallIcon = 0x000000001,
            /// <summary>
            /// Makes SHGetFileInfo use its dwFileAttributes argument instead of reading the file,
            /// so the path need not exist.
            /// </summary>
            UseFileAttributes = 0x000000010,
            Icon = 0x000000100,
            SysIconIndex = 0x000004000,
        }

        /// <summary>Which shell settings SHGetSettings reads (SSF_*).</summary>
        [Flags]
        public enum SSF : uint
        {
            SSF_SHOWALLOBJECTS = 0x00000001,
        }

        /// <summary>Flags of IContextMenu.QueryContextMenu (CMF_*).</summary>
        [Flags]
        public enum CMF : uint
        {
            CMF_NORMAL = 0x00000000,
        }

        /// <summary>Options of IAutoComplete2 (ACO_*).</summary>
        [Flags]
        public enum AutoCompleteOptions : uint
        {
            AutoSuggest = 0x0001,
            UseTab = 0x0010,
        }

        /// <summary>Options of IACList2 (ACLO_*).</summary>
        [Flags]
        public enum AutoCompleteListOptions : uint
        {
            CurrentDir = 0x0001,
            FileSysOnly = 0x0010,
        }

        /// <summary>Status of the auto-complete drop-down (ACDD_*): Hide is the status without
        /// ACDD_VISIBLE.</summary>
        [Flags]
        public enum DropDownStatusFlags : uint
        {
            Hide = 0x0000,
        }

        #endregion

        #region Structures

        /// <summary>View mode and options of a shell view (FOLDERSETTINGS).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct FolderSettings
        {
            public FolderViewMode ViewMode;
            /// <summary>
            /// Two 4-byte fields, view mode then flags, in the order of the native FOLDERSETTINGS.
            /// </summary>
            public FolderFlags fFlags;

            /// <summary>The view a file dialog starts with: a list, no options.</summary>
            public static FolderSettings DefaultDialogView
            {
                get
                {
                    // fFlags stays zero, so no folder view option is set.
                    FolderSettings settings = new FolderSettings();
                    settings.ViewMode = FolderViewMode.List;
                    return settings;
                }
            }
        }

        /// <summary>A name returned by IShellFolder.GetDisplayNameOf: uType tells which member of
        /// the union holds it.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct STRRET
        {
            /// <summary>
            /// uType tells which member of the union holds the name. StrRetToBuf reads uType and
            /// copies the name out, so callers need not decode the union themselves.
            /// </summary>
            public uint uType;
            public STRRETUnion Data;
        }

        /// <summary>
        /// Size MAX_PATH (260 bytes) matches the native union, whose character array shares offset
        /// 0 with pOleStr and uOffset. Without it, the shell could write a name past the end of the
        /// managed struct.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = MAX_PATH)]
        public struct STRRETUnion
        {
            [FieldOffset(0)]
            public IntPtr pOleStr;
            [FieldOffset(0)]
            public uint uOffset;
        }

        /// <summary>
        /// CharSet.Auto binds SHGetFileInfo to its wide form on current Windows, so the two strings
        /// are inline arrays of 260 and 80 wide characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            /// <summary>
            /// Set only when SHGFI.Icon is requested; the caller then owns the icon and releases it
            /// with DestroyIcon.
            /// </summary>
            public IntPtr hIcon;
            /// <summary>
            /// With SHGFI.SysIconIndex, this is the item's index in the system image list.
            /// </summary>
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>CMINVOKECOMMANDINFO: the command IContextMenu.InvokeCommand runs.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct INVOKECOMMANDINFO
        {
            /// <summary>
            /// Must hold the marshalled size of this struct before InvokeCommand is called, because
            /// the menu reads it to tell which structure version it got.
            /// </summary>
            public int cbSize;
            public int fMask;
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpVerb;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpParameters;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpDirectory;
            public int nShow;
            public int dwHotKey;
            public IntPtr hIcon;
        }

        /// <summary>Lparam of WM_WINDOWPOSCHANGED.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            /// <summary>
            /// cx and cy are the window's width and height; x and y give its position.
            /// </summary>
            public int cx;
            public int cy;
            public uint flags;
        }

        #endregion

        #region Shell COM interfaces

        /// <summary>
        /// The shell's folder object. The methods follow IUnknown in native order, so none may be
        /// moved, removed or inserted.
        /// </summary>
        [ComImport, Guid("000214E6-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellFolder
        {
            /// <summary>
            /// The HRESULT comes back as an int, and ppidl, which the caller frees with ILFree, is
            /// valid only on success. pdwAttributes goes in as the attributes wanted and comes back
            /// with their values.
            /// </summary>
            [PreserveSig]
            int ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName,
                ref int pchEaten, out IntPtr ppidl, ref SFGAOF pdwAttributes);
            /// <summary>
            /// A failure throws, but S_FALSE counts as success and can leave ppenumIDList null, so
            /// callers check it before use.
            /// </summary>
            void EnumObjects(IntPtr hwnd, SHCONTF grfFlags, out IEnumIDList ppenumIDList);
            void BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);
            void BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);
            /// <summary>
            /// The low 16 bits of the result hold the order as a signed short: negative when pidl1
            /// sorts first, zero when the items are equal, positive otherwise.
            /// </summary>
            [PreserveSig]
            int CompareIDs(int lParam, IntPtr pidl1, IntPtr pidl2);
            void CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IShellView ppv);
            /// <summary>
            /// apidl is passed by ref as the first of cidl adjacent item pointers, so with cidl 1 a
            /// single IntPtr variable serves as the array. rgfInOut returns only the bits that hold
            /// for all the items.
            /// </summary>
            void GetAttributesOf(uint cidl, ref IntPtr apidl, ref SFGAOF rgfInOut);
            void GetUIObjectOf(IntPtr hwndOwner, uint cidl, ref IntPtr apidl, ref Guid riid, IntPtr rgfReserved, out IntPtr ppv);
            /// <summary>
            /// The name comes back in a STRRET; pass it to StrRetToBuf to get a string.
            /// </summary>
            void GetDisplayNameOf(IntPtr pidl, SHGNO uFlags, out STRRET pName);
            void SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, SHGNO uFlags, out IntPtr ppidlOut);
        }

        [ComImport, Guid("000214F2-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IEnumIDList
        {
            /// <summary>
            /// Returns S_FALSE when fewer than celt items were fetched, which marks the end of the
            /// list. Each fetched item belongs to the caller. With celt 1, one out IntPtr is enough
            /// for rgelt.
            /// </summary>
            [PreserveSig]
            int Next(int celt, out IntPtr rgelt, out int pceltFetched);
            void Skip(int celt);
            void Reset();
            void Clone(out IntPtr ppenum);
        }

        [ComImport, Guid("000214E3-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellView
        {
            void GetWindow(out IntPtr phwnd);
            void ContextSensitiveHelp(bool fEnterMode);
            /// <summary>The message goes in as a Message, whose first four fields lie as in MSG.</summary>
            [PreserveSig]
            int TranslateAccelerator(ref System.Windows.Forms.Message pmsg);
            void EnableModeless(bool fEnable);
            void UIActivate(ActivationStates uState);
            void Refresh();
            /// <summary>
            /// psb is the host's IShellBrowser as a raw pointer. prcView is the view's rectangle,
            /// and phWnd receives the new view window.
            /// </summary>
            void CreateViewWindow(IShellView psvPrevious, ref FolderSettings pfs, IntPtr psb, ref RECT prcView, out IntPtr phWnd);
            void DestroyViewWindow();
            void GetCurrentInfo(ref FolderSettings pfs);
            void AddPropertySheetPages(uint dwReserved, IntPtr pfn, IntPtr lparam);
            void SaveViewState();
            void SelectItem(IntPtr pidlItem, int uFlags);
            /// <summary>
            /// A failure, such as asking for an interface the view does not offer, comes back as a
            /// code rather than an exception; ppv should be used only after SUCCEEDED.
            /// </summary>
            [PreserveSig]
            int GetItemObject(SVGIO uItem, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);
        }

        /// <summary>
        /// The interface a view calls back into its host through. GetWindow and
        /// ContextSensitiveHelp come first because it derives from IOleWindow, just as IShellView
        /// does.
        /// </summary>
        [ComImport, Guid("000214E2-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellBrowser
        {
            void GetWindow(out IntPtr phwnd);
            void ContextSensitiveHelp(int fEnterMode);
            void InsertMenuSB(IntPtr hmenuShared, ref IntPtr lpMenuWidths);
            void SetMenuSB(IntPtr hmenuShared, IntPtr holemenuRes, IntPtr hwndActiveObject);
            void RemoveMenusSB(IntPtr hmenuShared);
            void SetStatusTextSB([MarshalAs(UnmanagedType.LPWStr)] string pszStatusText);
            void EnableModelessSB(int fEnable);
            void TranslateAcceleratorSB(IntPtr pmsg, short wID);
            /// <summary>
            /// pidl names the folder to open, and wFlags carries the SBSP_ browse options.
            /// </summary>
            void BrowseObject(IntPtr pidl, int wFlags);
            void GetViewStateStream(STGM grfMode, out IntPtr ppStrm);
            void GetControlWindow(int id, out IntPtr phwnd);
            void SendControlMsg(int id, int uMsg, int wParam, int lParam, IntPtr pret);
            /// <summary>
            /// Returns the view that is currently active in the browser.
            /// </summary>
            void QueryActiveShellView(out IShellView ppshv);
            void OnViewWindowActive(IntPtr pshv);
            void SetToolbarItems(IntPtr lpButtons, int nButtons, int uFlags);
        }

        [ComImport, Guid("000214F1-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ICommDlgBrowser
        {
            /// <summary>
            /// Called when the user double-clicks an item or presses Enter. S_OK means the host
            /// handled it; S_FALSE lets the view run its default action.
            /// </summary>
            [PreserveSig]
            int OnDefaultCommand(IShellView ppshv);
            void OnStateChange(IShellView ppshv, CDBOSC uChange);
            /// <summary>
            /// Called for each item the view is about to show: S_OK keeps the item and S_FALSE
            /// hides it, which lets a dialog filter the list.
            /// </summary>
            [PreserveSig]
            int IncludeObject(IShellView ppshv, IntPtr pidl);
        }

        /// <summary>Repeats the methods of ICommDlgBrowser first, as its vtable does.</summary>
        [ComImport, Guid("10339516-2894-11D2-9039-00C04F8EEB3E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ICommDlgBrowser2
        {
            [PreserveSig]
            int OnDefaultCommand(IShellView ppshv);
            /// <summary>
            /// Takes uChange as an int where ICommDlgBrowser uses CDBOSC. Both are 4 bytes, so the
            /// native call has the same shape.
            /// </summary>
            void OnStateChange(IShellView ppshv, int uChange);
            [PreserveSig]
            int IncludeObject(IShellView ppshv, IntPtr pidl);
            void Notify(IShellView ppshv, int dwNotifyType);
            [PreserveSig]
            int GetDefaultMenuText(IShellView ppshv, [MarshalAs(UnmanagedType.LPWStr)] string pszText, int cchMax);
            void GetViewFlags(ref int pdwFlags);
        }

        [ComImport, Guid("CDE725B0-CCC9-4519-917E-325D72FAB4CE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IFolderView
        {
            /// <summary>
            /// The mode comes back through a ref, so the variable must hold a value before the
            /// call.
            /// </summary>
            void GetCurrentViewMode(ref FolderViewMode pViewMode);
            void SetCurrentViewMode(FolderViewMode ViewMode);
            void GetFolder(ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] ref object ppv);
            void Item(int iItemIndex, out IntPtr ppidl);
            /// <summary>
            /// With SVGIO_SELECTION this counts the selected items; with SVGIO_BACKGROUND it counts
            /// all items.
            /// </summary>
            void ItemCount(SVGIO uFlags, out int pcItems);
            void Items(SVGIO uFlags, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] ref object ppv);
            void GetSelectionMarkedItem(ref int piItem);
            void GetFocusedItem(ref int piItem);
            void GetItemPosition(IntPtr pidl, ref System.Drawing.Point ppt);
            void GetSpacing(ref System.Drawing.Size ppt);
            void GetDefaultSpacing(ref System.Drawing.Size ppt);
            /// <summary>
            /// Returns S_OK when auto-arrange is on and S_FALSE when it is off.
            /// </summary>
            [PreserveSig]
            int GetAutoArrange();
            void SelectItem(int iItem, int dwFlags);
            void SelectAndPositionItems(int cidl, IntPtr apidl, ref System.Drawing.Point apt, int dwFlags);
        }

        /// <summary>IExtractIconW.</summary>
        [ComImport, Guid("000214FA-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IExtractIcon
        {
            /// <summary>
            /// Fills szIconFile with up to cchMax characters and piIndex with the icon's index.
            /// PERCLASS in pwFlags means every item of the type has the same icon. NOTFILENAME
            /// means the location is not a plain file, so Extract must be called.
            /// </summary>
            [PreserveSig]
            int GetIconLocation(GILInput uFlags, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder szIconFile,
                int cchMax, ref int piIndex, out GILOutput pwFlags);
            /// <summary>
            /// Returns S_FALSE to ask the caller to extract the icon itself from the file and
            /// index. nIconSize packs the large size in its low word and the small size in its high
            /// word: 32 and 16 give 0x00100020.
            /// </summary>
            [PreserveSig]
            int Extract([MarshalAs(UnmanagedType.LPWStr)] string pszFile, int nIconIndex, ref IntPtr phiconLarge,
                ref IntPtr phiconSmall, int nIconSize);
        }

        [ComImport, Guid("000214E4-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IContextMenu
        {
            /// <summary>
            /// The low 16 bits of the result give the number of command ids used, one more than the
            /// largest offset from idCmdFirst. Example: commands at idCmdFirst + 0 to + 4 give 5.
            /// </summary>
            [PreserveSig]
            int QueryContextMenu(IntPtr hmenu, uint indexMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags);
            void InvokeCommand(ref INVOKECOMMANDINFO pici);
            /// <summary>
            /// idCmd is UIntPtr because the native parameter is pointer-sized.
            /// </summary>
            void GetCommandString(UIntPtr idCmd, uint uType, IntPtr pReserved, IntPtr pszName, uint cchMax);
        }

        [ComImport, Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IObjectWithSite
        {
            /// <summary>
            /// Gives the object the site it calls back into.
            /// </summary>
            void SetSite([MarshalAs(UnmanagedType.IUnknown)] object pUnkSite);
            void GetSite(ref Guid riid, out IntPtr ppvSite);
        }

        /// <summary>IShellLinkW.</summary>
        [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IShellLink
        {
            /// <summary>
            /// cch is the capacity of pszFile in characters; pfd is optional and may be
            /// IntPtr.Zero.
            /// </summary>
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
            /// <summary>
            /// The list returned belongs to the caller, who frees it with ILFree.
            /// </summary>
            void GetIDList(ref IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, int fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }

        /// <summary>IPersistFile, with the methods of IPersist first.</summary>
        [ComImport, Guid("0000010B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IPersistFile
        {
            /// <summary>
            /// IPersist's GetClassID comes first because IPersistFile derives from it.
            /// </summary>
            void GetClassID(out Guid pClassID);
            /// <summary>
            /// Returns S_OK when there are unsaved changes and S_FALSE when there are none.
            /// </summary>
            [PreserveSig]
            int IsDirty();
            void Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, int dwMode);
            void Save([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, int fRemember);
            void SaveCompleted([MarshalAs(UnmanagedType.LPWStr)] string pszFileName);
            /// <summary>
            /// The marshaller copies the returned string and frees the native buffer.
            /// </summary>
            void GetCurFile([MarshalAs(UnmanagedType.LPWStr)] out string ppszFileName);
        }

        /// <summary>The shell's shortcut object (CLSID_ShellLink).</summary>
        [ComImport, Guid("00021401-0000-0000-C000-000000000046"), ClassInterface(ClassInterfaceType.None)]
        public class ShellLinkClass : IShellLink, IPersistFile
        {
            /// <summary>
            /// Every member is extern with InternalCall and Runtime code, so the runtime sends each
            /// call to the COM object the class creates. new ShellLinkClass() makes that object; it
            /// is then cast to IShellLink or IPersistFile.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetIDList(ref IntPtr ppidl);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetIDList(IntPtr pidl);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cch);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cch);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetHotkey(out short pwHotkey);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetHotkey(short wHotkey);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetShowCmd(out int piShowCmd);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetShowCmd(int iShowCmd);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cch, out int piIcon);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void Resolve(IntPtr hwnd, int fFlags);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);

            /// <summary>
            /// The IPersistFile members follow, so the same object can be saved. Example: set a
            /// target with SetPath, then call Save to write the shortcut file.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetClassID(out Guid pClassID);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [PreserveSig]
            public virtual extern int IsDirty();
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void Load([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, int dwMode);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void Save([MarshalAs(UnmanagedType.LPWStr)] string pszFileName, int fRemember);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void SaveCompleted([MarshalAs(UnmanagedType.LPWStr)] string pszFileName);
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            public virtual extern void GetCurFile([MarshalAs(UnmanagedType.LPWStr)] out string ppszFileName);
        }

        /// <summary>IAutoComplete2, with the methods of IAutoComplete first.</summary>
        [ComImport, Guid("EAC04BC0-3791-11D2-BB95-0060977B464C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAutoComplete2
        {
            /// <summary>
            /// punkACL is the list source, such as an object with IACList2. The two strings after
            /// it may be null.
            /// </summary>
            void Init(IntPtr hwndEdit, [MarshalAs(UnmanagedType.IUnknown)] object punkACL,
                [MarshalAs(UnmanagedType.LPWStr)] string pwszRegKeyPath, [MarshalAs(UnmanagedType.LPWStr)] string pwszQuickComplete);
            void Enable(bool fEnable);
            /// <summary>
            /// Takes AutoCompleteOptions as a uint: AutoSuggest | UseTab is 0x11.
            /// </summary>
            void SetOptions(uint dwFlag);
            void GetOptions(out uint pdwFlag);
        }

        /// <summary>IACList2, with the method of IACList first.</summary>
        [ComImport, Guid("470141A0-5186-11D2-BBB6-0060977B464C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IACList2
        {
            void Expand([MarshalAs(UnmanagedType.LPWStr)] string pszExpand);
            /// <summary>
            /// Takes AutoCompleteListOptions as a uint: CurrentDir | FileSysOnly is 0x11.
            /// </summary>
            void SetOptions(uint dwFlag);
            void GetOptions(out uint pdwFlag);
        }

        [ComImport, Guid("3CD141F4-3C6A-11D2-BCAA-00C04FD929DB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAutoCompleteDropDown
        {
            /// <summary>
            /// pdwFlags is Hide (0) while the drop-down is closed. ppwszString is either zero or a
            /// CoTaskMem string that the caller frees.
            /// </summary>
            void GetDropDownStatus(out uint pdwFlags, out IntPtr ppwszString);
            void ResetEnumerator();
        }

        [ComImport, Guid("91956D21-9276-11D1-921A-006097DF5BD4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ICurrentWorkingDirectory
        {
            void GetDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwzPath, uint cchSize);
            void SetDirectory([MarshalAs(UnmanagedType.LPWStr)] string pwzPath);
        }

        #endregion

        #region shell32

        /// <summary>
        /// Returns the desktop folder, the root of the shell namespace, from which paths are parsed
        /// and items are bound.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetDesktopFolder(out IShellFolder ppshf);

        /// <summary>
        /// The list returned belongs to the caller, who frees it with ILFree.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetFolderLocation(IntPtr hwndOwner, CSIDL nFolder, IntPtr hToken, uint dwReserved, out IntPtr ppidl);

        /// <summary>
        /// pszPath needs room for MAX_PATH characters. Returns false for items that have no
        /// file-system path, such as virtual folders.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

        /// <summary>
        /// cbFileInfo is the marshalled size of SHFILEINFO. With SysIconIndex the result is the
        /// system image list handle; otherwise any nonzero result means success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags);

        /// <summary>Reads the shell settings named by dwMask into the flag bits of psfs
        /// (SHELLFLAGSTATE).</summary>
        [DllImport("shell32.dll")]
        public static extern void SHGetSettings(ref short psfs, SSF dwMask);

        /// <summary>
        /// Icon handles received here go to DestroyIcon when no longer needed.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern int ExtractIconEx(string lpszFile, int nIconIndex, ref IntPtr phiconLarge, ref IntPtr phiconSmall, int nIcons);

        [DllImport("shell32.dll")]
        public static extern bool ILIsEqual(IntPtr pidl1, IntPtr pidl2);

        /// <summary>
        /// Returns a pointer into pidlChild just past the part that pidlParent covers, not a new
        /// list, so it is never freed; returns zero when pidlChild is not under pidlParent.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr ILFindChild(IntPtr pidlParent, IntPtr pidlChild);

        /// <summary>
        /// Returns a new copy, which the caller frees with ILFree.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr ILClone(IntPtr pidl);

        /// <summary>
        /// Returns the size in bytes, counting the 2-byte terminator.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int ILGetSize(IntPtr pidl);

        /// <summary>
        /// Returns a new list of pidl1 followed by pidl2 and leaves both inputs as they are; the
        /// result is freed with ILFree.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2);

        /// <summary>Returns nonzero (1) when an item was removed.</summary>
        [DllImport("shell32.dll")]
        public static extern int ILRemoveLastID(IntPtr pidl);

        /// <summary>
        /// Returns a pointer to the last item inside pidl, not a copy.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr ILFindLastID(IntPtr pidl);

        [DllImport("shell32.dll")]
        public static extern int ILSaveToStream(ComTypes.IStream pstm, IntPtr pidl);

        /// <summary>
        /// The list read from the stream belongs to the caller, who frees it with ILFree.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int ILLoadFromStream(ComTypes.IStream pstm, out IntPtr pidl);

        [DllImport("shell32.dll")]
        public static extern int ILLoadFromStreamEx(ComTypes.IStream pstm, out IntPtr pidl);

        /// <summary>
        /// Frees lists that the functions and COM methods above hand to the caller. Pointers from
        /// ILFindChild or ILFindLastID point inside another list and must not be passed here.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern void ILFree(IntPtr pidl);

        #endregion

        #region shlwapi

        /// <summary>
        /// Copies the name into pszBuf, which holds up to cchBuf characters, and frees pOleStr when
        /// that member held the name, so each STRRET is read only once.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "StrRetToBufW")]
        public static extern int StrRetToBuf(ref STRRET pstr, IntPtr pidl, StringBuilder pszBuf, int cchBuf);

        /// <summary>Opens a registry value as a stream; returns the IStream pointer, or zero.</summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, EntryPoint = "SHOpenRegStream2W")]
        public static extern IntPtr SHOpenRegStream2(IntPtr hkey, string pszSubkey, string pszValue, STGM grfMode);

        #endregion

        #region user32, kernel32, ole32

        /// <summary>
        /// The same format name gives the same id in every process; zero means failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern uint RegisterClipboardFormat(string lpszFormat);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// SetLastError lets the caller read the reason with Marshal.GetLastWin32Error when the
        /// result is zero.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr GlobalAlloc(int uFlags, int dwBytes);

        /// <summary>
        /// HandleRef keeps its wrapper object alive for the length of the call.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(HandleRef hMem);

        [DllImport("kernel32.dll")]
        public static extern bool GlobalUnlock(HandleRef hMem);

        /// <summary>
        /// With hGlobal zero a new block is allocated. A nonzero fDeleteOnRelease frees the block
        /// when the stream is released.
        /// </summary>
        [DllImport("ole32.dll")]
        public static extern int CreateStreamOnHGlobal(IntPtr hGlobal, int fDeleteOnRelease, out ComTypes.IStream ppstm);

        /// <summary>
        /// Releases whatever the medium holds, such as a global memory block or a stream.
        /// </summary>
        [DllImport("ole32.dll")]
        public static extern void ReleaseStgMedium(ref ComTypes.STGMEDIUM pmedium);

        #endregion
    }
}

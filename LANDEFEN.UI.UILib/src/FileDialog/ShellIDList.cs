using System;
using System.Text;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
// note pinvoke style used to not conflict with 
// V12Lib constructs over UILib code (V12Lib.Win32 vs. UILib.Win32):
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.UI.UILib.FileDialog
{
  /// <summary>
  /// Wrapper class for the following Win32 functions:
  /// ILClone; ILCombine; ILFindLastID; ILIsEqual; ILGetSize; 
  /// SHGetFileInfo
  /// </summary>
  /// copied here during 12.0 dev
  public sealed class ShellIDList : IDisposable, System.ICloneable
  {
    ShellIDList(IntPtr pidl)
    {
      mDisposed = false;
      mPidl = pidl;  
    }

    /// <summary>
    /// The finalizer only marks the object as disposed; no unmanaged memory is freed on either the
    /// finalizer or the Dispose path.
    /// </summary>
    ~ShellIDList()
    {
      Dispose(false);
    }

    /// <summary>
    /// The total item identifier list size, in bytes, including the terminal null character.
    /// </summary>
    public int Size
    {
      // Goes through PIDL, so this throws once disposed or when the pointer is zero.
      get { return ILMethods.ILGetSize(PIDL); }
    }

    public bool Disposed
    {
      get { return mDisposed; }
    }
    
    /// <summary>
    /// Frees memory associated with the pidl
    /// </summary>
    public void Dispose() 
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    
    private void Dispose(bool disposing)
    {
      if (mDisposed)
        return;

      // never delete it permanently :-)
      mDisposed = true;
    }

    public Object Clone()
    {
      // The clone owns a separate copy of the id list, so changes such as RemoveLastID on it leave
      // this instance untouched.
      IntPtr pidl = ILMethods.ILClone(PIDL);

      return new ShellIDList(pidl);
    }

    public override bool Equals(object obj) 
    {
      bool equals = false;
      ShellIDList li = obj as ShellIDList;
      // Compares the shell id lists' contents, not pointers; any non-ShellIDList, including null,
      // gives false.
      if (li != null)
        equals = ILMethods.ILIsEqual(PIDL, li.PIDL);

      return equals;
    }

    public override int GetHashCode() 
    {
      // Equals compares contents through the shell, which may treat differing bytes as equal, so
      // every list shares one hash.
      return 0;
    }

    public static ShellIDList FromPath(String path)
    {
      using (ShellFolder desktop = ShellFolder.Desktop)
      {
        ShellIDList list;

        int eaten = 0;
        Win32.SFGAOF attributes = 0;

        // convert the display name to 
        desktop.ParseDisplayName(
                  IntPtr.Zero,
                  IntPtr.Zero,
                  path,
                  ref eaten,
                  out list,
                  ref attributes);
        return list;
      }
    }

    public static ShellIDList FromPIDL(IntPtr pidl)
    {
      return new ShellIDList(pidl);
    }

    public IntPtr PIDL
    {
      get 
      {
        if (Disposed)
          throw new ObjectDisposedException("pidl has been disposed");

        if (mPidl==IntPtr.Zero)
          throw new System.InvalidOperationException("object has not been initialized");

        return mPidl; 
      }
    }
    
    public ShellIDList Combine(ShellIDList ilToAppend)
    {
      IntPtr pidl = ILMethods.ILCombine(PIDL, ilToAppend.PIDL);
        
      return new ShellIDList(pidl);
    }

    public bool IsRoot 
    {
      get
      {
        // The desktop is fetched twice: the instance compared against is a second one, not the one
        // the using block disposes.
        using (ShellIDList desktop = Desktop)
          return ILMethods.ILIsEqual(PIDL, Desktop.PIDL);
      }
    }

    public bool RemoveLastID()
    {
        // Edits the id list in place; false when the native call returns anything but 1.
        return ILMethods.ILRemoveLastID(PIDL) == 1;
    }

    public ShellIDList GetLastID()
    {
      IntPtr lastId = ILMethods.ILFindLastID(PIDL);

      // Copy the last id
      IntPtr pidl = ILMethods.ILClone(lastId);

      return new ShellIDList(pidl);
    }

    public ShellIDList FindChild(ShellIDList parent)
    {
      IntPtr child = ILMethods.ILFindChild(parent.PIDL, PIDL);
      // A zero result means this list is not under parent, and null is returned.
      if (child == IntPtr.Zero)
        return null;

      // Copy the last id
      IntPtr pidl = ILMethods.ILClone(child);

      return new ShellIDList(pidl);
    }

    public static byte[] ToBytes(ShellIDList idList)
    {
      using (HGlobalStreamWrapper wrapper = new HGlobalStreamWrapper(idList.Size))
      {
        // The stream is sized to Size bytes; the saved bytes are what FromBytes reads back.
        ILMethods.ILSaveToStream(wrapper.Stream, idList.PIDL);
        return wrapper.ToArray();
      }
    }

    public static string ToStreamString(ShellIDList idList)
    {
      byte[] bytes = ShellIDList.ToBytes(idList);
      // Two uppercase hex digits per byte, so the text is twice the byte count, e.g. bytes 0x1F
      // 0x00 give "1F00".
      return ShellIDList.HexEncoding.ToString(bytes);
    }

    public static ShellIDList FromString(string text)
    {
      if (string.IsNullOrEmpty(text))
        throw new ArgumentException("ShellIDList string is null or empty");

      int discarded;
      byte[] bytes = ShellIDList.HexEncoding.GetBytes(text, out discarded);
      // Any non-hex character, or one digit left over, rejects the whole string instead of being
      // skipped.
      if (discarded > 0)
        throw new ArgumentException("Invalid ShellIDList string format");

      return ShellIDList.FromBytes(bytes);
    }

    public static ShellIDList FromBytes(byte[] buffer)
    {
      using (HGlobalStreamWrapper wrapper = new HGlobalStreamWrapper(buffer))
      {
        IntPtr pidl;
        ILMethods.ILLoadFromStream(wrapper.Stream, out pidl);
        return new ShellIDList(pidl);
      }
    }
    
    #region static methods
    #region CSIDL folders

    public static ShellIDList Empty
    {
      get
      {
        // Two zero bytes form the terminator alone, which makes a valid id list with no items.
        IntPtr pidl = System.Runtime.InteropServices.Marshal.AllocCoTaskMem( 2 );
        System.Runtime.InteropServices.Marshal.WriteInt16( pidl, 0, 0 );
        return new ShellIDList(pidl);
      }
    }

    public static ShellIDList Desktop
    {
      get
      {
        return GetShellIDListFromCSIDL(Win32.CSIDL.DESKTOP); 
      }
    }

    public static ShellIDList MyComputer
    {
      get
      {
        return GetShellIDListFromCSIDL(Win32.CSIDL.DRIVES); 
      }
    }

    public static ShellIDList MyDocuments
    {
      get
      {
        // Any failure getting the documents folder falls back to the desktop, so callers always
        // get a list here.
        try
        {
            return GetShellIDListFromCSIDL(Win32.CSIDL.PERSONAL);
        }
        catch
        {
            return Desktop;
        }
      }
    }

    public static ShellIDList Favorites
    {
      get
      {
        return GetShellIDListFromCSIDL(Win32.CSIDL.FAVORITES); 
      }
    }

    private static ShellIDList GetShellIDListFromCSIDL(Win32.CSIDL csidl)
    {
      Form owner = Form.ActiveForm;

      if (csidl == Win32.CSIDL.MYDOCUMENTS || csidl == Win32.CSIDL.PERSONAL)
      {
        using (ShellFolder desktop = ShellFolder.Desktop)
        {
          int eaten = 0;
          ShellIDList idList;
          Win32.SFGAOF attributes = 0;

          int hresult = desktop.ParseDisplayName(
            owner == null ? IntPtr.Zero : owner.Handle,
            IntPtr.Zero,
            "::{450D8FBA-AD25-11D0-98A8-0800361B1103}",
            ref eaten,
            out idList,
            ref attributes
            );

          // On failure the error is logged and the lookup goes on with the legacy identifier via
          // SHGetFolderLocation.
          if (Win32.HRESULT.SUCCEEDED(hresult))
            return idList;

          Core.CER.AddCDATA("GetShellIDListFromCSIDL for My Documents failed");
          // try next method
          csidl = Win32.CSIDL.MYDOCUMENTS_LEGACY;

        }
      }

      IntPtr pidl;
      int hr = 0;

      hr = Win32.SHGetFolderLocation(
          owner == null ? IntPtr.Zero : owner.Handle, 
          csidl,
          IntPtr.Zero, 
          0, 
          out pidl);

      // S_FALSE means the folder does not exist and becomes FileNotFoundException; other failures
      // become the matching exception.
      if (hr == Win32.HRESULT.S_OK)
        return ShellIDList.FromPIDL(pidl);
      else if (hr == Win32.HRESULT.S_FALSE)
        throw new System.IO.FileNotFoundException();
      else 
        throw Marshal.GetExceptionForHR(hr);
    }

    #endregion
    
    #region
    public static string GetFullName(ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(idList, "idList");

      using (ShellFolder desktop = ShellFolder.Desktop)
      {
        return GetFullName(desktop, idList);
      }
    }

    public static string GetShortName(ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(idList, "idList");

      using (ShellFolder desktop = ShellFolder.Desktop)
      {
        return GetShortName(desktop, idList);
      }
    }

    /// <summary>
    /// Gets file''s fully qualified name
    /// </summary>
    /// <param name="folder"></param>
    /// <param name="idList"></param>
    /// <returns></returns>
    internal static string GetFullName(ShellFolder folder, ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(folder, "folder");
      ThrowHelper.CheckArgumentNull(idList, "idList");

      // FORPARSING with FORADDRESSBAR gives a full parsing name, such as a file system path.
      return GetName(folder, idList, Win32.SHGNO.FORPARSING | Win32.SHGNO.FORADDRESSBAR);
    }

    /// <summary>
    /// Gets file''s short name without extension
    /// </summary>
    /// <param name="folder"></param>
    /// <param name="idList"></param>
    /// <returns></returns>
    internal static string GetShortName(ShellFolder folder, ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(folder, "folder");
      ThrowHelper.CheckArgumentNull(idList, "idList");
        
      return GetName(folder, idList, Win32.SHGNO.INFOLDER);
    }

    /// <summary>
    /// Gets file''s short name with extension
    /// </summary>
    /// <param name="folder"></param>
    /// <param name="idList"></param>
    /// <returns></returns>
    internal static string GetCompleteShortName(ShellFolder folder, ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(folder, "folder");
      ThrowHelper.CheckArgumentNull(idList, "idList");

      return GetName(folder, idList, Win32.SHGNO.INFOLDER | Win32.SHGNO.FORPARSING);
    }

    /// <summary>
    /// Gets file''s name - used by FullName, ShortName, CompleteShortName
    /// </summary>
    /// <param name="folder"></param>
    /// <param name="idList"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    private static string GetName(ShellFolder folder, ShellIDList idList, Win32.SHGNO flags)
    {
      ThrowHelper.CheckArgumentNull(folder, "folder");
      ThrowHelper.CheckArgumentNull(idList, "idList");
        
      string name = string.Empty;

      using(ShellIDList cid = idList.GetLastID())
      {
        // When the last id equals the whole list the item sits right under folder, so no parent
        // binding is needed.
        if (cid != null)
        {
          // in this case we don''t have to need the parent folder
          if (cid.Equals(idList))
            name = folder.GetDisplayNameOf(idList, flags);
          else
          {
            using (ShellFolder parent = BindToObjectParent(folder, idList))
            {
              if (parent != null)
                name = parent.GetDisplayNameOf(cid, flags);
            }
          }
        }
      }

      return name;
    }

    private static ShellFolder BindToObjectParent(ShellFolder baseFolder, ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(baseFolder, "baseFolder");
      ThrowHelper.CheckArgumentNull(idList, "idList");
        
      // Works on a clone so removing the last id leaves the caller's list whole.
      ShellIDList workPidl = (ShellIDList)idList.Clone();

      // get parent idList
      if (!workPidl.RemoveLastID())
        throw new System.Exception("get parent idList failed");

      // bind to parent folder
      Win32.IShellFolder iShellFolder = null;

      iShellFolder = (Win32.IShellFolder)baseFolder.BindToObject(workPidl, IntPtr.Zero, typeof(Win32.IShellFolder).GUID);
      if (iShellFolder != null)
        return new ShellFolder(iShellFolder);
      else 
        return null;
    }

    #endregion
    
    #region GetIcon stuff
    
    /// <summary>
    /// Gets the icon of the item
    /// </summary>
    /// <param name="hwndOwner"></param>
    /// <returns></returns>
    /// <remarks>
    /// Parent folder needs to be alive when using the IntPtr to an icon
    /// </remarks>
    public IconInfo GetIcon(IntPtr hwndOwner)
    {
      try {
        ShellIDList lastPidl;

        ShellIDList parent = (ShellIDList) Clone();           // Get parent pidl     
        // The parent is the clone with its last id cut off; the icon is then asked of that parent
        // folder for the last id.
        parent.RemoveLastID();
        using (ShellFolder parentFolder = new ShellFolder(parent)) // get parent folder
        {
            lastPidl = this.GetLastID();               // get file name pidl
            ExtractIcon ie = parentFolder.GetExtractIconObjectOf(hwndOwner, lastPidl); 
            lastPidl.Dispose();

            int flags = Win32.ILD_TRANSPARENT | Win32.ILD_ADDOVERLAYS | Win32.ILD_IMAGE ;
            int iconIndex = 0;
            Win32.GILOutput dummy;

            string iconLocation = ie.GetIconLocation(
                                        Win32.GILInput.NOTFILENAME, 
                                        ref iconIndex, 
                                        out dummy);
            // Any failure along the way, including missing interfaces, yields null rather than an
            // exception.
            return ie.Extract(iconLocation, iconIndex, flags);
        }
        } catch {
            return null;
        }
    }
    #endregion

    #region GetAttributes stuff

    public static Win32.SFGAOF GetAttributes(ShellIDList idList, Win32.SFGAOF inAttributes)
    {
      if (idList == null)
        throw new ArgumentNullException();

      // if no attr asked then return 
      if (inAttributes == 0)
        return 0;

      ShellIDList parent = (ShellIDList)idList.Clone();     // current pidl -> parent pidl     
      parent.RemoveLastID();

      ShellIDList child = idList.GetLastID();       // last pidl (file name0

        using (ShellFolder parentFolder =new ShellFolder(parent)) // get parent folder
            return parentFolder.GetAttributesOf(child, inAttributes);
    }

    public static bool IsFileSysAncestor(Win32.SFGAOF attributes)
    {
      return (((uint)attributes & Win32.SFGAO_FILESYSANCESTOR) == Win32.SFGAO_FILESYSANCESTOR);
    }

    public static bool IsFolder(Win32.SFGAOF attributes)
    {
      // check SFGAO_FOLDER and SFGAO_FILESYSANCESTOR
      return ((uint)attributes & 0x30000000u) == 0x30000000u;
    }

    public static bool IsFsFolder(Win32.SFGAOF attributes)
    {
      return IsFolder(attributes) && (((uint)attributes & 0x50000000u) == 0x50000000u);
    }

    public static bool IsHidden(Win32.SFGAOF attributes)
    {
      return (((uint)attributes & Win32.SFGAO_HIDDEN)== Win32.SFGAO_HIDDEN);
    }

    public static bool IsLink(Win32.SFGAOF attributes)
    {
      return (((uint)attributes & Win32.SFGAO_LINK) == Win32.SFGAO_LINK);
    }

    public static bool IsFile(Win32.SFGAOF attributes)
    {
      return 
        (((uint)attributes & Win32.SFGAO_FILESYSTEM) == Win32.SFGAO_FILESYSTEM) &&
        (((uint)attributes & Win32.SFGAO_FILESYSANCESTOR) == 0);
    }
    #endregion

    #region IShellLink related methods
    /// <summary>
    /// Resolves a shell link (delegates to the ResolveLink(IWin32Window, ShellIDList, bool) overloaded method
    /// </summary>
    /// <param name="owner">The owner used to Show slow running resolve message</param>
    /// <param name="idList">The pidl to a link file to resolve</param>
    /// <returns>The pidl the link points to</returns>
    public static ShellIDList ResolveLink(System.Windows.Forms.Form owner, ShellIDList idList)
    {
      return ResolveLink(owner, idList, false);
    }

    /// <summary>
    /// Resolve a link. Shows a cancellable slow running message tru function needs over 2s
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="idList"></param>
    /// <param name="resolveLink"></param>
    /// <returns></returns>
    public static ShellIDList ResolveLink(System.Windows.Forms.Form owner, ShellIDList idList, bool resolveLink)
    {
      Win32.IShellLink ilink = new Win32.ShellLinkClass();
      Win32.IPersistFile pf = (Win32.IPersistFile)ilink;

      string fullPath = GetFullName(idList);

      // Load runs outside the try, so a file that cannot be loaded as a link throws, while a
      // GetIDList failure gives null.
      pf.Load(fullPath, 0);

      try
      {
        // Get the pidl to the resolved folder
        IntPtr pidl = IntPtr.Zero;
        ilink.GetIDList(ref pidl);

        return ShellIDList.FromPIDL(pidl);
      }
      catch
      {
        return null;
      }
    }
    #endregion

    #region IL* helper stuff

    /// <summary>
    /// Tell the ILMethods helper class to use Win32 ILMethods instead of managed ".NET" Methods
    /// </summary>
    public static void UseWin32Methods()
    {
      msILMethods = new ILMethodsWin32();
    }

    /// <summary>
    /// Tell the ILMethods helper class to use custom ".NET" Methods instead of Win32 Methods
    /// </summary>
    public static void UseNetMethods()
    {
      msILMethods = new ILMethodsNET();
    }

    private static ILMethods ILMethods
    {
      get 
      {
        if (msILMethods == null)
          msILMethods = CreateILMethods();

        return msILMethods;
      }
    }

    private static ILMethods CreateILMethods()
    {
      ILMethods tmp = null;
      // Before XP the managed methods are used without probing the native ones.
      if (OSHelper.BeforeXP())
        tmp = new ILMethodsNET();

      else
      {
        tmp = new ILMethodsWin32();
        // test the win32 method
        ShellIDList testID = Empty;
        try
        {
          // Probes one native entry point on an empty list; a missing export switches to the
          // managed methods.
          tmp.ILFindLastID(testID.PIDL);
        }
        catch(EntryPointNotFoundException)
        {
          tmp = new ILMethodsNET();
        }
        finally
        {
          testID.Dispose();
        }
      }
      return tmp;
    }

    public class HexEncoding
    {
      public static int GetByteCount(string hexString)
      {
        int numHexChars = 0;
        char c;
          // remove all none A-F, 0-9, characters
          for (int i = 0; i < hexString.Length; i++)
          {
            c = hexString[i];
            if (IsHexDigit(c))
              numHexChars++;
          }
          // if odd number of characters, discard last character
          if (numHexChars % 2 != 0)
          {
            // An odd count drops the last digit, e.g. "ABC" gives one byte.
            numHexChars--;
          }
          return numHexChars / 2; // 2 characters per byte
      }

      public static byte[] GetBytes(string hexString, out int discarded)
      {
        discarded = 0;
        string newString = "";
        char c;
        // remove all none A-F, 0-9, characters
        for (int i=0; i<hexString.Length; i++)
        {
          c = hexString[i];
          if (IsHexDigit(c))
            newString += c;
          else
            discarded++;
        }
        // if odd number of characters, discard last character
        if (newString.Length % 2 != 0)
        {
          discarded++;
          newString = newString.Substring(0, newString.Length-1);
        }

        int byteLength = newString.Length / 2;
        byte[] bytes = new byte[byteLength];
        string hex;
        int j = 0;
        for (int i=0; i<bytes.Length; i++)
        {
          hex = new String(new Char[] {newString[j], newString[j+1]});
          bytes[i] = HexToByte(hex);
          j = j + 2;
        }
        return bytes;
      }

      public static string ToString(byte[] bytes)
      {
        string hexString = "";
        
        for (int i=0; i<bytes.Length; i++)
        {
          hexString += bytes[i].ToString("X2");
        }
        return hexString;
      }

        public static bool InHexFormat(string hexString)
        {
          bool hexFormat = true;

          foreach (char digit in hexString)
          {
            if (!IsHexDigit(digit))
            {
              hexFormat = false;
              break;
            }
          }
          return hexFormat;
        }

        public static bool IsHexDigit(Char c)
        {
          int numA = Convert.ToInt32('A');
          int num0 = Convert.ToInt32('0');
          c = Char.ToUpper(c);
          int numChar = Convert.ToInt32(c);
          // Accepts 0-9 and A-F in either case; every other character counts as discarded.
          if (numChar >= numA && numChar < (numA + 6))
            return true;
          if (numChar >= num0 && numChar < (num0 + 10))
            return true;
          return false;
        }

        private static byte HexToByte(string hex)
        {
          if (hex.Length > 2 || hex.Length <= 0)
          throw new ArgumentException("hex must be 1 or 2 characters in length");
          byte newByte = byte.Parse(hex, System.Globalization.NumberStyles.HexNumber);
          return newByte;
        }
      }
    #endregion

    #endregion
    #region static methods about file system

    /// <summary>
    /// Gets path for a given pidl
    /// </summary>
    /// <param name="idList"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException">idList is null</exception> 
    /// <exception cref="COMException">SHGetPathFromIDList failed.</exception>
    public static string GetPath(ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(idList, "idList");

      StringBuilder path = new StringBuilder(Win32.MAX_PATH);

      // The buffer holds MAX_PATH characters; the native call's result is not checked, so a
      // failure shows up only as the buffer's contents.
      Win32.SHGetPathFromIDList(idList.PIDL, path);

      return path.ToString();
    }
    #endregion

    #region InstanceVariables
    private bool mDisposed;
    private IntPtr mPidl;
    
    /// <summary>
    /// Object that handles the ILXxx APIs
    /// </summary>
    private static ILMethods msILMethods;

    #endregion
  }
}

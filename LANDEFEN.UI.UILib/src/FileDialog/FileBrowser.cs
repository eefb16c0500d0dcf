/*
 * Hosts the Windows shell's folder view inside a WinForms control by acting as the view's browser
 * (IShellBrowser) and common-dialog browser (ICommDlgBrowser). Setting CurrentFolder builds a
 * ShellFolder and ShellView for the ID list and creates the view window as a child of this
 * control. It then subclasses that window through ShellViewNativeWindow to track bounds and label
 * editing, and tears down the previous view after saving its settings. The shell calls
 * IncludeObject for each item, where shortcuts are resolved and Filter is consulted, and calls
 * OnDefaultCommand and OnStateChange, which are raised as events. Keyboard messages are offered to
 * the shell view's TranslateAccelerator before normal WinForms processing, and view settings are
 * kept per Category under HKEY_CURRENT_USER by ViewStateStreamHelper.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Microsoft.Win32;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using static LANDEFEN.CoreApi.Core;
using LANDEFEN.Kernel.ManagedUtilities;
using LANDEFEN.UI.CustomControls;
using static LANDEFEN.UI.CustomControls.Win32;

namespace LANDEFEN.UI.UILib.FileDialog
{
  /// <summary>
  /// The shell view is created as a child of this control's Handle, and the shell calls back into
  /// it through the interfaces implemented below.
  /// </summary>
  [Designer(typeof(FileBrowserDesigner), typeof(ParentControlDesigner))]
  public class FileBrowser : UserControl, IShellBrowser, ICommDlgBrowser, ICommDlgBrowser2
  {
    /// <summary>
    /// HRESULTs returned to the shell: for IncludeObject, S_OK keeps an item in the view and
    /// S_FALSE hides it.
    /// </summary>
    private const int S_OK = 0;
    private const int S_FALSE = 1;
    private const int WM_NULL = 0x0000;
    private const int WM_WINDOWPOSCHANGED = 0x0047;
    private const int WM_NOTIFY = 0x004E;
    private const int WM_GETDLGCODE = 0x0087;
    private const int WM_KEYFIRST = 0x0100;
    private const int WM_KEYDOWN = 0x0100;
    private const int WM_KEYLAST = 0x0109;
    private const int WM_COMMAND = 0x0111;
    private const int WM_IME_CHAR = 0x0286;
    /// <summary>
    /// Message the shell view sends to its parent window to obtain the IShellBrowser pointer;
    /// WndProc answers it.
    /// </summary>
    private const int WM_GETISHELLBROWSER = 0x0407;
    private const int DLGC_WANTARROWS = 0x0001;
    private const int DLGC_WANTCHARS = 0x0080;
    private const int SWP_FRAMECHANGED = 0x0020;
    /// <summary>
    /// First of the shell view's view-mode command ids; before XP, UpdateViewMode adds an offset
    /// derived from FolderViewMode to it.
    /// </summary>
    private const int FCIDM_SHVIEW_LARGEICON = 0x7029;
    /// <summary>
    /// List-view label-edit notification codes in ANSI and Unicode forms, watched by
    /// ShellViewNativeWindow to know whether an item is being renamed.
    /// </summary>
    private const int LVN_BEGINLABELEDITA = -105;
    private const int LVN_ENDLABELEDITA = -106;
    private const int LVN_BEGINLABELEDITW = -175;
    private const int LVN_ENDLABELEDITW = -176;

    public event EventHandler<FileBrowserDefaultCommandEventArgs> DefaultCommand;
    public event EventHandler<FileBrowserStateChangedEventArgs> StateChanged;
    public event EventHandler CurrentFolderChanged;
    /// <summary>
    /// Even when true, hidden items are shown only if the shell's own show-all-objects setting is
    /// also on.
    /// </summary>
    bool mShowHiddenFiles = true;

    /// <summary>
    /// These four fields describe the current folder, are null until a folder is first set, and are
    /// replaced together by SwitchCurrentFolder.
    /// </summary>
    private ShellIDList mCurrentShellIDList;
    private ShellFolder mCurrentFolder;
    private ShellView mCurrentShellView;
    private ShellViewNativeWindow mShellViewNativeWindow;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Raised from ICommDlgBrowser.OnDefaultCommand; a handler that sets Handled to false makes the
    /// shell carry out its own default action.
    /// </summary>
    protected virtual void OnDefaultCommand(FileBrowserDefaultCommandEventArgs args)
    {
      if (DefaultCommand != null)
      {
        DefaultCommand(this, args);
      }
    }

    protected virtual void OnStateChanged(FileBrowserStateChangedEventArgs args)
    {
      if (StateChanged != null)
      {
        StateChanged(this, args);
      }
    }

    /// <summary>
    /// Can only narrow the result: an item already excluded stays excluded, and with no Filter the
    /// decision is left unchanged.
    /// </summary>
    protected virtual void OnIncludeObject(FileBrowserIncludeObjectEventArgs args)
    {
      if (mFilter != null && args.IncludeObject)
      {
        args.IncludeObject = mFilter.IncludeFile(args.Filename);
      }
    }

    protected virtual void OnCurrentFolderChanged(EventArgs args)
    {
      if (CurrentFolderChanged != null)
      {
        CurrentFolderChanged(this, args);
      }
    }

    /// <summary>
    /// Used as the registry subkey name for this control's settings; the setter rejects null or
    /// empty because GetKey requires a non-empty subkey.
    /// </summary>
    string mCategory = "Default";
    /// <summary>
    /// Category used to store View settings in registry
    /// </summary>
    public string Category
    {
      get { return mCategory; }
      set
      {
        ThrowHelper.CheckStringNullOrEmpty(value, "Category");
        mCategory = value;
      }
    }

    /// <summary>
    /// Read only when a folder's view is created, so a change takes effect at the next folder
    /// switch.
    /// </summary>
    bool mSuppportMutiSelection = false;
    /// <summary>
    /// Specifies whether the control supports multi selection
    /// </summary>
    public bool SupportMultiSelection
    {
      get { return mSuppportMutiSelection; }
      set
      {
        mSuppportMutiSelection = value;
      }
    }

    /// <summary>
    /// Whether the control allows to show hidden files
    /// </summary>
    public bool ShowHiddenFiles
    {
      // Read by IncludeObject each time the shell asks, so a change applies at the next
      // enumeration, for example after RefreshView.
      get { return mShowHiddenFiles; }
      set { mShowHiddenFiles = value; }
    }

    /// <summary>
    /// Gets or sets the default view mode
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public FolderViewMode ViewMode
    {
      // Returns Icon when there is no view; on XP and later the mode is queried through the
      // FolderView wrapper, and on earlier systems it is read from the view's FolderSettings.
      get
      {
        if (mCurrentShellView == null)
        {
          return FolderViewMode.Icon;
        }
        if (!OSHelper.BeforeXP())
        {
          using (FolderView view = new FolderView(mCurrentShellView))
          {
            return view.GetCurrentViewMode();
          }
        }
        else
        {
          FolderSettings info = mCurrentShellView.GetCurrentInfo();
          return info.ViewMode;
        }
      }
      // The value is not stored; with no view the assignment is ignored.
      set
      {
        if (mCurrentShellView != null)
        {
          UpdateViewMode(value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the current folder
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ShellIDList CurrentFolder
    {
      get { return mCurrentShellIDList; }
      // Switches when there is no current folder or the new value compares unequal with !=. The
      // control disposes the assigned ID list itself when it is later replaced or when the control
      // is disposed.
      set
      {
        if ((mCurrentShellIDList == null) ||
                    (mCurrentShellIDList != null && mCurrentShellIDList != value))
        {
          SwitchCurrentFolder(value);
        }
      }
    }

    /// <summary>
    /// Gets the selected items in the current folder
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ShellIDList[] SelectedItems
    {
      // Returns an empty array when no view exists.
      get { return GetSelectedItems(); }
    }

    AFileNameFilter mFilter;
    /// <summary>
    /// Gets/sets the filter to filter the folder content
    /// </summary>
    public AFileNameFilter Filter
    {
      get { return mFilter; }
      // Refreshes so the shell re-enumerates the folder and calls IncludeObject again with the new
      // filter.
      set
      {
        if (mFilter != value)
        {
          mFilter = value;
          RefreshView();
        }
      }
    }

    /// <summary>
    /// Determines if new folder can be created in the current folder
    /// </summary>
    public bool CanNewFolder()
    {
      // The Desktop is always accepted; any other folder qualifies only if it reports
      // SFGAO_FILESYSTEM. A current folder must already be set.
      if (mCurrentShellIDList.Equals(ShellIDList.Desktop))
      {
        return true;
      }
      else
      {
        SFGAOF attrs = SFGAOF.SFGAO_FILESYSANCESTOR | SFGAOF.SFGAO_FOLDER |
          SFGAOF.SFGAO_FILESYSTEM | SFGAOF.SFGAO_STORAGEANCESTOR;
        SFGAOF flags = ShellIDList.GetAttributes(mCurrentShellIDList, attrs);
        return ((flags & SFGAOF.SFGAO_FILESYSTEM) == SFGAOF.SFGAO_FILESYSTEM);
      }
    }
    /// <summary>
    /// Creates a new folder in the current folder
    /// </summary>
    /// <remarks>
    /// Use the standard command instead of calling SHNewFolder directly to get the shell-processed naming 
    /// </remarks>
    public void NewFolder()
    {
      // Requires a created view and its subclassed window.
      if (mCurrentShellView == null || mShellViewNativeWindow == null)
      {
        throw new InvalidOperationException();
      }

      // The view window gets keyboard focus and is UI-activated with focus before the verb is
      // invoked.
      mShellViewNativeWindow.Focus();
      mCurrentShellView.UIActivate(ActivationStates.SVUIA_ACTIVATE_FOCUS);

      IContextMenu menu = null;
      try
      {
        // SVGIO_BACKGROUND yields the context menu for the folder's empty space, which carries the
        // NewFolder verb.
        menu = (IContextMenu)mCurrentShellView.GetItemObject(SVGIO.SVGIO_BACKGROUND,
          typeof(IContextMenu).GUID);
        // The menu is sited on the view so it can reach it; if the menu does not support
        // IObjectWithSite, nothing is invoked.
        IObjectWithSite site = menu as IObjectWithSite;
        if (site != null)
        {
          site.SetSite(mCurrentShellView.IShellView);
          using (ContextMenu popup = new ContextMenu())
          {
            // QueryContextMenu needs a real menu handle to fill; a temporary WinForms ContextMenu
            // supplies it, with command ids 1 to 2047.
            IntPtr popupHandle = popup.Handle;
            menu.QueryContextMenu(popupHandle, 0, 1, 2047, CMF.CMF_NORMAL);

            INVOKECOMMANDINFO info = new INVOKECOMMANDINFO();
            info.cbSize = Marshal.SizeOf(typeof(INVOKECOMMANDINFO));
            // The verb is invoked by its canonical name rather than by a menu id, so the result
            // does not depend on where the item landed in the menu.
            info.lpVerb = "NewFolder";
            menu.InvokeCommand(ref info);
          }
          site.SetSite(IntPtr.Zero);
        }
      }
      finally
      {
      }
    }

    /// <summary>
    /// Synthesizes a WM_KEYDOWN for the Delete key and passes it through the view's accelerator
    /// translation, so the shell applies its usual delete handling to the selection.
    /// </summary>
    public void Delete()
    {
      if (mCurrentShellView == null || mShellViewNativeWindow == null)
      {
        throw new InvalidOperationException();
      }
      Message m = new Message();
      m.HWnd = mShellViewNativeWindow.Handle;
      m.Msg = WM_KEYDOWN;
      m.LParam = IntPtr.Zero;
      m.WParam = new IntPtr((int)Keys.Delete);

      mShellViewNativeWindow.Focus();
      mCurrentShellView.TranslateAccelerator(ref m);
    }

    /// <summary>
    /// Does nothing when no view exists.
    /// </summary>
    public void RefreshView()
    {
      if (mCurrentShellView != null)
      {
        mCurrentShellView.Refresh();
      }
    }

    #region IShellBrowser Implementation
    /// <summary>
    /// The shell uses this control's handle as the window of its browser.
    /// </summary>
    void IShellBrowser.GetWindow(out IntPtr phwnd)
    {
      Console.WriteLine("GetWindow");
      phwnd = Handle;
    }

    /// <summary>
    /// Most IShellBrowser members only log: the control provides no menus, status text, toolbar or
    /// modeless handling.
    /// </summary>
    void IShellBrowser.ContextSensitiveHelp(int fEnterMode)
    {
      Console.WriteLine("ContextSensitiveHelp");
    }

    void IShellBrowser.InsertMenuSB(IntPtr hmenuShared, ref IntPtr lpMenuWidths)
    {
      Console.WriteLine("InsertMenuSB");
    }

    void IShellBrowser.SetMenuSB(IntPtr hmenuShared, IntPtr holemenuRes, IntPtr hwndActiveObject)
    {
      Console.WriteLine("SetMenuSB");
    }

    void IShellBrowser.RemoveMenusSB(IntPtr hmenuShared)
    {
      Console.WriteLine("RemoveMenusSB");
    }

    void IShellBrowser.SetStatusTextSB(string pszStatusText)
    {
      Console.WriteLine("SetStatusTextSB");
    }

    void IShellBrowser.EnableModelessSB(int fEnable)
    {
      Console.WriteLine("EnableModelessSB");
    }

    void IShellBrowser.TranslateAcceleratorSB(IntPtr pmsg, short wID)
    {
      Console.WriteLine("TranslateAcceleratorSB");
    }

    /// <summary>
    /// Browse requests from the view are ignored; the folder changes only through CurrentFolder.
    /// </summary>
    void IShellBrowser.BrowseObject(IntPtr pidl, int wFlags)
    {
      Console.WriteLine("BrowseObject");
    }

    /// <summary>
    /// Hands the shell a registry-backed stream for Category so it can persist its view state; the
    /// pointer is zero when the registry key cannot be opened.
    /// </summary>
    void IShellBrowser.GetViewStateStream(STGM grfMode, out IntPtr ppStrm)
    {
      Console.WriteLine("GetViewStateStream");
      ppStrm = ViewStateStreamHelper.GetStream(mCategory, grfMode);
    }

    /// <summary>
    /// Reports that no frame controls exist by returning a zero handle.
    /// </summary>
    void IShellBrowser.GetControlWindow(int id, out IntPtr phwnd)
    {
      phwnd = IntPtr.Zero;
    }

    void IShellBrowser.SendControlMsg(int id, int uMsg, int wParam, int lParam, IntPtr pRet)
    {
      Console.WriteLine("SendControlMsg");
    }

    /// <summary>
    /// Assumes a current view and returns its underlying IShellView.
    /// </summary>
    void IShellBrowser.QueryActiveShellView(out IShellView ppshv)
    {
      Console.WriteLine("QueryActiveShellView");
      ppshv = mCurrentShellView.IShellView;
    }

    void IShellBrowser.OnViewWindowActive(IntPtr pshv)
    {
      Console.WriteLine("OnViewWindowActive");
    }

    void IShellBrowser.SetToolbarItems(IntPtr lpButtons, int nButtons, int uFlags)
    {
      Console.WriteLine("SetToolbarItems");
    }
    #endregion

    #region ICommDlgBrowser Implementation
    /// <summary>
    /// Handled starts true, so unless a handler clears it the shell is told the command was
    /// handled. Exceptions from handlers are swallowed so they never reach the shell, and Handled
    /// is read as it stood.
    /// </summary>
    int ICommDlgBrowser.OnDefaultCommand(IShellView pshv)
    {
      bool handled = true;
      Console.WriteLine("ICommDlgBrowser.OnDefaultCommand");
      FileBrowserDefaultCommandEventArgs args = new FileBrowserDefaultCommandEventArgs();
      try
      {
        OnDefaultCommand(args);
      }
      catch { }
      handled = args.Handled;
      return handled ? S_OK : S_FALSE;
    }

    /// <summary>
    /// Forwards the CDBOSC change code to StateChanged subscribers.
    /// </summary>
    void ICommDlgBrowser.OnStateChange(IShellView pshv, CDBOSC uChange)
    {
      Console.WriteLine("ICommDlgBrowser.OnStateChange");
      FileBrowserStateChangedEventArgs args = new FileBrowserStateChangedEventArgs(uChange);
      OnStateChanged(args);
    }

    /// <summary>
    /// Decides per item whether the shell shows it. Items with no attributes are dropped, hidden
    /// items need both show-all settings, and shortcuts other than .url are judged by their target.
    /// Folders and drives always pass, other items go through OnIncludeObject, and any exception
    /// excludes the item.
    /// </summary>
    int ICommDlgBrowser.IncludeObject(IShellView pshv, IntPtr pidl)
    {
      bool include = false;
      try
      {
        // The pidl is relative to the current folder, so its name and attributes are queried
        // through mCurrentFolder.
        ShellIDList obj = ShellIDList.FromPIDL(pidl);
        string objName = mCurrentFolder.GetDisplayNameOf(obj, SHGNO.FORPARSING);
        SFGAOF query = SFGAOF.SFGAO_FILESYSANCESTOR | SFGAOF.SFGAO_FILESYSTEM |
          SFGAOF.SFGAO_HIDDEN | SFGAOF.SFGAO_LINK;
        SFGAOF attr = mCurrentFolder.GetAttributesOf(obj, query);
        // Zero attributes are treated as an item that does not exist, which stays excluded.
        if (attr != 0) // exists
        {
          include = !ShellIDList.IsHidden(attr);
          short showAllObjects = 0;
          // Fills showAllObjects with the shell-wide setting for showing hidden files.
          Win32.SHGetSettings(ref showAllObjects, SSF.SSF_SHOWALLOBJECTS);
          // For example, a hidden file with the shell setting off is skipped even when
          // ShowHiddenFiles is true.
          if (include || ((showAllObjects != 0) && mShowHiddenFiles))
          {
            // Internet shortcuts are judged by their own name; other links are resolved so the
            // checks below see the target, for example a shortcut to a text file is judged as that
            // text file.
            if (ShellIDList.IsLink(attr) && !objName.EndsWith(".url"))
            {
              // ResolveLink needs an absolute ID list, so the child is combined with the current
              // folder's.
              ShellIDList pidlFull = mCurrentShellIDList.Combine(obj);
              using (ShellIDList sample = ShellIDList.ResolveLink(null as Form, pidlFull))
              {
                if (sample != null)
                {
                  attr = ShellIDList.GetAttributes(sample, query);
                  objName = ShellIDList.GetShortName(sample);
                  obj.Dispose();
                  // The target's attributes and short name replace the link's; a clone is kept
                  // because sample is disposed at the end of the using block.
                  obj = (ShellIDList)sample.Clone();
                }
                else
                {
                  // An unresolvable link reaches the check below with zero attributes, an empty
                  // name and include set to false.
                  attr = (SFGAOF)0;
                  objName = string.Empty;
                  include = false;
                }
              }
            }
            // File-system ancestors such as folders and drives bypass OnIncludeObject, so a filter
            // never hides them.
            if (ShellIDList.IsFileSysAncestor(attr))
            {
              include = true;
            }
            else
            {
              FileBrowserIncludeObjectEventArgs args = new FileBrowserIncludeObjectEventArgs(obj, objName, attr);
              OnIncludeObject(args);
              include = args.IncludeObject;
            }
          }
        }
        // When a link was resolved, this disposes the clone of its target rather than the original
        // child.
        obj.Dispose();
      }
      catch
      {
        include = false;
      }
      return include ? S_OK : S_FALSE;
    }
    #endregion

    #region ICommDlgBrowser2 Implementation

    /// <summary>
    /// These ICommDlgBrowser2 members are separate from the ICommDlgBrowser ones above: a call
    /// through this interface returns S_FALSE here and never raises DefaultCommand.
    /// </summary>
    int ICommDlgBrowser2.OnDefaultCommand(IShellView pshv)
    {
      Console.WriteLine("ICommDlgBrowser2.OnDefaultCommand");
      return S_FALSE;
    }

    void ICommDlgBrowser2.OnStateChange(IShellView pshv, int uChange)
    {
      Console.WriteLine("ICommDlgBrowser2.OnStateChange");
    }

    /// <summary>
    /// Accepts every item without the filtering that ICommDlgBrowser.IncludeObject applies.
    /// </summary>
    int ICommDlgBrowser2.IncludeObject(IShellView pshv, IntPtr pidl)
    {
      Console.WriteLine("ICommDlgBrowser2.IncludeObject");
      return S_OK;
    }

    void ICommDlgBrowser2.Notify(IShellView pshv, int dwNotifyType)
    {
      Console.WriteLine("Notify");
    }

    int ICommDlgBrowser2.GetDefaultMenuText(IShellView pshv, string pszText, int cchMax)
    {
      Console.WriteLine("GetDefaultMenuText");
      return S_FALSE;
    }

    /// <summary>
    /// Leaves dwFlags unchanged.
    /// </summary>
    void ICommDlgBrowser2.GetViewFlags(ref int dwFlags)
    {
      Console.WriteLine("GetViewFlags");
    }

    #endregion

    /// <summary>
    /// No folder is shown until CurrentFolder is set, or at design time by OnLoad.
    /// </summary>
    public FileBrowser()
    {
      InitializeComponent();
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      // At design time the Desktop is shown so the designer displays a live view.
      if (this.DesignMode)
      {
        CurrentFolder = ShellIDList.Desktop;
      }
    }

    /// <summary>
    /// False when no view window exists.
    /// </summary>
    private bool InLabelEdit
    {
      get
      {
        if (mShellViewNativeWindow == null)
        {
          return false;
        }
        return mShellViewNativeWindow.InLabelEdit;
      }
    }

    /// <summary>
    /// Backspace is raised as a KeyDown on this control unless an item is being renamed, and the
    /// key still continues through normal processing.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if ((msg.Msg == WM_KEYDOWN) && (keyData == Keys.Back) && (!InLabelEdit))
      {
        this.OnKeyDown(new KeyEventArgs(keyData));
      }

      return base.ProcessCmdKey(ref msg, keyData);
    }

    /// <summary>
    /// Backspace and F1 skip the shell view and go straight to WinForms. Other messages are offered
    /// to the shell view first, and key messages it does not take fall back to the base class.
    /// </summary>
    public override bool PreProcessMessage(ref Message msg)
    {
      if (KeyMessageHelper.IsKeyMessage(ref msg))
      {
        Keys keys = KeyMessageHelper.GetKeys(ref msg);
        if (keys == Keys.Back || keys == Keys.F1)
        {
          return base.PreProcessMessage(ref msg);
        }
      }
      bool result = TranslateAccelerator(ref msg);
      if (!result && KeyMessageHelper.IsKeyMessage(ref msg))
      {
        Keys keys = KeyMessageHelper.GetKeys(ref msg);
        result = base.PreProcessMessage(ref msg);
      }
      return result;
    }

    /// <summary>
    /// On success the message is blanked to WM_NULL with zero parameters so later dispatch does not
    /// act on the key a second time.
    /// </summary>
    private bool TranslateAccelerator(ref Message m)
    {
      if (mCurrentShellView != null)
      {
        int hr = mCurrentShellView.TranslateAccelerator(ref m);
        if (HRESULT.SUCCEEDED(hr))
        {
          m.Msg = WM_NULL;
          m.LParam = IntPtr.Zero;
          m.WParam = IntPtr.Zero;
          return true;
        }
      }
      return false;
    }

    protected override void WndProc(ref Message m)
    {
      switch (m.Msg)
      {
        case WM_GETISHELLBROWSER:
          // Answers with this control's IShellBrowser COM pointer; GetComInterfaceForObject adds a
          // reference to it. The message then still reaches the base WndProc.
          m.Result = Marshal.GetComInterfaceForObject(this, typeof(IShellBrowser));
          break;
        case WM_GETDLGCODE:
          // Returns at once, asking for characters and arrow keys so dialog navigation does not
          // take them from the view.
          m.Result = (IntPtr)(DLGC_WANTCHARS | DLGC_WANTARROWS);
          return;
        default:
          break;
      }
      base.WndProc(ref m);
    }

    /// <summary>
    /// The view window is resized to the client area before the base class raises SizeChanged.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      UpdateShellViewBounds();
      base.OnSizeChanged(e);
    }

    private void UpdateShellViewBounds()
    {
      if (mShellViewNativeWindow != null)
      {
        mShellViewNativeWindow.Bounds = this.ClientRectangle;
      }
    }

    /// <summary>
    /// Builds the new view first, passing the old view so the shell can carry over state, then
    /// releases, deactivates, saves, destroys and disposes the old one. With null, only the
    /// teardown runs, which Dispose relies on; if building fails, the old fields are restored and
    /// the exception is rethrown.
    /// </summary>
    private void SwitchCurrentFolder(ShellIDList idList)
    {
      ShellIDList oldIDList = mCurrentShellIDList;
      ShellFolder oldFolder = mCurrentFolder;
      ShellView oldShellView = mCurrentShellView;
      ShellViewNativeWindow oldNativeWindow = mShellViewNativeWindow;
      // Settings come from the outgoing view when there is one, otherwise from the registry for
      // Category or the default dialog view.
      FolderSettings settings = oldShellView == null
        ? ViewStateStreamHelper.LoadFolderSettings(mCategory)
        : oldShellView.GetCurrentInfo();
      // Focus is captured before the swap so the new view takes focus only if the control had it.
      bool hadFocus = this.ContainsFocus;
      try
      {
        if (idList != null)
        {
          mCurrentShellIDList = idList;
          mCurrentFolder = new ShellFolder(idList);
          mCurrentShellView = mCurrentFolder.CreateViewObject(this.Handle);
          if (!mSuppportMutiSelection)
          {
            // SingleSel is only ever added here, never removed.
            settings.fFlags = settings.fFlags | FolderFlags.SingleSel;
          }
          // The initial rectangle is one pixel short on each axis; UpdateShellViewBounds then sets
          // the full client rectangle.
          IntPtr viewHandle = mCurrentShellView.CreateViewWindow(oldShellView, ref settings, this,
            new Rectangle(0, 0, this.Width - 1, this.Height - 1));
          // Subclasses the new view window to track its position and label-edit state.
          mShellViewNativeWindow = new ShellViewNativeWindow(this);
          mShellViewNativeWindow.AssignHandle(viewHandle);
          UpdateShellViewBounds();
          if (hadFocus)
          {
            mCurrentShellView.UIActivate(ActivationStates.SVUIA_ACTIVATE_FOCUS);
          }
          else
          {
            mCurrentShellView.UIActivate(ActivationStates.SVUIA_ACTIVATE_NOFOCUS);
          }
        }
        // The old window's subclass is released before that window is destroyed below.
        if (oldNativeWindow != null)
        {
          oldNativeWindow.ReleaseHandle();
        }
        if (oldShellView != null)
        {
          oldShellView.UIActivate(ActivationStates.SVUIA_DEACTIVATE);
          try
          {
            // Settings go to the registry and the view writes its own state through the stream
            // from GetViewStateStream.
            ViewStateStreamHelper.SaveFolderSettings(mCategory, oldShellView.GetCurrentInfo());
            oldShellView.SaveViewState();
            oldShellView.DestroyViewWindow();
          }
          catch (Exception ex)
          {
            // On any failure, a COM error code is recorded and the stored View value for the
            // category is removed.
            COMException comException = ex as COMException;
            if (comException != null)
            {
              CER.AddCDATA(string.Format("Error saving ViewState:{0}", comException.ErrorCode));
            }
            ViewStateStreamHelper.DeleteStream(mCategory);
          }
          oldShellView.Dispose();
        }
        if (oldFolder != null)
        {
          oldFolder.Dispose();
        }
        if (oldIDList != null)
        {
          oldIDList.Dispose();
        }
      }
      catch (Exception)
      {
        // Restores the previous folder, view and window so the control keeps showing the old
        // folder.
        mCurrentShellIDList = oldIDList;
        mCurrentFolder = oldFolder;
        mCurrentShellView = oldShellView;
        mShellViewNativeWindow = oldNativeWindow;
        throw;
      }
    }

    private void UpdateViewMode(FolderViewMode viewMode)
    {
      if (!OSHelper.BeforeXP())
      {
        using (FolderView view = new FolderView(mCurrentShellView))
        {
          view.SetCurrentViewMode(viewMode);
        }
      }
      else
      {
        // For example, a mode value of 1 gives command 0x7029 and a value of 2 gives 0x702A.
        int command = FCIDM_SHVIEW_LARGEICON + (int)viewMode - 1;
        Win32.SendMessage(mShellViewNativeWindow.Handle, WM_COMMAND, command, 0);
      }
    }

    private ShellIDList[] GetSelectedItems()
    {
      if (mCurrentShellView == null)
      {
        return new ShellIDList[0];
      }
      return mCurrentShellView.GetSelectedItems();
    }

    /// <summary>
    /// Rejects a null argument and does nothing without a view; EnsureVisible below differs only in
    /// the SVSI flag it passes.
    /// </summary>
    public void SelectItem(ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(idList, "idList");
      if (mCurrentShellView == null)
      {
        return;
      }
      mCurrentShellView.SelectItem(idList, SVSI.SVSI_SELECT);
    }

    public void EnsureVisible(ShellIDList idList)
    {
      ThrowHelper.CheckArgumentNull(idList, "idList");
      if (mCurrentShellView == null)
      {
        return;
      }
      mCurrentShellView.SelectItem(idList, SVSI.SVSI_ENSUREVISIBLE);
    }

    /// <summary>
    /// Parses the name relative to the current folder, always passing a zero window and bind
    /// context whatever hwnd and pbc hold. A current folder is required.
    /// </summary>
    public int ParseDisplayName(IntPtr hwnd, IntPtr pbc, string displayName, ref int chEaten,
      out ShellIDList idList, ref SFGAOF attributes)
    {
      return mCurrentFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, displayName, ref chEaten,
        out idList, ref attributes);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      if (disposing)
      {
        // Tears down the current view and disposes the folder and its ID list.
        SwitchCurrentFolder(null);
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Subclasses the shell view's window to mirror its bounds and to track whether a label edit is
    /// in progress.
    /// </summary>
    private class ShellViewNativeWindow : NativeWindow
    {
      private FileBrowser mBrowser;
      private Rectangle mBounds;
      private bool mInLabelEdit;

      public ShellViewNativeWindow(FileBrowser browser)
      {
        mBrowser = browser;
      }

      protected override void WndProc(ref Message m)
      {
        switch (m.Msg)
        {
          case WM_WINDOWPOSCHANGED:
            // Records the window's actual position, so Bounds also reflects moves made by the
            // shell.
            WINDOWPOS wp = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));
            mBounds = new Rectangle(wp.x, wp.y, wp.cx, wp.cy);
            break;
          // Label-edit notifications toggle mInLabelEdit, which ProcessCmdKey consults for
          // Backspace.
          case WM_NOTIFY:
            if (IsBeginLabelEdit(ref m))
            {
              mInLabelEdit = true;
            }
            else if (IsEndLabelEdit(ref m))
            {
              mInLabelEdit = false;
            }
            break;
          default:
            break;
        }
        base.WndProc(ref m);
      }

      private bool IsBeginLabelEdit(ref Message m)
      {
        int code = NotifyMessageHelper.GetCode(ref m);
        return (code == LVN_BEGINLABELEDITA || code == LVN_BEGINLABELEDITW);
      }

      private bool IsEndLabelEdit(ref Message m)
      {
        int code = NotifyMessageHelper.GetCode(ref m);
        return (code == LVN_ENDLABELEDITA || code == LVN_ENDLABELEDITW);
      }

      public bool InLabelEdit
      {
        get { return mInLabelEdit; }
      }

      #region Bounds Related
      /// <summary>
      /// The Location, Size, Width and Height setters reposition the window only when the value
      /// changed, while the Bounds setter always does.
      /// </summary>
      public Point Location
      {
        get { return mBounds.Location; }
        set
        {
          if (mBounds.Location != value)
          {
            mBounds.Location = value;
            UpdateBounds();
          }
        }
      }

      public Size Size
      {
        get { return mBounds.Size; }
        set
        {
          if (mBounds.Size != value)
          {
            mBounds.Size = value;
            UpdateBounds();
          }
        }
      }

      public int Width
      {
        get { return mBounds.Width; }
        set
        {
          if (mBounds.Width != value)
          {
            mBounds.Width = value;
            UpdateBounds();
          }
        }
      }

      public int Height
      {
        get { return mBounds.Height; }
        set
        {
          if (mBounds.Height != value)
          {
            mBounds.Height = value;
            UpdateBounds();
          }
        }
      }

      public Rectangle Bounds
      {
        get { return mBounds; }
        set
        {
          mBounds = value;
          UpdateBounds();
        }
      }

      private void UpdateBounds()
      {
        // A zero result from SetWindowPos means failure, and the last Win32 error is written to
        // the console.
        int rval = Win32.SetWindowPos(Handle, HWND.TOP,
          mBounds.X, mBounds.Y, mBounds.Width, mBounds.Height, SWP_FRAMECHANGED);
        if (rval == 0)
        {
          Console.WriteLine(Marshal.GetLastWin32Error());
        }
      }
      #endregion

      public void Focus()
      {
        Win32.SetFocus(Handle);
      }
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }

    /// <summary>
    /// Key messages are the WM_KEYFIRST to WM_KEYLAST range. GetKeys combines the virtual key in
    /// WParam with the current modifier state, for example Delete pressed with Ctrl held gives
    /// Keys.Delete | Keys.Control.
    /// </summary>
    private static class KeyMessageHelper
    {
      public static bool IsKeyMessage(ref Message m)
      {
        return (m.Msg >= WM_KEYFIRST) && (m.Msg <= WM_KEYLAST);
      }

      public static bool IsImeKeyMessage(ref Message m)
      {
        return (m.Msg == WM_IME_CHAR);
      }

      public static Keys GetKeys(ref Message m)
      {
        return (Keys)((int)(long)m.WParam | (int)ModifierKeys);
      }
    }

    /// <summary>
    /// Reads NMHDR fields from the structure LParam points to, returning 0 when LParam is zero.
    /// </summary>
    private static class NotifyMessageHelper
    {
      public static bool IsNotifyMessage(ref Message m)
      {
        return (m.Msg == WM_NOTIFY);
      }
      public static IntPtr GetHwndFrom(ref Message m)
      {
        return new IntPtr(GetValueInternal(ref m, 0x0));
      }
      public static int GetIdFrom(ref Message m)
      {
        return GetValueInternal(ref m, 0x4);
      }
      public static int GetCode(ref Message m)
      {
        // The code field follows two pointer-sized fields, so on a 64-bit process it is read at
        // offset 16, and on 32-bit at offset 8.
        return GetValueInternal(ref m, 2 * IntPtr.Size);
      }
      private static int GetValueInternal(ref Message m, int offset)
      {
        IntPtr ptr = m.LParam;
        if (ptr == IntPtr.Zero)
        {
          return 0;
        }
        else
        {
          return Marshal.ReadInt32(ptr, offset);
        }
      }
    }

    /// <summary>
    /// Keeps per-category settings under HKEY_CURRENT_USER in kSubKeyBase plus the category name:
    /// the View value holds the shell's view-state stream, and ViewMode and ViewFlags hold the
    /// FolderSettings.
    /// </summary>
    private static class ViewStateStreamHelper
    {
      private const string kValue = "View";
      private const string kViewMode = "ViewMode";
      private const string kViewFlags = "ViewFlags";
      static string kSubKeyBase = @"Software\" + BuildUtil.GetRegistryPath() + "\\Open Find\\Settings";
      /// <summary>
      /// Avoids doubling the separator, for example base "A" and child "B" give "A\B", as does base
      /// "A\" with child "B".
      /// </summary>
      private static string CombineKey(string keyBase, string child)
      {
        if (!keyBase.EndsWith(@"\"))
        {
          return keyBase + @"\" + child;
        }
        else
        {
          return keyBase + child;
        }
      }

      /// <summary>
      /// Creates the key if needed and returns its path, or null if it cannot be opened or created;
      /// only the path is needed by SHOpenRegStream2.
      /// </summary>
      private static string GetSubKeyString(string category)
      {
        string result = CombineKey(kSubKeyBase, category);
        using (RegistryKey subKey = GetSubKey(category, true))
        {
          if (subKey != null)
          {
            subKey.Close();
            return result;
          }
          else
          {
            return null;
          }
        }
      }

      /// <summary>
      /// The base key is disposed here, while the returned category key belongs to the caller,
      /// which disposes it with using.
      /// </summary>
      private static RegistryKey GetSubKey(string category, bool create)
      {
        using (RegistryKey baseKey = GetKey(Registry.CurrentUser, kSubKeyBase, create))
        {
          if (baseKey == null)
          {
            return null;
          }
          RegistryKey categoryKey = GetKey(baseKey, category, create);
          return categoryKey;
        }
      }

      /// <summary>
      /// Opens read-write; returns null when the key is missing and create is false.
      /// </summary>
      private static RegistryKey GetKey(RegistryKey baseKey, string subKey, bool create)
      {
        ThrowHelper.CheckArgumentNull(baseKey, "baseKey");
        ThrowHelper.CheckStringNullOrEmpty(subKey, "subKey");
        RegistryKey key = baseKey.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
        if (key == null)
        {
          if (create)
          {
            key = baseKey.CreateSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
          }
        }
        return key;
      }

      /// <summary>
      /// Opens the View registry value as a stream in the requested mode, returning zero when the
      /// key is unavailable.
      /// </summary>
      public static IntPtr GetStream(string category, STGM grfMode)
      {
        ThrowHelper.CheckStringNullOrEmpty(category, "category");
        string key = GetSubKeyString(category);
        if (!string.IsNullOrEmpty(key))
        {
          return Win32.SHOpenRegStream2(Win32.HKEY_CURRENT_USER, key, kValue, grfMode);
        }
        else
        {
          return IntPtr.Zero;
        }
      }

      /// <summary>
      /// Removes only the View value, does not create the key, and ignores a value that is already
      /// missing.
      /// </summary>
      public static void DeleteStream(string category)
      {
        ThrowHelper.CheckStringNullOrEmpty(category, "category");
        using (RegistryKey key = GetSubKey(category, false))
        {
          if (key != null)
          {
            key.DeleteValue(kValue, false);
          }
        }
      }

      /// <summary>
      /// Creates the key if needed and stores both fields as integers; returns false only when the
      /// key is unavailable.
      /// </summary>
      public static bool SaveFolderSettings(string category, FolderSettings settings)
      {
        using (RegistryKey categoryKey = GetSubKey(category, true))
        {
          if (categoryKey != null)
          {
            categoryKey.SetValue(kViewMode, (int)settings.ViewMode);
            categoryKey.SetValue(kViewFlags, (int)settings.fFlags);
            categoryKey.Close();
            return true;
          }
          return false;
        }
      }

      public static FolderSettings LoadFolderSettings(string category)
      {
        using (RegistryKey categoryKey = GetSubKey(category, false))
        {
          if (categoryKey != null)
          {
            try
            {
              FolderSettings result = new FolderSettings();
              // A missing value makes the unboxing cast throw, which falls back to
              // DefaultDialogView, as does a missing key.
              result.fFlags = (FolderFlags)categoryKey.GetValue(kViewFlags);
              result.ViewMode = (FolderViewMode)categoryKey.GetValue(kViewMode);
              // An out-of-range stored mode is pulled to the nearest of Icon and Thumbstrip.
              result.ViewMode = (FolderViewMode)Clamp((int)result.ViewMode, (int)FolderViewMode.Icon,
                (int)FolderViewMode.Thumbstrip);
              categoryKey.Close();
              return result;
            }
            catch
            {
              return FolderSettings.DefaultDialogView;
            }
          }
          else
          {
            return FolderSettings.DefaultDialogView;
          }
        }
      }

      /// <summary>
      /// For example, Clamp(9, 1, 7) gives 7 and Clamp(0, 1, 7) gives 1.
      /// </summary>
      private static int Clamp(int value, int min, int max)
      {
        return Math.Max(min, Math.Min(value, max));
      }
    }
  }

  /// <summary>
  /// Handled starts true, so the shell is told the command was handled unless a handler sets it to
  /// false.
  /// </summary>
  public class FileBrowserDefaultCommandEventArgs : EventArgs
  {
    private bool mHandled;

    public bool Handled
    {
      get { return mHandled; }
      set { mHandled = value; }
    }

    public FileBrowserDefaultCommandEventArgs()
    {
      mHandled = true;
    }
  }

  /// <summary>
  /// Carries the CDBOSC code the shell passed to OnStateChange.
  /// </summary>
  public class FileBrowserStateChangedEventArgs : EventArgs
  {
    private CDBOSC mChanges;

    public CDBOSC Changes
    {
      get { return mChanges; }
    }

    public FileBrowserStateChangedEventArgs(CDBOSC changes)
    {
      mChanges = changes;
    }
  }
}

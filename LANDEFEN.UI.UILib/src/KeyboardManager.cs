using System;

using System.IO;
using System.Xml;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.CoreApi.ActionContexts;
using LANDEFEN.Kernel.IO;
using LANDEFEN.Kernel.IO.Xml;
using LANDEFEN.Kernel.ManagedUtilities;
using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.UILib {
  public class KeyboardManager {

    #region Member Variables

    /// <summary>
    /// One shortcut table per action context name; filled in ClassInit and kept current by
    /// ActionManager_ContextChanged.
    /// </summary>
    private static Dictionary<string, ShortcutTable> msShortcuts = new Dictionary<string, ShortcutTable>();
    private static AShortcutTableIndexer mShortcutTableIndexer = new AShortcutTableIndexer();
    private class AShortcutTableIndexer : IShortcutTableIndexer {
      public ShortcutTable this[string context] {
        get {
          // Unknown contexts give null rather than an exception.
          if(msShortcuts.TryGetValue(context, out var shortCutTable)) {
            return shortCutTable;
          } else {
            return null;
          }
        }
      }
    }

    #endregion

    #region Class (static) methods.

    /// <summary>
    /// Must run before any load, lookup or StandardShortcuts access. Adding a context twice would
    /// throw from Dictionary.Add.
    /// </summary>
    public static void ClassInit(System.Type thisType) {

      bool first = true;
      ShortcutTable ast;

      // create all context shortcut tables.
      foreach(string str in Core.ActionManager.Contexts) {
        ast = new ShortcutTable();
        msShortcuts.Add(str, ast);
        // Only the first context from ActionManager.Contexts goes into the message filter at once;
        // the others are added when they become active.
        if(first) {
          MessageFilter.AddShortcutTable(ast); // the DEFAULT context is always on
          first = false;
        }
      }
      // finally, listen for context events
      Core.ActionManager.ContextChanged += ActionManager_ContextChanged;
    }

    /// <summary>
    /// Adds a shortcut to the given shortcut table.
    /// </summary>
    /// <param name="shortcut"></param>
    /// <param name="shortcuts"></param>
    public static void AddShortcut(AShortcut shortcut, ShortcutTable shortcuts) {
      shortcuts.AddShortcut(shortcut);
    }

    /// <summary>
    /// Removes a shortcut from the given shortcut table.
    /// </summary>
    /// <param name="shortcut"></param>
    /// <param name="shortcuts"></param>
    public static void RemoveShortcut(AShortcut shortcut, ShortcutTable shortcuts) {
      shortcuts.RemoveShortcut(shortcut);
      // Unlinking detaches the shortcut from its action item so the item no longer lists it among
      // its UI controls.
      if(shortcut is ActionItemShortcut ais) {
        ais.UnLink();
      }
    }

    public static void RemoveAllShortcuts(AActionItem item, ShortcutTable shortcuts) {
      List<AShortcut> shortcutList = new List<AShortcut>();
      ActionItemShortcut ais;
      // ActionUIControls holds weak references; entries whose targets are gone or are not
      // shortcuts are skipped.
      foreach(WeakReference wr in item.ActionUIControls) {
        ais = wr.Target as ActionItemShortcut;
        if((null != ais) && (ais.ActionItem == item)) {
          shortcutList.Add(ais);
          shortcuts.RemoveShortcut(ais);
        }
      }
      // Unlinking happens after the loop because UnLink changes item.ActionUIControls, which is
      // being enumerated above.
      foreach(ActionItemShortcut shortcut in shortcutList) {
        shortcut.UnLink();
      }
    }

    [ActionDesc(
      ID = "Action.CUI.SaveKeyboardFile",
      UIName = "Save Keyboard File",
      Description = "Save the current keyboard assignments in a file.",
      Public = false,
      CategoryID = "Category.Actions.UserInterface")]
    public static void SaveKeyboardFile() {
      SaveFileDialog msfd = new SaveFileDialog();
      msfd.Filter = "Keyboard files (*.kbd)|*.kbd|All files (*.*)|*.*";
      msfd.FilterIndex = 0;

      if(msfd.ShowDialog() == DialogResult.OK) {
        SaveFile(msfd.FileName);
      }
    }

    [ActionDesc(
      ID = "Action.CUI.LoadKeyboardFile",
      UIName = "Load Keyboard File",
      Description = "Load the keyboard assignments from a file.",
      Public = false,
      CategoryID = "Category.Actions.UserInterface")]
    public static void LoadKeyboardFile() {
      LoadKeyboardFile(KeyboardManager.StandardShortcuts);
    }

    public static void LoadKeyboardFile(ShortcutTable shortcuts) {
      OpenFileDialog msfd = new OpenFileDialog();
      msfd.Filter = "Keyboard files (*.kbd)|*.kbd|All files (*.*)|*.*";
      msfd.FilterIndex = 0;

      if(msfd.ShowDialog() == DialogResult.OK) {
        LoadFile(msShortcuts, msfd.FileName, false); // the tables of every context, as SaveFile writes them
      }
    }

    #endregion

    #region File IO operations

    /// <summary>
    /// Save shortcutTable collection to disk as XML.
    /// </summary>
    /// <param name="fileName"></param>
    private static void SaveFile(string fileName) {
      SaveFile(msShortcuts, fileName);
    }

    private static void SaveFile(Dictionary<string, ShortcutTable> shortcuts, string fileName) {
      StreamWriter w = null;
      try {
        Serializer s = new Serializer();
        w = new StreamWriter(fileName);
        // The build number is stored under a reserved key beside the context tables so LoadFile
        // can reject files from another build.
        Hashtable ht = new Hashtable(shortcuts);
        int build = BuildUtil.GetBuildNumber();
        ht.Add("LANDEFEN.Version", build);
        s.Serialize(w, ht);
      } catch {
      } finally {
        if(null != w) {
          w.Close();
        }
      }
    }

    /// <summary>
    /// Load shortcutTable collection from disk.
    /// First it will attempt the user specific file.
    /// If a user specific file isn't available or isn't current, it will
    /// load the default shortcut table installed with the application.
    /// </summary>
    /// <param name="fileName">Shortcut file</param>
    private static void LoadFile(string fileName) {
      // A user file that is missing, unversioned or from another build falls back to the installed
      // file, loaded without a version check.
      if(!LoadFile(msShortcuts, fileName, true)) {
        LoadFile(msShortcuts, StaticFile, false);
      }
    }

    /// <summary>
    /// Load shortcut table collection from disk.
    /// </summary>
    /// <param name="shortcuts"></param>
    /// <param name="fileName"></param>
    /// <param name="checkVersion"></param>
    /// <returns></returns>
    private static bool LoadFile(Dictionary<string, ShortcutTable> shortcuts, string fileName, bool checkVersion) {
      if(!File.Exists(fileName)) {
        return false;
      }

      StreamReader r = new StreamReader(fileName);
      if(null != r) {
        Serializer s = new Serializer();
        var obj = s.Deserialize(r, typeof(Hashtable));
        var hashObject = (IDictionary)obj;
        r.Close();

        // Each of the three checks returns false before any table is touched, so a stale file
        // leaves the current shortcuts in place.
        if(checkVersion) {
          if(false == hashObject.Contains("LANDEFEN.Version")) {
            return false;
          }
          var version = hashObject["LANDEFEN.Version"];
          if(false == (version is int)) {
            return false;
          }
          var value = (int)version;
          if(value != BuildUtil.GetBuildNumber()) {
            return false;
          }
        }

        if(null != hashObject) {
          ShortcutTable newTable, t;
          AShortcut[] assts;
          foreach(DictionaryEntry entry in hashObject) {
            // Entries that are not tables, such as the version key, are skipped, as are contexts
            // with no table registered here.
            if(entry.Value is ShortcutTable) {
              string context = (string)entry.Key;
              t = (ShortcutTable)entry.Value;
              if(shortcuts.TryGetValue(context, out newTable)) {
                // Existing shortcuts are unlinked from their action items before removal so items
                // keep no links to discarded shortcuts.
                UnLinkShortcuts(newTable);
                newTable.RemoveAllShortcuts();
                assts = t.GetAllShortcuts();
                foreach(AShortcut a in assts) {
                  // Shortcuts whose action no longer exists in this build are dropped instead of
                  // loaded.
                  if(ValidateActionItemShortCut(a)) {
                    newTable.AddShortcut(a);
                  }
                }
              }
            }
          }
        }
        return true;
      }
      return false;
    }

    private static bool ValidateActionItemShortCut(AShortcut shortcut) {
      if(shortcut is ActionItemShortcut) {
        ActionItemShortcut aiShortcut = (ActionItemShortcut)shortcut;
        // Deserialized shortcuts are not linked yet; Init links them to their action item and
        // copies its key-up flag and sticky interval.
        if(null != aiShortcut.ActionItem) {
          aiShortcut.Init(null); // hook up the action item
        }
        if(null == aiShortcut.ActionItem) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Load shortcutTable collection from disk.
    /// </summary>
    /// <param name="fileName">Shortcut file</param>

    private static void LoadFile(ShortcutTable shortcuts, string fileName) {
      if(!File.Exists(fileName)) {
        return;
      }

      StreamReader r = new StreamReader(fileName);
      if(null != r) {
        Serializer s = new Serializer();
        IDictionary hashObject = s.Deserialize(r, typeof(Hashtable)) as IDictionary;
        r.Close();
        Object obj = null;
        if(null != hashObject) {
          foreach(KeyValuePair<string, ShortcutTable> kv in msShortcuts) {
            if(kv.Value == shortcuts) {
              obj = hashObject[kv.Key] as ShortcutTable;
            }
          }
        }

        if(null != obj) {
          // Unlike the dictionary loader, this one does no version check.
          UnLinkShortcuts(shortcuts);
          shortcuts.RemoveAllShortcuts();
          AShortcut[] assts = ((ShortcutTable)obj).GetAllShortcuts();
          foreach(AShortcut a in assts) {
            if(ValidateActionItemShortCut(a)) {
              shortcuts.AddShortcut(a);
            }
          }
        }
      }
    }

    private static void UnLinkShortcuts(ShortcutTable shortcuts) {
      AShortcut[] assts = shortcuts.GetAllShortcuts();
      foreach(AShortcut shortcut in assts) {
        ActionItemShortcut ais = shortcut as ActionItemShortcut;
        if(null != ais) {
          ais.UnLink();
        }
      }
    }
    #endregion

    #region lookup methods

    public static string GetActionShortcutString(AActionItem item) {
      List<Keys> keysList = new List<Keys>();
      AShortcut shortcut;
      // Collects the keys of every live shortcut linked to the item into one display string; an
      // item without shortcuts gives whatever the converter makes of an empty list.
      foreach(WeakReference wr in item.ActionUIControls) {
        shortcut = wr.Target as AShortcut;
        if(null != shortcut) {
          keysList.Add(shortcut.Key);
        }
      }
      return KeysStringConverter.GetKeysString(keysList);
    }

    public static AShortcut GetShortcutFor(Keys key, ShortcutTable shortcuts) {
      return shortcuts.GetShortcutFor(key);
    }

    // provides access to the shortcut table of each context
    public static IShortcutTableIndexer Shortcuts {
      get {
        return mShortcutTableIndexer;
      }
    }

    #endregion

    #region Standard Shortcut Operations

    // provides access to the standard, "ready-made" shortcut collection
    public static ShortcutTable StandardShortcuts {
      get {
        // Throws KeyNotFoundException if ClassInit has not registered this context.
        return msShortcuts["LANDEFEN.CoreApi.IActionManager"];
      }
    }

    // Get/Save unique ActionItemShortcut table that is for this instance of CALTETRO
    public static string StandardFile {
      get {
        return DefaultPath + "StandardShortcuts.kbd";
      }
    }

    // Static (base configuration), cannot save keyboard using this setting
    public static string StaticFile {
      get {
        return StaticPath + "StandardShortcuts.kbd";
      }
    }

    // Used as base configuration for a new user; the User Interface folder under the install directory.
    public static string StaticPath {
      get {
        return AppDomain.CurrentDomain.BaseDirectory + "User Interface" + @"\";
      }
    }

    /// <summary>
    /// UI ShortcutCommand configuration folder.  Unless the
    /// CALTETRO_NO_LIMITED_USER environment variable is set to 1, Y or YES,
    /// a per-user folder below Environment.GetFolderPath(SpecialFolder.ApplicationData)
    /// is used and created if needed; otherwise the static path is used.
    /// </summary>
    public static string DefaultPath {
      get {
        // Any value other than 1, Y or YES (case-insensitive) keeps the per-user folder.
        bool copyRequired = true;
        string envVariable = System.Environment.GetEnvironmentVariable("CALTETRO_NO_LIMITED_USER");
        if(null != envVariable) {
          if(0 == string.Compare(envVariable, "1", true)) {
            copyRequired = false;
          } else if(0 == string.Compare(envVariable, "Y", true)) {
            copyRequired = false;
          } else if(0 == string.Compare(envVariable, "YES", true)) {
            copyRequired = false;
          }
        }

        if(copyRequired) {
          string appFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
          appFolder = appFolder + @"\" + BuildUtil.GetRegistryPath() + @"\";
          if(false == Directory.Exists(appFolder)) {
            try {
              Directory.CreateDirectory(appFolder);
            } catch(IOException) {
              // Another process may have created the folder in between; the static path is used
              // only if it still does not exist.
              if(false == Directory.Exists(appFolder)) {
                return StaticPath;
              }
            }
          }
          return appFolder;
        } else {
          return StaticPath;
        }
      }
    }

    /// <summary>
    /// Wrap the LoadStandardKeyboardFile method with exception handlers.
    /// First, never allow the App to crash!
    /// Second, if we can't find the file, look for the default (copy of the file)
    /// installed with the application.
    /// </summary>
    public static void LoadStandardKeyboardFile() {
      // Only IO, serialization and XML errors from the user file fall back to the installed file;
      // others propagate.
      if(!File.Exists(StandardFile)) {
        TryStaticFile();
        return;
      }
      try {
        LoadFile(StandardFile);
      } catch(IOException) {
        TryStaticFile();
      } catch(SerializationException) {
        TryStaticFile();
      } catch(XmlException) {
        TryStaticFile();
      }
    }

    private static void TryStaticFile() {
      try {
        LoadFile(StaticFile);
      } catch(SerializationException) {
        // A corrupt installed file cannot be recovered here, so it is reported as needing
        // reinstall; a missing one is silently skipped by LoadFile.
        throw new AppReinstallException("Corrupt keyboard file: " + StaticFile);
      } catch(XmlException) {
        throw new AppReinstallException("Corrupt keyboard file: " + StaticFile);
      }
    }

    [ActionDesc(
      ID = "Action.CUI.SaveStandardKeyboardFile",
      UIName = "Save Keyboard Shortcuts",
      Description = "Save the current shortcuts to the standard file.",
      Public = true,
      CategoryID = "Category.Actions.Debug")]
    public static void SaveStandardKeyboardFile() {
      SaveFile(StandardFile);
    }

    #endregion

    #region ActionContext handlers

    private static void ActionManager_ContextChanged(string context, ContextEventArgs args) {
      switch(args.Type) {
        case ContextEventArgs.EventTypes.ActiveChanged:
          // Throws if the context was never added to msShortcuts.
          MessageFilter.AddShortcutTable(msShortcuts[context]);
          break;
        case ContextEventArgs.EventTypes.InactiveChanged:
          MessageFilter.RemoveShortcutTable(msShortcuts[context]);
          break;
        case ContextEventArgs.EventTypes.Added:
          // Throws ArgumentException if the context already has a table.
          msShortcuts.Add(context, new ShortcutTable());
          break;
        case ContextEventArgs.EventTypes.Removed:
          // The table is not taken out of the message filter here; an active context's table stays
          // registered after removal.
          msShortcuts.Remove(context);
          break;
      }
    }

    #endregion
  }

  /// <summary>
  /// A class containing information about a keypress invocation, sent to the KeypressInvoker.
  /// </summary>
  public class KeypressInvokeArgs : EventArgs {
    /// <summary>
    /// Creates a new KeypressInvokeArgs.
    /// </summary>
    /// <param name="state">The current state of the keyboard.</param>
    public KeypressInvokeArgs(KeyState state) {
      this.mKeyState = state;
    }

    /// <summary>
    /// The current state of the keyboard.
    /// </summary>
    public KeyState KeyState {
      get { return this.mKeyState; }
      set { this.mKeyState = value; }
    }

    private KeyState mKeyState;
  }

  /// <summary>
  /// Defines a delegate for handling keypress invocations in CAD Environment.
  /// </summary>
  public delegate void KeypressInvokeHander(Object sender, KeypressInvokeArgs args);

  /// <summary>
  /// Keyboard shortcut that runs a named action item; it registers with the item so the item can
  /// list its shortcuts.
  /// </summary>
  public class ActionItemShortcut : AShortcut {

    /// <summary>
    /// Creates a ShortcutCommand
    /// </summary>
    /// <param name="actionItemName">The action to run when the event is received.</param>
    /// <param name="key">The keyboard character for the shortcut command.</param>
    public ActionItemShortcut(string actionItemName, Keys key)
      : base(key) {
      mActionName = actionItemName;
      // The indexer's behaviour for an unknown name decides what Init does next; Init calls
      // LinkToAction without a null check.
      mActionItem = Core.ActionManager[actionItemName];
      Init(null);
    }

    /// <summary>
    /// Creates a ShortcutCommand
    /// </summary>
    /// <param name="actionItemName">The action to run when the event is received.</param>
    /// <param name="instance">An instance, which implements the action item method</param>
    /// <param name="key">The keyboard character for the shortcut command.</param>
    public ActionItemShortcut(string actionItemName, object instance, Keys key)
      : base(key) {
      mActionName = actionItemName;
      mActionItem = Core.ActionManager[actionItemName];
      Init(instance);
    }

    /// <summary>
    /// Creates a ShortcutCommand
    /// </summary>
    /// <param name="actionItem">The action item to run when the event is received.</param>
    /// <param name="instance">An instance, which implements the target action item</param>
    /// <param name="key">The keyboard character for the shortcut command.</param>
    public ActionItemShortcut(AActionItem actionItem, object instance, Keys key)
      : base(key) {
      mActionName = actionItem.ID;
      mActionItem = actionItem;
      Init(instance);
    }

    /// <summary>The ActionItem provides for undo/redo history and state hooks</summary>
    /// <param name="instance">Implements the action item interface</param>
    internal void Init(object instance) {
      if(null != instance) {
        mActionItem.LinkToAction(this, instance);
      } else {
        mActionItem.LinkToAction(this);
      }
      // Key-up notification and the sticky interval are copied from the action item; the interval
      // is scaled by 10000, so 0.5 becomes 5000.
      base.WantsKeyUpNotification = mActionItem.WantsKeyUp;
      mStickyKeyInterval = (int)(mActionItem.StickyKeyInterval * 10000f);
    }

    public override void Invoke(KeyState keyState) {
      if(null != mActionItem) {
        // Disabled or missing actions swallow the keypress without raising Invoked.
        if(mActionItem.Enabled) {
          db(this, new KeypressInvokeArgs(keyState));
        }
      }
    }

    public override string Name {
      get {
        if(null != mActionItem) {
          return mActionItem.UIName;
        } else {
          return string.Empty;
        }
      }
    }

    public string ID {
      get {
        if(null != mActionName) {
          return mActionName;
        } else {
          return string.Empty;
        }
      }
    }

    public new event KeypressInvokeHander Invoked {
      add { db += value; }
      remove { db -= value; }
    }

    #region Xml IO

    public override void SaveObjectData(IOProvider info) {
      base.SaveObjectData(info);
      info.AddString("Action", this.mActionName);
    }

    public override void LoadObjectData(IOProvider info) {
      // -1 marks "not read": whatever interval base.LoadObjectData writes is kept afterwards. The
      // action item is only looked up here and not linked until Init runs.
      mStickyKeyInterval = -1;
      base.LoadObjectData(info);
      int mousetype = mStickyKeyInterval;
      string actionItemName = info.GetString("Action");
      mActionItem = Core.ActionManager[actionItemName];
      mActionName = actionItemName;
      if(-1 != mousetype) {
        mStickyKeyInterval = mousetype;
      }
    }

    #endregion

    public void UnLink() {
      if(null != mActionItem) {
        mActionItem.UnLinkFromAction(this);
      }
    }

    public AActionItem ActionItem {
      get {
        return mActionItem;
      }
    }

    #region sticky key overrides

    public override bool IsStickyKey {
      get {
        // Throws NullReferenceException when the action item could not be resolved.
        return mActionItem.WantsKeyUp;
      }
    }

    public override int StickyKeyInterval {
      get {
        return mStickyKeyInterval;
      }
      set {
        mStickyKeyInterval = value;
      }
    }
    #endregion

    private KeypressInvokeHander db;
    private AActionItem mActionItem;
    /// <summary>
    /// The name is kept even if the action could not be resolved, so saving writes it back out
    /// unchanged.
    /// </summary>
    private string mActionName;                         // used in file IO
    private int mStickyKeyInterval = -1;
  }
}

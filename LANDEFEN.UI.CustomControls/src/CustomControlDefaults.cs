using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls {
  /// <summary>
  /// Manages the defaults for the custom control set.
  /// Other than the shared static instance for defaults,
  /// this is not a singleton.  Other stuff gets passed in and
  /// out and its up to the caller to figure out how/when
  /// it is created and initialized.
  /// </summary>
  public sealed class CustomControlDefaults {
    /// <summary>
    /// Set this to get default info for the controls
    /// </summary>
    static ICustomControlsDefaultsManager msDefMan;

    /// <summary>
    /// Gets and sets the Custom Control defaults manager
    /// </summary>
    public static ICustomControlsDefaultsManager Manager {
      get { return msDefMan; }
      // Nothing else is reset here, so later calls use the new manager at once; null makes every
      // accessor below fall back.
      set { msDefMan = value; }
    }

    ///--------------------------------------
    /// Internal static accessors 
    ///--------------------------------------
    
    /// <summary>
    /// Get Default value
    /// </summary>
    internal static object GetDefault(string category, Type key, string ID, object defaultValue) {
      // Without a manager the caller's defaultValue comes back unchanged, so callers must always
      // pass a usable fallback.
      return (msDefMan != null) ? msDefMan.GetDefault(category, key, ID, defaultValue) : defaultValue;
    }

    /// <summary>
    /// Set Default value
    /// </summary>
    internal static void SetDefault(string category, Type key, string ID, object value) {
      // With no manager the value is dropped silently; a later GetDefault will return the caller's
      // fallback, not this value.
      if(msDefMan != null) {
        msDefMan.SetDefault(category, key, ID, value);
      }
    }

    /// <summary>
    /// Has Default value
    /// </summary>
    internal static bool HasDefault(string category, Type key) {
      // Both overloads report false when no manager is set, so they never touch a null manager.
      return (msDefMan != null && msDefMan.HasDefault(category, key));
    }

    /// <summary>
    /// Has Default value
    /// </summary>
    internal static bool HasDefault(string category, Type key, string ID) {
      return (msDefMan != null && msDefMan.HasDefault(category, key, ID));
    }

    /// <summary>
    /// Remove Default value
    /// </summary>
    internal static void RemoveDefault(string category, Type key) {
      // Removing with no manager does nothing and does not throw.
      if(msDefMan != null) {
        msDefMan.RemoveDefault(category, key);
      }
    }

    /// <summary>
    /// Remove Default value
    /// </summary>
    internal static void RemoveDefault(string category, Type key, string ID) {
      if(msDefMan != null) {
        msDefMan.RemoveDefault(category, key, ID);
      }
    }

    ///--------------------------------------
    /// Internal universal defauts stuff
    ///--------------------------------------

    /// <summary>
    /// Get the default setting for whether or not to show
    /// info buttons
    /// </summary>
    internal static bool ShowInfoButtonDefault {
      get { return (msDefMan != null && msDefMan.ShowInfoButtonDefault); }
    }

    /// <summary>
    /// get the top-level form reference
    /// </summary>
    internal static Form TopLevelForm {
      // Callers must handle null here, since it is returned whenever no manager is set.
      get { return (msDefMan == null) ? null : msDefMan.TopLevelForm; }
    }

    /// <summary>
    /// Gets the default Font for the entire UI.  The current
    /// font *style* is always set to "Regular", but otherwise
    /// the font is correctly adjusted for the current static DPI.
    /// </summary>
    internal static Font DefaultUIFont {
      // Falls back to the Windows Forms default font when no manager is set.
      get { return (msDefMan == null) ? Control.DefaultFont : msDefMan.DefaultUIFont; }
    }

    /// <summary>
    /// Gets a Font for the entire UI.  The current font is always
    /// adjusted for the current static DPI.
    /// </summary>
    /// <param name="size"> the size for the font</param>
    /// <param name="style"> the style for the font.</param>
    internal static Font GetUIFont(float size, FontStyle style) {
      // Without a manager the requested size and style are ignored and the plain default font is
      // returned.
      return (msDefMan == null) ? Control.DefaultFont : msDefMan.GetUIFont(size, style);
    }
  }
}

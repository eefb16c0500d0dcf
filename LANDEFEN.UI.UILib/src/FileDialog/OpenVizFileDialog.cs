using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.V12Interfaces;
using System.Resources;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.FileDialog
{
	/// <summary>
	/// Enum for instructing what action to take when failing to create file handle.
	/// </summary>
    public enum ReadOnlyFileActions
    {
        /// <summary>
        /// Do not check for read-only. Suitable for modal file dialogs.
        /// </summary>
        DoNotCheck,
        /// <summary>
        /// Display a warning if the file can't be created. Suitable for non-modal file dialogs.
        /// </summary>
        ShowWarning,
        /// <summary>
        /// Display an error if the file can't be created.
        /// </summary>
        ShowError
    };

    /// <summary>
    /// None is first and so the value before a result is set. AddLibrary and AddObjects tell the
    /// two kinds of addition apart.
    /// </summary>
    public enum OpenLibraryDialogResult
    {
        None,
        Cancel,
        AddLibrary,
        AddObjects
    };

}

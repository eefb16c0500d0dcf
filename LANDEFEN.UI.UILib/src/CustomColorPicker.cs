using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.ColorUILib;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Colorpicker changed event handling uses the
    /// event handler
    /// </summary>
    public delegate void SelectedColorChangedEventHandler(object sender, ColorEventArgs e);
}

/*
 * Content placed in a palette title bar. It can switch to a compact form with its own width and
 * reports its preferred size for the space available.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public interface IPaletteTitleBarContent
    {
        Control ContentControl { get; }
        bool Compacted { get; set; }
        int CompactedWidth { get; }
        Size GetPreferredSize(Size availableSize);
    }
}

/*
 * Kinds of border change. DragHandler passes the one from each Dragging event on to providers and
 * to SetBounds.
 */
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public enum BorderChangingType
    {
        None,
        Moving,
        Resizing,
        Collapsing,
        Expanding,
        DrawerOpening,
        DrawerClosing,
        TabOpening,
        TabClosing,
        ContentSizeChanged
    }
}

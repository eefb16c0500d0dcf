/*
 * Where a dockable element sits: floating, in a palette group, or at a window edge. DragHandler
 * moves only Undocked sources freely.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum DockState
    {
        Undocked,
        PaletteGroup,
        WindowTop,
        WindowLeft,
        WindowRight,
        WindowBottom
    }
}

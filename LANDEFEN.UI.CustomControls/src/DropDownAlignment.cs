/*
 * How a drop-down lines up with its owner: left edge, right edge, or matching width.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum DropDownAlignment
    {
        LeftAlignment,
        RightAlignment,
        WidthConsistent
    }
}

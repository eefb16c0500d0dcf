/*
 * Compass corners and rectangle sides used to name where an element is anchored.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum AnchorDirection
    {
        NorthEast,
        NorthWest,
        SouthWest,
        SouthEast
    }

    public enum AnchorSides
    {
        Left,
        Top,
        Right,
        Bottom
    }
}

/*
 * Orientation of a splitter: horizontal or vertical.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum SplitterDirection
    {
        Horizontal,
        Vertical
    }
}

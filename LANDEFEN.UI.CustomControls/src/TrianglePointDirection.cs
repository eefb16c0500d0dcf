/*
 * Direction a drawn triangle points: left, right, up or down.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum TrianglePointDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}

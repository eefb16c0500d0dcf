/*
 * Position of a grip in a sequence: first, middle or last.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum GripPositions
    {
        First,
        Middle,
        Last
    }
}

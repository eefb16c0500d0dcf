/*
 * Whether a key event is a press or a release.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum KeyState
    {
        KeyDown,
        KeyUp
    }
}

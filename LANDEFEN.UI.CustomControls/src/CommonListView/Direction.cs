/*
 * Lists four sides plus None, each a distinct power-of-two value.
 */
namespace LANDEFEN.UI.CustomControls.CommonListView
{
    public enum Direction { None = 0, Top = 1, Bottom = 2, Left = 4, Right = 8 };
}

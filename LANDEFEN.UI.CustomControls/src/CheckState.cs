/*
 * Check states for this library's controls. PartiallyChecked is the first member, so it is the
 * zero and default value.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum CheckState
    {
        PartiallyChecked,
        UnChecked,
        Checked,
        GreyChecked,
    }
}

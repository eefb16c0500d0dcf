/*
 * Whether a setting affects only the current tab or every tab.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum ApplyTo
    {
        CurrentTab,
        AllTabs,
    }
}

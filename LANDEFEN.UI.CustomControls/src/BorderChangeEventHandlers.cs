/*
 * Delegates for events raised before and after a border changes.
 */
namespace LANDEFEN.UI.CustomControls
{
    public delegate void BorderChangedEventHandler(object sender, BorderChangedEventArgs e);
    public delegate void BorderChangingEventHandler(object sender, BorderChangingEventArgs e);
}

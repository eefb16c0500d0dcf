/*
 * Delegates for a binding list's changing and changed events, generic over the item type.
 */
namespace LANDEFEN.UI.CustomControls
{
    public delegate void BindingListChangedEventHandler<T>(object sender, BindingListChangedEventArgs<T> args);
    public delegate void BindingListChangingEventHandler<T>(object sender, BindingListChangingEventArgs<T> args);
}

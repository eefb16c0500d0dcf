/*
 * A binding list with several selected items, exposed as index and item lists, plus an event
 * carrying index changes.
 */
namespace LANDEFEN.UI.CustomControls
{
    public interface IMultiSelectionList<T> :IBindingList<T>
    {
        IListEx<int> SelectedIndices { get; }
        IListEx<T> SelectedItems { get; }

        event BindingListChangedEventHandler<int> SelectedIndexChanged;
    }

}

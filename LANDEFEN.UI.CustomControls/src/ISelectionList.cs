/*
 * A binding list with one selected item, read and set by index or by value, plus an event when the
 * index changes.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    public interface ISelectionList<T> :IBindingList<T>
    {
        int SelectedIndex
        {
            get;
            set;
        }

        T SelectedItem
        {
            get;
            set;
        }

        event EventHandler SelectedIndexChanged;
    }
}

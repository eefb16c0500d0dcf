/*
 * A list that raises changing and changed events. It adds moving, swapping, sorting by comparer or
 * comparison, and predicate search to the bulk operations of IListEx.
 */
using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public interface IBindingList<T> : IListEx<T>
    {
        event BindingListChangingEventHandler<T> BindingListChanging;
        event BindingListChangedEventHandler<T> BindingListChanged;

        void Move(int from, int to);
        void Swap(int from, int to);
        void Sort(IComparer<T> comparer);
        void Sort(Comparison<T> comparision);
        int FindIndex(Predicate<T> match);
    }
}

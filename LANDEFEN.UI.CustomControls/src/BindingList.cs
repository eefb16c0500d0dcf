/*
 * Wraps a List<T> and raises a cancellable BindingListChanging event before each mutation and a
 * BindingListChanged event after it, so observers can veto or react to edits. A mutating method
 * builds an argument naming the change kind, calls OnBindingListChanging, returns early if a
 * handler set Cancelled, then changes mList and calls OnBindingListChanged; ReplaceWith skips the
 * first step. Reads such as IndexOf, Contains, Count and enumeration go straight to mList. Derived
 * classes hook in by overriding the two protected On methods, the indexer, GetEnumerator or the
 * Sort overloads.
 */
using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public class BindingList<T> : IBindingList<T>
    {
        /// <summary>
        /// Backing store shared with derived classes; when the list constructor is used it is the
        /// caller's own list, so edits made through that outside reference raise no events.
        /// </summary>
        protected List<T> mList;

        #region IBindingList<T> Members

        public int IndexOf(T item)
        {
            return mList.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            // The changing handler runs before the insert, so index and item describe the pending
            // edit while the list still has its old contents.
            BindingListChangingEventArgs<T> changingEventArgs = 
                new BindingListChangingEventArgs<T>(BindingListChangeTypes.Inserted, index, item);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            mList.Insert(index, item);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Inserted, index, item));
        }

        public void RemoveAt(int index)
        {
            // The item is read before the changing event so that handlers and the changed event
            // both get it; an out-of-range index throws here from List<T> before any event fires.
            T removedItem = mList[index];
            BindingListChangingEventArgs<T> changingEventArgs = 
                new BindingListChangingEventArgs<T>(BindingListChangeTypes.Removed, index, removedItem);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            mList.RemoveAt(index);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Removed, index, removedItem));
        }

        public virtual T this[int index]
        {
            get
            {
                return mList[index];
            }
            set
            {
                // Only the index is passed, not the new value; handlers running now can still read
                // the old value through the getter.
                BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Updated, index);
                OnBindingListChanging(changingEventArgs);
                if (changingEventArgs.Cancelled)
                    return;

                mList[index] = value;
                OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Updated, index));
            }
        }

        public event BindingListChangedEventHandler<T> BindingListChanged;
        public event BindingListChangingEventHandler<T> BindingListChanging;

        #endregion

        #region ICollection<T> Members

        public void Add(T item)
        {
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Appended, mList.Count - 1, item);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            mList.Add(item);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Appended, mList.Count - 1, item));
        }

        public void Clear()
        {
            // A copy is taken because mList.Clear would otherwise leave the events nothing to
            // report; both events carry the items that were in the list.
            List<T> ListSnapShot = new List<T>(mList);
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Removed, ListSnapShot);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            mList.Clear();
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Removed, ListSnapShot));
        }

        public bool Contains(T item)
        {
            return mList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            mList.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return mList.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            // Only the first equal item is removed; false is returned both when the item is
            // absent, with no events raised, and when a handler cancels.
            int removeditemIndex = mList.IndexOf(item);
            if (removeditemIndex == -1)
                return false;

            BindingListChangingEventArgs<T> changingEventArgs =
                new BindingListChangingEventArgs<T>(BindingListChangeTypes.Removed, removeditemIndex, item);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return false;

            mList.RemoveAt(removeditemIndex);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Removed, removeditemIndex, item));

            return true;
        }

        #endregion

        #region IEnumerable<T> Members

        public virtual IEnumerator<T> GetEnumerator()
        {
            return mList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IBindingListEx<T> Members

        /// <summary>
        /// Replaces the whole content without a changing event, so it cannot be cancelled; the
        /// changed event carries the new collection.
        /// </summary>
        public void ReplaceWith(IEnumerable<T> collection)
        {
            mList.Clear();
            mList.AddRange(collection);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Replaced, collection));
        }

        public void AddRange(IEnumerable<T> collection)
        {
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Appended, collection);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            mList.AddRange(collection);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Appended, collection));
        }

        public void InsertRange(int from, IEnumerable<T> collection)
        {
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Inserted, from, collection);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            mList.InsertRange(from, collection);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Inserted, from, collection));
        }

        public void RemoveRange(IEnumerable<T> collection)
        {
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Removed, collection);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            // Each item removes its first equal element in mList; List<T>.Remove skips items that
            // are not present, yet both events still carry the whole collection.
            foreach(T item in collection)
                mList.Remove(item);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Removed, collection));
        }

        public void Move(int from, int to)
        {
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Moved, from, to);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            // The item is taken out before inserting, so to is an index in the shortened list: for
            // [a,b,c,d], Move(0,2) gives [b,c,a,d] and Move(3,1) gives [a,d,b,c].
            T item = mList[from];
            mList.RemoveAt(from);
            mList.Insert(to, item);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Moved, from, to));
        }

        public void Swap(int from, int to)
        {
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Swaped, from, to);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            // Exchanges the two elements in place, so Count never changes; Swap(i,i) leaves the
            // list as it is but still raises both events.
            T temp = mList[from];
            mList[from] = mList[to];
            mList[to] = temp;
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Swaped, from, to));

        }

        public virtual void Sort(IComparer<T> comparer)
        {
            // The arguments carry no indices, only the Sorted kind, so listeners must re-read the
            // list; List<T>.Sort is not stable, so equal items may change order.
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Sorted);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            mList.Sort(comparer);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Sorted));
        }

        public virtual void Sort(Comparison<T> comparision)
        {
            BindingListChangingEventArgs<T> changingEventArgs =
                    new BindingListChangingEventArgs<T>(BindingListChangeTypes.Sorted);
            OnBindingListChanging(changingEventArgs);
            if (changingEventArgs.Cancelled)
                return;

            mList.Sort(comparision);
            OnBindingListChanged(new BindingListChangedEventArgs<T>(BindingListChangeTypes.Sorted));
        }

        public int FindIndex(Predicate<T> match)
        {
            return mList.FindIndex(match);
        }

        #endregion


        /// <summary>
        /// Starts with an empty private list.
        /// </summary>
        public BindingList()
        {
            mList = new List<T>();
        }

        /// <summary>
        /// Keeps the caller's list rather than a copy, so the caller and this wrapper see the same
        /// items.
        /// </summary>
        public BindingList(List<T> list)
        {
            mList = list;
        }

        /// <summary>
        /// MultiSelectionList overrides this to update its selection before the event goes out.
        /// </summary>
        protected virtual void OnBindingListChanged(BindingListChangedEventArgs<T> args)
        {
            if (BindingListChanged != null)
                BindingListChanged(this, args);
        }

        /// <summary>
        /// A handler that sets Cancelled on args makes the calling method return before touching
        /// mList.
        /// </summary>
        protected virtual void OnBindingListChanging(BindingListChangingEventArgs<T> args)
        {
            if (BindingListChanging != null)
                BindingListChanging(this, args);
        }
    }
}

/*
 * Keeps a list of items together with a selection stored as positions into that list, and keeps
 * those positions pointing at the same items as the list is edited. After each completed change of
 * the item list, the overridden OnBindingListChanged shifts, drops or swaps entries of
 * mSelectedIndices before passing the event on, and raises one SelectedIndexChanged describing the
 * new selection. While it rewrites the index list it sets mAllowFireEvent to false, so the index
 * list's own change events are not forwarded; edits made directly through SelectedIndices or
 * SelectedItems are forwarded. SelectedItems is a view that reads items through those indices
 * instead of holding copies.
 */
using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public class MultiSelectionList<T> : BindingList<T>, IMultiSelectionList<T>
    {
        /// <summary>
        /// Each entry is an index into this list; entries keep the order in which they were
        /// selected, not list order.
        /// </summary>
        private BindingList<int> mSelectedIndices;
        private SelectedItemsWrapper mSelectedItems;

        public IListEx<int> SelectedIndices
        {
            get { return mSelectedIndices; }
        }

        public IListEx<T> SelectedItems
        {
            get { return mSelectedItems; }
        }

        public event BindingListChangedEventHandler<int> SelectedIndexChanged;

        public MultiSelectionList()
        {
            mSelectedIndices = new BindingList<int>();
            // This subscription is what lets direct edits of SelectedIndices reach
            // SelectedIndexChanged; the wrapper is handed the same index list, so both share one
            // selection.
            mSelectedIndices.BindingListChanged += new BindingListChangedEventHandler<int>(SelectedIndicesListChanged);
            mSelectedItems = new SelectedItemsWrapper(this, mSelectedIndices);
        }

        public override void Sort(IComparer<T> comparer)
        {
            // Sorting moves items, so the selection is saved as items and each is looked up again
            // after the sort; an item equal to another maps to the first one's index.
            List<T> selectedItemsSnapShot = new List<T>();
            foreach (T item in mSelectedItems)
                selectedItemsSnapShot.Add(item);


            // The index list is rebuilt with forwarding turned off, and a single Updated event
            // replaces the many clear and add events.
            mAllowFireEvent = false;
            base.Sort(comparer);

            mSelectedIndices.Clear();
            foreach (T item in selectedItemsSnapShot)
                mSelectedIndices.Add(IndexOf(item));
            mAllowFireEvent = true;

            OnSelectedIndexChanged(new BindingListChangedEventArgs<int>(BindingListChangeTypes.Updated));
        }

        public override void Sort(Comparison<T> comparision)
        {
            // The snapshot must be filled before base.Sort, since the wrapper reads items through
            // indices that sorting makes stale.
            List<T> selectedItemsSnapShot = new List<T>(mSelectedItems);

            mAllowFireEvent = false;
            base.Sort(comparision);

            mSelectedIndices.Clear();
            foreach (T item in selectedItemsSnapShot)
                mSelectedIndices.Add(IndexOf(item));
            mAllowFireEvent = true;

            OnSelectedIndexChanged(new BindingListChangedEventArgs<int>(BindingListChangeTypes.Updated));
        }

        protected virtual void OnSelectedIndexChanged(BindingListChangedEventArgs<int> args)
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, args);
        }


        /// <summary>
        /// The base mutation has already changed mList when this runs, so the adjusters see the new
        /// contents and Count.
        /// </summary>
        protected override void OnBindingListChanged(BindingListChangedEventArgs<T> args)
        {
            if (mSelectedIndices.Count <= 0)
            {
                base.OnBindingListChanged(args);
                return;
            }

            // Sorted, Updated and Replaced fall through without adjustment; the sort overrides fix
            // the selection themselves.
            switch (args.ListChangeType)
            {
                    case BindingListChangeTypes.Appended:
                    AdjustForAppended(args);
                    break;
                    case BindingListChangeTypes.Removed:
                    AdjustForRemoved(args);
                    break;
                    case BindingListChangeTypes.Inserted:
                    AdjustForInserted(args);
                    break;
                    case BindingListChangeTypes.Moved:
                    AdjustForMoved(args);
                    break;
                    case BindingListChangeTypes.Swaped:
                    AdjustForSwapped(args);
                    break;
            }

            base.OnBindingListChanged(args);
        }

        private void AdjustForSwapped(BindingListChangedEventArgs<T> args)
        {
            // These are positions in the selection, not list indices; -1 means that swapped index
            // is not selected.
            int isFromSelected = mSelectedIndices.IndexOf(args.From);
            int isToSelected = mSelectedIndices.IndexOf(args.To);

            // With selection [2,5] and Swap(2,5), the entries become [5,2], so the same two items
            // stay selected; the event reports the two selection positions.
            if (IsFound(isFromSelected) && IsFound(isToSelected))
            {
                mAllowFireEvent = false;
                mSelectedIndices[isFromSelected] = args.To;
                mSelectedIndices[isToSelected] = args.From;
                mAllowFireEvent = true;
                OnSelectedIndexChanged(
                                    new BindingListChangedEventArgs<int>(
                                        BindingListChangeTypes.Swaped,
                                        isFromSelected, isToSelected)
                                    );
            }
            else if (IsFound(isFromSelected))
            {
                // Only the source was selected, so its entry follows the item to To.
                mAllowFireEvent = false;
                mSelectedIndices[isFromSelected] = args.To;
                mAllowFireEvent = true;
                OnSelectedIndexChanged(
                                    new BindingListChangedEventArgs<int>(
                                        BindingListChangeTypes.Updated,
                                        isFromSelected)
                                    );
            }
            else if (IsFound(isToSelected))
            {
                mAllowFireEvent = false;
                mSelectedIndices[isToSelected] = args.From;
                mAllowFireEvent = true;
                OnSelectedIndexChanged(
                                    new BindingListChangedEventArgs<int>(
                                        BindingListChangeTypes.Updated,
                                        isToSelected)
                                    );
            }
        }

        private void AdjustForMoved(BindingListChangedEventArgs<T> args)
        {
            // Only entries between From and To, inclusive, can change; the moved item's entry
            // becomes To and the others shift one step back toward From. For Move(1,3) on
            // [a,b,c,d] with selection [1,3], the list becomes [a,c,d,b] and the selection [3,2],
            // still b and d.
            List<int> indicies = FindIndexBetween(args.From, args.To);
            int plusOrMinus = args.From < args.To ? -1 : +1;
            mAllowFireEvent = false;
            foreach (int index in indicies)
            {
                if (mSelectedIndices[index] == args.From)
                    mSelectedIndices[index] = args.To;
                else
                    mSelectedIndices[index] = mSelectedIndices[index] + plusOrMinus;
            }
            mAllowFireEvent = true;
            OnSelectedIndexChanged(
                                new BindingListChangedEventArgs<int>(
                                    BindingListChangeTypes.Updated,
                                     indicies)
                                );
        }

        private void AdjustForInserted(BindingListChangedEventArgs<T> args)
        {
            // The shift is only needed if some entry of the selection is at or after the insert
            // point.
            if (FindIndexBetween(args.AffectedIndex, mList.Count - 1).Count > 0)
            {
                mAllowFireEvent = false;
                // mList.Count already includes the new item, so the range runs to the last index
                // and each entry in it moves up by one; with selection [0,2] and Insert(1,x), only
                // the entry 2 becomes 3.
                List<int> affectedIndex = FindIndexBetween(args.AffectedIndex, mList.Count - 1);
                foreach (int index in affectedIndex)
                    mSelectedIndices[index] = mSelectedIndices[index] + 1;

                // The event carries the first shifted selection position and the new index values.
                List<int> indicies = FindItems(affectedIndex);
                mAllowFireEvent = true;
                OnSelectedIndexChanged(
                                    new BindingListChangedEventArgs<int>(
                                        BindingListChangeTypes.Inserted,
                                        affectedIndex[0],
                                        indicies)
                                    );
            }
        }

        private void AdjustForRemoved(BindingListChangedEventArgs<T> args)
        {
            // The removal left the list empty, so every selection entry is stale and all are
            // cleared at once.
            if (mList.Count == 0)
            {
                mSelectedIndices.Clear();
                OnSelectedIndexChanged(new BindingListChangedEventArgs<int>(BindingListChangeTypes.Removed));
                return;
            }

            // Entries at or after the removed index are found; the one equal to it pointed at the
            // removed item and is dropped, the rest move down by one, so selection [1,3] after
            // RemoveAt(1) becomes [2].
            List<int> affectedIndex = FindIndexBetween(args.AffectedIndex, mList.Count);
            int mergeFlag = -1;
            if (affectedIndex.Count > 0)
            {
                mAllowFireEvent = false;
                foreach (int index in affectedIndex)
                    if (mSelectedIndices[index] == args.AffectedIndex)
                        mergeFlag = index;
                    else
                        mSelectedIndices[index] = mSelectedIndices[index] - 1;

                // Dropping waits until after the loop so the positions in affectedIndex stay valid
                // while iterating.
                if (mergeFlag != -1)
                    mSelectedIndices.RemoveAt(mergeFlag);

                // FindItems skips positions past the shortened selection: in the example
                // affectedIndex is [0,1], but only position 0, now holding 2, is reported.
                List<int> indicies = FindItems(affectedIndex);
                mAllowFireEvent = true;
                OnSelectedIndexChanged(
                                    new BindingListChangedEventArgs<int>(
                                        BindingListChangeTypes.Removed,
                                         affectedIndex[0],
                                        indicies)
                                    );
            }
        }

        private void AdjustForAppended(BindingListChangedEventArgs<T> args)
        {
            // Appending shifts no existing index, so the selection is left as is; selected entries
            // from AffectedIndex to the last index are reported, and no event is raised when there
            // are none.
            List<int> affectedIndex = FindIndexBetween(args.AffectedIndex, mList.Count - 1);
            List<int> indicies = FindItems(affectedIndex);
            if (indicies.Count > 0)
                OnSelectedIndexChanged(new BindingListChangedEventArgs<int>(BindingListChangeTypes.Appended, indicies));
        }

        /// <summary>
        /// False while this class rewrites mSelectedIndices, so each bulk adjustment raises one
        /// summary event instead of one per entry.
        /// </summary>
        private bool mAllowFireEvent = true;
        private void SelectedIndicesListChanged(object sender, BindingListChangedEventArgs<int> args)
        {
            if (mAllowFireEvent)
                OnSelectedIndexChanged(args);
        }

        /// <summary>
        /// Returns positions in mSelectedIndices, not the stored values, for entries whose value
        /// lies in the inclusive range, with the bounds taken in either order; with selection
        /// [4,1,7], (5,1) becomes (1,5) and yields [0,1].
        /// </summary>
        private List<int> FindIndexBetween(int indexFrom, int indexTo)
        {
            List<int> indicies = new List<int>();
            if (indexFrom > indexTo)
            {
                int tmp = indexFrom;
                indexFrom = indexTo;
                indexTo = tmp;
            }
            for (int i = 0; i < mSelectedIndices.Count; ++i)
                if (mSelectedIndices[i] >= indexFrom && mSelectedIndices[i] <= indexTo)
                    indicies.Add(i);

            return indicies;
        }

        /// <summary>
        /// Turns positions back into stored list indices, skipping any position at or past the end,
        /// which occurs after an entry was dropped.
        /// </summary>
        private List<int> FindItems(List<int> affectedIndex)
        {
            List<int> indicies = new List<int>();
            foreach (int index in affectedIndex)
                if (index < mSelectedIndices.Count)
                    indicies.Add(mSelectedIndices[index]);
            return indicies;
        }

        private bool IsFound(int index)
        {
            return index >= 0;
        }


        /// <summary>
        /// Lazily maps each item to its first index in data, yielding -1 for an item not found and
        /// nothing at all when data is empty; the lookups run when the receiving method enumerates
        /// the result.
        /// </summary>
        private static IEnumerable<int> Item2IndexHelper(IMultiSelectionList<T> data, IEnumerable<T> collection)
        {
            if (data.Count > 0)
                foreach (T item in collection)
                {
                    int index = data.IndexOf(item);
                    yield return index;
                }
        }

        /// <summary>
        /// Lazily maps indices back to items, passing each to ThrowHelper before reading it; yields
        /// nothing when data is empty.
        /// </summary>
        private static IEnumerable<T> Index2ItemHelper(IMultiSelectionList<T> data, IEnumerable<int> collection)
        {
            if (data.Count > 0)
                foreach (int index in collection)
                {
                    ThrowHelper.CheckArgumentOutOfRangeT(data, index, "index");
                    {
                        yield return data[index];
                    }
                }
        }

        /// <summary>
        /// A view over the selection that stores no items, reads them as mData[index] on demand,
        /// and routes every change through the shared index list so the owner's handler sees it.
        /// </summary>
        private class SelectedItemsWrapper : IListEx<T>
        {
            private IMultiSelectionList<T> mData;
            private IBindingList<int> mSelectedIndices;

            public SelectedItemsWrapper(IMultiSelectionList<T> data, IBindingList<int> selectedIndices)
            {
                mData = data;
                mSelectedIndices = selectedIndices;
            }

            #region IList<T> Members

            public int IndexOf(T item)
            {
                // Searches from the last entry backwards, so the last matching position is
                // returned; when nothing matches, the loop exits with index at -1.
                int index = mSelectedIndices.Count;
                while ((--index) >= 0)
                    if (EqualityComparer<T>.Default.Equals(mData[mSelectedIndices[index]], item))
                        break;
                return index;
            }

            public void Insert(int index, T item)
            {
                // An item not in the list is ignored without error.
                int indexInCollection = mData.IndexOf(item);
                if (indexInCollection >= 0)
                    mSelectedIndices.Insert(index, indexInCollection);
            }

            public void RemoveAt(int index)
            {
                mSelectedIndices.RemoveAt(index);
            }

            public T this[int index]
            {
                get
                {
                    return mData[mSelectedIndices[index]];
                }
                set
                {
                    // The new value must already be in the list; its first index replaces the
                    // entry at this position.
                    int indexInCollection = mData.IndexOf(value);
                    if (indexInCollection < 0)
                        throw new ArgumentException("The item is not in MultiSelectionList");
                    ((IList<int>)mSelectedIndices)[index] = indexInCollection;
                }
            }

            #endregion

            #region ICollection<T> Members

            public void Add(T item)
            {
                mSelectedIndices.Add(mData.IndexOf(item));
            }

            public void Clear()
            {
                mSelectedIndices.Clear();
            }

            public bool Contains(T item)
            {
                return IndexOf(item) >= 0;
            }

            public void CopyTo(T[] array, int arrayIndex)
            {
                ThrowHelper.CheckArgumentNull(array, "array");
                ThrowHelper.CheckArgumentOutOfRangeT(array, arrayIndex, "arrayIndex");

                // Every selected item is copied, and writing begins at array[arrayIndex].
                int i = 0;
                int j = arrayIndex;
                while (i < mSelectedIndices.Count)
                    array[j++] = mData[mSelectedIndices[i++]];

            }

            public int Count
            {
                get { return mSelectedIndices.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public bool Remove(T item)
            {
                // IndexOf finds the last matching entry, so with duplicates that one is removed
                // first.
                int index = IndexOf(item);
                if (index < 0)
                    return false;
                mSelectedIndices.RemoveAt(index);
                return true;
            }

            #endregion

            #region IEnumerable<T> Members

            public IEnumerator<T> GetEnumerator()
            {
                // Items are read lazily; changing the selection during enumeration makes the
                // underlying List<T> enumerator throw.
                foreach (int index in mSelectedIndices)
                    yield return mData[index];
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion

            #region IBindingListEx<T> Members

            public void AddRange(IEnumerable<T> collection)
            {
                // Items become indices through Item2IndexHelper, so the index list's own range
                // methods raise the change events.
                mSelectedIndices.AddRange(Item2IndexHelper(mData, collection));
            }

            public void InsertRange(int from, IEnumerable<T> collection)
            {
                mSelectedIndices.InsertRange(from, Item2IndexHelper(mData, collection));
            }

            public void RemoveRange(IEnumerable<T> collection)
            {
                mSelectedIndices.RemoveRange(Item2IndexHelper(mData, collection));
            }

            public void ReplaceWith(IEnumerable<T> collection)
            {
                // The helper is enumerated after the index list is cleared; it reads only the item
                // list, so the clear does not affect the lookups.
                mSelectedIndices.ReplaceWith(Item2IndexHelper(mData, collection));
            }

            #endregion
        }
    }
}

/*
 * A binding list that also tracks one selected index, where -1 means none. It overrides the list's
 * change notification to shift that index after removals, inserts, moves and swaps, and it finds
 * the selected item again after sorting. OnSelectedIndexChanged raises SelectedIndexChanged
 * whenever the index is adjusted; removals and sorts raise it even when the number stays the same.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace LANDEFEN.UI.CustomControls
{
    public class SelectionList<T> :BindingList<T>,ISelectionList<T>
    {
        public event EventHandler SelectedIndexChanged;

        private int mSelectedIndex;

        public int SelectedIndex
        {
            get { return mSelectedIndex; }
            set
            {
                // The valid range is -1 through Count-1, so on an empty list only -1 is accepted.
                // Setting the current value raises no event.
                if (value < -1 || value > Count - 1)
                {
                    throw new IndexOutOfRangeException("SelectedIndex");
                }

                if (mSelectedIndex != value)
                {
                    mSelectedIndex = value;
                    OnSelectedIndexChanged();
                }
            }
        }

        public T SelectedItem
        {
            get
            {
                // Index -1 gives default(T). Any other index reads the list, so this relies on the
                // index being kept within range by the adjustments below.
                return (mSelectedIndex == -1) ? default(T) : this[mSelectedIndex];
            }
            set
            {
                // Setting a value equal to the current item does nothing. When nothing is selected
                // or the current item is null, the value is always looked up again and the event
                // is raised.
                if (SelectedItem == null || !SelectedItem.Equals(value))
                {
                    mSelectedIndex = IndexOf(value);
                    OnSelectedIndexChanged();
                }
            }
        }

        public SelectionList()
        {
            // The list starts with no selection.
            mSelectedIndex = -1;
        }

        public SelectionList(List<T> list)
            : base(list)
        {
            mSelectedIndex = -1;
        }

        protected virtual void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        protected override void OnBindingListChanged(BindingListChangedEventArgs<T> args)
        {
            // Example: with the selection at 5, removing 2 items at index 1 gives 1+2=3 <= 5, so
            // the selection becomes 3. It is then clamped to Count-1: a selection of 4 in a list
            // now 3 long becomes 2, and an emptied list gives -1.
            if (args.ListChangeType == BindingListChangeTypes.Removed)
            {
                // Items removed before the selection shift it back by their number, as an insert
                // shifts it on.
                if (args.AffectedIndex + args.AffectedItems.Count <= mSelectedIndex)
                    mSelectedIndex -= args.AffectedItems.Count;
                int tempCount = Count;
                mSelectedIndex = mSelectedIndex < tempCount ? mSelectedIndex : tempCount - 1;
                OnSelectedIndexChanged();
            }

            if (args.ListChangeType == BindingListChangeTypes.Inserted)
            {
                // An insert at or before the selection shifts it by the inserted count. Example:
                // with the selection at 2, inserting 3 items at index 2 gives 5.
                if (args.AffectedIndex <= mSelectedIndex)
                {
                    mSelectedIndex += args.AffectedItems.Count;
                    OnSelectedIndexChanged();
                }
            }

            if (args.ListChangeType == BindingListChangeTypes.Moved)
            {
                // If the moved item is the selected one, the selection follows it to To.
                if (args.From == mSelectedIndex)
                {
                    mSelectedIndex = args.To;
                    OnSelectedIndexChanged();
                    return;
                }
                else if (args.To == mSelectedIndex)
                {
                    // If an item lands on the selected slot, the selected item is pushed one step
                    // back toward From. Example: a move from 1 to 4 with the selection at 4 gives
                    // 3; a move from 6 to 2 with the selection at 2 gives 3.
                    if (args.To < args.From)
                    {
                        mSelectedIndex = args.To + 1;
                    }
                    else
                    {
                        mSelectedIndex = args.To - 1;
                    }

                    OnSelectedIndexChanged();
                    return;
                }
                else if (args.From < mSelectedIndex && mSelectedIndex < args.To)
                {
                    // The selection lies strictly between From and To in the move's direction.
                    // Example: a move from 1 to 5 with the selection at 3 gives 2.
                    mSelectedIndex--;
                    OnSelectedIndexChanged();
                }
                else if (args.To < mSelectedIndex && mSelectedIndex < args.From)
                {
                    // Example: a move from 5 to 1 with the selection at 3 gives 4.
                    mSelectedIndex++;
                    OnSelectedIndexChanged();
                }
            }

            if (args.ListChangeType == BindingListChangeTypes.Swaped)
            {
                // A swap exchanges the two positions if either one holds the selection; any other
                // selection is left unchanged.
                if (args.From == mSelectedIndex)
                {
                    mSelectedIndex = args.To;
                    OnSelectedIndexChanged();
                    return;
                }
                else if (args.To == mSelectedIndex)
                {
                    mSelectedIndex = args.From;
                    OnSelectedIndexChanged();
                    return;
                }
            }

            base.OnBindingListChanged(args);
        }

        public override void Sort(IComparer<T> comparer)
        {
            // Captures the selected item before sorting and finds its new position afterwards.
            // With no selection, it looks up default(T).
            T SelectedItemBeforeSort = SelectedItem;

            base.Sort(comparer);

            mSelectedIndex = IndexOf(SelectedItemBeforeSort);
            OnSelectedIndexChanged();
        }

        public override void Sort(Comparison<T> comparision)
        {
            T SelectedItemBeforeSort = SelectedItem;

            base.Sort(comparision);

            mSelectedIndex = IndexOf(SelectedItemBeforeSort);
            OnSelectedIndexChanged();
        }
    }
}

/*
 * Carries the column index to sort by and whether the order is ascending. Both values stay
 * settable after construction, so a handler can change them.
 */
using System;

namespace LANDEFEN.UI.CustomControls {
    public class ItemSortEventArgs : EventArgs {
        private int mSortByIndex;
        private bool mIsSortAscending;

        public int SortByIndex {
            get { return mSortByIndex; }
            set { mSortByIndex = value; }
        }

        public bool IsSortAscending {
            get { return mIsSortAscending; }
            set { mIsSortAscending = value; }
        }

        public ItemSortEventArgs(int sortByIndex, bool isSortAscending) {
            mSortByIndex = sortByIndex;
            mIsSortAscending = isSortAscending;
        }
    }
}

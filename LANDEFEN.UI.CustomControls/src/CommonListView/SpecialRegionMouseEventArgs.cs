/*
 * Event argument naming the item under a mouse action in a special region, together with a
 * Continue flag a handler can set. Continue starts false because the constructor leaves it unset.
 */
using System;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
    public class SpecialRegionMouseEventArgs : EventArgs
    {
        private ICommonListViewItem mItem;
        private bool mContinue;
        public SpecialRegionMouseEventArgs(ICommonListViewItem item)
        {
            this.mItem = item;
        }
        public ICommonListViewItem Item
        {
            get
            {
                return mItem;
            }
        }
        public bool Continue
        {
            get
            {
                return mContinue;
            }
            set
            {
                mContinue = value;
            }
        }
    }
}

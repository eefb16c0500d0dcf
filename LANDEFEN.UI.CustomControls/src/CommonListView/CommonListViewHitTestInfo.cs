/*
 * Result of a hit test on a common list view: the item hit, its index and a Direction. Item and
 * index can be reassigned, while Direction is fixed by the constructor. A HitItemInfo can be
 * attached after construction.
 */
namespace LANDEFEN.UI.CustomControls.CommonListView
{
    public class CommonListViewHitTestInfo
    {
        private int mItemIndex;
        private ICommonListViewItem mItem;
        private Direction mDirection;

        /// <summary>
        /// Not set by the constructor; null until HitItemInfo is assigned.
        /// </summary>
        CommonListViewHitTestItemInfo mHitItemInfo;

        public CommonListViewHitTestInfo(ICommonListViewItem item, int index, Direction direction)
        {
            mItem = item;
            mItemIndex = index;

            mDirection = direction;
        }

        public ICommonListViewItem Item
        {
            get
            {
                return mItem;
            }
            set
            {
                mItem = value;
            }
        }

        public int ItemIndex
        {
            get
            {
                return mItemIndex;
            }
            set
            {
                mItemIndex = value;
            }
        }

        public Direction Direction
        {
            get
            {
                return mDirection;
            }
        }

        public CommonListViewHitTestItemInfo HitItemInfo
        {
            get
            {
                return mHitItemInfo;
            }
            set
            {
                mHitItemInfo = value;
            }
        }
    }
}

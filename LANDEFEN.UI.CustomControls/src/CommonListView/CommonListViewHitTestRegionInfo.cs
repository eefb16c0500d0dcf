/*
 * Result of a hit test over a region of a common list view: an array of items plus four item
 * indexes, one per corner. The corners are stored clockwise from the top left in a four-slot
 * array, and each named property reads one slot.
 */
namespace LANDEFEN.UI.CustomControls.CommonListView
{
    public class CommonListViewHitTestRegionInfo
    {
        private ICommonListViewItem[] mItems;
        private int[] mFourCornerIndex;

        public CommonListViewHitTestRegionInfo(ICommonListViewItem[] items, int leftTop, int rightTop, int rightBottom, int leftBottom)
        {
            mItems = items;

            // Slots 0 to 3 hold left-top, right-top, right-bottom and left-bottom; the corner
            // getters rely on this order.
            mFourCornerIndex = new int[4];

            mFourCornerIndex[0] = leftTop;
            mFourCornerIndex[1] = rightTop;
            mFourCornerIndex[2] = rightBottom;
            mFourCornerIndex[3] = leftBottom;
        }

        public ICommonListViewItem[] Items
        {
            get
            {
                // Returns the array given to the constructor, not a copy, so changes to it are
                // seen by every holder.
                return mItems;
            }
        }

        public int LeftTop
        {
            get
            {
                return mFourCornerIndex[0];
            }
        }

        public int RightTop
        {
            get
            {
                return mFourCornerIndex[1];
            }
        }

        public int RightBottom
        {
            get
            {
                return mFourCornerIndex[2];
            }
        }

        public int LeftBottom
        {
            get
            {
                return mFourCornerIndex[3];
            }
        }
    }
}

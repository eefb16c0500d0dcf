using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls.CommonListView;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// An implementation of the DragAndDropData class that also includes a ViewDataItem for the dragged item
    /// </summary>
    public class CaltetroListViewDragAndDropData : DragAndDropData
    {
        /// <summary>
        /// The viewItems that were being dragged, saved so that the Content Management Focus can decide what operation to perform
        /// </summary>
        ICommonListViewItem[] mItems = null;

        /// <summary>
        /// The Constructor
        /// </summary>
        /// <param name="items">The items being dragged</param>
        /// <param name="contentType">The type of item being dragged</param>
        /// <param name="source">The source of the drag</param>
        public CaltetroListViewDragAndDropData(ICommonListViewItem[] items, System.Type contentType, object source) : base(contentType, source)
        {
            // The array is kept as given, not copied.
            mItems = items;
        }

        /// <summary>
        /// Return the items that were dragged
        /// </summary>
        public ICommonListViewItem[] DraggingItems
        {
            get
            {
                return mItems;
            }
        }
    }
}

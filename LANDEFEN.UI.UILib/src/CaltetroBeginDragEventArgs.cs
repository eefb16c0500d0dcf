using System;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls.CommonListView;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Arguments for dragging
    /// </summary>
    public class CaltetroBeginDragEventArgs : BeginDragEventArgs
    {
        #region Members
        
        /// <summary>
        /// The type of data being dragged
        /// </summary>
        private String mDragDataType = null;

        /// <summary>
        /// The data being dragged
        /// </summary>
        private DragAndDropData mDragAndDropData = null;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mouseDownPosition">The coordinates of the mouse where the drag was initiated</param>
        /// <param name="items">The items being dragged</param>
        public CaltetroBeginDragEventArgs(System.Drawing.Point mouseDownPosition, ICommonListViewItem[] items) : base(mouseDownPosition, items)
        {

        }

        #region Properties

        /// <summary>
        /// The data type being dragged
        /// </summary>
        public String DragDataType
        {
            // Null until the drag handler sets it.
            get
            {
                return mDragDataType;
            }
            set
            {
                mDragDataType = value;
            }
        }

        /// <summary>
        /// The drag and drop data
        /// </summary>
        public DragAndDropData DragAndDropData
        {
            // Null until the drag handler sets it; nothing here builds it.
            get
            {
                return mDragAndDropData;
            }

            set
            {
                mDragAndDropData = value;
            }
        }
        #endregion
    }
}

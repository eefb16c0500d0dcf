/*
 * Event argument types that pass list items, names, positions and drag-drop effects between a
 * CommonListView and its handlers. Most are read-only and filled once by their constructor. Some
 * also expose writable values that a handler can set and the raiser can read back after the event:
 * the rename names and action, the drag effects and the reorder flag. The drag-related types hold
 * the ICommonListViewItem array reference exactly as it was passed in.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
    /// <summary>
    /// Carries the rename of one item. OriginalName and NewName are both writable, so a handler can
    /// change either one before the raiser reads them back, while Item always stays the item given
    /// to the constructor.
    /// </summary>
    public class CommonListViewRenameEventArgs : EventArgs
    {
        string mOriginalName;
        string mNewName;
        ICommonListViewItem mItem;
        public CommonListViewRenameEventArgs(string orgName, string newName, ICommonListViewItem item)
        {
            this.mOriginalName = orgName;
            this.mNewName = newName;
            this.mItem = item;
        }
        public ICommonListViewItem Item
        {
            get
            {
                return this.mItem;
            }
        }
        public string OriginalName
        {
            get
            {
                return this.mOriginalName;
            }
            set
            {
                mOriginalName = value;
            }
        }
        public string NewName
        {
            get 
            {
                return this.mNewName;
            }
            set
            {
                this.mNewName = value;
            }
        }

        /// <summary>
        /// The constructor does not set this, so it keeps the enum's zero value until a handler or
        /// the raiser assigns it.
        /// </summary>
        RenameAction mRenameAction;
        public RenameAction RenameAction
        {
            get
            {
                return mRenameAction;
            }
            set
            {
                this.mRenameAction = value;
            }
        }
    }

    /// <summary>
    /// Passes on the ViewOptions2 value given at construction and offers no way to change it.
    /// </summary>
    public class ViewOptionsChangedEventArgs : EventArgs
    {
        private ViewOptions2 mCurrentOptions;
        public ViewOptionsChangedEventArgs(ViewOptions2 viewOptions)
        {
            mCurrentOptions = viewOptions;
        }

        public ViewOptions2 CurrentOptions
        {
            get
            {
                return mCurrentOptions;
            }
        }
    }

    public class CommonListViewItemEventArgs : EventArgs
    {
        private ICommonListViewItem mItem;
        public CommonListViewItemEventArgs(ICommonListViewItem item)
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
    }

    /// <summary>
    /// Holds the items that were being dragged when the drag ended, as the same array reference
    /// that was passed in.
    /// </summary>
    public class EndDragEventArgs : EventArgs
    {
        ICommonListViewItem[] mDraggingItems;
        public EndDragEventArgs(ICommonListViewItem[] items)
        {
            mDraggingItems = items;
        }
        public ICommonListViewItem[] DraggingItems
        {
            get
            {
                return this.mDraggingItems;
            }
        }

    }
    
    public class ContentItemClickArgs : EventArgs
    {
        ICommonListViewItem mItem;
        public ContentItemClickArgs(ICommonListViewItem item)
        {
            mItem = item;
        }
        public ICommonListViewItem Item
        {
            get
            {
                return mItem;
            }
        }
    }

    /// <summary>
    /// Describes a drop: SrcItems are the dragged items and DstItem is the item they were dropped
    /// onto.
    /// </summary>
    public class DropOnItemEventArgs : EventArgs
    {
        private ICommonListViewItem[] mSrcItems;
        private ICommonListViewItem mDstItem;
         public DropOnItemEventArgs(ICommonListViewItem[] srcItems, ICommonListViewItem dstItem)
         {
             this.mSrcItems = srcItems;
             this.mDstItem = dstItem;
         }


         public ICommonListViewItem[] SrcItems
         {
             get
             {
                 return mSrcItems;
             }
         }
         public ICommonListViewItem DstItem
         {
             get
             {
                 return mDstItem;
             }
         }
    }

    /// <summary>
    /// Asks a handler which effect to use while dragging over DstItem. AllowedEffect is fixed by
    /// the raiser, and Effect starts as None, so a handler that leaves Effect untouched reports
    /// None.
    /// </summary>
    public class DragOverItemEventArgs : EventArgs
    {
        private ICommonListViewItem[] mSrcItems;
        private ICommonListViewItem mDstItem;
        private DragDropEffects mAllowedEffect;
        private DragDropEffects mEffects;

        public DragOverItemEventArgs(ICommonListViewItem[] srcItems, ICommonListViewItem dstItem,
            DragDropEffects allowedEffect)
        {
            mSrcItems = srcItems;
            mDstItem = dstItem;
            mAllowedEffect = allowedEffect;
            mEffects = DragDropEffects.None;
        }

        public ICommonListViewItem[] SrcItems
        {
            get
            {
                return mSrcItems;
            }
        }
        public ICommonListViewItem DstItem
        {
            get
            {
                return mDstItem;
            }
        }
        public DragDropEffects AllowedEffect
        {
            get
            {
                return mAllowedEffect;
            }
        }
        public DragDropEffects Effect
        {
            get
            {
                return mEffects;
            }
            set
            {
                mEffects = value;
            }

        }
    }

    /// <summary>
    /// Sent when a drag starts from MouseDownPosition with the given items. The constructor does
    /// not set Effects, so it starts as DragDropEffects.None (value 0) until a handler picks the
    /// effects for the drag.
    /// </summary>
    public class BeginDragEventArgs : EventArgs
    {
        private DragDropEffects mEffects;
        private Point mMouseDownPosition;
        private ICommonListViewItem[] mDraggingItems;
        public BeginDragEventArgs(Point mouseDownPosition, ICommonListViewItem[] items)
        {
            mMouseDownPosition = mouseDownPosition;
            mDraggingItems = items;
        }

        public Point MouseDownPosition
        {
            get
            {
                return mMouseDownPosition;
            }
        }
        public ICommonListViewItem[] DraggingItems
        {
            get
            {
                return mDraggingItems;
            }
        }

        public DragDropEffects Effects
        {
            get
            {
                return mEffects;
            }
            set
            {
                mEffects = value;
            }

        }
    }

    /// <summary>
    /// Offers a pending move of the dragged items to TargetIndex. Reorder starts true, so the move
    /// stays requested unless a handler sets Reorder to false.
    /// </summary>
    public class ItemReorderEventArgs : EventArgs
    {
        private ICommonListViewItem[] mDraggingItems;
        private int mTargetIndex;
        private bool mReorder;
        
        public ItemReorderEventArgs(ICommonListViewItem[] draggingItems, int targetIndex)
        {
            mDraggingItems = draggingItems;
            mTargetIndex = targetIndex;
            mReorder = true;
        }
        public int TargetIndex
        {
            get
            {
                return mTargetIndex;
            }
        }
        public bool Reorder
        {
            get
            {
                return mReorder;
            }
            set
            {
                mReorder = value;
            }
        }
        public ICommonListViewItem[] DraggingItems
        {
            get
            {
                return mDraggingItems;
            }
        }
    }

    /// <summary>
    /// Reports a finished reorder with the items that moved and their StartIndex and EndIndex, all
    /// read-only.
    /// </summary>
    public class ItemReorderedEventArgs : EventArgs
    {
        private ICommonListViewItem[] mDraggingItems;
        private int mStartIndex;
        private int mEndIndex;
        
        public ItemReorderedEventArgs(ICommonListViewItem[] draggingItems, int startIndex, int endIndex)
        {
            mDraggingItems = draggingItems;
            mStartIndex = startIndex;
            mEndIndex = endIndex;
        }
        public ICommonListViewItem[] DraggingItems
        {
            get
            {
                return mDraggingItems;
            }
        }

        public int StartIndex
        {
            get
            {
                return mStartIndex;
            }
        }

        public int EndIndex
        {
            get
            {
                return mEndIndex;
            }
        }
    }
}

/*
 * Adds drag-and-drop reordering and drop-on-item support to a common list view. StartDrag packages
 * the dragged items into a data object keyed by a type string and stores that string in
 * DragDataType. While the drag runs, the overridden drag events pass to an inner drop target. The
 * target reads items back only under DragDataType, keeps an InsertionMark drawn between items, and
 * raises DragOverItem, DropOnItem or ItemReorder. A one-time idle handler also reads every item's
 * image on the main window's thread.
 */
using System;
using System.Collections.Generic;
using LANDEFEN.UI.CustomControls.CommonListView;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// List view whose drop handling is done by an owned ListViewDropTarget, which shares this
    /// control's InsertionMark and DragDataType.
    /// </summary>
    public class CaltetroListView : LANDEFEN.UI.CustomControls.CommonListView.CommonListView
    {
        #region ListViewDropTarget

        /// <summary>
        /// Called directly from the control's drag overrides, with each event forwarded after the
        /// base handler runs.
        /// </summary>
        internal class ListViewDropTarget : System.Windows.Forms.IDropTarget
        {
            #region IDropTarget Members

            /// <summary>
            /// A drop on an enabled item raises DropOnItem, and a drop on a disabled item does
            /// nothing. A drop on empty space raises ItemReorder with the index the last drag-over
            /// left in the mark, which can be -1.
            /// </summary>
            public void OnDragDrop(System.Windows.Forms.DragEventArgs e)
            {
                InsertionMark mark = mListview.InsertionMark;
                List<ICommonListViewItem> draggingItems = GetContentItems(e);

                if ((draggingItems != null) &&
                    (draggingItems.Count > 0))
                {
                    System.Drawing.Point localPoint =
                        mListview.PointToClient(new System.Drawing.Point(e.X, e.Y));
                    ICommonListViewItem item = mListview.ActiveViewMode.CommonListViewUI.HitTest(localPoint).Item;

                    if (item != null)
                    {
                        if (item.Enabled == true)
                        {
                            DropOnItemEventArgs dropOnEventArgs = new DropOnItemEventArgs(draggingItems.ToArray(), item);
                            mListview.OnDropOnItem(dropOnEventArgs);
                        }
                    }
                    else
                    {
                        ItemReorderEventArgs reorderEventArgs = new ItemReorderEventArgs(draggingItems.ToArray(), mark.InsertIndex);
                        mListview.OnItemReorder(reorderEventArgs);
                    }
                }
            }

            /// <summary>
            /// Never returns null. When DragDataType is null or the data holds nothing under that
            /// format, the list is empty and the drag events ignore the drag.
            /// </summary>
            private List<ICommonListViewItem> GetContentItems(System.Windows.Forms.DragEventArgs drgevent)
            {
                List<ICommonListViewItem> items = new List<ICommonListViewItem>();
                if (mListview.DragDataType != null)
                {
                    object obj = drgevent.Data.GetData(mListview.DragDataType);
                    // A direct cast, so data of this format that is not
                    // CaltetroListViewDragAndDropData throws here.
                    CaltetroListViewDragAndDropData data = (CaltetroListViewDragAndDropData)obj ;
                    if (data != null)
                    {
                        items.AddRange(data.DraggingItems);
                    }
                }
                return items;
            }

            public void OnDragEnter(System.Windows.Forms.DragEventArgs e)
            {

            }

            public void OnDragLeave(EventArgs e)
            {
                // Removes the mark from the screen when the cursor leaves, so no stale marker
                // remains.
                mListview.InsertionMark.Erase();
            }

            public void OnDragOver(System.Windows.Forms.DragEventArgs e)
            {
                List<ICommonListViewItem> draggingItems = GetContentItems(e);

                if ( draggingItems == null || draggingItems.Count == 0 )
                {
                    return;
                }

                InsertionMark mark = mListview.InsertionMark;
                System.Drawing.Point localPoint = mListview.PointToClient(new System.Drawing.Point(e.X, e.Y));
                ICommonListViewItem hitItem = mListview.ActiveViewMode.CommonListViewUI.HitTest(localPoint).Item;

                if( hitItem != null )
                {
                    // Hovering an item means dropping onto it, so any gap marker is erased and the
                    // index reset to -1.
                    mListview.InsertionMark.Erase();
                    mark.InsertIndex = -1;

                    // Dropping an item onto itself or onto a disabled item is refused.
                    if ( (mListview.DraggingItemIndex == mListview.Items.IndexOf(hitItem))
                        || (hitItem.Enabled == false) )
                    {
                        e.Effect = System.Windows.Forms.DragDropEffects.None;
                        return;
                    }

                    DragOverItemEventArgs arg =
                        new DragOverItemEventArgs(draggingItems.ToArray() ,
                                                    hitItem , e.AllowedEffect);
                    // Handlers of DragOverItem decide the effect. It starts as the source's
                    // allowed effects.
                    mListview.OnDragOverItem(arg);
                    e.Effect = arg.Effect;
                }
                else
                {
                    // Keeps the previous index so the mark drawn at that position can be erased
                    // later.
                    int insertIndex = mark.InsertIndex;

                    mListview.ActiveViewMode.CommonListViewUI.CalculateInsertionMark(mark, localPoint);
                    int newInsertIndex = mListview.InsertionMark.InsertIndex;
                    // A gap just before or just after the dragged item leaves the order unchanged.
                    // With the dragged item at index 3, new indices 3 and 4 are both refused.
                    if (newInsertIndex == mListview.DraggingItemIndex || newInsertIndex == mListview.DraggingItemIndex + 1)
                    {
                        // Restores the previous index briefly so Erase removes the mark where it
                        // was actually drawn.
                        mark.InsertIndex = insertIndex;
                        mark.Erase();
                        mark.InsertIndex = -1;

                        e.Effect = System.Windows.Forms.DragDropEffects.None;
                        return;
                    }

                    e.Effect = System.Windows.Forms.DragDropEffects.Move;
                    // Redraws only when the gap changed. The old index is set back to erase the
                    // old mark, then the new index is set and drawn.
                    if (insertIndex != mark.InsertIndex)
                    {
                        int oldInsertIndex = mark.InsertIndex;
                        mark.InsertIndex = insertIndex;
                        mListview.InsertionMark.Erase();

                        mark.InsertIndex = oldInsertIndex;
                        mListview.InsertionMark.Draw();
                    }
                }
                
            }

            #endregion

            

            public ListViewDropTarget(CaltetroListView listview)
            {
                mListview = listview;
            }

            private CaltetroListView mListview;
        }

        #endregion

        /// <summary>
        /// Shared with the drop target, which reads and sets InsertIndex while a drag is in
        /// progress.
        /// </summary>
        internal InsertionMark InsertionMark
        {
            get
            {
                return mInsertionMark;
            }
        }

        /// <summary>
        /// Data format name under which dragged items are stored and looked up. StartDrag sets it
        /// to null when a drag finishes.
        /// </summary>
        public string DragDataType 
        {
            get 
            { 
                return mDragDataType;
            }
            set
            {
                mDragDataType = value;
            }

        }
        public CaltetroListView()
            : base()
        {
            mInsertionMark = new InsertionMark(this);
            mListViewDropTarget = new ListViewDropTarget(this);
            // Without AllowDrop, WinForms would not raise the drag events that feed the drop
            // target.
            this.AllowDrop = true;

        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            
            if (!DesignMode)
            {
                // Skipped in the designer, where no thread manager events should be hooked.
                Core.ThreadManager.ProcessIdle += new ProcessIdleHandler(ThreadManager_ProcessIdle);
            }
        }

        /// <summary>
        /// Runs on the first idle after the control is created, then unsubscribes itself. A fresh
        /// delegate with the same target and method still matches for removal.
        /// </summary>
        void ThreadManager_ProcessIdle(object sender, EventArgs args)
        {
            System.Windows.Forms.MethodInvoker forceLoadMethod = null;

            if( App.DisplayManager.MainWindow != null )
            {
                try
                {
                    App.DisplayManager.MainWindow.Invoke( forceLoadMethod ?? (forceLoadMethod = delegate()
                    {
                        // Reads each item's ItemImage on the main window's thread and discards it,
                        // so every image getter runs once.
                        foreach( AContentItem item in Items )
                        {
                            System.Drawing.Image itemImage = item.ItemImage;
                        }
                    }) );

                }
                catch( System.InvalidOperationException )
                {
                    // working in a low memory environment, window handle not created, 
                    // ignore exception and move on...
                }
            }

            Core.ThreadManager.ProcessIdle -= new ProcessIdleHandler(ThreadManager_ProcessIdle);
        }

        protected override void StartDrag()
        {
            SuspendSelectedIndexChanged();

            // Starts from the selected items and adds the item under the mouse, selecting it, when
            // the drag began on an unselected item.
            ICommonListViewItem[] draggingItems = DraggingItems;

            List<ICommonListViewItem> items = new List<ICommonListViewItem>(DraggingItems);
            if (!items.Contains(DraggingItem))
            {
                DraggingItem.Selected = true;
                items.Add(DraggingItem);
                 draggingItems = items.ToArray();
            } 
                
            CaltetroBeginDragEventArgs arg = new CaltetroBeginDragEventArgs(MouseDownPosition, draggingItems);
            arg.DragAndDropData = new CaltetroListViewDragAndDropData(draggingItems, typeof(ICommonListViewItem), this);
            // The format key is the runtime type name of the first dragged item.
            arg.DragDataType = draggingItems[0].GetType().ToString();

            // Walks the current DraggingItems again to confirm each item is still in the list.
            foreach (ICommonListViewItem item in DraggingItems)
            {
                if (!Items.Contains(item))
                {// the content item has been removed in item dragging handler. No following actions.
                    ResumeSelectedIndexChanged();
                    return;
                }
            }

            mInsertionMark.InsertIndex = -1;
            // Handlers of BeginDrag may change the data, the format key and the allowed effects
            // before the drag starts.
            OnBeginDrag(arg);

            {
                System.Windows.Forms.DataObject d = new System.Windows.Forms.DataObject();
                d.SetData(arg.DragDataType, arg.DragAndDropData);
                // mDragging is true only while App.DoDragDrop runs.
                mDragging = true;
                
                App.DoDragDrop(this, d, arg.Effects);
                mDragging = false;
                EndDragEventArgs endArg = new EndDragEventArgs(draggingItems);
                OnEndDrag(endArg);
                // A drag of a single item ends by raising ItemClicked for that item.
                if (draggingItems.Length == 1)
                {
                    CommonListViewItemEventArgs e = new CommonListViewItemEventArgs(draggingItems[0]);
                    OnItemClicked(this, e);
                }
                
                DragDataType = null ;
                ResumeSelectedIndexChanged();
            }

            
        }
        protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            mListViewDropTarget.OnDragDrop(drgevent);
        }
        protected override void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            mListViewDropTarget.OnDragEnter(drgevent);
        }
        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            mListViewDropTarget.OnDragLeave(e);
        }
        protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            mListViewDropTarget.OnDragOver(drgevent);
        }

        /// <summary>
        /// Created in the constructor and kept for the control's lifetime.
        /// </summary>
        private ListViewDropTarget mListViewDropTarget;
        private InsertionMark mInsertionMark;
        private string mDragDataType;
    }
}

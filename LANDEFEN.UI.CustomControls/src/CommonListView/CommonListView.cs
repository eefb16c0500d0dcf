/*
 * Implements a custom-drawn list control that keeps its items and their selection in a
 * MultiSelectionList. It hands layout, painting, hit testing, item geometry and arrow-key
 * navigation to the UI objects of the active ViewMode, which are built from the AViewModeDesc
 * selected in ViewModes. Mouse, wheel, key and drag input comes into the control, is hit-tested
 * through that view UI, and turns into selection changes and the control's own events. A suspend
 * flag batches selection notifications so that a whole press-to-release or key gesture raises
 * SelectedIndexChanged once. Four WinForms timers drive the hover tooltip, rubber-band
 * auto-scroll, drag auto-scroll and delayed rename, and BeginUpdate/EndUpdate suppress painting
 * and restore scroll positions around bulk changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonListView {
    using Control = System.Windows.Forms.Control;
    
    /// <summary>
    /// This class is the principle control of CommonListView.
    /// </summary>
    public class CommonListView:Control
    {
        #region Event

        /// <summary>
        /// Rename event, which is triggered when item is renamed.
        /// </summary>
        public event RenamingEventHandler ItemRenaming;

        /// <summary>
        /// This event is triggered when the mouse cursor moves in the special region of an item.
        /// </summary>
        public event SpecialRegionMouseEventHandler SpecialRegionMouseMove; 
    
        /// <summary>
        /// This event is triggered when the mouse button down event is fired in the special region of an item.
        /// </summary>
        public event SpecialRegionMouseEventHandler SpecialRegionMouseDown; 

        /// <summary>
        /// This event is triggered when the mouse button up is fired in the special region of an item.
        /// </summary>
        public event SpecialRegionMouseEventHandler SpecialRegionMouseUp; 

        /// <summary>
        /// This event is triggered when the mouse wheel is rotated in the special region of an item.
        /// </summary>
        public event SpecialRegionMouseEventHandler SpecialRegionMouseWheel; 
    
        #endregion
        #region Event Routers

        #region Begin Drag

        /// <summary>
        /// Backing delegate for BeginDrag. It is a field rather than a field-like event so
        /// OnBeginDrag can invoke it and the nested DragDropAnimationFeedback can subscribe to it
        /// directly, which is how the drag thumbnail is created.
        /// </summary>
        BeginDragEventHandler mBeginDragEventHandler;
        /// <summary>
        /// Begin drag, drag the items.
        /// </summary>
        public event BeginDragEventHandler BeginDrag
        {
            add
            {
                mBeginDragEventHandler += value;
            }
            remove
            {
                mBeginDragEventHandler -= value;
            }
        }
        #endregion

        #region End Drag event

        /// <summary>
        /// Backing delegate for EndDrag, invoked by OnEndDrag after DoDragDrop returns.
        /// DragDropAnimationFeedback subscribes here directly so it can close its thumbnail form
        /// when the drag finishes.
        /// </summary>
        EndDragEventHandler mEndDragEventHandler;
        /// <summary>
        /// End drag event, ends the draging.
        /// </summary>
        public event EndDragEventHandler EndDrag
        {
            add
            {
                mEndDragEventHandler += value;
            }
            remove
            {
                mEndDragEventHandler -= value;
            }
        }
        #endregion

        #region Drag over item event

        /// <summary>
        /// Backing delegate for DropOnItem, invoked through OnDropOnItem. Handlers receive only the
        /// event args and no sender.
        /// </summary>
        DropOnItemEventHandler mDropOnItemEventHandler;
        /// <summary>
        /// Drop event, drops items.
        /// </summary>
        public event DropOnItemEventHandler DropOnItem
        {
            add
            {
                mDropOnItemEventHandler += value;
            }
            remove
            {
                mDropOnItemEventHandler -= value;
            }
        }
        #endregion

        #region Drag Over event

        /// <summary>
        /// Backing delegate for DragOverItem, invoked through OnDragOverItem with the args only.
        /// </summary>
        DragOverItemEventHandler mDragOverItemEventHandler;
        /// <summary>
        /// Drag over items event.
        /// </summary>
        public event DragOverItemEventHandler DragOverItem
        {
            add
            {
                mDragOverItemEventHandler += value;
            }
            remove
            {
                mDragOverItemEventHandler -= value;
            }
        }
        #endregion

        #region Reorder event

        /// <summary>
        /// Backing delegate for ItemReorder. OnItemReorder calls these handlers first and then
        /// moves the items itself only if the args still have Reorder set, so a handler can veto
        /// the move.
        /// </summary>
        ItemReorderEventHandler mItemReorderEventHandler;
        /// <summary>
        /// Reorder event.
        /// </summary>
        public event ItemReorderEventHandler ItemReorder
        {
            add
            {
                mItemReorderEventHandler += value;
            }
            remove
            {
                mItemReorderEventHandler -= value;
            }
        }
        #endregion

        #region Reordered event

        /// <summary>
        /// Backing delegate for ItemReordered, raised at the end of DoItemReorderInternal after
        /// Items has been rebuilt and the moved items reselected.
        /// </summary>
        ItemReorderedEventHandler mItemReorderedEventHandler;
        /// <summary>
        /// Reordered event, happens after the items have been reordered.
        /// </summary>
        public event ItemReorderedEventHandler ItemReordered
        {
            add
            {
                mItemReorderedEventHandler += value;
            }
            remove
            {
                mItemReorderedEventHandler -= value;
            }
        }
        #endregion

        #region View options changed

        /// <summary>
        /// Backing delegate for ViewOptionsChanged. In this class it is raised from
        /// DoIconSizeChange after a Ctrl+wheel step has changed the selected icon size.
        /// </summary>
        ViewOptionsChangedEventHandler 
        mViewOptionsChangedEventHandler;
        /// <summary>
        /// <see cref="ViewOptions"/>'s value is changed.
        /// </summary>
        public event ViewOptionsChangedEventHandler ViewOptionsChanged
        {
            add
            {
                mViewOptionsChangedEventHandler += value;
            }
            remove
            {
                mViewOptionsChangedEventHandler -= value;
            }
        }
        #endregion

        #region Public event handlers
        /// <summary>
        /// The event is fired when the mouse cursor hovers on some item.
        /// </summary>
        public event CommonListViewItemEventHandler ItemHovered;

        /// <summary>
        /// Called from OnMouseMove each time the hovered item changes to a non-null item. The
        /// sender passed there is this control.
        /// </summary>
        internal void OnItemHovered(object sender,CommonListViewItemEventArgs e) {
            if (ItemHovered!=null) {
                ItemHovered(sender,e);
            }
        }    

        /// <summary>
        /// The event is fired when some item is clicked.
        /// </summary>
        public event CommonListViewItemEventHandler ItemClicked;

        /// <summary>
        /// Called from OnMouseClick, and only for a left-button click on an enabled item.
        /// </summary>
        protected void OnItemClicked(object sender,CommonListViewItemEventArgs e) {
            if (ItemClicked!=null) {
                ItemClicked(sender,e);
            }
        }
    
        /// <summary>
        /// The item is double clicked.
        /// </summary>
        public event CommonListViewItemEventHandler ItemDoubleClicked;

        /// <summary>
        /// Raised both by a left double-click on an enabled item and by EnterKeySupport, so
        /// handlers cannot tell the Enter key from a double-click.
        /// </summary>
        internal void OnItemDoubleClicked(object sender,CommonListViewItemEventArgs e) {
            if (ItemDoubleClicked!=null) {
                ItemDoubleClicked(sender,e);
            }
        }
        #endregion

        #region Index changed

        /// <summary>
        /// Public SelectedIndexChanged subscribers are kept here and not on mList. They are
        /// therefore reached only through MaybeTriggerSelectedIndexChanged, which holds
        /// notifications back while a gesture has them suspended and then raises one Updated
        /// notification.
        /// </summary>
        BindingListChangedEventHandler<int>
        mSelectedIndexChangedEventHandlers;

        public event BindingListChangedEventHandler<int>
        SelectedIndexChanged
        {
            add
            {
                mSelectedIndexChangedEventHandlers+=value;
            }
            remove
            {
                mSelectedIndexChangedEventHandlers-=value;
            }
        }

        /// <summary>
        /// Handlers are attached straight to mList's event, so unlike SelectedIndexChanged they see
        /// every individual selection change as it happens, including the many small ones inside a
        /// single mouse gesture.
        /// </summary>
        public event BindingListChangedEventHandler<int>
        PreviewSelectedIndexChanged
        {
            add
            {
                mList.SelectedIndexChanged += value;
            }
            remove
            {
                mList.SelectedIndexChanged -= value;
            }
        }

        /// <summary>
        /// Forwards to mViewModeList's event. The control's own ActiveViewModeChangedHandler, which
        /// rebuilds mActiveViewMode, was subscribed to the same event in InitializeData before any
        /// external handler could be added.
        /// </summary>
        public event EventHandler ActiveViewModeChanged
        {
            add
            {
                mViewModeList.SelectedIndexChanged += value;
            }
            remove
            {
                mViewModeList.SelectedIndexChanged -= value;
            }
        }

        /// <summary>
        /// In this class it is called only from MaybeTriggerSelectedIndexChanged, always with an
        /// Updated args object that names no affected indexes, so handlers must read SelectedItems
        /// or SelectedIndices to learn the new selection.
        /// </summary>
        protected virtual void OnSelectedIndexChanged(BindingListChangedEventArgs<int> args)
        {
            if (mSelectedIndexChangedEventHandlers != null)
            {
                mSelectedIndexChangedEventHandlers(this, args);
            }
        }

        /// <summary>
        /// Handlers receive the args only. OnItemEndEdit reads RenameAction and NewName back from
        /// the same object after this returns, so handlers answer by mutating it.
        /// </summary>
        protected virtual void OnItemRenaming(CommonListViewRenameEventArgs e)
        {

            if (ItemRenaming != null) {
                ItemRenaming(e);
            }
        }

        protected virtual void OnBeginDrag(BeginDragEventArgs e)
        {
            if (mBeginDragEventHandler != null)
            {
                mBeginDragEventHandler(e);
            }
        }

        protected virtual void OnEndDrag(EndDragEventArgs e)
        {
            if (mEndDragEventHandler != null)
            {
                mEndDragEventHandler(e);
            }
        }

        protected virtual void OnDropOnItem(DropOnItemEventArgs e)
        {
            if (mDropOnItemEventHandler != null)
            {
                mDropOnItemEventHandler(e);
            }
        }

        protected virtual void OnDragOverItem(DragOverItemEventArgs e)
        {
            if (mDragOverItemEventHandler != null)
            {
                mDragOverItemEventHandler(e);
            }
        }

        /// <summary>
        /// Handlers run before the built-in move. If any of them clears Reorder on the args,
        /// DoItemReorderInternal is skipped and ItemReordered is not raised.
        /// </summary>
        protected virtual void OnItemReorder(ItemReorderEventArgs e)
        {
            if (mItemReorderEventHandler != null)
            {
                mItemReorderEventHandler(e);
            }
            if (e.Reorder)
            {
                DoItemReorderInternal(e);
            }
        }

        protected virtual void OnItemReordered(ItemReorderedEventArgs e)
        {
            if (mItemReorderedEventHandler != null)
            {
                mItemReorderedEventHandler(e);
            }
        }

        protected virtual void OnViewOptionsChanged(ViewOptionsChangedEventArgs args)
        {
            if (mViewOptionsChangedEventHandler != null)
            {
                mViewOptionsChangedEventHandler(args);
            }
        }
        #endregion
        #endregion

        #region views related fields

        /// <summary>
        /// Pairs a view description with the two UI objects it creates for one control: the
        /// list-level UI (layout, painting, hit testing, navigation, scrolling) and the per-item UI
        /// (item size, text bounds, drawing one item). ActiveViewModeChangedHandler disposes the
        /// current instance and builds a new one whenever the ViewModes selection changes.
        /// </summary>
        public class ViewMode:IDisposable
        {
            /// <summary>
            /// A view description whose UI objects draw nothing, hit no item and report empty
            /// bounds. The control runs on it while no real view mode is selected, so the many
            /// calls through ActiveViewMode.CommonListViewUI need no null checks.
            /// </summary>
            private class NullViewModeDesc:AViewModeDesc
            {
                private class NullCommonListViewUI:ACommonListViewUI 
                {
                    public NullCommonListViewUI(CommonListView parent):base(parent){}
                    /// <summary>
                    /// Always -1, which SelectOneItemKeySupport's range check rejects, so arrow and
                    /// paging keys change nothing in this mode.
                    /// </summary>
                    public override int NextIndex (int index, Keys key)
                    {
                        return -1;
                    }
                    public override void OnDraw(PaintEventArgs e)
                    {
                    }
                    public override void OnScrolled(ScrollEventArgs e)
                    {
                    }
                    public override void InvalidateItems(int[] indecis)
                    {
                    }
                    public override void DrawItems(int[] indecis)
                    {
                    }
                    public override Image OnDrawThumbnail (Point point, IList<int> indecis)
                    {
                        return null;
                    }
                    public override void DoLayout()
                    {
                    }
                    public override ICommonListViewItem SimpleHitTest(Point point)
                    {
                        return null;
                    }
                    /// <summary>
                    /// No item, index -1 and Direction.None, so every mouse handler takes its
                    /// "pressed on blank space" branch.
                    /// </summary>
                    public override CommonListViewHitTestInfo HitTest(Point point)
                    {
                        return new CommonListViewHitTestInfo(null, -1,Direction.None);
                    }
                    public override CommonListViewHitTestRegionInfo 
                    HitTestRegion(Rectangle rect)
                    {
                        // An empty item array and -1 for all four corner indexes. With no modifier
                        // key held, DoMultiSelect therefore clears the selection when a rubber
                        // band is dragged in this mode.
                        return new CommonListViewHitTestRegionInfo(
                        new ICommonListViewItem[0],-1,-1,-1,-1);
                    }
                    public override Rectangle GetItemTextBound(ICommonListViewItem item)
                    {
                        return Rectangle.Empty;
                    }
                    public override Rectangle GetItemBound (ICommonListViewItem item)
                    {
                        return Rectangle.Empty;
                    }
                    public override void EnsureVisible (ICommonListViewItem item)
                    {
                    }
                    public override void CalculateInsertionMark(InsertionMark insertionMark, Point location)
                    {
                    }
                }
                private class NullItemViewUI:AItemViewUI 
                {
                    public NullItemViewUI(CommonListView parent):base(parent){}
                    public override Size ItemSize (Size iconSize, Font font)
                    {
                        return new Size(0,0);
                    }
                    public override Rectangle GetItemTextBound(Rectangle rect)
                    {
                        return new Rectangle(0,0,0,0);
                    }
                    public override void DrawItem (Graphics g, ICommonListViewItem item, Rectangle r)
                    {
                    }
                }
                /// <summary>
                /// The ID would be the key in the static view-mode registry. The empty UIName gives
                /// this mode no visible label.
                /// </summary>
                public override string ID
                {
                    get
                    {
                        return "NullMode";
                    }
                }

                public override string UIName
                {
                    get
                    {
                        return String.Empty;
                    }
                }

                public override ACommonListViewUI GetCommListViewUI (CommonListView parent)
                {
                    return new NullCommonListViewUI(parent);
                }

                public override AItemViewUI GetItemViewUI (CommonListView parent)
                {
                    return new NullItemViewUI(parent);
                }
            }

            /// <summary>
            /// One shared instance serves every control that has no view mode selected. It is built
            /// once, with a separate CommonListView of its own passed as the parent of its UI
            /// objects.
            /// </summary>
            private static ViewMode msNullViewMode=new
            ViewMode(new NullViewModeDesc(),new CommonListView());

            public static ViewMode NullMode
            {
                get
                {
                    return msNullViewMode;
                }
            }
            AViewModeDesc mDesc;
            ACommonListViewUI mCommonListViewUI;
            AItemViewUI mItemViewUI;
            /// <summary>
            /// Asks the description for both UI objects and passes them the owning control, which
            /// they need for reading items, fonts, scroll bars and options.
            /// </summary>
            public ViewMode(AViewModeDesc desc,CommonListView parent)
            {
                mDesc=desc;
                mCommonListViewUI=desc.GetCommListViewUI(parent);
                mItemViewUI=desc.GetItemViewUI(parent);
            }

            public ViewMode()
            {
                mDesc=null;
                mCommonListViewUI=null;
                mItemViewUI=null;
            }
            public ACommonListViewUI CommonListViewUI
            {
                get
                {
                    return mCommonListViewUI;
                }
            }

            public AItemViewUI ItemViewUI
            {
                get
                {
                    return mItemViewUI;
                }
            }

            /// <summary>
            /// Disposes both UI objects. ActiveViewModeChangedHandler calls this on the outgoing
            /// mode before building the next one.
            /// </summary>
            public void Dispose()
            {
                mCommonListViewUI.Dispose();
                mItemViewUI.Dispose();
            }
        }

        /// <summary>
        /// A handler bound to one key. OnKeyDown picks the handler whose HandleForKey matches the
        /// pressed key with Shift, Control and Alt masked out, then sends KeyDown to it, and sends
        /// the following KeyUp and KeyPress to that same instance. HandleForKey is also the
        /// dictionary key used by AddKeySupport and RemoveKeySupport.
        /// </summary>
        public abstract class  KeySupport
        {
            protected CommonListView mParent;
            public KeySupport(CommonListView parent)
            {
                mParent=parent;
            }
            public abstract void KeyDown(KeyEventArgs e);
            public abstract void KeyUp(KeyEventArgs e);
            public abstract void KeyPress(KeyPressEventArgs e);
            public abstract Keys HandleForKey{get;}
            /// <summary>
            /// Shared do-nothing handler with no parent. OnKeyDown uses it for any unregistered key
            /// so that mCurrentKeySupport is never null.
            /// </summary>
            private static KeySupport mNoneKeySupport =new NoKeySupport();
            private class NoKeySupport:KeySupport
            {
                public NoKeySupport():base(null){}
                public override void KeyDown(KeyEventArgs e)
                {
                }
                public override void KeyUp(KeyEventArgs e)
                {
                }
                public override void KeyPress(KeyPressEventArgs e)
                {
                }
                public override Keys HandleForKey
                {
                    get
                    {
                        return Keys.None;
                    }
                }
            }
            public static KeySupport NoneKeySupport
            {
                get
                {
                    return mNoneKeySupport;
                }
            }
        }

        /// <summary>
        /// Navigation shared by the arrow, Home, End and paging handlers. On key down it asks the
        /// view UI for the index after LastSelectedIndex for this key, selects only that item and
        /// scrolls it into view. Events stay suspended until key up, so a held key that
        /// auto-repeats its key down yields one SelectedIndexChanged when it is released.
        /// </summary>
        public class SelectOneItemKeySupport:KeySupport
        {
            public SelectOneItemKeySupport(CommonListView parent):base(parent)
            {
            }

            public override void KeyDown(KeyEventArgs e)
            {
                // Suspends before either early return so the resume in KeyUp always has a matching
                // suspend.
                mParent.SuspendSelectedIndexChanged();
                // The LastSelectedIndex getter clamps into range and returns -1 only when Items is
                // empty.
                if(mParent.LastSelectedIndex==-1)
                {
                    return;
                }
                mParent.ToolTip.Hide();
                int index=mParent.ActiveViewMode.
                CommonListViewUI.NextIndex(mParent.
                                                LastSelectedIndex,
                                                HandleForKey);

                // Results outside 0..Count-1, such as the -1 from the null view mode, leave the
                // selection and the anchor unchanged.
                if(index<0 || index>mParent.Items.Count-1)
                {
                    return;
                }
                // The new item becomes the only selection, and LastSelectedIndex moves to it so
                // that the next key press continues from there.
                mParent.ClearAllAndSelectCertainItems(
                new ICommonListViewItem[]{mParent.Items[index]}
                );
                mParent.LastSelectedIndex=index;
                mParent.EnsureVisible(index);
            }

            public override void KeyUp (KeyEventArgs e)
            {
                mParent.ResumeSelectedIndexChanged();
            }

            public override void KeyPress (KeyPressEventArgs e)
            {
            }

            /// <summary>
            /// Subclasses override this with the key they navigate by. The base value is what
            /// NextIndex receives if this class itself is registered.
            /// </summary>
            public override Keys HandleForKey
            {
                get
                {
                    return Keys.NoName;
                }
            }
        }

        public class RightKeySupport:SelectOneItemKeySupport
        {
            public RightKeySupport(CommonListView parent):base(parent)
            {
            }
            public override Keys HandleForKey
            {
                get
                {
                    return Keys.Right;
                }
            }
        }

        public class LeftKeySupport:SelectOneItemKeySupport
        {
            public LeftKeySupport(CommonListView parent):base(parent)
            {
            }

            public override Keys HandleForKey
            {
                get
                {
                    return Keys.Left;
                }
            }
        }

        public class UpKeySupport:SelectOneItemKeySupport
        {
            public UpKeySupport(CommonListView parent):base(parent)
            {
            }

            public override Keys HandleForKey
            {
                get
                {
                    return Keys.Up;
                }
            }
        }

        public class DownKeySupport:SelectOneItemKeySupport
        {
            public DownKeySupport(CommonListView parent):base(parent)
            {
            }

            public override Keys HandleForKey
            {
                get
                {
                    return Keys.Down;
                }
            }
        }

        public class PgDnKeySupport:SelectOneItemKeySupport
        {
            public PgDnKeySupport(CommonListView parent):base(parent)
            {
            }
            public override Keys HandleForKey
            {
                get
                {
                    // In the Keys enumeration Next is the Page Down key and Prior is the Page Up
                    // key.
                    return Keys.Next;
                }
            }
        }

        public class PgUpKeySupport:SelectOneItemKeySupport
        {
            public PgUpKeySupport(CommonListView parent):base(parent)
            {
            }
            public override Keys HandleForKey
            {
                get
                {
                    return Keys.Prior;
                }
            }
        }

        public class EndKeySupport:SelectOneItemKeySupport
        {
            public EndKeySupport(CommonListView parent):base(parent)
            {
            }
            public override Keys HandleForKey
            {
                get
                {
                    return Keys.End;
                }
            }
        }

        public class HomeKeySupport:SelectOneItemKeySupport
        {
            public HomeKeySupport(CommonListView parent):base(parent)
            {
            }

            public override Keys HandleForKey
            {
                get
                {
                    return Keys.Home;
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects every item. ModifierKeys must equal Control exactly, so A alone or
        /// Ctrl+Shift+A does nothing here. ClearAllAndSelectCertainItems adds only the enabled
        /// items.
        /// </summary>
        public class AKeySupport:KeySupport
        {
            public AKeySupport(CommonListView parent):base(parent)
            {
            }

            public override void KeyDown (KeyEventArgs e)
            {
                if(Control.ModifierKeys==Keys.Control)
                {
                    ICommonListViewItem[] items=new ICommonListViewItem[mParent.Items.Count];
                    // The whole list is copied into an array because ClearAllAndSelectCertainItems
                    // takes an array.
                    mParent.Items.CopyTo(items,0);
                    mParent.ClearAllAndSelectCertainItems(items);
                    mParent.Invalidate();
                }
            }

            public override void KeyUp (KeyEventArgs e)
            {
            }

            public override void KeyPress (KeyPressEventArgs e)
            {
            }

            public override Keys HandleForKey
            {
                get
                {
                    return Keys.A;
                }
            }
        }

        /// <summary>
        /// Enter acts like a double-click on the item at LastSelectedIndex, provided anything is
        /// selected. That index is the last item clicked or navigated to, which need not still be
        /// selected after a Ctrl-click toggled it off.
        /// </summary>
        public class EnterKeySupport:KeySupport
        {
            public EnterKeySupport(CommonListView parent):base(parent)
            {
            }

            public override void KeyDown (KeyEventArgs e)
            {
                if(mParent.SelectedItems.Count==0)
                {
                    return;
                }
                if(mParent.LastSelectedIndex!=-1)
                {
                    mParent.OnItemDoubleClicked(mParent,
                    new CommonListViewItemEventArgs(mParent.Items[mParent.LastSelectedIndex]));
                }
            }

            public override void KeyUp (KeyEventArgs e)
            {
            }

            public override void KeyPress (KeyPressEventArgs e)
            {
            }

            public override Keys HandleForKey
            {
                get
                {
                    return Keys.Return;
                }
            }
        }

        /// <summary>
        /// F2 starts an in-place rename of the item at LastSelectedIndex. RenameItem returns at
        /// once when LabelEdit is false.
        /// </summary>
        public class F2KeySupport:KeySupport
        {
            public F2KeySupport(CommonListView parent):base(parent)
            {
            }

            public override void KeyDown (KeyEventArgs e)
            {
                if(mParent.LastSelectedIndex!=-1)
                {
                    mParent.RenameItem(mParent.Items[mParent.LastSelectedIndex]);
                }
            }

            public override void KeyUp (KeyEventArgs e)
            {
            }

            public override void KeyPress (KeyPressEventArgs e)
            {
            }

            public override Keys HandleForKey
            {
                get
                {
                    return Keys.F2;
                }
            }
        }
        #endregion
        #region Fields

        /// <summary>
        /// When true together with MultiSelect, a press on empty space starts a rubber-band
        /// selection. When false, such a press cannot start one, and a release on blank space may
        /// clear the selection instead.
        /// </summary>
        bool mAllowWindowSelect = true;        

        bool mShowItemToolTips = true;

        bool mMultiSelect = true;
        /// <summary>
        /// Whether the selection changed since the SelectedIndexChanged event was last raised.
        /// </summary>
        bool mSelectedItemsChanged;
        /// <summary>
        /// To constraint SelectedItemsChanged event in ViewOperation, so that
        /// it will be only fired onece, after op is finished.
        /// </summary>
        bool mSuspendSelectedIndexChangedEvent;
    
        /// <summary>
        /// mReadyRenameItem is the item under the last mouse press, which RenameDelayTimerTick may
        /// rename. mRenameItem is the item whose name is currently in the text box, and
        /// OnItemEndEdit applies the edit result to it.
        /// </summary>
        ICommonListViewItem mReadyRenameItem;
        ICommonListViewItem mRenameItem;

        /// <summary>
        /// The enabled item pressed with an allowed button. StartDrag adds it to the dragged set,
        /// selecting it, if the selection snapshot taken at the press did not include it.
        /// </summary>
        ICommonListViewItem mDraggingItem;

        /// <summary>
        /// The start point of mouse drag.
        /// </summary>
        Point mMouseDownPosition=new Point();
        /// <summary>
        /// Items being dragging.
        /// </summary>
        ICommonListViewItem[] mDraggingItems=kEmptyItems;
        /// <summary>
        /// The rectangle for start box, this is the first
        /// position the user clicked.
        /// </summary>
        Rectangle mDragBox=new Rectangle();


        
        ViewOptions2 mViewOptions;

        VScroll mVScroll;

        HScroll mHScroll;

        /// <summary>
        /// True while a rubber band is being dragged. OnMouseMove sends moves to DoMultiSelect,
        /// OnPaint draws the band, and wheel input is ignored.
        /// </summary>
        bool mDoMultiSelect;

        /// <summary>
        /// Last drag-over position in screen coordinates. OnDragOver ignores repeated events at the
        /// same point.
        /// </summary>
        Point mMouseLastLocation=Point.Empty;

        /// <summary>
        /// Band corners in client coordinates. On each auto-scroll tick the start corner is shifted
        /// by the amount scrolled, so it stays on the same content while the view moves.
        /// </summary>
        Point mMouseStartLocation=new Point(0,0);

        Point mMouseEndLocation = new Point(0, 0);
        /// <summary>
        /// Tooltip for item.
        /// </summary>
        V12ToolTip mToolTip;

        System.Windows.Forms.Timer mToolTipTimer;

        System.Windows.Forms.Timer mMultiSelectTimer;

        System.Windows.Forms.Timer mDragScrollTimer;

        ICommonListViewItem mHoveredItem;

        ICommonListViewItem mToolTipItem;

        int mLastSelectedIndex = -1;

        /// <summary>
        /// Signed distance of the cursor past the client edge during a rubber band: negative above
        /// or left, positive below or right. DoScorllChangeBySelection uses it as the scroll step
        /// for each tick.
        /// </summary>
        int mOutSide;

        /// <summary>
        /// The band rectangle, normalised to a non-negative size by DoMultiSelect and filled and
        /// outlined by OnPaint.
        /// </summary>
        Rectangle mMultiSelectRect;

        /// <summary>
        /// When true, Ctrl+wheel no longer steps the icon size. Plain wheel scrolling is
        /// unaffected.
        /// </summary>
        bool mSkipCtrlMouseWheel;

        /// <summary>
        /// Key handlers indexed by key code with modifiers removed. InitializeData fills in the
        /// defaults, and AddKeySupport refuses to register a second handler for the same key.
        /// </summary>
        Dictionary<Keys,KeySupport> mKeySupports;

        RenameItemTextBox mRenameItemTextBox;
        
        /// <summary>
        /// Whether the pressed item was already selected at the press. A release on the text of an
        /// item that was already selected begins a rename, while a release on an item that the
        /// press itself selected does not.
        /// </summary>
        bool mIsMouseDownSelectedItem;

        /// <summary>
        /// Set on a press and cleared on mouse leave. OnMouseUp ignores a release unless the press
        /// happened here and the cursor has not left since.
        /// </summary>
        bool mIsMouseDownInControl;

        /// <summary>
        /// Set by every key down. It keeps the next mouse move from hiding or scheduling hover
        /// tooltips, and is cleared at the end of that move.
        /// </summary>
        bool mDisableHoverItemToolTip;

        /// <summary>
        /// True between BeginUpdate and EndUpdate. While it is set OnPaint draws nothing and
        /// InvalidateItems/DrawItems are skipped, and EndUpdate then repaints everything.
        /// </summary>
        bool mUpdating = false;

        bool mDrawBorder;

        /// <summary>
        /// Scroll positions saved by BeginUpdate. EndUpdate restores them, capped at each bar's
        /// MaxValue.
        /// </summary>
        int mTempVScrollValue;

        int mTempHScrollValue;

        bool mIgnoreSelectionChanges;

        /// <summary>
        /// When false, a right-button press or release neither changes the selection nor arms a
        /// drag. Hit testing and the special-region events still run.
        /// </summary>
        bool mSupportRightButtonItemClick;

        /// <summary>
        /// Its interval is the system double-click time plus 10 ms. A press on an item starts it
        /// and a double-click stops it, so a slow second click can rename while a double-click
        /// never does.
        /// </summary>
        System.Windows.Forms.Timer mRenameDelayTimer;

        /// <summary>
        /// Set by the rename timer once the delay has passed and the pressed item is still in
        /// Items. A release on the text after that renames at once.
        /// </summary>
        bool mReadyRename;

        /// <summary>
        /// Set when the release on the text came before the delay ran out. The timer tick then
        /// performs the rename, unless a double-click stopped the timer first.
        /// </summary>
        bool mRenameAfterDelay;

        /// <summary>
        /// True only while DoDragDrop is running inside StartDrag. DragScrollTimerTick stops its
        /// timer whenever it finds this false.
        /// </summary>
        protected bool mDragging;

        /// <summary>
        /// Handler chosen by the most recent key down. KeyUp and KeyPress go to it even if the key
        /// being released is a different one.
        /// </summary>
        KeySupport mCurrentKeySupport=KeySupport.NoneKeySupport;

        /// <summary>
        /// Available icon sizes. The selected entry becomes IconSize through
        /// IconSizesSelectedIndexChanged, and Ctrl+wheel steps the selected index.
        /// </summary>
        SelectionList<Size> mIconSizes;

        ViewMode mActiveViewMode;

        bool mLabelEdit=true;

        /// <summary>
        /// Holds both the items and their selection state. Items, SelectedItems and SelectedIndices
        /// are all exposed from this one object.
        /// </summary>
        MultiSelectionList<ICommonListViewItem> mList;
        /// <summary>
        /// Exposed as IndicatedItems. It is cleared whenever a selection change reports affected
        /// indexes.
        /// </summary>
        List<ICommonListViewItem> mIndicatedList;

        Color mBorderColor = Color.Black;

        int mBorderWidth = 1;


        /// <summary>
        /// Items covered by the rubber band at the previous DoMultiSelect call, one list for the
        /// Shift path and one for the Ctrl path. The next call first undoes their effect and then
        /// applies the new band's items, so the selection follows the band as it shrinks as well as
        /// when it grows.
        /// </summary>
        List<ICommonListViewItem> mShiftMultiSelectTempList;
        List<ICommonListViewItem> mControlMultiSelectTempList; 

        bool mShowDragThumbnail=true;

        /// <summary>
        /// Selectable view descriptions. Changing the selected index disposes the current ViewMode
        /// and builds a new one from the selected description.
        /// </summary>
        SelectionList<AViewModeDesc> mViewModeList;

        /// <summary>
        /// Static registry of view descriptions keyed by ID and shared by all instances.
        /// RegisterViewModeDesc refuses duplicate IDs.
        /// </summary>
        static Dictionary<string,AViewModeDesc> msViewModeTable=
        new Dictionary<string,AViewModeDesc>();

        /// <summary>
        /// Shared empty array that stands for "no drag armed", so mDraggingItems is never null
        /// after a reset.
        /// </summary>
        static readonly ICommonListViewItem[] kEmptyItems=new ICommonListViewItem[0];

        /// <summary>
        /// Created in InitializeData. It subscribes to the drag delegates to show a translucent
        /// thumbnail that follows the cursor.
        /// </summary>
        DragDropAnimationFeedback mDragDropFeedback;

        #region Client Area
        /// <summary>
        /// ItemMargin
        /// </summary>
        int mItemMarginX = 5;

        int mItemMarginY = 5;

        Padding mItemBoundMargin=new Padding(5,5,5,5);
        #endregion

        #region SelectBound

        float mSelectStartDefine = 0.2f;


        Color mSelectBoundColor=
        Color.FromArgb(0xFF,49,106,0xC5);
        
        #endregion

        #region StatusImageList

        Point mStateImageOffset=new Point(0,0);
        #endregion

        #region Control Anchor Bound
        bool mVScrollBarOnRight=true;
        #endregion

        #region State image

        bool mStateIconAutoSize=true;

        float mStateIconRatio=0.29166666f;

        int mStateImageMinimumSize = 7;

        Size mStateImageSize = Size.Empty;

        Size mIconSize = new Size(0x18, 0x18);
        #endregion

        bool mDeselectedItemByClickingOnBlank=true;

        /// <summary>
        /// Cursor to put back when the pointer moves off a disabled item, over which OnMouseMove
        /// shows Cursors.No.
        /// </summary>
        Cursor mLastCursor=Cursors.Default;

        #endregion

        #region Methods
        protected Point MouseDownPosition
        {
            get
            {
                return mMouseDownPosition;
            }
        }

        protected ICommonListViewItem[] DraggingItems
        {
            get
            {
                return mDraggingItems;
            }
        }

        protected ICommonListViewItem DraggingItem
        {
            get
            {
                return mDraggingItem;
            }
        }
        #region Constructors
        /// <summary>
        /// InitializeData runs first because it creates the lists, key handlers and drag feedback
        /// that the rest of the setup uses. It leaves mActiveViewMode null, and the next line
        /// replaces that with the shared null mode. The horizontal bar is created here, docked and
        /// hidden, while the vertical bar is only created on demand by AddVScrollBar.
        /// </summary>
        public CommonListView()
        {
            InitializeData();
            mActiveViewMode=ViewMode.NullMode;
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable,true);
            DoubleBuffered = true;
            AllowDrop = true;
            mMouseLastLocation = new Point();
            ContextMenuChanged+=new EventHandler(CommonListViewContextMenuChanged);
            mToolTip = new V12ToolTip();
            mToolTipTimer = new System.Windows.Forms.Timer();
            mToolTipTimer.Interval = V12ToolTip.StandardDelay;
            mToolTipTimer.Tick+=new EventHandler(ToolTipTimerTickHandler);
        
            mMultiSelectTimer = new System.Windows.Forms.Timer();
            // The rubber-band and drag auto-scroll timers tick every 10 ms. Their step sizes
            // (mOutSide, or 5) set the scrolling speed.
            mMultiSelectTimer.Interval=10;
            mMultiSelectTimer.Tick+=new EventHandler(MultiSelectTimerTick);
        
            mDragScrollTimer = new System.Windows.Forms.Timer();
            mDragScrollTimer.Interval=10;
            mDragScrollTimer.Tick+=new EventHandler(DragScrollTimerTick);
        
            mRenameDelayTimer = new System.Windows.Forms.Timer();
            // Slightly longer than the double-click time, so a double-click is always seen, and
            // stops this timer, before the tick can start a rename.
            mRenameDelayTimer.Interval=SystemInformation.DoubleClickTime+10;
            mRenameDelayTimer.Tick +=new EventHandler(RenameDelayTimerTick);

            mHScroll= new HScroll();
            mHScroll.Dock=DockStyle.Bottom;
            mHScroll.Hide();
            mHScroll.Scroll+=new ScrollEventHandler(OnHScrollScroll);

            mRenameItemTextBox=new RenameItemTextBox();
            mRenameItemTextBox.EndEdit+=
            new RenameItemTextBox.EndEditEventHandler(OnItemEndEdit);
            

            Controls.Add(mHScroll);
            Controls.Add(mRenameItemTextBox);

            SetStyle(ControlStyles.Selectable,true);
            TabStop=true;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Clears the whole selection through the list. Each change reaches
        /// ListSelectedIndexChanged, and any batching is up to the caller's suspend or BeginUpdate.
        /// </summary>
        internal void ClearAllSelection()
        {
            SelectedItems.Clear();
        }

        /// <summary>
        /// Only the given items that are currently selected are removed. Other items in the array,
        /// and items not passed, are left alone.
        /// </summary>
        internal void ClearCertainSelection(
            ICommonListViewItem[] items
            )

        {
            foreach(ICommonListViewItem item in items)
            {
                if(item.Selected)
                {
                    SelectedItems.Remove(item);
                }
            }
        }

        /// <summary>
        /// Changes the selection to exactly the given items by applying only the difference. For
        /// example, with {A,B} selected and {B,C} requested, only C is added and A removed, while B
        /// stays selected and untouched. Requested items that are disabled and not already selected
        /// are skipped, and additions happen before removals.
        /// </summary>
        internal void ClearAllAndSelectCertainItems(ICommonListViewItem[] items)
        {
            List<ICommonListViewItem> needToSelect=
            new List<ICommonListViewItem>();

            List<ICommonListViewItem> needToClear=new List<ICommonListViewItem>();
            needToSelect.AddRange(items);

            foreach(ICommonListViewItem item in SelectedItems)
            {
                if(needToSelect.Contains(item))
                {
                    needToSelect.Remove(item);
                }
                else 
                {
                    needToClear.Add(item);
                }
            }
            foreach(ICommonListViewItem item in needToSelect)
            {
                if(item.Enabled)
                    SelectedItems.Add(item);
            }
            foreach(ICommonListViewItem item in needToClear)
            {
                SelectedItems.Remove(item);
            }
        }
        #endregion

        #region Mouse
        
        /// <summary>
        /// Suspends selection notifications for the whole gesture, and the end of OnMouseUp resumes
        /// them. The press takes focus so keys reach the handlers, cancels any pending delayed
        /// rename, and lets the view UI see the press first. Only left and right presses go on to
        /// hit testing and selection.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            SuspendSelectedIndexChanged();
            Focus();
            mIsMouseDownInControl=true;
            mRenameDelayTimer.Stop();
            mReadyRename=false;
            mRenameAfterDelay=false;
            mActiveViewMode.CommonListViewUI.MouseButtonDown(e);
            if(e.Button!=MouseButtons.Left && e.Button!=MouseButtons.Right)
            {
                return;
            }

            CommonListViewHitTestInfo hitTestInfo=mActiveViewMode.CommonListViewUI.HitTest(e.Location);
            
            // A SpecialRegionMouseDown handler can set Continue to false to consume the press. The
            // drag state is then cleared so a later move cannot start a drag.
            if(hitTestInfo.Item!=null && hitTestInfo.Item.Enabled && hitTestInfo.HitItemInfo.HitSpecial && SpecialRegionMouseDown !=null)
            {
            	SpecialRegionMouseEventArgs specialArgs=new SpecialRegionMouseEventArgs(hitTestInfo.Item);
            	
            	SpecialRegionMouseDown(this,specialArgs);
            	if(!specialArgs.Continue)
            	{
	                mDragBox =Rectangle.Empty;
	                mMouseDownPosition=Point.Empty;
	                mDraggingItems=kEmptyItems;
	                return;
            	}
            }
            // Any press on an item restarts the rename delay for that item, whatever selection
            // change follows.
            if(hitTestInfo.Item!=null)
            {
                mRenameDelayTimer.Start();
                mReadyRenameItem=hitTestInfo.Item;
                // Shift-click selects the inclusive range between LastSelectedIndex and the
                // clicked index, skipping disabled items. For example, anchor 2 and click 5 loop
                // over indexes 2 to 5. The anchor is not moved, so the next Shift-click extends
                // from the same item, and BeginUpdate/EndUpdate make the replacement paint once.
                if(mMultiSelect && Control.ModifierKeys==Keys.Shift)
                {
                    if(mSupportRightButtonItemClick || e.Button != MouseButtons.Right)
                        {
                        if (hitTestInfo.Item.Enabled)
                        {
                            List<ICommonListViewItem> selectedItems = new List<ICommonListViewItem>();
                            int startIndex = System.Math.Min(hitTestInfo.ItemIndex, LastSelectedIndex == -1 ? hitTestInfo.ItemIndex : LastSelectedIndex);
                            int endIndex = System.Math.Max(hitTestInfo.ItemIndex, LastSelectedIndex == -1 ? hitTestInfo.ItemIndex : LastSelectedIndex);

                            for (int i = 0; i < endIndex - startIndex + 1; i++)
                            {
                                if (Items[startIndex + i].Enabled)
                                {
                                    selectedItems.Add(Items[startIndex + i]);
                                }
                            }
                            BeginUpdate();
                            ClearAllAndSelectCertainItems(selectedItems.ToArray());
                            EndUpdate();
                            EnsureVisible(hitTestInfo.ItemIndex);
                        }
                    }
                }
                // Plain press: no Ctrl or Shift, or multi-select is off (the && binds tighter than
                // the ||). Pressing an item that is already selected keeps the current selection
                // so that a multi-item drag can start, and OnMouseUp narrows the selection later.
                // Pressing an unselected enabled item selects it alone at once and makes it the
                // anchor.
                if(!mMultiSelect || Control.ModifierKeys!=Keys.Control
                                 && Control.ModifierKeys!=Keys.Shift) 
                {
                    if (SelectedItems.Contains(hitTestInfo.Item))
                    {
                        mIsMouseDownSelectedItem = true;
                    }
                    else
                    {
                        mIsMouseDownSelectedItem = false;
                        if((mSupportRightButtonItemClick || e.Button!=MouseButtons.Right) && hitTestInfo.Item.Enabled)
                        {
                            ClearAllAndSelectCertainItems(new ICommonListViewItem[] { hitTestInfo.Item });
                            mLastSelectedIndex = hitTestInfo.ItemIndex;
                            Invalidate();
                            EnsureVisible(LastSelectedIndex);
                        }
                    }
                }
            }
            else if(mMultiSelect  && mAllowWindowSelect)
            {
                // A press on blank space begins a rubber band. The Ctrl and Shift lists are reset
                // so nothing from a previous band is undone, and both corners start at the press
                // point.
                mDoMultiSelect = true;
                mControlMultiSelectTempList.Clear();
                mShiftMultiSelectTempList.Clear();
                mMouseStartLocation = e.Location;
                mMouseEndLocation=e.Location;
            }
            // When rubber bands are not available, a press on blank space with something selected
            // resets the drag state and returns, so no drag starts from empty space.
            if(SelectedItems.Count>0)
            {
                if(!mMultiSelect || !mAllowWindowSelect)
                {
                    if(hitTestInfo.Item==null)
                    {
                        mDragBox =Rectangle.Empty;
                        mMouseDownPosition=Point.Empty;
                        mDraggingItems=kEmptyItems;
                        return;
                    }
                }
            }
            // The drag state is reset first. Only a press on an enabled item with an allowed
            // button then arms the drag box and snapshots the selection as the set to drag.
            mDraggingItems=kEmptyItems;
            mDragBox = Rectangle.Empty;
            if (hitTestInfo.Item != null && hitTestInfo.Item.Enabled)
            {
                if (mSupportRightButtonItemClick || e.Button != MouseButtons.Right)
                {
                    PrepareForDrag(e);
                    mDraggingItem = hitTestInfo.Item;
                }
            }
        }

        /// <summary>
        /// Ends a gesture. The view UI sees every release, but selection logic runs only for left
        /// or right releases whose press started in this control. Drag state is cleared and
        /// notifications resumed at the end, so one SelectedIndexChanged covers the whole
        /// press-to-release sequence.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mActiveViewMode.CommonListViewUI.MouseButtonUp(e);
            if(!mIsMouseDownInControl)
            {
                return;
            }
            if(e.Button!=MouseButtons.Left && e.Button != MouseButtons.Right)
            {
                return;
            }
            CommonListViewHitTestInfo hitTestInfo=mActiveViewMode.CommonListViewUI.HitTest(e.Location);

            // Same consume rule as on press: a handler that clears Continue stops all selection
            // handling for this release.
            if(hitTestInfo.Item!=null && hitTestInfo.Item.Enabled && hitTestInfo.HitItemInfo.HitSpecial && SpecialRegionMouseUp !=null)
            {
            	SpecialRegionMouseEventArgs specialArgs=new SpecialRegionMouseEventArgs(hitTestInfo.Item);
            	
            	SpecialRegionMouseUp(this,specialArgs);
            	if(!specialArgs.Continue)
            	{
	                mDragBox =Rectangle.Empty;
	                mMouseDownPosition=Point.Empty;
	                mDraggingItems=kEmptyItems;
	                return;
            	}
            }
            // Without rubber bands, a release on blank space is what clears the selection, if
            // DeselectedItemByClickingOnBlank allows it.
            if(!mMultiSelect || !mAllowWindowSelect)
            {
                if(hitTestInfo.Item==null 
                && SelectedItems.Count!=0 && 
                   mDeselectedItemByClickingOnBlank)
                {
                    BeginUpdate();
                    ClearAllSelection();
                    EndUpdate();
                }
            }
            if(mDoMultiSelect)
            {
                // Ending the band also stops auto-scrolling. Whatever selection the band applied
                // while moving is kept.
                mDoMultiSelect=false;
                mMultiSelectTimer.Stop();
                BeginUpdate();
                // A rubber band that never moved is a click on blank space and clears the
                // selection when DeselectedItemByClickingOnBlank allows it. A moved band has
                // already applied its selection during the moves.
                if(mMouseStartLocation == mMouseEndLocation && mDeselectedItemByClickingOnBlank)
                {
                    ClearAllSelection();
                }
                EndUpdate();

            }
            else 
            {
                
                // Ctrl-click toggles the item on release rather than on press, so a Ctrl-press
                // that turns into a drag never toggles. The toggled item becomes the anchor even
                // when it was toggled off.
                if(Control.ModifierKeys==Keys.Control && 
                   hitTestInfo.Item!=null && 
                   hitTestInfo.Item.Enabled &&
                   mMultiSelect)
                {
                    if(mSupportRightButtonItemClick || e.Button != MouseButtons.Right)
                    {
                        hitTestInfo.Item.Selected = !hitTestInfo.Item.Selected;
                        mLastSelectedIndex=hitTestInfo.ItemIndex;
                        mActiveViewMode.CommonListViewUI.InvalidateItems(new int[] { hitTestInfo.ItemIndex});
                        EnsureVisible(hitTestInfo.Item);
                    }
                }
                // Plain release on a selected item. On its text, when the item was already
                // selected at the press, it starts a rename: at once if the delay has passed,
                // otherwise deferred to the timer. Anywhere else on the item it narrows the
                // selection to that item, which completes the "press keeps the selection for
                // dragging" rule.
                if(Control.ModifierKeys!=Keys.Control 
                   && Control.ModifierKeys!=Keys.Shift
                   &&SelectedItems.Contains(hitTestInfo.Item))
                {
                    if(hitTestInfo.HitItemInfo.HitText && mIsMouseDownSelectedItem)
                    {
                        if(mLabelEdit) 
                        {
                            if(mReadyRename)
                            {
                                BeginUpdate();
                                ClearAllAndSelectCertainItems(new ICommonListViewItem[]{hitTestInfo.Item});
                                EndUpdate();
                                RenameItem(hitTestInfo.Item);
                            }
                            else
                            {
                                mRenameAfterDelay=true;
                            }
                        }
                    }
                    else
                    {
                        BeginUpdate();
                        ClearAllAndSelectCertainItems(
                        new ICommonListViewItem[]{hitTestInfo.Item});
                        EndUpdate();
                        EnsureVisible(hitTestInfo.Item);
                    }
                }
            }
            // Every completed release disarms the drag, so later moves with no button pressed
            // cannot start one.
            mDragBox=Rectangle.Empty;
            mMouseDownPosition=Point.Empty;
            mDraggingItems=kEmptyItems;
            
            ResumeSelectedIndexChanged();
        }

        /// <summary>
        /// Raises SelectedIndexChanged only while not suspended and only if a change is pending,
        /// then clears the pending flag. Repeated calls with nothing new to report do nothing.
        /// </summary>
        protected void MaybeTriggerSelectedIndexChanged()
        {
            if(mSuspendSelectedIndexChangedEvent)
            {
                return;
            }
            if(mSelectedItemsChanged)
            {
                OnSelectedIndexChanged(new 
                BindingListChangedEventArgs<int>(BindingListChangeTypes.Updated));
                mSelectedItemsChanged=false;
            }
        }

        /// <summary>
        /// A plain flag, not a counter: nested suspend/resume pairs end the suspension at the first
        /// resume.
        /// </summary>
        protected void SuspendSelectedIndexChanged()
        {
            mSuspendSelectedIndexChangedEvent=true;
        }

        protected void ResumeSelectedIndexChanged()
        {
            mSuspendSelectedIndexChangedEvent=false;
            MaybeTriggerSelectedIndexChanged();
        }

        /// <summary>
        /// The view UI sees the move first. The control then swaps the cursor over disabled items,
        /// gives special-region handlers a chance to consume the move, and then does one of three
        /// things: extends a rubber band, starts a drag, or updates hover highlighting and
        /// tooltips.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            mActiveViewMode.CommonListViewUI.MouseMove(e);

            CommonListViewHitTestInfo hitTestInfo=
            ActiveViewMode.CommonListViewUI.HitTest(e.Location);
            
            // The cursor in use is remembered only when switching to Cursors.No, so moving between
            // two disabled items keeps the original cursor to restore.
            if(hitTestInfo.Item!=null && !hitTestInfo.Item.Enabled )
            {
                if(Cursor!=Cursors.No)
                {
                    mLastCursor=Cursor;
                    Cursor=Cursors.No;
                }
            }
            else if(Cursor==Cursors.No)
            {
                Cursor=mLastCursor;
            }

            if(hitTestInfo.Item!=null && hitTestInfo.Item.Enabled && hitTestInfo.HitItemInfo.HitSpecial && SpecialRegionMouseMove !=null)
            {
            	SpecialRegionMouseEventArgs specialArgs=new SpecialRegionMouseEventArgs(hitTestInfo.Item);
            	
            	SpecialRegionMouseMove(this,specialArgs);
            	if(!specialArgs.Continue)
            	{
                    return;
            	}
            }
                
            // The band's end follows the cursor. Past an edge where the matching bar can still
            // scroll, the overshoot is stored and the timer scrolls. Where it cannot, the end is
            // clamped to that edge. For example, with Height 300 and the cursor at Y 320, mOutSide
            // becomes 20 and each tick scrolls down by 20.
            if(mDoMultiSelect)
            {
                mMouseEndLocation = e.Location;
                Direction direction=OverBoundDirection(e.Location);
                if(direction==Direction.None)
                {
                    mMultiSelectTimer.Stop();
                }
                // The direction flags combine, so a diagonal overshoot is handled on both axes,
                // with the last axis tested deciding mOutSide.
                if((direction & Direction.Top)!=0)
                {
                    if(VScrollBar!=null && VScrollBar.Visible && VScrollBar.Value!=0)
                    {
                        mOutSide=e.Y;
                        mMultiSelectTimer.Start();
                    }
                    else
                    {
                        mMouseEndLocation.Y=0;
                    }
                }
                if((direction & Direction.Bottom)!=0)
                {
                    // Auto-scrolling down is allowed while Value is at most MaxValue minus
                    // MaxStep, that is, while the bar can still move.
                    if(VScrollBar!=null && VScrollBar.Visible && VScrollBar.Value <= VScrollBar.MaxValue-VScrollBar.MaxStep)
                    {
                        mOutSide=e.Y-Height;
                        mMultiSelectTimer.Start();
                    }
                    else
                    {
                        
                        int horizontalScrollbarHeight=HScrollBar.Visible?HScrollBar.Height:0;
                        mMouseEndLocation.Y = Height - horizontalScrollbarHeight-1;
                    }
                }
                if((direction & Direction.Left)!=0)
                {
                    if(HScrollBar.Visible && HScrollBar.Value != 0)
                    {
                        mOutSide=e.X;
                        mMultiSelectTimer.Start();
                    }
                    else
                    {
                        mMouseEndLocation.X = 0;
                    }
                }
                if((direction & Direction.Right)!=0)
                {
                    if(HScrollBar.Visible && HScrollBar.Value <= HScrollBar.MaxValue-HScrollBar.MaxStep)
                    {
                        mOutSide=e.X-Width;                        
                        mMultiSelectTimer.Start();
                    }
                    else
                    {
                        mMouseEndLocation.X = ClientRight-1;
                    }
                }
                // While the timer runs, each tick updates the selection itself. Here the update
                // happens only when no auto-scroll is going on.
                if(!mMultiSelectTimer.Enabled)
                {
                    DoMultiSelect();
                }
                Invalidate();
            }
            else if((!mDragBox.IsEmpty) && 
                   (!mDragBox.Contains(e.X, e.Y)) && 
                   (e.Button!=MouseButtons.None))
            {
                StartDrag();
            }
            else
            {
                // Hover tracking. Leaving the previous item hides its tooltip, a special region
                // suppresses tooltips, and entering a new item schedules a tooltip through the
                // timer when ShowItemToolTips is true. Only unselected items are repainted when
                // the hover changes, and ItemHovered fires for the new non-null item.
                CommonListViewHitTestInfo hitTestInfoInner = ActiveViewMode.CommonListViewUI.HitTest(e.Location);

                ICommonListViewItem hoveredItem=hitTestInfoInner.Item;

                if(!ReferenceEquals(hoveredItem,mHoveredItem) && 
                   mHoveredItem!=null && !mDisableHoverItemToolTip)
                {
                    mToolTipTimer.Stop();
                    if(mToolTip.Active)
                    {
                        mToolTip.Hide();
                    }    
                }
                
                if(hitTestInfoInner.HitItemInfo!=null&&
                   hitTestInfoInner.HitItemInfo.HitSpecial)
                {
                    mToolTipTimer.Stop();
                    if(mToolTip.Active)
                    {
                        mToolTip.Hide();
                    }  
                }
                else
                {
                    if(hoveredItem!=null && !ReferenceEquals(mHoveredItem,hoveredItem) 
                    && !mDisableHoverItemToolTip)
                    {
                        mToolTipItem=hoveredItem;
                        if(mShowItemToolTips)
                        {
                            mToolTipTimer.Start();
                        }
                    }
                }
                if(!ReferenceEquals(mHoveredItem,hoveredItem))
                {
                    ICommonListViewItem removedItem=mHoveredItem;
                    mHoveredItem=null;
                    if(!SelectedItems.Contains(removedItem) && removedItem!=null)
                    {
                        mActiveViewMode.CommonListViewUI.InvalidateItems(
                        new int[]{Items.IndexOf(removedItem)});
                    }
                    
                    if(hoveredItem!=null)
                    {
                        mHoveredItem=hoveredItem;
                        if(!SelectedItems.Contains(mHoveredItem) && mHoveredItem!=null)
                        {
                            mActiveViewMode.CommonListViewUI.InvalidateItems(
                            new int[]{Items.IndexOf(mHoveredItem)});
                        }
                        OnItemHovered(this,new CommonListViewItemEventArgs(mHoveredItem));
                    }
                }
            }
            // The key-down flag covers one mouse move only.
            if(mDisableHoverItemToolTip)
            {
                mDisableHoverItemToolTip=false;
            }
        }

        

        protected override void OnMouseEnter (EventArgs e)
        {
            mActiveViewMode.CommonListViewUI.MouseEnter(e);
            base.OnMouseEnter (e);
        }

        /// <summary>
        /// Leaving cancels a rubber band without the mouse-up logic, keeping whatever it had
        /// selected. It also forgets the press so a release outside is ignored, repaints the item
        /// that was hovered, and hides the tooltip.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            mIsMouseDownInControl=false;
            if(mDoMultiSelect)
            {
                mDoMultiSelect=false;
                mMultiSelectTimer.Stop();
                Invalidate();
            }
            if(mHoveredItem!=null)
            {
                ICommonListViewItem lastHoverdItem=mHoveredItem;
                mHoveredItem=null;
                mActiveViewMode.CommonListViewUI.InvalidateItems(new int[]{Items.IndexOf(lastHoverdItem)});
            }
            mToolTipTimer.Stop();
            if(mToolTip.Active)
                mToolTip.Hide();
            mActiveViewMode.CommonListViewUI.MouseLeave(e);
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// After the view UI and special-region handlers, the wheel is ignored during a rubber
        /// band. Ctrl alone steps the icon size unless SkipCtrlMouseWheel is set. With no Ctrl or
        /// Shift alone, each visible bar scrolls by the wheel delta. Shift alone does nothing here.
        /// </summary>
        protected override void OnMouseWheel (MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            mActiveViewMode.CommonListViewUI.MouseWheel(e);
            CommonListViewHitTestInfo hitTestInfo=
            ActiveViewMode.CommonListViewUI.HitTest(e.Location);
            
            if(hitTestInfo.Item!=null && hitTestInfo.HitItemInfo.HitSpecial && SpecialRegionMouseWheel !=null)
            {
                SpecialRegionMouseEventArgs specialArgs=new SpecialRegionMouseEventArgs(hitTestInfo.Item);
            	
                SpecialRegionMouseWheel(this,specialArgs);
            	if(!specialArgs.Continue)
            	{
                    return;
            	}
            }
            
            if(mDoMultiSelect)
            {
                return;
            }
            if(Control.ModifierKeys == Keys.Control && !mSkipCtrlMouseWheel)
            {
                DoIconSizeChange(e.Delta);
            }
            if(Control.ModifierKeys!=Keys.Control && Control.ModifierKeys != Keys.Shift)
            {
                if(VScrollBar!=null && VScrollBar.Visible)
                {
                    DoScorllChangeByMouseWheel(VScrollBar,e.Delta);
                }
                if(HScrollBar.Visible)
                {
                    DoScorllChangeByMouseWheel(HScrollBar,e.Delta);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// ItemClicked fires only for a left click on an enabled item. Clicking a disabled item
        /// leaves any tooltip alone, and every other click hides the tooltip and cancels a pending
        /// one.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            bool triggerClickEvent=true;
            if(e.Button==MouseButtons.Left)
            {
                CommonListViewHitTestInfo info=mActiveViewMode.CommonListViewUI.HitTest(e.Location);
                
                if(info.Item!=null)
                {
                    if(info.Item.Enabled)
                    {
                        OnItemClicked(this,new CommonListViewItemEventArgs(info.Item));
                    }
                    else
                    {
                        triggerClickEvent=false;
                    }
                }
            }
            if(triggerClickEvent)
            {
                if(mToolTip.Active)
                {
                    mToolTip.Hide();
                }

                mToolTipTimer.Enabled=false;
            }
        }

        /// <summary>
        /// Cancels the pending delayed rename so the first click of a double-click never opens the
        /// rename box, then raises ItemDoubleClicked for an enabled item. Only the left button
        /// counts.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if(e.Button!=MouseButtons.Left)
            {
                return;
            }
            mRenameDelayTimer.Stop();
            mReadyRename=false;
            mRenameAfterDelay=false;
            CommonListViewHitTestInfo info=mActiveViewMode.CommonListViewUI.HitTest(e.Location);
            if(info.Item!=null && info.Item.Enabled)
            {
                OnItemDoubleClicked(this,new CommonListViewItemEventArgs(info.Item));
            }
            base.OnMouseDoubleClick (e);
        }

        #endregion
        
        #region Control
        

        protected override void OnParentChanged (EventArgs e)
        {
            base.OnParentChanged (e);
            // Layout goes through DoLayout, which does nothing until the control has a parent with
            // a non-zero size.
            DoLayout();
        }

        /// <summary>
        /// Unsubscribes from view-mode changes, disposes every item and empties the list, and
        /// disposes the tooltip, rubber-band and drag-scroll timers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                mViewModeList.SelectedIndexChanged-=
                new EventHandler(ActiveViewModeChangedHandler);
                for(int i=0;i<mList.Count;i++)
                {
                    mList[i].Dispose();
                }
                mList.Clear();
                mToolTipTimer.Dispose();
                mMultiSelectTimer.Dispose();
                mDragScrollTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            DoLayout();
        }

        /// <summary>
        /// Painting is skipped while updating or while there is no sized parent. Otherwise the view
        /// draws first, then the optional border, and the rubber band last so it stays on top,
        /// filled with the band colour at alpha 80 and outlined with the full colour.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if(mUpdating || Parent==null || Parent.Size==Size.Empty)
            {
                return;
            }
            base.OnPaint(e);
            e.Graphics.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            mActiveViewMode.CommonListViewUI.OnDraw(e);
            if(mDrawBorder)
            {
                using(Pen borderPen=new Pen(mBorderColor,mBorderWidth))
                {
                    e.Graphics.DrawRectangle(borderPen,0,0,Width-1,Height-1);
                }
            }
            if(mDoMultiSelect)
            {
                using(Brush selectBrush=new SolidBrush(Color.FromArgb(80,mSelectBoundColor)))
                {
                    e.Graphics.FillRectangle(selectBrush,mMultiSelectRect);
                }
                using(Pen selectPen=new Pen(mSelectBoundColor))
                {
                    e.Graphics.DrawRectangle(selectPen,mMultiSelectRect);
                }
            }
        }

        /// <summary>
        /// Fills the whole control with BackColor without calling the base implementation. Together
        /// with DoubleBuffered this covers everything OnPaint draws over.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Rectangle bounds=new Rectangle(0,0,Width,Height);
            e.Graphics.SetClip(bounds);
            using(Brush backBrush=new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(backBrush,bounds);
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            DoLayout();
        }

        /// <summary>
        /// The rename text box is hidden on resize because its position was computed from the old
        /// layout.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if(mRenameItemTextBox.IsHandleCreated && mRenameItemTextBox.Visible)
            {
                mRenameItemTextBox.Hide();
            }
            base.OnResize(e);
        }
        #region Drag Scroll

        /// <summary>
        /// Drag positions are in screen coordinates. Repeated events at the same point are ignored.
        /// When a scroll bar is visible, entering the 16-pixel margin along the edges starts
        /// auto-scrolling, and leaving it stops it.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            if(drgevent.X==mMouseLastLocation.X && drgevent.Y==mMouseLastLocation.Y)
            {
                return;
            }
            mMouseLastLocation=new Point(drgevent.X,drgevent.Y);
            if((HScrollBar!=null && HScrollBar.Visible) || (VScrollBar!=null && VScrollBar.Visible))
            {
                if(IsCursorInAutoScrollBound(new Point(drgevent.X,drgevent.Y)))
                {
                    mDragScrollTimer.Start();
                }
                else
                {
                    mDragScrollTimer.Stop();
                }
            }
            base.OnDragOver(drgevent);
        }

        /// <summary>
        /// Runs every 10 ms during a drag and scrolls 5 units per tick toward the nearer edge on
        /// each axis with a visible bar, as long as the cursor is still in the auto-scroll margin.
        /// </summary>
        private void DragScrollTimerTick(object sender,EventArgs e)
        {
            if(!mDragging)
            {
                mDragScrollTimer.Stop();
            }
            if(IsCursorInAutoScrollBound(Cursor.Position))
            {
                Rectangle bounds=RectangleToScreen(new Rectangle(ClientLeft,0,ClientWidth,Height));
                Direction direction=GetDragScrollDirection(bounds,Cursor.Position);
                if(direction==Direction.None)
                {
                    return;
                }
                int horizontalStep=0;
                int verticalStep=0;
                if((direction&Direction.Left)!=0)
                {
                    horizontalStep=-5;
                }
                if((direction&Direction.Top)!=0)
                {
                    verticalStep=-5;
                }
                if((direction&Direction.Right)!=0)
                {
                    horizontalStep=5;
                }
                if((direction&Direction.Bottom)!=0)
                {
                    verticalStep=5;
                }
                if(horizontalStep!=0)
                {
                    ScrollTimerSetScrollBar(HScrollBar,horizontalStep);
                }
                if(verticalStep!=0)
                {
                    ScrollTimerSetScrollBar(VScrollBar,verticalStep);
                }
            }
        }

        /// <summary>
        /// Clamps the new value to MinValue..MaxValue-MaxStep. For example, with MaxValue 500,
        /// MaxStep 100 and Value 398, a step of +5 yields 400, not 403.
        /// </summary>
        private void ScrollTimerSetScrollBar(IScrollService scrollbar,int step)
        {
            if(scrollbar!=null && scrollbar.Visible)
            {
                scrollbar.Value=Math.Min(scrollbar.MaxValue-scrollbar.MaxStep,Math.Max(scrollbar.MinValue,scrollbar.Value+step));
                Invalidate();
            }
        }

        /// <summary>
        /// For each visible bar, picks whichever of the two edges on that axis is nearer. For
        /// example, with bounds from X 100 to 500, X 110 gives Left. With both bars visible the
        /// result always has one horizontal and one vertical flag.
        /// </summary>
        private Direction GetDragScrollDirection(Rectangle bounds,Point pt)
        {
            Direction direction=Direction.None;
            if(HScrollBar!=null && HScrollBar.Visible)
            {
                if(Math.Abs(pt.X-bounds.Left)<Math.Abs(pt.X-bounds.Right))
                {
                    direction|=Direction.Left;
                }
                else
                {
                    direction|=Direction.Right;
                }
            }
            if(VScrollBar!=null && VScrollBar.Visible)
            {
                if(Math.Abs(pt.Y-bounds.Top)<Math.Abs(pt.Y-bounds.Bottom))
                {
                    direction|=Direction.Top;
                }
                else
                {
                    direction|=Direction.Bottom;
                }
            }
            return direction;
        }

        /// <summary>
        /// The inner rectangle is shrunk by 16 pixels on both sides along each axis whose bar is
        /// visible. The margin between the outer and inner rectangles is the auto-scroll zone. For
        /// example, a 400-pixel-wide control with the horizontal bar visible has a 368-pixel-wide
        /// inner area, so the outer 16 pixels on the left and right count.
        /// </summary>
        private bool IsCursorInAutoScrollBound(Point pt)
        {
            Rectangle bounds=RectangleToScreen(new Rectangle(ClientLeft,0,ClientWidth,Height));
            Rectangle autoBounds=bounds;
            if(HScrollBar!=null && HScrollBar.Visible)
            {
                autoBounds.Inflate(-16,0);
            }
            if(VScrollBar!=null && VScrollBar.Visible)
            {
                autoBounds.Inflate(0,-16);
            }
            return bounds.Contains(pt) && !autoBounds.Contains(pt);
        }

        #endregion
        #region Key

        /// <summary>
        /// Only one handler per key. The defaults from InitializeData must be removed with
        /// RemoveKeySupport before a replacement is added, otherwise this throws.
        /// </summary>
        public void AddKeySupport(KeySupport keySupport)
        {
            if(mKeySupports.ContainsKey(keySupport.HandleForKey))
            {
                throw new ArgumentException(
                "this key has already been handled");
            }
            mKeySupports.Add(keySupport.HandleForKey,keySupport);
        }

        public void RemoveKeySupport(Keys key)
        {
            mKeySupports.Remove(key);
        }
        /// <summary>
        /// Modifiers are stripped before the lookup, so Shift+Down uses the Down handler, and
        /// handlers that care read ModifierKeys themselves. The key handler runs before the view
        /// UI's own key handling.
        /// </summary>
        protected override void OnKeyDown (KeyEventArgs e)
        {
            base.OnKeyDown(e);
            mDisableHoverItemToolTip=true;
            Keys key=e.KeyData;
            key&=~ Keys.Shift;
            key&=~ Keys.Control;
            key&=~ Keys.Alt;
            if(mKeySupports.ContainsKey(key))
            {
                mCurrentKeySupport=
                mKeySupports[key];
            }
            else
            {
                mCurrentKeySupport=KeySupport.NoneKeySupport;
            }
            mCurrentKeySupport.KeyDown(e);
            ActiveViewMode.CommonListViewUI.OnKeyDown(e);
        }

        protected override void OnKeyUp (KeyEventArgs e)
        {
            base.OnKeyUp (e);

            mCurrentKeySupport.KeyUp(e);

            ActiveViewMode.CommonListViewUI.OnKeyUp(e);
        }

        protected override void OnKeyPress (KeyPressEventArgs e)
        {
            base.OnKeyPress (e);
            mCurrentKeySupport.KeyPress(e);
            ActiveViewMode.CommonListViewUI.OnKeyPress(e);
        }

        /// <summary>
        /// Registered keys and Delete, with or without modifiers for the registered ones, are
        /// reported as input keys so WinForms passes them to OnKeyDown instead of treating them as
        /// dialog navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            
            Keys key=keyData;
            key&=~ Keys.Shift;
            key&=~ Keys.Control;
            key&=~ Keys.Alt;
            if(mKeySupports.ContainsKey(key))
            {
                return true;
            }
            if(keyData == Keys.Delete)
            {
                return true;
            }
            return base.IsInputKey (keyData);
        }

        /// <summary>
        /// Returning false for the bare arrow keys keeps them from moving focus to another control,
        /// so they reach the navigation handlers.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch(keyData)
            {
                case Keys.Up:case Keys.Down:
                case Keys.Left:case Keys.Right:
                    return false;
            }
            return base.ProcessDialogKey (keyData);
        }
        
        #endregion
        #region Drag&Drop

        /// <summary>
        /// Begin dragging process from this point.
        /// </summary>
        virtual protected void StartDrag()
        {
            // The drag set is the selection captured at the press. It is empty when nothing was
            // selected then, and in that case no drag happens.
            if(mDraggingItems==null||mDraggingItems.Length<1)
            {
                return;
            }
            List<ICommonListViewItem> temp=
            new List<ICommonListViewItem>(mDraggingItems);
            // The pressed item is selected and added when it was not in the snapshot. This happens
            // after a Ctrl-press on an unselected item, because Ctrl-clicks only toggle on
            // release.
            if(!temp.Contains(mDraggingItem))
            {
                mDraggingItem.Selected=true;
                temp.Add(mDraggingItem);
                mDraggingItems=temp.ToArray();
            }
            
            BeginDragEventArgs args=
                new BeginDragEventArgs(mMouseDownPosition,mDraggingItems);
            
            // If any dragged item was removed from Items since the press, the drag is dropped
            // silently with neither BeginDrag nor EndDrag.
            foreach(ICommonListViewItem item in mDraggingItems)
            {
                if(!Items.Contains(item))
                {
                    return;
                }
            }
            
            // BeginDrag handlers may set args.Effects, which are the effects offered to
            // DoDragDrop. The drag feedback builds its thumbnail in this same call.
            OnBeginDrag(args);
            
            DataObject obj=new DataObject(mDraggingItems);
            mDragging=true;
            // DoDragDrop blocks until the drop or cancel, so mDragging marks exactly the time the
            // OLE drag loop is running, and EndDrag always follows a BeginDrag raised here.
            DoDragDrop(obj, args.Effects);
            mDragging=false;
            EndDragEventArgs eargs = new EndDragEventArgs(mDraggingItems);
            OnEndDrag(eargs);
        
        }

        protected override void OnGiveFeedback
        (GiveFeedbackEventArgs gfbevent)
        {
            base.OnGiveFeedback (gfbevent);
            if(mDragDropFeedback!=null)
            {
                mDragDropFeedback.
                OnGiveFeedback
                (gfbevent);
            }
        }

        protected override void OnQueryContinueDrag
        (QueryContinueDragEventArgs qcdevent)
        {
            base.OnQueryContinueDrag
            (qcdevent);
            if(mDragDropFeedback!=null)
            {
                mDragDropFeedback.
                OnQueryContinueDrag
                (qcdevent);
            }
        }

        /**
        This is a animation while dragging items.
        **/
        
        private class DragDropAnimationFeedback:IDropSource,IDisposable
        {
            CommonListView mListview;
            ThumbnailForm mThumbnailForm;
            
            Point mOffset;

            public DragDropAnimationFeedback(CommonListView listview)
            {
                mListview=listview;
                mListview.mBeginDragEventHandler+=
                new BeginDragEventHandler(BeginDragHandler);
                mListview.mEndDragEventHandler+=
                new EndDragEventHandler(EndDragHandler);
                
            }

            /// <summary>
            /// Converts the dragged items to indexes for the view UI's thumbnail renderer. The form
            /// is created at the image's size and starts fully transparent until the first feedback
            /// call.
            /// </summary>
            void BeginDragHandler(BeginDragEventArgs args)
            {
                List<int> indecis=new List<int>();

                foreach(ICommonListViewItem item in args.DraggingItems)
                {
                    indecis.Add(mListview.Items.IndexOf(item));
                }
                
                if(mListview.ShowDragThumbnail)
                {
                    
                    // The press point in client coordinates. The form's top-left is placed at the
                    // cursor minus this offset.
                    mOffset=args.MouseDownPosition;
                    Image thumbnail=
                    mListview.ActiveViewMode.
                    CommonListViewUI.OnDrawThumbnail
                    (args.MouseDownPosition,indecis);

                    mThumbnailForm=new ThumbnailForm(thumbnail.Size);

                    mThumbnailForm.Thumbnail=thumbnail;
                    mThumbnailForm.DragOver+=
                    new DragEventHandler(ThumbnailFormDragOverHandler);
                }
            }

            /// <summary>
            /// Runs after DoDragDrop returns and drops the form reference. OnQueryContinueDrag may
            /// already have closed the form when the drop happened.
            /// </summary>
            void EndDragHandler(EndDragEventArgs args)
            {
                if(mListview.ShowDragThumbnail)
                {
                    mThumbnailForm.Close();
                    mThumbnailForm=null;
                }
            }
            
            /// <summary>
            /// A drag-over on the thumbnail form itself also moves it to the drag position minus
            /// the offset.
            /// </summary>
            void ThumbnailFormDragOverHandler(object sender, DragEventArgs e)
            {
                Point pt=new Point(e.X,e.Y);
                pt.Offset(-mOffset.X,-mOffset.Y);
                mThumbnailForm.Location=pt;
            }

            /// <summary>
            /// While the target accepts nothing the thumbnail is hidden. Otherwise it is moved to
            /// the cursor and shown topmost without activation at half opacity, so focus stays with
            /// the drag source.
            /// </summary>
            public void OnGiveFeedback (GiveFeedbackEventArgs gfbevent)
            {
                if(mListview.ShowDragThumbnail)
                {
                    if(gfbevent.Effect==DragDropEffects.None)
                    {
                        mThumbnailForm.Visible=false;
                        return;
                    }
                
                    Point point=Cursor.Position;
                    point.Offset(-mOffset.X,-mOffset.Y);
                
                    mThumbnailForm.Location=point;
                    mThumbnailForm.ShowWindowNoActivate();
               
                    mThumbnailForm.Opacity=0.5;
                }
            }

            public void OnQueryContinueDrag
            (QueryContinueDragEventArgs qcdevent)
            {
                if(qcdevent.Action==DragAction.Drop)
                {
                    if(mListview.ShowDragThumbnail)
                        mThumbnailForm.Close();
                }
            }

            public void Dispose()
            {
            }

            /// <summary>
            /// A borderless, taskbar-less form that displays the thumbnail as its stretched
            /// background. Setting TransparencyKey to its own back colour makes the uncovered parts
            /// see-through, and MoveWindow sizes it to the image.
            /// </summary>
            class ThumbnailForm:Form
            {
                public ThumbnailForm(Size imageSize)
                {
                    MinimizeBox=false;
                    MaximizeBox=false;
                    HelpButton=false;

                    FormBorderStyle=FormBorderStyle.None;
                    TransparencyKey=BackColor;
                    Opacity=0;
                    AllowDrop=true;
                    ShowInTaskbar=false;
                    BackgroundImageLayout = ImageLayout.Stretch;
                    Win32.MoveWindow(Handle,0,0,imageSize.Width,imageSize.Height,false);
                }

                const int WM_NCHITTEST = 0x84;

                /// <summary>
                /// A Win32Exception with ErrorCode 8 raised by the base paint is swallowed. Any
                /// other error code is rethrown.
                /// </summary>
                protected override void OnPaint (PaintEventArgs e)
                {
                    try
                    {
                        base.OnPaint (e);
                    }
                    catch(System.ComponentModel.Win32Exception csharpex)
                    {
                        if(csharpex.ErrorCode!=8)
                        {
                            throw;
                        }
                    }
                }

                public Image Thumbnail
                {
                    get
                    {
                        return BackgroundImage;
                    }
                    set
                    {
                        BackgroundImage=value;
                    }
                }

                public void ShowWindowNoActivate()
                {
                    Win32.ShowTopMostWindowNoActivate(Handle,Bounds);
                }

                /// <summary>
                /// Answering WM_NCHITTEST with HTTRANSPARENT makes the form invisible to mouse hit
                /// testing, so the drop target beneath it keeps receiving the drag.
                /// </summary>
                protected override void WndProc(ref Message m)
                {
                    if(m.Msg == WM_NCHITTEST)
                    {
                        m.Result = (IntPtr) Win32.HTTRANSPARENT;
                        return;
                    }
                    base.WndProc(ref m);
                }
            }
        }
        #endregion
        #region Properties

        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public IListEx<int> SelectedIndices
        {
            get
            {
                return mList.SelectedIndices;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public IListEx<ICommonListViewItem> SelectedItems
        {
            get
            {
                return mList.SelectedItems;
            }
        }
        

        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public IList<ICommonListViewItem> IndicatedItems
        {
            get
            {
                return mIndicatedList;
            }
        }


        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]

        public SelectionList<AViewModeDesc> ViewModes
        {
            get
            {
                return mViewModeList;
            }
        }

        /// <summary>
        /// The setter swaps the mode without disposing the old one or laying out again. Changing
        /// ViewModes goes through ActiveViewModeChangedHandler, which does both.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public ViewMode ActiveViewMode
        {
            get
            {
                return mActiveViewMode;
            }
            set
            {
                mActiveViewMode=value;
            }
        }


        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public BindingList<ICommonListViewItem> Items
        {
            get
            {
                return mList;
            }
        }

        #region ViewOptions

        /// <summary>
        /// Refreshes the shared options object before returning it. The swatch is taken from the
        /// first item's image only when items exist, and otherwise keeps its previous value. The
        /// same object is passed with ViewOptionsChanged.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public ViewOptions2 ViewOptions
        {
            get
            {
                mViewOptions.IconSizes=mIconSizes;
                mViewOptions.ViewModeDescs=mViewModeList;
                if(Items.Count>0)
                {
                    mViewOptions.Swatch=Items[0].ItemImage;
                }
                mViewOptions.IconsizeSelectedIndex=
                mIconSizes.SelectedIndex;
                mViewOptions.ViewModeDescSelectedIndex=
                mViewModeList.SelectedIndex;
                return mViewOptions;
            }
        }
        #endregion

        #region Private properties
        /// <summary>
        /// 0 when there is no vertical bar or it is hidden.
        /// </summary>
        public int VScrollBarWidth
        {
            get
            {
                if (VScrollBar == null || !VScrollBar.Visible)
                {
                    return 0;
                }
                else
                {
                    return VScrollBar.Width;
                }
            }
        }

        public int VScrollBarValue
        {
            get
            {
                if(VScrollBar==null || !VScrollBar.Visible)
                {
                    return 0;
                }
                else
                {
                    return VScrollBar.Value;
                }
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The setter recalculates the state-image size but does not lay out or repaint. Icon size
        /// changes made through IconSizes do both.
        /// </summary>
        public Size IconSize
        {
            get
            {
                return mIconSize;
            }
            set
            {
                mIconSize=value;
                UpdateStateImageSize();
            }
        }

        /// <summary>
        /// Margin of items.
        /// </summary>
        public int ItemMarginX
        {
            get
            {
                return mItemMarginX;
            }
            set
            {
                // Zero is accepted and only negative margins throw.
                if(value<0)
                {
                    throw new Exception("The margin must be bigger than 0");
                }
                mItemMarginX=value;
            }
        }

        public int ItemMarginY
        {
            get
            {
                return mItemMarginY;
            }
            set
            {
                if(value<0)
                {
                    throw new Exception("The margin must be bigger than 0");
                }
                mItemMarginY=value;
            }
        }

        /// <summary>
        /// To wheher the selection is started inside an item or in a unoccupied position.
        /// </summary>
        public float SelectStartDefine
        {
            get
            {
                return mSelectStartDefine;
            }
            set
            {
                mSelectStartDefine=value;
            }
        }

        /// <summary>
        /// Computed by the active view's item UI from the current icon size and font, so it changes
        /// with the view mode. In the null mode it is 0 by 0.
        /// </summary>
        public Size ItemSize
        {
            get
            {
                return mActiveViewMode.ItemViewUI.
                       ItemSize(mIconSize,Font);
            }
        }

        public Color SelectBoundColor
        {
            get
            {
                return mSelectBoundColor;
            }
            set
            {
                mSelectBoundColor=value;
            }
        }


        public Point StateImageOffset
        {
            get
            {
                return mStateImageOffset;
            }
            set
            {
                mStateImageOffset = value;
                Invalidate();
            }
        }
        
        #region Control area size properties


        /// <summary>
        /// Subtracts the vertical bar's width whenever the bar object exists, even when hidden.
        /// ClientLeft and ClientRight instead check visibility.
        /// </summary>
        public int ClientWidth
        {
            get
            {
                return Width-((mVScroll==null)?0:
                              mVScroll.Width);
            }
        }

        public int ClientLeft
        {
            get
            {
                if(!IsVScrollBarVisibleAndOnLeft)
                {
                    return 0;
                }
                else
                {
                    return mVScroll.Width;
                }
            }
        }

        /// <summary>
        /// The right edge of the item area. It excludes the vertical bar only when that bar is
        /// visible and on the right.
        /// </summary>
        public int ClientRight
        {
            get
            {
                if(!IsVScrollBarVisibleAndOnRight)
                {
                    return ClientRectangle.Right;
                }
                else
                {
                    return ClientRectangle.Right-mVScroll.Width;
                }
            }
        }

        public bool IsVScrollBarVisibleAndOnLeft
        {
            get
            {
                return mVScroll!=null && mVScroll.Visible && !mVScrollBarOnRight;
            }
        }

        public bool IsVScrollBarVisibleAndOnRight
        {
            get
            {
                return mVScroll!=null && mVScroll.Visible && mVScrollBarOnRight;
            }
        }
        #endregion

        public bool VScrollBarOnRight
        {
            get
            {
                return mVScrollBarOnRight;
            }
            // Moving the bar keeps its position. The value is read, the bar removed, the side
            // flipped, and the view UI lays out again. If a bar exists after that, the old value
            // is restored, capped at MaxValue minus MaxStep.
            set
            {
                if(mVScrollBarOnRight==value)
                {
                    return;
                }

                if (mVScroll == null)
                {
                    mVScrollBarOnRight = value;
                    return;
                }
                
                int tempVScrollValue=VScrollBarValue;
                RemoveVScrollBar();
                mVScrollBarOnRight=value;
                mActiveViewMode.CommonListViewUI.DoLayout();
                if(VScrollBar!=null)
                {
                    VScrollBar.Value=Math.Min(VScrollBar.MaxValue-VScrollBar.MaxStep,tempVScrollValue);
                }
                Invalidate();
            }
        }

        public static int VerticalScrollBarWidth
        {
            get
            {
                return SystemInformation.VerticalScrollBarWidth;    
            }
        }

        public bool IgnoreSelectionChanges
        {
            get
            {
                return mIgnoreSelectionChanges;
            }
            set
            {
                mIgnoreSelectionChanges=value;
            }
        }


        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public IScrollService VScrollBar
        {
            get
            {
                return mVScroll;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]        
        public IScrollService HScrollBar
        {
            get
            {
                return mHScroll;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]        
        public ICommonListViewItem HoveredItem
        {
            get
            {
                return mHoveredItem;
            }
        }

        /// <summary>
        /// Set true will deselect items when mouse up is outside of
        /// all items. False means never deselect seleciton, true
        /// is default.
        /// </summary>
        public bool DeselectedItemByClickingOnBlank
        {
            get
            {
                return mDeselectedItemByClickingOnBlank;
            }
            set
            {
                mDeselectedItemByClickingOnBlank=value;
            }
        }


        /// <summary>
        /// The getter clamps the stored index into 0..Count-1 and writes the clamped value back,
        /// returning -1 only when Items is empty. For example, a stored 7 with 5 items becomes 4,
        /// and a stored -1 with items becomes 0. The setter stores any value unchecked.
        /// </summary>
        public int LastSelectedIndex
        {
            get
            {
                if(mLastSelectedIndex>=Items.Count)
                {
                    mLastSelectedIndex=Items.Count-1;
                }
                if(mLastSelectedIndex<0)
                {
                    mLastSelectedIndex=0;
                }
                if(Items.Count==0)
                {
                    return -1;
                }
                return mLastSelectedIndex;
            }
            set
            {
                mLastSelectedIndex=value;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility
        (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public SelectionList<Size> IconSizes
        {
            get
            {
                return mIconSizes;
            }
        }

        public V12ToolTip ToolTip
        {
            get
            {
                return mToolTip;
            }
        }

        public Padding ItemBoundMargin
        {
            get
            {
                return mItemBoundMargin;
            }
            set
            {
                mItemBoundMargin=value;
            }
        }

        public bool SkipCtrlMouseWheel
        {
            get
            {
                return mSkipCtrlMouseWheel;
            }
            set
            {
                mSkipCtrlMouseWheel=value;
            }
        }

        public bool LabelEdit
        {
            get
            {
                return mLabelEdit;
            }
            set
            {
                mLabelEdit=value;
            }
        }

        /// <summary>
        /// -1 when no item is armed for dragging or that item is no longer in Items.
        /// </summary>
        public int DraggingItemIndex
        {
            get
            {
                return Items.IndexOf(mDraggingItem);
            }
        }

        public bool DrawBorder
        {
            get
            {
                return mDrawBorder;
            }
            set
            {
                mDrawBorder=value;
            }
        }

        /// <summary>
        /// Border color must be DrawBorder property is true,
        /// otherwise nothing will be drew.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return mBorderColor;
            }
            set
            {
                mBorderColor=value;
            }
        }

        /// <summary>
        /// Border width must be DrawBorder property is
        /// set to true, otherwise nothing will be drew.
        /// Default is 1.
        /// </summary>
        public int BorderWidth
        {
            get
            {
                return mBorderWidth;
            }
            set
            {
                mBorderWidth=value;
            }
        }

        public bool MultiSelect
        {
            get
            {
                return mMultiSelect;
            }
            set
            {
                mMultiSelect=value;
            }
        }

        public bool ShowDragThumbnail
        {
            get
            {
               return mShowDragThumbnail;
            }
            set
            {
                mShowDragThumbnail=value;
            }
        }

        public bool ShowItemToolTips
        {
            get
            {
                return mShowItemToolTips;
            }
            set
            {
                mShowItemToolTips=value;
            }
        }

        public bool AllowWindowSelect
        {
            get
            {

                return mAllowWindowSelect;
            }
            set
            {
                mAllowWindowSelect=value;
            }
        }

        public bool SupportRightButtonItemClick
        {
            get
            {
                return mSupportRightButtonItemClick;
            }
            set
            {

                mSupportRightButtonItemClick=value;
            }
        }

        public float StateIconRatio
        {
            get
            {
                return mStateIconRatio;
            }
            set
            {

                mStateIconRatio=value;
                UpdateStateImageSize();
            }
        }

        public Size StateImageSize
        {
            get
            {
                return mStateImageSize;
            }
        }

        public int StateImageMinimumSize
        {
            get
            {
                return mStateImageMinimumSize;
            }
            set
            {
                mStateImageMinimumSize=value;
                UpdateStateImageSize();
            }
        }
        public bool StateIconAutoSize
        {
            get
            {
                return mStateIconAutoSize;
            }
            set
            {
                mStateIconAutoSize=value;
                UpdateStateImageSize();
            }
        }
        #endregion
        #endregion
        #region Helpers

        /// <summary>
        /// Each dimension is the icon dimension times StateIconRatio, raised to at least
        /// StateImageMinimumSize and then capped at the icon dimension, with the fraction
        /// truncated. For example, with ratio 0.5, minimum 7 and a 10x40 icon, width is max(5,7)=7
        /// (under 10) and height is max(20,7)=20.
        /// </summary>
        private void UpdateStateImageSize()
        {
            int width;
            Size size=IconSize;
            width=(int)Math.Max(
                size.Width*StateIconRatio,StateImageMinimumSize);
            width=Math.Min(width,IconSize.Width);
            int height;
            size=IconSize;
            height=(int)Math.Max(size.Height*StateIconRatio,StateImageMinimumSize);
            height=Math.Min(height,IconSize.Height);
            mStateImageSize=new Size(width,height);
        }
        
        /// <summary>
        /// Layout needs a parent with a real size. Before that, the view UI is not asked to lay
        /// out.
        /// </summary>
        private void DoLayout()
        {
            if(Parent != null && Parent.Size!=Size.Empty)
            {
                mActiveViewMode.CommonListViewUI.DoLayout();
            }
        }

        /// <summary>
        /// Subscribed to mList's own selection event. It marks a change as pending even when no
        /// indexes are reported, repaints only the affected indexes, and then tries to raise the
        /// public event, which is held back while a gesture has it suspended.
        /// </summary>
        private void ListSelectedIndexChanged(object sender,
                                              BindingListChangedEventArgs<int> args)
        {
            mSelectedItemsChanged=true;
            if(args.AffectedItems==null || args.AffectedItems.Count == 0)
            {
                return;
            }
            IndicatedItems.Clear();
            int[] array=new int[args.AffectedItems.Count];
            for(int i=0;i<args.AffectedItems.Count;i++)
            {
                array[i]=(int)args.AffectedItems[i];
            }
            if(Items.Count>0)
            {
                InvalidateItems(array);
            }
            MaybeTriggerSelectedIndexChanged();
        }
        
        /// <summary>
        /// The drag box is SystemInformation.DragSize centred on the press. For example, a 4x4 drag
        /// size and a press at (100,50) give the box (98,48,4,4). The current selection is copied
        /// so that later selection changes do not alter what gets dragged.
        /// </summary>
        private void PrepareForDrag(MouseEventArgs e)
        {
            Size dragSize = SystemInformation.DragSize;
            mDragBox=new Rectangle(e.X - dragSize.Width/2,
                                           e.Y - dragSize.Height/2,
                                           dragSize.Width,
                                           dragSize.Height);
            mMouseDownPosition=e.Location;
            mDraggingItems=
            new ICommonListViewItem[SelectedItems.Count];
            for(int i=0;i<SelectedItems.Count;i++)
            {
                mDraggingItems[i]=SelectedItems[i];
            }
        }

        /// <summary>
        /// Rebuilds Items with the dragged items moved as a block to TargetIndex. The target is
        /// lowered for every dragged item that sat before it. Example: [A,B,C,D,E] with B and D
        /// dragged to 4: B is at 1 (&lt;4) so the target becomes 3, D is then at 2 (&lt;3) so it
        /// becomes 2, giving [A,C,B,D,E]. Only the moved items end up selected, and ItemReordered
        /// reports the first item's old index and the requested target.
        /// </summary>
        private void DoItemReorderInternal(
        ItemReorderEventArgs e)
        {

            int draggingIndex=
            Items.IndexOf(e.DraggingItems[0]);

            List<ICommonListViewItem> allItems=
            new List<ICommonListViewItem>();

            List<ICommonListViewItem> needToMove=
            new List<ICommonListViewItem>();

            int desIndex=e.TargetIndex;
            
            foreach(ICommonListViewItem item in Items)
            {
                allItems.Add(item);
            }

            foreach(ICommonListViewItem want in e.DraggingItems)
            {
                needToMove.Add(want);
                if(allItems.IndexOf(want)<desIndex)
                {
                    desIndex--;
                }
                allItems.Remove(want);
            }
            if(desIndex==allItems.Count)
            {
                allItems.AddRange(needToMove);
            }
            else
            {
                allItems.InsertRange(desIndex,needToMove);
            }

            BeginUpdate();
            Items.Clear();
            foreach(ICommonListViewItem item in allItems)
            {
                Items.Add(item);
            }
            

            SelectedItems.Clear();
            foreach(ICommonListViewItem item in needToMove)
            {
                item.Selected=true;
            }
            EndUpdate();

            OnItemReordered(new ItemReorderedEventArgs
            (e.DraggingItems,draggingIndex,e.TargetIndex));
        }
        
        /// <summary>
        /// Adds a description to the static registry shared by all instances. An ID that is already
        /// registered throws instead of replacing the earlier one.
        /// </summary>
        public static void RegisterViewModeDesc(AViewModeDesc viewModeDesc)
        {
            if(msViewModeTable.ContainsKey(viewModeDesc.ID))
            {
                throw new ArgumentException("Key already defined");
            }
            msViewModeTable[viewModeDesc.ID]=viewModeDesc;
        }

        #region Init

        /// <summary>
        /// Creates the drag feedback, icon sizes, item list, view-mode list and options object, and
        /// wires their change events to this control. It then registers the default key handlers:
        /// arrows, Home/End, Page Up/Down, Ctrl+A, Enter and F2. It runs before any view mode
        /// exists, which the constructor then sets to the null mode.
        /// </summary>
        private void InitializeData()
        {
            mDragDropFeedback=new DragDropAnimationFeedback(this);
            mActiveViewMode=null;
            mIconSizes=new SelectionList<Size>();
            mIconSizes.SelectedIndexChanged+=
            new EventHandler(IconSizesSelectedIndexChanged);

            
            mList=new MultiSelectionList<ICommonListViewItem>();
            mIndicatedList=new List<ICommonListViewItem>();
            mList.BindingListChanged+=
            new BindingListChangedEventHandler<ICommonListViewItem>(ListBindingListChanged);
            
            mList.SelectedIndexChanged+=new BindingListChangedEventHandler<int>(ListSelectedIndexChanged);
            
            mViewModeList=new SelectionList<AViewModeDesc>();
            mViewModeList.SelectedIndexChanged+=
            new EventHandler(ActiveViewModeChangedHandler);
            
            mViewOptions=new ViewOptions2();
            
            mViewOptions.IconSizes=mIconSizes;
            mViewOptions.ViewModeDescs=mViewModeList;
            mViewOptions.ApplyTo=ApplyTo.CurrentTab;
            mViewOptions.ViewModeDescs=mViewModeList;
            mViewOptions.IconSizes=mIconSizes;

            mShiftMultiSelectTempList=
            new List<ICommonListViewItem>();
            mControlMultiSelectTempList=
            new List<ICommonListViewItem>();
            mKeySupports=
            new Dictionary<Keys, KeySupport>();
            mKeySupports.Add(Keys.Right, new RightKeySupport(this));
            mKeySupports.Add(Keys.Left, new LeftKeySupport(this));
            mKeySupports.Add(Keys.Up,new UpKeySupport(this));
            mKeySupports.Add(Keys.Down, new DownKeySupport(this));
            mKeySupports.Add(Keys.Home,new HomeKeySupport(this));
            mKeySupports.Add(Keys.End, new EndKeySupport(this));
            mKeySupports.Add(Keys.Prior, new PgUpKeySupport(this));
            mKeySupports.Add(Keys.Next, new PgDnKeySupport(this));
            mKeySupports.Add(Keys.A, new AKeySupport(this));
            mKeySupports.Add(Keys.Return, new EnterKeySupport(this));
            mKeySupports.Add(Keys.F2, new F2KeySupport(this));
            
            UpdateStateImageSize();
        }
        
        #endregion
        #region DOing

        #region DO ...

        /// <summary>
        /// A positive delta moves to the next larger index and anything else, zero included, to the
        /// previous one, clamped to the list. For example, with three sizes at index 2, scrolling
        /// up stays at 2. The new index is copied into the options, ViewOptionsChanged is raised,
        /// and the view is laid out again.
        /// </summary>
        private void DoIconSizeChange(int delta)
        {
            if(delta>0)
            {
                IconSizes.SelectedIndex=
                Math.Min(IconSizes.Count-1,
                         IconSizes.SelectedIndex+1);
            }
            else
            {
                IconSizes.SelectedIndex=
                Math.Max(0,IconSizes.SelectedIndex-1);
            }
            mViewOptions.IconsizeSelectedIndex=
            IconSizes.SelectedIndex;
            OnViewOptionsChanged(new
            ViewOptionsChangedEventArgs(mViewOptions));
            DoLayout();
            Invalidate();
        }

        /// <summary>
        /// The wheel delta is subtracted, so rolling away from the user (positive delta) lowers
        /// Value. The result is clamped to MinValue at the low end and to MaxValue-MaxStep+1 at the
        /// high end. For example, Value 10 with delta 120 and MinValue 0 gives 0.
        /// </summary>
        private void DoScorllChangeByMouseWheel(IScrollService scroll,int delta)
        {
            if(scroll.Value-delta>scroll.MaxValue-scroll.MaxStep)
            {
                scroll.Value=scroll.MaxValue-scroll.MaxStep+1;
            }
            else if(scroll.Value-delta < scroll.MinValue)
            {
                scroll.Value=scroll.MinValue;
            }
            else
            {
                scroll.Value=scroll.Value-delta;
            }
        }

        #region Upward Methods
        /// <summary>
        /// Adds 8 when past the right item edge, 4 when left of ClientLeft, 2 when below the area
        /// above the horizontal bar and 1 when above the top, then casts the sum to Direction. The
        /// Direction enum defines which members these bits match.
        /// </summary>
        private Direction OverBoundDirection(Point p)
        {
            int result=0;
            int horizontalScrollbarHeight=HScrollBar.Visible?HScrollBar.Height:0;
            if(p.X>ClientRight)
            {
                result+=8;
            }
            if(p.X<ClientLeft)
            {
                result+=4;
            }
            if(p.Y>Height-horizontalScrollbarHeight)
            {
                result+=2;
            }
            if(p.Y<0)
            {
                result++;
            }
            return (Direction)result;
        }

        /// <summary>
        /// Keeps items' Parent in step with membership and repaints as needed. Additions and
        /// replacements set Parent and lay out again, removals clear Parent, moves and swaps
        /// repaint only the indexes involved, and sorting repaints everything.
        /// </summary>
        private void ListBindingListChanged(object sender,
        BindingListChangedEventArgs<ICommonListViewItem> args)
        {
            BindingListChangeTypes type=
            args.ListChangeType;
            
            switch(type)
            {
                case BindingListChangeTypes.Appended: case BindingListChangeTypes.Replaced:
                    foreach(ICommonListViewItem item in args.AffectedItems)
                    {
                        item.Parent = this;
                    }
                    DoLayout();
                    Invalidate();
                    break;
                case BindingListChangeTypes.Inserted:
                    foreach(ICommonListViewItem item in args.AffectedItems)
                    {
                        item.Parent = this;
                    }
                    DoLayout();
                    Invalidate();

                    break;
                case BindingListChangeTypes.Moved:
                    // A move repaints every index between From and To inclusive, because all of
                    // them shift. For example, From 2 and To 5 repaint indexes 2, 3, 4 and 5.
                    int affectedItemsCount=
                    Math.Abs(args.From-args.To)+1;

                    int[] affectedItems=
                    new int[affectedItemsCount];

                    int start=Math.Min(args.From,args.To);

                    for(int i=0;i<affectedItemsCount;i++)
                    {
                        affectedItems[i]=start+i;
                    }
                    mActiveViewMode.CommonListViewUI.
                                     InvalidateItems(affectedItems);
                    break;
                
                case BindingListChangeTypes.Removed:
                    {
                        // When the removed index equals both the stored last index and
                        // Items.Count, the stored index is pulled back to Count-1. The getter's
                        // clamping also covers other cases.
                        if(mLastSelectedIndex==args.AffectedIndex
                            && args.AffectedIndex == Items.Count)
                        {
                            mLastSelectedIndex=Items.Count - 1;
                        }
                        foreach(ICommonListViewItem item in args.AffectedItems)
                        {
                            item.Parent = null;
                        }
                        DoLayout();
                        Invalidate();
                        break;
                    }
                case BindingListChangeTypes.Sorted:
                    Invalidate();
                    break;
                case BindingListChangeTypes.Swaped:
                    {
                        int[] indecis = new int[]{args.From,args.To};
                        mActiveViewMode.CommonListViewUI.InvalidateItems(indecis);
                        break;
                    }
                case BindingListChangeTypes.Updated:
                    {
                        int[] indecis=new int[]{args.AffectedIndex};
                        mActiveViewMode.CommonListViewUI.InvalidateItems(indecis);
                        break;
                    }
            }
        }
        #endregion

        #endregion

        #region Operation Sequence
        #region Events operation sequence
        /// <summary>
        /// Applies the newly selected icon size, which also recomputes the state-image size, then
        /// lays out and repaints.
        /// </summary>
        private void IconSizesSelectedIndexChanged(object sender,EventArgs args)
        {
            IconSize=mIconSizes.SelectedItem;
            DoLayout();
            Invalidate();
        }

        /// <summary>
        /// Disposes the outgoing mode's UI objects, builds a new ViewMode from the selected
        /// description or falls back to the shared null mode when nothing is selected, hides the
        /// horizontal bar so the new layout can decide whether it is needed, and lays out again.
        /// </summary>
        private void ActiveViewModeChangedHandler(object sender,EventArgs args)
        {
            mActiveViewMode.Dispose();
            if(mViewModeList.SelectedIndex!=-1)
            {
                mActiveViewMode=new ViewMode(mViewModeList.SelectedItem,this);
            }
            else
            {
                mActiveViewMode=ViewMode.NullMode;
            }
            HScrollBar.Hide();
            DoLayout();
            Invalidate();
        }

        private void OnItemEndEdit(EndEditEventArgs e)
        {
            // Tooltips are turned back on however the edit ended, since RenameItem turned them
            // off.
            mToolTip.Active=true;
            // Renaming proceeds only when the edit was confirmed. BackEdit reopens the box with
            // its text selected; Continue applies the handler's NewName, which it may have
            // changed.
            if(!e.IsCanceled && LastSelectedIndex!=-1)
            {
                CommonListViewRenameEventArgs eventArgs=
                new CommonListViewRenameEventArgs
                (mRenameItem.ItemName,e.Text, mRenameItem);

                OnItemRenaming(eventArgs);
                if(eventArgs.RenameAction==RenameAction.BackEdit)
                {
                    RenameItem(mRenameItem);
                    mRenameItemTextBox.SelectAll();
                }
                else if(eventArgs.RenameAction==RenameAction.Continue)
                {
                    mRenameItem.ItemName=eventArgs.NewName;
                }
            }
            Invalidate();
        }

        /// <summary>
        /// One-shot: the timer is stopped and a fresh tooltip shows the hovered item's ToolTipText
        /// with a duration of 4000. A null item shows nothing.
        /// </summary>
        private void ToolTipTimerTickHandler(object sender,EventArgs e)
        {
            mToolTipTimer.Stop();
            Point p = Cursor.Position;
            
            if(ReferenceEquals(mToolTipItem,mHoveredItem))
            {
                p= PointToClient(p);
            }
            else
            {
                Rectangle itemBound=
                mActiveViewMode.CommonListViewUI.GetItemTextBound(mToolTipItem);
                p= new Point(itemBound.X,itemBound.Y-5);
            }
            if(mToolTipItem!=null)
            {
                mToolTip = new V12ToolTip();
                mToolTip.Show(mToolTipItem.ToolTipText, 4000);
            }
        }

        /// <summary>
        /// On each tick the rubber band scrolls by mOutSide, and the start corner moves by the
        /// returned step so it stays on the same content. The end corner is pinned to the edge the
        /// cursor left. For example, with mOutSide 20 and room to scroll, the view scrolls 20 and
        /// the start corner's Y drops by 20.
        /// </summary>
        private void MultiSelectTimerTick(object sender,EventArgs e)
        {
            if(VScrollBar!=null && VScrollBar.Visible)
            {
                mMouseStartLocation.Y+=
                DoScorllChangeBySelection(VScrollBar);
                mMouseEndLocation.Y=mOutSide>0?Height-1:0;
            }
            if(HScrollBar.Visible)
            {
                mMouseStartLocation.X+=
                DoScorllChangeBySelection(HScrollBar);

                mMouseEndLocation.X=mOutSide>0?Width-1:0;
            }
            DoMultiSelect();
            Invalidate();
        }

        /// <summary>
        /// The tick marks the delay as over, unless the pressed item is gone. If a release on the
        /// text already asked for a rename, this narrows the selection to that item and opens the
        /// rename box now.
        /// </summary>
        private void RenameDelayTimerTick(object sender,EventArgs e)
        {
            mRenameDelayTimer.Stop();
            if(!Items.Contains(mReadyRenameItem))
            {
                return;
            }
            mReadyRename=true;
            if(mRenameAfterDelay)
            {
                mRenameAfterDelay=false;
                BeginUpdate();
                ClearAllAndSelectCertainItems(new ICommonListViewItem[]{mReadyRenameItem});
                EndUpdate();
                RenameItem(mReadyRenameItem);
            }

        }
        #endregion

        #region DoSomething methods
        /// <summary>
        /// Scrolls by mOutSide, clamped to MinValue..MaxValue-MaxStep+1, and returns the negated
        /// amount actually scrolled. For example, with MaxValue 500, MaxStep 100, Value 395 and
        /// mOutSide 20, Value becomes 401 and the result is -6. With Value 5 and mOutSide -20,
        /// Value becomes 0 and the result is 5.
        /// </summary>
        private int DoScorllChangeBySelection(IScrollService scroll)
        {
            int step;
            if(scroll.Value+mOutSide>scroll.MaxValue-scroll.MaxStep)
            {
                step = -(scroll.MaxValue-scroll.MaxStep+1-scroll.Value);
                scroll.Value=scroll.MaxValue-scroll.MaxStep+1;
            }
            else if(scroll.Value+mOutSide < scroll.MinValue)
            {
                step= scroll.Value-scroll.MinValue;
                scroll.Value=scroll.MinValue;

            }
            else
            {
                step = -mOutSide;
                scroll.Value=scroll.Value+mOutSide;
            }
            return step;
        }

        /// <summary>
        /// When the rename box extends below the control and a vertical bar is visible, the view
        /// scrolls so the box's bottom lines up with the control's bottom, or by the box's Top when
        /// the box is taller than the control. The step is returned so RenameItem can move the box
        /// up by the same amount.
        /// </summary>
        private int DoVScrollChangeByRename()
        {
            int step=0;
            if(VScrollBar!=null && VScrollBar.Visible 
            && mRenameItemTextBox.Bottom>Height)
            {
                if(mRenameItemTextBox.Height>Height)
                {
                    step=mRenameItemTextBox.Top;
                    VScrollBar.Value+=step;
                }
                else
                {
                    step=mRenameItemTextBox.Bottom-Height;
                    VScrollBar.Value+=step;
                }
                Invalidate();
            }
            return step;
        }
    
        /// <summary>
        /// Recomputes the band rectangle from both corners, asks the view UI which items it covers,
        /// and makes the band's start corner the new anchor. Ctrl toggles the covered items, Shift
        /// adds them, and no modifier makes them the whole selection.
        /// </summary>
        private void DoMultiSelect()
        {
            mMultiSelectRect=new Rectangle(
                new Point(Math.Min(mMouseStartLocation.X,mMouseEndLocation.X),
                          Math.Min(mMouseStartLocation.Y,mMouseEndLocation.Y)),
                              new Size(Math.Abs(mMouseStartLocation.X-mMouseEndLocation.X),
                                       Math.Abs(mMouseStartLocation.Y-mMouseEndLocation.Y)));
            
            CommonListViewHitTestRegionInfo info=mActiveViewMode.
                                                 CommonListViewUI.
                                                 HitTestRegion(mMultiSelectRect);
            mLastSelectedIndex=GetLastItemInSelection(info);
            if(Control.ModifierKeys==Keys.Control)
            {
                DoControlMultiSelect(info.Items);
            }
            if(Control.ModifierKeys==Keys.Shift)
            {
                DoShiftMultiSelect(info.Items);
            }
            if(Control.ModifierKeys!=Keys.Control 
            && Control.ModifierKeys!=Keys.Shift)
            {
                ClearAllAndSelectCertainItems(info.Items);
            }
        }
        
        /// <summary>
        /// Undoes the previous band's toggles and then toggles the items under the current band, so
        /// the result is always the selection before the drag with the covered items inverted. For
        /// example, with A selected and B not, a band over A turns A off, and growing it over A and
        /// B leaves A off and B on.
        /// </summary>
        private void DoControlMultiSelect(ICommonListViewItem[] items)
        {
            foreach(ICommonListViewItem item in mControlMultiSelectTempList)
            {
                item.Selected=!item.Selected;
            }
            mControlMultiSelectTempList.Clear();
            mControlMultiSelectTempList.AddRange(items);

            foreach(ICommonListViewItem item in items)
            {
                item.Selected=!item.Selected;
            }
        }
        
        /// <summary>
        /// Deselects the previous band's items and then selects the current ones. An item that was
        /// selected before the drag and is covered and then uncovered ends up deselected.
        /// </summary>
        private void DoShiftMultiSelect(ICommonListViewItem[] items)
        {
            foreach(ICommonListViewItem item in mShiftMultiSelectTempList)
            {
                item.Selected=false;
            }
            mShiftMultiSelectTempList.Clear();
            mShiftMultiSelectTempList.AddRange(items);

            foreach(ICommonListViewItem item in items)
            {
                item.Selected=true;
            }
        }

        /// <summary>
        /// Returns the covered index at the corner where the band started. For example, dragging up
        /// and to the left starts at the bottom-right, so RightBottom is used. When the corners
        /// share an X or Y coordinate, none of the cases match and 0 is returned.
        /// </summary>
        private int GetLastItemInSelection(CommonListViewHitTestRegionInfo hitTestRegionInfo)
        {
            if(mMouseStartLocation.X>mMouseEndLocation.X
            && mMouseStartLocation.Y>mMouseEndLocation.Y)
            {
                return hitTestRegionInfo.RightBottom;
            }
            if(mMouseStartLocation.X<mMouseEndLocation.X 
            && mMouseStartLocation.Y<mMouseEndLocation.Y)
            {
                return hitTestRegionInfo.LeftTop;
            }
            if(mMouseStartLocation.X>mMouseEndLocation.X 
            && mMouseStartLocation.Y<mMouseEndLocation.Y)
            {
                return hitTestRegionInfo.RightTop;
            }
            if(mMouseStartLocation.X<mMouseEndLocation.X 
            && mMouseStartLocation.Y>mMouseEndLocation.Y)
            {
                return hitTestRegionInfo.LeftBottom;
            }
            return 0; 
        }
        
        /// <summary>
        /// Any vertical scroll closes the rename box, takes focus back, repaints and lets the view
        /// UI react to the new offset.
        /// </summary>
        private void OnVScrollScroll(object sender,ScrollEventArgs e)
        {
            if(VScrollBar!=null && VScrollBar.Visible)
            {
                mRenameItemTextBox.HideTextBox();
                Focus();
                Invalidate();
                mActiveViewMode.CommonListViewUI.
                OnScrolled(e);
            }
        }
        
        private void OnHScrollScroll (object sender, ScrollEventArgs e)
        {
            if(HScrollBar.Visible)
            {
                mRenameItemTextBox.HideTextBox();
                Focus();
                Invalidate();
                mActiveViewMode.CommonListViewUI.
                OnScrolled(e);
            }
        }


        #endregion

        #endregion

        #endregion
        #region Operations

        /// <summary>
        /// A Popup handler is attached each time a ContextMenu is assigned.
        /// </summary>
        private void CommonListViewContextMenuChanged(object sender,EventArgs e)
        {
            if(ContextMenu!=null)
            {
                ContextMenu.Popup+=new EventHandler(ContextMenuPopup);
            }
        }

        /// <summary>
        /// Opening the context menu disarms any pending drag and cancels or hides the hover
        /// tooltip, so right-clicking an item for its menu does not start a drag.
        /// </summary>
        private void ContextMenuPopup(object sender,EventArgs e)
        {

            mDragBox=Rectangle.Empty;
            mToolTipTimer.Stop();
            if(mToolTip.Active)
            {
                mToolTip.Hide();
            }    
        }
        /// <summary>
        /// Suspend the Drawing to save states for restore.
        /// </summary>
        public CommonListViewStateInfo SuspendListViewStates()
        {
            // The returned object captures state from this control, and ResumeListViewStates hands
            // the control back to it to restore that state.
            return new CommonListViewStateInfo(this);
        }

        public void ResumeListViewStates(CommonListViewStateInfo statesInfo)
        {
            statesInfo.RestoreCommonListViewStates(this);
        }

        /// <summary>
        /// mVScroll becomes null, so VScrollBar returns null afterwards. Code in this class checks
        /// for null before using it.
        /// </summary>
        public void RemoveVScrollBar()
        {
            Controls.Remove(mVScroll);
            mVScroll=null;
        }

        /// <summary>
        /// Creates a new bar that fills the height inside the border and sits against the
        /// configured side, inset by the border width when DrawBorder is on. For example, Height
        /// 300 with border width 2 gives a 296-pixel bar at Y 2. Callers remove any existing bar
        /// first, because this always creates another one.
        /// </summary>
        public void AddVScrollBar()
        {
            int frameWidth=mDrawBorder?mBorderWidth:0;
            mVScroll=new VScroll();
            mVScroll.Height=Height-frameWidth*2;
            mVScroll.Anchor=AnchorStyles.Top|AnchorStyles.Bottom;
            if(mVScrollBarOnRight)
            {
                mVScroll.Anchor|=AnchorStyles.Right;
                mVScroll.Location=new Point(Width-mVScroll.Width-frameWidth,frameWidth);
            }
            else
            {
                mVScroll.Anchor|=AnchorStyles.Left;
                mVScroll.Location=new Point(frameWidth,frameWidth);
            }

            mVScroll.Scroll+=new ScrollEventHandler(OnVScrollScroll);

            Controls.Add(mVScroll);
            mVScroll.Visible=true;
        }

        #region Public methods
        /// <summary>
        /// Builds a separate item UI from the given description to measure with the icon size the
        /// options select. That index must be valid for IconSizes.
        /// </summary>
        public Size ItemSizeByViewOptions(ViewOptions2 option,AViewModeDesc viewmode)
        {
                Size iconSize=IconSizes[option.IconsizeSelectedIndex];
                AItemViewUI itemViewUI=viewmode.GetItemViewUI(this);
                return itemViewUI.ItemSize(iconSize,Font);
        }

        /// <summary>
        /// A plain flag with no nesting count: the first EndUpdate ends the update. Scroll
        /// positions are saved here so that rebuilding Items does not lose the user's place.
        /// </summary>
        public void BeginUpdate()
        {
            mTempVScrollValue=VScrollBarValue;
            mTempHScrollValue=HScrollBar.Value;
            mUpdating=true;
        }

        /// <summary>
        /// Restores the saved scroll values, each capped at its bar's MaxValue, then lays out and
        /// repaints once for everything changed while painting was off.
        /// </summary>
        public void EndUpdate()
        {
            mUpdating=false;
            if(VScrollBar!=null)
            {
                mVScroll.Value=(mTempVScrollValue>mVScroll.MaxValue)?mVScroll.MaxValue:mTempVScrollValue;
            }
            mHScroll.Value=(mTempHScrollValue>mHScroll.MaxValue)?mHScroll.MaxValue:mTempHScrollValue;
            DoLayout();
            Invalidate();
        }
        
        /// <summary>
        /// Places the edit box over the item's text bounds with the control's font, scrolls it into
        /// view, and shifts it up by the amount scrolled. The item is recorded for OnItemEndEdit,
        /// tooltips are hidden and disabled until the edit ends, and the pending-rename flags are
        /// cleared.
        /// </summary>
        public void RenameItem(ICommonListViewItem item)
        {
            if(!mLabelEdit)
            {
                return;
            }
            mToolTip.Hide();
            mToolTip.Active=false;
            Rectangle textRect=
            mActiveViewMode.CommonListViewUI.GetItemTextBound(item);
            mRenameItemTextBox.Location=textRect.Location;
            mRenameItemTextBox.Size=textRect.Size;
            mRenameItemTextBox.Font=Font;

            mRenameItemTextBox.Show(item.ItemName);

            int vScrollChangeValue=DoVScrollChangeByRename();
            mRenameItemTextBox.Location= mRenameItemTextBox.Location-new Size(0,vScrollChangeValue);
            mRenameItem=item;
            mReadyRename=false;
            mRenameAfterDelay=false;
        }

        /// <summary>
        /// This method can be called to invalidate the items with
        /// certain indecis, and when the operation is finished,
        /// redraw these items.
        /// It is useful when you want to change an item , but
        /// don't want to redraw the whole thing.
        /// Note caution your code,it might make the UI
        /// inconsistent if it is used improperly.
        /// </summary>
        public void InvalidateItems(int[] indecis)
        {
            // Skipped while updating or without a sized parent. EndUpdate's full repaint covers
            // anything skipped while updating.
            if(!mUpdating && Parent != null && Parent.Size!=Size.Empty)
            {  
                ActiveViewMode.CommonListViewUI.InvalidateItems(indecis);
            }
        }

        public void DrawItems(int[] indecis) 
        {
            if(!mUpdating && Parent != null && Parent.Size!=Size.Empty)
            {
                ActiveViewMode.CommonListViewUI.DrawItems(indecis);
            }
        }

        /// <summary>
        /// Looks the item up through Items, so the index must be in 0..Count-1, or the list indexer
        /// throws.
        /// </summary>
        public void EnsureVisible(int index)
        {
            mActiveViewMode.CommonListViewUI.EnsureVisible(Items[index]);
        }

        public void EnsureVisible(ICommonListViewItem item)
        {
            mActiveViewMode.CommonListViewUI.EnsureVisible(item);
        }

        public Rectangle GetItemBound(ICommonListViewItem item)
        {
            return mActiveViewMode.CommonListViewUI.GetItemBound(item);
        }

        #endregion
        #endregion

        #endregion
        #endregion
        #endregion
    }
}

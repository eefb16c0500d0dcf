using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonListView;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;

namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    /// Place Item List View. 
    /// Restrict user can only select one item.
    /// No multi-selection support.
    /// </summary>
    public class PlaceListView : CaltetroListView
    {
        /// <summary>
        /// The places setter
        /// </summary>
        private ShellPlacesList mPlaces;

        /// <summary>
        /// the in reorder flag
        /// </summary>
        private bool mInReorder;

        /// <summary>
        /// On Mouse Down
        /// </summary>
        /// <param name="e">The event args</param>
        /// <remarks>Overrides base class implementation</remarks>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Mouse presses that miss every item, or use a button other than the left one, never
            // reach the base class, so clicking empty space or right-clicking cannot clear or
            // change the single selection.
            CommonListViewHitTestInfo hitInfo = ActiveViewMode.CommonListViewUI.HitTest(e.Location);
            if (e.Button == MouseButtons.Left && hitInfo.Item != null)
            {
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// On Mouse Up
        /// </summary>
        /// <param name="e">The event args</param>
        /// <remarks>Overrides base class implementation</remarks>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Same filter as OnMouseDown, so a release is only forwarded when the press could also
            // have been forwarded.
            CommonListViewHitTestInfo hitInfo = ActiveViewMode.CommonListViewUI.HitTest(e.Location);
            if (e.Button == MouseButtons.Left && hitInfo.Item != null)
            {
                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// The constructor
        /// </summary>
        public PlaceListView()
        {
            InitViewMode();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">true for dispose, false otherwise</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnwireEvents();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Init mode setting for this list view
        /// </summary>
        private void InitViewMode()
        {
            BackColor = Color.White;
            ViewModes.Add(new PlaceModeDesc());
            IconSizes.Add(new Size(36, 36));
            ViewModes.SelectedIndex = 0;
            IconSizes.SelectedIndex = 0;
        }

        /// <summary>
        /// Databinding
        /// </summary>
        /// <param name="places">the PlacesBindingList</param>
        internal void DataBind(ShellPlacesList places)
        {
            ThrowHelper.CheckArgumentNull(places, "places");
            mPlaces = places;
            WireEvents();
        }

        /// <summary>
        /// Event wiring
        /// </summary>
        private void WireEvents()
        {
            mPlaces.BindingListChanged += mPlaces_BindingListChanged;
            mPlaces.SelectedIndexChanged += mPlaces_SelectedIndexChanged;
            SelectedIndexChanged += PlaceListView_SelectedIndexChanged;
            BeginDrag += PlacesListView_BeginDrag;
            EndDrag += PlaceListView_EndDrag;
            ItemReordered += PlaceListView_ItemReordered;
            DragOver += PlaceListView_DragOver;
            DragDrop += PlaceListView_DragDrop;
        }

        /// <summary>
        /// UnWiring events to avoid memory leak
        /// </summary>
        private void UnwireEvents()
        {
            // mPlaces is null when DataBind was never called, so only the control's own handlers
            // are detached in that case.
            if (mPlaces != null)
            {
                mPlaces.BindingListChanged -= mPlaces_BindingListChanged;
                mPlaces.SelectedIndexChanged -= mPlaces_SelectedIndexChanged;
            }
            SelectedIndexChanged -= PlaceListView_SelectedIndexChanged;
            BeginDrag -= PlacesListView_BeginDrag;
            ItemReordered -= PlaceListView_ItemReordered;
            DragOver -= PlaceListView_DragOver;
            DragDrop -= PlaceListView_DragDrop;
        }

        /// <summary>
        /// Sync up the SelectedIndex to main model
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="args">the event args</param>
        private void PlaceListView_SelectedIndexChanged(object sender, BindingListChangedEventArgs<int> args)
        {
            // Selection changes raised while a drag-reorder is in progress are ignored, so the
            // model is not pushed to an intermediate index. The index is also bounds-checked
            // against Places before it is written back, and an equal value is skipped so the two
            // selection handlers do not feed each other.
            if (!mInReorder && SelectedItems != null && SelectedItems.Count != 0 && SelectedIndices[0] < Places.Count &&
                Places.SelectedIndex != SelectedIndices[0])
            {
                Places.SelectedIndex = SelectedIndices[0];
            }
        }

        /// <summary>
        /// Handler for the places list changed event.
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="args">The event args</param>
        private void mPlaces_BindingListChanged(object sender, BindingListChangedEventArgs<PlaceItem> args)
        {
            switch (args.ListChangeType)
            {
                case BindingListChangeTypes.Appended:
                    foreach (PlaceItem item in args.AffectedItems)
                    {
                        Items.Add(item);
                    }
                    break;

                case BindingListChangeTypes.Inserted:
                    foreach (PlaceItem item in args.AffectedItems)
                    {
                        // Every affected item goes in at the same AffectedIndex, so with several
                        // items each one lands before the one inserted before it.
                        Items.Insert(args.AffectedIndex, item);
                    }
                    break;

                case BindingListChangeTypes.Removed:
                    foreach (PlaceItem item in args.AffectedItems)
                    {
                        // The item is disposed before it is removed from Items.
                        item.Dispose();
                        Items.Remove(item);
                    }
                    break;
            }
            // An empty list is repainted explicitly so that stale items are not left on screen.
            if (Items.Count == 0)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Event handler on main model selectedIndex change
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the event handler</param>
        private void mPlaces_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This assumes Items and Places hold the same order, which the BindingListChanged
            // handler keeps by mirroring each append, insert and delete.
            if (Places.SelectedIndex != -1)
            {
                SelectedItems.Clear();
                Items[Places.SelectedIndex].Selected = true;
            }
            else
            {
                SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Begin Drag event handler
        /// </summary>
        /// <param name="args">The Begin drag event arguments</param>
        private void PlacesListView_BeginDrag(BeginDragEventArgs args)
        {
            // Set first so that the selection handler ignores selection churn until EndDrag clears
            // the flag.
            mInReorder = true;
            PlaceItem[] items = new PlaceItem[args.DraggingItems.Length];
            for (int i = 0; i < args.DraggingItems.Length; ++i)
            {
                items[i] = (PlaceItem)args.DraggingItems[i];
            }

            CaltetroBeginDragEventArgs mArgs = (CaltetroBeginDragEventArgs)args;
            // Drag data is only attached for a single item. With several items only the allowed
            // effects are set.
            if (items.Length == 1)
            {
                mArgs.DragAndDropData = new CaltetroListViewDragAndDropData(items, typeof(PlaceItem), this);
                mArgs.DragDataType = typeof(PlaceItem).ToString();
                DragDataType = typeof(PlaceItem).ToString();
            }
            // Effects are set however many items are dragged.
            mArgs.Effects = DragDropEffects.Copy | DragDropEffects.Move |
                DragDropEffects.Link | DragDropEffects.Scroll;
        }

        /// <summary>
        /// Drag End event
        /// </summary>
        /// <param name="args">the event args</param>
        private void PlaceListView_EndDrag(EndDragEventArgs args)
        {
            mInReorder = false;
        }

        /// <summary>
        /// Listening to the item reordered event
        /// </summary>
        /// <param name="args">the event param</param>
        private void PlaceListView_ItemReordered(ItemReorderedEventArgs args)
        {
            // When an item moves down, EndIndex counts the slot before the item was taken out, so
            // the target shifts up by one. For example, moving index 1 to EndIndex 4 calls
            // Places.Move(1, 3). Moving up uses EndIndex unchanged.
            int index = args.EndIndex;
            if (args.EndIndex > args.StartIndex)
            {
                index = args.EndIndex - 1;
            }
            Places.Move(args.StartIndex, index);
        }

        /// <summary>
        /// Event handler for dragged over the control
        /// </summary>
        /// <param name="sender">The sender of this event, the PlaceListView</param>
        /// <param name="e">The DragEventArgs</param>
        private void PlaceListView_DragOver(object sender, DragEventArgs e)
        {
            // Only shell ID-list data is accepted, and then only as a copy. Any other data leaves
            // e.Effect as it was.
            if (QueryGetData(e))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Event handler for dragged drop on the control
        /// </summary>
        /// <param name="sender">The sender of this event, the PlaceListView</param>
        /// <param name="e">The DragEventArgs</param>
        private void PlaceListView_DragDrop(object sender, DragEventArgs e)
        {
            // Dropped folders already in Places, matched by ItemPath, are skipped, so a folder
            // cannot appear twice.
            List<PlaceItem> places = GetDragData(e);
            if (places != null && places.Count != 0)
            {
                Point selfCoordinate = PointToClient(new Point(e.X, e.Y));
                CommonListViewHitTestInfo hitInfo = ActiveViewMode.CommonListViewUI.HitTest(
                    new Point(selfCoordinate.X, selfCoordinate.Y));

                // Null when the drop misses every item. In that case the new places are appended
                // at the end instead of inserted before the item under the cursor.
                PlaceItem self = (PlaceItem)hitInfo.Item;

                foreach (PlaceItem item in places)
                {
                    if (Places.FindIndex(item.ItemPath) == -1)
                    {
                        if (self != null)
                        {
                            // Each item is inserted before the same target item, so several
                            // dropped folders keep their dropped order just ahead of it.
                            Places.Insert(Places.IndexOf(self), item);
                        }
                        else
                        {
                            Places.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Query dragged data
        /// </summary>
        /// <param name="e">Event args</param>
        /// <returns>true if data are following the expected type, false otherwise.</returns>
        private bool QueryGetData(DragEventArgs e)
        {
            bool queryOk = false;
            System.Runtime.InteropServices.ComTypes.IDataObject dataObj = null;

            try
            {
                if (e.Data is DataObject dataObject)
                {
                    dataObj = dataObject;

                    // Asks for the shell's ID-list clipboard format as an HGLOBAL; lindex -1 means
                    // all of the data.
                    FORMATETC fmtetc = new FORMATETC
                    {
                        cfFormat = (short)Win32.RegisterClipboardFormat("Shell IDList Array"),
                        dwAspect = DVASPECT.DVASPECT_CONTENT,
                        lindex = -1,
                        tymed = TYMED.TYMED_HGLOBAL
                    };
                    // QueryGetData returns 0 (S_OK) when the format is available.
                    if (dataObj.QueryGetData(ref fmtetc) == 0)
                    {
                        queryOk = true;
                    }
                }
            }
            finally
            {
                // ReleaseComObject is only called when the object is a runtime-callable wrapper. A
                // managed DataObject is left alone.
                if (dataObj != null && System.Runtime.InteropServices.Marshal.IsComObject(dataObj))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dataObj);
                }
            }
            return queryOk;
        }


        /// <summary>
        /// Get data from the drag event argument
        /// </summary>
        /// <param name="e">the argument for drag event</param>
        /// <returns>the places item group.</returns>
        private List<PlaceItem> GetDragData(DragEventArgs e)
        {
            List<PlaceItem> places = new List<PlaceItem>();
            System.Runtime.InteropServices.ComTypes.IDataObject dataObj = null;

            try
            {
                if (e.Data is DataObject dataObject)
                {
                    dataObj = dataObject;

                    FORMATETC fmtetc = new FORMATETC
                    {
                        cfFormat = (short)Win32.RegisterClipboardFormat("Shell IDList Array"),
                        dwAspect = DVASPECT.DVASPECT_CONTENT,
                        lindex = -1,
                        tymed = TYMED.TYMED_HGLOBAL
                    };
                    if (dataObj.QueryGetData(ref fmtetc) == 0)
                    {
                        STGMEDIUM medium;
                        dataObj.GetData(ref fmtetc, out medium);
                        IntPtr dataPointer = medium.unionmember;
                        using (CIDAWrapper wrapper = new CIDAWrapper(dataPointer))
                        {
                            // Each child ID list in the array is relative to the parent folder, so
                            // it is combined with the folder's ID list to form a full one.
                            ShellIDList folderItem = ShellIDList.FromPIDL(wrapper.Folder);
                            for (int i = 0; i < wrapper.Count; ++i)
                            {
                                ShellIDList item = ShellIDList.FromPIDL(wrapper[i]);
                                item = folderItem.Combine(item);
                                // Only entries that report the folder attribute become places, so
                                // dropped files are dropped silently.
                                if (IsValidFolder(item))
                                {
                                    places.Add(new PlaceItem(item, this));
                                }
                            }
                            folderItem.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (dataObj != null && System.Runtime.InteropServices.Marshal.IsComObject(dataObj))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(dataObj);
                }
            }
            return places;
        }

        /// <summary>
        /// Check if the incoming idList represents a valid folder
        /// </summary>
        /// <param name="idList">The id list to be checked</param>
        /// <returns>true for valid folder, false otherwise</returns>
        private bool IsValidFolder(ShellIDList idList)
        {
            bool ok = false;
            // Only these attribute bits are queried. A result of zero means neither bit is set and
            // the entry is rejected.
            Win32.SFGAOF attr = Win32.SFGAOF.SFGAO_FOLDER | Win32.SFGAOF.SFGAO_FILESYSANCESTOR;

            attr = ShellIDList.GetAttributes(idList, attr);
            if ((uint)attr != 0 && ShellIDList.IsFolder(attr))
            {
                ok = true;
            }
            return ok;
        }

        /// <summary>
        /// Places Getter
        /// </summary>
        private ShellPlacesList Places
        {
            get
            {
                return mPlaces;
            }
        }

        /// <summary>
        /// UI for this placeItem
        /// </summary>
        private class PlaceItemUI : AItemViewUI
        {
            /// <summary>
            /// Text format flags
            /// </summary>
            private static readonly TextFormatFlags msTextFormatFlags =
                     TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter |
                     TextFormatFlags.SingleLine | TextFormatFlags.NoPadding;

            /// <summary>
            /// Extra Margin space for placeText rendering.
            /// </summary>
            private const int kTextMargin = 10;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="parent">The parent.</param>
            public PlaceItemUI(CommonListView parent)
                : base(parent)
            {
            }

            /// <summary>
            /// Item Width
            /// </summary>
            private int ItemWidth
            {
                get
                {
                    // 3 pixels short of the client width, so an item fills one column.
                    return mParent.ClientWidth - 3;
                }
            }

            /// <summary>
            /// Item Size
            /// </summary>
            /// <param name="iconSize">The iconSize</param>
            /// <param name="font">The font</param>
            /// <returns>The item size accordingly</returns>
            public override Size ItemSize(Size iconSize, Font font)
            {
                // Height is the icon, one text line plus 2 pixels, the vertical margins, and the
                // bottom margin counted once more. For example, a 36-pixel icon, font height 15
                // and margins 4/4 give 36+15+2+8+4 = 65.
                return new Size
                {
                    Width = ItemWidth,
                    Height = iconSize.Height + mParent.Font.Height + 2 + mParent.ItemBoundMargin.Vertical + mParent.ItemBoundMargin.Bottom,
                };
            }

            /// <summary>
            /// The bounding rec of item text given the item rec
            /// </summary>
            /// <param name="rect">item rec</param>
            /// <returns>The bounding rec for item text</returns>
            public override Rectangle GetItemTextBound(Rectangle rect)
            {
                Rectangle selfRect = new Rectangle
                {
                    Height = mParent.Font.Height + 2,
                    Width = ItemWidth - mParent.ItemBoundMargin.Horizontal - kTextMargin,
                };
                // The text box is centred horizontally in the item and sits 1.5 bottom margins
                // above its bottom edge.
                selfRect.Location =
                    new Point(rect.Left + (ItemWidth - selfRect.Width) / 2, rect.Bottom - selfRect.Height - (int)(mParent.ItemBoundMargin.Bottom * 1.5f));
                return selfRect;
            }

            /// <summary>
            /// Draws the itemText.
            /// </summary>
            /// <param name="g">Graphics object.</param>
            /// <param name="item">The item.</param>
            /// <param name="rec">The rec.</param>
            public override void DrawItem(Graphics g, ICommonListViewItem item, Rectangle rec)
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                // Fill the rec with background color
                GraphicsPath path = new GraphicsPath(FillMode.Winding);
                path.AddLine(rec.Left, rec.Top, rec.Left, rec.Bottom);
                path.AddLine(rec.Left, rec.Bottom, rec.Right, rec.Bottom);
                path.AddLine(rec.Right, rec.Bottom, rec.Right, rec.Top);
                path.AddLine(rec.Right, rec.Top, rec.Left, rec.Top);
                g.FillPath(new SolidBrush(mParent.BackColor), path);
                g.DrawPath(new Pen(mParent.BackColor), path);

                // Outline with 4-pixel corner arcs, used for the selected and hover highlight.
                GraphicsPath topRoundRec = new GraphicsPath(FillMode.Winding);
                topRoundRec.AddLine(rec.Left, rec.Top + 2, rec.Left, rec.Bottom - 2);
                topRoundRec.AddArc(rec.Left, rec.Bottom - 4, 4, 4, -180, -90);
                topRoundRec.AddLine(rec.Left + 2, rec.Bottom, rec.Right - 2, rec.Bottom);
                topRoundRec.AddArc(rec.Right - 4, rec.Bottom - 4, 4, 4, 90, -90);
                topRoundRec.AddLine(rec.Right, rec.Bottom - 2, rec.Right, rec.Top + 4);
                topRoundRec.AddArc(rec.Right - 4, rec.Top, 4, 4, 0, -90);
                topRoundRec.AddLine(rec.Right - 2, rec.Top, rec.Left + 2, rec.Top);
                topRoundRec.AddArc(rec.Left, rec.Top, 4, 4, -90, -90);

                // Fill the bottom rec with grey color
                GraphicsPath bottomRec = new GraphicsPath(FillMode.Winding);
                bottomRec.AddLine(rec.Left, rec.Bottom - 2, rec.Right, rec.Bottom - 2);
                bottomRec.AddArc(rec.Left, rec.Bottom - 4, 4, 4, -180, -90);
                bottomRec.AddLine(rec.Left + 2, rec.Bottom, rec.Right - 2, rec.Bottom);
                bottomRec.AddArc(rec.Right - 4, rec.Bottom - 4, 4, 4, 90, -90);

                // Color, line thinkness
                Pen page = new Pen(Color.FromArgb(127, 157, 185), 1);
                Pen pepage = new Pen(Color.FromArgb(210, 210, 208), 1);
                page.Alignment = PenAlignment.Inset;
                pepage.Alignment = PenAlignment.Inset;

                // Background colors to be used to fill the page
                Brush white = new LinearGradientBrush(rec, Color.FromArgb(255, 255, 255),
                    Color.FromArgb(248, 248, 248), 90);
                Brush whitegrey = new LinearGradientBrush(rec, Color.FromArgb(251, 251, 248),
                    Color.FromArgb(240, 240, 230), 90);
                Brush grey = new LinearGradientBrush(rec, Color.FromArgb(240, 240, 230),
                    Color.FromArgb(210, 210, 208), 90);

                // Fill the rec.
                if (item.Selected)
                {
                    g.FillPath(white, topRoundRec);
                    g.DrawPath(page, topRoundRec);
                }
                else if (item.Rollovered)
                {
                    g.FillPath(whitegrey, topRoundRec);
                    g.FillPath(grey, bottomRec);
                    g.DrawPath(pepage, topRoundRec);
                }

                Rectangle iconRect = new Rectangle();
                iconRect.Size = mParent.IconSize;
                // Centred horizontally and pushed down by 1.5 top margins.
                iconRect.Location = new Point(rec.Left + (ItemWidth - mParent.IconSize.Width) / 2, rec.Location.Y + (int)(mParent.ItemBoundMargin.Top * 1.5f));
                if (item.ItemImage != null)
                {
                    g.DrawImage(item.ItemImage, iconRect);
                }

                Rectangle itemRect = GetItemTextBound(rec);
                System.Windows.Forms.TextRenderer.DrawText(g, item.ItemName, mParent.Font, itemRect, mParent.ForeColor, msTextFormatFlags);

                page.Dispose();
                pepage.Dispose();
                white.Dispose();
                whitegrey.Dispose();
                grey.Dispose();
            }
        }

        /// <summary>
        /// The Mode Used
        /// </summary>
        private class PlaceModeDesc : AViewModeDesc
        {
            /// <summary>
            /// ID
            /// </summary>
            public override string ID
            {
                get
                {
                    return "Place Item";
                }
            }

            /// <summary>
            /// UI Name
            /// </summary>
            public override string UIName
            {
                get
                {
                    return StringTable.PlaceModeName;
                }
            }

            /// <summary>
            /// Get commonListViewUI.
            /// </summary>
            /// <param name="parent">The parent</param>
            /// <returns>The UI corresponding to this placeItem</returns>
            public override ACommonListViewUI GetCommListViewUI(CommonListView parent)
            {
                // A single column with no separator lines between places.
                OneColumnUI ui = new OneColumnUI(parent) { DrawSeparator = false };
                return ui;
            }

            /// <summary>
            /// Get ItemViewUI
            /// </summary>
            /// <param name="parent">the parent</param>
            /// <returns>The Item View UI</returns>
            public override AItemViewUI GetItemViewUI(CommonListView parent)
            {
                return new PlaceItemUI(parent);
            }
        }
    }
}

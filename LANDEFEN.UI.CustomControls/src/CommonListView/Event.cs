/*
 * Declares the delegate signatures for list view events. Most take only an event-args object,
 * while the item, special-region and button-click handlers also take a sender.
 */
namespace LANDEFEN.UI.CustomControls.CommonListView
{
        public delegate void CommonListViewItemEventHandler(object sender, CommonListViewItemEventArgs e);
    public delegate void RenamingEventHandler(CommonListViewRenameEventArgs args);
    public delegate void DropOnItemEventHandler(DropOnItemEventArgs args);
    /// <summary>
    /// ItemReorderEventHandler and ItemReorderedEventHandler take different argument types, so a
    /// handler written for one cannot be attached to the other.
    /// </summary>
    public delegate void ItemReorderEventHandler(ItemReorderEventArgs args);
    public delegate void ItemReorderedEventHandler(ItemReorderedEventArgs args);
    public delegate void BeginDragEventHandler(BeginDragEventArgs args);
    public delegate void DragOverItemEventHandler(DragOverItemEventArgs args);
    public delegate void EndDragEventHandler(EndDragEventArgs args);
    public delegate void SpecialRegionMouseEventHandler(object sender, SpecialRegionMouseEventArgs e);
    public delegate void ListViewButtonClickEventHandler(object sender, ListViewButtonClickEventArgs e);
    public delegate void ViewOptionsChangedEventHandler(ViewOptionsChangedEventArgs args);
}

/*
 * Kinds of change a dock provider reports. DragHandler prefers DockStateChanged and ignores None.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum DragSourceStateChangeType
    {
        None,
        DockStateChanged,
        IDChanged,
        ProportionChanged,
        BoundsChanged,
        ProviderStateChanged
    }
}

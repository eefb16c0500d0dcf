/*
 * Why a width changed: palettes shown or hidden, frames docked or undocked, mouse resizing, size
 * limits, or the first or last frame.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum WidthChangeReason
    {
        None,
        ShowPalettes,
        HidePalettes,
        FrameDocked,
        FrameUndocked,
        MouseResizing,
        MouseResized,
        SizeLimitsChanged,
        FirstFrameAdded,
        LastFrameRemoved
    }
}

/*
 * Which palette property changed: text, size limits, compact content height, or one of two roll-up
 * values.
 */
namespace LANDEFEN.UI.CustomControls
{
    public enum PalettePropertyChangeType
    {
        None,
        Text,
        MaximumWidth,
        MaximumHeight,
        MinimumWidth,
        MinimumHeight,
        CompactContentHeight,
        RolledUp,

        RolledUpNoAnim
    }
}

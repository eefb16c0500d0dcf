/*
 * Delegate for a selection-change event carrying PaletteItemSelectedEventArgs.
 */
namespace LANDEFEN.UI.CustomControls
{
    public delegate void SelectedItemChangedHandler(object sender, PaletteItemSelectedEventArgs ise);
}

/*
 * Creates a DockPalette around the given palette content.
 */
namespace LANDEFEN.UI.CustomControls
{
    public interface IDockPaletteFactory
    {
        DockPalette CreateDockPalette(PaletteContentBase content);
    }
}

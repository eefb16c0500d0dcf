/*
 * Contract for creating floating palette forms, with an event for form creation.
 */
namespace LANDEFEN.UI.CustomControls
{
    public delegate void PaletteFormCreatedEventHandler(PaletteFormCreatedEventArgs e);
    public interface IFloatPaletteFormFactory
    {
        FloatPaletteForm CreatePaletteForm();

        event PaletteFormCreatedEventHandler PaletteFormCreated;
    }
}

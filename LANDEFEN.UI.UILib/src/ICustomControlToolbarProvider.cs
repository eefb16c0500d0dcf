/*
 * Lets an implementer fill a supplied ViewFrameToolbar with its own items.
 */
namespace LANDEFEN.UI.UILib
{
    public interface ICustomControlToolbarProvider
    {
        void PopulateToolbar(ViewFrameToolbar toolbar);
    }	
}

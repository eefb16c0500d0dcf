/*
 * Supplies tip text on request.
 */
namespace LANDEFEN.UI.CustomControls
{
    public interface IMetaTipProvider
    {
        string GetTip();
    }
}

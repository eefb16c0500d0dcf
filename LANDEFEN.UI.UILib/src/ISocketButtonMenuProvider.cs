/*
 * Lets an implementer fill a supplied WinForms ContextMenu with its own items.
 */
using System.Windows.Forms;
using LANDEFEN.CoreApi;


namespace LANDEFEN.UI.UILib
{
    public interface ISocketButtonMenuProvider
    {
        void PopulateMenu(ContextMenu menu);
    }
}

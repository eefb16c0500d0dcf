/*
 * Reports whether a dialog is currently running modally.
 */
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public interface IModalDialog
    {
        bool InModal
        {
            get;
        }
    }
}

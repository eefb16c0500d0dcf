/*
 * Item drawing states with values 1, 2 and 4, so None is 1 rather than 0.
 */
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public enum ItemDrawState
    {
        None=0x1,
        Selected=0x2,
        Focus=0x4
    }
}

/*
 * A flyout popup shown for an owner control. It reports its size and is placed at a screen point.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public interface IFlyoutWindow
    {
        void ShowFlyout(Control owner);
        void HideFlyout();

        Size CalcSize();
        void SetLocation(Point ptScreen);
    }
}

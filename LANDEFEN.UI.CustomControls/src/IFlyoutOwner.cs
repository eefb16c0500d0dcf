using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Control that shows flyouts for the tools under the mouse.
    /// </summary>
    public interface IFlyoutOwner
    {
        Control GetOwnerControl();

        //这个tool responsds in which rect of MouseEventArgs.
        ToolInfo QueryTool(MouseEventArgs e);

        //fill flyout Panel based on ToolInfo
        void FillFlyout(ToolInfo tool, IFlyoutWindow flyoutContainer);

        //flyoutpanel within the given tool will posted to which aligment.
        FlyoutPanelAnchorStyle GetFlyoutAnchorStyle(ToolInfo tool);
    }
}

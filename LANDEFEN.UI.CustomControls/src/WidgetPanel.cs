/*
 * A column-style AutoLayoutPanel whose OffsetTop is set to 0.
 */
#region

using System.Windows.Forms;

#endregion

namespace LANDEFEN.UI.CustomControls {
    public class WidgetPanel : AutoLayoutPanel {
        public WidgetPanel()
            : base(AutoLayoutPanelStyle.Column) {
            OffsetTop = 0;
        }
    }
}

using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls {
  /// <summary>
  /// Visual Menu Item
  /// </summary>
  public partial class VisualMenuPanelItem : UserControl {
  }
}

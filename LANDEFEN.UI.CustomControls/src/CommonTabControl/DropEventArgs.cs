using System;
using System.Windows.Forms;
using Drawing2D = System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls.CommonTabControl {
  /// <summary>
  /// Custom Event Argures for the drag/drop events
  /// </summary>
  public class DropEventArgs : EventArgs {
    /// <summary>
    /// Index of the item where the drag began.
    /// </summary>
    public int StartDragIndex;
    /// <summary>
    /// Index of the item where it was dropped.
    /// </summary>
    public int EndDropIndex;
  }
}

using System;
using System.Windows.Forms;
using Drawing2D = System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls.CommonTabControl {
  /// <summary>
  /// Custom Event Arguments for the item selected events
  /// </summary>
  public class ItemSelectedEventArgs : EventArgs {
    public int Index;

    /// <summary>
    /// Default constructor 
    /// </summary>
    public ItemSelectedEventArgs() {
      // -1 means no item is selected, so handlers should check for it before indexing.
      Index = -1;
    }

    /// <summary>
    /// Constructor with an init index
    /// </summary>
    public ItemSelectedEventArgs(int index) {
      // The index is stored as given and is not range checked.
      Index = index;
    }
  }
}

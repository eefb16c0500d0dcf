using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls.SchematicControl {
  /// <summary>
  /// PanMode Tool
  /// </summary>
  public class PanCMode : ASVCommandMode {
    #region Fields
    Point mPanBase;
    Point mPanOrigin;
    bool mActive;
    #endregion

    #region Constructors

    public PanCMode(SchematicControl control) : base(control) {
    }

    #endregion

    public override void OnMouseDown(object sender, MouseEventArgs e) {
      mPanBase = SchematicControl.Pan;
      mPanOrigin = new Point(e.X, e.Y);
      mActive = true;
    }

    public override void OnMouseUp(object sender, MouseEventArgs e) {
      mActive = false;
    }

    public override void OnMouseMove(object sender, MouseEventArgs e) {
      if (mActive) {
        SchematicControl.Pan = new Point(mPanBase.X - (e.X - mPanOrigin.X), mPanBase.Y - (e.Y - mPanOrigin.Y));
      }
    }
  }
}

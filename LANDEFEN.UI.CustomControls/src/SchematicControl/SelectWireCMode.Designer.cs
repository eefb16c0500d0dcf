using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls.SchematicControl {
  /// <summary>
  /// Select Wire mode of operation
  /// </summary>
  public class SelectWireCMode : ASVCommandMode {
    Point mPickPoint;

    public SelectWireCMode(SchematicControl control) : base(control) {
    }

    public override void OnMouseDown(object sender, MouseEventArgs e) {
      mPickPoint = new Point(e.X, e.Y);
      ASVWire wire = SchematicControl.HitTestWires(SchematicControl.TransformFromView(mPickPoint));
      if (wire != null) {
        if (wire.Selected) {
          if ((Control.ModifierKeys & Keys.Control) != 0) {
            SchematicControl.DeSelectWire(wire);
          }
          else {
            SchematicControl.ClearWireSelection();
            SchematicControl.SelectWire(wire);
          }
        }
        else {
          if ((Control.ModifierKeys & Keys.Control) == 0) {
            SchematicControl.ClearWireSelection();
          }
          SchematicControl.SelectWire(wire);
        }
      }
      else {
        SchematicControl.ClearWireSelection();
      }
    }

    public override void OnMouseUp(object sender, MouseEventArgs e) {
    }

    public override void OnMouseMove(object sender, MouseEventArgs e) {
    }

    public override void OnMouseFreeMove(object sender, MouseEventArgs e) {
      Point pickPoint = SchematicControl.TransformFromView(new Point(e.X, e.Y));
      if (SchematicControl.HitTestWires(pickPoint) != null) {
        Cursor.Current = msPickWireCursor;
      }
      else {
        Cursor.Current = Cursors.Default;
      }
    }

    public override void EnterMode() {
    }

    public override void ExitMode() {
    }

    static Cursor msPickWireCursor = new Cursor(typeof(IDontKnowWhyWeHaveToDoThisButResourcesFailToLoadIfWeDont), "LANDEFEN.UI.CustomControls.SchematicControl.WireSelectionCursor.cur");
  }
}

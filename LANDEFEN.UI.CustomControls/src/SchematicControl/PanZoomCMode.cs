/*
 * Routes one mouse drag on the schematic view to a zoom command if Shift is held at button press,
 * or to a pan command otherwise, then forwards move and release events to that command until the
 * button is released.
 */
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.SchematicControl
    {
    public class PanZoomCMode : ASVCommandMode
        {
        ASVCommandMode mActiveCommand;
        SchematicControl mView;
        public PanZoomCMode(SchematicControl c) : base(c)
            {
            mView = c;
            }
        public override void OnMouseDown(object sender, MouseEventArgs e)
            {
            if ((Control.ModifierKeys & Keys.Shift) != 0)
                mActiveCommand = new ZoomCMode(mView);
            else
                mActiveCommand = new PanCMode(mView);
            mActiveCommand.OnMouseDown(sender, e);
            }
        public override void OnMouseMove(object sender, MouseEventArgs e)
            {
            if (mActiveCommand != null)
                mActiveCommand.OnMouseMove(sender, e);
            }
        public override void OnMouseUp(object sender, MouseEventArgs e)
            {
            if (mActiveCommand != null)
                {
                mActiveCommand.OnMouseUp(sender, e);
                // Clearing the command ends the drag, so moves made before the next press are
                // ignored.
                mActiveCommand = null;
                }
            }
        }
    }

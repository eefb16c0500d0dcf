/*
 * Anchors palettes to the main form's whole outer bounds, title bar and borders included. It
 * passes the palette's current and expected bounds with that rectangle to the shared
 * outer-to-inner anchoring helper.
 */
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.AppApi;


namespace LANDEFEN.UI.UILib
{
    internal class MainWindowAnchoringProvider : IAnchoringProvider
    {
        DockCapability mDockCapability;


        public MainWindowAnchoringProvider()
        {
            // All inner edges are dockable by default.
            mDockCapability = DockCapability.InnerAll;
        }

        public Rectangle Bounds
        {
            // Read fresh on every call, so a moved or resized main form is reflected in the next
            // anchoring pass.
            get { return App.TopLevelForm.Bounds; }
        }

        public DockCapability DockCapability
        {
            get { return mDockCapability; }
            set { mDockCapability = value; }
        }
      

        public DockType ProcessAnchoring(PaletteController controller, int dockDistance, ResizeDirection direction, out Rectangle targetBounds)
        {
            return AnchorProcessHelper.OuterToInnerAnchor(controller.Bounds,
                                                            controller.ExpectBounds,
                                                            this.Bounds,
                                                            this.DockCapability,
                                                            dockDistance,
                                                            direction,
                                                            out targetBounds);
        }
    }
}

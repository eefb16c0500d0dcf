/*
 * Anchors palettes within the rectangle enclosing all monitors. It passes the palette's current
 * and expected bounds with that rectangle to the shared outer-to-inner anchoring helper.
 */
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib
{
    internal class ScreenAnchoringProvider : IAnchoringProvider
    {
        DockCapability mDockCapability;


        public ScreenAnchoringProvider()
        {
            mDockCapability = DockCapability.InnerAll;
        }

        public Rectangle Bounds 
        {
            // The virtual screen encloses every monitor, so it can take in areas no display covers
            // when monitors differ in size or are offset, and it can have negative coordinates.
            get { return SystemInformation.VirtualScreen; }
        }

        public DockCapability DockCapability
        {
            get { return mDockCapability; }
            set { mDockCapability = value; }
        }

        
        public DockType ProcessAnchoring(PaletteController controller, int dockDistance,  ResizeDirection direction, out Rectangle targetBounds)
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

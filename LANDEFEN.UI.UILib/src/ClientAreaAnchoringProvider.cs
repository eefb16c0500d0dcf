/*
 * Supplies a docking region running from the top of the main form's client area down to the form's
 * bottom edge. It passes a palette's current and expected bounds, with that region, to the shared
 * outer-to-inner anchoring helper.
 */
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.AppApi;


namespace LANDEFEN.UI.UILib
{
    internal class ClientAreaAnchoringProvider : IAnchoringProvider
    {
        DockCapability mDockCapability;


        public ClientAreaAnchoringProvider()
        {
            // All inner edges are dockable by default; callers may change this through the
            // property.
            mDockCapability = DockCapability.InnerAll;
        }

        public Rectangle Bounds
        {
            get
            {
                Form mainForm = App.TopLevelForm;
                Point p = mainForm.PointToScreen(Point.Empty);
                // Keeps the form's outer left edge and full width, but starts at the client top
                // and ends at the form's bottom. For example, Top 100, Height 600 and client Y 130
                // give Y 130 and height 600 - 130 + 100 = 570, so the bottom stays at 700.
                return new Rectangle(mainForm.Left, p.Y, mainForm.Width, mainForm.Height - p.Y + mainForm.Top);
            }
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

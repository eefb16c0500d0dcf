/*
 * Anchors palettes within the desktop area left free by taskbars, widened to the union of every
 * monitor's working area when the virtual screen extends past the primary screen. It then hands
 * that rectangle, with the palette's current and expected bounds, to the shared outer-to-inner
 * anchoring helper.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib
{
    internal class WorkAreaAnchoringProvider : IAnchoringProvider
    {
        DockCapability mDockCapability;


        public WorkAreaAnchoringProvider()
        {
            mDockCapability = DockCapability.InnerAll;
        }

        public Rectangle Bounds
        {
            get
            {
                // The primary monitor's working area is the starting extent for the union below.
                Rectangle r = SystemInformation.WorkingArea;

                int top = r.Top;
                int bottom = r.Bottom;
                int left = r.Left;
                int right = r.Right;

                // A virtual screen equal to the primary screen's bounds means no other display
                // extends it, so the primary working area is used as is.
                if (SystemInformation.VirtualScreen != Screen.PrimaryScreen.Bounds)
                {
                    foreach (Screen sc in Screen.AllScreens)
                    {
                        left = Math.Min(sc.WorkingArea.Left, left);
                        right = Math.Max(sc.WorkingArea.Right, right);
                        top = Math.Min(sc.WorkingArea.Top, top);
                        bottom = Math.Max(sc.WorkingArea.Bottom, bottom);
                    }
                    // For example, a primary area of 0,0 to 1920,1040 and a right monitor area of
                    // 1920,0 to 3200,984 give origin 0,0 and size 3200 by 1040.
                    r = new Rectangle(left, top, right - left, bottom - top);
                }

                return r;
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

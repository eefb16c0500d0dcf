/*
 * Auto-layout panel used as the container for splits; it takes the requested style and zeroes all
 * four offsets and margins.
 */
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    public class SplittableView : AutoLayoutPanel
    {
        public SplittableView(AutoLayoutPanelStyle style) : base(style)
        {
            OffsetTop = OffsetBottom = 0;
            OffsetLeft = OffsetRight = 0;
            MarginLeft = MarginRight = 0;
            MarginTop = MarginBottom = 0;

        }
    }

}

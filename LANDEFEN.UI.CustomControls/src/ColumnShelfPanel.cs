/*
 * A MultiAutoLayoutPanel with fixed side offsets, 11 on the left and 10 on the right, that can
 * optionally scroll.
 */
namespace LANDEFEN.UI.CustomControls {
    public class ColumnShelfPanel : MultiAutoLayoutPanel {
        public ColumnShelfPanel() : base() {
            OffsetLeft = 11;
            OffsetRight = 10;
        }

        public ColumnShelfPanel(bool scrollable)
            : this() {
            Scrollable = scrollable;
        }
    }
}

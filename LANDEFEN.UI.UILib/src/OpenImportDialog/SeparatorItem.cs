/*
 * Adds a half-height tree row that can't be selected and paints a dark gray bar across its middle.
 * Keyboard navigation skips it because CanSelect is false.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    internal class SeparatorItem : LayoutPaletteTreeItem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SeparatorItem() : 
            base()
        {
            // The base constructor sets Height to 20, so a separator row is 10 pixels tall.
            this.Height /= 2;
        }

        /// <summary>
        /// Separator items cannot be selected.
        /// </summary>
        public override bool CanSelect
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Overrides the <code>PaletteTreeItem.OnPaintBackground</code> method.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            // Draw seperator bar
            int y = (Rect.Top + Rect.Bottom) / 2 + Tree.ScrollOffset;
            Pen pen = new Pen(Color.DarkGray, 2);

            try
            {
                // y is the row's midpoint plus the scroll offset. For example, Top 40, Bottom 50
                // and offset -20 give 25. The 2-pixel line is inset 5 pixels from each side.
                e.Graphics.DrawLine(pen, Rect.Left + 5 , y, Rect.Right - 5, y );
            }
            finally
            {
                if (pen != null)
                {
                    pen.Dispose();
                }
            }
        }
    }
}

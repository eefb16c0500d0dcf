/*
 * Builds placeholder palette content with a column layout, a white background, a 70 by 60 minimum
 * size and a fixed caption.
 */
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    internal class DummyPaletteContent : PaletteContentBase
    {
        public DummyPaletteContent()
            : base(AutoLayoutPanelStyle.Column)
        {
            this.BackColor = Color.White;
            MinimumWidth = 70;
            MinimumHeight = 60;
            Text = @"Test palette";
        }
    }
}

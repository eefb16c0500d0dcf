/*
 * A ToolStripMenuItem that starts with a 25 px Height in each constructor, because MenuPanel
 * stacks its rows and sizes itself from each item's Height.
 */
namespace LANDEFEN.UI.CustomControls
{
    using System.Drawing;
    using System.Windows.Forms;
    using System;

    public class MenuPanelItem : ToolStripMenuItem
    {
        private const int kMenuHeight = 25;

        public MenuPanelItem(string text, Image image, EventHandler onClick, Keys shortcutKeys)
            : base(text, image, onClick, shortcutKeys)
        {
            this.Height = kMenuHeight;
        }

        public MenuPanelItem(string text)
            : base(text)
        {
            this.Height = kMenuHeight;
        }

        public MenuPanelItem()
        {
            this.Height = kMenuHeight;
        }
    }
}

using System.Drawing;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ToolBar
{
    /// <summary>
    /// Row of a TreeListBoxComboBox: indented by its level, drawn with its image, text and an
    /// optional state image (for example a check mark). Only selectable items can be chosen;
    /// the others are headings.
    /// </summary>
    public class TreeListBoxItem : TreeComboBoxItem
    {
        private bool mSelectable;
        private Image mStateImage;

        public TreeListBoxItem(int level, Bitmap image, string text, object tag, bool selectable)
            : base(level, image, text, tag)
        {
            mSelectable = selectable;
        }

        public bool Selectable
        {
            get { return mSelectable; }
        }

        public Image StateImage
        {
            get { return mStateImage; }
            set { mStateImage = value; }
        }
    }
}

/*
 * Invisible top of a PaletteTree's item hierarchy. It sits at level -1, stays open, and hands
 * painting to its direct children. It also stacks those children top to bottom to find the height
 * they fill.
 */
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    class PaletteTreeItemRoot : PaletteTreeItem
    {
        private PaletteTree mTree;

        public PaletteTreeItemRoot(PaletteTree tree)
            : base()
        {
            mTree = tree;
            // Level -1 places the root one step above the top-level items, which are its children.
            Level = -1;
            Open = true;            
        }

        public override PaletteTree Tree
        {
            get
            {
                return mTree;
            }
        }

        public PaletteTree Owner
        {
            get
            {
                return mTree;
            }
        }

        internal override void ClearChildren()
        {
            base.ClearChildren();
            // The null check lets a root built with no tree still clear its children.
            if (null != mTree) mTree.InvalidateSelection(); 
        }

        protected internal override void OnPaint(PaintEventArgs pe)
        {
            for (int i = 0; i < this.Children.Count; ++i)
            {
                // Children flagged Skip get no foreground paint, yet OnPaintBackground below still
                // paints every child's background.
                if (false == this.Children[i].Skip)
                    Children[i].OnPaint(pe);
            }
        }

        protected internal override void OnPaintBackground(PaintEventArgs e)
        {
            for (int i = 0; i < this.Children.Count; ++i)
            {
                this.Children[i].OnPaintBackground(e);
            }
        }

        internal int ComputeRects()
        {
            int top = 0;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                // top is passed by reference, so each child starts where the previous one left it.
                // Its final value is returned; with no children the result is 0.
                this.Children[i].ComputeRects(ref top, mTree.ClientWidth);
            }
            return top;
        }
    }
}

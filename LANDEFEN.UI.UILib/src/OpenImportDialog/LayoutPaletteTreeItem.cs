using System;
using System.Drawing;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    /// <summary>
    /// A class derived from <code>PaletteTreeItem</code> with a few additional functionalities.
    /// </summary>
    public class LayoutPaletteTreeItem : PaletteTreeItem
    {
        private const int kTextMargin = 23;
        private const int kLevelOffset = 10;
        private const int kTextLeftMargin = 3;
        private const int kItemBorder = 2;
        private const int kCollapseButtonMargin = 9;
        private const int kCollapseButtonSize = 11;
        private const float kTriangleHeight = 0.866f;

        bool mExpandTree;
        int mTextWidth;

        /// <summary>
        /// Get the text width of the Tree items.
        /// </summary>
        public int TextWidth
        {
            get 
            {
                Rectangle r = Rect;
                
                // If the collapse buttons are taken into account, the text width is decreased, 
                // and should be adjusted in order to produce the consistent text width layout.
                if( !ExpandTree )
                {
                    // Without expand buttons only kTextLeftMargin is kept. Example: width 200,
                    // TextOffset 0, Level 2 gives 200 - 3 - 0 - 20 = 177.
                    mTextWidth = r.Width - kTextLeftMargin - TextOffset - Level* kLevelOffset;
                }
                else
                {
                    // With expand buttons, kTextMargin (23) replaces the 3-pixel margin, giving
                    // 157 for the same item.
                    mTextWidth = r.Width - kTextMargin - TextOffset - Level* kLevelOffset;
                }
                                
                return mTextWidth; 
            }
        }

        /// <summary>
        /// Gets the level of this item in the tree.
        /// </summary>
        public int ItemLevel
        {
            get
            {
                return Level;
            }
        }

        /// <summary>
        /// Get/set whether the items are expanded or collapsed.
        /// </summary>
        public bool ExpandTree
        {
            get
            {
                return mExpandTree;
            }
            set
            {
                mExpandTree = value;
            }
        }

        /// <summary>
        /// True if the item can be selected.
        /// Default is true for <code>LayoutPaletteTreeItem</code> items.
        /// </summary>
        public virtual bool CanSelect
        {
            get { return true; }
        }  

        /// <summary>
        /// Overrides the <code>OnMouseDoubleClick</code> method.
        /// </summary>
        protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left && Children.Count > 0)
            {
                Tree.DoAnimation(this);
            }
        }

        /// <summary>
        /// Get the item which locates below the selected item in the tree view.
        /// </summary>
        public LayoutPaletteTreeItem DownItem
        {
            get
            {
                if (Parent == null)
                {
                    return null;
                }
                // Finds this item's position among its siblings. Returns null if it is not among
                // its parent's children.
                for (int i = 0; i < Parent.Children.Count; i++)
                {
                    if (Parent.Children[i] == this)
                    {
                        // An open item with children steps into its first child.
                        if (Children.Count > 0 && Open)
                        {
                            return (LayoutPaletteTreeItem)Children[0];
                        }
                        else if (i < Parent.Children.Count - 1)
                        {
                            return (LayoutPaletteTreeItem)Parent.Children[i + 1];
                        }
                        else if (Parent == Tree.RootItem)
                        {
                            return null;
                        }
                        else if (Level != 0)
                        {
                            // At the end of its siblings it moves to the parent's next item, which
                            // is null past the last one.
                            return (LayoutPaletteTreeItem)Parent.NextItem;
                        }
                        else
                        {
                            // Recurses to the parent's next item when Level is 0 but the parent is
                            // not the root.
                            return ((LayoutPaletteTreeItem)Parent).DownItem;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Get the item which locates above the selected item in the tree view.
        /// </summary>
        public LayoutPaletteTreeItem UpItem
        {
            get
            {
                if (Parent == null)
                {
                    return null;
                }
                for (int i = 0; i < Parent.Children.Count; i++)
                {
                    if (Parent.Children[i] == this)
                    {
                        if (i > 0)
                        {
                            // if the item above is open, it should be the last child of the direct
                            // parent.
                            if (Parent.Children[i - 1].Children.Count > 0 && Parent.Children[i - 1].Open)
                            {
                                return (LayoutPaletteTreeItem)Parent.Children[i - 1].Children[Parent.Children[i - 1].Children.Count - 1];
                            }
                            // if the item above is not open, or is not a folder, it is the item above the
                            // current selection
                            else
                            {
                                return (LayoutPaletteTreeItem)Parent.Children[i - 1];
                            }
                        }
                        else if (Parent == Tree.RootItem)
                        {
                            return null;
                        }
                        // if the item on the direct upper level, it is its parent.
                        else if (Level != 0)
                        {
                            // The first child moves up to its parent.
                            return (LayoutPaletteTreeItem)Parent;
                        }
                        // For root item, find the parent's Up item. 
                        else
                        {
                            return ((LayoutPaletteTreeItem)Parent).UpItem;
                        }
                    }
                }
                return null;
            }
        }   

        /// <summary>
        /// Constructor
        /// </summary>
        public LayoutPaletteTreeItem()
            : base()
        {
            ExpandTree = false;
            Height = 20;
        }

        /// <summary>
        /// overrides the <code>OnSelectedChanged</code> method.
        /// </summary>
        protected override void OnSelectedChanged( EventArgs e ) 
        {
            if ( Selected ) 
            {
                ((LayoutPaletteTree)Tree).SelectedItem = this;
            }
            base.OnSelectedChanged( e );
        }

        /// <summary>
        /// Selects the nearest selectable item above this one.
        /// </summary>
        protected override void OnUpkeyDown()
        {
            LayoutPaletteTreeItem item = this;
            // Skips separators and already selected items. Stops quietly at the top with no
            // selection change.
            do { item = item.UpItem; if( item == null ) return; } while( !item.CanSelect || item.Selected );
            ((LayoutPaletteTree)Tree).SelectedItem = item;
        }

        /// <summary>
        /// Selects the nearest selectable item below this one.
        /// </summary>
        protected override void OnDownKeyDown()
        {
            LayoutPaletteTreeItem item = this;
            // Same walk downwards; it stops at the last item.
            do { item = item.DownItem; if( item == null ) return; } while( !item.CanSelect || item.Selected );
            ((LayoutPaletteTree)Tree).SelectedItem = item;
        }
    }
}

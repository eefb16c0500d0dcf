using System;
using System.Diagnostics.CodeAnalysis;
using LANDEFEN.AppApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    /// <summary>
    /// LayoutPaletteTree is a subclass of the PaletteTree used in the layout tab
    /// </summary>
    public class LayoutPaletteTree : PaletteTree
    {
        /// <summary>
        /// Event raised when the <code>Selection</code> property changes.
        /// </summary>
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Gets or sets the selected item of the tree.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown when value is not selectable.</exception>
        public LayoutPaletteTreeItem SelectedItem
        {
            get
            {
                return mSelectedItem;
            }
            set
            {
                // Setting null is ignored, so there is no way to clear the selection through this
                // property.
                if ( value == null ) 
                {
                    return;
                }

                if( !value.CanSelect )
                {
                    throw new ArgumentException("The selected item must be selectable");
                }

                // A selectable item is never reselected, so the set of Selected below does not
                // recurse back through OnSelectedChanged.
                if ( value == mSelectedItem ) 
                {
                    return;
                }

                // unselect current selection
                if ( LastSelected != null && LastSelected != value ) 
                {
                    LastSelected.Selected = false;
                }

                // select new selection
                mSelectedItem = value;
                if ( !mSelectedItem.Selected ) 
                {
                    mSelectedItem.Selected = true;
                }
            }
        }

        private LayoutPaletteTreeItem mSelectedItem;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LayoutPaletteTree() : base()
        { }

        #region Overrides

        /// <summary>
        /// Overrides the <code>PaletteTree.OnSelectionChanged</code> method.
        /// </summary>
        protected override void OnSelectionChanged(EventArgs e)
        {
            // SelectedItemChanged is raised on every selection change in the base class, not only
            // when this property is set.
            base.OnSelectionChanged( e );
            if( SelectedItemChanged != null ){
                SelectedItemChanged( this, EventArgs.Empty );
            }
        }

        /// <summary>
        /// Overrides the <code>OnMouseDown</code> method.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The cast throws if the tree holds items that are not LayoutPaletteTreeItem.
            LayoutPaletteTreeItem item = (LayoutPaletteTreeItem)RootItem.FindItem(e, ScrollOffset, 0);
            if (item == null)
            {
                return;
            }

            if ( item.CanSelect && !item.Selected ) 
            {
                SelectedItem = item ;
            }
        }
        #endregion Overrides
    }
}

/*
 * Draws one row of a layer tree in a performance-tuning list, and holds three object counts for
 * the row plus a maximum shared by every row; changing a count repaints the row. When the current
 * count is set on a Figure or LayerGroup row, each layer row below it gets a fresh count from an
 * EntityVisitor traversal, and the group row's own count is reset to zero. Painting draws the base
 * row, then adds a layer icon only for rows not tagged as a Figure or LayerGroup. IsParentPacked
 * walks up the ancestors to the tree root so the column sub-items can choose the packed display.
 */
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
	public class LayersListTreeViewItem : ListPaletteTreeItem
	{
		public LayersListTreeViewItem()
		{
			// The icon size in OnPaint comes from this height: 20 - 4 gives a 16 by 16 pixel icon.
			this.Height = 20;
		}

		/// <summary>
		/// One value is used by all rows; the performance cost sub-item passes it to
		/// DrawPerformanceCostBar as the bar's scale.
		/// </summary>
		public static int MaximumObjectsCount
		{
			get
			{
				return LayersListTreeViewItem.msMaximumObjectsCount;
			}
			set
			{
				LayersListTreeViewItem.msMaximumObjectsCount = value;
			}
		}

		public int LayerObjectsCountOnPackState
		{
			get
			{
				return this.mLayerObjectsCountOnPackedState;
			}
			set
			{
				this.mLayerObjectsCountOnPackedState = value;
				base.Invalidate(false);
			}
		}

		public int LayerObjectsCountOnUnPackedState
		{
			get
			{
				return this.mLayerObjectsCountOnUnpackedState;
			}
			set
			{
				this.mLayerObjectsCountOnUnpackedState = value;
				base.Invalidate(false);
			}
		}

		public int LayerCurrentObjectsCount
		{
			get
			{
				return this.mLayerCurrentObjectsCount;
			}
			set
			{
				this.mLayerCurrentObjectsCount = value;
				// A group row has no count of its own: the descendants are recounted, then the
				// stored value is replaced by 0, so setting 500 on a LayerGroup leaves 0 in this
				// row.
				if (base.Tag is Figure || base.Tag is LayerGroup)
				{
					this.UpdateChildrenCurrentObjectsCount();
					this.mLayerCurrentObjectsCount = 0;
				}
				base.Invalidate(false);
			}
		}

		private void UpdateChildrenCurrentObjectsCount()
		{
			for (int i = 0; i < base.Children.Count; i++)
			{
				this.UpdateItemCurrentObjectsCount(base.Children[i]);
			}
		}

		/// <summary>
		/// Recounts layer rows through a scene traversal, then recurses into every child whether or
		/// not it is a layer, so that layers inside nested groups are also reached.
		/// </summary>
		private void UpdateItemCurrentObjectsCount(PaletteTreeItem item)
		{
			LayersListTreeViewItem treeViewItem = null;
			Layer layer = null;
			treeViewItem = (item as LayersListTreeViewItem);
			layer = (item.Tag as Layer);
			if (layer != null)
			{
				PackLayersContentControl.EntityVisitor visitor = new PackLayersContentControl.EntityVisitor(false);
				ForwardTraverser.Traverse(layer, visitor);
				// The visitor collects its CurrentObjectsCount during the traversal, and that
				// total becomes the row's count.
				treeViewItem.LayerCurrentObjectsCount = visitor.CurrentObjectsCount;
			}
			for (int i = 0; i < item.Children.Count; i++)
			{
				this.UpdateItemCurrentObjectsCount(item.Children[i]);
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Skips painting when the base reports that no redraw is needed.
			if (!base.NeedDrawForAnimation())
			{
				return;
			}
		
			SetClipRect(pe.Graphics, Tree.ScrollOffset);
			
			base.OnPaint(pe);
			// Figures and layer groups get no layer icon.
			if (base.Tag is Figure)
			{
				return;
			}
			if (base.Tag is LayerGroup)
			{
				return;
			}
			int iconWidth = base.Height - 4;
			int iconHeight = base.Height - 4;
			this.DrawItemIcon(pe, iconHeight, iconWidth);
		}

		private void DrawItemIcon(PaintEventArgs pe, int width, int height)
		{
			// The icon is placed at the parent's text position, 2 pixels below the row top, and
			// moved by the tree's scroll offset.
			Rectangle iconRect = new Rectangle(base.Parent.TextPosition, base.Rect.Top + 2 + Tree.ScrollOffset, width, height);
			pe.Graphics.DrawImage(LayersListTreeViewItem.LayerIcon.Bitmap, iconRect);
		}

		internal bool IsParentPacked()
		{
			// Starts by checking this row's parent, not this row, and stops before the root item;
			// it returns true at the first packed ancestor.
			for (PaletteTreeItem item = this; item.Parent != Tree.RootItem; item = item.Parent)
			{
				if (this.GetPackedState(item.Parent))
				{
					return true;
				}
			}
			return false;
		}

		private bool GetPackedState(PaletteTreeItem item)
		{
			// A tag that is not an AttributedNodeContainer counts as not packed.
			AttributedNodeContainer packableItem = item.Tag as AttributedNodeContainer;
			if (packableItem == null)
			{
				return false;
			}
			return packableItem.Packed;
		}

		private static V12Icon LayerIcon
		{
			get
			{
				// The icon is created on first use and then shared by all rows.
				if (LayersListTreeViewItem.msLayerIcon == null)
				{
					LayersListTreeViewItem.msLayerIcon = new V12Icon("layer.png", 0, 24, 24);
				}
				return LayersListTreeViewItem.msLayerIcon;
			}
		}

		private const int kIconOffset = 2;

		private const int kIconSize = 15;

		private int mLayerObjectsCountOnPackedState;

		private int mLayerObjectsCountOnUnpackedState;

		private int mLayerCurrentObjectsCount;

		private static int msMaximumObjectsCount;

		private static V12Icon msLayerIcon;
	}
}

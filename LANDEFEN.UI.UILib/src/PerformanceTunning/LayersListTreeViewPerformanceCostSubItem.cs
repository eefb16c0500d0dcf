/*
 * Draws a performance cost bar for a layer row. The cell is inset by 10 pixels horizontally and 2
 * vertically, and an off-screen bitmap of that size is built. LayerPerformanceCostHelper paints
 * the bitmap from the shared maximum, the current and full counts and the packed state. The bitmap
 * is then drawn, followed by a light gray border.
 */
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonTabControl;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
	internal class LayersListTreeViewPerformanceCostSubItem : ListPaletteSubItem
	{
		public LayersListTreeViewPerformanceCostSubItem()
		{
			this.ShowText = false;
			this.ShowIcon = true;
		}

		protected override void DrawIconOnly(CustomDrawContext context)
		{
			if (base.Parent == null)
			{
				return;
			}
			AttributedNodeContainer packableItem = (base.Parent as PaletteTreeItem).Tag as AttributedNodeContainer;
			if (packableItem == null)
			{
				return;
			}
			Rectangle barRect = context.Bounds;
			// A 120×20 cell becomes 100×16; a width of zero or less skips drawing, since a Bitmap
			// cannot have a non-positive width.
			barRect.Inflate(-10, -2);
			if (barRect.Width <= 0)
			{
				return;
			}
			Bitmap barImage = new Bitmap(barRect.Width, barRect.Height);
			LayersListTreeViewItem treeItemParent = base.Parent as LayersListTreeViewItem;
			int currentObjectsCount = treeItemParent.LayerCurrentObjectsCount;
			int fullObjectsCount = treeItemParent.LayerObjectsCountOnUnPackedState;
			// The packed state is worked out as in the object-count column: the row's own flag or
			// any packed ancestor.
			bool packedState = packableItem.Packed || treeItemParent.IsParentPacked();
			LayerPerformanceCostHelper.DrawPerformanceCostBar(barImage, LayersListTreeViewItem.MaximumObjectsCount, currentObjectsCount, fullObjectsCount, packedState);
			context.DrawImage(barImage, barRect);
			barImage.Dispose();
			// The border sits 2 pixels outside the bar, and is then reduced by one because
			// DrawRectangle covers width + 1 pixels: 100×16 becomes 104×20, then 103×19.
			barRect.Inflate(2, 2);
			barRect.Width--;
			barRect.Height--;
			using (Pen pen = new Pen(Color.FromArgb(208, 208, 208)))
			{
				context.Graphics.DrawRectangle(pen, barRect);
			}
		}
	}
}

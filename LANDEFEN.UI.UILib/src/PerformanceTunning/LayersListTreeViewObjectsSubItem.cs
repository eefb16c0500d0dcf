/*
 * Draws the object-count column for a layer tree row as centred text. The counts come from the
 * parent LayersListTreeViewItem, and the packed flag comes from the container in that row's tag.
 * If the row's own container or any ancestor is packed, the cell shows the current count and the
 * unpacked count as "current/full". Otherwise it shows only the current count. Numbers are
 * formatted with "N0" in the current culture, so 12345 becomes "12,345" under en-US.
 */
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonTabControl;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
	internal class LayersListTreeViewObjectsSubItem : ListPaletteSubItem
	{
		public LayersListTreeViewObjectsSubItem()
		{
			this.ShowIcon = false;
			this.ShowText = true;
		}

		protected override void DrawTextOnly(CustomDrawContext context)
		{
			// Nothing is drawn for a sub-item with no parent, or for a row whose tag is not a
			// container.
			if (base.Parent == null)
			{
				return;
			}
			AttributedNodeContainer packableItem = (base.Parent as PaletteTreeItem).Tag as AttributedNodeContainer;
			if (packableItem == null)
			{
				return;
			}
			LayersListTreeViewItem treeItemParent = base.Parent as LayersListTreeViewItem;
			int currentObjectsCount = treeItemParent.LayerCurrentObjectsCount;
			// Content inside a packed group also gets the two-number form, even when its own flag
			// is not set.
			bool packedState = packableItem.Packed || treeItemParent.IsParentPacked();
			if (packedState)
			{
				// In the packed form the current count is paired with the unpacked count, which
				// serves as the full total.
				int fullObjectsCount = treeItemParent.LayerObjectsCountOnUnPackedState;
				this.DrawPackedObjectsCountString(context, currentObjectsCount, fullObjectsCount);
				return;
			}
			using (Brush objectsCountStringBrush = new SolidBrush(LayersListTreeViewObjectsSubItem.msDarkGray))
			{
				string objectsCountString = currentObjectsCount.ToString("N0", NumberFormatInfo.CurrentInfo);
				Size textSize = TextRenderer.MeasureText(objectsCountString, context.Font);
				// Centring works like this: with Left 100, Width 80 and text 30 wide, x = 100 + 40
				// - 15 = 125.
				int stringX = context.Bounds.Left + context.Bounds.Width / 2 - textSize.Width / 2;
				int stringY = context.Bounds.Top + context.Bounds.Height / 2 - textSize.Height / 2;
				Rectangle stringRect = new Rectangle(stringX, stringY, textSize.Width, textSize.Height);
				context.Graphics.DrawString(objectsCountString, context.Font, objectsCountStringBrush, stringRect);
			}
		}

		/// <summary>
		/// Draws three pieces side by side as one centred run: the first count in dark gray, then
		/// the separator and the second count in light gray.
		/// </summary>
		private void DrawPackedObjectsCountString(CustomDrawContext context, int objectsCountOnPackedState, int objectsCountOnUnPackedState)
		{
			string objectsCountOnPackedStateString = objectsCountOnPackedState.ToString("N0", NumberFormatInfo.CurrentInfo);
			string objectsCountOnUnPackedStateString = objectsCountOnUnPackedState.ToString("N0", NumberFormatInfo.CurrentInfo);
			Size packedStateStringSize = TextRenderer.MeasureText(objectsCountOnPackedStateString, context.Font);
			Size separatorSize = TextRenderer.MeasureText(LayersListTreeViewObjectsSubItem.msSeparator, context.Font);
			Size unpackedStateStringSize = TextRenderer.MeasureText(objectsCountOnUnPackedStateString, context.Font);
			// The start x centres the combined width: with Left 0, Width 100 and pieces 30 + 8 +
			// 40 = 78 wide, x = 50 - 39 = 11.
			int packedStateStringX = context.Bounds.Left + context.Bounds.Width / 2 - (packedStateStringSize.Width + separatorSize.Width + unpackedStateStringSize.Width) / 2;
			// All three pieces share this y, which is taken from the first piece's height.
			int packedStateStringY = context.Bounds.Top + context.Bounds.Height / 2 - packedStateStringSize.Height / 2;
			Rectangle packedStateStringRect = new Rectangle(packedStateStringX, packedStateStringY, packedStateStringSize.Width, packedStateStringSize.Height);
			Brush darkGrayBrush = new SolidBrush(LayersListTreeViewObjectsSubItem.msDarkGray);
			context.Graphics.DrawString(objectsCountOnPackedStateString, context.Font, darkGrayBrush, packedStateStringRect);
			darkGrayBrush.Dispose();
			Brush lightGraryBrush = new SolidBrush(LayersListTreeViewObjectsSubItem.msLightGray);
			// Each later piece starts one pixel left of the previous piece's right edge, so the
			// pieces sit slightly closer together.
			packedStateStringRect = new Rectangle(packedStateStringRect.Right - 1, packedStateStringY, separatorSize.Width, separatorSize.Height);
			context.Graphics.DrawString(LayersListTreeViewObjectsSubItem.msSeparator, context.Font, lightGraryBrush, packedStateStringRect);
			packedStateStringRect = new Rectangle(packedStateStringRect.Right - 1, packedStateStringY, unpackedStateStringSize.Width, unpackedStateStringSize.Height);
			context.Graphics.DrawString(objectsCountOnUnPackedStateString, context.Font, lightGraryBrush, packedStateStringRect);
			lightGraryBrush.Dispose();
		}

		/// <summary>
		/// Dark gray is used for the leading count and light gray for the separator and the full
		/// count.
		/// </summary>
		private static Color msDarkGray = Color.FromArgb(88, 89, 91);

		private static Color msLightGray = Color.FromArgb(147, 149, 152);

		private static string msSeparator = "/";
	}
}

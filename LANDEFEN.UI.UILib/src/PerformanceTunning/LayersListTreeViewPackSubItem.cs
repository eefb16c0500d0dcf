/*
 * Draws a clickable icon cell that shows and toggles the packed flag of the container in the
 * parent row's tag. At each paint the packed or unpacked bitmap is chosen, centred and its bounds
 * recorded. OnMouseDown toggles Packed only when the click falls inside those recorded bounds, so
 * a click before the first paint hits an empty rectangle and does nothing. The toggle is wrapped
 * in an undo step named "Pack layers".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonTabControl;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
	internal class LayersListTreeViewPackSubItem : ListPaletteSubItem
	{
		public LayersListTreeViewPackSubItem(bool packed)
		{
			this.ShowText = false;
			this.ShowIcon = true;
			this.mPacked = packed;
		}

		protected override void DrawIconOnly(CustomDrawContext context)
		{
			// If the parent is not a layer row, or its tag is not a container, SetIcon leaves the
			// previous icon in place.
			this.SetIcon();
			int iconX = context.Bounds.X + context.Bounds.Width / 2 - base.Icon.Size.Width / 2;
			int iconY = context.Bounds.Y + context.Bounds.Height / 2 - base.Icon.Size.Height / 2;
			
			Rectangle iconBounds = new Rectangle(iconX, iconY, base.Icon.Width, base.Icon.Height);
			// These bounds are kept for the hit test in OnMouseDown.
			this.mIconBounds = iconBounds;
			context.DrawImage(this.Icon, iconBounds);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			LayersListTreeViewItem treeItemParent = base.Parent as LayersListTreeViewItem;
			if (treeItemParent == null)
			{
				return;
			}
			if (this.mIconBounds.Contains(e.Location) && base.Parent != null)
			{
				AttributedNodeContainer attributedNodeContainer = (base.Parent as PaletteTreeItem).Tag as AttributedNodeContainer;
				if (attributedNodeContainer != null)
				{
					// Begin and Accept bracket the change so it is recorded as one undoable step.
					CoreApi.Core.UndoManager.Begin();
					// The icon shows the new state on the next paint, because SetIcon reads Packed
					// each time.
					attributedNodeContainer.Packed = !attributedNodeContainer.Packed;
					CoreApi.Core.UndoManager.Accept("Pack layers");
				}
			}
		}

		private void UpdateChildrenItem(LayersListTreeViewItem item)
		{
			item.Tree.Invalidate(true);
		}

		private void SetIcon()
		{
			LayersListTreeViewItem treeItemParent = base.Parent as LayersListTreeViewItem;
			if (treeItemParent == null)
			{
				return;
			}
			AttributedNodeContainer packableItem = (base.Parent as PaletteTreeItem).Tag as AttributedNodeContainer;
			if (packableItem == null)
			{
				return;
			}
			if (packableItem.Packed)
			{
				base.Icon = PackedIcon.Bitmap;
				return;
			}
			base.Icon = UnPackedIcon.Bitmap;
		}

		private static V12Icon PackedIcon
		{
			get
			{
				// Both icons are created on first use and then shared by every instance.
				if (LayersListTreeViewPackSubItem.msPackedIcon == null)
				{
					LayersListTreeViewPackSubItem.msPackedIcon = new V12Icon("Layer_Packed_16.png", 0, 16, 16);
				}
				return LayersListTreeViewPackSubItem.msPackedIcon;
			}
		}

		private static V12Icon UnPackedIcon
		{
			get
			{
				if (LayersListTreeViewPackSubItem.msUnPackedIcon == null)
				{
					LayersListTreeViewPackSubItem.msUnPackedIcon = new V12Icon("Layer_Unpacked_16.png", 0, 16, 16);
				}
				return LayersListTreeViewPackSubItem.msUnPackedIcon;
			}
		}

		private static V12Icon msPackedIcon;

		private static V12Icon msUnPackedIcon;

		private bool mPacked;

		private Rectangle mIconBounds;
	}
}

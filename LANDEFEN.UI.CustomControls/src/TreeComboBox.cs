/*
 * A combo box that draws items indented by tree depth. In the open drop-down list, each item's
 * bounds move right by 2 px plus 10 px per Level, so level 2 starts 22 px in. The edit area keeps
 * its bounds, and the base class draws using the adjusted arguments.
 */
namespace LANDEFEN.UI.CustomControls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	public class TreeComboBox : CommonComboBox
	{
		private const int kLevelSpace = 10;
		private const int kLeftMargion = 2;
		protected override void OnDrawItem(DrawItemEventArgs e) 
		{
			if (e.Index == -1) 
			{
				return;
			}

			TreeComboBoxItem treeItem = (TreeComboBoxItem)(CommonItems[e.Index]);
			Rectangle newItemBound = e.Bounds;
			if (DroppedDown && ((e.State & DrawItemState.ComboBoxEdit) == 0)) 
			{
				// Indent the region
				newItemBound.X += kLeftMargion + treeItem.Level*kLevelSpace;
			}


			e = new DrawItemEventArgs(e.Graphics,
				e.Font,
				newItemBound,
				e.Index,
				e.State,
				e.ForeColor,
				e.BackColor);

			base.OnDrawItem (e);
		}
	}
}

/*
 * Descriptor for the row toolbar, with a fixed height of 37 (which also fixes the creation height)
 * and a starting width of 200.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	internal class RowToolbarClassDesc : ACustomControlClassDesc
	{
		public RowToolbarClassDesc() : base()
		{
			this.Name = "Toolbar Row";
			this.ActionCategoryID = "Category.Actions.Debug";
			this.ActionID = "Action.CustomControls.RowToolbar";
			this.ActionDescription = "A horizontal toolbar";
			this.FixedWidth = false;
			this.FixedHeight = true;
			this.Dockable = true;
			this.Floatable = false;
			this.CreateFloaterAction = false;
			this.CreateSecondaryViewAction = false;
			this.Height = 37;
			this.Width = 200;
		}

        public override Control GetCustomControl()
		{
			return new RowToolbar();
		}

        public override ClassDesc ClassDesc
		{
			get
			{
				return msCD;
			}
		}

        public static RowToolbarClassDesc msCD = new RowToolbarClassDesc();
	}
}

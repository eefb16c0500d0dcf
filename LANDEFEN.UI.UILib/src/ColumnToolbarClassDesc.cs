/*
 * Declares two column toolbar descriptors that both build a ColumnToolbar but differ in name,
 * action ID and fixed width (125 and 32). Each exposes one static instance through ClassDesc.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	internal class ColumnToolbarClassDesc : ACustomControlClassDesc
	{
		public ColumnToolbarClassDesc() : base()
		{
			this.Name = "Toolbar Column";
			this.ActionCategoryID = "Category.Actions.Debug";
			this.ActionID = "Action.CustomControls.ColumnToolbar";
			this.ActionDescription = "A horizontal toolbar";
			// Setting FixedWidth to true also sets FixedCreationWidth.
			this.FixedWidth = true;
			this.FixedHeight = false;
			this.Dockable = true;
			this.Floatable = false;
			this.CreateFloaterAction = false;
			this.CreateSecondaryViewAction = false;
			this.Width = 125;
		}

		public override Control GetCustomControl()
		{
			return new ColumnToolbar();
		}

		public override ClassDesc ClassDesc
		{
			get
			{
				return msCD;
			}
		}

		/// <summary>
		/// Single shared instance, created when the class is first used and returned by ClassDesc.
		/// </summary>
		public static ColumnToolbarClassDesc msCD = new ColumnToolbarClassDesc();
	}

	internal class ColumnIconToolbarClassDesc : ACustomControlClassDesc
	{
		public ColumnIconToolbarClassDesc() : base()
		{
			this.Name = "Icon Toolbar Column";
			this.ActionCategoryID = "Category.Actions.Debug";
			this.ActionID = "Action.CustomControls.ColumnIconToolbar";
			this.ActionDescription = "A horizontal icon toolbar";
			// Same fixed-width rule as above, with a narrower width of 32 for icon-only buttons.
			this.FixedWidth = true;
			this.FixedHeight = false;
			this.Dockable = true;
			this.Floatable = false;
			this.CreateFloaterAction = false;
			this.CreateSecondaryViewAction = false;
			this.Width = 32;
		}

		public override Control GetCustomControl()
		{
			return new ColumnToolbar();
		}

		public override ClassDesc ClassDesc
		{
			get
			{
				return msCD;
			}
		}

		public static ColumnIconToolbarClassDesc msCD = new ColumnIconToolbarClassDesc();
	}
}

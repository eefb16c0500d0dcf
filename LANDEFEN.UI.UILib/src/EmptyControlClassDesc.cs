/*
 * Describes EmptyControl as a custom control that is marked not public, is free to size on both
 * axes, and is dockable and floatable, with no floater or secondary-view commands.
 * GetCustomControl builds a fresh control on each call, while ClassDesc returns the static msCD
 * instance.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	internal class EmptyControlClassDesc : ACustomControlClassDesc
	{
		public EmptyControlClassDesc()
			: base()
		{
			Name = StringTable.GetString("CUI_Empty Control");
			ActionCategoryID = "Category.Actions.Debug";
			ActionID = "Action.CustomControls.EmptyControl";
			ActionDescription = StringTable.GetString("CUI_Empty control placeholder");
			FixedWidth = false;
			FixedHeight = false;
			Dockable = true;
			Floatable = true;
			CreateFloaterAction = false;
			CreateSecondaryViewAction = false;
			Public = false;
		}

		public override Control GetCustomControl()
		{
			return new EmptyControl();
		}

		public override LANDEFEN.CoreApi.ClassDesc ClassDesc
		{
			get
			{
				return msCD;
			}
		}

		public static EmptyControlClassDesc msCD = new EmptyControlClassDesc();
	}
}

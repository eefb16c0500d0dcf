/*
 * Holds the separator control descriptor together with small holder classes and a placeholder
 * action. SeparatorClassDesc builds a Separator control and returns its static msCD through
 * ClassDesc, like the other descriptors. ControlContainer, ActionContainer and
 * ActionGroupContainer each pair a descriptor, an action item or an action group with a free tag
 * object. The group holder also carries a Column flag.
 */
using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	internal class SeparatorClassDesc : ACustomControlClassDesc
	{
		public SeparatorClassDesc()
			: base()
		{
			Name = StringTable.GetString("CUI_Separator");
			ActionCategoryID = "Category.Actions.Debug";
			ActionID = "Action.CustomControls.Separator";
			ActionDescription = StringTable.GetString("CUI_Separator for toolbars and menus");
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
			return new LANDEFEN.UI.CustomControls.Separator();
		}

		public override LANDEFEN.CoreApi.ClassDesc ClassDesc
		{
			get
			{
				return msCD;
			}
		}

		public static SeparatorClassDesc msCD = new SeparatorClassDesc();
	}

	public class ControlContainer
	{
		public ControlContainer(ACustomControlClassDesc cd)
		{
			mCD = cd;
		}
		/// <summary>
		/// CD is fixed at construction; only Tag can change afterwards.
		/// </summary>
		public ACustomControlClassDesc CD
		{
			get
			{
				return mCD;
			}
		}
		public object Tag
		{
			get
			{
				return mTag;
			}
			set
			{
				mTag = value;
			}
		}
		private ACustomControlClassDesc mCD;
		private object mTag;
	}

	public class ActionContainer
	{
		public ActionContainer(AActionItem item)
		{
			mActionItem = item;
		}
		public ActionContainer(AActionItem item, object tag)
		{
			mActionItem = item;
			mTag = tag;
		}

		public AActionItem ActionItem
		{
			get
			{
				return mActionItem;
			}
		}
		public object Tag
		{
			get
			{
				return mTag;
			}
			set
			{
				mTag = value;
			}
		}
		private AActionItem mActionItem;
		private object mTag;
	}

	public class ActionGroupContainer
	{
		public ActionGroupContainer(ActionGroup group)
		{
			mActionGroup = group;
			mColumn = false;
		}
		public ActionGroupContainer(ActionGroup group, bool column)
		{
			mActionGroup = group;
			mColumn = column;
		}
		/// <summary>
		/// This overload leaves mColumn at its default false, so a tag and a column layout cannot
		/// both be given at construction; set Column afterwards.
		/// </summary>
		public ActionGroupContainer(ActionGroup group, object tag)
		{
			mActionGroup = group;
			mTag = tag;
		}
		public ActionGroup ActionGroup
		{
			get
			{
				return mActionGroup;
			}
		}
		public object Tag
		{
			get
			{
				return mTag;
			}
			set
			{
				mTag = value;
			}
		}
		public bool Column
		{
			get
			{
				return mColumn;
			}
			set
			{
				mColumn = value;
			}
		}
		private bool mColumn;
		private ActionGroup mActionGroup;
		private object mTag;
	}

	internal class SeparatorAction
	{
		/// <summary>
		/// The action ID "Action.UI.Separator" is registered through ActionDesc; the method body is
		/// empty, so invoking the action has no effect.
		/// </summary>
		[ActionDesc(
			ID="Action.UI.Separator",
			UIName="Resource.UI.UILib.CUI_Separator",
			Description="Resource.UI.UILib.CUI_Creates a separator in a menu or toolbar",
			CategoryID="Category.Actions.UserInterface",
			Public=false)]
		public static void DoNothing()
		{
		}
	}
}

/*
 * Defines two descriptors that both build a V12Splitter and differ only in which axis is fixed.
 * The horizontal one fixes height at 5 and the vertical one fixes width at 5. Neither can float,
 * and neither gets floater or secondary-view commands. Each class exposes its single static msCD
 * instance through ClassDesc.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	internal class HorizontalSplitterClassDesc : ACustomControlClassDesc
	{
		public HorizontalSplitterClassDesc()
			: base()
		{
			Name = StringTable.GetString("CUI_Splitter - Horizontal");
			ActionCategoryID = "Category.Actions.Debug";
			ActionID = "Action.CustomControls.HorizontalSplitter";
			ActionDescription = StringTable.GetString("CUI_Horizontal Splitter between two panels");
			FixedWidth = false;
			FixedHeight = true;
			Dockable = true;
			Floatable = false;
			CreateFloaterAction = false;
			CreateSecondaryViewAction = false;
            Height = 5;
		}

		public override Control GetCustomControl()
		{
			// The same control class serves both orientations; V12Splitter picks its drag axis
			// from its parent panel's style, not from this descriptor.
			return new V12Splitter();
		}

		public override LANDEFEN.CoreApi.ClassDesc ClassDesc
		{
			get
			{
				return msCD;
			}
		}

		public static HorizontalSplitterClassDesc msCD = new HorizontalSplitterClassDesc();
	}

	internal class VerticalSplitterClassDesc : ACustomControlClassDesc
	{
		public VerticalSplitterClassDesc()
			: base()
		{
			Name = StringTable.GetString("CUI_Splitter - Vertical");
			ActionCategoryID = "Category.Actions.Debug";
			ActionID = "Action.CustomControls.VerticalSplitter";
			ActionDescription = StringTable.GetString("CUI_Vertical Splitter between two panels");
			FixedWidth = true;
			FixedHeight = false;
			Dockable = true;
			Floatable = false;
			CreateFloaterAction = false;
			CreateSecondaryViewAction = false;
			Width = 5;
		}

		public override Control GetCustomControl()
		{
			return new V12Splitter();
		}

		public override LANDEFEN.CoreApi.ClassDesc ClassDesc
		{
			get
			{
				return msCD;
			}
		}

		public static VerticalSplitterClassDesc msCD = new VerticalSplitterClassDesc();
	}
}

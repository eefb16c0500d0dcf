/*
 * Provides the command that creates a new desktop file. The file holds a column SplittableView
 * with one placeholder label, is saved wherever the user picks, and is then registered as a
 * desktop command and shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	public class SplittableViewTest
	{
		[ActionDesc(
			 ID="Action.UI.SplitterTest",
			 UIName="Resource.UI.UILib.CUI_New Desktop",
			 Description="Resource.UI.UILib.CUI_New DesktopDesc",
			 Public=false,
			 CategoryID="Category.Actions.UserInterface")]
		public static void CreateSplittableViewForm()
		{
			SplittableView sv = new SplittableView(AutoLayoutPanelStyle.Column);
			// Registration ties each control to its descriptor; UIDesc's constructor reads the
			// descriptor back through CustomControlsManager.GetClassDesc.
			CustomControlsManager.RegisterInstance(sv, SplittableViewClassDesc.msCD);

			V12Label label = (V12Label)EmptyControlClassDesc.msCD.GetCustomControl();
			CustomControlsManager.RegisterInstance(label, EmptyControlClassDesc.msCD);
			label.Text = StringTable.GetString("CUI_Empty 0");
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.BorderStyle = BorderStyle.FixedSingle;
			sv.AddControlLeftRightTopBottom(label);
			
			SaveFileDialog dlg = CUIForm.Form.SaveUIDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				CUIForm.Form.SaveUI(dlg.FileName, sv);
				UpdateActionItem(dlg.FileName);
				DesktopManager.CurDesktop = dlg.FileName;
				// If the saved file is already the current desktop, the CurDesktop setter returns
				// early, so this reload from the file shows the new layout in either case.
				DesktopManager.ResetDesktop();
			}
		}

		private static void UpdateActionItem(string desktop)
		{
			// Adds or replaces the menu command for the desktop and refreshes the desktop
			// menu group.
			DesktopActionItem dai = new DesktopActionItem(desktop);
			Core.ActionManager[dai.ID] = dai;
			ActionGroup ag = ActionGroupManager.GroupFromCategoryID("Category.Actions.UserInterface.Desktops");
			if (ag == null)
			{
				return;
			}
			bool modified = false;
			ActionGroupManager.UpdateGroup(ag, "Category.Actions.UserInterface.Desktops", ref modified);
			App.UpdateMainMenu();
		}
	}
}

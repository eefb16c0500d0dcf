// The host's quick tour entry; stands in for the host program; not part of the product.
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	/// <summary>
	/// The Help menu's quick tour: a panel in the desktop under the view, shown at start until the
	/// user closes it from the tour itself (the panel then stores that it is not to be shown).
	/// </summary>
	public static class QuickTour
	{
		public const string ActionID = "Action.Help.QuickTourPanel";
		private const int kHeight = 314;

		private static V12QuickTourPanel msPanel;

		/// <summary>The panel once the tour was opened, or null.</summary>
		public static V12QuickTourPanel Panel
		{
			get { return msPanel; }
		}

		/// <summary>Opens the tour unless the user closed it in an earlier run.</summary>
		public static void ShowAtStart()
		{
			if ((bool)Core.DefaultsManager.GetDefault("Application", typeof(V12QuickTourPanel), true))
			{
				Core.ActionManager[ActionID].Invoke();
			}
		}

		[ActionDesc(ID = ActionID, UIName = "Quick Tour", MenuItemName = "&Quick Tour", Description = "Shows or hides the quick tour",
			CategoryID = "Category.Actions.Help")]
		private static void ToggleQuickTourPanel()
		{
			Control desktop = App.TopLevelForm.GetChildAtPoint(new System.Drawing.Point(100, 100));
			if (msPanel == null || msPanel.Parent != desktop)
			{
				msPanel = new V12QuickTourPanel();
				msPanel.ShowControl = false;
				// The desktop's editor knows each of its controls by its class desc.
				CustomControlsManager.RegisterInstance(msPanel, new QuickTourClassDesc());
				((LANDEFEN.UI.CustomControls.AutoLayoutPanel)desktop).AddControlLeftRightBottom(msPanel, kHeight);
				// Laid out just before the view, which takes the room that is left.
				foreach (Control c in desktop.Controls)
				{
					if (c is ViewFrame)
					{
						desktop.Controls.SetChildIndex(msPanel, desktop.Controls.GetChildIndex(c));
						break;
					}
				}
			}
			msPanel.ShowControl = !msPanel.ShowControl;
			Core.ActionManager[ActionID].Checked = msPanel.ShowControl;
			desktop.PerformLayout();
			if (App.ActiveViewport != null)
			{
				App.ActiveViewport.ZoomPageSize();
			}
		}
	}

	/// <summary>
	/// Describes the quick tour panel to the desktop's editor: it keeps its height. The type declares
	/// no class desc of its own, so no custom control is registered for it and the editor offers
	/// none to add.
	/// </summary>
	class QuickTourClassDesc : ACustomControlClassDesc
	{
		public QuickTourClassDesc()
		{
			Name = "Quick Tour";
			ActionID = QuickTour.ActionID;
			FixedHeight = true;
		}

		public override Control GetCustomControl()
		{
			return new V12QuickTourPanel();
		}

		public override ClassDesc ClassDesc
		{
			get { return this; }
		}
	}
}

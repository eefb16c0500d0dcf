// The host's quick tour entry; stands in for the host program; not part of the product.
using System.Linq;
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

		/// <summary>A hidden tour panel.</summary>
		internal static V12QuickTourPanel NewPanel()
		{
			V12QuickTourPanel panel = new V12QuickTourPanel();
			panel.ShowControl = false;
			return panel;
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
				// A desktop saved with the tour in it, or shown with it before, holds its own panel.
				msPanel = desktop.Controls.OfType<V12QuickTourPanel>().FirstOrDefault();
			}
			if (msPanel == null)
			{
				msPanel = NewPanel();
				// The desktop's editor knows each of its controls by its class desc.
				CustomControlsManager.RegisterInstance(msPanel, QuickTourClassDesc.msCD);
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
	/// Describes the quick tour panel to the desktop's editor: it keeps its height, and a desktop
	/// saved with the tour in it gets the tour's panel back when it is built again. It is not
	/// dockable, so the editor offers none to add.
	/// </summary>
	class QuickTourClassDesc : ACustomControlClassDesc
	{
		public static readonly QuickTourClassDesc msCD = new QuickTourClassDesc();

		public QuickTourClassDesc()
		{
			Name = "Quick Tour";
			ActionID = QuickTour.ActionID;
			FixedHeight = true;
			Dockable = false;
		}

		public override Control GetCustomControl()
		{
			return QuickTour.NewPanel();
		}

		public override ClassDesc ClassDesc
		{
			get { return this; }
		}
	}
}

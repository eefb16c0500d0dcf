// The host's settings dialogs; stands in for the host program; not part of the product.
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.PerformanceTunning;

namespace LANDEFEN.Host
{
	/// <summary>
	/// The settings the status bar's buttons and menus ask for: each preferences set is edited in
	/// the UI library's generated preferences form, OK committing the changes.
	/// </summary>
	public static class Settings
	{
		/// <summary>Edits the registered preferences with that ID in a modal preferences form.</summary>
		public static DialogResult EditPreferences(string id)
		{
			using (PropertiesForm form = new PropertiesForm(Core.PreferencesManager[id], true))
			{
				return form.ShowDialog(App.TopLevelForm);
			}
		}

		/// <summary>
		/// Object creation puts new objects on auto layers while the auto layer settings say so;
		/// called before the desktop is built, so the status bar hears of a change after it.
		/// </summary>
		public static void FollowAutoLayerSettings()
		{
			Properties autoLayer = Core.PreferencesManager["Preferences.AutoLayerSettings"];
			ObjectCreationManager.AutoLayer = (bool)autoLayer.GetProperty("AutoLayerOn").GetValue(TimeValue.Zero, autoLayer);
			autoLayer.PropertyValueChanged += delegate
			{
				ObjectCreationManager.AutoLayer = (bool)autoLayer.GetProperty("AutoLayerOn").GetValue(TimeValue.Zero, autoLayer);
			};
		}

		[ActionDesc(ID = "Action.DrawingGuides.OSnapOptionDialog", UIName = "Object Snap Settings", Description = "Object snap settings",
			CategoryID = "Category.Actions.DrawingGuides")]
		private static void OSnapSettings()
		{
			EditPreferences(OSnapPreferences.kID);
		}

		[ActionDesc(ID = "Action.AutoLayer.AutoLayerOptionDialog", UIName = "Auto Layer Settings", Description = "Auto layer settings",
			CategoryID = "Category.Actions.Objects")]
		private static void AutoLayerSettings()
		{
			EditPreferences("Preferences.AutoLayerSettings");
		}

		[ActionDesc(ID = "Action.Prefs.AutoSave", UIName = "Auto Save Settings", MenuItemName = "Auto &Save Settings...",
			Description = "Auto save settings", CategoryID = "Category.Actions.Scene")]
		private static void AutoSaveSettings()
		{
			EditPreferences("Preferences.AutoSave");
		}

		/// <summary>The fast display settings are a page of the performance tuning dialog.</summary>
		[ActionDesc(ID = "Action.Programming.PerformanceTuning.OpenFastDisplayPage", UIName = "Fast Display Settings",
			Description = "Fast display settings", CategoryID = "Category.Actions.Scene")]
		private static void FastDisplaySettings()
		{
			PerformanceTuningDialog.OpenPerformanceTuningDialog();
		}

		/// <summary>Shows or hides the status bar of the desktop.</summary>
		[ActionDesc(ID = "Action.Tool.StatusBar", UIName = "Status Bar", MenuItemName = "Status &Bar", Description = "Shows or hides the status bar",
			CategoryID = "Category.Actions.Tools")]
		private static void ToggleStatusBar(Form form)
		{
			foreach (Control desktop in App.TopLevelForm.Controls)
			{
				foreach (Control c in desktop.Controls)
				{
					V12StatusBar bar = c as V12StatusBar;
					if (bar != null)
					{
						bar.ShowControl = !bar.ShowControl;
						Core.ActionManager["Action.Tool.StatusBar"].Checked = bar.ShowControl;
						desktop.PerformLayout();
					}
				}
			}
		}
	}

	/// <summary>Puts the description of a preferences set above its generated values.</summary>
	public class PreferencesUIHandler : AUIHandler
	{
		public override string Category
		{
			get { return "Category.UIHandler.ParameterPanel"; }
		}

		public override string HandlerFor
		{
			get { return typeof(Properties).FullName; }
		}

		public override bool GenerateUI(object obj, AutoLayoutPanel ui)
		{
			Label label = new V12Label();
			label.Text = ((Properties)obj).Description;
			ui.AddControlLeftRightTop(label, UIInfo.RowHeight(1));
			return false;
		}
	}
}

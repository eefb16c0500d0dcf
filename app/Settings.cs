// The host's settings dialogs; stands in for the host program; not part of the product.
using System.Collections.Generic;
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

		/// <summary>
		/// The settings the aggregator UI handlers gather, a page each in the order of their
		/// priorities; each page edits copies of its preferences, which OK commits and Cancel drops.
		/// </summary>
		[ActionDesc(ID = "Action.Prefs.Settings", UIName = "Settings", MenuItemName = "Se&ttings...", Description = "Settings of the program",
			CategoryID = "Category.Actions.Scene")]
		private static void ShowSettings()
		{
			List<AAggregatorUIHandler> handlers = new List<AAggregatorUIHandler>();
			foreach (AAggregatorUIHandler handler in UIManager.AAggregatorUIHandlers)
			{
				handlers.Add(handler);
			}
			handlers.Sort(delegate(AAggregatorUIHandler a, AAggregatorUIHandler b) { return a.UIPriority.CompareTo(b.UIPriority); });
			List<BaseAggregator> aggregators = new List<BaseAggregator>();
			using (SmartForm form = new SmartForm())
			{
				TabControl pages = new TabControl();
				pages.Dock = DockStyle.Fill;
				foreach (AAggregatorUIHandler handler in handlers)
				{
					BaseAggregator aggregator = new BaseAggregator(handler.PreferencesIDs);
					aggregator.ID = handler.ID;
					aggregators.Add(aggregator);
					Control ui = handler.GenerateUI(aggregator);
					ui.Dock = DockStyle.Fill;
					TabPage page = new TabPage(handler.UIName);
					page.Controls.Add(ui);
					pages.TabPages.Add(page);
				}
				PushButton ok = new PushButton();
				ok.Text = "OK";
				ok.Click += delegate { form.DialogResult = DialogResult.OK; };
				PushButton cancel = new PushButton();
				cancel.Text = "Cancel";
				cancel.Click += delegate { form.DialogResult = DialogResult.Cancel; };
				AutoLayoutPanel buttons = new AutoLayoutPanel(AutoLayoutPanelStyle.Column);
				buttons.Append(new Control[] { new V12Label(), ok, cancel, new V12Label() }, new float[] { .25f, .25f, .25f, .25f });
				buttons.Dock = DockStyle.Bottom;
				buttons.Height = UIInfo.RowHeight(1) + 8;
				form.Controls.Add(pages);
				form.Controls.Add(buttons);
				form.Text = "Settings";
				form.ClientSize = new System.Drawing.Size(UIInfo.ParamPanelWidth, 400);
				if (form.ShowDialog(App.TopLevelForm) == DialogResult.OK)
				{
					foreach (BaseAggregator aggregator in aggregators)
					{
						aggregator.Commit();
					}
				}
			}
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

	/// <summary>What object creation and saving do by themselves: the auto layer and auto save settings, on one page.</summary>
	public class AutomaticSettingsUIHandler : AAggregatorUIHandler
	{
		public override string ID
		{
			get { return "Aggregator.AutomaticSettings"; }
		}

		public override string[] PreferencesIDs
		{
			get { return new string[] { "Preferences.AutoLayerSettings", "Preferences.AutoSave" }; }
		}

		public override string HelpTopicID
		{
			get { return "AutomaticSettings"; }
		}

		public override string UIName
		{
			get { return "Auto Layer and Auto Save"; }
		}

		public override int UIPriority
		{
			get { return 0; }
		}

		/// <summary>The generated values of the aggregator's copy of each preferences set.</summary>
		public override Control GenerateUI(BaseAggregator aggr)
		{
			AutoLayoutPanel panel = new AutoLayoutPanel(AutoLayoutPanelStyle.Column);
			panel.Scrollable = true;
			UIManager.GenerateUI(panel, aggr.GetPreferences("AutoLayerOn"));
			UIManager.GenerateUI(panel, aggr.GetPreferences("IsAutoSave"));
			return panel;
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

using System.Collections;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.Host;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using Xunit;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class GeneratedPanelTests
	{
		readonly ProgramFixture mProgram;

		public GeneratedPanelTests(ProgramFixture program)
		{
			mProgram = program;
		}

		static T Find<T>(Control parent, System.Predicate<T> match) where T : Control
		{
			foreach (Control c in parent.Controls)
			{
				T found = c as T;
				if (found != null && match(found))
					return found;
				found = Find(c, match);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Runs the menu action; in the preferences form it opens, unticks the box of the property and presses the button.</summary>
		static void EditInForm(string actionID, string property, string button)
		{
			Timer editor = new Timer();
			editor.Interval = 50;
			editor.Tick += delegate
			{
				foreach (Form f in new ArrayList(Application.OpenForms))
				{
					if (f is PropertiesForm && f.Visible)
					{
						editor.Stop();
						ValueWidget w = Find<ValueWidget>(f, v => ((PropertyAttribute)v.Descriptor).Name == property);
						((CheckBox)w.Editor).Checked = !((CheckBox)w.Editor).Checked;
						Find<PushButton>(f, b => b.Text == button).PerformClick();
					}
				}
			};
			editor.Start();
			Core.ActionManager[actionID].Invoke();
			editor.Stop();
		}

		[Fact]
		public void ThePreferencesFormGeneratedFromTheEditMenuCommitsItsValuesOnOK()
		{
			Properties autoSave = Core.PreferencesManager["Preferences.AutoSave"];
			PropertyAttribute isAutoSave = autoSave.GetProperty("IsAutoSave");
			bool before = (bool)isAutoSave.GetValue(TimeValue.Zero, autoSave);
			EditInForm("Action.Prefs.AutoSave", "IsAutoSave", "OK");
			Assert.Equal(!before, isAutoSave.GetValue(TimeValue.Zero, autoSave));
			isAutoSave.SetValue(TimeValue.Zero, autoSave, before);
		}

		[Fact]
		public void CancelLeavesThePreferencesAsTheyWere()
		{
			bool snap = OSnapPreferences.ObjectSnapOn;
			EditInForm("Action.DrawingGuides.OSnapOptionDialog", "SnapOn", "Cancel");
			Assert.Equal(snap, OSnapPreferences.ObjectSnapOn);
		}
	}
}

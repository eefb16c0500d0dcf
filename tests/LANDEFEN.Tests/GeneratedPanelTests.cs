using System.Collections;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host.Tools;
using LANDEFEN.MathLib;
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
						ValueWidget w = UserInput.Find<ValueWidget>(f, v => ((PropertyAttribute)v.Descriptor).Name == property);
						((CheckBox)w.Editor).Checked = !((CheckBox)w.Editor).Checked;
						UserInput.Find<PushButton>(f, b => b.Text == button).PerformClick();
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
	
		/// <summary>Adds rectangles with these names as one undo step and selects them.</summary>
		static RectangleEntity[] AddSelected(params string[] names)
		{
			RectangleEntity[] added = new RectangleEntity[names.Length];
			Core.UndoManager.Begin();
			for (int i = 0; i < names.Length; i++)
			{
				added[i] = new RectangleEntity(new Point3(0, 0, 0), new Point3(0.01f, 0.01f, 0));
				added[i].Name = names[i];
				Core.Scene.Document.ActiveLayer.AddItem(added[i]);
			}
			Core.UndoManager.Accept("Add");
			foreach (RectangleEntity r in added)
				Core.ActiveUIContext.SelectionSet.AddEntity(r);
			return added;
		}

		/// <summary>Types into the Name box of the open Properties palette and leaves it.</summary>
		static TextBox NameBox()
		{
			ValueWidget w = UserInput.Find<ValueWidget>(App.GetPalette(PropertiesPalette.ActionID), v => v.Descriptor is NameProperty);
			return (TextBox)w.Editor;
		}

		static void Type(TextBox box, string text)
		{
			box.Text = text;
			typeof(Control).GetMethod("OnLeave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { System.EventArgs.Empty });
		}

		[Fact]
		public void StrokeParametersFromTheEditMenuShowTheStrokesWidthAndSetIt()
		{
			StrokeReplacer.LoadLibrary(Core.ActiveUIContext.Document);
			LANDEFEN.CoreApi.Appearances.IAppearanceStyle style = LANDEFEN.CoreApi.Appearances.StyleManager.MakeCollection(Core.ActiveUIContext.Document,
				LANDEFEN.CoreApi.Appearances.AppearanceStyleCollectionIDs.StyleStrokes).GetStyleFromName("Bold Stroke", null);
			LANDEFEN.CoreApi.Appearances.IAppearanceStyle current = ObjectCreationManager.Style;
			ObjectCreationManager.Style = style;
			try
			{
				ModalSteps.Menu(mProgram.Form.Menu, "Edit", "Stroke Parameters...").PerformClick();
				ProcNodeForm form = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<ProcNodeForm>(Application.OpenForms));
				Assert.Equal("Bold Stroke", form.Text);
				NumericSlider width = UserInput.Find<NumericSlider>(form);
				Assert.Equal(2m, width.Value);
				width.Value = 3m;
				Assert.Equal(3f, ((SolidStroke)style.Connections[0].Connection).Width);
				form.Close();
			}
			finally
			{
				ObjectCreationManager.Style = current;
			}
		}

		[Fact]
		public void ThePropertiesPaletteShowsAndRenamesTheSelectedObjectUndoably()
		{
			RectangleEntity[] r = AddSelected("Box");
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Assert.Equal("Box", NameBox().Text);
			Assert.Equal(Core.Scene.Document.ActiveLayer.Name, UserInput.Find<ValueWidget>(App.GetPalette(PropertiesPalette.ActionID), v => v.Descriptor is LayerProperty).Editor.Text);
			Type(NameBox(), "Crate");
			Assert.Equal("Crate", r[0].Name);
			Core.UndoManager.Undo();
			Assert.Equal("Box", r[0].Name);
			Assert.Equal("Box", NameBox().Text);

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
		}

		[Fact]
		public void ANameWithACharacterNamesMayNotHaveIsRefusedWithAMessage()
		{
			RectangleEntity[] r = AddSelected("Box");
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();
			ModalSteps.Run(() => Type(NameBox(), "Box:2"), ModalSteps.Answer("OK", messages));
			Assert.Equal("Box", r[0].Name);
			Assert.Equal("Box", NameBox().Text);
			Assert.StartsWith("An object's name cannot contain", messages.Single());

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
		}

		[Fact]
		public void ObjectsWhoseNamesDifferShowABlankNameThatRenamesAllOnlyWhenTyped()
		{
			RectangleEntity[] r = AddSelected("A", "B");
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Assert.Equal("", NameBox().Text);
			Type(NameBox(), "");
			Assert.Equal("A", r[0].Name);
			Assert.Equal("B", r[1].Name);
			Type(NameBox(), "Same");
			Assert.Equal("Same", r[0].Name);
			Assert.Equal("Same", r[1].Name);
			Core.UndoManager.Undo();
			Assert.Equal("B", r[1].Name);

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
		}
	}
}

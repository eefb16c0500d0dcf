using System.Collections;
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
		static void EditInForm(string actionID, string property, string button, System.Action<Form> look = null)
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
						if (look != null)
							look(f);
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

		[Fact]
		public void ASettingsPanelIsTitledWithItsSettingsName()
		{
			string title = null;
			EditInForm("Action.AutoLayer.AutoLayerOptionDialog", "AutoLayerOn", "Cancel", f => title = UserInput.Find<ColumnShelfPanel>(f).Text);
			Assert.Equal("Auto Layer", title);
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
		public void StrokeParametersWithTheLayersStyleShowTheStrokeOfTheLayersStyle()
		{
			LANDEFEN.CoreApi.Appearances.IAppearanceStyle current = ObjectCreationManager.Style;
			ObjectCreationManager.Style = null;
			Core.UndoManager.Begin();
			LANDEFEN.CoreApi.Appearances.StyleManager.SetConnections(Core.ActiveUIContext.ActiveLayer.Style,
				new[] { new LANDEFEN.CoreApi.Appearances.PipelineConnection(new SolidStroke("Layer Stroke", 3f), false) });
			Core.UndoManager.Accept("Stroke");
			try
			{
				ModalSteps.Menu(mProgram.Form.Menu, "Edit", "Stroke Parameters...").PerformClick();
				ProcNodeForm form = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<ProcNodeForm>(Application.OpenForms));
				Assert.Equal("Layer Stroke", form.Text);
				form.Close();
			}
			finally
			{
				Core.UndoManager.Undo();
				ObjectCreationManager.Style = current;
			}
		}

		[Fact]
		public void ANameTypedInThePropertiesPaletteIsTakenOnEnter()
		{
			RectangleEntity[] r = AddSelected("Box");
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			NameBox().Text = "Crate";
			UserInput.Raise(NameBox(), "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal("Crate", r[0].Name);

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
			Core.UndoManager.Undo();
		}

		[Fact]
		public void AfterUndoOfASendToLayerThePropertiesPaletteShowsTheFormerLayer()
		{
			Layer first = Core.ActiveUIContext.ActiveLayer;
			Layer second = Core.ActiveUIContext.ObjectCreator.CreateLayer(first.Style);
			second.Name = "Second";
			first.Container.AddItem(second);
			RectangleEntity[] r = AddSelected("Box");
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			LANDEFEN.UI.UILib.ToolBar.TreeListBoxComboBox layers = (LANDEFEN.UI.UILib.ToolBar.TreeListBoxComboBox)ToolsPaletteTests.Field(
				UserInput.Find<LANDEFEN.UI.UILib.ToolBar.LayerDropDownPanel>(App.GetPalette(ToolsPalette.ActionID)), "mComboBox");
			ToolsPaletteTests.Call(layers, "OnDropDown");
			layers.ListBox.SelectedIndex = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<object>(layers.Items)).FindIndex(i => i.ToString() == "Second");
			ToolsPaletteTests.Call(layers, "Commit");
			Control layer = UserInput.Find<ValueWidget>(App.GetPalette(PropertiesPalette.ActionID), v => v.Descriptor is LayerProperty).Editor;
			Assert.Equal("Second", layer.Text);
			Core.UndoManager.Undo();
			Assert.Same(first, r[0].Layer);
			Assert.Equal(first.Name, layer.Text);

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
			Core.Scene.Document.DeleteObject(second);
		}

		[Fact]
		public void ThePlacementInThePropertiesPaletteMovesAndScalesTheObjectsUndoably()
		{
			AUnitsConverter units = Core.ActiveUIContext.Document.LengthConverter;
			RectangleEntity[] r = AddSelected("A", "B");
			r[1].ChangeTransform(new Matrix3 { Translation = new Vector3(units.ConvertFrom(2), 0, 0) }, true);
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Control palette = App.GetPalette(PropertiesPalette.ActionID);
			TextBox x = (TextBox)UserInput.Find<ValueWidget>(palette, v => v.Descriptor is CornerProperty).Editor;
			TextBox[] size = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<TextBox>(
				ModalSteps.All(UserInput.Find<ValueWidget>(palette, v => v.Descriptor is SizeProperty))));
			string small = System.Math.Round(units.ConvertTo(0.01f), units.DecimalPlaces).ToString();
			Assert.Equal(new[] { "", small, small }, new[] { x.Text, size[0].Text, size[1].Text });

			x.Text = "5";
			UserInput.Raise(x, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal("5", x.Text);
			Assert.All(r, e => Assert.Equal(units.ConvertFrom(5), (e.GetBoundingBox() * e.Transform).Min.X, 4));
			size[0].Text = "3";
			UserInput.Raise(size[0], "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal(new[] { "3", "3" }, new[] { size[0].Text, size[1].Text });
			Assert.All(r, e => Assert.Equal(units.ConvertFrom(3), (e.GetBoundingBox() * e.Transform).Width.Y, 4));
			Core.UndoManager.Undo();
			Core.UndoManager.Undo();
			Assert.Equal(new[] { "", small, small }, new[] { x.Text, size[0].Text, size[1].Text });

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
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

/*
 * Checks the forms and palettes the program builds from property descriptions. Preferences and
 * settings forms commit only on OK. The stroke parameters form edits the creation style's stroke,
 * or the active layer's when there is no style. The Properties palette renames, moves, resizes and
 * relayers the selection. All tests run against the shared ProgramFixture; modal forms are handled
 * by a timer or by ModalSteps handlers, and widgets are found by their descriptor or socket. Each
 * test changes the document inside undo steps and undoes them, or restores preferences, at its
 * end.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.BitmapApi;
using LANDEFEN.CoreApi.Appearances;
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
	/// <summary>
	/// Shares the running program with the other tests of the Program collection.
	/// </summary>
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
			// The form the action opens is modal, so Invoke returns only after it closes. This
			// timer, ticking inside the form's message loop, does the editing.
			Timer editor = new Timer();
			editor.Interval = 50;
			editor.Tick += delegate
			{
				// OpenForms is copied first, since pressing the button can close the form and
				// change OpenForms while it is walked.
				foreach (Form f in new ArrayList(Application.OpenForms))
				{
					if (f is PropertiesForm && f.Visible)
					{
						editor.Stop();
						// The widget whose descriptor is the named property; its editor is a check
						// box whose tick is flipped.
						ValueWidget w = UserInput.Find<ValueWidget>(f, v => ((PropertyAttribute)v.Descriptor).Name == property);
						((CheckBox)w.Editor).Checked = !((CheckBox)w.Editor).Checked;
						if (look != null)
							look(f);
						// Pressing the button ends the form, so Invoke can return.
						UserInput.Find<PushButton>(f, b => b.Text == button).PerformClick();
					}
				}
			};
			editor.Start();
			Core.ActionManager[actionID].Invoke();
			// Stopped again in case no form was ever found.
			editor.Stop();
		}

		[Fact]
		public void ThePreferencesFormGeneratedFromTheEditMenuCommitsItsValuesOnOK()
		{
			Properties autoSave = Core.PreferencesManager["Preferences.AutoSave"];
			PropertyAttribute isAutoSave = autoSave.GetProperty("IsAutoSave");
			// The value before is kept so the test can set it back at the end.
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
			// Cancel discards the flipped SnapOn tick.
			Assert.Equal(snap, OSnapPreferences.ObjectSnapOn);
		}

		[Fact]
		public void ASettingsPanelIsTitledWithItsSettingsName()
		{
			string title = null;
			// The panel's text is read while the form is still open, before Cancel.
			EditInForm("Action.AutoLayer.AutoLayerOptionDialog", "AutoLayerOn", "Cancel", f => title = UserInput.Find<ColumnShelfPanel>(f).Text);
			Assert.Equal("Auto Layer", title);
		}
	
		/// <summary>Adds rectangles with these names as one undo step and selects them.</summary>
		static RectangleEntity[] AddSelected(params string[] names)
		{
			RectangleEntity[] added = new RectangleEntity[names.Length];
			// Begin and Accept make all the added rectangles one undo step, so a single Undo at
			// the end of a test removes them. The selecting comes after that step.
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
			// Looked up anew on each call, as the widget whose descriptor is a NameProperty.
			ValueWidget w = UserInput.Find<ValueWidget>(App.GetPalette(PropertiesPalette.ActionID), v => v.Descriptor is NameProperty);
			return (TextBox)w.Editor;
		}

		static void Type(TextBox box, string text)
		{
			box.Text = text;
			// The new text is taken when the box is left, so OnLeave is raised through reflection,
			// as a user moving on would raise it.
			typeof(Control).GetMethod("OnLeave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box, new object[] { System.EventArgs.Empty });
		}

		[Fact]
		public void StrokeParametersFromTheEditMenuShowTheStrokesWidthAndSetIt()
		{
			StrokeReplacer.LoadLibrary(Core.ActiveUIContext.Document);
			LANDEFEN.CoreApi.Appearances.IAppearanceStyle style = LANDEFEN.CoreApi.Appearances.StyleManager.MakeCollection(Core.ActiveUIContext.Document,
				LANDEFEN.CoreApi.Appearances.AppearanceStyleCollectionIDs.StyleStrokes).GetStyleFromName("Bold Stroke", null);
			LANDEFEN.CoreApi.Appearances.IAppearanceStyle current = ObjectCreationManager.Style;
			// The stroke parameters form edits the stroke of the creation style. The test's style
			// is made current here, and the former one is put back in finally.
			ObjectCreationManager.Style = style;
			try
			{
				ModalSteps.Menu(mProgram.Form.Menu, "Edit", "Stroke Parameters...").PerformClick();
				ProcNodeForm form = System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<ProcNodeForm>(Application.OpenForms));
				Assert.Equal("Bold Stroke", form.Text);
				NumericSlider width = Editor<NumericSlider>(form, "Width");
				// The slider shows Bold Stroke's width of 2, and a new value goes straight to the
				// stroke's Width.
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

		/// <summary>The editor of the stroke parameter of that name in the parameter form.</summary>
		static T Editor<T>(Control form, string name) where T : Control
		{
			// Finds the widget whose target is the input socket of that name and returns its
			// editor cast to T.
			return (T)UserInput.Find<ValueWidget>(form, w => w.Target is InSocket && ((InSocket)w.Target).Name == name).Editor;
		}

		static void Commit(ComboBox box, int index)
		{
			box.SelectedIndex = index;
			// Windows Forms raises SelectionChangeCommitted only for user changes, so setting the
			// index alone would not commit; the handler is invoked through reflection.
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void StrokeParametersShowAWidgetOfEachKindThatSetsItsParameterUndoably()
		{
			Document document = Core.ActiveUIContext.Document;
			StrokeReplacer.LoadLibrary(document);
			IAppearanceStyle style = StyleManager.MakeCollection(document, AppearanceStyleCollectionIDs.StyleStrokes).GetStyleFromName("Thin Stroke", null);
			SolidStroke stroke = (SolidStroke)style.Connections[0].Connection;
			// A rectangle named Followed, for the Follow Object step, is added as one undo step
			// and deselected again.
			RectangleEntity followed = AddSelected("Followed")[0];
			Core.ActiveUIContext.SelectionSet.Clear();
			// File dialogs of earlier tests may have left the working folder in one since deleted.
			Environment.CurrentDirectory = Path.GetTempPath();
			// A 4 by 4 PNG with a unique name in the temporary folder, for the Texture step.
			string texture = Path.Combine(Path.GetTempPath(), "stroke-texture-" + Guid.NewGuid().ToString("N") + ".png");
			using (Bitmap image = new Bitmap(4, 4))
				image.Save(texture, ImageFormat.Png);
			FColor red = new FColor(Color.Red);
			IAppearanceStyle current = ObjectCreationManager.Style;
			ObjectCreationManager.Style = style;
			try
			{
				ModalSteps.Menu(mProgram.Form.Menu, "Edit", "Stroke Parameters...").PerformClick();
				ProcNodeForm form = Application.OpenForms.OfType<ProcNodeForm>().Single();
				// Shown, as the user sees it before using it: the widgets have drawn their values.
				for (int i = 0; i < 5; i++)
					Application.DoEvents();
				// Reads a socket's value at the current time, by the same name the step edits.
				Func<string, object> value = name => stroke.InSockets[name].GetValue(Core.TimeManager.CurrentTime);
				// The values of all sockets before any edit, compared again after the undos.
				object[] before = stroke.InSockets.Select(s => s.GetValue(Core.TimeManager.CurrentTime)).ToArray();
				// Each step sets one widget as a user would and checks the value its socket then
				// holds. For example, the opacity slider's 40 must give 0.4, and the angle's 90
				// degrees must give π/2.
				var steps = new (string Name, Action Set, Func<object, bool> Took)[]
				{
					("Opacity", () => Editor<NumericSlider>(form, "Opacity").Value = 40m, v => Math.Abs((float)v - 0.4f) < 1e-5),
					("Alignment", () => Editor<NumericSlider>(form, "Alignment").Value = -50m, v => Math.Abs((float)v - 0.25f) < 1e-5),
					("Dash Length", () => Editor<ValueSlider>(form, "Dash Length").Value = 0.01m, v => Math.Abs((float)v - 0.01f) < 1e-5),
					("Keep Dashes", () => Editor<LockPanel>(form, "Keep Dashes").Locked = true, v => (bool)v),
					("Offset", delegate
					{
						// The text and the Modified flag are set as typing would set them, and
						// losing focus then commits; 2mm gives 0.002.
						UnitValueTextBox offset = Editor<UnitValueTextBox>(form, "Offset");
						offset.Text = "2mm";
						offset.Modified = true;
						UserInput.Raise(offset, "OnLostFocus", EventArgs.Empty);
					}, v => Math.Abs((float)v - 0.002f) < 1e-6),
					("Angle", () => Editor<AngleSlider>(form, "Angle").AngleValue = 90f, v => Math.Abs((float)v - Math.PI / 2) < 1e-3),
					("Join", () => UserInput.Find<RadioButton>(Editor<Control>(form, "Join"), b => b.Text == "Bevel").Checked = true, v => (int)v == 2),
					("Pattern", () => Editor<CommonDropDownList>(form, "Pattern").Items.SelectedIndex = 1, v => (int)v == 1),
					("Gap Colour", () => Editor<ColorSwatch>(form, "Gap Colour").Color = red, v => v == red),
					("Casing Colour", () => Commit(Editor<ChooseColorComboBox>(form, "Casing Colour"), 1), v => ((FColor)v).SystemColor.ToArgb() == Color.White.ToArgb()),
					("Width", () => Editor<NumericSlider>(form, "Width").Value = 3m, v => (float)v == 3f),
					("Dashes", () => Editor<NumericSlider>(form, "Dashes").Value = 4m, v => (int)v == 4),
					("Scale With Object", () => Editor<CheckBox>(form, "Scale With Object").Checked = false, v => !(bool)v),
					("Colour", () => Editor<RGBSlider>(form, "Colour").Color = red, v => v == red),
					("Cap", () => Commit(Editor<ComboBox>(form, "Cap"), 2), v => (int)v == 2),
					("Texture", () => ModalSteps.Run(() => UserInput.Find<Button>(Editor<TextureButton>(form, "Texture")).PerformClick(),
						ModalSteps.On<LANDEFEN.UI.UILib.FileDialog.OpenFileDialog>(d => ModalSteps.TypeFile(d, texture))),
						v => v != null && ((BitmapFrame)v).Info.Name == texture),
					("Follow Object", delegate
					{
						Control pick = Editor<Control>(form, "Follow Object");
						// The widget's Tag holds a PickHandler whose Choose opens the node picker.
						// The picker's entry listed as Followed is ticked and OK pressed, so the
						// socket must hold the rectangle.
						ModalSteps.Run(() => ((PickHandler)pick.Tag).Choose(pick, EventArgs.Empty), ModalSteps.On<NodePicker>(picker =>
						{
							// The object is listed by its name.
							ListBox list = UserInput.Find<ListBox>(picker);
							picker[Enumerable.Range(0, picker.Count).First(i => list.GetItemText(list.Items[i]) == "Followed")] = true;
							ColorDialogTests.Field<PushButton>(picker, "buttonOK").PerformClick();
						}));
					}, v => v == followed),
				};
				foreach (var step in steps)
				{
					step.Set();
					// The step's name is the failure message, so a failing widget is named.
					Assert.True(step.Took(value(step.Name)), step.Name);
				}
				// Each step was one undo step, so one Undo per step brings every socket back to
				// its value before.
				for (int i = 0; i < steps.Length; i++)
					Core.UndoManager.Undo();
				Assert.Equal(before, stroke.InSockets.Select(s => s.GetValue(Core.TimeManager.CurrentTime)).ToArray());
				// The widget follows the undone socket back to None.
				Assert.Equal("None", Editor<Control>(form, "Follow Object").Text);
				form.Close();
			}
			finally
			{
				ObjectCreationManager.Style = current;
				File.Delete(texture);
				// This last Undo removes the step that added the Followed rectangle.
				Core.UndoManager.Undo();
			}
		}

		[Fact]
		public void TheSettingsCommandEditsTheAutoLayerAndAutoSaveSettingsTogetherCommittingOnlyOnOK()
		{
			Properties autoLayer = Core.PreferencesManager["Preferences.AutoLayerSettings"];
			Properties autoSave = Core.PreferencesManager["Preferences.AutoSave"];
			PropertyAttribute layerOn = autoLayer.GetProperty("AutoLayerOn"), saveOn = autoSave.GetProperty("IsAutoSave");
			bool layer = (bool)layerOn.GetValue(TimeValue.Zero, autoLayer), save = (bool)saveOn.GetValue(TimeValue.Zero, autoSave);
			// Cancel runs first, so when OK runs the values are still the original ones and must
			// end flipped.
			foreach (string button in new[] { "Cancel", "OK" })
			{
				// Settings opens one form holding both the auto layer and the auto save
				// properties; each box is flipped, then the button is pressed.
				ModalSteps.Run(() => ModalSteps.Menu(mProgram.Form.Menu, "Edit", "Settings...").PerformClick(), ModalSteps.On<SmartForm>(f =>
				{
					foreach (string name in new[] { "AutoLayerOn", "IsAutoSave" })
					{
						CheckBox box = (CheckBox)UserInput.Find<ValueWidget>(f, w => ((PropertyAttribute)w.Descriptor).Name == name).Editor;
						box.Checked = !box.Checked;
					}
					UserInput.Find<PushButton>(f, b => b.Text == button).PerformClick();
				}));
				Assert.Equal(button == "OK" ? !layer : layer, layerOn.GetValue(TimeValue.Zero, autoLayer));
				Assert.Equal(button == "OK" ? !save : save, saveOn.GetValue(TimeValue.Zero, autoSave));
			}
			// The preferences are set back to what they were.
			layerOn.SetValue(TimeValue.Zero, autoLayer, layer);
			saveOn.SetValue(TimeValue.Zero, autoSave, save);
		}

		[Fact]
		public void StrokeParametersWithTheLayersStyleShowTheStrokeOfTheLayersStyle()
		{
			LANDEFEN.CoreApi.Appearances.IAppearanceStyle current = ObjectCreationManager.Style;
			// With no creation style, the form edits the active layer's style. The layer is given
			// a stroke in an undo step that finally undoes.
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
			// Enter in the name box takes the typed name at once.
			NameBox().Text = "Crate";
			UserInput.Raise(NameBox(), "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal("Crate", r[0].Name);

			// Cleanup: the palette action is run again and the selection cleared, and two Undos
			// revert the rename and the added rectangle.
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
			Core.UndoManager.Undo();
		}

		[Fact]
		public void AfterUndoOfASendToLayerThePropertiesPaletteShowsTheFormerLayer()
		{
			Layer first = Core.ActiveUIContext.ActiveLayer;
			// A second layer with the first layer's style, added to the same container, so the
			// tools palette's layer list offers it.
			Layer second = Core.ActiveUIContext.ObjectCreator.CreateLayer(first.Style);
			second.Name = "Second";
			first.Container.AddItem(second);
			RectangleEntity[] r = AddSelected("Box");
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			LANDEFEN.UI.UILib.ToolBar.TreeListBoxComboBox layers = (LANDEFEN.UI.UILib.ToolBar.TreeListBoxComboBox)ToolsPaletteTests.Field(
				UserInput.Find<LANDEFEN.UI.UILib.ToolBar.LayerDropDownPanel>(App.GetPalette(ToolsPalette.ActionID)), "mComboBox");
			// The layer combo box is dropped down through its OnDropDown and the entry named
			// Second is chosen. Commit then moves the selection to that layer.
			ToolsPaletteTests.Call(layers, "OnDropDown");
			layers.ListBox.SelectedIndex = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Cast<object>(layers.Items)).FindIndex(i => i.ToString() == "Second");
			ToolsPaletteTests.Call(layers, "Commit");
			Control layer = UserInput.Find<ValueWidget>(App.GetPalette(PropertiesPalette.ActionID), v => v.Descriptor is LayerProperty).Editor;
			Assert.Equal("Second", layer.Text);
			// Undoing the move puts the rectangle back on the first layer, and the palette's layer
			// widget follows.
			Core.UndoManager.Undo();
			Assert.Same(first, r[0].Layer);
			Assert.Equal(first.Name, layer.Text);

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
			// The Undo removes the added rectangle's step; the second layer is deleted directly.
			Core.Scene.Document.DeleteObject(second);
		}

		[Fact]
		public void ThePlacementInThePropertiesPaletteMovesAndScalesTheObjectsUndoably()
		{
			AUnitsConverter units = Core.ActiveUIContext.Document.LengthConverter;
			RectangleEntity[] r = AddSelected("A", "B");
			// B is moved 2 units right, so the two objects' X positions differ and the corner's X
			// box is blank, while both sizes match.
			r[1].ChangeTransform(new Matrix3 { Translation = new Vector3(units.ConvertFrom(2), 0, 0) }, true);
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Control palette = App.GetPalette(PropertiesPalette.ActionID);
			TextBox x = (TextBox)UserInput.Find<ValueWidget>(palette, v => v.Descriptor is CornerProperty).Editor;
			TextBox[] size = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<TextBox>(
				ModalSteps.All(UserInput.Find<ValueWidget>(palette, v => v.Descriptor is SizeProperty))));
			// 0.01, the rectangles' side, in document units, rounded as the palette shows it.
			string small = System.Math.Round(units.ConvertTo(0.01f), units.DecimalPlaces).ToString();
			Assert.Equal(new[] { "", small, small }, new[] { x.Text, size[0].Text, size[1].Text });

			x.Text = "5";
			// Entering 5 moves each object so that its left edge on the page is at 5 units.
			UserInput.Raise(x, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.Equal("5", x.Text);
			Assert.All(r, e => Assert.Equal(units.ConvertFrom(5), (e.GetBoundingBox() * e.Transform).Min.X, 4));
			size[0].Text = "3";
			UserInput.Raise(size[0], "OnKeyDown", new KeyEventArgs(Keys.Enter));
			// Typing 3 in the first size box fills the second too, and each object's Y extent
			// becomes 3 units.
			Assert.Equal(new[] { "3", "3" }, new[] { size[0].Text, size[1].Text });
			Assert.All(r, e => Assert.Equal(units.ConvertFrom(3), (e.GetBoundingBox() * e.Transform).Width.Y, 4));
			// Two Undos revert the resize and the move, one step each, and the boxes show the
			// former values.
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
		public void ANameWithACharacterNamesMayNotHaveIsRefusedWithAMessage()
		{
			RectangleEntity[] r = AddSelected("Box");
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();
			// The refusal comes as a message box, answered OK with its text kept.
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
			// The names differ, so the box is blank, and leaving it still blank renames nothing.
			Assert.Equal("", NameBox().Text);
			Type(NameBox(), "");
			Assert.Equal("A", r[0].Name);
			Assert.Equal("B", r[1].Name);
			Type(NameBox(), "Same");
			Assert.Equal("Same", r[0].Name);
			Assert.Equal("Same", r[1].Name);
			// Renaming both objects is one undo step, so one Undo brings back A and B.
			Core.UndoManager.Undo();
			Assert.Equal("B", r[1].Name);

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
		}

		[Fact]
		public void ASizeTypedInThePropertiesPaletteAlsoScalesAQuarterTurnedObject()
		{
			AUnitsConverter units = Core.ActiveUIContext.Document.LengthConverter;
			RectangleEntity[] r = AddSelected("Turned");
			Matrix3 turn = new Matrix3();
			// The matrix swaps the axes with one sign flipped, turning the rectangle by a quarter.
			turn[0, 0] = 0; turn[0, 1] = 1; turn[1, 0] = -1; turn[1, 1] = 0;
			r[0].ChangeTransform(turn, true);
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			TextBox width = System.Linq.Enumerable.First(System.Linq.Enumerable.OfType<TextBox>(
				ModalSteps.All(UserInput.Find<ValueWidget>(App.GetPalette(PropertiesPalette.ActionID), v => v.Descriptor is SizeProperty))));
			width.Text = "3";
			UserInput.Raise(width, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			// The size box works in page terms: after typing 3, the turned rectangle's X extent on
			// the page is 3 units.
			Assert.Equal(units.ConvertFrom(3), (r[0].GetBoundingBox() * r[0].Transform).Width.X, 4);
			Core.UndoManager.Undo();

			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Core.ActiveUIContext.SelectionSet.Clear();
			Core.UndoManager.Undo();
		}
	}
}

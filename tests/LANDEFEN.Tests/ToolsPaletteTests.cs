/*
 * Drives the tools palette: its tool buttons, the tool options flyout, and the style and layer
 * drop-downs, using the shared program from the "Program" collection. Private fields and handlers
 * are reached by reflection through Field and Call, so each test acts as a click or a pick would
 * without real input. Tests that change the document draw rectangles and add a layer or style,
 * assert the result, then undo their steps and delete what they added. The last test runs the
 * Replace Strokes dialog three times, checking each time that the previously chosen stroke is the
 * dialog's first choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host;
using LANDEFEN.Host.Tools;
using LANDEFEN.ToolAPI;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ToolBar;
using Xunit;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class ToolsPaletteTests
	{
		/// <summary>
		/// The fixture parameter makes xUnit start the shared program before these tests run; it is
		/// not stored.
		/// </summary>
		public ToolsPaletteTests(ProgramFixture program)
		{
		}

		/// <summary>
		/// Reads a private instance field declared on the object's runtime type; GetField with
		/// these flags does not see private fields of base classes, and a name it cannot find ends
		/// in NullReferenceException.
		/// </summary>
		internal static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		internal static void Call(object o, string name, params object[] args)
		{
			// Picks the first non-public instance method with this name and the same number of
			// arguments, so overloads are told apart only by count; the arguments must then fit
			// that overload's parameter types.
			o.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
				.First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(o, args);
		}

		[Fact]
		public void ToolsPanelActivatesAToolShowsItsOptionsAndTheListsRestyleAndMoveTheSelection()
		{
			Control palette = App.GetPalette(ToolsPalette.ActionID);
			ToolsPanel tools = UserInput.Find<ToolsPanel>(palette);
			// (40, 14) is where the rectangle tool's button is expected, so a click there should
			// make that tool active.
			UserInput.Mouse(tools, "Click", MouseButtons.Left, 40, 14);
			Assert.Same(RectangleTool.msCD.GetTool(), ATool.ActiveTool);
			FlyoutPanelBinder binder = (FlyoutPanelBinder)Field(tools, "mBinder");
			// Opens the flyout for the tool that QueryTool finds at (40, 14) through the panel's
			// private binder, then switches it to the options view, where the active tool's
			// options UI should be hosted.
			binder.ShowFlyout(tools.QueryTool(new MouseEventArgs(MouseButtons.None, 0, 40, 14, 0)), true);
			ToolsPanel.ToolOptionsFlyoutPanel flyout = (ToolsPanel.ToolOptionsFlyoutPanel)Field(tools, "mFlyoutPanel");
			flyout.State = ToolsPanel.ToolOptionsFlyoutPanel.ViewState.Options;
			Assert.True(flyout.Visible);
			Assert.Same(flyout, ATool.ActiveTool.OptionsUI.FindForm());
			flyout.HideFlyout();

			SelectionTests.DrawRectangles(100, 100, 150, 140);
			Document document = Core.ActiveUIContext.Document;
			IAppearanceStyle thick = StyleManager.GetDefaultStyle(document).DuplicateStyle(document, AppearanceStyleCollectionIDs.DocumentStyles);
			thick.Name = "Thick";
			Layer first = Core.ActiveUIContext.ActiveLayer;
			// The new layer takes the first layer's style and is added to the same container, so
			// both appear in the layer list.
			Layer second = Core.ActiveUIContext.ObjectCreator.CreateLayer(first.Style);
			second.Name = "Second";
			first.Container.AddItem(second);
			SelectionTests.Run("Action.Viewport.SelectAll");
			// The rectangle is the first node of the first layer, and SelectAll has selected it,
			// so the style and layer picks below apply to it.
			AEntityNode rectangle = (AEntityNode)first.Nodes[0];

			CommonComboBox styles = (CommonComboBox)Field(UserInput.Find<StyleDropDownPanel>(palette), "mComboBox");
			// Selects the entry by its display text, then calls the protected commit handler as a
			// user's pick would; with the rectangle selected, the style goes onto it.
			styles.SelectedIndex = styles.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "Thick");
			Call(styles, "OnSelectionChangeCommitted", EventArgs.Empty);
			Assert.Same(thick, rectangle.InternalStyle);

			TreeListBoxComboBox layers = (TreeListBoxComboBox)Field(UserInput.Find<LayerDropDownPanel>(palette), "mComboBox");
			// OnDropDown runs first, as opening the list would, before the entry is chosen and
			// Commit applies it.
			Call(layers, "OnDropDown");
			layers.ListBox.SelectedIndex = layers.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "Second");
			Call(layers, "Commit");
			// With a selection, the pick moves the rectangle to that layer and leaves the active
			// layer unchanged.
			Assert.Same(second, rectangle.Layer);
			Assert.Same(first, Core.ActiveUIContext.ActiveLayer);

			// Undoes three recorded steps, then deletes the added layer and removes the added
			// style directly.
			SelectionTests.Undo(3);
			document.DeleteObject(second);
			StyleManager.FindCollection(document, AppearanceStyleCollectionIDs.DocumentStyles).Remove(thick);
		}
	
		[Fact]
		public void WithoutSelectionTheLayerListSetsTheActiveLayerAndByLayerTakesTheLayersStyle()
		{
			Control palette = App.GetPalette(ToolsPalette.ActionID);
			Document document = Core.ActiveUIContext.Document;
			Layer first = Core.ActiveUIContext.ActiveLayer;
			Layer second = Core.ActiveUIContext.ObjectCreator.CreateLayer(first.Style);
			second.Name = "Second";
			first.Container.AddItem(second);
			TreeListBoxComboBox layers = (TreeListBoxComboBox)Field(UserInput.Find<LayerDropDownPanel>(palette), "mComboBox");
			Call(layers, "OnDropDown");
			layers.ListBox.SelectedIndex = layers.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "Second");
			Call(layers, "Commit");
			// With nothing selected, the pick sets the active layer instead; the test sets it back
			// at once.
			Assert.Same(second, Core.ActiveUIContext.ActiveLayer);
			Core.ActiveUIContext.ActiveLayer = first;

			IAppearanceStyle thick = StyleManager.GetDefaultStyle(document).DuplicateStyle(document, AppearanceStyleCollectionIDs.DocumentStyles);
			SelectionTests.DrawRectangles(100, 100, 150, 140);
			AEntityNode rectangle = (AEntityNode)first.Nodes[0];
			rectangle.SetStyle(thick);
			CommonComboBox styles = (CommonComboBox)Field(UserInput.Find<StyleDropDownPanel>(palette), "mComboBox");
			// Committing index 0 while nothing is selected leaves the rectangle's own style as
			// thick.
			styles.SelectedIndex = 0;
			Call(styles, "OnSelectionChangeCommitted", EventArgs.Empty);
			Assert.Same(thick, rectangle.InternalStyle);
			SelectionTests.Run("Action.Viewport.SelectAll");
			styles.SelectedIndex = styles.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "ByLayer");
			Call(styles, "OnSelectionChangeCommitted", EventArgs.Empty);
			// After SelectAll, ByLayer sets the node's own style to null.
			Assert.Null(rectangle.InternalStyle);
			SelectionTests.Undo(2);
			document.DeleteObject(second);
			StyleManager.FindCollection(document, AppearanceStyleCollectionIDs.DocumentStyles).Remove(thick);
		}

		[Fact]
		public void HoveringTheRectangleToolOpensItsOptionsFlyoutEachTime()
		{
			ToolsPanel tools = UserInput.Find<ToolsPanel>(App.GetPalette(ToolsPalette.ActionID));
			ToolsPanel.ToolOptionsFlyoutPanel flyout = (ToolsPanel.ToolOptionsFlyoutPanel)Field(tools, "mFlyoutPanel");
			// The second pass is one pixel lower and checks that the flyout opens again after it
			// has been hidden and the pointer has left.
			for (int i = 0; i < 2; i++)
			{
				Cursor.Position = tools.PointToScreen(new System.Drawing.Point(40, 14 + i));
				UserInput.Mouse(tools, "Move", MouseButtons.None, 40, 14 + i);
				// Waits at most 50 × 20 ms = 1 s for the hover to show the flyout, pumping
				// messages between sleeps.
				for (int wait = 0; wait < 50 && !flyout.Visible; wait++)
				{
					System.Threading.Thread.Sleep(20);
					Application.DoEvents();
				}
				Application.DoEvents();
				// Asks the window system which window lies just inside the flyout's corner, so the
				// test requires the flyout to be on top, not only marked Visible.
				IntPtr shown = Win32.WindowFromPoint(new System.Drawing.Point(flyout.Left + 2, flyout.Top + 2));
				Assert.Same(flyout, Control.FromHandle(shown).FindForm());
				flyout.HideFlyout();
				// Raising the leave lets the next pass start a fresh hover.
				UserInput.Raise(tools, "OnMouseLeave", EventArgs.Empty);
			}
		}

		[Fact]
		public void ToolsPanelServiceHidesTheOptionsFlyout()
		{
			ToolsPanel tools = UserInput.Find<ToolsPanel>(App.GetPalette(ToolsPalette.ActionID));
			FlyoutPanelBinder binder = (FlyoutPanelBinder)Field(tools, "mBinder");
			binder.ShowFlyout(tools.QueryTool(new MouseEventArgs(MouseButtons.None, 0, 40, 14, 0)), false);
			Form flyout = (Form)Field(tools, "mFlyoutPanel");
			Assert.True(flyout.Visible);
			// No tool is found at (14, 14); hiding through the IToolsPanel service obtained from
			// Core then closes the flyout that the binder opened.
			Assert.Null(tools.QueryTool(new MouseEventArgs(MouseButtons.None, 0, 14, 14, 0)));
			((IToolsPanel)Core.GetService(typeof(IToolsPanel))).HideOptionsUI();
			Assert.False(flyout.Visible);
		}
	
		/// <summary>Runs Edit > Replace Strokes with the stroke named (or "None") at the scale, and checks the dialog's first choice.</summary>
		static void ReplaceStrokes(string stroke, int percent, string preselected)
		{
			// WithDialogs is given the action that opens the dialog and a delegate that works on
			// the open dialog: it asserts the preselected stroke, picks the new stroke by exact
			// text, sets the scale, and confirms with OK.
			ColorDialogTests.WithDialogs(() => SelectionTests.Run("Action.Styles.ReplaceStrokes"), delegate
			{
				// Single fails unless exactly one stroke dialog is open.
				GlobalStrokeDialog dialog = Application.OpenForms.OfType<GlobalStrokeDialog>().Single();
				ComboBox strokes = ColorDialogTests.Field<ComboBox>(dialog, "mStrokeDropDown");
				Assert.Equal(preselected, strokes.Text);
				strokes.SelectedIndex = strokes.FindStringExact(stroke);
				ColorDialogTests.Field<NumericSlider>(dialog, "mStrokeScale").Value = percent;
				ColorDialogTests.Field<Button>(dialog, "mOKButton").PerformClick();
			});
		}

		[Fact]
		public void EscapeInTheToolsPanelClosesTheOpenMainMenu()
		{
			ToolsPanel tools = UserInput.Find<ToolsPanel>(App.GetPalette(ToolsPalette.ActionID));
			// Reads the private tracker of the main form's menu and presses it at (10, 5), so a
			// top-level menu is open and active.
			object tracker = typeof(Menu).GetField("tracker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(App.TopLevelForm.Menu);
			tracker.GetType().GetMethod("OnMouseDown").Invoke(tracker, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 5, 0) });
			Assert.True((bool)Field(tracker, "active"));
			// Builds a WM_KEYDOWN for Escape addressed to the tools panel and passes it straight
			// to the program's message filter, which must make the menu inactive.
			Message escape = Message.Create(tools.Handle, Win32.WM_KEYDOWN, (IntPtr)Keys.Escape, IntPtr.Zero);
			new MessageFilter().PreFilterMessage(ref escape);
			Assert.False((bool)Field(tracker, "active"));
		}

		static IList<PipelineConnection> DefaultStyleConnections
		{
			// Read fresh on each use, so it shows the default style as left by the latest
			// replacement.
			get { return StyleManager.GetDefaultStyle(Core.ActiveUIContext.Document).Connections; }
		}

		[Fact]
		public void NoStrokeTakesTheStrokesOutAndIsTheNextFirstChoice()
		{
			// Default Stroke is the first choice on the first run; each later run must preselect
			// the stroke chosen just before it, ending with None.
			ReplaceStrokes("Thin Stroke", 50, "Default Stroke");
			Assert.Equal(0.25f, ((SolidStroke)DefaultStyleConnections.Single().Connection).Width);
			ReplaceStrokes("None", 100, "Thin Stroke");
			// None removes every stroke connection from the default style.
			Assert.Empty(DefaultStyleConnections);
			ReplaceStrokes("None", 100, "None");
			// Resets the scene and removes the stored default stroke name, so the None choice does
			// not carry over past this test.
			Core.Scene.Reset();
			Core.DefaultsManager.RemoveDefault("WizardContextCategory", typeof(WizardContext), "DefaultStrokeName");
		}
	}
}

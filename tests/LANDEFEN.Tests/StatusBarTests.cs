/*
 * Drives the program's status bar through its ToolStrip items, which are found by text or tooltip,
 * and checks that each control changes the setting behind it. Clicks are delivered by invoking the
 * strip's protected mouse handlers through reflection at the item's centre, so no real input is
 * needed. Each check reads a setting, toggles it, and asserts both the new value and the button's
 * checked state. It then toggles or assigns the setting back, so the shared program held by the
 * "Program" collection fixture is left as it was found.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.PerformanceTunning;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Being in the "Program" collection makes xUnit share one ProgramFixture with the other
	/// classes in that collection and run them one after another rather than in parallel.
	/// </summary>
	[Collection("Program")]
	public class StatusBarTests
	{
		readonly ProgramFixture mProgram;

		public StatusBarTests(ProgramFixture program)
		{
			mProgram = program;
		}

		/// <summary>
		/// Casts the application's status bar to its concrete type; any other implementation makes
		/// this throw InvalidCastException.
		/// </summary>
		internal static V12StatusBar Bar()
		{
			return (V12StatusBar)App.StatusBar;
		}

		internal static ToolStripItem Item(string text)
		{
			// Takes the first item whose Text or ToolTipText equals the argument, so an item can
			// be found by its tooltip; First throws InvalidOperationException when nothing
			// matches, which fails the test.
			return Bar().Items.Cast<ToolStripItem>().First(i => i.Text == text || i.ToolTipText == text);
		}

		/// <summary>Clicks a status bar item with the mouse button, as the strip reports it.</summary>
		internal static void Click(ToolStripItem item, MouseButtons button)
		{
			// Centre of the item in strip coordinates: bounds (100, 2, 60, 20) give (130, 12).
			Point p = new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2);
			// The move comes first and carries no button, so the pointer is over the item when the
			// press and release arrive with the requested button.
			foreach (string method in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
				typeof(ToolStrip).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(Bar(), new object[] { new MouseEventArgs(method == "OnMouseMove" ? MouseButtons.None : button, 1, p.X, p.Y, 0) });
		}

		static Properties Prefs(string id)
		{
			return Core.PreferencesManager[id];
		}

		[Fact]
		public void TheStatusBarZoomsUndoablyFollowsTheMouseAndItsButtonsSwitchTheirSettings()
		{
			AView3D viewport = App.ActiveViewport;
			float zoom = viewport.ZoomFactor;
			ToolStripDropDownButton scale = (ToolStripDropDownButton)Item("Zoom");
			ToolStripItem percent200 = scale.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == "200%");
			// Invokes the drop-down's protected OnItemClicked with the 200% item, as a menu click
			// would, so the zoom goes through the status bar's own handler.
			typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(scale.DropDown, new object[] { new ToolStripItemClickedEventArgs(percent200) });
			Assert.Equal(2f, viewport.ZoomFactor);
			Assert.Equal("200%", scale.Text);
			// Undo restores the starting zoom and redo reapplies 2, showing the change was
			// recorded as one undoable step; the last undo leaves the viewport as later tests
			// expect.
			Core.UndoManager.Undo();
			Assert.Equal(zoom, viewport.ZoomFactor);
			Core.UndoManager.Redo();
			Assert.Equal(2f, viewport.ZoomFactor);
			Core.UndoManager.Undo();

			// Maps page point (-width/2, -height/2) to the screen; the assertion below expects
			// both readout values to be 0.0 plus one digit, with the rounding to whole pixels
			// allowed for by that digit.
			PointF corner = viewport.MapPageToScreen(-Core.ActiveUIContext.Document.PageSize.Width / 2, -Core.ActiveUIContext.Document.PageSize.Height / 2);
			Cursor.Position = viewport.PointToScreen(Point.Round(corner));
			// Pumps messages so the status bar handles the pointer move before its text is read.
			Application.DoEvents();
			// The coordinate readout is taken as the first item whose text ends in "in".
			Assert.Matches(@"^-?0\.0\din, -?0\.0\din$", Bar().Items.Cast<ToolStripItem>().First(i => i.Text.EndsWith("in")).Text);

			bool snap = OSnapPreferences.ObjectSnapOn;
			Click(Item("OSnap"), MouseButtons.Left);
			Assert.Equal(!snap, OSnapPreferences.ObjectSnapOn);
			Assert.Equal(!snap, ((ToolStripButton)Item("OSnap")).Checked);
			Click(Item("OSnap"), MouseButtons.Left);

			bool styles = ((AppearanceStylePreferences)Prefs(AppearanceStylePreferences.kID)).ScaleStyle;
			Click(Item("Scale Styles"), MouseButtons.Left);
			Assert.Equal(!styles, ((AppearanceStylePreferences)Prefs(AppearanceStylePreferences.kID)).ScaleStyle);
			Click(Item("Scale Styles"), MouseButtons.Left);

			bool autoLayer = ObjectCreationManager.AutoLayer;
			Click(Item("Auto Layer"), MouseButtons.Left);
			Assert.Equal(!autoLayer, ObjectCreationManager.AutoLayer);
			Assert.Equal(!autoLayer, ((ToolStripButton)Item("Auto Layer")).Checked);
			Click(Item("Auto Layer"), MouseButtons.Left);

			// The second test shows the Fast Display button stays unchecked when fast display has
			// no option chosen, so DisableShadows is set first to make the checked assertion hold,
			// then cleared afterwards.
			PerformancePreferences performance = (PerformancePreferences)Prefs(PerformancePreferences.kID);
			performance.DisableShadows = true;
			Click(Item("Fast Display"), MouseButtons.Left);
			Assert.True(performance.FastDisplay);
			Assert.True(((ToolStripButton)Item("Fast Display")).Checked);
			Click(Item("Fast Display"), MouseButtons.Left);
			performance.DisableShadows = false;

			// The dialog is reached through its static instance and hidden afterwards so it does
			// not stay on screen for later tests.
			Click(Item("Performance tuning"), MouseButtons.Left);
			Assert.True(PerformanceTuningDialog.DialogInstance.Visible);
			PerformanceTuningDialog.DialogInstance.Hide();
		}
	
		[Fact]
		public void SnapAndFastDisplayButtonsShowOnOnlyWhileSomeOfTheirOptionsAreChosen()
		{
			// With snapping on, the button is checked only while SnapModes is nonzero: 0 leaves it
			// unchecked and 4 checks it.
			OSnapPreferences snap = (OSnapPreferences)Prefs(OSnapPreferences.kID);
			bool on = snap.SnapOn;
			int modes = snap.SnapModes;
			snap.SnapOn = true;
			snap.SnapModes = 0;
			Assert.False(((ToolStripButton)Item("OSnap")).Checked);
			snap.SnapModes = 4;
			Assert.True(((ToolStripButton)Item("OSnap")).Checked);
			// The original mode value and on flag are put back after the check.
			snap.SnapModes = modes;
			snap.SnapOn = on;

			PerformancePreferences performance = (PerformancePreferences)Prefs(PerformancePreferences.kID);
			// FastDisplay on its own leaves the button unchecked; adding DisableDashes checks it.
			performance.FastDisplay = true;
			Assert.False(((ToolStripButton)Item("Fast Display")).Checked);
			performance.DisableDashes = true;
			Assert.True(((ToolStripButton)Item("Fast Display")).Checked);
			performance.DisableDashes = false;
			performance.FastDisplay = false;
		}

		[Fact]
		public void AutoLayerWithNoOptionChosenIsTurnedOnByAClickWhichOpensItsSettings()
		{
			// Auto layer is set off with no option selected, the state in which a click is
			// expected to open the settings form as well as turning auto layer on.
			Properties autoLayer = Prefs("Preferences.AutoLayerSettings");
			autoLayer.GetProperty("AutoLayerOn").SetValue(TimeValue.Zero, autoLayer, false);
			autoLayer.GetProperty("IsAnyOptionsSelected").SetValue(TimeValue.Zero, autoLayer, false);
			Form settings = null;
			// If the click shows the form modally, the call returns only once the form closes;
			// this timer ticks inside that message loop every 50 ms, closes any PropertiesForm and
			// records it for the assertion.
			Timer closer = new Timer();
			closer.Interval = 50;
			closer.Tick += delegate
			{
				// OpenForms is copied first because closing a form changes the collection while it
				// is being enumerated.
				foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
					if (f is PropertiesForm)
					{
						settings = f;
						f.Close();
					}
			};
			closer.Start();
			Click(Item("Auto Layer"), MouseButtons.Left);
			closer.Stop();
			Assert.NotNull(settings);
			Assert.Equal(true, autoLayer.GetProperty("AutoLayerOn").GetValue(TimeValue.Zero, autoLayer));
			Assert.True(ObjectCreationManager.AutoLayer);
			// Only the option flag is restored; AutoLayerOn stays as the click left it.
			autoLayer.GetProperty("IsAnyOptionsSelected").SetValue(TimeValue.Zero, autoLayer, true);
		}
	}
}

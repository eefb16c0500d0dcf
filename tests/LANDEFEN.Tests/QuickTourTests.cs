/*
 * Tests the start tour panel, the blocks sample and the telemetry session manager inside the
 * shared program. Click follows a tour link by calling the panel's private navigation handler with
 * a URL under the StartExperience folder. Meanwhile, a timer closes any message box the handler
 * raises. The telemetry tests first give the test domain an entry assembly by emitting and running
 * an empty executable, then start and stop sessions and read the recorded waypoints. Tests put
 * back the scene, stored defaults and environment they change.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonListView;
using LANDEFEN.UI.UILib;
using MC3DotNetWrapper;
using Xunit;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class QuickTourTests
	{
		readonly ProgramFixture mProgram;

		public QuickTourTests(ProgramFixture program)
		{
			mProgram = program;
		}

		/// <summary>Follows a link of the tour page, as the browser reports it; message boxes it shows are closed.</summary>
		static void Click(string eventName)
		{
			// The handler can show a modal message box that blocks this call. The 50 ms timer
			// keeps ticking inside that box's message loop and closes it.
			Timer closer = new Timer();
			closer.Interval = 50;
			closer.Tick += delegate
			{
				// OpenForms is copied first, because closing a form changes the collection while
				// it is being walked.
				foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
					if (f is V12MessageBox)
						f.Close();
			};
			closer.Start();
			// The trailing slash makes the folder the base, so new Uri(page, "EVENT_NEXT_STEP")
			// resolves to a file inside it instead of replacing the folder's name.
			Uri page = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartExperience/"));
			// The sender is passed as null; the event name reaches the handler as the last segment
			// of the URL.
			typeof(V12QuickTourPanel).GetMethod("WebBrowserNavigating", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(QuickTour.Panel, new object[] { null, new WebBrowserNavigatingEventArgs(new Uri(page, eventName), null) });
			closer.Stop();
			Application.DoEvents();
		}

		static int Objects()
		{
			// Counts the direct children of the active layer.
			return Core.Scene.Document.ActiveLayer.Nodes.Count;
		}

		[Fact]
		public void TheTourShownAtStartOpensItsSampleWalksItsStepsClosesAndComesBackFromTheHelpMenu()
		{
			string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".irf");
			Core.Scene.Document.SaveSceneFile(saved);
			Assert.True(QuickTour.Panel.ShowControl);
			Click("EVENT_SAMPLE1");
			Assert.EndsWith("Step1.html", QuickTour.Panel.Url);
			Assert.EndsWith("Sample1.irf", QuickTour.Panel.Doc);
			Assert.Equal(2, Objects());
			Click("EVENT_NEXT_STEP");
			Assert.EndsWith("Step2.html", QuickTour.Panel.Url);

			Click("EVENT_CLOSE");
			Assert.False(QuickTour.Panel.ShowControl);
			Assert.False(Core.ActionManager[QuickTour.ActionID].Checked);
			// Closing the tour stores false under the panel's type in the Application defaults;
			// the test removes that entry before it ends.
			Assert.Equal(false, Core.DefaultsManager.GetDefault("Application", typeof(V12QuickTourPanel)));

			// Invoking the tour action shows the panel again and checks its menu entry.
			Core.ActionManager[QuickTour.ActionID].Invoke();
			Assert.True(QuickTour.Panel.ShowControl);
			Assert.True(Core.ActionManager[QuickTour.ActionID].Checked);
			Core.DefaultsManager.RemoveDefault("Application", typeof(V12QuickTourPanel));
			FileIO.LoadFile(saved);
		}

		[Fact]
		public void TheBlocksSampleOpensTheBlocksPaletteWithoutItsNavigationListWhosePagePlacesTheChosenBlockAndTakesAViewMode()
		{
			using (new KeptDocument())
			{
				Click("EVENT_SAMPLE2");
				Application.DoEvents();
				BlocksPalette palette = (BlocksPalette)App.GetPalette(BlocksPalette.ActionID);
				Assert.False(UserInput.Find<ListBox>(palette).Visible);
				CommonListView list = UserInput.Find<CommonListView>(palette);
				Assert.Equal(new[] { "Door", "Window", "Table" }, list.Items.Select(i => i.ItemName));
				// Selects Table, the third item. Place then adds a block reference, which becomes
				// the active layer's last node.
				list.Items[2].Selected = true;
				UserInput.Find<CommonToolBarButton>(palette, b => b.Text == "Place").PerformClick();
				Assert.Equal("Table", ((BlockRef)Core.Scene.Document.ActiveLayer.Nodes.Last()).BlockDefinition.Name);

				// Icon only mode is view mode index 1 and is written to the defaults at once. Both
				// view-mode keys are removed afterwards so later tests start without them.
				list.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Icon only mode").PerformClick();
				Assert.Equal(1, list.ViewModes.SelectedIndex);
				Assert.Equal(1, Core.DefaultsManager.GetDefault("ContentManagementPalettes", typeof(BlocksContentUI), "ViewModeDescIndex"));
				Core.DefaultsManager.RemoveDefault("ContentManagementPalettes", typeof(BlocksContentUI), "ViewModeDescIndex");
				Core.DefaultsManager.RemoveDefault("ContentManagementPalettes", typeof(BlocksContentUI), "IconSizeIndex");
				// These two action calls run last to set the navigation list and the palette back
				// before the next test.
				Core.ActionManager[BlocksPalette.NavigationListActionID].Invoke(null, true);
				Core.ActionManager[BlocksPalette.ActionID].Invoke();
			}
		}

		/// <summary>
		/// The program's telemetry finds its files beside the program's executable; the test
		/// runner's domain has none, so a stand-in executable is run in it first.
		/// </summary>
		static void GiveTheDomainAnEntryAssembly()
		{
			// Returns at once when the domain already has an entry assembly, so the emit and run
			// happen only when they are needed.
			if (Assembly.GetEntryAssembly() != null)
				return;
			string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
			// Save access lets the dynamic assembly be written to the fresh temp folder made
			// above.
			System.Reflection.Emit.AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Entry"), System.Reflection.Emit.AssemblyBuilderAccess.Save, dir);
			System.Reflection.Emit.TypeBuilder tb = ab.DefineDynamicModule("Entry", "Entry.exe").DefineType("Entry");
			System.Reflection.Emit.MethodBuilder main = tb.DefineMethod("Main", MethodAttributes.Static | MethodAttributes.Public, typeof(void), Type.EmptyTypes);
			// Main only returns, so running the file has no effect beyond making it the executed
			// assembly.
			main.GetILGenerator().Emit(System.Reflection.Emit.OpCodes.Ret);
			tb.CreateType();
			// The entry point is set before Save so the file is written as a runnable executable.
			ab.SetEntryPoint(main);
			ab.Save("Entry.exe");
			AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(dir, "Entry.exe"));
		}

		[Fact]
		public void ATelemetrySessionStartsAsTheProgramStartsRecordsMenuCommandsAndStops()
		{
			GiveTheDomainAnEntryAssembly();
			CIPManager cip = (CIPManager)Core.CIPManager;
			// Starting a session takes the main window's handle; the first recorded waypoint is
			// the startup one.
			cip.InitCIP(App.TopLevelForm.Handle);
			Assert.True(cip.CIPActive);
			Assert.Equal("COMMON.STARTUP", mgMLFacade.Waypoints[0].Name);
			// Every Object Snap item under any top menu is clicked twice. This records commands
			// but leaves the setting as it was.
			foreach (MenuItem top in App.TopLevelForm.Menu.MenuItems)
				foreach (MenuItem item in top.MenuItems)
					if (item.Text.StartsWith("Object Snap"))
					{
						item.PerformClick();
						item.PerformClick();
					}
			// The last waypoint is a command waypoint; the first attribute of its first state
			// holds the action id.
			mgMLWaypoint last = mgMLFacade.Waypoints[mgMLFacade.Waypoints.Count - 1];
			Assert.Equal("WCommand", last.Name);
			Assert.Equal("Action.DrawingGuides.OSnap", last.States[0].Attributes[0].Value);

			cip.UninitCIP();
			Assert.False(cip.CIPActive);
			Assert.Equal("COMMON.SHUTDOWN", mgMLFacade.Waypoints[mgMLFacade.Waypoints.Count - 1].Name);
		}
	
		[Fact]
		public void ATourStepPastTheSampleGoesBackToItsStartPageAndKeepsTheStepAndAFileOpenedElsewhereResetsTheTour()
		{
			string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".irf");
			Core.Scene.Document.SaveSceneFile(saved);
			Click("EVENT_SAMPLE1");
			// Step 5 sends the panel back to the welcome page, yet the tour keeps its place: the
			// next step still goes to Step2.
			Click("EVENT_STEP5");
			Assert.EndsWith("Welcome.html", QuickTour.Panel.Url);
			Click("EVENT_NEXT_STEP");
			Assert.EndsWith("Step2.html", QuickTour.Panel.Url);

			// Loading a file from outside the tour resets it, so the next step shows the welcome
			// page.
			FileIO.LoadFile(saved);
			Click("EVENT_NEXT_STEP");
			Assert.EndsWith("Welcome.html", QuickTour.Panel.Url);
		}

		[Fact]
		public void TheHelpMenuAsksWhetherTheUserTakesPartAndTheStartFollowsTheStoredAnswer()
		{
			GiveTheDomainAnEntryAssembly();
			CIPManager cip = (CIPManager)Core.CIPManager;
			MenuItem item = ModalSteps.Menu(mProgram.Form.Menu, "Help", "Customer Involvement Program...");
			// ModalSteps.Run clicks the item and answers the question box with No. The following
			// start then stays off, following the stored answer.
			ModalSteps.Run(() => item.PerformClick(), ModalSteps.Answer("No"));
			cip.InitCIP(App.TopLevelForm.Handle);
			Assert.False(cip.CIPActive);
			ModalSteps.Run(() => item.PerformClick(), ModalSteps.Answer("Yes"));
			cip.InitCIP(App.TopLevelForm.Handle);
			Assert.True(cip.CIPActive);
			cip.UninitCIP();
		}

		[Fact]
		public void TelemetryStaysOffWhenTheDebugFlagOrTheEnvironmentSaysSoAndOnlyThen()
		{
			GiveTheDomainAnEntryAssembly();
			CIPManager cip = (CIPManager)Core.CIPManager;
			// Each of these values of the environment variable keeps telemetry off.
			foreach (string value in new[] { "1", "yes", "Y" })
			{
				Environment.SetEnvironmentVariable("CALTETRO_DISABLE_CIP", value);
				cip.InitCIP(App.TopLevelForm.Handle);
				Assert.False(cip.CIPActive);
			}
			// With the variable set to no, only the debug flag keeps telemetry off; clearing the
			// flag lets it start.
			Environment.SetEnvironmentVariable("CALTETRO_DISABLE_CIP", "no");
			Core.CorePreferencesManager.DebugFlag["DisableCIP"] = true;
			cip.InitCIP(App.TopLevelForm.Handle);
			Assert.False(cip.CIPActive);
			Core.CorePreferencesManager.DebugFlag["DisableCIP"] = false;
			cip.InitCIP(App.TopLevelForm.Handle);
			Assert.True(cip.CIPActive);
			cip.UninitCIP();
			// Clears the variable so later tests see it unset.
			Environment.SetEnvironmentVariable("CALTETRO_DISABLE_CIP", null);
		}
	}
}

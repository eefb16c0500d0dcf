/*
 * UI tests that drive the running program's main form, dialogs, menus and shortcut dispatch. They
 * run against one shared program instance. Helpers find menu items by their visible text. Modal
 * dialogs and message boxes are answered by a timer that is armed before the click that opens
 * them, because that click blocks until the dialog closes. Most tests put back what they change
 * (desktop, files, defaults, toggle state) so that later tests in the same program see the usual
 * starting layout.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Desktops and the Customize UI editor, views in the secondary view and in floating windows,
	/// actions run from menus, buttons and toggles, keyboard shortcuts and keyboard files.
	/// </summary>
	[Collection("Program")]
	public class DesktopTests
	{
		/// <summary>
		/// The one program instance that xUnit shares across every test class in the "Program"
		/// collection; tests in that collection run one at a time, so each test leaves the form as
		/// it found it.
		/// </summary>
		readonly ProgramFixture mProgram;

		public DesktopTests(ProgramFixture program)
		{
			mProgram = program;
		}

		#region Helpers

		/// <summary>The main menu's item reached through the given texts.</summary>
		MenuItem Menu(params string[] texts)
		{
			// The walk starts at the main menu and descends one level per text; First throws if a
			// level has no matching item.
			Menu menu = mProgram.Form.Menu;
			foreach (string text in texts)
				menu = menu.MenuItems.Cast<MenuItem>().First(i => i.Text.Split('\t')[0].Replace("&", "").Trim() == text);
			return (MenuItem)menu;
		}

		SplittableView Desktop
		{
			// Single throws unless the form holds exactly one SplittableView, so this is read
			// fresh after every desktop switch.
			get { return mProgram.Form.Controls.OfType<SplittableView>().Single(); }
		}

		static PushButton Button(Control root, string text)
		{
			// UserInput.Find searches the control tree under root for the first button whose text
			// matches.
			return UserInput.Find<PushButton>(root, b => b.Text == text);
		}

		/// <summary>A press and release at a point of the editor's overlay, in desktop coordinates.</summary>
		static void Press(int x, int y)
		{
			// The overlay is found by its type name among the top-level controls of the open
			// forms; Single throws if none or more than one form holds one.
			Control overlay = Application.OpenForms.Cast<Form>()
				.Select(f => f.Controls.Cast<Control>().FirstOrDefault(c => c.GetType().Name == "LayoutPanel"))
				.Single(c => c != null);
			// The pointer is put there too, so that the moves the window system reports agree.
			Cursor.Position = overlay.PointToScreen(new System.Drawing.Point(x, y));
			// Events are pumped so that the reported pointer move is handled before the synthetic
			// move and click.
			Application.DoEvents();
			UserInput.Mouse(overlay, "Move", MouseButtons.Left, x, y);
			Application.DoEvents();
			// Down and up go to the same point, so the editor sees a click rather than a drag.
			UserInput.Mouse(overlay, "Down", MouseButtons.Left, x, y);
			UserInput.Mouse(overlay, "Up", MouseButtons.Left, x, y);
		}

		/// <summary>Once the next dialog of this kind opens, a timer hands it to answer.</summary>
		static void WhenOpen<T>(Func<Form, T> dialog, Action<T> answer) where T : class
		{
			// Polls every 50 ms; after 100 fruitless ticks, about five seconds, the timer stops
			// looking.
			Timer timer = new Timer { Interval = 50 };
			int ticks = 0;
			timer.Tick += delegate
			{
				T found = Application.OpenForms.Cast<Form>().Select(dialog).FirstOrDefault(d => d != null);
				// The timer is disposed before answer runs, so a handler that opens another dialog
				// of the same kind is not answered twice.
				if (found != null || ++ticks > 100)
					timer.Dispose();
				if (found != null)
					answer(found);
			};
			timer.Start();
		}

		/// <summary>Clicks the button of the next message box.</summary>
		static void Answer(string button)
		{
			// The timer answers a modal box from inside its own message loop; the button is
			// matched by its exact caption.
			WhenOpen(f => f as V12MessageBox, box => UserInput.Find<Button>(box, b => b.Text == button).PerformClick());
		}

		/// <summary>Types the path into the next file dialog (Mono's own) and clicks its Save or Open.</summary>
		static void AnswerFile(string path)
		{
			// The hidden form of a common dialog keeps its FileDialog in a private owner field;
			// this field is the way back from an open form to the dialog object.
			FieldInfo owner = typeof(CommonDialog).GetNestedType("DialogForm", BindingFlags.NonPublic)
				.GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance);
			// Forms that are not the hidden dialog form map to null, so WhenOpen waits until a
			// file dialog actually appears.
			WhenOpen(f => owner.DeclaringType.IsInstanceOfType(f) ? owner.GetValue(f) as FileDialog : null, dialog =>
			{
				// The private name box and Save/Open button are reached by reflection, and the
				// click then closes the dialog with that path.
				BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
				((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = path;
				((Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(dialog)).PerformClick();
			});
		}

		static string TempFile(string name)
		{
			// Each call makes its own folder named with a fresh GUID, so file names never collide
			// between tests; callers delete the whole folder afterwards.
			string folder = Path.Combine(Path.GetTempPath(), "DesktopTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}

		#endregion

		[Fact]
		public void CustomizeUiSplitsSavesResetsAndDesktopsSwitch()
		{
			// Switching to the Secondary desktop checks its menu item and unchecks Viewport, so
			// exactly one desktop is checked.
			Menu("View", "Desktops", "Secondary").PerformClick();
			Assert.NotNull(UserInput.Find<SecondaryView>(Desktop));
			Assert.True(Menu("View", "Desktops", "Secondary").Checked);
			Assert.False(Menu("View", "Desktops", "Viewport").Checked);

			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			// Split puts the editor's overlay over the desktop; the desktop's single frame is the
			// pane to be split.
			Button(editor, "Split").PerformClick();
			ViewFrame frame = Desktop.Controls.OfType<ViewFrame>().Single();
			// Armed before the press, because the press opens a modal box and blocks until the box
			// is answered.
			Answer("Yes");
			// The press falls inside the frame, three quarters across and a quarter down; for a
			// 400 by 300 frame at 0,0 that is 300,75.
			Press(frame.Left + frame.Width * 3 / 4, frame.Top + frame.Height / 4);
			Assert.NotNull(UserInput.Find<Control>(Desktop, c => c.GetType().Name == "EmptyControl"));

			// The saved file is expected to name the EmptyControl that the split added.
			string file = TempFile("Split.cui");
			AnswerFile(file);
			Button(editor, "Save UI").PerformClick();
			Assert.Contains("Action.CustomControls.EmptyControl", File.ReadAllText(file));

			// Reset brings back the layout without the EmptyControl; closing the editor clears
			// CUIForm.Form.
			Button(editor, "Reset").PerformClick();
			Assert.Null(UserInput.Find<Control>(Desktop, c => c.GetType().Name == "EmptyControl"));
			editor.Close();
			Assert.Null(CUIForm.Form);
			Menu("View", "Desktops", "Viewport").PerformClick();
			Assert.Null(UserInput.Find<SecondaryView>(Desktop));
			// Deleting recursively removes the temporary folder that TempFile made, together with
			// the saved file.
			Directory.Delete(Path.GetDirectoryName(file), true);
		}

		[Fact]
		public void TheEditorStaysAboveTheOverlayOfItsMode()
		{
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			Button(editor, "Split").PerformClick();
			// The overlay form is the one whose controls include a LayoutPanel;
			// ColorDialogTests.Above compares the editor's place in the window order with that
			// form.
			Form overlay = Application.OpenForms.Cast<Form>().Single(f => f.Controls.Cast<Control>().Any(c => c.GetType().Name == "LayoutPanel"));
			Assert.True(ColorDialogTests.Above(editor, overlay));
			// A second Split click leaves split mode before the editor closes.
			Button(editor, "Split").PerformClick();
			editor.Close();
		}

		[Fact]
		public void TheDesktopThatResetLeavesBehindIsFinalizedWithoutDisposingItsControls()
		{
			// Reset builds a new desktop, so the old one is kept to check what happens to it.
			SplittableView old = Desktop;
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			Button(editor, "Reset").PerformClick();
			editor.Close();
			Assert.NotSame(old, Desktop);
			Control child = old.Controls[0];
			// Dispose(false) is the path a finalizer takes; it is invoked directly on the old
			// desktop, and its first child must survive it.
			typeof(AutoLayoutPanel).GetMethod("Dispose", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null)
				.Invoke(old, new object[] { false });
			Assert.False(child.IsDisposed);
		}

		[Fact]
		public void SplitCancelRubberAndDeleteKeepTheLayoutsRules()
		{
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			Button(editor, "Split").PerformClick();
			ViewFrame frame = Desktop.Controls.OfType<ViewFrame>().Single();
			// Cancel is armed before the press so that the modal question asked by the split is
			// declined.
			Answer("Cancel");
			Press(frame.Left + frame.Width / 2, frame.Top + frame.Height / 2);
			// After the cancelled split the desktop still holds three controls.
			Assert.Equal(3, Desktop.Controls.Count);

			// The rubber pane takes the space left over; deleting it hands that to the largest pane.
			V12StatusBar status = Desktop.Controls.OfType<V12StatusBar>().Single();
			Button(editor, "Set Rubber").PerformClick();
			// The press lands 10 pixels below the top of the status bar, inside it, and marks that
			// pane as the rubber one.
			Press(status.Left + status.Width / 2, status.Top + 10);
			Assert.Same(status, Desktop.Controls[Desktop.RubberIndex]);
			Button(editor, "Delete").PerformClick();
			Press(status.Left + status.Width / 2, status.Top + status.Height / 2);
			Assert.DoesNotContain(status, Desktop.Controls.Cast<Control>());
			// With the status bar gone, the frame becomes the rubber pane.
			Assert.Same(frame, Desktop.Controls[Desktop.RubberIndex]);

			Button(editor, "Reset").PerformClick();
			// Reset brings the status bar back.
			Assert.NotNull(UserInput.Find<V12StatusBar>(Desktop));
			editor.Close();
		}

		[Fact]
		public void PopulateDropsTheDropSourcesControlOntoAPane()
		{
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			Button(editor, "Populate").PerformClick();
			Form source = Application.OpenForms.Cast<Form>().Single(f => f.Name == "CustomControlsSource");
			// The drop carries a ControlContainer built from the class description stored in the
			// source form's Secondary View button Tag.
			ControlContainer dropped = new ControlContainer((ACustomControlClassDesc)Button(source, "Secondary View").Tag);
			ViewFrame frame = Desktop.Controls.OfType<ViewFrame>().Single();
			Control overlay = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.Cast<Control>()).Single(c => c.GetType().Name == "LayoutPanel");
			// The drop point is 50 pixels into the frame, turned from desktop coordinates into
			// screen coordinates as DragEventArgs expects.
			System.Drawing.Point at = Desktop.PointToScreen(new System.Drawing.Point(frame.Left + 50, frame.Top + 50));
			// The overlay's protected drag handlers are called directly, drag-over before drop, in
			// place of a real drag.
			foreach (string handler in new[] { "OnDragOver", "OnDragDrop" })
				typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(overlay,
					new object[] { new DragEventArgs(new DataObject(dropped), 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy) });

			SecondaryView view = Desktop.Controls.OfType<SecondaryView>().Single();
			// The dropped Secondary View replaces the frame and becomes the program's registered
			// secondary view; Reset removes it again.
			Assert.DoesNotContain(frame, Desktop.Controls.Cast<Control>());
			Assert.Same(view, App.SecondaryView);
			Button(editor, "Reset").PerformClick();
			Assert.Null(App.SecondaryView);
			editor.Close();
			// Closing the editor also hides the drop source form.
			Assert.False(source.Visible);
		}

		[Fact]
		public void ActionGroupsButtonOpensTheGroupsEditorWhichChangesAMenuAndSavesTheGroups()
		{
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			// The toolbar button of the editor is found by its action name and opens the groups
			// editor in a floating form.
			ToolbarButton(editor, "Action.CustomControls.ActionGroupsUI.Floater").PerformClick();
			CustomControlForm floater = Application.OpenForms.OfType<CustomControlForm>().Single();
			ListBox groups = UserInput.Find<ListBox>(floater, "mGroupsList");
			ListBox actions = UserInput.Find<ListBox>(floater, "mActionsList");
			groups.SelectedIndex = groups.FindStringExact("Help");
			actions.SelectedIndex = actions.FindStringExact("Clean Screen");
			UserInput.Find<Button>(floater, "mAddButton").PerformClick();
			// Adding to the Help group puts Clean Screen at index 1 of the Help menu, in the
			// second place.
			Assert.Equal("Clean Screen", Menu("Help").MenuItems[1].Text.Split('\t')[0].Replace("&", "").Trim());

			string file = ActionGroupManager.StandardActionGroupFile;
			// The standard group file is read first and written back in finally, so saving here
			// leaves no trace on disk.
			string kept = File.ReadAllText(file);
			try
			{
				UserInput.Find<Button>(floater, "mSaveButton").PerformClick();
				Assert.Contains("<String>Action.Palettes.CleanScreen</String>", File.ReadAllText(file));
			}
			finally
			{
				File.WriteAllText(file, kept);
			}
			// Deleting the entry takes it out of the Help menu again; the floater has to close
			// before the editor.
			UserInput.Find<Button>(floater, "mDeleteButton").PerformClick();
			Assert.DoesNotContain("Clean Screen", Menu("Help").MenuItems.Cast<MenuItem>().Select(i => i.Text.Split('\t')[0].Replace("&", "").Trim()));
			floater.Close();
			editor.Close();
		}

		[Fact]
		public void SetStartUpAndNewDesktopNameTheirFiles()
		{
			string standard = DesktopManager.StandardFile;
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			try
			{
				// Backslashes are turned into slashes so GetDirectoryName splits the path on this
				// platform; the dialog gets Secondary.cui in the desktops folder.
				AnswerFile(Path.Combine(Path.GetDirectoryName(standard.Replace('\\', '/')), "Secondary.cui"));
				Button(editor, "Set Start-up").PerformClick();
				// Only the file name is stored as the start-up default, and the editor's label
				// shows it.
				Assert.Equal("Secondary.cui", Core.DefaultsManager.GetDefault("Desktop", typeof(DesktopManager), "Startup"));
				Assert.NotNull(UserInput.Find<V12Label>(editor, l => l.Text == "Start-up: Secondary.cui"));

				string file = TempFile("Fresh.cui");
				AnswerFile(file);
				Button(editor, "New Desktop").PerformClick();
				// The new desktop becomes the current desktop and gets a checked menu item named
				// after the file without its extension.
				Assert.Equal(file, DesktopManager.CurDesktop);
				Assert.Equal("Fresh", Menu("View", "Desktops", "Fresh").Text);
				Assert.True(Menu("View", "Desktops", "Fresh").Checked);
				Assert.NotNull(UserInput.Find<Control>(Desktop, c => c.GetType().Name == "EmptyControl"));
				Menu("View", "Desktops", "Viewport").PerformClick();
				// The desktop's action is removed from the action manager and from the Desktops
				// group, and the menu is rebuilt without it.
				Core.ActionManager.Remove("Action.Desktops.Fresh");
				ActionGroupManager.GroupFromCategoryID("Category.Actions.UserInterface.Desktops").Remove("Action.Desktops.Fresh");
				App.UpdateMainMenu();
			}
			finally
			{
				editor.Close();
				// StandardFile and the start-up default are put back to the state read at the
				// start, even when an assertion fails.
				DesktopManager.StandardFile = standard;
				Core.DefaultsManager.RemoveDefault("Desktop", typeof(DesktopManager), "Startup");
			}
		}

		/// <summary>
		/// Run by a program of its own (see the next test): starts the program, with the desktop
		/// named in the environment set as the start-up desktop, and tells whether it shows the Tools
		/// and which desktop View > Desktops checks.
		/// </summary>
		public static void StartOnTheChosenDesktop()
		{
			// The start-up default is set before the program starts, so the start reads it.
			Core.DefaultsManager.SetDefault("Desktop", typeof(DesktopManager), "Startup", Environment.GetEnvironmentVariable("LANDEFEN_STARTUP"));
			LANDEFEN.Host.MainForm form = LANDEFEN.Host.Program.Start();
			SplittableView desktop = form.Controls.OfType<SplittableView>().Single();
			// Each answer goes to standard output for the parent test to read.
			Console.WriteLine(UserInput.Find<LANDEFEN.Host.ToolsPalette>(desktop) != null ? "Tools shown" : "no Tools");
			// The labels of all checked Desktops items are joined with commas, so a single checked
			// item prints just its name.
			Console.WriteLine("Checked: " + string.Join(",", ModalSteps.Menu(form.Menu, "View", "Desktops").MenuItems.Cast<MenuItem>().Where(i => i.Checked).Select(i => i.Text)));
			// Output is flushed before Kill, which ends the process at once.
			Console.Out.Flush();
			Process.GetCurrentProcess().Kill();
		}

		[Fact]
		public void TheProgramStartsOnAStartUpDesktopThatHoldsTheToolsAndIsCheckedInTheDesktopsMenu()
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			// The start-up desktop is a copy of Viewport.cui with the status bar swapped for the
			// Tools.
			string desktop = Path.Combine(bin, "User Interface", "Desktops", "StartUpTools.cui");
			File.WriteAllText(desktop, File.ReadAllText(Path.Combine(Path.GetDirectoryName(desktop), "Viewport.cui"))
				.Replace("Action.CustomControls.StatusBar", "Action.CustomControls.Tools"));
			// The program starts once in a process, so the start runs in a program of its own.
			AssemblyBuilder ab = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("StartUpTools"), AssemblyBuilderAccess.Save, bin);
			// A small program is emitted whose Main only calls StartOnTheChosenDesktop; it is
			// saved next to the test assembly so that assembly can be loaded from the same folder.
			TypeBuilder tb = ab.DefineDynamicModule("StartUpTools", "StartUpTools.exe").DefineType("Entry");
			MethodBuilder main = tb.DefineMethod("Main", MethodAttributes.Static | MethodAttributes.Public, typeof(void), Type.EmptyTypes);
			main.GetILGenerator().Emit(OpCodes.Call, typeof(DesktopTests).GetMethod("StartOnTheChosenDesktop"));
			main.GetILGenerator().Emit(OpCodes.Ret);
			tb.CreateType();
			ab.SetEntryPoint(main);
			ab.Save("StartUpTools.exe");
			// The program runs under mono with its output redirected for reading.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "StartUpTools.exe") + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			// The child gets a fresh, empty configuration folder, and the start-up desktop arrives
			// by its file name through the environment.
			start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.GetDirectoryName(TempFile("Defaults"));
			start.EnvironmentVariables["LANDEFEN_STARTUP"] = Path.GetFileName(desktop);
			// The group file is kept so that finally can restore it after the child adds its
			// desktop action.
			string groups = File.ReadAllText(ActionGroupManager.StandardActionGroupFile);
			try
			{
				using (Process program = Process.Start(start))
				{
					string output = program.StandardOutput.ReadToEnd();
					Assert.Contains("Tools shown", output);
					// The newline after the name shows that StartUpTools is the only checked item;
					// two checked items would print as "A,B".
					Assert.Contains("Checked: StartUpTools" + Environment.NewLine, output);
				}
				// The child's start added an action for the new desktop to the standard group
				// file.
				Assert.Contains("<String>Action.Desktops.StartUpTools</String>", File.ReadAllText(ActionGroupManager.StandardActionGroupFile));
			}
			finally
			{
				// The group file, the desktop copy and the emitted program are removed or restored
				// whether the test passed or not.
				File.WriteAllText(ActionGroupManager.StandardActionGroupFile, groups);
				File.Delete(desktop);
				File.Delete(Path.Combine(bin, "StartUpTools.exe"));
			}
		}

		[Fact]
		public void AdjustWorksOnADesktopThatHoldsTheQuickTour()
		{
			// The tour action runs only when the tour panel is missing or sits on another parent,
			// so the desktop holds the tour either way.
			if (LANDEFEN.Host.QuickTour.Panel == null || LANDEFEN.Host.QuickTour.Panel.Parent != Desktop)
				Core.ActionManager[LANDEFEN.Host.QuickTour.ActionID].Invoke();
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			Button(editor, "Adjust").PerformClick();
			// Adjust puts up the LayoutPanel overlay even though the tour panel is on the desktop.
			Assert.Contains(Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.Cast<Control>()), c => c.GetType().Name == "LayoutPanel");
			Button(editor, "Reset").PerformClick();
			editor.Close();
		}

		[Fact]
		public void ADesktopSavedWithTheQuickTourIsBuiltAgainWithTheTour()
		{
			if (LANDEFEN.Host.QuickTour.Panel == null || LANDEFEN.Host.QuickTour.Panel.Parent != Desktop)
				Core.ActionManager[LANDEFEN.Host.QuickTour.ActionID].Invoke();
			string file = TempFile("Tour.cui");
			Menu("View", "Customize UI").PerformClick();
			CUIForm editor = CUIForm.Form;
			// The file dialog is answered before Save UI, which writes the desktop with the tour
			// to the file.
			AnswerFile(file);
			Button(editor, "Save UI").PerformClick();
			editor.Close();
			// Making the file the current desktop builds the layout again from it.
			DesktopManager.CurDesktop = file;
			try
			{
				// No label on the rebuilt desktop carries the tour's action ID in its text.
				Assert.Null(UserInput.Find<V12Label>(Desktop, l => l.Text.Contains(LANDEFEN.Host.QuickTour.ActionID)));
				Core.ActionManager[LANDEFEN.Host.QuickTour.ActionID].Invoke();
				Assert.Same(Desktop, LANDEFEN.Host.QuickTour.Panel.Parent);
				// Running the tour action again reuses the panel on this desktop: it has exactly
				// one tour panel, and that panel shows its control.
				Assert.Single(Desktop.Controls.OfType<V12QuickTourPanel>());
				Assert.True(LANDEFEN.Host.QuickTour.Panel.ShowControl);
			}
			finally
			{
				// Cleanup goes back to Viewport and resets the layout through the editor before
				// the temporary folder is deleted.
				Menu("View", "Desktops", "Viewport").PerformClick();
				Menu("View", "Customize UI").PerformClick();
				Button(CUIForm.Form, "Reset").PerformClick();
				CUIForm.Form.Close();
				Directory.Delete(Path.GetDirectoryName(file), true);
			}
		}

		[Fact]
		public void CtrlAInANumberBoxIsTheBoxsKeyNotTheDrawingsShortcut()
		{
			using (Form form = new Form())
			{
				CommonNumericUpDown number = new CommonNumericUpDown();
				form.Controls.Add(number);
				form.Show();
				// The X11 keyboard's private key-state table is reached through the static
				// Keyboard field of the X11 back end.
				byte[] keys = (byte[])typeof(Control).Assembly.GetType("System.Windows.Forms.X11Keyboard").GetField("key_state_table", BindingFlags.NonPublic | BindingFlags.Instance)
					.GetValue(typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
				// The Control entry is set so that the keyboard reports Control as held while A
				// goes down.
				keys[(int)Keys.ControlKey] = 0x80;
				try
				{
					Message down = Message.Create(UserInput.Find<TextBox>(number).Handle, Win32.WM_KEYDOWN, (IntPtr)Keys.A, IntPtr.Zero);
					// False means the filter leaves Ctrl+A to the number box's text field instead
					// of handling it as a shortcut.
					Assert.False(new MessageFilter().PreFilterMessage(ref down));
				}
				finally
				{
					// Control is released in finally, so later tests do not see it held.
					keys[(int)Keys.ControlKey] = 0;
				}
			}
		}

		[Fact]
		public void AKeyForAWindowAlreadyGoneIsNoError()
		{
			Form gone = new Form();
			gone.Show();
			// The handle is read before Close, so the message targets a window that no longer
			// exists; the filter must pass it on without throwing.
			IntPtr handle = gone.Handle;
			gone.Close();
			Message down = Message.Create(handle, Win32.WM_KEYDOWN, (IntPtr)Keys.Q, IntPtr.Zero);
			Assert.False(new MessageFilter().PreFilterMessage(ref down));
		}

		[Fact]
		public void EscapeClosesTheMenuClickedOpenAfterADialogClosed()
		{
			// Document Setup is opened and cancelled first, so the menu click comes just after a
			// dialog has closed.
			ModalSteps.Run(() => Menu("File", "Document Setup...").PerformClick(),
				ModalSteps.On<LANDEFEN.UI.UILib.PageSetupDialog>(d => d.DialogResult = DialogResult.Cancel));
			// A click on File in the menu bar, then Escape to the window with the focus, as the X server sends them.
			SelectionTests.Post(mProgram.Form, 0x00A1, 10, -SystemInformation.MenuHeight / 2, 1);
			Application.DoEvents();
			// The main menu's private tracker and its active flag show whether a menu is open.
			object tracker = typeof(Menu).GetField("tracker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mProgram.Form.Menu);
			FieldInfo active = tracker.GetType().GetField("active", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True((bool)active.GetValue(tracker));
			Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
			// XplatUI's internal four-argument PostMessage takes an internal message enum, so the
			// message number is turned into that enum type by reflection.
			MethodInfo post = xplat.GetMethods(BindingFlags.NonPublic | BindingFlags.Static).First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4);
			object focus = xplat.GetMethod("GetFocus", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			// Escape is posted to whichever window has the focus, as a real key would be.
			post.Invoke(null, new object[] { focus, Enum.ToObject(post.GetParameters()[1].ParameterType, Win32.WM_KEYDOWN), (IntPtr)Keys.Escape, IntPtr.Zero });
			Application.DoEvents();
			Assert.False((bool)active.GetValue(tracker));
		}

		[Fact]
		public void TheActiveViewportIsOneThatIsShownAfterDesktopSwitchesAndAClosedSecondaryView()
		{
			AViewport main = App.ActiveViewport;
			Menu("View", "Desktops", "Secondary").PerformClick();
			AViewport desktops = App.ActiveViewport;
			Assert.NotSame(main, desktops);
			// The Secondary desktop makes a different viewport active, one on the top-level form.
			Assert.Same(App.TopLevelForm, desktops.FindForm());

			Menu("View", "All Views", "Viewport").PerformClick();
			ViewFrame frame = ((SecondaryView)App.SecondaryView).Controls.OfType<ViewFrame>().Single();
			Control side = ((AViewport)frame.View).SceneVisualizer.Window;
			// Clicking inside the secondary view's viewport makes that viewport the active one.
			UserInput.Mouse(side, "Down", MouseButtons.Left, 5, 5);
			UserInput.Mouse(side, "Up", MouseButtons.Left, 5, 5);
			Assert.Same(frame.View, App.ActiveViewport);
			// The X button closes that frame while it is the active viewport.
			Button(frame, "X").PerformClick();
			using (new KeptDocument())
			{
				// The document is marked unmodified before New runs inside a KeptDocument scope.
				Core.Scene.Document.ModifiedFlag = false;
				ModalSteps.Run(() => Menu("File", "New...").PerformClick(),
					ModalSteps.On<NewFileDialog>(d => ModalSteps.Get<Button>(d, "mOKButton").PerformClick()));
				// After New, the active viewport is the desktop's viewport again, not the closed
				// one.
				Assert.Same(desktops, App.ActiveViewport);
			}
			Menu("View", "Desktops", "Viewport").PerformClick();
			// Back on the Viewport desktop, the first viewport is active again.
			Assert.Same(main, App.ActiveViewport);
		}

		[Fact]
		public void ViewsShowInTheSecondaryViewSwitchAndFloat()
		{
			Menu("View", "Desktops", "Secondary").PerformClick();
			// The All Views items are enabled only while a secondary view exists.
			Assert.True(Menu("View", "All Views", "Viewport").Enabled);
			Menu("View", "All Views", "Viewport").PerformClick();
			SecondaryView secondary = (SecondaryView)App.SecondaryView;
			ViewFrame frame = secondary.Controls.OfType<ViewFrame>().Single();
			Assert.IsAssignableFrom<LANDEFEN.Components.Viewport.ViewPanelAPI.AViewport>(frame.View);

			ViewListButton views = frame.ViewToolbar.ViewListButton;
			// A press on the view list button opens a list box in a form of its own; Single
			// expects exactly one open list box.
			UserInput.Mouse(views, "Down", MouseButtons.Left, 5, 5);
			ListBox list = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<ListBox>()).Single();
			// The press lands 2 pixels below the top of the Tools row; choosing disposes the list
			// and swaps the frame's view class to Tools.
			int tools = list.Items.Cast<object>().ToList().FindIndex(item => item.ToString() == "Tools");
			UserInput.Mouse(list, "Down", MouseButtons.Left, 5, list.GetItemRectangle(tools).Top + 2);
			Assert.True(list.IsDisposed);
			Assert.Equal("Tools", frame.ClassDesc.Name);
			Control view = frame.View;

			// Dragging the frame's toolbar down takes the view out into a window of its own.
			UserInput.Mouse(frame.ViewToolbar, "Down", MouseButtons.Left, 300, 5);
			UserInput.Mouse(frame.ViewToolbar, "Move", MouseButtons.Left, 300, 50);
			UserInput.Mouse(frame.ViewToolbar, "Up", MouseButtons.Left, 300, 50);
			CustomControlForm floater = Application.OpenForms.OfType<CustomControlForm>().Single();
			Assert.Same(view, floater.ViewFrame.View);
			Assert.Empty(secondary.Controls);
			// The floater's X button disposes the form.
			Button(floater, "X").PerformClick();
			Assert.True(floater.IsDisposed);
			Menu("View", "Desktops", "Viewport").PerformClick();
		}

		[Fact]
		public void SecondaryActionsFollowTheSecondaryViewAndTiledFramesKeepTheirSplitters()
		{
			AActionItem viewport = Core.ActionManager["Action.CustomControls.Viewport.Secondary"];
			// The Secondary action is enabled only while a secondary view exists.
			Assert.False(viewport.Enabled);
			Menu("View", "Desktops", "Secondary").PerformClick();
			Assert.True(viewport.Enabled);
			SecondaryView secondary = (SecondaryView)App.SecondaryView;

			// With tiling on, a second view is placed beside the first with a splitter between
			// them, and the new frame is the one ViewManager finds for its view.
			SecondaryView.TileFrames = true;
			viewport.Invoke();
			Core.ActionManager["Action.CustomControls.Tools.Secondary"].Invoke();
			Assert.Equal(new[] { "ViewFrame", "ViewSplitter", "ViewFrame" }, secondary.Controls.Cast<Control>().Select(c => c.GetType().Name));
			Assert.Same(secondary.Controls[2], ViewManager.GetViewFrame(((ViewFrame)secondary.Controls[2]).View));
			// Closing the first frame leaves only the Tools frame.
			Button(secondary.Controls[0], "X").PerformClick();
			Assert.Equal("Tools", ((ViewFrame)secondary.Controls.Cast<Control>().Single()).ClassDesc.Name);

			// With tiling off, the Viewport replaces the Tools frame instead of joining it.
			SecondaryView.TileFrames = false;
			viewport.Invoke();
			Assert.Equal("Viewport", ((ViewFrame)secondary.Controls.Cast<Control>().Single()).ClassDesc.Name);
			Assert.NotNull(ViewManager.GetViewToolbar(((ViewFrame)secondary.Controls[0]).View));
			Button(secondary.Controls[0], "X").PerformClick();
			Assert.Empty(secondary.Controls);
			Menu("View", "Desktops", "Viewport").PerformClick();
			// Leaving the Secondary desktop disables the action again.
			Assert.False(viewport.Enabled);
		}

		[Fact]
		public void DebugMenuReportsTheMemoryLoadAndOpensTheTestFormsAndPalettesMenuTheDockAdjuster()
		{
			StringWriter log = new StringWriter();
			TraceListener listener = new TextWriterTraceListener(log);
			// A text listener catches Trace output; each of the two commands writes one memory
			// load line.
			Trace.Listeners.Add(listener);
			Menu("View", "Debug", "Flush Caches").PerformClick();
			Menu("View", "Debug", "Free Memory").PerformClick();
			Trace.Listeners.Remove(listener);
			Assert.Equal(2, log.ToString().Split('\n').Count(line => line.StartsWith("Current Memory Load: ")));

			Menu("View", "Debug", "Test Properties").PerformClick();
			Application.DoEvents();
			PropertiesForm properties = Application.OpenForms.OfType<PropertiesForm>().Single();
			Assert.NotNull(UserInput.Find<TextBox>(properties, t => t.Text == "Alex"));
			properties.Close();
			// The modal form is cancelled by the timer, and no properties form stays open
			// afterwards.
			WhenOpen(f => f as PropertiesForm, f => f.DialogResult = DialogResult.Cancel);
			Menu("View", "Debug", "Test Modal Properties").PerformClick();
			Assert.Empty(Application.OpenForms.OfType<PropertiesForm>());

			// The distance is read first; the test sets it 5 higher through the adjuster and then
			// back.
			int distance = DockParameters.MagnetismDistance;
			Menu("Palettes", "Dock parameter adjuster").PerformClick();
			Form adjuster = Application.OpenForms.Cast<Form>().Single(f => f.Name == "DockParameterAdjuster");
			UserInput.Find<NumericUpDown>(adjuster, "mDistNumericUpDown").Value = distance + 5;
			Assert.Equal(distance + 5, DockParameters.MagnetismDistance);
			UserInput.Find<NumericUpDown>(adjuster, "mDistNumericUpDown").Value = distance;
			// A second click on the menu item closes the adjuster and disposes it.
			Menu("Palettes", "Dock parameter adjuster").PerformClick();
			Assert.True(adjuster.IsDisposed);
		}

		[Fact]
		public void ViewMenuRedrawsTheViewAndEditMenuRestoresASavedSelection()
		{
			Control window = App.ActiveViewport.Controls[0];
			int paints = 0;
			PaintEventHandler painted = delegate { paints++; };
			window.Paint += painted;
			// Force repaints during the click, while Request only marks the view, so its paint
			// comes with the next DoEvents.
			Menu("View", "Force a redraw of the viewports").PerformClick();
			Assert.True(paints > 0);
			paints = 0;
			Menu("View", "Request redraw of the viewports").PerformClick();
			Assert.Equal(0, paints);
			Application.DoEvents();
			Assert.True(paints > 0);
			window.Paint -= painted;

			// A rectangle is drawn and given the handle 987654321, the same number the file holds
			// on its one line.
			SelectionTests.DrawRectangles(20, 20, 60, 60);
			LANDEFEN.CoreApi.SceneGraph.AEntityNode rectangle = Core.ActiveUIContext.ActiveLayer.Nodes.Cast<LANDEFEN.CoreApi.SceneGraph.AEntityNode>().Last();
			LANDEFEN.Kernel.V12Interfaces.Handle handle = new LANDEFEN.Kernel.V12Interfaces.Handle();
			LANDEFEN.Kernel.V12Interfaces.HandleSetter.SetHandle(ref handle, 987654321);
			((LANDEFEN.Kernel.V12Interfaces.IHandleProvider)rectangle).Handle = handle;
			string file = TempFile("Selection.txt");
			File.WriteAllText(file, "987654321\n");
			AnswerFile(file);
			// Restore reads the file and selects the node with that handle, so only the rectangle
			// is selected.
			Menu("Edit", "Restore Selection Set").PerformClick();
			Assert.Equal(new[] { rectangle }, Core.ActiveUIContext.SelectionSet.Cast<LANDEFEN.CoreApi.SceneGraph.AEntityNode>());
			// One undo takes back the drawn rectangle before the folder is deleted.
			SelectionTests.Undo(1);
			Directory.Delete(Path.GetDirectoryName(file), true);
		}

		[Fact]
		public void FloaterActionShowsTheViewModelessOrModal()
		{
			AActionItem floater = Core.ActionManager["Action.CustomControls.Tools.Floater"];
			Menu("View", "Floating Views", "Tools").PerformClick();
			CustomControlForm form = Application.OpenForms.OfType<CustomControlForm>().Single();
			Assert.True(form.Visible);
			Assert.Equal("Tools", form.Text);
			Assert.IsType<LANDEFEN.Host.ToolsPalette>(form.ViewFrame.View);
			form.Close();

			// Shown modally, the form is handed back only when it closes with OK.
			WhenOpen(f => f as CustomControlForm, f => f.DialogResult = DialogResult.Cancel);
			Assert.Null(floater.Invoke(null, true));
			WhenOpen(f => f as CustomControlForm, f => f.DialogResult = DialogResult.OK);
			form = (CustomControlForm)floater.Invoke(null, true);
			Assert.NotNull(form);
			form.Dispose();
		}

		[Fact]
		public void AFloatingViewFindsItsFrameAndToolbar()
		{
			Menu("View", "Floating Views", "Tools").PerformClick();
			CustomControlForm form = Application.OpenForms.OfType<CustomControlForm>().Single();
			Control view = form.ViewFrame.View;
			Assert.Same(form.ViewFrame, ViewManager.GetViewFrame(view));
			Assert.NotNull(ViewManager.GetViewToolbar(view));
			Assert.Same(form.ViewFrame.ViewToolbar, ViewManager.GetViewToolbar(view));
			form.Close();
		}

		/// <summary>
		/// An undo record that starts as done; Restore turns it off and Redo turns it back on,
		/// which lets the test see undo and redo run.
		/// </summary>
		class Mark : RestoreObject
		{
			public bool Done = true;

			public override void Restore()
			{
				Done = false;
			}

			public override void Redo()
			{
				Done = true;
			}
		}

		static ActionItemButton ToolbarButton(Control desktop, string action)
		{
			// The button is found by its action name, not by its caption.
			return UserInput.Find<ActionItemButton>(desktop, b => b.ActionName == action);
		}

		[Fact]
		public void ToolbarButtonsMenusAndTogglesRunTheirActions()
		{
			Mark mark = new Mark();
			// Begin, Put and Accept record the mark as one undoable step named Mark.
			Core.UndoManager.Begin();
			Core.UndoManager.Put(mark);
			Core.UndoManager.Accept("Mark");
			ToolbarButton(Desktop, "Action.UndoManager.Undo").PerformClick();
			Assert.False(mark.Done);
			Menu("Edit", "Redo").PerformClick();
			Assert.True(mark.Done);

			bool snap = OSnapPreferences.ObjectSnapOn;
			using (ActionItemToggle toggle = new ActionItemToggle("Action.DrawingGuides.OSnap"))
			{
				// The toggle's protected OnClick runs directly, with no form around it; two clicks
				// bring object snap back to its first value.
				MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
				click.Invoke(toggle, new object[] { EventArgs.Empty });
				Assert.Equal(!snap, OSnapPreferences.ObjectSnapOn);
				click.Invoke(toggle, new object[] { EventArgs.Empty });
				Assert.Equal(snap, OSnapPreferences.ObjectSnapOn);
			}
		}

		[Fact]
		public void ActionStateReachesTheLinkedMenuItemsAndButtons()
		{
			AActionItem undo = Core.ActionManager["Action.UndoManager.Undo"];
			ActionItemButton button = ToolbarButton(Desktop, "Action.UndoManager.Undo");
			MenuItem item = Menu("Edit", "Undo");
			// Enabled and Checked set on the action reach the toolbar button and the menu item at
			// once; the end of the test puts back enabled and unchecked.
			undo.Enabled = false;
			undo.Checked = true;
			Assert.False(button.Enabled);
			Assert.False(item.Enabled);
			Assert.True(button.Checked);
			Assert.True(item.Checked);
			undo.Checked = false;
			undo.Enabled = true;
			Assert.True(button.Enabled && item.Enabled);
			Assert.False(button.Checked || item.Checked);
		}

		[Fact]
		public void ButtonsAndMenusTakeTheirLookFromTheirActions()
		{
			using (ActionItemButton missing = new ActionItemButton("Action.NoSuch"))
			using (ActionItemToggle missingToggle = new ActionItemToggle("Action.NoSuch"))
			using (ActionItemButton snap = new ActionItemButton("Action.DrawingGuides.OSnap"))
			using (ActionItemButton desktops = new ActionItemButton("Actions.Category.Actions.UserInterface.Desktops"))
			{
				// A button for an unknown action is drawn red and says so in its tip; a toggle for
				// one is disabled.
				Assert.Equal(System.Drawing.Color.Red, missing.ForeColor);
				Assert.Equal("Missing Action Item: Action.NoSuch", missing.GetTip());
				Assert.False(missingToggle.Enabled);
				Assert.Equal("Turns object snap on or off (F3)", snap.GetTip());
				Assert.False(snap.MenuButton);
				// A button bound to a category ID rather than a single action acts as a menu
				// button.
				Assert.True(desktops.MenuButton);
			}

			// A menu built from a group leaves out the IDs no action answers to.
			ActionGroup group = new ActionGroup("Action.Tests.Group", "Group", "Category.Actions.Groups", "Group");
			group.Add("Action.NoSuch", false);
			group.Add("Action.DrawingGuides.OSnap", false);
			// The group holds two IDs, but only OSnap answers to an action, so the menu gets one
			// item, its label padded before the tab and the F3 shortcut.
			MenuItem menu = ActionGroupManager.ConvertToMenu(group);
			Assert.Equal(new[] { "Object Snap     \tF3" }, menu.MenuItems.Cast<MenuItem>().Select(i => i.Text));
			menu.Dispose();
		}

		static bool Tap(Keys key)
		{
			// The key-down result is kept first, so the key-up is dispatched even when the
			// key-down was handled; the whole is true if either was handled.
			bool down = MessageFilter.DispatchShortcut((int)key, KeyState.KeyDown);
			return MessageFilter.DispatchShortcut((int)key, KeyState.KeyUp) || down;
		}

		[Fact]
		public void ShortcutsRunTheirActionsAndKeyboardFilesSaveAndLoad()
		{
			ShortcutTable keys = KeyboardManager.StandardShortcuts;
			bool snap = OSnapPreferences.ObjectSnapOn;
			// F3 toggles object snap, and a second tap toggles it back.
			Assert.True(Tap(Keys.F3));
			Assert.Equal(!snap, OSnapPreferences.ObjectSnapOn);
			Tap(Keys.F3);
			Assert.Equal(snap, OSnapPreferences.ObjectSnapOn);

			string file = TempFile("Keys.kbd");
			try
			{
				AnswerFile(file);
				Menu("File", "Save Keyboard File").PerformClick();
				// After saving the keyboard file, the F3 shortcut is removed, so a tap is no
				// longer handled; loading the saved file brings back Object Snap on F3.
				KeyboardManager.RemoveShortcut(KeyboardManager.GetShortcutFor(Keys.F3, keys), keys);
				Assert.False(Tap(Keys.F3));

				AnswerFile(file);
				Menu("File", "Load Keyboard File").PerformClick();
				Assert.Equal("Object Snap", KeyboardManager.GetShortcutFor(Keys.F3, keys).Name);
				Assert.True(Tap(Keys.F3));
				Assert.Equal(!snap, OSnapPreferences.ObjectSnapOn);
				Tap(Keys.F3);
			}
			finally
			{
				// The standard keyboard file is loaded again in finally, so the removed shortcut
				// never outlives the test.
				KeyboardManager.LoadStandardKeyboardFile();
				Directory.Delete(Path.GetDirectoryName(file), true);
			}
		}

		static void WaitFor(Func<bool> condition)
		{
			// Up to 100 rounds of events plus a 10 ms sleep, about a second, ending early once the
			// condition holds.
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void HeldStickyKeyRunsItsActionAgainAtRelease()
		{
			bool snap = OSnapPreferences.ObjectSnapOn;
			// The timer of an earlier tap of the key must have run out first.
			WaitFor(() => false);
			Assert.True(MessageFilter.DispatchShortcut((int)Keys.F3, KeyState.KeyDown));
			// Held, the key runs its action once; repeated key-downs of the held key do nothing.
			WaitFor(() => OSnapPreferences.ObjectSnapOn != snap);
			Assert.Equal(!snap, OSnapPreferences.ObjectSnapOn);
			Assert.False(MessageFilter.DispatchShortcut((int)Keys.F3, KeyState.KeyDown));
			// The release is handled and runs the action again, so object snap returns to its
			// first value.
			Assert.True(MessageFilter.DispatchShortcut((int)Keys.F3, KeyState.KeyUp));
			Assert.Equal(snap, OSnapPreferences.ObjectSnapOn);
		}

		[Fact]
		public void StandardKeyboardFileOfAnotherBuildGivesWayAndUnknownActionsAreDropped()
		{
			ShortcutTable keys = KeyboardManager.StandardShortcuts;
			string user = KeyboardManager.StandardFile;
			try
			{
				KeyboardManager.RemoveShortcut(KeyboardManager.GetShortcutFor(Keys.F3, keys), keys);
				// Saving writes the shortcuts without F3 to the user's standard file, and loading
				// it keeps F3 unbound.
				Menu("File", "Save Keyboard Shortcuts").PerformClick();
				KeyboardManager.LoadStandardKeyboardFile();
				Assert.Null(KeyboardManager.GetShortcutFor(Keys.F3, keys));

				string text = File.ReadAllText(user);
				string version = "\"LANDEFEN.Version\">" + LANDEFEN.Kernel.ManagedUtilities.BuildUtil.GetBuildNumber() + "<";
				Assert.Contains(version, text);
				// With the build number in the file changed to -5, the file belongs to another
				// build and is passed over, so F3 comes back.
				File.WriteAllText(user, text.Replace(version, "\"LANDEFEN.Version\">-5<"));
				KeyboardManager.LoadStandardKeyboardFile();
				Assert.NotNull(KeyboardManager.GetShortcutFor(Keys.F3, keys));

				// Renaming the SelectAll action to one that does not exist drops Ctrl+A on load
				// while Ctrl+N stays.
				File.WriteAllText(user, text.Replace("Action.Viewport.SelectAll", "Action.NoSuch"));
				KeyboardManager.LoadStandardKeyboardFile();
				Assert.Null(KeyboardManager.GetShortcutFor(Keys.Control | Keys.A, keys));
				Assert.NotNull(KeyboardManager.GetShortcutFor(Keys.Control | Keys.N, keys));
			}
			finally
			{
				// The user's file is deleted and the standard shortcuts are loaded again, which
				// restores F3.
				File.Delete(user);
				KeyboardManager.LoadStandardKeyboardFile();
			}
			Assert.NotNull(KeyboardManager.GetShortcutFor(Keys.F3, keys));
		}

		[Fact]
		public void KeysTypedIntoTextFieldsAreNoShortcuts()
		{
			using (Form form = new Form())
			{
				TextBox text = new TextBox();
				Panel panel = new Panel();
				form.Controls.Add(text);
				form.Controls.Add(panel);
				form.Show();
				MessageFilter filter = new MessageFilter();
				bool snap = OSnapPreferences.ObjectSnapOn;
				foreach (Control target in new Control[] { text, panel })
				{
					// The same F3 key-down and key-up go first to the text box and then to the
					// panel.
					Message down = Message.Create(target.Handle, Win32.WM_KEYDOWN, (IntPtr)Keys.F3, IntPtr.Zero);
					Message up = Message.Create(target.Handle, Win32.WM_KEYUP, (IntPtr)Keys.F3, IntPtr.Zero);
					// The filter handles the key only when it is sent to the panel; the text box
					// keeps F3 as typing.
					Assert.Equal(target == panel, filter.PreFilterMessage(ref down));
					Assert.Equal(target == panel, filter.PreFilterMessage(ref up));
				}
				// Only the panel's keys ran the action, which leaves snap inverted; the Tap
				// afterwards turns it back.
				Assert.Equal(!snap, OSnapPreferences.ObjectSnapOn);
				Tap(Keys.F3);
			}
		}
	}
}

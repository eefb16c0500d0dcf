/*
 * Tests the dock palettes of the running program through its menus, actions and synthesized
 * title-bar drags. DragTitleBar presses on a palette's title bar, moves to a screen point,
 * releases, and waits until the window stops moving. RightPane finds the dock pane that drags
 * re-dock into, and Stored reads the Tools palette's saved settings. The tests share one program,
 * so those that float a palette dock it back, and those that open Properties close it again.
 * OlderPaletteTests drives a standalone PaletteForm by clicks at fixed pixel positions.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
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
	public class PaletteTests
	{
		readonly ProgramFixture mProgram;

		public PaletteTests(ProgramFixture program)
		{
			mProgram = program;
		}

		static MenuItem PaletteMenuItem(string text)
		{
			// Menu compares each item's text before any tab, with & removed; First throws if the
			// item is missing.
			return ModalSteps.Menu(App.TopLevelForm.Menu, "Palettes", text);
		}

		/// <summary>Presses the palette's title bar, moves the mouse to the screen point and lets go.</summary>
		internal static void DragTitleBar(Control palette, Point screen)
		{
			UserInput.Mouse(palette, "Down", MouseButtons.Left, 20, 8);
			// The real cursor is put at the target, the same point the last synthesized move
			// reports.
			Cursor.Position = screen;
			// UserInput.Mouse takes client coordinates, so screen points are converted. A move one
			// pixel short of the target comes before the move onto it.
			Point near = palette.PointToClient(new Point(screen.X - 1, screen.Y));
			UserInput.Mouse(palette, "Move", MouseButtons.Left, near.X, near.Y);
			Point at = palette.PointToClient(screen);
			UserInput.Mouse(palette, "Move", MouseButtons.Left, at.X, at.Y);
			UserInput.Mouse(palette, "Up", MouseButtons.Left, at.X, at.Y);
			// Windows move a moment later on X; the next press measures from where they are, so
			// the window's place is awaited until it stays put.
			Point last = Point.Empty;
			// Runs at most 100 rounds of 10 ms, about a second, and ends early once the place has
			// stayed the same for 5 rounds in a row.
			for (int i = 0, still = 0; i < 100 && still < 5; i++)
			{
				System.Threading.Thread.Sleep(10);
				Application.DoEvents();
				Point now = palette.PointToScreen(Point.Empty);
				still = now == last ? still + 1 : 0;
				last = now;
			}
		}

		static Control RightPane()
		{
			Control rightPane = null;
			// The dock pane with the largest Left is the rightmost one; the result is null if the
			// panel holds no DockPane.
			foreach (Control c in ((Control)App.DockPanel).Controls)
				if (c is DockPane && (rightPane == null || c.Left > rightPane.Left))
					rightPane = c;
			return rightPane;
		}

		static object Stored(string key)
		{
			// Settings are stored under the palette's ActionID plus the key. The settings type is
			// looked up by name in the assembly that holds PaletteManager.
			return Core.DefaultsManager.GetDefault("Palettes", typeof(PaletteManager).Assembly.GetType("LANDEFEN.UI.UILib.DockPaletteDesc"), ToolsPalette.ActionID + key);
		}

		[Fact]
		public void PalettesMenuClosesReopensAndADragFloatsAndDocksTheToolsPaletteWhichKeepsItsPlace()
		{
			MenuItem tools = PaletteMenuItem("Tools");
			Assert.True(tools.Checked);
			tools.PerformClick();
			// Turning the palette off removes it, unchecks its action and stores Opened as false.
			Assert.Null(App.GetPalette(ToolsPalette.ActionID));
			Assert.False(Core.ActionManager[ToolsPalette.ActionID].Checked);
			Assert.Equal(false, Stored("Opened"));
			tools.PerformClick();
			// The content's Parent is the frame that drags move and that docks.
			Control palette = App.GetPalette(ToolsPalette.ActionID).Parent;
			Assert.IsType<DockPalette>(palette);
			Assert.Same(App.TopLevelForm, palette.FindForm());

			DragTitleBar(palette, App.TopLevelForm.PointToScreen(new Point(300, 200)));
			Assert.IsType<FloatPaletteForm>(palette.FindForm());
			Point floated = palette.FindForm().Location;

			// Closed while floating, the palette stores Undocked and its place, and reopening
			// restores that place.
			tools.PerformClick();
			Assert.Equal((int)DockState.Undocked, Stored("DockState"));
			Assert.Equal(floated.X, Stored("LocationX"));
			tools.PerformClick();
			palette = App.GetPalette(ToolsPalette.ActionID).Parent;
			Assert.IsType<FloatPaletteForm>(palette.FindForm());
			Assert.Equal(floated, palette.FindForm().Location);

			// Dropped on the left edge of the rightmost pane, the palette docks to the right.
			DragTitleBar(palette, RightPane().PointToScreen(new Point(0, 100)));
			Assert.Same(App.TopLevelForm, palette.FindForm());
			Assert.Equal(DockState.WindowRight, ((DockPalette)palette).CurrentDockState);
		}

		[Fact]
		public void AFloatingPaletteSnapsToTheWorkAreaEdgeOnlyWithinTheMagnetismDistance()
		{
			Control palette = App.GetPalette(ToolsPalette.ActionID).Parent;
			DragTitleBar(palette, App.TopLevelForm.PointToScreen(new Point(300, 200)));
			Form form = palette.FindForm();
			Rectangle area = GraphicsHelper.GetWorkingArea();
			// The drag grips 20 pixels into the palette, which sits palette.Left into its float
			// form, so the form's left edge ends up grab pixels left of the drop point.
			int grab = 20 + palette.Left;

			// Here the form's edge would land MagnetismDistance - 1 from the work area's edge, so
			// it snaps onto that edge; at MagnetismDistance + 5 it stays where it was dropped.
			DragTitleBar(palette, new Point(area.Left + grab + DockParameters.MagnetismDistance - 1, 300));
			Assert.Equal(area.Left, form.Left);
			DragTitleBar(palette, new Point(area.Left + grab + DockParameters.MagnetismDistance + 5, 300));
			Assert.True(form.Left > area.Left);

			// Docked back so later tests find it in the right pane.
			DragTitleBar(palette, RightPane().PointToScreen(new Point(0, 100)));
			Assert.Same(App.TopLevelForm, palette.FindForm());
		}

		[Fact]
		public void CleanScreenHidesThePalettesAndAPaletteSwitchedOnMeanwhileComesBackWithTheRest()
		{
			MenuItem cleanScreen = PaletteMenuItem("Clean Screen");
			MenuItem tools = PaletteMenuItem("Tools");
			Control rightPane = RightPane();
			int width = rightPane.Width;
			// Clean Screen hides the dock panel, unchecks Tools and narrows the right pane.
			cleanScreen.PerformClick();
			Assert.True(App.DockPanel.Hidden);
			Assert.False(tools.Checked);
			Assert.True(rightPane.Width < width);

			tools.PerformClick();
			Assert.True(tools.Checked);
			Assert.NotNull(App.GetPalette(ToolsPalette.ActionID));
			// Tools, switched on while the palettes were hidden, comes back docked in the same
			// pane at the same width.
			cleanScreen.PerformClick();
			Assert.False(App.DockPanel.Hidden);
			Assert.True(tools.Checked);
			Assert.Equal(width, rightPane.Width);
			// Three Parents up from the content is the pane.
			Assert.Same(rightPane, App.GetPalette(ToolsPalette.ActionID).Parent.Parent.Parent);
		}
	
		[Fact]
		public void APaletteDroppedOnAFloatingOneGroupsWithItAndLeavesTheGroupWhenDraggedOut()
		{
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Control properties = App.GetPalette(PropertiesPalette.ActionID).Parent;
			Control tools = App.GetPalette(ToolsPalette.ActionID).Parent;
			// Dropping Tools on the floating Properties palette's title area puts both into one
			// float form, with Tools in a DockedFrame.
			DragTitleBar(tools, properties.PointToScreen(new Point(40, 10)));
			Assert.Same(properties.FindForm(), tools.FindForm());
			Assert.IsType<DockedFrame>(tools.Parent);

			DragTitleBar(tools, RightPane().PointToScreen(new Point(0, 100)));
			Assert.Same(App.TopLevelForm, tools.FindForm());
			Assert.NotSame(App.TopLevelForm, properties.FindForm());
			// Invoking the action again switches Properties off.
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Assert.Null(App.GetPalette(PropertiesPalette.ActionID));
		}

		[Fact]
		public void AFloatingPaletteStaysAboveTheMainWindowWhenADialogCloses()
		{
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Form palette = App.GetPalette(PropertiesPalette.ActionID).FindForm();
			ModalSteps.Run(() => ModalSteps.Menu(App.TopLevelForm.Menu, "File", "Document Setup...").PerformClick(),
				ModalSteps.On<UI.UILib.PageSetupDialog>(d => d.Close()));
			Assert.True(ColorDialogTests.Above(palette, App.TopLevelForm));
			// Switched off again for the later tests.
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
		}

		[Fact]
		public void AFloatingPaletteStaysAboveTheMainWindowWhenAnotherDocksAndWhenShownAgainAfterADialog()
		{
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
			Form palette = App.GetPalette(PropertiesPalette.ActionID).FindForm();
			Control tools = App.GetPalette(ToolsPalette.ActionID).Parent;
			// Tools is floated and then docked again while Properties keeps floating.
			DragTitleBar(tools, App.TopLevelForm.PointToScreen(new Point(60, 420)));
			DragTitleBar(tools, RightPane().PointToScreen(new Point(0, 100)));
			Assert.True(ColorDialogTests.Above(palette, App.TopLevelForm));

			MenuItem cleanScreen = PaletteMenuItem("Clean Screen");
			cleanScreen.PerformClick();
			// The dialog opens while Clean Screen has the palettes hidden; the next Clean Screen
			// click shows them again.
			ModalSteps.Run(() => ModalSteps.Menu(App.TopLevelForm.Menu, "File", "Document Setup...").PerformClick(),
				ModalSteps.On<UI.UILib.PageSetupDialog>(d => d.Close()));
			cleanScreen.PerformClick();
			Assert.True(ColorDialogTests.Above(palette, App.TopLevelForm));
			Core.ActionManager[PropertiesPalette.ActionID].Invoke();
		}

		[Fact]
		public void IsolatingASectionRollsUpThePaletteOfTheOther()
		{
			PaletteContentBase map = (PaletteContentBase)App.GetPalette(DocMapPalette.ActionID);
			PaletteContentBase styles = (PaletteContentBase)App.GetPalette(StylesPalette.ActionID);
			// Isolating one section rolls up the other section's palette.
			PaletteMenuItem("Isolate Styles Section").PerformClick();
			Assert.True(map.RolledUp);
			Assert.False(styles.RolledUp);
			PaletteMenuItem("Isolate Layers Section").PerformClick();
			Assert.True(styles.RolledUp);
			PaletteMenuItem("Isolate Styles Section").PerformClick();
			PaletteMenuItem("Isolate Layers Section").PerformClick();
			// The same two commands, given again in the same order, leave neither palette rolled
			// up.
			Assert.False(map.RolledUp || styles.RolledUp);
		}

		[Fact]
		public void ThePalettesMenuHoldsNoneOfThePaletteCommandsThatDoNothingForTheDockedPalettes()
		{
			string[] texts = ModalSteps.Menu(App.TopLevelForm.Menu, "Palettes").MenuItems.Cast<MenuItem>().Select(i => i.Text.Split('\t')[0].Replace("&", "")).ToArray();
			Assert.Contains("Isolate Layers Section", texts);
			Assert.DoesNotContain(texts, t => t.Contains("Activated Palette") || t == "Expand/Collapse All Palettes" || t == "Open Default Palettes");
		}

		[Fact]
		public void TabInTheDrawingsViewHidesAndShowsThePalettes()
		{
			Control view = App.ActiveViewport.SceneVisualizer.Window;
			MessageFilter filter = new MessageFilter();
			foreach (bool hidden in new[] { true, false })
			{
				// A Tab press and release sent to the view through the program's message filter
				// toggles the palettes: hidden after the first pair, shown after the second.
				Message down = Message.Create(view.Handle, Win32.WM_KEYDOWN, (IntPtr)Keys.Tab, IntPtr.Zero);
				Message up = Message.Create(view.Handle, Win32.WM_KEYUP, (IntPtr)Keys.Tab, IntPtr.Zero);
				filter.PreFilterMessage(ref down);
				filter.PreFilterMessage(ref up);
				Assert.Equal(hidden, App.DockPanel.Hidden);
			}
		}
	}

	/// <summary>The older palette (PaletteForm), as the CustomControls example opens it: a content and a drawer docked to it.</summary>
	public class OlderPaletteTests
	{
		static void Click(Control palette, int x, int y)
		{
			// A click is a press and a release at client coordinates.
			UserInput.Mouse(palette, "Down", MouseButtons.Left, x, y);
			UserInput.Mouse(palette, "Up", MouseButtons.Left, x, y);
		}

		[Fact]
		public void HeaderButtonsRollUpAndCloseTheTabOpensAndClosesTheDrawerAndMaximizeGrowsIt()
		{
			using (ControlDefaults.Install(null))
			{
				// A manual start position keeps the form at a known place.
				PaletteForm form = new PaletteForm { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) };
				form.Contents = new ListBox { Size = new Size(220, 130) };
				Panel drawer = new Panel { Size = new Size(130, 100) };
				Palette palette = form.Palette;
				palette.DrawerDockedToContents = true;
				palette.DrawerControl = drawer;
				palette.OpenPalette();
				Application.DoEvents();
				// 220 content + border, and half of the drawer tab; header 16 + 130 + footer 8 + border.
				Assert.Equal(new Size(229, 156), form.Size);
				// Beside the header, outside the palette's shape, nothing is left unpainted.
				using (Bitmap picture = new Bitmap(form.Width, form.Height))
				{
					palette.DrawToBitmap(picture, new Rectangle(Point.Empty, palette.Size));
					// Pixel (226, 4) lies beside the header, near the form's right edge.
					Assert.Equal(palette.BackColor.ToArgb(), picture.GetPixel(226, 4).ToArgb());
				}

				// The roll-up button left of the close button at the header's right end.
				Click(palette, 195, 8);
				Assert.True(palette.RolledUp);
				// Rolled up, the form keeps only 26 pixels of height.
				Assert.Equal(26, form.Height);
				Click(palette, 195, 8);
				Assert.False(palette.RolledUp);
				Assert.Equal(156, form.Height);

				// The tab at the right edge opens the drawer beside the content, and from its new place closes it.
				Click(palette, 225, 80);
				Assert.False(palette.DrawerClosed);
				Assert.Same(palette, drawer.Parent);
				// The drawer opens and the form grows from 229 to 361 pixels wide.
				Assert.Equal(361, form.Width);
				// The tab now sits at the new right edge, so it is clicked at 358.
				Click(palette, 358, 80);
				Assert.True(palette.DrawerClosed);
				Assert.Null(drawer.Parent);
				Assert.Equal(229, form.Width);

				palette.Maximize(400);
				// 426 is the 400 passed in plus the 26 pixels the rolled-up form keeps.
				Assert.Equal(426, form.Height);
				palette.RestoreContentHeight();
				Assert.Equal(156, form.Height);

				// The close button lies right of the roll-up button at 195; closing disposes the
				// form.
				Click(palette, 210, 8);
				Assert.True(form.IsDisposed);
			}
		}
	}
}

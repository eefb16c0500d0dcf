/*
 * Checks, against the shared started program, that the main window holds the desktop with its
 * toolbar, status bar and view frame. It also checks that the expected top menus and the Tools
 * palette exist, and that a menu item runs its action.
 */
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.Host;
using LANDEFEN.UI.UILib;
using Xunit;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class ProgramStartTests
	{
		readonly ProgramFixture mProgram;

		public ProgramStartTests(ProgramFixture program)
		{
			mProgram = program;
		}

		static MenuItem Find(Menu menu, string text)
		{
			foreach (MenuItem item in menu.MenuItems)
			{
				// Keeps the caption before any tab, which holds the shortcut text, and drops &
				// mnemonic marks. For example, "&Object Snap\tF3" matches "Object Snap". Returns
				// null when no item matches.
				if (item.Text.Split('\t')[0].Replace("&", "").Trim() == text)
					return item;
			}
			return null;
		}

		[Fact]
		public void StartBuildsDesktopMenusAndPalettesAndMenuActionsRun()
		{
			MainForm form = mProgram.Form;
			Assert.Same(form, App.TopLevelForm);
			Assert.True(form.Visible);

			SplittableView desktop = null;
			foreach (Control control in form.Controls)
				desktop = desktop ?? control as SplittableView;
			Assert.NotNull(desktop);
			Assert.Contains(desktop.Controls.Cast<Control>(), c => c is RowToolbar && c.Controls.Count > 0);
			Assert.Contains(desktop.Controls.Cast<Control>(), c => c is V12StatusBar);
			Assert.Contains(desktop.Controls.Cast<Control>(), c => c is ViewFrame);
			Assert.NotNull(App.ActiveViewport);
			Assert.IsType<AViewport>(App.ActiveViewport);

			foreach (string name in new[] { "File", "Edit", "View", "Palettes", "Help" })
				Assert.NotNull(Find(form.Menu, name));
			Assert.True(Find(form.Menu, "File").MenuItems.Count > 5);

			Control tools = App.GetPalette(ToolsPalette.ActionID);
			Assert.NotNull(tools);
			Assert.True(tools.Visible);

			bool snap = OSnapPreferences.ObjectSnapOn;
			// Clicking the View menu item flips the object snap preference; the result is compared
			// with the value read before the click.
			Find(Find(form.Menu, "View"), "Object Snap").PerformClick();
			Assert.Equal(!snap, OSnapPreferences.ObjectSnapOn);
		}
	}
}

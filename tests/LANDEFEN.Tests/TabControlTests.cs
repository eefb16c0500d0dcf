/*
 * Exercises CommonTabControl and OldCommonTabControl: header clicks, selection as pages are
 * removed and moved, the right-click menu's move and close items, and header dragging on the older
 * control. The controls are docked in a shown 600 by 300 form so their headers get real bounds.
 * Header points are found by scanning a hit test along one row, and mouse events are then sent
 * through UserInput to the header control, taken as Controls[1]. Assertions cover the selected
 * index, which pages are visible or parented, and the reorder event, which reports the from and to
 * indices.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls.CommonTabControl;
using Xunit;

namespace LANDEFEN.Tests
{
	public class TabControlTests
	{
		/// <summary>
		/// Docks the control to fill a 600 by 300 client area and pumps messages once so headers
		/// are laid out before any hit test; the caller disposes the returned form.
		/// </summary>
		static Form ShowIn(Control tabs)
		{
			Form form = new Form { ClientSize = new Size(600, 300) };
			tabs.Dock = DockStyle.Fill;
			form.Controls.Add(tabs);
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>A point on the header of the given page, found through the control's hit test.</summary>
		static Point HeaderOf(System.Func<Point, int> hitTest, int page)
		{
			// Scans y = 8, taken to lie in the header row, every 5 pixels; the first x that hits
			// the page returns a point 10 pixels further right, away from the header's left edge.
			// If page 2 starts at x = 163, the scan hits at 165 and returns (175, 8).
			for (int x = 0; x < 600; x += 5)
				if (hitTest(new Point(x, 8)) == page)
					return new Point(x + 10, 8);
			// Fails the test with the page number when no x from 0 to 595 hits that page.
			throw new Xunit.Sdk.XunitException("no header for page " + page);
		}

		[Fact]
		public void ClickingAHeaderShowsItsPage()
		{
			CommonTabControl tabs = new CommonTabControl();
			foreach (string name in new[] { "Layers", "Styles", "Symbols" })
				tabs.TabPages.Add(new CommonTabPage(name));
			using (Form form = ShowIn(tabs))
			{
				List<int> selected = new List<int>();
				// Records each SelectedIndexChanged index, so the assertion can require exactly
				// one change for one click.
				tabs.SelectedIndexChanged += (s, e) => selected.Add(e.Index);
				Control header = tabs.Controls[1];
				Point p = HeaderOf(tabs.HitTest, 2);
				UserInput.Mouse(header, "Down", MouseButtons.Left, p.X, p.Y);
				UserInput.Mouse(header, "Up", MouseButtons.Left, p.X, p.Y);

				Assert.Equal(new[] { 2 }, selected);
				Assert.Equal("Symbols", tabs.SelectedTab.Text);
				// Only the selected page is parented into the control; unselected pages such as
				// page 0 are detached.
				Assert.NotNull(tabs.TabPages[2].Parent);
				Assert.Null(tabs.TabPages[0].Parent);
			}
		}

		[Fact]
		public void SelectionStaysOnItsPageWhenOtherPagesGo()
		{
			CommonTabControl tabs = new CommonTabControl();
			foreach (string name in new[] { "Layers", "Styles", "Symbols", "Colours" })
				tabs.TabPages.Add(new CommonTabPage(name));
			// Pages added to an empty control select the first.
			Assert.Equal(0, tabs.SelectedIndex);
			// Index 2 is "Symbols"; removing page 0 shifts it to index 1, and the selection
			// follows the page rather than the index.
			tabs.SelectedIndex = 2;
			tabs.TabPages.RemoveAt(0);
			Assert.Equal("Symbols", tabs.SelectedTab.Text);
			// Pages are now Styles, Symbols, Colours; Move(1, 0) puts Symbols first, and it is
			// still the selected page.
			tabs.TabPages.Move(1, 0);
			Assert.Equal("Symbols", tabs.SelectedTab.Text);
			// Closing the selected page shows the one that took its place.
			tabs.TabPages.RemoveAt(0);
			Assert.Equal("Styles", tabs.SelectedTab.Text);
			// Clearing every page leaves no selected tab.
			tabs.TabPages.Clear();
			Assert.Null(tabs.SelectedTab);
		}

		[Fact]
		public void MenuMovesAndClosesTheRightClickedPage()
		{
			CommonTabControl tabs = new CommonTabControl();
			foreach (string name in new[] { "Layers", "Styles", "Symbols" })
				tabs.TabPages.Add(new CommonTabPage(name));
			using (Form form = ShowIn(tabs))
			{
				Point styles = HeaderOf(tabs.HitTest, 1);
				// Only a right-button release is sent, and that alone sets the clicked page that
				// the menu items act on.
				UserInput.Mouse(tabs.Controls[1], "Up", MouseButtons.Right, styles.X, styles.Y);
				Assert.Equal(1, tabs.ClickedTabPageIndex);

				// Move right swaps the clicked page with its right neighbour: Layers, Styles,
				// Symbols becomes Layers, Symbols, Styles.
				tabs.MoveRightMenuItem.PerformClick();
				Assert.Equal(new[] { "Layers", "Symbols", "Styles" }, tabs.TabPages.Select(p => p.Text));
				// The clicked place stays 1, now the page "Symbols".
				tabs.MoveLeftMenuItem.PerformClick();
				Assert.Equal(new[] { "Symbols", "Layers", "Styles" }, tabs.TabPages.Select(p => p.Text));
				// Close removes the page at the clicked place 1, which is now "Layers".
				tabs.CloseMenuItem.PerformClick();
				Assert.Equal(new[] { "Symbols", "Styles" }, tabs.TabPages.Select(p => p.Text));
			}
		}

		[Fact]
		public void OldControlReordersByDraggingAHeader()
		{
			OldCommonTabControl tabs = new OldCommonTabControl();
			foreach (string name in new[] { "General", "Display", "Files", "Units" })
				tabs.TabPages.Add(new CommonTabPage(name));
			using (Form form = ShowIn(tabs))
			{
				List<string> moves = new List<string>();
				// The handler receives from and to indices, so "3>1" means the page at 3 was moved
				// to 1.
				tabs.TabPageReordered += (from, to) => moves.Add(from + ">" + to);
				CommonTabHeader header = (CommonTabHeader)tabs.Controls[1];
				System.Func<Point, int> hit = pt => header.HitTest(pt.X, pt.Y);
				Point units = HeaderOf(hit, 3), display = HeaderOf(hit, 1);

				// Dropping Units (3) on Display's header inserts it at 1 and shifts Display and
				// Files right: General, Units, Display, Files. The moved page becomes selected and
				// shown, and the page now at 2 is hidden.
				UserInput.Drag(header, MouseButtons.Left, units, display);
				Assert.Equal(new[] { "3>1" }, moves);
				Assert.Equal("Units", tabs.TabPages[1].Text);
				Assert.Equal(1, tabs.SelectedIndex);
				Assert.True(tabs.TabPages[1].Visible);
				Assert.False(tabs.TabPages[2].Visible);

				// The first page never moves, and a header dropped on its own place stays.
				UserInput.Drag(header, MouseButtons.Left, HeaderOf(hit, 0), HeaderOf(hit, 2));
				UserInput.Drag(header, MouseButtons.Left, HeaderOf(hit, 2), HeaderOf(hit, 2));
				Assert.Equal(new[] { "3>1" }, moves);
				Assert.Equal(new[] { "General", "Units", "Display", "Files" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text, tabs.TabPages[2].Text, tabs.TabPages[3].Text });
			}
		}

		[Fact]
		public void OldControlMenuMovesTheClickedPage()
		{
			OldCommonTabControl tabs = new OldCommonTabControl();
			foreach (string name in new[] { "General", "Display", "Files" })
				tabs.TabPages.Add(new CommonTabPage(name));
			using (Form form = ShowIn(tabs))
			{
				CommonTabHeader header = (CommonTabHeader)tabs.Controls[1];
				// A left click on Display's header records index 1 as the clicked page.
				Point display = HeaderOf(pt => header.HitTest(pt.X, pt.Y), 1);
				UserInput.Mouse(header, "Down", MouseButtons.Left, display.X, display.Y);
				UserInput.Mouse(header, "Up", MouseButtons.Left, display.X, display.Y);
				Assert.Equal(1, tabs.ClickedTabPageIndex);

				// Move right from 1 gives General, Files, Display, and the moved page stays
				// selected at 2.
				tabs.MoveRightMenuItem.PerformClick();
				Assert.Equal("Display", tabs.TabPages[2].Text);
				Assert.Equal(2, tabs.SelectedIndex);
				// The clicked index stays 1, now the page "Files".
				tabs.MoveLeftMenuItem.PerformClick();
				// Moving index 1 (Files) left puts it first and selects it: Files, General,
				// Display.
				Assert.Equal("Files", tabs.TabPages[0].Text);
				Assert.Equal(0, tabs.SelectedIndex);
				// Close removes index 1, now General, leaving Files and Display.
				tabs.CloseMenuItem.PerformClick();
				Assert.Equal(new[] { "Files", "Display" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text });
			}
		}

		[Fact]
		public void APageAddedToTheShownEmptyControlIsSelectedAndDrawn()
		{
			CommonTabControl tabs = new CommonTabControl();
			using (Form form = ShowIn(tabs))
			{
				// Collects exceptions that reach Application.ThreadException while the first page
				// is added and drawn; the finally block removes the handler so it does not outlive
				// this test.
				List<System.Exception> errors = new List<System.Exception>();
				System.Threading.ThreadExceptionEventHandler failed = (s, e) => errors.Add(e.Exception);
				Application.ThreadException += failed;
				try
				{
					tabs.TabPages.Add(new CommonTabPage("Layers"));
					// DoEvents runs the pending layout and paint, so an error in drawing the new
					// page surfaces here.
					Application.DoEvents();
				}
				finally
				{
					Application.ThreadException -= failed;
				}
				Assert.Empty(errors);
				Assert.Equal("Layers", tabs.SelectedTab.Text);
			}
		}

		[Fact]
		public void OldControlDragReleasedOffTheHeaderRowOnlySelectsThePage()
		{
			OldCommonTabControl tabs = new OldCommonTabControl();
			foreach (string name in new[] { "General", "Display", "Files" })
				tabs.TabPages.Add(new CommonTabPage(name));
			// Reordering is switched on so the drag below does start; the test then shows that
			// releasing off the header row still makes no move.
			tabs.IsAllowReorder = true;
			using (Form form = ShowIn(tabs))
			{
				List<string> moves = new List<string>();
				tabs.TabPageReordered += (from, to) => moves.Add(from + ">" + to);
				CommonTabHeader header = (CommonTabHeader)tabs.Controls[1];
				Point display = HeaderOf(pt => header.HitTest(pt.X, pt.Y), 1);

				// Along the row, which starts the drag, then down over the page.
				UserInput.Mouse(header, "Down", MouseButtons.Left, display.X, display.Y);
				UserInput.Mouse(header, "Move", MouseButtons.Left, display.X + 30, display.Y);
				// y = 150 is below the header row, over the page area; a release there raises no
				// reorder, leaves Display at 1, and only selects it as a click would.
				UserInput.Mouse(header, "Move", MouseButtons.Left, display.X + 30, 150);
				UserInput.Mouse(header, "Up", MouseButtons.Left, display.X + 30, 150);
				Assert.Empty(moves);
				Assert.Equal("Display", tabs.TabPages[1].Text);
				Assert.Equal(1, tabs.SelectedIndex);
				Assert.True(tabs.TabPages[1].Visible);
			}
		}

		[Fact]
		public void OldControlMenuClosesAPageLeftOfTheSelectedOne()
		{
			OldCommonTabControl tabs = new OldCommonTabControl();
			foreach (string name in new[] { "General", "Display", "Files", "Units" })
				tabs.TabPages.Add(new CommonTabPage(name));
			using (Form form = ShowIn(tabs))
			{
				CommonTabHeader header = (CommonTabHeader)tabs.Controls[1];
				Point display = HeaderOf(pt => header.HitTest(pt.X, pt.Y), 1);
				UserInput.Mouse(header, "Down", MouseButtons.Left, display.X, display.Y);
				UserInput.Mouse(header, "Up", MouseButtons.Left, display.X, display.Y);
				// The clicked page stays 1 (Display) while the selection moves to 2 (Files), so
				// the close below acts on a page left of the selected one.
				tabs.SelectedIndex = 2;

				// Removing index 1 shifts Files to 1; the selection stays with Files and its page
				// stays visible, while Units, now at 2, is hidden.
				tabs.CloseMenuItem.PerformClick();
				Assert.Equal(new[] { "General", "Files", "Units" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text, tabs.TabPages[2].Text });
				Assert.Equal("Files", tabs.SelectedTab.Text);
				Assert.True(tabs.TabPages[1].Visible);
				Assert.False(tabs.TabPages[2].Visible);
			}
		}
	}
}

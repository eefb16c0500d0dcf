/*
 * Places each custom control on a plain form that is shown, drives it as a user would through
 * simulated keys, mouse events, clicks and combo box commits, then checks the value, layout or
 * record of callbacks that follows. ShowIn builds and shows the host form and pumps pending
 * messages, so the controls have handles and a first layout before any input arrives; the tests
 * that use it dispose the form in a using block. Protected handlers are reached by name, through
 * UserInput or through reflection. The class has no collection attribute and takes no program
 * fixture.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>The simple controls the CustomControls example shows, each doing its job on user input.</summary>
	public class SimpleControlsTests
	{
		static Form ShowIn(params Control[] controls)
		{
			// 500 by 400 leaves room for the largest placement here, the row at x 250 that is 200
			// wide.
			Form form = new Form { ClientSize = new Size(500, 400) };
			form.Controls.AddRange(controls);
			form.Show();
			// Lets the show and layout messages be handled before the test sends input.
			Application.DoEvents();
			return form;
		}

		static void Key(Control control, Keys key)
		{
			// Raises the protected OnKeyDown by its name, as a key press on the control would.
			UserInput.Raise(control, "OnKeyDown", new KeyEventArgs(key));
		}

		/// <summary>What a choice in a combo box's list raises.</summary>
		static void Commit(ComboBox box)
		{
			// In WinForms, setting SelectedIndex from code does not raise
			// SelectionChangeCommitted, so the protected handler is invoked directly.
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(box, new object[] { System.EventArgs.Empty });
		}

		[Fact]
		public void SearchBoxShowsItsHintWhenEmptyAndAsksForNamesStartingWithTheText()
		{
			SearchTextBox search = new SearchTextBox { BackgroundString = "Search layers" };
			// Left alone, the box hands the focus on to the next control and shows its hint.
			using (Form form = ShowIn(search, new TextBox()))
			{
				TextBox box = search.Controls.OfType<TextBox>().Single();
				List<string> searches = new List<string>();
				// Records the search string on each change, including changes made from code.
				search.SearchStringChanged += delegate { searches.Add(search.SearchString); };
				Assert.Equal("Search layers", box.Text);
				Assert.Equal("", search.SearchString);

				// Typed text gets a star appended: "wal" asks for "wal*".
				box.Text = "wal";
				Assert.Equal("wal*", search.SearchString);
				// Emptied by the user: a search for everything.
				box.Text = "";
				Assert.Equal("*", search.SearchString);
				// Set from code with a trailing star, the search appears in the box without the
				// star.
				search.SearchString = "doors*";
				Assert.Equal("doors", box.Text);

				// The image button empties the search; the box shows the hint again and an empty
				// search is recorded.
				search.Controls.OfType<ImageButton>().Single().PerformClick();
				Assert.Equal("Search layers", box.Text);
				Assert.Equal(new[] { "wal*", "*", "doors*", "" }, searches);
			}
		}

		[Fact]
		public void ResetBoxShowsItsButtonOnlyWithTextAndTheButtonEmptiesIt()
		{
			ResetTextBox name = new ResetTextBox { Width = 200 };
			using (Form form = ShowIn(name))
			{
				Button clear = name.Controls.OfType<Button>().Single();
				// The clear button is hidden while the box is empty and shown as soon as it holds
				// text.
				Assert.False(clear.Visible);
				name.Text = "Walls";
				Assert.True(clear.Visible);
				clear.PerformClick();
				Assert.Equal("", name.Text);
				Assert.False(clear.Visible);
			}
		}

		[Fact]
		public void SliderButtonStepsWithTheDragClampsAndTakesTypedValues()
		{
			// PixelSnap 2 makes 2 pixels of drag one step of the value.
			SliderButton slider = new SliderButton { Size = new Size(200, 24), Minimum = 0, Maximum = 100, PixelSnap = 2 };
			slider.Value = 50;
			using (Form form = ShowIn(slider))
			{
				// The drag also reads the pointer on the screen; it is kept away from the screen edges.
				Cursor.Position = new Point(300, 300);
				UserInput.Mouse(slider, "Down", MouseButtons.Left, 20, 10);
				// The first move only takes the start; each further 2 pixels are one step.
				UserInput.Mouse(slider, "Move", MouseButtons.Left, 20, 10);
				// 40 - 20 = 20 pixels is 10 steps, so 50 becomes 60.
				UserInput.Mouse(slider, "Move", MouseButtons.Left, 40, 10);
				Assert.Equal(60m, slider.Value);
				// 400 - 20 = 380 pixels is 190 steps, so 50 + 190 = 240, held at Maximum 100.
				UserInput.Mouse(slider, "Move", MouseButtons.Left, 400, 10);
				Assert.Equal(100m, slider.Value);
				// A right click during the drag puts the start value back.
				UserInput.Mouse(slider, "Down", MouseButtons.Right, 400, 10);
				Assert.Equal(50m, slider.Value);
				// Releases the left button to end the drag before text is typed.
				UserInput.Mouse(slider, "Up", MouseButtons.Left, 400, 10);

				TextBox box = slider.Controls.OfType<TextBox>().Single();
				// 250 typed and confirmed with Return is held at Maximum 100.
				box.Text = "250";
				Key(box, Keys.Return);
				Assert.Equal(100m, slider.Value);
				// Text that is not a number leaves the value at 100.
				box.Text = "many";
				Key(box, Keys.Return);
				Assert.Equal(100m, slider.Value);
			}
		}

		[Fact]
		public void VariationBoltTurnsTheVariationAndItsNumberOnAndOff()
		{
			VariationButton variation = new VariationButton();
			using (Form form = ShowIn(variation))
			{
				Button bolt = variation.Controls.OfType<Button>().Single();
				NumericUpDown amount = variation.Controls.OfType<NumericUpDown>().Single();
				// The variation starts on, so the first click turns it off and disables the
				// number.
				bolt.PerformClick();
				Assert.False(variation.VariationState);
				Assert.False(amount.Enabled);
				bolt.PerformClick();
				Assert.True(variation.VariationState);
				Assert.True(amount.Enabled);
			}
		}

		[Fact]
		public void ComboMenuRunsTheChosenEntrySkipsTheSeparatorAndDropsTheCommand()
		{
			ComboDropDownMenu menu = new ComboDropDownMenu();
			List<string> run = new List<string>();
			foreach (ComboDropdownMenuItem item in new ComboDropdownMenuItem[] { new ComboDropdownMenuItem("Icons"),
				new ComboDropdownMenuItem("List"), new ComboDropDownMenuSeparatorItem(), new ComboDropDownCommandMenuItem("Icon size") })
			{
				// Each entry's Click records its text, so run shows which entries ran.
				item.Click += delegate { run.Add(item.Text); };
				menu.CommonItems.Add(item);
			}
			// Chosen before the form is shown; the record below holds no "Icons", so this choice
			// ran nothing.
			menu.SelectedIndex = 0;
			using (Form form = ShowIn(menu))
			{
				// With the list closed, Down steps onto the separator and goes on to the next entry
				// that may stay chosen; the command may not, so the step ends where it began.
				menu.SelectedIndex = 1;
				Key(menu, Keys.Down);
				Assert.Equal(1, menu.SelectedIndex);

				// From the open list the command runs, and the entry chosen before is back.
				menu.DroppedDown = true;
				menu.SelectedIndex = 3;
				// Stands in for the user picking entry 3, the command, from the open list.
				Commit(menu);
				menu.DroppedDown = false;
				Assert.Equal(1, menu.SelectedIndex);
				// "List" appears once, followed by the command's run.
				Assert.Equal(new[] { "List", "Icon size" }, run);
			}
		}

		[Fact]
		public void ComboMenuWheeledUpwardsSkipsTheSeparatorToTheEntryAboveIt()
		{
			ComboDropDownMenu menu = new ComboDropDownMenu();
			foreach (ComboDropdownMenuItem item in new ComboDropdownMenuItem[] { new ComboDropdownMenuItem("Icons"),
				new ComboDropDownMenuSeparatorItem(), new ComboDropdownMenuItem("List"), new ComboDropdownMenuItem("Details") })
				menu.CommonItems.Add(item);
			// Starts on "Details" at index 3.
			menu.SelectedIndex = 3;
			using (Form form = ShowIn(menu))
			{
				// Two steps of the wheel turned away from the user, with the list closed.
				UserInput.Raise(menu, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 5, 5, 120));
				UserInput.Raise(menu, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 5, 5, 120));
				// 3 goes to "List" at 2, then skips the separator at 1 and lands on "Icons" at 0.
				Assert.Equal(0, menu.SelectedIndex);
			}
		}

		[Fact]
		public void MenuPanelMarksTheEntryUnderThePointerAndRunsTheClickedOne()
		{
			MenuPanel menu = new MenuPanel { Width = 200 };
			List<string> run = new List<string>();
			foreach (string text in new[] { "Copy", "Paste", "Delete" })
				menu.Items.Add(new MenuPanelItem(text, null, delegate { run.Add(text); }, Keys.None));
			using (Form form = ShowIn(menu))
			{
				// The panel is as high as its entries, 25 pixels each.
				Assert.Equal(75, menu.Height);
				// y 30 falls in 25 to 49, the second entry.
				UserInput.Mouse(menu, "Move", MouseButtons.None, 50, 30);
				Assert.Equal("Paste", menu.Items.SelectedItem.Text);
				// y 60 falls in 50 to 74, the third entry, and only that one runs.
				UserInput.Mouse(menu, "Click", MouseButtons.Left, 50, 60);
				Assert.Equal(new[] { "Delete" }, run);
				// Once the pointer leaves, no entry stays marked.
				UserInput.Raise(menu, "OnMouseLeave", System.EventArgs.Empty);
				Assert.Null(menu.Items.SelectedItem);
			}
		}

		[Fact]
		public void VisualMenuSharesItsHeightAmongItsItemsAndRunsTheClickedOne()
		{
			VisualMenuPanel visual = new VisualMenuPanel { Size = new Size(200, 150) };
			List<string> run = new List<string>();
			foreach (string name in new[] { "New", "Open", "Recent" })
			{
				VisualMenuPanelItem item = new VisualMenuPanelItem { MenuName = name };
				item.ItemClick += delegate { run.Add(item.MenuName); };
				visual.MenuItems.Add(item);
			}
			using (Form form = ShowIn(visual))
			{
				visual.PerformLayout();
				// 150 shared by three items gives 50 each.
				Assert.Equal(new[] { 50, 50, 50 }, visual.MenuItems.Select(i => i.Height));
				// Giving the panel focus selects its first item.
				visual.Select();
				Assert.Same(visual.MenuItems[0], visual.SelectedItem);
				// The click goes to the third item's own control and raises its ItemClick.
				UserInput.Mouse(visual.MenuItems[2], "Click", MouseButtons.Left, 10, 10);
				Assert.Equal(new[] { "Recent" }, run);
			}
		}

		[Fact]
		public void GroupBoxShowsThePickedPanelAndFoldsToItsHeader()
		{
			CommonGroupBox group = new CommonGroupBox { Size = new Size(300, 170), Caption = "Menus" };
			Panel one = new Panel { Name = "One" }, two = new Panel { Name = "Two" };
			group.AddPanel(one);
			group.AddPanel(two);
			using (Form form = ShowIn(group))
			{
				ComboBox pick = group.Controls.OfType<ComboBox>().Single();
				// Index 1 is panel "Two"; the commit makes the group act on the choice.
				pick.SelectedIndex = 1;
				Commit(pick);
				// In WinForms, a lower child index means a place further to the front, so "Two"
				// now lies in front of "One".
				Assert.True(group.Controls.GetChildIndex(two) < group.Controls.GetChildIndex(one));

				Button fold = group.Controls.OfType<Button>().Single();
				fold.PerformClick();
				Assert.True(group.Collapsed);
				// Folded, the group keeps only its header: the combo box's height plus 3.
				Assert.Equal(pick.Height + 3, group.Height);
				Assert.False(two.Visible);
				fold.PerformClick();
				// Unfolding restores the full 170 and shows the picked panel again.
				Assert.Equal(170, group.Height);
				Assert.True(two.Visible);
			}
		}

		[Fact]
		public void ResizablePanelFollowsADragOfItsEdgeDownToItsMinimum()
		{
			ResizablePanel panel = new ResizablePanel { Location = new Point(10, 10), Size = new Size(200, 100) };
			panel.BorderWidth = new BorderWidth(6);
			panel.MinimumWidth = 80;
			panel.MinimumHeight = 60;
			using (Form form = ShowIn(panel))
			{
				// x 197 lies within 6 pixels of the right edge at 200; a drag of 60 pixels gives a
				// width of 260.
				UserInput.Drag(panel, MouseButtons.Left, new Point(197, 50), new Point(257, 50));
				Assert.Equal(new Size(260, 100), panel.Size);
				// y 97 lies within 6 pixels of the bottom edge at 100; a drag of 97 pixels up
				// would leave 3, which is held at MinimumHeight 60.
				UserInput.Drag(panel, MouseButtons.Left, new Point(130, 97), new Point(130, 0));
				Assert.Equal(new Size(260, 60), panel.Size);
				// A drag inside the border moves nothing.
				UserInput.Drag(panel, MouseButtons.Left, new Point(100, 30), new Point(20, 20));
				Assert.Equal(new Size(260, 60), panel.Size);
			}
		}

		[Fact]
		public void APushButtonWithADialogResultClosesItsDialogWithIt()
		{
			using (Form dialog = new Form())
			{
				// A PushButton with DialogResult OK, the only control on the dialog.
				dialog.Controls.Add(new PushButton { Text = "OK", DialogResult = DialogResult.OK });
				DialogResult result = DialogResult.None;
				// ShowDialog blocks inside Run while the step clicks the button; the result it
				// returns is kept.
				ModalSteps.Run(() => result = dialog.ShowDialog(),
					ModalSteps.On<Form>(f => UserInput.Find<PushButton>(f).PerformClick()));
				Assert.Equal(DialogResult.OK, result);
			}
		}

		[Fact]
		public void SearchBoxTakesASearchBeforeItIsPlacedOnAForm()
		{
			// Never placed on a form, so the using block disposes it.
			using (SearchTextBox search = new SearchTextBox { BackgroundString = "Search layers" })
			{
				// The search comes back just as set, star included.
				search.SearchString = "doors*";
				Assert.Equal("doors*", search.SearchString);
			}
		}

		[Fact]
		public void SliderButtonKeepsItsValueWhenANumberTooLongIsTyped()
		{
			SliderButton slider = new SliderButton { Size = new Size(200, 24), Minimum = 0, Maximum = 100 };
			slider.Value = 50;
			using (Form form = ShowIn(slider))
			{
				TextBox box = slider.Controls.OfType<TextBox>().Single();
				// One followed by 30 zeros is 10^30, above the largest decimal value of about 7.9
				// × 10^28. The value stays 50 instead of being held at Maximum 100.
				box.Text = "1" + new string('0', 30);
				Key(box, Keys.Return);
				Assert.Equal(50m, slider.Value);
			}
		}

		[Fact]
		public void AutoLayoutPanelLeavesTheSpanBelowAChildPlacedAtItsTopToTheOthers()
		{
			// A child with no anchor, placed at the top by its own location, is followed by a child
			// docked to the bottom and by the rubber child, which takes the span between them.
			AutoLayoutPanel column = new AutoLayoutPanel(AutoLayoutPanelStyle.Column) { Size = new Size(200, 200) };
			AutoLayoutPanel header = new AutoLayoutPanel(AutoLayoutPanelStyle.Row), footer = new AutoLayoutPanel(AutoLayoutPanelStyle.Row),
				fill = new AutoLayoutPanel(AutoLayoutPanelStyle.Row);
			column.AddControl(header);
			// The hints are set after the child is added; this child has no anchor.
			header.LocationHint = new Point(0, 0);
			header.SizeHint = new Size(200, 30);
			column.AddControlLeftRightBottom(footer, 20);
			column.AddControlLeftRightTopBottom(fill);
			// The same in a row, across.
			AutoLayoutPanel row = new AutoLayoutPanel(AutoLayoutPanelStyle.Row) { Location = new Point(250, 0), Size = new Size(200, 100) };
			AutoLayoutPanel left = new AutoLayoutPanel(AutoLayoutPanelStyle.Column), rest = new AutoLayoutPanel(AutoLayoutPanelStyle.Column);
			row.AddControl(left);
			left.LocationHint = new Point(0, 0);
			left.SizeHint = new Size(50, 100);
			row.AddControlLeftRightTopBottom(rest);
			using (Form form = ShowIn(column, row))
			{
				// The column starts 4 pixels down.
				Assert.Equal(new Rectangle(0, 180, 200, 20), footer.Bounds);
				// The fill starts below the header at 4 + 30 = 34 and ends at the footer's top, so
				// it is 180 - 34 = 146 high.
				Assert.Equal(new Rectangle(0, 34, 200, 146), fill.Bounds);
				// Across the row, the rest starts after the 50-wide left child, is 200 - 50 = 150
				// wide and keeps the full 100 height, with no 4-pixel offset.
				Assert.Equal(new Rectangle(50, 0, 150, 100), rest.Bounds);
			}
		}

		[Fact]
		public void AutoLayoutPanelAppendsOnTheBottomARowOfTheGivenWidth()
		{
			AutoLayoutPanel column = new AutoLayoutPanel(AutoLayoutPanelStyle.Column) { Size = new Size(200, 200) };
			AutoLayoutPanel ok = new AutoLayoutPanel(AutoLayoutPanelStyle.Row), note = new AutoLayoutPanel(AutoLayoutPanelStyle.Row);
			// An int width is taken in pixels: 80.
			column.AppendOnBottom(ok, 80);
			// A float width is a share of the panel: 0.25 of 200 is 50. Each appended row sits
			// above the one before, at 200 minus twice the row height.
			column.AppendOnBottom(note, 0.25f);
			using (Form form = ShowIn(column))
			{
				int height = UIInfo.RowHeight(1);
				Assert.Equal(new Rectangle(0, 200 - height, 80, height), ok.Bounds);
				Assert.Equal(new Rectangle(0, 200 - 2 * height, 50, height), note.Bounds);
			}
		}

		[Fact]
		public void AutoLayoutPanelKeepsAChildWithoutAnAnchorWhenTheRubberChildIsSet()
		{
			AutoLayoutPanel column = new AutoLayoutPanel(AutoLayoutPanelStyle.Column) { Size = new Size(200, 200) };
			AutoLayoutPanel top = new AutoLayoutPanel(AutoLayoutPanelStyle.Row), loose = new AutoLayoutPanel(AutoLayoutPanelStyle.Row),
				bottom = new AutoLayoutPanel(AutoLayoutPanelStyle.Row);
			column.AddControlLeftRightTop(top, 30);
			column.AddControl(loose);
			column.AddControlLeftRightBottom(bottom, 20);
			using (Form form = ShowIn(column))
			{
				// The rubber child is chosen only after the panel is shown.
				column.SetRubberControl(top);
				Assert.Equal(3, column.Controls.Count);
				Assert.Contains(loose, column.Controls.Cast<Control>());
				Assert.Same(top, column.Controls[column.RubberIndex]);
				// The bottom child keeps its bottom anchor and gains no top anchor.
				Assert.True(bottom.TestFlag(AutoLayoutControlFlags.AnchorBottom) && !bottom.TestFlag(AutoLayoutControlFlags.AnchorTop));
			}
		}

		[Fact]
		public void AutoLayoutPanelGetsThePressAndTheReleaseOnItsLabel()
		{
			AutoLayoutPanel column = new AutoLayoutPanel(AutoLayoutPanelStyle.Column) { Size = new Size(200, 200) };
			V12Label label = new V12Label { Text = "Name" };
			// The label takes one row height at the top of the column.
			column.AddControlLeftRightTop(label, UIInfo.RowHeight(1));
			List<string> seen = new List<string>();
			column.MouseDown += delegate { seen.Add("down"); };
			column.MouseUp += delegate { seen.Add("up"); };
			using (Form form = ShowIn(column))
			{
				// A press and a release on the label reach the column's MouseDown and MouseUp
				// handlers, in that order.
				UserInput.Mouse(label, "Down", MouseButtons.Left, 10, 5);
				UserInput.Mouse(label, "Up", MouseButtons.Left, 10, 5);
				Assert.Equal(new[] { "down", "up" }, seen);
			}
		}
	}
}

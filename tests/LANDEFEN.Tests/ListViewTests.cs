/*
 * Puts a CommonListView in a plain form and drives it with events raised through UserInput. The
 * tests cover selection by click and keys, F2 renaming, drag band selection, the layouts of the
 * view modes, and clicks on item buttons. Item is a minimal content item with a 32 pixel image,
 * and ButtonItem adds one button whose tooltip is the item's name. ShowList builds a list with the
 * icon-text and one-column modes, fills it, shows it and lets pending messages run. The class is
 * not in the "Program" collection and uses no program fixture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls.CommonListView;
using Xunit;

namespace LANDEFEN.Tests
{
	public class ListViewTests
	{
		class Item : AContentItem
		{
			/// <summary>
			/// The image matches the single 32 by 32 icon size the lists use.
			/// </summary>
			Image mImage = new Bitmap(32, 32);
			public Item(CommonListView parent, string name) : base(parent) { ItemName = name; }
			public override Image ItemImage { get { return mImage; } set { mImage = value; } }
		}

		class ButtonItem : Item, IButtonItem
		{
			public ButtonItem(CommonListView parent, string name) : base(parent, name)
			{
				// The tooltip carries the item's name, which the button click test uses to tell
				// which item's button was reported.
				Buttons.Add(new ButtonInfo { ButtonText = "Use", ButtonSize = new Size(50, 20), ButtonFont = parent.Font, ToolTipText = name });
			}
			public List<ButtonInfo> Buttons { get; } = new List<ButtonInfo>();
		}

		/// <summary>One row per item, with the item's button at its right end.</summary>
		class ButtonRowsDesc : AViewModeDesc
		{
			public override string ID { get { return "Button rows"; } }
			public override string UIName { get { return "Button rows"; } }
			/// <summary>
			/// This mode pairs a one-column layout with rows that draw text beside the icon and the
			/// item's buttons.
			/// </summary>
			public override ACommonListViewUI GetCommListViewUI(CommonListView parent) { return new OneColumnUI(parent); }
			public override AItemViewUI GetItemViewUI(CommonListView parent) { return new TextBesideIconButtonItemUI(parent); }
		}

		static CommonListView ShowList(Form form, params string[] names)
		{
			// LabelEdit makes F2 renaming possible, and MultiSelect lets the drag band select more
			// than one item.
			CommonListView list = new CommonListView { Dock = DockStyle.Fill, LabelEdit = true, MultiSelect = true };
			list.ViewModes.Add(new IconTextModeDesc());
			list.ViewModes.Add(new OneColumnIconTextModeDesc());
			list.IconSizes.Add(new Size(32, 32));
			list.IconSizes.SelectedIndex = 0;
			// Index 0 is the icon-text mode, so items flow along a row.
			list.ViewModes.SelectedIndex = 0;
			foreach (string name in names)
				list.Items.Add(new Item(list, name));
			form.ClientSize = new Size(400, 300);
			form.Controls.Add(list);
			form.Show();
			// DoEvents lets the pending layout and paint messages run before the tests read item
			// bounds.
			Application.DoEvents();
			return list;
		}

		static void Key(Control control, Keys key)
		{
			// A key press is simulated as a key down followed by a key up, raised on the list's
			// protected handlers.
			UserInput.Raise(control, "OnKeyDown", new KeyEventArgs(key));
			UserInput.Raise(control, "OnKeyUp", new KeyEventArgs(key));
		}

		static string[] Selected(CommonListView list)
		{
			return list.SelectedItems.Select(i => i.ItemName).ToArray();
		}

		[Fact]
		public void ItemsAreSelectedByClickAndKeysAndRenamedWithF2()
		{
			using (Form form = new Form())
			{
				CommonListView list = ShowList(form, "Walls", "Doors", "Windows", "Text");
				int changes = 0;
				list.SelectedIndexChanged += delegate { changes++; };
				// A new name that another item already has is refused with BackEdit, so the edit
				// box stays open.
				list.ItemRenaming += e => { if (list.Items.Any(i => i != e.Item && i.ItemName == e.NewName)) e.RenameAction = RenameAction.BackEdit; };

				Rectangle doors = list.GetItemBound(list.Items[1]);
				// The click lands in the middle of the bound of Doors, the second item.
				Point middle = new Point(doors.Left + doors.Width / 2, doors.Top + doors.Height / 2);
				UserInput.Mouse(list, "Down", MouseButtons.Left, middle.X, middle.Y);
				UserInput.Mouse(list, "Up", MouseButtons.Left, middle.X, middle.Y);
				Assert.Equal(new[] { "Doors" }, Selected(list));
				Key(list, Keys.Right);
				Assert.Equal(new[] { "Windows" }, Selected(list));
				// Two changes are counted: one for the click and one for the Right key.
				Assert.Equal(2, changes);

				Key(list, Keys.F2);
				TextBox box = list.Controls.OfType<TextBox>().Single();
				Assert.True(box.Visible);
				Assert.Equal("Windows", box.Text);
				// The edit box must be at least as tall as its font.
				Assert.True(box.Height >= box.Font.Height);
				// A name another item has is sent back for editing.
				box.Text = "Text";
				UserInput.Raise(box, "OnKeyPress", new KeyPressEventArgs('\r'));
				Assert.True(box.Visible);
				Assert.Equal("Windows", list.Items[2].ItemName);
				Assert.Equal("Windows", box.SelectedText);
				// Typed over the selected name.
				box.SelectedText = "Glass";
				UserInput.Raise(box, "OnKeyPress", new KeyPressEventArgs('\r'));
				Assert.False(box.Visible);
				Assert.Equal("Glass", list.Items[2].ItemName);
			}
		}

		[Fact]
		public void OneRowModeKeepsTheItemsInARowThatScrollsSideways()
		{
			using (Form form = new Form())
			{
				CommonListView list = ShowList(form, Enumerable.Range(1, 12).Select(i => "Layer " + i).ToArray());
				list.ViewModes.Add(new OneRowIconTextModeDesc());
				// Index 2 is the one-row mode, added after the two modes ShowList puts in.
				list.ViewModes.SelectedIndex = 2;
				Application.DoEvents();
				Rectangle last = list.GetItemBound(list.Items[11]);
				Assert.All(list.Items, i => Assert.Equal(last.Top, list.GetItemBound(i).Top));
				Assert.True(last.Right > list.ClientSize.Width);
				Assert.True(list.HScrollBar.Visible);

				// End picks the last item and scrolls it into view.
				Key(list, Keys.End);
				Assert.Equal(new[] { "Layer 12" }, Selected(list));
				// After End, the last item's right edge lies inside the client area.
				Assert.InRange(list.GetItemBound(list.Items[11]).Right, 0, list.ClientSize.Width);
			}
		}

		[Fact]
		public void ButtonViewReportsAClickReleasedOnTheButtonOfThePressedItem()
		{
			using (Form form = new Form())
			{
				CommonListView list = new CommonListView { Dock = DockStyle.Fill };
				list.ViewModes.Add(new ButtonRowsDesc());
				list.IconSizes.Add(new Size(32, 32));
				list.IconSizes.SelectedIndex = 0;
				list.ViewModes.SelectedIndex = 0;
				foreach (string name in new[] { "Walls", "Doors" })
					list.Items.Add(new ButtonItem(list, name));
				form.ClientSize = new Size(400, 300);
				form.Controls.Add(list);
				form.Show();
				Application.DoEvents();
				TextBesideIconButtonItemUI rows = (TextBesideIconButtonItemUI)list.ActiveViewMode.ItemViewUI;
				List<string> clicked = new List<string>();
				rows.ListViewItemButtonClicked += (s, e) => clicked.Add(e.ButtonInfo.ToolTipText);
				Func<int, Point> buttonOf = i =>
				{
					// The first button of item i is found inside that item's row, and its centre
					// is returned.
					Rectangle b = rows.GetItemButtonBound(list.GetItemBound(list.Items[i]), (IButtonItem)list.Items[i], 0);
					return new Point(b.Left + b.Width / 2, b.Top + b.Height / 2);
				};
				// This point is 60 pixels right of and 10 down from the top left of Doors, on its
				// text and away from its button.
				Point text = list.GetItemBound(list.Items[1]).Location + new Size(60, 10);

				Action<Point, Point> click = (down, up) =>
				{
					UserInput.Mouse(list, "Down", MouseButtons.Left, down.X, down.Y);
					UserInput.Mouse(list, "Up", MouseButtons.Left, up.X, up.Y);
				};
				// Only a press and release on the same item's button counts. Of the four clicks,
				// the first reports Doors and the last reports Walls.
				click(buttonOf(1), buttonOf(1));
				// Released beside the button, or on the button of another item: no click.
				click(buttonOf(1), text);
				click(text, buttonOf(0));
				click(buttonOf(0), buttonOf(0));
				Assert.Equal(new[] { "Doors", "Walls" }, clicked);
			}
		}

		[Fact]
		public void ViewModesLayTheItemsOutAndEmptySpaceDragSelects()
		{
			using (Form form = new Form())
			{
				CommonListView list = ShowList(form, "Walls", "Doors", "Windows");
				Func<int, Rectangle> bound = i => list.GetItemBound(list.Items[i]);
				// Icons with text flow along a row.
				Assert.Equal(bound(0).Top, bound(1).Top);
				Assert.True(bound(1).Left >= bound(0).Right);

				// A drag from the empty space below selects the items the band covers.
				UserInput.Drag(list, MouseButtons.Left, new Point(bound(1).Left + 2, 280), new Point(bound(2).Right - 2, bound(2).Top + 5));
				// The names are sorted, so the order in which the items were selected does not
				// matter.
				Assert.Equal(new[] { "Doors", "Windows" }, Selected(list).OrderBy(n => n));

				int modeChanges = 0;
				list.ActiveViewModeChanged += delegate { modeChanges++; };
				// Index 1 is the one-column mode, and switching to it raises ActiveViewModeChanged
				// once.
				list.ViewModes.SelectedIndex = 1;
				Application.DoEvents();
				Assert.Equal(1, modeChanges);
				// One column: each item under the one before; the selection stays.
				Assert.Equal(bound(0).Left, bound(1).Left);
				Assert.True(bound(1).Top >= bound(0).Bottom);
				Assert.Equal(2, list.SelectedItems.Count);
			}
		}
	}
}

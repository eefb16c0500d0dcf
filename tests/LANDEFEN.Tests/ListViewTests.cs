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
			Image mImage = new Bitmap(32, 32);
			public Item(CommonListView parent, string name) : base(parent) { ItemName = name; }
			public override Image ItemImage { get { return mImage; } set { mImage = value; } }
		}

		static CommonListView ShowList(Form form, params string[] names)
		{
			CommonListView list = new CommonListView { Dock = DockStyle.Fill, LabelEdit = true, MultiSelect = true };
			list.ViewModes.Add(new IconTextModeDesc());
			list.ViewModes.Add(new OneColumnIconTextModeDesc());
			list.IconSizes.Add(new Size(32, 32));
			list.IconSizes.SelectedIndex = 0;
			list.ViewModes.SelectedIndex = 0;
			foreach (string name in names)
				list.Items.Add(new Item(list, name));
			form.ClientSize = new Size(400, 300);
			form.Controls.Add(list);
			form.Show();
			Application.DoEvents();
			return list;
		}

		static void Key(Control control, Keys key)
		{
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
				list.ItemRenaming += e => { if (list.Items.Any(i => i != e.Item && i.ItemName == e.NewName)) e.RenameAction = RenameAction.BackEdit; };

				Rectangle doors = list.GetItemBound(list.Items[1]);
				Point middle = new Point(doors.Left + doors.Width / 2, doors.Top + doors.Height / 2);
				UserInput.Mouse(list, "Down", MouseButtons.Left, middle.X, middle.Y);
				UserInput.Mouse(list, "Up", MouseButtons.Left, middle.X, middle.Y);
				Assert.Equal(new[] { "Doors" }, Selected(list));
				Key(list, Keys.Right);
				Assert.Equal(new[] { "Windows" }, Selected(list));
				Assert.Equal(2, changes);

				Key(list, Keys.F2);
				TextBox box = list.Controls.OfType<TextBox>().Single();
				Assert.True(box.Visible);
				Assert.Equal("Windows", box.Text);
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
				Assert.Equal(new[] { "Doors", "Windows" }, Selected(list).OrderBy(n => n));

				int modeChanges = 0;
				list.ActiveViewModeChanged += delegate { modeChanges++; };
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

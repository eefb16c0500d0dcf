/*
 * Checks MultiStateTreeView's check logic through mouse clicks. ShowTree docks an expanded tree in
 * a shown form so every node gets painted. ClickBox then clicks at the point where a node's box
 * was last drawn. The tests cover an item's change carried up to its group, a group's change
 * carried down to its items, grey items that clicks cannot change, and a group whose change a
 * BeforeCheck listener cancels.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;
using CheckState = LANDEFEN.UI.CustomControls.CheckState;

namespace LANDEFEN.Tests
{
	public class MultiStateTreeTests
	{
		/// <summary>Clicks the node's check box where the tree last drew it: after the 10 pixel
		/// margin, the 9 pixel plus/minus and a 10 pixel gap; an item's box comes after its
		/// group's box and a 7 pixel gap.</summary>
		static void ClickBox(MultiStateTreeView tree, MultiStateTreeNode node)
		{
			// For a node drawn at X 20 with IsOneLevelNode set, x is 20 + 29 + 23 + 8 = 80;
			// without IsOneLevelNode it is 57. The final 8 moves the click past the box's left
			// edge.
			int x = node.NodeDrawnLocation.X + 29 + (node.IsOneLevelNode ? 23 : 0) + 8;
			UserInput.Mouse(tree, "Click", MouseButtons.Left, x, node.Bounds.Top + 10);
		}

		static MultiStateTreeView ShowTree(Form form, params MultiStateTreeNode[] groups)
		{
			MultiStateTreeView tree = new MultiStateTreeView();
			tree.Dock = DockStyle.Fill;
			tree.TitleNodeName = "Layers";
			tree.Nodes.AddRange(groups);
			tree.ExpandAll();
			form.Controls.Add(tree);
			form.Show();
			// Lets the form paint, which sets NodeDrawnLocation before any click position is
			// computed.
			Application.DoEvents();
			return tree;
		}

		[Fact]
		public void ClickingABoxChecksTheItemAndFoldsItIntoItsGroup()
		{
			MultiStateTreeNode doors = new MultiStateTreeNode("Doors", CheckState.PartiallyChecked);
			MultiStateTreeNode inner = new MultiStateTreeNode("Inner", CheckState.Checked);
			MultiStateTreeNode outer = new MultiStateTreeNode("Outer", CheckState.UnChecked);
			doors.Nodes.AddRange(new TreeNode[] { inner, outer });
			using (Form form = new Form())
			{
				MultiStateTreeView tree = ShowTree(form, doors);
				List<string> checks = new List<string>();
				tree.AfterCheck += (s, e) => checks.Add(e.Node.Text);

				ClickBox(tree, outer);
				Assert.Equal(CheckState.Checked, outer.CheckState);
				Assert.Equal(CheckState.Checked, doors.CheckState);
				// Outer's change is reported first, then Doors, whose items are now both checked.
				Assert.Equal(new[] { "Outer", "Doors" }, checks);

				// Clicking the fully checked group unchecks both of its items.
				ClickBox(tree, doors);
				Assert.Equal(CheckState.UnChecked, inner.CheckState);
				Assert.Equal(CheckState.UnChecked, outer.CheckState);
				// A click on the text, not the box, changes nothing.
				UserInput.Mouse(tree, "Click", MouseButtons.Left, outer.NodeDrawnLocation.X + 90, outer.Bounds.Top + 10);
				Assert.Equal(CheckState.UnChecked, outer.CheckState);

			}
		}

		[Fact]
		public void GreyItemsIgnoreClicksAndCountAsTheirSiblings()
		{
			MultiStateTreeNode notes = new MultiStateTreeNode("Notes", CheckState.UnChecked);
			MultiStateTreeNode text = new MultiStateTreeNode("Text", CheckState.UnChecked);
			MultiStateTreeNode locked = new MultiStateTreeNode("Locked", CheckState.GreyChecked);
			MultiStateTreeNode dims = new MultiStateTreeNode("Dims", CheckState.UnChecked);
			notes.Nodes.AddRange(new TreeNode[] { text, locked, dims });
			using (Form form = new Form())
			{
				MultiStateTreeView tree = ShowTree(form, notes);
				ClickBox(tree, locked);
				Assert.Equal(CheckState.GreyChecked, locked.CheckState);

				ClickBox(tree, text);
				// Only Text is checked so far, so the group is partial. Once Dims is checked too,
				// the group counts the grey Locked item as checked and becomes Checked.
				Assert.Equal(CheckState.PartiallyChecked, notes.CheckState);
				ClickBox(tree, dims);
				Assert.Equal(CheckState.Checked, notes.CheckState);

				// A group whose change a listener cancels keeps its state; the item still changes.
				tree.BeforeCheck += (s, e) => e.Cancel = e.Node == notes;
				// Text goes back to UnChecked, which alone would make the group partial, but the
				// group's change is cancelled and it stays Checked.
				ClickBox(tree, text);
				Assert.Equal(CheckState.UnChecked, text.CheckState);
				Assert.Equal(CheckState.Checked, notes.CheckState);
			}
		}
	}
}

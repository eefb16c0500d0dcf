/*
 * Checks the bindable lists. BindingList announces each edit before and after it happens, and a
 * Changing handler can refuse the edit. SelectionList and MultiSelectionList keep their selection
 * on the same items as edits move them.
 */
using System.Collections.Generic;
using System.Linq;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class ChangeListTests
	{
		[Fact]
		public void EditsAreAnnouncedBeforeAndAfterAndCanBeRefused()
		{
			BindingList<string> list = new BindingList<string>();
			List<string> heard = new List<string>();
			// Every swap is refused here: a cancelled edit gets no Changed event and leaves the
			// list as it was.
			list.BindingListChanging += (s, e) => { heard.Add("changing " + e.ListChangeType); e.Cancelled = e.ListChangeType == BindingListChangeTypes.Swaped; };
			list.BindingListChanged += (s, e) => heard.Add("changed " + e.ListChangeType + " " + (e.ListChangeType == BindingListChangeTypes.Moved ? e.From + ">" + e.To : e.AffectedIndex.ToString()));

			list.Add("a");
			list.Add("b");
			list.Insert(0, "c");
			// The list is c, a, b at this point; moving index 0 to 2 gives a, b, c.
			list.Move(0, 2);
			list.Swap(0, 1);
			Assert.True(list.Remove("b"));
			// Removing an item that is not there returns false and announces nothing, so heard
			// ends with Removed 1.
			Assert.False(list.Remove("x"));
			Assert.Equal(new[] { "a", "c" }, list.ToArray());
			Assert.Equal(new[] {
				"changing Appended", "changed Appended 0", "changing Appended", "changed Appended 1",
				"changing Inserted", "changed Inserted 0", "changing Moved", "changed Moved 0>2",
				"changing Swaped", "changing Removed", "changed Removed 1" }, heard);
		}

		[Fact]
		public void SelectionFollowsItsItem()
		{
			SelectionList<string> list = new SelectionList<string>();
			list.AddRange(new[] { "a", "b", "c", "d" });
			list.SelectedIndex = 2;
			// Insert moves c from index 2 to 3 and RemoveAt(0) moves it back to 2; the selected
			// index follows it each time.
			list.Insert(0, "x");
			Assert.Equal("c", list.SelectedItem);
			list.RemoveAt(0);
			Assert.Equal("c", list.SelectedItem);
			list.Move(2, 0);
			Assert.Equal("c", list.SelectedItem);
			list.Swap(0, 3);
			Assert.Equal("c", list.SelectedItem);
			list.Sort(string.CompareOrdinal);
			Assert.Equal("c", list.SelectedItem);
			// Removing the selected item selects the one that takes its place, or the new last.
			list.Remove("c");
			// After c is removed the list is a, b, d, so index 2 now holds d. Removing d leaves
			// two items, and the new last item, b, is selected.
			Assert.Equal("d", list.SelectedItem);
			list.Remove("d");
			Assert.Equal("b", list.SelectedItem);
			// With two items left, index 2 is out of range.
			Assert.Throws<System.IndexOutOfRangeException>(() => list.SelectedIndex = 2);
			list.Clear();
			Assert.Equal(-1, list.SelectedIndex);
		}

		[Fact]
		public void MultipleSelectionFollowsItsItems()
		{
			MultiSelectionList<string> list = new MultiSelectionList<string>();
			list.AddRange(new[] { "a", "b", "c", "d", "e" });
			list.SelectedItems.Add("b");
			list.SelectedItems.Add("d");
			int events = 0;
			list.SelectedIndexChanged += delegate { events++; };

			list.RemoveAt(0);
			// Removing a moves b and d from indices 1 and 3 to 0 and 2.
			Assert.Equal(new[] { 0, 2 }, list.SelectedIndices.ToArray());
			list.Insert(1, "x");
			Assert.Equal(new[] { "b", "d" }, list.SelectedItems.ToArray());
			list.Move(0, 3);
			Assert.Equal(new[] { "b", "d" }, list.SelectedItems.OrderBy(i => i).ToArray());
			list.Swap(0, 4);
			Assert.Equal(new[] { "b", "d" }, list.SelectedItems.OrderBy(i => i).ToArray());
			list.Sort(string.CompareOrdinal);
			Assert.Equal(new[] { "b", "d" }, list.SelectedItems.OrderBy(i => i).ToArray());
			// A selected item that goes leaves the selection.
			list.Remove("b");
			Assert.Equal(new[] { "d" }, list.SelectedItems.ToArray());
			Assert.NotEqual(0, events);
			list.Clear();
			Assert.Empty(list.SelectedIndices);
		}
	}
}

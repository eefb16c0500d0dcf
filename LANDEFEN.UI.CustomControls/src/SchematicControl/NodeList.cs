using System;
using System.Collections;

namespace LANDEFEN.UI.CustomControls.SchematicControl
{
	// This class manages all ASVNodes, stored by their (unique) tag.
	// It is possible to BringToFront items, using this is the way to change
	// the display order of the Items.
	internal class NodeList
	{
		public NodeList()
		{
			// Tags are the keys, so a second node with the same tag replaces the first in the map.
			mTagList = new Hashtable();
		}
		
		public void Clear()
		{
			mTagList.Clear();
			// Dropping the cached list forces DrawList and Sort to rebuild it from the tag map.
			mSortedList = null;
		}

		public void AddNode(ASVNode node)
		{
			if (node.Tag == null)
				throw new ArgumentNullException("Tag");
			mTagList[node.Tag] = node;
			mSortedList = null;

			// Add it so its in the top of the draw order
			BringToFront(node);
		}
		public void DeleteNode(ASVNode node)
		{
			mTagList.Remove(node.Tag);
			mSortedList = null;
		}
		/// <summary>
		/// Only the key changes; the cached draw list still holds the same node object, so it is
		/// not reset.
		/// </summary>
		public void TagChanged(ASVNode node, object oldTag)
		{
			mTagList.Remove(oldTag);
			mTagList[node.Tag] = node;
		}

		// Invalidates the sorted cache (order will change the next time)
		public void InvalidateSort()
		{
			mValidSort = false;
		}
		// sorts
		public void Sort()
		{
			// The rebuilt list is in hash order and leaves mValidSort false, so the sort below
			// always runs after a rebuild.
			if (mSortedList == null)
				RecreateList();

			if (mValidSort)
				return;

            // Ascending order: lowest DrawOrder first, so later-raised nodes are drawn last and
            // end up on top.
            SVNodeComparer comparer = new SVNodeComparer(false);
			mSortedList.Sort( comparer );
			mValidSort = true;
		}

		// A list of items in draw order (back to front)
		public ArrayList DrawList
		{
			get
			{
				if (mSortedList == null)
					RecreateList();
				return mSortedList;
			}
		}

		// Locate an element by (unique) tag
		public ASVNode FindNode(object tag)
		{
			return (ASVNode) mTagList[tag];
		}

		// Gives the item the highest draw order, so it is drawn on top
		public void BringToFront(ASVNode node)
		{
			// On wraparound numbering restarts at 1, so a node raised after that may sort behind
			// older nodes until they are raised again.
			if (mNextDraw == int.MaxValue)
				mNextDraw = 1;
			node.DrawOrder = mNextDraw++;
			InvalidateSort();
		}

		private void RecreateList()
		{
			mValidSort = false;
			mSortedList = new ArrayList(mTagList.Count);
			foreach (DictionaryEntry entry in mTagList)
				mSortedList.Add(entry.Value);
		}

		private Hashtable mTagList;

		// A sorted array-list. When mValidSort is false, call Sort() to put back in order
		private ArrayList mSortedList;
		private bool mValidSort = true;

		// Next number to stick as an item's draw-order
		private int mNextDraw = 1;

		// A class to sort ASVNodes by their DrawOrder
		private class SVNodeComparer : IComparer
		{
			/// <summary>
			/// With reverse false the comparer yields ascending DrawOrder; true flips it to
			/// front-to-back.
			/// </summary>
			public SVNodeComparer(bool reverse)
			{
				if (reverse)
					mDirection = -1;
			}

			public int Compare(object x, object y)
			{
				ASVNode node1 = (ASVNode) x;
				ASVNode node2 = (ASVNode) y;
				// Higher numbers come last - items at the start of a sorted
				// array are drawn first.
				if (node1.DrawOrder > node2.DrawOrder)
					return mDirection;
				// Lower numbers
				if (node1.DrawOrder < node2.DrawOrder)
					return -mDirection;
				// Equal - they are in the same place
				return 0;
			}

			private int mDirection = 1;
		}
	}

}

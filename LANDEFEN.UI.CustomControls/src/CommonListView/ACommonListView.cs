/*
 * Lays out, draws, hit-tests and keyboard-navigates the items of a CommonListView. The abstract
 * base keeps the owning view and forwards mouse input to the active view mode's ItemViewUI.
 * Button, move and wheel events are forwarded only when the derived SimpleHitTest finds an item
 * under the pointer. The base also offers index helpers that step over disabled items in a grid of
 * fixed-width rows. OneRowUI places all items in one horizontal strip: item i starts at
 * ItemMarginX + i × (ItemSize.Width + ItemMarginX), minus the horizontal scroll value, at height
 * ItemMarginY. Its layout, painting, hit tests, insertion marks and scrolling all derive from that
 * formula.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
	public abstract class  ACommonListViewUI : IDisposable
	{
		/// <summary>
		/// Owning list view; items, sizes, margins, scrollbars and the active view mode are read
		/// from it on each call, and the base class keeps no other state.
		/// </summary>
		protected CommonListView mParent;

		/// <summary>
		/// Shape shared by the ItemViewUI mouse methods, so SendItemViewUIMouseArgs can pass any of
		/// them the event together with the hit item.
		/// </summary>
		private delegate void MouseEventHandler(MouseEventArgs args, ICommonListViewItem item);

		public ACommonListViewUI(CommonListView parent)
		{
			mParent = parent;
		}

		/// <summary>
		/// Enter and leave are passed on without a hit test, since they carry no location.
		/// </summary>
		public virtual void MouseEnter(EventArgs args)
		{
			mParent.ActiveViewMode.ItemViewUI.MouseEnter(args);
		}

		public virtual void MouseLeave(EventArgs args)
		{
			mParent.ActiveViewMode.ItemViewUI.MouseLeave(args);
		}

		public virtual void MouseMove(MouseEventArgs args)
		{			
			SendItemViewUIMouseArgs(args, new MouseEventHandler(mParent.ActiveViewMode.ItemViewUI.MouseMove));
		}

		public virtual void MouseButtonDown(MouseEventArgs args)
		{
			SendItemViewUIMouseArgs(args, new MouseEventHandler(mParent.ActiveViewMode.ItemViewUI.MouseButtonDown));
		}

		public virtual void MouseButtonUp(MouseEventArgs args)
		{
			SendItemViewUIMouseArgs(args, new MouseEventHandler(mParent.ActiveViewMode.ItemViewUI.MouseButtonUp));
		}

		public virtual void MouseWheel(MouseEventArgs e)
		{
			SendItemViewUIMouseArgs(e, new MouseEventHandler(mParent.ActiveViewMode.ItemViewUI.MouseWheel));
		}

		/// <summary>
		/// Hit-tests the event location; if no item is under it the event is dropped, so the item
		/// view never receives moves, clicks or wheel turns over empty space.
		/// </summary>
		private void SendItemViewUIMouseArgs(MouseEventArgs args, MouseEventHandler handler)
		{
			ICommonListViewItem _hittedItem = SimpleHitTest(args.Location);

			if (_hittedItem == null)
				return;

			handler(args, _hittedItem);
		} 

		/// <summary>
		/// The keyboard hooks do nothing here; derived classes override them.
		/// </summary>
		public virtual void OnKeyDown(KeyEventArgs args)
		{

		}

		public virtual void OnKeyPress(KeyPressEventArgs args)
		{
		}

		public virtual void OnKeyUp(KeyEventArgs args)
		{	
		}

		/// <summary>
		/// Maps a navigation key to the index that should become current; each layout defines its
		/// own movement.
		/// </summary>
		public abstract int NextIndex(int index, Keys key);
		public abstract void DoLayout();

		protected virtual void AdjustVScrollBar() { }

		/// <summary>
		/// Brings the parent's vertical scrollbar in line with show, adding it only when missing
		/// and removing it only when present. Afterwards the derived class adjusts the bar if one
		/// exists.
		/// </summary>
		protected void CheckForVScrollBar(bool show)
		{
			if (show && mParent.VScrollBar == null)
			{
				mParent.AddVScrollBar();
			}
			else if(!show && mParent.VScrollBar != null)
			{
				mParent.RemoveVScrollBar();
			}

			if (mParent.VScrollBar != null)
			{
				AdjustVScrollBar();
			}
		}

		public abstract void OnDraw(PaintEventArgs e);
		public abstract void OnScrolled(ScrollEventArgs e);
		public abstract void DrawItems(int[] indecis);
		public abstract void InvalidateItems(int[] indecis); 
		public abstract System.Drawing.Image OnDrawThumbnail(Point point, IList<int> indecis);
		public abstract ICommonListViewItem SimpleHitTest(Point point);
		public abstract CommonListViewHitTestInfo HitTest(Point point);
		public abstract CommonListViewHitTestRegionInfo HitTestRegion(Rectangle rect);
		public abstract Rectangle GetItemTextBound(ICommonListViewItem item);
		public abstract Rectangle GetItemBound(ICommonListViewItem item);
		public abstract void EnsureVisible(ICommonListViewItem item);

		public abstract void CalculateInsertionMark(InsertionMark insertionMark, Point location);

		/// <summary>
		/// Finds the nearest enabled item to the right within the same row of rowVolume items and
		/// never wraps to the next row. Returns index unchanged when index is the last item, when
		/// it sits in the last column, or when no enabled item follows before the row or list ends.
		/// Example: rowVolume 4, index 5 gives delta 1 and checks 6 then 7; with 6 disabled and 7
		/// enabled it returns 7.
		/// </summary>
		protected int GetNextRightValidIndex(int index, int rowVolume)
		{
			int itemCounts = mParent.Items.Count;
			if (index == itemCounts - 1)
			{
				return index;
			}

			int delta = index % rowVolume;
			if (delta == rowVolume - 1)
			{
				return index;
			}

			for (int inds = 1; inds < (rowVolume - delta); inds++)
			{
				int found = index + inds;
				if (mParent.Items[found].Enabled)
				{
					return found;
				}
				else
				{
					// A short final row can end before the row's last column; stopping at the last
					// item keeps the indexer within Count - 1.
					if (found == itemCounts - 1)
						return index;
				}
			}
			return index; 
		}

		/// <summary>
		/// Finds the nearest enabled item to the left within the same row, returning index when it
		/// is first in its row or nothing before it in the row is enabled. The scan guarantees an
		/// enabled item exists, so the recursion over disabled neighbours ends on one. Example:
		/// oneRowCount 4, index 7, item 6 disabled, item 5 enabled: rowStart is 4, the recursion
		/// continues from 6, and its neighbour 5 is returned.
		/// </summary>
		protected int GetValidIndexByLeft(int index, int oneRowCount)
		{
			bool found = false;
			int rowStart = (index / oneRowCount) * oneRowCount;

			if (index == rowStart)
			{
				return index;
			}		
			
			for (int ii = rowStart; ii < index; ii++)
			{
				if (mParent.Items[ii].Enabled)
				{
					found = true;
					break;
				}
			}

			if (!found)
			{
				return index;
			}
			int ret = index;
			if (!mParent.Items[ret - 1].Enabled)
			{
				index--;
				ret = GetValidIndexByLeft(index, oneRowCount);
			}
			else
			{
				ret--;
			}
			return ret; 
		}

		/// <summary>
		/// Moves up deltaRow rows in the same column to the nearest enabled item. Index is left as
		/// is when fewer than deltaRow rows lie above it or no item above in the column is enabled.
		/// The scan checks each row from deltaRow rows up to row 0, and the result then jumps
		/// deltaRow rows at a time, recursing past disabled items. Example: oneRowCount 5, deltaRow
		/// 1, index 12 (row 2): it checks 7 and 2; with 7 disabled and 2 enabled it recurses from 7
		/// and returns 2.
		/// </summary>
		protected int GetValidIndexByUp(int index, int deltaRow, int oneRowCount)
		{
			bool found = false;
			if (index < oneRowCount * deltaRow)
			{
				return index;
			}
			int allRowsCount = index / oneRowCount;
			for (int iRow = deltaRow; iRow <= allRowsCount; iRow++)
			{
				if (mParent.Items[index - iRow * oneRowCount].Enabled)
				{
					found = true;
					break;
				}
			}

			if (!found)
			{
				return index;
			}
			int ret = index;
			index = ret - oneRowCount * deltaRow;

			if (!mParent.Items[index].Enabled)
			{
				ret = GetValidIndexByUp(index, deltaRow, oneRowCount);
			}
			else
			{
				ret = ret - oneRowCount * deltaRow;
			}
			return ret;
		}

		/// <summary>
		/// Counterpart of GetValidIndexByUp for moving down; index is returned unchanged from the
		/// last row or when no item below in the column is enabled.
		/// </summary>
		protected int GetValidIndexByDown(int index, int deltaRow, int oneRowCount)
		{
			bool found = false;

			int rowMax = (mParent.Items.Count - 1) / oneRowCount;          // maximum of rows number
			int currentRowIndex = index / oneRowCount;                     // the row number of index in

			if (rowMax == currentRowIndex)                                 // if now in the last row, return
			{
				return index;
			}

			for (int iRow = deltaRow; iRow <= rowMax - currentRowIndex; iRow++) // if not in the last row
			{
				// The final row can be shorter than oneRowCount, and reaching past the last item
				// ends the search with the current index. Example: 10 items, oneRowCount 4, index
				// 6 is in row 1 of rowMax 2, and 6 + 4 = 10 exceeds 9, so 6 is returned.
				if (mParent.Items.Count - 1 < index + iRow * oneRowCount)
				{
					return index;
				}

				if (mParent.Items[index + iRow * oneRowCount].Enabled)
				{
					found = true;
					break;
				}               
			}

			if (!found)                                                   // not found, return the current index
			{
				return index;
			}
			int ret = index;
			index = ret + oneRowCount * deltaRow;                         // set the index for next step

			// if the index invalid,recursion to the next row for the valid index
			if (!mParent.Items[index].Enabled)
			{
				ret = GetValidIndexByDown(index, deltaRow, oneRowCount);
			}
			else
			{
				ret = ret + oneRowCount * deltaRow;
			}
			return ret;
		}

		/// <summary>
		/// Returns the first enabled item, or index itself when none is enabled or the list is
		/// empty.
		/// </summary>
		protected int GetValidIndexByHome(int index)
		{
			for (int ii = 0; ii < mParent.Items.Count; ii++)
			{
				if (mParent.Items[ii].Enabled)
				{
					return ii;
				}
			}
			return index;
		}

		/// <summary>
		/// Returns the last enabled item, or index itself when none is enabled or the list is
		/// empty.
		/// </summary>
		protected int GetValidIndexByEnd(int index)
		{
			for (int ii = mParent.Items.Count - 1; ii >= 0; ii--)
			{
				if (mParent.Items[ii].Enabled)
				{
					return ii;
				}
			}
			return index;
		}

		/// <summary>
		/// Holds no resources, so Dispose does nothing.
		/// </summary>
		public void Dispose()
		{			
		}
	}

    /// <summary>
    /// Single-row layout: items sit side by side, only the horizontal scrollbar moves them, and Up
    /// and Down never change the index.
    /// </summary>
    public class OneRowUI : ACommonListViewUI
    {
        /// <summary>
        /// Visible range recomputed by each OnDraw from the clip rectangle; the other methods
        /// compute positions afresh rather than reading these.
        /// </summary>
        private int mStartItem;    // the first visible item in the client rect
        private int mEndItem;      // the last visible item in the client rect

        public OneRowUI(CommonListView parent)
            : base(parent)
        {
            ;
        }

        #region private helper

        /// <summary>
        /// the count of the items in one row
        /// </summary>
        /// <returns>the count of the items in one row</returns>
        private int OneRowVolume(int width)
        {
            // Both operands are int, so the division is already an integer division before the
            // conversion; a result below 1 is raised to 1. Example: width 500, ItemMarginX 10,
            // item width 80 gives 490 / 90 = 5.
            int oneRowVolume = (int)decimal.Truncate((decimal)((width - mParent.ItemMarginX) / (mParent.ItemMarginX + mParent.ItemSize.Width)));

            if (oneRowVolume <= 0)
            {
                return 1;
            }
            return oneRowVolume;
        }

        /// <summary>
        /// the Index in Items of the item that is located in the top left corner
        /// </summary>
        /// <param name="left"></param>
        /// <returns>Index of target row</returns>
        private int StartItem(int left)
        {
            // Slot index under content x-coordinate left, which already includes the scroll
            // offset. Integer division rounds toward zero, so a left inside the leading margin
            // maps to 0.
            return (int)decimal.Truncate((decimal)((left - mParent.ItemMarginX) / (mParent.ItemSize.Width + mParent.ItemMarginX)));
        }

        /// <summary>
        /// the Index in Items of the item that is located in the right bottom corner
        /// </summary>
        /// <param name="right"></param>
        /// <returns>Index of target row</returns>
        private int EndItem(int right)
        {
            // A right edge inside the leading margin covers no item; -1 leaves the caller's loop
            // empty.
            if (right < mParent.ItemMarginX)
            {
                return -1;
            }
            // The int division happens before the conversion, so Ceiling receives a whole number;
            // the result is clamped to the last item, giving -1 for an empty list. Example: right
            // 300, margin 10, width 80 gives 290 / 90 = 3.
            int ret = (int)decimal.Ceiling((decimal)((right - mParent.ItemMarginX) / (mParent.ItemSize.Width + mParent.ItemMarginX)));

            if (ret >= mParent.Items.Count)
            {
                return mParent.Items.Count - 1;
            }
            return ret;
        }

        /// <summary>
        /// invalidate assigned items
        /// </summary>
        /// <param name="indecis"></param>
        /// <param name="invalidate">true: invalidate that items. false: render directly</param>
        /// <param name="g">When parameter invalidate is false, g must not be null</param>
        private void UpdateItems(int[] indecis, bool invalidate, Graphics g)
        {
            IList<ICommonListViewItem> tmp = mParent.Items;
            // The scroll offset counts only while the scrollbar is visible, matching OnDraw and
            // GetItemBound.
            int hScrollBarValue = mParent.HScrollBar.Visible ? mParent.HScrollBar.Value : 0;
            Rectangle itemRect = new Rectangle();
            itemRect.Size = mParent.ItemSize;
            for (int i = 0; i < indecis.Length; ++i)
            {
                int index = indecis[i];
                // Same slot formula as OnDraw: index 2 with margin 10, width 80 and scroll 0 lands
                // at x = 10 + 90 × 2 = 190.
                itemRect.Location = new Point(mParent.ItemMarginX + (mParent.ItemMarginX + mParent.ItemSize.Width) * indecis[i] - hScrollBarValue, mParent.ItemMarginY);

                if (invalidate)
                {
                    mParent.Invalidate(itemRect);
                }
                else
                {
                    mParent.ActiveViewMode.ItemViewUI.DrawItem(g, tmp[index], itemRect);
                }
            }

            // The Graphics created by DrawItems is released here, so callers must not use it after
            // this call.
            if (g != null)
            {
                g.Dispose();
            }

        }

        #endregion

        #region ACommonListView override



        /// <summary>
        /// DoLayout is respond for reset scrollbar style
        /// </summary>
        public override void DoLayout()
        {
            Rectangle rect = mParent.ClientRectangle;
            // Uses rect.Right as the available width. When every item fits, the horizontal
            // scrollbar is hidden; otherwise it is shown and sized.
            int oneRowVolume = OneRowVolume(rect.Right);

            if (oneRowVolume >= mParent.Items.Count)
            {
                mParent.HScrollBar.Hide();
            }
            else
            {
                mParent.HScrollBar.Show();
                // Content width is the leading margin plus one item pitch per item; 20 items with
                // margin 10 and width 80 give 10 + 90 × 20 = 1810. SetStyle receives the visible
                // width, this content width and one item pitch.
                int allVolume = mParent.ItemMarginX + (mParent.ItemMarginX + mParent.ItemSize.Width) * mParent.Items.Count;
                mParent.HScrollBar.SetStyle(rect.Width, allVolume, mParent.ItemSize.Width + mParent.ItemMarginX);
            }
        }

        /// <summary>
        /// Moves are clamped to the list bounds and do not skip disabled items; with an empty list,
        /// Right and End give -1.
        /// </summary>
        public override int NextIndex(int index, Keys key)
        {
            int retIndex = index;
            if (key == Keys.Right)
            {
                retIndex = index >= mParent.Items.Count - 1 ? mParent.Items.Count - 1 : index + 1;
            }
            if (key == Keys.Left)
            {
                retIndex = index <= 0 ? 0 : index - 1;
            }
            if (key == Keys.Up)
            {
                return retIndex;      // one rows listview, no up and down
            }
            if (key == Keys.Down)
            {
                return retIndex;                                                                        // one rows listview, no up and down
            }
            if (key == Keys.PageUp)
            {
                // A page is HScrollBar.MaxStep divided by the item pitch, in whole items, and the
                // result is clamped at 0.
                int pageRows = mParent.HScrollBar.MaxStep / (mParent.ItemMarginX + mParent.ItemSize.Width);
                if (retIndex - pageRows >= 0)
                {
                    return retIndex - pageRows;
                }
                return 0;
            }
            if (key == Keys.PageDown)
            {
                int pageRows = mParent.HScrollBar.MaxStep / (mParent.ItemMarginX + mParent.ItemSize.Width);
                // Clamps to the last item when the page would reach or pass it.
                if (retIndex + pageRows < mParent.Items.Count - 1)
                {
                    return retIndex + pageRows;
                }
                return mParent.Items.Count - 1;
            }
            if (key == Keys.Home)
            {
                return 0;
            }
            if (key == Keys.End)
            {
                return mParent.Items.Count - 1;
            }
            return retIndex;
        }

        public override void OnDraw(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle clipRect = e.ClipRectangle;

            IList<ICommonListViewItem> tmp = mParent.Items;

            int hScrollBarValue = mParent.HScrollBar.Visible ? mParent.HScrollBar.Value : 0;
            // The clip edges are shifted by the scroll value into content coordinates, so only
            // items meeting the repaint region are drawn.
            mStartItem = StartItem(clipRect.Left + hScrollBarValue);
            mEndItem = EndItem(clipRect.Right + hScrollBarValue);

            // The background is cleared first, then the visible items are painted over it.
            g.Clear(mParent.BackColor);
            Rectangle itemRect = new Rectangle();
            itemRect.Size = new Size(mParent.ItemSize.Width, mParent.ItemSize.Height);

            for (int i = mStartItem; i <= mEndItem; ++i)
            {
                int pos = i * (mParent.ItemSize.Width + mParent.ItemMarginX) + mParent.ItemMarginX;
                itemRect.Location = new Point(pos - hScrollBarValue, mParent.ItemMarginY);

                mParent.ActiveViewMode.ItemViewUI.DrawItem(g, tmp[i], itemRect);
            }

        }

        public override void InvalidateItems(int[] indecis)
        {
            UpdateItems(indecis, true, null);
        }

        public override void DrawItems(int[] indecis)
        {
            // The Graphics created here is disposed inside UpdateItems.
            Graphics g = mParent.CreateGraphics();
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias; ;

            UpdateItems(indecis, false, g);
        }

        public override void OnScrolled(ScrollEventArgs e)
        {
        }

        /// <summary>
        /// Renders only the listed items into a new client-sized bitmap at their on-screen
        /// positions and hands the image to the caller. The scroll value is subtracted here even
        /// while the scrollbar is hidden.
        /// </summary>
        public override Image OnDrawThumbnail(Point point, IList<int> indecis)
        {
            Image image;
            Graphics graphics;

            image = new Bitmap(mParent.ClientSize.Width, mParent.ClientSize.Height);
            graphics = Graphics.FromImage(image);

            Rectangle rect = new Rectangle();
            rect.Size = mParent.ItemSize;

            foreach (int index in indecis)
            {
                int pos = mParent.ItemMarginX + (mParent.ItemMarginX + mParent.ItemSize.Width) * index - mParent.HScrollBar.Value;
                rect.Location = new Point(pos, mParent.ItemMarginY);
                mParent.ActiveViewMode.ItemViewUI.DrawItem(graphics, mParent.Items[index], rect);
            }

            return image;
        }

        public override Rectangle GetItemTextBound(ICommonListViewItem item)
        {
            Rectangle _itemRect = this.GetItemBound(item);
            // The item rectangle is computed first, then the active ItemViewUI derives the text
            // area from it.
            Rectangle retRect = mParent.ActiveViewMode.ItemViewUI.GetItemTextBound(_itemRect);

            return retRect;
        }

        public override Rectangle GetItemBound(ICommonListViewItem item)
        {
            // The position comes from the item's list index; an item not in Items gives index -1
            // and a rectangle one pitch left of the first slot.
            int index = mParent.Items.IndexOf(item);

            int hScrollBarValue = mParent.HScrollBar.Visible ? mParent.HScrollBar.Value : 0;
            Point itemPos = new Point(mParent.ItemMarginX + (mParent.ItemMarginX + mParent.ItemSize.Width) * index - hScrollBarValue, mParent.ItemMarginY);
            Rectangle itemRect = new Rectangle(itemPos, mParent.ItemSize);
            return itemRect;
        }

        public override void EnsureVisible(ICommonListViewItem item)
        {
            int index = mParent.Items.IndexOf(item);

            int hScrollBarValue = mParent.HScrollBar.Visible ? mParent.HScrollBar.Value : 0;
            // itemLeft leaves out the leading margin and itemRight includes the trailing one.
            // Example: pitch 90, index 3, scroll 300 gives itemLeft = 270 - 300 = -30, so the
            // scroll value drops by 30 to 270.
            int itemLeft = (mParent.ItemMarginX + mParent.ItemSize.Width) * index - hScrollBarValue;
            int itemRight = (mParent.ItemMarginX + mParent.ItemSize.Width) * (index + 1) - hScrollBarValue + mParent.ItemMarginX;

            if (itemLeft < 0)
            {
                mParent.HScrollBar.Value += itemLeft;
            }
            if (itemRight > mParent.Width)
            {
                // Scrolling right is capped at MaxValue.
                if (mParent.HScrollBar.Value + (itemRight - mParent.Width) > mParent.HScrollBar.MaxValue)
                {
                    mParent.HScrollBar.Value = mParent.HScrollBar.MaxValue;
                }
                else
                {
                    mParent.HScrollBar.Value += (itemRight - mParent.Width);
                }
            }
            // For the last item the scroll value is set to MaxValue minus the control width,
            // replacing the adjustments above.
            if (index == mParent.Items.Count - 1 && mParent.HScrollBar.Visible)
            {
                mParent.HScrollBar.Value = mParent.HScrollBar.MaxValue - mParent.Width;
            }
            // The whole control is repainted because the scroll position may have changed.
            mParent.Invalidate();
        }

        public override void CalculateInsertionMark(InsertionMark insertionMark, Point location)
        {

            insertionMark.IsVertical = true;
            Size itemSize = mParent.ItemSize;
            int hScrollBarValue = mParent.HScrollBar.Visible ? mParent.HScrollBar.Value : 0;
            // Shifting by half an item width picks the nearest insertion point: a pointer over the
            // right half of item i-1, the gap, or the left half of item i gives i. Clamping to
            // Count lets a drop past the end append.
            int sequence = (location.X + itemSize.Width / 2 + hScrollBarValue) / (itemSize.Width + mParent.ItemMarginX);
            sequence = sequence > mParent.Items.Count ? mParent.Items.Count : sequence;

            // Outside the item band vertically, the nearest slot is used directly.
            if (location.Y < mParent.ItemMarginY || location.Y > mParent.ItemMarginY + mParent.ItemSize.Height)
            {
                insertionMark.InsertIndex = sequence;
                return;
            }

            // Inside the band, a mark is set only over the gap before item sequence; over an item
            // InsertIndex is -1. Example: margin 10, width 80, scroll 0, x 185 gives 225 / 90 = 2
            // remainder 45, which lies in (40, 50), so InsertIndex is 2. At x 200 the remainder is
            // 60, giving -1.
            int remainder = (location.X + itemSize.Width / 2 + hScrollBarValue) % (itemSize.Width + mParent.ItemMarginX);
            if (remainder > itemSize.Width / 2 && remainder < itemSize.Width / 2 + mParent.ItemMarginX)
            {
                insertionMark.InsertIndex = sequence;
                return;
            }
            insertionMark.InsertIndex = -1;
        }

        public override ICommonListViewItem SimpleHitTest(Point point)
        {
            // No item can be hit when the item size is empty.
            if (mParent.ItemSize.Width <= 0 || mParent.ItemSize.Height <= 0)
            {
                return null;
            }
            ICommonListViewItem hittedItem = null; ;
            int row = 0;
            int col = 0;
            if (point.Y >= mParent.ItemMarginY && point.Y <= mParent.ItemMarginY + mParent.ItemSize.Height)
            {
                // row holds the slot index along the strip and col the offset inside that slot. A
                // hit needs 0 < col <= width, so gaps miss, and points left of the first margin
                // give a negative col and miss too. Example: x 105, scroll 0, margin 10, width 80
                // gives 95 / 90 = 1 remainder 5, which hits item 1.
                row = (point.X + mParent.HScrollBar.Value - mParent.ItemMarginX) / (mParent.ItemSize.Width + mParent.ItemMarginX);
                col = (point.X + mParent.HScrollBar.Value - mParent.ItemMarginX) % (mParent.ItemSize.Width + mParent.ItemMarginX);
                if (row >= 0 && row < mParent.Items.Count)
                {
                    if (col <= mParent.ItemSize.Width && col > 0)
                    {
                        hittedItem = mParent.Items[row];
                    }
                }
            }
            return hittedItem;
        }

        public override CommonListViewHitTestInfo HitTest(Point point)
        {
            ICommonListViewItem item = SimpleHitTest(point);
            int index = mParent.Items.IndexOf(item);
            Direction hitInfo = Direction.None;
            // Each Direction flag marks a point within half an item plus a margin of one control
            // edge; at a corner two flags are set. The active ItemViewUI turns the combined info
            // into the final result.
            if (point.X > mParent.Width - mParent.ItemSize.Width / 2 - mParent.ItemMarginX)//right
            {
                hitInfo |= Direction.Right;
            }
            if (point.X < mParent.ItemSize.Width / 2 + mParent.ItemMarginX)
            {
                hitInfo |= Direction.Left;
            }
            if (point.Y > mParent.Height - mParent.ItemSize.Height / 2 - mParent.ItemMarginY)
            {
                hitInfo |= Direction.Bottom;
            }
            if (point.Y < mParent.ItemSize.Height / 2 + mParent.ItemMarginY)
            {
                hitInfo |= Direction.Top;
            }
            CommonListViewHitTestInfo testInfo = new CommonListViewHitTestInfo(item, index, hitInfo);

            return mParent.ActiveViewMode.ItemViewUI.HitTest(point, testInfo);

        }
        public override CommonListViewHitTestRegionInfo HitTestRegion(Rectangle rect)
        {
            List<ICommonListViewItem> itemList = new List<ICommonListViewItem>();
            // SelectStartDefine is a fraction of the item size. The rectangle must cross the band
            // lying that fraction in from the top and bottom of the item row, and its left and
            // right edges are pulled inward by that fraction of the width before being mapped to
            // slots.
            int itemBound = mParent.ItemMarginY + (int)(mParent.ItemSize.Height * mParent.SelectStartDefine);
            int itemBound2 = mParent.ItemMarginY + (int)(mParent.ItemSize.Height * (1 - mParent.SelectStartDefine));
            int left = -1;
            int right = -1;
            if (rect.Top < itemBound2 && rect.Bottom > itemBound)
            {
                int hScrollBarValue = mParent.HScrollBar.Value;
                left = StartItem(rect.Left + hScrollBarValue + (int)(mParent.SelectStartDefine * mParent.ItemSize.Width));
                right = EndItem(rect.Right + hScrollBarValue - (int)(mParent.SelectStartDefine * mParent.ItemSize.Width));
                for (int i = left; i <= right; i++)
                {
                    if (i < mParent.Items.Count)
                    {
                        itemList.Add(mParent.Items[i]);
                    }
                }
            }

            // When the rectangle misses the band, left and right stay -1 and the item array is
            // empty.
            return new CommonListViewHitTestRegionInfo(itemList.ToArray(), left, right, right, left);

        }


        #endregion
    }
}

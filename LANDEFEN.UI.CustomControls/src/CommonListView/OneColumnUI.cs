/*
 * Lays out the items of a CommonListView in one vertical column, with ItemMarginY above the first
 * row and each row taking ItemSize.Height plus ItemMarginY. Painting, invalidation, hit tests and
 * insertion marks each recompute a row's top as margin + index * (height + margin), minus the
 * vertical scroll value, so these stay consistent only while they share that formula. Keyboard
 * navigation maps keys to indices through base-class helpers. The drawing of each item is handed
 * to the active view mode's ItemViewUI.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
	// Lays out the items of a CommonListView in a single vertical column.
	public class OneColumnUI : ACommonListViewUI
	{
		public OneColumnUI(CommonListView parent)
			: base(parent)
		{
		}

		// Draw a line between consecutive items
		public bool DrawSeparator
		{
			get
			{
				return mDrawSeparator;
			}
			set
			{
				mDrawSeparator = value;
			}
		}

		/// <summary>
		/// Left and Right keep the index because there is only one column. PageUp and PageDown step
		/// by the number of whole rows in the scroll bar's MaxStep. Without a scroll bar, these
		/// keys fall through and return the index unchanged.
		/// </summary>
		public override int NextIndex(int index, Keys key)
		{
			switch (key)
			{
				case Keys.Left:
				case Keys.Right:
					return index;
				case Keys.Down:
					return GetValidIndexByDown(index, 1, 1);
				case Keys.Up:
					return GetValidIndexByUp(index, 1, 1);
				case Keys.PageDown:
					if (mParent.VScrollBar != null)
					{
						// Example: MaxStep 200, item height 30 and margin 10 give 200 / 40 = 5
						// rows per page.
						int pageDown = mParent.VScrollBar.MaxStep / (mParent.ItemMarginY + mParent.ItemSize.Height);
						return GetValidIndexByDown(index, pageDown, 1);
					}
					break;
				case Keys.PageUp:
					if (mParent.VScrollBar != null)
					{
						int pageUp = mParent.VScrollBar.MaxStep / (mParent.ItemMarginY + mParent.ItemSize.Height);
						return GetValidIndexByUp(index, pageUp, 1);
					}
					break;
				case Keys.Home:
					return GetValidIndexByHome(index);
				case Keys.End:
					return GetValidIndexByEnd(index);
			}
			return index;
		}

		// Number of items that fit into the given height (at least one)
		private int OneColumnVolume(int height)
		{
			// Example: height 130, margin 10, item height 30 give (130 - 10) / 40 = 3 rows. The
			// minimum of 1 keeps DoLayout from treating a tiny control as holding no rows.
			int volume = (height - mParent.ItemMarginY) / (mParent.ItemSize.Height + mParent.ItemMarginY);
			if (volume <= 0)
				return 1;
			return volume;
		}

		/// <summary>
		/// Maps a y value in scrolled content coordinates to a row index. Integer division
		/// truncates toward zero, so a y inside the top margin still maps to row 0, for example (5
		/// - 10) / 40 = 0.
		/// </summary>
		private int StartItem(int top)
		{
			return (top - mParent.ItemMarginY) / (mParent.ItemSize.Height + mParent.ItemMarginY);
		}

		/// <summary>
		/// Returns -1 above the first row, and also for an empty list after the clamp, so loops
		/// from StartItem to EndItem then run zero times. Example: bottom 95 gives (95 - 10) / 40 =
		/// 2.
		/// </summary>
		private int EndItem(int bottom)
		{
			if (bottom < mParent.ItemMarginY)
				return -1;

			int end = (bottom - mParent.ItemMarginY) / (mParent.ItemSize.Height + mParent.ItemMarginY);
			if (end >= mParent.Items.Count)
				end = mParent.Items.Count - 1;
			return end;
		}

		// Either invalidates or directly draws the given items; disposes gfx when done
		private void UpdateItems(int[] indecis, bool invalidate, Graphics gfx)
		{
			IList<ICommonListViewItem> items = mParent.Items;
			int scroll = mParent.VScrollBarValue;
			Rectangle itemRect = new Rectangle();
			itemRect.Size = mParent.ItemSize;

			for (int i = 0; i < indecis.Length; i++)
			{
				int index = indecis[i];
				// Example: index 2, height 30, margin 10 gives a top of 2 * 40 + 10 = 90 in
				// content space, which the next line shifts by the scroll value into view
				// coordinates.
				int top = indecis[i] * (mParent.ItemSize.Height + mParent.ItemMarginY) + mParent.ItemMarginY;
				itemRect.Location = new Point(mParent.ClientLeft + mParent.ItemMarginX, top - scroll);
				if (invalidate)
				{
					// Enlarges the invalidated area by one pixel to the right and downward.
					itemRect.Width += 1;
					itemRect.Height += 1;
					mParent.Invalidate(itemRect);
				}
				else
				{
					// This branch needs a non-null gfx, which DrawItems supplies.
					mParent.ActiveViewMode.ItemViewUI.DrawItem(gfx, items[index], itemRect);
				}
			}

			if (gfx != null)
				gfx.Dispose();
		}

		/// <summary>
		/// The content height is the top margin plus one row per item, so 5 items of height 30 with
		/// margin 10 total 210. It is passed with the control's height as the visible extent and
		/// one row as the step.
		/// </summary>
		protected override void AdjustVScrollBar()
		{
			base.AdjustVScrollBar();
			Rectangle area = new Rectangle(mParent.ClientLeft, mParent.Top, mParent.ClientWidth, mParent.Height);
			int totalHeight = mParent.ItemMarginY + (mParent.ItemMarginY + mParent.ItemSize.Height) * mParent.Items.Count;
			mParent.VScrollBar.SetStyle(area.Height, totalHeight, mParent.ItemSize.Height + mParent.ItemMarginY);
		}

		/// <summary>
		/// A scroll bar is requested only when more items exist than fit the client area. For
		/// example, 4 items with room for 3 show one.
		/// </summary>
		public override void DoLayout()
		{
			Rectangle client = mParent.ClientRectangle;
			int volume = OneColumnVolume(client.Bottom);
			CheckForVScrollBar(volume < mParent.Items.Count);
		}

		public override void OnDraw(PaintEventArgs e)
		{
			Graphics gfx = e.Graphics;
			Rectangle clip = e.ClipRectangle;
			IList<ICommonListViewItem> items = mParent.Items;
			int scroll = mParent.VScrollBarValue;

			// Adds the scroll value to turn the view-space clip into content coordinates before
			// mapping it to rows. Only the rows that intersect the clip are painted.
			mStartItem = StartItem(clip.Top + scroll);
			mEndItem = EndItem(clip.Bottom + scroll);

			gfx.Clear(mParent.BackColor);

			Rectangle itemRect = new Rectangle();
			itemRect.Size = mParent.ItemSize;

			for (int i = mStartItem; i <= mEndItem; i++)
			{
				int top = i * (mParent.ItemSize.Height + mParent.ItemMarginY) + mParent.ItemMarginY;
				itemRect.Location = new Point(mParent.ClientLeft + mParent.ItemMarginX, top - scroll);
				mParent.ActiveViewMode.ItemViewUI.DrawItem(gfx, items[i], itemRect);

				// No separator follows the last item.
				if (mDrawSeparator && i < mParent.Items.Count - 1)
				{
					// Puts the line near the middle of the gap: with margin 10 it sits 10 / 2 - 2
					// = 3 pixels below the item. It spans the clip width, inset by 1.5 margins on
					// each side.
					float lineY = (float)(itemRect.Bottom + mParent.ItemMarginY / 2 - 2);
					gfx.DrawLine(new Pen(Color.Gray),
						new PointF(clip.Left + mParent.ItemMarginX * 1.5f, lineY),
						new PointF(clip.Right - mParent.ItemMarginX * 1.5f, lineY));
				}
			}
		}

		/// <summary>
		/// Only schedules a repaint; the rows are drawn later by OnDraw.
		/// </summary>
		public override void InvalidateItems(int[] indecis)
		{
			UpdateItems(indecis, true, null);
		}

		/// <summary>
		/// Paints at once on a fresh antialiased Graphics, which UpdateItems disposes.
		/// </summary>
		public override void DrawItems(int[] indecis)
		{
			Graphics gfx = mParent.CreateGraphics();
			gfx.SmoothingMode = SmoothingMode.AntiAlias;
			UpdateItems(indecis, false, gfx);
		}

		public override void OnScrolled(ScrollEventArgs e)
		{
		}

		/// <summary>
		/// Renders the listed items into a bitmap the size of the client area, each at its current
		/// scrolled position.
		/// </summary>
		public override Image OnDrawThumbnail(Point point, IList<int> indecis)
		{
			Size clientSize = mParent.ClientSize;
			Image thumbnail = new Bitmap(clientSize.Width, mParent.ClientSize.Height);
			int scroll = mParent.VScrollBarValue;
			Graphics gfx = Graphics.FromImage(thumbnail);

			Rectangle itemRect = new Rectangle();
			itemRect.Size = mParent.ItemSize;

			foreach (int index in indecis)
			{
				int top = mParent.ItemMarginY + (mParent.ItemMarginY + mParent.ItemSize.Height) * index - scroll;
				itemRect.Location = new Point(mParent.ClientLeft + mParent.ItemMarginX, top);
				mParent.ActiveViewMode.ItemViewUI.DrawItem(gfx, mParent.Items[index], itemRect);
			}
			return thumbnail;
		}

		public override Rectangle GetItemTextBound(ICommonListViewItem item)
		{
			Rectangle itemBound = GetItemBound(item);
			return mParent.ActiveViewMode.ItemViewUI.GetItemTextBound(itemBound);
		}

		public override Rectangle GetItemBound(ICommonListViewItem item)
		{
			int index = mParent.Items.IndexOf(item);
			int scroll = mParent.VScrollBarValue;
			Point location = new Point(mParent.ClientLeft + mParent.ItemMarginX,
				mParent.ItemMarginY + (mParent.ItemMarginY + mParent.ItemSize.Height) * index - scroll);
			return new Rectangle(location, mParent.ItemSize);
		}

		/// <summary>
		/// Here top omits the leading margin and bottom includes the trailing one, so the row keeps
		/// its gap on both sides. Example: height 30, margin 10, index 5, scroll 0, control height
		/// 150 give bottom 6 * 40 + 10 = 250, so the scroll value grows by 100. For the last item,
		/// the scroll value is set to MaxValue minus the control height.
		/// </summary>
		public override void EnsureVisible(ICommonListViewItem item)
		{
			int index = mParent.Items.IndexOf(item);
			int scroll = mParent.VScrollBarValue;
			int top = (mParent.ItemMarginY + mParent.ItemSize.Height) * index - scroll;
			int bottom = (mParent.ItemMarginY + mParent.ItemSize.Height) * (index + 1) + mParent.ItemMarginY - scroll;

			if (top < 0 && mParent.VScrollBar != null)
				mParent.VScrollBar.Value += top;

			if (bottom > mParent.Height && mParent.VScrollBar != null)
				mParent.VScrollBar.Value += bottom - mParent.Height;

			if (index == mParent.Items.Count - 1 && mParent.VScrollBar != null && mParent.VScrollBar.Visible)
				mParent.VScrollBar.Value = mParent.VScrollBar.MaxValue - mParent.Height;

			mParent.Invalidate();
		}

		/// <summary>
		/// The index counts the rows whose midpoint lies above the point, clamped to Count so the
		/// mark can follow the last item. A result of -1 means no insertion.
		/// </summary>
		public override void CalculateInsertionMark(InsertionMark insertionMark, Point location)
		{
			insertionMark.IsVertical = false;
			int scroll = mParent.VScrollBarValue;
			Size itemSize = mParent.ItemSize;

			int index = (location.Y + itemSize.Height / 2 + scroll) / (itemSize.Height + mParent.ItemMarginY);
			if (index > mParent.Items.Count)
				index = mParent.Items.Count;

			// Outside the column, any height inserts
			if (location.X < mParent.ClientLeft + mParent.ItemMarginX ||
				location.X > mParent.ClientLeft + mParent.ItemMarginX + itemSize.Width)
			{
				insertionMark.InsertIndex = index;
				return;
			}

			// Inside the column, only the gap between items inserts
			int offset = (location.Y + itemSize.Height / 2 + scroll) % (itemSize.Height + mParent.ItemMarginY);
			// Example: height 30, margin 10, y 45, scroll 0. This gives index (45 + 15) / 40 = 1
			// and offset 20, which lies between 15 and 25, so the mark goes before row 1.
			if (offset > itemSize.Height / 2 && offset < itemSize.Height / 2 + mParent.ItemMarginY)
			{
				insertionMark.InsertIndex = index;
				return;
			}

			insertionMark.InsertIndex = -1;
		}

		/// <summary>
		/// The x test uses strict bounds. The offset must fall strictly between 0 and the item
		/// height, so points in the gaps and on a row's first pixel line return null. Example: y
		/// 55, margin 10, height 30 gives 45 / 40 = row 1 with offset 5, a hit.
		/// </summary>
		public override ICommonListViewItem SimpleHitTest(Point point)
		{
			if (mParent.ItemSize.Width <= 0 || mParent.ItemSize.Height <= 0)
				return null;

			ICommonListViewItem hitItem = null;

			if (point.X > mParent.ClientLeft + mParent.ItemMarginX &&
				point.X < mParent.ClientLeft + mParent.ItemMarginX + mParent.ItemSize.Width)
			{
				int index = (point.Y + mParent.VScrollBarValue - mParent.ItemMarginY) / (mParent.ItemSize.Height + mParent.ItemMarginY);
				int offset = (point.Y + mParent.VScrollBarValue - mParent.ItemMarginY) % (mParent.ItemSize.Height + mParent.ItemMarginY);
				if (index >= 0 && index < mParent.Items.Count && offset < mParent.ItemSize.Height && offset > 0)
					hitItem = mParent.Items[index];
			}

			return hitItem;
		}

		public override CommonListViewHitTestInfo HitTest(Point point)
		{
			ICommonListViewItem item = SimpleHitTest(point);
			int index = mParent.Items.IndexOf(item);

			// Which borders of the control the point is close to
			Direction direction = Direction.None;
			// Direction flags mark points within half an item plus a margin of each control edge.
			// The item view may then refine the result.
			if (point.X > mParent.ClientLeft + (mParent.Width - mParent.ItemSize.Width / 2 - mParent.ItemMarginX))
				direction |= Direction.Right;
			if (point.X < mParent.ClientLeft + (mParent.ItemSize.Width / 2 + mParent.ItemMarginX))
				direction |= Direction.Left;
			if (point.Y > mParent.Height - mParent.ItemSize.Height / 2 - mParent.ItemMarginY)
				direction |= Direction.Bottom;
			if (point.Y < mParent.ItemSize.Height / 2 + mParent.ItemMarginY)
				direction |= Direction.Top;

			CommonListViewHitTestInfo info = new CommonListViewHitTestInfo(item, index, direction);
			return mParent.ActiveViewMode.ItemViewUI.HitTest(point, info);
		}

		public override CommonListViewHitTestRegionInfo HitTestRegion(Rectangle rect)
		{
			List<ICommonListViewItem> hitItems = new List<ICommonListViewItem>();
			// SelectStartDefine shrinks the sensitive area by that fraction of the item size on
			// each side. With 0.25 and width 100, only x offsets 25 to 75 count, so a selection
			// rectangle must reach that far into an item.
			int left = mParent.ClientLeft + mParent.ItemMarginX + (int)(mParent.ItemSize.Width * mParent.SelectStartDefine);
			int right = mParent.ClientLeft + mParent.ItemMarginX + (int)(mParent.ItemSize.Width * (1f - mParent.SelectStartDefine));
			int first = -1;
			int last = -1;

			if (rect.Right > left && rect.Left < right)
			{
				int scroll = mParent.VScrollBarValue;
				first = StartItem(rect.Top + scroll + (int)(mParent.SelectStartDefine * mParent.ItemSize.Height));
				last = EndItem(rect.Bottom + scroll - mParent.ItemMarginY - (int)(mParent.SelectStartDefine * mParent.ItemSize.Height));
				for (int i = first; i <= last; i++)
				{
					// Disabled items are skipped, but first and last still report the full row
					// range. Both stay -1 when the rectangle misses the column.
					if (i < mParent.Items.Count && mParent.Items[i].Enabled)
						hitItems.Add(mParent.Items[i]);
				}
			}

			return new CommonListViewHitTestRegionInfo(hitItems.ToArray(), first, first, last, last);
		}

		/// <summary>
		/// Range of rows painted by the most recent OnDraw.
		/// </summary>
		private int mStartItem;
		private int mEndItem;
		private bool mDrawSeparator = true;
	}
}

/*
 * Lays the items of the parent CommonListView out in a grid of ColumnCount columns filled row by
 * row, so item i sits at row i / ColumnCount and column i % ColumnCount, and maps between item
 * indices and pixel rectangles in both directions. DoLayout and AdjustVScrollBar call
 * ComputerRegion, which caches the item width and the row count (mOneColumn) in fields that
 * drawing, hit testing, insertion marks and scrolling then read, so layout has to run before those
 * results mean anything. Vertical positions subtract the parent's scroll value to turn content
 * coordinates into client coordinates.
 */
namespace LANDEFEN.UI.CustomControls.CommonListView
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;

    public class MultiColumnUI : ACommonListViewUI
    {
        /// <summary>
        /// Number of items per row; values below 1 throw. Setting it also sets mOneRow, which
        /// SimpleHitTest uses as its row stride, and invalidates the parent so the grid repaints
        /// with the new layout.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return mColumnCount;
            }
            set
            {
                if (value < 1)
                {
                    throw new Exception("ColumnCount should be bigger than 1");
                }
                mColumnCount = value;
                mOneRow = value;
                mParent.Invalidate();
            }
        }

        public MultiColumnUI(CommonListView parent)
          : base(parent)
        {
        }

        /// <summary>
        /// Maps a navigation key to the index that should become current. Up and Down move by one
        /// row (ColumnCount items) and clamp to the first or last item, while Left and Right stay
        /// put at a row's edge columns. With 4 columns, Right from index 7 stays at 7 because 7 % 4
        /// == 3, and Down from 5 in a 10-item list reaches 9 &gt;= 9 and returns 9. Page keys move
        /// by whole pages of rows, and Home and End return the first and last index directly, so
        /// End on an empty list gives -1.
        /// </summary>
        public override int NextIndex(int index, Keys key)
        {
            int nextIndex = index;
            if (key == Keys.Down)
                nextIndex = (index + mColumnCount >= mParent.Items.Count - 1) ? mParent.Items.Count - 1 : index + mColumnCount;
            if (key == Keys.Up)
                nextIndex = (index - mColumnCount <= 0) ? 0 : index - mColumnCount;
            if (key == Keys.Left)
                nextIndex = (index % mColumnCount == 0) ? nextIndex : index - 1;
            if (key == Keys.Right)
                nextIndex = (index % mColumnCount == mColumnCount - 1) ? nextIndex : (index + 1 >= mParent.Items.Count) ? mParent.Items.Count - 1 : index + 1;
            if (key == Keys.PageUp && mParent.VScrollBar != null)
            {
                int maxSetp = mParent.VScrollBar.MaxStep;
                // A page is the scroll bar's MaxStep divided by the row pitch (item height plus
                // vertical margin). For example, MaxStep 300 with 90-pixel rows gives 3 rows, so
                // PageUp moves 3 * ColumnCount items back, clamped at 0.
                int step = maxSetp / (mParent.ItemMarginY + mParent.ItemSize.Height);
                nextIndex = (nextIndex - step * mColumnCount < 0) ? 0 : nextIndex - step * mColumnCount;
            }
            if (key == Keys.PageDown && mParent.VScrollBar != null)
            {
                int maxSetp = mParent.VScrollBar.MaxStep;
                int step = maxSetp / (mParent.ItemMarginY + mParent.ItemSize.Height);
                // PageDown moves forward by the same number of rows and clamps at the last item.
                nextIndex = (nextIndex + step * mColumnCount >= mParent.Items.Count) ? mParent.Items.Count - 1 : nextIndex + step * mColumnCount;
            }
            if (key == Keys.Home)
                return 0;
            if (key == Keys.End)
                return mParent.Items.Count - 1;
            return nextIndex;
        }
        /// <summary>
        /// Defaults to one column, so the arithmetic never divides by zero before ColumnCount is
        /// set.
        /// </summary>
        private int mColumnCount = 1;

        /// <summary>
        /// Recomputes the cached layout for a rectangle: the row count, the first and last row and
        /// item it covers, and the item width. The item width is the rectangle's width minus
        /// ColumnCount + 1 horizontal margins, shared by the columns, so width 430, 4 columns and
        /// 10-pixel margins give (430 - 50) / 4 = 95. Returns false when all rows plus the top
        /// margin are taller than the rectangle. For example, 3 rows of 80-pixel items with
        /// 10-pixel margins need 280 pixels, so a 250-pixel rectangle gives false.
        /// </summary>
        private bool ComputerRegion(Rectangle rect, IList<ICommonListViewItem> items)
        {
            mOneColumn = OneColumnVolume(rect.Width, items.Count);
            mStartRow = StartRow(rect.Top);
            mStartItem = StartItem(rect.Top);
            mEndRow = EndRow(rect.Bottom);
            mEndItem = EndItem(rect.Bottom);
            mItemWidth = (rect.Width - ((mColumnCount + 1) * mParent.ItemMarginX)) / mColumnCount;
            mItemWidth = mItemWidth < 0 ? 0 : mItemWidth;
            if (mOneColumn * (mParent.ItemSize.Height + mParent.ItemMarginY) + mParent.ItemMarginY > rect.Height)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Number of rows needed: the item count divided by ColumnCount and rounded up, so 10 items
        /// in 4 columns need 3 rows and 0 items need 0.
        /// </summary>
        private int OneColumnVolume(int width, int no)
        {
            int columnCount = mColumnCount;
            decimal PerColumn = (decimal)no / (decimal)columnCount;
            return (int)decimal.Ceiling(PerColumn);
        }

        /// <summary>
        /// Row containing a content-space y, by integer division by the row pitch; y 185 with
        /// 90-pixel rows gives row 2.
        /// </summary>
        private int StartRow(int top)
        {
            return (int)decimal.Truncate((decimal)(top / (mParent.ItemSize.Height + mParent.ItemMarginY)));
        }

        /// <summary>
        /// Returns -1 when the edge lies inside the top margin, which leaves a row loop running up
        /// to it with no iterations.
        /// </summary>
        private int EndRow(int bottom)
        {
            if (bottom < mParent.ItemMarginY)
                return -1;
            return (int)decimal.Ceiling((decimal)(bottom / (mParent.ItemSize.Height + mParent.ItemMarginY)));
        }

        /// <summary>
        /// First item of the row containing top; top 185, 90-pixel rows and 4 columns give item 8.
        /// </summary>
        private int StartItem(int top)
        {
            return (int)(mColumnCount * decimal.Truncate((decimal)(top / (mParent.ItemSize.Height + mParent.ItemMarginY))));
        }

        /// <summary>
        /// Last item of the row containing bottom, clamped to the last item. Bottom 185 with
        /// 90-pixel rows and 4 columns gives 3 + 4 * 2 = 11, which is pulled back to 9 in a 10-item
        /// list; on an empty list the clamp gives -1.
        /// </summary>
        private int EndItem(int bottom)
        {
            int item = (int)((mColumnCount - 1) + mColumnCount * decimal.Ceiling((decimal)(bottom / (mParent.ItemSize.Height + mParent.ItemMarginY))));
            if (item >= mParent.Items.Count)
                item = mParent.Items.Count - 1;
            return item;
        }

        /// <summary>
        /// Column containing an x measured from the client's left edge. It divides by the cached
        /// mItemWidth, so ComputerRegion must already have run.
        /// </summary>
        private int StartColumn(int left)
        {
            return (int)decimal.Truncate((decimal)(left / (mItemWidth + mParent.ItemMarginX)));
        }

        /// <summary>
        /// Column containing a right edge measured from the client's left edge, after the leading
        /// margin is removed. It returns -1 when the edge lies in that margin, which empties
        /// HitTestRegion's column loop.
        /// </summary>
        private int EndColumn(int right)
        {
            if (right < mParent.ItemMarginX)
                return -1;
            // A right edge past the last column is pulled back to the last column.
            int column = (int)decimal.Truncate((decimal)((right - mParent.ItemMarginX) / (mItemWidth + mParent.ItemMarginX)));
            if (column >= mColumnCount)
                return mColumnCount - 1;
            return column;
        }

        /// <summary>
        /// Number of rows as last computed by ComputerRegion; it sizes the scroll range and bounds
        /// the insertion-mark row.
        /// </summary>
        private int mOneColumn;
        /// <summary>
        /// First and last row and item for the rectangle last passed to ComputerRegion; OnDraw
        /// overwrites the two item bounds from its clip rectangle.
        /// </summary>
        private int mStartRow;
        private int mEndRow;
        private int mStartItem;
        private int mEndItem;

        /// <summary>
        /// Places each listed index with the same grid formula as OnDraw. It then either
        /// invalidates that cell so the parent repaints it later, or draws it right away through
        /// the active view mode's item UI onto g. A Graphics passed in is disposed at the end, so
        /// DrawItems hands over ownership and nothing may use it afterwards.
        /// </summary>
        private void UpdateItems(int[] indecis, bool invalidate, Graphics g)
        {
            IList<ICommonListViewItem> items = mParent.Items;
            int scrollBarValue = mParent.VScrollBarValue;
            int scrollBarWidth = mParent.VScrollBarWidth;
            Rectangle draw = new Rectangle();
            draw.Size = new Size(mItemWidth, mParent.ItemSize.Height);
            for (int i = 0; i < indecis.Length; i++)
            {
                int index = indecis[i];
                // As an example, index 6 with 4 columns, 80-pixel items and 10-pixel margins is
                // row 1, so y = 90 + 10 = 100. Its column 2 gives x = ClientLeft + 2 * (10 + item
                // width) + 10.
                int y = index / mColumnCount * (mParent.ItemSize.Height + mParent.ItemMarginY) + mParent.ItemMarginY;
                int x = mParent.ClientLeft + index % (mColumnCount) * (mParent.ItemMarginX + mItemWidth) + mParent.ItemMarginX;
                draw.Location = new Point(x, y - scrollBarValue);
                if (invalidate)
                {
                    mParent.Invalidate(draw);
                }
                else
                {
                    mParent.ActiveViewMode.ItemViewUI.DrawItem(g, items[index], draw);
                }
            }
            if (g != null)
                g.Dispose();
        }

        /// <summary>
        /// Lays out over the full control height starting at the client's left edge, after the base
        /// adjustment. It then passes three values to the scroll bar: the visible height, the
        /// content height, and one row pitch. The content height is the top margin plus one pitch
        /// per row, e.g. 10 + 90 * 3 = 280 for three rows.
        /// </summary>
        protected override void AdjustVScrollBar()
        {
            base.AdjustVScrollBar();
            Rectangle rect = new Rectangle(mParent.ClientLeft, mParent.Top, mParent.ClientWidth, mParent.Height);
            IList<ICommonListViewItem> items = mParent.Items;
            ComputerRegion(rect, items);
            mParent.VScrollBar.SetStyle(rect.Height, mParent.ItemMarginY + (mParent.ItemMarginY + mParent.ItemSize.Height) * mOneColumn, (mParent.ItemSize.Height + mParent.ItemMarginY));
        }

        /// <summary>
        /// Recomputes the layout for the client rectangle and passes true to CheckForVScrollBar
        /// exactly when the rows do not fit, because ComputerRegion returns false in that case.
        /// </summary>
        public override void DoLayout()
        {
            Rectangle rect = mParent.ClientRectangle;
            IList<ICommonListViewItem> items = mParent.Items;
            CheckForVScrollBar(!ComputerRegion(rect, items));
        }

        /// <summary>
        /// Repaints whole rows touched by the clip rectangle. Its top and bottom are shifted by the
        /// scroll value into content space and turned into the first item of the top row and the
        /// last item of the bottom row. The background is cleared, and each item in that range is
        /// drawn in its grid cell.
        /// </summary>
        public override void OnDraw(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle clipRect = e.ClipRectangle;
            IList<ICommonListViewItem> items = mParent.Items;
            int scrollBarValue = mParent.VScrollBarValue;
            int scrollBarWidth = mParent.VScrollBarWidth;
            mStartItem = StartItem(clipRect.Top + scrollBarValue);
            mEndItem = EndItem(clipRect.Bottom + scrollBarValue);
            g.Clear(mParent.BackColor);
            Rectangle draw = new Rectangle();
            draw.Size = new Size(mItemWidth, mParent.ItemSize.Height);
            for (int i = mStartItem; i <= mEndItem; i++)
            {
                int y = i / mColumnCount * (mParent.ItemSize.Height + mParent.ItemMarginY) + mParent.ItemMarginY;
                int x = mParent.ClientLeft + i % mColumnCount * (mParent.ItemMarginX + mItemWidth) + mParent.ItemMarginX;
                draw.Location = new Point(x, y - scrollBarValue);
                mParent.ActiveViewMode.ItemViewUI.DrawItem(g, items[i], draw);
            }
        }

        /// <summary>
        /// Only marks the listed cells for a later repaint; no Graphics is created.
        /// </summary>
        public override void InvalidateItems(int[] indecis)
        {
            UpdateItems(indecis, true, null);
        }

        /// <summary>
        /// Draws the listed items at once on a newly created antialiased Graphics, which
        /// UpdateItems disposes when done.
        /// </summary>
        public override void DrawItems(int[] indecis)
        {
            Graphics g = mParent.CreateGraphics();
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            UpdateItems(indecis, false, g);
        }

        public override void OnScrolled(ScrollEventArgs e)
        {

        }

        /// <summary>
        /// Renders only the listed items, at their current on-screen grid positions, onto a new
        /// bitmap the size of the client area; the caller receives the bitmap.
        /// </summary>
        public override Image OnDrawThumbnail(Point point, IList<int> indecis)
        {
            Image image = new Bitmap(mParent.ClientSize.Width, mParent.ClientSize.Height);
            int scrollBarValue = mParent.VScrollBarValue;
            Graphics g = Graphics.FromImage(image);
            Rectangle draw = new Rectangle();
            draw.Size = new Size(mItemWidth, mParent.ItemSize.Height);
            foreach (var i in indecis)
            {
                int y = i / mColumnCount * (mParent.ItemSize.Height + mParent.ItemMarginY) + mParent.ItemMarginY;
                int x = mParent.ClientLeft + i % mColumnCount * (mParent.ItemMarginX + mItemWidth) + mParent.ItemMarginX;
                draw.Location = new Point(x, y - scrollBarValue);
                mParent.ActiveViewMode.ItemViewUI.DrawItem(g, mParent.Items[i], draw);
            }
            return image;
        }

        /// <summary>
        /// Takes the item's cell from GetItemBound and lets the active view mode's item UI work out
        /// the text area inside it.
        /// </summary>
        public override Rectangle GetItemTextBound(ICommonListViewItem item)
        {
            Rectangle itemBound = GetItemBound(item);
            Rectangle textBound = mParent.ActiveViewMode.ItemViewUI.GetItemTextBound(itemBound);

            return textBound;
        }

        /// <summary>
        /// Client-space cell of an item, found from its position in the parent's list and offset by
        /// the current scroll value.
        /// </summary>
        public override Rectangle GetItemBound(ICommonListViewItem item)
        {
            int pos = mParent.Items.IndexOf(item);
            int scrollBarValue = mParent.VScrollBarValue;
            int y = pos / mColumnCount * (mParent.ItemSize.Height + mParent.ItemMarginY) + mParent.ItemMarginY;
            int x = mParent.ClientLeft + pos % (mColumnCount) * (mParent.ItemMarginX + mItemWidth) + mParent.ItemMarginX;
            return new Rectangle() { Location = new Point(x, y - scrollBarValue), Size = new Size(mItemWidth, mParent.ItemSize.Height) };
        }

        /// <summary>
        /// Scrolls just enough to bring an item's row into view. ValueAtTop is the row's top
        /// relative to the viewport, and ValueAtBottom is its bottom plus one margin. A negative
        /// top scrolls up by that amount, a bottom below the control height scrolls down by the
        /// overflow, and a row already in view returns without invalidating. For example, a row
        /// bottom at 530 in a 500-pixel control raises the scroll value by 30.
        /// </summary>
        public override void EnsureVisible(ICommonListViewItem item)
        {
            int pos = mParent.Items.IndexOf(item);
            int scrollBarValue = mParent.VScrollBarValue;
            int ValueAtTop = (mParent.ItemMarginY + mParent.ItemSize.Height) * (pos / mColumnCount) - scrollBarValue;
            int ValueAtBottom = (mParent.ItemMarginY + mParent.ItemSize.Height) * (pos / mColumnCount + 1) + mParent.ItemMarginY - scrollBarValue;
            if (ValueAtTop < 0)
            {
                if (mParent.VScrollBar != null)
                    mParent.VScrollBar.Value += ValueAtTop;
            }
            else if (ValueAtBottom > mParent.Height && mParent.VScrollBar != null)
            {
                mParent.VScrollBar.Value += ValueAtBottom - mParent.Height;
            }
            else
            {
                return;
            }
            // For the last item, a visible scroll bar is pinned to MaxValue minus the control
            // height instead of the computed offset.
            if (pos == mParent.Items.Count - 1)
            {
                if (mParent.VScrollBar != null && mParent.VScrollBar.Visible)
                    mParent.VScrollBar.Value = mParent.VScrollBar.MaxValue - mParent.Height;
            }

            mParent.Invalidate();
        }

        /// <summary>
        /// Works out where a drag would insert, as a vertical mark; over an existing item
        /// InsertIndex is -1. x is the gap within a row: 0 left of the first item's middle,
        /// ColumnCount right of the last item's middle, otherwise the number of item midpoints
        /// passed. y is the row from the content-space point, and the index is y * ColumnCount + x.
        /// </summary>
        public override void CalculateInsertionMark(InsertionMark insertionMark, Point p)
        {
            insertionMark.IsVertical = true;
            if (HitTest(p).Item != null)
            {
                insertionMark.InsertIndex = -1;
                return;
            }
            int itemMarginX = mParent.ItemMarginX;
            int itemMarginY = mParent.ItemMarginY;
            var itemSize = new Size(mItemWidth, mParent.ItemSize.Height);
            int scrollBarVlaue = mParent.VScrollBarValue;
            p.Y += scrollBarVlaue;
            int x = 0, y = 0;
            if (p.X < mParent.ClientLeft + itemMarginX + itemSize.Width / 2)
            {
                x = 0;
            }
            else if (p.X > mParent.Width - itemMarginX - itemSize.Width / 2)
            {
                x = mColumnCount;
            }
            else
            {
                // With ClientLeft 0, 10-pixel margins and 95-pixel items, x 200 gives ceil((200 -
                // 10 - 47) / 105) = ceil(143 / 105) = 2, the gap before column 2.
                x = (int)Math.Ceiling(((float)(p.X - mParent.ClientLeft - itemMarginX - itemSize.Width / 2)) /
                   ((float)(itemMarginX + itemSize.Width)));
            }
            // The row threshold is 1.5 margins plus one item height, e.g. 95 for 10-pixel margins
            // and 80-pixel items. A content y below it is row 0, and y 200 becomes ceil(105 / 90)
            // = 2.
            if (p.Y < (int)(itemMarginY * 1.5f) + itemSize.Height)
            {
                y = 0;
            }
            else if (mParent.VScrollBar != null && p.Y > mParent.Height + mParent.VScrollBar.MaxValue - ((int)(itemMarginY * 1.5f) + itemSize.Height))
            {
                // A point within that same band of the content's end maps to the last row.
                y = mOneColumn - 1;
            }
            else
            {
                y = (int)Math.Ceiling(((float)(p.Y - ((int)(itemMarginY * 1.5f) + itemSize.Height))) / ((float)(itemSize.Height + itemMarginY)));
            }
            int calX = y * mColumnCount + x;
            // An index past the end is pulled back into the last row, or the row above it, keeping
            // the same gap. With 10 items in 4 columns (remainder 2), calX 13 (gap 1) becomes 8 +
            // 1 = 9 and calX 15 (gap 3) becomes 4 + 3 = 7. An index equal to Count is kept.
            if (calX > mParent.Items.Count)
            {
                int number = calX % mColumnCount;
                int num = mParent.Items.Count % mColumnCount;
                if (number <= num)
                {
                    calX = (mParent.Items.Count / mColumnCount) * mColumnCount + number;
                }

                else
                {
                    calX = (mParent.Items.Count / mColumnCount - 1) * mColumnCount + number;
                }
            }
            insertionMark.InsertIndex =calX;
        }

        /// <summary>
        /// Returns the item whose cell holds the point, or null when the point is in a margin, past
        /// the last item, or the layout has no size. The point is moved to content space and
        /// divided by the column and row pitch, and both remainders must exceed the margins. For
        /// example, x 120 with 10-pixel margins and 95-pixel items is column 1 with remainder 15,
        /// inside the item.
        /// </summary>
        public override ICommonListViewItem SimpleHitTest(Point point)
        {
            ICommonListViewItem item = null;
            if (mItemWidth <= 0 || mParent.ItemSize.Height <= 0)
                return null;
            int index = -1;
            int offsetX = mParent.VScrollBarValue;
            int pointx = point.X - mParent.ClientLeft;
            int pointy = point.Y + offsetX;
            int colNo = pointx / (mParent.ItemMarginX + mItemWidth);
            int firstX = pointx - (colNo) * (mParent.ItemMarginX + mItemWidth);
            int rowNo = pointy / (mParent.ItemMarginY + mParent.ItemSize.Height);
            int firstY = pointy - (rowNo) * (mParent.ItemMarginY + mParent.ItemSize.Height);
            if (firstX > mParent.ItemMarginX && firstY > mParent.ItemMarginY)
            {
                // mOneRow always equals ColumnCount because its setter assigns both. The colNo
                // check rejects points right of the last column, which would otherwise land on an
                // index in the next row.
                index = rowNo * mOneRow + colNo;
                if (index >= mParent.Items.Count)
                    index = -1;
                else if (colNo < mOneRow)
                    item = mParent.Items[index];
            }
            return item;
        }

        /// <summary>
        /// Adds Direction flags for a point within half an item plus a margin of an edge of the
        /// control, and those flags combine at corners. The active view mode's item UI then
        /// completes the hit test from that info.
        /// </summary>
        public override CommonListViewHitTestInfo HitTest(Point point)
        {
            var item = SimpleHitTest(point);
            int index = mParent.Items.IndexOf(item);
            Direction dir = Direction.None;
            if (point.X > mParent.ClientLeft + (mParent.Width - mItemWidth / 2 - mParent.ItemMarginX))
                dir |= Direction.Right;
            if (point.X < mParent.ClientLeft + (mItemWidth / 2 + mParent.ItemMarginX))
                dir |= Direction.Left;
            if (point.Y > mParent.Height - mParent.ItemSize.Height / 2 - mParent.ItemMarginY)
                dir |= Direction.Bottom;
            if (point.Y < mParent.ItemSize.Height / 2 + mParent.ItemMarginY)
                dir |= Direction.Top;
            var info = new CommonListViewHitTestInfo(item, index, dir);
            return mParent.ActiveViewMode.ItemViewUI.HitTest(point, info);
        }

        /// <summary>
        /// Collects the items whose cells a selection rectangle spans. Each edge is first shifted
        /// inward by SelectStartDefine times the item height or width, then turned into rows from
        /// content-space y and columns from x relative to the client's left edge. Positions past
        /// the last item are skipped. The four returned indices are the top-left, top-right,
        /// bottom-right and bottom-left cells, with the bottom two clamped to the last item.
        /// </summary>
        public override CommonListViewHitTestRegionInfo HitTestRegion(Rectangle rect)
        {
            int scrollBarValue = mParent.VScrollBarValue;
            int startRow = StartRow(rect.Top + scrollBarValue + (int)(mParent.SelectStartDefine * mParent.ItemSize.Height));
            int endRow = EndRow(rect.Bottom + scrollBarValue - mParent.ItemMarginY - (int)(mParent.SelectStartDefine * mParent.ItemSize.Height));
            int startColumn = StartColumn(rect.Left - mParent.ClientLeft + (int)(mParent.SelectStartDefine * mItemWidth));
            int endColumn = EndColumn(rect.Right - mParent.ClientLeft - (int)(mParent.SelectStartDefine * mItemWidth));
            List<ICommonListViewItem> list = new List<ICommonListViewItem>();
            for (int i = startRow; i <= endRow; i++)
            {
                for (int j = startColumn; j <= endColumn; j++)
                {
                    int pos = i * mColumnCount + j;
                    if (pos < mParent.Items.Count)
                        list.Add(mParent.Items[pos]);
                }
            }
            int startItem = startRow * mColumnCount + startColumn;
            int topItem = startRow * mColumnCount + endColumn;
            int botItem = Math.Min((endRow * mColumnCount + endColumn), mParent.Items.Count - 1);
            int lastItem = Math.Min((endRow * mColumnCount + startColumn), mParent.Items.Count - 1);
            return new CommonListViewHitTestRegionInfo(list.ToArray(), startItem, topItem, botItem, lastItem);
        }

        /// <summary>
        /// Row stride for SimpleHitTest, kept equal to mColumnCount by the ColumnCount setter.
        /// </summary>
        private int mOneRow = 1;
        /// <summary>
        /// Cell width from ComputerRegion, never below 0; at 0 SimpleHitTest returns null for every
        /// point.
        /// </summary>
        private int mItemWidth;
    }
}

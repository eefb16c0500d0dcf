/*
 * Lays out list items in a left-to-right, top-to-bottom grid that scrolls vertically, and draws,
 * hit-tests, selects and navigates them for the owning CommonListView. ComputerRegion derives the
 * items per row (mOneRow) and the row count (mOneColumn) from the width. DoLayout and
 * AdjustVScrollBar use those values to decide on and size the vertical scroll bar. Every position
 * uses the same pitch, item size plus margin, and subtracts the scroll value, so index, row/column
 * and pixel rectangle convert both ways. mOneRow is assigned only in ComputerRegion, so a layout
 * pass must run before any method divides by it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
    /// <summary>
    /// 内容方向   从左到右，从上到下。
    /// 垂直排列。
    /// </summary>
    public class HorizontalFlowUI : ACommonListViewUI
    {
        /// <summary>
        /// Items per row, never below 1 once computed. Every conversion between an item index and
        /// its row and column uses it.
        /// </summary>
        int mOneRow;
        /// <summary>
        /// Rows needed for all items, the ceiling of count / mOneRow. It sizes the scroll range and
        /// bounds the insertion row.
        /// </summary>
        int mOneColumn;
        /// <summary>
        /// Visible row and item range. ComputerRegion writes all four fields, and OnDraw rewrites
        /// the row fields and mEndItem. mEndItem is clamped to the last item index, which is -1 for
        /// an empty list.
        /// </summary>
        int mStartRow;
        int mStartItem;
        int mEndRow;
        int mEndItem;

        public HorizontalFlowUI(CommonListView parent)
            : base(parent)
        {
        }

        /// <summary>
        /// 计算 ListView 可以绘制的行数范围，
        /// </summary>
        private bool ComputerRegion(Rectangle rect, IList<ICommonListViewItem> items)
        {
            // Example: width 500, marginX 10, item width 80 gives 490 / 90 = 5 per row. With 23
            // items that needs ceiling(23 / 5) = 5 rows.
            this.mOneRow = this.OneRowVolume(rect.Width);
            this.mOneColumn = this.OneColumnVolume(rect.Width, items.Count);

            this.mStartRow = StartRow(rect.Top);
            // First index on the start row. Row 2 at 5 per row starts at item 10.
            this.mStartItem = this.mStartRow * this.mOneRow;

            this.mEndRow = EndRow(rect.Bottom);
            // Last index on mEndRow is (mEndRow + 1) * mOneRow - 1. It is then clamped so it never
            // passes the last item.
            this.mEndItem = ((mEndRow + 1) * this.mOneRow) - 1;
            if (mEndItem >= items.Count)
            {
                mEndItem = items.Count - 1;
            }

            // 判断是否需要显示  垂直滚动条。
            // 如果 mOneColumn 的行数*item 的高度 > rect.Height, 那么就需要显示 垂直滚动条。
            if (this.mOneColumn
                * (this.mParent.ItemSize.Height + this.mParent.ItemMarginY) + mParent.ItemMarginY > rect.Height)
            {
                // Example: 5 rows at 60 + 10 plus a 10 top margin needs 360 pixels, which
                // overflows a 300-pixel rect. A false result therefore means a scroll bar is
                // required.
                return false;
            }

            return true;
        }

        private int OneRowVolume(int width)
        {
            // One leading margin is subtracted because each item is preceded by one margin. The
            // division is integer, so (500 - 10) / (10 + 80) = 5.
            int result = (int)decimal.Truncate((decimal)((width - this.mParent.ItemMarginX) / (this.mParent.ItemMarginX + this.mParent.ItemSize.Width)));
            // A control narrower than one item still gets one column. This keeps mOneRow nonzero
            // for the divisions elsewhere.
            if (result <= 0)
            {
                return 1;
            }
            return result;
        }

        private int OneColumnVolume(int width, int no)
        {
            int volume = this.OneRowVolume(width);
            // Ceiling counts a partly filled last row. 23 items at 5 per row gives 4.6, which
            // rounds up to 5; zero items gives 0.
            decimal v = ((decimal)no) / ((decimal)volume);
            return (int)Decimal.Ceiling(v);
        }

        private int StartRow(int top)
        {
            // Integer division by the row pitch: top 130 with pitch 60 gives row 2. Callers pass
            // coordinates already shifted by the scroll value.
            return (int)decimal.Truncate((decimal)(top / (this.mParent.ItemSize.Height + this.mParent.ItemMarginY)));
        }

        private int EndRow(int bottom)
        {
            // A bottom inside the first top margin covers no row. Returning -1 makes the callers'
            // row loops run zero times.
            if (bottom < this.mParent.ItemMarginY)
            {
                return -1;
            }
            // The division is done on integers before Ceiling, so bottom 250 with pitch 60 gives
            // row 4.
            return (int)decimal.Ceiling((decimal)(bottom / (this.mParent.ItemSize.Height + this.mParent.ItemMarginY)));
        }

        private int StartColumn(int left)
        {
            // Column from a left edge by integer division with the column pitch. Unlike EndColumn,
            // no margin is subtracted first.
            return (int)decimal.Truncate((decimal)(left / (this.mParent.ItemSize.Width + this.mParent.ItemMarginX)));
        }

        private int EndColumn(int right)
        {
            if (right < this.mParent.ItemMarginX)
            {
                return -1;
            }
            // Example: right 500, margin 10, pitch 90 gives 490/90 = 5. Reaching mOneRow or beyond
            // is pulled back to the last column, column 4 here.
            int result = (int)decimal.Truncate((decimal)((right - this.mParent.ItemMarginX) / (this.mParent.ItemSize.Width + this.mParent.ItemMarginX)));

            if (result >= this.mOneRow)
            {
                return this.mOneRow - 1;
            }
            return result;
        }

        /// <summary>
        /// Shared by InvalidateItems and DrawItems. For each index it rebuilds the cell rectangle
        /// and shifts it up by the scroll value. It then either invalidates that area or draws the
        /// item into g, and it disposes g at the end, so callers must not reuse it.
        /// </summary>
        private void UpdateItems(int[] indecis, bool invalidate, Graphics g)
        {
            IList<ICommonListViewItem> items = this.mParent.Items;
            int value = this.mParent.VScrollBarValue;
            for (int i = 0; i < indecis.Length; i++)
            {
                int index = indecis[i];
                int row = index / this.mOneRow;
                // Equivalent to index % mOneRow. Index 12 at 5 per row lands in row 2, column 2.
                int col = index - row * this.mOneRow;
                Point point2 = new Point(this.mParent.ClientLeft + this.mParent.ItemMarginX + (this.mParent.ItemMarginX + this.mParent.ItemSize.Width) * col, this.mParent.ItemMarginY + (this.mParent.ItemMarginY + this.mParent.ItemSize.Height) * row - value);
                Rectangle r = new Rectangle(point2, this.mParent.ItemSize);

                if (invalidate)
                {
                    this.mParent.Invalidate(r);
                }
                else
                {
                    this.mParent.ActiveViewMode.ItemViewUI.DrawItem(g, items[index], r);
                }
            }
            // Invalidate mode passes null, so only a Graphics created by DrawItems reaches this
            // dispose.
            if (g != null)
            {
                g.Dispose();
            }
        }

        /// <summary>
        /// 调节VScrollBar
        /// </summary>
        protected override void AdjustVScrollBar()
        {
            // ComputerRegion is called here only to refresh mOneRow and mOneColumn for the current
            // width; its return value is not used.
            base.AdjustVScrollBar();

            // 矩形范围
            Rectangle rect = new Rectangle(mParent.ClientLeft, mParent.Top, mParent.ClientWidth, mParent.Height);

            // ListViewItem 集合
            IList<ICommonListViewItem> items = this.mParent.Items;

            // ListViewItem 集合范围
            ComputerRegion(rect, items);

            // Passes the visible height, the full content height and one row pitch. The content
            // height is a top margin plus one pitch per row, e.g. 10 + 70 * 5 = 360.
            this.mParent.VScrollBar.SetStyle(
                rect.Height, 
                mParent.ItemMarginY + (this.mParent.ItemMarginY + this.mParent.ItemSize.Height) * mOneColumn,
                this.mParent.ItemSize.Height + this.mParent.ItemMarginY);
        }

        /// <summary>
        /// 开始布局
        /// </summary>
        public override void DoLayout()
        {
            Rectangle rect = this.mParent.ClientRectangle;
            IList<ICommonListViewItem> items = this.mParent.Items;
            // ComputerRegion returns false when the rows overflow the client height, so the
            // negation asks for a scroll bar exactly in that case.
            this.CheckForVScrollBar(!ComputerRegion(rect, items));
        }

        public override void OnDraw(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = e.ClipRectangle;
            IList<ICommonListViewItem> items = this.mParent.Items;
            int value = this.mParent.VScrollBarValue;
            // The clip rectangle is moved into content coordinates by adding the scroll value, so
            // only the rows it touches are painted. Each cell's y is shifted back by the same
            // value when drawn.
            int startRow = StartRow(rect.Top + value);
            int endRow = EndRow(rect.Bottom + value);
            int startColumn = StartColumn(this.mParent.ClientLeft);
            int endColumn = EndColumn(this.mParent.ClientWidth);

            mStartRow = startRow;
            mEndRow = endRow;
            // Refreshes the visible-range fields from this paint's clip rectangle, clamped to the
            // last item as in ComputerRegion.
            mEndItem = ((mEndRow + 1) * this.mOneRow) - 1;
            if (mEndItem >= items.Count)
            {
                mEndItem = items.Count - 1;
            }

            // Clears to the background color first, so margins and cells past the last item come
            // out blank.
            g.Clear(this.mParent.BackColor);
            for (int row = startRow; row <= endRow; row++)
            {
                for (int col = startColumn; col <= endColumn; col++)
                {
                    int y = row * (this.mParent.ItemSize.Height + this.mParent.ItemMarginY) + this.mParent.ItemMarginY;
                    int x = this.mParent.ClientLeft + col * (this.mParent.ItemSize.Width + this.mParent.ItemMarginX) + this.mParent.ItemMarginX;
                    int index = row * this.mOneRow + col;
                    // Indices grow by row and then by column. Every later cell has a larger index,
                    // so the first one past the end lets painting stop.
                    if (index >= items.Count)
                    {
                        return;
                    }

                    Rectangle r = new Rectangle(x, y - value, this.mParent.ItemSize.Width, this.mParent.ItemSize.Height);
                    this.mParent.ActiveViewMode.ItemViewUI.DrawItem(g, items[index], r);
                }
            }
        }

        public override void InvalidateItems(int[] indecis)
        {
            UpdateItems(indecis, true, null);
        }

        public override void DrawItems(int[] indecis)
        {
            Graphics g = mParent.CreateGraphics();
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            UpdateItems(indecis, false, g);
        }

        public override void OnScrolled(ScrollEventArgs e)
        {
        }

        public override Image OnDrawThumbnail(Point point, IList<int> indecis)
        {
            // The bitmap is at least one item plus margins on each axis, so a thumbnail of a tiny
            // control can still hold an item.
            int width = this.mParent.ClientWidth;
            int widthneed = this.mParent.ItemMarginX*2 + this.mParent.ItemSize.Width;
            if (width < widthneed + mParent.ClientLeft)
            {
                width = widthneed + mParent.ClientLeft;
            }

            int height = this.mParent.ClientSize.Height;
            int heightneed = this.mParent.ItemMarginY * 2 + this.mParent.ItemSize.Height;
            if (height < heightneed)
            {
                height = heightneed;
            }

            Image image = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(image);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            foreach (int index in indecis)
            {
                // GetItemBound places each item where it sits on screen, including the scroll
                // offset. Items therefore keep their relative positions in the thumbnail.
                Rectangle r = this.GetItemBound(this.mParent.Items[index]);
                this.mParent.ActiveViewMode.ItemViewUI.DrawItem(g, this.mParent.Items[index], r);
            }

            return image;
        }

        public override ICommonListViewItem SimpleHitTest(Point point)
        {
            // Returns null for an empty item size rather than mapping points onto zero-sized
            // cells.
            if (this.mParent.ItemSize.Width <= 0 || this.mParent.ItemSize.Height <= 0)
            {
                return null;
            }
            ICommonListViewItem item = null;
            int index = -1;
            int pos = this.mParent.VScrollBarValue;
            int _x = point.X - this.mParent.ClientLeft;
            int _y = point.Y + pos;
            // Example: pitch 90, marginX 10, x 200 gives column 2 with offset 20. An offset of 10
            // or less lies in the gap before the item, so nothing is hit.
            int _c = _x / (this.mParent.ItemMarginX + this.mParent.ItemSize.Width);
            int _distanceC = _x - _c * (this.mParent.ItemMarginX + this.mParent.ItemSize.Width);
            int _r = _y / (this.mParent.ItemMarginY + this.mParent.ItemSize.Height);
            int _distanceR = _y - _r * (this.mParent.ItemMarginY + this.mParent.ItemSize.Height);

            if (_distanceC > this.mParent.ItemMarginX && _distanceR > this.mParent.ItemMarginY)
            {
                // A point right of the last column gives _c >= mOneRow. The else-if below rejects
                // it, even when the index would map to an item in a later row.
                index = _r * this.mOneRow + _c;
                if (index >= this.mParent.Items.Count)
                {
                    index = -1;
                }
                else if (_c < this.mOneRow)
                {
                    item = this.mParent.Items[index];
                }
            }
            return item;
        }

        public override CommonListViewHitTestInfo HitTest(Point point)
        {
            // 得到 在 point 所在的  item
            ICommonListViewItem item = this.SimpleHitTest(point);
            int index = this.mParent.Items.IndexOf(item);
            // Direction flags mark whether the point is within half an item plus margin of each
            // control edge. Several can be set together, e.g. a top-left corner gives Left and
            // Top.
            Direction direction = Direction.None;

            // 计算point  是否在 item 的左边，右边，上边，下边， 用作排序的时候使用
            // 如果 是横向坐标，靠近右边
            if (point.X > this.mParent.ClientLeft + (this.mParent.Width - this.mParent.ItemSize.Width / 2 - this.mParent.ItemMarginX))
            {
                direction |= Direction.Right;
            }

            // 如果是横向坐标， 靠近左边
            if (point.X < this.mParent.ClientLeft + (this.mParent.ItemSize.Width / 2 + this.mParent.ItemMarginX))
            {
                direction |= Direction.Left;
            }

            // 如果是 纵向坐标靠下边
            if (point.Y > this.mParent.Height - this.mParent.ItemSize.Height / 2 - this.mParent.ItemMarginY)
            {
                direction |= Direction.Bottom;
            }

            // 如果是 纵向坐标靠上边
            if (point.Y < this.mParent.ItemSize.Height / 2 + this.mParent.ItemMarginY)
            {
                direction |= Direction.Top;
            }

            CommonListViewHitTestInfo hitInfo = new CommonListViewHitTestInfo(item, index, direction);

            // The item view UI receives the grid result last and returns the final hit info.
            return this.mParent.ActiveViewMode.ItemViewUI.HitTest(point, hitInfo);
        }

        public override CommonListViewHitTestRegionInfo HitTestRegion(Rectangle rect)
        {
            // 计算 测试区域的行
            int value = this.mParent.VScrollBarValue;
            // Each edge of the selection rectangle is pulled inward by SelectStartDefine times the
            // item size. The rectangle must therefore cover that fraction of an item before the
            // item is selected.
            int startRow = StartRow(rect.Top + value + (int)(this.mParent.SelectStartDefine * this.mParent.ItemSize.Height));
            int endRow = EndRow(rect.Bottom + value - this.mParent.ItemMarginY - (int)(this.mParent.SelectStartDefine * this.mParent.ItemSize.Height));
            int startColumn = StartColumn(rect.Left - this.mParent.ClientLeft + (int)(this.mParent.SelectStartDefine * this.mParent.ItemSize.Width));
            int endColumn = EndColumn(rect.Right - this.mParent.ClientLeft - (int)(this.mParent.SelectStartDefine * this.mParent.ItemSize.Width));

            List<ICommonListViewItem> list = new List<ICommonListViewItem>();

            for (int row = startRow; row <= endRow; row++)
            {
                for (int col = startColumn; col <= endColumn; col++)
                {
                    int y = row * (this.mParent.ItemSize.Height + this.mParent.ItemMarginY) + this.mParent.ItemMarginY;
                    int x = this.mParent.ClientLeft + col * (this.mParent.ItemSize.Width + this.mParent.ItemMarginX) + this.mParent.ItemMarginX;
                    int index = row * this.mOneRow + col;
                    if (index < this.mParent.Items.Count)
                    {
                        if (this.mParent.Items[index].Enabled)
                        {
                            // Disabled items are skipped even when their cell lies inside the
                            // rectangle.
                            list.Add(this.mParent.Items[index] as ICommonListViewItem);
                        }
                    }
                }
            }
            // The four values are the cell indices at the corners: top-left, top-right,
            // bottom-right and bottom-left. Only the bottom two are clamped to the last item.
            // Example: rows 1 to 2 and columns 0 to 3 at 5 per row give 5, 8, 13 and 10.
            int fromCol = startRow * mOneRow + startColumn;
            int shiftCol = startRow * mOneRow + endColumn;
            int toCol  = Math.Min(endRow * mOneRow + endColumn, this.mParent.Items.Count - 1);
            int anchorCol = Math.Min(endRow * mOneRow + startColumn, this.mParent.Items.Count-1);

            return new CommonListViewHitTestRegionInfo(list.ToArray(), fromCol, shiftCol, toCol, anchorCol);
        }

        public override Rectangle GetItemTextBound(ICommonListViewItem item)
        {
            Rectangle bound = GetItemBound(item);
            return this.mParent.ActiveViewMode.ItemViewUI.GetItemTextBound(bound);
        }

        public override Rectangle GetItemBound(ICommonListViewItem item)
        {
            // Reverses SimpleHitTest's mapping. Example: index 7 at 5 per row, pitch 90 by 70,
            // margins 10, scroll 0 gives row 1, column 2, at x = ClientLeft + 190 and y = 80.
            int index = this.mParent.Items.IndexOf(item);
            int pos = this.mParent.VScrollBarValue;
            int row = index / this.mOneRow;
            int col = index - row * this.mOneRow;
            Point p = new Point(this.mParent.ClientLeft + this.mParent.ItemMarginX + (this.mParent.ItemMarginX + this.mParent.ItemSize.Width) * col, this.mParent.ItemMarginY + (this.mParent.ItemMarginY + this.mParent.ItemSize.Height) * row - pos);
            return new Rectangle(p, this.mParent.ItemSize);
        }

        public override void EnsureVisible(ICommonListViewItem item)
        {
            int index = this.mParent.Items.IndexOf(item);
            int value = this.mParent.VScrollBarValue;
            int row = index / this.mOneRow;
            // step is the row top minus the scroll value. A negative step means the row starts
            // above the view, so the bar moves up by that much. Example: pitch 70, row 3, value
            // 300 gives -90, so the value becomes 210.
            int step = (this.mParent.ItemMarginY + this.mParent.ItemSize.Height) * row - value;
            // bottonStep is the row bottom plus one margin in view coordinates. Any overshoot past
            // the control height scrolls down by exactly that amount.
            int bottonStep = (this.mParent.ItemMarginY + this.mParent.ItemSize.Height) * (row + 1) + this.mParent.ItemMarginY - value;
            if (step < 0 && this.mParent.VScrollBar != null)
            {
                this.mParent.VScrollBar.Value += step;
            }
            if (bottonStep > this.mParent.Height && this.mParent.VScrollBar != null)
            {
                this.mParent.VScrollBar.Value += bottonStep - this.mParent.Height;
            }
            this.mParent.Invalidate();
        }

        public override int NextIndex(int index, Keys key)
        {
            // Keys without a case here leave the index unchanged.
            int result = index;
            switch (key)
            {
                case Keys.Right:
                    return GetNextRightValidIndex(index, this.mOneRow);
                case Keys.Left:
                    return GetValidIndexByLeft(index, this.mOneRow);

                case Keys.Down:
                    return GetValidIndexByDown(index, 1, this.mOneRow);
                case Keys.Up:
                    return GetValidIndexByUp(index, 1, this.mOneRow);

                case Keys.Next:
                    {
                        result = GetValidIndexByDown(index, 1, this.mOneRow);
                        if (this.mParent.VScrollBar != null)
                        {
                            // A page is as many whole rows as MaxStep holds at one row pitch, e.g.
                            // 350 / 70 = 5. Without a scroll bar, PageDown moves one row.
                            int step = this.mParent.VScrollBar.MaxStep / (this.mParent.ItemMarginY + this.mParent.ItemSize.Height);
                            result = GetValidIndexByDown(index, step, this.mOneRow);
                        }
                        return result;
                    }
                case Keys.Prior:
                    {
                        if (this.mParent.VScrollBar != null)
                        {
                            int step = this.mParent.VScrollBar.MaxStep / (this.mParent.ItemMarginY + this.mParent.ItemSize.Height);
                            return GetValidIndexByUp(index, step, this.mOneRow);
                        }
                        // Without a scroll bar, PageUp falls through and returns the index
                        // unchanged.
                        break;
                    }
                case Keys.Home:
                    return GetValidIndexByHome(index);

                case Keys.End:
                    return GetValidIndexByEnd(index);
            }
            return result;
        }

        /// <summary>
        /// 计算 插入标记。
        /// </summary>
        public override void CalculateInsertionMark(InsertionMark insertionMark, Point p)
        {
            insertionMark.IsVertical = true;
            if (this.HitTest(p).Item != null)
            {
                // Pointing at an item gives no insertion point, which is marked by -1.
                insertionMark.InsertIndex = -1;
                return;
            }
            int marginX = this.mParent.ItemMarginX;
            int marginY = this.mParent.ItemMarginY;
            Size itemSize = this.mParent.ItemSize;
            int vValue = this.mParent.VScrollBarValue;
            // Moves the point into content coordinates. Point is a struct, so the caller's value
            // is unchanged.
            p.Y += vValue;

            int c, r;
            // Gap selection: left of the first item's centre gives gap 0, and near the right edge
            // gives mOneRow, after the last column. Otherwise the distance past the first centre
            // is divided by the pitch and rounded up. Example: marginX 10, width 80, x 200 gives
            // (200 - 50) / 90 = 1.67, so gap 2.
            if (p.X < this.mParent.ClientLeft + marginX + itemSize.Width / 2)
            {
                c = 0;
            }
            else if (p.X > this.mParent.Width - (marginX + itemSize.Width / 2))
            {
                c = this.mOneRow;
            }
            else
            {
                c = (int)Math.Ceiling((p.X - (marginX + itemSize.Width / 2)) / (float)(marginX + itemSize.Width));
            }

            // Example: marginY 10 and height 60 give rowOffset 75. Then y 200 gives ceiling(125 /
            // 70) = 2.
            int rowOffset = (int)(marginY * 1.5f) + itemSize.Height;
            if (p.Y < rowOffset)
            {
                r = 0;
            }
            else if (this.mParent.VScrollBar != null 
                && p.Y > this.mParent.Height + this.mParent.VScrollBar.MaxValue - rowOffset)
            {
                // Points below the full scrollable content snap to the last row.
                r = this.mOneColumn - 1;
            }
            else
            {
                r = (int)Math.Ceiling((p.Y - rowOffset) / (float)(itemSize.Height + marginY));
            }

            int index = r * this.mOneRow + c;

            // An index past the end is pulled back. If its column fits within the partly filled
            // last row, it moves into that row; otherwise it goes to the row above. With fewer
            // than two full rows, the mark falls at the end of the list. Example: 23 items at 5
            // per row and index 29 give c2 4, c3 3, c4 4, so the index becomes 19.
            if (index > this.mParent.Items.Count)
            {
                int c2 = index % this.mOneRow;
                int c3 = this.mParent.Items.Count % this.mOneRow;
                int c4 = this.mParent.Items.Count / this.mOneRow;

                if (c2 <= c3)
                {
                    index = c4 * mOneRow + c2;
                }
                else
                {
                    if (c4 > 1)
                        index = (c4 - 1) * mOneRow + c2;
                    else
                    {
                        index = this.mParent.Items.Count;
                    }
                }
            }
            insertionMark.InsertIndex = index;
        }
    }
}

/*
 * Lays out a row of column header controls across the panel and lets the user resize them by
 * dragging the thin boundaries between them. When sorting is enabled, clicking a column picks it
 * as the sort column. Any change to the column collection, and any resize of the panel, goes
 * through ColumnsCountChanged. That method re-adds every column as a child control, places the
 * columns edge to edge from x = 0, stretches the last one to the panel's right edge and rebuilds
 * two hit-test rectangle lists. Mouse down uses those lists to record which boundary is held
 * (mDragIndex) or which column to sort by (mSortByIndex); mouse move resizes while mDragIndex is
 * set, and mouse up clears it. Width changes are reported through ColumnsWidthChange and sort
 * clicks through StartSort.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;


namespace LANDEFEN.UI.CustomControls
{
    public class ColumnHeaderPanel : Panel
    {
        //Column的容器
        private ColumnCollection mColumns;
        //Column的每个分割线所在的矩形
        private List<Rectangle> mSplitRectList;
        //Column矩形区域的集合
        private List<Rectangle> mColumnRectList;
        //当前正在移动的分割线
        private int mDragIndex;
        //column可拖动的最小宽度
        private int mMinColumnWidth;

        private Color mSortIconColor = Color.Gray;
        public Color SortIconColor
        {
            get { return mSortIconColor; }
            set { mSortIconColor = value; }
        }

        //当前正在进行排序的列的状态
        public bool IsSortAscending
        {
            // Reads the stored direction of the column last picked by a click; mSortByIndex is set
            // only in OnMouseDown, so this is meaningful only after a column has been clicked and
            // StartSort raised.
            get { return mColumns[mSortByIndex].IsSortAscending; }
        }

        //是否允许排序
        private bool mCanSort;
        public bool CanSort
        {
            get { return mCanSort; }
            set { mCanSort = value; }
        }

        //目前正在依据哪个列进行排序
        private int mSortByIndex;
        //是否固定列的宽度
        private bool mFixWidth;
        public bool FixWidth
        {
            get { return mFixWidth; }
            set { mFixWidth = value; }
        }

        //暴露出Columns（进行添加）
        public ColumnCollection Columns
        {
            get { return mColumns; }
            set
            {
                // The old collection is unhooked before the swap so its later changes no longer
                // relayout this panel; the new one is hooked and laid out at once, and null clears
                // the children and hit lists.
                if (mColumns != null)
                {
                    mColumns.ColumnsChanged -= new EventHandler(OnColumnCollectionColumnsChanged);
                }
                mColumns = value;
                if (mColumns != null)
                {
                    mColumns.ColumnsChanged += new EventHandler(OnColumnCollectionColumnsChanged);
                }
                ColumnsCountChanged();
            }
        }

        public int MinColumnWidth
        {
            get { return mMinColumnWidth; }
            set { mMinColumnWidth = value; }
        }

        #region Event
        //Column的宽度变化
        public event EventHandler ColumnsWidthChange;

        public delegate void StartSortEventHandler(object sender, ItemSortEventArgs e);
        //开始排序
        public event StartSortEventHandler StartSort;
        #endregion

        public ColumnHeaderPanel()
        {
            mCanSort = false;
            // -1 means no column has been picked for sorting yet, and mDragIndex uses -1 the same
            // way for no boundary held.
            mSortByIndex = -1;
            // With FixWidth true the last column's right edge stays pinned to the panel edge and
            // has no grab area (see RefreshRectList).
            mFixWidth = true;
            mDragIndex = -1;
            mMinColumnWidth = 15;

            this.Dock = DockStyle.Top;
            mColumns = new ColumnCollection();
            mSplitRectList = new List<Rectangle>();
            mColumnRectList = new List<Rectangle>();

            //改变的事件！
            mColumns.ColumnsChanged += new EventHandler(OnColumnCollectionColumnsChanged);
            // A panel resize reruns the full layout, so the last column absorbs any change in
            // panel width while the other widths stay as they were.
            this.Resize += new EventHandler(OnColumnHeaderPanelResize);
        }

        //当Columns改变时调用
        private void OnColumnCollectionColumnsChanged(object sender, EventArgs e)
        {
            ColumnsCountChanged();
        }

        private void OnColumnHeaderPanelResize(object sender, EventArgs e)
        {
            ColumnsCountChanged();
        }

        private void ColumnsCountChanged()
        {
            //判断是否为空，如果不为空的话，重新排列所有Column
            if (mColumns != null && mColumns.Count > 0)
            {
                //重绘前先清空，否则会重复添加控件
                this.Controls.Clear();
                //头和尾稍不一样，为其赋值
                mColumns[0].BorderType = BorderType.HeadColumn;
                // With a single column both assignments hit the same column, so it ends up as
                // TailColumn.
                mColumns[mColumns.Count - 1].BorderType = BorderType.TailColumn;

                for (int i = 0; i < mColumns.Count; i++)
                {
                    mColumns[i].SortIconColor = SortIconColor;
                    //把Column加到ColumnHeaderPanel中
                    this.Controls.Add(mColumns[i]);
                    mColumns[i].Height = this.Height;//填充整个columnHeaderPanel

                    if (i == 0)
                    {
                        mColumns[i].Left = 0;
                    }
                    else
                    {                
                        // Each column starts where the previous one ends, e.g. widths 80, 120 and
                        // 100 give lefts 0, 80 and 200.
                        mColumns[i].Left = mColumns[i - 1].Right;                       
                        //把点转化为离左边的距离
                    }
                }
                // Order matters: the last width must be set before RefreshRectList reads the Right
                // values, and listeners hear ColumnsWidthChange only after both steps.
                AdjustLastColumnWidth();
                RefreshRectList();

                OnColumnsWidthChange();
            }
            else
            {
                this.Controls.Clear();
                mSplitRectList.Clear();
                mColumnRectList.Clear();
                // Dropping a boundary held mid-drag keeps OnMouseMove from indexing columns that
                // are gone.
                mDragIndex = -1;
            }
        }

        //重新排列Column并刷新矩形列表
        private void RefreshColumnHeader()
        {          
            // Re-chains each left from the current widths without re-stretching the last column,
            // then rebuilds the hit lists.
            mColumns[0].Left = 0;
            for (int i = 1; i < mColumns.Count; i++)
            {
                mColumns[i].Left = mColumns[i - 1].Right;
            }
            RefreshRectList();
        }

        //最后一个防止越界
        private void AdjustLastColumnWidth()
        {
            // The width is the panel width minus the last column's left, so it ends exactly at the
            // right edge; e.g. panel 300 with last left 250 gives 50.
            mColumns[mColumns.Count - 1].Width = 
                this.Width - mColumns[mColumns.Count - 1].Left;
        }

        //分割线的位置
        private void RefreshRectList()
        {
            mSplitRectList.Clear();
            mColumnRectList.Clear();

            int count;
            //判断是否如果是FixWidth的话，要减去一个，因为End是固定的，不应该拖拽
            //但如果不是固定的话，就把End当成正常的一条来对待
            if (mFixWidth == true)
            {
                // In fixed mode the boundary after the last column is left out: with 3 columns
                // only the boundaries after columns 0 and 1 can be grabbed.
                count = mColumns.Count - 1;
            }
            else
            {
                count = mColumns.Count;
            }

            // Each grab area is 3 pixels wide around a column's right edge: a column ending at x =
            // 100 gets x 99 to 101 over the full height, and list index i is the column
            // OnMouseMove resizes.
            for (int i = 0; i < count; i++)//分割线
            {         
                //记录下每个分割线的坐标(位置矩形) 
                mSplitRectList.Add(new Rectangle(mColumns[i].Right - 1, 0, 3, this.Height));
            }

            // Click areas are inset 3 pixels on the left and end at Right - 4, e.g. Left 0 and
            // Width 100 give x 3 to 95. They never overlap a grab area, so one press cannot both
            // start a drag and a sort.
            for (int i = 0; i < mColumns.Count; i++)//Column
            {
                //记录下每个Column的坐标(位置矩形)
                mColumnRectList.Add(new Rectangle(mColumns[i].Left + 3, 0, mColumns[i].Width - 7, this.Height));
            }
        }

        //确保Column的拖动的分割线之左不会小于最小宽度
        //x为当前Column拖到的位置
        private bool CheckDraggingColumnMinWidth(int x)
        {
            // Rejects the position when the dragged column would fall below mMinColumnWidth, e.g.
            // left 100 and x 110 with minimum 15 gives 10 and returns false.
            if ((x - mColumns[mDragIndex].Left) < mMinColumnWidth)
            {
                return false;
            }
            return true;
        }

        //确保ColumnHeaderPanel正确的布局
        //判断越界
        private bool CheckTailColumnMinWidth(int x)
        {
            // Adds the widths of the columns between the dragged one and the last to x, which
            // gives where the last column would start; mMinColumnWidth pixels must remain for it.
            // Panel 300 with widths 100/100/100 and boundary 0 dragged to 150 gives 250 + 15 =
            // 265, allowed, and the last column becomes 50 wide.
            for(int i = mDragIndex + 1; i < mColumns.Count - 1; i++)//Tailcolumn最后一个是固定的
            {
                x += mColumns[i].Width;
            }
            if(x + mMinColumnWidth > this.Width)
            {
                return false;
            } 
            return true;
        }

        //防止向左缩掉x所代表的大小
        //x值：最左onmousemove e.x的值
        private bool CheckTailColumnMaxWidth(int x)
        {
            // Unlike the check above, this sums every later column including the last, and returns
            // false when their total ends short of the panel width, i.e. a gap would show at the
            // right.
            for(int i = mDragIndex + 1; i < mColumns.Count; i++)
            {
                x += mColumns[i].Width;
            }
            if (x < this.Width)
            {
                return false;
            }
            return true;
        }

        //拖动分割线改变列宽
        protected override void OnMouseMove(MouseEventArgs e)
        {
            //mdragindex初始为-1
            //当触碰到columnheadpanel里面的分割线的时候赋值
            if (mDragIndex > -1)
            {
                // Fixed mode: both checks must pass; the dragged column takes width x minus its
                // left, later columns are shifted after it and the last is re-stretched to the
                // right edge.
                if (mFixWidth == true)
                {
                    //如果当前不小于最小的宽度，就改变当前Column的宽度
                    if (CheckDraggingColumnMinWidth(e.X) == true &&
                        CheckTailColumnMinWidth(e.X) == true)
                    {
                        mColumns[mDragIndex].Width = e.X - mColumns[mDragIndex].Left;
                        for (int i = mDragIndex + 1; i < mColumns.Count; i++)
                        {
                            //改变其它所有Column的Left值
                            mColumns[i].Left = mColumns[i - 1].Right;
                        }
                        //防止拖动到最后一个Column时右边会有空隙
                        AdjustLastColumnWidth();
                        RefreshRectList();
                    }
                }
                else//不固定列宽的时候都可以拖拽
                {
                    //防止左边Column小于最小宽度
                    if (CheckDraggingColumnMinWidth(e.X))
                    {
                        //如果拖动的不是最后一个Column
                        if (mDragIndex != mColumns.Count - 1)
                        {
                            // In non-fixed mode the boundary after the last column can be grabbed,
                            // but this guard leaves that column's width unchanged when it is the
                            // one being dragged.
                            mColumns[mDragIndex].Width = e.X - mColumns[mDragIndex].Left;
                        }

                        for(int i = mDragIndex + 1; i < mColumns.Count; i++)
                        {
                            //改变其它所有Column的Left值,使每个其都正常的排序
                            //刷新column的点坐标
                            mColumns[i].Left = mColumns[i - 1].Right;
                        }
                        //防止Column向左移动的时候，最右的Column会有一个缝被看见
                        if (!CheckTailColumnMaxWidth(e.X))
                        {
                            // Only a shortfall re-stretches the last column; when the columns
                            // together are wider than the panel they are left extending past its
                            // right edge.
                            AdjustLastColumnWidth();
                        }
                        RefreshRectList();
                    }
                }
                // Raised on every move while a boundary is held, including moves a check rejected.
                OnColumnsWidthChange();
            }
            else//如果当前没有拖动的话，设置指针
            {
                // Hovering only changes the cursor; a drag starts in OnMouseDown.
                int index = SplitRectListContains(e.Location);
                if (index > -1)
                {
                    //如果选中分割线的话，重置位指针
                    Cursor.Current = Cursors.VSplit;
                }
            }
        }

        //当ColumnHeaderPanel改变时执行
        private void OnColumnsWidthChange()
        {
            if (ColumnsWidthChange != null)
            {
                ColumnsWidthChange(this, new EventArgs());
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            //检测是否选中Column的分割线
            //如果选中了分割线，设置指针，并记录分割线的索引
            int index = SplitRectListContains(e.Location);
            if (index > -1)
            {
                //选中的是Column分割线
                Cursor.Current = Cursors.VSplit;
                mDragIndex = index;
            }

            //判断是否允许排序
            if (mCanSort ==true)
            {
                //查看当前选中的是哪个Column
                index = ColumnRectListContains(e.Location);
                if(index > -1)
                {
                    // Clears the sort flag on every column and repaints it, so only the newly
                    // picked column shows its icon; skipped before the first pick since no column
                    // has been flagged.
                    if(mSortByIndex != -1)
                    {
                        //更改图标
                        for (int i = 0; i < Columns.Count; i++)
                        {
                            Columns[i].Sort = false;
                            Columns[i].Invalidate();
                        }
                    }

                    mSortByIndex = index;//当前选中的是第几个Column
                    OnSort();
                }
            }
        }

        private void OnSort()
        {
            // Flips the picked column's own stored direction, so clicking the same column again
            // reverses the order, while switching columns flips the other column's last stored
            // direction.
            Columns[mSortByIndex].IsSortAscending =
                    !Columns[mSortByIndex].IsSortAscending;
            Columns[mSortByIndex].Sort = true;//更改图标
            Columns[mSortByIndex].Invalidate();

            if (StartSort != null)
            {
                //创建ItemSortEventArgs并引发事件
                StartSort(this, new ItemSortEventArgs(
                    mSortByIndex, Columns[mSortByIndex].IsSortAscending));
            }                       
        }

        //释放了m_dragIndex
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any button release ends the drag.
            mDragIndex = -1;
        }

        //遍历分割线所在矩形的集合，查看是否包含
        private int SplitRectListContains(Point point)
        {
            // Returns the first grab area holding the point, or -1 when none does.
            for (int i = 0; i < mSplitRectList.Count; i++)
            {
                if (mSplitRectList[i].Contains(point) == true)
                {
                    return i;
                }
            }

            return -1;
        }

        //遍历Column所在矩形的集合，查看是否包含
        private int ColumnRectListContains(Point point)
        {
            for (int i = 0; i < mColumnRectList.Count; i++)
            {
                if (mColumnRectList[i].Contains(point) == true)
                {
                    return i;
                }
            }

            return -1;
        }

    }
}

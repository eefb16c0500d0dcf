/*
 * Combines a ColumnHeaderPanel, a horizontal scroll bar and a ListPaletteTree into one panel and
 * exposes most of their settings as pass-through properties. The header sits at the top and the
 * tree fills the height below it, leaving room for the scroll bar only while it is visible.
 * Whenever column widths or the column set change, the right edge of each header column is handed
 * to the tree as RightList so the tree's lines follow the header. Sort clicks in the header go to
 * the tree's StartSort, and the tree's selection changes are re-raised from this control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace LANDEFEN.UI.CustomControls
{
    public class ListTreeView : Panel
    {
        //Header
        private ColumnHeaderPanel mHeader;

        //横向滚动条
        private HScrollBar mScrollBar;

        //下面ListTreeView控件的主要内容
        private ListPaletteTree mListPaletteTree;

        /// <summary>
        /// Raised with this control as sender and the tree's event args passed through, so
        /// subscribers do not deal with the inner tree.
        /// </summary>
        public event SelectedItemChangedHandler SelectedItemChanged;

        public int CollapseButtonSize
        {
            get { return mListPaletteTree.CollapseButtonSize; }
            set { mListPaletteTree.CollapseButtonSize = value; }
        }

        public bool NoFirstColumnMargin
        {
            get { return mListPaletteTree.NoFirstColumnMargin; }
            set { mListPaletteTree.NoFirstColumnMargin = value; }
        }

        public Color SortIconColor
        {
            get { return mHeader.SortIconColor; }
            set { mHeader.SortIconColor = value; }
        }

        public int HeaderHeight
        {
            get { return mHeader.Height; }
            set { mHeader.Height = value; }
        }

        public int MinColumnWidth
        {
            get { return mHeader.MinColumnWidth; }
            set { mHeader.MinColumnWidth = value; }
        }

        public Color DefaultItemBackColor
        {
            get { return mListPaletteTree.DefaultItemBackColor; }
            set { mListPaletteTree.DefaultItemBackColor = value; }
        }

        public Color DefaultItemForeColor
        {
            get { return mListPaletteTree.DefaultItemForeColor; }
            set { mListPaletteTree.DefaultItemForeColor = value; }
        }

        public Color DefaultItemSelectedBackColor
        {
            get { return mListPaletteTree.DefaultItemSelectedBackColor; }
            set { mListPaletteTree.DefaultItemSelectedBackColor = value; }
        }

        public Color DefaultItemSelectedForeColor
        {
            get { return mListPaletteTree.DefaultItemSelectedForeColor; }
            set { mListPaletteTree.DefaultItemSelectedForeColor = value; }
        }

        public int SubItemMargin
        {
            get { return mListPaletteTree.SubItemMargin; }
            set { mListPaletteTree.SubItemMargin = value; }
        }

        //改变边框颜色
        public Color BorderColor
        {
            get { return mListPaletteTree.BorderColor; }
            set { mListPaletteTree.BorderColor = value; }
        }

        //确定是否显示边框
        public bool ShowBorder
        {
            get { return mListPaletteTree.ShowBorder; }
            set { mListPaletteTree.ShowBorder = value; }
        }

        //获取Header容器
        public ColumnCollection Columns
        {
            // Read-only here; columns are added to the returned collection, which triggers the
            // header layout and the tree's RightList refresh.
            get { return mHeader.Columns; }
        }

        //从上往下排列
        public IPaletteTreeIndexer Nodes
        {
            get { return mListPaletteTree.Children; }
        }

        public bool CanSort
        {
            get { return mHeader.CanSort; }
            set { mHeader.CanSort = value; }
        }

        public ListPaletteTreeItem SelectedItem
        {
            get { return mListPaletteTree.SelectedItem; }
        }

        public ListTreeView()
        {
            // The header docks itself to the top in its own constructor, so only the tree needs
            // explicit placement in RefreshUI.
            mHeader = new ColumnHeaderPanel();
            this.Controls.Add(mHeader);

            mScrollBar = new HScrollBar();
            this.Controls.Add(mScrollBar);

            mListPaletteTree = new ListPaletteTree();
            this.Controls.Add(mListPaletteTree);

            // Basic
            this.BackColor = Color.White;

            // Srcoll
            mScrollBar.Left = 0;
            // With Maximum 0 and hidden, the scroll bar has no range and takes no space; RefreshUI
            // subtracts its height only while Visible.
            mScrollBar.Maximum = 0;
            mScrollBar.SmallChange = 1;
            mScrollBar.LargeChange = 50;//大约一页的大小
            mScrollBar.ValueChanged += new EventHandler(OnScrollBarValueChanged);
            mScrollBar.Hide();

            // Tree
            mListPaletteTree.ForeColor = Color.Black;
            //转发选中项改变事件
            mListPaletteTree.SelectedItemChanged += new SelectedItemChangedHandler(OnSelectedItemChanged);

            // Column Head
            mHeader.CanSort = false;
            // Fixed width keeps the last header column pinned to the right edge, matching the
            // full-width tree below.
            mHeader.FixWidth = true;
            mHeader.Height = 20;
            mHeader.BackColor = UIColorManager.GetColor("TreeControlHeaderColor");
            mHeader.ColumnsWidthChange += new EventHandler(OnHeaderColumnsWidthChange);
            // Subscribed after the header's own handler on the same collection, so the header has
            // already re-laid out its columns and their Right values are current when
            // RefreshRightList reads them.
            mHeader.Columns.ColumnsChanged += new EventHandler(OnColumnsChanged);//Columns改变的时候更新（或者Add一个新的Column时刷新）
            mHeader.StartSort += new ColumnHeaderPanel.StartSortEventHandler(OnListPaletteTreeSort);
        }

        private void OnSelectedItemChanged(object sender, PaletteItemSelectedEventArgs ise)
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, ise);
            }           
        }

        //排序
        public void OnListPaletteTreeSort(object sender, ItemSortEventArgs e)
        {
            // The tree receives the header as sender, together with the column index and direction
            // carried by ItemSortEventArgs.
            mListPaletteTree.StartSort(sender, e);
        }

        //刷新UI
        private void RefreshUI()
        {
            // The tree starts just below the header; e.g. a 200-high control with header 20 puts
            // it at 20 and makes it 180 high, less the scroll bar height while that is visible.
            mListPaletteTree.Top = mHeader.Height;

            if (mScrollBar.Visible == true)
            {
                mListPaletteTree.Height = this.Height - mScrollBar.Height - mHeader.Height;
            }
            else
            {
                mListPaletteTree.Height = this.Height - mHeader.Height;
            }

            mListPaletteTree.Width = this.Width;
        }

        //重新布局
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Layout runs only on size changes, so a later HeaderHeight change reaches the tree
            // only at the next resize.
            RefreshUI();
        }

        private void OnScrollBarValueChanged(object sender, EventArgs e)
        {
        }

        //header的宽度改变时执行
        private void OnHeaderColumnsWidthChange(object sender, EventArgs e)
        { 
            RefreshRightList();
        }

        //Columns改变的时候（或者Add一个新的Column时刷新）
        private void OnColumnsChanged(object sender, EventArgs e)
        {
            RefreshRightList();
        }

        //下面ListPaletteTree的分割线
        private void RefreshRightList()
        {
            // One entry per column in order, each that column's right x; e.g. widths 100, 80 and
            // 120 give 100, 180 and 300.
            List<int> rightList = new List<int>();
            for (int i = 0; i < mHeader.Columns.Count; i++)
            {
                rightList.Add(mHeader.Columns[i].Right);//分割线的结束坐标
            }
            mListPaletteTree.RightList = rightList;

            // Repaints the tree so its lines move to the new positions.
            mListPaletteTree.Invalidate();
        }

        //重绘
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Repainting this panel also invalidates the header and the tree so they repaint with
            // it.
            mHeader.Invalidate();
            mListPaletteTree.Invalidate();
        }

        //跳过一次值改变
        public void SkipChanged()
        {
            // Passes straight through; what is skipped is decided by the tree.
            mListPaletteTree.SkipChanged();
        }
    }
}

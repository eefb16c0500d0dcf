/*
 * A palette tree whose items act as selectable list rows, reporting each change of selected row
 * through SelectedItemChanged, whether it comes from a mouse click or from keyboard handling.
 * mSelectedItem holds the current row and mOldItem the last one reported, so a click on the row
 * already reported raises no event. StartSort reorders the top-level children by their text or by
 * one sub-item column, ascending or descending. Border drawing is overridden so the top edge is
 * left undrawn.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.Design;
namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// List 功能
    /// </summary>
    internal class ListPaletteTree : PaletteTree
    {
        public event SelectedItemChangedHandler SelectedItemChanged;
        List<int> mRightList;
        ListPaletteTreeItem mSelectedItem;
        /// <summary>
        /// This is the last row announced through SelectedItemChanged; the keyboard paths also set
        /// it, so a later click on that row does not announce it again.
        /// </summary>
        PaletteTreeItem mOldItem;
        private int mSubItemMargin;
        private bool mNoFirstColumnMargin;

        protected override void WndProc(ref Message m)
        {
            try
            { 
                base.WndProc(ref m);
            }
            catch (AccessViolationException)
            {
            }
        }

        public bool NoFirstColumnMargin
        {
            get 
            {
                return mNoFirstColumnMargin;
            }
            set
            {
                mNoFirstColumnMargin = value;
            }
        }

        public int SubItemMargin
        {
            get 
            {

                return mSubItemMargin;
            }
            set 
            {
                mSubItemMargin = value;
            }
        }

        public ListPaletteTreeItem SelectedItem
        {
            get { return mSelectedItem; }
        }

        public List<int> RightList
        {
            get { return mRightList; }
            // Only assigning a new list repaints; adding to or removing from the current list does
            // not.
            set 
            {
                mRightList = value;
                Invalidate();
            }
        }

        public ListPaletteTree()
        {
            BorderWidth = 1;
            mRightList = new List<int>();

            DefaultItemBackColor = SystemColors.Window;   //将默认的背景色设为白色.....
            DefaultItemSelectedBackColor = UIColorManager.GetColor("TreeControlRowSelectColor");

            CaptureItemByLetter = true;
        }

        private void OnSelectedItemChanged(ListPaletteTreeItem item)
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, new PaletteItemSelectedEventArgs(item));
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            //根据鼠标的动作，找到refereces相应的项目。
            //参数说明：
            //X,Y@mouse action.
            //offset@ if scroll bar hidden, 0. if scroll bar displayed, yield an offset for negotiate to right .
            //column@ the source for this argemuments is : e , we get the item of linear search .if you define nothing, we get the numbers of subitems count.
            PaletteTreeItem pti = RootItem.FindItem(e, ScrollOffset , 0);
            // A click that hits no item leaves the current selection and mSelectedItem unchanged.
            if (pti != null)
            {
                ClearSelection();
                pti.Selected = true;
                // The cast assumes every item found in this tree is a ListPaletteTreeItem and
                // throws InvalidCastException otherwise.
                mSelectedItem = (ListPaletteTreeItem)pti;
                if (pti != mOldItem)
                {
                    OnSelectedItemChanged(mSelectedItem);
                }
                mOldItem = pti;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The base call handles the key first, so the code below sees whatever row it moved
            // LastSelected to, and raises the event only when that row differs from mSelectedItem.
            bool ret = base.ProcessDialogKey(keyData);
            if (LastSelected != null && mSelectedItem != LastSelected)
            {
                mSelectedItem = (ListPaletteTreeItem)LastSelected;
                mOldItem = mSelectedItem;
                OnSelectedItemChanged(mSelectedItem);
            }
            return ret;
        }

        protected override bool ProcessDialogChar(char charCode)
        {
            // Same synchronisation as ProcessDialogKey, for character input.
            bool ret = base.ProcessDialogChar(charCode);
            if (LastSelected != null && mSelectedItem != LastSelected)
            {
                mSelectedItem = (ListPaletteTreeItem)LastSelected;
                mOldItem = mSelectedItem;
                OnSelectedItemChanged(mSelectedItem);
            }
            return ret;
        }

        public void StartSort(object sender, ItemSortEventArgs e)
        {
            //生成一个原版的备份。
            List<ListPaletteTreeItem> oldItemList = new List<ListPaletteTreeItem>();

            //要排序的项目，通过排序获得新的子项目集合来填充此List。
            List<ForSortItem> sortItemList = new List<ForSortItem>();

            for (int i = 0; i < Children.Count; i++)
            {
                // Each child is cloned before Children is cleared, and the list is rebuilt from
                // these copies in sorted order.
                oldItemList.Add((ListPaletteTreeItem)((ListPaletteTreeItem)Children[i]).Clone());
                ForSortItem item;
                // Sort key: column 0 is the item text and column n is SubItems[n-1].Text. For
                // example, SortByIndex 2 reads SubItems[1], and a row with fewer than n sub-items
                // gets an empty key.
                if (e.SortByIndex == 0)
                {
                    item = new ForSortItem(i, Children[i].Text , Children[i].Text);
                }
                else
                {
                    string subText;
                    if (((ListPaletteTreeItem)Children[i]).SubItems.Count >= e.SortByIndex)
                    {
                        subText = ((ListPaletteTreeItem)Children[i]).SubItems[e.SortByIndex - 1].Text;
                    }
                    else
                    {
                        subText = string.Empty;
                    }
                    // The item text is kept as a tie-breaker, so rows with equal keys are ordered
                    // by their text.
                    item = new ForSortItem(i, subText, Children[i].Text);
                }
                sortItemList.Add(item);
            }
            Children.Clear();
            sortItemList.Sort();

            if (e.IsSortAscending)
            {
                for (int i = 0; i < oldItemList.Count; i++)
                {
                    Children.Add(oldItemList[sortItemList[i].Index]);
                }
            }
            else
            {
                // Descending order walks the ascending result backwards, so ties broken by item
                // text are reversed as well.
                for (int i = oldItemList.Count - 1; i >= 0; i--)
                {
                    Children.Add(oldItemList[sortItemList[i].Index]);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

         /// <summary>
        /// 当有新项加入树形图时，更新Root项，重绘树形图.
        /// 请调用Add(PaletteTreeItem child)方法.
        /// </summary>
        public void SkipChanged()
        {
            // Layout is recomputed before the repaint and the scrollbar check that follow.
            ComputeRects();
            Invalidate();
            CheckForScrollbar();
        }

        protected override void DrawBorder(PaintEventArgs e)
        {
            Pen p = new Pen(BorderColor, BorderWidth);
            // Only the left, bottom and right edges are drawn; Width - 1 and Height - 1 keep the
            // lines on the last visible pixel column and row.
            e.Graphics.DrawLine(p, 0, 0, 0, Height - 1);
            e.Graphics.DrawLine(p, 0, Height - 1, Width - 1, Height - 1);
            e.Graphics.DrawLine(p, Width - 1, Height - 1, Width - 1, 0);
            p.Dispose();
        }

        /// <summary>
        /// Sort key for StartSort: holds a child's original position plus its key text and item
        /// text.
        /// </summary>
        public class ForSortItem : System.IComparable
        {
            int mIndex;
            string mText;

            string mMainText;

            public int Index
            {
                get { return mIndex; }
            }

            public ForSortItem(int index, string text ,string mainText)
            {
                mIndex = index;
                mText = text;
                mMainText = mainText;
            }

            #region IComparable 成员

            public int CompareTo(object obj)
            {
                ForSortItem item = (ForSortItem)obj;
                // Compares by key text first and by item text only on a tie, both with
                // string.CompareTo, which is culture-sensitive.
                int i = mText.CompareTo(item.mText);
                if (i == 0)
                {
                    i = mMainText.CompareTo(item.mMainText);
                }
                return i;
            }

            #endregion
        }
    }

    /// <summary>
    /// Carries the row passed to SelectedItemChanged.
    /// </summary>
    public class PaletteItemSelectedEventArgs : EventArgs
    {
        ListPaletteTreeItem mItem;

        public PaletteItemSelectedEventArgs(ListPaletteTreeItem item)
        {
            mItem = item;
        }

        public ListPaletteTreeItem SelectedItem
        {
            get { return mItem; }
        }
    }
}

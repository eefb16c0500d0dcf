using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ToolBar
{
    /// <summary>
    /// Combo box whose pop-up is an owner-drawn list of TreeListBoxItem rows, each indented by
    /// its level. Pointing at or arrowing to a selectable row raises SelectedIndexChanged; a click
    /// or Enter on it raises SelectionChangeCommitted and closes the list. Selection set in code
    /// raises neither.
    /// </summary>
    public class TreeListBoxComboBox : ACustomComboBox
    {
        private const int kLevelSpace = 10;
        private const int kLeftMargin = 2;
        private const int kImageSpace = 2;

        private ListBox mListBox;

        /// <summary>
        /// Set while the selection is changed in code, so the list's change is not reported as a
        /// user choice.
        /// </summary>
        private bool mUpdating;

        public TreeListBoxComboBox()
        {
            mListBox = new ListBox();
            mListBox.DrawMode = DrawMode.OwnerDrawFixed;
            mListBox.IntegralHeight = false;
            mListBox.BorderStyle = BorderStyle.FixedSingle;
            mListBox.DrawItem += new DrawItemEventHandler(ListBoxDrawItem);
            mListBox.SelectedIndexChanged += new EventHandler(ListBoxSelectedIndexChanged);
            mListBox.MouseMove += new MouseEventHandler(ListBoxMouseMove);
            mListBox.MouseUp += new MouseEventHandler(ListBoxMouseUp);
            mListBox.PreviewKeyDown += new PreviewKeyDownEventHandler(ListBoxPreviewKeyDown);
            mListBox.KeyDown += new KeyEventHandler(ListBoxKeyDown);

            DropDownControl = mListBox;
        }

        #region Properties

        /// <summary>
        /// The list shown in the pop-up.
        /// </summary>
        public ListBox ListBox
        {
            get { return mListBox; }
        }

        public ListBox.ObjectCollection Items
        {
            get { return mListBox.Items; }
        }

        public override int SelectedIndex
        {
            get { return mListBox.SelectedIndex; }
            set
            {
                mUpdating = true;
                try
                {
                    mListBox.SelectedIndex = value;
                }
                finally
                {
                    mUpdating = false;
                }
            }
        }

        public override object SelectedItem
        {
            get { return mListBox.SelectedItem; }
            set
            {
                mUpdating = true;
                try
                {
                    mListBox.SelectedItem = value;
                }
                finally
                {
                    mUpdating = false;
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// DropDown handlers may refill the list, so the content size is measured after them.
        /// </summary>
        protected override void OnDropDown()
        {
            base.OnDropDown();

            int width = Width;
            using (Graphics g = mListBox.CreateGraphics())
            {
                foreach (object o in mListBox.Items)
                {
                    TreeListBoxItem item = o as TreeListBoxItem;
                    if (item != null)
                    {
                        int itemWidth = TextIndent(item) + TextRenderer.MeasureText(g, item.Text, mListBox.Font).Width
                            + SystemInformation.VerticalScrollBarWidth;
                        width = Math.Max(width, itemWidth);
                    }
                }
            }
            // Two pixels for the list's border.
            ContentSize = new Size(width, mListBox.Items.Count * mListBox.ItemHeight + 2);
        }

        #endregion

        #region List handling

        /// <summary>
        /// Left edge of the text: the state image slot, the level indent and the item image.
        /// </summary>
        private int TextIndent(TreeListBoxItem item)
        {
            int imageSize = mListBox.ItemHeight;
            return kLeftMargin + imageSize + kImageSpace + item.Level * kLevelSpace + imageSize + kImageSpace;
        }

        private TreeListBoxItem SelectableItemAt(int index)
        {
            if (index < 0 || index >= mListBox.Items.Count)
            {
                return null;
            }
            TreeListBoxItem item = mListBox.Items[index] as TreeListBoxItem;
            return (item != null && item.Selectable) ? item : null;
        }

        private void ListBoxDrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= mListBox.Items.Count)
            {
                return;
            }

            e.DrawBackground();
            TreeListBoxItem item = mListBox.Items[e.Index] as TreeListBoxItem;
            if (item == null)
            {
                return;
            }

            Graphics g = e.Graphics;
            int imageSize = e.Bounds.Height;
            int x = e.Bounds.X + kLeftMargin;

            // The state image (a check mark) sits in a fixed slot in front of the indent.
            if (item.StateImage != null)
            {
                g.DrawImage(item.StateImage, new Rectangle(x, e.Bounds.Y, imageSize, imageSize));
            }
            x += imageSize + kImageSpace + item.Level * kLevelSpace;

            if (item.Image != null)
            {
                g.DrawImage(item.Image, new Rectangle(x, e.Bounds.Y, imageSize, imageSize));
            }
            x += imageSize + kImageSpace;

            Rectangle textBounds = new Rectangle(x, e.Bounds.Y, Math.Max(0, e.Bounds.Right - x), e.Bounds.Height);
            TextRenderer.DrawText(g, item.Text, e.Font, textBounds, e.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);

            e.DrawFocusRectangle();
        }

        private void ListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            if (mUpdating)
            {
                return;
            }

            // Headings can be highlighted but are never reported.
            TreeListBoxItem item = SelectableItemAt(mListBox.SelectedIndex);
            if (item != null)
            {
                Text = item.Text;
                OnSelectedIndexChanged();
            }
        }

        /// <summary>
        /// The row under the pointer is highlighted, as in a combo box list.
        /// </summary>
        private void ListBoxMouseMove(object sender, MouseEventArgs e)
        {
            int index = mListBox.IndexFromPoint(e.Location);
            if (index != mListBox.SelectedIndex && SelectableItemAt(index) != null)
            {
                mListBox.SelectedIndex = index;
            }
        }

        private void ListBoxMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int index = mListBox.IndexFromPoint(e.Location);
                if (index == mListBox.SelectedIndex && SelectableItemAt(index) != null)
                {
                    Commit();
                }
            }
        }

        private void ListBoxPreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.IsInputKey = true;
            }
        }

        private void ListBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (SelectableItemAt(mListBox.SelectedIndex) != null)
                {
                    Commit();
                }
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                CloseDropDown();
                e.Handled = true;
            }
        }

        private void Commit()
        {
            CloseDropDown();
            OnSelectionChangeCommitted();
        }

        #endregion
    }
}

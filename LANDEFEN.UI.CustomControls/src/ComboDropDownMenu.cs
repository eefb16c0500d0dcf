/*
 * Makes the owner-drawn combo box act like a menu whose entries can refuse selection and run a
 * Click action when chosen. The item hooks give each menu item a back-reference to the box. Keys
 * and the mouse wheel record the direction of travel, and OnSelectedIndexChanged uses that
 * direction to hop over entries that cannot be selected. OnDropDown remembers the item shown when
 * the list opened, and OnSelectionChangeCommitted invokes a newly chosen item. OnDropDownClosed
 * puts the remembered item back when the choice was cancelled or is not selectable once closed,
 * and a counter lets FreezePainting nest.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public class ComboDropDownMenu : CommonComboBox
    {
        /// <summary>
        /// Nesting depth of FreezePainting; redraw stays off while it is above zero.
        /// </summary>
        private int mPaintFrozen;
        /// <summary>
        /// Item selected when the list last opened. A commit of this same item does not invoke it,
        /// and a cancel restores it. It is null while the list is closed.
        /// </summary>
        private ComboDropdownMenuItem mOriginalSelectedItem;
        /// <summary>
        /// Set around internal SelectedIndex/SelectedItem writes so the re-entrant change
        /// notifications return early instead of re-running the skip logic or raising events.
        /// </summary>
        private bool mIgnoreSelectedItemChange;
        /// <summary>
        /// Direction of the last keyboard or wheel move, where true means toward higher indexes; it
        /// decides which way an unselectable entry is skipped.
        /// </summary>
        private bool mIndexIncreased;
        /// <summary>
        /// Becomes false after a skip made while the list is open or after Escape, until a commit
        /// arrives; OnDropDownClosed reverts the selection while it is false.
        /// </summary>
        private bool mSelectedIndexChangeCommitted = true;

        public ComboDropDownMenu()
        {
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool FreezePainting
        {
            get
            {
                return mPaintFrozen > 0;
            }
            set
            {
                // A freeze only counts when a window exists and is shown, and only the step from 0
                // to 1 sends WM_SETREDRAW off. Example: setting true twice gives a depth of 2 and
                // one message, and the first false leaves 1 so painting stays off.
                if (value && this.IsHandleCreated && this.Visible)
                {
                    // use SendMessage instead of Win32.Message.Create since the latter
                    // might force handle creation.
                    if (mPaintFrozen++ == 0)
                    {
                        Win32.SendMessage(this.Handle, Win32.WM_SETREDRAW, 0, 0);
                    }
                }
                if (!value)
                {
                    // A false with nothing frozen is ignored, so the counter never drops below
                    // zero.
                    if (mPaintFrozen == 0)
                    {
                        return;
                    }
                    // The last release turns redraw back on and invalidates the control and its
                    // children, so changes made while frozen get painted.
                    if (--mPaintFrozen == 0)
                    {
                        Win32.SendMessage(this.Handle, Win32.WM_SETREDRAW, 1, 0);
                        this.Invalidate(true);
                    }
                }
            }
        }

        #region Item insert and removal

        /// <summary>
        /// Menu items get their back-reference before the base adds them; items of other types pass
        /// through untouched.
        /// </summary>
        protected override void AddItem(ICommonComboBoxItem item)
        {
            ComboDropdownMenuItem menuItem = item as ComboDropdownMenuItem;
            if (menuItem != null)
            {
                menuItem.Parent = this;
            }
            base.AddItem(item);
        }

        /// <summary>
        /// Parents are assigned to each menu item in the array before the whole array is added in
        /// one call.
        /// </summary>
        protected override void AddItems(ICommonComboBoxItem[] items)
        {
            foreach (ICommonComboBoxItem item in items)
            {
                ComboDropdownMenuItem menuItem = item as ComboDropdownMenuItem;
                if (menuItem != null)
                {
                    menuItem.Parent = this;
                }
            }
            base.AddItems(items);
        }

        protected override void InsertItem(int index, ICommonComboBoxItem item)
        {
            ComboDropdownMenuItem menuItem = item as ComboDropdownMenuItem;
            if (menuItem != null)
            {
                menuItem.Parent = this;
            }
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Clearing the back-reference detaches the item from this box.
        /// </summary>
        protected override void RemoveItem(ICommonComboBoxItem item)
        {
            ComboDropdownMenuItem menuItem = item as ComboDropdownMenuItem;
            if (menuItem != null)
            {
                menuItem.Parent = null;
            }
            base.RemoveItem(item);
        }

        protected override void RemoveItemAt(int index)
        {
            // The item is fetched before the base removal, because afterwards the index refers to
            // another entry or to none.
            ComboDropdownMenuItem menuItem = this.CommonItems[index] as ComboDropdownMenuItem;
            if (menuItem != null)
            {
                menuItem.Parent = null;
            }
            base.RemoveItemAt(index);
        }

        /// <summary>
        /// Back-references are cleared while the items are still present, then the list is emptied.
        /// </summary>
        protected override void ClearItems()
        {
            for (int i = 0; i < this.CommonItems.Count; i++)
            {
                ComboDropdownMenuItem menuItem = this.CommonItems[i] as ComboDropdownMenuItem;
                if (menuItem != null)
                {
                    menuItem.Parent = null;
                }
            }
            base.ClearItems();
        }

        #endregion

        /// <summary>
        /// Separators draw their own line instead of the base image-and-text rendering; an index
        /// below zero has nothing to draw.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }

            ComboDropDownMenuSeparatorItem item = this.Items[e.Index] as ComboDropDownMenuSeparatorItem;
            if (item != null)
            {
                item.DrawItem(e);
                return;
            }
            base.OnDrawItem(e);
        }

        /// <summary>
        /// The normal change event is raised first. Then, if the new entry is a menu item that
        /// refuses selection in the current drop-down state, the next selectable entry in the last
        /// travel direction takes its place.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (mIgnoreSelectedItemChange)
            {
                return;
            }
            base.OnSelectedIndexChanged(e);

            if (this.SelectedIndex < 0 || this.SelectedIndex > this.Items.Count - 1)
            {
                return;
            }

            ComboDropdownMenuItem item = this.Items[this.SelectedIndex] as ComboDropdownMenuItem;
            if (item == null)
            {
                return;
            }

            if (item.CanSelected(this.DroppedDown))
            {
                return;
            }

            // Example with items [A, separator, B], A selected and Down pressed: index 1 is the
            // separator, GetCurrentIndex returns 0 and the forward search from 1 lands on 2, so B
            // is selected. With [A, separator] the search finds nothing and returns 0, moving back
            // to A.
            int index = GetCurrentIndex(mIndexIncreased);
            int nextIndex = FindNextCanSelectItem(index, mIndexIncreased);

            // The replacement stays uncommitted until OnSelectionChangeCommitted runs; if the open
            // list closes without a commit, the original item returns.
            mSelectedIndexChangeCommitted = false;

            // Under this flag the re-entrant change handlers return at once, so the replacement
            // raises no further events and cannot recurse.
            mIgnoreSelectedItemChange = true;
            this.SelectedIndex = nextIndex;
            mIgnoreSelectedItemChange = false;

            // With the list closed, no later close will commit the move, so it is committed here.
            // Because mOriginalSelectedItem is null then, the item is also invoked.
            if (!this.DroppedDown)
            {
                this.OnSelectionChangeCommitted(EventArgs.Empty);
            }
        }

        protected override void OnSelectedItemChanged(EventArgs e)
        {
            if (mIgnoreSelectedItemChange)
            {
                return;
            }
            base.OnSelectedItemChanged(e);
        }

        /// <summary>
        /// The base raises the event first. Then the selection is marked committed, and its Click
        /// action runs unless it is the item selected when the list opened.
        /// </summary>
        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            base.OnSelectionChangeCommitted(e);
            mSelectedIndexChangeCommitted = true;

            if (this.SelectedComboDropDownItem != null && this.SelectedComboDropDownItem != mOriginalSelectedItem)
            {
                this.SelectedComboDropDownItem.Invoke();
            }
        }

        /// <summary>
        /// The base handles Escape bookkeeping first. Unmodified Up/Left set backward travel and
        /// Down/Right set forward travel; other keys keep the previous direction.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Modifiers == Keys.None)
            {
                if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left)
                {
                    mIndexIncreased = false;
                }
            }

            if (e.Modifiers == Keys.None)
            {
                if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Right)
                {
                    mIndexIncreased = true;
                }
            }

            // Escape in the open list leaves the change uncommitted, so closing restores the
            // original item.
            if (e.Modifiers == Keys.None && e.KeyCode == Keys.Escape && this.DroppedDown)
            {
                mSelectedIndexChangeCommitted = false;
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // A positive delta (wheel rolled away from the user) means backward, and zero is also
            // treated as backward; a negative delta means forward.
            if (e.Delta >= 0)
            {
                mIndexIncreased = false;
            }
            if (e.Delta < 0)
            {
                mIndexIncreased = true;
            }
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            // Captured after the base has recorded its own starting index.
            mOriginalSelectedItem = this.SelectedComboDropDownItem;
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            // The base runs first and may commit, and so invoke, a changed item. Afterwards the
            // original item returns if no commit arrived or if the selected item refuses selection
            // for the DroppedDown value read here. A command item, selectable only while
            // DroppedDown is true, can therefore run its action and then hand the box back its
            // previous item.
            base.OnDropDownClosed(e);
            ComboDropdownMenuItem item = this.SelectedItem as ComboDropdownMenuItem;
            if (!mSelectedIndexChangeCommitted || (item != null && !item.CanSelected(this.DroppedDown)))
            {

                mIgnoreSelectedItemChange = true;
                this.SelectedItem = mOriginalSelectedItem;
                mIgnoreSelectedItemChange = false;

            }
            // Once cleared, commits made while the list is closed invoke any non-null selected
            // item.
            mOriginalSelectedItem = null;
        }

        private ComboDropdownMenuItem SelectedComboDropDownItem
        {
            get
            {
                return this.SelectedItem as ComboDropdownMenuItem;
            }
        }

        /// <summary>
        /// Scans outward from the neighbour of currentIndex in the given direction for the first
        /// menu item selectable in the current drop-down state. Entries of other types are passed
        /// over, and currentIndex comes back unchanged when nothing qualifies.
        /// </summary>
        private int FindNextCanSelectItem(int currentIndex, bool forwards)
        {
            int index = currentIndex;
            if (forwards)
            {
                for (int i = index + 1; i < this.Items.Count; i++)
                {
                    ComboDropdownMenuItem item = this.Items[i] as ComboDropdownMenuItem;
                    if (item != null && item.CanSelected(this.DroppedDown))
                    {
                        index = i;
                        break;
                    }
                }
            }
            else
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    ComboDropdownMenuItem item = this.Items[i] as ComboDropdownMenuItem;
                    if (item != null && item.CanSelected(this.DroppedDown))
                    {
                        index = i;
                        break;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Gives the starting point for FindNextCanSelectItem and returns -1 when no menu item is
        /// selected. A selectable selection returns its own index. An unselectable one is shifted
        /// one step against the direction, so the search begins at it and falls back to the side it
        /// was entered from. Example: with [separator, A], moving up onto 0 yields 1, the search
        /// finds nothing, and A is selected again.
        /// </summary>
        private int GetCurrentIndex(bool forwords)
        {
            if (this.SelectedComboDropDownItem == null)
            {
                return -1;
            }
            if (this.SelectedComboDropDownItem.CanSelected(this.DroppedDown))
            {
                return this.SelectedIndex;
            }
            if (forwords)
            {
                return this.SelectedIndex - 1;
            }
            return this.SelectedIndex + 1;
        }
    }
}

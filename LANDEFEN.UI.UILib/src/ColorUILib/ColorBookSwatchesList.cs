using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// Column of NumOfPerPage swatch rows, each a colour box with the entry name beside it. A
    /// predefined book shows the entries of page CurrentColorPageIndex. A user defined book keeps
    /// one entry per page and shows the pages from CurrentColorPageIndex on, one per row. In a user
    /// defined book an entry can be dragged to another row, which reorders the book, or onto a
    /// control that accepts the move (the trash button deletes it).
    /// </summary>
    public class ColorBookSwatchesList : UserControl
    {
        #region Constants
        /// <summary>
        /// Same view size as the range slider uses for user defined books.
        /// </summary>
        private const int kNumOfPerPage = 8;
        private const int kMargin = 2;
        private const float kSwatchWidthRatio = 0.4f;
        #endregion

        #region Fields
        private ColorBook mCurrentColorBook;
        private int mCurrentColorPageIndex = -1;
        private int mCurrentColorEntryIndex = -1;

        /// <summary>
        /// Row pressed in a user defined book, and the box the mouse must leave before the press
        /// becomes a drag. -1 when no drag can start.
        /// </summary>
        private int mDragRow = -1;
        private Rectangle mDragBox = Rectangle.Empty;
        #endregion

        #region Events
        /// <summary>
        /// Raised with true when Down or Right is pressed on the last row and with false when Up
        /// or Left is pressed on the first row, asking the owner for the next or previous page.
        /// </summary>
        public delegate void ArrowKeyPressedEventHandler(bool updown);
        public event ArrowKeyPressedEventHandler ArrowKeyPressed;

        /// <summary>
        /// Raised each time CurrentColorEntryIndex is set, with the entry at that row or null.
        /// </summary>
        public delegate void CurrentEntryChangedEventHandler(ColorEntry currentColorEntry);
        public event CurrentEntryChangedEventHandler CurrentEntryChangedHandle;

        /// <summary>
        /// Raised after a drag has moved an entry of a user defined book to another position.
        /// </summary>
        public delegate void ReorderedEventHandler(ColorBook book);
        public event ReorderedEventHandler ReorderedHandle;
        #endregion

        public ColorBookSwatchesList()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
        }

        #region Properties
        /// <summary>
        /// Number of rows shown at once.
        /// </summary>
        public int NumOfPerPage
        {
            get { return kNumOfPerPage; }
        }

        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public ColorBook CurrentColorBook
        {
            get { return mCurrentColorBook; }
            set
            {
                mCurrentColorBook = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Page shown for a predefined book, first page in view for a user defined book; -1 shows
        /// nothing.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int CurrentColorPageIndex
        {
            get { return mCurrentColorPageIndex; }
            set
            {
                mCurrentColorPageIndex = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Selected row, -1 for none. Setting it always raises CurrentEntryChangedHandle, so the
        /// owner can set the same index again to report a renamed entry.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int CurrentColorEntryIndex
        {
            get { return mCurrentColorEntryIndex; }
            set
            {
                mCurrentColorEntryIndex = value;
                Invalidate();
                if (CurrentEntryChangedHandle != null)
                {
                    CurrentEntryChangedHandle(GetEntry(mCurrentColorEntryIndex));
                }
            }
        }
        #endregion

        #region Public Function
        /// <summary>
        /// Repaints the list, for example after the book's entries changed.
        /// </summary>
        public void Reset()
        {
            Invalidate();
        }
        #endregion

        #region Private Function
        /// <summary>
        /// Entry shown in the given row, or null when the row is empty.
        /// </summary>
        private ColorEntry GetEntry(int row)
        {
            if (mCurrentColorBook == null || mCurrentColorPageIndex < 0 || row < 0 || row >= kNumOfPerPage)
            {
                return null;
            }

            if (mCurrentColorBook.IsUserDefined)
            {
                int pageIndex = mCurrentColorPageIndex + row;
                if (pageIndex < mCurrentColorBook.ColorPages.Count && mCurrentColorBook[pageIndex].ColorEntries.Count > 0)
                {
                    return mCurrentColorBook[pageIndex][0];
                }
                return null;
            }

            if (mCurrentColorPageIndex >= mCurrentColorBook.ColorPages.Count)
            {
                return null;
            }
            ColorPage page = mCurrentColorBook[mCurrentColorPageIndex];
            return row < page.ColorEntries.Count ? page[row] : null;
        }

        /// <summary>
        /// Number of rows that hold an entry.
        /// </summary>
        private int EntryCount
        {
            get
            {
                int count = 0;
                while (count < kNumOfPerPage && GetEntry(count) != null)
                {
                    count++;
                }
                return count;
            }
        }

        private int RowHeight
        {
            get { return Math.Max(1, ClientSize.Height / kNumOfPerPage); }
        }

        private Rectangle GetRowBounds(int row)
        {
            return new Rectangle(0, row * RowHeight, ClientSize.Width, RowHeight);
        }

        private int GetRowAt(int y)
        {
            int row = y / RowHeight;
            return (row >= 0 && row < kNumOfPerPage) ? row : -1;
        }
        #endregion

        #region Overrides
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DesignMode)
            {
                return;
            }

            Graphics g = e.Graphics;
            for (int row = 0; row < kNumOfPerPage; row++)
            {
                ColorEntry entry = GetEntry(row);
                if (entry == null)
                {
                    break;
                }

                Rectangle bounds = GetRowBounds(row);
                Rectangle swatch = new Rectangle(bounds.X + kMargin, bounds.Y + kMargin,
                    (int)(bounds.Width * kSwatchWidthRatio), bounds.Height - 2 * kMargin);
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(entry.Red, entry.Green, entry.Blue)))
                {
                    g.FillRectangle(brush, swatch);
                }
                g.DrawRectangle(Pens.Gray, swatch);

                Rectangle textBounds = new Rectangle(swatch.Right + kMargin, bounds.Y,
                    bounds.Right - swatch.Right - kMargin, bounds.Height);
                TextRenderer.DrawText(g, entry.Name, Font, textBounds, ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);

                // The selected row gets a dark outer and a white inner frame, like the range
                // slider's page marker.
                if (row == mCurrentColorEntryIndex)
                {
                    Rectangle outer = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                    g.DrawRectangle(Pens.Gray, outer);
                    outer.Inflate(-1, -1);
                    g.DrawRectangle(Pens.White, outer);
                }
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Arrow keys move the selection one row. Past the first or last row the owner is asked
        /// for the previous or next page, and the row that came into view is selected.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            int count = EntryCount;
            if (mCurrentColorBook == null || count == 0)
            {
                return;
            }

            bool forward;
            switch (e.KeyCode)
            {
                case Keys.Down:
                case Keys.Right:
                    forward = true;
                    break;
                case Keys.Up:
                case Keys.Left:
                    forward = false;
                    break;
                default:
                    return;
            }
            e.Handled = true;

            if (mCurrentColorEntryIndex < 0)
            {
                CurrentColorEntryIndex = 0;
            }
            else if (forward && mCurrentColorEntryIndex < count - 1)
            {
                CurrentColorEntryIndex = mCurrentColorEntryIndex + 1;
            }
            else if (!forward && mCurrentColorEntryIndex > 0)
            {
                CurrentColorEntryIndex = mCurrentColorEntryIndex - 1;
            }
            else if (ArrowKeyPressed != null)
            {
                int pageIndex = mCurrentColorPageIndex;
                ArrowKeyPressed(forward);
                if (pageIndex != mCurrentColorPageIndex && EntryCount > 0)
                {
                    // A user defined book scrolls by one row, so the new entry is at the edge
                    // the selection left; a predefined book shows a whole new page.
                    if (mCurrentColorBook.IsUserDefined)
                    {
                        CurrentColorEntryIndex = forward ? EntryCount - 1 : 0;
                    }
                    else
                    {
                        CurrentColorEntryIndex = forward ? 0 : EntryCount - 1;
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            int row = GetRowAt(e.Y);
            if (GetEntry(row) == null)
            {
                return;
            }
            CurrentColorEntryIndex = row;

            // Only entries of user defined books can be moved.
            if (mCurrentColorBook.IsUserDefined)
            {
                Size dragSize = SystemInformation.DragSize;
                mDragRow = row;
                mDragBox = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mDragRow >= 0 && (e.Button & MouseButtons.Left) != 0 && !mDragBox.Contains(e.X, e.Y))
            {
                ColorEntry entry = GetEntry(mDragRow);
                if (entry != null)
                {
                    DoDragDrop(entry, DragDropEffects.Move);
                }
                mDragRow = -1;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mDragRow = -1;
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            // Only a drag started in this list can be dropped on it.
            drgevent.Effect = (mDragRow >= 0 && drgevent.Data.GetDataPresent(typeof(ColorEntry)))
                ? DragDropEffects.Move : DragDropEffects.None;
        }

        /// <summary>
        /// Moves the dragged page to the row it was dropped on; a drop below the last entry moves
        /// it to the last position in view.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            if (mDragRow < 0 || mCurrentColorBook == null)
            {
                return;
            }

            int count = EntryCount;
            int row = GetRowAt(PointToClient(new Point(drgevent.X, drgevent.Y)).Y);
            if (row < 0 || row >= count)
            {
                row = count - 1;
            }

            int fromIndex = mCurrentColorPageIndex + mDragRow;
            int toIndex = mCurrentColorPageIndex + row;
            mDragRow = -1;
            if (fromIndex == toIndex)
            {
                return;
            }

            ColorPage page = mCurrentColorBook[fromIndex];
            mCurrentColorBook.ColorPages.RemoveAt(fromIndex);
            mCurrentColorBook.ColorPages.Insert(toIndex, page);

            CurrentColorEntryIndex = row;
            if (ReorderedHandle != null)
            {
                ReorderedHandle(mCurrentColorBook);
            }
        }
        #endregion
    }
}

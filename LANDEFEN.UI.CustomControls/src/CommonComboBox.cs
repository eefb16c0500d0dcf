/*
 * Owner-draws a drop-down-list combo box whose entries are ICommonComboBoxItem objects, shown as
 * an optional image followed by text. The item list is exposed through IComboBoxItemIndexer, whose
 * checked calls funnel into virtual hooks that subclasses override. Around each drop-down it
 * records the starting index, raises SelectionChangeCommitted on close for an uncommitted change
 * and rolls back after Escape. Two timers show a tooltip for text too wide to fit: one polls the
 * cursor over the open list, the other fires once after hovering the closed box. A NativeWindow
 * subclass routes the edit child's messages through ChildWndProc, and the layout properties
 * delegate to an AutoLayoutControl.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public class CommonComboBox : ComboBox, IComboBoxItemIndexer, IAutoLayoutControl
    {
        private const int kToolTipDuration = 2000;
        private const int kImageWidth = 10;
        private const int kImageHeight = 20;

        /// <summary>
        /// False from drop-down until a commit or Escape; it decides whether closing must raise
        /// SelectionChangeCommitted.
        /// </summary>
        private bool mCommitted;
        /// <summary>
        /// Set by Escape in the open list so that closing restores mLastSelectedIndex.
        /// </summary>
        private bool mNeedRollbackSelectionChange;
        private bool mShowImage;
        private bool mShowText;
        private Brush mForeColorBrush;
        private Brush mBackColorBrush;
        private Brush mDisableBackColorBrush;
        private Brush mDisableForeColorBrush;
        private AutoLayoutControl mAutoLayoutControl;
        /// <summary>
        /// Polls the cursor while the list is open.
        /// </summary>
        private Timer mTimer;
        /// <summary>
        /// One-shot delay before the tooltip for the closed box.
        /// </summary>
        private Timer mHoverTimer;
        private V12ToolTip mToolTip;
        /// <summary>
        /// Index of the row last painted selected or hot; mBound holds that row's text rectangle
        /// relative to the list, and TimerTick reads both.
        /// </summary>
        private int mSelectedIndex;
        /// <summary>
        /// Selected index when the list opened, and -1 while it is closed.
        /// </summary>
        private int mLastSelectedIndex = -1;
        private Rectangle mBound;
        /// <summary>
        /// When false, neither tooltip timer is started, though closing still stops the polling
        /// timer.
        /// </summary>
        private bool mOwnToolTip = true;
        private StringFormat mStringFormat = new StringFormat();
        private ComboBoxNativeWindow mNativeWindow;

        #region IComboBoxItemIndexer Members

        /// <summary>
        /// These explicit members are reached through CommonItems. Each checks its arguments and
        /// then calls the virtual hook, so subclasses see each change made this way.
        /// </summary>
        void IComboBoxItemIndexer.Add(ICommonComboBoxItem item)
        {
            ThrowHelper.CheckArgumentNull(item, "item");
            this.AddItem(item);
        }

        void IComboBoxItemIndexer.AddRange(ICommonComboBoxItem[] items)
        {
            ThrowHelper.CheckArgumentNull(items, "items");
            this.AddItems(items);
        }

        void IComboBoxItemIndexer.Clear()
        {
            this.ClearItems();
        }

        void IComboBoxItemIndexer.Remove(ICommonComboBoxItem item)
        {
            ThrowHelper.CheckArgumentNull(item, "item");
            this.RemoveItem(item);
        }

        void IComboBoxItemIndexer.RemoveAt(int index)
        {
            ThrowHelper.CheckArgumentOutOfRange(this.Items, index, "index");
            this.RemoveItemAt(index);
        }

        void IComboBoxItemIndexer.Insert(int index, ICommonComboBoxItem item)
        {
            // An empty list accepts index 0 without the range check, so the first item can be
            // inserted; every other case is checked.
            if (index != 0 || this.Items.Count != 0)
            {
                ThrowHelper.CheckArgumentOutOfRange(this.Items, index, "index");
            }
            ThrowHelper.CheckArgumentNull(item, "item");
            this.InsertItem(index, item);
        }

        /// <summary>
        /// The getter's cast throws when an entry is not an ICommonComboBoxItem. The setter writes
        /// straight into Items and does not pass through the virtual hooks.
        /// </summary>
        ICommonComboBoxItem IComboBoxItemIndexer.this[int index]
        {
            get { return (ICommonComboBoxItem)this.Items[index]; }
            set { this.Items[index] = value; }
        }


        int IComboBoxItemIndexer.Count
        {
            get { return this.Items.Count; }
        }


        IEnumerator IComboBoxItemIndexer.GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Returns the box itself typed as the indexer, so callers reach the explicit members
        /// above.
        /// </summary>
        public IComboBoxItemIndexer CommonItems
        {
            get { return this; }
        }

        /// <summary>
        /// The cast throws if the selection is some other type; a null selection gives null.
        /// </summary>
        public ICommonComboBoxItem SelectedCommonItem
        {
            get { return (ICommonComboBoxItem)this.SelectedItem; }
            set { this.SelectedItem = value; }
        }

        /// <summary>
        /// Maps to the shared StringFormat used for every row's text; false means no trimming.
        /// </summary>
        public bool EllipsisCharacter
        {
            get { return mStringFormat.Trimming == StringTrimming.EllipsisCharacter; }
            set { mStringFormat.Trimming = value ? StringTrimming.EllipsisCharacter : StringTrimming.None; }
        }

        public bool ShowImage
        {
            get { return mShowImage; }
            set
            {
                mShowImage = value;
                this.Invalidate();
            }
        }

        public bool ShowText
        {
            get { return mShowText; }
            set
            {
                mShowText = value;
                this.Invalidate();
            }
        }

        public bool OwnToolTip
        {
            get { return mOwnToolTip; }
            set { mOwnToolTip = value; }
        }

        /// <summary>
        /// Reading it creates the window handle if needed. cbSize must hold the structure size
        /// before GetComboBoxInfo fills it, and the structure is returned whether or not the call
        /// succeeds.
        /// </summary>
        public Win32.ComboBoxInfo ComboBoxInfo
        {
            get
            {
                Win32.ComboBoxInfo info = new Win32.ComboBoxInfo();
                info.cbSize = Marshal.SizeOf(info);
                Win32.GetComboBoxInfo(this.Handle, ref info);
                return info;
            }
        }

        /// <summary>
        /// The normal brushes are built from the colors present at construction. The disabled
        /// brushes are shared system brushes, which Dispose leaves alone. Owner-draw fixed mode is
        /// what makes OnDrawItem run for each row.
        /// </summary>
        public CommonComboBox()
        {
            mForeColorBrush = new SolidBrush(this.ForeColor);
            mBackColorBrush = new SolidBrush(this.BackColor);
            mDisableBackColorBrush = SystemBrushes.Control;
            mDisableForeColorBrush = SystemBrushes.GrayText;
            mStringFormat.Trimming = StringTrimming.EllipsisCharacter;
            mShowImage = true;
            mShowText = true;
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            // Enabling and then stopping leaves each timer idle with its handler attached until a
            // drop-down or mouse-enter starts it.
            mTimer = new Timer();
            mTimer.Enabled = true;
            mTimer.Interval = V12ToolTip.StandardDelay;
            mTimer.Tick += new EventHandler(TimerTick);
            mTimer.Stop();
            mToolTip = new V12ToolTip();
            mHoverTimer = new Timer();
            mHoverTimer.Enabled = true;
            mHoverTimer.Interval = 500;
            mHoverTimer.Tick += new EventHandler(HoverTimerTick);
            mHoverTimer.Stop();
            mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, false);
            // Created now, but attached to the edit child only once the handle exists.
            mNativeWindow = new ComboBoxNativeWindow(this);
        }

        /// <summary>
        /// The repaint is needed because rows are drawn from the item's Text.
        /// </summary>
        public void UpdateItemText(int index, string text)
        {
            ThrowHelper.CheckArgumentOutOfRange(this.Items, index, "index");

            this.CommonItems[index].Text = text;
            this.Invalidate();
        }

        /// <summary>
        /// Virtual hooks behind IComboBoxItemIndexer; overrides call the base to change Items.
        /// </summary>
        protected virtual void AddItem(ICommonComboBoxItem item)
        {
            this.Items.Add(item);
        }

        protected virtual void AddItems(ICommonComboBoxItem[] items)
        {
            this.Items.AddRange(items);
        }

        protected virtual void ClearItems()
        {
            this.Items.Clear();
        }

        protected virtual void RemoveItem(ICommonComboBoxItem item)
        {
            this.Items.Remove(item);
        }

        protected virtual void RemoveItemAt(int index)
        {
            this.Items.RemoveAt(index);
        }

        protected virtual void InsertItem(int index, ICommonComboBoxItem item)
        {
            this.Items.Insert(index, item);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mForeColorBrush.Dispose();
                mBackColorBrush.Dispose();
                mTimer.Tick -= new EventHandler(TimerTick);
                mTimer.Dispose();
                mHoverTimer.Tick -= new EventHandler(HoverTimerTick);
                mHoverTimer.Dispose();
                mStringFormat.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The base raises DrawItem first. Index -1, the empty closed box, paints nothing more.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);

            if (e.Index == -1)
            {
                return;
            }

            e.DrawBackground();
            e.DrawFocusRectangle();

            Rectangle bound = e.Bounds;
            Graphics g = e.Graphics;
            ICommonComboBoxItem comboBoxItem = this.CommonItems[e.Index];
            CommonComboBoxItem composedItem = comboBoxItem as CommonComboBoxItem;
            int width, height;

            // The image is fitted into the row and drawn at its left edge, then the text rectangle
            // is narrowed by its width. Example: a row at X 0, width 120, with a 16 px image
            // leaves text at X 16, width 104.
            if (mShowImage && comboBoxItem.Image != null)
            {
                GraphicsHelper.AutoFitItemImage(comboBoxItem.Image, bound, out width, out height);
                e.Graphics.DrawImage(comboBoxItem.Image, new Rectangle(bound.Left, bound.Top, width, height), 0, 0, comboBoxItem.Image.Width, comboBoxItem.Image.Height, GraphicsUnit.Pixel);
                bound.X += width;
                bound.Width -= width;
            }

            bool markedText = composedItem != null && composedItem.MarkedText;

            if (mShowText && !string.IsNullOrEmpty(comboBoxItem.Text))
            {
                // Disabled rows paint the control color and gray text over the text rectangle
                // only.
                if (!this.Enabled)
                {
                    g.FillRectangle(mDisableBackColorBrush, bound);
                    g.DrawString(comboBoxItem.Text, e.Font, mDisableForeColorBrush, bound, mStringFormat);
                }
                else if ((e.State & (DrawItemState.Selected | DrawItemState.HotLight)) != 0)
                {
                    // Selected or hot rows draw marked text in the marker color and other text in
                    // the back color, which contrasts with the highlight background from
                    // DrawBackground.
                    if (markedText)
                    {
                        using (SolidBrush grayBrush = new SolidBrush(composedItem.MarkerColor))
                        {
                            g.DrawString(comboBoxItem.Text, e.Font, grayBrush, bound, mStringFormat);
                        }
                    }
                    else
                    {
                        g.DrawString(comboBoxItem.Text, e.Font, mBackColorBrush, bound, mStringFormat);
                    }
                    // Recorded for the list tooltip; rows without visible text never update these
                    // fields.
                    mSelectedIndex = e.Index;
                    mBound = bound;
                }
                else
                {
                    if (markedText)
                    {
                        using (SolidBrush grayBrush = new SolidBrush(composedItem.MarkerColor))
                        {
                            g.DrawString(comboBoxItem.Text, e.Font, grayBrush, bound, mStringFormat);
                        }
                    }
                    else
                    {
                        g.DrawString(comboBoxItem.Text, e.Font, mForeColorBrush, bound, mStringFormat);
                    }
                }
            }
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            // Marks the open-list change as committed so that OnDropDownClosed does not raise the
            // event a second time.
            mCommitted = true;
            base.OnSelectionChangeCommitted(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // KeyData equal to Escape means no modifier is held. Escape counts as committed, so
            // closing raises no commit and restores the starting index instead.
            if (e.KeyData == Keys.Escape && this.DroppedDown)
            {
                mCommitted = true;
                mNeedRollbackSelectionChange = true;
            }
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            // Records the starting index and starts polling for the list tooltip while the hover
            // timer is stopped.
            mCommitted = false;
            mLastSelectedIndex = this.SelectedIndex;
            if (mOwnToolTip)
            {
                mTimer.Start();
                mHoverTimer.Stop();
            }
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            // Example: the list opens at 2, the user arrows to 4 and clicks outside. No commit
            // arrived, so SelectionChangeCommitted is raised here for 4, as long as 4 is a valid
            // index.
            if (!mCommitted && (mLastSelectedIndex != this.SelectedIndex))
            {
                if (this.SelectedIndex >= 0 && this.SelectedIndex < this.Items.Count)
                {
                    this.OnSelectionChangeCommitted(EventArgs.Empty);
                }
            }
            // After Escape the starting index is written back, which raises the ordinary change
            // notifications.
            if (mNeedRollbackSelectionChange)
            {
                this.SelectedIndex = mLastSelectedIndex;
                mNeedRollbackSelectionChange = false;
            }
            mLastSelectedIndex = -1;
            base.OnDropDownClosed(e);
            // Each close hides the list tooltip and stops the polling.
            HideToolTip();
            mTimer.Stop();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (mOwnToolTip)
            {
                HideToolTip();
                mHoverTimer.Stop();
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // Hover tooltips apply only when something is selected.
            if (mOwnToolTip && this.SelectedCommonItem != null)
            {
                mHoverTimer.Start();
            }
        }

        /// <summary>
        /// Returns the edit child's handle, or zero when GetComboBoxInfo fails.
        /// </summary>
        protected IntPtr GetEditControlHandle()
        {
            Win32.ComboBoxInfo info = new Win32.ComboBoxInfo();
            info.cbSize = Marshal.SizeOf(info);
            if (Win32.GetComboBoxInfo(this.Handle, ref info))
            {
                return info.hwndEdit;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Fires once per hover. The tooltip appears when the selected text is wider than the box
        /// minus the fitted image width and one scroll-bar width. Example: width 120, image 16 and
        /// scroll bar 17 leave 87 px, so 95 px of text shows the tooltip for 2000 ms.
        /// </summary>
        private void HoverTimerTick(object sender, EventArgs e)
        {
            mHoverTimer.Stop();
            if (!this.Disposing && mOwnToolTip && this.SelectedCommonItem != null)
            {
                int y, x;
                using (Graphics g = this.CreateGraphics())
                {
                    GraphicsHelper.AutoFitItemImage(this.SelectedCommonItem.Image, this.ClientRectangle, out x, out y);
                    int size = (int)g.MeasureString(this.SelectedCommonItem.Text, this.Font).Width;
                    if (size > (this.Width - x - SystemInformation.VerticalScrollBarWidth))
                    {
                        mToolTip.Show(this.SelectedCommonItem.Text, kToolTipDuration);
                    }
                    else
                    {
                        HideToolTip();
                    }
                }
            }
        }

        /// <summary>
        /// Runs repeatedly while the list is open. The painted row's list-relative bounds are
        /// shifted down by the box height into client coordinates. Its width is the drop-down
        /// width, minus a scroll bar when there are more items than MaxDropDownItems. Example: a
        /// row at Y 32, height 16, in a 21 px box covers client Y 53 to 69.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            if (!this.Disposing)
            {
                Point point = Cursor.Position;
                Point clientPoint = this.PointToClient(point);
                Rectangle bound2 = new Rectangle(mBound.X, mBound.Y + this.Height, mBound.Width, mBound.Height);
                int offset = this.CommonItems.Count > this.MaxDropDownItems ? SystemInformation.VerticalScrollBarWidth : 0;
                Rectangle clientRect = new Rectangle(0, bound2.Y, this.DropDownWidth - offset, bound2.Height);
                if (clientRect.Contains(clientPoint) && this.DroppedDown)
                {
                    Point startPoint = new Point(bound2.X, bound2.Y);
                    startPoint = this.PointToScreen(startPoint);
                    if (mSelectedIndex >= 0 && mSelectedIndex < this.CommonItems.Count)
                    {
                        ICommonComboBoxItem comboBoxItem = this.CommonItems[mSelectedIndex];
                        using (Graphics g = this.CreateGraphics())
                        {
                            int size = (int)g.MeasureString(comboBoxItem.Text, this.Font).Width;
                            // Only text wider than the recorded text rectangle needs the tooltip,
                            // which is placed at the row's screen position.
                            if (size > mBound.Width)
                            {
                                mToolTip.Show(comboBoxItem.Text, kToolTipDuration, startPoint, 0, 0);
                            }
                            else
                            {
                                HideToolTip();
                            }
                        }
                    }
                }
                else
                {
                    HideToolTip();
                }
            }
        }

        /// <summary>
        /// Guards against a call made before the tooltip exists.
        /// </summary>
        private void HideToolTip()
        {
            if (mToolTip != null)
            {
                mToolTip.Hide();
            }
        }

        /// <summary>
        /// Subclasses the edit child, when one exists, so its messages reach ChildWndProc.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            IntPtr editControlHandle = this.GetEditControlHandle();
            if (editControlHandle != IntPtr.Zero)
            {
                mNativeWindow.AssignHandle(editControlHandle);
            }
        }

        /// <summary>
        /// Released before the base tears down the windows.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            mNativeWindow.ReleaseHandle();
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Every path must end in DefWndProc, or the edit child would lose the message.
        /// </summary>
        private void ChildWndProc(ref Message m)
        {
            //Handle the stylized combo's text box
            if (m.Msg == Win32.WM_KEYDOWN)
            {
                // For WM_KEYDOWN, WParam carries the virtual-key code, which is compared here with
                // Escape (27) and Return (13).
                char s = (char)(long)m.WParam;
                if (this.DroppedDown && (s == (char)Keys.Escape || s == (char)Keys.Return))
                {
                    // Auto-complete is turned off only while the default handling of that key
                    // runs, and is restored right after.
                    AutoCompleteMode oldMode = this.AutoCompleteMode;
                    this.AutoCompleteMode = AutoCompleteMode.None;
                    mNativeWindow.DefWndProc(ref m);
                    this.AutoCompleteMode = oldMode;
                    return;
                }
            }
            mNativeWindow.DefWndProc(ref m);
        }


        #region IAutoLayoutControl Members

        /// <summary>
        /// These members forward to mAutoLayoutControl, which holds the layout state.
        /// </summary>
        public bool ShowControl
        {
            get { return mAutoLayoutControl.ShowControl; }
            set { mAutoLayoutControl.ShowControl = value; }
        }

        public Point LocationHint
        {
            get { return mAutoLayoutControl.LocationHint; }
            set { mAutoLayoutControl.LocationHint = value; }
        }

        public int LocationHintX
        {
            get { return mAutoLayoutControl.LocationHintX; }
            set { mAutoLayoutControl.LocationHintX = value; }
        }

        public int LocationHintY
        {
            get { return mAutoLayoutControl.LocationHintY; }
            set { mAutoLayoutControl.LocationHintY = value; }
        }

        public Size SizeHint
        {
            get { return mAutoLayoutControl.SizeHint; }
            set { mAutoLayoutControl.SizeHint = value; }
        }

        public int SizeHintWidth
        {
            get { return mAutoLayoutControl.SizeHintWidth; }
            set { mAutoLayoutControl.SizeHintWidth = value; }
        }

        public int SizeHintHeight
        {
            get { return mAutoLayoutControl.SizeHintHeight; }
            set { mAutoLayoutControl.SizeHintHeight = value; }
        }

        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }

        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        public int MarginLeft
        {
            get { return mAutoLayoutControl.MarginLeft; }
            set { mAutoLayoutControl.MarginLeft = value; }
        }

        public int MarginRight
        {
            get { return mAutoLayoutControl.MarginRight; }
            set { mAutoLayoutControl.MarginRight = value; }
        }

        public int MarginTop
        {
            get { return mAutoLayoutControl.MarginTop; }
            set { mAutoLayoutControl.MarginTop = value; }
        }

        public int MarginBottom
        {
            get { return mAutoLayoutControl.MarginBottom; }
            set { mAutoLayoutControl.MarginBottom = value; }
        }

        #endregion

        /// <summary>
        /// Hooks the edit child's window procedure and forwards every message to the owner's
        /// ChildWndProc.
        /// </summary>
        private class ComboBoxNativeWindow : NativeWindow
        {
            private CommonComboBox mOwner;

            public ComboBoxNativeWindow(CommonComboBox comboBox)
            {
                mOwner = comboBox;
            }

            protected override void WndProc(ref Message m)
            {
                mOwner.ChildWndProc(ref m);
            }
        }
    }
}

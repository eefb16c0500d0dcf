/*
 * Shows each page of a ColorBook as a horizontal band of that page's color, stacked between an
 * up-arrow strip at the top and a down-arrow strip at the bottom, with a gray-and-white picker
 * marking the current page. Band height is recomputed from the client height and page count when
 * the book is set or the control resizes, and ChangeColorPagePicker turns the current index into
 * the picker's Y position. Presses and drags in the band area, arrow presses (repeating while held
 * through a timer) and the Up/Down keys move the index, and moves route through the
 * CurrentColorPageIndex setter, which raises SelectChangedHandle. For user-defined books the index
 * is capped so that eight pages remain from it onward. CurrentColorBook must be set before any
 * mouse or key input, because the input handlers read its page list directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.MathLib;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    public class ColorBookRangeSlider : UserControl
    {
        public ColorBookRangeSlider()
        {
            InitializeComponent();
            // Double buffering keeps the bands and picker from flickering while they repaint on
            // every drag step.
            DoubleBuffered = true;
            // Being selectable lets the control take focus, so ProcessDialogKey receives the arrow
            // keys.
            SetStyle(ControlStyles.Selectable, true);
        }

        #region Constants
        private const float kRectanglePickerX = 0;
        /// <summary>
        /// Height in pixels of each arrow strip; the band area is the client height minus twice
        /// this value.
        /// </summary>
        private const int kImageHeight = 14;
        /// <summary>
        /// Heights of the outer gray and inner white picker rectangles drawn in OnPaint.
        /// </summary>
        private const int kOutsidePickerHeight = 5;
        private const int kInsidePickerHeight = 3;
        /// <summary>
        /// Number of pages a user-defined book keeps from the current index onward; GetPageIndex
        /// and HandleDownButtonClick cap the index at Count - 8.
        /// </summary>
        private const int kNumberOfPerListPage = 8;
        /// <summary>
        /// With these delays, holding an arrow steps once after 250 ms and then every 50 ms.
        /// </summary>
        private const int kInitalDelay = 250;
        private const int kRepeatedDelay = 50;
        #endregion

        #region Fields
        /// <summary>
        /// Top of the picker in client pixels; only ChangeColorPagePicker sets it.
        /// </summary>
        private float mRectanglePickerY = 15;
        /// <summary>
        /// The client rectangle with its height replaced by one band's height; its width also sizes
        /// the bands and the picker.
        /// </summary>
        private RectangleF mEachCrossBand;
        private ColorBook mCurrentColorBook;
        /// <summary>
        /// -1 means no page is selected.
        /// </summary>
        private int mCurrentColorPageIndex;
        private ColorPage mCurrentColorPage;

        /// <summary>
        /// Both images are static, so every instance shares them, and they are loaded on first use.
        /// </summary>
        private static Bitmap msUpImage;
        private static Bitmap msDownImage;

        /// <summary>
        /// True while a left press that began in the band area is held; OnMouseMove tracks the
        /// pointer only then, and OnMouseUp clears it.
        /// </summary>
        private bool mDragFlag = false;

        /// <summary>
        /// Created by StartTrackTimer on an arrow press and disposed in OnMouseUp.
        /// </summary>
        private Timer mMouseHoldTimer;
        /// <summary>
        /// Selects which arrow the hold timer repeats: true for up, false for down.
        /// </summary>
        private bool mIsUp;

        private System.ComponentModel.IContainer components;

        #endregion

        #region Event

        /// <summary>
        /// Raised with the page index by the setter and again by the key and mouse-up paths, so a
        /// handler can receive the same index more than once for one action.
        /// </summary>
        public event ValueChangedEventHandler SelectChangedHandle;
        /// <exclude />
        /// <summary>
        /// Event invoked to indicate that the selection has changed.
        /// </summary>
        public delegate void ValueChangedEventHandler(int currentColorPageIndex);
        #endregion

        #region Public Property
        /// <summary>
        /// Gets and sets the ColorPageIndex of the CurrentColorBook.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public int CurrentColorPageIndex
        {
            get
            {
                return mCurrentColorPageIndex;
            }
            set
            {
                // -1 clears the selection: no page is looked up and the picker is not moved; the
                // control only repaints.
                if (value == -1)
                {
                    mCurrentColorPageIndex = -1;
                    SelectChangedHandle(mCurrentColorPageIndex);
                    Invalidate();
                    return;
                }
                mCurrentColorPageIndex = value;
                // Any value other than -1 goes to the book's indexer, so callers must keep it
                // within the page range.
                mCurrentColorPage = mCurrentColorBook[mCurrentColorPageIndex];
                SelectChangedHandle(mCurrentColorPageIndex);
                ChangeColorPagePicker(mCurrentColorPageIndex);
            }
        }

        /// <summary>
        /// Gets and sets the CurrentColorBook.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility
            (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public ColorBook CurrentColorBook
        {
            get
            {
                return mCurrentColorBook;
            }
            set
            {
                // A new book resizes the bands but leaves the index and the picker position
                // unchanged.
                mCurrentColorBook = value;
                UpdateCrossBand();
            }
        }
        #endregion

        #region Private Property

        /// <summary>
        /// Gets up arrow image.
        /// </summary>
        static Bitmap UpArrowImage
        {
            get
            {
                // The bitmap is built once and then reused.
                if (msUpImage == null)
                {
                    msUpImage = new V12Icon("color_rangeslider_up.PNG", 0, 38, kImageHeight).Bitmap;
                }
                return msUpImage;
            }
        }

        /// <summary>
        /// Gets down arrow image.
        /// </summary>
        static Bitmap DownArrowImage
        {
            get
            {
                if (msDownImage == null)
                {
                    msDownImage = new V12Icon("color_rangeslider_down.PNG", 0, 39, kImageHeight).Bitmap;
                }
                return msDownImage;
            }
        }
        #endregion

        #region Private Function
        /// <summary>
        /// Recomputes the band height and puts the picker at the top of band pageIndex, clamped so
        /// the picker stays above the down arrow. Example: with client height 142 and 4 pages the
        /// band is (142-28)/4 = 28.5, and page 2 gives Y = 14 + 57 = 71. With 200 pages the band is
        /// 0.57, page 199 gives 127.4, and that is clamped to 142-14-5-1 = 122.
        /// </summary>
        private void ChangeColorPagePicker( int pageIndex)
        {
            mEachCrossBand = (RectangleF)ClientRectangle;
            mEachCrossBand.Height = (mEachCrossBand.Height - 2 * kImageHeight) / mCurrentColorBook.ColorPages.Count;

            mRectanglePickerY = kImageHeight + pageIndex * mEachCrossBand.Height;
            if (mRectanglePickerY >= (ClientRectangle.Height - kImageHeight - kOutsidePickerHeight - 1))
            {
                mRectanglePickerY = ClientRectangle.Height - kImageHeight - kOutsidePickerHeight - 1;
            }
            Invalidate();
        }

        /// <summary>
        /// Recomputes the band size from the client height and the page count.
        /// </summary>
        private void UpdateCrossBand()
        {
            // Without a book there is no page count, so the previous band size is kept.
            if (mCurrentColorBook == null)
            {
                return;
            }
            mEachCrossBand = (RectangleF)ClientRectangle;
            mEachCrossBand.Height = (mEachCrossBand.Height - 2 * kImageHeight) / mCurrentColorBook.ColorPages.Count;
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the band height in step with the new client height.
            UpdateCrossBand();
        }
        #endregion

        #region Protected Function
        /// <summary>
        /// Repaints the slider.
        /// </summary>
        public void Reset()
        {
            // Only repaints; the book, the index and the picker position stay as they are.
            Invalidate();
        }
        #endregion

        #region Private Function

        /// <summary>
        /// Up and Down move one page and Left and Right are swallowed. Every key is reported as
        /// handled, so the containing form never acts on it, although other keys still pass through
        /// the base processing first.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (mCurrentColorBook.ColorPages.Count == 0)
            {
                // With an empty book every key is swallowed without any change.
                return true;
            }
            if (keyData == Keys.Down)
            {
                HandleDownButtonClick();
                // HandleDownButtonClick already raises the event when it moves, so this raises it
                // again, and it also raises it when the index is already at an end.
                SelectChangedHandle(mCurrentColorPageIndex);
                ChangeColorPagePicker(mCurrentColorPageIndex);
                return true;
            }
            else if (keyData == Keys.Up)
            {
                HandleUpButtonClick();
                SelectChangedHandle(mCurrentColorPageIndex);
                ChangeColorPagePicker(mCurrentColorPageIndex);
                return true;
            }
            else if (keyData == Keys.Left || keyData == Keys.Right)
            {
                return true;
            }
            base.ProcessDialogKey(keyData);
            return true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Nothing is painted in the designer or before a book is assigned.
            if (DesignMode || mCurrentColorBook == null) 
            {
                return;
            }

            Graphics g = e.Graphics;
            if (mCurrentColorBook.ColorPages.Count != 0)
            {
                for (int i = 0; i < mCurrentColorBook.ColorPages.Count; i++)
                {
                    System.Drawing.Brush brush = new SolidBrush(System.Drawing.Color.FromArgb(mCurrentColorBook[i].Red, mCurrentColorBook[i].Green, mCurrentColorBook[i].Blue)) ;
                    // Band i starts at 14 + i × band height and is inset 3 pixels on each side.
                    RectangleF rect = new RectangleF(3, mEachCrossBand.Height * i + kImageHeight, mEachCrossBand.Width - 6, mEachCrossBand.Height);
                    g.FillRectangle(brush, rect);
                    brush.Dispose();
                }

                // The outer picker spans the full width at mRectanglePickerY; the inner one sits
                // one pixel inside it.
                Rectangle outRectanglePickerY = new Rectangle(0, (int)mRectanglePickerY, (int)(mEachCrossBand.Width - 1), kOutsidePickerHeight);
                Rectangle insRectanglePickerY = new Rectangle(1, (int)mRectanglePickerY + 1, (int)(mEachCrossBand.Width - 3), kInsidePickerHeight);

                g.DrawRectangle(Pens.Gray, outRectanglePickerY);
                g.DrawRectangle(Pens.White, insRectanglePickerY);
            }
            else
            {
                // An empty book shows a plain white area between the two arrow strips.
                g.FillRectangle(Brushes.White, 0, UpArrowImage.Height, ClientRectangle.Width, ClientRectangle.Height - 2*DownArrowImage.Height);
            }

            DrawButton(g);

        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A release in the band area commits the index picked during the press or drag by
                // passing it through the setter.
                if (e.Y >= kImageHeight && e.Y < ClientRectangle.Height - kImageHeight)
                {
                    if (mCurrentColorBook.ColorPages.Count != 0)
                    {
                        CurrentColorPageIndex = mCurrentColorPageIndex;
                    }
                }

                else if (e.Y <= kImageHeight)
                {
                    // A drag that ends over the up arrow jumps to the first page.
                    if(mDragFlag)
                    {
                        mCurrentColorPageIndex = 0;
                        CurrentColorPageIndex = mCurrentColorPageIndex;
                    }
                    // A quick click steps one page here, because the hold timer's first tick comes
                    // only after 250 ms.
                    HandleUpButtonClick();
                }

                else if (e.Y >= ClientRectangle.Height - kImageHeight)
                {
                    if (mDragFlag)
                    {
                        // A user-defined book keeps the index reached while dragging, which
                        // GetPageIndex has already capped.
                        if ((mCurrentColorBook.IsUserDefined))
                        {
                            if (mCurrentColorPageIndex > mCurrentColorBook.ColorPages.Count - 1)
                            {
                                mCurrentColorPageIndex = mCurrentColorBook.ColorPages.Count - 8;
                            }
                            CurrentColorPageIndex = mCurrentColorPageIndex;
                        }
                        else if (!mCurrentColorBook.IsUserDefined)
                        {
                            // Other books jump to the last page when a drag ends over the down
                            // arrow.
                            CurrentColorPageIndex = mCurrentColorBook.ColorPages.Count - 1;
                        }
                    }
                    else
                    {
                        HandleDownButtonClick();
                    }
                }

                // After any left release on a non-empty book, the event is raised again and the
                // picker is moved to the final index.
                if (mCurrentColorBook.ColorPages.Count != 0)
                {
                    SelectChangedHandle(mCurrentColorPageIndex);
                    ChangeColorPagePicker(mCurrentColorPageIndex);
                }
            }
            
            if (mMouseHoldTimer != null)
            {
                // Disposing the timer ends the repeating steps of a held arrow.
                mMouseHoldTimer.Dispose();
            }
            mDragFlag = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus on a press lets the arrow keys reach ProcessDialogKey afterwards.
            Focus();
            base.OnMouseDown(e);
            if (mCurrentColorBook.ColorPages.Count == 0)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                // A press strictly inside the band area selects a page and starts a drag; the
                // event waits until release.
                if (e.Y > kImageHeight)
                {
                    if (e.Y < ClientRectangle.Height - kImageHeight)
                    {
                        mCurrentColorPageIndex = GetPageIndex(e);
                        ChangeColorPagePicker(mCurrentColorPageIndex);
                        Invalidate();

                        mDragFlag = true;
                        return;
                    }
                }

                // A press on either arrow strip starts the repeat timer; y equal to 14 counts as
                // the up arrow.
                if (e.Y <= kImageHeight)
                {
                    mIsUp = true;
                }
                else
                {
                    mIsUp = false;
                }
                StartTrackTimer();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // During a drag the index and the picker follow the pointer, but SelectChangedHandle
            // is raised only on release.
            if (mDragFlag)
            {
                mCurrentColorPageIndex = GetPageIndex(e);
                ChangeColorPagePicker(mCurrentColorPageIndex);
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        private void StartTrackTimer()
        {
            if (mMouseHoldTimer == null)
            {
                mMouseHoldTimer = new System.Windows.Forms.Timer();
                mMouseHoldTimer.Tick += MouseHoldTimerTickHandler;
            }
            // Each press restarts with the longer first delay.
            mMouseHoldTimer.Interval = kInitalDelay;
            mMouseHoldTimer.Start();
        }

        private void MouseHoldTimerTickHandler(object sender, EventArgs e)
        {
            if (mMouseHoldTimer.Interval == kInitalDelay)
            {
                // After the first tick the interval drops to 50 ms; holding for 500 ms gives ticks
                // at about 250, 300, 350, 400, 450 and 500 ms, which is six steps.
                mMouseHoldTimer.Interval = kRepeatedDelay;
            }
            if (mIsUp)
            {
                HandleUpButtonClick();
            }
            else
            {
                HandleDownButtonClick();
            }
        }


        private int GetPageIndex(MouseEventArgs e)
        {
            int index;
            // The float band height makes this a float division truncated toward zero. Example:
            // with a 28.5 band, y = 80 gives (80-14)/28.5 = 2.3, so index 2.
            index = (int)((e.Y - kImageHeight) / mEachCrossBand.Height);
            if (index < 0)
            {
                index = 0;
            }
            else if (index >= mCurrentColorBook.ColorPages.Count)
            {
                index = mCurrentColorBook.ColorPages.Count - 1;
            }
            // User-defined books further cap the index so that eight pages remain. Example: with
            // 20 pages index 15 becomes 12; with eight pages or fewer the index is always 0.
            if (mCurrentColorBook.IsUserDefined)
            {
                if (mCurrentColorBook.ColorPages.Count <= kNumberOfPerListPage)
                {
                    index = 0;
                }
                else if (index + kNumberOfPerListPage > mCurrentColorBook.ColorPages.Count)
                {
                    index = mCurrentColorBook.ColorPages.Count - kNumberOfPerListPage;
                }
            }
            return index;
        }

        private void HandleUpButtonClick()
        {
            // At the first page nothing changes and no event is raised.
            if (mCurrentColorPageIndex > 0)
            {
                CurrentColorPageIndex = mCurrentColorPageIndex - 1;
            }
        }

        private void HandleDownButtonClick()
        {
            if (mCurrentColorBook.IsUserDefined)
            {
                // A user-defined book steps only while index + 8 is below Count. With 20 pages, 11
                // steps to 12, and 12 stops there, which matches the cap in GetPageIndex.
                if ((mCurrentColorPageIndex < mCurrentColorBook.ColorPages.Count - 1) && ((mCurrentColorPageIndex + kNumberOfPerListPage) < mCurrentColorBook.ColorPages.Count))
                {
                    CurrentColorPageIndex = mCurrentColorPageIndex + 1;
                }
            }
            else if (mCurrentColorPageIndex < mCurrentColorBook.ColorPages.Count - 1)
            {
                CurrentColorPageIndex = mCurrentColorPageIndex + 1;
            }
        }

        private void DrawButton(Graphics g)
        {
            // Each arrow is stretched to the full control width in a 14-pixel strip at the top or
            // bottom.
            Rectangle upRect = new Rectangle(0, 0, ClientRectangle.Width, kImageHeight);

            Rectangle downRect = new Rectangle(0, ClientRectangle.Height - kImageHeight, ClientRectangle.Width, kImageHeight);

            System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
            // The color key makes light-gray pixels in the arrow images transparent.
            imageAttributes.SetColorKey(Color.LightGray, Color.LightGray);

            g.DrawImage(UpArrowImage, upRect, 0, 0, UpArrowImage.Width, UpArrowImage.Height,
                GraphicsUnit.Pixel, imageAttributes);

            g.DrawImage(DownArrowImage, downRect, 0, 0, DownArrowImage.Width, DownArrowImage.Height,
                GraphicsUnit.Pixel, imageAttributes);

            imageAttributes.Dispose();
        }

        #endregion

        #region "Dispose"

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorBookRangeSlider));
            this.SuspendLayout();
            // 
            // ColorBookRangeSlider
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ColorBookRangeSlider";
            this.ResumeLayout(false);
        }
    }
}

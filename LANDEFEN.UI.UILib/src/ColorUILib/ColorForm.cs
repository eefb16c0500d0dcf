/*
 * A modal color picker with a color wheel tab and a color books tab, both working on one static
 * ColorDocument shared by every instance. Document changes raise ColorChanged and set flags that
 * decide whether the books tab searches again when selected and whether OK strips book information
 * from the colors. ShowForm calls ShowDialog in a loop: after a screen pick request it runs a
 * ScreenForm and reopens the dialog. The preview-in-canvas choice and the window position are read
 * in OnLoad and written in OnClosing through CustomControlDefaults. The add button opens an
 * owner-drawn menu of user-defined books plus a create command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    public class ColorForm : SmartForm
    {
        private const string kPreviewInCanvasKey = "PreviewInCanvas";
        private const string kCategory = "ColorDialog";
        private const int kAddButtonTriangleHeight = 7;
        private const int kAddButtonTriangleWidth = 8;
        private const int kMenuMargin = 21;
        private const string kDefaultsCategory = "Layout";
        private const string kPositionX = "+Position_X";
        private const string kPositionY = "+Position_Y";
        private const string kHelpTopicID = "ColorDialog";
        /// <summary>
        /// Has a public setter. ShowForm clears it before each ShowDialog and reopens the dialog
        /// for as long as it is true after the dialog returns.
        /// </summary>
        private bool mIsPickingColor;
        /// <summary>
        /// Gates PreviewInCanvas. While it is false the property reads false whatever
        /// mPreviewInCanvas holds, and both pages' check boxes are disabled.
        /// </summary>
        private bool mPreviewInCanvasEnabled;

        /// <summary>
        /// Holds the user's choice even while preview is disabled. This raw value, not the gated
        /// property, is what OnClosing saves.
        /// </summary>
        private bool mPreviewInCanvas;
        private TabControl mColorTabControl;
        private TabPage mColorWheelTabPage;
        private TabPage mColorBooksTabPage;
        private Button mAddToColorBookButton;
        private Button mOKButton;
        private Button mCancelButton;
        private ColorWheelPage mColorWheelPage;
        private ColorBooksPage mColorBooksPage;
        /// <summary>
        /// When true, OK strips the book name, color name and book info from the document's colors.
        /// </summary>
        private bool mClearBookInfo;
        /// <summary>
        /// Lets SelectedColorTabPageChanged make the books page search again. Each document change
        /// sets it, and every tab switch clears it.
        /// </summary>
        private bool mNeedToSearch;
        /// <summary>
        /// True when the last screen pick produced a new color. OnLoad then opens the wheel tab
        /// instead of the book the original color came from.
        /// </summary>
        private bool mOpenedAfterPickedColor;
        private ContextMenu mAddColorContextMenu;
        private System.Collections.Generic.List<ColorBook> mPredefinedColorBooks;
        private System.Collections.Generic.List<ColorBook> mUserDefinedColorBooks;
        private static readonly string msCreateColorBookCommandName = StringTable.CreateNewColorBook;
        /// <summary>
        /// Static, so colors, books and ColorChanged subscriptions are shared by all ColorForm
        /// instances. Each form unsubscribes in Dispose.
        /// </summary>
        private static ColorDocument msColorDocument = new ColorDocument();
        /// <summary>
        /// Keys into the form's Events list. The two custom events are stored there rather than in
        /// delegate fields.
        /// </summary>
        private static readonly object msColorChangedEventObj = new object();
        private static readonly object msPreviewOptionChangedEventObj = new object();
        private System.ComponentModel.IContainer components = null;

        public static ColorDocument Document
        {
            get { return ColorForm.msColorDocument; }
        }

        public bool IsPickingColor
        {
            get { return mIsPickingColor; }
            set { mIsPickingColor = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FColor OriginalColor
        {
            get { return ColorForm.msColorDocument.OriginalColor; }
            set { ColorForm.msColorDocument.OriginalColor = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public FColor CurrentColor
        {
            get { return ColorForm.msColorDocument.CurrentColor; }
        }

        public bool PreviewInCanvasEnabled
        {
            get
            {
                return mPreviewInCanvasEnabled;
            }
            set
            {
                if (mPreviewInCanvasEnabled != value)
                {
                    mPreviewInCanvasEnabled = value;
                    // Each page has its own preview check box, so this setter keeps both enabled
                    // or disabled together.
                    mColorWheelPage.PreviewInCanvasCheckBox.Enabled = mPreviewInCanvasEnabled;
                    mColorBooksPage.PreviewInCanvasCheckBox.Enabled = mPreviewInCanvasEnabled;
                }
            }
        }

        public bool PreviewInCanvas
        {
            get
            {
                // A user who checked preview while the caller has disabled it still reads false
                // here.
                return mPreviewInCanvasEnabled && mPreviewInCanvas;
            }
            private set
            {
                if (mPreviewInCanvas != value)
                {
                    // The field is assigned before the check boxes are touched. The CheckedChanged
                    // events they raise re-enter this setter, find the value equal and return, so
                    // PreviewOptionChanged fires only once.
                    mPreviewInCanvas = value;
                    mColorWheelPage.PreviewInCanvasCheckBox.Checked = mPreviewInCanvas;
                    mColorBooksPage.PreviewInCanvasCheckBox.Checked = mPreviewInCanvas;
                    OnPreviewOptionChanged();
                }
            }
        }

        public event EventHandler ColorChanged
        {
            add
            {
                Events.AddHandler(msColorChangedEventObj, value);
            }
            remove
            {
                Events.RemoveHandler(msColorChangedEventObj, value);
            }
        }

        public event EventHandler PreviewOptionChanged
        {
            add
            {
                Events.AddHandler(msPreviewOptionChangedEventObj, value);
            }
            remove
            {
                Events.RemoveHandler(msPreviewOptionChangedEventObj, value);
            }
        }

        protected virtual void OnColorChanged()
        {
            // The handler is looked up on each call; null just means nobody subscribed.
            EventHandler handler = (EventHandler)Events[msColorChangedEventObj];
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnPreviewOptionChanged()
        {
            EventHandler handler = (EventHandler)Events[msPreviewOptionChangedEventObj];
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public ColorForm()
            : base()
        {
            mNeedToSearch = true;
            mClearBookInfo = true;

            InitializeComponent();

            // Book page initialisation is skipped when the form is hosted in the designer.
            if (!DesignMode)
            {
                mColorBooksPage.Initialize();
            }

            // Let the quickpick menu handle the window state
            RememberWindowState = false;

            // ContextMenuItemClicked relies on the user-defined list's order matching the first
            // entries of the add menu.
            mUserDefinedColorBooks = ColorForm.msColorDocument.UserDefinedColorBooks;
            mPredefinedColorBooks = ColorForm.msColorDocument.PredefinedColorBooks;

            // The document is static, so this subscription must be removed in Dispose or the
            // document keeps a reference to the form.
            ColorForm.msColorDocument.ColorChanged += new ColorDocument.ColorChangedEventHandler(ColorDocumentChanged);
            this.mColorTabControl.SelectedIndexChanged += new EventHandler(SelectedColorTabPageChanged);
            this.HelpButtonClicked += new CancelEventHandler(FormHelpButtonClicked);
            mColorWheelPage.PreviewInCanvasCheckBox.CheckedChanged += new EventHandler(PreviewInCanvasCheckBoxCheckedChanged);
            mColorBooksPage.PreviewInCanvasCheckBox.CheckedChanged += new EventHandler(PreviewInCanvasCheckBoxCheckedChanged);
        }

        void PreviewInCanvasCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            CheckBox clicked = (CheckBox)sender;
            PreviewInCanvas = clicked.Checked;
        }

        private void ColorDocumentChanged(ColorChangedEventArgs e)
        {
            // A change made while the books tab is selected keeps the book info on OK. A change
            // made with any other tab selected marks it for clearing.
            if (mColorTabControl.SelectedTab == mColorBooksTabPage)
            {
                mClearBookInfo = false;
            }
            else
            {
                mClearBookInfo = true;
            }
            // Makes the books page search again the next time its tab is selected.
            mNeedToSearch = true;
            OnColorChanged();
        }

        void SelectedColorTabPageChanged(object sender, EventArgs e)
        {
            // Selecting the books tab runs the search only if the color changed since the last
            // switch.
            if (mColorTabControl.SelectedTab == mColorBooksTabPage)
            {
                if (mNeedToSearch)
                {
                    mColorBooksPage.HandleBookTabSelected();
                }
            }
            else
            {
                // Moving to another tab sets this false, so OK keeps the book info unless the
                // color changes again after the switch.
                mClearBookInfo = false;
            }
            // Cleared on every switch, so returning to the books tab without a color change does
            // not search again.
            mNeedToSearch = false;
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            ShowHelpTopic();
            // Marked handled before the base call so the help request does not bubble to parent
            // controls.
            hevent.Handled = true;

            base.OnHelpRequested(hevent);
        }

        void FormHelpButtonClicked(object sender, CancelEventArgs e)
        {
            ShowHelpTopic();
        }

        void ShowHelpTopic()
        {
            // Looks up the help action by name and passes the topic id as its only argument.
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[] { kHelpTopicID });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // The position is saved even if a handler set e.Cancel, because the base result is not
            // checked.
            SaveFormLocation();

            // The preview choice is written only when a defaults manager exists.
            if (CustomControlDefaults.Manager != null)
            {
                CustomControlDefaults.Manager.SetDefault(kCategory, this.GetType(),
                    kPreviewInCanvasKey, this.mPreviewInCanvas);
            }
        }

        /// <summary>
        /// Mono keeps no owned form above its owner, so a dialog shown again after its owner was
        /// brought to front (after a screen pick) would open behind it.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BringToFront();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Builds the add menu once on load. The add button's click handler clears and rebuilds
            // it each time anyway.
            AddContextItems(mAddColorContextMenu, mUserDefinedColorBooks);

            RestoreFormLocation();
            // We need to do this so that the page is up-to-date with the default color
            // if opened by the quick pick menu.

            FColor originalColor = ColorForm.msColorDocument.OriginalColor;

            // Opens the books tab and searches for the original color only when that color carries
            // a book and the dialog was not just reopened after a screen pick. Otherwise it opens
            // the wheel tab.
            if (!mOpenedAfterPickedColor && originalColor.ColorBookInfo != null && 
                originalColor.ColorBookInfo.ColorBook != null)
            {
                mColorTabControl.SelectedTab = mColorBooksTabPage;
                mColorBooksPage.HandleSearchEntry();
            }
            else
            {
                mColorTabControl.SelectedTab = mColorWheelTabPage;
            }

            // Preview defaults to on when there is no defaults manager.
            bool preview = true;
            if (CustomControlDefaults.Manager != null)
            {
                preview = (bool)CustomControlDefaults.Manager.GetDefault(
                    kCategory, this.GetType(), kPreviewInCanvasKey, true);
            }

            // Needs to be last.  
            PreviewInCanvas = preview;
        }

        public DialogResult ShowForm()
        {
            // Uses the application's top-level form as the owner.
            return ShowForm(App.TopLevelForm);
        }

        public DialogResult ShowForm(IWin32Window owner)
        {
            DialogResult result;
            do
            {
                // Reset before each show, so only code that sets it while the dialog is open keeps
                // the loop going.
                IsPickingColor = false;

                result = this.ShowDialog(owner);
                // Cleared after every show, so only the screen pick just completed can influence
                // the next OnLoad.
                mOpenedAfterPickedColor = false;

                if (result == DialogResult.Cancel)
                {
                    if (IsPickingColor)
                    {
                        ScreenForm s = null;
                        try
                        {
                            s = new ScreenForm();
                            s.ShowDialog(this);
                            // NewColorPicked is carried into the reopened dialog. When true,
                            // OnLoad picks the wheel tab.
                            mOpenedAfterPickedColor = s.NewColorPicked;
                    
                            // The owner is raised here, and the reopened dialog then brings itself
                            // in front of it in OnShown.
                            if (Owner != null && !Owner.IsDisposed)
                            {
                                Owner.BringToFront();
                            }
                        }
                        finally
                        {
                            // Disposed in finally so the screen form is released even if its
                            // dialog throws.
                            if (s != null)
                            {
                                s.Dispose();
                            }
                        }
                    }
                }
            } while (IsPickingColor);

            // Returns the result of the last ShowDialog only. Earlier Cancel results that came
            // from pick requests are never returned.
            return result;
        }

        void SaveFormLocation()
        {
            // Any exception, such as a null defaults manager, is swallowed, and the position is
            // simply not stored.
            try
            {
                // Keys are the form's Name plus a suffix under the Layout category, scoped by the
                // runtime type.
                Type t = this.GetType();
                // X
                CustomControlDefaults.Manager.SetDefault(kDefaultsCategory, t, this.Name + kPositionX, this.Location.X);
                // Y
                CustomControlDefaults.Manager.SetDefault(kDefaultsCategory, t, this.Name + kPositionY, this.Location.Y);
            }
            catch
            {
            }
        }

        void RestoreFormLocation()
        {
            try
            {
                // The current desktop position is the fallback, so with nothing stored the form
                // stays where it is. A stored value that is not an int throws on the cast, which
                // is caught, and the location is left unchanged.
                int x = this.DesktopBounds.X;
                int y = this.DesktopBounds.Y;
                Type t = this.GetType();
                // X
                x = (int)CustomControlDefaults.Manager.GetDefault(kDefaultsCategory, t, this.Name + kPositionX, x);
                // Y
                y = (int)CustomControlDefaults.Manager.GetDefault(kDefaultsCategory, t, this.Name + kPositionY, y);
                this.Location = new Point(x, y);
            }
            catch
            {
            }
        }

        void ClickedAddToColorBookButton(object sender, EventArgs e)
        {
            // Refresh the items on the context menu.
            mAddColorContextMenu.MenuItems.Clear();
            // Rebuilt on each click so the menu reflects the current list of user-defined books.
            AddContextItems(mAddColorContextMenu, mUserDefinedColorBooks);
            // The menu's right edge is aligned with the button's right edge, and its top sits one
            // pixel above the button's bottom. For a button ending at x=300 and a 150-pixel menu,
            // it opens at x=150.
            int menuWidth = CalculateMenuWidth(mAddColorContextMenu);
            Point p = new Point(mAddToColorBookButton.Bounds.Right - menuWidth, 
                mAddToColorBookButton.Bounds.Y + mAddToColorBookButton.Height - 1);
            mAddColorContextMenu.Show(this, p);
        }

        /// <summary>
        /// Lays out the book names in list order, then a separator, then the create command. A null
        /// or empty list gives only the create command with no separator, because the count is then
        /// 1.
        /// </summary>
        private void AddContextItems(ContextMenu contextMenu, System.Collections.Generic.List<ColorBook> colorBookList)
        {
            if (colorBookList != null)
            {
                foreach (ColorBook book in colorBookList)
                {
                    // Add the 'Book names' right above the Separator
                    contextMenu.MenuItems.Add(new ColorMenuItem(book.Name, ContextMenuItemClicked));
                }
            }

            // Add the 'Create new color book' command at the end of color book menu.
            contextMenu.MenuItems.Add(new ColorMenuItem(msCreateColorBookCommandName, ContextMenuItemClicked));

            // Add the 'Separator' right above the 'Create new color book' command.
            if (contextMenu.MenuItems.Count > 1)
            {
                // Inserts just before the create command. With two books, [A, B, Create] becomes
                // [A, B, -, Create].
                contextMenu.MenuItems.Add(contextMenu.MenuItems.Count - 1,
                                          new ColorMenuItem("-"));
            }
        }

        private int CalculateMenuWidth(ContextMenu contextMenu)
        {
            int maxWidth = 0, actualWidth = 0;
            using (Graphics g = Graphics.FromHwnd(Handle))
            {
                foreach (ColorMenuItem item in contextMenu.MenuItems)
                {
                    // Each item, the separator included, is measured with the system menu font.
                    actualWidth = (int)g.MeasureString(item.Text, SystemInformation.MenuFont).Width;
                    maxWidth = (actualWidth > maxWidth) ? actualWidth : maxWidth;
                }
            }

            // Add margin to menu width.
            return maxWidth + kMenuMargin;
        }

        void ContextMenuItemClicked(object sender, EventArgs e)
        {
            // The new entry has an empty name and uses the document's red, green and blue
            // truncated to int, with full alpha. Values outside 0–255 make FromArgb throw.
            ColorEntry colorEntry = new ColorEntry(string.Empty, new FColor(Color.FromArgb((int)ColorForm.msColorDocument.Red, (int)ColorForm.msColorDocument.Green,
                (int)ColorForm.msColorDocument.Blue)));

            // Book items come first, so an index below the book count selects that book. With two
            // books, indices 0 and 1 are books, 2 is the separator (which has no click handler)
            // and 3 is the create command.
            int index = mAddColorContextMenu.MenuItems.IndexOf(sender as ColorMenuItem);
            // If index is less than user defined color book count, a color book is chosen 
            // from available color books list. 
            if (index < mUserDefinedColorBooks.Count)
            {
                mColorBooksPage.AddColorEntry(mUserDefinedColorBooks[index], colorEntry);
            }
            // Otherwise, 'Create new color book' command is clicked.
            else
            {
                // If new color book is created, new book will be appended to
                // the end of mUserDefinedColorBooks list.
                if (mColorBooksPage.CreateNewBook())
                {
                    mColorBooksPage.AddColorEntry(mUserDefinedColorBooks[mUserDefinedColorBooks.Count - 1], colorEntry);
                }
            }
        }

        /// <summary>
        /// Does nothing unless mClearBookInfo is set. Otherwise it nulls the document's book and
        /// color names and clears book info on both the current and the original color.
        /// </summary>
        private void SetColorInformation()
        {
            if (mClearBookInfo)
            {
                ColorForm.msColorDocument.BookName = null;
                ColorForm.msColorDocument.ColorName = null;
                FColor col = ColorForm.msColorDocument.CurrentColor;
                col.ClearColorBookInfo();
                ColorForm.msColorDocument.OriginalColor.ClearColorBookInfo();
            }
        }

        void OKButtonClick(object sender, EventArgs e)
        {
            // Setting DialogResult closes the modal dialog only after this handler returns, so the
            // book info is cleared before ShowDialog returns.
            DialogResult = DialogResult.OK;
            SetColorInformation();
        }

        void CancelButtonClick(object sender, EventArgs e)
        {
            // Pressing Esc also arrives here, because this button is the form's CancelButton.
            DialogResult = DialogResult.Cancel;
            mColorBooksPage.CancelColorChange();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // Removal with a new delegate instance works because delegates compare equal by
                // target and method.
                ColorForm.msColorDocument.ColorChanged -= new ColorDocument.ColorChangedEventHandler(ColorDocumentChanged);
                mColorWheelPage.PreviewInCanvasCheckBox.CheckedChanged -= new EventHandler(PreviewInCanvasCheckBoxCheckedChanged);
                mColorBooksPage.PreviewInCanvasCheckBox.CheckedChanged -= new EventHandler(PreviewInCanvasCheckBoxCheckedChanged);
            }
            base.Dispose(disposing);
        }

        private void DrawButtonImage(object sender, PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            float buttonWidth = mAddToColorBookButton.Width;
            SizeF buttonTextSize = graphics.MeasureString(mAddToColorBookButton.Text, this.Font);
            // Center the event image in the button.
            int x = (int)(((buttonWidth + buttonTextSize.Width) / 2.0)) - kAddButtonTriangleWidth / 2;

            int y = (mAddToColorBookButton.Height - kAddButtonTriangleHeight) / 2;
            Point one = new Point(x, y);
            Point two = new Point(x + kAddButtonTriangleWidth, y);
            Point three = new Point(x + kAddButtonTriangleWidth / 2, y + kAddButtonTriangleHeight);
            Point[] ptsMe = new Point[] { one, two, three };

            SmoothingMode sm = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.FillPolygon(Brushes.Black, ptsMe);
            // Restores the caller's smoothing mode so later painting on this Graphics is
            // unaffected.
            graphics.SmoothingMode = sm;
        }

        /// <summary>
        /// Text, sizes and positions come from the form's resources through ApplyResources. Only
        /// event wiring, tab colors and dialog behaviour are set in code. The Cancel button's
        /// DialogResult closes the dialog even without its click handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorForm));
            this.mAddToColorBookButton = new System.Windows.Forms.Button();
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mAddColorContextMenu = new System.Windows.Forms.ContextMenu();
            this.mColorTabControl = new System.Windows.Forms.TabControl();
            this.mColorWheelTabPage = new System.Windows.Forms.TabPage();
            this.mColorWheelPage = new LANDEFEN.UI.UILib.ColorUILib.ColorWheelPage();
            this.mColorBooksTabPage = new System.Windows.Forms.TabPage();
            this.mColorBooksPage = new LANDEFEN.UI.UILib.ColorUILib.ColorBooksPage();
            this.mColorTabControl.SuspendLayout();
            this.mColorWheelTabPage.SuspendLayout();
            this.mColorBooksTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // mAddToColorBookButton
            // 
            resources.ApplyResources(this.mAddToColorBookButton, "mAddToColorBookButton");
            this.mAddToColorBookButton.Name = "mAddToColorBookButton";
            this.mAddToColorBookButton.Click += new System.EventHandler(ClickedAddToColorBookButton);
            this.mAddToColorBookButton.Paint += new System.Windows.Forms.PaintEventHandler(DrawButtonImage);
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.Click += new EventHandler(OKButtonClick);
            // 
            // mCancel
            // 
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Click += new EventHandler(CancelButtonClick);
            // 
            // ColorTabControl
            // 
            this.mColorTabControl.Controls.Add(this.mColorWheelTabPage);
            this.mColorTabControl.Controls.Add(this.mColorBooksTabPage);
            resources.ApplyResources(this.mColorTabControl, "mColorTabControl");
            this.mColorTabControl.Name = "mColorTabControl";
            this.mColorTabControl.SelectedIndex = 0;
            // 
            // ColorWheelTabPage
            // 
            this.mColorWheelTabPage.BackColor = System.Drawing.Color.White;
            this.mColorWheelTabPage.Controls.Add(this.mColorWheelPage);
            resources.ApplyResources(this.mColorWheelTabPage, "mColorWheelTabPage");
            this.mColorWheelTabPage.Name = "mColorWheelTabPage";
            // 
            // ColorWheelPage
            // 
            resources.ApplyResources(this.mColorWheelPage, "mColorWheelPage");
            this.mColorWheelPage.Name = "mColorWheelPage";
            // 
            // ColorBooksTabPage
            // 
            this.mColorBooksTabPage.BackColor = System.Drawing.Color.White;
            this.mColorBooksTabPage.Controls.Add(this.mColorBooksPage);
            resources.ApplyResources(this.mColorBooksTabPage, "mColorBooksTabPage");
            this.mColorBooksTabPage.Name = "mColorBooksTabPage";
            // 
            // ColorBooksPage
            // 
            resources.ApplyResources(this.mColorBooksPage, "mColorBooksPage");
            this.mColorBooksPage.Name = "mColorBooksPage";
            // 
            // ColorForm
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mAddToColorBookButton);
            this.Controls.Add(this.mColorTabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColorForm";
            this.mColorTabControl.ResumeLayout(false);
            this.mColorWheelTabPage.ResumeLayout(false);
            this.mColorBooksTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}

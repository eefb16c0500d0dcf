using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.ContentManagement;
using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;


namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// A user control inherited from UserControl. This control is used to the QuickTour tutorial purpose 
    /// and contains a WebBrowser control inside.
    /// </summary>
    public class V12QuickTourPanel : UserControl, IAutoLayoutControl
    {
        #region Members
        /// <summary>
        /// Subclassed only so key messages can be intercepted before the browser handles them.
        /// </summary>
        private class WebBrowserControl : WebBrowser
        {
            private const int WM_KEYDOWN = 0x0100;

            /// <summary>
            /// Handles the user pressing F1 key. If F1 is pressed, LANDEFEN's Help window should show, instead of Internet Explorer's help window.
            /// </summary>
            /// <param name="msg">The message pressed in the message loop.</param>
            /// <returns>True or false depending on whether a key was pressed inside the window.</returns>
            public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
            {
                //check for the message for F1
                if (msg.Msg == WM_KEYDOWN && (int)msg.WParam == (int)Keys.F1)
                {
                    // Shows the application's help; returning false still lets the browser process
                    // the key afterwards.
                    Core.ActionManager["Action.Help.Help"].Invoke(null);
                }
                return false;
            }
        }

        #region Constant

        /// <summary>
        /// The margins around the browser panel; the constructor uses them to place and size the
        /// panel inside the control.
        /// </summary>
        private const int kTopSpace = 12;
        private const int kBottomSpace = 11;
        private const int kLeftSpace = 38;
        private const int kRightSpace = 38;
        private const int kRoundCorner = 10;

        private static readonly Color kTopColor = Color.FromArgb(213, 217, 223);
        private static readonly Color kTopMiddleColor = Color.FromArgb(193, 198, 207);
        private static readonly Color kBottomMiddleColor = Color.FromArgb(180, 187, 197);

        private static readonly Color kBottomColor = Color.FromArgb(235, 235, 235);

        private static readonly Color kBorderColor = Color.FromArgb(184, 192, 200);

        /// <summary>
        /// Every tour command is a link whose last URL segment contains "EVENT"; the more specific
        /// names are tested in order, so a name that contains another one must be checked first.
        /// </summary>
        private const string mkEvent = "EVENT";
        private const string mkSampleEvent = "EVENT_SAMPLE";
        private const string mkStepEvent = "EVENT_STEP";
        private const string mkCloseEvent = "EVENT_CLOSE";
        private const string mkStepNextEvent = "EVENT_NEXT_STEP";
        private const string mkOpenOwnFileEvent = "EVENT_OPEN_OWN_FILE";
        private const string mkVisitQuickStartGuideEvent = "EVENT_VISIT_QUICK_START_GUIDE";
        private const string mkTryAnotherSampleEvent = "EVENT_TRY_ANOTHER_SAMPLE";

        #endregion

        //used to layout the bar
        private AutoLayoutControl mAutoLayoutControl;
        private System.Drawing.Pen mBorderPen;
        private int mSampleIndex = 0;
        private int mStepIndex = 0;
        private int mPreSampleIndex = 0;
        private int mPreStepIndex = 0;
        private TourControlUtility mXmlUtility;
        private WebBrowserControl mWebBrowserControl;
        private Panel mWebBrowserPanel;
        private string mCurUrl = string.Empty;
        private string mCurDoc = string.Empty;
        private string mCurDirectory = AppDomain.CurrentDomain.BaseDirectory;
        private bool mInitialized = false;
        private bool mSampleFileOpened = false;

        /// <summary>
        /// Set when the browser fails to construct; it is checked when the panel is first shown,
        /// not here, so the constructor still finishes.
        /// </summary>
        private bool mIEError = false;
        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the QuickTourPanel class.
        /// </summary>
        public V12QuickTourPanel()
        {
            // A COMException here means the embedded browser could not be created; the error is
            // recorded and reported later instead of failing construction.
            try
            {
                InitializeComponent();
            }
            catch (COMException)
            {
                mIEError = true;
                if (mWebBrowserPanel == null)
                    mWebBrowserPanel = new Panel();
            }
            InitializeBrush();

            //we use double buffering to reduce flicker
            this.SetStyle(ControlStyles.UserPaint |
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);

            //layout the control
            mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, true);

            mWebBrowserPanel.Location = new Point(kLeftSpace, kTopSpace);
            // Overrides the designer's placement, e.g. at 683x314 the panel becomes 607x291 at
            // (38, 12).
            mWebBrowserPanel.Size = new Size(this.Width - kLeftSpace - kRightSpace, this.Height - kTopSpace - kBottomSpace);

            mXmlUtility = new TourControlUtility();

            // reset the tutorial when the user opens a file other than a sample.
            Core.UIContextManager.UIContextChangedEvent +=
                new UIContextChangedHandler(this.UIContextManager_UIContextChangedEvent);

            // Leaves every index at zero, which IsReset treats as a tour that has not started yet.
            SetupTutorial();
        }
        #endregion

        #region public methods

        public void SetupTutorial()
        {
            mStepIndex = 0;
            mSampleIndex = 0;
            mPreStepIndex = 0;
            mPreSampleIndex = 0;
            mCurUrl = string.Empty;
            mCurDoc = string.Empty;
            mInitialized = true;
        }

        public void SetDefaultPalettesState(bool show)
        {
            // The action takes a "close" argument, so the value passed is the inverse of show.
            Core.ActionManager["Action.Palettes.CloseAllPalettes"].Invoke(null, !show);
        }

        #endregion

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mWebBrowserControl = new WebBrowserControl();
            this.mWebBrowserPanel = new System.Windows.Forms.Panel();
            this.mWebBrowserPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mWebBrowserControl
            // 
            this.mWebBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mWebBrowserControl.IsWebBrowserContextMenuEnabled = false;
            this.mWebBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.mWebBrowserControl.MinimumSize = new System.Drawing.Size(20, 20);
            this.mWebBrowserControl.Name = "mWebBrowserControl";
            this.mWebBrowserControl.ScriptErrorsSuppressed = true;
            this.mWebBrowserControl.ScrollBarsEnabled = false;
            this.mWebBrowserControl.Size = new System.Drawing.Size(611, 271);
            this.mWebBrowserControl.TabIndex = 0;
            this.mWebBrowserControl.WebBrowserShortcutsEnabled = true;
            this.mWebBrowserControl.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.WebBrowserNavigating);
            // 
            // mWebBrowserPanel
            // 
            this.mWebBrowserPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.mWebBrowserPanel.Controls.Add(this.mWebBrowserControl);
            this.mWebBrowserPanel.Location = new System.Drawing.Point(38, 32);
            this.mWebBrowserPanel.Name = "mWebBrowserPanel";
            this.mWebBrowserPanel.Size = new System.Drawing.Size(611, 271);
            this.mWebBrowserPanel.TabIndex = 1;
            this.mWebBrowserPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.WebBrowserOnPaint);
            // 
            // TourControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mWebBrowserPanel);
            this.Name = "TourControl";
            this.Size = new System.Drawing.Size(683, 314);
            this.SizeChanged += new System.EventHandler(this.TourPanelSizeChanged);
            this.mWebBrowserPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Initializes the brush.
        /// </summary>
        private void InitializeBrush()
        {
            mBorderPen = new Pen(kBorderColor);
        }

        #region Event Handling
        private void UIContextManager_UIContextChangedEvent(object source, UIContextChangedEventArgs args)
        {
            UIContextChangedReason reason = args.Reason;

            // Only file opens matter; any other context change leaves the tour where it is.
            if (reason != UIContextChangedReason.FileOpened)
            {
                return;
            }

            // detect if a file is opened.
            if (Core.ActiveUIContext.Document != null)
            {
                // A file the tour itself opened sets mSampleFileOpened; any other file resets the
                // tour. The flag is cleared after one open either way.
                if (!mSampleFileOpened)
                {
                    SetupTutorial();
                }
                mSampleFileOpened = false;
            }
        }
        #endregion

        #region Html Events

        /// <summary>
        /// Parses the navigation event. Have to manually parse the event to enable our hacking.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowserNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            //get the event name from the url
            string curUrl = e.Url.ToString();
            // Only the text after the last slash is inspected; a URL with no slash past its first
            // character is left for the browser to handle.
            int index = curUrl.LastIndexOf("/");
            if (index < 1)
                return;

            index = index + 1;
            curUrl = curUrl.Substring(index);

            if (curUrl.Contains(mkEvent))
            {
                // Cancelling stops the browser from navigating to the fake command URL.
                e.Cancel = true;

                //parse the event name manually
                if (curUrl.Contains(mkStepEvent))
                {
                    // Jump to a step of a tutorial.
                    int length = curUrl.Length;
                    int stepStart = curUrl.IndexOf(mkStepEvent) + mkStepEvent.Length;
                    // The digits after "EVENT_STEP" are the step number, e.g. ".../EVENT_STEP3"
                    // gives 3; anything that is not a number ends handling.
                    string stepIndex = curUrl.Substring(stepStart, length - stepStart);

                    int newIndex;
                    bool isStep = int.TryParse(stepIndex, out newIndex);
                    if (!isStep)
                    {
                        return;
                    }
                    // If no sample has been opened yet, the sample document must be loaded along
                    // with the step page.
                    if (IsReset)
                    {
                        if (!JumpToSampleStep(mSampleIndex, newIndex))
                            return;
                    }
                    else
                    {
                        if (!JumpToStep(mSampleIndex, newIndex))
                            return;
                    }
                }
                else if (curUrl.Contains(mkSampleEvent))
                {
                    // Load a file and start the tutorial.
                    int length = curUrl.Length;
                    int sampleStart = curUrl.IndexOf(mkSampleEvent) + mkSampleEvent.Length;
                    string sampIndex = curUrl.Substring(sampleStart, length - sampleStart);

                    int newIndex;
                    bool isSample = int.TryParse(sampIndex, out newIndex);
                    // A sample chosen from the page always starts at step 1.
                    int stepIndex = 1;

                    if (!isSample)
                    {
                        return;
                    }

                    if (!JumpToSampleStep(newIndex, stepIndex))
                        return;
                }
                else if (curUrl.Contains(mkStepNextEvent))
                {
                    //next step
                    int stepIndex = mStepIndex + 1;
                    if (IsReset)
                    {
                        if (!JumpToSampleStep(mSampleIndex, stepIndex))
                            return;
                    }
                    else
                    {
                        if (!JumpToStep(mSampleIndex, stepIndex))
                            return;
                    }
                }
                else if (curUrl.Contains(mkCloseEvent))
                {
                    //close the tour panel
                    ClosePanel();
                    // The warning appears after the panel is closed and before the default
                    // palettes are restored.
                    V12MessageBox.Show(StringTable.GetString("QSTourCloseWarningMessage"), null, MessageBoxButtons.OK);
                    SetDefaultPalettesState(true);
                    ((Control)App.ActiveViewport).Focus();

                    //reset
                    mSampleIndex = 0;
                    mStepIndex = 0;
                }
                else if (curUrl.Contains(mkOpenOwnFileEvent))
                {
                    // Gives the user a chance to save the current document before the open dialog
                    // appears.
                    FileIO.CheckForSave();

                    // make via file dialog.
                    using (FileDialog.OpenFileDialog dialog = new FileDialog.OpenFileDialog())
                    {
                        FileIO.InitializeLoadFilters(dialog);
                        if (((Form)dialog).ShowDialog() == DialogResult.OK)
                        {
                            V12MessageBox.Show(StringTable.GetString("QSTourCloseWarningMessage"), null, MessageBoxButtons.OK);
                            ClosePanel();
                            SetDefaultPalettesState(true);
                            FileIO.OpenFileInternal(dialog.FileName);
                        }
                    }
                }
                else if (curUrl.Contains(mkVisitQuickStartGuideEvent))
                {
                    Core.ActionManager["Action.Help.QuickStartGuide"].Invoke(null);
                }
                else if (curUrl.Contains(mkTryAnotherSampleEvent))
                {
                    int step = 0;
                    // Step 0 of the current sample shows that sample's start page without
                    // reloading any document.
                    JumpToStep(mSampleIndex, step);
                }
            }
        }
        #endregion

        private bool IsReset
        {
            // True only before the first jump, or after SetupTutorial, which sets all four indices
            // to zero.
            get { return mStepIndex == 0 && mSampleIndex == 0 && mPreStepIndex == 0 && mPreSampleIndex == 0; }
        }

        private bool JumpToSample(int sampleIndex, int stepIndex)
        {
            // The previous index is kept so a failed load or a cancelled save prompt can restore
            // it.
            mPreSampleIndex = mSampleIndex;
            mSampleIndex = sampleIndex;

            string doc = null;
            bool error = false;
            try
            {
                doc = mXmlUtility.GetDoc(sampleIndex, stepIndex);
            }
            catch (Exception)
            {
                error = true;
            }

            // A missing document counts as an error only when a real step is requested; step 0 has
            // no document.
            if (error || (string.IsNullOrEmpty(doc) && stepIndex != 0))
            {
                mSampleIndex = mPreSampleIndex;
                V12MessageBox.Show(StringTable.GetString("SampleFileMissedMessage"), 
                    StringTable.GetString("SampleFileMissedMessageTitle"), MessageBoxButtons.OK);
                // After a failure the browser returns to the sample's start page.
                Url = mXmlUtility.GetURL(sampleIndex, 0);
                return false;
            }
            // If the user cancels the save prompt, the sample change is undone and nothing is
            // opened.
            if (!FileIO.CheckForSave())
            {
                mSampleIndex = mPreSampleIndex;
                return false;
            }
            // Palettes are set from mSampleIndex, which must already hold the new sample at this
            // point.
            ShowPallettes();
            Doc = doc;

            return true;
        }

        private bool JumpToStep(int sampleIndex, int stepIndex)
        {
            mPreStepIndex = mStepIndex;
            mStepIndex = stepIndex;

            string url = null;
            bool error = false;
            try
            {
                url = mXmlUtility.GetURL(sampleIndex, stepIndex);
            }
            catch (Exception)
            {
                error = true;
            }
            // On failure the step index is rolled back, but the sample index is left as it is.
            if (error || string.IsNullOrEmpty(url))
            {
                mStepIndex = mPreStepIndex;
                V12MessageBox.Show(StringTable.GetString("SampleFileMissedMessage"), 
                    StringTable.GetString("SampleFileMissedMessageTitle"), MessageBoxButtons.OK);
                Url = mXmlUtility.GetURL(sampleIndex, 0);
                return false;
            }
            Url = url;

            return true;
        }

        private bool JumpToSampleStep(int sampleIndex, int stepIndex)
        {
            //navigate the sample first
            if (!JumpToSample(sampleIndex, stepIndex))
                return false;

            //navigate the tutorial
            if (!JumpToStep(sampleIndex, stepIndex))
                return false;

            return true;
        }

        /// <summary>
        /// Show pallettes when entering certain samples.
        /// </summary>
        private void ShowPallettes()
        {
            // Show Paramter Blocks palette if enter this sample.
            if (mSampleIndex == 2)
            {
                Control control = App.GetPalette("Action.Palettes.BlocksPalette");
                if (control == null)
                {
                    // Queued to run after the navigation event handler returns, not inside it.
                    mWebBrowserControl.BeginInvoke(
                    new MethodInvoker(
                        delegate()
                        {
                            Core.ActionManager["Action.Palettes.BlocksPalette"].Invoke(null);

                            Core.ActionManager["Action.Programming.ToggleBlockNavigationList"].Invoke(null, false);

                        }));
                }
            }
            // Hide it for all others.
            else
            {
                Control control = App.GetPalette("Action.Palettes.BlocksPalette");
                if (control != null)
                {
                    mWebBrowserControl.BeginInvoke(
                        new MethodInvoker(
                            delegate()
                            {
                                Core.ActionManager["Action.Palettes.BlocksPalette"].Invoke(null);
                            }));
                }
            }
        }

        /// <summary>
        /// Closes the panel.
        /// </summary>
        private void ClosePanel()
        {
            // Stores that the panel should not be shown by default next time.
            Core.DefaultsManager.SetDefault("Application", this.GetType(), false);

            Core.ActionManager["Action.Help.QuickTourPanel"].Checked = false;
            ShowControl = false;
            // Picks the control at a fixed point of the main form to find the view frame and
            // resize it into the freed space.
            Control childControl = App.TopLevelForm.GetChildAtPoint(new Point(100, 100));
            if (childControl != null)
            {
                ViewFrame viewFrame = childControl.GetChildAtPoint(new Point(100, 100)) as ViewFrame;
                if (viewFrame != null)
                {
                    // let the viewport recalculate the layout
                    viewFrame.SizeHintHeight = App.TopLevelForm.ClientSize.Height - 27;
                    viewFrame.SetFlag(AutoLayoutControlFlags.NeedsLayout);
                }
            }

            if (App.ActiveViewport != null)
            {
                App.ActiveViewport.ZoomPageSize();
            }
        }

        /// <summary>
        /// The event handler when the size of the panel changed..
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event argument.</param>
        private void TourPanelSizeChanged(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// The event handler when the web control being painted.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event argument.</param>
        private void WebBrowserOnPaint(object sender, PaintEventArgs e)
        {
            Rectangle rect = mWebBrowserPanel.ClientRectangle;
            GraphicsPath border = GraphicsHelper.CreateRoundRectangle(rect, kRoundCorner);
            // Clips the browser panel to a rounded rectangle, rebuilt on each paint so it follows
            // the panel's size.
            mWebBrowserPanel.Region = new Region(border);
            border.Dispose();
        }

        /// <summary>
        /// Initializes the panel.
        /// </summary>
        /// <returns>True or false indicates the success or failure.</returns>
        private bool Initialize()
        {
            //initialize the welcoming page
            string url = null;
            try
            {
                url = mXmlUtility.GetURL(mSampleIndex, mStepIndex);
            }
            catch (Exception)
            {
                V12MessageBox.Show(StringTable.GetString("SampleFileMissedMessage"), 
                    StringTable.GetString("SampleFileMissedMessageTitle"), MessageBoxButtons.OK);
                ClosePanel();
                return false;
            }
            // A null URL leaves the browser on its current page but still counts as success.
            if (url != null)
            {
                Url = url;
            }

            return true;
        }

        /// <summary>
        /// Checks for IE related errors thrown in the beginning. If IEError is caught, tutorial window will automatically close.
        /// </summary>
        /// <returns>Whether or not tutorial window closed.</returns>
        private bool IEErrorCheck()
        {
            if (mIEError)
            {
                V12MessageBox.Show(StringTable.GetString("IEErrorString"), null, MessageBoxButtons.OK);
                ClosePanel();
                return false;
            }
            return true;
        }

        private bool OnVisibleChanging(bool visible)
        {
            if (visible)
            {
                if (!IEErrorCheck())
                {
                    return false;
                }
                if (!Initialize())
                {
                    return false;
                }
            }

            return true;
        }
        #region Override
        /// <summary>
        /// Paints the control background.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            //draw the white background with gradient color
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.HighQuality;
            {
                Rectangle rect = this.ClientRectangle;
                LinearGradientBrush brush = new LinearGradientBrush(
                    rect.Location, new Point(rect.Left, rect.Bottom), Color.White, Color.Black);

                Color[] colors = new Color[] { kTopColor, kTopMiddleColor, kBottomMiddleColor, kBottomColor };
                // Positions 0.25 and 0.251 almost meet, so the gradient has a hard band a quarter
                // of the way down.
                float[] positions = new float[] { 0.0f, 0.25f, 0.251f, 1.0f };
                ColorBlend blend = new ColorBlend();
                blend.Colors = colors;
                blend.Positions = positions;
                brush.InterpolationColors = blend;

                g.FillRectangle(brush, this.ClientRectangle);
                brush.Dispose();
            }

            Rectangle borderRect = this.ClientRectangle;
            g.DrawRectangle(mBorderPen, this.ClientRectangle);

            // draw rectangle around the web control.
            borderRect = new Rectangle(mWebBrowserPanel.Location, mWebBrowserPanel.Size);
            // The outline sits one pixel outside the browser panel so the panel's clip region does
            // not cover it.
            borderRect.Inflate(1, 1);

            GraphicsPath border = GraphicsHelper.CreateRoundRectangle(borderRect, kRoundCorner);

            g.DrawPath(mBorderPen, border);
            border.Dispose();

        }

        /// <summary>
        /// Disposes the related resources.
        /// </summary>
        /// <param name="disposing">True or false indicates the dispose type.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mBorderPen != null)
                {
                    mBorderPen.Dispose(); mBorderPen = null;
                }
                // Unsubscribing is required; the core manager would otherwise keep this panel
                // alive and keep calling it after disposal.
                Core.UIContextManager.UIContextChangedEvent -=
                    new UIContextChangedHandler(this.UIContextManager_UIContextChangedEvent);
            }
            base.Dispose(disposing);
        }

        #endregion

        #region IAutoLayoutControl
        /// <summary>
        /// Sets a flag of the AutoLayoutControlFlags.
        /// </summary>
        /// <param name="flag">The flag to be set.</param>
        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }

        /// <summary>
        /// Clears a flag of the AutoLayoutControlFlags.
        /// </summary>
        /// <param name="flag">The flag to be cleared.</param>
        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        /// <summary>
        /// Tests a flag of the AutoLayoutControlFlags.
        /// </summary>
        /// <param name="flag">The flag to be tested.</param>
        /// <returns>True or false indicates whether the flag is set or not..</returns>
        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        /// <summary>
        /// Gets or sets whether to show the AutoLayoutControl.
        /// </summary>
        public bool ShowControl
        {
            get
            {
                return mAutoLayoutControl.ShowControl;
            }
            set
            {
                // Showing first runs the browser-error check and loads the first page; if either
                // fails the panel stays hidden.
                if (OnVisibleChanging(value))
                {
                    mAutoLayoutControl.ShowControl = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the layout location of the AutoLayoutControl.
        /// </summary>
        public Point LocationHint
        {
            get
            {
                return mAutoLayoutControl.LocationHint;
            }
            set
            {
                mAutoLayoutControl.LocationHint = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout horizontal location of the AutoLayoutControl.
        /// </summary>
        public int LocationHintX
        {
            get
            {
                return mAutoLayoutControl.LocationHintX;
            }
            set
            {
                mAutoLayoutControl.LocationHintX = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout vertical location of the AutoLayoutControl.
        /// </summary>
        public int LocationHintY
        {
            get
            {
                return mAutoLayoutControl.LocationHintY;
            }
            set
            {
                mAutoLayoutControl.LocationHintY = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout size of the AutoLayoutControl.
        /// </summary>
        public Size SizeHint
        {
            get
            {
                return mAutoLayoutControl.SizeHint;
            }
            set
            {
                mAutoLayoutControl.SizeHint = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout horizontal size of the AutoLayoutControl.
        /// </summary>
        public int SizeHintWidth
        {
            get
            {
                return mAutoLayoutControl.SizeHintWidth;
            }
            set
            {
                mAutoLayoutControl.SizeHintWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout vertical size of the AutoLayoutControl.
        /// </summary>
        public int SizeHintHeight
        {
            get
            {
                return mAutoLayoutControl.SizeHintHeight;
            }
            set
            {
                mAutoLayoutControl.SizeHintHeight = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout left margin of the AutoLayoutControl.
        /// </summary>
        public int MarginLeft
        {
            get
            {
                return mAutoLayoutControl.MarginLeft;
            }
            set
            {
                mAutoLayoutControl.MarginLeft = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout right margin of the AutoLayoutControl.
        /// </summary>
        public int MarginRight
        {
            get
            {
                return mAutoLayoutControl.MarginRight;
            }
            set
            {
                mAutoLayoutControl.MarginRight = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout top margin of the AutoLayoutControl.
        /// </summary>
        public int MarginTop
        {
            get
            {
                return mAutoLayoutControl.MarginTop;
            }
            set
            {
                mAutoLayoutControl.MarginTop = value;
            }
        }

        /// <summary>
        /// Gets or sets the layout bottom margin of the AutoLayoutControl.
        /// </summary>
        public int MarginBottom
        {
            get
            {
                return mAutoLayoutControl.MarginBottom;
            }
            set
            {
                mAutoLayoutControl.MarginBottom = value;
            }
        }
        #endregion

        #region Other Public Property
        /// <summary>
        /// Gets or displays the current URL being shown.
        /// </summary>
        public string Url
        {
            get
            {
                return mCurUrl;
            }
            set
            {
                if (value != null && value != string.Empty)
                {
                    //save the url
                    mCurUrl = value;
                    {
                        try
                        {
                            // A URL that cannot be parsed or navigated closes the panel after
                            // showing the browser error.
                            mWebBrowserControl.Url = new System.Uri(value);
                        }
                        catch
                        {
                            V12MessageBox.Show(StringTable.GetString("IEErrorString"), null, MessageBoxButtons.OK);
                            ClosePanel();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or displays the current doc being opened.
        /// </summary>
        public string Doc
        {
            get
            {
                return mCurDoc;
            }
            set
            {
                if (value != null && value != string.Empty)
                {
                    //save the doc
                    mCurDoc = value;

                    // Set before the open so the resulting FileOpened event does not reset the
                    // tour.
                    mSampleFileOpened = true;
                    try
                    {
                        // The open runs later on the UI thread; only a failure to queue it is
                        // caught here, not a failure of the open itself.
                        mWebBrowserControl.BeginInvoke(
                        new MethodInvoker(
                            delegate()
                            {
                                Core.ActionManager["Action.Scene.Open"].Invoke(null, value);

                                // Zoom in the view.
                                if (App.ActiveViewport != null)
                                {
                                    App.ActiveViewport.ZoomPageSize();
                                } 
                                
                                ContentPaletteUIEvent.TriggerSetActivePage("LANDEFEN.StylesPalette.SavedStylesPage");
                            }));

                    }
                    catch
                    {
                        mSampleFileOpened = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets to indicate whether the panel is initialized or not.
        /// </summary>
        public bool Initialized
        {
            get { return mInitialized; }
        }
        #endregion
    }
}

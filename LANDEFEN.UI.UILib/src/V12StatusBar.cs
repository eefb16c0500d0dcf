/*
 * Builds the application's bottom status strip and keeps its items in step with preferences and
 * the active view. It holds a zoom drop-down, cursor coordinates, a springing status message,
 * hidden progress items, and toggle buttons for auto layer, scale styles, object snap and, under a
 * debug flag, fast display and performance tuning. Clicks write a preference or invoke a named
 * action, and the preference's change event then sets Checked and the tooltip. The constructor
 * adds items left to right, then calls Setup at once or at core startup. Dispose detaches the
 * preference, context and document handlers.
 */
#region Imported Namespaces

using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Microsoft.Win32;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.AppApi;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.UI.UILib.PerformanceTunning;
using ViewPanelAPI = LANDEFEN.Components.Viewport.ViewPanelAPI;

#endregion Imported Namespaces

namespace LANDEFEN.UI.UILib
{
    public class V12StatusBar : StatusStrip, IStatusStrip, IAutoLayoutControl, IViewChangeNotification
    {
        private delegate void LayerChangedMethod();

        /// <summary>
        /// Shared back color for the strip and for every spacer and label added in the constructor,
        /// so those items paint flush with the strip instead of using their own default.
        /// </summary>
        private static readonly Color msBackgroundColor = Color.FromArgb(240, 240, 242);

        #region Private Constants

        /// <summary>
        /// Width in pixels of the fixed-width spacer labels between the toggle buttons; each spacer
        /// sets AutoSize false so this value holds.
        /// </summary>
        private const int kSpaceWidth = 4;

        /// <summary>
        /// Fixed pixel width of each text toggle button (fast display, auto layer, scale styles,
        /// snap). They set AutoSize false, so longer localized text is clipped rather than widening
        /// the button.
        /// </summary>
        private const int kButtonWidth = 98;

        #endregion Private Constants

        #region Private Fields

        /// <summary>
        /// Backs every IAutoLayoutControl member at the end of the class; each of those properties
        /// and flag methods forwards to it.
        /// </summary>
        private AutoLayoutControl mAutoLayoutControl;

        private ToolStripProgressBar mProgressBar;

        private ToolStripStatusLabel mStatusLabel;

        private V12ToolStripButton mSnapButton;

        private V12ToolStripButton mScaleStylesButton;

        private V12ToolStripButton mAutoLayerButton;

        /// <summary>
        /// Created in the same debug-flag branch as mPerformanceTuningButton, so it is non-null
        /// exactly when that button is; the context-change handler relies on this by null-checking
        /// only the tuning button.
        /// </summary>
        private V12ToolStripButton mFastDisplayButton;

        /// <summary>
        /// Exists only when the PerformanceTuning debug flag is on and stays null otherwise; each
        /// use outside the constructor checks for null.
        /// </summary>
        private V12ToolStripButton mPerformanceTuningButton;

        /// <summary>
        /// Shows the cursor position in document units. It is hidden in the Full editor type, and
        /// UpdateMouseCoordinates returns early while it is hidden.
        /// </summary>
        private ToolStripStatusLabel mMouseCoordLabel;

        /// <summary>
        /// Zoom selector. Its text is the zoom as a whole percent, and each menu item's Tag holds
        /// the float factor applied on click.
        /// </summary>
        private ToolStripDropDownButton mViewScale;

        /// <summary>
        /// Plain Label hosted through a ToolStripControlHost. It is visible only when the
        /// environment variable checked in the constructor is defined, and it is written through
        /// DebugStatus.
        /// </summary>
        private Label mDebugLabel;

        /// <summary>
        /// Document whose CanvasLengthConverterChanged event this strip is subscribed to. It is
        /// kept so the same document can be unsubscribed on a document change or in Dispose, and it
        /// is null when no document is active.
        /// </summary>
        private LANDEFEN.CoreApi.SceneGraph.Document mCacheDocument;

        private ToolStripStatusLabel mProgressLabel;

        /// <summary>
        /// Preference object whose ScaleStyle drives mScaleStylesButton. It is assigned in the
        /// constructor through InitializeScaleStylesButton and detached in Dispose.
        /// </summary>
        private AppearanceStylePreferences mAppearanceStylePreferences;

        /// <summary>
        /// Auto layer settings fetched in the constructor. Its PropertyValueChanged event re-syncs
        /// mAutoLayerButton, and construction throws if it is missing.
        /// </summary>
        private Properties mAutoLayerProps;

        /// <summary>
        /// Assigned only by InitializeFastDisplayButton, so it stays null when the performance
        /// tuning buttons were not created.
        /// </summary>
        private PerformancePreferences mPerformancePreference;

        /// <summary>
        /// Viewport zoom captured when the editor type becomes Full. In Full, shown percentages are
        /// relative to it and drop-down factors multiply it. Example: captured 2.0 with the
        /// viewport at 3.0 shows 150%. It stays 0 until the first switch to Full.
        /// </summary>
        private float mOriginalZoomFactor;

        /// <summary>
        /// Icon caches shared by all instances through the static properties below; each icon is
        /// built on first read and reused afterward.
        /// </summary>
        private static V12Icon msMaximumFastPerformanceStateIcon;

        private static V12Icon msFastPerformanceStateIcon;

        private static V12Icon msSlowPerformanceStateIcon;

        /// <summary>
        /// Thirteen bitmaps loaded in the constructor from Progress0.png through Progress12.png;
        /// index 0 is the starting image of mProgressLabel.
        /// </summary>
        private System.Drawing.Bitmap[] mProgressIcons = new System.Drawing.Bitmap[13];

        #endregion Private Fields

        #region Private Properties

        private static V12Icon MaximumFastPerformanceStateIcon
        {
            get
            {
                // The first read, from any status bar instance, creates the 16x16 icon from the
                // named image; later reads return that same object. The two properties below
                // follow the same pattern.
                if (msMaximumFastPerformanceStateIcon == null)
                {
                    msMaximumFastPerformanceStateIcon = new V12Icon(
                        "IMP_performanceTuningAndCommunication_maximized_16x16.png", 0, 16, 16);
                }
                return msMaximumFastPerformanceStateIcon;
            }
        }

        private static V12Icon FastPerformanceStateIcon
        {
            get
            {
                if (msFastPerformanceStateIcon == null)
                {
                    msFastPerformanceStateIcon = new V12Icon(
                        "IMP_performanceTuningAndCommunication_neutral_16x16.png", 0, 16, 16);
                }
                return msFastPerformanceStateIcon;
            }
        }

        private static V12Icon SlowPerformanceStateIcon
        {
            get
            {
                if (msSlowPerformanceStateIcon == null)
                {
                    msSlowPerformanceStateIcon = new V12Icon(
                        "IMP_performanceTuningAndCommunication_needsTuning_16x16.png", 0, 16, 16);
                }
                return msSlowPerformanceStateIcon;
            }
        }

        #endregion Private Properties

        #region Private Classes

        /// <summary>
        /// Class that implements IRestoreObject for storing
        /// and restoring all the undoable data for zoom of 
        /// Viewport
        /// </summary>
        private class ZoomRestoreObject : RestoreObject
        {
            /// <summary>
            /// Zoom to apply on the next Restore. Each Restore swaps it with the viewport's current
            /// zoom, so the object alternates between the before and after values.
            /// </summary>
            private float mZoomFactor;

            public ZoomRestoreObject(float zoom)
            {
                mZoomFactor = zoom;
            }

            /// <summary>
            /// The swap makes Restore its own inverse. Example: stored 1.0 with the viewport at
            /// 2.0: Restore sets 1.0 and stores 2.0, then Redo sets 2.0 and stores 1.0 again. With
            /// no active viewport nothing changes, including the stored value.
            /// </summary>
            public override void Restore()
            {
                if (LANDEFEN.AppApi.App.ActiveViewport != null)
                {
                    float oldScale = LANDEFEN.AppApi.App.ActiveViewport.ZoomFactor;
                    LANDEFEN.AppApi.App.ActiveViewport.ZoomFactor = mZoomFactor;
                    mZoomFactor = oldScale;
                }
            }

            /// <summary>
            /// Redo is the same swap; it relies on the preceding Restore having exchanged the
            /// stored value.
            /// </summary>
            public override void Redo()
            {
                Restore();
            }
        } // ZoomRestoreObject

        #region V12StatusBarRender

        /// <summary>
        /// Renderer installed by the constructor. It draws a gray top border line, flat-gradient or
        /// selection-gradient button backgrounds depending on Checked, and single-line ellipsis
        /// text for status labels whose Tag is set.
        /// </summary>
        class V12StatusBarRender : ToolStripRenderer
        {
            private System.Drawing.StringFormat mStringFormat;

            public V12StatusBarRender()
                : base()
            {
                // Shared format for OnRenderItemText: text that does not fit is cut with an
                // ellipsis and never wraps to a second line.
                mStringFormat = new System.Drawing.StringFormat();
                mStringFormat.Trimming = StringTrimming.EllipsisCharacter;
                mStringFormat.FormatFlags = StringFormatFlags.NoWrap;
            }

            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
            {
                base.OnRenderToolStripBorder(e);

                using (System.Drawing.Pen pen
                    = new System.Drawing.Pen(System.Drawing.Color.FromArgb(208, 208, 208)))
                {
                    // Draws one line along the top edge of the affected area, from its top-left to
                    // its top-right corner, over whatever the base border drew.
                    e.Graphics.DrawLine(pen, e.AffectedBounds.Location,
                        new System.Drawing.Point(e.AffectedBounds.Right, e.AffectedBounds.Top));
                }
            }

            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
            {
                base.OnRenderButtonBackground(e);

                ToolStripButton button = e.Item as ToolStripButton;

                if (button != null)
                {
                    // Item-relative rectangle one pixel narrower and three shorter than the
                    // button. DrawRectangle covers width+1 by height+1 pixels, so the border stays
                    // inside the button and a gap remains at the bottom. Example: a 98x22 button
                    // gives 0,0,97,19.
                    System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0,
                        0, e.Item.Bounds.Width - 1, e.Item.Bounds.Height - 3);

                    // Vertical gradient from the top to the bottom of bounds. The White and Black
                    // end colors are overridden once InterpolationColors is set below.
                    LinearGradientBrush backgroundColorBlend = new LinearGradientBrush(
                        bounds.Location, new System.Drawing.Point(bounds.Left, bounds.Bottom),
                        System.Drawing.Color.White, System.Drawing.Color.Black);

                    ColorBlend colorBlend = new ColorBlend();

                    if (!button.Checked)
                    {
                        colorBlend.Colors = new System.Drawing.Color[]
                        {
                            System.Drawing.Color.FromArgb(236, 236, 238),
                            System.Drawing.Color.FromArgb(245, 245, 247),
                            System.Drawing.Color.FromArgb(225, 225, 227),
                            System.Drawing.Color.FromArgb(242, 242, 244)
                        };

                        // Positions pair one-to-one with the four colors. The step from 0.40 to
                        // 0.42 gives an almost sharp change of shade just below mid-height, and
                        // the rest blends smoothly.
                        colorBlend.Positions = new float[]
                        {
                            0.00f, 0.40f, 0.42f, 1.00f
                        };

                        backgroundColorBlend.InterpolationColors = colorBlend;
                        e.Graphics.FillRectangle(backgroundColorBlend, bounds);

                        using (System.Drawing.Pen borderPen = new System.Drawing.Pen(
                            System.Drawing.Color.FromArgb(175, 176, 188)))
                        {
                            e.Graphics.DrawRectangle(borderPen, bounds);
                        }
                    }
                    else
                    {
                        // Checked buttons take their blend from the shared color manager entry, so
                        // their look follows that table rather than constants here.
                        colorBlend = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;

                        // Draw the gradient
                        backgroundColorBlend.InterpolationColors = colorBlend;
                        e.Graphics.FillRectangle(backgroundColorBlend, bounds);

                        // Draw the gray separating lines behind the checked button
                        using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(148, 148, 158), 2))
                        {
                            // With a 2-pixel pen these lines straddle the top and left edges,
                            // darkening both sides of the checked button.
                            e.Graphics.DrawLine(pen, bounds.Left, bounds.Top + 1, bounds.Right, bounds.Top + 1);
                            e.Graphics.DrawLine(pen, bounds.Left + 1, bounds.Top, bounds.Left + 1, bounds.Bottom);
                        }
                    }
                    backgroundColorBlend.Dispose();
                }// if (button != null)
            }

            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                ToolStripStatusLabel label = e.Item as ToolStripStatusLabel;
                // Only labels with a non-null Tag take the custom path. The constructor sets Tag
                // on mStatusLabel, so long status text is cut with an ellipsis at the label's
                // width; other items use the base renderer.
                if (label != null && label.Tag != null)
                {
                    System.Drawing.Rectangle modifyRect = e.TextRectangle;
                    // Keeps the text rectangle's origin but widens the layout box to the whole
                    // label size, so trimming happens at the label's edge rather than at the
                    // measured text extent.
                    System.Drawing.Rectangle labelBounds = new System.Drawing.Rectangle(modifyRect.X,
                        e.TextRectangle.Y, label.Width, label.Height);

                    e.Graphics.DrawString(e.Text, e.TextFont, Brushes.Black,
                        labelBounds, mStringFormat);
                }
                else
                {
                    base.OnRenderItemText(e);
                }
            }
        }

        #endregion V12StatusBarRender

        #region V12ToolStripButton

        /// <summary>
        /// Tool strip button with its own delayed tooltip. Entering starts a timer, the tick shows
        /// a ToolTip above the strip at the cursor's X, and leaving hides it.
        /// </summary>
        class V12ToolStripButton : ToolStripButton
        {
            private System.Windows.Forms.ToolTip mToolTip;

            private System.Windows.Forms.Timer mToolTipTimer;

            public V12ToolStripButton(string text) : base(text) { }

            private void ToolTipTimerTick(object sender, EventArgs e)
            {
                // The timer is stopped first, so the tip is shown once per hover rather than once
                // per interval.
                mToolTipTimer.Stop();

                // A desktop switched away keeps its status bar off any form; Mono's ToolTip.Show
                // cannot place a tip for a control without a top-level form.
                if (this.Parent == null || this.Parent.TopLevelControl == null)
                {
                    return;
                }

                if (mToolTip == null)
                {
                    // The tooltip is created on first need and reused afterward; Dispose releases
                    // it.
                    mToolTip = new System.Windows.Forms.ToolTip();
                    V12ToolTip.InitializeToolTipStyle(mToolTip);
                }

                System.Drawing.Point cursorLocation = this.Parent.PointToClient(System.Windows.Forms.Cursor.Position);
                // Placed at the cursor's X and 20 pixels above the parent's top edge, so it sits
                // above the status strip, and kept for 5000 milliseconds.
                mToolTip.Show(this.ToolTipText, this.Parent,
                    new System.Drawing.Point(cursorLocation.X, -20),
                    5000);
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                base.OnMouseEnter(e);

                StartToolTipTimer();
            }

            private void StartToolTipTimer()
            {
                if (mToolTipTimer == null)
                {
                    // The timer is created once; later Start calls reuse it with the same Tick
                    // handler, so the handler is attached only once.
                    mToolTipTimer = new System.Windows.Forms.Timer();
                    mToolTipTimer.Enabled = true;
                    mToolTipTimer.Interval = V12ToolTip.StandardDelay;
                    mToolTipTimer.Tick += ToolTipTimerTick;
                }
                // The tip appears after the timer's interval, V12ToolTip.StandardDelay, counted
                // from when the timer begins running.
                mToolTipTimer.Start();
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);

                HideToolTip();
            }

            protected override void OnClick(EventArgs e)
            {
                base.OnClick(e);

                // After a click the old tip is hidden and the delay restarts, so the tip reappears
                // with any ToolTipText that the click's handlers have just set.
                HideToolTip();
                StartToolTipTimer();
            }

            private void HideToolTip()
            {
                // Both checks allow this to run before the timer or the tooltip exists, for
                // example when the pointer leaves before the first tick.
                if (mToolTipTimer != null)
                {
                    mToolTipTimer.Stop();
                }

                if (mToolTip != null)
                {
                    mToolTip.Hide(this.Parent);
                }
            }

            protected override void Dispose(bool disposing)
            {
                // The ToolTip is disposed only on explicit disposal, not from a finalizer pass.
                if (disposing)
                {
                    if (mToolTip != null)
                    {
                        mToolTip.Dispose();
                    }
                }

                base.Dispose(disposing);
            }
        } // V12ToolStripButton

        #endregion V12ToolStripButton

        #region V12ToolStripDropDownButton

        /// <summary>
        /// Drop-down button that draws a gray rounded frame over the standard painting; the zoom
        /// selector uses it.
        /// </summary>
        class V12ToolStripDropDownButton : ToolStripDropDownButton
        {   
            private const int mkRadius = 4;
            private const int mkHeightMargin = 3;

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);

                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                // The frame is inset mkHeightMargin pixels at top and bottom, and one pixel at
                // right and bottom for the pen. Example: a 60x22 button gives a rectangle at (0,3)
                // sized 59x15.
                System.Drawing.Rectangle frame = new System.Drawing.Rectangle(0, mkHeightMargin, this.Width - 1, this.Height - mkHeightMargin * 2 - 1);
                GraphicsPath framePath = GraphicsHelper.CreateRoundRectangle(frame, mkRadius);
                e.Graphics.DrawPath(System.Drawing.SystemPens.GrayText, framePath);

                framePath.Dispose();
            }
        } // V12ToolStripDropDownButton

        #endregion V12ToolStripDropDownButton

        #endregion Private Classes

        #region Construction

        public V12StatusBar()
            : base()
        {
            // Set the background color
            this.BackColor = msBackgroundColor;

            // Set up renderer
            this.Renderer = new V12StatusBarRender();

            // Adjust the size of the form
            mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, true);

            // 
            // mSizingGrip
            //
            this.SizingGrip = false;

            this.Padding = new Padding(1, 0, 1, 0);

            //
            // Add mViewScale dropdown
            //
            ToolStripLabel space = new ToolStripLabel(" ");
            // Items are added in display order: spacer, zoom drop-down, coordinates, debug label,
            // springing status label, progress items, then the toggle buttons with spacers. Only
            // the progress bar is right-aligned.
            space.BackColor = this.BackColor;
            this.Items.Add(space);

            mViewScale = new V12ToolStripDropDownButton();

            // Each time the list opens it is pinned to the button's width (see
            // mViewScale_DropDownOpened).
            mViewScale.DropDownOpened += new EventHandler(mViewScale_DropDownOpened);
            mViewScale.DropDown = new ToolStripDropDown();
            mViewScale.DropDown.AutoSize = true;
            // 400%
            ToolStripMenuItem toolStripMenuItem = CreateMenuItem("400%");
            // Tag holds the zoom factor as a boxed float. viewScale_DropDownItemClicked unboxes it
            // with (float), so the literal must stay a float and not a double.
            toolStripMenuItem.Tag = 4.00f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);
            // 300%
            toolStripMenuItem = CreateMenuItem("300%");
            toolStripMenuItem.Tag = 3.00f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);
            // 200%
            toolStripMenuItem = CreateMenuItem("200%");
            toolStripMenuItem.Tag = 2.00f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);
            // 150%
            toolStripMenuItem = CreateMenuItem("150%");
            toolStripMenuItem.Tag = 1.50f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);
            // 100%
            toolStripMenuItem = CreateMenuItem("100%");
            toolStripMenuItem.Tag = 1.00f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);
            // 75%
            toolStripMenuItem = CreateMenuItem("75%");
            toolStripMenuItem.Tag = 0.75f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);
            // 50%
            toolStripMenuItem = CreateMenuItem("50%");
            toolStripMenuItem.Tag = 0.50f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);
            // 25%
            toolStripMenuItem = CreateMenuItem("25%");
            toolStripMenuItem.Tag = 0.25f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);
            // 10%
            toolStripMenuItem = CreateMenuItem("10%");
            toolStripMenuItem.Tag = 0.10f;
            mViewScale.DropDownItems.Add(toolStripMenuItem);

            // The same localized string becomes both the item's Name and its tooltip text.
            mViewScale.Name = mViewScale.ToolTipText = StringTable.GetString("ZoomScaleString");
            mViewScale.AutoToolTip = true;
            mViewScale.DropDown.ItemClicked += new ToolStripItemClickedEventHandler(viewScale_DropDownItemClicked);

            mViewScale.AutoSize = true;
            this.Items.Add(mViewScale);

            //
            // Mouse Coordinates
            //
            mMouseCoordLabel = new ToolStripStatusLabel("");
            mMouseCoordLabel.BackColor = this.BackColor;
            mMouseCoordLabel.AutoSize = true;
            // AddItem is a plain Items.Add, so the label lands right after the zoom drop-down.
            AddItem(mMouseCoordLabel);

            //
            // Debug status label
            //
            mDebugLabel = new Label();
            // Height is set four pixels below the strip's height at construction; AutoSize below
            // may resize the label to fit its text.
            mDebugLabel.Height = this.Height - 4;
            mDebugLabel.BackColor = this.BackColor;
            mDebugLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            mDebugLabel.AutoSize = true;

            // The label shows only when that environment variable is defined, whatever its value.
            mDebugLabel.Visible = Environment.GetEnvironmentVariable("CaltetroDebugMenu") != null;

            // Label is a Control, so it needs a host to sit among tool strip items; the margins
            // leave 8 pixels on each side.
            ToolStripControlHost host = new ToolStripControlHost(mDebugLabel);
            host.Margin = new Padding(8, 2, 8, 2);
            this.Items.Add(host);

            // Status message label
            mStatusLabel = new ToolStripStatusLabel("");


            mStatusLabel.MouseUp += new MouseEventHandler(mStatusLabel_MouseUp);
            mStatusLabel.BorderStyle = Border3DStyle.Flat;
            mStatusLabel.BackColor = this.BackColor;

            mStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.None;

            mStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            mStatusLabel.Width = 20;
            // Spring makes this label take all the width the other items leave. Width 20 is only
            // the starting size before the strip lays out.
            mStatusLabel.Spring = true;
            // Any non-null Tag opts the label into V12StatusBarRender's trimmed text drawing.
            mStatusLabel.Tag = true;
            this.Items.Add(mStatusLabel);

            // Progress bar
            mProgressBar = new ToolStripProgressBar();
            mProgressBar.Step = 1;
            mProgressBar.Style = ProgressBarStyle.Blocks;
            mProgressBar.Width = 128;
            mProgressBar.AutoSize = false;
            mProgressBar.Padding = new Padding(0, 3, 0, 3);
            // Right alignment puts the progress bar at the right end of the strip, whatever its
            // position in Items.
            mProgressBar.Alignment = ToolStripItemAlignment.Right;

            // The inner ProgressBar control is hidden, so the item keeps its slot but draws no
            // bar.
            mProgressBar.ProgressBar.Visible = false;
            this.Items.Add(mProgressBar);

            // Fills every slot of mProgressIcons, Progress0.png to Progress12.png, in index order.
            for (int i = 0; i < 13; i++)
            {
                mProgressIcons[i] = IconMan.GetBitmap("Progress" + i + ".png");
            }

            // Progress label
            mProgressLabel = new ToolStripStatusLabel(mProgressIcons[0]);
            mProgressLabel.BorderStyle = Border3DStyle.Flat;
            mProgressLabel.BackColor = this.BackColor;

            mProgressLabel.BorderSides = ToolStripStatusLabelBorderSides.None;
            mProgressLabel.DisplayStyle = ToolStripItemDisplayStyle.Image;
            mProgressLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            mProgressLabel.Width = 28;
            mProgressLabel.AutoSize = false;
            mProgressLabel.Visible = false;
            this.Items.Add(mProgressLabel);

            //
            // Add toolbar label (separator) 
            //
            space = new ToolStripLabel("   ");
            space.BackColor = this.BackColor;
            this.Items.Add(space);

            // Performance tuning controls;

            //
            // Fast display Button
            //
            bool showPerformanceTuningButtons = Core.CorePreferencesManager.
                DebugFlag["PerformanceTuning"];

            // Both performance controls and their spacers exist only when this debug flag is on.
            // Otherwise mPerformanceTuningButton, mFastDisplayButton and mPerformancePreference
            // stay null.
            if (showPerformanceTuningButtons)
            {
                mPerformanceTuningButton = new V12ToolStripButton(string.Empty);
                mPerformanceTuningButton.Width = 30;
                mPerformanceTuningButton.AutoSize = false;
                mPerformanceTuningButton.CheckOnClick = false;
                // Runs after the button is created and before it is added, because it assigns the
                // button's Image from the dialog's current value.
                UpdatePerformanceTuningButtonStates();

                // The dialog opens on MouseDown of any mouse button, not on Click.
                mPerformanceTuningButton.MouseDown += new MouseEventHandler(PerformanceTuningButtonMouseDownHandler);
                mPerformanceTuningButton.ToolTipText = StringTable.GetString("PerformanceTunerButtonTipString");
                this.Items.Add(mPerformanceTuningButton);

                // Keeps the icon in step with the dialog's value as it changes; Dispose removes
                // this handler.
                PerformanceTuningDialog.DialogInstance.DocumentPerformanceImprovementChanged +=
                    new EventHandler(PerformanceImprovementChangedHandler);

                space = new ToolStripLabel("   ");
                space.BackColor = this.BackColor;
                space.AutoSize = false;
                space.Width = kSpaceWidth;
                this.Items.Add(space);

                mFastDisplayButton = new V12ToolStripButton(StringTable.GetString("FastDisplayButtonText"));
                mFastDisplayButton.Width = kButtonWidth;
                mFastDisplayButton.AutoSize = false;
                // CheckOnClick is off so a click does not flip Checked by itself; Checked follows
                // only the performance preference through its change handler.
                mFastDisplayButton.CheckOnClick = false;
                // Must run before any mouse handler can fire, since it assigns
                // mPerformancePreference, which the handlers read.
                InitializeFastDisplayButton();

                mFastDisplayButton.MouseUp += new MouseEventHandler(FastDisplayButtonMouseUpHandler);
                mFastDisplayButton.MouseDown += new MouseEventHandler(StripButtonMouseDownHandler);
                this.Items.Add(mFastDisplayButton);

                space = new ToolStripLabel("   ");
                space.BackColor = this.BackColor;
                space.AutoSize = false;
                space.Width = kSpaceWidth;
                this.Items.Add(space);
            }

            //
            // Auto-level
            //
            mAutoLayerButton = new V12ToolStripButton(StringTable.GetString("AutoLayerString"));
            mAutoLayerButton.Width = kButtonWidth;
            mAutoLayerButton.AutoSize = false;
            // Unlike snap and fast display, CheckOnClick is on here, so a click flips Checked on
            // its own. AutoLayerButtonMouseUpHandler and the preference change handler then also
            // set Checked from stored state.
            mAutoLayerButton.CheckOnClick = true;
            mAutoLayerButton.Checked = ObjectCreationManager.AutoLayer;
            mAutoLayerButton.MouseUp += new MouseEventHandler(AutoLayerButtonMouseUpHandler);
            mAutoLayerButton.MouseDown += new MouseEventHandler(StripButtonMouseDownHandler);
            this.Items.Add(mAutoLayerButton);
            //
            // Handle AutoLayer preference change
            // 
            mAutoLayerProps = (Properties)Core.PreferencesManager["Preferences.AutoLayerSettings"];
            // A missing preference set aborts construction with AppReinstallException after the
            // earlier items have already been added.
            if (mAutoLayerProps == null)
            {
                throw new AppReinstallException("Preferences.AutoLayerSettings is missing, possiblly the ImpressionUI.dll is missing or fail to load.");
            }
            // Preference changes re-sync the button and touch the active layer; Dispose detaches
            // this handler.
            mAutoLayerProps.PropertyValueChanged +=
                new PropertyChangedEventHandler(mAutoLayerProps_PropertyValueChanged);
            
            // The tooltip reads ObjectCreationManager.AutoLayer, the same source as Checked above.
            SetAutoLayerButtonToolTip();

            space = new ToolStripLabel(" ");
            space.BackColor = this.BackColor;
            space.AutoSize = false;
            space.Width = kSpaceWidth;
            this.Items.Add(space);

            //
            // Scale Styles
            //
            mScaleStylesButton = new V12ToolStripButton(StringTable.GetString("ScaleStylesButtonName"));
            mScaleStylesButton.Width = kButtonWidth;
            mScaleStylesButton.AutoSize = false;
            // With AutoToolTip off, ToolTipText is not derived from the button text;
            // InitializeScaleStylesButton fills it from the preference state.
            mScaleStylesButton.AutoToolTip = false;
            mScaleStylesButton.Click += new EventHandler(ScaleStylesButton_Click);
            mScaleStylesButton.MouseDown += new MouseEventHandler(StripButtonMouseDownHandler);
            mScaleStylesButton.CheckOnClick = true;
            // Reads the preference to set Checked and the tooltip, and subscribes to its changes.
            // It runs before Add, so the first paint shows the stored state.
            InitializeScaleStylesButton();
            this.Items.Add(mScaleStylesButton);

            // Add a space
            space = new ToolStripLabel(" ");
            space.BackColor = this.BackColor;
            space.AutoSize = false;
            space.Width = kSpaceWidth;
            this.Items.Add(space);

            //
            // Object Snap
            //
            mSnapButton = new V12ToolStripButton(StringTable.GetString("OSnapString"));
            mSnapButton.Width = kButtonWidth;
            mSnapButton.AutoSize = false;
            // Snap state belongs to the snap action and preferences; Checked changes only in Setup
            // and in OSnapPropertyValueChanged.
            mSnapButton.CheckOnClick = false;
            mSnapButton.MouseUp += new MouseEventHandler(OSnapButtonMouseUpHandler);
            mSnapButton.MouseDown += new MouseEventHandler(StripButtonMouseDownHandler);
            // Runs while Checked is still at its default of false, so the On tooltip is chosen
            // here.
            SetOSnapButtonToolTip();
            this.Items.Add(mSnapButton);

            // Add a space
            space = new ToolStripLabel(" ");
            space.BackColor = this.BackColor;
            space.AutoSize = false;
            space.Width = kSpaceWidth;
            this.Items.Add(space);

            // If the core UI context is not ready yet, setup is deferred to the startup event.
            // Setup uses the buttons made above, so it comes last.
            if (Core.ActiveUIContext != null)
            {
                Setup();
            }
            else
            {
                Core.StartupEvent += new StartupEventHandler(Core_StartupEvent);
            }
        }

        #endregion Construction Code

        protected override void OnParentChanged(EventArgs e)
        {
            // This runs on every reparent, so moving the strip to another container resets the
            // font again.
            base.OnParentChanged(e);

            // Force the use of original font (ignoring DPI scaling)
            this.Font = LANDEFEN.AppApi.App.DefaultUIFont;
        }

        #region Methods related to performance tuning feature
        
        /// <summary>
        /// Updates the state of performance tuning button based on document
        /// performance improvement.
        /// </summary>
        private void UpdatePerformanceTuningButtonStates()
        {
            // Maps the improvement value to one of three icons: up to 0.33 gives the maximized
            // icon, above 0.33 up to 0.67 the neutral one, and above 0.67 up to 1 the needs-tuning
            // one. Example: 0.5 shows neutral. Values above 1 match no branch and leave the
            // current Image.
            float documentPerformance = PerformanceTuningDialog.DialogInstance.DocumentPerformanceImprovement;

            if (documentPerformance <= 0.33f)
            {
                mPerformanceTuningButton.Image = MaximumFastPerformanceStateIcon.Bitmap;
            }
            else if (documentPerformance > 0.33f
                     && documentPerformance <= 0.67f)
            {
                mPerformanceTuningButton.Image = FastPerformanceStateIcon.Bitmap;
            }
            else if (documentPerformance > 0.67f
                     && documentPerformance <= 1f)
            {
                mPerformanceTuningButton.Image = SlowPerformanceStateIcon.Bitmap;
            }
        }

        /// <summary>
        /// Event handler for DocumentPerformanceImprovement changed event of performance 
        /// tuning dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An EventArgs that contains the event data.</param>
        private void PerformanceImprovementChangedHandler(object sender, EventArgs e)
        {
            UpdatePerformanceTuningButtonStates();
        }

        /// <summary>
        ///  Event handler for MouseDown event of performance tuning button. This opens the performance tuning dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A MouseEventArgs that contains the event data.</param>
        private void PerformanceTuningButtonMouseDownHandler(object sender, MouseEventArgs e)
        {
            // Focus moves to the strip before the dialog action runs, as
            // StripButtonMouseDownHandler does for the other buttons.
            this.Focus();
            LANDEFEN.CoreApi.Core.ActionManager["Action.Scene.PerformanceTuning.OpenPerformanceTuningDialog"].Invoke(); 
        }

        #endregion End of performance tuning specific code

        private void StripButtonMouseDownHandler(object sender, MouseEventArgs e)
        {
            // Shared MouseDown handler for the text buttons. It takes focus on a press of any
            // mouse button, before their MouseUp or Click handlers run.
            this.Focus();
        }

        #region Fast display button

        private void InitializeFastDisplayButton()
        {
            // The object under this key must be a PerformancePreferences, or the cast throws. The
            // instance is kept for the handlers and for Dispose.
            mPerformancePreference = (PerformancePreferences)Core.
                PreferencesManager["Preferences.Core.PerformanceTuning"];

            // While initializing the fast display action state, care has to be taken
            // that the button is checked ONLY if ANY fast display setting is active.
            mFastDisplayButton.Checked = mPerformancePreference.FastDisplay && IsAnyFastDisplaySettingsEnabled();

            // Register for "Fast display" preference changed event
            mPerformancePreference.PropertyValueChanged +=
                new PropertyChangedEventHandler(PerformancePreferencePropertyValueChangedHandler);

            // The tooltip is chosen from Checked, so this must run after Checked is set.
            UpdateFastDisplayButtonTip();
        }

        private void PerformancePreferencePropertyValueChangedHandler(object sender,
                                                                      PropertyEventArgs e)
        {
            // While modifying the button checked state, care has to be taken that if 
            // no fast display settings are  selected then button should not be checked
            if (IsAnyFastDisplaySettingsEnabled())
            {
                // The button is checked only when FastDisplay is on and at least one Disable
                // option is on; FastDisplay on its own shows unchecked.
                mFastDisplayButton.Checked = mPerformancePreference.FastDisplay;
            }
            else
            {
                mFastDisplayButton.Checked = false;
            }

            UpdateFastDisplayButtonTip();
        }

        private void UpdateFastDisplayButtonTip()
        {
            if (mFastDisplayButton.Checked)
            {
                mFastDisplayButton.ToolTipText = StringTable.GetString("FastDisplayButtonOnTipString");
            }
            else
            {
                mFastDisplayButton.ToolTipText = StringTable.GetString("FastDisplayButtonOffTipString");
            }
        }

        private void FastDisplayButtonMouseUpHandler(object sender, MouseEventArgs e)
        {
            // Left release toggles and right release opens the On/Off/Settings menu; other buttons
            // do nothing.
            if (e.Button == MouseButtons.Left)
            {
                UpdateFastDisplayButtonState();
            }
            if (e.Button == MouseButtons.Right)
            {
                CreateFastDisplayButtonContextMenu();
            }
        }

        /// <summary>
        /// Toggles the FastDisplay button state. If none of the fast display options  
        /// are selected, FastDisplay Setting Dialog is shown. Once the user makes a 
        /// selection (clicks Ok) FD button is toggled.
        /// </summary>
        private void UpdateFastDisplayButtonState()
        {
            // With some option on, the preference is flipped and the change handler updates
            // Checked and the tooltip. With none on, FastDisplay is forced on and the settings
            // page opens. Example: all Disable flags false and FastDisplay false: FastDisplay
            // becomes true, the page opens, and Checked stays false until an option is chosen.
            if (IsAnyFastDisplaySettingsEnabled())
            {
                mPerformancePreference.FastDisplay = !mPerformancePreference.FastDisplay;
            }
            else
            {
                if (!mPerformancePreference.FastDisplay)
                {
                    mPerformancePreference.FastDisplay = true;
                }
                Core.ActionManager["Action.Programming.PerformanceTuning.OpenFastDisplayPage"].Invoke();
            }
        }

        /// <summary>
        /// Returns true if any of the args that defines the fast display state is selected. 
        /// </summary>
        private bool IsAnyFastDisplaySettingsEnabled()
        {
            // True when at least one of the five Disable flags is set; these flags decide whether
            // the fast display button can show as checked.
            return (mPerformancePreference.DisableDashes ||
                mPerformancePreference.DisableRoughen ||
                mPerformancePreference.DisableShadows ||
                mPerformancePreference.DisableStrokeAndHatchFills ||
                mPerformancePreference.DisableTransparency);
        }

        private void CreateFastDisplayButtonContextMenu()
        {
            // A new menu is built on each right release, so its enabling reflects the state at
            // that moment.
            ContextMenu contextMenu = new ContextMenu();

            // On
            V12MenuItem onMenuItem = new V12MenuItem(
                StringTable.GetString("OSnapOn"),
                new EventHandler(FastDisplayOnHandler));
            contextMenu.MenuItems.Add(onMenuItem);

            // Off
            V12MenuItem offMenuItem = new V12MenuItem(
                StringTable.GetString("OSnapOff"),
                new EventHandler(FastDisplayOffHandler));
            contextMenu.MenuItems.Add(offMenuItem);

            // Separator
            contextMenu.MenuItems.Add(new V12MenuItem("-"));

            // Settings...
            V12MenuItem settingsMenuItem = new V12MenuItem(
                StringTable.GetString("OSnapSettings"),
                new EventHandler(FastDisplaySettingsHandler));
            contextMenu.MenuItems.Add(settingsMenuItem);

            // Set enable/disable modes
            onMenuItem.Enabled = !mFastDisplayButton.Checked;
            offMenuItem.Enabled = mFastDisplayButton.Checked;
            settingsMenuItem.Enabled = Core.ActiveUIContext.EditorType == UIContextEditorType.Lite;

            // The menu is shown at the cursor, converted into this strip's client coordinates.
            contextMenu.Show(this, PointToClient(Control.MousePosition));
        }

        private void FastDisplayOnHandler(object sender, EventArgs e)
        {
            // Writes the preference first. The settings page opens only if no Disable option is
            // on, and until one is chosen the button stays unchecked.
            mPerformancePreference.FastDisplay = true;

            // Only show setting dialog when any setting
            // is not selected.
            if (!IsAnyFastDisplaySettingsEnabled())
            {
                Core.ActionManager["Action.Programming.PerformanceTuning.OpenFastDisplayPage"].Invoke();
            }
        }

        private void FastDisplayOffHandler(object sender, EventArgs e)
        {
            mPerformancePreference.FastDisplay = false;
        }

        private void FastDisplaySettingsHandler(object sender, EventArgs e)
        {
            Core.ActionManager["Action.Programming.PerformanceTuning.OpenFastDisplayPage"].Invoke();
        }

        #endregion Fast display button

        #region Auto layer button

        private void SetAutoLayerButtonToolTip()
        {
            // Tooltip keys follow ObjectCreationManager.AutoLayer, not the button's Checked value.
            if (ObjectCreationManager.AutoLayer)
            {
                mAutoLayerButton.ToolTipText = StringTable.GetString("AutoLayerToolTipOn");
            }
            else
            {
                mAutoLayerButton.ToolTipText = StringTable.GetString("AutoLayerToolTipOff");
            }
        }

        private void mAutoLayerProps_PropertyValueChanged(object sender, PropertyEventArgs e)
        {
            // Re-syncs the button from ObjectCreationManager.AutoLayer on any property change of
            // the auto layer settings, not only on the on/off flag.
            mAutoLayerButton.Checked = ObjectCreationManager.AutoLayer;

            if (Core.ActiveUIContext.Document != null)
            {
                LANDEFEN.CoreApi.SceneGraph.Layer activeLayer = Core.ActiveUIContext.Document.ActiveLayer;

                if (activeLayer != null)
                {
                    // Setting the active layer's AutoLayer to its opposite and back leaves the
                    // value unchanged, while whatever the setter does on each assignment runs
                    // twice.
                    activeLayer.AutoLayer = !activeLayer.AutoLayer;
                    activeLayer.AutoLayer = !activeLayer.AutoLayer;
                }
            }
        }

        #endregion Auto layer button

        #region General purpose event handling code

        private void UIContextManagerUIContextChangedEvent(object source, UIContextChangedEventArgs args)
        {
            // On a document switch, the handler detaches from the old document only if it is the
            // cached one, then caches and watches the new document if there is one.
            if (args.Reason == UIContextChangedReason.DocumentChanged)
            {
                if (args.PreviousDocument != null && mCacheDocument == args.PreviousDocument)
                {
                    mCacheDocument.CanvasLengthConverterChanged -= new EventHandler(DocumentCanvasLengthConverterChanged);
                    mCacheDocument = null;
                }

                if (args.NewUIContext != null && args.NewUIContext.Document != null)
                {
                    mCacheDocument = args.NewUIContext.Document;
                    mCacheDocument.CanvasLengthConverterChanged += new EventHandler(DocumentCanvasLengthConverterChanged);
                }
            }

            // Provide Full specific settings.
            if (args.Reason == UIContextChangedReason.EditorTypeChanged)
            {
                // Switching to Full disables the tuning button, enables fast display only if some
                // option is set, hides coordinates, and saves the current zoom as the 100%
                // reference. The drop-down therefore reads 100% right after the switch.
                if (Core.ActiveUIContext.EditorType == UIContextEditorType.Full)
                {
                    // One null check covers both performance buttons, since they are created
                    // together.
                    if (mPerformanceTuningButton != null)
                    {
                        mPerformanceTuningButton.Enabled = false;
                        mFastDisplayButton.Enabled = IsAnyFastDisplaySettingsEnabled();
                    }
                    mMouseCoordLabel.Visible = false;
                    mOriginalZoomFactor = LANDEFEN.AppApi.App.ActiveViewport.ZoomFactor;
                    UpdateViewScaleText(LANDEFEN.AppApi.App.ActiveViewport.ZoomFactor, UIContextEditorType.Full);
                }

                // Restore lite settings.
                if (Core.ActiveUIContext.EditorType == UIContextEditorType.Lite)
                {
                    // Switching to Lite re-enables both performance buttons and shows coordinates;
                    // mOriginalZoomFactor keeps its last Full value.
                    if (mPerformanceTuningButton != null)
                    {
                        mPerformanceTuningButton.Enabled = true;
                        mFastDisplayButton.Enabled = true;
                    }
                    mMouseCoordLabel.Visible = true;
                }
            }
        }

        private void DocumentCanvasLengthConverterChanged(object sender, EventArgs e)
        {
            // Unit changes refresh the coordinate text at once rather than waiting for the next
            // mouse move.
            if (LANDEFEN.AppApi.App.ActiveViewport != null)
            {
                UpdateMouseCoordinates(LANDEFEN.AppApi.App.ActiveViewport);
            }
        }

        protected override void Dispose(bool disposing)
        {
            //don't check Core.ShutDown, For if closing a file which was created by a command file, clean up.

            if (disposing)
            {
                // Null when the performance tuning buttons were not created, since only
                // InitializeFastDisplayButton assigns it.
                if (mPerformancePreference != null)
                {
                    mPerformancePreference.PropertyValueChanged -=
                        new PropertyChangedEventHandler(PerformancePreferencePropertyValueChangedHandler);
                }

                // Removal with a new delegate works because delegates with the same target and
                // method compare equal. The constructor assigned both preference fields before
                // this point.
                mAppearanceStylePreferences.PropertyValueChanged -=
                    new PropertyChangedEventHandler(mAppearanceStylePreferences_PropertyValueChanged);

                mAutoLayerProps.PropertyValueChanged -=
                    new PropertyChangedEventHandler(mAutoLayerProps_PropertyValueChanged);

                // This handler is attached in Setup; removing a handler that was never attached is
                // a no-op.
                LANDEFEN.CoreApi.Core.UIContextManager.UIContextChangedEvent -=
                    new UIContextChangedHandler(UIContextManagerUIContextChangedEvent);

                if (mCacheDocument != null)
                {
                    mCacheDocument.CanvasLengthConverterChanged -= new EventHandler(DocumentCanvasLengthConverterChanged);
                    mCacheDocument = null;
                }

                if (PerformanceTuningDialog.DialogInstance != null)
                {
                    PerformanceTuningDialog.DialogInstance.DocumentPerformanceImprovementChanged -=
                        new EventHandler(PerformanceImprovementChangedHandler);
                }
            }

            base.Dispose(disposing);
        }

        #endregion general purpose event handling code

        #region Status

        private void mStatusLabel_MouseUp(object sender, MouseEventArgs e)
        {
            // Only a right-button release on the status text opens the one-item menu that hides
            // the status bar.
            if (e.Button == MouseButtons.Right)
            {
                ContextMenu contextMenu = new ContextMenu();

                contextMenu.MenuItems.Add(new V12MenuItem(
                    StringTable.GetString("HideStatusBar"),
                    new EventHandler(HideStatusBarHandler)));

                contextMenu.Show(this, this.PointToClient(Control.MousePosition));
            }
        }

        private void HideStatusBarHandler(object sender, EventArgs e)
        {
            // The status bar action is invoked with the top-level form as its argument.
            LANDEFEN.CoreApi.Core.ActionManager["Action.Tool.StatusBar"].Invoke(LANDEFEN.AppApi.App.TopLevelForm);
        }

        #endregion // Status

        #region View Scale code

        private void mViewScale_DropDownOpened(object sender, EventArgs e)
        {
            // AutoSize is turned off on opening so the list can take the button's width; the items
            // keep the fixed widths from CreateMenuItem.
            mViewScale.DropDown.AutoSize = false;
            mViewScale.DropDown.Width = mViewScale.Width;
        }

        private ToolStripMenuItem CreateMenuItem(string text)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(text);
            menuItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // Fixed-size item 20 pixels wider than its default width, with small padding, so the
            // percent labels line up at the left.
            menuItem.AutoSize = false;
            menuItem.Width += 20;
            menuItem.Padding = new Padding(3, 1, 3, 1);

            return menuItem;
        }

        private void Core_StartupEvent(object source, EventArgs args)
        {
            // Runs the deferred Setup once the core reports startup.
            Setup();
        }

        private void Setup()
        {
            // Every mouse move seen by the message filter refreshes the coordinate label.
            MessageFilter.MouseMoveEvent += new MessageEventHandler(MouseMoveMessage);

            //
            // Object Snap 
            //
            OSnapPreferences.OSnapPropertyValueChanged += new PropertyChangedEventHandler(OSnapPropertyValueChanged);
            // Sets the starting snap state; later changes arrive through
            // OSnapPropertyValueChanged.
            mSnapButton.Checked = OSnapPreferences.ObjectSnapOn;

            //
            // update mViewScale text box
            //
            float zoomFactor = 1f;

            if (App.ActiveViewport != null)
            {
                zoomFactor = App.ActiveViewport.ZoomFactor;
                // Only the viewport active at Setup is watched for zoom changes.
                App.ActiveViewport.ZoomFactorChanged += new EventHandler(ActiveViewport_ZoomFactorChanged);
            }

            // Without a viewport the text starts at 100%. The cast truncates: a zoom of 0.755
            // gives 75%.
            int scale = (int)(zoomFactor * 100);
            mViewScale.Text = scale.ToString() + "%";

            //
            // For Document canvas unit changed event
            //
            if (Core.ActiveUIContext != null)
            {
                // A context without a document leaves mCacheDocument null until a later document
                // change, as in the context-change handler.
                mCacheDocument = Core.ActiveUIContext.Document;
                if (mCacheDocument != null)
                {
                    mCacheDocument.CanvasLengthConverterChanged += new EventHandler(DocumentCanvasLengthConverterChanged);
                }

                LANDEFEN.CoreApi.Core.UIContextManager.UIContextChangedEvent +=
                    new UIContextChangedHandler(UIContextManagerUIContextChangedEvent);
            }
        }

        private void viewScale_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem toolStripItem = e.ClickedItem;
            // Unboxes the float Tag set in the constructor; an item with a Tag of any other type
            // would throw here.
            float scale = (float)toolStripItem.Tag;

            if (App.ActiveViewport != null)
            {
                // The old zoom is recorded inside an undo group before the change, so undo swaps
                // it back through ZoomRestoreObject. The group is accepted even when neither
                // editor branch changes the zoom.
                Core.UndoManager.Begin();
            	Core.UndoManager.Put(new ZoomRestoreObject(App.ActiveViewport.ZoomFactor));

                if (Core.ActiveUIContext.EditorType == UIContextEditorType.Full)
                {
                    // In Full the factor is relative to the captured reference. Example: with
                    // reference 1.5, the 200% item gives 3.0, and UpdateViewScaleText then shows
                    // 3.0 / 1.5 = 200%.
                    App.ActiveViewport.ZoomFactor = scale * mOriginalZoomFactor;
                }
                else if (Core.ActiveUIContext.EditorType == UIContextEditorType.Lite)
                {
                    App.ActiveViewport.ZoomFactor = scale;
                }
                Core.UndoManager.Accept("Zoom");
            }
        }

        private void ActiveViewport_ZoomFactorChanged(object sender, EventArgs e)
        {
            // The sender is cast to the viewport type, and the text is recomputed from its zoom
            // under the current editor type.
            ViewPanelAPI.AView3D viewport = (ViewPanelAPI.AView3D)sender;
            float zoomFactor = viewport.ZoomFactor;
            UpdateViewScaleText(zoomFactor, Core.ActiveUIContext.EditorType);
        }

        private void UpdateViewScaleText(float zoomFactor, UIContextEditorType type)
        {
            float zoomScale = 0.0f;

            // Full shows zoom relative to mOriginalZoomFactor and Lite shows it absolute; the
            // result is clamped to at least 1 and truncated. Example: a Lite zoom of 0.004 gives
            // 0.4, which is clamped to 1%.
            if (type == UIContextEditorType.Full)
            {
                zoomScale = (zoomFactor / mOriginalZoomFactor) * 100;
            }
            else if (Core.ActiveUIContext.EditorType == UIContextEditorType.Lite)
            {
                zoomScale = zoomFactor * 100;
            }

            if (zoomScale < 1)
            {
                zoomScale = 1;
            }

            mViewScale.Text = ((int)zoomScale).ToString() + "%";
        }

        #endregion // View Scale

        #region Mouse Position Coordinates

        private void MouseMoveMessage(object sender, MessageEventArgs args)
        {
            // Mouse moves are ignored while there is no active viewport.
            if (App.ActiveViewport != null)
            {
                UpdateMouseCoordinates(App.ActiveViewport);
            }
        }

        private void UpdateMouseCoordinates(ViewPanelAPI.AView3D viewport)
        {
            // Returns early while the label is hidden or no document with an active layer exists,
            // so the text keeps its last value.
            if (!mMouseCoordLabel.Visible || LANDEFEN.CoreApi.Core.ActiveUIContext == null)
            {
                return;
            }

            LANDEFEN.CoreApi.SceneGraph.Document document = LANDEFEN.CoreApi.Core.ActiveUIContext.Document;
            if (document == null || document.ActiveLayer == null)
            {
                return;
            }

            System.Drawing.Point p = viewport.PointToClient(Control.MousePosition);

            Point3 point = viewport.MapScreenToPage(p.X, p.Y);

            // Shifts the mapped point by half the page size on each axis. Example: a 200x100 page
            // moves (0,0) to (100,50) before unit conversion.
            point.X = point.X + document.PageSize.Width / 2.0f;
            point.Y = point.Y + document.PageSize.Height / 2.0f;

            AUnitsConverter converter = document.CanvasLengthConverter;
            point.X = converter.ConvertTo(point.X);
            point.Y = converter.ConvertTo(point.Y);
            string abbreviativeName = converter.AbbreviativeName;
            int decimalPlaces = converter.DecimalPlaces;
            // Each axis is formatted with the converter's decimal places and suffixed with its
            // abbreviation. Example: with 2 places and abbreviation mm, an X of 12.346 gives
            // 12.35mm, followed by a comma, a space and Y.
            mMouseCoordLabel.Text = String.Format("{0:F" + decimalPlaces + "}" + abbreviativeName, point.X) +
                                    ", " + String.Format("{0:F" + decimalPlaces + "}" + abbreviativeName, point.Y);
        }

        #endregion // Mouse Position Coordinates

        #region Scale Styles Button

        private void InitializeScaleStylesButton()
        {
            // Kept in a field because the change handler, the click handler and Dispose use the
            // same instance.
            mAppearanceStylePreferences = (AppearanceStylePreferences)(Core.
                PreferencesManager["Preferences.Core.AppearanceStyle"]);

            //Intialize Scale Style state
            mScaleStylesButton.Checked = mAppearanceStylePreferences.ScaleStyle;
            mScaleStylesButton.ToolTipText = GetScaleStylesButtonToolTipText(
                mScaleStylesButton.Checked);

            // Register for "Scale Styles" preference changed event
            mAppearanceStylePreferences.PropertyValueChanged +=
                new PropertyChangedEventHandler(mAppearanceStylePreferences_PropertyValueChanged);
        }

        private string GetScaleStylesButtonToolTipText(bool isChecked)
        {
            if (!isChecked)
            {
                return StringTable.GetString("ScaleStylesOffToolTip");
            }
            return StringTable.GetString("ScaleStylesOnToolTip");
        }

        private void mAppearanceStylePreferences_PropertyValueChanged(object sender, PropertyEventArgs e)
        {
            // Any property change re-reads ScaleStyle and refreshes the tooltip, so changes made
            // elsewhere show on the button.
            mScaleStylesButton.Checked = mAppearanceStylePreferences.ScaleStyle;
            mScaleStylesButton.ToolTipText = GetScaleStylesButtonToolTipText(
                mScaleStylesButton.Checked);
        }

        private void ScaleStylesButton_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped Checked before Click is raised, so the new state is
            // written into the preference; the change handler then refreshes the tooltip.
            mAppearanceStylePreferences.ScaleStyle = mScaleStylesButton.Checked;
        }

        #endregion // Scale Styles Button

        #region OSnap

        private void OSnapButtonMouseUpHandler(object sender, MouseEventArgs e)
        {
            // Left release runs the snap action, and Checked follows only through
            // OSnapPropertyValueChanged; right release opens the menu.
            if (e.Button == MouseButtons.Left)
            {
                Core.ActionManager["Action.DrawingGuides.OSnap"].Invoke();
            }
            else if (e.Button == MouseButtons.Right)
            {
                CreateOSnapMenu();
            }
        }

        private void SetOSnapButtonToolTip()
        {
            // The tooltip key is the opposite of the current state: checked shows the Off tip and
            // unchecked shows the On tip.
            if (mSnapButton.Checked)
            {
                mSnapButton.ToolTipText = StringTable.GetString("OSnapOffToolTip");
            }
            else
            {
                mSnapButton.ToolTipText = StringTable.GetString("OSnapOnToolTip");
            }
        }

        #endregion // OSnap

        #region AutoLayer

        private void AutoLayerButtonMouseUpHandler(object sender, MouseEventArgs e)
        {
            // SetAutoLayer reads the stored flag itself; the tooltip is then refreshed from
            // ObjectCreationManager.AutoLayer.
            if (e.Button == MouseButtons.Left)
            {
                //
                // Invert the AutoLayer state
                //
                SetAutoLayer(!ObjectCreationManager.AutoLayer);
                SetAutoLayerButtonToolTip();
            }
            else if (e.Button == MouseButtons.Right)
            {
                CreateAutoLayerMenu();
            }
        }

        private void SetAutoLayer(bool value)
        {
            Properties autoLayerSpec = Core.PreferencesManager["Preferences.AutoLayerSettings"];

            // Does nothing if the settings or either property is missing.
            if (autoLayerSpec == null) return;

            PropertyAttribute isAnyOptionsSelected = autoLayerSpec.GetProperty("IsAnyOptionsSelected");
            PropertyAttribute autoLayerOn = autoLayerSpec.GetProperty("AutoLayerOn");
            if (isAnyOptionsSelected == null || autoLayerOn == null)
            {
                return;
            }

            // Both values are read at TimeValue.Zero, the same time used for the writes below.
            bool selected = (bool)isAnyOptionsSelected.GetValue(TimeValue.Zero, autoLayerSpec);
            bool autoLayer = (bool)autoLayerOn.GetValue(TimeValue.Zero, autoLayerSpec);

            // The button is set from the values before the write: with options selected it shows
            // the old flag, otherwise it is cleared.
            ChangeAutoLayerButtonState(selected, autoLayer);

            // With no options selected, the flag is forced on if it is off and the option dialog
            // opens. With options selected the stored flag is inverted. Example: selected true and
            // AutoLayerOn true gives false.
            if (!selected)
            {
                if (!autoLayer)
                {
                    autoLayerOn.SetValue(TimeValue.Zero, autoLayerSpec, true);
                }

                Core.ActionManager["Action.AutoLayer.AutoLayerOptionDialog"].Invoke();
            }
            else
            {
                autoLayerOn.SetValue(TimeValue.Zero, autoLayerSpec, !autoLayer);
            }
        }

        private void ChangeAutoLayerButtonState(bool selected, bool autoLayerOn)
        {
            if (selected)
            {
                mAutoLayerButton.Checked = autoLayerOn;
            }
            else
            {
                // Unchecks only when needed, so Checked is not reassigned when it is already
                // false.
                if (mAutoLayerButton.Checked)
                {
                    mAutoLayerButton.Checked = false;
                }
            }
        }

        private void CreateAutoLayerMenu()
        {
            ContextMenu contextMenu = new ContextMenu();

            V12MenuItem onSettings = new V12MenuItem(StringTable.GetString("OnString"));
            // On is disabled while auto layer is on and Off while it is off; Settings is always
            // enabled.
            if (ObjectCreationManager.AutoLayer)
                onSettings.Enabled = false;
            onSettings.Click += new EventHandler(autoLayerOnMenuItem_Click);
            contextMenu.MenuItems.Add(onSettings);

            V12MenuItem offSettings = new V12MenuItem(StringTable.GetString("OffString"));
            if (!ObjectCreationManager.AutoLayer)
                offSettings.Enabled = false;
            offSettings.Click += new EventHandler(autoLayerOffMenuItem_Click);
            contextMenu.MenuItems.Add(offSettings);

            contextMenu.MenuItems.Add(new V12MenuItem("-"));

            V12MenuItem preferenceMenuItem = new V12MenuItem(StringTable.GetString("SettingsString"));
            preferenceMenuItem.Click += new EventHandler(autoLayerSettingsMenuItem_Click);
            contextMenu.MenuItems.Add(preferenceMenuItem);

            contextMenu.Show(this, PointToClient(Control.MousePosition));
        }

        private void autoLayerSettingsMenuItem_Click(object sender, EventArgs e)
        {
            Core.ActionManager["Action.AutoLayer.AutoLayerOptionDialog"].Invoke();
        }


        private void autoLayerOffMenuItem_Click(object sender, EventArgs e)
        {
            // Both menu handlers go through SetAutoLayer, which decides from the stored settings.
            SetAutoLayer(false);
        }

        private void autoLayerOnMenuItem_Click(object sender, EventArgs e)
        {
            SetAutoLayer(true);
        }

        #endregion // AutoLayer

        #region OSnap 

        private void CreateOSnapMenu()
        {
            ContextMenu contextMenu = new ContextMenu();

            // On
            V12MenuItem onMenuItem = new V12MenuItem(
                StringTable.GetString("OSnapOn"),
                new EventHandler(OSnapOnHandler));
            contextMenu.MenuItems.Add(onMenuItem);

            // Off
            V12MenuItem offMenuItem = new V12MenuItem(
                StringTable.GetString("OSnapOff"),
                new EventHandler(OSnapOffHandler));
            contextMenu.MenuItems.Add(offMenuItem);

            // Separator
            contextMenu.MenuItems.Add(new V12MenuItem("-"));

            // Settings...
            V12MenuItem settingsMenuItem = new V12MenuItem(
                StringTable.GetString("OSnapSettings"),
                new EventHandler(OSnapSettingsHandler));
            contextMenu.MenuItems.Add(settingsMenuItem);

            // With options selected the menu mirrors ObjectSnapOn. With none selected, On is
            // offered and Off is not, whatever ObjectSnapOn says.
            if (OSnapPreferences.IsAnyOSnapOptionSelected)
            {
                bool on = OSnapPreferences.ObjectSnapOn;
                onMenuItem.Enabled = !on;
                offMenuItem.Enabled = on;
            }
            else
            {
                onMenuItem.Enabled = true;
                offMenuItem.Enabled = false;
            }

            contextMenu.Show(this, PointToClient(Control.MousePosition));
        }

        private void OSnapOnHandler(object sender, EventArgs e)
        {
            // On and Off invoke the same snap action; the enabling in CreateOSnapMenu lets only
            // the item opposite to the current state be chosen.
            Core.ActionManager["Action.DrawingGuides.OSnap"].Invoke();
        }

        private void OSnapOffHandler(object sender, EventArgs e)
        {
            Core.ActionManager["Action.DrawingGuides.OSnap"].Invoke();
        }

        private void OSnapSettingsHandler(object sender, EventArgs e)
        {
            Core.ActionManager["Action.DrawingGuides.OSnapOptionDialog"].Invoke();
        }

        private void OSnapPropertyValueChanged(object sender, PropertyEventArgs e)
        {
            // With no option selected the button is forced unchecked even if ObjectSnapOn is true;
            // the tooltip is then refreshed from Checked.
            if (OSnapPreferences.IsAnyOSnapOptionSelected)
            {
                mSnapButton.Checked = OSnapPreferences.ObjectSnapOn;
            }
            else
            {
                if (mSnapButton.Checked)
                {
                    mSnapButton.Checked = false;
                }
            }

            SetOSnapButtonToolTip();
        }

        #endregion // OSnap

        #region IStatusStrip Methods

        public string Status
        {
            // Reads and writes the springing label, which V12StatusBarRender trims with an
            // ellipsis.
            get { return mStatusLabel.Text; }
            set { mStatusLabel.Text = value; }
        }

        public string DebugStatus
        {
            get { return mDebugLabel.Text; }
            set { mDebugLabel.Text = value; }
        }

        public void AddItem(ToolStripItem item)
        {
            // Appends after the last spacer, so added items lay out at the end of the left-aligned
            // group unless their Alignment is Right.
            this.Items.Add(item);
        }

        public void RemoveItem(ToolStripItem item)
        {
            this.Items.Remove(item);
        }

        public void SetStatusButtonState(bool value)
        {
            // Enables or disables every interactive item together; the two debug-flag buttons are
            // skipped when they were not created.
            mViewScale.Enabled = value;
            mAutoLayerButton.Enabled = value;
            if (mFastDisplayButton != null)
            {
                mFastDisplayButton.Enabled = value;
            }
            mScaleStylesButton.Enabled = value;
            mSnapButton.Enabled = value;
            if (mPerformanceTuningButton != null)
            {
                mPerformanceTuningButton.Enabled = value;
            }
        }

        public void Activate()
        {
            // Registers this strip as the application's status bar, and Deactivate clears the
            // registration; the single property holds one strip at a time.
            App.StatusBar = (IStatusStrip)this;
        }

        public void Deactivate()
        {
            App.StatusBar = null;
        }

        #endregion IStatusStrip methods

        #region IAutoLayoutControl methods

        /// <summary>
        /// Controls whether or not this control is visible.
        /// </summary>
        public bool ShowControl
        {
            // Every IAutoLayoutControl member forwards to mAutoLayoutControl, which the
            // constructor builds for this strip with no flags.
            get { return mAutoLayoutControl.ShowControl; }
            set { mAutoLayoutControl.ShowControl = value; }
        }

        /// <summary>
        /// This is a hint to the control as to where to draw. It is up to the control as to how to
        /// interpret this hint.  Derived controls might have additional flags to acknowledge or
        /// ignore this hint.
        /// </summary>
        public System.Drawing.Point LocationHint
        {
            get { return mAutoLayoutControl.LocationHint; }
            set { mAutoLayoutControl.LocationHint = value; }
        }

        /// <summary>
        /// Provides access to X portion of Location Hint.  Will never throw an exception.
        /// </summary>
        public int LocationHintX
        {
            get { return mAutoLayoutControl.LocationHintX; }
            set { mAutoLayoutControl.LocationHintX = value; }
        }

        /// <summary>
        /// Provides access to Y portion of location hint.  Will never throw an exception.
        /// </summary>
        public int LocationHintY
        {
            get { return mAutoLayoutControl.LocationHintY; }
            set { mAutoLayoutControl.LocationHintY = value; }
        }

        /// <summary>
        /// This is a hint to the control as to what size to be when drawing.
        /// </summary>
        public System.Drawing.Size SizeHint
        {
            get { return mAutoLayoutControl.SizeHint; }
            set { mAutoLayoutControl.SizeHint = value; }
        }

        /// <summary>
        /// Provide access to Width portion of size hint. Will never throw and exception.
        /// </summary>
        public int SizeHintWidth
        {
            get { return mAutoLayoutControl.SizeHintWidth; }
            set { mAutoLayoutControl.SizeHintWidth = value; }
        }

        /// <summary>
        /// Provides acces to height portion of size hint.  Will never throw an exception.
        /// </summary>
        public int SizeHintHeight
        {
            get { return mAutoLayoutControl.SizeHintHeight; }
            set { mAutoLayoutControl.SizeHintHeight = value; }
        }

        /// <summary>
        /// Sets the status flag bit.
        /// </summary>
        /// <param name="flag">Status bit to set.</param>
        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }

        /// <summary>
        /// Clears the status flag bit.
        /// </summary>
        /// <param name="flag">Status bit to clear.</param>
        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        /// <summary>
        /// Tests the status flag bit.
        /// </summary>
        /// <param name="flag">Status bit to test.</param>
        /// <returns>Returns true of flag is set, false otherwise.</returns>
        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        /// <summary>
        /// This property determines what margins, if any, are applied to the left side of the
        /// control automatically.
        /// </summary>
        public int MarginLeft
        {
            get { return mAutoLayoutControl.MarginLeft; }
            set { mAutoLayoutControl.MarginLeft = value; }
        }

        /// <summary>
        /// This property determines what est what margins, if any, are applied to the right side
        /// of the control automatically.
        /// </summary>
        public int MarginRight
        {
            get { return mAutoLayoutControl.MarginRight; }
            set { mAutoLayoutControl.MarginRight = value; }
        }

        /// <summary>
        /// This property determines what margins, if any, are applied to the top of the control
        /// automatically.
        /// </summary>
        public int MarginTop
        {
            get { return mAutoLayoutControl.MarginTop; }
            set { mAutoLayoutControl.MarginTop = value; }
        }

        /// <summary>
        /// This property determines what margins, if any are applied to the bottom of the control
        /// automatically.
        /// </summary>
        public int MarginBottom
        {
            get { return mAutoLayoutControl.MarginBottom; }
            set { mAutoLayoutControl.MarginBottom = value; }
        }

        #endregion
    }// V12StatusBar
}// LANDEFEN.UI.UILib

/*
 * A panel with a clickable title bar that hides or shows one hosted content control by animating
 * its own height. The title button sits at the top of the column layout, and the content control
 * is added below it. At rest, the panel height is set to the content height plus the title height
 * and margins when expanded, or to the title and margins alone when rolled up. Clicking the title
 * flips the state, raises RollUpChanged at once and starts a timer whose ticks resize the panel,
 * and optionally its parent, until the last tick. Size and text changes on the content control are
 * tracked so the stored expanded height and the title stay current.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace LANDEFEN.UI.CustomControls
{
    public class CollapsiblePanel : AutoLayoutPanel
    {
        #region private variables
        /// <summary>
        /// Fixed height of the title button; the collapsed panel height is this plus RollupMargin
        /// above and below.
        /// </summary>
        private const int kRollUpButtonHeight = 23;
        /// <summary>
        /// Passed to FloatTimer as its duration and step count. KNumSteps also divides the content
        /// height to get the per-tick change applied to the parent.
        /// </summary>
        private const int kDurationTime = 120;
        private const int KNumSteps = 12;

        /// <summary>
        /// Set while an animation runs; clicks on the title are ignored until the last timer tick
        /// clears it.
        /// </summary>
        private bool mIsInRolling;

        /// <summary>
        /// Expanded height of the content control, captured when it is assigned or resized; this is
        /// the full extent of the animation.
        /// </summary>
        private int mContentPanelHeight;
        /// <summary>
        /// Content height shown at the current animation tick, between 0 and mContentPanelHeight.
        /// </summary>
        private int mCurrentContentPanelHeight;
        /// <summary>
        /// True when collapsed. The click handler flips it before animating, so during an animation
        /// it already holds the target state.
        /// </summary>
        private Boolean mIsRollUp;

        private Control mContentPanel;
        /// <summary>
        /// Layout entry returned when the content control was added; used to push new content
        /// heights into the column layout.
        /// </summary>
        private IAutoLayoutControl mContentPanelIAutoLayoutControl;

        // If this is true the Height (Collapse and Uncollapse Height)
        // of the parent is automatically adjusted
        private bool mParentControlAutoResize;

        #endregion

        #region public events
        /// <summary>
        /// Backing delegate for RollUpChanged, invoked through OnRollUpChanged.
        /// </summary>
        private EventHandler meRollUpChanged;
        /// <summary>
        /// An event that is raised when the RollUp property is modifed
        /// </summary>
        public event EventHandler RollUpChanged
        {
            add
            {
                meRollUpChanged += value;

            }
            remove
            {
                meRollUpChanged -= value;
            }
        }
        #endregion public events

        #region public properties

        public int TitleHeight
        {
            get { return mRollUpButton.Height; }
        }

        public int ContentHeight
        {
            // Reads the content control directly, so a content panel must be assigned first.
            get { return mContentPanel.Height; }
        }

        #endregion public properties

        #region private variables
        /// <summary>
        /// Title bar that draws the caption and the state triangle and acts as the toggle.
        /// </summary>
        private RollUpButton mRollUpButton = new RollUpButton();
        #endregion private variables

        /// <summary>
        /// The constructor for the CollapsiblePanel
        /// </summary>
        public CollapsiblePanel() : base(AutoLayoutPanelStyle.Column)
        {


            // Starts at the collapsed height of title plus top and bottom margin; assigning
            // content while expanded grows it.
            Height = kRollUpButtonHeight + UIInfo.RollupMargin * 2;


            // The title goes first in the column, so the content control added later sits below
            // it.
            AddControlLeftRightTop(mRollUpButton, kRollUpButtonHeight);


            mRollUpButton.TabStop = false;
            mRollUpButton.MarginBottom = 0;
            // Only mouse clicks toggle the panel; with TabStop off, the title is not reached from
            // the keyboard.
            mRollUpButton.MouseClick += RollUpButtonClickHandler;
            mRollUpButton.BackColor = System.Drawing.Color.White;
            // Custom painting with double buffering to limit flicker while the height animates.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// When true, each animation tick also shifts the parent's height by the same per-tick
        /// step.
        /// </summary>
        public bool ParentControlAutoResize
        {
            get
            {
                return mParentControlAutoResize;
            }
            set
            {
                this.mParentControlAutoResize = value;
            }
        }



        public Control ContentPanel
        {
            get
            {
                return mContentPanel;
            }
            set
            {
                // If there is an old content panel, remove it first             
                if (mContentPanel != null)
                {
                    // Detach from the old control before it is replaced, so its size and text
                    // changes no longer reach this panel.
                    mContentPanel.SizeChanged -= ContentPanelSizeChangedHandler;
                    mContentPanel.TextChanged -= ContentPanelTextChangedHandler;

                    // The old control is removed from the layout and laid out again before the new
                    // control is added.
                    RemoveControl(mContentPanel);
                    DoLayout();
                }

                // Set the new content panel
                mContentPanel = value;

                // If there is a new content panel, add it
                if (mContentPanel != null)
                {
                    // Record the expanded height now; later resizes update it through
                    // ContentPanelSizeChangedHandler.
                    mContentPanelHeight = mContentPanel.Height;
                    // The title shows the content control's Text and follows it through
                    // ContentPanelTextChangedHandler.
                    mRollUpButton.Text = mContentPanel.Text;

                    // Add new content panel
                    mContentPanelIAutoLayoutControl = AddControlLeftRightTop(mContentPanel, mContentPanel.Height);
                    // Content is inset left and right by the standard margins, unlike the title
                    // button.
                    mContentPanelIAutoLayoutControl.MarginLeft = UIInfo.MarginLeft;
                    mContentPanelIAutoLayoutControl.MarginRight = UIInfo.MarginRight;

                    // Add Changed listeners
                    mContentPanel.SizeChanged += ContentPanelSizeChangedHandler;
                    mContentPanel.TextChanged += ContentPanelTextChangedHandler;


                    // While rolled up, the panel keeps its collapsed height, and the recorded
                    // height is used on the next expand.
                    if (!mIsRollUp)
                    {
                        Height = mContentPanel.Height + kRollUpButtonHeight + UIInfo.RollupMargin * 2;
                    }

                }
            }
        }

        public Boolean IsRollUp
        {
            get
            {
                return mIsRollUp;
            }
            set
            {
                // Setting this directly jumps to the new state without animating and without
                // raising RollUpChanged. Setting false restores the expanded height of the
                // current content panel.
                mIsRollUp = value;
                // Keeps the button's triangle in step with the state.
                mRollUpButton.RolledUp = mIsRollUp;

                // With no content panel, setting false leaves the height unchanged.
                if (mIsRollUp)
                {
                    Height = kRollUpButtonHeight + UIInfo.RollupMargin * 2;
                }
                else if (mContentPanel != null)
                {
                    SizeHintHeight = mContentPanelHeight + kRollUpButtonHeight + UIInfo.RollupMargin * 2;
                    Height = mContentPanelHeight + kRollUpButtonHeight + UIInfo.RollupMargin * 2;
                }
            }
        }
        #region protected methods
        /// <summary>
        /// Raises RollUpChanged for any subscribers; being virtual, derived classes can override it
        /// to react.
        /// </summary>
        protected virtual void OnRollUpChanged(EventArgs e)
        {
            if (meRollUpChanged != null)
            {
                meRollUpChanged(this, e);
            }
        }
        #endregion protected methods

        #region private methods
        /// <summary>
        /// Toggles the state first, then animates, so the triangle and RollUpChanged reflect the
        /// new state before the height has moved.
        /// </summary>
        private void RollUpButtonClickHandler(object sender, MouseEventArgs e)
        {
            if (mIsInRolling)
            {
                return;
            }

            mIsRollUp = !mIsRollUp;
            mRollUpButton.RolledUp = mIsRollUp;

            // A new timer is made per click; each tick calls RollUpAnimHandler with the timer as
            // sender.
            FloatTimer floatTimer = new FloatTimer(kDurationTime, KNumSteps);
            floatTimer.Tick += RollUpAnimHandler;
            floatTimer.Start();

            mIsInRolling = true;
            OnRollUpChanged(EventArgs.Empty);
        }

        // roll up and down to show and hide the visual effect
        private void RollUpAnimHandler(object sender, EventArgs e)
        {

            // The sender is the FloatTimer created by RollUpButtonClickHandler.
            FloatTimer floatTimer = (FloatTimer)sender;
            float fpercent;
            int height = 0;

            // Collapsing runs the fraction backwards so the height shrinks toward zero. Example:
            // content 200 and Percent 0.25 give 150 when collapsing and 50 when expanding.
            if (mIsRollUp)
            {
                fpercent = 1 - floatTimer.Percent;
                // The parent step uses integer division: content 100 gives 100 / 12 = 8 pixels per
                // tick, negative while collapsing.
                height = -mContentPanelHeight / KNumSteps;

            }
            else
            {
                fpercent = floatTimer.Percent;
                height = mContentPanelHeight / KNumSteps;
            }

            // The parent moves by a fixed step per tick, while this panel's height is recomputed
            // from the fraction on every tick.
            if (mParentControlAutoResize && this.Parent != null)
            {
                this.Parent.Height += height;

            }

            // The cast truncates, so 0.33 × 100 gives 33.
            mCurrentContentPanelHeight = (int)(fpercent * mContentPanelHeight);

            // SizeHintHeight and Height are set together so the layout and the actual size agree.
            SizeHintHeight = mCurrentContentPanelHeight + kRollUpButtonHeight + UIInfo.RollupMargin * 2;
            this.Height = mCurrentContentPanelHeight + kRollUpButtonHeight + UIInfo.RollupMargin * 2;

            // Only the final tick clears the flag and lets clicks through again.
            if (floatTimer.LastTick)
            {
                mIsInRolling = false;
            }

            this.Invalidate();
        }

        /// <summary>
        /// Mirrors the content Text into the title, then repaints because the caption is drawn by
        /// hand.
        /// </summary>
        private void ContentPanelTextChangedHandler(object sender, EventArgs e)
        {
            mRollUpButton.Text = mContentPanel.Text;
            this.Invalidate();
        }

        private void ContentPanelSizeChangedHandler(object sender, EventArgs e)
        {
            // Width-only resizes return here because the stored height already matches.
            if (mContentPanelHeight == mContentPanel.Height)
            {
                return;
            }

            // Updates the content's own layout hint before resizing this panel.
            mContentPanelIAutoLayoutControl.SizeHintHeight = mContentPanel.Height;
            mContentPanelHeight = mContentPanel.Height;

            // While expanded, the panel follows the content height; while rolled up, it stays at
            // title size and the new height waits for the next expand.
            if (!mIsRollUp)
            {
                SizeHintHeight = mContentPanelHeight + kRollUpButtonHeight + UIInfo.RollupMargin * 2;
                this.Height = mContentPanelHeight + kRollUpButtonHeight + UIInfo.RollupMargin * 2;
            }
            else
            {
                SizeHintHeight = kRollUpButtonHeight + UIInfo.RollupMargin * 2;
                this.Height = kRollUpButtonHeight + UIInfo.RollupMargin * 2;
            }
        }

        #endregion private methods

        #region ui resources

        /// <summary>
        /// Unhooks from the title button and the content control so neither keeps a reference back
        /// to this panel through its events.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (mRollUpButton != null)
                {
                    mRollUpButton.MouseClick -= RollUpButtonClickHandler;
                }

                if (mContentPanel != null)
                {
                    mContentPanel.SizeChanged -= ContentPanelSizeChangedHandler;
                    mContentPanel.TextChanged -= ContentPanelTextChangedHandler;
                }
            }
        }
        #endregion resources

        /// <summary>
        /// Owner-drawn title bar: a white background with rounded top corners, the caption, and a
        /// triangle showing the state.
        /// </summary>
        private class RollUpButton : PushButton
        {
            private const int kBorderWidth = 1;
            private const int kMenuWidth = 5;
            private const int kRollupButtonWidth = 5;
            private const int kRollSignTopOffset = 5;
            private const int kRollSignBetweenOffset = 7;
            private const int kRollSignFirXOffset = 20;  //First x value of path
            private const int kRollSignSecXOffset = 16;  //Second x value of path
            private const int kRollSignThiXOffset = 12;  //Third x value of path
            /// <summary>
            /// The triangle spans x from 5 to 15 and is drawn with a half-height of 9 / 2 = 4 by
            /// integer division.
            /// </summary>
            private const int kTriangleWidth = 10;
            private const int kTriangleHeight = 9;
            /// <summary>
            /// True between mouse down and mouse up; selects the pressed background.
            /// </summary>
            private Boolean mIsMouseDown;
            /// <summary>
            /// Border pen shared by every paint and disposed with the button.
            /// </summary>
            private Pen mPen;
            private Color mTriangleFillColor;
            private Color mBorderColor;
            /// <summary>
            /// Color of the caption and the triangle outline; switched to black while pressed.
            /// </summary>
            private Color mForgroundColor;


            #region constructors
            public RollUpButton()
            {
                RollupTitle = true;
                this.DoubleBuffered = true;

                mTriangleFillColor = Color.FromArgb(141, 141, 141);
                mBorderColor = Color.FromArgb(208, 208, 208);
                mForgroundColor = Color.FromArgb(71, 71, 71);
                mPen = new Pen(mBorderColor, kBorderWidth);
            }

            #endregion constructors

            #region private methods
            /// <summary>
            /// Draws Text For The Roll Up Button
            /// This is used instead of Text that is built into the control
            /// because this is all drawn in GDI+ and does not need handles
            /// </summary>
            /// <param name="pea"></param>
            private void DrawText(PaintEventArgs pea)
            {
                pea.Graphics.TextRenderingHint = V12Control.TextRenderingHint;

                string text = Text;
                // 9-point regular UI font; measurement is bounded by the client area less the
                // borders and limited to one line.
                Font textFont = CustomControlDefaults.GetUIFont(9, FontStyle.Regular);
                Brush textBrush = new SolidBrush(mForgroundColor);

                SizeF size = new SizeF(Width - kBorderWidth * 2, Height - kBorderWidth * 2);
                StringFormat format = new StringFormat(StringFormatFlags.NoWrap);

                SizeF textSize = pea.Graphics.MeasureString(text, textFont, size, format);

                // The caption starts at x 20, to the right of the triangle, which ends at x 15.
                float texX = kRollSignFirXOffset;
                // Centers vertically with integer Height / 2 and one extra pixel. For Height 23
                // and text 15 high: 11 - 7.5 + 1 = 4.5.
                float texY = Height / 2 - textSize.Height / 2 + 1;

                RectangleF textRect = new RectangleF(texX, texY, textSize.Width, textSize.Height);

                pea.Graphics.DrawString(text, textFont, textBrush, textRect, format);

                textBrush.Dispose();
            }

            /// <summary>
            /// Draws the appropriate triangle based off of whether the menu is
            /// hidden or not
            /// </summary>
            /// <param name="pea"></param>
            private void DrawRollUpSign(PaintEventArgs pea)
            {
                float width = 1.5f;
                Pen signPen = new Pen(mForgroundColor, width);

                GraphicsPath tri = new GraphicsPath();
                // Rolled up: flat top with the apex below, so for Height 23 the points are (5,7),
                // (15,7), (10,15). Expanded flips it: (10,7), (15,15), (5,15).
                if (RolledUp)
                {
                    Point[] p = new Point[3];
                    p[0] = new Point(kMenuWidth, Height / 2 - kTriangleHeight / 2);
                    p[1] = new Point(kRollSignSecXOffset - 1, Height / 2 - kTriangleHeight / 2);
                    p[2] = new Point(kTriangleWidth, Height / 2 + kTriangleHeight / 2);
                    tri.AddPolygon(p);
                }
                else
                {
                    Point[] p = new Point[3];
                    p[0] = new Point(kTriangleWidth, Height / 2 - kTriangleHeight / 2);
                    p[1] = new Point(kRollSignSecXOffset - 1, Height / 2 + kTriangleHeight / 2);
                    p[2] = new Point(kMenuWidth, Height / 2 + kTriangleHeight / 2);
                    tri.AddPolygon(p);
                }

                // Antialiasing covers both the fill and the outline drawn next.
                pea.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                pea.Graphics.FillPath(new SolidBrush(mTriangleFillColor), tri);
                pea.Graphics.DrawPath(signPen, tri);

                tri.Dispose();
                signPen.Dispose();
            }

            /// <summary>
            /// Draws the proper roll button background based off of whether
            /// the mouse button is down or not
            /// </summary>
            /// <param name="pea"></param>
            private void DrawRollButtonBackground(PaintEventArgs pea)
            {

                Rectangle rect = ClientRectangle;
                const int rd = 8;
                Pen pen = mPen;
                // Shrinks by one so lines drawn on Right and Bottom fall inside the client area.
                rect.Width = rect.Width - 1;
                rect.Height = rect.Height - 1;
                // Straight left, bottom and right edges give square bottom corners. Two 8-pixel
                // arcs round the top corners, and the sides stop rd / 2 = 4 pixels below the top.
                using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
                {
                    path.AddLine(rect.Left, rect.Top + rd / 2, rect.Left, rect.Bottom);
                    path.AddLine(rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                    path.AddLine(rect.Right, rect.Bottom, rect.Right, rect.Top + rd / 2);
                    path.AddArc(rect.Right - rd, rect.Top, rd, rd, 0, -90);
                    path.AddLine(rect.Right - rd / 2, rect.Top, rect.Left + rd / 2, rect.Top);
                    path.AddArc(rect.Left, rect.Top, rd, rd, -90, -90);
                    // Pressed shows WhiteSmoke, otherwise White.
                    Brush butFore = (mIsMouseDown) ? System.Drawing.Brushes.WhiteSmoke : System.Drawing.Brushes.White;
                    pea.Graphics.FillPath(butFore, path);
                    pea.Graphics.DrawPath(pen, path);
                }
            }
            #endregion

            #region event handling
            protected override void OnPaint(PaintEventArgs pea)
            {
                // Order matters: the background first, then the caption and triangle over it.
                DrawRollButtonBackground(pea);
                DrawText(pea);
                DrawRollUpSign(pea);
            }


            protected override void OnMouseDown(MouseEventArgs mea)
            {
                mIsMouseDown = true;
                // Pressing darkens the caption and triangle; OnMouseUp restores the gray set in
                // the constructor.
                mForgroundColor = Color.Black;
                base.OnMouseDown(mea);
            }

            protected override void OnMouseUp(MouseEventArgs mea)
            {
                mIsMouseDown = false;
                mForgroundColor = Color.FromArgb(71, 71, 71);
                base.OnMouseUp(mea);
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing)
                {
                    if (mPen != null)
                    {
                        mPen.Dispose();
                    }
                }
            }
            #endregion
        }
    }
}

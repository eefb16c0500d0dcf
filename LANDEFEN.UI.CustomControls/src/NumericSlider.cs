/*
 * A numeric input control that pairs a name label with an up-down box and an optional unit
 * caption. The value can be changed by typing, by the up-down buttons, or by dragging the mouse
 * across the label. The nested SliderNumericUpDown forwards its focus, key, text, button and value
 * events to the outer control, and the two keep their values in step through the Value setter.
 * Drags and button presses set flags so that ValueChanged fires on every step, while
 * ValueChangedCommitted fires once when the gesture ends. Layout splits the width minus the unit
 * between label and up-down by NameLabelPercentage, and a 100 ms timer polls the cursor to drop
 * the hover decoration.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls.Properties;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Implements ISupportInitialize so that layout is held off between BeginInit and EndInit.
    /// </summary>
    public class NumericSlider : ContainerControl, IAutoLayoutControl, IMetaTipProvider, ISupportInitialize
    {
        /// <summary>
        /// Bounds on the up-down's share of the width when AutoSize fits the label to its text.
        /// AdjustNameLabelWidth widens or narrows the whole control to keep the up-down between 50
        /// and 100 pixels.
        /// </summary>
        private const int kMinimumUpDownWidth = 50;
        private const int kMaximumUpDownWidth = 100;

        // element margins (left, top, right)
        private const int kMarginLeft = 1;
        private const int kMarginTop = 1;
        private const int kMarginRight = 1;

        /// <summary>
        /// Default share of the width without the unit that goes to the name label;
        /// InitializeControls copies it into mNameLabelPercentage.
        /// </summary>
        private const float kDefaultNameLabelPercentage = 0.40f;
        private const float kDefaultUnitLabelPercentage = 0.15f;
        private const int kDefaultWidth = 160;
        /// <summary>
        /// Default gap to the right of the icon; DoLayout adds it to the label height to get the
        /// label width in icon mode.
        /// </summary>
        private const int kDefaultIconRightSpace = 5;
        /// <summary>
        /// The hover marker drawn under the label is a triangle 10 px wide and 8 px tall.
        /// </summary>
        private const int KTraingleHeight = 8;
        private const int KTraingleHalfWidth = 5;
        private const char kEnterKey = (char)13;
        private const char kESCKey = (char)27;

        private static readonly decimal kDefaultMaximum = 1000.0M;
        private static readonly decimal kDefaultMinimum = 0.0M;
        private static readonly decimal kDefaultValue = 0.0M;
        private static readonly decimal kDefaultIncrement = 1.0M;
        private static readonly decimal kDefaultSpeedUp = 2.0M;
        private static readonly decimal kDefaultSlowDown = 0.5M;

        /// <summary>
        /// Keys into the control's Events list, one per event. They are static, so all instances
        /// share the key objects while each instance keeps its own handler list.
        /// </summary>
        private static readonly object msStartUpDownButtonPress = new object();
        private static readonly object msFinishUpDownButtonPress = new object();
        private static readonly object msValueChangedEvent = new object();
        private static readonly object msKeyboardPreChangedEvent = new object();
        private static readonly object msKeyboardPostChangedEvent = new object();
        private static readonly object msStartDragTickEvent = new object();
        private static readonly object msFinishDragTickEvent = new object();
        private static readonly object msTextBoxKeyPressedEvent = new object();
        private static readonly object msTextBoxTextChangedEvent = new object();
        private static readonly object msNumericUpDownLostFocusEvent = new object();
        private static readonly object msTextBoxKeyUpEvent = new object();
        private static readonly object msTextBoxKeyDownEvent = new object();
        private static readonly object msEnterEditEvent = new object();

        /// <summary>
        /// ValueChangedCommitted handlers live in this delegate field rather than in the Events
        /// list; OnValueChangedCommitted invokes it.
        /// </summary>
        private EventHandler mValueChangedCommittedHandler;

        /// <summary>
        /// True between BeginInit and EndInit; DoLayout returns early while it is set.
        /// </summary>
        private bool mInitializing = false;
        /// <summary>
        /// Set from OnStartDragTick until OnFinishDragTick. Mouse-up and focus loss check it, so
        /// FinishDragTick is raised only for a drag that actually started.
        /// </summary>
        private bool mIsStartDragTickCalled = false;

        /// <summary>
        /// While either flag is set, OnValueChanged holds back ValueChangedCommitted; the end of
        /// the gesture raises it once instead.
        /// </summary>
        private bool mIsDragging = false;
        private bool mIsUpOrDownKeyPressing = false;
        
        private decimal mMaximum;
        private decimal mMinimum;
        /// <summary>
        /// Optional narrower range for the drag position indicator. These fields are read only when
        /// the matching mUseSlider flag is set; otherwise SliderMinimum and SliderMaximum fall back
        /// to Minimum and Maximum.
        /// </summary>
        private decimal mSliderMaximum;
        private decimal mSliderMinimum;
        private bool mUseSliderMaximum;
        private bool mUseSliderMinimum;
        private decimal mValue;
        private decimal mIncrement;
        /// <summary>
        /// Snapshot of mValue taken on each drag move; the delta from that move is added to it.
        /// </summary>
        private decimal mBaseValue;

        private bool mIndeterminate;
        /// <summary>
        /// Drag-speed multipliers applied while Shift (mSpeedUp) or Ctrl (mSlowDown) is held.
        /// </summary>
        private decimal mSpeedUp;
        private decimal mSlowDown;
        /// <summary>
        /// Pixels of mouse travel per Increment when dragging. Drag moves divide by it, so
        /// PixelSnap rejects values below 1.
        /// </summary>
        private int mPixelSnap;

        private V12ToolTip mToolTip = null;
        /// <summary>
        /// Screen point where the drag began, restored on mouse-up. Because it is static, all
        /// NumericSlider instances share one value.
        /// </summary>
        private static Point msStartPoint;
        /// <summary>
        /// Last cursor position seen by the tooltip logic; an unchanged position skips restarting
        /// the tooltip delay.
        /// </summary>
        private Point mPreviousCursorPosition = Point.Empty;
        private Timer mToolTipTimer = null;
        /// <summary>
        /// Screen position of the mouse when the current tooltip delay was started; -1 until the
        /// first one.
        /// </summary>
        private int mTipX = -1;
        private int mTipY = -1;
        private string mToolTipContent = null;
        private bool mShiftKeyPressed = false;
        private bool mCtrlKeyPressed = false;
        private bool mHasImageIcon = false;
        private int mIconRightSpace;
        
        private Bitmap mIcon;
        private Color mBorderColor;

        private LeftRightAlignment mUpDownAlign;
        private int mDecimalPlaces;

        /// <summary>
        /// Area where the unit caption is drawn, to the right of the up-down. DoLayout computes it
        /// only when a unit is set.
        /// </summary>
        private Rectangle mUnitBorder;
        private string mUnit = string.Empty;
        /// <summary>
        /// mUnitWidth is the measured pixel width of mUnit; mWidthWithoutUnit is the rest of the
        /// control's width, which DoLayout splits between label and up-down. The control's Width is
        /// kept at their sum.
        /// </summary>
        private int mUnitWidth;
        private int mWidthWithoutUnit;

        private AutoLayoutControl mAutoLayoutControl = null;
        /// <summary>
        /// Nesting count for FreezePainting; redraw stays off while it is above zero.
        /// </summary>
        private int mPaintFrozen = 0;
        
        /// <summary>
        /// Label-relative mouse position at the previous drag move; each move's delta is measured
        /// from it.
        /// </summary>
        private Point mPreviousePoint;
        /// <summary>
        /// Set by ReviseMousePosition after it warps the cursor. The next move then rebases
        /// mPreviousePoint, so the jump from the warp is not counted as drag travel.
        /// </summary>
        private bool mIsReachingEdge;
        /// <summary>
        /// Area around the mouse-down point that the cursor must leave before a drag starts;
        /// Rectangle.Empty when no left button is down on the label.
        /// </summary>
        private Rectangle mDragBox;
        /// <summary>
        /// True until the move that starts a drag. That move records the start points and raises
        /// StartDragTick.
        /// </summary>
        private bool mFirstMove = true;
        private LabelState mLabelState;
        /// <summary>
        /// Cursor saved on mouse enter; UpdateLabelState restores it after a drag has set the hand
        /// cursor.
        /// </summary>
        private Cursor mOldCursor = Cursors.Default;
        private float mNameLabelPercentage;
        /// <summary>
        /// Polls the cursor every 100 ms while the hover look is shown, to detect when it has left
        /// the client area.
        /// </summary>
        private Timer mTimer;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label mNameLabel;
        private SliderNumericUpDown mNumericUpDown;

        /// <summary>
        /// The order matters. InitializeComponent creates the label and up-down that
        /// InitializeControls configures, and SetupNumericUpDown copies the defaults set by
        /// InitializeFields into the up-down, so it must come last.
        /// </summary>
        public NumericSlider()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            InitializeComponent();
            InitializeControls();
            InitializeFields();
            SetupNumericUpDown();
        }

        /// <summary>
        /// Up-down box hosted inside the slider. Each override calls back into the owning
        /// NumericSlider, so focus, key, text, button and value events surface on the outer
        /// control.
        /// </summary>
        private class SliderNumericUpDown : CommonNumericUpDown
        {
            private NumericSlider mSliderButton;

            public SliderNumericUpDown(NumericSlider sliderButton)
            {
                mSliderButton = sliderButton;
            }

            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                // Raises EnterEdit on the slider, then selects any existing text so that typing
                // replaces the whole number.
                mSliderButton.OnEnterEdit(e);
                
                if (!string.IsNullOrEmpty(this.Text))
                { 
                    this.SelectAllText();
                }
            }

            protected override void OnLostFocus(EventArgs e)
            {
                base.OnLostFocus(e);

                if (null != mSliderButton)
                {
                    // The slider ends any drag still in progress before raising its own
                    // NumericUpDownLostFocus.
                    mSliderButton.OnNumericUpDownLostFocus(this, e);
                }
            }

            protected override void OnValueChanged(EventArgs e)
            {
                base.OnValueChanged(e);
                
                if (null != mSliderButton)
                {
                    // Pushes the new value into the slider. The slider's Value setter writes back
                    // into this control only when the value differs, so the round trip stops after
                    // one step.
                    mSliderButton.Value = this.Value;
                }
            }

            protected override void OnMouseEnter(EventArgs e)
            {
                base.OnMouseEnter(e);
                if (null != mSliderButton)
                {
                    mSliderButton.OnMouseEnter(e);
                }
            }

            protected override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                if (null != mSliderButton)
                {
                    mSliderButton.OnMouseLeave(e);
                }
            }

            protected override void OnTextBoxKeyPress(object source, KeyPressEventArgs e)
            {
                base.OnTextBoxKeyPress(source, e);
                if (null != mSliderButton)
                {
                    mSliderButton.OnTextBoxKeyPressed(source, e);
                }
            }

            protected override void OnTextBoxTextChanged(object source, EventArgs e)
            {
                // The slider is notified before the base handling runs, unlike the key-press
                // override, which calls base first.
                if (null != mSliderButton)
                {
                    mSliderButton.OnTextBoxTextChanged(source, e);
                }

                base.OnTextBoxTextChanged(source, e);
            }

            protected override void OnStartUpDownButtonPress(EventArgs e)
            {
                if (null != mSliderButton)
                {
                    // The slider sets or clears its pressing flag before the base handling runs.
                    mSliderButton.OnStartUpDownButtonPress(e);
                }

                base.OnStartUpDownButtonPress(e); 
            }

            protected override void OnFinishUpDownButtonPress(EventArgs e)
            {
                if (null != mSliderButton)
                {
                    mSliderButton.OnFinishUpDownButtonPress(e);
                }

                base.OnFinishUpDownButtonPress(e); 
            }

            protected override void ParseEditText()
            {
                if (null != mSliderButton)
                {
                    // Runs the slider's ParseEditText hook before the base parse of the typed
                    // text.
                    mSliderButton.ParseEditText();
                }
                base.ParseEditText(); 
            }

            protected override string GetNumberText(decimal num)
            {
                // Formatting is delegated to the slider; a null or empty result falls back to the
                // base formatting.
                string text = mSliderButton.GetNumberText(num);
                if (string.IsNullOrEmpty(text))
                {
                    return base.GetNumberText(num);
                }

                return text;
            }
        }

        public event EventHandler StartUpDownButtonPress
        {
            add { this.Events.AddHandler(msStartUpDownButtonPress, value); }
            remove { this.Events.RemoveHandler(msStartUpDownButtonPress, value); }
        }

        public event EventHandler FinishUpDownButtonPress
        {
            add { this.Events.AddHandler(msFinishUpDownButtonPress, value); }
            remove { this.Events.RemoveHandler(msFinishUpDownButtonPress, value); }
        }

        public event EventHandler EnterEdit
        {
            add { this.Events.AddHandler(msEnterEditEvent, value); }
            remove { this.Events.RemoveHandler(msEnterEditEvent, value); }
        }

        public event EventHandler ValueChanged
        {
            add { this.Events.AddHandler(msValueChangedEvent, value); }
            remove { this.Events.RemoveHandler(msValueChangedEvent, value); }
        }

        /// <summary>
        /// Raised once per completed change. Typed or programmatic changes raise it directly, while
        /// a drag or an up-down button press raises it once at the end of the gesture.
        /// </summary>
        public event EventHandler ValueChangedCommitted 
        {
            add { mValueChangedCommittedHandler += value; }
            remove { mValueChangedCommittedHandler -= value; }
        }

        public event EventHandler KeyboardPreChanged
        {
            add { this.Events.AddHandler(msKeyboardPreChangedEvent, value); }
            remove { this.Events.RemoveHandler(msKeyboardPreChangedEvent, value); }
        }

        public event EventHandler KeyboardPostChanged
        {
            add { this.Events.AddHandler(msKeyboardPostChangedEvent, value); }
            remove { this.Events.RemoveHandler(msKeyboardPostChangedEvent, value); }
        }

        public event EventHandler StartDragTick
        {
            add { this.Events.AddHandler(msStartDragTickEvent, value); }
            remove { this.Events.RemoveHandler(msStartDragTickEvent, value); }
        }

        public event EventHandler FinishDragTick
        {
            add { this.Events.AddHandler(msFinishDragTickEvent, value); }
            remove { this.Events.RemoveHandler(msFinishDragTickEvent, value); }
        }

        public event KeyPressEventHandler TextBoxKeyPressed
        {
            add { this.Events.AddHandler(msTextBoxKeyPressedEvent, value); }
            remove { this.Events.RemoveHandler(msTextBoxKeyPressedEvent, value); }
        }

        public event EventHandler TextBoxTextChanged
        {
            add { this.Events.AddHandler(msTextBoxTextChangedEvent, value); }
            remove { this.Events.RemoveHandler(msTextBoxTextChangedEvent, value); }
        }

        public event EventHandler NumericUpDownLostFocus
        {
            add { this.Events.AddHandler(msNumericUpDownLostFocusEvent, value); }
            remove { this.Events.RemoveHandler(msNumericUpDownLostFocusEvent, value); }
        }

        /// <summary>
        /// Raises StartUpDownButtonPress, then sets the flag that keeps OnValueChanged from
        /// committing each step while the button is held.
        /// </summary>
        protected virtual void OnStartUpDownButtonPress(EventArgs e)
        {
            EventHandler eh = (EventHandler) this.Events[msStartUpDownButtonPress];
            if (eh != null)
                eh(this, e);
            mIsUpOrDownKeyPressing = true;
        }

        /// <summary>
        /// Clears the pressing flag and raises ValueChangedCommitted once for the whole press, even
        /// if the value did not change.
        /// </summary>
        protected virtual void OnFinishUpDownButtonPress(EventArgs e)
        {
            EventHandler eh = (EventHandler) this.Events[msFinishUpDownButtonPress];
            if (eh != null)
                eh(this, e);

            mIsUpOrDownKeyPressing = false;
            OnValueChangedCommitted(e);
        }

        protected virtual void OnEnterEdit(EventArgs e)
        {
            EventHandler eh = (EventHandler)this.Events[msEnterEditEvent];
            if (null != eh)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// ValueChanged fires on every change. The commit follows at once only when no drag or
        /// button press is under way.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
            EventHandler eh = (EventHandler) this.Events[msValueChangedEvent];
            if (eh != null)
                eh(this, e);

            if (!mIsDragging && !mIsUpOrDownKeyPressing)
            {
                OnValueChangedCommitted(e);
            }
        }

        protected virtual void OnValueChangedCommitted(EventArgs e)
        {
            if (mValueChangedCommittedHandler != null)
                mValueChangedCommittedHandler(this, e);
        }

        protected virtual void OnKeyboardPreChanged(EventArgs e)
        {
            EventHandler eh = (EventHandler) this.Events[msKeyboardPreChangedEvent];
            if (eh != null)
                eh(this, e);
        }

        protected virtual void OnKeyboardPostChanged(EventArgs e)
        {
            EventHandler eh = (EventHandler) this.Events[msKeyboardPostChangedEvent];
            if (eh != null)
                eh(this, e);
        }

        /// <summary>
        /// Marks the drag as begun; from here until OnFinishDragTick, OnValueChanged stops
        /// committing.
        /// </summary>
        protected virtual void OnStartDragTick(EventArgs e)
        {
            EventHandler eh = (EventHandler) this.Events[msStartDragTickEvent];
            if (eh != null)
                eh(this, e);

            mIsStartDragTickCalled = true;
            mIsDragging = true;
        }

        /// <summary>
        /// Leaves the drag state and raises ValueChangedCommitted once for the whole drag.
        /// </summary>
        protected virtual void OnFinishDragTick(EventArgs e)
        {
            EventHandler eh = (EventHandler) this.Events[msFinishDragTickEvent];
            if (eh != null)
                eh(this, e);

            mIsStartDragTickCalled = false;
            mIsDragging = false;
            
            OnValueChangedCommitted(e);
        }


        /// <summary>
        /// Filters each typed character before forwarding it. Digits, the current culture's decimal
        /// separator and negative sign, and backspace pass. Any other character is swallowed unless
        /// Ctrl or Alt is held. TextBoxKeyPressed is raised afterwards, with Handled already set
        /// for swallowed keys.
        /// </summary>
        protected virtual void OnTextBoxKeyPressed(object source, KeyPressEventArgs e)
        {
            NumberFormatInfo numberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
            string decimalSeparator = numberFormatInfo.NumberDecimalSeparator;
            string negativeSign = numberFormatInfo.NegativeSign;
            string keyInput = e.KeyChar.ToString();
            if (!(Char.IsDigit(e.KeyChar))
                    && !keyInput.Equals(decimalSeparator) && !keyInput.Equals(negativeSign)
                    && e.KeyChar != '\b')
            {
                // In hexadecimal mode, the letters a-f and A-F are accepted but return here,
                // before TextBoxKeyPressed is raised.
                if (mNumericUpDown.Hexadecimal)
                {
                    if (e.KeyChar >= 'a' && e.KeyChar <= 'f')
                    {
                        return;
                    }
                    if (e.KeyChar >= 'A' && e.KeyChar <= 'F')
                    {
                        return;
                    }
                }
 
                // Inputting alt+<number> generates WM_CHAR with e.KeyChar = '\0'.
                // Also, it is possible that a non-US keyboard may need to use Alt to generate).
                // Also, CTRL+C works to copy text from a read-only txt box
                // Also, CTRL+V works for pasting
                if ((ModifierKeys & (Keys.Control | Keys.Alt)) == 0)
                {
                    // Eat this invalid key.
                    e.Handled = true;
                }
            }

            KeyPressEventHandler eh = (KeyPressEventHandler) this.Events[msTextBoxKeyPressedEvent];
            if (eh != null)
                eh(source, e);
        }

        protected virtual void OnTextBoxTextChanged(object sender, EventArgs e)
        {
            EventHandler eh = (EventHandler) this.Events[msTextBoxTextChangedEvent];
            if (eh != null)
                eh(sender, e);
        }

        /// <summary>
        /// Losing focus while the left button is down on the label ends the drag as mouse-up does,
        /// except that the cursor position is not restored. Clearing the drag box keeps later moves
        /// from counting as a drag.
        /// </summary>
        protected virtual void OnNumericUpDownLostFocus(object sender, EventArgs e)
        {
            if (!mDragBox.IsEmpty)
            {
                mFirstMove = true;
                mShiftKeyPressed = false;
                mCtrlKeyPressed = false;
                UpdateLabelState();

                if (mIsStartDragTickCalled)
                {
                    OnFinishDragTick(new EventArgs());
                }
                mDragBox = Rectangle.Empty;
            }
            EventHandler eh = (EventHandler) this.Events[msNumericUpDownLostFocusEvent];
            if (eh != null)
                eh(sender, e);
        }

        /// <summary>
        /// Draws the unit caption in the area DoLayout reserved to the right of the up-down. A
        /// disabled control draws it in the system gray-text color.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pea)
        {
            base.OnPaintBackground(pea);

            Graphics g = pea.Graphics;

            if (!string.IsNullOrEmpty(mUnit))
            {
                TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
                if (this.Enabled)
                {
                    TextRenderer.DrawText(g, mUnit, this.Font, mUnitBorder, this.ForeColor, this.BackColor, flags);
                }
                else
                {
                    TextRenderer.DrawText(g, mUnit, this.Font, mUnitBorder, SystemColors.GrayText, flags);
                }
            }
        }

        /// <summary>
        /// Recomputes the width without the unit, then pins the control's height to the up-down's.
        /// Setting Height here raises this handler again, this time with the matching height.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            mWidthWithoutUnit = this.Width - mUnitWidth;

            base.OnSizeChanged(e);
            if (null != mNumericUpDown)
            {
                int height = mNumericUpDown.Bounds.Height;
                if (this.Height > height || this.Height < height)
                {
                    this.Height = height;
                }
            }
            DoLayout();
            this.Invalidate();
        }

        /// <summary>
        /// Scales only the width without the unit and keeps the measured unit width as it is. The
        /// width is saved first because base scaling resizes the control and OnSizeChanged
        /// overwrites mWidthWithoutUnit. Example: a factor of 1.5, 160 px without the unit and a 20
        /// px unit give 240 + 20 = 260.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            int saveWidth = mWidthWithoutUnit;

            base.ScaleControl(factor, specified);

            if (1.0 != factor.Width)
            {
                mWidthWithoutUnit = (int)(saveWidth * factor.Width);
                this.Width = mWidthWithoutUnit + mUnitWidth;
            }
        }

        /// <summary>
        /// A new font changes the measured unit width and, with AutoSize, the width the label
        /// needs.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateUnitWidth();
            if (this.AutoSize)
            {
                AdjustNameLabelWidth();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // The label shows Text plus a suffix unless an icon replaces it; an empty Text leaves
            // the label unchanged.
            if (this.Text != string.Empty && !mHasImageIcon)
            {
                mNameLabel.Text = this.Text + StringTable.NumericSliderTextSuffix;
            }
            
            base.OnTextChanged(e);
            if (this.AutoSize)
            {
                AdjustNameLabelWidth();
            }
        }

        protected override void OnAutoSizeChanged(EventArgs e)
        {
            base.OnAutoSizeChanged(e);
            AdjustNameLabelWidth();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            DoLayout();
        }

        protected override void OnEnabledChanged(EventArgs ea)
        {
            // Disabling drops the hover or drag look at once; re-enabling leaves the plain look
            // until the mouse enters again.
            if (!this.Enabled)
            {
                mLabelState = LabelState.MouseLeave;
                mNameLabel.Invalidate();
                Invalidate();
            }

            base.OnEnabledChanged(ea);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A button press still held at disposal is finished, so its commit is raised and
                // the flag cleared. The hover poll timer is stopped as well.
                if (mIsUpOrDownKeyPressing)
                 {
                     OnFinishUpDownButtonPress(new EventArgs());
                 }

                DeactiveTimer();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Outside design mode, draws the icon scaled into a square as tall as the label, then the
        /// decoration for the current hover state.
        /// </summary>
        private void NameLabelPaint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;

            if (mHasImageIcon && !this.DesignMode)
            {
                Rectangle destRect = new Rectangle(0, 0, mNameLabel.Height, mNameLabel.Height);
                Rectangle srcRect = new Rectangle(0, 0, Icon.Width, Icon.Height);
                g.DrawImage(this.Icon, destRect, srcRect, GraphicsUnit.Pixel);
            }

            switch (mLabelState)
            {
                case LabelState.MouseEnter:
                {
                    DrawBorderAndTriangle(g);
                    break;
                }
                case LabelState.MouseDrag:
                {
                    DrawBorderAndPostionIndicater(g);
                    break;
                }
                case LabelState.MouseLeave:
                {
                    mNameLabel.BackColor = this.BackColor;
                    break;
                }
                default :
                    break;
            }
        }

        /// <summary>
        /// A left press focuses the up-down, so that a later focus loss ends the drag, and centers
        /// a drag box on the press point. Example: a 4x4 drag size and a press at (30, 10) give the
        /// box (28, 8, 4, 4).
        /// </summary>
        private void NameLabelMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                mNumericUpDown.Focus();

                // Remember the point where the mouse down occurred. The DragSize indicates
                // the size that the mouse can move before a drag event should be started.                
                Size dragSize = SystemInformation.DragSize;

                // Create a rectangle using the DragSize, with the mouse position being
                // at the center of the rectangle.
                mDragBox = new Rectangle(e.X - (dragSize.Width / 2),
                                    e.Y - (dragSize.Height / 2), dragSize.Width, dragSize.Height); 
            }
        }

        /// <summary>
        /// Once the cursor leaves the drag box, each move turns mouse travel into a value change.
        /// The axis with the larger travel wins: horizontal travel gives one Increment per
        /// PixelSnap pixels, and upward vertical travel gives a tenth of that. Shift multiplies by
        /// SpeedUp and Ctrl by SlowDown, with Shift winning if both are held. Outside a drag, moves
        /// only drive the tooltip.
        /// </summary>
        private void NameLabelMouseMove(object sender, MouseEventArgs e)
        {
            if (!mDragBox.IsEmpty && !mDragBox.Contains(e.Location))
            {
                mLabelState = LabelState.MouseDrag;
                this.Cursor = Cursors.Hand;

                if (mFirstMove)
                {
                    msStartPoint = Control.MousePosition;
                    mPreviousePoint = e.Location;
                    OnStartDragTick(EventArgs.Empty);
                    mFirstMove = false;
                }

                // The flags only record which modifier was last seen; the speed for this move
                // comes from the keys held right now.
                decimal speed = 1.0M;

                if ((ModifierKeys & Keys.Shift) != 0)
                {
                    if (!mShiftKeyPressed)
                    {
                        mShiftKeyPressed = true;
                        mCtrlKeyPressed = false;

                    }
                    speed = 1*this.SpeedUp;
                }
                else if ((ModifierKeys & Keys.Control) != 0)
                {
                    if (!mCtrlKeyPressed)
                    {
                        mCtrlKeyPressed = true;
                        mShiftKeyPressed = false;
                    }
                    speed = 1*this.SlowDown;
                }
                else if (mShiftKeyPressed || mCtrlKeyPressed)
                {
                    mShiftKeyPressed = false;
                    mCtrlKeyPressed = false;
                }

                
                if (mIsReachingEdge)
                {
                    mPreviousePoint = e.Location;
                    mIsReachingEdge = false;
                }
                mBaseValue = mValue;

                // Example with PixelSnap 1 and Increment 1: moving 6 px right and 2 px up gives dx
                // 6, so the value rises by 6. Moving 2 px right and 10 px up gives dy 10, so it
                // rises by 10 x 0.1 = 1. With Shift and SpeedUp 2 these become 12 and 2.
                int dx  = (e.X - mPreviousePoint.X);
                // Y grows downward, so dy is positive when the mouse moves up, and upward drags
                // raise the value.
                int dy = mPreviousePoint.Y - e.Y;
                decimal delValue = 0.0M;
                if(Math.Abs(dx) > Math.Abs(dy))
                {
                     delValue = (decimal)(dx/(float)mPixelSnap)*speed*this.Increment;
                }
                else
                {
                     delValue = (decimal)(dy/(float)mPixelSnap)*speed*this.Increment*0.1M;
                }

                // The delta is first clamped against decimal overflow; the Value setter then
                // clamps the result to Minimum..Maximum.
                decimal tmpValue = mBaseValue + LimitDeltaValue(mBaseValue, delValue);
                Value = tmpValue;


                // Measuring each step from the last move, rather than from the drag start, makes a
                // change of modifier keys alter the speed in the middle of a drag.
                mPreviousePoint = e.Location;
                // Update repaints at once so the indicator follows the drag. ReviseMousePosition
                // may then warp the cursor away from a screen edge.
                Update();
                ReviseMousePosition();
            }
            else
            {
                ProcessToolTipOnMouseMove(e);
            }
        }

        /// <summary>
        /// Clamps delta so that baseValue + delta stays within decimal range. Only a delta moving
        /// away from zero can overflow. Example: base = decimal.MaxValue - 5 and delta 10 give
        /// delta 5.
        /// </summary>
        private decimal LimitDeltaValue(decimal baseValue, decimal delta)
        {
            decimal limit = 0.0M;
            if(baseValue > 0.0M)
            {
                limit = decimal.MaxValue - baseValue;
                if(delta > limit)
                {
                    delta = limit;
                }
            }
            if(baseValue < 0.0M)
            {
                limit = decimal.MinValue- baseValue;
                if(delta < limit)
                {
                    delta = limit;
                }
            }
            return delta;
        }

        private void NameLabelMouseUp(object sender, MouseEventArgs e)
        {
            // If a drag started, returns the cursor to where it began. The drag state is then
            // reset, the label redrawn for wherever the mouse now is, and FinishDragTick raised if
            // StartDragTick was.
            if (!mFirstMove)
            {
                Cursor.Position = msStartPoint;
            }
            mFirstMove = true;
            
            mShiftKeyPressed = false;
            mCtrlKeyPressed = false;
            
            UpdateLabelState();

            if (mIsStartDragTickCalled)
            {
                OnFinishDragTick(new EventArgs());
            }

            mDragBox = Rectangle.Empty;
        }


        /// <summary>
        /// Wraps the cursor to the opposite side when it comes within 4 px of a virtual-screen
        /// edge, so a drag can go on without limit. The edges are taken from the virtual screen
        /// bounds, including its origin.
        /// </summary>
        private void ReviseMousePosition()
        {
            // reset the mouse position when reaching the edge of the screen.
            int edgeGap = 4;
            int screenWidth;
            int screenHeight;
            Rectangle rect = SystemInformation.VirtualScreen;
            screenWidth = rect.Right;
            // Each wrap lands just outside the opposite trigger band, for example 8 px inside the
            // right edge against a 4 px band, so the next check does not wrap straight back.
            if (Cursor.Position.X < rect.Left + edgeGap)
            {
                Cursor.Position = new Point(screenWidth - edgeGap*2, Cursor.Position.Y);
                mIsReachingEdge = true;
            }
            else if (Cursor.Position.X > screenWidth - edgeGap)
            {
                Cursor.Position = new Point(rect.Left + edgeGap, Cursor.Position.Y);
                mIsReachingEdge = true;
            }

            // The bottom check uses an 8 px band, matching the 8 px offset used when wrapping from
            // the top.
            screenHeight = rect.Bottom;
            if (Cursor.Position.Y < rect.Top + edgeGap)
            {
                Cursor.Position = new Point(Cursor.Position.X, screenHeight - edgeGap*2);
                mIsReachingEdge = true;
            }
            else if (Cursor.Position.Y > screenHeight - edgeGap*2)
            {
                Cursor.Position = new Point(Cursor.Position.X, rect.Top + edgeGap);
                mIsReachingEdge = true;
            }
        }


        private void InitializeControls()
        {
            // Sets the initial size from the up-down's height, plus the look of the label and the
            // up-down. The up-down gets the UI font only outside design mode, and layout is
            // suspended while these values change.
            mNameLabelPercentage = NumericSlider.kDefaultNameLabelPercentage;
            
            mNameLabel.Text = this.Text;
            mNameLabel.BorderStyle = BorderStyle.None;
            mNameLabel.AutoEllipsis = true;
            this.SuspendLayout();
            this.Size = new Size(NumericSlider.kDefaultWidth, mNumericUpDown.Height + 2);

            mNameLabel.Margin = new Padding(0);
            mNumericUpDown.Margin = new Padding(0);


            mNameLabel.AutoSize = false;
            mNumericUpDown.AutoSize = false;
            
            if (!this.DesignMode)
            {
                mNumericUpDown.Font = CustomControlDefaults.GetUIFont(8f, FontStyle.Regular);
            }

            mNameLabel.TextAlign = ContentAlignment.MiddleRight;
            mNumericUpDown.TextAlign = HorizontalAlignment.Right;

            WireEventHandlers();
            this.ResumeLayout();
        }
 
        /// <summary>
        /// The container and the label share the hover handlers, so entering either shows the hover
        /// look; the up-down only drives the tooltip.
        /// </summary>
        private void WireEventHandlers()
        {
            this.MouseEnter += this.SliderButtonMouseEnter;
            this.MouseLeave += this.SliderButtonMouseLeave;

            mNameLabel.Paint += this.NameLabelPaint;
            mNameLabel.MouseUp += this.NameLabelMouseUp;
            mNameLabel.MouseMove += this.NameLabelMouseMove;
            mNameLabel.MouseDown += this.NameLabelMouseDown;
            mNameLabel.MouseEnter += this.SliderButtonMouseEnter;
            mNameLabel.MouseLeave += this.SliderButtonMouseLeave;

            mNumericUpDown.MouseMove += this.NumericUpDownMouseMove;
            mNumericUpDown.MouseLeave += this.NumericUpDownMouseLeave;
        }

        /// <summary>
        /// Splits mWidthWithoutUnit. The label takes NameLabelPercentage of it, or with an icon,
        /// its height plus IconRightSpace. The up-down starts one pixel right of the label and
        /// fills the rest less 3 px, and the unit area follows the up-down. Example: 160 px and 0.4
        /// give a 64 px label at x 1, and the up-down at x 66 with width 93.
        /// </summary>
        private void DoLayout()
        {
            if (mInitializing)
            {
                return;
            }

            
            mNameLabel.Location = new Point(NumericSlider.kMarginLeft, NumericSlider.kMarginTop);
            int width = (int)(mNameLabelPercentage * mWidthWithoutUnit);
            // A difference of one pixel is left alone, so rounding of the percentage does not
            // reset the width on every layout.
            if (Math.Abs(width - mNameLabel.Width) > 1)
            {
                mNameLabel.Width = width;
            }
            // The label sits 1 px down and is 2 px shorter than the up-down.
            mNameLabel.Height = mNumericUpDown.Height - 2;

            if (mHasImageIcon)
            {
                mNameLabel.Width = mNameLabel.Height + mIconRightSpace;
            }

            mNumericUpDown.Location = new Point(mNameLabel.Right + 1, 0);
            mNumericUpDown.Width = mWidthWithoutUnit - mNameLabel.Width - 2 - 1;

            if (!string.IsNullOrEmpty(mUnit))
            {
               mUnitBorder = new Rectangle(mNumericUpDown.Right + 1, mNumericUpDown.Top, mUnitWidth, mNumericUpDown.Height);
            }
        }

        private void SetupNumericUpDown()
        {
            // Copies the range, step, button side and decimal places into the up-down.
            mNumericUpDown.Maximum = Maximum;
            mNumericUpDown.Minimum = Minimum;
            mNumericUpDown.Increment = Increment;
            mNumericUpDown.UpDownAlign = mUpDownAlign;
            mNumericUpDown.DecimalPlaces = mDecimalPlaces;
        }

        // summary:
        //      Initializes fields that don't get initialized to 0 by the runtime
        private void InitializeFields()
        {
            // Defaults: range 0..1000, step 1, Shift doubling and Ctrl halving drag speed, and one
            // pixel per step. The hover state starts as MouseLeave.
            mMaximum = 1000;
            mMinimum = 0;
            mValue = 0;
            mBaseValue = mValue;
            mIncrement = 1;
            mDecimalPlaces = 0;
            mSpeedUp = 2.0M;
            mSlowDown = 0.5M;
            mPixelSnap = 1;
            mLabelState = LabelState.MouseLeave;
            mBorderColor = Color.FromArgb(192, 210, 224);
            mUpDownAlign = LeftRightAlignment.Left;
            mIcon = Resources.Flash;
            mIconRightSpace = kDefaultIconRightSpace;
        }

        /// <summary>
        /// Clamps to Minimum..Maximum. Value and both range setters use it, so Value stays inside
        /// the range.
        /// </summary>
        private decimal LimitValue(decimal val)
        {
            if (val < Minimum)
            {
                return Minimum;
            }
            if (val > Maximum)
            {
                return Maximum;
            }

            return val;
        }

        private void SliderButtonMouseEnter(object sender, EventArgs e)
        {
            // Saves the current cursor for UpdateLabelState, shows the hover look and restarts the
            // 100 ms poll timer.
            mLabelState = LabelState.MouseEnter;
            mOldCursor = this.Cursor;
            mNameLabel.Invalidate();

            DeactiveTimer();
            SetupNewTimer();
        }

        private void TimerTick(object obj, EventArgs args)
        {
            // Drops the hover look and stops the timer once the cursor is outside the client area.
            // A disabled control is left as it is.
            if (this.Enabled)
            {
                Point pt = PointToClient(Control.MousePosition);
                if (!ClientRectangle.Contains(pt) && mLabelState == LabelState.MouseEnter)
                {
                    mLabelState = LabelState.MouseLeave;
                    mNameLabel.Invalidate();
                    Invalidate();
                    DeactiveTimer();
                }
            }
        }

        private void SetupNewTimer()
        {
            mTimer = new Timer();
            mTimer.Interval = 100;
            mTimer.Tick += new EventHandler(TimerTick);
            mTimer.Start();
        }


        private void DeactiveTimer()
        {
            // Stops, unhooks and disposes the poll timer.
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer.Tick -= new EventHandler(TimerTick);
                mTimer.Dispose();
            }
        }

        private void SliderButtonMouseLeave(object sender, EventArgs e)
        {
            // Leaving the container or the label re-checks where the cursor is, since it may have
            // moved onto a child control. Any tooltip is hidden.
            UpdateLabelState();
            DisposeToolTip();
        }

        private void DisposeToolTip()
        {
            // Cancels any pending tooltip delay and hides the tooltip; the tooltip object itself
            // is kept.
            if (null != mToolTipTimer)
            {
                mToolTipTimer.Stop();
                mToolTipTimer = null;
            }

            if (null != mToolTip)
            {
                mToolTip.Hide();
                mToolTip.Active = false;
            }
        }

        private void NumericUpDownMouseMove(object sender, MouseEventArgs e)
        {
            ProcessToolTipOnMouseMove(e);
        }

        private void NumericUpDownMouseLeave(object sender, EventArgs e)
        {
            DisposeToolTip();
        }

        private void ToolTipTimerHandler(Object sender, EventArgs e)
        {
            // Fires once after the delay. The text travels in the timer's Tag, and the timer
            // reference is dropped afterwards.
            mToolTipTimer.Stop();
            
            string strRetTip = (string)mToolTipTimer.Tag;      // gets the string to be shown as tooltip from the timer

            if (!string.IsNullOrEmpty(strRetTip))
            {
                ShowToolTip(strRetTip);
            }
            mToolTipTimer = null;
        }


        private void ShowToolTip(string toolTipText)
        {
            // Creates the tooltip on first use and shows it for 4000 ms.
            if (null == mToolTip)
            {
                mToolTip = new V12ToolTip();
            }

            mToolTip.Active = true;
            mToolTip.Show(toolTipText, 4000);
        }

        private void StartTimerTick(MouseEventArgs e, string text)
        {
            // Restarts the tooltip delay for the cursor's screen position. Nothing happens while
            // the tooltip is already showing for the same point. Otherwise the old tooltip is
            // hidden and discarded, and a new delay of V12ToolTip.StandardDelay starts.
            Point point = PointToScreen(new Point(e.X, e.Y));

            if (point.X == mTipX && point.Y == mTipY && null != mToolTip && mToolTip.Active)
            {
                return;
            }

            // hide the tooltip
            if (null != mToolTip)
            {
                mToolTip.Hide();
                mToolTip.Active = false;
                mToolTip = null;
            }

            mTipX = point.X;
            mTipY = point.Y;

            // start the timer
            mToolTipTimer = new Timer();
            mToolTipTimer.Interval = V12ToolTip.StandardDelay;
            mToolTipTimer.Tick += new EventHandler(ToolTipTimerHandler);
            mToolTipTimer.Tag = text;
            mToolTipTimer.Start();
        }

        private void ProcessToolTipOnMouseMove(MouseEventArgs e)
        {
            // Runs on mouse moves that are not part of a drag. Only when tooltip text is set and
            // the cursor has actually moved is any pending delay cancelled and a shown tooltip
            // deactivated before the delay restarts.
            if (string.IsNullOrEmpty(this.ToolTipContent))
            {
                return;
            }

            if (Cursor.Position == mPreviousCursorPosition)
            {
                return;
            }

            mPreviousCursorPosition = Cursor.Position;

            // stop the tooltip timer
            if (null != mToolTipTimer)
            {
                mToolTipTimer.Stop();
                mToolTipTimer = null;

                // deactivate the tooltip if it is visible
                if (null != mToolTip && mToolTip.Active)
                {
                    mToolTip.Active = false;
                }
            }

            StartTimerTick(e, this.ToolTipContent);
        }

        private void DrawBorder(Color color)
        {
            // Draws on the container one pixel outside the label on each side, because the border
            // lies outside the label's own bounds. It does nothing before the control has been
            // created.
            if (this.Created)
            {
                using (Graphics g = CreateGraphics())
                {
                    Pen pen = new Pen(color, 1);
                    g.DrawRectangle(pen, mNameLabel.Location.X-1, mNameLabel.Location.Y-1, mNameLabel.Width+1, mNameLabel.Height+1);
                    pen.Dispose();
                }
            }
        }

        /// <summary>
        /// Hover look: a dark gray border and a filled triangle sitting on the label's bottom edge,
        /// with its apex at the value's position.
        /// </summary>
        private void DrawBorderAndTriangle(Graphics g)
        {
            mNameLabel.BackColor = this.BackColor;

            DrawBorder(Color.DarkGray);

            System.Drawing.Drawing2D.GraphicsPath triangle = new System.Drawing.Drawing2D.GraphicsPath();
            int pos = CalculateTickPosition(Value);
            Point LeftTop    = new Point(pos - KTraingleHalfWidth, mNameLabel.Height);
            Point Top        = new Point(pos, mNameLabel.Height - KTraingleHeight);
            Point RightBottom= new Point(pos + KTraingleHalfWidth, mNameLabel.Height);
            triangle.AddLine(LeftTop, Top);
            triangle.AddLine(Top, RightBottom);
            triangle.AddLine(RightBottom, LeftTop);

            Brush scalebrush = new SolidBrush(Color.DarkGray);
            g.FillPath(scalebrush, triangle);

            triangle.Dispose();
            scalebrush.Dispose();
        }

        /// <summary>
        /// Drag look: a white label, a BorderColor border and a 2 px vertical line across the label
        /// at the value's position.
        /// </summary>
        private void DrawBorderAndPostionIndicater(Graphics g)
        {
            DrawBorder(mBorderColor);
            mNameLabel.BackColor = Color.White;

            int pos = CalculateTickPosition(Value);
            Pen pen = new Pen(mBorderColor, 2);
            Point top = new Point(pos, 0);
            Point bottom = new Point(pos, mNameLabel.Height);
            g.DrawLine(pen, top, bottom);
            pen.Dispose();
        }


        /// <summary>
        /// Maps a value to an x offset in the label: its fraction of SliderMinimum..SliderMaximum,
        /// clamped to 0..1, times the label width. Example: range 0..1000, value 250 and width 80
        /// give 20. An empty or reversed range gives 0.
        /// </summary>
        private int CalculateTickPosition(decimal value)
        {
            decimal delta = 0.0M;
            if (SliderMaximum > SliderMinimum)
            {
                delta = (value - SliderMinimum)/(SliderMaximum - SliderMinimum);
            }

            if (delta < 0.0M)
            {
                delta = 0.0M;
            }
            else if (delta > 1.0M)
            {
                delta = 1.0M;
            }

            return (int)((double)delta * mNameLabel.Width);
        }

        private void UpdateLabelState()
        {
            // Sets the look for where the cursor is now. Outside gives MouseLeave. Inside restores
            // the cursor saved on enter, shows the hover look and restarts the poll timer. A
            // disabled control is left unchanged.
            if (this.Enabled)
            {
                Point point = this.PointToClient(Control.MousePosition);
                if (!this.ClientRectangle.Contains(point))
                {
                    mLabelState = LabelState.MouseLeave;
                    mNameLabel.Invalidate();
                    Invalidate();
                }
                else
                {
                    mLabelState = LabelState.MouseEnter;
                    Cursor = mOldCursor;
                    mNameLabel.Invalidate();
                    DeactiveTimer();
                    SetupNewTimer();
                }
            }
        }



        /// <summary>
        /// Wraps a Value change in KeyboardPreChanged and KeyboardPostChanged, which fire even when
        /// Value ends up unchanged.
        /// </summary>
        private void SetValue(decimal val)
        {
            OnKeyboardPreChanged(new System.EventArgs());
            Value = val;
            OnKeyboardPostChanged(new System.EventArgs());
        }

        
        /// <summary>
        /// Hook the up-down calls before it parses its typed text; the base implementation does
        /// nothing.
        /// </summary>
        protected virtual void ParseEditText()
        {
            //do nothing
        }

        /// <summary>
        /// Formats numbers for the up-down's display with DecimalPlaces digits. An override that
        /// returns null or empty lets the up-down use its own formatting.
        /// </summary>
        protected virtual string GetNumberText(decimal num)
        {
            return NumberToStringHelper.GetStringFromNumber(num, DecimalPlaces);
        }


        /// <summary>
        /// Keeps the width without the unit and resizes the whole control by the unit's measured
        /// width. Example: 160 px without the unit and a unit measuring 20 px give 180.
        /// </summary>
        private void UpdateUnitWidth()
        {
            mUnitWidth = MeasureTextLength(mUnit);
            this.Width = mUnitWidth + mWidthWithoutUnit;
        }

        /// <summary>
        /// Sizes the control so the label fits its text. The up-down's share follows from
        /// NameLabelPercentage but is held between 50 and 100 px, and the percentage is recomputed
        /// when clamped. Example: 60 px of text plus 4 gives 64, and 64 / 0.4 = 160 with a 96 px
        /// up-down, inside the bounds. 96 px of text gives 100 / 0.4 = 250 and a 150 px up-down, so
        /// the width becomes 200 and the percentage 0.5. Percentages below 0.1 skip sizing.
        /// </summary>
        private void AdjustNameLabelWidth()
        {
            if (mNameLabelPercentage < 0.1f)
            {
                return;
            }

            int labelWidth = MeasureTextLength(mNameLabel.Text);
           labelWidth += 4; // add 4 pixels to make enough room for the biggest glyph E, like "Ea"
            
            int sbWidth = (int)(labelWidth / this.NameLabelPercentage);

            int upDownWidth = (int)(sbWidth * (1.0f - this.NameLabelPercentage));

            if (upDownWidth < NumericSlider.kMinimumUpDownWidth)
            {
                sbWidth = labelWidth + NumericSlider.kMinimumUpDownWidth;
                mNameLabelPercentage = (float)labelWidth / (float)(sbWidth);
            }
            
            if (upDownWidth > NumericSlider.kMaximumUpDownWidth)
            {
                sbWidth = labelWidth + NumericSlider.kMaximumUpDownWidth;
                mNameLabelPercentage = (float)labelWidth / (float)(sbWidth);
            }
            
            WidthWithoutUnit = sbWidth;
            this.Width = this.WidthWithoutUnit + mUnitWidth;
            
            // Parents that lay out IAutoLayoutControl children get the new width plus both margins
            // as the size hint.
            if (null != this.Parent && this.Parent is IAutoLayoutControl)
            {
                SizeHintWidth = WidthWithoutUnit + mUnitWidth + this.MarginLeft + this.MarginRight;
            }
        }

        private int MeasureTextLength(string text)
        {
            Size textSize = TextRenderer.MeasureText(text, this.Font);
            return textSize.Width;
        }


        /// <summary>
        /// Creates and adds the label and up-down, attaches the meta tip and the auto-layout helper
        /// that backs the IAutoLayoutControl members, and selects DPI scaling, which drives
        /// ScaleControl.
        /// </summary>
        private void InitializeComponent()
        {
            this.mNameLabel = new System.Windows.Forms.Label();
            this.mNumericUpDown = new SliderNumericUpDown(this);

            ((System.ComponentModel.ISupportInitialize)(this.mNumericUpDown)).BeginInit();

            this.SuspendLayout();

            this.Controls.Add(this.mNumericUpDown);
            this.Controls.Add(this.mNameLabel);
            this.Name = "SliderButton";

            ((System.ComponentModel.ISupportInitialize)(this.mNumericUpDown)).EndInit();

            MetaTip.AttachMetaTip(this);
            mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, true);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region IAutoLayoutControl Members

        /// <summary>
        /// This and the following auto-layout members pass straight through to the
        /// AutoLayoutControl helper.
        /// </summary>
        public bool ShowControl
        {
            get
            {
                return mAutoLayoutControl.ShowControl;
            }
            set
            {
                mAutoLayoutControl.ShowControl = value;
            }
        }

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
            get
            {
                return mAutoLayoutControl.MarginLeft;
            }
            set
            {
                // With AutoSize, the size hint is the control width plus both margins, refreshed
                // whenever a horizontal margin changes.
                mAutoLayoutControl.MarginLeft = value;
                if (this.AutoSize)
                {
                    SizeHintWidth = this.Width + this.MarginRight + value;
                }
            }
        }

        public int MarginRight
        {
            get
            {
                return mAutoLayoutControl.MarginRight;
            }
            set
            {
                mAutoLayoutControl.MarginRight = value;
                if (this.AutoSize)
                {
                    SizeHintWidth = this.Width + this.MarginLeft + value;
                }
            }
        }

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

        /// <summary>
        /// Overridden only to carry designer attributes that make AutoSize visible and serialized,
        /// with a default of false.
        /// </summary>
        [DefaultValue(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        /// <summary>
        /// Text the hover tooltip shows; null or empty turns the tooltip off.
        /// </summary>
        [Localizable(true)]
        public string ToolTipContent
        {
            get
            {
                return mToolTipContent;
            }
            set
            {
                mToolTipContent = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string NumericText
        {
            // Raw text of the up-down box.
            get
            {
                return mNumericUpDown.Text;
            }
            set
            {
                mNumericUpDown.Text = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int UnitWidth
        {
            get
            {
                return mUnitWidth;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string Unit
        {
            get
            {
                return mUnit;
            }
            set
            {
                // Changing the unit re-measures it, resizes the control and repaints; assigning
                // the same string does nothing.
                if (mUnit != value)
                {
                    mUnit = value;
                    UpdateUnitWidth();
                    Refresh();
                }
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }


        public decimal Maximum
        {
            get
            {
                return mMaximum;
            }
            set
            {
                // Besides keeping Minimum at or below Maximum, the setter keeps Maximum - Minimum
                // within decimal range: for a positive maximum, Minimum is raised to at least
                // Maximum - decimal.MaxValue. The up-down gets the new bound, and Value is clamped
                // into the range, which may raise ValueChanged.
                if (mMaximum != value)
                {
                    mMaximum = value;
                    if (this.Minimum > mMaximum)
                    {
                        this.Minimum = mMaximum;
                    }
                    else
                    {
                        decimal max;
                        if (mMaximum > 0)
                        {
                            // Example: Maximum 1000 puts the floor at 1000 - decimal.MaxValue, so
                            // a Minimum of decimal.MinValue is raised to that floor.
                            max = mMaximum - decimal.MaxValue;
                        }
                        else
                        {
                            max = decimal.MinValue;
                        }
                        if (this.Minimum < max)
                        {
                            this.Minimum = max;
                        }
                    }
                    mNumericUpDown.Maximum = mMaximum;
                    this.Value = LimitValue(this.Value);
                }
            }
        }


        public decimal Minimum
        {
            get
            {
                return mMinimum;
            }
            set
            {
                // Mirror of Maximum: Maximum follows a larger Minimum, and for a negative minimum
                // Maximum is capped at Minimum + decimal.MaxValue so the span fits a decimal.
                // Example: Minimum -1 caps Maximum at decimal.MaxValue - 1.
                if (mMinimum != value)
                {
                    mMinimum = value;
                    if (this.Maximum < mMinimum)
                    {
                        this.Maximum = mMinimum;
                    }
                    else
                    {
                        decimal min;
                        if (mMinimum < 0)
                        {
                            min = mMinimum - decimal.MinValue;
                        }
                        else
                        {
                            min = decimal.MaxValue;
                        }
                        if (this.Maximum > min)
                        {
                            this.Maximum = min;
                        }
                    }
                    mNumericUpDown.Minimum = mMinimum;
                    this.Value = LimitValue(this.Value);
                }
            }
        }

        /// <summary>
        /// Lower end of the range the drag indicator maps over. The setter clamps into
        /// Minimum..Maximum, pushes SliderMaximum up if needed, and turns UseSliderMinimum on even
        /// when the value equals the stored one.
        /// </summary>
        public decimal SliderMinimum
        {
            get
            {
                if (!mUseSliderMinimum)
                {
                    return this.mMinimum;
                }
                return this.mSliderMinimum;
            }
            set
            {
                if (mSliderMinimum != value)
                {
                    if (value < this.Minimum)
                    {
                        value = this.Minimum;
                    }
                    else if (value > this.Maximum)
                    {
                        value = this.Maximum;
                    }
                    mSliderMinimum = value;

                    if (this.SliderMaximum < mSliderMinimum)
                    {
                        this.SliderMaximum = mSliderMinimum;
                    }
                }
                mUseSliderMinimum = true;
            }
        }


        /// <summary>
        /// Upper end of the indicator range, with the same clamping. Example: with range 0..100,
        /// setting 150 stores 100.
        /// </summary>
        public decimal SliderMaximum
        {
            get
            {
                if (!mUseSliderMaximum)
                {
                    return this.mMaximum;
                }
                return this.mSliderMaximum;
            }
            set
            {
                if (mSliderMaximum != value)
                {
                    if (value > this.Maximum)
                    {
                        value = this.Maximum;
                    }
                    else if (value < this.Minimum)
                    {
                        value = this.Minimum;
                    }
                    mSliderMaximum = value;

                    if (this.SliderMinimum > mSliderMaximum)
                    {
                        this.SliderMinimum = mSliderMaximum;
                    }
                }
                mUseSliderMaximum = true;
            }
        }

        public bool UseSliderMinimum
        {
            get
            {
                return mUseSliderMinimum;
            }
            set
            {
                mUseSliderMinimum = value;
            }
        }


        public bool UseSliderMaximum
        {
            get
            {
                return mUseSliderMaximum;
            }
            set
            {
                mUseSliderMaximum = value;
            }
        }

        /// <summary>
        /// Clamped to Minimum..Maximum. A real change raises ValueChanged and repaints and, unless
        /// the control is indeterminate, copies the value into the up-down, whose change handler
        /// writes back here and stops because the value matches. While indeterminate, even an
        /// unchanged value raises ValueChanged.
        /// </summary>
        public decimal Value
        {
            get
            {
                return mValue;
            }
            set
            { 
                decimal val = LimitValue(value);
                if (mValue != val)
                {
                    mValue = val;
                    OnValueChanged(new EventArgs());
                    mNameLabel.Invalidate();
                    Invalidate();
                    if (!mIndeterminate)
                    { 
                        mNumericUpDown.Value = mValue;
                    }
                }
               else if ( mIndeterminate)
               {
                    OnValueChanged(EventArgs.Empty);
               }
            }
        }

        public decimal Increment
        {
            get
            {
                return mIncrement;
            }
            set
            {
                // A negative step throws; zero is accepted and makes drags change nothing.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Increment");
                }
                mIncrement = value;
                mNumericUpDown.Increment = mIncrement;
            }
        }

        public decimal SpeedUp
        {
            get
            {
                return mSpeedUp;
            }
            set
            {
                // Values below 1 are stored as 1, so Shift never slows a drag.
                if (value < 1)
                {
                    mSpeedUp = 1;
                }
                else
                {
                    mSpeedUp = value;
                }
            }
        }

        public decimal SlowDown
        {
            get
            {
                return mSlowDown;
            }
            set
            {
                // Values outside 0..1 are stored as 1, in which case Ctrl leaves the drag speed
                // unchanged.
                if (value < 0 || value > 1)
                {
                    mSlowDown = 1;
                }
                else
                {
                    mSlowDown = value;
                }
            }
        }

        public int PixelSnap
        {
            get
            {
                return mPixelSnap;
            }
            set
            {
                // Values below 1 are rejected because drag moves divide by this; assigning the
                // current value skips the check.
                if (mPixelSnap != value)
                {
                    if (value <= 0)
                    {
                        throw new ArgumentOutOfRangeException("PixelSnap");
                    }
                    mPixelSnap = value;
                }
            }
        }

        public LeftRightAlignment UpDownAlign
        {
            get
            {
                return this.mUpDownAlign;
            }
            set
            {
                this.mUpDownAlign = value;
                mNumericUpDown.UpDownAlign = mUpDownAlign;
            }
        }


        public int DecimalPlaces
        {
            get
            {
                return mDecimalPlaces;
            }
            set
            {
                // Accepts 0..99; the value is passed to the up-down and used by GetNumberText.
                if (value < 0 || value > 99)
                {
                    throw new ArgumentOutOfRangeException("DecimalPlaces");
                }
                mDecimalPlaces = value;
                mNumericUpDown.DecimalPlaces = mDecimalPlaces;
            }
        }

        public bool Indeterminate
        {
            get
            {
                return mIndeterminate;
            }

            set
            {
                // Entering the indeterminate state blanks the up-down text, and leaving it shows
                // Value formatted by GetNumberText. The up-down's own flag is updated on every
                // set.
                if (mIndeterminate != value)
                {
                    mIndeterminate = value;
                    if (null != mNumericUpDown)
                    {
                        if (mIndeterminate)
                        {
                            mNumericUpDown.Text = string.Empty;
                        }
                        else
                        {
                            mNumericUpDown.Text = GetNumberText(Value);
                        }
                    }
                }

                mNumericUpDown.Indeterminate = value;
            }
        }

        [Localizable(true)]
        public float NameLabelPercentage
        {
            get
            {
                return mNameLabelPercentage;
            }
            set
            {
                // Share of the width without the unit that the label takes, from 0 to 1; a change
                // re-runs layout. AdjustNameLabelWidth may overwrite it.
                if (mNameLabelPercentage != value)
                {
                    if (value < 0.0f || value > 1.0f)
                    {
                        throw new ArgumentException("Invalid value. Valid values are from 0 to 1.");
                    }
                    mNameLabelPercentage = value;
                    this.PerformLayout();
                }
            }
        }


        public Color BorderColor
        {
            get
            {
                return mBorderColor;
            }
            set
            {
                mBorderColor = value;
                Invalidate();
            }
        }

        public ContentAlignment NameLabelTextAlign
        {
            get
            {
                return mNameLabel.TextAlign;
            }
            set
            {
                mNameLabel.TextAlign = value;
            }
        }

        public HorizontalAlignment NumericUpDownTextAlign
        {
            get
            {
                return mNumericUpDown.TextAlign;
            }
            set
            {
                mNumericUpDown.TextAlign = value;
            }
        }


        public bool NumericUpDownFocused
        {
            get
            {
                return mNumericUpDown.Focused;
            }
        }

        public bool FreezePainting
        {
            get
            {
                return mPaintFrozen > 0;
            }
            set
            {
                // A nestable redraw freeze. The first true turns WM_SETREDRAW off; the matching
                // last false turns it back on and invalidates the control and its children. A true
                // while the handle is missing or the control is hidden is not counted, and a false
                // with no freeze pending is ignored.
                if (value && this.IsHandleCreated && this.Visible)
                {
                    if (mPaintFrozen++ == 0)
                    {
                        Win32.SendMessage(this.Handle, Win32.WM_SETREDRAW, 0, 0);
                    }
                }
                if (!value)
                {
                    if (mPaintFrozen == 0)
                    {
                        return;
                    }
                    if (--mPaintFrozen == 0)
                    {
                        Win32.SendMessage(this.Handle, Win32.WM_SETREDRAW, 1, 0);
                        this.Invalidate(true);
                    }
                }
            }
        }

        public Bitmap Icon
        {
            get
            {
                return mIcon;
            }
            set
            {
                // A null assignment is ignored and keeps the current icon.
                if (value != null && value != mIcon)
                {
                    mIcon = value;
                }
            }
        }

        public bool HasImageIcon
        {
            get
            {
                return mHasImageIcon;
            }
            set
            {
                // Switching to the icon empties the label text so only the icon shows, and
                // switching back restores Text plus the suffix. DoLayout then sizes the label to a
                // square plus IconRightSpace.
                mHasImageIcon = value;
                if (mHasImageIcon)
                {
                    mNameLabel.Text = string.Empty;
                }
                else
                {
                    mNameLabel.Text = this.Text + StringTable.NumericSliderTextSuffix;
                }
                mNameLabel.Invalidate();
                mNameLabel.Update();
            }
        }

        public int IconRightSpace
        {
            get
            {
                return mIconRightSpace;
            }
            set
            {
                // A change here does not lay the control out again by itself; the new gap applies
                // at the next DoLayout.
                if (mIconRightSpace != value)
                {
                    mIconRightSpace = value;
                }
            }
        }

        public virtual string GetTip()
        {
            // Returns no tip text unless a subclass overrides it.
            return string.Empty;
        }


        private int WidthWithoutUnit
        {
            get
            {
                return this.mWidthWithoutUnit;
            }
            set
            {
                // Setting it also resizes the control to this width plus the unit width.
                this.mWidthWithoutUnit = value;
                this.Width = mWidthWithoutUnit + mUnitWidth;
            }
        }

        public void BeginInit()
        {
            // DoLayout does nothing until EndInit, which then lays the control out once.
            mInitializing = true;
        }

        public void EndInit()
        {
            mInitializing = false;
            this.PerformLayout();
        }

        /// <summary>
        /// Hover state that NameLabelPaint draws: plain, dragging with a position line, or hovered
        /// with a triangle marker.
        /// </summary>
        private enum LabelState
        {
            MouseLeave,
            MouseDrag,
            MouseEnter
        }
    }
}

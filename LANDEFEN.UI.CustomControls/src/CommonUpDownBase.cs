/*
 * Implements an abstract spin-control base: a container holding a borderless nested TextBox
 * subclass for editing and a two-half button strip, which DoLayout places side by side and OnPaint
 * frames. Mouse events from both children are mapped into the container's coordinates and
 * re-raised on it. Click and double click are synthesized on mouse-up, and only when the release
 * lands on the same window. Button presses, held-button timer ticks, intercepted Up/Down keys and
 * wheel notches all end in the abstract UpButton or DownButton, bracketed by
 * StartUpDownButtonPress and FinishUpDownButtonPress. Text typed into the editor marks a pending
 * user edit; Return, focus loss or the Text setter pass it to ValidateEditText, while Escape
 * during an edit or a locale change calls UpdateEditText.
 */
namespace LANDEFEN.UI.CustomControls {
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Security;
    using System.Security.Permissions;
    using Microsoft.Win32;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using System.Runtime.InteropServices;
    using System;
    
    
    /// <summary>
    /// Implements the basic functionality required by an up-down control.
    /// </summary>
    [
    ComVisible(true),
    ClassInterface(ClassInterfaceType.AutoDispatch)
    ]
    abstract public class CommonUpDownBase : ContainerControl {
        /// <summary>
        /// Copied into mInterceptArrowKeys by InitializeComponent, so arrow-key stepping is on
        /// unless InterceptArrowKeys is later set false.
        /// </summary>
        private static readonly bool DefaultInterceptArrowKeys = true;
        
        /// <summary>
        /// Initial value of mBorderStyle; changing the border style rebuilds the window handle,
        /// since CreateParams reads it.
        /// </summary>
        private const BorderStyle DefaultBorderStyle = BorderStyle.Fixed3D;
        /// <summary>
        /// Width given to the button strip when it is first sized; DoLayout later sizes it by
        /// kUpDownButtonWidth, which has the same value.
        /// </summary>
        private const int DefaultButtonsWidth = 16;
        private const int DefaultControlWidth = 120;
        /// <summary>
        /// Delay in milliseconds before the first auto-repeat step of a held button; TimerHandler
        /// shrinks it to 70% after each tick.
        /// </summary>
        private const int DefaultTimerInterval = 500;
        /// <summary>
        /// Lines per wheel notch used by OnMouseWheel when the system scroll-lines setting is -1.
        /// </summary>
        private const int DefaultWheelScrollLinesPerPage = 1;
        /// <summary>
        /// Thickness in pixels of each themed border strip drawn by OnPaint under visual styles.
        /// </summary>
        private const int ThemedBorderWidth = 1;
        private const LeftRightAlignment DefaultUpDownAlign = LeftRightAlignment.Right;
        /// <summary>
        /// Handled in WndProc to move focus into the editor.
        /// </summary>
        private const int WM_SETFOCUS = 0x0007;
        /// <summary>
        /// Routed in WndProc past the base class's handler.
        /// </summary>
        private const int WM_KILLFOCUS = 0x0008;
        /// <summary>
        /// Width of the button strip and of both painted buttons; DoLayout subtracts it from the
        /// editor's width.
        /// </summary>
        private const int kUpDownButtonWidth = 16;
        
        /// <summary>
        /// Keys into the Events list for the two press events; each object is distinct, so handlers
        /// for Start and Finish never mix.
        /// </summary>
        private static readonly object msStartUpDownButtonPress = new object();
        private static readonly object msFinishUpDownButtonPress = new object();
        
        /// <summary>
        /// Identifies a button half; values are cast to int for UpDownEventArgs and compared back
        /// in OnUpDownButtonUpDown, where None steps nothing.
        /// </summary>
        internal enum ButtonID {
            None = 0x00,
            Up = 0x01,
            Down = 0x02
        }
        
        /// <summary>
        /// Text box hosted inside the control; it forwards focus and mouse activity to the owning
        /// CommonUpDownBase and decides which keys it keeps for editing.
        /// </summary>
        internal class UpDownEditor : TextBox {
            
            /// <summary>
            /// Runs once, before the type is first used, registering the editor type with
            /// MessageFilter before any editor is built.
            /// </summary>
            static UpDownEditor() {
                MessageFilter.RegisterFocusType(typeof(CommonUpDownBase.UpDownEditor), false);
            }
            
            /// <summary>
            /// Set by a left double-click in OnMouseDown so that the following OnMouseUp raises
            /// DoubleClick on the parent instead of Click; then cleared.
            /// </summary>
            private bool mDoubleClickFired;
            
            private CommonUpDownBase mParent;

            /// <summary>
            /// Starts true and is set true again by Return; any key pressed without Ctrl sets it
            /// false. While it is false, Ctrl+Z and Ctrl+Y are kept as input keys.
            /// </summary>
            private bool mEntered = true;

            internal UpDownEditor(CommonUpDownBase parent) {
                // Fixed width and height keep the editor from sizing itself; DoLayout sets its
                // bounds.
                this.SetStyle(ControlStyles.FixedWidth | ControlStyles.FixedHeight, true);
                this.SetStyle(ControlStyles.Selectable, false);
                mParent = parent;
            }
            
            /// <summary>
            /// Makes the editor the parent's active control and raises the parent's GotFocus; the
            /// base is not called, so the editor's own GotFocus event is not raised here.
            /// </summary>
            protected override void OnGotFocus(EventArgs e) {
                if (mParent != null) {
                    mParent.ActiveControl = this;
                    mParent.OnGotFocus(e);
                }
            }

            /// <summary>
            /// Passes focus loss to the parent's OnLostFocus, which validates a pending user edit.
            /// </summary>
            protected override void OnLostFocus(EventArgs e) {
                if (mParent != null) {
                    mParent.OnLostFocus(e);
                }
            }
            
            /// <summary>
            /// Decides which keys go to the text box as input rather than to dialog processing;
            /// curr is keyData with Ctrl, Shift and Alt stripped, and ctrl records whether Ctrl was
            /// held.
            /// </summary>
            protected override bool IsInputKey(Keys keyData) {
                Keys curr = keyData;
                bool ctrl = ((curr & Keys.Control) != 0);
                curr &= ~Keys.Control;
                curr &= ~Keys.Shift;
                curr &= ~Keys.Alt;

                // Ctrl+Z and Ctrl+Y count as input only after some non-Ctrl key has been pressed
                // since the last Return.
                if (!mEntered) {
                    if (ctrl && (curr == Keys.Z || curr == Keys.Y)) {
                        return true;
                    }
                }
                // Return resets mEntered and is left to dialog processing, where the parent's
                // ProcessDialogKey validates a pending edit.
                if (curr == Keys.Return) {
                    mEntered = true;
                    return false;
                }
                // Any key without Ctrl, including one rejected further down, ends the after-Return
                // state.
                if (!ctrl) {
                    mEntered = false;
                }
                if (curr == Keys.Delete || curr == Keys.Back) {
                    return true;
                }
                // k keeps the modifier bits, so any key with Shift, Ctrl or Alt held lies above
                // every range tested here and is judged by the checks that follow.
                int k = unchecked((int)(long)keyData);
                if ((k >= 0x60 && k <= 0x6F) || (k >= 0xBA && k <= 0xE2) || (k >= 0x30 && k <= 0x39)) {
                    return true;
                }
                // Ctrl+A too: Mono's text box selects all only once the key reaches it.
                if (ctrl && 
                    (curr == Keys.A || 
                     curr == Keys.C || 
                     curr == Keys.V || 
                     curr == Keys.X)) {
                    return true;
                }
                // Any other key is input if the parent's IsInputKey accepts it (such as
                // intercepted Up and Down, or Space) or if the TextBox base accepts it.
                if ((mParent != null && mParent.IsInputKey(keyData)) || 
                    base.IsInputKey(keyData)) {
                    return true;
                }
                
                return false;
            }
            
            /// <summary>
            /// A left double-click selects all of the editor's text and is flagged for OnMouseUp.
            /// The press is then raised on the parent with coordinates mapped into the parent's
            /// client area; the base is not called.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e) {
                if (e.Clicks == 2 && e.Button == MouseButtons.Left) {
                    mDoubleClickFired = true;
                    this.SelectAll();
                }
                mParent.OnMouseDown(mParent.TranslateMouseEvent(this, e));
            }
            
            protected override void OnMouseUp(MouseEventArgs e) {
                
                // The release point in screen coordinates decides whether the button was released
                // over this window.
                Point p = e.Location;
                p = this.PointToScreen(p);
                MouseEventArgs translated = mParent.TranslateMouseEvent(this, e);
                
                if (e.Button == MouseButtons.Left) {
                    // Click or DoubleClick reaches the parent only if Win32.WindowFromPoint
                    // reports the editor's own handle at the release point; releasing after
                    // dragging elsewhere raises only MouseUp.
                    if (Win32.WindowFromPoint(p) == this.Handle) {
                        if (!mDoubleClickFired) {
                            mParent.OnClick(translated);
                            mParent.OnMouseClick(translated);
                        }
                        else {
                            mDoubleClickFired = false;
                            mParent.OnDoubleClick(translated);
                            mParent.OnMouseDoubleClick(translated);
                        }
                    }
                    // Cleared on every left release, so a double-click released off the editor
                    // does not turn the next click into a double-click.
                    mDoubleClickFired = false;
                }
                mParent.OnMouseUp(translated);
            }
        }
        
        /// <summary>
        /// Two stacked spin buttons drawn in one control: the upper half steps up and the lower
        /// half steps down. A held press repeats through a timer, and each step is reported through
        /// UpDownClick.
        /// </summary>
        internal class UpDownButtons : Control {
            /// <summary>
            /// Window class-style flag toggled in CreateParams.
            /// </summary>
            private const int CS_DBCLICK = 8;
            
            /// <summary>
            /// True between a left press and its release; if a second press arrives first, it gets
            /// a FinishUpDownButtonPress so that Start and Finish events stay paired.
            /// </summary>
            private bool mMousePressed;

            private CommonUpDownBase mParent;
            
            private bool mDoubleClickFired;
            
            /// <summary>
            /// Created on demand by StartTimer and disposed by StopTimer, so it is null whenever no
            /// press is repeating.
            /// </summary>
            private Timer mTimer;
            
            /// <summary>
            /// Current repeat delay in milliseconds, reset to DefaultTimerInterval by StartTimer.
            /// </summary>
            private int mTimerInterval;
            
            /// <summary>
            /// The half where the press began; it stays fixed while the mouse is captured, even
            /// when the pointer leaves that half.
            /// </summary>
            private ButtonID mCaptured;
            
            /// <summary>
            /// The half under the pointer, used to pick the hot visual style when painting.
            /// </summary>
            private ButtonID mMouseOver;
            
            /// <summary>
            /// The half drawn pressed; it equals mCaptured while the pointer is inside that half
            /// and is None when the pointer is outside.
            /// </summary>
            private ButtonID mPushed;
            
            /// <summary>
            /// Raised once per step with the pushed ButtonID; the parent subscribes
            /// OnUpDownButtonUpDown.
            /// </summary>
            public event UpDownEventHandler UpDownClick;
            
            internal UpDownButtons(CommonUpDownBase parent) {
                // Opaque because OnPaint draws the whole area; standard double-click handling is
                // off, and double clicks are read from e.Clicks in OnMouseDown instead.
                SetStyle(ControlStyles.Opaque | ControlStyles.FixedWidth | ControlStyles.FixedHeight, true);
                SetStyle(ControlStyles.Selectable, false);
                SetStyle(ControlStyles.StandardDoubleClick, false);
                mParent = parent;
                TabStop = false;
            }
            
            protected override CreateParams CreateParams {
                get {
                    CreateParams cp = base.CreateParams;
                    // XOR toggles the CS_DBCLICK bit of the class style inherited from the base.
                    cp.ClassStyle = (cp.ClassStyle ^ CS_DBCLICK);
                    return cp;
                }
            }
            
            /// <summary>
            /// Chooses the half from the press height: with a height of 20, h is 10, so Y values 0
            /// to 9 press Up and 10 or more press Down.
            /// </summary>
            private void BeginButtonPress(MouseEventArgs e) {
                int h = Size.Height / 2;
                if (e.Y < h) {
                    mPushed = mCaptured = ButtonID.Up;
                    Invalidate();
                }
                else {
                    mPushed = mCaptured = ButtonID.Down;
                    Invalidate();
                }
                // Capture keeps mouse moves and the release coming here even when the pointer
                // leaves the strip.
                Capture = true;
                // One step fires at once; StartTimer then begins the auto-repeat.
                OnUpDown(new UpDownEventArgs((int)mPushed));
                StartTimer();
            }
            
            /// <summary>
            /// Clears the pressed state, stops repeating and releases capture; called on left
            /// release and when TimerHandler finds that capture was lost.
            /// </summary>
            private void EndButtonPress() {
                mPushed = mCaptured = ButtonID.None;
                StopTimer();
                Capture = false;
                Invalidate();
            }
            
            protected override void OnMouseDown(MouseEventArgs e) {
                if (e.Button == MouseButtons.Left) {
                    // A press that arrives while the previous one is still open closes that press
                    // with FinishUpDownButtonPress before the new Start.
                    if (mMousePressed) {
                        mParent.OnFinishUpDownButtonPress(EventArgs.Empty);
                    }
                    mParent.OnStartUpDownButtonPress(EventArgs.Empty);
                    BeginButtonPress(e);
                    mMousePressed = true;
                }
                if (e.Clicks == 2 && e.Button == MouseButtons.Left) {
                    mDoubleClickFired = true;
                }
                // Focus goes to the parent, whose WndProc passes it on to the editor, so typing
                // can continue after a button is clicked.
                if (mParent != null) {
                    mParent.Focus();
                }
                mParent.OnMouseDown(mParent.TranslateMouseEvent(this, e));
            }
            
            /// <summary>
            /// Clears hover so neither button stays drawn hot, then forwards MouseLeave to the
            /// parent.
            /// </summary>
            protected override void OnMouseLeave(EventArgs e) {
                mMouseOver = ButtonID.None;
                Invalidate();
                mParent.OnMouseLeave(e);
            }
            
            protected override void OnMouseMove(MouseEventArgs e) {
                Rectangle r;
                // While captured, r is the captured half. Leaving it stops the repeat and draws
                // the button released; coming back restarts the timer at the full delay and draws
                // it pressed again.
                if (Capture) {
                    r = ClientRectangle;
                    r.Height /= 2;
                    if (mCaptured == ButtonID.Down) {
                        r.Y += r.Height;
                    }
                    if (r.Contains(e.X, e.Y)) {
                        if (mPushed != mCaptured) {
                            StartTimer();
                            mPushed = mCaptured;
                            Invalidate();
                        }
                    }
                    else if (mPushed != ButtonID.None) {
                        StopTimer();
                        mPushed = ButtonID.None;
                        Invalidate();
                    }
                }
                // Hover tracking runs whether or not a press is active; tr is the upper half and
                // br starts at the middle.
                Rectangle tr = ClientRectangle;
                Rectangle br = ClientRectangle;
                tr.Height /= 2;
                br.Y += br.Height/2;
                // A pointer on neither half leaves mMouseOver unchanged.
                if (tr.Contains(e.X, e.Y)) {
                    mMouseOver = ButtonID.Up;
                    Invalidate();
                }
                else if (br.Contains(e.X, e.Y)) {
                    mMouseOver = ButtonID.Down;
                    Invalidate();
                }
                // After hover tracking, the move is re-raised on the parent with mapped
                // coordinates.
                mParent.OnMouseMove(mParent.TranslateMouseEvent(this, e));
            }
            
            protected override void OnMouseUp(MouseEventArgs e) {
                // The release ends the press before any click handling; FinishUpDownButtonPress
                // fires only if a press was open.
                if (e.Button == MouseButtons.Left) {
                    EndButtonPress();
                    if (mMousePressed) {
                        mParent.OnFinishUpDownButtonPress(EventArgs.Empty);
                        mMousePressed = false;
                    }
                }
                Point p = new Point(e.X, e.Y);
                p = PointToScreen(p);
                MouseEventArgs translated = mParent.TranslateMouseEvent(this, e);
                if (e.Button == MouseButtons.Left) {
                    // Click or DoubleClick goes to the parent only when the release lands on this
                    // strip's own window.
                    if (Win32.WindowFromPoint(p) == Handle) {
                        if (!mDoubleClickFired) {
                            mParent.OnClick(translated);
                            mParent.OnMouseClick(translated);
                        }
                        else {
                            mDoubleClickFired = false;
                            mParent.OnDoubleClick(translated);
                            mParent.OnMouseDoubleClick(translated);
                        }
                    }
                    mDoubleClickFired = false;
                }
                mParent.OnMouseUp(translated);
            }
            
            protected override void OnPaint(PaintEventArgs e) {
                // Each button gets the floor half of the height, so for an odd height one row at
                // the bottom is left uncovered.
                int h = ClientSize.Height / 2;
                // With visual styles, both halves are drawn by one renderer whose element is
                // switched between Up and Down parts in disabled, pressed, hot or normal state.
                if (Application.RenderWithVisualStyles) {
                    VisualStyleRenderer vsr = new VisualStyleRenderer(mMouseOver == ButtonID.Up ? 
                        VisualStyleElement.Spin.Up.Hot : VisualStyleElement.Spin.Up.Normal);
                    if (!Enabled) {
                        vsr.SetParameters(VisualStyleElement.Spin.Up.Disabled);
                    }
                    else if (mPushed == ButtonID.Up) {
                        vsr.SetParameters(VisualStyleElement.Spin.Up.Pressed);
                    }
                    vsr.DrawBackground(e.Graphics, new Rectangle(0, 0, kUpDownButtonWidth, h));
                    if (!Enabled) {
                        vsr.SetParameters(VisualStyleElement.Spin.Down.Disabled);
                    }
                    else if (mPushed == ButtonID.Down) {
                        vsr.SetParameters(VisualStyleElement.Spin.Down.Pressed);
                    }
                    else {
                        vsr.SetParameters(mMouseOver == ButtonID.Up ? 
                            VisualStyleElement.Spin.Down.Hot : VisualStyleElement.Spin.Down.Normal);
                    }
                    vsr.DrawBackground(e.Graphics, new Rectangle(0, h, kUpDownButtonWidth, h));
                }
                else {
                    // Classic drawing: each half is drawn pushed when it is mPushed; otherwise it
                    // is drawn normal or inactive depending on Enabled.
                    ControlPaint.DrawScrollButton(e.Graphics, new Rectangle(0, 0, kUpDownButtonWidth, h), 
                        ScrollButton.Up, (mPushed == ButtonID.Up ? ButtonState.Pushed : 
                        (Enabled ? ButtonState.Normal : ButtonState.Inactive)));
                    ControlPaint.DrawScrollButton(e.Graphics, new Rectangle(0, h, kUpDownButtonWidth, h), 
                        ScrollButton.Down, (mPushed == ButtonID.Down ? ButtonState.Pushed : 
                        (Enabled ? ButtonState.Normal : ButtonState.Inactive)));
                }
                // For an odd height, say 21, h is 10 and (21+1)/2 is 11, so the spare bottom row
                // is filled with the parent's BackColor.
                if (h != (ClientSize.Height + 1) / 2) {
                    using (Pen backPen = new Pen(mParent.BackColor)) {
                        Rectangle rect = ClientRectangle;
                        e.Graphics.DrawLine(backPen, rect.Left, rect.Bottom-1, rect.Right-1, rect.Bottom-1);
                    }
                }
                base.OnPaint(e);
            }
            
            /// <summary>
            /// Raises UpDownClick if anyone is subscribed; used for the first step of a press and
            /// for each timer tick.
            /// </summary>
            protected virtual void OnUpDown(UpDownEventArgs upevent) {
                if (UpDownClick != null) {
                    UpDownClick(this, upevent);
                }
            }
            
            /// <summary>
            /// Calls the parent's OnStartTimer hook first and creates the timer only if none
            /// exists. It always restarts at DefaultTimerInterval, so re-entering the pushed half
            /// starts over at the slow rate.
            /// </summary>
            protected void StartTimer() {
                mParent.OnStartTimer();
                if (mTimer == null) {
                    mTimer = new Timer();
                    mTimer.Tick += new EventHandler(TimerHandler);
                }
                mTimerInterval = DefaultTimerInterval;
                mTimer.Interval = mTimerInterval;
                mTimer.Start();
            }
            
            /// <summary>
            /// Stops, disposes and drops the timer, then calls the parent's OnStopTimer hook; when
            /// there is no timer, it only calls the hook.
            /// </summary>
            protected void StopTimer() {
                if (mTimer != null) {
                    mTimer.Stop();
                    mTimer.Tick -= new EventHandler(TimerHandler);
                    mTimer.Dispose();
                    mTimer = null;
                }
                mParent.OnStopTimer();
            }
            
            /// <summary>
            /// If capture was lost, for example to another window, the press ends instead of
            /// stepping.
            /// </summary>
            private void TimerHandler(Object source, EventArgs args) {
                if (!Capture) {
                    EndButtonPress();
                    return;
                }
                // Each tick cuts the delay to 70% using integer math (500, 350, 245, 171, 119, 83
                // and so on), never below 1 ms, so a held button speeds up.
                mTimerInterval *= 7;
                mTimerInterval /= 10;
                if (mTimerInterval < 1) {
                    mTimerInterval = 1;
                }
                mTimer.Interval = mTimerInterval;
                // mPushed is the half still held; when the pointer is outside it, OnMouseMove has
                // already stopped the timer.
                OnUpDown(new UpDownEventArgs((int)mPushed));
            }
        }
        
        /// <summary>
        /// The container's own double-click flag, for presses on its visible frame; it is separate
        /// from the flags of the two children.
        /// </summary>
        private bool mDoubleClickFired;
        
        private bool mInterceptArrowKeys;

        private BorderStyle mBorderStyle;

        /// <summary>
        /// Backs ChangingText; true while the Text setter writes the editor, so the resulting
        /// TextChanged is not counted as a user edit.
        /// </summary>
        private bool mIsChangingText;
        
        /// <summary>
        /// Side of the control that holds the buttons; for Left, after right-to-left translation,
        /// DoLayout mirrors both rectangles.
        /// </summary>
        private LeftRightAlignment mUpDownAlign;

        /// <summary>
        /// Created in InitializeComponent, which the constructor calls first; properties such as
        /// Text and BackColor forward to the editor.
        /// </summary>
        internal UpDownButtons mUpDownButtons;

        internal UpDownEditor mUpDownEditor;
        
        /// <summary>
        /// Backs UserEdit; it becomes true once the editor's text changes other than through the
        /// Text setter.
        /// </summary>
        private bool mUserEdit;
        
        /// <summary>
        /// Wheel distance not yet turned into steps; it carries fractions of a notch from one wheel
        /// event to the next.
        /// </summary>
        private int mWheelDelta;

        /// <summary>
        /// Initializes a new instance of the CommonUpDownBase class.
        /// </summary>
        public CommonUpDownBase() {
            // The children are built and wired before any style is set. Opaque and ResizeRedraw
            // let OnPaint redraw the frame on every resize, and FixedHeight holds the height that
            // PreferredHeight derives from the font.
            InitializeComponent();
            
            this.SetStyle(ControlStyles.Opaque | 
                          ControlStyles.ResizeRedraw | 
                          ControlStyles.FixedHeight,
                          true);
            // Standard clicks are off because the OnMouseUp overrides here and in both children
            // raise Click and DoubleClick themselves.
            this.SetStyle(ControlStyles.StandardClick, false);
            this.SetStyle(ControlStyles.UseTextForAccessibility, false);
            
        }
        
        /// <summary>
        /// Occurs when the up or down buttons are pressed.
        /// </summary>
        public event EventHandler StartUpDownButtonPress {
            add {
                // Handlers live in the inherited Events list under msStartUpDownButtonPress, and
                // OnStartUpDownButtonPress reads them back from there.
                Events.AddHandler(msStartUpDownButtonPress, value);
            }
            remove {
                Events.RemoveHandler(msStartUpDownButtonPress, value);
            }
        }
        
        /// <summary>
        /// Occurs when the up or down buttons are released.
        /// </summary>
        public event EventHandler FinishUpDownButtonPress {
            add {
                Events.AddHandler(msFinishUpDownButtonPress, value);
            }
            remove {
                Events.RemoveHandler(msFinishUpDownButtonPress, value);
            }
        }
        
        /// <summary>
        /// Gets or sets
        /// a
        /// value indicating whether the container will allow the user to
        /// scroll to any controls placed outside
        /// of its visible boundaries.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool AutoScroll {
            // AutoScroll always reads false and its setter discards the value, so the control
            // never scrolls its two children.
            get {
                return false;
            }
            set {
            }
        }
        
        /// <summary>
        /// Property is not relevant for this class.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public Size AutoScrollMargin {
            get {
                return base.AutoScrollMargin;
            }
            set {
                base.AutoScrollMargin = value;
            }
        }
        
        /// <summary>
        /// Property is not relevant for this class.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public Size AutoScrollMinSize {
            get {
                return base.AutoScrollMinSize;
            }
            set {
                base.AutoScrollMinSize = value;
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the control is automatically resized.
        /// </summary>
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool AutoSize {
            get {
                return base.AutoSize;
            }
            set {
                base.AutoSize = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the background color for the control.
        /// </summary>
        public override Color BackColor {
            get {
                // The editor's color is the visible one, so it is what the getter reports.
                return mUpDownEditor.BackColor;
            }
            set {
                // Both the container and the editor get the color, and the repaint redraws the
                // frame, which OnPaint draws in BackColor.
                base.BackColor = value;
                mUpDownEditor.BackColor = value;
                Invalidate();
            }
        }
        
        /// <summary>
        /// Gets or sets the background image for the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Image BackgroundImage {
            get {
                return base.BackgroundImage;
            }
            set {
                base.BackgroundImage = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the background image layout used for the control. This is not relevant
        /// for this class.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ImageLayout BackgroundImageLayout {
            get {
                return base.BackgroundImageLayout;
            }
            set {
                base.BackgroundImageLayout = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the border style.
        /// </summary>
        [
        Description("UpDownBaseBorderStyleDescr"),
        Category("Appearance"),
        DispId(-504),
        DefaultValue(DefaultBorderStyle)
        ]
        public BorderStyle BorderStyle {
            get {
                return mBorderStyle;
            }
            set {
                // Only a real change rebuilds the handle; CreateParams reads mBorderStyle to
                // choose the non-themed border bits.
                if (mBorderStyle != value) {
                    mBorderStyle = value;
                    RecreateHandle();
                }
            }
        }
        
        /// <summary>
        /// Set by the Text setter around its write. OnTextBoxTextChanged clears it when the change
        /// arrives, so the next change from typing counts as a user edit.
        /// </summary>
        protected bool ChangingText

        {
            get {
                return mIsChangingText;
            }
            set {
                mIsChangingText = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the shortcut menu for the control.
        /// </summary>
        public override ContextMenu ContextMenu {
            get {
                return base.ContextMenu;
            }
            set {
                base.ContextMenu = value;
                // The editor gets the same menu, so a right-click on the text shows it too.
                mUpDownEditor.ContextMenu = value;
            }
        }
        
        /// <summary>
        /// Gets or sets
        /// the <see cref='System.Windows.Forms.ContextMenuStrip'/>
        /// associated with this control.
        /// </summary>
        public override ContextMenuStrip ContextMenuStrip {
            get {
                return base.ContextMenuStrip;
            }
            set {
                base.ContextMenuStrip = value;
                // The editor shares the strip as well, as with ContextMenu.
                mUpDownEditor.ContextMenuStrip = value;
            }
        }
        
        /// <summary>
        /// Retrieves the CreateParams used when creating the window.
        /// </summary>
        protected override CreateParams CreateParams {
            [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
            get {
                // The style bit cleared here is set again only for FixedSingle, and an extended
                // style bit is added for Fixed3D, both only without visual styles; themed borders
                // are painted by OnPaint instead.
                CreateParams cp = base.CreateParams;
                cp.Style &= (~0x00800000);

                if (!Application.RenderWithVisualStyles)
                    switch (mBorderStyle) {
                        case BorderStyle.FixedSingle:
                            cp.Style |= 0x00800000;
                            break;
                        case BorderStyle.Fixed3D:
                            cp.ExStyle |= 0x00000200;
                            break;
                    }
                
                return cp;
            }
        }
        
        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        protected override Size DefaultSize {
            get {
                // The default width is 120; the height comes from PreferredHeight, so it tracks
                // the font and the border.
                return new Size(DefaultControlWidth, PreferredHeight);
            }
        }
        
        /// <summary>
        /// Not relevant for this class.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public DockPaddingEdges DockPadding {
            get {
                return base.DockPadding;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control has input focus.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("ControlFocusedDescr")]
        public override bool Focused {
            get {
                // Focus lives in the editor, so the control reports focused whenever the editor
                // is.
                return mUpDownEditor.Focused;
            }
        }
        
        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        public override Color ForeColor {
            get {
                // Reads from the editor; the setter updates both the container and the editor.
                return mUpDownEditor.ForeColor;
            }

            set {
                base.ForeColor = value;
                mUpDownEditor.ForeColor = value;
            }
        }
        
        /// <summary>
        /// Controls whether the up/down arrow keys are intercepted and processed.  If this
        /// value is true (default) then these are used for incrementing/decrementing the value.
        /// If false, the arrow keys are used for navigating to controls and generain key events 
        /// that can be handled in next level parent.
        /// </summary>
        [
        Category("Behavior"),
        DefaultValue(true),
        Description("UpDownBaseInterceptArrowKeysDescr")
        ]
        public bool InterceptArrowKeys {
            get {
                return mInterceptArrowKeys;
            }
            set {
                mInterceptArrowKeys = value;
            }
        }
        
        /// <summary>
        /// This overrides the base property. We give it a dummy height, so the base will
        /// work out the Height based on the font.
        /// </summary>
        public override Size MaximumSize {
            get {
                return base.MaximumSize;
            }
            set {
                // The height is forced to 0, so only the width is constrained and the height stays
                // derived from the font.
                base.MaximumSize = new Size(value.Width, 0);
            }
        }
        
        /// <summary>
        /// This overrides the base property. We give it a dummy height, so the base will
        /// work out the Height based on the font.
        /// </summary>
        public override Size MinimumSize {
            get {
                return base.MinimumSize;
            }
            set {
                // The minimum height is forced to 0 for the same reason as MaximumSize.
                base.MinimumSize = new Size(value.Width, 0);
            }
        }
        
        /// <summary>
        /// Gets the height that is needed for the control to fully
        /// display the value it is displaying.
        /// </summary>
        [
        EditorBrowsable(EditorBrowsableState.Advanced),
        Browsable(false),
        Category("Layout"),
        Description("UpDownBasePreferredHeightDescr"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int PreferredHeight {
            get {
                // Example: a font height of 13 with a 1-pixel system border gives 13 + 4 + 3 = 20;
                // with BorderStyle.None it is 16.
                int fontHeight = FontHeight;
                if (mBorderStyle != BorderStyle.None) {
                    return (fontHeight + (SystemInformation.BorderSize.Height * 4 + 3));
                }
                
                return (fontHeight + 3);
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether text can be
        /// entered into the control.
        /// </summary>
        [
        Category("Behavior"),
        Description("UpDownBaseReadOnlyDescr"),
        DefaultValue(false)
        ]
        public bool ReadOnly {
            get {
                return mUpDownEditor.ReadOnly;
            }
            set {
                mUpDownEditor.ReadOnly = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the text associated with this control.
        /// </summary>
        [Localizable(true)]
        public override string Text {
            get {
                return mUpDownEditor.Text;
            }
            set {
                // ChangingText marks the coming TextChanged as programmatic; if a user edit was
                // pending, ValidateEditText runs after the write.
                ChangingText = true;
                mUpDownEditor.Text = value;
                if (UserEdit) {
                    ValidateEditText();
                }
                ChangingText = false;
            }
        }
        
        private bool mIsFirstKeyPress = true;
        
        [Localizable(true)]
        [DefaultValue(HorizontalAlignment.Left)]
        [Category("Appearance")]
        [Description("UpDownBaseTextAlignDescr")]
        public HorizontalAlignment TextAlign {
            get {
                return mUpDownEditor.TextAlign;
            }
            set {
                if (mUpDownEditor.TextAlign != value) {
                    mUpDownEditor.TextAlign = value;
                }
            }
        }
        
        /// <summary>
        /// Gets or sets
        /// the value indicating where the up/down buttons should be aligned
        /// within the spin control.
        /// </summary>
        [
        Description("UpDownBaseAlignmentDescr"),
        Localizable(true),
        DefaultValue(DefaultUpDownAlign),
        Category("Appearance")
        ]
        public LeftRightAlignment UpDownAlign {
            get {
                return mUpDownAlign;
            }
            
            set {
                // Only a real change triggers a new layout; Update after Invalidate repaints at
                // once instead of waiting for the next paint message.
                if (mUpDownAlign != value) {
                    mUpDownAlign = value;
                    DoLayout();
                    Invalidate();
                    Update();
                }
            }
        }
        
        protected bool UserEdit

        {
            get {
                return mUserEdit;
            }
            set {
                mUserEdit = value;
            }
        }
        
        /// <summary>
        /// Gets the up-down buttons.
        /// </summary>
        protected Control UpDownButton {
            get {
                return mUpDownButtons;
            }
        }
        
        /// <summary>
        /// Gets the text box. 
        /// </summary>
        protected TextBox UpDownTextBox {
            get {
                return mUpDownEditor;
            }
        }

        private bool mShowUpDownButton = true;
        /// <summary>
        /// Gets or sets
        /// the flag to specify whether the spin buttons are visible
        /// within the spin control.
        /// </summary>
        [DefaultValue(true),]
        public bool ShowUpDownButton {
            get {
                return mShowUpDownButton;
            }
            
            set {
                // Hiding the buttons lets DoLayout give the editor the full inner width.
                if (mShowUpDownButton != value) {
                    mShowUpDownButton = value;
                    mUpDownButtons.Visible = value;
                    DoLayout();
                    Invalidate();
                    Update();
                }
            }
        }
        
        /// <summary>
        /// Handles the FontChanged event.
        /// </summary>
        protected override void OnFontChanged(EventArgs e) {
            // Setting FontHeight to -1 clears the cached value, so PreferredHeight is measured
            // from the new font before the height is set.
            FontHeight = -1;
            Height = PreferredHeight;
            DoLayout();
            base.OnFontChanged(e);
        }
        
        /// <summary>
        /// Handles the HandleCreated event.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            // Lays out the children once the handle exists and subscribes to the static
            // SystemEvents.UserPreferenceChanged; OnHandleDestroyed removes that handler again, so
            // the static event does not keep a destroyed control reachable.
            DoLayout();
            SystemEvents.UserPreferenceChanged += this.UserPreferenceChanged;
        }

        /// <summary>
        /// Handles the HandleDestroyed event.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e) {
            SystemEvents.UserPreferenceChanged -= this.UserPreferenceChanged;
            base.OnHandleDestroyed(e);
        }
        
        /// <summary>
        /// Handles the Layout event.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e) {
            // The children are placed before the base layout logic runs.
            DoLayout();
            base.OnLayout(e);
        }
        
        /// <summary>
        /// Handles mouse down notification.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            // A left double-click on the frame is flagged for OnMouseUp below.
            if (e.Clicks == 2 && e.Button == MouseButtons.Left) {
                mDoubleClickFired = true;
            }
            base.OnMouseDown(e);
        }
        
        /// <summary>
        /// Handles mouse up notification.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mevent) {
            // Click or DoubleClick is raised only when the release lands on this control's own
            // window, not on a child.
            if (mevent.Button == MouseButtons.Left) {
                Point p = this.PointToScreen(mevent.Location);
                if (Win32.WindowFromPoint(p) == Handle) {
                    if (!mDoubleClickFired) {
                        OnClick(mevent);
                        OnMouseClick(mevent);
                    }
                    else {
                        mDoubleClickFired = false;
                        OnDoubleClick(mevent);
                        OnMouseDoubleClick(mevent);
                    }
                }
                mDoubleClickFired = false;
            }
            base.OnMouseUp(mevent);
        }
        
        /// <summary>
        /// Processes a mouse wheel message.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) {
            // The base runs first so that MouseWheel subscribers see the event. A
            // HandledMouseEventArgs that is already handled stops here; otherwise it is marked
            // handled before stepping.
            base.OnMouseWheel(e);
            
            HandledMouseEventArgs hme = e as HandledMouseEventArgs;
            if (hme != null) {
                if (hme.Handled) {
                    return;
                }
                hme.Handled = true;
            }
            // Wheel stepping happens only with neither Shift nor Alt held and no mouse button
            // down.
            if (((ModifierKeys & (Keys.Shift | Keys.Alt)) == 0) && 
                (MouseButtons == 0)) {
                // Zero lines per notch turns wheel stepping off; -1 is replaced by
                // DefaultWheelScrollLinesPerPage.
                int linesPerPage = SystemInformation.MouseWheelScrollLines;
                if (linesPerPage != 0) {
                    const int WHEEL_DELTA = 120;
                    // Delta accumulates so that partial notches add up. With 3 lines per notch, a
                    // full notch of 120 gives 3 steps and subtracts 3 * 40 = 120, leaving 0. A
                    // half notch of 60 gives (int)1.5 = 1 step and leaves 60 - 40 = 20.
                    mWheelDelta += e.Delta;
                    float numPages = (float)mWheelDelta/(float)WHEEL_DELTA;
                    if (linesPerPage == -1) {
                        linesPerPage = DefaultWheelScrollLinesPerPage;
                    }
                    int totalLines = (int)((float)linesPerPage * numPages);
                    if (totalLines != 0) {
                            // Positive totals step up and negative totals step down, each batch
                            // bracketed by one Start and one Finish event; subtracting a negative
                            // total adds back the consumed downward delta.
                            if (totalLines > 0) {
                                OnStartUpDownButtonPress(EventArgs.Empty);
                                for (int i = totalLines; i > 0; i--) {
                                    UpButton();
                                }
                                mWheelDelta -= (int)((float)totalLines*((float)WHEEL_DELTA/(float)linesPerPage));
                                OnFinishUpDownButtonPress(EventArgs.Empty);
                            }
                            else {
                                OnStartUpDownButtonPress(EventArgs.Empty);
                                for (int i = -totalLines; i > 0; i--) {
                                    DownButton();
                                }
                                mWheelDelta -= (int)((float)totalLines*((float)WHEEL_DELTA/(float)linesPerPage));
                                OnFinishUpDownButtonPress(EventArgs.Empty);
                            }
                    }
                }
            }
        }
        
        /// <summary>
        /// Paints the background.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            // Under visual styles, the whole area is filled with BackColor and the themed
            // text-edit border is drawn only in the four 1-pixel edge strips, each clipped to the
            // paint rectangle.
            base.OnPaint(e);
            if (Application.RenderWithVisualStyles) {
                using (Brush brush = new SolidBrush(BackColor)) {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
                Rectangle bounds = ClientRectangle;
                Rectangle clip = e.ClipRectangle;
                VisualStyleRenderer vsr = new VisualStyleRenderer(VisualStyleElement.TextBox.TextEdit.Normal);
                int borderWidth = ThemedBorderWidth;
                int borderHeight = ThemedBorderWidth;
                Rectangle leftBorder = new Rectangle(bounds.Left, bounds.Top, borderWidth, bounds.Height);
                Rectangle topBorder = new Rectangle(bounds.Left, bounds.Top, bounds.Width, borderHeight);
                Rectangle rightBorder = new Rectangle(bounds.Right - borderWidth, bounds.Top, borderWidth, bounds.Height);
                Rectangle bottomBorder = new Rectangle(bounds.Left, bounds.Bottom - borderHeight, bounds.Width, borderHeight);
                leftBorder.Intersect(clip);
                topBorder.Intersect(clip);
                rightBorder.Intersect(clip);
                bottomBorder.Intersect(clip);
                vsr.DrawBackground(e.Graphics, bounds, leftBorder);
                vsr.DrawBackground(e.Graphics, bounds, topBorder);
                vsr.DrawBackground(e.Graphics, bounds, rightBorder);
                vsr.DrawBackground(e.Graphics, bounds, bottomBorder);
                // A rectangle in BackColor just outside the editor's bounds covers the gap between
                // the editor and the themed border.
                using (Pen backPen = new Pen(BackColor)) {
                    Rectangle rect = mUpDownEditor.Bounds;
                    rect.X -= 1; rect.Y -= 2; rect.Width += 1; rect.Height += 1;
                    e.Graphics.DrawRectangle(backPen, rect);
                }
                if (!Enabled) {
                    DrawDisabledTextBoxBorder(e.Graphics);
                }
            }
            else {
                // Without visual styles, the gap around the editor is covered by a 2-pixel pen
                // when enabled, or by a 1-pixel pen one pixel further out when disabled.
                using (Pen backPen = new Pen(BackColor, Enabled ? 2 : 1)) {
                    Rectangle rect = mUpDownEditor.Bounds;
                    rect.Inflate(1, 1);
                    if (!Enabled) {
                        rect.X -= 1; rect.Y -= 1; rect.Width += 1; rect.Height += 1;
                    }
                    e.Graphics.DrawRectangle(backPen, rect);
                }
                if (!Enabled) {
                    DrawDisabledTextBoxBorder(e.Graphics);
                }
            }
        }
        
        /// <summary>
        /// Occurs when the up or down button is pressed.
        /// </summary>
        protected virtual void OnStartUpDownButtonPress(EventArgs e) {
            // Looks up the handlers stored by the event accessor; with none attached, nothing
            // happens.
            EventHandler eh = (EventHandler)Events[msStartUpDownButtonPress];
            if (eh != null) {
                eh(this, e);
            }
        }
        
        /// <summary>
        /// Occurs when the up or down buttons are released.
        /// </summary>
        protected virtual void OnFinishUpDownButtonPress(EventArgs e) {
            EventHandler eh = (EventHandler)Events[msFinishUpDownButtonPress];
            if (eh != null) {
                eh(this, e);
            }
        }
        
        /// <summary>
        /// Handles the LostFocus event.
        ///
        /// Validates a pending user edit of the textbox.
        /// </summary>
        protected override void OnLostFocus(EventArgs e) {
            // After the base raises LostFocus, a pending user edit is validated.
            base.OnLostFocus(e);
            if (UserEdit) {
                ValidateEditText();
            }
        }
        
        /// <summary>
        /// When we are registered via an ancestor, this method will be called prior to
        /// any other messages.  This allows us to implement arrow key handling, so that
        /// the arrow keys won't end up changing the focus to another control.
        /// </summary>
        protected override bool IsInputKey(Keys keyData) {
            // Up and Down are input keys only while InterceptArrowKeys is on; when it is off, they
            // pass to dialog processing.
            if (InterceptArrowKeys) {
                if (keyData == Keys.Up || keyData == Keys.Down) {
                    return true;
                }
            }
            if (keyData == Keys.Space) {
                return true;
            }
            // Shift is stripped before the quote-key check and the range check, so shifted forms
            // of these keys count as input too.
            Keys keyCode = keyData & ~Keys.Shift;
            if (keyCode == Keys.OemQuotes) {
                return true;
            }
            // k now carries only the Ctrl and Alt bits, so a key with either held falls outside
            // the range and goes to the base.
            int k = unchecked((int)(long)keyCode);
            if ((k >= 0x41 && k <= 0x5A)) {
                return true;   
            }
            return base.IsInputKey(keyData);
        }
        
        /// <summary>
        /// Handles the ProcessDialogKey event.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData) {
            // Escape and Return are consumed only during a pending user edit; otherwise they reach
            // the base and the rest of the dialog-key chain.
            if (UserEdit) {
                if (keyData == Keys.Escape) {
                    // Escape calls UpdateEditText and the key is consumed.
                    UpdateEditText();
                    return true;
                }
                if (keyData == Keys.Return || keyData == Keys.Return) {
                    // Return passes the pending edit to ValidateEditText and is consumed.
                    ValidateEditText();
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }
        
        /// <summary>
        /// Provides notification of a PreviewKeyDown from the internal textbox.
        /// </summary>
        protected virtual void OnTextBoxPreviewKeyDown(Object source, PreviewKeyDownEventArgs e) {
            // Re-raises the editor's keyboard events on this control, so its subscribers see keys
            // typed into the text.
            OnPreviewKeyDown(e);
        }
        
        /// <summary>
        /// Provides notification of a KeyDown from the internal textbox.
        /// </summary>
        protected virtual void OnTextBoxKeyDown(Object source, KeyEventArgs e) {
            // KeyDown is re-raised on this control before arrow handling. A held key sends
            // repeated KeyDowns, so mIsFirstKeyPress limits StartUpDownButtonPress to the first
            // one, while each KeyDown still steps once.
            OnKeyDown(e);
            if (mInterceptArrowKeys) {
                if (e.KeyData == Keys.Up) {
                    if (mIsFirstKeyPress) {
                        OnStartUpDownButtonPress(EventArgs.Empty);
                        mIsFirstKeyPress = false;
                    }
                    UpButton();
                    e.Handled = true;
                }
                else if (e.KeyData == Keys.Down) {
                    if (mIsFirstKeyPress) {
                        OnStartUpDownButtonPress(EventArgs.Empty);
                        mIsFirstKeyPress = false;
                    }
                    DownButton();
                    e.Handled = true;
                }
            }
        }
        
        /// <summary>
        /// Provides notification of a KeyPress from the internal textbox.
        /// </summary>
        protected virtual void OnTextBoxKeyPress(Object source, KeyPressEventArgs e) {
            OnKeyPress(e);
        }
        
        /// <summary>
        /// Provides notification of a keyUp from the internal textbox.
        /// </summary>
        protected virtual void OnTextBoxKeyUp(Object source, KeyEventArgs e) {
            // KeyUp of Up or Down closes the press with FinishUpDownButtonPress and re-arms
            // mIsFirstKeyPress for the next press.
            OnKeyUp(e);
            if (mInterceptArrowKeys) {
                if (e.KeyData == Keys.Up || e.KeyData == Keys.Down) {
                    OnFinishUpDownButtonPress(EventArgs.Empty);
                    mIsFirstKeyPress = true;
                }
            }
        }
        
        /// <summary>
        /// Provides notification of a LostFocus from the internal textbox.
        /// </summary>
        protected virtual void OnTextBoxLostFocus(Object source, EventArgs e) {
            // Validates a pending edit when the editor's LostFocus event fires.
            if (UserEdit) {
                ValidateEditText();
            }
        }
        
        /// <summary>
        /// Provides notification of size changes from the internal textbox.
        /// </summary>
        protected virtual void OnTextBoxResize(Object source, EventArgs e) {
            // A resize of the editor re-derives this control's height from the font and re-places
            // both children.
            Height = PreferredHeight;
            DoLayout();
        }
        
        /// <summary>
        /// Occurs when the textbox text changes.
        /// 
        /// This event occurs both for internal changes and external changes.
        /// We use this notification to detect external changes to the textbox
        /// so we can cancel a pending edit operation.
        /// </summary>
        protected virtual void OnTextBoxTextChanged(Object source, EventArgs e) {
            // A change made by the Text setter only clears the flag; any other change marks a
            // pending user edit. In both cases TextChanged is re-raised on this control.
            if (mIsChangingText) {
                ChangingText = false;
            }
            else {
                UserEdit = true;
            }
            OnTextChanged(e);
        }
        
        /// <summary>
        /// Handles InitializeComponent
        /// </summary>    
        public void InitializeComponent() {
            mUpDownButtons = new UpDownButtons(this);
            mUpDownEditor = new UpDownEditor(this);
            this.SuspendLayout();
            mUpDownEditor.SuspendLayout();
            mUpDownButtons.SuspendLayout();
            mUpDownEditor.BorderStyle = BorderStyle.None;
            mUpDownEditor.AutoSize = false;
            mUpDownEditor.KeyDown += new KeyEventHandler(this.OnTextBoxKeyDown);
            mUpDownEditor.KeyPress += new KeyPressEventHandler(this.OnTextBoxKeyPress);
            mUpDownEditor.KeyUp += new KeyEventHandler(this.OnTextBoxKeyUp);
            mUpDownEditor.TextChanged += new EventHandler(this.OnTextBoxTextChanged);
            mUpDownEditor.LostFocus += new EventHandler(this.OnTextBoxLostFocus);
            mUpDownEditor.Resize += new EventHandler(this.OnTextBoxResize);
            mUpDownEditor.PreviewKeyDown += new PreviewKeyDownEventHandler(this.OnTextBoxPreviewKeyDown);
            mUpDownButtons.TabStop = false;
            mUpDownButtons.Size = new Size(DefaultButtonsWidth, PreferredHeight);
            mUpDownButtons.UpDownClick += new UpDownEventHandler(this.OnUpDownButtonUpDown);
            Controls.AddRange(new Control[] {
                                  mUpDownButtons,
                                  mUpDownEditor});
            mInterceptArrowKeys = DefaultInterceptArrowKeys;
            mUpDownAlign = DefaultUpDownAlign;
            mBorderStyle = DefaultBorderStyle;
            mUpDownButtons.ResumeLayout();
            mUpDownEditor.ResumeLayout();
            this.ResumeLayout();
        }
        
        /// <summary>
        /// When a border is shown, draws over the area around the editor in SystemColors.Control;
        /// under visual styles, the rectangle is moved up one pixel and filled first.
        /// </summary>
        private void DrawDisabledTextBoxBorder(Graphics g) {
            if (BorderStyle != BorderStyle.None) {
                Rectangle r = mUpDownEditor.Bounds;
                r.Inflate(1, 1);
                if (Application.RenderWithVisualStyles) {
                    r.Y -= 1;
                using (Brush b = new SolidBrush(SystemColors.Control)) {
                    g.FillRectangle(b, r);
                    }
                }
                ControlPaint.DrawBorder(g, r, SystemColors.Control, ButtonBorderStyle.Solid);
            }
        }
        
        /// <summary>
        /// Turns the strip's UpDownClick into a step; ButtonID None does nothing.
        /// </summary>
        private void OnUpDownButtonUpDown(Object source, UpDownEventArgs e) {
            if (e.ButtonID == (int)ButtonID.Up) {
                UpButton();
            }
            else if (e.ButtonID == (int)ButtonID.Down) {
                DownButton();
            }
        }
        
        /// <summary>
        /// Places the editor and buttons inside the client area. Example: for a client size of 120
        /// x 20 with Fixed3D and visual styles, the 2-pixel inset gives bounds (2, 2, 116, 16). The
        /// editor gets X 2, Y 3 and size 100 x 16, and the buttons, with offset 1, get (103, 1, 16,
        /// 18).
        /// </summary>
        private void DoLayout() {
            Rectangle editRect = Rectangle.Empty;
            Rectangle buttonRect = Rectangle.Empty;
            Rectangle bounds = new Rectangle(Point.Empty, ClientSize);
            int fullWidth = bounds.Width;
            bool renderWithVisualStyles = Application.RenderWithVisualStyles;
            BorderStyle borderStyle = BorderStyle;
            int internalBorderWidth = borderStyle == BorderStyle.None ? 0 : 2;
            bounds.Inflate(-internalBorderWidth, -internalBorderWidth);
            if (mUpDownEditor != null) {
                editRect = bounds;
                if (renderWithVisualStyles) {
                    editRect.Inflate(0, -1);
                }
                // With the buttons hidden, the editor takes the whole inner rectangle and the
                // button layout is skipped.
                if (!mShowUpDownButton) {
                    mUpDownEditor.Bounds = editRect;
                    return;
                }
                else {
                    editRect.Size = new Size(bounds.Width - kUpDownButtonWidth, bounds.Height);
                }
            }
            if (mUpDownButtons != null) {
                // offset lets the button strip extend over the border: 1 pixel with visual styles,
                // 2 without, and none when there is no border.
                int offset = renderWithVisualStyles ? 1 : 2;
                if (borderStyle == BorderStyle.None) {
                    offset = 0;
                }
                buttonRect = new Rectangle(bounds.Right - kUpDownButtonWidth + offset, bounds.Top - offset, kUpDownButtonWidth, bounds.Height + (offset * 2));
            }
            LeftRightAlignment align = UpDownAlign; // get local in case it changes between gets
            // Left alignment, after right-to-left translation, mirrors both rectangles across the
            // full width; in the example above the buttons move to X = 120 - 119 = 1 and the
            // editor to X = 120 - 102 = 18.
            if (RtlTranslateLeftRight(align) == LeftRightAlignment.Left) {
                buttonRect.X = fullWidth - buttonRect.Right;
                editRect.X = fullWidth - editRect.Right;
            }
            if (mUpDownEditor != null) {
                mUpDownEditor.Bounds = editRect;
                mUpDownEditor.Invalidate();
            }
            if (mUpDownButtons != null) {
                mUpDownButtons.Bounds = buttonRect;
                mUpDownButtons.Invalidate();
            }
        }
        
        /// <summary>
        /// Selects a range of text in the editor of a up-down control.
        /// </summary>
        public void Select(int start, int length) {
            mUpDownEditor.Select(start, length);
        }
        
        /// <summary>
        /// Selects all the text in the editor of the up-down control.
        /// </summary>
        public void SelectAllText() {
            mUpDownEditor.SelectAll();
        }
        
        /// <summary>
        /// Both children get the same caption, so hovering over either one shows it.
        /// </summary>
        internal void SetToolTip(ToolTip toolTip, string caption) {
            toolTip.SetToolTip(mUpDownEditor, caption);
            toolTip.SetToolTip(mUpDownButtons, caption);
        }

        /// <summary>
        /// Maps a child's client point into this control's client coordinates; for example, a
        /// button strip at (103, 1) turns a press at (5, 5) into (108, 6). Without a handle, the
        /// event is returned unchanged.
        /// </summary>
        private MouseEventArgs TranslateMouseEvent(Control child, MouseEventArgs e) {
            if (child != null && IsHandleCreated) {
                Win32.POINT p = new Win32.POINT();
                p.x = e.X; p.y = e.Y;
                Win32.MapWindowPoints(new HandleRef(child, child.Handle), new HandleRef(this, Handle), ref p, 1);
                return new MouseEventArgs(e.Button, e.Clicks, p.x, p.y, e.Delta);
            }
            return e;
        }
        
        private void UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs pref)
        {
            // Only a locale change rebuilds the text, through UpdateEditText.
            if (pref.Category == UserPreferenceCategory.Locale) {
                UpdateEditText();    
            }
        }
        
        protected override void WndProc(ref Message m) {
            switch (m.Msg) {
                // Focus arriving at the container is passed to the editor, which becomes
                // ActiveControl; the base still receives the message.
                case WM_SETFOCUS:
                    if (mUpDownEditor.CanFocus)
                    {
                        Win32.SetFocus(mUpDownEditor.Handle);
                        ActiveControl = mUpDownEditor;
                    }
                    base.WndProc(ref m);
                    break;
                // Losing focus skips base.WndProc and goes straight to DefWndProc, so the base
                // class does not process the message here; this control's OnLostFocus is reached
                // through UpDownEditor.OnLostFocus instead.
                case WM_KILLFOCUS:
                    DefWndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
        
        /// <summary>
        /// Decrements the up-down control.
        /// </summary>
        abstract public void DownButton();
        
        /// <summary>
        /// Steps the value up; called for the up button, for each repeat tick, for the Up key and
        /// for each upward wheel line.
        /// </summary>
        abstract public void UpButton();
        
        /// <summary>
        /// Called for Escape during a pending edit and on a locale change.
        /// </summary>
        abstract protected void UpdateEditText();
        /// <summary>
        /// Called when a user edit is pending and Text is set, when focus is lost, or when Return
        /// is pressed; it does nothing in this class.
        /// </summary>
        virtual protected void ValidateEditText() {}
        
        /// <summary>
        /// Hook run by UpDownButtons.StartTimer whenever a repeat starts or restarts.
        /// </summary>
        virtual protected void OnStartTimer() {}
        
        /// <summary>
        /// Hook run by UpDownButtons.StopTimer after the timer is released.
        /// </summary>
        virtual protected void OnStopTimer() {}
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>Base form that applies the application's colors, icon and font.</summary>
    public class V12Form : Form
    {
        /// <summary>Constructor</summary>
        public V12Form()
        {
            // Designer resources are applied first, so the colours set below take precedence over
            // any colour stored in the resources.
            InitializeComponent();

            BackColor = UIColorManager.GetColor("UIBackground");
            ForeColor = UIColorManager.GetColor("UIForeground");

            // Derived windows stay out of the taskbar unless a subclass turns this back on.
            ShowInTaskbar = false;
        }

        /// <summary>Called when the UI is loaded</summary>
        /// <param name="e">Event args</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // At design time the application defaults are not consulted, so the designer shows the
            // form as it is.
            if (!DesignMode)
            {
                // assign the icon from the application to forms
                if (CustomControlDefaults.Manager != null && CustomControlDefaults.Manager.TopLevelForm != null)
                {
                    // The icon is taken from the manager's top-level form, and only when one
                    // exists; otherwise the resource icon stays.
                    this.Icon = CustomControlDefaults.Manager.TopLevelForm.Icon;
                }

                if (CustomControlDefaults.TopLevelForm != null)
                {
                    // The default font is applied only when a top-level form is set, even though
                    // the font itself does not come from that form.
                    this.Font = CustomControlDefaults.DefaultUIFont;
                }
            }
        }

        /// <summary>Called when the UI is closed</summary>
        /// <param name="e">Event args</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // This runs after base.OnClosed, so the owner is raised once closing has finished.
            if (Owner != null)
            {
                // bring owner to front. hack to work around problem where owner
                // gets sent back during close.
                Owner.BringToFront();
                // Windows keeps the owner's other owned windows above it; Mono does not.
                foreach (Form owned in Owner.OwnedForms)
                    owned.BringToFront();
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(V12Form));

            this.SuspendLayout();

            //
            // V12Form
            //
            resources.ApplyResources(this, "$this");
            this.Name = "V12Form";

            this.ResumeLayout(false);
        }
        #endregion
    }

    #region SmartForm class
    /// <summary>
    /// Provides a class for windows.  Handles remembering previous locations.
    /// </summary>
    public class SmartForm : V12Form
    {
        /// <summary>Category</summary>
        private const string mCategory = "Layout";

        /// <summary>Window rectangle</summary>
        private Rectangle mWindowRect;
        /// <summary>Remember window state</summary>
        private bool mRememberWindowState = true;
        /// <summary>Auto-scale factor</summary>
        private SizeF mAutoScaleFactor = new SizeF(1.0f, 1.0f);
        /// <summary>Restore</summary>
        private bool mRestore = true;

        /// <summary>Constructor</summary>
        public SmartForm()
        {
            // The top level form is used as the owner.
            StartPosition = FormStartPosition.WindowsDefaultLocation;
            // The owner is assigned after InitializeComponent, and it is always the top-level
            // form, which may be null. The other constructor sets neither the owner nor
            // StartPosition.
            InitializeComponent();

            Owner = CustomControlDefaults.TopLevelForm;
        }

        /// <summary>Constructor</summary>
        /// <param name="restore">Restore?</param>
        public SmartForm(bool restore)
        {
            // With restore false, OnLoad skips RestoreWindowState. Saving on close still happens
            // while RememberWindowState is true.
            InitializeComponent();
            mRestore = restore;
        }

        /// <summary>Called when the UI is scaled</summary>
        /// <param name="factor">Factor</param>
        /// <param name="specified">Specified bounds</param>
        protected override void ScaleControl(System.Drawing.SizeF factor, BoundsSpecified specified)
        {
            // The scale factor is recorded only when it differs from 1. For example, a factor of
            // 1.25 turns a live X of 100 into a stored 80, and on restore 80 * 1.25 gives 100
            // again.
            SizeF newScalingFactor = AutoScaleFactor;
            if (newScalingFactor.Width != 1.0f || newScalingFactor.Height != 1.0f)
            {
                // scale on resolution change
                mAutoScaleFactor = newScalingFactor;
            }
            base.ScaleControl(factor, specified);
        }

        /// <summary>Set initial window state</summary>
        protected virtual void SetInitialWindowState()
        {
            // This centres the form over the top-level form and needs TopLevelForm to be non-null.
            // For example, bounds 0,0,1000x800 and a 400x300 form give a location of (300,250).
            Rectangle rc = CustomControlDefaults.TopLevelForm.DesktopBounds;
            Location = new Point(rc.X + (rc.Width - Width) / 2, rc.Y + (rc.Height - Height) / 2);
        }

        #region Persistence

        // Saves/restores window state in the user defaults.
        // Uses the Category, Form type and instance name to identify the location.
        // Also can specify the default settings if not previously saved.

        /// <summary>Gets and sets the remember window state value</summary>
        protected bool RememberWindowState
        {
            get { return mRememberWindowState; }
            set { mRememberWindowState = value; }
        }

        /// <summary>Save window state</summary>
        private void SaveWindowState()
        {
            // Any failure is swallowed, so a failed save leaves the previously stored values in
            // place.
            try
            {
                if (mRememberWindowState && CustomControlDefaults.Manager != null)
                {
                    Type mType = GetType();

                    // The menu bar height is removed from the stored height when a Menu is
                    // present.
                    int menuHeight = 0;

                    if (Menu != null)
                    {
                        // account for the menu bar.
                        menuHeight = SystemInformation.MenuHeight;
                    }

                    // compute window rectangle with Windows adjustments.
                    Rectangle save = new Rectangle();
                    // Values are divided by the recorded scale factor, so the stored geometry is
                    // unscaled. The int casts truncate, so a pixel can be lost on each round trip.
                    save.X = (int)(mWindowRect.X / mAutoScaleFactor.Width);
                    save.Y = (int)(mWindowRect.Y / mAutoScaleFactor.Height);
                    save.Width = (int)(mWindowRect.Width / mAutoScaleFactor.Width);
                    save.Height = (int)((mWindowRect.Height - menuHeight) / mAutoScaleFactor.Height);

                    // Secondary windows are stored relative to the screen they are on. The
                    // top-level form keeps absolute coordinates.
                    if (this != CustomControlDefaults.TopLevelForm)
                    {
                        Screen myScreen = Screen.FromHandle(Handle);
                        Rectangle screenBounds = myScreen.Bounds;
                        save.Offset(-screenBounds.Left, -myScreen.Bounds.Top);
                    }

                    // Save window state variables.
                    CustomControlDefaults.SetDefault(mCategory, mType, Name + "+WindowRect_X", save.X);
                    CustomControlDefaults.SetDefault(mCategory, mType, Name + "+WindowRect_Y", save.Y);
                    CustomControlDefaults.SetDefault(mCategory, mType, Name + "+WindowRect_Width", save.Width);
                    CustomControlDefaults.SetDefault(mCategory, mType, Name + "+WindowRect_Height", save.Height);

                    // A minimized window is stored as Normal, so a form never reopens minimized.
                    if (WindowState == FormWindowState.Normal)
                        CustomControlDefaults.SetDefault(mCategory, mType, Name + "+WindowState", "Normal");
                    else if (WindowState == FormWindowState.Maximized)
                        CustomControlDefaults.SetDefault(mCategory, mType, Name + "+WindowState", "Maximized");
                    else if (WindowState == FormWindowState.Minimized)
                        CustomControlDefaults.SetDefault(mCategory, mType, Name + "+WindowState", "Normal");
                }
            }
            catch
            {
                // oh well, maybe we were too slow in closing while doing a shared UI, but shouldn't cause an exception.
            }
        }

        /// <summary>Restore window state</summary>
        protected void RestoreWindowState()
        {
            try
            {
                if (mRememberWindowState && CustomControlDefaults.Manager != null)
                {
                    // Starting from the current bounds means any value that was never saved falls
                    // back to the present position and size.
                    mWindowRect = DesktopBounds;

                    Type mType = GetType();

                    mWindowRect.X = (int)CustomControlDefaults.GetDefault(mCategory, mType, Name + "+WindowRect_X", mWindowRect.X);
                    mWindowRect.Y = (int)CustomControlDefaults.GetDefault(mCategory, mType, Name + "+WindowRect_Y", mWindowRect.Y);

                    // Only the test rectangle is scaled; mWindowRect keeps the unscaled stored
                    // values.
                    Rectangle windowRectTestBounds = mWindowRect;

                    // Apply Windows autoscale factors
                    windowRectTestBounds.X = (int)(mWindowRect.X * mAutoScaleFactor.Width);
                    windowRectTestBounds.Y = (int)(mWindowRect.Y * mAutoScaleFactor.Height);

                    // Size is restored only for sizable border styles. Fixed-size forms keep their
                    // designed size.
                    if (FormBorderStyle == FormBorderStyle.Sizable || FormBorderStyle == FormBorderStyle.SizableToolWindow)
                    {
                        mWindowRect.Width = (int)CustomControlDefaults.GetDefault(mCategory, mType, Name + "+WindowRect_Width", mWindowRect.Width);
                        mWindowRect.Height = (int)CustomControlDefaults.GetDefault(mCategory, mType, Name + "+WindowRect_Height", mWindowRect.Height);

                        // Apply Windows autoscale factors
                        windowRectTestBounds.Width = (int)(mWindowRect.Width * mAutoScaleFactor.Width);
                        windowRectTestBounds.Height = (int)(mWindowRect.Height * mAutoScaleFactor.Height);
                    }

                    // The offset is added relative to the screen the top-level form is on, not the
                    // screen the window was saved from. This moves secondary windows along with
                    // the main window.
                    if (this != CustomControlDefaults.TopLevelForm)
                    {
                        Screen myScreen = GetAppScreen();
                        Rectangle screenBounds = myScreen.Bounds;
                        windowRectTestBounds.Offset(screenBounds.Left, myScreen.Bounds.Top);
                    }

                    // If the bounds fall entirely outside the virtual screen, the form is centred
                    // instead of being placed off-screen.
                    if (!windowRectTestBounds.IntersectsWith(SystemInformation.VirtualScreen))
                    {
                        // apparently, the saved window bounds do not intersect with the
                        // virtual desktop.  Therefore, we should skip loading and use defaults
                        // instead, because something must have changed (screen resolution,
                        // monitors, etc.)
                        SetInitialWindowState();
                        return;
                    }

                    // Get window state.
                    object mOLE = CustomControlDefaults.GetDefault(mCategory, mType, Name + "+WindowState", "Not Set");
                    // The stored state must be a string, or the cast throws and the catch below
                    // abandons the restore.
                    string mState = (string)mOLE;

                    // "Not Set" is the lookup default and means no state was ever saved.
                    if ((mOLE != null) && (mState != "Not Set"))
                    {
                        StartPosition = FormStartPosition.Manual;

                        // Form's window state, normal, maximized, minimized?
                        if (mState == "Normal")
                        {
                            DesktopBounds = windowRectTestBounds;
                            WindowState = FormWindowState.Normal;
                        }
                        else
                        {
                            // Any other stored string leaves the bounds untouched, but
                            // StartPosition is already Manual.
                            if (mState == "Maximized")
                            {
                                DesktopBounds = windowRectTestBounds;
                                WindowState = FormWindowState.Maximized;
                            }
                        }
                    }
                    else
                    {
                        SetInitialWindowState();
                    }
                }
            }
            catch
            {
                // oh well
            }
        }

        /// <summary>Get application screen</summary>
        /// <returns>Application's screen</returns>
        private Screen GetAppScreen()
        {
            // get the application screen
            if (CustomControlDefaults.TopLevelForm == null || !CustomControlDefaults.TopLevelForm.IsHandleCreated)
            {
                // Before the top-level form has a handle, the primary screen is used.
                return Screen.PrimaryScreen;
            }
            return Screen.FromHandle(CustomControlDefaults.TopLevelForm.Handle);
        }

        #endregion

        #region Events

        /// <summary>Called when form is closing</summary>
        /// <param name="e">Event args</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            // Hidden forms neither unwire nor save, so a form closed while invisible keeps its old
            // stored state.
            if (Visible)
            {
                UnwireEvents();
                SaveWindowState();
            }
        }

        /// <summary>Called when form is loading</summary>
        /// <param name="e">Event args</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Wiring happens before the restore, so the top owner's closing handler is attached
            // even when the restore fails.
            WireEvents();

            if (mRestore)
            {
                RestoreWindowState();
            }
        }

        /// <summary>Called when form is moving</summary>
        /// <param name="e">Event args</param>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);

            // Bounds are tracked only in the Normal state, so maximizing keeps the last normal
            // rectangle for saving.
            if (Visible && WindowState == FormWindowState.Normal)
                mWindowRect = DesktopBounds;
        }

        /// <summary>Called when form is being resized</summary>
        /// <param name="e">Event args</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (Visible && WindowState == FormWindowState.Normal)
                mWindowRect = DesktopBounds;
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartForm));

            this.SuspendLayout();

            //
            // SmartForm
            //
            resources.ApplyResources(this, "$this");
            this.Name = "SmartForm";

            this.ResumeLayout(false);
        }
        #endregion

        #region Helpers
        /// <summary>Wire events to handlers</summary>
        private void WireEvents()
        {
            // State is also saved when the topmost owner closes, even if this form is still open
            // at that moment.
            Form mOwner = TopOwner;

            if (mOwner != null)
            {
                // only wire the event to the top owner form.
                mOwner.Closing += new System.ComponentModel.CancelEventHandler(TopOwnerClosing);
            }
        }

        /// <summary>Remove events handlers</summary>
        private void UnwireEvents()
        {
            Form mOwner = TopOwner;

            if (mOwner != null)
            {
                // Removal works with a new delegate because delegates compare equal by target and
                // method.
                mOwner.Closing -= new System.ComponentModel.CancelEventHandler(TopOwnerClosing);
            }
        }

        /// <summary>Called when top owner form is closing</summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        private void TopOwnerClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Unwiring comes first so the later OnClosing, if reached, does not remove the handler
            // twice.
            UnwireEvents();
            SaveWindowState();
        }

        /// <summary>Gets the top owner form</summary>
        private Form TopOwner
        {
            get
            {
                // return the TOP owner form that has no owner of it's own.
                Form mOwner = Owner;
                // This walks up the owner chain and returns null when the form has no owner.
                while (mOwner != null)
                {
                    if (mOwner.Owner == null)
                    {
                        return mOwner;
                    }
                    mOwner = mOwner.Owner;
                }
                return mOwner;
            }
        }
        #endregion
    }
    #endregion
}

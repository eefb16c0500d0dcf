/*
 * Shows a Palette control in a borderless tool window whose visible shape is the palette's border
 * region, shifted right by ExtraLeftMargin, joined with the shapes of any extra controls.
 * UpdateRegionAndSize rebuilds that shape and the form size whenever any of these change. The form
 * records its last normal-state bounds on each move and resize. On closing or application exit it
 * stores them with opacity, roll-up, content sizes, DPI and working area in CustomControlDefaults.
 * On load it reads them back and applies them only if they still fit the screens; otherwise it
 * clamps the default bounds into the working area.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Summary description for PaletteForm.
    /// </summary>
    public class PaletteForm : V12Form
    {
        /// <summary>
        /// Category under which all saved window settings are stored; each key is the form Name
        /// plus a suffix such as +WindowRect_X.
        /// </summary>
        const string mCategory = "Layout";
        /// <summary>
        /// A saved opacity below this, less a 0.01 tolerance, is treated as unusable and restored
        /// as fully opaque.
        /// </summary>
        const double kMinPaletteOpacity = 0.4;
        Palette mPalette;
        
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Last bounds seen while the window state was Normal. These are saved instead of the live
        /// bounds, so a maximized or minimized window still stores its restore position.
        /// </summary>
        Rectangle mWindowRect;
        int mExtraLeftMargin = 0;
        /// <summary>
        /// Width of a strip left of the palette where extra controls can sit. The palette is pushed
        /// right by this amount and the form widened to match. Only the parts covered by extra
        /// controls show, because the form region is just their shapes plus the palette border.
        /// </summary>
        public int ExtraLeftMargin
        {
            get { return mExtraLeftMargin; }
            set 
            {
                mExtraLeftMargin = value; 
                this.mPalette.Location = new Point(mExtraLeftMargin, 0);
                UpdateRegionAndSize(false, new Point(), false);
            }
        }
        public bool IsFading { get { return Palette.IsFading; } }
        public PaletteForm()
        {
			this.StartPosition = FormStartPosition.WindowsDefaultLocation;
			//
            // Required for Windows Form Designer support
			//
            InitializeComponent();
            FormBorderStyle = FormBorderStyle.None;

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            // Saving on application exit as well covers a form still open when the application
            // ends; SaveWindowState detaches this handler again.
            Application.ApplicationExit += new EventHandler(SmartForm_AppIsExiting);
             
            // The palette is created after the scaling settings; its setter adds it to Controls
            // and computes the first region and size.
            Palette = new Palette();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // Adding WS_EX_TOOLWINDOW to the extended styles keeps the window off the taskbar.
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x80;  // Turn on WS_EX_TOOLWINDOW
                return cp;
            }
        }
        /// <summary>
        /// Hook that runs only when no usable saved state exists, before the default bounds are
        /// clamped to the screen. It does nothing here.
        /// </summary>
        protected virtual void SetInitialWindowState()
        {
        }
        /// <summary>
        /// When false, saving and restoring read and write no stored settings.
        /// </summary>
        bool mRememberWindowState = true;
        protected bool RememberWindowState
        {
            get { return mRememberWindowState; }
            set { mRememberWindowState = value; }
        }

        /// <summary>
        /// Returns the primary screen's working area, or the smallest rectangle enclosing every
        /// screen's working area when the virtual screen differs from the primary bounds. Example:
        /// a primary working area of 0,0,1920,1040 and a second screen at 1920,0,1280,1024 give
        /// 0,0,3200,1040. Gaps between unequal monitors fall inside that rectangle.
        /// </summary>
        Rectangle GetWoringArea()
        {
            Rectangle workingArea = SystemInformation.WorkingArea;

            int top = workingArea.Top;
            int bottom = workingArea.Bottom;
            int left = workingArea.Left;
            int right = workingArea.Right;
            if (SystemInformation.VirtualScreen != Screen.PrimaryScreen.Bounds)
            {
                foreach (Screen screen in Screen.AllScreens)
                {
                    left = Math.Min(screen.WorkingArea.Left, left);
                    right = Math.Max(screen.WorkingArea.Right, right);
                    top = Math.Min(screen.WorkingArea.Top, top);
                    bottom = Math.Max(screen.WorkingArea.Bottom, bottom);
                }

                workingArea = new Rectangle(left, top, right - left, bottom - top);
            }

            return workingArea;
        }
        /// <summary>
        /// Extra controls are tracked apart from Controls so UpdateRegionAndSize can add their
        /// shapes to the window region.
        /// </summary>
        public void AddExtraControl(Control c)
        {
            Controls.Add(c);
            mExtraControls.Add(c);
            UpdateRegionAndSize(false, new Point(), false);
        }
        private void SaveWindowState()
        {
            
            // Any failure while saving is swallowed, so closing or exiting never fails because
            // settings could not be written.
            try
            {
                    // Must deinitialize first
                UnInitializeComponent();

                if (mRememberWindowState)
                {
                    Type t = this.GetType();
                    // When the form has a menu, the menu height is subtracted from the saved
                    // height.
                    int menuHeight = 0;
                    if (Menu != null)
                    {
                        menuHeight = SystemInformation.MenuHeight;
                    }

                    // 96 DPI is stored when the form is already disposed and no Graphics can be
                    // created.
                    float dpiX = 96.0f;
                    float dpiY = 96.0f;

                    if (!IsDisposed)
                    {
                        using (Graphics g = CreateGraphics())
                        {
                            if (g != null)
                            {
                                dpiX = g.DpiX;
                                dpiY = g.DpiY;
                            }
                        }
                    }

                    double opacity = Opacity;
                    // While the palette is closed or fading its current Opacity is transient, so
                    // the original opacity is saved instead.
                    if (Palette.IsClosed || Palette.IsFading)
                    {
                        opacity = Palette.OrigOpacity;
                    }

                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+WindowRect_X", mWindowRect.X);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+WindowRect_Y", mWindowRect.Y);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+WindowRect_Width", mWindowRect.Width);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+WindowRect_Height", mWindowRect.Height - menuHeight);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+RolledUp", Palette.RolledUp);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+Opacity", opacity);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+PaletteWidth", Palette.ContentWidth);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+ContentHeight", Palette.ContentHeight);

                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+ScreenDPIX", dpiX);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+ScreenDPIY", dpiY);

                    // The working area is saved with the bounds so RestoreWindowState can tell
                    // whether the screen layout has changed.
                    Rectangle workingScreenArea = GetWoringArea();

                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+ScreenWidth", workingScreenArea.Width);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+ScreenHeight", workingScreenArea.Height);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+ScreenLocationX", workingScreenArea.X);
                    CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+ScreenLocationY", workingScreenArea.Y);


                    if (WindowState == FormWindowState.Normal)
                    {
                        CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+WindowState", "Normal");
                    }
                    else if (WindowState == FormWindowState.Maximized)
                    {
                        CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+WindowState", "Maximized");
                    }
                    else if (WindowState == FormWindowState.Minimized)
                    {
                        // A minimized window is stored as Normal, so it is never restored
                        // minimized.
                        CustomControlDefaults.SetDefault(mCategory, t, this.Name + "+WindowState", "Normal");
                    }
                }
            }
            catch(Exception)
            {
            }
        }
        protected void RestoreWindowState()
        {
            try
            {
                if (mRememberWindowState)
                {
                    // The current DesktopBounds serve as the fallback for every coordinate not
                    // found in storage.
                    Rectangle windowRect = DesktopBounds;
                    Type t = this.GetType();
                    float screenDPIX = 96.0f;
                    float screenDPIY = 96.0f;

                    Rectangle workingScreenArea = GetWoringArea();
                    Rectangle savedWorkingScreenArea = workingScreenArea;
                    windowRect.X = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+WindowRect_X", windowRect.X);
                    windowRect.Y = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+WindowRect_Y", windowRect.Y);
                    windowRect.Width = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+WindowRect_Width", windowRect.Width);
                    windowRect.Height = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+WindowRect_Height", windowRect.Height);


                    screenDPIX = (float)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+ScreenDPIX", screenDPIX);
                    screenDPIY = (float)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+ScreenDPIY", screenDPIY);

                    savedWorkingScreenArea.Width = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+ScreenWidth", workingScreenArea.Width);
                    savedWorkingScreenArea.Height = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+ScreenHeight", workingScreenArea.Height);
                    savedWorkingScreenArea.X = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+ScreenLocationX", workingScreenArea.X);
                    savedWorkingScreenArea.Y = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+ScreenLocationY", workingScreenArea.Y);

                    double oldOpacity = (double)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+Opacity", 1.0);

                    // Example: a saved 0.3 is below 0.39 and becomes 1.0, while 0.395 is kept.
                    if (oldOpacity < MinPaletteOpacity - 0.01)
                    {
                        oldOpacity = 1.0;
                    }

                    Palette.OrigOpacity = oldOpacity;

                    // Content width and height default to 10 when nothing was saved.
                    int oldPaletteWidth = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+PaletteWidth", 10);

                    int contentHeight = (int)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+ContentHeight", 10);

                    bool oldRolledUp = (bool)CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+RolledUp", false);

                    bool bOutOfBounds = false;

                    // With an unchanged screen layout, the saved rectangle is dropped only if it
                    // lies entirely off the virtual screen. The current bounds then replace it,
                    // and the rest of the saved state is still applied.
                    if (savedWorkingScreenArea == workingScreenArea)
                    {
                        if (!windowRect.IntersectsWith(SystemInformation.VirtualScreen))
                        {
                            windowRect = DesktopBounds;
                        }
                    }
                    else
                    {
                        // With a changed layout, any edge outside the current working area marks
                        // the saved state unusable, and the default placement below is used
                        // instead.
                        if (windowRect.Right > workingScreenArea.Right ||
                            windowRect.Bottom > workingScreenArea.Bottom ||
                            windowRect.X < workingScreenArea.X ||
                            windowRect.Y < workingScreenArea.Y)
                        {
                            bOutOfBounds = true;
                        }
                    }

                    object windowStateObj = CustomControlDefaults.GetDefault(mCategory, t, this.Name + "+WindowState", "Not Set");

                    string windowState = (string)windowStateObj;

                    // Saved state is applied only if a window state was stored and the rectangle
                    // fits. Manual start position keeps Windows from choosing its own location
                    // over these bounds.
                    if (windowStateObj != null && windowState != "Not Set" && !bOutOfBounds)
                    {
                        StartPosition = FormStartPosition.Manual;

                        if (windowState == "Normal")
                        {
                            DesktopBounds = windowRect;
                            WindowState = FormWindowState.Normal;

                            if (Palette != null)
                            {
                                // Width is set between SuspendUpdates and ResumeUpdates; height is
                                // set the same way only when the palette was rolled up.
                                Palette.SuspendUpdates();
                                Palette.ContentWidth = oldPaletteWidth;
                                Palette.ResumeUpdates();
                                if (oldRolledUp)
                                {
                                    Palette.SuspendUpdates();
                                    Palette.ContentHeight = contentHeight;
                                    Palette.ResumeUpdates();
                                }
                                else
                                {
                                    Palette.ContentHeight = contentHeight;
                                }
                            }
                         }
                        else if (windowState == "Maximized")
                        {
                            // Bounds are set before maximizing so they become the bounds the
                            // window returns to when restored.
                            DesktopBounds = windowRect;
                            WindowState = FormWindowState.Maximized;
                        }

                    }
                    else
                    {
                        SetInitialWindowState();

                        Rectangle rect = DesktopBounds;

                        // Bottom and right are clamped first, then left and top, so for a window
                        // larger than the working area the top-left edges win. The left check lets
                        // the ExtraLeftMargin strip hang off the left edge. Example: with area
                        // 0,0,1920,1040, the rect 1800,1000,300,200 becomes 1620,840,300,200.
                        if (rect.Bottom > workingScreenArea.Bottom)
                        {
                            rect.Y = workingScreenArea.Bottom - rect.Height;
                        }

                        if (rect.Right > workingScreenArea.Right)
                        {
                            rect.X = workingScreenArea.Right - rect.Width;
                        }

                        if (rect.X + ExtraLeftMargin < workingScreenArea.X)
                        {
                            rect.X = workingScreenArea.X - ExtraLeftMargin;
                        }

                        if (rect.Y < workingScreenArea.Y)
                        {
                            rect.Y = workingScreenArea.Y;
                        }

                        if (rect != DesktopBounds)
                        {
                            DesktopBounds = rect;
                        }

                    }
                    // Roll-up state is applied without animation on every path and defaults to not
                    // rolled up.
                    if (Palette != null)
                    {
                        Palette.SetRollupNoAnim(oldRolledUp);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // State is saved after the base handler, whether or not the close was cancelled.
            SaveWindowState();
        }

        private void SmartForm_AppIsExiting(object sender, EventArgs e)
        {
            SaveWindowState();
        }

        List<Control> mExtraControls = new List<Control>();
        public Palette Palette
        {
            get { return mPalette; }
            set
            {
                // The previous palette is removed from Controls before the new one is placed and
                // added. The new palette's BorderChanged event then drives region updates.
                if(mPalette != null)
                {
                    Controls.Remove(mPalette);
                }
                mPalette = value;
                this.mPalette.Location = new Point(mExtraLeftMargin, 0);
                UpdateRegionAndSize( false, new Point(), false);
                 Controls.Add(mPalette);
                mPalette.BorderChanged += new BorderChangedEventHandler(BorderChangedHandler);
            }
        }
        /// <summary>
        /// Pass-through to the palette's contents that returns null when there is no palette;
        /// setting it with no palette does nothing.
        /// </summary>
        public Control Contents
        {
            get { return mPalette == null ? null : mPalette.Contents; }
            set { if(mPalette != null) {  mPalette.Contents = value; } }
        }

        public bool IsActivated { get { return mPalette != null && mPalette.Activated; } }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (mRestore)
            {
                RestoreWindowState();
            }

        }

        bool mRestore = true;
        /// <summary>
        /// Move and resize record bounds only in Normal state, so mWindowRect keeps the last
        /// restorable rectangle while the window is maximized or minimized.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            if (WindowState == FormWindowState.Normal)
            {
                mWindowRect = DesktopBounds;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (WindowState == FormWindowState.Normal)
            {
                mWindowRect = DesktopBounds;
            }
        }

        /// <summary>
        /// Focus passes to the palette contents on activation so keyboard input reaches them
        /// directly.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            mPalette.Activated = true;
            if (mPalette.Contents != null)
            {
                mPalette.Contents.Focus();
            }
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (mPalette != null)
            {
                mPalette.Activated = false;
            }
        }

        /// <summary>
        /// Clamps the constant into 0..1; with 0.4 it returns 0.4.
        /// </summary>
        public double MinPaletteOpacity { get { return Math.Min(Math.Max(kMinPaletteOpacity, 0), 1); } }

        /// <summary>
        /// Rebuilds the window region as the union of two parts: the palette's border region
        /// shifted right by mExtraLeftMargin, and the shape of each visible extra control (every
        /// one when forced). It then sizes the form to the palette size plus the margin. Example: a
        /// 200x300 palette with a 24-pixel margin gives a 224x300 form.
        /// </summary>
        public void UpdateRegionAndSize(bool updateLocation, Point loc, bool forceExtraControlRegion)
        {
            // The palette's region is cloned, so translating it leaves the palette's own region
            // unchanged.
            Region borderRegion = mPalette.BorderRegion.Clone();
            borderRegion.Translate(mExtraLeftMargin, 0);
            Region ExtraControlRegion = new Region();
            ExtraControlRegion.MakeEmpty();
            foreach (Control c in mExtraControls)
            {
                if (c.Visible || forceExtraControlRegion)
                {
                    // A control with its own Region contributes that shape, moved into form
                    // coordinates and clipped to its bounds; a control without one contributes its
                    // whole rectangle.
                    Region eRegion = c.Region == null ? null : c.Region.Clone();
                    if (eRegion != null)
                    {
                        eRegion.Translate(c.Location.X, c.Location.Y);
                        // This intersect clips only this control's region to its own bounds.
                        eRegion.Intersect(new Rectangle(c.Location, c.Size));
                        ExtraControlRegion.Union(eRegion);
                        eRegion.Dispose();
                    }
                    else
                    {
                        ExtraControlRegion.Union(new Rectangle(c.Location, c.Size));
                    }

                }
            }
            ExtraControlRegion.Union(borderRegion);
            // The previous form region is disposed before the new union replaces it, and the
            // temporary border clone is disposed afterwards.
            if (Region != null)
            {
                Region.Dispose();
            }

            Region = ExtraControlRegion;
            borderRegion.Dispose();
            Size newSize = new Size(mPalette.Size.Width + mExtraLeftMargin, mPalette.Size.Height);
            // When a different location is requested, Bounds is set only if the size also changed.
            // Otherwise only a size change is applied, and the location stays.
            if (updateLocation && Location != loc)
            {
                if (newSize != Size)
                {
                    Rectangle newRect = new Rectangle(loc, newSize);
                    
                    Bounds = newRect;
                }
            }
            else if (newSize != Size)
            {
                Size = newSize;
            }

        }

        /// <summary>
        /// Forwards the palette's requested location, so a border change can move the form as well
        /// as reshape it.
        /// </summary>
        private void BorderChangedHandler(object o, BorderChangedEventArgs e)
        {
            UpdateRegionAndSize(e.UpdateLocation, e.Location, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Detaching the exit handler stops a form whose state was already saved on closing from
        /// being saved again when the application ends.
        /// </summary>
        private void UnInitializeComponent()
        {
              // Remove the Application Exiting event handler since managed
              // code will have been destructed or in the process of being destructed
                Application.ApplicationExit -= new EventHandler(SmartForm_AppIsExiting);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaletteForm));
            this.SuspendLayout();
            // 
            // PaletteForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PaletteForm";
            this.ResumeLayout(false);

        }
        #endregion
    }
}

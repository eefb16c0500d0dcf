using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Utility class to create gradient brushes for backgrounds.
    /// </summary>
    public sealed class GradientBackgroundBrush
    {

        #region Creational

        /// <summary>
        /// Create a green background in the LANDEFEN style.
        /// </summary>
        /// <param name="c">Control.</param>
        /// <returns>The System.Drawing.Brush.</returns>
        public static Brush Create(Control c)
        {
            // The control's BackColor is the bottom colour; the top is derived as half brightness.
            return Create(c.Height, c.BackColor);
        }

        /// <summary>
        /// Function to return the brush to be used to fill background of this box. Draws
        /// a gradient between two shades of green.
        /// </summary>
        /// <param name="c">An enclosing control for size and parent back color.</param>
        /// <param name="topCol">Color at top of gradient.</param>
        /// <param name="botCol">Color at bottom of gradient.</param>
        /// <returns>Brush to fill background of this box.</returns>
        public static Brush Create(Control c, Color topCol, Color botCol)
        {
            return Create(c.Height, topCol, botCol);
        }

        /// <summary>
        /// Function to return the brush to be used to fill background of this box. Draws
        /// a gradient between two shades of green according to the given color for the
        /// bottom color, with the given height.
        /// </summary>
        /// <param name="height">Height of the brush.</param>
        /// <param name="col">Color at bottom of gradient.</param>
        /// <returns>Brush to fill background of this box.</returns>
        public static Brush Create(int height, Color col)
        {
            // Compute colour at top.
            Color topCol = DimColor(col, 50);

            // Create a gradient brush to fill background of box.
            Point p1 = new Point(0, 0);
            // The gradient spans y = 0..height and starts at the brush origin, so the fill only
            // lines up when painting from the control's top. Beyond that range it repeats.
            Point p2 = new Point(0, height);

            // The colour order puts col at y = 0 and the dimmed colour at the bottom, even though
            // the doc names col the bottom colour.
            return new LinearGradientBrush(p1, p2, col, topCol);
        }

        /// <summary>
        /// Function to return the brush to be used to fill background of this box. Draws
        /// a gradient between two shades of green according to the given color for the
        /// bottom color, with the given height.
        /// </summary>
        /// <param name="height">Height of the brush.</param>
        /// <param name="topCol">Color at top of gradient.</param>
        /// <param name="botCol">Color at bottom of gradient.</param>
        /// <returns>Brush to fill background of this box.</returns>
        public static Brush Create(int height, Color topCol, Color botCol)
        {
            // Create a gradient brush to fill background of box up to the title
            Point p1 = new Point(0, 0);
            Point p2 = new Point(0, height);

            return new LinearGradientBrush(p1, p2, topCol, botCol);
        }


        #endregion

        #region Helper functions

        /// <summary>
        /// Function to convert the given color to a darker version by the given
        ///  percentage.
        ///  </summary>
        ///  <param name="col">The color to be dimmed.</param>
        ///  <param name="percent">The percentage to be retined.</param>
        ///  <returns>The dimmed color.</returns>
        private static Color DimColor(Color col, int percent)
        {
            // Integer maths truncates each channel; alpha is kept. R = 201 at 50 gives 100.
            int proMultiplier = 100; 
            return Color.FromArgb(
                col.A,
                col.R * percent / proMultiplier, col.G * percent / proMultiplier, col.B * percent / proMultiplier
                );
        }

        #endregion


        #region Other Interesting Versions

        /// <summary>
        /// Function to create UI background brush.
        /// </summary>
        /// <param name="height">Control height.</param>
        /// <param name="width">Control width.</param>
        /// <param name="forCol">The foreground color.</param>
        /// <param name="backCol">Background Color.</param>
        /// <returns>Filling brush.</returns>
        public static Brush CreateElliptical(int height, int width, Color forCol, Color backCol)
        {
            GraphicsPath gp = new GraphicsPath();

            // The ellipse covers the full width and the middle third of the height. Height 90
            // gives y 30..60.
            Rectangle r = new Rectangle(new Point(0, height / 3), new Size(width, height / 3));
            gp.AddEllipse(r);

            PathGradientBrush p = new PathGradientBrush(gp);
            p.CenterColor = DimColor(forCol, 85);
            // One surround colour per path point, all backCol, so the edge is uniform and only the
            // centre is tinted.
            Color[] colors = new Color[gp.PathPoints.Length];

            for (int i = 0; i < gp.PathPoints.Length; i++)
            {
                colors[i] = backCol;
            }

            p.SurroundColors = colors;

            return p;
        }


        #endregion
    }



    /// <summary>
    /// Panel that can be resized with the mouse.
    /// </summary>
    public class ResizablePanel : Panel
    {
        #region Member variables
        /// <summary>
        /// Control that does all the hard work of resizing for us.
        /// </summary>
        private MouseResizeComponent mResizeComponent;
        #endregion


        /// <summary>
        /// Initialise ResizablePanel.
        /// </summary>
        public ResizablePanel()
        {
            // The component is created against this panel and all resize behaviour is delegated to
            // it; these properties only pass values through.
            mResizeComponent = new MouseResizeComponent(this);
        }

        #region Properties

        /// <summary>
        /// Capabilities relating to the ResizablePanel.
        /// </summary>
        public ResizeCapabilities ResizeCapabilities
        {
            get { return mResizeComponent.ResizeCapabilities; }
            set { mResizeComponent.ResizeCapabilities = value; }
        }

        /// <summary>
        /// Width of the resizing border region around the ResizablePanel.
        /// </summary>
        public BorderWidth BorderWidth
        {
            get { return mResizeComponent.BorderWidth; }
            set { mResizeComponent.BorderWidth = value; }
        }

        /// <summary>
        /// Get/set whether resize occurs when mouse moves as the resizer is dragged.  Setting this
        /// to true is more intuitive, but a little slower.  False speeds resizing up markedly.
        /// </summary>
        public bool UpdateBoundsInDragging
        {
            get { return mResizeComponent.UpdateBoundsInDragging; }
            set { mResizeComponent.UpdateBoundsInDragging = value; }
        }

        /// <summary>
        /// Maximum resize width.
        /// </summary>
        public int MaximumWidth
        {
            get { return mResizeComponent.MaximumWidth; }
            set { mResizeComponent.MaximumWidth = value; }
        }

        /// <summary>
        /// Maximum resize height.
        /// </summary>
        public int MaximumHeight
        {
            get { return mResizeComponent.MaximumHeight; }
            set { mResizeComponent.MaximumHeight = value; }
        }

        /// <summary>
        /// Minimum resize width.
        /// </summary>
        public int MinimumWidth
        {
            get { return mResizeComponent.MinimumWidth; }
            set { mResizeComponent.MinimumWidth = value; }
        }

        /// <summary>
        /// Minimum resize height.
        /// </summary>
        public int MinimumHeight
        {
            get { return mResizeComponent.MinimumHeight; }
            set { mResizeComponent.MinimumHeight = value; }
        }

        /// <summary>
        /// Rectangle interior to the resize border.
        /// </summary>
        public Rectangle InnerBounds
        {
            get { return mResizeComponent.InnerBounds; }
        }

        #endregion

    }

    /// <summary>
    /// It is a container for floating UI element, such as tool buttons, tool palette, message window, etc.
    /// The form's Owner should be set to one main form. When owner is minimized, form will be hidden.
    /// </summary>
    [FloatingWindow(true)]
    public class FloatPaletteForm : System.Windows.Forms.Form
    {
        #region Member variables

        /// <summary>
        /// Z-order is read from the content when it is assigned and written back to the content
        /// when set.
        /// </summary>
        private int mInitZOrder;    	
        private FormFadeAnimationExecutor mAnimeExecutor;
        private FloatWindowContent mContentPanel;
        private bool mCloseByContent = false;

        #endregion


        #region Overrides of Form class

        /// <summary>
        /// Initialize a new FloatPaletteForm
        /// </summary>
        public FloatPaletteForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Get/set the floating window content.
        /// </summary>
        public FloatWindowContent ContentPanel
        {
            get 
            { 
                return mContentPanel; 
            }
            set 
            { 
                // The old content is detached first, so it no longer resizes this form after being
                // replaced.
                if (mContentPanel != null)
                {
                    mContentPanel.BorderChanged -= new BorderChangedEventHandler(ContentPanelBorderChanged);
                    Controls.Remove(mContentPanel);
                }

                mContentPanel = value;

                if (mContentPanel != null)
                {
                    // Set first bounds	
                    UpdateFormBounds(false, Point.Empty);

                    // Then set location
                    mContentPanel.Location = Point.Empty;
                    
                    // Add to our control
                    this.Controls.Add(mContentPanel);
                    
                    // Initialise notification
                    mContentPanel.TopLevelContainer = this;
                    // The order matters: bounds and region are taken from the content before it is
                    // added, and TopLevelContainer is set before the state update that reads it.
                    mContentPanel.UpdateUndockedContentState(this.Location);

                    // Get z-order from the content
                    mInitZOrder = mContentPanel.InitialZOrder;
                    
                    // Runs after the form is sized, so the left/right monitor decision uses the
                    // new bounds.
                    SetMonitorSide();

                    mContentPanel.BorderChanged += new BorderChangedEventHandler(ContentPanelBorderChanged);
                }
            }
        }

       
        // Notification from the content that it needs to resize itself
        void ContentPanelBorderChanged(object sender, BorderChangedEventArgs e)
        {
            UpdateFormBounds(e.UpdateLocation, e.Location);
        }


        // Method to do the actual update once border changed event occurs
        void UpdateFormBounds(bool updateLocation, Point newLocation)
        {
            // The form's window shape follows the content's border region. A null region keeps
            // whatever region was set before.
            if (mContentPanel.BorderRegion != null)
                this.Region = mContentPanel.BorderRegion;

            // Save the updated dimensions
            Size size = mContentPanel.Size;
            
            // So we can see if we need to update our owner
            bool updateOwner = (updateLocation && Location != newLocation) || size != Size;
            
            // Update our form
            if (updateLocation && Location != newLocation)
            {
                // When both position and size change, a single Bounds assignment moves and resizes
                // together, avoiding an intermediate move and then resize.
                if (size != Size)
                {
                    Rectangle bounds = new Rectangle(newLocation, size);
                    Bounds = bounds;
                }
                else
                    this.Location = newLocation;
            }
            else if ( size != Size)
                Size = size;

            // This check has no effect here because mContentPanel was already used above; a null
            // content throws earlier.
            if (mContentPanel != null)
                mContentPanel.UpdateUndockedContentState(Location);
            

            // Redraw our parent
            if (updateOwner && Owner != null && Owner.IsHandleCreated)
            {
                // Update repaints the owner and its other floating forms right away, so nothing
                // shows where this form used to be.
                Owner.Update();

                // Propagate an early notification to our children for best effect
                foreach (Form f in Owner.OwnedForms)
                {
                    // Forms with no handle are skipped because Update would otherwise create their
                    // window.
                    if (f.IsHandleCreated)
                        f.Update();
                }
            }
        }


        /// <summary>
        /// Open the floating form with optioanl animation.
        /// </summary>
        /// <param name="animate">Should or should not animate open the form.</param>
        public void Open(bool animate)
        {
            // Near-zero opacity is set before Show so the form does not flash fully visible.
            // Systems that reject layered windows throw Win32Exception, and the form then shows
            // opaque with no animation.
            if (DockPalette.Animate && animate != false)
            {
                bool animatable = true;
                try
                {
                    Opacity = 0.01;
                }
                catch (Win32Exception)
                {
                    // This assignment is not guarded; if layering failed, setting 1 disables it
                    // again.
                    Opacity = 1;
                    animatable = false;
                }

                Show();

                // Animate fading
                if (animatable)
                {
                    // The fade goes from the current opacity to the content's stored opacity, not
                    // necessarily to 1.
                    AnimationExecutor.AppendTask(0, new PaletteFormFadeAnimation(
                        this, OrigOpacity));
                    AnimationExecutor.BeginAnimation();
                }
            }
            else
            {
                Show();
                try
                {
                    Opacity = OrigOpacity;
                }
                catch (Win32Exception)
                {
                }
            }

            // Windows shows an owned window above its owner; Mono maps it where it was stacked.
            BringToFront();

            // Let content panel to prepare itself
            if (mContentPanel != null)
                mContentPanel.ComputeSize();
        }

        /// <summary>
        /// Close the floating form with optional animation.
        /// </summary>
        /// <param name="animate">Whether to animate the closing animation.</param>
        public void Close(bool animate)
        {
            // Without animation, the fade-out task calls Close from End once it finishes.
            if (DockPalette.Animate && animate)
            {
                AnimationExecutor.AppendTask(0, new PaletteFormFadeAnimation(
                    this, 0.0));
                AnimationExecutor.BeginAnimation();
            }
            else
            {
                // Close immediately
                OrigOpacity = Opacity;
                // The current opacity is saved so reopening fades back to it. The flag lets
                // OnClosing allow this one close instead of cancelling it.
                mCloseByContent = true;
                base.Close();
                mCloseByContent = false;
            }
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Get/set the form's original opacity after built
        /// </summary>
        public double OrigOpacity
        {
            get
            {
                // Without content, the form is treated as fully opaque, and setting the value has
                // no effect.
                if (mContentPanel == null)
                    return 1.0;

                return mContentPanel.OriginalOpacity;                
            }
            set
            { 
                if (mContentPanel != null)
                    mContentPanel.OriginalOpacity = value;
            }
        }

        /// <summary>
        /// The initial z-order
        /// </summary>
        internal int InitialZOrder
        {
            get 
            { 
                return mInitZOrder; 
            }
            set
            {
                mInitZOrder = value;
                if (mContentPanel != null)
                    mContentPanel.InitialZOrder = mInitZOrder;
            }
        }

        /// <summary>
        /// Whether the content is a dock palette used for a toolbar.
        /// </summary>
        internal bool ForToolbar
        {
            get
            {
                DockPalette palette = mContentPanel as DockPalette;
                // False when there is no content or the content is not a DockPalette.
                return palette != null && palette.ForToolbar;
            }
        }

        /// <summary>
        /// Lazily created fade animation executor.
        /// </summary>
        private FormFadeAnimationExecutor AnimationExecutor
        {
            get
            {
                if (mAnimeExecutor == null)
                    mAnimeExecutor = new FormFadeAnimationExecutor();

                return mAnimeExecutor;
            }
        }

       
        #endregion

        #region Private methods

        /// <summary>
        /// UI fade animation executor.
        /// </summary>
        private class FormFadeAnimationExecutor : UIAnimationExecutor
        {
            public override bool Animate
            {
                get
                {
                    return DockPalette.Animate;
                }
            }
            public override int FrameRate
            {
                get
                {
                    // At 60 frames per second and 7 frames per job, a fade lasts about 117 ms.
                    return 60;
                }
            }
        }


        /// <summary>
        /// Fading animation.
        /// </summary>
        private class PaletteFormFadeAnimation : AAnimationJob
        {
            #region Member variables
            private double mStartOpacity;
            private double mEndOpacity;
            private double mDeltaOpacity;
            private FloatPaletteForm mForm;
            #endregion

            #region Constructor
            public PaletteFormFadeAnimation(FloatPaletteForm form, double endOpacity)
            {
                mForm = form;
                mEndOpacity = endOpacity;
            }
            #endregion

            #region Public methods

            public FloatPaletteForm Form
            {
                get
                {
                    return mForm;
                }
            }

            public override string Name
            {
                get
                {
                    return "PaletteFormFadeAnimation";
                }
            }

            public override int TotalFrames
            {
                get
                {
                    return 7;
                }
            }


            
            public override void OnFrameTick(FrameTickEventArgs e)
            {
                base.OnFrameTick (e);

                if (mForm != null)
                {
                    try
                    {
                        // Percent runs from 0 to 1 across the job. Start 0.01 and end 0.9 give
                        // 0.455 halfway. Layering failures are swallowed, so the fade just stops
                        // changing.
                        mForm.Opacity = mStartOpacity + e.Percent * mDeltaOpacity;
                    }
                    catch (Win32Exception)
                    { }
                }
            }

            public override void Begin()
            {
                base.Begin ();

                if (mForm  != null)
                {
                    // The start value is read when the job begins rather than when it is built, so
                    // a fade queued mid-animation continues from the current opacity.
                    mStartOpacity = mForm.Opacity;
                    mDeltaOpacity = (mEndOpacity - mStartOpacity);

                    // A fade-out saves the opacity to restore on the next open and disables the
                    // form so it takes no input while fading.
                    if (mEndOpacity <= 0.01)
                    {
                        mForm.OrigOpacity = mStartOpacity;
                        mForm.Enabled = false;
                    }
                }
            }

            public override void End()
            {
                base.End ();

                if (mForm != null)
                {
                    
                    // Fading out to disappear
                    if (mEndOpacity <= 0.01)
                    {
                        // The flag is needed because OnClosing would otherwise cancel the close
                        // and hand it back to the content.
                        mForm.mCloseByContent = true;
                        mForm.Close();
                        mForm.mCloseByContent = false;                        
                    }

                    // Fading in to totally visible
                    // after Windows animation finishes
                    if (mEndOpacity >= 0.99)
                    {
                        try
                        {
                            // Once fully visible, layering is turned off to avoid the cost of a
                            // transparent window. The 0.99 threshold means content opacities below
                            // that keep layering on.
                            mForm.AllowTransparency = false;
                        }
                        catch (Win32Exception)
                        { }
                    }
                }
            }
            #endregion
        }

        #endregion


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FloatPaletteForm));
            this.SuspendLayout();
            // 
            // FloatPaletteForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FloatPaletteForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        #region Overrides of Control class

        /// <summary>
        /// Adds the tool window extended style to the form.
        /// </summary>
        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                // WS_EX_TOOLWINDOW keeps the palette out of the taskbar and Alt+Tab and gives it a
                // tool window frame.
                CreateParams cp = base.CreateParams;

                // Add tool window style
                cp.ExStyle |= 0x00000080; // tool window

                return cp;
            }
        }


        /// <summary>
        /// When closing, just hide the form. Later need to reuse it.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Hook to animation when not close by content
            if (!mCloseByContent)
            {
                // Cancel the close
                e.Cancel = true;

                // Outside closes such as Alt+F4 are cancelled and passed to the content, which
                // decides how to close. Toolbar palettes ignore such closes completely.
                if (mContentPanel != null && !ForToolbar)
                    mContentPanel.Close();
            }

            // The base OnClosing still runs for cancelled closes, so Closing handlers see Cancel
            // already true.
            base.OnClosing (e);
        }

        /// <summary>
        /// When closed, bring the owner to front.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed (e);

            if (Owner != null)
            {
                // The owner is raised so focus returns to the main window instead of another
                // application.
                Owner.BringToFront();
                // Windows keeps the owner's other owned windows above it; Mono does not.
                foreach (Form owned in Owner.OwnedForms)
                    owned.BringToFront();
            }
        }

        /// <summary>
        /// Update the floating content's state to let them ajust the left arrow position.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);

            // Moving may place the form on the other side of a monitor, so the content re-decides
            // its arrow side.
            SetMonitorSide();

            if (mContentPanel != null)
                mContentPanel.UpdateUndockedContentState(this.Location);
        }

        /// <summary>
        /// Update the floating content's state to let them ajust the left arrow position.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            SetMonitorSide();

            if (mContentPanel != null)
                mContentPanel.UpdateUndockedContentState(this.Location);
        }

        private void SetMonitorSide()
        {
            if (mContentPanel != null)
            {
                // The side is computed from this form's bounds, so it must run after the move or
                // resize has been applied.
                GraphicsHelper.MonitorSide side = GraphicsHelper.ControlOnLeftOrRight(this);
                mContentPanel.SetMonitorSide(side);
            }
        }

      

        // Set our font when we are a top level control
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);

            // The shared UI font is only applied when a top-level form is registered; otherwise
            // the designer font stays.
            if (CustomControlDefaults.TopLevelForm != null)
                Font = LANDEFEN.UI.CustomControls.CustomControlDefaults.DefaultUIFont;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The content belongs to this form and is disposed with it, after unhooking so it
            // cannot call back during disposal.
            if (disposing && mContentPanel != null)
            {
                mContentPanel.BorderChanged -= new BorderChangedEventHandler(ContentPanelBorderChanged);
                mContentPanel.Dispose();
            }
            base.Dispose(disposing);
        }
    }


    /// <summary>
    /// Indicates if this class is floating window which can be moved outside
    /// of parent bounds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple=true)]
    public sealed class FloatingWindowAttribute : Attribute
    {
        private bool mIsFloatingWindow;

        public FloatingWindowAttribute(bool isFloatingWindow)
        {
            // AllowMultiple is set, so more than one of these attributes can appear on a type with
            // different values.
            mIsFloatingWindow = isFloatingWindow;
        }

        /// <summary>
        /// Indicates if it is floating window.
        /// </summary>
        public bool IsFloatingWindow
        {
            get
            {
                return mIsFloatingWindow;
            }
        }
    }

}

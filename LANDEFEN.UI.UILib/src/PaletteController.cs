using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Implements <see cref="AController"/> for controlling one <see cref="Palette"/>.<br></br>
    /// Also implements <see cref="IAnchoringProvider"/>.
    /// </summary>    
    public class PaletteController : APaletteController, IAnchoringProvider
    {
        #region Public events
        /// <summary>
        /// Raised when the <see cref="Palette"/> is about to be moved or resized
        /// </summary>
        public event BorderChangingEventHandler ControllerPosChanging;

        /// <summary>
        /// Raised after moving or resizing of the <see cref="Palette"/> 
        /// </summary>
        public event BorderChangedEventHandler ControllerPosChanged;

        /// <summary>
        /// Raised when the left top corner of the <see cref="Palette"/> is about to be moved 
        /// </summary>
        public event BorderChangingEventHandler StartPosChanging;

        /// <summary>
        /// Raised when the bottom right corner of the <see cref="Palette"/> is about to be moved 
        /// </summary>
        public event BorderChangingEventHandler EndPosChanging;

        /// <summary>
        /// Raised when the <see cref="Palette"/> is resized
        /// </summary>
        public event EventHandler Resize;
        #endregion

        #region Private members
        /// <summary>
        /// The associate <see cref="PaletteForm"/>.<br></br>
        /// </summary>
        PaletteForm mPalette;
        /// <summary>
        /// The dock capabilities of the <see cref="Palette"/>
        /// </summary>
        DockCapability mDockCapability;
        /// <summary>
        /// Assume the final location of the <see cref="Palette"/> during moving or resizing
        /// </summary>
        Rectangle mExpectBounds;
        /// <summary>
        /// Used in <see cref="AnchoringPalette"/>
        /// </summary>
        bool mIsAllowAnchoring;
        #endregion

        #region Public properties

        /// <summary>
        /// The assume [expected] rectangle of the <see cref="Palette"/>.<br></br>
        /// Note: we need to assume the expected border because the Border* events happen during the move or resize operation.
        /// </summary>
        public Rectangle ExpectBounds
        {
            get { return mExpectBounds; }
            set { mExpectBounds = value; }
        }

        /// <summary>
        /// Allow anchoring or not
        /// </summary>
        public bool IsAllowAnchoring
        {
            get { return mIsAllowAnchoring; }
            set
            {
                mIsAllowAnchoring = value;
                // Keeps the controller flag and the palette's own AllowAnchoring in step; setting
                // only the field would leave the palette unchanged.
                mPalette.Palette.AllowAnchoring = value;
            }
        }

        /// <summary>
        /// Get the PaletteForm that associated to this controller
        /// </summary>
        public CustomControls.PaletteForm Form
        {
            get { return mPalette; }
        }

        /// <summary>
        /// The rectangle of the <see cref="Palette"/>. <br></br>
        /// Note: the <see cref="Palette.CurrentContentHeight"/> and <see cref="Palette.CompactContentHeight"/> are also considered
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                // The rectangle covers the palette itself, not the whole form: X skips
                // ExtraLeftMargin, and height uses the compact content height while compacted.
                // Example: ContentWidth 200, border 2, header 20, content 100 and footer 10 give a
                // 204 x 134 rectangle at (Location.X + ExtraLeftMargin, Location.Y).
                Palette p = mPalette.Palette;
                int contentHeight = p.InCompactState ? p.CompactContentHeight : p.CurrentContentHeight;
                Rectangle rc = new Rectangle(mPalette.Location.X + mPalette.ExtraLeftMargin, mPalette.Location.Y,
                    p.ContentWidth + 2 * p.PaletteBorderWidth,
                    p.HeaderHeight + contentHeight + p.FooterHeight + 2 * p.PaletteBorderWidth);
                return rc;
            }
        }

        /// <summary>
        /// Get/Set the dock control
        /// </summary>
        public DockCapability DockCapability
        {
            get { return mDockCapability; }
            set { mDockCapability = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor with a <see cref="PaletteForm"/>
        /// </summary>
        /// <param name="form">The associated <see cref="PaletteForm"/></param>
        public PaletteController(PaletteForm form)
        {
            mPalette = form;
            mDockCapability = DockCapability.Bottom;
            // Must follow the assignment of mPalette, since Bounds reads it. ExpectBounds equals
            // the current bounds until the first BorderChanging event.
            mExpectBounds = Bounds;

            // Each palette event is raised again with this controller as sender, so listeners see
            // the controller rather than the Palette.
            mPalette.Palette.BorderChanging += new BorderChangingEventHandler(PaletteBorderChanging);
            mPalette.Palette.BorderChanged += new BorderChangedEventHandler(PaletteBorderChanged);
            mPalette.Palette.StartPosChanging += new BorderChangingEventHandler(PaletteStartPosChanging);
            mPalette.Palette.EndPosChanging += new BorderChangingEventHandler(PaletteEndPosChanging);
            mPalette.Palette.Resize += new EventHandler(PaletteResize);
        }
        #endregion

        #region Event handlers
        private void PaletteBorderChanged(object sender, BorderChangedEventArgs e)
        {
            if (ControllerPosChanged != null)
                ControllerPosChanged(this, e);
        }

        private void PaletteResize(object sender, EventArgs e)
        {
            if (Resize != null)
                Resize(this, EventArgs.Empty);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The controller's position changes
        /// </summary>
        /// <param name="newBounds">new bound</param>
        public override void ChangeControllerBounds(Rectangle newBounds)
        {
            mPalette.Palette.PaletteRealWorldBounds = newBounds;
        }

        /// <summary>
        /// The controller changes its location by the give size
        /// </summary>
        /// <param name="offset">offset</param>
        public override void ChangeControllerLoaction(Size offset)
        {
            // Only the form moves; ExpectBounds keeps its previous value.
            mPalette.Location += offset;
        }

        /// <summary>
        /// If the AllowAnchoring property of the <see cref="Palette"/> is on, then when the controller changes its location 
        /// (i.e. when the palette moves), the form that contains the Palette also needs to be moved.
        /// </summary>
        /// <param name="offset">offset</param>
        public void UpdateFormLocation(Size offset)
        {
            mPalette.Palette.UpdateOwnerLocation(offset);
        }
        #endregion

        #region Event handlers
        private void PaletteEndPosChanging(object sender, BorderChangingEventArgs e)
        {
            if (EndPosChanging != null)
                EndPosChanging(this, e);
        }

        private void PaletteStartPosChanging(object sender, BorderChangingEventArgs e)
        {
            if (StartPosChanging != null)
                StartPosChanging(this, e);
        }

        private void PaletteBorderChanging(object sender, BorderChangingEventArgs e)
        {
            // Stored before ControllerPosChanging is raised, so its handlers, which receive this
            // controller, read the pending rectangle through ExpectBounds.
            mExpectBounds = e.ExpectBounds;
            if (ControllerPosChanging != null)
                ControllerPosChanging(this, e);
        }
        #endregion

        #region IAnchoringProvider members
        /// <summary>
        /// Process anchoring for palette controller
        /// </summary>
        /// <param name="controller">the controller to be processed anchored</param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="direction">resize direction (if palette is being resized)</param>
        /// <param name="targetBounds">rectangle of the controller after anchoring</param>
        /// <returns>The status of the palette after anchoring</returns>
        public DockType ProcessAnchoring(PaletteController controller, int dockDistance, ResizeDirection direction,
            out Rectangle targetBounds)
        {
            // The capability tested is this provider's, not the moving controller's. Outer
            // snapping runs first, inner snapping second, and both results are combined into the
            // returned flags.
            DockType dockType = DockType.None;
            targetBounds = controller.ExpectBounds;

            if ((DockCapability & DockCapability.OuterAll) != 0)
            {
                // controller.Bounds is the rectangle before the move or resize; ExpectBounds is
                // where it is heading.
                DockType d = AnchorProcessHelper.OuterToOuterAnchor(controller.Bounds, controller.ExpectBounds, this.Bounds,
                    DockCapability, dockDistance, direction, out targetBounds);

                dockType |= d;
            }

            if ((DockCapability & DockCapability.InnerAll) != 0)
            {
                // The inner pass starts from the outer-snapped rectangle. As a side effect, the
                // moving controller's ExpectBounds changes here even if the caller discards
                // targetBounds.
                controller.ExpectBounds = targetBounds;
                dockType |= AnchorProcessHelper.OuterToInnerAnchor(controller.Bounds, controller.ExpectBounds, this.Bounds,
                    DockCapability, dockDistance, direction, out targetBounds);
            }

            return dockType;
        }
        #endregion

    }

    /// <summary>
    /// Implements <see cref="AController"/> for controlling a collection of <see cref="PaletteController"/>s.<br></br>  
    /// Also implements <see cref="IAnchoringProvider"/> and is the target for change border. 
    /// </summary>
    public class CompositePaletteController : APaletteController, IAnchoringProvider
    {
        DockCapability mDockCapability;

        List<PaletteController> mPaletteControllers;

        /// <summary>
        /// Default constructor
        /// </summary>
        public CompositePaletteController()
        {
            mDockCapability = DockCapability.All;
            mPaletteControllers = new List<PaletteController>();
        }

        /// <summary>
        /// Construct with a list of palette controllers
        /// </summary>
        /// <param name="controllers">list of palette controllers</param>
        public CompositePaletteController(List<PaletteController> controllers)
        {
            mDockCapability = DockCapability.All;
            // The list is kept by reference, so later changes made by the caller show up in this
            // controller.
            mPaletteControllers = controllers;
        }

        /// <summary>
        /// Get the palette controllers in this composite controller
        /// </summary>
        public List<PaletteController> Controllers
        {
            get { return mPaletteControllers; }
        }

        /// <summary>
        /// Get the main (top-left) palette controller
        /// </summary>
        public PaletteController MainController
        {
            get { return GetMainController(); }
        }

        /// <summary>
        /// Change the bounds of controller.<br></br>
        /// The main controller's (top-left) bounds gets changed to <paramref name="newBounds"/>. Other controllers gets
        /// changed accordingly.
        /// </summary>
        /// <param name="newBounds">new bounds</param>
        public override void ChangeControllerBounds(Rectangle newBounds)
        {
            // Requires at least one controller, because MainController is null for an empty list.
            // It is read once, so the same palette stays main while bounds change.
            PaletteController mainController = MainController;
            PaletteForm f = mainController.Form;
            Size offset = Size.Empty;
            // Offsets come from the main palette's old bounds, so they must be computed before the
            // loop resizes it. Example: form at (100,50), ExtraLeftMargin 4, old size 200x150,
            // newBounds (94,50,210,170). Then mOffset is (-10,0), the width offset is -10+10 = 0
            // and the height offset is 0+20 = 20, so the others stay put horizontally and move
            // down 20.
            Size mOffset = new Size(newBounds.Left - f.Location.X - f.ExtraLeftMargin, newBounds.Top - f.Location.Y);

            // With no horizontal move the width change is ignored, so resizing by the right edge
            // never shifts the other palettes sideways. Vertically the height change is always
            // added.
            offset.Width = (mOffset.Width == 0) ? mOffset.Width : mOffset.Width + (newBounds.Width - mainController.Bounds.Width);
            offset.Height = mOffset.Height + (newBounds.Height - mainController.Bounds.Height);

            // Only the main palette is resized; the others are translated by the same offset.
            foreach (PaletteController pc in mPaletteControllers)
            {
                if (pc == mainController)
                {
                    pc.ChangeControllerBounds(newBounds);
                    continue;
                }
                pc.Form.Location += offset;
            }
        }

        /// <summary>
        /// Change the location (position) of the controller by the given  <paramref name="offset"/>
        /// </summary>
        /// <param name="offset">offset to move</param>
        public override void ChangeControllerLoaction(Size offset)
        {
            foreach (PaletteController pc in mPaletteControllers)
            {
                pc.Form.Location += offset;
            }
        }

        #region IAnchoringProvider members
        /// <summary>
        /// Get the rectangle of the controller
        /// </summary>
        public Rectangle Bounds
        {
            get { return GetControllerBound(); }
        }

        /// <summary>
        /// Get/Set the dock control
        /// </summary>
        public DockCapability DockCapability
        {
            get { return mDockCapability; }
            set { mDockCapability = value; }
        }

        /// <summary>
        /// No process is needed for CompositePaletteController
        /// </summary>
        public DockType ProcessAnchoring(PaletteController controller, int dockDistance, ResizeDirection direction,
            out Rectangle targetBounds)
        {
            // The group never snaps anything itself: the expected bounds pass through unchanged
            // with no dock flags.
            targetBounds = controller.ExpectBounds;

            return DockType.None;
        }
        #endregion

        #region private methods
        /// <summary>
        /// The collective bound of all palette controllers
        /// </summary>
        /// <returns>the bounds</returns>
        Rectangle GetControllerBound()
        {
            if (mPaletteControllers.Count == 0)
                return Rectangle.Empty;

            // Union of all member bounds. Example: (0,0,100,50) and (80,40,60,60) give
            // (0,0,140,100).
            int left, top, right, bottom;

            left = mPaletteControllers[0].Bounds.Left;
            top = mPaletteControllers[0].Bounds.Top;
            right = mPaletteControllers[0].Bounds.Right;
            bottom = mPaletteControllers[0].Bounds.Bottom;

            foreach (PaletteController c in mPaletteControllers)
            {
                if (c.Bounds.Left < left)
                    left = c.Bounds.Left;

                if (c.Bounds.Right > right)
                    right = c.Bounds.Right;

                if (c.Bounds.Bottom > bottom)
                    bottom = c.Bounds.Bottom;

                if (c.Bounds.Top < top)
                    top = c.Bounds.Top;
            }

            return new Rectangle(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Get the top-left <see cref="PaletteController"/>
        /// </summary>
        /// <returns></returns>
        PaletteController GetMainController()
        {
            if (mPaletteControllers.Count == 0)
                return null;
            PaletteController c = mPaletteControllers[0];
            foreach (PaletteController pc in mPaletteControllers)
            {
                // Only Y is compared; on equal Y the earlier controller in the list is kept.
                if (pc.Bounds.Y < c.Bounds.Y)
                    c = pc;
            }
            return c;
        }
        #endregion
    }
}

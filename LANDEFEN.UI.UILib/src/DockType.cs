using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Helper class for anchoring process.
    /// </summary>
    public class AnchorProcessHelper
    {
        /// <summary>
        /// Try to inner dock by detecting whether <paramref name="fromRect"/> can be anchored two the inner four borders of <paramref name="toRect"/>.
        /// </summary>
        /// <param name="oldRect">The rectangle before resizing, is used only when the <paramref name="direction"/> is not <see cref="ResizeDirection.None"/> .</param>
        /// <param name="fromRect">The rectangle of <see cref="PaletteController"/> that be considered being anchored</param>
        /// <param name="toRect">The rectangle of <see cref="IAnchoringProvider"/> that will receive anchoring <paramref name="fromRect"/></param>
        /// <param name="cap">The dock capabilities</param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="direction">resize direction (if palette is being resized)</param>
        /// <param name="targetRect">the new border of target after anchoring</param>
        /// <returns>Dock type</returns>
        public static DockType OuterToInnerAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect,
            DockCapability cap, int dockDistance, ResizeDirection direction, out Rectangle targetRect)
        {
            // Inner snapping aligns an edge with the same edge of toRect. When moving, a snap
            // shifts the rectangle and keeps its size. When resizing, only an edge named in
            // direction snaps, and the size changes.
            DockType dockType = DockType.None;
            targetRect = fromRect;
            // when move (ie. no resize direction) `from` the palette, loose the dock distance
            int dockExtra = (direction == ResizeDirection.None) ? dockDistance : 0;

            // Edges are tested in place on targetRect, so a right snap can move the left edge out
            // of reach. Example: toRect (0,0,300,400), fromRect at X 5 with width 290, distance 8,
            // moving: the right gap of 5 snaps X to 10, the left gap becomes 10, and no left snap
            // follows.
            if (CanHorizontalAnchor(fromRect, toRect, true, dockExtra))
            {

                if (Math.Abs(targetRect.Right - toRect.Right) <= dockDistance)
                {
                    // Move is matched exactly, while resize values are tested by flag bits, so a
                    // direction with several edge bits can snap several edges in one call.
                    if (direction == ResizeDirection.None)
                    {
                        targetRect.X = toRect.Right - targetRect.Width;
                        dockType |= DockType.RightToRight;
                    }
                    else if ((direction & ResizeDirection.Right) != 0)
                    {
                        targetRect.Width = toRect.Right - targetRect.Left;
                        dockType |= DockType.RightToRight;
                    }
                }

                if (Math.Abs(targetRect.Left - toRect.Left) <= dockDistance)
                {
                    if (direction == ResizeDirection.None)
                    {
                        targetRect.X = toRect.Left;
                        dockType |= DockType.LeftToLeft;
                    }
                    else if ((direction & ResizeDirection.Left) != 0)
                    {
                        // Width must be set before X. Right is X + Width, so this order keeps the
                        // right edge fixed. Example: X 12, width 100, toRect.Left 10 gives width
                        // 102 at X 10, right edge still 112.
                        targetRect.Width = targetRect.Right - toRect.Left;
                        targetRect.X = toRect.Left;
                        dockType |= DockType.LeftToLeft;
                    }
                }
            }

            // The vertical pass reads targetRect after any horizontal snap, but its overlap test
            // uses the unsnapped fromRect.
            if (CanVerticalAnchor(fromRect, toRect, true, dockExtra))
            {
                if (Math.Abs(targetRect.Bottom - toRect.Bottom) <= dockDistance)
                {
                    if (direction == ResizeDirection.None)
                    {
                        targetRect.Y = toRect.Bottom - targetRect.Height;
                        dockType |= DockType.BottomToBottom;
                    }
                    else if ((direction & ResizeDirection.Bottom) != 0)
                    {
                        // Top stays fixed; only the bottom edge moves to toRect.Bottom.
                        targetRect.Height = toRect.Bottom - targetRect.Top;
                        dockType |= DockType.BottomToBottom;
                    }
                }

                if (Math.Abs(targetRect.Top - toRect.Top) <= dockDistance)
                {
                    if (direction == ResizeDirection.None)
                    {
                        targetRect.Y = toRect.Y;
                        dockType |= DockType.TopToTop;
                    }
                    else if ((direction & ResizeDirection.Top) != 0)
                    {
                        targetRect.Height =  targetRect.Bottom - toRect.Top;
                        targetRect.Y = toRect.Y;
                        dockType |= DockType.TopToTop;
                    }
                }
            }

            return dockType;
        }

        /// <summary>
        /// Try to outer dock by detecting whether <paramref name="fromRect"/> can be anchored two the outer four borders of <paramref name="toRect"/>.
        /// </summary>
        /// <param name="oldRect">The rectangle before resizing, is used only when the <paramref name="direction"/> is not <see cref="ResizeDirection.None"/> .</param>        
        /// <param name="fromRect">The rectangle of <see cref="PaletteController"/> that be considered being anchored</param>
        /// <param name="toRect">The rectangle of <see cref="IAnchoringProvider"/> that will receive anchoring <paramref name="fromRect"/></param>
        /// <param name="cap">The dock capabilities</param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="direction">resize direction (if palette is being resized)</param>
        /// <param name="targetRect">the new border of target after anchoring</param>
        /// <returns>Dock type</returns>
        /// <remarks>
        /// The method is also called by inner docking palette, and the given three <see cref="Rectangle"/>s are all in client coordinates of the top-level form.
        /// </remarks>
        public static DockType OuterToOuterAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect,
            DockCapability cap, int dockDistance, ResizeDirection direction, out Rectangle targetRect)
        {
            // Outer snapping puts an edge against the opposite edge of toRect, so the two
            // rectangles end up side by side.
            DockType dockType = DockType.None;
            targetRect = fromRect;
            // when move (ie. no resize direction) `from` the palette, loose the dock distance
            int dockExtra = (direction == ResizeDirection.None) ? dockDistance : 0;

            // While moving, dockExtra lets rectangles that miss each other vertically by up to
            // dockDistance still snap sideways. While resizing it is 0, so they must overlap or
            // touch. Example: toRect.Bottom 100, fromRect.Top 105, distance 8: accepted when
            // moving, rejected when resizing.
            if (CanHorizontalAnchor(fromRect, toRect, false, dockExtra))
            {
                if (Math.Abs(targetRect.Right - toRect.Left) <= dockDistance)
                {
                    if (direction == ResizeDirection.None)
                    {
                        targetRect.X = toRect.Left - targetRect.Width;
                        dockType |= DockType.RightToLeft;
                    }
                    else if ((direction & ResizeDirection.Right) != 0)
                    {
                        // Resizing by the right edge keeps X and makes the width reach exactly
                        // toRect.Left.
                        targetRect.Width = toRect.Left - targetRect.Left;
                        dockType |= DockType.RightToLeft;
                    }
                }

                // When moving with both gaps in reach, this check runs on the already snapped
                // rectangle, and its X is the one kept.
                if (Math.Abs(targetRect.Left - toRect.Right) <= dockDistance)
                {
                    if (direction == ResizeDirection.None)
                    {
                        targetRect.X = toRect.Right;
                        dockType |= DockType.LeftToRight;
                    }
                    else if ((direction & ResizeDirection.Left) != 0)
                    {
                        // Width is set before X so the right edge stays fixed.
                        targetRect.Width = targetRect.Right - toRect.Right;
                        targetRect.X = toRect.Right;
                        dockType |= DockType.LeftToRight;
                    }
                }
            }

            if (CanVerticalAnchor(fromRect, toRect, false, dockExtra))
            {
                if (Math.Abs(targetRect.Bottom - toRect.Top) <= dockDistance)
                {
                    if (direction == ResizeDirection.None)
                    {
                        targetRect.Y = toRect.Y - targetRect.Height;
                        dockType |= DockType.BottomToTop;
                    }
                    else if ((direction & ResizeDirection.Bottom) != 0)
                    {
                        targetRect.Height = toRect.Top - targetRect.Top;
                        dockType |= DockType.BottomToTop;
                    }
                }

                if (Math.Abs(targetRect.Top - toRect.Bottom) <= dockDistance)
                {
                    if (direction == ResizeDirection.None)
                    {
                        targetRect.Y = toRect.Bottom;
                        dockType |= DockType.TopToBottom;
                    }
                    else if ((direction & ResizeDirection.Top) != 0)
                    {
                        // Height is computed from the current Bottom before Y changes, so the
                        // bottom edge stays put.
                        targetRect.Height = targetRect.Bottom - toRect.Bottom;
                        targetRect.Y = toRect.Bottom;
                        dockType |= DockType.TopToBottom;
                    }
                }
            }

            return dockType;
        }

        /// <summary>
        /// Try to outer dock by detecting whether the left border of <paramref name="fromRect"/> can be anchored two the left border (inner dock) or right border (outer dock) of <paramref name="toRect"/>.
        /// </summary>
        /// <param name="oldRect">The rectangle before resizing, is used only when the <paramref name="direction"/> is not <see cref="ResizeDirection.None"/> .</param>  
        /// <param name="fromRect">The rectangle of <see cref="PaletteController"/> that be considered being anchored</param>
        /// <param name="toRect">The rectangle of <see cref="IAnchoringProvider"/> that will receive anchoring <paramref name="fromRect"/></param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="cap">The dock capabilities</param>
        /// <param name="direction">resize direction (if palette is being resized)</param>
        /// <param name="targetRect">the new border of target after anchoring</param>
        /// <returns>Dock type</returns>
        /// <remarks>
        /// The method is also called by inner docking palette, and the given three <see cref="Rectangle"/>s are all in client coordinates of the top-level form.
        /// </remarks>
        public static DockType LeftAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect, int dockDistance, DockCapability cap, ResizeDirection direction, out Rectangle targetRect)
        {
            // Unlike the two methods above, each snap is gated by its own cap flag, the overlap
            // tolerance is always dockDistance, and only the position changes, never the size.
            DockType dockType = DockType.None;
            targetRect = fromRect;

            if (CanHorizontalAnchor(fromRect, toRect, false, dockDistance))
            {
                if ((cap & DockCapability.InnerLeft) != 0 && Math.Abs(targetRect.Left - toRect.Left) <= dockDistance)
                {
                    targetRect.X = toRect.Left;
                    dockType |= DockType.LeftToLeft;
                }

                // This check sees the X set by the inner snap above. Both therefore fire only when
                // toRect is no wider than dockDistance, and then X ends at toRect.Right.
                if ((cap & DockCapability.OuterRight) != 0 && Math.Abs(targetRect.Left - toRect.Right) <= dockDistance)
                {
                    targetRect.X = toRect.Right;
                    dockType |= DockType.LeftToRight;
                }
            }

            return dockType;
        }

        /// <summary>
        /// Process anchoring for the right border.<br></br>
        /// </summary>
        /// <param name="oldRect">The rectangle before resizing, is used only when the <paramref name="direction"/> is not <see cref="ResizeDirection.None"/> .</param> 
        /// <param name="fromRect">The rectangle of <see cref="PaletteController"/> that be considered being anchored</param>
        /// <param name="toRect">The rectangle of <see cref="IAnchoringProvider"/> that will receive anchoring <paramref name="fromRect"/></param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="cap">The dock capabilities</param>
        /// <param name="direction">resize direction (if palette is being resized)</param>
        /// <param name="targetRect">the new border of target after anchoring</param>
        /// <returns>Dock type</returns>
        /// <remarks>
        /// The method is also called by inner docking palette, and the given three <see cref="Rectangle"/>s are all in client coordinates of the top-level form.
        /// </remarks>
        public static DockType RightAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect, int dockDistance, DockCapability cap, ResizeDirection direction, out Rectangle targetRect)
        {
            DockType dockType = DockType.None;
            targetRect = fromRect;

            if (CanHorizontalAnchor(fromRect, toRect, false, dockDistance))
            {
                if ((cap & DockCapability.InnerRight) != 0 && Math.Abs(targetRect.Right - toRect.Right) <= dockDistance)
                {
                    // Moving only; the width is kept, so the left edge follows.
                    targetRect.X = toRect.Right - targetRect.Width;
                    dockType |= DockType.RightToRight;
                }

                // Reads the X possibly set above; the later snap wins.
                if ((cap & DockCapability.OuterLeft) != 0 && Math.Abs(targetRect.Right - toRect.Left) <= dockDistance)
                {
                    targetRect.X = toRect.Left - targetRect.Width;
                    dockType |= DockType.RightToLeft;
                }
            }

            return dockType;
        }

        /// <summary>
        /// Process anchoring for the top border.<br></br>
        /// </summary>
        /// <param name="oldRect">The rectangle before resizing, is used only when the <paramref name="direction"/> is not <see cref="ResizeDirection.None"/> .</param> 
        /// <param name="fromRect">The rectangle of <see cref="PaletteController"/> that be considered being anchored</param>
        /// <param name="toRect">The rectangle of <see cref="IAnchoringProvider"/> that will receive anchoring <paramref name="fromRect"/></param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="cap">The dock capabilities</param>
        /// <param name="direction">resize direction (if palette is being resized)</param>
        /// <param name="targetRect">the new border of target after anchoring</param>
        /// <returns>Dock type</returns>
        /// <remarks>
        /// The method is also called by inner docking palette, and the given three <see cref="Rectangle"/>s are all in client coordinates of the top-level form.
        /// </remarks>
        public static DockType TopAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect, int dockDistance, DockCapability cap, ResizeDirection direction, out Rectangle targetRect)
        {
            DockType dockType = DockType.None;
            targetRect = fromRect;

            if (CanVerticalAnchor(fromRect, toRect, false, dockDistance))
            {
                if ((cap & DockCapability.InnerTop) != 0 && Math.Abs(targetRect.Top - toRect.Top) <= dockDistance)
                {
                    targetRect.Y = toRect.Y;
                    dockType |= DockType.TopToTop;
                }

                // Reads the Y possibly set by the inner snap; the later snap wins.
                if ((cap & DockCapability.OuterBottom) != 0 && Math.Abs(targetRect.Top - toRect.Bottom) <= dockDistance)
                {
                    targetRect.Y = toRect.Bottom;
                    dockType |= DockType.TopToBottom;
                }
            }

            return dockType;
        }

        /// <summary>
        /// Process anchoring for the bottom border.<br></br>
        /// </summary>
        /// <param name="oldRect">The rectangle before resizing, is used only when the <paramref name="direction"/> is not <see cref="ResizeDirection.None"/> .</param> 
        /// <param name="fromRect">The rectangle of <see cref="PaletteController"/> that be considered being anchored</param>
        /// <param name="toRect">The rectangle of <see cref="IAnchoringProvider"/> that will receive anchoring <paramref name="fromRect"/></param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="cap">The dock capabilities</param>
        /// <param name="direction">resize direction (if palette is being resized)</param>
        /// <param name="targetRect">the new border of target after anchoring</param>
        /// <returns>Dock type</returns>
        /// <remarks>
        /// The method is also called by inner docking palette, and the given three <see cref="Rectangle"/>s are all in client coordinates of the top-level form.
        /// </remarks>
        public static DockType BottomAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect, int dockDistance, DockCapability cap, ResizeDirection direction, out Rectangle targetRect)
        {
            DockType dockType = DockType.None;
            targetRect = fromRect;

            if (CanVerticalAnchor(fromRect, toRect, false, dockDistance))
            {
                if ((cap & DockCapability.InnerBottom) != 0 && Math.Abs(targetRect.Bottom - toRect.Bottom) <= dockDistance)
                {
                    targetRect.Y = toRect.Bottom - targetRect.Height;
                    dockType |= DockType.BottomToBottom;
                }

                // Reads the Y possibly set by the inner snap; the later snap wins.
                if ((cap & DockCapability.OuterTop) != 0 && Math.Abs(targetRect.Bottom - toRect.Top) <= dockDistance)
                {
                    targetRect.Y = toRect.Y - targetRect.Height;
                    dockType |= DockType.BottomToTop;
                }
            }

            return dockType;
        }

        #region private methods

        /// <summary>
        /// Detect if the two border lies in are vertically overlapped. <br></br>
        /// The two nested lines in the docking logical grid.
        /// </summary>
        /// <param name="fromRect">The first border</param>
        /// <param name="toRect">The second border</param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="isInnerDock">Inner dock or not (inorder to use dockDistance to have the logical nested grid logic)</param>
        /// <returns>True if can dock horiziontally, false if can't</returns>
        static bool CanHorizontalAnchor(Rectangle fromRect, Rectangle toRect, bool isInnerDock, int dockDistance)
        {
            // Tests vertical overlap, since a left or right edge snap needs a shared vertical
            // span. Inner docking uses a fixed 1-pixel tolerance and ignores dockDistance; outer
            // docking uses dockDistance. Example: toRect from Top 0 to Bottom 100, fromRect.Top
            // 103, tolerance 5: 103 > 105 is false, so it may anchor.
            int extraDockDistance = (isInnerDock) ? 1 : dockDistance;
            return !(fromRect.Top > toRect.Bottom + extraDockDistance || fromRect.Bottom < toRect.Top - extraDockDistance);
        }

        /// <summary>
        /// Detect if the two border lies in are horizontally overlapped.<br></br>
        /// The two nested lines in the docking logical grid.
        /// </summary>
        /// <param name="fromRect">The first border</param>
        /// <param name="toRect">The second border</param>
        /// <param name="dockDistance">the distance in parameter space that triggers the anchoring</param>
        /// <param name="isInnerDock">Inner dock or not (inorder to use dockDistance to have the logical nested grid logic)</param>
        /// <returns>True if can dock vertically, false if can't</returns>
        static bool CanVerticalAnchor(Rectangle fromRect, Rectangle toRect, bool isInnerDock, int dockDistance)
        {
            // Mirror of CanHorizontalAnchor on X. It tests horizontal overlap for top and bottom
            // snaps, with the same 1-pixel tolerance for inner docking.
            int extraDockDistance = (isInnerDock) ? 1 : dockDistance;
            return !(fromRect.Left > toRect.Right + extraDockDistance || fromRect.Right < toRect.Left - extraDockDistance);
        }
        #endregion
    }

    /// <summary>
    /// This class implements a pseudo docking mechanism for <see cref="PaletteForm"/> by intercepting the WM_WindowPosChanging message.
    /// </summary>
    class StickyWindow : NativeWindow
    {
        /// <summary>
        /// The encapsulated form.
        /// </summary>
        Form mForm;

        /// <summary>
        /// The initialization constructor.
        /// </summary>
        /// <param name="form" >The reference of a <see cref="PaletteForm"/> object. </param>
        public StickyWindow(Form form)
        {
            mForm = form;
        }
        /// <summary>
        /// Gets a reference of the encapsulated PaletteForm.
        /// </summary>
        public Form Form
        {
            get
            {
                return mForm;
            }
        }
        /// <summary>
        /// Gets the low level message for window position changing.
        /// </summary>
        /// <param name="m" >Bring the message content.</param>
        protected override void WndProc(ref Message m)
        {
            // WM_WINDOWPOSCHANGING is answered here with a zero result and never reaches
            // base.WndProc; every other message is forwarded.
            if (m.Msg == Win32.WM_WINDOWPOSCHANGING)
            {
                Win32.WINDOWPOS windowPos = (Win32.WINDOWPOS)Marshal.PtrToStructure(m.LParam,
                    typeof(Win32.WINDOWPOS));

                m.Result = IntPtr.Zero;
                return;
            }
            base.WndProc(ref m);
        }
    }
}

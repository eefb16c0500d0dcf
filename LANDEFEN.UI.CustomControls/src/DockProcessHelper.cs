/*
 * Snaps a rectangle that is being moved or resized onto another rectangle when its edges come
 * within a dock distance. The public methods compare the rectangle before and after the user's
 * change to work out whether it was moved or which edges were resized. They then pass that
 * direction to a private overload. Inner anchoring lines up matching edges, and outer anchoring
 * butts opposite edges together. An axis is only snapped when the rectangles overlap on the other
 * axis. A move shifts the position and keeps the size, while a resize moves only the changed
 * edges.
 */
using System;
using System.Drawing;
namespace LANDEFEN.UI.CustomControls {
    public class DockProcessHelper {
        /// <summary>
        /// oldRect only serves to infer the direction; fromRect is the proposed result, returned
        /// unchanged when no edge is in range.
        /// </summary>
        public static Rectangle OuterToInnerAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect, int dockDistance) {
            return OuterToInnerAnchor(oldRect, fromRect, toRect, dockDistance, GetResizeDirection(oldRect, fromRect));
        }
        public static Rectangle OuterToOuterAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect, int dockDistance) {
            return OuterToOuterAnchor(oldRect, fromRect, toRect, dockDistance, GetResizeDirection(oldRect, fromRect));
        }
        static Rectangle OuterToInnerAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect, int dockDistance, ResizeDirection direction) {
            Rectangle retRect = fromRect;
            {
                retRect = fromRect;
                int distance = 0;
                //For resizing , make the dock distance to be 0, make it anchor in
                if(direction == ResizeDirection.None) { distance = dockDistance; }
                // Inner docking passes isInnerDock true, so the overlap test uses a fixed 1 pixel
                // tolerance.
                if(CanHorizontalAnchor(fromRect, toRect, true, distance)) {
                    // Example move with dockDistance 8: toRect.Right is 200 and the rectangle is
                    // at X 145 with width 50, so Right is 195. The gap is 5, so X becomes 150.
                    if(Math.Abs(retRect.Right - toRect.Right) <= dockDistance) {
                        if(direction == ResizeDirection.None) { retRect.X = toRect.Right - retRect.Width; 
                        } else if((direction & ResizeDirection.Right) != 0) { retRect.Width = toRect.Right - retRect.Left; }
                    }
                    // This compares against retRect as already changed by the right-edge step, so
                    // when both edges are in range the left-edge snap runs last and decides the
                    // result.
                    if(Math.Abs(retRect.Left - toRect.Left) <= dockDistance) {
                        if(direction == ResizeDirection.None) { retRect.X = toRect.Left;
                        } else if((direction & ResizeDirection.Left) != 0) {
                            // Width is computed before X changes so the right edge stays put;
                            // setting X first would shift Right as well.
                            retRect.Width = retRect.Right - toRect.Left;
                            retRect.X = toRect.Left;
                        }
                    }
                }
                if(CanVerticalAnchor(fromRect, toRect, true, distance)) {
                    if(Math.Abs(retRect.Bottom - toRect.Bottom) <= dockDistance) {
                        if(direction == ResizeDirection.None) { retRect.Y = toRect.Bottom - retRect.Height; 
                        } else if((direction & ResizeDirection.Bottom) != 0) { retRect.Height = toRect.Bottom - retRect.Top;}
                    }
                    if(Math.Abs(retRect.Top - toRect.Top) <= dockDistance) {
                        if(direction == ResizeDirection.None){ retRect.Y = toRect.Y;
                        } else if((direction & ResizeDirection.Top) != 0) {
                            retRect.Height = retRect.Bottom - toRect.Top;
                            retRect.Y = toRect.Y;
                        }
                    }
                }

            }
            return retRect;
        }
        static Rectangle OuterToOuterAnchor(Rectangle oldRect, Rectangle fromRect, Rectangle toRect, int dockDistance, ResizeDirection direction) {
            Rectangle retRect = fromRect;
            {
                // distance stays 0 for resizes, so an edge snaps only when the rectangles overlap
                // or touch on the other axis; a move may snap across a gap of up to dockDistance.
                int distance = 0;
                //For resizing , make the dock distance to be 0, make it anchor in
                if(direction == ResizeDirection.None) { distance = dockDistance; }
                if(CanHorizontalAnchor(fromRect, toRect, false, distance)) {
                    // Opposite edges are paired so the result sits beside toRect. Example:
                    // toRect.Left is 300 and a 50 wide rectangle is at X 246, so X becomes 250.
                    if(Math.Abs(retRect.Right - toRect.Left) <= dockDistance) {
                        if(direction == ResizeDirection.None) { retRect.X = toRect.Left - retRect.Width; 
                        } else if((direction & ResizeDirection.Right) != 0) { retRect.Width = toRect.Left - retRect.Left; }
                    }
                    if(Math.Abs(retRect.Left - toRect.Right) <= dockDistance) {
                        if(direction == ResizeDirection.None) { retRect.X = toRect.Right; 
                        } else if((direction & ResizeDirection.Left) != 0) {
                            retRect.Width = retRect.Right - toRect.Right;
                            retRect.X = toRect.Right;
                        }
                    }
                }
                if(CanVerticalAnchor(fromRect, toRect, false, distance)) {
                    if(Math.Abs(retRect.Bottom - toRect.Top) <= dockDistance) {
                        if(direction == ResizeDirection.None) { retRect.Y = toRect.Y - retRect.Height; 
                        } else if((direction & ResizeDirection.Bottom) != 0) { retRect.Height = toRect.Top - retRect.Top; }
                    }
                    if(Math.Abs(retRect.Top - toRect.Bottom) <= dockDistance) {
                        if(direction == ResizeDirection.None) {  retRect.Y = toRect.Bottom;
                        } else if((direction & ResizeDirection.Top) != 0) {
                            retRect.Height = retRect.Bottom - toRect.Bottom;
                            retRect.Y = toRect.Bottom;
                        }
                    }
                }

            }
            return retRect;
        }
        /// <summary>
        /// An unchanged size is a move and yields None. A width change with the same X adds Right,
        /// and a changed X adds Left; Bottom and Top work the same way for height. Example:
        /// (10,10,50,30) to (5,10,55,30) gives Left.
        /// </summary>
        static ResizeDirection GetResizeDirection(Rectangle originalRect, Rectangle resultRect) {
            ResizeDirection direction = ResizeDirection.None;
            if(originalRect.Size != resultRect.Size) {
                if(originalRect.Width != resultRect.Width) {
                    if(originalRect.X == resultRect.X) {
                        direction |= ResizeDirection.Right;
                    } else {
                        direction |= ResizeDirection.Left;
                    }
                }
                if(originalRect.Height != resultRect.Height) {
                    if(originalRect.Y == resultRect.Y) {
                        direction |= ResizeDirection.Bottom;
                    } else {
                        direction |= ResizeDirection.Top;
                    }
                }
            }
            return direction;
        }
        /// <summary>use the vertical line distance between 2 rect to detecet whether can anchor, for example when the two rect is:
        /// abcd e f
        /// abcd e f
        /// then can't horizontalAnchor
        /// </summary>
        static bool CanHorizontalAnchor(Rectangle fromRect, Rectangle toRect, bool isInnerDock, int dockDistance) {
            // False only when fromRect lies wholly above or below toRect by more than distance;
            // touching edges count. Example: Top 100 and toRect.Bottom 90 with distance 8 gives
            // 100 > 98, so there is no anchor.
            int distance = (isInnerDock) ? 1 : dockDistance;
            return (!(fromRect.Top > toRect.Bottom + distance ||
                fromRect.Bottom < toRect.Top - distance));
        }
        static bool CanVerticalAnchor(Rectangle fromRect, Rectangle toRect, bool isInnerDock, int dockDistance) {
            int distance = (isInnerDock) ? 1 : dockDistance;
            return (!(fromRect.Left > toRect.Right + distance ||
                fromRect.Right < toRect.Left - distance));
        }
    }
}

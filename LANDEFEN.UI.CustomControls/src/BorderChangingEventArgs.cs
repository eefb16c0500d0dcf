/*
 * Carries the data for an event raised while a border is changing: the kind of change, the bounds
 * expected once it is done, and the resize direction. All three values are set once in the
 * constructor and exposed only through getters.
 */
using System;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public class BorderChangingEventArgs : EventArgs
    {
        private BorderChangingType mChangingType;
        private Rectangle mExpectBounds;
        private ResizeDirection mDirection;

        public BorderChangingType ChangingType
        {
            get { return mChangingType; }
        }

        public Rectangle ExpectBounds
        {
            get { return mExpectBounds; }
        }

        public ResizeDirection Direction
        {
            get { return mDirection; }
        }

        public BorderChangingEventArgs(BorderChangingType type, Rectangle expectBounds, ResizeDirection direction)
        {
            mChangingType = type;
            mExpectBounds = expectBounds;
            mDirection = direction;
        }
    }
}

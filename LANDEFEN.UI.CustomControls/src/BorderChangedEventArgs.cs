/*
 * Carries the data for a border-changed event: whether the location should be updated, and the
 * location to use. Both are set once in the constructor and can only be read afterwards.
 */
using System;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public class BorderChangedEventArgs : EventArgs
    {
        private bool mUpdateLocation;
        private Point mLocation;

        public bool UpdateLocation
        {
            get { return mUpdateLocation; }
        }

        public Point Location
        {
            get { return mLocation; }
        }

        public BorderChangedEventArgs(bool updateLoc, Point loc)
        {
            mUpdateLocation = updateLoc;
            mLocation = loc;
        }
    }
}

/*
 * Passes a control and a point to handlers that show a context menu; both values are fixed at
 * construction and exposed read-only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public class ShowContextMenuEventArgs : EventArgs
    {
        private Control mOwnerControl;
        private Point mLocation;

        public ShowContextMenuEventArgs(Control ownerControl, Point location) : base()
        {
            // Stored as given; the constructor does not check it for null.
            mOwnerControl = ownerControl;
            mLocation = location;
        }

        public Control OwnerControl
        {
            get { return mOwnerControl; }
        }

        public Point Location
        {
            get { return mLocation; }
        }
    }
}

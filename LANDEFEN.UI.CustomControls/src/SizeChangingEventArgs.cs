/*
 * Carries a proposed size to event handlers as a read-only value set at construction.
 */
using System;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public class SizeChangingEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor always replaces this Size.Empty initializer with its argument.
        /// </summary>
        private Size mExpectedSize = Size.Empty;

        public SizeChangingEventArgs(Size expectedSize)
        {
            mExpectedSize = expectedSize;
        }

        public Size ExpectedSize
        {
            get { return mExpectedSize; }
        } 
    }
}

/*
 * Holds process-wide docking measurements in pixels. Every setter clamps negative values to zero,
 * and a change affects every consumer that reads these properties afterwards.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    public static class DockParameters
    {
        private static int msDockAreaWidth = 15;
        public static int DockAreaWidth
        {
            get { return msDockAreaWidth; }
            set { msDockAreaWidth = Math.Max(0, value); }
        }

        private static int msDockAreaHeight = 30;
        public static int DockAreaHeight
        {
            get { return msDockAreaHeight; }
            set { msDockAreaHeight = Math.Max(0, value); }
        }

        private static int msDockAreaVerticalSpace = 10;
        public static int DockAreaVerticalSpace
        {
            get { return msDockAreaVerticalSpace; }
            set { msDockAreaVerticalSpace = Math.Max(0, value); }
        }

        /// <summary>
        /// WorkAreaDockProvider passes this value to DockProcessHelper.OuterToInnerAnchor as the
        /// distance that triggers snapping to the working area.
        /// </summary>
        private static int msMagnetismDistance = 20;
        public static int MagnetismDistance
        {
            get { return msMagnetismDistance; }
            set { msMagnetismDistance = Math.Max(0, value); }
        }
    }
}

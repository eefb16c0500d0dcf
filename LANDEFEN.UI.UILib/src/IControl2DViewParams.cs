using System;
using System.Drawing;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;


namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Converts between data values and view pixels, with separate zoom and snapping for X and Y.
    /// </summary>
    public interface IControl2DViewParams : ICloneable
    {
        /// <summary>
        /// Raised when these parameters change, so views using them can redraw.
        /// </summary>
        event Control2D.ViewParamsChangedHandler ParamsChanged;

        Control2D Owner { get; }

        Point Pan { get; set; }

        double YZoom { get; set; }

        double XZoom { get; set; }

        AUnitsConverter UnitsConverter { get; set; }

        double XFromView(int v);

        double XOffsetFromView(int xOffset);

        int XToView(double t);

        int YToView(double val);

        double YFromView(int y);

        double YOffsetFromView(int yOffset);

        double SnapX(double t);

        double SnapY(double val);

        bool XSnapping { get; set; }

        bool YSnapping { get; set; }

        double WarpX(double val);

        /// <summary>
        /// Sets the ElementInfoStack of the Lib so that when the UserData of the IColoredCurves pen is update
        /// it doesn't overwrite the existing user data for pens that were passed in from multiple sources
        /// </summary>
        ElementInfoStack SceneTreeInfo { set; }
    }
}

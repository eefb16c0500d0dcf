/*
 * Enums for resolution units, page size units and page orientation; Landscape is 0, so it is the
 * default orientation.
 */
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
    public enum DPIUnits
    {
        PixelsPerInch,
        PixelsPerMillimeter
    }

    public enum PageSizeUnits
    {
        Inches,
        Millimeters,
        Pixels,
        Meter
    }

    public enum Orientation
    {
        Landscape = 0,
        Portrait
    }
}

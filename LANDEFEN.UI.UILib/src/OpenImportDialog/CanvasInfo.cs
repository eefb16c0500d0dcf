/*
 * Describes a canvas by name, width, height and page-size unit, and maps between PageSizeUnits
 * values and the unit converters held by UnitsManager. The unit's display name is cached in a
 * private field. The constructor and the CanvasUnit setter both refresh that cache through
 * GetCanvasUnitName. GetUnitsConverter and GetPageSizeUnits translate in opposite directions over
 * the same four units. IsMetricUnit sorts converters by matching them against seven metric
 * instances.
 */
using System;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    // Canvas info class
    public class CanvasInfo
    {
        #region Property
        /// <summary>
        /// The backing fields are public, so callers can bypass the properties; this only matters
        /// for the unit, whose property does extra work.
        /// </summary>
        public string mCanvasName;
        public string CanvasName // Name of canvas
        {
            get { return this.mCanvasName; }
            set { this.mCanvasName = value; }
        }

        public float mCanvasWidth;
        public float CanvasWidth // Width of canvas
        {
            get { return this.mCanvasWidth; }
            set { this.mCanvasWidth = value; }
        }

        public float mCanvasHeight;
        public float CanvasHeight // Height of canvas
        {
            get { return this.mCanvasHeight; }
            set { this.mCanvasHeight = value; }
        }

        public PageSizeUnits mCanvasUnit;
        public PageSizeUnits CanvasUnit // Unit of canvas size
        {
            get { return this.mCanvasUnit; }
            set 
            { 
                this.mCanvasUnit = value;
                // Keeps the cached name in step with the unit; writing mCanvasUnit directly skips
                // this refresh.
                this.mCanvasUnitName = GetCanvasUnitName(value);
            }
        }

        /// <summary>
        /// Has no setter; only the constructor and the CanvasUnit setter assign it.
        /// </summary>
        private string mCanvasUnitName;
        public string CanvasUnitName // Canvas unit name
        {
            get { return this.mCanvasUnitName; }
        }
        #endregion

        #region Constructor
        public CanvasInfo(string name, float width, float height, PageSizeUnits unit)
        {
            this.mCanvasName = name;
            this.mCanvasWidth = width;
            this.mCanvasHeight = height;
            this.mCanvasUnit = unit;
            // Fills the cache at construction, so CanvasUnitName is readable before CanvasUnit is
            // ever set.
            this.mCanvasUnitName = GetCanvasUnitName(unit);
        }
        #endregion

        #region Method
        /// <summary>
        /// Check if is metric unit
        /// </summary>
        /// <param name="unitConverter">unit converter you want to check</param>
        /// <returns>true:metric unit false:customary unit</returns>
        public static bool IsMetricUnit(LANDEFEN.CoreApi.AUnitsConverter unitConverter)
        {
            // Matches with == against the seven metric converter instances; inches, points or any
            // other converter give false.
            if (unitConverter == LANDEFEN.CoreApi.Core.UnitsManager.MillimetersConverter ||
                unitConverter == LANDEFEN.CoreApi.Core.UnitsManager.MetersConverter ||
                unitConverter == LANDEFEN.CoreApi.Core.UnitsManager.CentimetersConverter ||
                unitConverter == LANDEFEN.CoreApi.Core.UnitsManager.DecimetersConverter ||
                unitConverter == LANDEFEN.CoreApi.Core.UnitsManager.DekametersConverter ||
                unitConverter == LANDEFEN.CoreApi.Core.UnitsManager.HectometersConverter ||
                unitConverter == LANDEFEN.CoreApi.Core.UnitsManager.KilometersConverter)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get unit converter by pageSizeUnits
        /// </summary>
        /// <param name="unit">Page size unit</param>
        /// <returns>unit converter</returns>
        public static LANDEFEN.CoreApi.AUnitsConverter GetUnitsConverter(PageSizeUnits unit)
        {
            // Only four units map here; Pixels returns PointsConverter, so pixel sizes are
            // converted as points, and any other PageSizeUnits value throws
            // ArgumentOutOfRangeException.
            switch (unit)
            {
                case PageSizeUnits.Inches:
                    return LANDEFEN.CoreApi.Core.UnitsManager.InchesConverter;
                case PageSizeUnits.Meter:
                    return LANDEFEN.CoreApi.Core.UnitsManager.MetersConverter;
                case PageSizeUnits.Millimeters:
                    return LANDEFEN.CoreApi.Core.UnitsManager.MillimetersConverter;
                case PageSizeUnits.Pixels:
                    return LANDEFEN.CoreApi.Core.UnitsManager.PointsConverter;
                default:
                    throw new ArgumentOutOfRangeException(unit.ToString() + " isn't supported.");
            }
        }

        /// <summary>
        /// Get units from unit converter
        /// </summary>
        /// <param name="unitsConverter">unit converter</param>
        /// <returns>page size unit</returns>
        public static PageSizeUnits GetPageSizeUnits(LANDEFEN.CoreApi.AUnitsConverter unitsConverter)
        {
            // Reverses GetUnitsConverter: each converter it returns maps back to the same unit,
            // for example PointsConverter gives Pixels.
            if (unitsConverter == LANDEFEN.CoreApi.Core.UnitsManager.InchesConverter)
            {
                return PageSizeUnits.Inches;
            }
            else if (unitsConverter == LANDEFEN.CoreApi.Core.UnitsManager.MetersConverter)
            {
                return PageSizeUnits.Meter;
            }
            else if (unitsConverter == LANDEFEN.CoreApi.Core.UnitsManager.MillimetersConverter)
            {
                return PageSizeUnits.Millimeters;
            }
            else if (unitsConverter == LANDEFEN.CoreApi.Core.UnitsManager.PointsConverter)
            {
                return PageSizeUnits.Pixels;
            }
            else
            {
                // Converters outside the four handled ones throw here, even metric ones such as
                // CentimetersConverter that IsMetricUnit accepts.
                throw new ArgumentOutOfRangeException(unitsConverter.Name + " isn't supported.");
            }
        }

        /// <summary>
        /// Get canvas unit name
        /// </summary>
        /// <param name="unit">unit</param>
        /// <returns>name</returns>
        public static string GetCanvasUnitName(PageSizeUnits unit)
        {
            // Starts as string.Empty, so a unit with no case below returns it instead of throwing
            // as GetUnitsConverter does.
            string unitName = string.Empty;
            switch (unit)
            {
                case PageSizeUnits.Inches:
                    unitName = LANDEFEN.CoreApi.Core.UnitsManager.InchesConverter.Name;
                    break;
                case PageSizeUnits.Meter:
                    unitName = LANDEFEN.CoreApi.Core.UnitsManager.MetersConverter.Name;
                    break;
                case PageSizeUnits.Millimeters:
                    unitName = LANDEFEN.CoreApi.Core.UnitsManager.MillimetersConverter.Name;
                    break;
                case PageSizeUnits.Pixels:
                    // Pixels takes its label from StringTable rather than from the PointsConverter
                    // name that it maps to in GetUnitsConverter.
                    unitName = StringTable.PixelsUnitName;
                    break;
            }
            return unitName;
        }
        #endregion
    }
}

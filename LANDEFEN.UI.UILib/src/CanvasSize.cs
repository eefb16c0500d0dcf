using System;
using System.Collections.Generic;
using System.Text;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// This is a simple class that holds the width, height, name and unit type of a canvas size.
    /// </summary>
    public class CanvasSize
    {
        /// <summary>
        /// If user want to add a new Value in our Canvas size combo box , should not out of the range.
        /// </summary>
        private const float kMinSize = 6.35E-3f;
        /// <summary>
        /// Both limits are in metres: 6.35E-3 m is 0.25 in and 3.048 m is 120 in. CheckCanvasSize
        /// converts them into the caller's unit.
        /// </summary>
        private const float kMaxSize = 3.048f;

        const int kDecimalPlaces = 2;
        private float mWidth;
        private float mHeight;
        private string mName;
        private UnitType mUnitType;


		/// <summary>
		/// Init all members to default values.
		/// </summary>
        public CanvasSize()
        {
            mWidth = 0;
            mHeight = 0;
            mName = null;
			mUnitType = UnitType.Inch;
        }

		/// <summary>
		/// Create a CanvasSize.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="name"></param>
        public CanvasSize(float width, float height, string name)
        {
            mWidth = width;
            mHeight = height;
            mName = name;
			mUnitType = UnitType.Inch;
        }

		public CanvasSize(float width, float height, string name, UnitType unitType) : this(width, height, name)
		{
			mUnitType = unitType;
		}
        /// <summary>
        /// The width of canvas size.
        /// </summary>
        public float Width
        {
            get
            {
                return mWidth;
            }
            set
            {
                mWidth = value;
            }
        }
        /// <summary>
        /// The Height of canvas size.
        /// </summary>
        public float Height
        {
            get
            {
                return mHeight;
            }
            set
            {
                mHeight = value;
            }
        }
        /// <summary>
        /// The name of this canvas size.
        /// </summary>
        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                mName = value;
            }
        }
        /// <summary>
        /// The unit type of the canvas.This specifies the unit system for the entire layout, such as Metric or English.
        /// </summary>
        public UnitType UnitType
        {
            get
            {
                return mUnitType;
            }
        }
        /// <summary>
        /// Check the size value.
        /// </summary>
        /// <param name="value"> the size value</param>
        /// <param name="unit">unit type</param>
        /// <returns></returns>
        public static bool CheckCanvasSize(float value, PageSizeUnits unit)
        {
            bool bResult = true;
            float mMin = kMinSize;
            float mMax = kMaxSize;
            // Rounding is done in the caller's unit before the range test. In metres two places is
            // coarse: 0.004 rounds to 0 and fails the check.
            value = (float)Math.Round(value, kDecimalPlaces);

            // These are the defaults for PageSizeUnits.Meter, which leaves the limits unconverted.
            // Any enum value not listed below is also treated as metres.
            string unitstr = Core.UnitsManager.MetersConverter.AbbreviativeName;
            string warningstr = StringTable.GetString("CanvasSizeWarningMessage");

            switch (unit)
            {
                case PageSizeUnits.Inches:
                    mMin = Core.UnitsManager.InchesConverter.ConvertTo(mMin);
                    mMax = Core.UnitsManager.InchesConverter.ConvertTo(mMax);
                    unitstr = Core.UnitsManager.InchesConverter.AbbreviativeName;
					break;
                case PageSizeUnits.Millimeters :          
                    mMin = Core.UnitsManager.MillimetersConverter.ConvertTo(mMin);
                    mMax = Core.UnitsManager.MillimetersConverter.ConvertTo(mMax);
                    unitstr = Core.UnitsManager.MillimetersConverter.AbbreviativeName;
                    break;
                case PageSizeUnits.Pixels:
                    System.Drawing.Graphics windowsGraphics = System.Drawing.Graphics.FromHwnd(AppApi.App.TopLevelForm.Handle);
                    float monitorDpi = windowsGraphics.DpiX;
                    windowsGraphics.Dispose();
                    // This factor is pixels per metre, despite the name. At 96 DPI it is about
                    // 3779.5, so the limits become about 24 px and 11520 px.
                    float megersPerPixel = monitorDpi / 0.0254f;
                    mMin *= megersPerPixel;
                    mMax *= megersPerPixel;
                    unitstr = StringTable.GetString("PixelString");
                    warningstr = StringTable.GetString("CanvasSizeWarningMessageforPixels");
                    break;
                case PageSizeUnits.Meter:
                 break;
             }

            if (value < mMin || value > mMax)
            {
                // The format arguments are passed in the order min, unit, max, unit, so the
                // localized strings must use {0} to {3} in that order.
                CustomControls.V12MessageBox.Show(string.Format(warningstr, mMin, unitstr, mMax, unitstr));
                bResult = false;
            }          
            return bResult;      
        }
    }

	/// <summary>
	/// This is a class for Page Setup command internal configurations.
	/// </summary>
	public class CanvasDefaults
	{
		/// <summary>
		/// This stays null until ClassInit runs. Both SearchName overloads and AvailableCanvasSizes
		/// depend on ClassInit having been called first.
		/// </summary>
		private static List<CanvasSize> msAvailableCanvasSizes;    // The list of the canvas size which can be set by user.  

		public CanvasDefaults()
		{
		}

		public static void ClassInit(System.Type thisType)
		{
			msAvailableCanvasSizes = new List<CanvasSize>();

			// All sizes are in metres. Entries without a unit default to UnitType.Inch, and the
			// first and third entries have equal dimensions.
			msAvailableCanvasSizes.Add( new CanvasSize(    0.2159f,     0.2794f,       StringTable.GetString("CanvasSizeNameLetter"))); // Letter
			msAvailableCanvasSizes.Add( new CanvasSize(    0.2159f,      0.3556f,       StringTable.GetString("CanvasSizeNameLegal"))); // Legal			
			msAvailableCanvasSizes.Add( new CanvasSize(    0.2159f,      0.2794f,        StringTable.GetString("CanvasSizeNameANSIA"))); // ANSI - A				
			msAvailableCanvasSizes.Add( new CanvasSize(    0.4318f,      0.2794f,        StringTable.GetString("CanvasSizeNameANSIB")));	// ANSI - B		
			msAvailableCanvasSizes.Add( new CanvasSize(    0.4318f,      0.5588f,        StringTable.GetString("CanvasSizeNameANSIC"))); // ANSI - C				
			msAvailableCanvasSizes.Add( new CanvasSize(    0.8636f,      0.5588f,        StringTable.GetString("CanvasSizeNameANSID")));	 // ANSI - D			
			msAvailableCanvasSizes.Add( new CanvasSize(    0.8636f,      1.1176f,        StringTable.GetString("CanvasSizeNameANSIE")));	 // ANSI - E						
			msAvailableCanvasSizes.Add( new CanvasSize(    0.4572f,      0.6096f,        StringTable.GetString("CanvasSizeNameARCHC"))); // ARCH - C				
			msAvailableCanvasSizes.Add( new CanvasSize(    0.9144f,      0.6096f,        StringTable.GetString("CanvasSizeNameARCHD")));	 // ARCH - D			
			msAvailableCanvasSizes.Add( new CanvasSize(    0.9144f,      1.2192f,        StringTable.GetString("CanvasSizeNameARCHE")));	 // ARCH - E	
			msAvailableCanvasSizes.Add( new CanvasSize(    0.76199996f,     1.0668f,       StringTable.GetString("CanvasSizeNameARCHE1")));	// ARCH - E1	
			msAvailableCanvasSizes.Add( new CanvasSize(    0.21f,      0.297f,        StringTable.GetString("CanvasSizeNameISOA4"),UnitType.Metric));	// ISO - A4					
            msAvailableCanvasSizes.Add(new CanvasSize(0.42f, 0.297f, StringTable.GetString("CanvasSizeNameISOA3"), UnitType.Metric)); // ISO - A3			
			msAvailableCanvasSizes.Add( new CanvasSize(    0.42f,      0.594f,        StringTable.GetString("CanvasSizeNameISOA2"),UnitType.Metric));	// ISO - A2					
            msAvailableCanvasSizes.Add(new CanvasSize(0.841f, 0.594f, StringTable.GetString("CanvasSizeNameISOA1"), UnitType.Metric)); // ISO - A1			
			msAvailableCanvasSizes.Add( new CanvasSize(    0.841f,      1.189f,        StringTable.GetString("CanvasSizeNameISOA0"),UnitType.Metric));	// ISO - A0							
			msAvailableCanvasSizes.Add( new CanvasSize(    0.176f,    0.25f, StringTable.GetString("CanvasSizeNameISOB5"), UnitType.Metric));	// ISO - B5
			msAvailableCanvasSizes.Add( new CanvasSize(    0.353f, 0.25f, StringTable.GetString("CanvasSizeNameISOB4"), UnitType.Metric));	// ISO - B4					
			msAvailableCanvasSizes.Add( new CanvasSize(    0.353f,      0.5f,        StringTable.GetString("CanvasSizeNameISOB3"),UnitType.Metric));	// ISO - B3					
			msAvailableCanvasSizes.Add( new CanvasSize(    0.707f,      0.5f,        StringTable.GetString("CanvasSizeNameISOB2"),UnitType.Metric));	// ISO - B2					
			msAvailableCanvasSizes.Add( new CanvasSize(    0.707f,      1f,        StringTable.GetString("CanvasSizeNameISOB1"),UnitType.Metric));	// ISO - B1					
			msAvailableCanvasSizes.Add( new CanvasSize(    0.162f, 0.229f, StringTable.GetString("CanvasSizeNameISOC5"), UnitType.Metric));	// ISO - C5
		}

		/// <summary>
		/// A list of available canvas sizes.
		/// </summary>
		public static List<CanvasSize> AvailableCanvasSizes
		{
			get
			{
				return msAvailableCanvasSizes;
			}
		}

		/// <summary>
		/// Search for a standard size name at a given paper width and height.
		/// </summary>
		/// <param name="pageSize">paper size</param>
		/// <returns>If not index, return custom size.</returns>
		public static string SearchName(System.Drawing.SizeF pageSize)
		{
			
			// The tolerance is e^-5, about 0.0067 m. A page within roughly 6.7 mm of a standard
			// size on each side gets that size's name.
			double EPS = Math.Exp(-5);

			string mname = StringTable.GetString("CanvasSizeNameCustom");

			foreach (CanvasSize size in msAvailableCanvasSizes)
			{
				// Width and height are also compared crossed, so a landscape page matches its
				// portrait entry. The first match in list order wins, which is why Letter is
				// reported ahead of ANSI - A.
				if ( ( Math.Abs (size.Width - pageSize.Width) < EPS
					&& Math.Abs (size.Height - pageSize.Height) < EPS)
					|| (Math.Abs (size.Width - pageSize.Height) < EPS
					&& Math.Abs (size.Height - pageSize.Width) < EPS)			
					)
				{
					mname = size.Name;
					break;
				}
			}

			return mname;
		}
		/// <summary>
		/// Search for a standard size name at a given paper width and height and unit type.
		/// </summary>
		/// <param name="pageSize"></param>
		/// <returns></returns>
		public static string SearchName(System.Drawing.SizeF pageSize, UnitType unitType)
		{
			double EPS = Math.Exp(-5);

			string mname = StringTable.GetString("CanvasSizeNameCustom");
			
			foreach (CanvasSize size in msAvailableCanvasSizes)
			{
				if ((unitType == size.UnitType)
					&& ((Math.Abs(size.Width - pageSize.Width) < EPS
					&& Math.Abs(size.Height - pageSize.Height) < EPS)
					|| (Math.Abs(size.Width - pageSize.Height) < EPS
					&& Math.Abs(size.Height - pageSize.Width) < EPS))
					)
				{
					mname = size.Name;
					break;
				}
			}

			return mname;
		}

	}
}

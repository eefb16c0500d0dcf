/*
 * Keeps the settings for a new drawing and applies them to the scene document in NewDocument.
 * These settings are the file name, canvas size, orientation, canvas unit, length converter,
 * decimal places and default scale. Width and height are held in meters and converted to and from
 * the current canvas unit only by the Width and Height properties. Setting a size, canvas size,
 * orientation, unit or converter recomputes the dependent fields and raises the matching change
 * events. A static counter numbers untitled file names; it advances at startup and on each new
 * document. A nested visitor gives figures that contain no entity or block reference the drawing
 * scale.
 */
using System;
using System.IO;
using System.Drawing;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Data for the NewFileControl
    /// </summary>
    public class NewFileData
    {
        #region Static Fields

        /// <summary>
        /// Conversion factors between meters and canvas units. ConvertUnitFrom uses the to-meter
        /// factors and ConvertUnitTo the from-meter ones, for example 0.0254 and 39.37008 for
        /// inches.
        /// </summary>
        const float mMillimetertoMeter = 0.001f;
        const float mPixeltoMetet = 0.000353f;
        const float mMetertoMillimeter = 1000;
        const float mMetertoPixel = 2832.86f;
        const float mMetertoInch = 39.37008f;
        const float mInchtoMeter = 0.0254f;
        /// <summary>
        /// Shared by all instances and starts at 1, so the first untitled name ends in "-1".
        /// </summary>
        private static int mNameCount = 1;

        #endregion

        #region Fields

        private CanvasSize mCanvasSize;
        /// <summary>
        /// Held in meters regardless of mCanvasUnit.
        /// </summary>
        private float mWidth;
        private float mHeight;
        private PageSizeUnits mCanvasUnit;
        private Orientation mCanvasOrientation;
        private float mDefaultScale;
        private AUnitsConverter mLengthConverter;
        private int mDecimalPlaces;
        private string mFileName;

        #endregion

        #region Static Constructors

        /// <summary>
        /// Hooks the static startup handler onto Core.StartupEvent; each call adds another
        /// subscription.
        /// </summary>
        public static void ClassInit(Type type)
        {
            Core.StartupEvent += new StartupEventHandler(Core_StartupEvent);
        }

        #endregion

        #region Static Handlers

        private static void Core_StartupEvent(Object source, EventArgs args)
        {
            // Passing true returns the name for the current count and then advances the counter.
            // The startup document therefore takes "-1", and the next NewFileData built afterwards
            // reads "-2".
            Core.Scene.Document.DataManager.CurrentFileName = GetNextNewFileName(true);
            App.UpdateTitleBar();
        }

        #endregion

        #region Constructors

        public NewFileData()
        {
            // Passing false only reads the name for the current count; NewDocument advances the
            // counter later.
            mFileName = GetNextNewFileName(false);
            mCanvasUnit = OpenImportDialog.CanvasInfo.GetPageSizeUnits(Core.Scene.Document.CanvasLengthConverter);
            mWidth = 0.2794F;   // 11.0 inches
            mHeight = 0.2159F;  // 8.5 inches
            mCanvasOrientation = Orientation.Landscape;
            // The canvas size is named by searching the canvas defaults for this meter size.
            mCanvasSize = new CanvasSize(mWidth, mHeight, CanvasDefaults.SearchName(new System.Drawing.SizeF(mWidth, mHeight)));
            mLengthConverter = Core.Scene.Document.LengthConverter;
            mDecimalPlaces = 2;
            // The initial scale follows the document's current length converter.
            mDefaultScale = GetDefaultScale(mLengthConverter);
        }

        #endregion

        #region Events

        /// <summary>
        /// event called when the canvas size changes
        /// </summary>
        public event EventHandler CanvasSizeChanged;

        /// <summary>
        /// event called when the size changes
        /// </summary>
        public event EventHandler SizeChanged;

        /// <summary>
        /// event called when the orientation changes
        /// </summary>
        public event EventHandler OrientationChanged;

        /// <summary>
        /// event called when the drawing units change
        /// </summary>
        public event EventHandler DrawingUnitsChanged;

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns 96 for the inches converter, 240 for the feet, yards or miles converters, and 32
        /// for any other converter. Each match compares by reference against the UnitsManager
        /// instances.
        /// </summary>
        private float GetDefaultScale(AUnitsConverter unit)
        {
            if (unit == Core.UnitsManager.InchesConverter)
            {
                return 96;
            }
            else if (unit == Core.UnitsManager.FeetConverter ||
                unit == Core.UnitsManager.YardsConverter ||
                unit == Core.UnitsManager.MilesConverter)
            {
                return 240;
            }

            return 32;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Returns the next new file name
        /// </summary>
        /// <param name="increaseNameCount">true to increase the name count, false to get the current name.</param>
        /// <returns>Next New File Name</returns>
        public static string GetNextNewFileName(bool increaseNameCount)
        {
            // With NameCount 3 this gives the string table's untitled name followed by "-3". The
            // counter is advanced only after the name is built.
            string name = StringTable.GetString("UntitledDocName") + "-" +
                NameCount;

            if (increaseNameCount)
            {
                NameCount++;
            }

            return name;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and Sets the name count
        /// </summary>
        public static int NameCount
        {
            get { return mNameCount; }
            set { mNameCount = value; }
        }

        /// <summary>
        /// Gets and Sets the FileName
        /// </summary>
        public string FileName
        {
            get { return mFileName; }
            set { mFileName = value; }
        }

        /// <summary>
        /// Gets and Sets the Page size
        /// </summary>
        public CanvasSize CanvasSize
        {
            get { return mCanvasSize; }
            set
            {
                // The old size is kept so its unit type can be compared after the new size is
                // assigned.
                CanvasSize oldSize = mCanvasSize;
                mCanvasSize = value;

                // A size named as custom keeps the current width and height. Any other name
                // re-derives them from the new size in the current orientation.
                if (mCanvasSize.Name != StringTable.GetString("CanvasSizeNameCustom"))
                {
                    SetWidthAndHeight();
                }

                // Units switch only when the unit type changes. Metric selects millimeters and the
                // meters converter; anything else selects inches and the inches converter. Those
                // setters raise CanvasSizeChanged and DrawingUnitsChanged themselves, so listeners
                // may hear CanvasSizeChanged twice in one assignment.
                if (oldSize.UnitType != mCanvasSize.UnitType)
                {
                    if (mCanvasSize.UnitType == UnitType.Metric)
                    {
                        CanvasUnit = PageSizeUnits.Millimeters;
                        this.LengthConverter = Core.UnitsManager.MetersConverter;
                    }
                    else
                    {
                        CanvasUnit = PageSizeUnits.Inches;
                        this.LengthConverter = Core.UnitsManager.InchesConverter;
                    }
                }

                OnCanvasSizeChanged();
            }
        }

        /// <summary>
        /// Gets and Sets the units converter
        /// </summary>
        public AUnitsConverter LengthConverter
        {
            get { return mLengthConverter; }
            set
            {
                mLengthConverter = value;
                // Setting a converter also takes its decimal places and recomputes the default
                // scale. This overwrites values set earlier through DecimalPlaces or DefaultScale.
                mDecimalPlaces = value.DecimalPlaces;
                mDefaultScale = this.GetDefaultScale(mLengthConverter);
                OnDrawingUnitsChanged();
            }
        }

        /// <summary>
        /// Gets and Sets the decimal places.
        /// </summary>
        public int DecimalPlaces
        {
            get { return mDecimalPlaces; }
            set { mDecimalPlaces = value; }
        }

        /// <summary>
        /// Gets and Sets the DefaultScale
        /// </summary>
        public float DefaultScale
        {
            get { return mDefaultScale; }
            set { mDefaultScale = value; }
        }

        /// <summary>
        /// Sets the Width and Height from the CanvasSize.
        /// </summary>
        public void SetWidthAndHeight()
        {
            // use right-handed Cartesian coordinate system (Width measured in +x direction, Height measured in +y direction)
            if (mCanvasOrientation == Orientation.Landscape)
            {
                // A canvas of 0.2159 by 0.2794 gives width 0.2794 and height 0.2159 in landscape,
                // and the reverse in portrait.
                mWidth = Math.Max(mCanvasSize.Width, mCanvasSize.Height);
                mHeight = Math.Min(mCanvasSize.Width, mCanvasSize.Height);
            }
            else
            {
                mWidth = Math.Min(mCanvasSize.Width, mCanvasSize.Height);
                mHeight = Math.Max(mCanvasSize.Width, mCanvasSize.Height);
            }
        }

        /// <summary>
        /// Gets and Sets the Width
        /// </summary>
        public float Width
        {
            get
            {
                // Returns the stored meters in the current canvas unit; for example, 0.2794 reads
                // as 11 in Inches.
                return ConvertUnitTo(mWidth);
            }
            set
            {
                // The value is taken in the current canvas unit, so 11 in Inches becomes 11 ×
                // 0.0254 = 0.2794 m. Orientation is then re-derived from both sizes, and a new
                // CanvasSize named by the defaults search replaces the current one.
                // CanvasSizeChanged is not raised here.
                mWidth = ConvertUnitFrom(value);
                UpdateOrientation();
                mCanvasSize = new CanvasSize(mWidth, mHeight,
                    CanvasDefaults.SearchName(new SizeF(mWidth, mHeight)));

                OnSizeChanged();
            }
        }

        /// <summary>
        /// Gets and Sets the Height
        /// </summary>
        public float Height
        {
            get
            {
                return ConvertUnitTo(mHeight);
            }
            set
            {
                // Like the Width setter, this raises OrientationChanged from UpdateOrientation
                // before SizeChanged.
                mHeight = ConvertUnitFrom(value);
                UpdateOrientation();
                mCanvasSize = new CanvasSize(mWidth, mHeight,
                    CanvasDefaults.SearchName(new SizeF(mWidth, mHeight)));

                OnSizeChanged();
            }
        }

        /// <summary>
        /// Gets and Sets the PageSizeUnits
        /// </summary>
        public PageSizeUnits CanvasUnit
        {
            get { return mCanvasUnit; }
            set
            {
                // Only the unit changes; the stored meters stay as they are. Width and Height then
                // read back in the new unit, so 0.2794 m reads as 279.4 in Millimeters.
                mCanvasUnit = value;
                OnCanvasSizeChanged();
            }
        }

        /// <summary>
        /// Gets and Sets the PageOrientation
        /// </summary>
        public Orientation CanvasOrientation
        {
            get { return mCanvasOrientation; }
            set
            {
                // The orientation is stored before swapping because SwapWidthAndHeight tests
                // against the new value.
                mCanvasOrientation = value;
                SwapWidthAndHeight();
                OnCanvasSizeChanged();
                OnOrientationChanged();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the UI if elements are invisible when this control
        /// is open in a dialog.s
        /// </summary>
        public void UpdateUI()
        {
            // Re-raises the canvas and unit events so listeners can read the current values again.
            OnCanvasSizeChanged();
            OnDrawingUnitsChanged();
        }

        /// <summary>
        /// Advances the name counter, resets the scene and reports template state errors. It then
        /// applies the file name, scale, figure scales, canvas, units and decimal places. The
        /// modified flag is cleared after all of these, and the viewport is then zoomed to the page
        /// size.
        /// </summary>
        public void NewDocument()
        {
            mNameCount++;

            Core.Scene.Reset();
            NewFileDialog.ReportTemplateStateErrors();

            Core.Scene.Document.DataManager.CurrentFileName = mFileName;
            App.UpdateTitleBar();
            // The document receives the reciprocal, so a default scale of 96 is stored as 1/96.
            // The visitor below receives the undivided 96.
            Core.Scene.Document.DefaultScale = 1 / mDefaultScale;

            // Set all of the figure scales to equal the drawing scale
            ForwardTraverser.Traverse(Core.ActiveUIContext.Document,
                new SetFigureScaleVisitor(mDefaultScale));

            Core.Scene.Document.CanvasLengthConverter = OpenImportDialog.CanvasInfo.GetUnitsConverter(mCanvasUnit);
            Core.Scene.Document.PageSize = new System.Drawing.SizeF(mWidth, mHeight);
            Core.Scene.Document.CanvasName = mCanvasSize.Name;
            Core.Scene.Document.LengthConverter = mLengthConverter;
            // Decimal places are set on the converter the document returns after it has been
            // assigned.
            Core.Scene.Document.LengthConverter.DecimalPlaces = mDecimalPlaces;
            Core.Scene.Document.ModifiedFlag = false;
            App.ActiveViewport.ZoomPageSize();
        }

        #endregion

        #region Private Methods

        private void SwapWidthAndHeight()
        {
            // Swaps only when the sizes disagree with the orientation. Width 0.2159 and height
            // 0.2794 in landscape become 0.2794 and 0.2159; sizes that already match are left
            // alone.
            if (mCanvasOrientation == Orientation.Landscape && mWidth < mHeight
                || mCanvasOrientation == Orientation.Portrait && mWidth > mHeight)
            {
                float tempLen = mWidth;
                mWidth = mHeight;
                mHeight = tempLen;
            }
        }

        /// <summary>
        /// Converts a value in mCanvasUnit to meters; Meter and any unlisted unit pass through
        /// unchanged.
        /// </summary>
        private float ConvertUnitFrom(float value)
        {
            switch (mCanvasUnit)
            {
                case PageSizeUnits.Inches:
                    return value * mInchtoMeter;
                case PageSizeUnits.Millimeters:
                    return value * mMillimetertoMeter;
                case PageSizeUnits.Pixels:
                    return value * mPixeltoMetet;
                case PageSizeUnits.Meter:
                    return value;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Converts meters to mCanvasUnit. For example, 0.2794 m in Pixels gives 0.2794 × 2832.86 ≈
        /// 791.5.
        /// </summary>
        private float ConvertUnitTo(float value)
        {
            switch (mCanvasUnit)
            {
                case PageSizeUnits.Inches:
                    return value * mMetertoInch;
                case PageSizeUnits.Millimeters:
                    return value * mMetertoMillimeter;
                case PageSizeUnits.Pixels:
                    return value * mMetertoPixel;
                case PageSizeUnits.Meter:
                    return value;
                default:
                    return value;
            }
        }

        // update the orientation based on the submitted width and height
        private void UpdateOrientation()
        {
            // Equal width and height count as portrait. OrientationChanged is raised even when the
            // orientation does not change.
            if(mWidth > mHeight)
            {
                mCanvasOrientation = Orientation.Landscape;
            }
            else
            {
                mCanvasOrientation = Orientation.Portrait;
            }

            OnOrientationChanged();
        }

        /// <summary>
        /// Invokes CanvasSizeChanged event if an object has subscribed
        /// </summary>
        private void OnCanvasSizeChanged()
        {
            if (CanvasSizeChanged != null)
            {
                CanvasSizeChanged(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Invokes SizeChanged event if an object has subscribed
        /// </summary>
        private void OnSizeChanged()
        {
            if (SizeChanged != null)
            {
                SizeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Invokes OrientationChanged event if an object has subscribed
        /// </summary>
        private void OnOrientationChanged()
        {
            if (OrientationChanged != null)
            {
                OrientationChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Invokes DrawingUnitsChanged event if an object has subscribed
        /// </summary>
        private void OnDrawingUnitsChanged()
        {
            if (DrawingUnitsChanged != null)
            {
                DrawingUnitsChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Private Classes

        // not all figures have geometry; if they have no geometry; set their scale to the
        // page's drawing scale
        private class SetFigureScaleVisitor : SceneGraphVisitor
        {
            float mScale;
            /// <summary>
            /// Per-figure flag that records whether an entity or block reference was met below the
            /// current figure.
            /// </summary>
            Boolean mGotGeometry;

            public SetFigureScaleVisitor(float scale)
            {
                mScale = scale;
            }

            public override TraversalAction PreVisitFigure(Figure figure)
            {
                // The flag is cleared on entering each figure so the previous figure's result does
                // not carry over.
                mGotGeometry = false;
                return TraversalAction.Continue;
            }

            public override TraversalAction PostVisitFigure(Figure figure)
            {
                // After the figure's contents are visited, a figure that met no entity or block
                // reference gets the drawing scale as its viewport scale.
                if (!mGotGeometry)
                {
                    figure.ViewTransform.ViewportScale = mScale;
                }
                return TraversalAction.Continue;
            }

            public override TraversalAction VisitEntity(Entity entity)
            {
                // Any entity marks the current figure as having geometry, and the visitor returns
                // SkipTraversal.
                mGotGeometry = true;
                return TraversalAction.SkipTraversal;
            }

            public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
            {
                // A block reference counts as geometry in the same way as an entity.
                mGotGeometry = true;
                return TraversalAction.SkipTraversal;
            }

        }
        #endregion
    }
}

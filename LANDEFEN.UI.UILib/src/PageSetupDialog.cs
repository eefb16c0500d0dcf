/*
 * Shows a modal dialog that edits a document's page size, canvas unit, orientation, drawing length
 * unit, precision, default scale and library display name, then writes them back as one undoable
 * step. The nested PageSetupData class copies these values from the scene document when the dialog
 * is built and holds them while the user edits. Control handlers push changes into it through
 * property setters. Those setters raise CanvasSizeChanged or DrawingUnitsChanged, and the form's
 * handlers for those events refresh the controls from the data. The Load handler calls UpdateUI,
 * which raises all three events once so the controls show the starting state; only OK validates
 * the input and calls UpdateCore.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.OpenImportDialog;

namespace LANDEFEN.UI.UILib
{
    public class PageSetupDialog : SmartForm
    {
        /// <summary>
        /// Tolerance for matching a scale list entry to the stored default scale. The stored value
        /// is a float reciprocal of the document's value, so it may not equal the list value
        /// exactly.
        /// </summary>
        private const float kDelta = 0.00001f;
        /// <summary>
        /// Decimal places forced onto the document's canvas length converter on save, whatever
        /// precision was chosen for the drawing units.
        /// </summary>
        private const int kDecimalPlaces = 2;

        // Help topic ID referenced by F1.
        private const string kHelpTopicID = "DocumentSetupDialog";

        // constructors, destructor, &c.

        [ActionDescAttribute(ID = "Action.PlugIns.PageSetup",
            UIName = "Resource.UI.UILib.DocumentSetupAction",
            MenuItemName = "Resource.UI.UILib.DocumentSetupMenuString",
            Description = "Resource.UI.UILib.DocumentSetupActionDesc",
            SupportedEditorModes = SupportedEditorModes.SketchMode,
            CategoryID = "Category.Actions.Scene")]
        public static void PageSetUp()
        {
            // Runs modally. On OK the dialog writes the settings to the document before closing;
            // Cancel leaves the document as it was.
            var d = new PageSetupDialog();
            d.ShowDialog();
        }

        /// <summary>
        /// Order matters here. InitializeComponent must create the controls before any combo box is
        /// filled, and mData must exist before the scale list is built, because
        /// InitializeScalesComboBox reads its converter and default scale. No data events fire
        /// during construction, since PageSetupData's constructor sets its fields directly; the
        /// controls get their selections later from the Load handler.
        /// </summary>
        public PageSetupDialog()
        {
            mData = new PageSetupData();
            mData.CanvasSizeChanged += CanvasSizeChangedHandler;
            mData.ComboBoxChanged += ComboBoxChangedHandler;
            mData.DrawingUnitsChanged += DrawingUnitsChangedHandler;
            InitializeComponent();

            InitializemCanvasComboBox();
            InitializemUnitsComboBox();
            InitializeCanvasUnitComboBox();
            InitializeScalesComboBox();
            InitializePrecisionComboBox();

            mLandscapeButton.Image = msLandscape;
            mPortraitButton.Image = msPortrait;

            // The tooltip is created by hand and is not added to the designer container, so
            // Dispose releases it separately. It shows the full library name when the name is too
            // wide for its box.
            mToolTip = new ToolTip();
            mToolTip.AutoPopDelay = 3000;
            mToolTip.InitialDelay = LANDEFEN.UI.CustomControls.V12ToolTip.StandardDelay;
            mToolTip.ReshowDelay = 500;
            mToolTip.ShowAlways = true;
            LANDEFEN.UI.CustomControls.V12ToolTip.InitializeToolTipStyle(mToolTip);

            mToolTip.SetToolTip(mLandscapeButton, StringTable.GetString("LandscapeString"));
            mToolTip.SetToolTip(mPortraitButton, StringTable.GetString("PortraitString"));

            // Initialize library display name image and text box.
            mInfoIconPictureBox.Image = msLibraryNameInfoImage;
            // Assigning Text raises TextChanged when the text differs, so the too-long flag is
            // computed before the dialog appears.
            mLibraryDisplayNameTextBox.Text = mData.LibraryDisplayName;
        }

        /// <summary>
        /// Display name of the extra canvas entry that carries no preset. Other code compares names
        /// against it to detect a custom canvas, so every use must go through this method.
        /// </summary>
        public static string GetCustomCanvasName()
        {
            return StringTable.GetString("CanvasSizeNameCustom");
        }

        private void InitializeCanvasUnitComboBox()
        {
            // The width and height unit lists hold the same three units in the same order. The
            // selection handlers rely on this to keep both lists at the same index.
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("InchesString"), PageSizeUnits.Inches));
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("MillimetersString"), PageSizeUnits.Millimeters));
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("PixelsString"), PageSizeUnits.Pixels));

            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("InchesString"), PageSizeUnits.Inches));
            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("MillimetersString"), PageSizeUnits.Millimeters));
            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("PixelsString"), PageSizeUnits.Pixels));
        }

        private void InitializemCanvasComboBox()
        {
            // Entries are added in AvailableCanvasSizes order, so a preset's list index equals its
            // index there; CanvasSizeChangedHandler relies on this to select it.
            foreach (CanvasSize canvasSize in CanvasDefaults.AvailableCanvasSizes)
            {
                mCanvasComboBox.CommonItems.Add(new CommonTextItem(canvasSize.Name, canvasSize));
            }
            // The custom entry is always last and carries a null tag, which the canvas selection
            // handler treats as the custom choice.
            mCanvasComboBox.CommonItems.Add(new CommonTextItem(GetCustomCanvasName(), null));
        }

        private void InitializemUnitsComboBox()
        {
            var converters = Core.UnitsManager.GetConverters(Units.English);
            foreach (AUnitsConverter converter in converters)
            {
                mUnitsComboBox.CommonItems.Add(new CommonTextItem(converter.Name, converter));
            }
            // Drops the last two converters in the returned English set, so they are never
            // offered. A document whose converter is one of them gets no unit selection from
            // DrawingUnitsChangedHandler.
            mUnitsComboBox.CommonItems.RemoveAt(mUnitsComboBox.CommonItems.Count - 1);
            mUnitsComboBox.CommonItems.RemoveAt(mUnitsComboBox.CommonItems.Count - 1);
        }

        private void InitializePrecisionComboBox()
        {
            // Each entry shows zero formatted with 0 to 6 decimals, so an item's index equals its
            // decimal place count, and the precision handler stores the index directly. ToString
            // uses the current culture, so the decimal separator follows it.
            float p = 0.0f;
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(p.ToString()));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(p.ToString("F1")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(p.ToString("F2")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(p.ToString("F3")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(p.ToString("F4")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(p.ToString("F5")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(p.ToString("F6")));
        }

        /// <summary>
        /// Rebuilds the scale list for the current length converter. Imperial entries come first
        /// when the unit is inches, feet, yards or miles, and the millimetre ratio entries are
        /// added for every unit. The stored default scale, paired with the current converter, is
        /// then looked up with ScaleItem.Equals. A match is selected; otherwise the value is
        /// inserted at the top unselected, and the SyncScale call that follows selects it by value.
        /// </summary>
        private void InitializeScalesComboBox()
        {
            mScaleComboBox.CommonItems.Clear();
            AUnitsConverter converter = mData.LengthConverter;
            if (converter == Core.UnitsManager.InchesConverter ||
                converter == Core.UnitsManager.FeetConverter ||
                converter == Core.UnitsManager.YardsConverter ||
                converter == Core.UnitsManager.MilesConverter)
            {
                FillEmperialScales();
            }
            FillRatioScales();
            var scaleItem = new ScaleItem(mData.DefaultScale, mData.LengthConverter);
            int foundIndex = -1;
            for (int commonItemIndex = 0; commonItemIndex < mScaleComboBox.CommonItems.Count; commonItemIndex++)
            {
                // Every entry is cast to ScaleItem, so the list must hold only ScaleItem objects.
                var currentScaleItem = (ScaleItem)mScaleComboBox.CommonItems[commonItemIndex];
                if (currentScaleItem.Equals(scaleItem))
                {
                    foundIndex = commonItemIndex;
                    break;
                }
            }
            if (foundIndex >= 0)
            {
                mScaleComboBox.SelectedIndex = foundIndex;
            }
            else
            {
                mScaleComboBox.CommonItems.Insert(0, scaleItem);
            }
        }

        /// <summary>
        /// Adds inch entries from 384 down to 12, then foot entries from 120 up to 1200, in that
        /// display order. Each number is a ScaleItem scale value paired with the unit converter.
        /// </summary>
        private void FillEmperialScales()
        {
            AUnitsConverter inchFactor = Core.UnitsManager.InchesConverter;
            AUnitsConverter footFactor = Core.UnitsManager.FeetConverter;

            var scale = new ScaleItem(384.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(192.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(128.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(96.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(64.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(48.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(32.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(24.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(16.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(12.0f, inchFactor);
            mScaleComboBox.CommonItems.Add(scale);

            scale = new ScaleItem(120.0f, footFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(240.0f, footFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(360.0f, footFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(480.0f, footFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(600.0f, footFactor);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(1200.0f, footFactor);
            mScaleComboBox.CommonItems.Add(scale);
        }

        /// <summary>
        /// Adds millimetre entries in display order: whole values from 1 to 100 first, then
        /// fractions from 0.5 down to 0.01. Imperial entries come earlier in the list, so
        /// SyncScale, which matches on value alone, picks an inch entry over a millimetre entry of
        /// the same value, such as 16 or 32.
        /// </summary>
        private void FillRatioScales()
        {
            // for now all metric
            AUnitsConverter converter = Core.UnitsManager.MillimetersConverter;
            ScaleItem scale = new ScaleItem(1.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(2.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(4.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(8.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(10.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(16.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(20.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(32.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(40.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(50.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(100.0f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(0.5f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(0.25f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(0.125f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(0.1f, converter);
            mScaleComboBox.CommonItems.Add(scale);
            scale = new ScaleItem(0.01f, converter);
            mScaleComboBox.CommonItems.Add(scale);
        }

        /// <summary>
        /// Releases the hand-made tooltip and the designer container before the base form is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (mToolTip != null))
            {
                mToolTip.Dispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds and lays out the controls and wires every handler below. The landscape button
        /// starts toggled, the cancel button carries DialogResult.Cancel, and the canvas combo box
        /// sits on the form itself rather than in the canvas group.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSetupDialog));
            this.mCanvasGroupBox = new System.Windows.Forms.GroupBox();
            this.mPortraitButton = new LANDEFEN.UI.CustomControls.OrientationButton();
            this.mLandscapeButton = new LANDEFEN.UI.CustomControls.OrientationButton();
            this.mOrientationLabel = new System.Windows.Forms.Label();
            this.mHeightComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mWidthComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mHeightTextBox = new LANDEFEN.UI.CustomControls.ValueTextBox();
            this.mWidthTextBox = new LANDEFEN.UI.CustomControls.ValueTextBox();
            this.mHeightLabel = new System.Windows.Forms.Label();
            this.mWidthLabel = new System.Windows.Forms.Label();
            this.mCanvasComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mUnitAndScaleGroupBox = new System.Windows.Forms.GroupBox();
            this.mScaleComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mUnitsComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mScaleLabel = new System.Windows.Forms.Label();
            this.mUnitsLabel = new System.Windows.Forms.Label();
            this.mPrecisionLabel = new System.Windows.Forms.Label();
            this.mPrecisionComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mLibraryDisplayNameGroup = new System.Windows.Forms.GroupBox();
            this.mInfoIconPictureBox = new System.Windows.Forms.PictureBox();
            this.mLibraryNameInfoLabel = new System.Windows.Forms.Label();
            this.mLibraryDisplayNameTextBox = new System.Windows.Forms.TextBox();
            this.mLibraryDisplayNameLabel = new System.Windows.Forms.Label();
            this.mCanvasGroupBox.SuspendLayout();
            this.mUnitAndScaleGroupBox.SuspendLayout();
            this.mLibraryDisplayNameGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mInfoIconPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mCanvasGroupBox
            // 
            this.mCanvasGroupBox.Controls.Add(this.mPortraitButton);
            this.mCanvasGroupBox.Controls.Add(this.mLandscapeButton);
            this.mCanvasGroupBox.Controls.Add(this.mOrientationLabel);
            this.mCanvasGroupBox.Controls.Add(this.mHeightComboBox);
            this.mCanvasGroupBox.Controls.Add(this.mWidthComboBox);
            this.mCanvasGroupBox.Controls.Add(this.mHeightTextBox);
            this.mCanvasGroupBox.Controls.Add(this.mWidthTextBox);
            this.mCanvasGroupBox.Controls.Add(this.mHeightLabel);
            this.mCanvasGroupBox.Controls.Add(this.mWidthLabel);
            resources.ApplyResources(this.mCanvasGroupBox, "mCanvasGroupBox");
            this.mCanvasGroupBox.Name = "mCanvasGroupBox";
            this.mCanvasGroupBox.TabStop = false;
            // 
            // mPortraitButton
            // 
            this.mPortraitButton.FlatAppearance.BorderSize = 0;
            this.mPortraitButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.mPortraitButton, "mPortraitButton");
            this.mPortraitButton.ForeColor = System.Drawing.SystemColors.Control;
            this.mPortraitButton.Image = null;
            this.mPortraitButton.Name = "mPortraitButton";
            this.mPortraitButton.Toggle = false;
            this.mPortraitButton.UseVisualStyleBackColor = true;
            this.mPortraitButton.Click += new System.EventHandler(this.PortraitButtonClick);
            // 
            // mLandscapeButton
            // 
            this.mLandscapeButton.BackColor = System.Drawing.Color.White;
            this.mLandscapeButton.FlatAppearance.BorderSize = 0;
            this.mLandscapeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.mLandscapeButton, "mLandscapeButton");
            this.mLandscapeButton.ForeColor = System.Drawing.SystemColors.Control;
            this.mLandscapeButton.Image = null;
            this.mLandscapeButton.Name = "mLandscapeButton";
            this.mLandscapeButton.Toggle = true;
            this.mLandscapeButton.UseVisualStyleBackColor = true;
            this.mLandscapeButton.Click += new System.EventHandler(this.LandscapeButtonClick);
            // 
            // mOrientationLabel
            // 
            resources.ApplyResources(this.mOrientationLabel, "mOrientationLabel");
            this.mOrientationLabel.Name = "mOrientationLabel";
            // 
            // mHeightComboBox
            // 
            this.mHeightComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mHeightComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mHeightComboBox.EllipsisCharacter = true;
            this.mHeightComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mHeightComboBox, "mHeightComboBox");
            this.mHeightComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mHeightComboBox.LocationHintX = -1;
            this.mHeightComboBox.LocationHintY = -1;
            this.mHeightComboBox.MarginBottom = 1;
            this.mHeightComboBox.MarginLeft = 2;
            this.mHeightComboBox.MarginRight = 2;
            this.mHeightComboBox.MarginTop = 2;
            this.mHeightComboBox.Name = "mHeightComboBox";
            this.mHeightComboBox.OwnToolTip = true;
            this.mHeightComboBox.SelectedCommonItem = null;
            this.mHeightComboBox.ShowControl = true;
            this.mHeightComboBox.ShowImage = false;
            this.mHeightComboBox.ShowText = true;
            this.mHeightComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mHeightComboBox.SizeHintHeight = 0;
            this.mHeightComboBox.SizeHintWidth = 0;
            this.mHeightComboBox.SelectionChangeCommitted += new System.EventHandler(this.HeightComboBoxSelectionChangedCommitted);
            // 
            // mWidthComboBox
            // 
            this.mWidthComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mWidthComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mWidthComboBox.EllipsisCharacter = true;
            this.mWidthComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mWidthComboBox, "mWidthComboBox");
            this.mWidthComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mWidthComboBox.LocationHintX = -1;
            this.mWidthComboBox.LocationHintY = -1;
            this.mWidthComboBox.MarginBottom = 1;
            this.mWidthComboBox.MarginLeft = 2;
            this.mWidthComboBox.MarginRight = 2;
            this.mWidthComboBox.MarginTop = 2;
            this.mWidthComboBox.Name = "mWidthComboBox";
            this.mWidthComboBox.OwnToolTip = true;
            this.mWidthComboBox.SelectedCommonItem = null;
            this.mWidthComboBox.ShowControl = true;
            this.mWidthComboBox.ShowImage = false;
            this.mWidthComboBox.ShowText = true;
            this.mWidthComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mWidthComboBox.SizeHintHeight = 0;
            this.mWidthComboBox.SizeHintWidth = 0;
            this.mWidthComboBox.SelectionChangeCommitted += new System.EventHandler(this.WidthComboBoxSelectionChangedCommitted);
            // 
            // mHeightTextBox
            // 
            this.mHeightTextBox.BackColor = System.Drawing.Color.White;
            this.mHeightTextBox.DecimalPlaces = 2;
            this.mHeightTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.mHeightTextBox.IgnoreValueRange = true;
            this.mHeightTextBox.Increment = 1F;
            this.mHeightTextBox.KeyDownUpdateValue = true;
            resources.ApplyResources(this.mHeightTextBox, "mHeightTextBox");
            this.mHeightTextBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mHeightTextBox.LocationHintX = -1;
            this.mHeightTextBox.LocationHintY = -1;
            this.mHeightTextBox.MarginBottom = 1;
            this.mHeightTextBox.MarginLeft = 2;
            this.mHeightTextBox.MarginRight = 2;
            this.mHeightTextBox.MarginTop = 2;
            this.mHeightTextBox.Maximum = 3.402823E+38F;
            this.mHeightTextBox.Minimum = 0F;
            this.mHeightTextBox.Name = "mHeightTextBox";
            this.mHeightTextBox.ShowControl = true;
            this.mHeightTextBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mHeightTextBox.SizeHintHeight = 0;
            this.mHeightTextBox.SizeHintWidth = 0;
            this.mHeightTextBox.UpDownKeyUpdateValue = true;
            this.mHeightTextBox.Value = 0F;
            this.mHeightTextBox.ValueChanged += new System.EventHandler(this.HeightTextBoxValueChanged);
            // 
            // mWidthTextBox
            // 
            this.mWidthTextBox.BackColor = System.Drawing.Color.White;
            this.mWidthTextBox.DecimalPlaces = 2;
            this.mWidthTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.mWidthTextBox.IgnoreValueRange = true;
            this.mWidthTextBox.Increment = 1F;
            this.mWidthTextBox.KeyDownUpdateValue = true;
            resources.ApplyResources(this.mWidthTextBox, "mWidthTextBox");
            this.mWidthTextBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mWidthTextBox.LocationHintX = -1;
            this.mWidthTextBox.LocationHintY = -1;
            this.mWidthTextBox.MarginBottom = 1;
            this.mWidthTextBox.MarginLeft = 2;
            this.mWidthTextBox.MarginRight = 2;
            this.mWidthTextBox.MarginTop = 2;
            this.mWidthTextBox.Maximum = 3.402823E+38F;
            this.mWidthTextBox.Minimum = 0F;
            this.mWidthTextBox.Name = "mWidthTextBox";
            this.mWidthTextBox.ShowControl = true;
            this.mWidthTextBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mWidthTextBox.SizeHintHeight = 0;
            this.mWidthTextBox.SizeHintWidth = 0;
            this.mWidthTextBox.UpDownKeyUpdateValue = true;
            this.mWidthTextBox.Value = 0F;
            this.mWidthTextBox.ValueChanged += new System.EventHandler(this.WidthTextBoxValueChanged);
            // 
            // mHeightLabel
            // 
            resources.ApplyResources(this.mHeightLabel, "mHeightLabel");
            this.mHeightLabel.Name = "mHeightLabel";
            // 
            // mWidthLabel
            // 
            resources.ApplyResources(this.mWidthLabel, "mWidthLabel");
            this.mWidthLabel.Name = "mWidthLabel";
            // 
            // mCanvasComboBox
            // 
            this.mCanvasComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mCanvasComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mCanvasComboBox.EllipsisCharacter = true;
            this.mCanvasComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mCanvasComboBox, "mCanvasComboBox");
            this.mCanvasComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mCanvasComboBox.LocationHintX = -1;
            this.mCanvasComboBox.LocationHintY = -1;
            this.mCanvasComboBox.MarginBottom = 1;
            this.mCanvasComboBox.MarginLeft = 2;
            this.mCanvasComboBox.MarginRight = 2;
            this.mCanvasComboBox.MarginTop = 2;
            this.mCanvasComboBox.Name = "mCanvasComboBox";
            this.mCanvasComboBox.OwnToolTip = true;
            this.mCanvasComboBox.SelectedCommonItem = null;
            this.mCanvasComboBox.ShowControl = true;
            this.mCanvasComboBox.ShowImage = false;
            this.mCanvasComboBox.ShowText = true;
            this.mCanvasComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mCanvasComboBox.SizeHintHeight = 0;
            this.mCanvasComboBox.SizeHintWidth = 0;
            this.mCanvasComboBox.SelectionChangeCommitted += new System.EventHandler(this.CanvasComboBoxSelectionChangedCommitted);
            // 
            // mUnitAndScaleGroupBox
            // 
            this.mUnitAndScaleGroupBox.Controls.Add(this.mScaleComboBox);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mUnitsComboBox);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mScaleLabel);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mUnitsLabel);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mPrecisionLabel);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mPrecisionComboBox);
            resources.ApplyResources(this.mUnitAndScaleGroupBox, "mUnitAndScaleGroupBox");
            this.mUnitAndScaleGroupBox.Name = "mUnitAndScaleGroupBox";
            this.mUnitAndScaleGroupBox.TabStop = false;
            // 
            // mScaleComboBox
            // 
            this.mScaleComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mScaleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mScaleComboBox.EllipsisCharacter = true;
            this.mScaleComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mScaleComboBox, "mScaleComboBox");
            this.mScaleComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mScaleComboBox.LocationHintX = -1;
            this.mScaleComboBox.LocationHintY = -1;
            this.mScaleComboBox.MarginBottom = 1;
            this.mScaleComboBox.MarginLeft = 2;
            this.mScaleComboBox.MarginRight = 2;
            this.mScaleComboBox.MarginTop = 2;
            this.mScaleComboBox.Name = "mScaleComboBox";
            this.mScaleComboBox.OwnToolTip = true;
            this.mScaleComboBox.SelectedCommonItem = null;
            this.mScaleComboBox.ShowControl = true;
            this.mScaleComboBox.ShowImage = false;
            this.mScaleComboBox.ShowText = true;
            this.mScaleComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mScaleComboBox.SizeHintHeight = 0;
            this.mScaleComboBox.SizeHintWidth = 0;
            this.mScaleComboBox.SelectionChangeCommitted += new System.EventHandler(this.ScaleComboBoxSelectionChangedCommitted);
            // 
            // mUnitsComboBox
            // 
            this.mUnitsComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mUnitsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mUnitsComboBox.EllipsisCharacter = true;
            this.mUnitsComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mUnitsComboBox, "mUnitsComboBox");
            this.mUnitsComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mUnitsComboBox.LocationHintX = -1;
            this.mUnitsComboBox.LocationHintY = -1;
            this.mUnitsComboBox.MarginBottom = 1;
            this.mUnitsComboBox.MarginLeft = 2;
            this.mUnitsComboBox.MarginRight = 2;
            this.mUnitsComboBox.MarginTop = 2;
            this.mUnitsComboBox.Name = "mUnitsComboBox";
            this.mUnitsComboBox.OwnToolTip = true;
            this.mUnitsComboBox.SelectedCommonItem = null;
            this.mUnitsComboBox.ShowControl = true;
            this.mUnitsComboBox.ShowImage = false;
            this.mUnitsComboBox.ShowText = true;
            this.mUnitsComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mUnitsComboBox.SizeHintHeight = 0;
            this.mUnitsComboBox.SizeHintWidth = 0;
            this.mUnitsComboBox.SelectionChangeCommitted += new System.EventHandler(this.UnitsComboBoxSelectionChangedCommitted);
            // 
            // mScaleLabel
            // 
            resources.ApplyResources(this.mScaleLabel, "mScaleLabel");
            this.mScaleLabel.Name = "mScaleLabel";
            // 
            // mUnitsLabel
            // 
            resources.ApplyResources(this.mUnitsLabel, "mUnitsLabel");
            this.mUnitsLabel.Name = "mUnitsLabel";
            // 
            // mPrecisionLabel
            // 
            resources.ApplyResources(this.mPrecisionLabel, "mPrecisionLabel");
            this.mPrecisionLabel.Name = "mPrecisionLabel";
            // 
            // mPrecisionComboBox
            // 
            this.mPrecisionComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mPrecisionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mPrecisionComboBox.EllipsisCharacter = true;
            this.mPrecisionComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mPrecisionComboBox, "mPrecisionComboBox");
            this.mPrecisionComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mPrecisionComboBox.LocationHintX = -1;
            this.mPrecisionComboBox.LocationHintY = -1;
            this.mPrecisionComboBox.MarginBottom = 1;
            this.mPrecisionComboBox.MarginLeft = 2;
            this.mPrecisionComboBox.MarginRight = 2;
            this.mPrecisionComboBox.MarginTop = 2;
            this.mPrecisionComboBox.Name = "mPrecisionComboBox";
            this.mPrecisionComboBox.OwnToolTip = true;
            this.mPrecisionComboBox.SelectedCommonItem = null;
            this.mPrecisionComboBox.ShowControl = true;
            this.mPrecisionComboBox.ShowImage = true;
            this.mPrecisionComboBox.ShowText = true;
            this.mPrecisionComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mPrecisionComboBox.SizeHintHeight = 0;
            this.mPrecisionComboBox.SizeHintWidth = 0;
            this.mPrecisionComboBox.SelectionChangeCommitted += new System.EventHandler(this.PrecisionComboBoxSelectionChangedCommitted);
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseVisualStyleBackColor = true;
            this.mOKButton.Click += new System.EventHandler(this.OKButtonClick);
            // 
            // mCancelButton
            // 
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            this.mCancelButton.Click += new System.EventHandler(this.CancelButtonClick);
            // 
            // mLibraryDisplayNameGroup
            // 
            this.mLibraryDisplayNameGroup.Controls.Add(this.mInfoIconPictureBox);
            this.mLibraryDisplayNameGroup.Controls.Add(this.mLibraryNameInfoLabel);
            this.mLibraryDisplayNameGroup.Controls.Add(this.mLibraryDisplayNameTextBox);
            this.mLibraryDisplayNameGroup.Controls.Add(this.mLibraryDisplayNameLabel);
            resources.ApplyResources(this.mLibraryDisplayNameGroup, "mLibraryDisplayNameGroup");
            this.mLibraryDisplayNameGroup.Name = "mLibraryDisplayNameGroup";
            this.mLibraryDisplayNameGroup.TabStop = false;
            // 
            // mInfoIconPictureBox
            // 
            resources.ApplyResources(this.mInfoIconPictureBox, "mInfoIconPictureBox");
            this.mInfoIconPictureBox.Name = "mInfoIconPictureBox";
            this.mInfoIconPictureBox.TabStop = false;
            // 
            // mLibraryNameInfoLabel
            // 
            resources.ApplyResources(this.mLibraryNameInfoLabel, "mLibraryNameInfoLabel");
            this.mLibraryNameInfoLabel.Name = "mLibraryNameInfoLabel";
            // 
            // mLibraryDisplayNameTextBox
            // 
            resources.ApplyResources(this.mLibraryDisplayNameTextBox, "mLibraryDisplayNameTextBox");
            this.mLibraryDisplayNameTextBox.Name = "mLibraryDisplayNameTextBox";
            this.mLibraryDisplayNameTextBox.MouseHover += new System.EventHandler(this.LibraryDisplayNameTextBoxMouseHover);
            this.mLibraryDisplayNameTextBox.TextChanged += new System.EventHandler(this.LibraryDisplayNameTextBoxTextChanged);
            // 
            // mLibraryDisplayNameLabel
            // 
            resources.ApplyResources(this.mLibraryDisplayNameLabel, "mLibraryDisplayNameLabel");
            this.mLibraryDisplayNameLabel.Name = "mLibraryDisplayNameLabel";
            // 
            // PageSetupDialog
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mLibraryDisplayNameGroup);
            this.Controls.Add(this.mCanvasComboBox);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mUnitAndScaleGroupBox);
            this.Controls.Add(this.mCanvasGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PageSetupDialog";
            this.Load += new System.EventHandler(this.PageSetUpDialogLoad);
            this.mCanvasGroupBox.ResumeLayout(false);
            this.mCanvasGroupBox.PerformLayout();
            this.mUnitAndScaleGroupBox.ResumeLayout(false);
            this.mUnitAndScaleGroupBox.PerformLayout();
            this.mLibraryDisplayNameGroup.ResumeLayout(false);
            this.mLibraryDisplayNameGroup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mInfoIconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region F1 help handler

        /// <summary>
        /// F1 handler.
        /// If a help topic wasn't set in one of the controls that has focus, then this is called.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Opens this dialog's help topic through the shared help action and marks the event
            // handled; the base handler still runs afterwards.
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, kHelpTopicID);
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }
        #endregion

        // event handlers.

        private void LandscapeButtonClick(object sender, EventArgs e)
        {
            // The setter swaps width and height if they disagree with the new orientation, then
            // raises CanvasSizeChanged, which toggles both buttons again.
            mData.CanvasOrientation = UILib.Orientation.Landscape;
        }

        private void PortraitButtonClick(object sender, EventArgs e)
        {
            mData.CanvasOrientation = UILib.Orientation.Portrait;
        }

        private void PageSetUpDialogLoad(object sender, EventArgs e)
        {
            // Raises all three data events once so every control shows the initial state. This
            // runs on Load, after the constructor has filled the lists that the handlers select
            // from.
            mData.UpdateUI();
        }

        private void CanvasComboBoxSelectionChangedCommitted(object sender, EventArgs e)
        {
            // A null tag marks the custom entry. The custom-named size is built from the current
            // width and height, read through the Width and Height getters in the canvas unit, and
            // keeps the previous unit type. As a result the setter neither resets the sides nor
            // switches units.
            if (((CommonTextItem)mCanvasComboBox.SelectedCommonItem).Tag == null)
            {
                mData.CanvasSize = new CanvasSize(mData.Width, mData.Height, GetCustomCanvasName(), mData.CanvasSize.UnitType);
            }
            else
            {
                // A preset tag replaces the size. The setter reshapes it to the current
                // orientation and switches units if the preset's unit type differs.
                mData.CanvasSize = (CanvasSize)((CommonTextItem)mCanvasComboBox.SelectedCommonItem).Tag;
            }
        }

        private void WidthComboBoxSelectionChangedCommitted(object sender, EventArgs e)
        {
            // Copies the index into the height list, which works only because both lists hold the
            // same units in the same order. The CanvasUnit setter then raises CanvasSizeChanged
            // only if the unit really changed, and the boxes read the sides back in the new unit.
            mHeightComboBox.SelectedIndex = mWidthComboBox.SelectedIndex;
            mData.CanvasUnit = (PageSizeUnits)((CommonTextItem)mWidthComboBox.SelectedCommonItem).Tag;
        }

        private void HeightComboBoxSelectionChangedCommitted(object sender, EventArgs e)
        {
            mWidthComboBox.SelectedIndex = mHeightComboBox.SelectedIndex;
            mData.CanvasUnit = (PageSizeUnits)((CommonTextItem)mHeightComboBox.SelectedCommonItem).Tag;
        }

        private void HeightTextBoxValueChanged(object sender, EventArgs e)
        {
            // The setter converts from the displayed unit, recomputes orientation and preset name,
            // and raises CanvasSizeChanged, whose handler writes the values back into both boxes.
            mData.Height = mHeightTextBox.Value;
        }

        private void WidthTextBoxValueChanged(object sender, EventArgs e)
        {
            mData.Width = mWidthTextBox.Value;
        }

        private void UnitsComboBoxSelectionChangedCommitted(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, so the tag cast is skipped.
            if (mUnitsComboBox.SelectedIndex != -1)
            {
                // Assigning the converter resets the default scale to that unit's default through
                // GetDefaultScale and raises DrawingUnitsChanged. That handler refreshes the scale
                // list and the precision for the new unit before the lines below run.
                mData.LengthConverter = (AUnitsConverter)((CommonTextItem)mUnitsComboBox.SelectedCommonItem).Tag;
                mData.DecimalPlaces = mData.LengthConverter.DecimalPlaces;
                InitializeScalesComboBox();
                SyncScale();
            }
        }

        private void PrecisionComboBoxSelectionChangedCommitted(object sender, EventArgs e)
        {
            if (mPrecisionComboBox.SelectedIndex != -1)
            {
                // An index from 0 to 6 equals the decimal place count, because of how
                // InitializePrecisionComboBox builds the list.
                mData.DecimalPlaces = mPrecisionComboBox.SelectedIndex;
            }
        }

        private void ScaleComboBoxSelectionChangedCommitted(object sender, EventArgs e)
        {
            // Only the numeric scale is kept; the chosen entry's converter is not stored, so
            // entries with equal values cannot be told apart afterwards.
            mData.DefaultScale = ((ScaleItem)mScaleComboBox.SelectedCommonItem).Scale;
        }

        /// <summary>
        /// Refreshes the canvas controls from mData. The unit lists are matched by tag against
        /// CanvasUnit, and if the width list still has no selection afterwards, both fall back to
        /// the first unit. A preset is selected by name, using the list order it shares with
        /// AvailableCanvasSizes, and the custom name selects the last item. A name that matches
        /// neither leaves the canvas selection unchanged.
        /// </summary>
        private void CanvasSizeChangedHandler(object sender, EventArgs e)
        {
            var unit = new CommonTextItem(mData.CanvasUnit.ToString(), mData.CanvasUnit);
            foreach (CommonTextItem item in mHeightComboBox.CommonItems)
            {
                if ((PageSizeUnits)item.Tag == (PageSizeUnits)unit.Tag)
                {
                    mHeightComboBox.SelectedCommonItem = item;
                    mWidthComboBox.SelectedIndex = mHeightComboBox.SelectedIndex;
                }
            }
            if (mWidthComboBox.SelectedIndex == -1)
            {
                mWidthComboBox.SelectedIndex = 0;
                mHeightComboBox.SelectedIndex = 0;
            }
            // Width and Height are read in the canvas unit, so the boxes follow unit changes.
            mWidthTextBox.Value = mData.Width;
            mHeightTextBox.Value = mData.Height;

            foreach (CanvasSize canvasSize in CanvasDefaults.AvailableCanvasSizes)
            {
                if (canvasSize.Name == mData.CanvasSize.Name) mCanvasComboBox.SelectedIndex = CanvasDefaults.AvailableCanvasSizes.IndexOf(canvasSize);
            }
            if (mData.CanvasSize.Name == GetCustomCanvasName())
            {
                mCanvasComboBox.SelectedIndex = (mCanvasComboBox).Items.Count - 1;
            }

            // Orientation is shown by toggling exactly one of the two buttons.
            if (mData.CanvasOrientation == UILib.Orientation.Landscape)
            {
                mLandscapeButton.Toggle = true;
                mPortraitButton.Toggle = false;
            }
            else
            {
                mPortraitButton.Toggle = true;
                mLandscapeButton.Toggle = false;
            }
        }

        private void ComboBoxChangedHandler(object sender, EventArgs e)
        {
            SyncScale();
        }

        /// <summary>
        /// Selects the first scale entry whose value is within kDelta of DefaultScale, ignoring the
        /// entry's converter; if none matches, the selection stays as it was. For example, a
        /// default of 32 with inches selected picks the inch entry 32, which is listed before the
        /// millimetre 32.
        /// </summary>
        private void SyncScale()
        {
            foreach (ScaleItem item in mScaleComboBox.CommonItems)
            {
                if (Math.Abs(item.Scale - mData.DefaultScale) < kDelta)
                {
                    mScaleComboBox.SelectedCommonItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the unit entry whose converter is the same object as LengthConverter and selects
        /// it. It then rebuilds and syncs the scale list and sets precision from the converter's
        /// DecimalPlaces: a value from 0 to 6 selects the matching entry, and any other value
        /// clears the selection. If no entry carries the converter, none of these controls change.
        /// </summary>
        private void DrawingUnitsChangedHandler(object sender, EventArgs e)
        {
            foreach (CommonTextItem item in mUnitsComboBox.CommonItems)
            {
                if ((AUnitsConverter)item.Tag == mData.LengthConverter)
                {
                    mUnitsComboBox.SelectedCommonItem = item;
                    InitializeScalesComboBox();
                    SyncScale();
                    if (mData.LengthConverter.DecimalPlaces >= 0 && mData.LengthConverter.DecimalPlaces < 7)
                    {
                        mPrecisionComboBox.SelectedIndex = mData.LengthConverter.DecimalPlaces;
                    }
                    else
                    {
                        mPrecisionComboBox.SelectedIndex = -1;
                    }
                    break;
                }
            }
        }

        private void OKButtonClick(object sender, EventArgs e)
        {
            // Both sides are checked in the current canvas unit, width first. A failing value
            // focuses its box and keeps the dialog open with nothing written; the name and
            // settings are committed only after both checks pass.
            if (!CanvasSize.CheckCanvasSize(mData.Width, mData.CanvasUnit))
            {
                mWidthTextBox.Focus();
                return;
            }
            if (!CanvasSize.CheckCanvasSize(mData.Height, mData.CanvasUnit))
            {
                mHeightTextBox.Focus();
                return;
            }
            mData.LibraryDisplayName = mLibraryDisplayNameTextBox.Text;
            mData.UpdateCore();
            Close();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // Closes without calling UpdateCore, so the document keeps its settings; the edits
            // lived only in mData.
            Close();
        }

        /// <summary>
        /// Compares the width of the text drawn in the box's font with the box's own width. Text
        /// exactly as wide as the box counts as fitting.
        /// </summary>
        private bool IsLibraryDisplayNameTooLong()
        {
            // Generate actual Graphics from non-Asynchronous source. This is needed because
            // Graphics created with Canvas.CreateCanvasGraphics(0) tends to cause a deadlock,
            // and krypton GroupBox does not have a valid graphics member variable.
            Graphics g = mLibraryDisplayNameTextBox.CreateGraphics();
            var size = g.MeasureString(mLibraryDisplayNameTextBox.Text, mLibraryDisplayNameTextBox.Font);
            // Remember to dispose of the graphics variable to prevent GDI+ handle leak.
            g.Dispose();
            if (size.Width > mLibraryDisplayNameTextBox.Width)
            {
                return true;
            }
            return false;
        }

        private void LibraryDisplayNameTextBoxMouseHover(object sender, EventArgs e)
        {
            // The tooltip appears on hover only when the most recent text change measured too
            // wide.
            if (mNeedTooltipForNameTextbox)
                mToolTip.Show(mLibraryDisplayNameTextBox.Text, mLibraryDisplayNameTextBox);
        }

        private void LibraryDisplayNameTextBoxTextChanged(object sender, EventArgs e)
        {
            mNeedTooltipForNameTextbox = IsLibraryDisplayNameTooLong();
        }
        // constants, fields, other data

        private static Image msLandscape = new V12Icon("landscape.PNG", 0, 16, 16).Bitmap;
        /// <summary>
        /// Loaded once for the type and shared by every dialog instance.
        /// </summary>
        private static Image msPortrait = new V12Icon("portrait.PNG", 0, 16, 16).Bitmap;
        private static Image msLibraryNameInfoImage = new V12Icon("info2_32.png", 0, 32, 32).Bitmap;

        /// <summary>
        /// Holds the dialog's working copy of the page settings. Width and height are stored in the
        /// converters' internal unit and converted to the canvas unit by the Width and Height
        /// properties. The default scale is stored as the reciprocal of the document's value.
        /// Setters keep size, name and orientation consistent with each other and raise the events
        /// the form listens to.
        /// </summary>
        private class PageSetupData
        {
            /// <summary>
            /// Reads every value from the scene document without raising events. Orientation is
            /// derived from the stored size, with equal sides counting as portrait.
            /// </summary>
            public PageSetupData()
            {
                
                mCanvasUnit = CanvasInfo.GetPageSizeUnits(Core.Scene.Document.CanvasLengthConverter);
                mWidth = Core.Scene.Document.PageSize.Width;
                mHeight = Core.Scene.Document.PageSize.Height;

                if (mWidth > mHeight)
                    mCanvasOrientation = Orientation.Landscape;
                else
                    mCanvasOrientation = Orientation.Portrait;

                // When the document has no canvas name, the name is looked up from the size
                // through CanvasDefaults.SearchName.
                if (Core.Scene.Document.CanvasName != string.Empty)
                {
                    mCanvasSize = new CanvasSize(mWidth, mHeight, Core.Scene.Document.CanvasName);
                }
                else
                {
                    mCanvasSize = new CanvasSize(mWidth, mHeight, CanvasDefaults.SearchName(new SizeF(mWidth, mHeight)));
                }

                mLengthConverter = Core.Scene.Document.LengthConverter;
                mDecimalPlaces = mLengthConverter.DecimalPlaces;
                // Reciprocal of the document value, which UpdateCore inverts back; for example, a
                // document scale of 0.01 is held here as 100. A zero document value gives float
                // infinity rather than an exception.
                mDefaultScale = 1.0f / Core.Scene.Document.DefaultScale;

                // Set mLibraryDisplayName to Document.Properties.Name.
                // If that is empty, use the document name instead.
                mLibraryDisplayName = Core.ActiveUIContext.Document.Properties.Name;
                if (string.IsNullOrEmpty(mLibraryDisplayName))
                {
                    mLibraryDisplayName = Core.ActiveUIContext.Document.DataManager.CurrentFileName;
                }
            }

            public string LibraryDisplayName
            {
                get
                {
                    return mLibraryDisplayName;
                }
                set
                {
                    mLibraryDisplayName = value;
                }
            }

            public CanvasSize CanvasSize
            {
                get
                {
                    return mCanvasSize;
                }
                set
                {
                    // For a named preset, the stored sides are reset from the preset in the
                    // current orientation. When the unit type changes, the canvas unit and length
                    // converter switch together: millimetres with meters for metric, inches with
                    // inches otherwise. Those setters raise their own events before the final
                    // CanvasSizeChanged.
                    CanvasSize oldCanvasSize = mCanvasSize;
                    mCanvasSize = value;
                    if (mCanvasSize.Name != GetCustomCanvasName())
                    {
                        SetWidthAndHeight();
                    }

                    // If canvas changed between Inches and mm, then update
                    // Port default scale for the new units.
                    if (oldCanvasSize.UnitType != mCanvasSize.UnitType)
                    {
                        if (mCanvasSize.UnitType == UnitType.Metric)
                        {
                            CanvasUnit = PageSizeUnits.Millimeters;
                            LengthConverter = Core.UnitsManager.MetersConverter;
                        }
                        else
                        {
                            CanvasUnit = PageSizeUnits.Inches;
                            LengthConverter = Core.UnitsManager.InchesConverter;
                        }
                    }
                    OnCanvasSizeChanged();
                }
            }

            public float Width
            {
                get
                {
                    // Converts the stored internal value to the canvas unit for display.
                    return ConvertUnitTo(mWidth);
                }

                set
                {
                    // The input is in the canvas unit. After converting it, the setter recomputes
                    // orientation from the sides and replaces the size with one named by
                    // CanvasDefaults.SearchName for the new sides, which can turn a custom size
                    // into a named one.
                    mWidth = ConvertUnitFrom(value);
                    UpdateOrientation();
                    mCanvasSize = new CanvasSize(mWidth, mHeight, CanvasDefaults.SearchName(new SizeF(mWidth, mHeight)));
                    OnCanvasSizeChanged();
                }
            }

            public float Height
            {
                get
                {
                    return ConvertUnitTo(mHeight);
                }

                set
                {
                    // Applies the same steps as the Width setter to the height.
                    mHeight = value;
                    mHeight = ConvertUnitFrom(mHeight);
                    UpdateOrientation();
                    mCanvasSize = new CanvasSize(mWidth, mHeight, CanvasDefaults.SearchName(new SizeF(mWidth, mHeight)));
                    OnCanvasSizeChanged();
                }
            }

            public PageSizeUnits CanvasUnit
            {
                get
                {
                    return mCanvasUnit;
                }

                set
                {
                    // Only a real change raises CanvasSizeChanged. The stored sides are not
                    // converted, so the same page is simply shown in the new unit.
                    if (mCanvasUnit != value)
                    {
                        mCanvasUnit = value;
                        OnCanvasSizeChanged();
                    }
                }
            }

            public Orientation CanvasOrientation
            {
                get
                {
                    return mCanvasOrientation;
                }

                set
                {
                    // The swap happens only when the sides disagree with the new orientation, so
                    // choosing the current orientation leaves them as they are; the event is
                    // raised either way.
                    mCanvasOrientation = value;
                    SwapWidthAndHeight();
                    OnCanvasSizeChanged();
                }
            }

            public AUnitsConverter LengthConverter
            {
                get
                {
                    return mLengthConverter;
                }
                set
                {
                    // Assigning a converter also resets the decimal places to the converter's own
                    // and the default scale to the unit default from GetDefaultScale, discarding
                    // any earlier choice of either.
                    mLengthConverter = value;
                    mDecimalPlaces = value.DecimalPlaces;
                    mDefaultScale = GetDefaultScale(mLengthConverter);
                    OnDrawingUnitsChanged();
                }
            }

            public int DecimalPlaces
            {
                get
                {
                    return mDecimalPlaces;
                }
                set
                {
                    mDecimalPlaces = value;
                }
            }

            public float DefaultScale
            {
                get
                {
                    return mDefaultScale;
                }
                set
                {
                    mDefaultScale = value;
                }
            }

            /// <summary>
            /// Example: 8.5 by 11 set to landscape becomes 11 by 8.5. Equal sides are never
            /// swapped.
            /// </summary>
            void SwapWidthAndHeight()
            {
                if ((mCanvasOrientation == Orientation.Landscape && mWidth < mHeight) ||
                    (mCanvasOrientation == Orientation.Portrait && mWidth > mHeight))
                {
                    float tmp = mWidth;
                    mWidth = mHeight;
                    mHeight = tmp;
                }
            }

            /// <summary>
            /// Converts a value typed in the canvas unit to the internal unit. Pixels go through
            /// the points converter, and meters or any other unit pass through unchanged.
            /// </summary>
            float ConvertUnitFrom(float value)
            {
                switch (mCanvasUnit)
                {
                    case PageSizeUnits.Inches:
                        return Core.UnitsManager.InchesConverter.ConvertFrom(value);
                    case PageSizeUnits.Millimeters:
                        return Core.UnitsManager.MillimetersConverter.ConvertFrom(value);
                    case PageSizeUnits.Pixels:
                        return Core.UnitsManager.PointsConverter.ConvertFrom(value);
                    case PageSizeUnits.Meter:
                        return value;
                    default:
                        return value;
                }
            }

            /// <summary>
            /// Inverse of ConvertUnitFrom, using the same converter for each unit; the Width and
            /// Height getters rely on it.
            /// </summary>
            float ConvertUnitTo(float value)
            {
                switch (mCanvasUnit)
                {
                    case PageSizeUnits.Inches:
                        return Core.UnitsManager.InchesConverter.ConvertTo(value);
                    case PageSizeUnits.Millimeters:
                        return Core.UnitsManager.MillimetersConverter.ConvertTo(value);
                    case PageSizeUnits.Pixels:
                        return Core.UnitsManager.PointsConverter.ConvertTo(value);
                    case PageSizeUnits.Meter:
                        return value;
                    default:
                        return value;
                }
            }

            /// <summary>
            /// Equal sides give portrait, the same rule the constructor uses.
            /// </summary>
            void UpdateOrientation()
            {
                if (mWidth > mHeight)
                {
                    mCanvasOrientation = Orientation.Landscape;
                }
                else
                {
                    mCanvasOrientation = Orientation.Portrait;
                }
            }

            /// <summary>
            /// Places the preset's longer side on the axis the orientation calls for; for example,
            /// a 210 by 297 preset in landscape gives width 297 and height 210.
            /// </summary>
            void SetWidthAndHeight()
            {
                if (mCanvasOrientation == Orientation.Landscape)
                {
                    mWidth = Math.Max(mCanvasSize.Width, mCanvasSize.Height);
                    mHeight = Math.Min(mCanvasSize.Width, mCanvasSize.Height);
                }
                else
                {
                    mWidth = Math.Min(mCanvasSize.Width, mCanvasSize.Height);
                    mHeight = Math.Max(mCanvasSize.Width, mCanvasSize.Height);
                }
            }

            void OnCanvasSizeChanged()
            {
                // Each raiser does nothing when no handler is attached.
                if (CanvasSizeChanged != null)
                {
                    CanvasSizeChanged(this, EventArgs.Empty);
                }
            }

            void OnComboBoxChanged()
            {
                if (ComboBoxChanged != null)
                {
                    ComboBoxChanged(this, EventArgs.Empty);
                }
            }

            void OnDrawingUnitsChanged()
            {
                if (DrawingUnitsChanged != null)
                {
                    DrawingUnitsChanged(this, EventArgs.Empty);
                }
            }

            public event EventHandler CanvasSizeChanged;
            public event EventHandler ComboBoxChanged;
            public event EventHandler DrawingUnitsChanged;

            /// <summary>
            /// Raises the three events in a fixed order: canvas controls first, then scale
            /// selection, then units, scale list and precision.
            /// </summary>
            public void UpdateUI()
            {
                OnCanvasSizeChanged();
                OnComboBoxChanged();
                OnDrawingUnitsChanged();
            }

            /// <summary>
            /// Writes every setting to the document between UndoManager.Begin and Accept, so the
            /// whole change is one undo step. The canvas unit also becomes the stored default for
            /// CanvasUnit, and the canvas converter always gets kDecimalPlaces. The page size is
            /// written in the internal unit, and decimal places are set on the length converter
            /// after it is assigned to the document.
            /// </summary>
            public void UpdateCore()
            {
                Core.UndoManager.Begin();
                Core.DefaultsManager.SetDefault("CanvasUnit", typeof(PageSizeUnits), mCanvasUnit);
                Core.Scene.Document.CanvasLengthConverter = CanvasInfo.GetUnitsConverter(mCanvasUnit);
                Core.Scene.Document.CanvasLengthConverter.DecimalPlaces = kDecimalPlaces;
                Core.Scene.Document.CanvasName = mCanvasSize.Name;
                Core.Scene.Document.PageSize = new SizeF(mWidth, mHeight);
                Core.Scene.Document.LengthConverter = mLengthConverter;
                Core.Scene.Document.LengthConverter.DecimalPlaces = mDecimalPlaces;
                // Inverts the dialog's reciprocal back into the document's form.
                Core.Scene.Document.DefaultScale = 1.0f / mDefaultScale;
                Core.ActiveUIContext.Document.Properties.Name = LibraryDisplayName;
                Core.UndoManager.Accept("Document Setup");
            }

            /// <summary>
            /// Inches give 96; feet, yards and miles give 240; every other converter gives 32.
            /// Converters are compared by reference.
            /// </summary>
            float GetDefaultScale(AUnitsConverter unit)
            {
                if (unit == Core.UnitsManager.InchesConverter)
                {
                    return 96.0f;
                }
                if (unit == Core.UnitsManager.FeetConverter ||
                    unit == Core.UnitsManager.YardsConverter ||
                    unit == Core.UnitsManager.MilesConverter)
                {
                    return 240.0f;
                }
                return 32.0f;
            }

            private string mLibraryDisplayName;
            private CanvasSize mCanvasSize;
            /// <summary>
            /// Stored in the internal unit, not the canvas unit; the Width and Height properties
            /// convert on access.
            /// </summary>
            private float mWidth;
            private float mHeight;
            private PageSizeUnits mCanvasUnit;
            private Orientation mCanvasOrientation;
            /// <summary>
            /// Reciprocal of the document's DefaultScale, matched against scale list values in
            /// SyncScale.
            /// </summary>
            private float mDefaultScale;
            private AUnitsConverter mLengthConverter;
            private int mDecimalPlaces;
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox mLibraryDisplayNameGroup;
        private System.Windows.Forms.Label mLibraryNameInfoLabel;
        private System.Windows.Forms.TextBox mLibraryDisplayNameTextBox;
        private System.Windows.Forms.Label mLibraryDisplayNameLabel;
        private System.Windows.Forms.PictureBox mInfoIconPictureBox;
        private System.Windows.Forms.GroupBox mCanvasGroupBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mCanvasComboBox;
        private System.Windows.Forms.GroupBox mUnitAndScaleGroupBox;
        private System.Windows.Forms.Button mOKButton;
        private System.Windows.Forms.Button mCancelButton;
        private LANDEFEN.UI.CustomControls.OrientationButton mPortraitButton;
        private LANDEFEN.UI.CustomControls.OrientationButton mLandscapeButton;
        private System.Windows.Forms.Label mOrientationLabel;
        private LANDEFEN.UI.CustomControls.CommonComboBox mHeightComboBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mWidthComboBox;
        private LANDEFEN.UI.CustomControls.ValueTextBox mHeightTextBox;
        private LANDEFEN.UI.CustomControls.ValueTextBox mWidthTextBox;
        private System.Windows.Forms.Label mHeightLabel;
        private System.Windows.Forms.Label mWidthLabel;
        private LANDEFEN.UI.CustomControls.CommonComboBox mScaleComboBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mUnitsComboBox;
        private System.Windows.Forms.Label mScaleLabel;
        private System.Windows.Forms.Label mUnitsLabel;
        private System.Windows.Forms.Label mPrecisionLabel;
        private LANDEFEN.UI.CustomControls.CommonComboBox mPrecisionComboBox;

        // The document
        PageSetupData mData;

        // Tool tips to be used when library name doesn't fit in the textbox.
        private ToolTip mToolTip;

        private bool mNeedTooltipForNameTextbox;
    }
}

/*
 * Dialog where the user enters a custom canvas width and height and picks one unit for both:
 * inches, millimeters or pixels. The two unit combo boxes mirror each other. A unit change
 * converts the stored width and height from the old unit into meters, then into the new unit, and
 * rewrites both text boxes rounded to two decimals. Text box edits go straight into mWidth and
 * mHeight, which the caller reads back through CanvasWidth, CanvasHeight and CanvasUnit. OK checks
 * each dimension and the orientation before closing with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    /// <summary>
    /// Custom Canvas size dialog.
    /// </summary>
	public class CustomCanvasSize : LANDEFEN.UI.CustomControls.V12Form
	{
        #region Member Data

        /// <summary>
        /// Factors into meters, used by ConvertUnitFrom: 1 inch gives 0.0254 m, and 100 pixels give
        /// 0.0353 m.
        /// </summary>
        private const float mInchtoMeter = 0.0254f;
        private const float mMillimetertoMeter = 0.001f;
        private const float mPixeltoMetet = 0.000353f;

        /// <summary>
        /// Factors out of meters, used by ConvertUnitTo. Each is close to the reciprocal of its
        /// partner above, so a round trip is near the start value but not exact: 1 inch becomes
        /// 0.0254 * 39.37 = 0.999998 inches.
        /// </summary>
        private const float mMetertoInch = 39.37f;
        private const float mMetertoMillimeter = 1000.0f;
        private const float mMetertoPixel = 2832.86f;

        /// <summary>
        /// Applies only to the displayed text, and mWidth and mHeight stay unrounded.
        /// </summary>
        private const int kDecimalPlaces = 2;

        private const string kHelpTopicID = "CustomCanvasSizeDialog";

		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button mOKButton;
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.Label mWidthLabel;
        private System.Windows.Forms.Label mHeightLabel;
        private LANDEFEN.UI.CustomControls.CommonComboBox mWidthComboBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mHeightComboBox;
        private LANDEFEN.UI.CustomControls.ValueTextBox mWidthTextBox;
        private LANDEFEN.UI.CustomControls.ValueTextBox mHeightTextBox;

        /// <summary>
        /// The unit mWidth and mHeight are currently expressed in. Both conversion helpers read it,
        /// so it may change only between ConvertUnitFrom and ConvertUnitTo.
        /// </summary>
        private PageSizeUnits mCanvasUnit;
        /// <summary>
        /// Read only by the OK button's orientation check.
        /// </summary>
        private Orientation mOrientation;
        private float mWidth;
        private float mHeight;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="size">Initial canvas default size.</param>
        /// <param name="unit">Initial canvas default size unit.</param>
        public CustomCanvasSize(Orientation orientation, System.Drawing.SizeF size, PageSizeUnits unit)
		{
			InitializeComponent();

            mOrientation = orientation;
            InitData(size, unit);
		}

        /// <summary>
        /// Init data.
        /// </summary>
        /// <param name="size">Initial canvas default size.</param>
        /// <param name="unit">Initial canvas default size unit.</param>
        private void InitData(System.Drawing.SizeF size, PageSizeUnits unit)
        {
            // Items are added in the order Inches, Millimeters, Pixels. The index switch below
            // depends on that order, and each item's Tag is read back as the unit when the
            // selection changes.
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.InchesCanvasUnit, PageSizeUnits.Inches));
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.MillimetersCanvasUnit, PageSizeUnits.Millimeters));
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.PixelsCanvasUnit, PageSizeUnits.Pixels));

            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.InchesCanvasUnit, PageSizeUnits.Inches));
            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.MillimetersCanvasUnit, PageSizeUnits.Millimeters));
            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.PixelsCanvasUnit, PageSizeUnits.Pixels));

            mWidth = size.Width;
            mHeight = size.Height;
            // The unit is stored before the combo boxes are selected below, so any selection
            // handler run by those assignments converts from the caller's unit.
            mCanvasUnit = unit;
            mWidthTextBox.Value = mWidth;
            mHeightTextBox.Value = mHeight;

            int nIndex;
            // Maps the unit to its combo position. Meter or any other value falls back to index 0,
            // which shows Inches, while mCanvasUnit keeps the given unit.
            switch (unit)
            {
                case PageSizeUnits.Millimeters:
                    nIndex = 1;
                    break;
                case PageSizeUnits.Pixels:
                    nIndex = 2;
                    break;
                case PageSizeUnits.Inches:
                default:
                    nIndex = 0;
                    break;
            }

            mWidthComboBox.SelectedItem = mWidthComboBox.Items[nIndex];
            mHeightComboBox.SelectedItem = mHeightComboBox.Items[nIndex];
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
    
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomCanvasSize));
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mWidthLabel = new System.Windows.Forms.Label();
            this.mHeightLabel = new System.Windows.Forms.Label();
            this.mWidthComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mHeightComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mWidthTextBox = new LANDEFEN.UI.CustomControls.ValueTextBox();
            this.mHeightTextBox = new LANDEFEN.UI.CustomControls.ValueTextBox();
            this.SuspendLayout();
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
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // mWidthLabel
            // 
            resources.ApplyResources(this.mWidthLabel, "mWidthLabel");
            this.mWidthLabel.Name = "mWidthLabel";
            // 
            // mHeightLabel
            // 
            resources.ApplyResources(this.mHeightLabel, "mHeightLabel");
            this.mHeightLabel.Name = "mHeightLabel";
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
            this.mWidthComboBox.SelectedIndexChanged += new System.EventHandler(this.WidthComboBoxSelectedIndexChanged);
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
            this.mHeightComboBox.SelectedIndexChanged += new System.EventHandler(this.HeightComboBoxSelectedIndexChanged);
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
            this.mWidthTextBox.Maximum = 120F;
            this.mWidthTextBox.Minimum = 0.25F;
            this.mWidthTextBox.Name = "mWidthTextBox";
            this.mWidthTextBox.ShowControl = true;
            this.mWidthTextBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mWidthTextBox.SizeHintHeight = 0;
            this.mWidthTextBox.SizeHintWidth = 0;
            this.mWidthTextBox.UpDownKeyUpdateValue = false;
            this.mWidthTextBox.Value = 0.25F;
            this.mWidthTextBox.ValueChanged += new System.EventHandler(this.WidthTextBoxValueChanged);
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
            this.mHeightTextBox.Maximum = 120F;
            this.mHeightTextBox.Minimum = 0.25F;
            this.mHeightTextBox.Name = "mHeightTextBox";
            this.mHeightTextBox.ShowControl = true;
            this.mHeightTextBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mHeightTextBox.SizeHintHeight = 0;
            this.mHeightTextBox.SizeHintWidth = 0;
            this.mHeightTextBox.UpDownKeyUpdateValue = false;
            this.mHeightTextBox.Value = 0.25F;
            this.mHeightTextBox.ValueChanged += new System.EventHandler(this.HeightTextBoxValueChanged);
            // 
            // CustomCanvasSize
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mHeightTextBox);
            this.Controls.Add(this.mWidthTextBox);
            this.Controls.Add(this.mHeightComboBox);
            this.Controls.Add(this.mWidthComboBox);
            this.Controls.Add(this.mHeightLabel);
            this.Controls.Add(this.mWidthLabel);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomCanvasSize";
            this.ShowInTaskbar = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Get/Set canvas width.
        /// </summary>
        public float CanvasWidth
        {
            get { return mWidth; }
            // The setter only stores the value, and the text box keeps showing its old number.
            set { mWidth = value; }
        }

        /// <summary>
        /// Get/Set canvas height.
        /// </summary>
        public float CanvasHeight
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        /// <summary>
        /// Get/Set cavas unit.
        /// </summary>
        public PageSizeUnits CanvasUnit
        {
            get { return mCanvasUnit; }
            set { mCanvasUnit = value; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Height text box value changed handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeightTextBoxValueChanged(object sender, EventArgs e)
        {
            // The edited number is taken to be in the current mCanvasUnit.
            mHeight = mHeightTextBox.Value;
        }

        /// <summary>
        /// Width text box value changed handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WidthTextBoxValueChanged(object sender, EventArgs e)
        {
            mWidth = mWidthTextBox.Value;
        }

        /// <summary>
        /// Width combo box index changed handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WidthComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps both combo boxes on the same unit. The old mCanvasUnit converts the values
            // into meters, the unit then switches to the selected item's Tag, and UpdateData
            // converts from meters into it. For example, 2 inches becomes 0.0508 m, then 50.8 mm.
            mHeightComboBox.SelectedIndex = mWidthComboBox.SelectedIndex;
            mWidth = ConvertUnitFrom(mWidth);
            mHeight = ConvertUnitFrom(mHeight);
            mCanvasUnit = (PageSizeUnits)((CommonTextItem)mWidthComboBox.SelectedCommonItem).Tag;
            UpdateData();
        }

        /// <summary>
        /// Height combon box index changed handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeightComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            // Same steps as the width handler, driven from the height combo box.
            mWidthComboBox.SelectedIndex = mHeightComboBox.SelectedIndex;
            mWidth = ConvertUnitFrom(mWidth);
            mHeight = ConvertUnitFrom(mHeight);
            mCanvasUnit = (PageSizeUnits)((CommonTextItem)mHeightComboBox.SelectedCommonItem).Tag;
            UpdateData();
        }

        #endregion

        /// <summary>
        /// Update width and height text value.
        /// </summary>
        private void UpdateData()
        {
            // Expects ConvertUnitFrom to have left the values in meters and mCanvasUnit to hold
            // the new unit already.
            mWidth = ConvertUnitTo(mWidth);
            mHeight = ConvertUnitTo(mHeight);

            // Only the shown text is rounded: 2 inches in pixels is 0.0508 * 2832.86 = 143.909,
            // shown as 143.91.
            mWidthTextBox.Text = System.Math.Round(mWidth, kDecimalPlaces).ToString();
            mHeightTextBox.Text = System.Math.Round(mHeight, kDecimalPlaces).ToString();
        }

        /// <summary>
        /// Convert value from current unit.
        /// </summary>
        /// <param name="value">Value be converted.</param>
        /// <returns>Converted value.</returns>
        private float ConvertUnitFrom(float value)
        {
            // Meter and any unknown unit pass through unchanged, in both directions.
            switch(mCanvasUnit)
            {
                case PageSizeUnits.Inches:
                    return value * mInchtoMeter;
                case PageSizeUnits.Millimeters:
                    return value * mMillimetertoMeter;
                case PageSizeUnits.Pixels:
                    return value * mPixeltoMetet;
                case PageSizeUnits.Meter:
                default:
                    return value;
            }
        }

        /// <summary>
        /// Convert value to current unit.
        /// </summary>
        /// <param name="value">Value be converted.</param>
        /// <returns>Converted value.</returns>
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
                default:
                    return value;
            }
        }

        /// <summary>
        /// OK button clicked handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKButtonClick(object sender, EventArgs e)
        {
            // Each failed check returns without setting DialogResult, so the dialog stays open. A
            // width or height failure moves focus to that text box.
            if (!CanvasSize.CheckCanvasSize(mWidth, mCanvasUnit))
            {
                mWidthTextBox.Focus();
                return;
            }

            if (!CanvasSize.CheckCanvasSize(mHeight, mCanvasUnit))
            {
                mHeightTextBox.Focus();
                return;
            }

            // Landscape needs width not less than height, and portrait needs width not greater, so
            // equal sides pass both checks.
            if (Orientation.Landscape == mOrientation && mWidth < mHeight)
            {
                LANDEFEN.UI.CustomControls.V12MessageBox.Show(StringTable.LandscapeOrientationWarning);
                return;
            }

            if (Orientation.Portrait == mOrientation && mWidth > mHeight)
            {
                LANDEFEN.UI.CustomControls.V12MessageBox.Show(StringTable.PortraitOrientationWarning);
                return;
            }

            // Setting DialogResult closes the form when it is shown modally.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Process help requested.
        /// </summary>
        /// <param name="hevent"></param>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Requests the help topic by this dialog's ID, then marks the event handled before
            // passing it to the base handler.
            CoreApi.Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[] { kHelpTopicID });
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }
    }
}

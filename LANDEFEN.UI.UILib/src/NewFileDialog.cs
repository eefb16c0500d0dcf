/*
 * Shows a modal dialog that collects a name, canvas size and unit, orientation, drawing units,
 * scale and precision for a new scene, and offers a second command that resets the scene from a
 * chosen template file. Most user commits write straight into a NewFileData instance, and that
 * object's change events call back into handlers that reselect combo items, toggle the orientation
 * buttons and refill the scale list. The unit, canvas, precision and scale lists are filled in the
 * constructor, and several handlers depend on their item order, such as matching indices between
 * the width and height unit lists or the custom canvas entry being last. OK validates the name and
 * both dimensions before asking the data object to create the document, while the template path
 * swaps the document's default template file around a scene reset and reopens the file picker
 * after any reported error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.FileDialog;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// The form is a view over mData: the handlers below translate control commits into mData
    /// property sets, and mData's events drive the controls back into line.
    /// </summary>
    public class NewFileDialog : LANDEFEN.UI.CustomControls.SmartForm
    {
        #region Constants
        /// <summary>
        /// Tolerance used in SyncDataToUI to match a float scale against the stored default scale,
        /// so tiny rounding differences still select the item.
        /// </summary>
        private const float kDelta = 0.00001f; // tolerance factor
        private const int kDecimalPlaces = 2;
        private const string kHelpTopicID = "NewDialog";
        #endregion

        #region Attributes

        #region Member Controls
        private LANDEFEN.UI.CustomControls.CommonComboBox mHeightComboBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mWidthComboBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mCanvasComboBox;
        private TextBox mNameTextBox;
        private ValueTextBox mHeightTextBox;
        private ValueTextBox mWidthTextBox;
        private Label mNameLable;
        private Label mHeightLable;
        private Label mWidthLable;
        private Label mOrientationLabel;
        private Button mOKButton;
        private Button mCancelButton;
        private LANDEFEN.UI.CustomControls.OrientationButton mPortraitButton;
        private LANDEFEN.UI.CustomControls.OrientationButton mLandscapeButton;
        private GroupBox mGroupBox;
        private GroupBox mUnitAndScaleGroupBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mScaleComboBox;
        private LANDEFEN.UI.CustomControls.CommonComboBox mUnitsComboBox;
        private Label mScaleLabel;
        private Label mUnitsLabel;
        private Label mPrecisionLabel;
        /// <summary>
        /// Created in the constructor after the lists are filled; every handler that reads or
        /// writes settings assumes it is non-null.
        /// </summary>
        private NewFileData mData;
        private ToolTip mToolTip;
        private LANDEFEN.UI.CustomControls.CommonComboBox mPrecisionComboBox;
        /// <summary>
        /// Built once per dialog instance and assigned to the orientation buttons in the
        /// constructor, after InitializeComponent has cleared their images.
        /// </summary>
        private Image msLandscape = new V12Icon("landscape.PNG", 0, 16, 16).Bitmap;
        private Image msPortrait = new V12Icon("portrait.PNG", 0, 16, 16).Bitmap;
        #endregion

        #region Member Variables
        private System.ComponentModel.IContainer components;
        #endregion

        #endregion
        #region Run Methods

        /// <summary>
        /// Menu action: the dialog only opens when FileIO.CheckForSave returns true.
        /// </summary>
        [ActionDesc(ID = "Action.PlugIns.NewFileDialog", UIName = "Resource.UI.UILib.NewFileAction", MenuItemName = "Resource.UI.UILib.NewFileMenuString", Description = "Resource.UI.UILib.NewFileActionDesc", CategoryID = "Category.Actions.Scene")]
        public static void New()
        {
            if (FileIO.CheckForSave())
            {
                NewFileDialog dialog = null;
                try
                {
                    dialog = new NewFileDialog();
                    dialog.ShowDialog(App.TopLevelForm);
                }
                catch (Exception exp)
                {
                    // Any exception from construction or from the modal session is caught here and
                    // shown with its full text, so the action itself never throws to the caller.
                    V12MessageBox.Show(StringTable.GetString("NewFileErrorMessage") + " " + exp.ToString());
                }
            }
        }


        /// <summary>
        /// Menu action that starts the template picker with an empty file name, again gated on the
        /// save check.
        /// </summary>
        [ActionDesc(ID = "Action.Scene.NewFromTemplate", UIName = "Resource.UI.UILib.OpenAsTemplateAction", MenuItemName = "Resource.UI.UILib.OpenAsTemplateMenuString", Description = "Resource.UI.UILib.OpenAsTemplateActionDesc", CategoryID = "Category.Actions.Scene")]
        public static void NewFromTemplate()
        {
            if (FileIO.CheckForSave())
                NewFromTemplateInternal(String.Empty);
        }

        /// <summary>
        /// Shows the picker and, if loading the chosen file reports an error, calls itself with
        /// that same path so the user can pick again; cancelling the picker ends the chain. Each
        /// retry nests inside the previous using block, so earlier pickers are disposed only as the
        /// calls unwind.
        /// </summary>
        private static void NewFromTemplateInternal(string filename)
        {
            using (LANDEFEN.UI.UILib.FileDialog.OpenFileDialog fileDialog = new LANDEFEN.UI.UILib.FileDialog.OpenFileDialog())
            {
                bool error = false;
                fileDialog.Title = StringTable.GetString("OpenAsTemplateTitle");
                fileDialog.AddFilter("*.irf", StringTable.GetString("ImpressionFileFilterDesc"));
                fileDialog.FileName = filename;

                if(fileDialog.ShowDialog() == DialogResult.OK)
                {
                    // The result is true on failure, not success.
                    error =  NewFromTemplateImp(fileDialog.FileName);
                    if (error)
                        NewFromTemplateInternal(fileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Returns true when the template could not be used, either because the scene reported a
        /// template state error or because an exception was raised.
        /// </summary>
        private static bool NewFromTemplateImp(string filename)
        {
            bool error = false;
            try
            {
                // The shared counter is bumped before the reset, so it advances even when the
                // template then fails to load.
                NewFileData.NameCount++;

                // I don't like this at all, but I need to translate the file *before* I reset the view
                // Save the current default file name
                string currentDefaultFilename = Document.DefaultTemplateFile;
                // The scene reset reads its template from the default template file. The template
                // is therefore swapped in before Reset and the previous path is put back
                // afterwards, even if Reset or the zoom throws.
                Document.DefaultTemplateFile = filename;
                try
                {
                    Core.Scene.Reset();
                    error = ReportTemplateStateErrors();

                    App.ActiveViewport.ZoomPageSize();
                }
                finally
                {
                    // Set the default file name back
                    Document.DefaultTemplateFile = currentDefaultFilename;
                }

                // The title shouldn't have the name of the file that was loaded as a template
                App.UpdateTitleBar();        
            }
            catch (IOException)
            {
                // IOException gets an owned message box with an error icon; any other exception
                // gets a plain message, and both count as failure so the caller re-prompts.
                V12MessageBox.Show(App.TopLevelForm, StringTable.GetString("OpenTemplateErrorMessage"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                error = true;
            }
            catch (Exception)
            {
                V12MessageBox.Show(StringTable.GetString("OpenTemplateErrorMessage"));
                error = true;
            }
            return error;
        }

        #endregion
        #region Methods
        /// <summary>
        /// Checks the scene's template state after a reset and shows one message per recognised
        /// error state; returns true if either state matched.
        /// </summary>
        internal static bool ReportTemplateStateErrors()
        {
            bool error = false;
            if (Core.Scene.Document.TemplateFileState == TemplateFileState.TranslateError)
            {
                V12MessageBox.Show(App.TopLevelForm, StringTable.GetString("OpenTemplateErrorMessage"), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                error = true;
            }

            if (Core.Scene.Document.TemplateFileState == TemplateFileState.FileNotFound)
            {
                // Called from NewFromTemplateImp while the template path is still swapped in, so
                // the message names the file the user picked rather than the usual default.
                string message = string.Format(StringTable.GetString("TemplateFileNotFoundMessage"), Document.DefaultTemplateFile);
                V12MessageBox.Show(App.TopLevelForm, message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                error = true;
            }
            return error;
        }

        #region Template generated code
        /// <summary>
        /// Disposes the designer container, which owns the tooltip, before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing )
		{
			if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Wires every control event to the handlers below. Cancel carries DialogResult.Cancel and
		/// is the form's CancelButton, so it closes without touching mData; OK is the AcceptButton
		/// but has no DialogResult, so only OKButtonClick can close the dialog with OK.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewFileDialog));
            this.mNameLable = new System.Windows.Forms.Label();
            this.mNameTextBox = new System.Windows.Forms.TextBox();
            this.mOrientationLabel = new System.Windows.Forms.Label();
            this.mHeightComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mWidthComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mHeightTextBox = new LANDEFEN.UI.CustomControls.ValueTextBox();
            this.mWidthTextBox = new LANDEFEN.UI.CustomControls.ValueTextBox();
            this.mHeightLable = new System.Windows.Forms.Label();
            this.mWidthLable = new System.Windows.Forms.Label();
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mGroupBox = new System.Windows.Forms.GroupBox();
            this.mPortraitButton = new LANDEFEN.UI.CustomControls.OrientationButton();
            this.mLandscapeButton = new LANDEFEN.UI.CustomControls.OrientationButton();
            this.mCanvasComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mUnitAndScaleGroupBox = new System.Windows.Forms.GroupBox();
            this.mScaleComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mUnitsComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mScaleLabel = new System.Windows.Forms.Label();
            this.mUnitsLabel = new System.Windows.Forms.Label();
            this.mPrecisionLabel = new System.Windows.Forms.Label();
            this.mPrecisionComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mGroupBox.SuspendLayout();
            this.mUnitAndScaleGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // mNameLable
            // 
            resources.ApplyResources(this.mNameLable, "mNameLable");
            this.mNameLable.Name = "mNameLable";
            // 
            // mNameTextBox
            // 
            resources.ApplyResources(this.mNameTextBox, "mNameTextBox");
            this.mNameTextBox.Name = "mNameTextBox";
            // 
            // mOrientationLabel
            // 
            resources.ApplyResources(this.mOrientationLabel, "mOrientationLabel");
            this.mOrientationLabel.ForeColor = System.Drawing.SystemColors.ControlText;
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
            this.mHeightComboBox.SelectionChangeCommitted += new System.EventHandler(this.HeightComboBoxSelectionChangeCommitted);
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
            this.mWidthComboBox.ShowImage = true;
            this.mWidthComboBox.ShowText = true;
            this.mWidthComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mWidthComboBox.SizeHintHeight = 0;
            this.mWidthComboBox.SizeHintWidth = 0;
            this.mWidthComboBox.SelectionChangeCommitted += new System.EventHandler(this.WidthComboBoxSelectionChangeCommitted);
            // 
            // mHeightTextBox
            // 
            this.mHeightTextBox.BackColor = System.Drawing.Color.White;
            this.mHeightTextBox.DecimalPlaces = 2;
            this.mHeightTextBox.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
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
            this.mWidthTextBox.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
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
            // mHeightLable
            // 
            resources.ApplyResources(this.mHeightLable, "mHeightLable");
            this.mHeightLable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mHeightLable.Name = "mHeightLable";
            // 
            // mWidthLable
            // 
            resources.ApplyResources(this.mWidthLable, "mWidthLable");
            this.mWidthLable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mWidthLable.Name = "mWidthLable";
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.FlatAppearance.BorderColor = System.Drawing.Color.White;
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
            // 
            // mGroupBox
            // 
            resources.ApplyResources(this.mGroupBox, "mGroupBox");
            this.mGroupBox.Controls.Add(this.mPortraitButton);
            this.mGroupBox.Controls.Add(this.mOrientationLabel);
            this.mGroupBox.Controls.Add(this.mWidthLable);
            this.mGroupBox.Controls.Add(this.mLandscapeButton);
            this.mGroupBox.Controls.Add(this.mHeightLable);
            this.mGroupBox.Controls.Add(this.mWidthTextBox);
            this.mGroupBox.Controls.Add(this.mHeightTextBox);
            this.mGroupBox.Controls.Add(this.mWidthComboBox);
            this.mGroupBox.Controls.Add(this.mHeightComboBox);
            this.mGroupBox.Name = "mGroupBox";
            this.mGroupBox.TabStop = false;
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
            this.mCanvasComboBox.ShowImage = true;
            this.mCanvasComboBox.ShowText = true;
            this.mCanvasComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mCanvasComboBox.SizeHintHeight = 0;
            this.mCanvasComboBox.SizeHintWidth = 0;
            this.mCanvasComboBox.SelectionChangeCommitted += new System.EventHandler(this.CanvasComboBoxSelectionChangeCommitted);
            // 
            // mUnitAndScaleGroupBox
            // 
            resources.ApplyResources(this.mUnitAndScaleGroupBox, "mUnitAndScaleGroupBox");
            this.mUnitAndScaleGroupBox.Controls.Add(this.mScaleComboBox);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mUnitsComboBox);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mScaleLabel);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mUnitsLabel);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mPrecisionLabel);
            this.mUnitAndScaleGroupBox.Controls.Add(this.mPrecisionComboBox);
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
            this.mScaleComboBox.SelectionChangeCommitted += new System.EventHandler(this.ScaleComboBoxSelectionChangeCommitted);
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
            this.mUnitsComboBox.SelectionChangeCommitted += new System.EventHandler(this.UnitsComboBoxSelectionChangeCommitted);
            // 
            // mScaleLabel
            // 
            resources.ApplyResources(this.mScaleLabel, "mScaleLabel");
            this.mScaleLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mScaleLabel.Name = "mScaleLabel";
            // 
            // mUnitsLabel
            // 
            resources.ApplyResources(this.mUnitsLabel, "mUnitsLabel");
            this.mUnitsLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mUnitsLabel.Name = "mUnitsLabel";
            // 
            // mPrecisionLabel
            // 
            resources.ApplyResources(this.mPrecisionLabel, "mPrecisionLabel");
            this.mPrecisionLabel.ForeColor = System.Drawing.SystemColors.ControlText;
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
            this.mPrecisionComboBox.SelectionChangeCommitted += new System.EventHandler(this.PrecisionComboBoxSelectionChangeCommitted);
            // 
            // NewFileDialog
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mCanvasComboBox);
            this.Controls.Add(this.mGroupBox);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.mNameLable);
            this.Controls.Add(this.mNameTextBox);
            this.Controls.Add(this.mUnitAndScaleGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewFileDialog";
            this.Load += new System.EventHandler(this.NewFileDialogLoad);
            this.mGroupBox.ResumeLayout(false);
            this.mGroupBox.PerformLayout();
            this.mUnitAndScaleGroupBox.ResumeLayout(false);
            this.mUnitAndScaleGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        public NewFileDialog()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            FillCanvasSize();
            FillComboBox();
            FillUnitsComboBox();
            FillPrecisionComboBox();
            mPortraitButton.Image = msPortrait;
            mLandscapeButton.Image = msLandscape;

            // mData must exist before FillNameTextBox and FillScalesComboBox, which both read from
            // it, and the subscriptions come first so that events raised by the setters below
            // reach the handlers.
            mData = new NewFileData();
            mData.CanvasSizeChanged += new EventHandler(CanvasSizeChangedHandler);
            mData.SizeChanged += new EventHandler(SizeChangedHandler);
            mData.OrientationChanged += new EventHandler(OrientationChangedHandler);
            mData.DrawingUnitsChanged += new EventHandler(DrawingUnitsChangedHandler);

            // Setting the orientation after subscribing lets OrientationChangedHandler put the
            // toggle state on the buttons.
            mData.CanvasOrientation = Orientation.Landscape;

            FillNameTextBox();
            FillScalesComboBox();

            // The scale list above was built from the converter mData held at that point;
            // SyncDataToUI then selects the units item and scale matching the current data.
            mData.LengthConverter = Core.Scene.Document.LengthConverter;

            SyncDataToUI();

            mToolTip.SetToolTip(mLandscapeButton, StringTable.GetString("LandscapeString"));
            mToolTip.SetToolTip(mPortraitButton, StringTable.GetString("PortraitString"));
		}

        private void FillNameTextBox()
        {
            mNameTextBox.Text = mData.FileName;    
        }

        /// <summary>
        /// Both unit lists get the same three entries in the same order, so an index in one always
        /// names the same unit in the other; the width/height handlers copy SelectedIndex across on
        /// that basis.
        /// </summary>
        private void FillComboBox()
        {
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("InchesString"), PageSizeUnits.Inches));
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("MillimetersString"), PageSizeUnits.Millimeters));
            mWidthComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("PixelsString"), PageSizeUnits.Pixels));
            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("InchesString"), PageSizeUnits.Inches));
            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("MillimetersString"), PageSizeUnits.Millimeters));
            mHeightComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("PixelsString"), PageSizeUnits.Pixels));
            mWidthComboBox.SelectedIndex = 0;
            mHeightComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Lists the available canvas sizes in their own order, then one custom entry whose Tag is
        /// null. That order lets SizeChangedHandler use an index into AvailableCanvasSizes as a
        /// combo index and the last index as "custom".
        /// </summary>
        private void FillCanvasSize()
        {
            string defaultItemName = StringTable.GetString("CanvasSizeDefaultName");
            CommonTextItem defaultItem = null;
            
            foreach (CanvasSize canvasSize in CanvasDefaults.AvailableCanvasSizes)
            {
                CommonTextItem item = new CommonTextItem(canvasSize.Name, canvasSize);
                mCanvasComboBox.CommonItems.Add(item);
                if (canvasSize.Name == defaultItemName)
                    defaultItem = item;
            }

            mCanvasComboBox.CommonItems.Add(new CommonTextItem(StringTable.GetString("CanvasSizeNameCustom"), null));

            // When no size carries the localised default name, the first listed size is selected
            // instead.
            if(defaultItem != null)
                mCanvasComboBox.SelectedCommonItem = defaultItem;
            else
                mCanvasComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Lists every length converter, drops the last two and selects the last one left. Example:
        /// eight converters leave six items with index 5 selected. At least two converters must
        /// exist or RemoveAt throws.
        /// </summary>
        private void FillUnitsComboBox()
        {
            ArrayList converterList = Core.UnitsManager.GetConverters(Units.Length);
            foreach(AUnitsConverter converter in converterList)
            {
                mUnitsComboBox.CommonItems.Add(new CommonTextItem(converter.Name, converter));
            }
            // Front and Back objects are internal converters
            mUnitsComboBox.CommonItems.RemoveAt(mUnitsComboBox.CommonItems.Count - 1);
            mUnitsComboBox.CommonItems.RemoveAt(mUnitsComboBox.CommonItems.Count - 1);

            mUnitsComboBox.SelectedIndex = mUnitsComboBox.CommonItems.Count - 1;
        }

        /// <summary>
        /// Item index equals the number of decimals shown: index 0 is "0" and index 2 is 0
        /// formatted with two decimals, which is the preselected one.
        /// PrecisionComboBoxSelectionChangeCommitted and DrawingUnitsChangedHandler rely on this
        /// mapping over the seven entries.
        /// </summary>
        private void FillPrecisionComboBox()
        {
            float precisionSampleValue = 0;
            
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(precisionSampleValue.ToString()));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(precisionSampleValue.ToString("F1")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(precisionSampleValue.ToString("F2")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(precisionSampleValue.ToString("F3")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(precisionSampleValue.ToString("F4")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(precisionSampleValue.ToString("F5")));
            mPrecisionComboBox.CommonItems.Add(new CommonComboBoxItem(precisionSampleValue.ToString("F6")));
            mPrecisionComboBox.SelectedIndex = 2;
        }

        /// <summary>
        /// Rebuilds the scale list for the current drawing units and selects the data's default
        /// scale if it is listed, otherwise adds it at the top without selecting it.
        /// </summary>
        private void FillScalesComboBox()
        {
            mScaleComboBox.CommonItems.Clear();
            AUnitsConverter converter = mData.LengthConverter;
            // Imperial scales are only offered for inch, foot, yard or mile converters; ratio
            // scales are always added after them. Example: millimeters give 16 items, inches give
            // 16 imperial plus 16 ratio, 32 in all.
            if (converter == Core.UnitsManager.InchesConverter ||
                converter == Core.UnitsManager.FeetConverter ||
                converter == Core.UnitsManager.YardsConverter ||
                converter == Core.UnitsManager.MilesConverter)
                FillEmperialScales();
            FillRatioScales();

            // The lookup compares the default scale paired with the current converter against each
            // listed item via ScaleItem.Equals.
            ScaleItem item = new ScaleItem(mData.DefaultScale, mData.LengthConverter);
            int index = -1;
            for (int i = 0; i < mScaleComboBox.CommonItems.Count; i++)
            {
                ScaleItem commonItem = (ScaleItem)mScaleComboBox.CommonItems[i];
                if (commonItem.Equals(item))
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
                mScaleComboBox.SelectedIndex = index;
            else
            {
                // The inserted item is not selected here; SyncDataToUI, which callers run next,
                // matches it by value.
                mScaleComboBox.CommonItems.Insert(0, item);
            }
        }

        /// <summary>
        /// Adds ten inch-based and six foot-based entries, in this order, ahead of the ratio
        /// scales.
        /// </summary>
        private void FillEmperialScales()
        {
            AUnitsConverter inchesConverter = Core.UnitsManager.InchesConverter;
            AUnitsConverter feetConverter = Core.UnitsManager.FeetConverter;
            
            ScaleItem item = new ScaleItem(384, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(192, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(128, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(96, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(64, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(48, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(32, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(24, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(16, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(12, inchesConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(120, feetConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(240, feetConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(360, feetConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(480, feetConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(600, feetConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(1200, feetConverter);
            mScaleComboBox.CommonItems.Add(item);
        }

        /// <summary>
        /// Adds sixteen millimeter-based entries: eleven with values of 1 or more, then five below
        /// 1.
        /// </summary>
        private void FillRatioScales()
        {
            AUnitsConverter milimetersConverter = Core.UnitsManager.MillimetersConverter;
            ScaleItem item = new ScaleItem(1, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(2, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(4, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(8, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(10, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(16, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(20, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(32, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(40, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(50, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(100, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(0.5f, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(0.25f, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(0.125f, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(0.1f, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);
            item = new ScaleItem(0.01f, milimetersConverter);
            mScaleComboBox.CommonItems.Add(item);

        }

        /// <summary>
        /// Opens the dialog's help topic through the action manager and marks the request handled
        /// before passing it to the base form.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[]{kHelpTopicID});

            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }
        #endregion
        #region Event

        /// <summary>
        /// Runs once the form is loaded so mData can push its state into the now-created controls.
        /// </summary>
        private void NewFileDialogLoad(object sender, System.EventArgs e)
        {
            mData.UpdateUI();
        }

        private void CanvasComboBoxSelectionChangeCommitted(object sender, System.EventArgs e)
        {
            // A null Tag marks the custom entry, which turns the current width and height into a
            // custom canvas size; any other entry's Tag is a predefined CanvasSize.
            if (((CommonTextItem)mCanvasComboBox.SelectedCommonItem).Tag == null)
            {
                // create a custom canvas size
                mData.CanvasSize = new CanvasSize(mData.Width, mData.Height, StringTable.GetString("CanvasSizeNameCustom"));
            }
            else
            {
                mData.CanvasSize = (CanvasSize)((CommonTextItem)mCanvasComboBox.SelectedCommonItem).Tag;
            }
        }

        private void WidthTextBoxValueChanged(object sender, System.EventArgs e)
        {
            mData.Width = mWidthTextBox.Value;
        }

        private void HeightTextBoxValueChanged(object sender, System.EventArgs e)
        {
            mData.Height = mHeightTextBox.Value;
        }

        /// <summary>
        /// SelectionChangeCommitted fires only on user action, so setting the other list's index
        /// here does not trigger its handler in turn.
        /// </summary>
        private void WidthComboBoxSelectionChangeCommitted(object sender, System.EventArgs e)
        {
            mHeightComboBox.SelectedIndex = mWidthComboBox.SelectedIndex;
            mData.CanvasUnit = (PageSizeUnits)((CommonTextItem)mWidthComboBox.SelectedCommonItem).Tag;
        }

        private void HeightComboBoxSelectionChangeCommitted(object sender, System.EventArgs e)
        {
            mWidthComboBox.SelectedIndex = mHeightComboBox.SelectedIndex;
            mData.CanvasUnit = (PageSizeUnits)((CommonTextItem)mHeightComboBox.SelectedCommonItem).Tag;
        }

        private void LandscapeButtonClick(object sender, System.EventArgs e)
        {
            mData.CanvasOrientation = Orientation.Landscape;
        }

        private void PortraitButtonClick(object sender, System.EventArgs e)
        {
            mData.CanvasOrientation = Orientation.Portrait;
        }

        /// <summary>
        /// The -1 guard skips commits with no item selected. Decimal places are reset from the new
        /// converter, then the scale list is rebuilt for the new units and reselected.
        /// </summary>
        private void UnitsComboBoxSelectionChangeCommitted(object sender, System.EventArgs e)
        {
            if(mUnitsComboBox.SelectedIndex != -1)
            {
                mData.LengthConverter = (AUnitsConverter)((CommonTextItem)mUnitsComboBox.SelectedCommonItem).Tag;
                mData.DecimalPlaces = mData.LengthConverter.DecimalPlaces;
                FillScalesComboBox();
                SyncDataToUI();
            }
        }

        /// <summary>
        /// Selects the units item whose converter is the same object as mData's, then the first
        /// scale item whose value lies within kDelta of the default scale. Because matching ignores
        /// the converter, a default of 16 with imperial units selects the inch-based 16, which
        /// comes before the millimeter-based 16.
        /// </summary>
        private void SyncDataToUI()
        {
            foreach (CommonTextItem comboItem in mUnitsComboBox.CommonItems)
            {
                AUnitsConverter converter = (AUnitsConverter)comboItem.Tag;
                if (converter == mData.LengthConverter)
                {
                    mUnitsComboBox.SelectedCommonItem = comboItem;
                    break;
                }
            }

            foreach (ScaleItem scaleItem in mScaleComboBox.CommonItems)
            {
                if (Math.Abs(scaleItem.Scale - mData.DefaultScale) < kDelta)
                {
                    mScaleComboBox.SelectedCommonItem = scaleItem;
                    break;
                }

            }
        }

        private void PrecisionComboBoxSelectionChangeCommitted(object sender, System.EventArgs e)
        {
            // The selected index is used directly as the number of decimal places, so index 3
            // means three decimals.
            mData.DecimalPlaces = mPrecisionComboBox.SelectedIndex;
        }

        /// <summary>
        /// Only the numeric scale is stored; the converter carried by the chosen item is not copied
        /// into mData.
        /// </summary>
        private void ScaleComboBoxSelectionChangeCommitted(object sender, System.EventArgs e)
        {
            mData.DefaultScale = ((ScaleItem)mScaleComboBox.SelectedCommonItem).Scale;
        }

        /// <summary>
        /// Rejects a name containing any character that is invalid in a file name, a name longer
        /// than 255 characters, or one that is empty or all whitespace, in that order, showing a
        /// message and returning false on the first failure.
        /// </summary>
        private bool CheckFileName(string filename)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();
            int charLoc = filename.IndexOfAny(invalidChars);
            if (charLoc > -1)
            {
                LANDEFEN.UI.CustomControls.V12MessageBox.Show(string.Format(StringTable.GetString("InvalidCharInFileNameMessage"), filename, @"><\/"""":;?*|,=", "`"));
                
                return false;
            }

            if (filename.Length > 255)  //Notepad can support up to 256 chars, but we are using 255 for back-compatibility with our former version (V11).
            {
                string shortFilename;
                // Only the message text is shortened: a 258-character name is shown whole, while a
                // 300-character name is cut to its first 257 characters plus "...", 260 in all.
                if (filename.Length<260) //260 is the the max Windows can support
                    shortFilename=filename;
                else
                    shortFilename=filename.Substring(0, (257)) +"...";
                LANDEFEN.UI.CustomControls.V12MessageBox.Show(string.Format(StringTable.GetString("LongFileNameMessage"), shortFilename));
                return false;
            }

            // Trim makes a whitespace-only name count as blank.
            if (string.IsNullOrEmpty(filename.Trim()))
            {
                LANDEFEN.UI.CustomControls.V12MessageBox.Show(StringTable.GetString("BlankFileNameMessage"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each failed check returns without setting DialogResult, so the modal dialog stays open
        /// with focus on the field at fault.
        /// </summary>
        private void OKButtonClick(object sender, System.EventArgs e)
        {
            mData.FileName = mNameTextBox.Text;
            if (!CheckFileName(mData.FileName))
            {
                mNameTextBox.Focus();
                mNameTextBox.SelectAll();
                return;
            }

            // Width and height are checked separately against the current canvas unit so focus can
            // go to whichever value fails first.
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
            // The document is created before DialogResult is set, which is what closes the modal
            // dialog.
            mData.NewDocument();
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Selects the height unit item whose Tag equals mData's canvas unit and mirrors that index
        /// onto the width list, then copies the data's width and height into the text boxes.
        /// </summary>
        private void CanvasSizeChangedHandler(object sender, EventArgs e)
        {
            // Only the Tag of this temporary item is used, for the comparison in the loop.
            CommonTextItem comboItem = new CommonTextItem(mData.CanvasUnit.ToString(), mData.CanvasUnit);
            foreach (CommonTextItem item in mHeightComboBox.CommonItems)
            {
                if ((PageSizeUnits)item.Tag == (PageSizeUnits)comboItem.Tag)
                {
                    mHeightComboBox.SelectedCommonItem = item;
                    mWidthComboBox.SelectedIndex = mHeightComboBox.SelectedIndex;
                }
            }
            // If no unit matched, both lists fall back to their first entry, inches.
            if (mWidthComboBox.SelectedIndex == -1)
            {
                mWidthComboBox.SelectedIndex = 0;
                mHeightComboBox.SelectedIndex = 0;
            }
            mWidthTextBox.Value = mData.Width;
            mHeightTextBox.Value = mData.Height;
        }

        /// <summary>
        /// Selects the predefined size with the same name as the data's canvas size; combo indices
        /// equal AvailableCanvasSizes indices because FillCanvasSize added them in that order. A
        /// name with no match selects the last item, the custom entry.
        /// </summary>
        private void SizeChangedHandler(object sender, EventArgs e)
        {
            foreach (CanvasSize canvas in CanvasDefaults.AvailableCanvasSizes)
            {
                if (canvas.Name == mData.CanvasSize.Name)
                {
                    mCanvasComboBox.SelectedIndex = CanvasDefaults.AvailableCanvasSizes.IndexOf(canvas);
                    return;
                }
            }
            mCanvasComboBox.SelectedIndex = mCanvasComboBox.Items.Count - 1;
        }

        /// <summary>
        /// Keeps the two buttons mutually exclusive: exactly one shows toggled for the data's
        /// orientation.
        /// </summary>
        private void OrientationChangedHandler(object sender, EventArgs e)
        {
            if (mData.CanvasOrientation == Orientation.Landscape)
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

        /// <summary>
        /// Rebuilds and reselects the scale list, then selects the precision item matching the
        /// converter's decimal places.
        /// </summary>
        private void DrawingUnitsChangedHandler(object sender, EventArgs e)
        {
            FillScalesComboBox();
            SyncDataToUI();
            // Only 0 to 6 have precision items; any other value clears the selection. Example: 3
            // selects the three-decimal entry, 8 leaves none selected.
            if (mData.LengthConverter.DecimalPlaces >= 0 && mData.LengthConverter.DecimalPlaces < 7)
                mPrecisionComboBox.SelectedIndex = mData.LengthConverter.DecimalPlaces;
            else
                mPrecisionComboBox.SelectedIndex = -1;

        }

        #endregion
    }
}

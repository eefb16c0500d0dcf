/*
 * Builds the DWG import options page. It offers a length-unit combo box filled from the length
 * converters, a style map file chooser whose folder is saved as a default, and two buttons that
 * open modal dialogs on the wizard context. The constructor builds the controls and wires events.
 * Init(model) then binds the DWGImportWizardContext, subscribes to ValueChanged, creates two
 * summary lines, fills the units and restores the saved map folder. A user change is written to
 * the context with mIgnoreChanged set, so ContextValueChanged skips that echo. A change from
 * elsewhere updates the controls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;
using LANDEFEN.UI.UILib.OpenImportDialog;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
	public class ImportOptionsPage : APanelWizardStep
	{
		#region constant definitions

        /// <summary>
        /// Const string used as a key to separate the map file 
        /// </summary>
        private const string kMapDefaultDirectory = "DefaultMapFileDirectory";

		#endregion

		#region Fields

        private IContainer components;

        private Label mUnitLabel;

        private CommonComboBox mUnitComboBox;
        private Label mTopSeparatorLabel;

        private Label mStyleMapDescriptionLabel;
        private Label mStyleMapLabel;
        private CommonComboBox mStyleMapComboBox;
        private Label mBottomSeparatorLabel;
        private Label mAdvancedOptionsLabel;

        private Button m3DImportOptionButton;
        private Button mMappingOptionsButton;

        /// <summary>
        /// Wraps mStyleMapComboBox and supplies MapFileName and DefaultDirectory, raising an event
        /// when either changes.
        /// </summary>
        private MapFileSelectionList mStyleMapFileList;

        private SummaryPanel mSummaryPanel;

        private DWGImportWizardContext mContext;

        /// <summary>
        /// Both entries are created once in AddSummaryEntries; afterwards only their Text is
        /// rewritten.
        /// </summary>
        private SimpleTextEntry mUnitSummaryEntry;
        private SimpleTextEntry mStyleMapSummaryEntry;

        /// <summary>
        /// True while this page writes to the context, so ContextValueChanged ignores the resulting
        /// notification.
        /// </summary>
        private bool mIgnoreChanged;

		#endregion

		#region methods

        #region Destructor

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();


                // Unsubscribes so the context no longer holds a reference to this disposed page.
                if (mContext != null)
                {
                    mContext.ValueChanged -= ContextValueChanged;

                    mContext = null;
                }

            }

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ImportOptionsPage));
            this.mUnitLabel = new System.Windows.Forms.Label();
            this.mUnitComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mTopSeparatorLabel = new System.Windows.Forms.Label();
            this.mStyleMapDescriptionLabel = new System.Windows.Forms.Label();
            this.mStyleMapLabel = new System.Windows.Forms.Label();
            this.mBottomSeparatorLabel = new System.Windows.Forms.Label();
            this.mAdvancedOptionsLabel = new System.Windows.Forms.Label();
            this.m3DImportOptionButton = new System.Windows.Forms.Button();
            this.mMappingOptionsButton = new System.Windows.Forms.Button();
            this.mStyleMapComboBox = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.SuspendLayout();
            // 
            // mDescriptionLabel
            // 
            resources.ApplyResources(this.mDescriptionLabel, "mDescriptionLabel");
            // 
            // mMoreInfoLinkLabel
            // 
            resources.ApplyResources(this.mMoreInfoLinkLabel, "mMoreInfoLinkLabel");
            // 
            // mUnitLabel
            // 
            resources.ApplyResources(this.mUnitLabel, "mUnitLabel");
            this.mUnitLabel.Name = "mUnitLabel";
            // 
            // mUnitComboBox
            // 
            this.mUnitComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mUnitComboBox.EllipsisCharacter = true;
            this.mUnitComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mUnitComboBox, "mUnitComboBox");
            this.mUnitComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mUnitComboBox.LocationHintX = -1;
            this.mUnitComboBox.LocationHintY = -1;
            this.mUnitComboBox.MarginBottom = 1;
            this.mUnitComboBox.MarginLeft = 2;
            this.mUnitComboBox.MarginRight = 2;
            this.mUnitComboBox.MarginTop = 2;
            this.mUnitComboBox.Name = "mUnitComboBox";
            this.mUnitComboBox.OwnToolTip = true;
            this.mUnitComboBox.SelectedCommonItem = null;
            this.mUnitComboBox.ShowControl = true;
            this.mUnitComboBox.ShowImage = true;
            this.mUnitComboBox.ShowText = true;
            this.mUnitComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mUnitComboBox.SizeHintHeight = 0;
            this.mUnitComboBox.SizeHintWidth = 0;
            // 
            // mTopSeparatorLabel
            // 
            resources.ApplyResources(this.mTopSeparatorLabel, "mTopSeparatorLabel");
            this.mTopSeparatorLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.mTopSeparatorLabel.Name = "mTopSeparatorLabel";
            // 
            // mStyleMapDescriptionLabel
            // 
            resources.ApplyResources(this.mStyleMapDescriptionLabel, "mStyleMapDescriptionLabel");
            this.mStyleMapDescriptionLabel.Name = "mStyleMapDescriptionLabel";
            // 
            // mStyleMapLabel
            // 
            resources.ApplyResources(this.mStyleMapLabel, "mStyleMapLabel");
            this.mStyleMapLabel.Name = "mStyleMapLabel";
            // 
            // mBottomSeparatorLabel
            // 
            resources.ApplyResources(this.mBottomSeparatorLabel, "mBottomSeparatorLabel");
            this.mBottomSeparatorLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.mBottomSeparatorLabel.Name = "mBottomSeparatorLabel";
            // 
            // mAdvancedOptionsLabel
            // 
            resources.ApplyResources(this.mAdvancedOptionsLabel, "mAdvancedOptionsLabel");
            this.mAdvancedOptionsLabel.Name = "mAdvancedOptionsLabel";
            // 
            // m3DImportOptionButton
            // 
            resources.ApplyResources(this.m3DImportOptionButton, "m3DImportOptionButton");
            this.m3DImportOptionButton.Name = "m3DImportOptionButton";
            this.m3DImportOptionButton.UseVisualStyleBackColor = true;
            // 
            // mMappingOptionsButton
            // 
            resources.ApplyResources(this.mMappingOptionsButton, "mMappingOptionsButton");
            this.mMappingOptionsButton.Name = "mMappingOptionsButton";
            this.mMappingOptionsButton.UseVisualStyleBackColor = true;
            // 
            // mStyleMapComboBox
            // 
            this.mStyleMapComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mStyleMapComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mStyleMapComboBox.EllipsisCharacter = true;
            resources.ApplyResources(this.mStyleMapComboBox, "mStyleMapComboBox");
            this.mStyleMapComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mStyleMapComboBox.LocationHintX = -1;
            this.mStyleMapComboBox.LocationHintY = -1;
            this.mStyleMapComboBox.MarginBottom = 1;
            this.mStyleMapComboBox.MarginLeft = 2;
            this.mStyleMapComboBox.MarginRight = 2;
            this.mStyleMapComboBox.MarginTop = 2;
            this.mStyleMapComboBox.Name = "mStyleMapComboBox";
            this.mStyleMapComboBox.OwnToolTip = true;
            this.mStyleMapComboBox.SelectedCommonItem = null;
            this.mStyleMapComboBox.ShowControl = true;
            this.mStyleMapComboBox.ShowImage = false;
            this.mStyleMapComboBox.ShowText = true;
            this.mStyleMapComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mStyleMapComboBox.SizeHintHeight = 0;
            this.mStyleMapComboBox.SizeHintWidth = 0;
            // 
            // ImportOptionsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mBottomSeparatorLabel);
            this.Controls.Add(this.mUnitLabel);
            this.Controls.Add(this.mTopSeparatorLabel);
            this.Controls.Add(this.mStyleMapLabel);
            this.Controls.Add(this.mAdvancedOptionsLabel);
            this.Controls.Add(this.mStyleMapDescriptionLabel);
            this.Controls.Add(this.mMappingOptionsButton);
            this.Controls.Add(this.mUnitComboBox);
            this.Controls.Add(this.m3DImportOptionButton);
            this.Controls.Add(this.mStyleMapComboBox);
            this.Name = "ImportOptionsPage";
            this.Controls.SetChildIndex(this.mStyleMapComboBox, 0);
            this.Controls.SetChildIndex(this.m3DImportOptionButton, 0);
            this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
            this.Controls.SetChildIndex(this.mUnitComboBox, 0);
            this.Controls.SetChildIndex(this.mMappingOptionsButton, 0);
            this.Controls.SetChildIndex(this.mStyleMapDescriptionLabel, 0);
            this.Controls.SetChildIndex(this.mAdvancedOptionsLabel, 0);
            this.Controls.SetChildIndex(this.mStyleMapLabel, 0);
            this.Controls.SetChildIndex(this.mTopSeparatorLabel, 0);
            this.Controls.SetChildIndex(this.mUnitLabel, 0);
            this.Controls.SetChildIndex(this.mBottomSeparatorLabel, 0);
            this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public ImportOptionsPage()
            : base()
        {
            components = new Container();

            InitializeComponent();

            mSummaryPanel = new SummaryPanel();

            components.Add(mSummaryPanel);

            // Must follow InitializeComponent, because the combo box it wraps is created there.
            mStyleMapFileList = new MapFileSelectionList(mStyleMapComboBox);

            // Runs after mStyleMapFileList exists, because two of the handlers are attached to it.
            WireEvent();

            this.Tooltip = new TipInfo(StringTable.ImportOptionsTooltipTitle, 
                                       StringTable.ImportOptionsTooltipText,
                                       StringTable.ImportOptionsTooltipDetails);
            this.MoreInfoURLLink = "DWGImportWizardImportOptions";
        }

		#endregion
        #region overides

        public override Control SummaryPanel
        {
            get { return mSummaryPanel; }
        }
        public override void Init(IWizardModel model)
        {
            base.Init(model);
            // Throws InvalidCastException if the model's context is not a DWGImportWizardContext.
            mContext = (DWGImportWizardContext)model.Context;

            mContext.ValueChanged += ContextValueChanged;

            // Must follow the mContext assignment, because FillUnits reads mContext.DrawingUnit.
            Init();
        }

        public override void Prepare()
        {
            base.Prepare();

            // Attaches rich tooltips to the two option buttons each time the page is prepared.
            this.RichToolTip.SetTipInfo(this.m3DImportOptionButton, new TipInfo(StringTable.ImportOptions3DImportOptionsButtonTooltipTitle, 
                                                                                StringTable.ImportOptions3DImportOptionsButtonToolipText, 
                                                                                StringTable.ImportOptions3DImportOptionsButtonTooltipDetailsText));
            this.RichToolTip.SetTipInfo(this.mMappingOptionsButton, new TipInfo(StringTable.ImportOptionsMappingOptionsButtonTooltipTitle,
                                                                                StringTable.ImportOptionsMappingOptionsButtonTooltipText, 
                                                                                StringTable.ImportOptionsMappingOptionsButtonTooltipDetailsText));
        }
        #endregion

		#region Private methods


        /// <summary>
        /// The drawing length unit
        /// </summary>
        private AUnitsConverter DrawingUnit
        {
            get
            {
                // Requires a selected item. With nothing selected, the member access throws
                // NullReferenceException. A Tag that is not an AUnitsConverter yields null.
                return ((mUnitComboBox.SelectedItem as CommonTextItem).Tag as AUnitsConverter);
            }
        }
        /// <summary>
        /// Wire the events
        /// </summary>
        private void WireEvent()
        {
            // SelectionChangeCommitted fires only for user-made selections, not when SelectedIndex
            // is set in code, so AutoSelectUnit does not push its choice back to the context.
            mUnitComboBox.SelectionChangeCommitted += UnitComboBoxSelectionChangeCommitted;
            mStyleMapFileList.DefaultDirectoryChanged += StyleMapChooserOnDefaultDirectoryChanged;
            mStyleMapFileList.MapFileNameChanged += StyleMapChooserMapFileNameChanged;

            this.mMappingOptionsButton .Click +=MappingOptionsButtonClick;
            this.m3DImportOptionButton.Click +=ImportOptionButtonClick;
        }
        /// <summary>
        /// Initialize page data and UI controls
        /// </summary>
        private void Init()
        {
            // Must come before FillUnits, because AutoSelectUnit calls UpdateSummaryPanel, which
            // writes to these entries.
            AddSummaryEntries();

            FillUnits();

            // "StyleMapFile" is the same id that StyleMapChooserOnDefaultDirectoryChanged saves
            // under, so the folder chosen last time is restored.
            mStyleMapFileList.DefaultDirectory = GetMapDefaultDirectory("StyleMapFile");
        }

        private void UnitComboBoxSelectionChangeCommitted(object sender, EventArgs e)
        {
            // Keeps ContextValueChanged from re-running AutoSelectUnit for a value that came from
            // this combo box.
            mIgnoreChanged = true;
            mContext.DrawingUnit = DrawingUnit;

            mIgnoreChanged = false;

            UpdateSummaryPanel();
        }

        /// <summary>
        /// Select length unit, which match the passed converter.
        /// </summary>
        /// <param name="lengthUnitConverter">
        /// The length unit converter
        /// </param>
        private void AutoSelectUnit(AUnitsConverter lengthUnitConverter)
        {
            // With an empty list, nothing is selected and the summary is left untouched, since
            // UpdateSummaryPanel needs a selected unit.
            if (mUnitComboBox == null || mUnitComboBox.Items.Count < 1)
                return;

            if (lengthUnitConverter == null)
            {
                // With no unit in the context, the first listed unit is shown. The context itself
                // is not changed here.
                mUnitComboBox.SelectedIndex = 0;
            }
            else
            {
                // Linear search by Equals. If no item matches, the previous selection stays as it
                // is.
                for (int i = 0; i < mUnitComboBox.Items.Count; i++)
                {
                    AUnitsConverter converter = (mUnitComboBox.Items[i] as CommonTextItem).Tag as AUnitsConverter;
                    if (converter.Equals(lengthUnitConverter))
                    {
                        mUnitComboBox.SelectedIndex = i;
                        break;
                    }
                }
            }

            UpdateSummaryPanel();
        }

        /// <summary>
        /// Fill length units in UI control
        /// </summary>
        private void FillUnits()
        {
            // Each length converter except picas and points becomes an item whose Tag is the
            // converter. The display name is formatted through StringTable.UnitName.
            ArrayList impUnits = Core.UnitsManager.GetConverters(Units.eLength);

            foreach (AUnitsConverter converter in impUnits)
            {
                if (converter == Core.UnitsManager.PicasConverter ||
                    converter == Core.UnitsManager.PointsConverter)
                    continue;

                string itemName = string.Format(StringTable.UnitName, converter.Name);
                CommonTextItem item = new CommonTextItem(itemName, converter);
                mUnitComboBox.CommonItems.Add(item);
            }

            // The combo box now selects the context's current unit, or the first item if the
            // context has none.
            AutoSelectUnit(mContext.DrawingUnit);
        }

        /// <summary>
        /// Get map default directory by section name. Return the user's documents 
        /// directory if no map default directory is stored.
        /// </summary>
        /// <param name="stringId">The default directory stringId to get</param>
        /// <returns>The map default directory</returns>
        private string GetMapDefaultDirectory(string stringId)
        {
            // A stored folder is used only if it still exists. Otherwise the user's Personal (My
            // Documents) folder is returned.
            if (Core.DefaultsManager.HasDefault(kMapDefaultDirectory, typeof(string), stringId))
            {
                string defaultDir = (string)Core.DefaultsManager.GetDefault(kMapDefaultDirectory, typeof(string), stringId);
                if (Directory.Exists(defaultDir))
                {
                    return defaultDir;
                }
            }
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        private void StyleMapChooserOnDefaultDirectoryChanged(object sender, EventArgs e)
        {
            // Saves the chooser's new folder so GetMapDefaultDirectory returns it next time.
            Core.DefaultsManager.SetDefault(kMapDefaultDirectory, typeof(string), "StyleMapFile", mStyleMapFileList.DefaultDirectory);
        }

        private void StyleMapChooserMapFileNameChanged(object sender, EventArgs e)
        {
            mIgnoreChanged = true;
            // Choosing the NoneSelection entry stores null in the context instead of that display
            // text.
            mContext.StyleMap = (mStyleMapFileList.MapFileName != StringTable.NoneSelection) ? mStyleMapFileList.MapFileName : null;
            mIgnoreChanged = false;

            UpdateSummaryPanel();
        }

        private void AddSummaryEntries()
        {
            mUnitSummaryEntry = mSummaryPanel.AddSingleLineText();
            mStyleMapSummaryEntry = mSummaryPanel.AddSingleLineText();
        }

        private void UpdateSummaryPanel()
        {
            // Like DrawingUnit, this needs a selected unit.
            string unitTemplate = string.Format(StringTable.ImportUnitString, DrawingUnit.Name);
            mUnitSummaryEntry.Text = unitTemplate;

            // A null map name is shown as NoneSelection. Otherwise only the file name part is
            // shown, for example "maps/roads.map" becomes "roads.map".
            string mapFile = mStyleMapFileList.MapFileName != null ? Path.GetFileName(mStyleMapFileList.MapFileName) : StringTable.NoneSelection;
            string styleTemplate = string.Format(StringTable.StyleMapString, mapFile);
            mStyleMapSummaryEntry.Text = styleTemplate;
        }


        private void MappingOptionsButtonClick(object sender, EventArgs e)
        {

            // Each dialog gets the shared context and is shown modally. Its result is ignored, and
            // the using block disposes it when it closes.
            using (MappingOptionsDialog dialog = new MappingOptionsDialog(mContext))
            {
                dialog.ShowDialog();
            }
           
        }

        private void ImportOptionButtonClick(object sender, EventArgs e)
        {

            using (ImportOptionsDialog dialog = new ImportOptionsDialog(mContext))
            {
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Reacts only to changes made outside this page.
        /// </summary>
        private void ContextValueChanged(object sender, WizardPropertyChangedEventArgs args)
        {
            if (mIgnoreChanged)
                return;

            if (args.PropertyName == "DrawingUnit")
            {
                // The combo box follows the context, and the summary is refreshed inside
                // AutoSelectUnit.
                AutoSelectUnit(mContext.DrawingUnit);
            }
            if (args.PropertyName == "StyleMap")
            {
                // Only a cleared style map is passed on to the chooser; a non-empty value set
                // elsewhere is not copied into it.
                if (String.IsNullOrEmpty(mContext.StyleMap))
                {
                    mStyleMapFileList.MapFileName = null;
                }
            }
        }

		#endregion
    }
}

/*
 * Backs an options dialog where the user picks a block substitution map file and TrueType and SHX
 * substitution fonts for a DWG import. Starting values are read from a DWGImportWizardContext, and
 * they are written back to it only when the dialog closes with OK and both font boxes pass
 * CheckInput. The context constructor chains to the parameterless one, so the controls and the map
 * list exist before Init fills them. The map list's default directory is read from and saved to
 * the DefaultsManager under one key and the "BlockSubMapFile" id, falling back to the user's
 * Personal folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.OpenImportDialog;
using LANDEFEN.UI.UILib.TextPropertyControls;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
    /// <summary>
    /// Dialog for options before InDesign preview
    /// </summary>
    public class MappingOptionsDialog : SmartForm
    {
        /// <summary>
        /// Preference key for map file path
        /// </summary>
        private const string kMapDefaultDirectory = "DefaultMapFileDirectory";

        /// <summary>
        /// Designer components
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Label for the title
        /// </summary>
        private Label mTitleLabel;

        /// <summary>
        /// Label for the block map description
        /// </summary>
        private Label mBlockSubstitutionDescriptionlabel;

        /// <summary>
        /// Label for the block map file chooser
        /// </summary>
        private Label mBlockLabel;

        /// <summary>
        /// ComboBox for the block map file chooser
        /// </summary>
        private CommonComboBox mBlockMapChooser;

        /// <summary>
        /// BlockMap selectionlist
        /// </summary>
        private MapFileSelectionList mBlockMapList;

        /// <summary>
        /// Separator line
        /// </summary>
        private Label mSeparatorLabel;

        /// <summary>
        /// Label for the font description
        /// </summary>
        private Label mFontDescriptionLabel;

        /// <summary>
        /// Label for the font
        /// </summary>
        private Label mFontLabel;

        /// <summary>
        /// Font chooser
        /// </summary>
        private FontFamilyComboBox mFontComboBox;

        /// <summary>
        /// Ok button
        /// </summary>
        private Button mOkBbutton;

        /// <summary>
        /// Cancel button
        /// </summary>
        private Button mCancelButton;

        /// <summary>
        /// Substitution font name for SHX fonts
        /// </summary>
        private FontFamilyComboBox mSHXFontComboBox;

        /// <summary>
        /// Label
        /// </summary>
        private Label label1;

        /// <summary>
        /// Context for mapping options dialog
        /// </summary>
        private DWGImportWizardContext mContext;
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public MappingOptionsDialog()
        {
            // Must run first, since every control used below is created here.
            this.InitializeComponent();
            mTitleLabel.Font = App.GetUIFont(11.25f, FontStyle.Regular);
            // The map list wraps the block combo box, so it can only be built after
            // InitializeComponent has created that box.
            mBlockMapList = new MapFileSelectionList(mBlockMapChooser);
            
            // Subscribes to the map list, so this must follow its construction.
            WireEvent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">Dialog context</param>
        public MappingOptionsDialog(DWGImportWizardContext context)
            : this()
        {
            mContext = context;
            // BlockMapChooserOnDefaultDirectoryChanged saves under the same key and id, so the
            // folder chosen last time is offered here.
            mBlockMapList.DefaultDirectory = this.GetMapDefaultDirectory("BlockSubMapFile");
            // Init reads mContext, so it has to come after the assignment above.
            this.Init();
        }
        #endregion

        #region Public Method
        /// <summary>
        /// OnFormClosing
        /// </summary>
        /// <param name="e">FormClosingEventArgs</param>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Cancel, Escape and the title-bar close all land here and leave the context
            // untouched.
            if (this.DialogResult != DialogResult.OK)
            {
                return;
            }

            // The && short-circuits, so the SHX box is not checked when the TrueType box fails.
            if (mFontComboBox.CheckInput() && mSHXFontComboBox.CheckInput())
            {
                mContext.SubstitutionFont = mFontComboBox.Text;
                mContext.SHXSubstitutionFont = mSHXFontComboBox.Text;
                // MapFileName is stored as returned, with no mapping back to null.
                mContext.BlockMap = mBlockMapList.MapFileName;
                return;
            }

            // Keeps the dialog open after a failed font check, with nothing copied to the context.
            e.Cancel = true;
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Wire the events.
        /// </summary>
        private void WireEvent()
        {
            mBlockMapList.DefaultDirectoryChanged += BlockMapChooserOnDefaultDirectoryChanged;
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Initialize the dropdownmenu options and default values
        /// </summary>
        private void Init()
        {
            // A null map in the context is shown as the "none" entry, so the chooser never
            // receives null.
            mBlockMapList.MapFileName = mContext.BlockMap != null ? mContext.BlockMap : StringTable.NoneSelection;
            mFontComboBox.Text = mContext.SubstitutionFont;
            mSHXFontComboBox.Text = mContext.SHXSubstitutionFont;
        }

        /// <summary>
        /// Get the default directory for map file according to different file type
        /// </summary>
        /// <param name="stringId">The id indicating the type of the file</param>
        /// <returns>Default directory</returns>
        private string GetMapDefaultDirectory(string stringId)
        {
            // The default is looked up by both the shared key and the file-type id, so each map
            // type can keep its own folder.
            if (Core.DefaultsManager.HasDefault(kMapDefaultDirectory, typeof(string), stringId))
            {
                string defaultFolder = (string)Core.DefaultsManager.GetDefault(kMapDefaultDirectory, typeof(string), stringId);
                // A stored folder that has since been deleted or renamed is ignored rather than
                // handed to the file chooser.
                if (Directory.Exists(defaultFolder))
                {
                    return defaultFolder;
                }
            }

            // Used when nothing is stored or the stored folder is gone. For example, a saved path
            // on an unplugged drive falls through to here.
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Handles map file default directory changed event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void BlockMapChooserOnDefaultDirectoryChanged(object sender, EventArgs e)
        {
            // Persists on every change, so the next dialog opens in the folder last browsed.
            Core.DefaultsManager.SetDefault(kMapDefaultDirectory, typeof(string), "BlockSubMapFile", mBlockMapList.DefaultDirectory);
        }

        /// <summary>
        /// HelpEvent handler
        /// </summary>
        /// <param name="hevent">HelpEventArgs</param>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            base.OnHelpRequested(hevent);

            // Don't show the Microsoft standard help because we are using Vault.
            hevent.Handled = true;
            // Looks up the help action by name and passes this dialog's topic id.
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, "DWGImportWizardMappingOptions");
        }
        #endregion

        #region  Dispose logic
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                mContext = null;
            }
            // Form's own Dispose releases the child controls added to Controls in
            // InitializeComponent.
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingOptionsDialog));
            this.mTitleLabel = new System.Windows.Forms.Label();
            this.mBlockSubstitutionDescriptionlabel = new System.Windows.Forms.Label();
            this.mBlockLabel = new System.Windows.Forms.Label();
            this.mBlockMapChooser = new LANDEFEN.UI.CustomControls.CommonComboBox();
            this.mSeparatorLabel = new System.Windows.Forms.Label();
            this.mFontDescriptionLabel = new System.Windows.Forms.Label();
            this.mFontLabel = new System.Windows.Forms.Label();
            this.mOkBbutton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.mSHXFontComboBox = new LANDEFEN.UI.UILib.TextPropertyControls.FontFamilyComboBox();
            this.mFontComboBox = new LANDEFEN.UI.UILib.TextPropertyControls.FontFamilyComboBox();
            this.SuspendLayout();
            // 
            // mTitleLabel
            // 
            resources.ApplyResources(this.mTitleLabel, "mTitleLabel");
            this.mTitleLabel.ForeColor = System.Drawing.Color.FromArgb(14, 101, 163);
            this.mTitleLabel.Name = "mTitleLabel";
            // 
            // mBlockSubstitutionDescriptionlabel
            // 
            resources.ApplyResources(this.mBlockSubstitutionDescriptionlabel, "mBlockSubstitutionDescriptionlabel");
            this.mBlockSubstitutionDescriptionlabel.Name = "mBlockSubstitutionDescriptionlabel";
            // 
            // mBlockLabel
            // 
            resources.ApplyResources(this.mBlockLabel, "mBlockLabel");
            this.mBlockLabel.Name = "mBlockLabel";
            // 
            // mBlockMapChooser
            // 
            ((System.Windows.Forms.ComboBox)this.mBlockMapChooser).DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            ((System.Windows.Forms.ComboBox)this.mBlockMapChooser).DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mBlockMapChooser.EllipsisCharacter = true;
            resources.ApplyResources(this.mBlockMapChooser, "mBlockMapChooser");
            this.mBlockMapChooser.LocationHint = new System.Drawing.Point(-1, -1);
            this.mBlockMapChooser.LocationHintX = -1;
            this.mBlockMapChooser.LocationHintY = -1;
            this.mBlockMapChooser.MarginBottom = 1;
            this.mBlockMapChooser.MarginLeft = 2;
            this.mBlockMapChooser.MarginRight = 2;
            this.mBlockMapChooser.MarginTop = 2;
            ((System.Windows.Forms.Control)this.mBlockMapChooser).Name = "mBlockMapChooser";
            this.mBlockMapChooser.OwnToolTip = true;
            this.mBlockMapChooser.SelectedCommonItem = null;
            this.mBlockMapChooser.ShowControl = true;
            this.mBlockMapChooser.ShowImage = false;
            this.mBlockMapChooser.ShowText = true;
            this.mBlockMapChooser.SizeHint = new System.Drawing.Size(0, 0);
            this.mBlockMapChooser.SizeHintHeight = 0;
            this.mBlockMapChooser.SizeHintWidth = 0;
            // 
            // mSeparatorLabel
            // 
            this.mSeparatorLabel.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
            resources.ApplyResources(this.mSeparatorLabel, "mSeparatorLabel");
            this.mSeparatorLabel.Name = "mSeparatorLabel";
            // 
            // mFontDescriptionLabel
            // 
            resources.ApplyResources(this.mFontDescriptionLabel, "mFontDescriptionLabel");
            this.mFontDescriptionLabel.Name = "mFontDescriptionLabel";
            // 
            // mFontLabel
            // 
            resources.ApplyResources(this.mFontLabel, "mFontLabel");
            this.mFontLabel.Name = "mFontLabel";
            // 
            // mOkBbutton
            // 
            this.mOkBbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.mOkBbutton.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.mOkBbutton, "mOkBbutton");
            this.mOkBbutton.Name = "mOkBbutton";
            this.mOkBbutton.UseVisualStyleBackColor = true;
            // 
            // mCancelButton
            // 
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // mSHXFontComboBox
            // 
            this.mSHXFontComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mSHXFontComboBox.FontListType = LANDEFEN.UI.UILib.TextPropertyControls.FontListTypes.SHX;
            this.mSHXFontComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mSHXFontComboBox, "mSHXFontComboBox");
            this.mSHXFontComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mSHXFontComboBox.LocationHintX = -1;
            this.mSHXFontComboBox.LocationHintY = -1;
            this.mSHXFontComboBox.MarginBottom = 1;
            this.mSHXFontComboBox.MarginLeft = 2;
            this.mSHXFontComboBox.MarginRight = 2;
            this.mSHXFontComboBox.MarginTop = 2;
            this.mSHXFontComboBox.Name = "mSHXFontComboBox";
            this.mSHXFontComboBox.SelectedIComboBoxItem = null;
            this.mSHXFontComboBox.ShowControl = true;
            this.mSHXFontComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mSHXFontComboBox.SizeHintHeight = 0;
            this.mSHXFontComboBox.SizeHintWidth = 0;
            // 
            // mFontComboBox
            // 
            this.mFontComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mFontComboBox.FontListType = LANDEFEN.UI.UILib.TextPropertyControls.FontListTypes.TrueType;
            this.mFontComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mFontComboBox, "mFontComboBox");
            this.mFontComboBox.LocationHint = new System.Drawing.Point(-1, -1);
            this.mFontComboBox.LocationHintX = -1;
            this.mFontComboBox.LocationHintY = -1;
            this.mFontComboBox.MarginBottom = 1;
            this.mFontComboBox.MarginLeft = 2;
            this.mFontComboBox.MarginRight = 2;
            this.mFontComboBox.MarginTop = 2;
            this.mFontComboBox.Name = "mFontComboBox";
            this.mFontComboBox.SelectedIComboBoxItem = null;
            this.mFontComboBox.ShowControl = true;
            this.mFontComboBox.SizeHint = new System.Drawing.Size(0, 0);
            this.mFontComboBox.SizeHintHeight = 0;
            this.mFontComboBox.SizeHintWidth = 0;
            // 
            // MappingOptionsDialog
            // 
            this.AcceptButton = this.mOkBbutton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mSHXFontComboBox);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOkBbutton);
            this.Controls.Add(this.mFontComboBox);
            this.Controls.Add(this.mFontLabel);
            this.Controls.Add(this.mFontDescriptionLabel);
            this.Controls.Add(this.mSeparatorLabel);
            this.Controls.Add(this.mBlockMapChooser);
            this.Controls.Add(this.mBlockLabel);
            this.Controls.Add(this.mBlockSubstitutionDescriptionlabel);
            this.Controls.Add(this.mTitleLabel);
            this.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MappingOptionsDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}

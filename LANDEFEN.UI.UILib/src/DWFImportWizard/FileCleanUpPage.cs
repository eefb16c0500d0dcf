/*
 * Mirrors two clean-up options of the DWF import wizard context, discarding all images and
 * discarding all text, as two checkboxes, and lists the enabled ones in a summary panel. Init must
 * run before the page is used: it binds the context, subscribes to its ValueChanged event and
 * loads the checkboxes. After that, a user click writes the option to the context, and a context
 * change made elsewhere updates the matching checkbox. The mIgnoreChanges flag stops code-driven
 * checkbox updates from being written back to the context. Dispose unsubscribes from the context.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;

namespace LANDEFEN.UI.UILib.DWFImportWizard
{
    /// <summary>
    /// The file clean up wizard page.
    /// </summary>
    class FileCleanUpPage : APanelWizardStep
    {
        /// <summary>
        /// Null until Init runs, and set back to null by Dispose after the handler is removed.
        /// </summary>
        private DWFImportWizardContext mContext;
        /// <summary>
        /// Added to components in the constructor, so Dispose also disposes it.
        /// </summary>
        private SummaryPanel mSummaryPanel;

        /// <summary>
        /// True while code sets a checkbox, so the CheckedChanged handlers return at once instead
        /// of writing the same value back to the context.
        /// </summary>
        private bool mIgnoreChanges;

        private IContainer components;
        private CheckBox mDiscardAllImagesCheckBox;
        private CheckBox mDiscardTextObjectsCheckBox;

        public FileCleanUpPage()
        {
            // Created here rather than in InitializeComponent so the summary panel can be added to
            // it; Dispose only releases components when this is non-null.
            components = new Container();

            InitializeComponent();

            mSummaryPanel = new SummaryPanel();

            components.Add(mSummaryPanel);

            this.Tooltip = new TipInfo(StringTable.DWFFileCleanUpTooltipTitle,
                                       StringTable.DWFFileCleanUpTooltipText);

            this.MoreInfoURLLink = "DWFImportWizardFileCleanup";
        }

        /// <summary>
        /// The summary panel.
        /// </summary>
        public override Control SummaryPanel
        {
            get
            {
                return mSummaryPanel;
            }
        }

        /// <summary>
        /// Initialize the wizard page.
        /// </summary>
        /// <param name="model">
        /// The wizard model.
        /// </param>
        public override void Init(IWizardModel model)
        {
            base.Init(model);
            // Throws InvalidCastException if the model's context is not a DWFImportWizardContext.
            mContext = (DWFImportWizardContext)model.Context;

            // Init subscribes and Dispose removes the handler, so each Init call adds one more
            // subscription.
            mContext.ValueChanged +=  Context_ValueChanged;

            //Init condition controls
            mIgnoreChanges = true;
            // The flag set just above keeps these assignments from running the CheckedChanged
            // handlers' write-back.
            mDiscardAllImagesCheckBox.Checked = mContext.DiscardAllImages;
            mDiscardTextObjectsCheckBox.Checked = mContext.DiscardAllText;
            mIgnoreChanges = false;

            UpdateSummary();
        }

        #region private methods
        private void mDiscardAllImagesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The change came from Init or Context_ValueChanged, and the context already holds
            // this value.
            if (mIgnoreChanges)
            {
                return;
            }

            mContext.DiscardAllImages = mDiscardAllImagesCheckBox.Checked;

            UpdateSummary();
        }

        private void mDiscardTextObjectsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (mIgnoreChanges)
            {
                return;
            }

            mContext.DiscardAllText = mDiscardTextObjectsCheckBox.Checked;

            UpdateSummary();
        }

        /// <summary>
        /// Rebuilds the summary from scratch: with both options on it shows two lines, the text
        /// line first and then the images line; with both off the panel is empty.
        /// </summary>
        private void UpdateSummary()
        {
            // Suspending layout avoids a layout pass for each line added.
            mSummaryPanel.SuspendLayout();

            mSummaryPanel.Clear();

            if (mContext.DiscardAllText)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DWFFileCleanUpAllTextObjects);
            }
            if (mContext.DiscardAllImages)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DWFFileCleanUpDiscardAllImages);
            }

            mSummaryPanel.ResumeLayout();
        }

        private void Context_ValueChanged(object sender, WizardPropertyChangedEventArgs args)
        {
            // Property names are compared as literal strings. Any other name skips the checkbox
            // sync but still refreshes the summary below.
            if (args.PropertyName == "DiscardAllImages")
            {
                mIgnoreChanges = true;
                mDiscardAllImagesCheckBox.Checked = mContext.DiscardAllImages;
                mIgnoreChanges = false;
            }

            if (args.PropertyName == "DiscardAllText")
            {
                mIgnoreChanges = true;
                mDiscardTextObjectsCheckBox.Checked = mContext.DiscardAllText;
                mIgnoreChanges = false;
            }

            UpdateSummary();
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Destructor to remove the event handlers.
        /// </summary>
        /// <param name="disposing">
        /// True if disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, only the base class is released.
            if (disposing && (components != null))
            {
                components.Dispose();

                if (mContext != null)
                {
                    mContext.ValueChanged -= Context_ValueChanged;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FileCleanUpPage));
            this.mDiscardAllImagesCheckBox = new System.Windows.Forms.CheckBox();
            this.mDiscardTextObjectsCheckBox = new System.Windows.Forms.CheckBox();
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
            // mDiscardAllImagesCheckBox
            // 
            resources.ApplyResources(this.mDiscardAllImagesCheckBox, "mDiscardAllImagesCheckBox");
            this.mDiscardAllImagesCheckBox.Name = "mDiscardAllImagesCheckBox";
            this.mDiscardAllImagesCheckBox.UseVisualStyleBackColor = true;
            this.mDiscardAllImagesCheckBox.CheckedChanged += new System.EventHandler(this.mDiscardAllImagesCheckBox_CheckedChanged);
            // 
            // mDiscardTextObjectsCheckBox
            // 
            resources.ApplyResources(this.mDiscardTextObjectsCheckBox, "mDiscardTextObjectsCheckBox");
            this.mDiscardTextObjectsCheckBox.Name = "mDiscardTextObjectsCheckBox";
            this.mDiscardTextObjectsCheckBox.UseVisualStyleBackColor = true;
            this.mDiscardTextObjectsCheckBox.CheckedChanged += new System.EventHandler(this.mDiscardTextObjectsCheckBox_CheckedChanged);
            // 
            // FileCleanUpPage
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mDiscardTextObjectsCheckBox);
            this.Controls.Add(this.mDiscardAllImagesCheckBox);
            this.Name = "FileCleanUpPage";
            this.Controls.SetChildIndex(this.mDiscardAllImagesCheckBox, 0);
            this.Controls.SetChildIndex(this.mDiscardTextObjectsCheckBox, 0);
            this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
            this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

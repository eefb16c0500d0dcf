/*
 * Shows eight checkboxes, each mirroring one Discard flag on the DWG import context, and lists the
 * checked ones in a summary panel. The constructor wires the CheckedChanged handlers. Init(model)
 * then stores the context, subscribes to its ValueChanged event and copies the flags onto the
 * boxes. A user click writes the flag while mIgnoreChanged is set, so the context's echo is
 * ignored, and then rebuilds the summary. A flag changed elsewhere sets its box, whose
 * CheckedChanged handler writes the same value back and rebuilds the summary.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
    using CustomControls;
    using CustomControls.Wizard;

    public class FileCleanUpPage : APanelWizardStep
    {
        #region Controls

        private Label mLayerLabel;
        private CheckBox mOffLayerCheckBox;
        private CheckBox mFrozenLayerCheckBox;
        private Label mMiscellaneousLabel;
        private CheckBox mDimensionCheckBox;
        private CheckBox mLeaderCheckBox;
        private CheckBox mTextCheckBox;
        private CheckBox mHatchCheckBox;
        private CheckBox mImageCheckBox;
        private CheckBox mNonPlotLayersCheckBox;

        #endregion

        #region Construction and cleanUp
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // The container also holds the summary panel added in the constructor, so
                    // disposing it releases that panel.
                    components.Dispose();

                    // Remove event handlers
                    if (mContext != null)
                    {
                        // A new delegate with the same target and method removes the subscription
                        // added in Init(model), so the context stops calling into this page.
                        mContext.ValueChanged -= 
                            new WizardPropertyChangedEventHandler(this.ContextValueChanged);

                        mContext = null;
                    }
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = 
                new System.ComponentModel.ComponentResourceManager(typeof(FileCleanUpPage));
            this.mLayerLabel = new System.Windows.Forms.Label();
            this.mOffLayerCheckBox = new System.Windows.Forms.CheckBox();
            this.mFrozenLayerCheckBox = new System.Windows.Forms.CheckBox();
            this.mMiscellaneousLabel = new System.Windows.Forms.Label();
            this.mDimensionCheckBox = new System.Windows.Forms.CheckBox();
            this.mLeaderCheckBox = new System.Windows.Forms.CheckBox();
            this.mTextCheckBox = new System.Windows.Forms.CheckBox();
            this.mHatchCheckBox = new System.Windows.Forms.CheckBox();
            this.mImageCheckBox = new System.Windows.Forms.CheckBox();
            this.mNonPlotLayersCheckBox = new System.Windows.Forms.CheckBox();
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
            // mLayerLabel
            // 
            resources.ApplyResources(this.mLayerLabel, "mLayerLabel");
            this.mLayerLabel.Name = "mLayerLabel";
            // 
            // mOffLayerCheckBox
            // 
            resources.ApplyResources(this.mOffLayerCheckBox, "mOffLayerCheckBox");
            this.mOffLayerCheckBox.Name = "mOffLayerCheckBox";
            this.mOffLayerCheckBox.UseVisualStyleBackColor = true;
            // 
            // mFrozenLayerCheckBox
            // 
            resources.ApplyResources(this.mFrozenLayerCheckBox, "mFrozenLayerCheckBox");
            this.mFrozenLayerCheckBox.Name = "mFrozenLayerCheckBox";
            this.mFrozenLayerCheckBox.UseVisualStyleBackColor = true;
            // 
            // mMiscellaneousLabel
            // 
            resources.ApplyResources(this.mMiscellaneousLabel, "mMiscellaneousLabel");
            this.mMiscellaneousLabel.Name = "mMiscellaneousLabel";
            // 
            // mDimensionCheckBox
            // 
            resources.ApplyResources(this.mDimensionCheckBox, "mDimensionCheckBox");
            this.mDimensionCheckBox.Name = "mDimensionCheckBox";
            this.mDimensionCheckBox.UseVisualStyleBackColor = true;
            // 
            // mLeaderCheckBox
            // 
            resources.ApplyResources(this.mLeaderCheckBox, "mLeaderCheckBox");
            this.mLeaderCheckBox.Name = "mLeaderCheckBox";
            this.mLeaderCheckBox.UseVisualStyleBackColor = true;
            // 
            // mTextCheckBox
            // 
            resources.ApplyResources(this.mTextCheckBox, "mTextCheckBox");
            this.mTextCheckBox.Name = "mTextCheckBox";
            this.mTextCheckBox.UseVisualStyleBackColor = true;
            // 
            // mHatchCheckBox
            // 
            resources.ApplyResources(this.mHatchCheckBox, "mHatchCheckBox");
            this.mHatchCheckBox.Name = "mHatchCheckBox";
            this.mHatchCheckBox.UseVisualStyleBackColor = true;
            // 
            // mImageCheckBox
            // 
            resources.ApplyResources(this.mImageCheckBox, "mImageCheckBox");
            this.mImageCheckBox.Name = "mImageCheckBox";
            this.mImageCheckBox.UseVisualStyleBackColor = true;
            // 
            // mNonPlotLayersCheckBox
            // 
            resources.ApplyResources(this.mNonPlotLayersCheckBox, "mNonPlotLayersCheckBox");
            this.mNonPlotLayersCheckBox.Name = "mNonPlotLayersCheckBox";
            this.mNonPlotLayersCheckBox.UseVisualStyleBackColor = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mNonPlotLayersCheckBox);
            this.Controls.Add(this.mImageCheckBox);
            this.Controls.Add(this.mLayerLabel);
            this.Controls.Add(this.mOffLayerCheckBox);
            this.Controls.Add(this.mFrozenLayerCheckBox);
            this.Controls.Add(this.mHatchCheckBox);
            this.Controls.Add(this.mTextCheckBox);
            this.Controls.Add(this.mMiscellaneousLabel);
            this.Controls.Add(this.mDimensionCheckBox);
            this.Controls.Add(this.mLeaderCheckBox);
            this.Name = "FileCleanUpPage";
            this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
            this.Controls.SetChildIndex(this.mLeaderCheckBox, 0);
            this.Controls.SetChildIndex(this.mDimensionCheckBox, 0);
            this.Controls.SetChildIndex(this.mMiscellaneousLabel, 0);
            this.Controls.SetChildIndex(this.mTextCheckBox, 0);
            this.Controls.SetChildIndex(this.mHatchCheckBox, 0);
            this.Controls.SetChildIndex(this.mFrozenLayerCheckBox, 0);
            this.Controls.SetChildIndex(this.mOffLayerCheckBox, 0);
            this.Controls.SetChildIndex(this.mLayerLabel, 0);
            this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
            this.Controls.SetChildIndex(this.mImageCheckBox, 0);
            this.Controls.SetChildIndex(this.mNonPlotLayersCheckBox, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Construction and Destruction
        // --------------------------------------------------------------------
        public FileCleanUpPage()
        {
            // The container is created before the designer code runs so that the summary panel can
            // be added to it just below.
            components = new Container();
            InitializeComponent();

            // Control to show summary of this page's settings
            mSummaryPanel = new SummaryPanel();
            this.components.Add(mSummaryPanel);

            // Handlers are wired before Init(model) copies the context flags. Any flag that
            // differs from a box's current state fires its handler, which fills the summary.
            WireEvent();

            this.Tooltip = new TipInfo(StringTable.FileCleanUpTooltipTitle,
                StringTable.FileCleanUpTooltipText);
            this.MoreInfoURLLink = "DWGImportWizardFileCleanup";
        }

        #endregion

        // --------------------------------------------------------------------
        #region APanelWizardStep interface and implementations

        public override Control SummaryPanel { get { return mSummaryPanel; } }

        /// <summary>
        /// Initializes this object with a lightweight call that provides the initial data requirements. 
        /// </summary>
        /// <param name="model">The owning model</param>
        public override void Init(IWizardModel model)
        {
            base.Init(model);
            // The context must be stored before subscribing and calling Init(), because every
            // checkbox handler dereferences mContext.
            mContext = (DWGImportWizardContext)model.Context;

            // Inform context that we want to handle any change made to context
            mContext.ValueChanged += 
                new WizardPropertyChangedEventHandler(this.ContextValueChanged);
            Init();
        }

        public override void Prepare()
        {
            base.Prepare();
        }

        #endregion

        // --------------------------------------------------------------------
        #region Utilties
        
        /// <summary>
        /// Init all CheckBoxes according to the DWG option flags (convert)
        /// </summary>
        private void Init()
        {
            // A WinForms CheckBox raises CheckedChanged only when its value changes, so flags that
            // are already false trigger nothing and leave the summary empty.
            mOffLayerCheckBox.Checked = mContext.DiscardOffLayers;
            mImageCheckBox.Checked = mContext.DiscardAllImages;
            mFrozenLayerCheckBox.Checked = mContext.DiscardFrozenLayers;
            mDimensionCheckBox.Checked = mContext.DiscardAllDimensions;
            mLeaderCheckBox.Checked = mContext.DiscardAllLeaders;
            mHatchCheckBox.Checked = mContext.DiscardAllHatches;
            mTextCheckBox.Checked = mContext.DiscardAllTexts;
            mNonPlotLayersCheckBox.Checked = mContext.DiscardNonPlotLayers;
        }

        private void WireEvent()
        {
            mOffLayerCheckBox.CheckedChanged += new EventHandler(this.OffLayerCheckBoxCheckedChanged);
            mImageCheckBox.CheckedChanged += new EventHandler(this.ImageCheckBoxCheckedChanged);
            mFrozenLayerCheckBox.CheckedChanged += new EventHandler(this.FrozenLayerCheckBoxCheckedChanged);
            mDimensionCheckBox.CheckedChanged += new EventHandler(DimensionCheckBoxCheckedChanged);
            mLeaderCheckBox.CheckedChanged += new EventHandler(LeaderCheckBoxCheckedChanged);
            mHatchCheckBox.CheckedChanged += new EventHandler(HatchCheckBoxCheckedChanged);
            mTextCheckBox.CheckedChanged += new EventHandler(TextCheckBoxCheckedChanged);
            mNonPlotLayersCheckBox.CheckedChanged += 
                new EventHandler(this.NonPlotLayersCheckBoxCheckedChanged);
        }

        private void NonPlotLayersCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            // The flag is raised only around the context write, so ContextValueChanged ignores the
            // echo of this same change.
            mIgnoreChanged = true;
            mContext.DiscardNonPlotLayers = mNonPlotLayersCheckBox.Checked;
            mIgnoreChanged = false;
            UpdateSummaryPanel();
        }

        private void ImageCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            mIgnoreChanged = true;
            mContext.DiscardAllImages = mImageCheckBox.Checked;
            mIgnoreChanged = false;
            UpdateSummaryPanel();
        }

        private void TextCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            mIgnoreChanged = true;
            mContext.DiscardAllTexts = mTextCheckBox.Checked;
            mIgnoreChanged = false;
            UpdateSummaryPanel();
        }

        private void HatchCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            mIgnoreChanged = true;
            mContext.DiscardAllHatches = mHatchCheckBox.Checked;
            mIgnoreChanged = false;
            UpdateSummaryPanel();
        }

        private void LeaderCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            mIgnoreChanged = true;
            mContext.DiscardAllLeaders = mLeaderCheckBox.Checked;
            mIgnoreChanged = false;
            UpdateSummaryPanel();
        }

        private void DimensionCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            mIgnoreChanged = true;
            mContext.DiscardAllDimensions = mDimensionCheckBox.Checked;
            mIgnoreChanged = false;
            UpdateSummaryPanel();
        }

        private void FrozenLayerCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            mIgnoreChanged = true;
            mContext.DiscardFrozenLayers = mFrozenLayerCheckBox.Checked;
            mIgnoreChanged = false;
            UpdateSummaryPanel();
        }

        private void OffLayerCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            mIgnoreChanged = true;
            mContext.DiscardOffLayers = mOffLayerCheckBox.Checked;
            mIgnoreChanged = false;
            UpdateSummaryPanel();
        }

        /// <summary>
        /// Rebuilds the summary from scratch in a fixed order, whichever box changed; for example,
        /// with "off layers" and "images" checked, the two lines appear in that order with "off
        /// layers" first.
        /// </summary>
        private void UpdateSummaryPanel()
        {
            // Layout is suspended so the panel lays itself out once, after all lines have been
            // added.
            mSummaryPanel.SuspendLayout();
            mSummaryPanel.Clear();
            if (mOffLayerCheckBox.Checked)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DiscardOffLayersString);
            }
            if (mFrozenLayerCheckBox.Checked)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DiscardFrozenLayersString);
            }
            if (mNonPlotLayersCheckBox.Checked)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DiscardNonPlotLayersString);
            }
            if (mDimensionCheckBox.Checked)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DiscardAllDimensionsString);
            }
            if (mLeaderCheckBox.Checked)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DiscardAllLeadersString);
            }
            if (mTextCheckBox.Checked)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DiscardAllTextsString);
            }
            if (mHatchCheckBox.Checked)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DiscardAllHatchesString);
            }
            if (mImageCheckBox.Checked)
            {
                mSummaryPanel.AddSingleLineText(StringTable.DiscardAllImagesString);
            }
            mSummaryPanel.ResumeLayout();
        }

        private void ContextValueChanged(object sender, WizardPropertyChangedEventArgs args)
        {
            // Returns when the change came from this page's own handlers, since the matching box
            // already holds the value.
            if (mIgnoreChanged)
            {
                return;
            }

            // The property names are compared as plain strings and must match the context's
            // property names exactly. Setting Checked to a different value fires that box's
            // handler, which writes the same value back and refreshes the summary.
            if (args.PropertyName == "DiscardOffLayers")
            {
                mOffLayerCheckBox.Checked = mContext.DiscardOffLayers;
            }
            if (args.PropertyName == "DiscardFrozenLayers")
            {
                mFrozenLayerCheckBox.Checked = mContext.DiscardFrozenLayers;
            }
            if (args.PropertyName == "DiscardNonPlotLayers")
            {
                mNonPlotLayersCheckBox.Checked = mContext.DiscardNonPlotLayers;
            }
            if (args.PropertyName == "DiscardAllDimensions")
            {
                mDimensionCheckBox.Checked = mContext.DiscardAllDimensions;
            }
            if (args.PropertyName == "DiscardAllLeaders")
            {
                mLeaderCheckBox.Checked = mContext.DiscardAllLeaders;
            }
            if (args.PropertyName == "DiscardAllHatches")
            {
                mHatchCheckBox.Checked = mContext.DiscardAllHatches;
            }
            if (args.PropertyName == "DiscardAllTexts")
            {
                mTextCheckBox.Checked = mContext.DiscardAllTexts;
            }
            if (args.PropertyName == "DiscardAllImages")
            {
                mImageCheckBox.Checked = mContext.DiscardAllImages;
            }
        }
        #endregion

        // --------------------------------------------------------------------
        #region Fields
        private DWGImportWizardContext mContext;
        // Summary control
        private SummaryPanel mSummaryPanel;

        /// <summary>
        /// True only while a checkbox handler is writing to the context.
        /// </summary>
        private bool mIgnoreChanged = false;
        #endregion
    }
}

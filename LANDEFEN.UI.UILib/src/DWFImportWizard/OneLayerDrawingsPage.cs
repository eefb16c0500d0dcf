/*
 * Wizard page with Yes and No radio buttons that edit the CreateNewLayersByStyle flag of a
 * DWFImportWizardContext and echo the choice as one line in a summary panel. Init must run before
 * any other use: it stores the context, subscribes to its ValueChanged event, creates the summary
 * line and copies the flag onto the buttons. After that, a button change writes to the context,
 * and a context change is copied back onto the buttons. Dispose removes the subscription.
 */
using System;
using System.Windows.Forms;
using LANDEFEN.UI;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.Wizard;

namespace LANDEFEN.UI.UILib.DWFImportWizard
{
	/// <summary>
	/// Summary description for OneLayerDrawingsPage.
	/// </summary>
	internal class OneLayerDrawingsPage : APanelWizardStep
	{ 
		private System.Windows.Forms.RadioButton mNoRadioButton;
		private System.Windows.Forms.RadioButton mYesRadioButton;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private IWizardModel mModel;
        private DWFImportWizardContext mContext;
        private SummaryPanel mSummaryPanel;
        private SimpleTextEntry mYesNoSummaryEntry;
        /// <summary>
        /// True while UpdateUI sets the buttons from the context, so the CheckedChanged this causes
        /// does not write the same value back into the context.
        /// </summary>
        private bool mIgnoreChanges = false;

		public OneLayerDrawingsPage()
		{
			components = new System.ComponentModel.Container();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            mSummaryPanel = new SummaryPanel();
            // Added to components so that disposing the page also disposes the summary panel.
            this.components.Add(mSummaryPanel);

            Tooltip = new TipInfo(StringTable.DWFOneLayerDrawingsTooltipTitle, StringTable.DWFOneLayerDrawingsTooltipText);

            MoreInfoURLLink = "DWFImportWizardOneLayerDrawings";
        }

        public override System.Windows.Forms.Control SummaryPanel
        {
            get { return mSummaryPanel; }
        }

        public override void Init(IWizardModel model)
        {
            base.Init(model);

            mModel = model;
            // The cast throws InvalidCastException if the model's context is of any other type.
            mContext = (DWFImportWizardContext)model.Context;

            mContext.ValueChanged += new WizardPropertyChangedEventHandler(Context_ValueChanged);

            // The summary line must exist before UpdateUI runs, because UpdateUI writes its text
            // through UpdatSummary.
            AddSummaryEntries();
            UpdateUI();
        }

        private void AddSummaryEntries()
        {
            mYesNoSummaryEntry = mSummaryPanel.AddSingleLineText();
        }
        /// <summary>
        /// Only the Yes button is wired. The two buttons share a parent, so checking No unchecks
        /// Yes and raises this handler as well.
        /// </summary>
        private void mYesRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (mIgnoreChanges)
            {
                return;
            }

            mContext.CreateNewLayersByStyle = mYesRadioButton.Checked;
            UpdatSummary();
        }

        private void Context_ValueChanged(object sender, WizardPropertyChangedEventArgs args)
        {
            // Changes to any other context property are ignored.
            if (args.PropertyName == "CreateNewLayersByStyle")
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Updates the summary panel
        /// </summary>
        private void UpdatSummary()
        {
            string text = mYesRadioButton.Checked ? StringTable.DWFOneLayerDrawingsYesCreateNewLayers :
                                                    StringTable.DWFOneLayerDrawingsNoKeepMyDrawingAsIs;

            mYesNoSummaryEntry.Text = text;
        }

        private void UpdateUI()
        {
            mIgnoreChanges = true;
            if (mContext.CreateNewLayersByStyle)
            {
                mYesRadioButton.Checked = true;
            }
            else
            {
                // Setting one button is enough; the radio grouping clears the other.
                mNoRadioButton.Checked = true;
            }
            mIgnoreChanges = false;

            // Called here because the suppressed handler skipped its own summary update.
            UpdatSummary();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();

                    if (mContext != null)
                    {
                        // A new delegate for the same method and target removes the one added in
                        // Init.
                        mContext.ValueChanged -= new WizardPropertyChangedEventHandler(Context_ValueChanged);
                        mContext = null;
                    }
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OneLayerDrawingsPage));
			this.mNoRadioButton = new System.Windows.Forms.RadioButton();
			this.mYesRadioButton = new System.Windows.Forms.RadioButton();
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
			// mNoRadioButton
			// 
			resources.ApplyResources(this.mNoRadioButton, "mNoRadioButton");
			this.mNoRadioButton.Name = "mNoRadioButton";
			this.mNoRadioButton.UseVisualStyleBackColor = true;
			// 
			// mYesRadioButton
			// 
			resources.ApplyResources(this.mYesRadioButton, "mYesRadioButton");
			this.mYesRadioButton.Checked = true;
			this.mYesRadioButton.Name = "mYesRadioButton";
			this.mYesRadioButton.TabStop = true;
			this.mYesRadioButton.UseVisualStyleBackColor = true;
			this.mYesRadioButton.CheckedChanged += new System.EventHandler(this.mYesRadioButton_CheckedChanged);
			// 
			// OneLayerDrawingsPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.mNoRadioButton);
			this.Controls.Add(this.mYesRadioButton);
			this.Name = "OneLayerDrawingsPage";
			this.Controls.SetChildIndex(this.mYesRadioButton, 0);
			this.Controls.SetChildIndex(this.mNoRadioButton, 0);
			this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
			this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}

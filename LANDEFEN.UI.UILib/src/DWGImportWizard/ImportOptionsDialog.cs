/*
 * Edits four 3D import settings held in a DWGImportWizardContext. The context constructor copies
 * them into the controls, and two check boxes enable or disable their dependent control as they
 * change. The values go back to the context only when the dialog closes with OK. The context
 * constructor chains to the parameterless one first, so the change handlers are already attached
 * when Init sets the check boxes.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
	public class ImportOptionsDialog : SmartForm
	{
		#region Data Field

		private DWGImportWizardContext	mContext				= null;

		#endregion

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
					mContext = null;
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportOptionsDialog));
			this.mTitleLabel = new System.Windows.Forms.Label();
			this.mHiddenLinesDescriptionLabel = new System.Windows.Forms.Label();
			this.mHidenLinesCheckBox = new System.Windows.Forms.CheckBox();
			this.mShowEdgesCheckBox = new System.Windows.Forms.CheckBox();
			this.mSeparatoerLabel = new System.Windows.Forms.Label();
			this.mContourDescriptionLabel = new System.Windows.Forms.Label();
			this.mContourLinesCheckBox = new System.Windows.Forms.CheckBox();
			this.mNumberLabel = new System.Windows.Forms.Label();
			this.mLinesNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.mOkButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.mLinesNumericUpDown)).BeginInit();
			this.mTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mTitleLabel
			// 
			resources.ApplyResources(this.mTitleLabel, "mTitleLabel");
			this.mTitleLabel.ForeColor = System.Drawing.Color.FromArgb(14, 101, 163);
			this.mTitleLabel.Name = "mTitleLabel";
			// 
			// mHiddenLinesDescriptionLabel
			// 
			resources.ApplyResources(this.mHiddenLinesDescriptionLabel, "mHiddenLinesDescriptionLabel");
			this.mHiddenLinesDescriptionLabel.Name = "mHiddenLinesDescriptionLabel";
			// 
			// mHidenLinesCheckBox
			// 
			resources.ApplyResources(this.mHidenLinesCheckBox, "mHidenLinesCheckBox");
			this.mHidenLinesCheckBox.Name = "mHidenLinesCheckBox";
			this.mHidenLinesCheckBox.UseVisualStyleBackColor = true;
			// 
			// mShowEdgesCheckBox
			// 
			resources.ApplyResources(this.mShowEdgesCheckBox, "mShowEdgesCheckBox");
			this.mShowEdgesCheckBox.Name = "mShowEdgesCheckBox";
			this.mShowEdgesCheckBox.UseVisualStyleBackColor = true;
			// 
			// mSeparatoerLabel
			// 
			this.mSeparatoerLabel.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			resources.ApplyResources(this.mSeparatoerLabel, "mSeparatoerLabel");
			this.mSeparatoerLabel.Name = "mSeparatoerLabel";
			// 
			// mContourDescriptionLabel
			// 
			resources.ApplyResources(this.mContourDescriptionLabel, "mContourDescriptionLabel");
			this.mContourDescriptionLabel.Name = "mContourDescriptionLabel";
			// 
			// mContourLinesCheckBox
			// 
			resources.ApplyResources(this.mContourLinesCheckBox, "mContourLinesCheckBox");
			this.mContourLinesCheckBox.Name = "mContourLinesCheckBox";
			this.mContourLinesCheckBox.UseVisualStyleBackColor = true;
			// 
			// mNumberLabel
			// 
			resources.ApplyResources(this.mNumberLabel, "mNumberLabel");
			this.mNumberLabel.Name = "mNumberLabel";
			// 
			// mLinesNumericUpDown
			// 
			resources.ApplyResources(this.mLinesNumericUpDown, "mLinesNumericUpDown");
			this.mLinesNumericUpDown.Maximum = new decimal(new int[] {
			2047,
			0,
			0,
			0});
			this.mLinesNumericUpDown.Name = "mLinesNumericUpDown";
			// 
			// mOkButton
			// 
			this.mOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOkButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.mOkButton, "mOkButton");
			this.mOkButton.Name = "mOkButton";
			this.mOkButton.UseVisualStyleBackColor = true;
			// 
			// mCancelButton
			// 
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.mCancelButton, "mCancelButton");
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.UseVisualStyleBackColor = true;
			// 
			// mTableLayoutPanel
			// 
			resources.ApplyResources(this.mTableLayoutPanel, "mTableLayoutPanel");
			this.mTableLayoutPanel.Controls.Add(this.mNumberLabel, 0, 0);
			this.mTableLayoutPanel.Controls.Add(this.mLinesNumericUpDown, 1, 0);
			this.mTableLayoutPanel.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
			this.mTableLayoutPanel.Name = "mTableLayoutPanel";
			// 
			// ImportOptionsDialog
			// 
			this.AcceptButton = this.mOkButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.mCancelButton;
			this.Controls.Add(this.mTableLayoutPanel);
			this.Controls.Add(this.mCancelButton);
			this.Controls.Add(this.mOkButton);
			this.Controls.Add(this.mContourLinesCheckBox);
			this.Controls.Add(this.mContourDescriptionLabel);
			this.Controls.Add(this.mSeparatoerLabel);
			this.Controls.Add(this.mShowEdgesCheckBox);
			this.Controls.Add(this.mHidenLinesCheckBox);
			this.Controls.Add(this.mHiddenLinesDescriptionLabel);
			this.Controls.Add(this.mTitleLabel);
			this.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportOptionsDialog";
			((System.ComponentModel.ISupportInitialize)(this.mLinesNumericUpDown)).EndInit();
			this.mTableLayoutPanel.ResumeLayout(false);
			this.mTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label mTitleLabel;
		private System.Windows.Forms.Label mHiddenLinesDescriptionLabel;
		private System.Windows.Forms.CheckBox mHidenLinesCheckBox;
		private System.Windows.Forms.CheckBox mShowEdgesCheckBox;
		private System.Windows.Forms.Label mSeparatoerLabel;
		private System.Windows.Forms.Label mContourDescriptionLabel;
		private System.Windows.Forms.CheckBox mContourLinesCheckBox;
		private System.Windows.Forms.Label mNumberLabel;
		private System.Windows.Forms.NumericUpDown mLinesNumericUpDown;
		private System.Windows.Forms.Button mOkButton;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.TableLayoutPanel mTableLayoutPanel;

		#endregion

		#region Construction & Deconstruction

		public ImportOptionsDialog()
		{
			InitializeComponent();

			// The title font is set after InitializeComponent so it replaces the font applied from
			// resources.
			mTitleLabel.Font = App.GetUIFont(11.25f, System.Drawing.FontStyle.Regular);

			WireEvent();
		}

		public ImportOptionsDialog(DWGImportWizardContext context) : this()
		{
			mContext = context;
			Init();
		}

		#endregion

		#region Overriden Methods

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// Cancel or closing the window leaves the context unchanged; the (int) cast drops any
			// fraction of the spinner's decimal value.
			if (this.DialogResult == DialogResult.OK)
			{
				mContext.RemoveHiddenLines = mHidenLinesCheckBox.Checked;
				mContext.ShowIntersectingEdges = mShowEdgesCheckBox.Checked;
				mContext.DisplayContourLines = mContourLinesCheckBox.Checked;
				mContext.NumberOfLines = (int)mLinesNumericUpDown.Value;
			}
		}

		#endregion

		#region Private Implementation

		private void WireEvent()
		{
			mHidenLinesCheckBox.CheckedChanged += new EventHandler(HidenLinesCheckBoxCheckedChanged);
			mContourLinesCheckBox.CheckedChanged += new EventHandler(ContourLinesCheckBoxCheckedChanged);
		}

		private void Init()
		{
			mHidenLinesCheckBox.Checked = mContext.RemoveHiddenLines;
			mContourLinesCheckBox.Checked = mContext.DisplayContourLines;
			mShowEdgesCheckBox.Checked = mContext.ShowIntersectingEdges;

			// Show edges applies only while hidden lines are removed, and the line count only
			// while contour lines are shown. These lines set that state even when Checked did not
			// change, in which case CheckedChanged would not fire.
			mShowEdgesCheckBox.Enabled = mHidenLinesCheckBox.Checked;
			mLinesNumericUpDown.Enabled = mContourLinesCheckBox.Checked;
			// NumericUpDown throws ArgumentOutOfRangeException for a value outside
			// Minimum..Maximum, so a stored NumberOfLines above the 2047 maximum fails here.
			mLinesNumericUpDown.Value = (decimal)mContext.NumberOfLines;
		}

		private void HidenLinesCheckBoxCheckedChanged(Object sender, EventArgs e)
		{
			mShowEdgesCheckBox.Enabled = mHidenLinesCheckBox.Checked;
		}

		private void ContourLinesCheckBoxCheckedChanged(Object sender, EventArgs e)
		{
			mLinesNumericUpDown.Enabled = mContourLinesCheckBox.Checked;
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			base.OnHelpRequested(hevent);			
			// Handled stops the request from being processed further; the help action receives the
			// topic key as its only argument.
			hevent.Handled = true;
			LANDEFEN.CoreApi.Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[]{"DWGImportWizard3DImportOptions"});
		}

		#endregion
	}
}

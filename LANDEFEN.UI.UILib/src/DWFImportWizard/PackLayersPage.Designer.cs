namespace LANDEFEN.UI.UILib.DWFImportWizard
{
	partial class PackLayersPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton mPackLayersRadioButton;
		private System.Windows.Forms.RadioButton mDontPackRadioButton;
		private LANDEFEN.UI.CustomControls.RichTextLabel mNoteLabel;
		private System.Windows.Forms.ImageList mImageList;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackLayersPage));
			this.mPackLayersRadioButton = new System.Windows.Forms.RadioButton();
			this.mDontPackRadioButton = new System.Windows.Forms.RadioButton();
			this.mNoteLabel = new LANDEFEN.UI.CustomControls.RichTextLabel();
			this.mImageList = new System.Windows.Forms.ImageList(this.components);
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
			// mPackLayersRadioButton
			// 
			resources.ApplyResources(this.mPackLayersRadioButton, "mPackLayersRadioButton");
			this.mPackLayersRadioButton.Checked = true;
			this.mPackLayersRadioButton.Name = "mPackLayersRadioButton";
			this.mPackLayersRadioButton.TabStop = true;
			this.mPackLayersRadioButton.UseVisualStyleBackColor = true;
			this.mPackLayersRadioButton.CheckedChanged += new System.EventHandler(this.mPackLayersRadioButton_CheckedChanged);
			// 
			// mDontPackRadioButton
			// 
			resources.ApplyResources(this.mDontPackRadioButton, "mDontPackRadioButton");
			this.mDontPackRadioButton.Name = "mDontPackRadioButton";
			this.mDontPackRadioButton.UseVisualStyleBackColor = true;
			// 
			// mNoteLabel
			// 
			this.mNoteLabel.BackColor = System.Drawing.Color.White;
			this.mNoteLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mNoteLabel.ContentText = null;
			resources.ApplyResources(this.mNoteLabel, "mNoteLabel");
			this.mNoteLabel.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
			this.mNoteLabel.ImageList = this.mImageList;
			this.mNoteLabel.InheritParentStyle = true;
			this.mNoteLabel.Name = "mNoteLabel";
			this.mNoteLabel.ReadOnly = true;
			// 
			// mImageList
			// 
			this.mImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("mImageList.ImageStream")));
			this.mImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.mImageList.Images.SetKeyName(0, "Layer_Unpacked_Import_16.png");
			this.mImageList.Images.SetKeyName(1, "Layer_Packed_Import_16.png");
			// 
			// PackLayersPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.mPackLayersRadioButton);
			this.Controls.Add(this.mDontPackRadioButton);
			this.Controls.Add(this.mNoteLabel);
			this.Name = "PackLayersPage";
			this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
			this.Controls.SetChildIndex(this.mNoteLabel, 0);
			this.Controls.SetChildIndex(this.mDontPackRadioButton, 0);
			this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
			this.Controls.SetChildIndex(this.mPackLayersRadioButton, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}

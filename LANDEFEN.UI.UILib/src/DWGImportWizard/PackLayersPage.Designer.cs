namespace LANDEFEN.UI.UILib.DWGImportWizard
{
	partial class PackLayersPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.RadioButton mYesRadioButton;
		private System.Windows.Forms.RadioButton mNoRadioButton;
		private LANDEFEN.UI.CustomControls.RichTextLabel mNoteRichTextLabel;
		private System.Windows.Forms.ImageList mImageList;

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackLayersPage));
			this.mYesRadioButton = new System.Windows.Forms.RadioButton();
			this.mNoRadioButton = new System.Windows.Forms.RadioButton();
			this.mNoteRichTextLabel = new LANDEFEN.UI.CustomControls.RichTextLabel();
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
			// mYesRadioButton
			// 
			resources.ApplyResources(this.mYesRadioButton, "mYesRadioButton");
			this.mYesRadioButton.Name = "mYesRadioButton";
			this.mYesRadioButton.TabStop = true;
			this.mYesRadioButton.UseVisualStyleBackColor = true;
			// 
			// mNoRadioButton
			// 
			resources.ApplyResources(this.mNoRadioButton, "mNoRadioButton");
			this.mNoRadioButton.Name = "mNoRadioButton";
			this.mNoRadioButton.TabStop = true;
			this.mNoRadioButton.UseVisualStyleBackColor = true;
			// 
			// mNoteRichTextLabel
			// 
			resources.ApplyResources(this.mNoteRichTextLabel, "mNoteRichTextLabel");
			this.mNoteRichTextLabel.BackColor = System.Drawing.Color.White;
			this.mNoteRichTextLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.mNoteRichTextLabel.ContentText = null;
			this.mNoteRichTextLabel.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
			this.mNoteRichTextLabel.ImageList = this.mImageList;
			this.mNoteRichTextLabel.InheritParentStyle = true;
			this.mNoteRichTextLabel.Name = "mNoteRichTextLabel";
			this.mNoteRichTextLabel.ReadOnly = true;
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.mYesRadioButton);
			this.Controls.Add(this.mNoRadioButton);
			this.Controls.Add(this.mNoteRichTextLabel);
			this.Name = "PackLayersPage";
			this.Controls.SetChildIndex(this.mNoteRichTextLabel, 0);
			this.Controls.SetChildIndex(this.mNoRadioButton, 0);
			this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
			this.Controls.SetChildIndex(this.mYesRadioButton, 0);
			this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}

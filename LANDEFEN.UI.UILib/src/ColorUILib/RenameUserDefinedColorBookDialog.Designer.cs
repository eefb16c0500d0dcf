namespace LANDEFEN.UI.UILib.ColorUILib
{
    partial class RenameUserDefinedColorBookDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RenameUserDefinedColorBookDialog));
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mNewColorBookNameLabel = new System.Windows.Forms.Label();
            this.mNewColorBookNameTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseVisualStyleBackColor = true;
            // 
            // mCancelButton
            // 
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // mNewColorBookNameLabel
            // 
            resources.ApplyResources(this.mNewColorBookNameLabel, "mNewColorBookNameLabel");
            this.mNewColorBookNameLabel.Name = "mNewColorBookNameLabel";
            // 
            // mNewColorBookNameTextBox
            // 
            resources.ApplyResources(this.mNewColorBookNameTextBox, "mNewColorBookNameTextBox");
            this.mNewColorBookNameTextBox.Name = "mNewColorBookNameTextBox";
            // 
            // RenameUserDefinedColorBookDialog
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.ControlBox = true;
            this.ShowIcon = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Controls.Add(this.mNewColorBookNameTextBox);
            this.Controls.Add(this.mNewColorBookNameLabel);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.Name = "RenameUserDefinedColorBookDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button mOKButton;
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.Label mNewColorBookNameLabel;
        private System.Windows.Forms.TextBox mNewColorBookNameTextBox;
    }
}

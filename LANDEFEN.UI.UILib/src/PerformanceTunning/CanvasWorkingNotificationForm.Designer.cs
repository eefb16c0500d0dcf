using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
    partial class CanvasWorkingNotificationForm
    {
        #region Contents

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label mContentLabel;
        private System.Windows.Forms.PictureBox mPictureBox;

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CanvasWorkingNotificationForm));
            mContentLabel = new System.Windows.Forms.Label();
            mPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(mPictureBox)).BeginInit();
            SuspendLayout();
            // 
            // mContentLabel
            // 
            mContentLabel.AutoEllipsis = true;
            mContentLabel.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(mContentLabel, "mContentLabel");
            mContentLabel.Name = "mContentLabel";
            // 
            // mPictureBox
            // 
            resources.ApplyResources(mPictureBox, "mPictureBox");
            mPictureBox.Name = "mPictureBox";
            mPictureBox.TabStop = false;
            // 
            // CanvasWorkingNotificationForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CausesValidation = false;
            ControlBox = false;
            Controls.Add(mPictureBox);
            Controls.Add(mContentLabel);
            DoubleBuffered = true;
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CanvasWorkingNotificationForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(mPictureBox)).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}

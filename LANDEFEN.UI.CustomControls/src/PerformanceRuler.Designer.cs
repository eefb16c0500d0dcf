namespace LANDEFEN.UI.CustomControls
{
    partial class PerformanceRuler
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerformanceRuler));
            this.mMinimumValueTipLabel = new System.Windows.Forms.Label();
            this.mTitleStringLabel = new System.Windows.Forms.Label();
            this.mMaximumValueTipLabel = new System.Windows.Forms.Label();
            this.mCurrentValueTipLabel = new System.Windows.Forms.Label();
            this.mMeterLabel = new System.Windows.Forms.Label();
            this.mTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mMinimumValueTipLabel
            // 
            resources.ApplyResources(this.mMinimumValueTipLabel, "mMinimumValueTipLabel");
            this.mMinimumValueTipLabel.Name = "mMinimumValueTipLabel";
            this.mTableLayoutPanel.SetRowSpan(this.mMinimumValueTipLabel, 3);
            // 
            // mTitleStringLabel
            // 
            resources.ApplyResources(this.mTitleStringLabel, "mTitleStringLabel");
            this.mTitleStringLabel.Name = "mTitleStringLabel";
            // 
            // mMaximumValueTipLabel
            // 
            resources.ApplyResources(this.mMaximumValueTipLabel, "mMaximumValueTipLabel");
            this.mMaximumValueTipLabel.Name = "mMaximumValueTipLabel";
            this.mTableLayoutPanel.SetRowSpan(this.mMaximumValueTipLabel, 3);
            // 
            // mCurrentValueTipLabel
            // 
            resources.ApplyResources(this.mCurrentValueTipLabel, "mCurrentValueTipLabel");
            this.mCurrentValueTipLabel.Name = "mCurrentValueTipLabel";
            // 
            // mMeterLabel
            // 
            this.mMeterLabel.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.mMeterLabel, "mMeterLabel");
            this.mMeterLabel.Name = "mMeterLabel";
            this.mMeterLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.PaintMeter);
            // 
            // mTableLayoutPanel
            // 
            resources.ApplyResources(this.mTableLayoutPanel, "mTableLayoutPanel");
            this.mTableLayoutPanel.Controls.Add(this.mCurrentValueTipLabel, 1, 2);
            this.mTableLayoutPanel.Controls.Add(this.mTitleStringLabel, 1, 0);
            this.mTableLayoutPanel.Controls.Add(this.mMeterLabel, 1, 1);
            this.mTableLayoutPanel.Controls.Add(this.mMinimumValueTipLabel, 0, 0);
            this.mTableLayoutPanel.Controls.Add(this.mMaximumValueTipLabel, 2, 0);
            this.mTableLayoutPanel.Name = "mTableLayoutPanel";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mTableLayoutPanel);
            this.Name = "PerformanceRuler";
            this.mTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label mMinimumValueTipLabel;
        private System.Windows.Forms.Label mTitleStringLabel;
        private System.Windows.Forms.Label mMaximumValueTipLabel;
        private System.Windows.Forms.Label mCurrentValueTipLabel;
        private System.Windows.Forms.Label mMeterLabel;
        private System.Windows.Forms.TableLayoutPanel mTableLayoutPanel;
    }
}

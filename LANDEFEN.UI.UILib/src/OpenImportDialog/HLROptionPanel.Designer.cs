using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    /// <summary>
    /// A panel for setting hidden-line-removal options.
    /// </summary>
    public partial class HLROptionPanel
    {
        // Required designer variable.
        private System.ComponentModel.IContainer components = null;
        private GroupBox mGroupBox;
        private FlowLayoutPanel mFlowLayoutPanel;
        private CheckBox mHLRCheckBox;
        private Label mHLRLabel;
        private CheckBox mIntersectingEdgesCheckBox;
        private CheckBox mContourLinesCheckBox;
        private Label mNumberOfLinesLabel;
        private FlowLayoutPanel mLinesFlowLayoutPanel;
        private NumericUpDown mLinesNumericUpDown;
        private Label mSeparateLabel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HLROptionPanel));
            this.mGroupBox = new System.Windows.Forms.GroupBox();
            this.mFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.mHLRCheckBox = new System.Windows.Forms.CheckBox();
            this.mHLRLabel = new System.Windows.Forms.Label();
            this.mIntersectingEdgesCheckBox = new System.Windows.Forms.CheckBox();
            this.mSeparateLabel = new System.Windows.Forms.Label();
            this.mContourLinesCheckBox = new System.Windows.Forms.CheckBox();
            this.mLinesFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.mNumberOfLinesLabel = new System.Windows.Forms.Label();
            this.mLinesNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.mGroupBox.SuspendLayout();
            this.mFlowLayoutPanel.SuspendLayout();
            this.mLinesFlowLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mLinesNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // mGroupBox
            // 
            resources.ApplyResources(this.mGroupBox, "mGroupBox");
            this.mGroupBox.Controls.Add(this.mFlowLayoutPanel);
            this.mGroupBox.Name = "mGroupBox";
            this.mGroupBox.TabStop = false;
            // 
            // mFlowLayoutPanel
            // 
            resources.ApplyResources(this.mFlowLayoutPanel, "mFlowLayoutPanel");
            this.mFlowLayoutPanel.Controls.Add(this.mHLRCheckBox);
            this.mFlowLayoutPanel.Controls.Add(this.mHLRLabel);
            this.mFlowLayoutPanel.Controls.Add(this.mIntersectingEdgesCheckBox);
            this.mFlowLayoutPanel.Controls.Add(this.mSeparateLabel);
            this.mFlowLayoutPanel.Controls.Add(this.mContourLinesCheckBox);
            this.mFlowLayoutPanel.Controls.Add(this.mLinesFlowLayoutPanel);
            this.mFlowLayoutPanel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mFlowLayoutPanel.Name = "mFlowLayoutPanel";
            // 
            // mHLRCheckBox
            // 
            resources.ApplyResources(this.mHLRCheckBox, "mHLRCheckBox");
            this.mHLRCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mHLRCheckBox.Name = "mHLRCheckBox";
            this.mHLRCheckBox.UseVisualStyleBackColor = true;
            this.mHLRCheckBox.CheckedChanged += new System.EventHandler(this.mHLRCheckBox_CheckedChanged);
            // 
            // mHLRLabel
            // 
            resources.ApplyResources(this.mHLRLabel, "mHLRLabel");
            this.mHLRLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mHLRLabel.Name = "mHLRLabel";
            // 
            // mIntersectingEdgesCheckBox
            // 
            resources.ApplyResources(this.mIntersectingEdgesCheckBox, "mIntersectingEdgesCheckBox");
            this.mIntersectingEdgesCheckBox.Checked = true;
            this.mIntersectingEdgesCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mIntersectingEdgesCheckBox.Name = "mIntersectingEdgesCheckBox";
            this.mIntersectingEdgesCheckBox.UseVisualStyleBackColor = true;
            // 
            // mSeparateLabel
            // 
            resources.ApplyResources(this.mSeparateLabel, "mSeparateLabel");
            this.mSeparateLabel.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.mSeparateLabel.Name = "mSeparateLabel";
            this.mSeparateLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.mSeparateLabel_Paint);
            // 
            // mContourLinesCheckBox
            // 
            resources.ApplyResources(this.mContourLinesCheckBox, "mContourLinesCheckBox");
            this.mContourLinesCheckBox.Name = "mContourLinesCheckBox";
            this.mContourLinesCheckBox.UseVisualStyleBackColor = true;
            this.mContourLinesCheckBox.CheckedChanged += new System.EventHandler(this.mContourLinesCheckBox_CheckedChanged);
            // 
            // mLinesFlowLayoutPanel
            // 
            resources.ApplyResources(this.mLinesFlowLayoutPanel, "mLinesFlowLayoutPanel");
            this.mLinesFlowLayoutPanel.Controls.Add(this.mNumberOfLinesLabel);
            this.mLinesFlowLayoutPanel.Controls.Add(this.mLinesNumericUpDown);
            this.mLinesFlowLayoutPanel.Name = "mLinesFlowLayoutPanel";
            // 
            // mNumberOfLinesLabel
            // 
            resources.ApplyResources(this.mNumberOfLinesLabel, "mNumberOfLinesLabel");
            this.mNumberOfLinesLabel.Name = "mNumberOfLinesLabel";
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
            this.mLinesNumericUpDown.ValueChanged += new System.EventHandler(this.mLinesNumericUpDown_ValueChanged);
            // 
            // HLROptionPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mGroupBox);
            this.Name = "HLROptionPanel";
            this.mGroupBox.ResumeLayout(false);
            this.mGroupBox.PerformLayout();
            this.mFlowLayoutPanel.ResumeLayout(false);
            this.mFlowLayoutPanel.PerformLayout();
            this.mLinesFlowLayoutPanel.ResumeLayout(false);
            this.mLinesFlowLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mLinesNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}

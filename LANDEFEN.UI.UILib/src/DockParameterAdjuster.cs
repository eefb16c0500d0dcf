/*
 * A debug action toggles one modeless dialog whose four numeric fields edit the static
 * DockParameters values live. The static mAdjuster field holds the open dialog. The toggle either
 * creates and shows the dialog, owned by the application's top-level form, or closes it. OnClosed
 * clears the field, so a dialog the user closed can be reopened. The constructor loads the current
 * parameter values into the fields, and each field's ValueChanged handler writes its value
 * straight back to DockParameters.
 */
using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// A simple dialog to adjust the constant values of dock parameters
    /// </summary>
    internal class DockParameterAdjuster : SmartForm
    {
        /// <summary>
        /// Holds the dialog while it is shown and is null otherwise; the static toggle and OnClosed
        /// both read and reset it.
        /// </summary>
        private static DockParameterAdjuster mAdjuster;

        private System.ComponentModel.IContainer components;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private NumericUpDown mWidthNumericUpDown;
        private NumericUpDown mHeightNumericUpDown;
        private NumericUpDown mSpaceNumericUpDown;
        private NumericUpDown mDistNumericUpDown;

        [LANDEFEN.CoreApi.ActionDesc(ID = "Action.Palettes.DockParameterAdjuster", UIName = "Dock parameter adjuster", Description = "Toggle a form for adjusting the dock parameters", CategoryID = "Category.Actions.Debug")]
        public static void ToggleDockParameterAdjuster()
        {
            if (mAdjuster == null)
            {
                mAdjuster = new DockParameterAdjuster();
                mAdjuster.Show(AppApi.App.TopLevelForm);
            }
            else
            {
                // Close leads to OnClosed, which also sets the field to null, so the assignment
                // below leaves it in the same state.
                mAdjuster.Close();
                mAdjuster = null;
            }
        }

        /// <summary>
        /// Setting Value throws if a parameter lies outside the control's range, 0 to
        /// int.MaxValue. Each assignment also raises ValueChanged, which writes the same value back.
        /// </summary>
        public DockParameterAdjuster()
        {
            InitializeComponent();
            // NumericUpDown's default Maximum is 100, so it is raised before any Value is
            // assigned; otherwise any parameter above 100 would be rejected.
            this.mWidthNumericUpDown.Maximum = int.MaxValue;
            this.mHeightNumericUpDown.Maximum = int.MaxValue;
            this.mSpaceNumericUpDown.Maximum = int.MaxValue;
            this.mDistNumericUpDown.Maximum = int.MaxValue;
            this.mWidthNumericUpDown.Value = DockParameters.DockAreaWidth;
            this.mHeightNumericUpDown.Value = DockParameters.DockAreaHeight;
            this.mSpaceNumericUpDown.Value = DockParameters.DockAreaVerticalSpace;
            this.mDistNumericUpDown.Value = DockParameters.MagnetismDistance;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Clearing the instance here lets the toggle create a new dialog after the user closes
            // this one directly.
            mAdjuster = null;
        }

        /// <summary>
        /// Changes apply to DockParameters at once; nothing is saved or undone on close.
        /// </summary>
        private void mWidthNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            // With the default zero decimal places and a range of 0 to int.MaxValue, the decimal
            // value always fits the int cast.
            DockParameters.DockAreaWidth = (int)this.mWidthNumericUpDown.Value;
        }

        private void mHeightNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            DockParameters.DockAreaHeight = (int)this.mHeightNumericUpDown.Value;
        }

        private void mSpaceNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            DockParameters.DockAreaVerticalSpace = (int)this.mSpaceNumericUpDown.Value;
        }

        private void mDistNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            DockParameters.MagnetismDistance= (int)this.mDistNumericUpDown.Value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ValueChanged handlers are attached here, before the constructor assigns the initial
        /// values, which is why those assignments already reach DockParameters.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.mWidthNumericUpDown = new NumericUpDown();
            this.mHeightNumericUpDown = new NumericUpDown();
            this.mSpaceNumericUpDown = new NumericUpDown();
            this.mDistNumericUpDown = new NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.mWidthNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHeightNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSpaceNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mDistNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Dock Area Width:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 33);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(95, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Dock Area Height:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(133, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Dock Area Vertical Space:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 80);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(106, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Magnetism Distance:";
            // 
            // mWidthNumericUpDown
            // 
            this.mWidthNumericUpDown.Location = new System.Drawing.Point(179, 7);
            this.mWidthNumericUpDown.Name = "mWidthNumericUpDown";
            this.mWidthNumericUpDown.Size = new System.Drawing.Size(85, 20);
            this.mWidthNumericUpDown.TabIndex = 4;
            this.mWidthNumericUpDown.ValueChanged += new EventHandler(this.mWidthNumericUpDown_ValueChanged);
            // 
            // mHeightNumericUpDown
            // 
            this.mHeightNumericUpDown.Location = new System.Drawing.Point(179, 31);
            this.mHeightNumericUpDown.Name = "mHeightNumericUpDown";
            this.mHeightNumericUpDown.Size = new System.Drawing.Size(85, 20);
            this.mHeightNumericUpDown.TabIndex = 5;
            this.mHeightNumericUpDown.ValueChanged += new EventHandler(this.mHeightNumericUpDown_ValueChanged);
            // 
            // mSpaceNumericUpDown
            // 
            this.mSpaceNumericUpDown.Location = new System.Drawing.Point(179, 54);
            this.mSpaceNumericUpDown.Name = "mSpaceNumericUpDown";
            this.mSpaceNumericUpDown.Size = new System.Drawing.Size(85, 20);
            this.mSpaceNumericUpDown.TabIndex = 6;
            this.mSpaceNumericUpDown.ValueChanged += new EventHandler(this.mSpaceNumericUpDown_ValueChanged);
            // 
            // mDistNumericUpDown
            // 
            this.mDistNumericUpDown.Location = new System.Drawing.Point(179, 78);
            this.mDistNumericUpDown.Name = "mDistNumericUpDown";
            this.mDistNumericUpDown.Size = new System.Drawing.Size(85, 20);
            this.mDistNumericUpDown.TabIndex = 7;
            this.mDistNumericUpDown.ValueChanged += new EventHandler(this.mDistNumericUpDown_ValueChanged);
            // 
            // DockParameterAdjuster
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(322, 266);
            this.Controls.Add(this.mDistNumericUpDown);
            this.Controls.Add(this.mSpaceNumericUpDown);
            this.Controls.Add(this.mHeightNumericUpDown);
            this.Controls.Add(this.mWidthNumericUpDown);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "DockParameterAdjuster";
            this.Text = "DockParameterAdjuster";
            ((System.ComponentModel.ISupportInitialize)(this.mWidthNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHeightNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSpaceNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mDistNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

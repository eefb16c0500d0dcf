/*
 * Small fixed dialog whose track bar, limited to 40 through 100, sets the Opacity of the form
 * passed in. The form updates live as the thumb moves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
	public class OpacitySlider : Form
	{
        private Form mForm;
        private System.Windows.Forms.TrackBar mSlider;
        private System.ComponentModel.Container components = null;

		public OpacitySlider(Form f)
		{
            mForm = f;

			InitializeComponent();
			// Rounds opacity to the nearest percent: 0.756 becomes 76.1 and then 76. It is set
			// before subscribing, so this starting value is not written back to the form.
			mSlider.Value = (int)(100.0 * f.Opacity + 0.5);
            mSlider.ValueChanged += new EventHandler(ValueChangedHandler);
			StartPosition = FormStartPosition.CenterScreen;
        }

        void ValueChangedHandler(object sender, EventArgs e)
        {
            // A value of 55 gives opacity 0.55.
            mForm.Opacity = (double)(mSlider.Value / 100.0f);
        }



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpacitySlider));
            this.mSlider = new System.Windows.Forms.TrackBar();
            ((System.ComponentModel.ISupportInitialize)(this.mSlider)).BeginInit();
            this.SuspendLayout();
            // 
            // mSlider
            // 
            resources.ApplyResources(this.mSlider, "mSlider");
            this.mSlider.Maximum = 100;
            this.mSlider.Minimum = 40;
            this.mSlider.Name = "mSlider";
            this.mSlider.TickFrequency = 5;
            this.mSlider.Value = 40;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mSlider);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpacitySlider";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.mSlider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
    }
}

using System.ComponentModel;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
	partial class BalloonForm
	{
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BalloonForm));
            this.SuspendLayout();
            // 
            // BalloonForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "BalloonForm";
            this.ResumeLayout(false);
		}
	}
}

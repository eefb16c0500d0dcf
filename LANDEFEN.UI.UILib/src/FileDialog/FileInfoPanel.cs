/*
 * Shows an image in a group box and can host one caller-supplied control docked along the bottom
 * edge. Setting OptionPanel swaps that control in and out of Controls. Disposal clears the image
 * and detaches the hosted control before the base control disposes.
 */
#region
using System.Windows.Forms;
using System.Drawing;
#endregion
namespace LANDEFEN.UI.UILib.FileDialog
{
	/// <summary>
	/// Summary description for FileInfoPanel.
	/// </summary>
	public class FileInfoPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox mPreviewGroup;
		private System.Windows.Forms.PictureBox mPreviewBox;
	
		private System.Windows.Forms.Control mOptionPanel=null;
		
		public FileInfoPanel()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaching the option control first keeps it out of the base disposal of child
				// controls, so it stays usable by whoever supplied it.
				ClearPanel();
			}
			base.Dispose( disposing );
		}

		#region Methods

		public Image Preview
		{
			get{return mPreviewBox.Image;}
			set
			{
				if(mPreviewBox.Image !=null){
					mPreviewBox.Image =null;
				}
				mPreviewBox.Image = value;
			}
		}

		public Control OptionPanel
		{
			get{return mOptionPanel;}
			set
			{
				if (mOptionPanel !=null){
					this.Controls.Remove(mOptionPanel);
				}
				mOptionPanel = value;
				// Assigning null leaves no option control hosted.
				if(mOptionPanel !=null){
					this.Controls.Add(mOptionPanel);
					mOptionPanel.Dock = DockStyle.Bottom;
				}
			}
		}


		#endregion Methods


		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileInfoPanel));
			this.mPreviewGroup = new System.Windows.Forms.GroupBox();
			this.mPreviewBox = new System.Windows.Forms.PictureBox();
			this.mPreviewGroup.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mPreviewBox)).BeginInit();
			this.SuspendLayout();
			// 
			// mPreviewGroup
			// 
			this.mPreviewGroup.Controls.Add(this.mPreviewBox);
			resources.ApplyResources(this.mPreviewGroup, "mPreviewGroup");
			this.mPreviewGroup.Name = "mPreviewGroup";
			this.mPreviewGroup.TabStop = false;
			// 
			// mPreviewBox
			// 
			resources.ApplyResources(this.mPreviewBox, "mPreviewBox");
			this.mPreviewBox.ErrorImage = null;
			this.mPreviewBox.Name = "mPreviewBox";
			this.mPreviewBox.TabStop = false;
			// 
			// FileInfoPanel
			// 
			this.Controls.Add(this.mPreviewGroup);
			this.Name = "FileInfoPanel";
			resources.ApplyResources(this, "$this");
			this.mPreviewGroup.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mPreviewBox)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		// Private methods
		private void ClearPanel()
		{
			if(mPreviewBox.Image != null)
			{
				mPreviewBox.Image = null;
				
			}
			if(mOptionPanel !=null){
				this.Controls.Remove(mOptionPanel);
			}
		}
	}
}

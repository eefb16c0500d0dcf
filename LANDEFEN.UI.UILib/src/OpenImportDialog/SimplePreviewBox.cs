/*
 * Preview box that shows an image in a white picture box placed in front of the base box's shadow
 * panel. The picture box is kept two pixels smaller than the box on every resize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.Display;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    public class SimplePreviewBox : APreviewBox
    {

        public SimplePreviewBox()
        {
            // Runs after the base constructor has built the shadow panel and adds the picture box
            // on top of it.
            InitializeComponent();
        }

        #region Components

        private System.Windows.Forms.PictureBox mPictureBox;

        #region Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LANDEFEN.UI.UILib.OpenImportDialog.SimplePreviewBox));
            this.mPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.mPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mPictureBox
            // 
            this.mPictureBox.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.mPictureBox, "mPictureBox");
            this.mPictureBox.Name = "mPictureBox";
            this.mPictureBox.TabStop = false;
            // 
            // SimplePreviewBox
            // 
            this.Controls.Add(this.mPictureBox);
            this.Name = "SimplePreviewBox";
            this.Resize += new System.EventHandler(this.SimplePreviewBox_Resize);
            this.Controls.SetChildIndex(this.mPictureBox, 0);
            ((System.ComponentModel.ISupportInitialize)(this.mPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion


        #region Override
        void SimplePreviewBox_Resize(object sender, System.EventArgs e)
        {
            mPictureBox.Width = Width - 2;
            mPictureBox.Height = Height - 2;
        }
        #endregion

        #region Preview

        public Image Preview
        {
            get
            {
                return mPictureBox.Image;
            }
            set
            {
                mPictureBox.Image = value;
            }
        }

        #endregion
        #region Function

        public override void SetPreview(IPreviewable previewable)
        {
            // Replaces the shown image with the previewable's Preview; a null previewable throws.
            mPictureBox.Image = previewable.Preview;
        }
        #endregion
    }
}

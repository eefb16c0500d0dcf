/*
 * Light grey base preview control whose shadow panel follows its size. It also has an empty
 * virtual SetPreview that derived boxes override to display an IPreviewable.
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
    public class APreviewBox : V12Control
    {
        #region Contents

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.Panel mShadowPanel;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LANDEFEN.UI.UILib.OpenImportDialog.APreviewBox));
            this.mShadowPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // mShadowPanel
            // 
            this.mShadowPanel.BackColor = System.Drawing.SystemColors.ButtonShadow;
            resources.ApplyResources(this.mShadowPanel, "mShadowPanel");
            this.mShadowPanel.Name = "mShadowPanel";
            // 
            // APreviewBox
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(235)))), ((int)(((byte)(235)))));
            this.Controls.Add(this.mShadowPanel);
            this.Name = "APreviewBox";
            this.Resize += new System.EventHandler(this.APreviewBox_Resize);
            this.ResumeLayout(false);
        }
        #endregion

        #endregion

        #region Constructions, Destructions

        public APreviewBox()
        {
            // Builds the shadow panel from resources and hooks up the resize handler.
            InitializeComponent();
        }

        #endregion

        #region User Actions

        void APreviewBox_Resize(object sender, System.EventArgs e)
        {
            // Keeps the shadow panel two pixels smaller than the box in each direction; for
            // example, a 120x90 box gives a 118x88 panel.
            mShadowPanel.Width = Width - 2;
            mShadowPanel.Height = Height - 2;
        }

        #endregion

        #region Function

        /// <summary>
        /// The base ignores the previewable; derived boxes override this method to show it.
        /// </summary>
        public virtual void SetPreview(IPreviewable previewable)
        {
        }

        #endregion

    }
}

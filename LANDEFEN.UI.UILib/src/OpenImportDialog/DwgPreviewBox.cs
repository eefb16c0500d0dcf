using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxDWGTHUMBNAILLib;

namespace LANDEFEN.UI.UILib.OpenImportDialog
{
    /// <summary>
    /// Represents a <see cref="APreviewBox"/> that works exclusively with .dwg files.
    /// To instantiate the control in the Visual Studio designer, drop a <see cref="DwgPreviewBox"/>,
    /// which is placed under the "Controls" category on the Toolbox, onto the designer.    
    /// </summary>
    public class DwgPreviewBox : APreviewBox
    {
        #region Private members
        /// <summary>
        /// Handles rendering a Dwg drawing
        /// </summary>
        private AxDwgThumbnail mAxDwgThumbnail;
        /// <summary>
        /// Displays a raster image
        /// </summary>
        private PictureBox mPreviewBox;
        /// <summary>
        /// The fully-qualified filename of the previewed Dwg drawing
        /// </summary>
        private string mFileName;
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public DwgPreviewBox()
            : this(string.Empty)
        {
        }


        /// <summary>
        /// Non-default constructor
        /// </summary>
        /// <param name="fileName">a Dwg drawing's fully-qualified filename</param>
        public DwgPreviewBox(string fileName)
        {
            this.InitializeComponent();
            //Fixes bug where "System.Windows.Forms.Label, Customize:True" is drawn
            //in its radio button next to the lable indicated that the control has been
            //placed into the collection ("collects" its handle!?).
            IntPtr aHandle = this.Handle;  
            this.mAxDwgThumbnail.HasFocusRect = false;
            this.mAxDwgThumbnail.BitmapBackColor = Color.White;
            this.mAxDwgThumbnail.BackColor = Color.White;
            this.mAxDwgThumbnail.BorderStyle = 0;//no border
            // Kept hidden; the PictureBox shows its Picture instead.
            this.mAxDwgThumbnail.Visible = false;
            // The file is not loaded here; SetPreview loads mFileName later.
            this.mFileName = fileName;
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the a file name of a Dwg drawing that is obtained using the <see cref="FileExplorerDialog"/> class as a value for this property.
        /// </summary>
        public string DwgFilename
        {
            get
            {
                // Reflects the thumbnail control, which SetPreview clears on failure while
                // mFileName keeps the old name.
                return mAxDwgThumbnail.DwgFileName;
            }
            set
            {
                mAxDwgThumbnail.DwgFileName = null;
                mAxDwgThumbnail.DwgFileName = value;
                this.mFileName = value;
                // Read after the new file name is assigned, so the image shown belongs to value.
                this.mPreviewBox.Image = this.mAxDwgThumbnail.Picture;
            }
        }

        /// <summary>
        /// Gets an image representing a drawing preview.
        /// </summary>
        public Image Preview
        {
            get
            {
                return this.mPreviewBox.Image;
            }
        }
        #endregion

        #region Irregular methods

        /// <summary>
        /// Initializes control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DwgPreviewBox));
            this.mAxDwgThumbnail = new AxDWGTHUMBNAILLib.AxDwgThumbnail();
            this.mPreviewBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.mAxDwgThumbnail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mPreviewBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mAxDwgThumbnail
            // 
            resources.ApplyResources(this.mAxDwgThumbnail, "mAxDwgThumbnail");
            this.mAxDwgThumbnail.Name = "mAxDwgThumbnail";
            this.mAxDwgThumbnail.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mAxDwgThumbnail.OcxState")));
            // 
            // mPreviewBox
            // 
            this.mPreviewBox.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.mPreviewBox, "mPreviewBox");
            this.mPreviewBox.Name = "mPreviewBox";
            this.mPreviewBox.TabStop = false;
            // 
            // DwgPreviewBox
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mPreviewBox);
            this.Controls.Add(this.mAxDwgThumbnail);
            this.Name = "DwgPreviewBox";
            this.Resize += new System.EventHandler(this.DwgPreviewBox_Resize);
            this.Controls.SetChildIndex(this.mAxDwgThumbnail, 0);
            this.Controls.SetChildIndex(this.mPreviewBox, 0);
            ((System.ComponentModel.ISupportInitialize)(this.mAxDwgThumbnail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mPreviewBox)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Handles the resizing of the actively viewable portion of the control i.e. the portion with a preview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DwgPreviewBox_Resize(object sender, System.EventArgs e)
        {
            // Both children are kept 2 pixels narrower and shorter than the control.
            this.mAxDwgThumbnail.Width = this.Width - 2;
            this.mAxDwgThumbnail.Height = this.Height - 2;
            this.mPreviewBox.Width = this.Width - 2;
            this.mPreviewBox.Height = this.Height - 2;
        }
        #endregion

        #region Overriden methods

        /// <summary>
        /// Sets the preview
        /// </summary>
        public override void SetPreview(IPreviewable previewable)
        {
            // Loads mFileName, the name last given to the constructor or DwgFilename. Any
            // exception clears the control's file name and leaves the previous image in the
            // PictureBox, since its assignment is skipped.
            try
            {
                this.mAxDwgThumbnail.DwgFileName = mFileName;
                this.mPreviewBox.Image = this.mAxDwgThumbnail.Picture;
            }
            catch (Exception)
            {
                this.mAxDwgThumbnail.DwgFileName = string.Empty;
            }
        }
        #endregion
    }
}

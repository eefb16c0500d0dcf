using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    /// Dialog to add places item.
    /// </summary>
    public class AddPlacesItemDialog : Form
    {
        #region Fields

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label mNameLabel;
        private System.Windows.Forms.Label mPathLabel;
        private System.Windows.Forms.TextBox mNameTextBox;
        private System.Windows.Forms.TextBox mPathTextBox;
        private System.Windows.Forms.Button mBrowseButton;
        private System.Windows.Forms.Button mOkButton;
        private System.Windows.Forms.Button mCancelButton;
        private String mName;
        private String mPath;

        #endregion

        #region Protected Methods

        /// <summary>
        /// disposes the form
        /// </summary>
        /// <param name="disposing">true to dispose, false to not</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddPlacesItemDialog));
            this.mNameLabel = new System.Windows.Forms.Label();
            this.mPathLabel = new System.Windows.Forms.Label();
            this.mNameTextBox = new System.Windows.Forms.TextBox();
            this.mPathTextBox = new System.Windows.Forms.TextBox();
            this.mBrowseButton = new System.Windows.Forms.Button();
            this.mOkButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // mNameLabel
            // 
            resources.ApplyResources(this.mNameLabel, "mNameLabel");
            this.mNameLabel.Name = "mNameLabel";
            // 
            // mPathLabel
            // 
            resources.ApplyResources(this.mPathLabel, "mPathLabel");
            this.mPathLabel.Name = "mPathLabel";
            // 
            // mNameTextBox
            // 
            resources.ApplyResources(this.mNameTextBox, "mNameTextBox");
            this.mNameTextBox.Name = "mNameTextBox";
            this.mNameTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NameTextBox_KeyPress);
            // 
            // mPathTextBox
            // 
            resources.ApplyResources(this.mPathTextBox, "mPathTextBox");
            this.mPathTextBox.Name = "mPathTextBox";
            // 
            // mBrowseButton
            // 
            resources.ApplyResources(this.mBrowseButton, "mBrowseButton");
            this.mBrowseButton.Name = "mBrowseButton";
            this.mBrowseButton.UseCompatibleTextRendering = true;
            this.mBrowseButton.UseVisualStyleBackColor = true;
            this.mBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // mOkButton
            // 
            resources.ApplyResources(this.mOkButton, "mOkButton");
            this.mOkButton.Name = "mOkButton";
            this.mOkButton.UseVisualStyleBackColor = true;
            this.mOkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // mCancelButton
            // 
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // AddPlacesItemDialog
            // 
            this.AcceptButton = this.mOkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOkButton);
            this.Controls.Add(this.mBrowseButton);
            this.Controls.Add(this.mPathTextBox);
            this.Controls.Add(this.mNameTextBox);
            this.Controls.Add(this.mPathLabel);
            this.Controls.Add(this.mNameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddPlacesItemDialog";
            this.Load += new System.EventHandler(this.AddPlacesItemDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Events
 
        /// <summary>
        /// Invoked when add places item diaglog is loaded.
        /// </summary>
        /// <param name="sender">Object that called this method.</param>
        /// <param name="e">Arguments for this method.</param>
        private void AddPlacesItemDialog_Load(object sender, System.EventArgs e)
        {
            // Takes the icon of the top-level form when one exists; otherwise the form keeps its
            // own.
            this.ShowIcon = true;
            if (CustomControlDefaults.Manager.TopLevelForm != null)
            {
                this.Icon = CustomControlDefaults.Manager.TopLevelForm.Icon;
            }

            // Shows the name and path given to the constructor, which are not put into the text
            // boxes until load.
            this.UpdateUI();
        }

        /// <summary>
        /// Invoked when the button is clicked.
        /// </summary>
        /// <param name="sender">Object that called this method.</param>
        /// <param name="e">Arguments for this method.</param>
        private void BrowseButton_Click(object sender, System.EventArgs e)
        {
            // display folder browser dialog.
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            folderBrowserDialog.Description = StringTable.FolderBrowserDesc;
            folderBrowserDialog.ShowNewFolderButton = false;

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // The name defaults to the folder's last segment and replaces any typed name; for
                // a drive root it comes back empty.
                mName = Path.GetFileName(folderBrowserDialog.SelectedPath);
                mPath = folderBrowserDialog.SelectedPath;
                this.UpdateUI();
            }
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        private void UpdateUI()
        {
            this.mNameTextBox.Text = mName;
            this.mPathTextBox.Text = mPath;
        }

        /// <summary>
        /// Invoked when user pressed text box.
        /// </summary>
        /// <param name="sender">Object that called this method.</param>
        /// <param name="e">Arguments for this method.</param>
        private void NameTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Only typed characters pass through this handler; a rejected key is swallowed.
            if(e.KeyChar == '<' || e.KeyChar == '>')
            {
                CustomControls.V12MessageBox.Show(String.Format(StringTable.NameWarning, @"> < \ / "" """, ","), StringTable.NameWarningTitle);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Invoked when Ok button is pressed.
        /// </summary>
        /// <param name="sender">Object that called this method.</param>
        /// <param name="e">Arguments for this method.</param>
        private void OkButton_Click(object sender, System.EventArgs e)
        {
            // Values are trimmed and stored before the path check, so they are kept even if the
            // check fails.
            mName = this.mNameTextBox.Text.Trim();
            mPath = this.mPathTextBox.Text.Trim();

            // Without a result the dialog stays open, since the OK button has no DialogResult of
            // its own.
            if(!Directory.Exists(mPath))
            {
                V12MessageBox.Show(StringTable.InvalidPathWarning, StringTable.NameWarningTitle);
                return;
            }

            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// initializes a new instance of the AddPlacesItemDialog class
        /// </summary>
        public AddPlacesItemDialog()
            : this(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AddPlacesItemDialog class.
        /// </summary>
        /// <param name="name">name of the place item.</param>
        /// <param name="path">path to the location of the place item.</param>
        public AddPlacesItemDialog(string name, string path)
        {
            // Fields set after InitializeComponent only reach the text boxes in the Load handler.
            this.InitializeComponent();
            mName = name;
            mPath = path;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the PlaceName
        /// </summary>
        public string PlaceName
        {
            get
            {
                return mName;
            }

            set
            {
                mName = value;
            }
        }

        /// <summary>
        /// Gets and sets the PlacePath
        /// </summary>
        public string PlacePath
        {
            get
            {
                return mPath;
            }

            set
            {
                mPath = value;
            }
        }

        #endregion

    }
}

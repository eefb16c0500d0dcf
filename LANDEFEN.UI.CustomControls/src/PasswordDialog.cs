/*
 * Modal password prompt built on V12Form, with a message label, a masked text box and OK/Cancel
 * buttons laid out by nested table panels from localized resources. OK copies the text into
 * Password, sets DialogResult to OK and clears the box, so the same instance can be shown again
 * with Message set to PasswordTryAgainMessage. Cancel and Escape return Cancel. The OK button is
 * disabled whenever the box becomes empty.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls {

	public class PasswordDialog : V12Form {

		#region Constructor --------------------------------------------------

		public PasswordDialog(string title)	: base() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Fonts are set after InitializeComponent, so they override whatever the resources
			// applied.
			mMessageLabel.Font = CustomControlDefaults.GetUIFont(9.0f, FontStyle.Italic);

			Font						= CustomControlDefaults.GetUIFont(7.8f, FontStyle.Regular);

			mPasswordTextBox.Font		= CustomControlDefaults.DefaultUIFont;
			mPasswordLabel.Font			= CustomControlDefaults.DefaultUIFont;
			mOKButton.Font				= CustomControlDefaults.DefaultUIFont;
			mCancelButton.Font			= CustomControlDefaults.DefaultUIFont;

			Text						= title;
			// A newline is passed as format argument {0} of the localized message.
			mMessageLabel.Text			= String.Format(StringTable.PasswordProtectedMessage, "\n");
		}

		#endregion
		// ----------------------------------------------------------------------



		#region Dispose -------------------------------------------------------

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}

			base.Dispose( disposing );
		}
		#endregion
		// ----------------------------------------------------------------------


		#region Windows Form Designer generated code -------------------------

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Set only by the OK handler or the Password setter. The text box is cleared on OK, so
		/// after that this field is the only copy of the entry.
		/// </summary>
		string mPassword;

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordDialog));
			this.mTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mPasswordTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mPasswordTextBox = new System.Windows.Forms.TextBox();
			this.mPasswordLabel = new System.Windows.Forms.Label();
			this.mButtonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.mOKButton = new System.Windows.Forms.Button();
			this.mCancelButton = new System.Windows.Forms.Button();
			this.mMessageLabel = new System.Windows.Forms.Label();
			this.mTableLayoutPanel.SuspendLayout();
			this.mPasswordTableLayoutPanel.SuspendLayout();
			this.mButtonTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mTableLayoutPanel
			// 
			resources.ApplyResources(this.mTableLayoutPanel, "mTableLayoutPanel");
			this.mTableLayoutPanel.Controls.Add(this.mPasswordTableLayoutPanel, 0, 1);
			this.mTableLayoutPanel.Controls.Add(this.mButtonTableLayoutPanel, 0, 2);
			this.mTableLayoutPanel.Controls.Add(this.mMessageLabel, 0, 0);
			this.mTableLayoutPanel.Name = "mTableLayoutPanel";
			// 
			// mPasswordTableLayoutPanel
			// 
			resources.ApplyResources(this.mPasswordTableLayoutPanel, "mPasswordTableLayoutPanel");
			this.mPasswordTableLayoutPanel.Controls.Add(this.mPasswordTextBox, 1, 0);
			this.mPasswordTableLayoutPanel.Controls.Add(this.mPasswordLabel, 0, 0);
			this.mPasswordTableLayoutPanel.Name = "mPasswordTableLayoutPanel";
			// 
			// mPasswordTextBox
			// 
			this.mPasswordTextBox.AcceptsTab = true;
			resources.ApplyResources(this.mPasswordTextBox, "mPasswordTextBox");
			this.mPasswordTextBox.Name = "mPasswordTextBox";
			this.mPasswordTextBox.UseSystemPasswordChar = true;
			this.mPasswordTextBox.TextChanged += new System.EventHandler(this.PasswordTextBoxTextChanged);
			// 
			// mPasswordLabel
			// 
			resources.ApplyResources(this.mPasswordLabel, "mPasswordLabel");
			this.mPasswordLabel.Name = "mPasswordLabel";
			// 
			// mButtonTableLayoutPanel
			// 
			resources.ApplyResources(this.mButtonTableLayoutPanel, "mButtonTableLayoutPanel");
			this.mButtonTableLayoutPanel.Controls.Add(this.mOKButton, 0, 0);
			this.mButtonTableLayoutPanel.Controls.Add(this.mCancelButton, 1, 0);
			this.mButtonTableLayoutPanel.Name = "mButtonTableLayoutPanel";
			// 
			// mOKButton
			// 
			this.mOKButton.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			resources.ApplyResources(this.mOKButton, "mOKButton");
			this.mOKButton.Name = "mOKButton";
			this.mOKButton.UseVisualStyleBackColor = true;
			this.mOKButton.Click += new System.EventHandler(this.ClickOKBotton);
			// 
			// mCancelButton
			// 
			resources.ApplyResources(this.mCancelButton, "mCancelButton");
			this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelButton.Name = "mCancelButton";
			this.mCancelButton.UseVisualStyleBackColor = true;
			// 
			// mMessageLabel
			// 
			resources.ApplyResources(this.mMessageLabel, "mMessageLabel");
			this.mMessageLabel.Name = "mMessageLabel";
			// 
			// PasswordDialog
			// 
			this.AcceptButton = this.mOKButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(235)))), ((int)(((byte)(235)))));
			this.CancelButton = this.mCancelButton;
			this.Controls.Add(this.mTableLayoutPanel);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordDialog";
			this.mTableLayoutPanel.ResumeLayout(false);
			this.mTableLayoutPanel.PerformLayout();
			this.mPasswordTableLayoutPanel.ResumeLayout(false);
			this.mPasswordTableLayoutPanel.PerformLayout();
			this.mButtonTableLayoutPanel.ResumeLayout(false);
			this.mButtonTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.TableLayoutPanel mTableLayoutPanel;
		private System.Windows.Forms.TableLayoutPanel mPasswordTableLayoutPanel;
		private System.Windows.Forms.TextBox mPasswordTextBox;
		private System.Windows.Forms.Label mPasswordLabel;
		private System.Windows.Forms.TableLayoutPanel mButtonTableLayoutPanel;
		private System.Windows.Forms.Button mCancelButton;
		private System.Windows.Forms.Button mOKButton;
		private System.Windows.Forms.Label mMessageLabel;
		#endregion
		// ----------------------------------------------------------------------



		#region Properties ---------------------------------------------------

		public static string PasswordTryAgainMessage {
			get { return StringTable.PasswordTryAgainMessage; }
		}

		public string Message {
			get {
				return mMessageLabel.Text;
			}
			set {
				mMessageLabel.Text = value;
			}
		}

		public string Password {
			get {
				return mPassword;
			}
			set {
				mPassword = value;
			}
		}

		public string Title {
			get {
				return Text;
			}
			set {
				Text = value;
			}
		}

		#endregion
		// ----------------------------------------------------------------------



		#region Event handler ------------------------------------------------

		private void ClickOKBotton(object sender, EventArgs e) {
			// The text is read before the box is cleared; clearing fires TextChanged, which
			// disables OK for the next showing.
			mPassword = mPasswordTextBox.Text;
			DialogResult = DialogResult.OK;
			mPasswordTextBox.Text = "";
			mPasswordTextBox.Focus();
		}


		private void PasswordTextBoxTextChanged(object sender, EventArgs e) {
			if (mPasswordTextBox.Text == "") {
				mOKButton.Enabled = false;
			} else {
				mOKButton.Enabled = true;
			}
		}

		#endregion
		// ----------------------------------------------------------------------

		private const string kHelpTopicID = "DWFPasswordDialog";

		/// <summary>
		/// Opens the help topic only when the help file exists in the application's help folder.
		/// Handled is set only in that case, and the base handler runs either way.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			string helpFile = AppDomain.CurrentDomain.BaseDirectory + @"help\impr_ug.chm";
			if (File.Exists(helpFile))
			{
				Help.ShowHelp(this, @"file://"+helpFile, kHelpTopicID + ".htm");
				hevent.Handled = true;
			}
			
			base.OnHelpRequested(hevent);
		}
	}
}

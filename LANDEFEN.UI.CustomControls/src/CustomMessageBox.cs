/*
 * Fixed-size dialog that shows a read-only message with one OK button, which closes it. Message
 * and Caption are write-only setters for the text and the window title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public partial class CustomMessageBox : SmartForm
    {
        public CustomMessageBox()
        {
            InitializeComponent();
            this.Icon = CustomControlDefaults.TopLevelForm.Icon;
            this.mTextBox.BackColor = this.BackColor;
        }

        public string Message
        {
            set
            {
                // Bare \n becomes \r\n so the text box breaks lines.
                this.mTextBox.Text = value.Replace("\n", "\r\n");
            }
        }

        public string Caption
        {
            set
            {
                base.Text = value;
            }
        }

        private void mOKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}

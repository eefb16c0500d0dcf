/*
 * Dialog for renaming a user-defined color book. The caller passes the current name to
 * SetOriginalName before showing it, then reads IsOKButton and NewColorBookName after it closes.
 * OK runs CheckName on the text box. A valid name is stored, the OK flag is set and the form
 * closes. An invalid one shows a warning and leaves the dialog open for another try. Cancel closes
 * the form and leaves the flag false.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// A form that allows the user to change the name of user defined color book.
    /// </summary>
    public partial class RenameUserDefinedColorBookDialog : SmartForm
    {
        /// <summary>
        /// One message serves for a clash with a predefined book and for a clash with another
        /// user-defined book.
        /// </summary>
        static readonly string msDuplicateNameWarning = StringTable.DuplcatePredefinedBookWarning;
        static readonly string msEmptyNameWarning = StringTable.BlankColorBookNameWarning;
        static readonly string msWarningTitle = StringTable.WarningTitle;

        const string kHelpTopicID = "RenameColorBookDialog";

        private string mNewColorBookName;
        /// <summary>
        /// Stays false unless OK passes validation, so closing by Cancel, Escape or the control box
        /// leaves it false.
        /// </summary>
        private bool mIsOKButton;
        /// <summary>
        /// CheckName writes this only when it returns false, and OKButtonClick shows it right away.
        /// </summary>
        private string mWarningString;
        private string mOriginalName;

        /// <summary>
        /// Gets the color book name to be changed.
        /// </summary>
        public string NewColorBookName
        {
            get
            {
                return mNewColorBookName;
            }
        }

        /// <summary>
        /// Gets whether the use press "OK".
        /// </summary>
        public bool IsOKButton
        {
            get
            {
                return mIsOKButton;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public RenameUserDefinedColorBookDialog()
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;

            mOKButton.Click += new EventHandler(OKButtonClick);
            mCancelButton.Click += new EventHandler(CancelButtonClick);
        }

        /// <summary>
        /// Set the original name of the color book.
        /// </summary>
        /// <param name="originalName"></param>
        public void SetOriginalName(string originalName)
        {
            // Until this is called mOriginalName is null, so the unchanged-name shortcut in
            // CheckName cannot match.
            mNewColorBookNameTextBox.Text = originalName;
            mOriginalName = originalName;
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Asks the help action to open this dialog's topic and marks the request handled
            // before passing it to the base.
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[] { kHelpTopicID });
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }

        void OKButtonClick(object sender, EventArgs e)
        {
            string name = mNewColorBookNameTextBox.Text;
            if (CheckName(name))
            {
                mNewColorBookName = mNewColorBookNameTextBox.Text;
                mIsOKButton = true;
                Close();
            }
            else
            {
                V12MessageBox.Show(mWarningString, msWarningTitle);
            }
        }

        void CancelButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        bool CheckName(string name)
        {
            // Keeping the current name is accepted before the duplicate search, which would
            // otherwise reject it because that name is already in the user-defined list.
            if (name == mOriginalName)
            {
                return true;
            }
            // Trim is used only for the blank test. The name is stored and compared untrimmed, so
            // " Reds" does not match "Reds".
            if (name.Trim() == string.Empty)
            {
                mWarningString = msEmptyNameWarning;
                return false;
            }
            // String == is ordinal and case-sensitive, so "reds" does not clash with "Reds".
            foreach (ColorBook book in ColorForm.Document.PredefinedColorBooks)
            {
                if (book.Name == name)
                {
                    mWarningString = msDuplicateNameWarning;
                    return false;
                }
            }
            foreach (ColorBook book in ColorForm.Document.UserDefinedColorBooks)
            {
                if (book.Name == name)
                {
                    mWarningString = msDuplicateNameWarning;
                    return false;
                }
            }
            return true;
        }

    }
}

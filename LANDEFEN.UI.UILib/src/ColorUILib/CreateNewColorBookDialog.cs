/*
 * A dialog that collects a name for a new color book and the existing book it should start from.
 * The constructor reads the predefined and user-defined book lists from ColorForm.Document,
 * prefills the name box, wires the button handlers and makes the source combo box owner-drawn. The
 * caller must then call AddColorBookItem, which fills the combo box and selects the first entry;
 * that selection makes ChangedSourceSelection generate a default name not used by either list. OK
 * validates the typed name against both lists and, only when it passes, stores the name, the
 * chosen source book and the accepted flag before closing. Cancel closes the dialog and leaves
 * those three values at their defaults.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using System.Collections;


namespace LANDEFEN.UI.UILib.ColorUILib
{
    public class CreateNewColorBookDialog : SmartForm
    {
        /// <summary>
        /// Topic id passed to the help action when the user asks for help on this dialog.
        /// </summary>
        const string kHelpTopicID = "NewColorBookDialog";
        #region Component Designer generated code

        private IContainer components;
        private Button mOKButton;
        private Button mCancelButton;
        private Label mColorBookNameLabel;
        private Label mColorBookSourceLabel;
        private TextBox mColorBookNameTextBox;
        private ComboBox mColorBookSourceComboBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateNewColorBookDialog));
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mColorBookNameLabel = new System.Windows.Forms.Label();
            this.mColorBookSourceLabel = new System.Windows.Forms.Label();
            this.mColorBookNameTextBox = new System.Windows.Forms.TextBox();
            this.mColorBookSourceComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseVisualStyleBackColor = true;
            // 
            // mCancelButton
            // 
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            // 
            // mColorBookNameLabel
            // 
            resources.ApplyResources(this.mColorBookNameLabel, "mColorBookNameLabel");
            this.mColorBookNameLabel.Name = "mColorBookNameLabel";
            // 
            // mColorBookSourceLabel
            // 
            resources.ApplyResources(this.mColorBookSourceLabel, "mColorBookSourceLabel");
            this.mColorBookSourceLabel.Name = "mColorBookSourceLabel";
            // 
            // mColorBookNameTextBox
            // 
            resources.ApplyResources(this.mColorBookNameTextBox, "mColorBookNameTextBox");
            this.mColorBookNameTextBox.Name = "mColorBookNameTextBox";
            // 
            // mColorBookSourceComboBox
            // 
            this.mColorBookSourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mColorBookSourceComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mColorBookSourceComboBox, "mColorBookSourceComboBox");
            this.mColorBookSourceComboBox.Name = "mColorBookSourceComboBox";
            // 
            // CreateNewColorBookDialog
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancelButton;
            this.ControlBox = true;
            this.ShowIcon = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Controls.Add(this.mColorBookSourceComboBox);
            this.Controls.Add(this.mColorBookNameTextBox);
            this.Controls.Add(this.mColorBookSourceLabel);
            this.Controls.Add(this.mColorBookNameLabel);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.Name = "CreateNewColorBookDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Stays null unless OK was pressed with a name that passed CheckBookName.
        /// </summary>
        public string NewColorBookName
        {
            get 
            {
                return mNewColorBookName;
            }
        }

        /// <summary>
        /// Source book chosen when OK was accepted; index 0 is the empty book created in
        /// AddColorBookItem.
        /// </summary>
        public ColorBook CurrentSelection
        {
            get
            {
                return mCurrentSelection;
            }
        }

        /// <summary>
        /// The OK button sets no DialogResult, so this flag is what tells the caller the dialog was
        /// accepted.
        /// </summary>
        public bool IsOKButton
        {
            get
            {
                return mIsOKButton;
            }
        }
        public CreateNewColorBookDialog()
        {
            this.InitializeComponent();

            // Modify the style of the dialog box.
            mPredefinedColorBooks = ColorForm.Document.PredefinedColorBooks;
            mUserdefinedColorBooks = ColorForm.Document.UserDefinedColorBooks;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            // Placeholder only; it is replaced by a generated name when AddColorBookItem selects
            // the first combo entry.
            mColorBookNameTextBox.Text = "New Color Book";
            //Attach to Cancel Button
            mCancelButton.Click += new EventHandler(CancelButtonClick);
            //Attach to OK Button
            mOKButton.Click += new EventHandler(OKButtonClick);

            // Change the DrawMode properties
            // Initial the style of the coolor book source comboBox
            mColorBookSourceComboBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            // With OwnerDrawFixed the combo box paints nothing itself, so DrawBookItem must draw
            // every item, showing each ColorBook's Name.
            mColorBookSourceComboBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(DrawBookItem);
            mColorBookSourceComboBox.SelectedIndexChanged += new System.EventHandler(ChangedSourceSelection);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent) {
            CoreApi.Core.ActionManager ["Action.Help.ShowHelpTopic"].Invoke( null, new Object [] {kHelpTopicID} );
            // Marking the event handled stops the request from also reaching parent controls.
            hevent.Handled = true;
            base.OnHelpRequested(hevent);
        }

        private void ChangedSourceSelection(object sender, EventArgs e)
        {
            // Only the empty book at index 0 regenerates the name; choosing another source keeps
            // whatever name is typed.
            if (mColorBookSourceComboBox.SelectedIndex == 0)
            {
                mColorBookNameTextBox.Text = GetNewColorBookName();
            }
        }

        private void DrawBookItem(object sender, DrawItemEventArgs e)
        {
            Brush itemTextBrush;
            // Selected items are drawn on the highlight background painted by DrawBackground, so
            // the text switches to white.
            if ((e.State & DrawItemState.Selected) == 0)
            {
                itemTextBrush = Brushes.Black;
            }
            else
            {
                itemTextBrush = Brushes.White;
            }
            // Index is -1 when there is no item to paint; in that case nothing is drawn.
            if (e.Index >= 0)
            {
                string itemText = ((ColorBook)mColorBookSourceComboBox.Items[e.Index]).Name;
                e.DrawBackground(); 
                e.Graphics.DrawString(itemText, this.Font, itemTextBrush, e.Bounds);
                e.DrawFocusRectangle();
            }
        }

        #endregion
       
        /// <summary>
        /// Add empty color book item and all other color book items to combobox items.
        /// </summary>
        public void AddColorBookItem()
        {
            // initial the color book and color entry collection    
            ColorBook emptyColorBook = new ColorBook(StringTable.EmptyColorBookName, true);

            // The empty book is always added first, and ChangedSourceSelection relies on index 0
            // meaning it.
            mColorBookSourceComboBox.Items.Add(emptyColorBook);
            if (mPredefinedColorBooks != null)
            {
                foreach (ColorBook user in mPredefinedColorBooks)
                {                 
                    mColorBookSourceComboBox.Items.Add(user);                    
                }
            }

            if (mUserdefinedColorBooks != null)
            {
                foreach (ColorBook builtIn in mUserdefinedColorBooks)
                {              
                    mColorBookSourceComboBox.Items.Add(builtIn);                    
                }
            }

            // Moving the selection to 0 raises SelectedIndexChanged, which fills in a unique
            // default name.
            mColorBookSourceComboBox.SelectedIndex = 0;
        }

        public void AddColorEntry(ColorBook colorBook, ColorEntry colorEntry)
        {
            colorBook.AddColorPagesItem(colorEntry.Value);
            // The entry is added to page 0, which has to exist once the page has been added above.
            colorBook.ColorPages[0].AddColorEntriesItem(colorEntry.Name,colorEntry.Value);
        }

        #region private method

        /// <summary>
        /// Message strings are read once, when the type is first used.
        /// </summary>
        private static readonly string msWarningTitle = StringTable.WarningTitle;
        private static readonly string msDuplicateNameWarning = StringTable.DuplcatePredefinedBookWarning;
        private static readonly string msEmptyNameWarning = StringTable.BlankColorBookNameWarning;

        private string mNewColorBookName;
        private ColorBook mCurrentSelection;
        private List<ColorBook> mUserdefinedColorBooks;
        private List<ColorBook> mPredefinedColorBooks;
        private bool mIsOKButton = false;

        private void CancelButtonClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OKButtonClick(object sender, EventArgs e)
        {
            string newColorBookName = mColorBookNameTextBox.Text;
            if (CheckBookName(newColorBookName))
            {
                mNewColorBookName = mColorBookNameTextBox.Text;
                mCurrentSelection = (ColorBook)mColorBookSourceComboBox.SelectedItem;
                mIsOKButton = true;
                this.Close();
            }
        }

        // To check whether the input name is valid and make sure there is no color book with the same name.
        private bool CheckBookName(string name)
        {
            // Only the blank test trims; the duplicate test and the stored name use the text
            // exactly as typed.
            if (name.Trim() == string.Empty)
            {
                V12MessageBox.Show(msEmptyNameWarning, msWarningTitle);
                return false;
            }
            // ArrayList.IndexOf compares with string equality, so the check is case-sensitive; on
            // failure a warning is shown and the dialog stays open.
            if (SetColorBookNameCollection().IndexOf(name) >= 0)
            {
                V12MessageBox.Show(msDuplicateNameWarning, msWarningTitle);
                return false;
            }

            return true;
        }

        // Create an name collection containing the names of defined color books and built-in color books.
        private System.Collections.ArrayList SetColorBookNameCollection()
        {
            // Holds predefined names followed by user-defined names; the same name may appear
            // twice.
            System.Collections.ArrayList allColorBookNames = new System.Collections.ArrayList();
            foreach (ColorBook predefinedColorBook in mPredefinedColorBooks)
            {
                allColorBookNames.Add(predefinedColorBook.Name);
            }
            foreach (ColorBook userdefinedColorBook in mUserdefinedColorBooks)
            {
                allColorBookNames.Add(userdefinedColorBook.Name);
            }
            return allColorBookNames;
        }

        private string GetNewColorBookName()
        {
            string colorBookNameFormatString = StringTable.NewColorBookNameFormatString;

            System.Collections.ArrayList allColorBookNames = SetColorBookNameCollection();

            string result = string.Empty;
            // Tries 1, 2, 3 and so on; if the names for 1 and 2 are already taken, the one for 3
            // is returned. The list is finite, so the loop always ends.
            int index = 1;
            while (true)
            {
                result = string.Format(colorBookNameFormatString, index);
                if (allColorBookNames.Contains(result))
                {
                    index++;
                }
                else
                {
                    return result;
                }
            }
        }
        #endregion

    }
}

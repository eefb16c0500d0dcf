#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib.ColorUILib;
using System.Collections.Generic;
using LANDEFEN.UI.CustomControls;

#endregion

namespace LANDEFEN.UI.UILib.ColorUILib
{
	/// <summary>
	/// class is responsible for showing the dialog of deleting user defined color book
	/// </summary>
    public class DeleteColorBookDialog : LANDEFEN.UI.CustomControls.SmartForm
	{
        //Help key for this dialog box
        private const string kHelpTopicID = "DeleteColorBookDialog";
        #region public method
        /// <summary>
        ///  Constructor
        /// </summary>
		public DeleteColorBookDialog()
		{
            // The book lists are captured once, here. AddUserDefinedColorBook fills the combo box
            // from this captured user list.
            this.mPredefinedColorBooks = ColorForm.Document.PredefinedColorBooks;
            this.mUserdefinedColorBooks = ColorForm.Document.UserDefinedColorBooks;
			InitializeComponent();
            FormBorderStyle = FormBorderStyle.FixedDialog;
           
            // Owner drawing lets each item show ColorBook.Name instead of the object's ToString
            // text.
            this.mUerdefinedColorBookComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.mUerdefinedColorBookComboBox.DrawItem += new DrawItemEventHandler(DrawBookItem);
            this.mOKButton.Click += new EventHandler(ClickOKButton);
            this.mCancelButton.Click += new EventHandler(ClickCancelButton);
            this.mUerdefinedColorBookComboBox.SelectedIndexChanged += new EventHandler(ChangedSelectedIndex);

            
		}

        private void ChangedSelectedIndex(object sender, EventArgs e)
        {
            // Keeps CurrentSelection in step while the user browses. AddUserDefinedColorBook
            // setting the selection also fires this handler.
            this.mCurrentSelection = (ColorBook)this.mUerdefinedColorBookComboBox.SelectedItem;
        }
        /// <summary>
        /// get the value about whether the user click the OK button or the Cancel button
        /// </summary>
        public bool IsOKButton
        {
            get
            { 
                return this.mIsOKButton;
            }
        }
        /// <summary>
        /// current selection of the combobox
        /// </summary>
        public ColorBook CurrentSelection
        {
            get
            { 
                return this.mCurrentSelection;
            }
            set
            { 
                this.mCurrentSelection = value;
            }
        }
        #endregion

        #region private method

        /// <summary>
        /// define the event that user clicks the OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickOKButton(object sender, EventArgs e)
        {
            // The selection is read again on OK. mIsOKButton is set only here, so Cancel, Escape
            // and the close box all leave IsOKButton false.
            this.mCurrentSelection = (ColorBook)this.mUerdefinedColorBookComboBox.SelectedItem;
            this.mIsOKButton = true;
            this.Close();
        }
        /// <summary>
        /// not delete any color book and close the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickCancelButton(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Present the help
        /// </summary>
        /// <param name="hevent"></param>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // The help action is given this dialog's topic key. Marking the event handled stops
            // the default help, and base is still called so other HelpRequested subscribers run.
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new Object[] { kHelpTopicID });
            hevent.Handled = true;

            base.OnHelpRequested(hevent);
        }

        private void DrawBookItem(object sender, DrawItemEventArgs e)
        {
            Brush itemBrush = null;
            // Black text on normal rows and white text on the highlighted row, so the text stays
            // readable against the selection background.
            if ((e.State & DrawItemState.Selected) == 0)
                itemBrush = Brushes.Black;
            else
                itemBrush = Brushes.White;

            // An index of -1 means there is no item to draw, so nothing is drawn.
            if (e.Index >= 0)
            {
                string itemText = ((ColorBook)this.mUerdefinedColorBookComboBox.Items[e.Index]).Name;

                e.DrawBackground();
                e.Graphics.DrawString(itemText, this.Font, itemBrush, e.Bounds);
                e.DrawFocusRectangle();
            }
        }

        /// <summary>
        /// CurrentSelection must be set before this call, because it is dereferenced below and a
        /// null value throws NullReferenceException.
        /// </summary>
        public void AddUserDefinedColorBook()
        {
           
            if (this.mUserdefinedColorBooks.Count != 0)
            {
                foreach (ColorBook color in this.mUserdefinedColorBooks)
                {
                    this.mUerdefinedColorBookComboBox.Items.Add(color);
                }
            }
            else 
            { 
                //if the userdefined color booke is empty,give a text tips
                ColorBook tempColor = new ColorBook(StringTable.EmptyColorBookName, true);
                //add the tips line
                this.mUerdefinedColorBookComboBox.Items.Add(tempColor);
            }
            //set the selected item in comobobox
            if (this.mCurrentSelection.IsUserDefined)
            {
                this.mUerdefinedColorBookComboBox.SelectedItem = this.mCurrentSelection;
            }
            else 
            { 
                // A selection that is not user-defined falls back to the first entry.
                this.mUerdefinedColorBookComboBox.SelectedIndex = 0;
            }
            
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion
 
        #region private filed
        /// <summary>
        /// user defined color books
        /// </summary>
        private System.Collections.Generic.List<ColorBook> mUserdefinedColorBooks;
        /// <summary>
        /// predefined color books
        /// </summary>
        private System.Collections.Generic.List<ColorBook> mPredefinedColorBooks;
        /// <summary>
        /// current selection of the combobox
        /// </summary>
        private ColorBook mCurrentSelection;
        /// <summary>
        /// to record which button is clicked,true means the OK buttons is clicked,and false means the Cancel button is clicked
        /// </summary>
        private bool mIsOKButton;
        #endregion
        #region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
        private IContainer components = null ;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteColorBookDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mUerdefinedColorBookComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            // mUerdefinedColorBookComboBox
            // 
            this.mUerdefinedColorBookComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mUerdefinedColorBookComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.mUerdefinedColorBookComboBox, "mUerdefinedColorBookComboBox");
            this.mUerdefinedColorBookComboBox.Name = "mUerdefinedColorBookComboBox";
            // 
            // DeleteColorBookDialog
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.CancelButton = this.mCancelButton;
            this.ControlBox = true;
            this.ShowIcon = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Controls.Add(this.mUerdefinedColorBookComboBox);
            this.Controls.Add(this.mCancelButton);
            this.Controls.Add(this.mOKButton);
            this.Controls.Add(this.label1);
            this.Name = kHelpTopicID;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button mOKButton;
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.ComboBox mUerdefinedColorBookComboBox;
		#endregion
	}
}

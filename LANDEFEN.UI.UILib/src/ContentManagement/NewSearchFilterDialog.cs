using System.Collections.Generic;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ContentManagement
{
    /// <summary>
    /// Imp class of NewSearchFilterDialog
    /// </summary>
    internal class NewSearchFilterDialogImp : SmartForm
    {
        /// <summary>
        /// Key under which the keep-in-palette choice is stored per dialog type. It is saved only
        /// when the dialog is closed with OK.
        /// </summary>
        private const string kKeepNewFilterInPalette = "KeepNewFilterInPalette";
        private string mHelpTopicID;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private TableLayoutPanel mLayoutPanel;
        private TableLayoutPanel mSearchFiltersPanel;

        internal System.Windows.Forms.CheckBox mKeepInPaletteCheckBox;

        private Button mOKButton;
        private Button mCancleButton;

        private GroupBox groupBox1;

        internal System.Windows.Forms.CheckBox mIncludeBlockStyleCheckBox;

        /// <summary>
        /// Initializes a new instance of the NewSearchFilterDialogImp class.
        /// </summary>
        public NewSearchFilterDialogImp()
        {
            InitializeComponent();

            // hide the block base style option.
            mIncludeBlockStyleCheckBox.Visible = false;

            // Persistence state of keep the search filter in new search filter dialogue, default is checked.
            mKeepInPaletteCheckBox.Checked = (bool)Core.DefaultsManager.GetDefault(kKeepNewFilterInPalette, this.GetType(), false);
        }

        /// <summary>
        /// Panel contains the registed  UI for the search filters.
        /// </summary>
        public TableLayoutPanel SearchFiltersPanel
        {
            get
            {
                return mSearchFiltersPanel;
            }
        }

        /// <summary>
        /// Indicates whether the selected search filter is considered as a persistent one.
        /// </summary>
        public bool PersistentSearchFilter
        {
            get
            {
                return mKeepInPaletteCheckBox.Checked;
            }
        }

        /// <summary>
        /// The caption text of check box for control the persistence of the search filter.
        /// </summary>
        public string CheckBoxText
        {
            get
            {
                return mKeepInPaletteCheckBox.Text;
            }

            set
            {
                mKeepInPaletteCheckBox.Text = value;
            }
        }

        /// <summary>
        /// Help topic id for the new search filter dialog.
        /// The help button will be shown if an id has been set to this property.
        /// </summary>
        public string HelpTopicID
        {
            get
            {
                return mHelpTopicID;
            }
            set
            {
                mHelpTopicID = value;
            }
        }


        /// <summary>
        /// The UI for specific option.
        /// </summary>
        public Control OptionUI
        {
            get
            {
                // The option UI sits in column 0, row 2 of the layout panel; the setter and
                // RemoveOptionUI rely on that same cell.
                return mLayoutPanel.GetControlFromPosition(0, 2);
            }
            set
            {
                mLayoutPanel.SuspendLayout();
                // The previous option UI is removed and disposed, so each creator must return a
                // fresh control from GetOptionUI.
                RemoveOptionUI();

                if (value != null)
                {
                    // The size usually is not truely the prefered size, so the UI can not
                    // let it explitly show.
                    value.Anchor = AnchorStyles.None;
                    mLayoutPanel.Controls.Add(value, 0, 2);

                    // Since we may dynamiclly replace UIs.
                    SetLayoutPanelControlsTableOrder();
                }

                mLayoutPanel.ResumeLayout();
            }
        }

        public event System.EventHandler OKButtonClicked
        {
            add
            {
                mOKButton.Click += value;
            }
            remove
            {
                mOKButton.Click -= value;
            }
        }

        protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
        {
            // Help is shown only when a topic has been set. When it is, the F1 request is marked
            // handled so that it is not passed to the parent.
            if (mHelpTopicID != null)
            {
                ShowHelpTopic();
            }
            base.OnHelpButtonClicked(e);
        }
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            if (mHelpTopicID != null)
            {
                ShowHelpTopic();
                hevent.Handled = true;
            }
            base.OnHelpRequested(hevent);
        }


        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);

            // Only an OK close stores the checkbox state, so a cancel does not change the saved
            // default.
            if (DialogResult == DialogResult.OK)
            {
                Core.DefaultsManager.SetDefault(kKeepNewFilterInPalette, this.GetType(), mKeepInPaletteCheckBox.Checked);
            }
        }

        private void ShowHelpTopic()
        {
            ActionManager actionManager = Core.ActionManager;
            actionManager["Action.Help.ShowHelpTopic"].Invoke((object)null, new object[] { mHelpTopicID });
        }

        private void RemoveOptionUI()
        {
            Control optionUI = OptionUI;
            if (optionUI != null)
            {
                mLayoutPanel.Controls.Remove(optionUI);
                optionUI.Dispose();
                optionUI = null;
            }
        }

        /// <summary>
        /// Sets the tab order top to bottom by row, which keeps it right after the option UI is
        /// replaced.
        /// </summary>
        private void SetLayoutPanelControlsTableOrder()
        {
            int tableOrder = 0;

            // Don't need to iterate column direction at the moment,
            // since all the left panel controls are 1 column table.
            for (int i = 0; i < mLayoutPanel.RowCount; i++)
            {
                Control childControl = mLayoutPanel.GetControlFromPosition(0, i);
                if (childControl != null)
                {
                    childControl.TabIndex = tableOrder++;
                }
            }
        }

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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.TableLayoutPanel mButtonsLayoutPanel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewSearchFilterDialogImp));
            this.mOKButton = new System.Windows.Forms.Button();
            this.mCancleButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.mSearchFiltersPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.mKeepInPaletteCheckBox = new System.Windows.Forms.CheckBox();
            this.mIncludeBlockStyleCheckBox = new System.Windows.Forms.CheckBox();
            mButtonsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            mButtonsLayoutPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.mLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mButtonsLayoutPanel
            // 
            resources.ApplyResources(mButtonsLayoutPanel, "mButtonsLayoutPanel");
            mButtonsLayoutPanel.Controls.Add(this.mOKButton, 0, 0);
            mButtonsLayoutPanel.Controls.Add(this.mCancleButton, 1, 0);
            mButtonsLayoutPanel.Name = "mButtonsLayoutPanel";
            // 
            // mOKButton
            // 
            resources.ApplyResources(this.mOKButton, "mOKButton");
            this.mOKButton.Name = "mOKButton";
            this.mOKButton.UseVisualStyleBackColor = true;
            // 
            // mCancleButton
            // 
            this.mCancleButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.mCancleButton, "mCancleButton");
            this.mCancleButton.Name = "mCancleButton";
            this.mCancleButton.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.mSearchFiltersPanel);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // mSearchFiltersPanel
            // 
            resources.ApplyResources(this.mSearchFiltersPanel, "mSearchFiltersPanel");
            this.mSearchFiltersPanel.Name = "mSearchFiltersPanel";
            // 
            // mLayoutPanel
            // 
            resources.ApplyResources(this.mLayoutPanel, "mLayoutPanel");
            this.mLayoutPanel.Controls.Add(this.groupBox1, 0, 0);
            this.mLayoutPanel.Controls.Add(this.mKeepInPaletteCheckBox, 0, 4);
            this.mLayoutPanel.Controls.Add(mButtonsLayoutPanel, 0, 6);
            this.mLayoutPanel.Controls.Add(this.mIncludeBlockStyleCheckBox, 0, 5);
            this.mLayoutPanel.Name = "mLayoutPanel";
            // 
            // mKeepInPaletteCheckBox
            // 
            resources.ApplyResources(this.mKeepInPaletteCheckBox, "mKeepInPaletteCheckBox");
            this.mKeepInPaletteCheckBox.Name = "mKeepInPaletteCheckBox";
            this.mKeepInPaletteCheckBox.UseVisualStyleBackColor = true;
            // 
            // mIncludeBlockStyleCheckBox
            // 
            resources.ApplyResources(this.mIncludeBlockStyleCheckBox, "mIncludeBlockStyleCheckBox");
            this.mIncludeBlockStyleCheckBox.Name = "mIncludeBlockStyleCheckBox";
            this.mIncludeBlockStyleCheckBox.UseVisualStyleBackColor = true;
            // 
            // NewSearchFilterDialogImp
            // 
            this.AcceptButton = this.mOKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mCancleButton;
            this.Controls.Add(this.mLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewSearchFilterDialogImp";
            mButtonsLayoutPanel.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.mLayoutPanel.ResumeLayout(false);
            this.mLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }


    /// <summary>
    /// A base imp dialog which provides UI for creating different search filter.
    /// </summary>
    public class NewSearchFilterDialog : System.IDisposable
    {
        /// <summary>
        /// Wrapper that fills the dialog with one radio button per registered creator of its
        /// Category, and builds the chosen filter when OK is clicked.
        /// </summary>
        private const int kMarginLeft = 15;

        internal NewSearchFilterDialogImp mDialog;
        private SearchFilter mSearchFilter;
        private ASearchFilterCreator mSelectedCreator;

        private string mCategory;

        private static List<ASearchFilterCreator> msStyleSearchFilterCreatorList;
        private static List<ASearchFilterCreator> msBlockSearchFilterCreatorList;

        /// <summary>
        /// Intialize the NewSearchFilterDialog instance.
        /// </summary>
        protected NewSearchFilterDialog()
        {
            mDialog = CreateDialogUI();
            // Validation runs only when OK calls ValidateChildren, and not when focus leaves a
            // control.
            mDialog.AutoValidate = AutoValidate.Disable;
            mDialog.Load += new System.EventHandler(Dialog_LoadEventHandler);
            mDialog.OKButtonClicked += new System.EventHandler(OKButtonClickedEventHandler);
        }

        /// <summary>
        /// The factory method injects some code to create the dialog UI.
        /// </summary>
        /// <returns></returns>
        virtual internal NewSearchFilterDialogImp CreateDialogUI()
        {
            return new NewSearchFilterDialogImp();
        }

        /// <summary>
        /// The dialog title text.
        /// </summary>
        public string Text
        {
            get
            {
                return mDialog.Text;
            }
            set
            {
                mDialog.Text = value;
            }
        }

        /// <summary>
        /// The caption text of check box for control the persistence of the search filter.
        /// </summary>
        public string CheckBoxText
        {
            get
            {
                return mDialog.CheckBoxText;
            }

            set
            {
                mDialog.CheckBoxText = value;
            }
        }

        /// <summary>
        ///  Returns the search filter based on the selected search filter creator.
        /// </summary>
        public SearchFilter SearchFilter
        {
            get
            {
                return mSearchFilter;
            }
        }

        /// <summary>
        /// Indicates the search filter category, it will be used to control which search filter will be
        /// shown in Search dialog.
        /// Block->Block Search Filter
        /// Style->Style Search Filter
        /// </summary>
        protected string Category
        {
            get
            {
                return mCategory;
            }
            set
            {
                mCategory = value;
            }
        }

        /// <summary>
        /// Panel contains the registed  UI for the search filters.
        /// </summary>
        private TableLayoutPanel SearchFiltersPanel
        {
            get
            {
                return mDialog.SearchFiltersPanel;
            }
        }

        /// <summary>
        /// Help topic id for the new search fiter dialog.
        /// The help button will be shown if an id has been set to this property.
        /// </summary>
        public string HelpTopicID
        {
            get
            {
                return mDialog.HelpTopicID;
            }
            set
            {
                mDialog.HelpTopicID = value;
            }
        }

        /// <summary>
        /// Displays this form as a modal dialog box.
        /// </summary>
        /// <returns>A System.Windows.Forms.DialogResult representing the return value of the dialog box.</returns>
        public DialogResult ShowDialog()
        {
            return mDialog.ShowDialog(null);
        }

        /// <summary>
        /// Displays the form as a modal dialog box with the specified owner.
        /// </summary>
        /// <param name="owner">Any object that implements System.Windows.Forms.IWin32Window that represents
        /// the top-level window that will own the modal dialog box.
        /// </param>
        /// <returns>A System.Windows.Forms.DialogResult representing the return value
        /// of the System.Windows.Forms.Form.ShowDialog() method.</returns>
        public DialogResult ShowDialog(IWin32Window owner)
        {
            return mDialog.ShowDialog(owner);
        }

        private void Dialog_LoadEventHandler(object sender, System.EventArgs e)
        {
            SetSearchPanelContent();
            SetDefaultSelectedItem();

            // The check box text may be set, but UI usually is not visible yet.
            // We can get initial setting from dialog members.
            mDialog.CheckBoxText = this.CheckBoxText;
        }

        /// <summary>
        /// Service used for requesting registered search filter creators.
        /// </summary>
        /// <returns></returns>
        private List<ASearchFilterCreator> GetRegisteredCreators()
        {
            // Sorts the shared static list in place by UIPriority, lowest first, so the order
            // persists for every later dialog. The subtraction assumes the priorities are small
            // enough not to overflow.
            GetSearchFilterCreators(Category).Sort(
                delegate(ASearchFilterCreator x, ASearchFilterCreator y)
                {
                    return (x.UIPriority - y.UIPriority);
                }
                );

            return GetSearchFilterCreators(Category);
        }

        /// <summary>
        /// The handler which is hooked to the dialog's OKButton.Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        virtual protected void OKButtonClickedEventHandler(object sender, System.EventArgs e)
        {
            // DialogResult is set to OK only when the filter is built. If validation fails or no
            // creator is selected, the dialog stays open.
            if (mDialog.ValidateChildren())
            {
                // Invoke the search filter creator to create the search filter object.
                if (mSelectedCreator != null)
                {
                    mSearchFilter = mSelectedCreator.CreateFilter();

                    // This is used to determine if the selected search filter is temporary.
                    // If a search filter is considered to be non temporary or temporary.
                    // We add this information to the search filter directly so that under most cases
                    // does not require the knowledge of the dialog.
                    mSearchFilter.TemporaryFilter = !mDialog.PersistentSearchFilter;
                    mDialog.DialogResult = DialogResult.OK;
                }
            }
        }

        private void RadioButtonCheckChangedEventHandler(object sender, System.EventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton == null)
                return;

            // For group one mutually esclusive search filter radio buttons,
            // when there are checked event, there will be uncheck events for other radio button.
            // We only handle the option UI change when the radio button is checked.
            if (radioButton.Checked)
            {
                // Get the search filter creator from the control.
                // And invoke it to create the specific search filter option UI
                ASearchFilterCreator creator = radioButton.Tag as ASearchFilterCreator;
                if (creator != null)
                {
                    mSelectedCreator = creator;
                    mDialog.OptionUI = creator.GetOptionUI();
                }
            }
        }

        private void SetSearchPanelContent()
        {
            List<ASearchFilterCreator> creatorList = GetRegisteredCreators();

            if (creatorList != null)
            {
                // We are trying to let the radio buttons align in column direction.
                SearchFiltersPanel.SuspendLayout();

                // Currently we have two child control per search filter, these are radio button, picture box.
                SearchFiltersPanel.RowCount = creatorList.Count;

                for (int i = 0; i < creatorList.Count; i++)
                {
                    RadioButton radioButton = new RadioButton();
                    radioButton.Text = creatorList[i].Name;
                    radioButton.Anchor = AnchorStyles.Left;
                    radioButton.Margin = new Padding(kMarginLeft, 0, 0, 0);

                    radioButton.AutoSize = true;

                    // Register check event handler.
                    radioButton.CheckedChanged += new System.EventHandler(RadioButtonCheckChangedEventHandler);

                    // Keep the creator object in the tag property of radio button.
                    radioButton.Tag = creatorList[i];

                    PictureBox spritePictureBox = new PictureBox();
                    spritePictureBox.Size = new System.Drawing.Size(24, 24);
                    spritePictureBox.Anchor = AnchorStyles.Left;
                    spritePictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

                    if (creatorList[i].Image != null)
                    {
                        spritePictureBox.Image = creatorList[i].Image;
                    }
                    else
                    {
                        // For debug purpose.
                        spritePictureBox.BackColor = System.Drawing.Color.Green;
                    }

                    SearchFiltersPanel.Controls.Add(radioButton, 0, i);
                    SearchFiltersPanel.Controls.Add(spritePictureBox, 1, i);
                }

                // Each row is sized to its content, so the row count follows the number of
                // creators.
                SearchFiltersPanel.RowStyles.Clear();
                for (int i = 0; i < SearchFiltersPanel.RowCount; i++)
                {
                    SearchFiltersPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }

                SearchFiltersPanel.ResumeLayout();
            }
        }

        /// <summary>
        /// Checking the first radio button raises CheckedChanged, which selects its creator and
        /// shows its option UI.
        /// </summary>
        private void SetDefaultSelectedItem()
        {
            // Use first registered search filter as their default choice.
            if (SearchFiltersPanel.RowCount > 0
                && SearchFiltersPanel.ColumnCount > 0)
            {
                RadioButton radioButton = SearchFiltersPanel.GetControlFromPosition(0, 0) as RadioButton;
                if (radioButton != null)
                {
                    radioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// Register search filter creator category.
        /// </summary>
        /// <param name="t">The search filter creator desc object type.</param>
        public static void RegisterCategory(System.Type t)
        {
            ASearchFilterCreatorDesc desc = LANDEFEN.CoreApi.Core.TypeManager.GetClassDesc(t) as ASearchFilterCreatorDesc;
            if (desc == null || desc.SearchFilterCreator == null)
            {
                return;
            }
            GetSearchFilterCreators(desc.SearchFilterCreator.Category).Add(desc.SearchFilterCreator);
        }

        /// <summary>
        /// Lists are created lazily, one for each known category. Any other category, including
        /// null, throws ArgumentException.
        /// </summary>
        private static List<ASearchFilterCreator> GetSearchFilterCreators(string category)
        {
            if (category == SearchFilterCreatorCategory.Blockes.ToString())
            {
                if (msBlockSearchFilterCreatorList == null)
                {
                    msBlockSearchFilterCreatorList = new List<ASearchFilterCreator>();
                }

                return msBlockSearchFilterCreatorList;
            }
            else if (category == SearchFilterCreatorCategory.Styles.ToString())
            {
                if (msStyleSearchFilterCreatorList == null)
                {
                    msStyleSearchFilterCreatorList = new List<ASearchFilterCreator>();
                }

                return msStyleSearchFilterCreatorList;
            }
            throw new System.ArgumentException("category");
        }

        public void Dispose()
        {
            if (mDialog != null)
            {
                mDialog.Dispose();
            }
        }
    }
}

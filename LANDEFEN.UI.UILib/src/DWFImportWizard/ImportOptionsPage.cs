/*
 * Lets the user pick which sheet of a multi-sheet DWF document to import and which stroke style to
 * use by default, writing both choices into the shared DWFImportWizardContext and echoing them as
 * lines in a summary panel. Init must run before anything else: it stores the context, subscribes
 * to its ValueChanged event, creates the summary lines, then fills both dropdowns. The dropdown
 * handlers push user picks into the context, and Context_ValueChanged pulls outside changes back
 * into the dropdowns. The shared mIgnoreChanges flag mutes the dropdown handlers during
 * programmatic fills and selections so those never write back into the context.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib.DWFImportWizard
{
    using CoreApi.Appearances;
    using CustomControls;
    using CustomControls.Wizard;
    using UILib.OpenImportDialog;

    internal class ImportOptionsPage : APanelWizardStep
    {
        // --------------------------------------------------------------------
        #region Constructors and Destructors
        public ImportOptionsPage()
        {
            this.components = new System.ComponentModel.Container();
            this.InitializeComponent();

            // Control to show summary of this page's settings
            mSummaryPanel = new SummaryPanel();
            // Adding the summary panel to the container means Dispose releases it together with
            // the page.
            this.components.Add(mSummaryPanel);

            this.MoreInfoURLLink = "DWFImportWizardImportOptions";
            mDefaultStrokeDic = new Dictionary<string, IAppearanceStyle>();
        }
        #endregion

        // --------------------------------------------------------------------
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(ImportOptionsPage));
            this.mStroketypeDescriptionLabel = new System.Windows.Forms.Label();
            this.mStrokeTypeLabel = new System.Windows.Forms.Label();
            this.mStrokeDropDown = new CommonComboBox();
            this.mSheetLabel = new System.Windows.Forms.Label();
            this.mSheetDropDown = new CommonComboBox();
            this.SuspendLayout();
            // 
            // mDescriptionLabel
            // 
            resources.ApplyResources(this.mDescriptionLabel, "mDescriptionLabel");
            // 
            // mMoreInfoLinkLabel
            // 
            resources.ApplyResources(this.mMoreInfoLinkLabel, "mMoreInfoLinkLabel");
            // 
            // mStroketypeDescriptionLabel
            // 
            resources.ApplyResources(this.mStroketypeDescriptionLabel, "mStroketypeDescriptionLabel");
            this.mStroketypeDescriptionLabel.Name = "mStroketypeDescriptionLabel";
            // 
            // mStrokeTypeLabel
            // 
            resources.ApplyResources(this.mStrokeTypeLabel, "mStrokeTypeLabel");
            this.mStrokeTypeLabel.Name = "mStrokeTypeLabel";
            // 
            // mStrokeDropDown
            // 
            this.mStrokeDropDown.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mStrokeDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mStrokeDropDown.EllipsisCharacter = true;
            this.mStrokeDropDown.FormattingEnabled = true;
            resources.ApplyResources(this.mStrokeDropDown, "mStrokeDropDown");
            this.mStrokeDropDown.LocationHint = new System.Drawing.Point(-1, -1);
            this.mStrokeDropDown.LocationHintX = -1;
            this.mStrokeDropDown.LocationHintY = -1;
            this.mStrokeDropDown.MarginBottom = 1;
            this.mStrokeDropDown.MarginLeft = 2;
            this.mStrokeDropDown.MarginRight = 2;
            this.mStrokeDropDown.MarginTop = 2;
            this.mStrokeDropDown.Name = "mStrokeDropDown";
            this.mStrokeDropDown.OwnToolTip = true;
            this.mStrokeDropDown.SelectedCommonItem = null;
            this.mStrokeDropDown.ShowControl = true;
            this.mStrokeDropDown.ShowImage = true;
            this.mStrokeDropDown.ShowText = true;
            this.mStrokeDropDown.SizeHint = new System.Drawing.Size(0, 0);
            this.mStrokeDropDown.SizeHintHeight = 0;
            this.mStrokeDropDown.SizeHintWidth = 0;
            this.mStrokeDropDown.SelectedIndexChanged +=
                new System.EventHandler(this.mStrokeDropDown_SelectedIndexChanged);
            // 
            // mSheetLabel
            // 
            resources.ApplyResources(this.mSheetLabel, "mSheetLabel");
            this.mSheetLabel.Name = "mSheetLabel";
            // 
            // mSheetDropDown
            // 
            this.mSheetDropDown.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.mSheetDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mSheetDropDown.EllipsisCharacter = true;
            this.mSheetDropDown.FormattingEnabled = true;
            resources.ApplyResources(this.mSheetDropDown, "mSheetDropDown");
            this.mSheetDropDown.LocationHint = new System.Drawing.Point(-1, -1);
            this.mSheetDropDown.LocationHintX = -1;
            this.mSheetDropDown.LocationHintY = -1;
            this.mSheetDropDown.MarginBottom = 1;
            this.mSheetDropDown.MarginLeft = 2;
            this.mSheetDropDown.MarginRight = 2;
            this.mSheetDropDown.MarginTop = 2;
            this.mSheetDropDown.Name = "mSheetDropDown";
            this.mSheetDropDown.OwnToolTip = true;
            this.mSheetDropDown.SelectedCommonItem = null;
            this.mSheetDropDown.ShowControl = true;
            this.mSheetDropDown.ShowImage = true;
            this.mSheetDropDown.ShowText = true;
            this.mSheetDropDown.SizeHint = new System.Drawing.Size(0, 0);
            this.mSheetDropDown.SizeHintHeight = 0;
            this.mSheetDropDown.SizeHintWidth = 0;
            this.mSheetDropDown.SelectedIndexChanged +=
                new System.EventHandler(this.mSheetDropDown_SelectedIndexChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.mStrokeDropDown);
            this.Controls.Add(this.mSheetDropDown);
            this.Controls.Add(this.mStrokeTypeLabel);
            this.Controls.Add(this.mSheetLabel);
            this.Controls.Add(this.mStroketypeDescriptionLabel);
            this.Name = "ImportOptionsPage";
            this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
            this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
            this.Controls.SetChildIndex(this.mStroketypeDescriptionLabel, 0);
            this.Controls.SetChildIndex(this.mSheetLabel, 0);
            this.Controls.SetChildIndex(this.mStrokeTypeLabel, 0);
            this.Controls.SetChildIndex(this.mSheetDropDown, 0);
            this.Controls.SetChildIndex(this.mStrokeDropDown, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        // --------------------------------------------------------------------
        #region APanelWizardStep interface and implementations

        /// <summary>
        /// The panel being used to display the summary.
        /// </summary>
        public override Control SummaryPanel { get { return mSummaryPanel; } }

        /// <summary>
        /// Initializes this object with a lightweight call that provides the initial data requirements. 
        /// </summary>
        /// <param name="model">The owning model</param>
        public override void Init(IWizardModel model)
        {
            base.Init(model);

            mModel = model;
            mContext = (DWFImportWizardContext)model.Context;
            mContext.ValueChanged += new 
                WizardPropertyChangedEventHandler(this.Context_ValueChanged);

            // The summary lines must exist before the UpdateSheetSummary and
            // UpdateStrokeTypeSummary calls below write into them.
            AddSummaryEntries();

            // A single-sheet document never fills the sheet dropdown and never creates a sheet
            // summary line.
            if (this.IsSingleSheet())
            {
                this.HideSheetDropdown();
            }
            else
            {
                this.FillAndSelectLayout();
                this.UpdateSheetSummary();
            }

            // The stroke list always contains "None" at index 0, so a selection exists and
            // SelectedCommonItem is not null on the next line.
            this.FillAndSelectStrokes();
            this.UpdateStrokeTypeSummary(this.mStrokeDropDown.SelectedCommonItem.Text);
            this.UpdateTipInfo();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    // Items are cleared before the container is disposed, while both dropdowns are
                    // still usable.
                    this.mSheetDropDown.Items.Clear();
                    this.mStrokeDropDown.Items.Clear();
                    this.components.Dispose();

                    // Remove event handlers
                    if (mContext != null)
                    {
                        // Removing a newly built delegate works because delegates compare equal by
                        // target and method, so this detaches the handler added in Init.
                        mContext.ValueChanged -=
                            new WizardPropertyChangedEventHandler(this.Context_ValueChanged);

                        mContext = null;
                    }
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        // --------------------------------------------------------------------
        #region Private methods
        /// <summary>
        /// Add single line text in SummaryPanel for both sheet and stroke 
        /// </summary>
        private void AddSummaryEntries()
        {
            if (!this.IsSingleSheet())
            {
                // The sheet line is added first so it sits above the stroke line. For a
                // single-sheet document mSheetSummaryEntry stays null, so UpdateSheetSummary may
                // only run for multi-sheet documents, as every one of its callers checks.
                mSheetSummaryEntry = mSummaryPanel.AddSingleLineText();
            }
            mStrokeTypeSummaryEntry = mSummaryPanel.AddSingleLineText();
        }

        /// <summary>
        /// Return whether current file only contains one sheet
        /// </summary>
        private bool IsSingleSheet()
        {
            // One layout or none counts as single-sheet, so no sheet choice is offered.
            return mContext.MultiLayoutDoc.Layouts.Count <= 1;
        }

        /// <summary>
        /// Moves the stroke description, label and dropdown into the slots of the hidden
        /// description, sheet label and sheet dropdown, so no empty gap is left where the sheet
        /// controls were.
        /// </summary>
        private void HideSheetDropdown()
        {
            mStroketypeDescriptionLabel.Location = mDescriptionLabel.Location;
            mStrokeTypeLabel.Location = mSheetLabel.Location;
            mStrokeDropDown.Location = mSheetDropDown.Location;
            mDescriptionLabel.Hide();
            mSheetLabel.Hide();
            mSheetDropDown.Hide();
        }

        /// <summary>
        /// Update StrokeType description tooltip
        /// </summary>
        private void UpdateTipInfo()
        {
            if (IsSingleSheet())
            {
                Tooltip = new TipInfo(StringTable.DWFImportOptionsTooltipTitle,
                    StringTable.DWFImportOptionsTooltipSingleSheetText);
            }
            else
            {
                Tooltip = new TipInfo(StringTable.DWFImportOptionsTooltipTitle,
                    StringTable.DWFImportOptionsTooltipMultiSheetText);
            }
        }

        /// <summary>
        /// Update single-line sheet summary text
        /// </summary>
        private void UpdateSheetSummary()
        {
            // This needs a selected sheet item, and FillAndSelectLayout always sets one when at
            // least one layout exists.
            string sheetName = mSheetDropDown.SelectedCommonItem.Text;
            string summaryText = string.Format(StringTable.DWFImportOptionsSheet, sheetName);

            mSheetSummaryEntry.Text = summaryText;
        }

        // Update single-line stroke type summary text
        private void UpdateStrokeTypeSummary(string strokeName)
        {
            string summaryText = string.Format(StringTable.DWFImportOptionsStrokeType, strokeName);

            mStrokeTypeSummaryEntry.Text = summaryText;
        }

        /// <summary>
        /// Fill all layout names and make current file selection as default 
        /// </summary>
        private void FillAndSelectLayout()
        {
            if (LayoutCount() <= 0)
            {
                return;
            }

            // Mutes mSheetDropDown_SelectedIndexChanged so that clearing and refilling the list
            // does not overwrite the context's SelectedLayout.
            mIgnoreChanges = true;

            CommonComboBoxItem selectionItem = null;
            mSheetDropDown.Items.Clear();
            for (int i = 0; i < this.LayoutCount(); i++)
            {
                // Add items into dropdown list of root file selection
                ILayoutInfo layoutInfo = mContext.MultiLayoutDoc.Layouts[i];
                CommonComboBoxItem item = this.NewSheetItem(i, layoutInfo);
                mSheetDropDown.CommonItems.Add(item);

                // Find saved item and set it to be the default one
                if (layoutInfo == mContext.SelectedLayout)
                {
                    selectionItem = item;
                }
            }

            if (selectionItem != null)
            {
                mSheetDropDown.SelectedItem = selectionItem;
            }
            else
            {
                // When no layout matches, the first sheet is shown, but the context is left
                // unchanged because the handler is muted.
                mSheetDropDown.SelectedIndex = 0;
            }

            mIgnoreChanges = false;
        }

        private CommonComboBoxItem NewSheetItem(int i, ILayoutInfo info)
        {
            CommonComboBoxItem item = new CommonComboBoxItem();
            // An unnamed layout gets a 1-based number through the string table; for example, the
            // fourth layout (i = 3) is formatted with 4.
            if (string.IsNullOrEmpty(info.Name))
            {
                item.Text = string.Format(
                    System.Globalization.NumberFormatInfo.InvariantInfo,
                    StringTable.DWFImportOptionsNullLayoutName, i + 1);
            }
            else
            {
                item.Text = info.Name;
            }

            // The layout object is kept in Tag so the sheet handler and UpdateSheetSelection can
            // map an item back to its layout.
            item.Tag = info;
            return item;
        }

        private int LayoutCount()
        {
            return mContext.MultiLayoutDoc.Layouts.Count;
        }

        // Event handler to handle index changed of sheet selection dropdown list
        private void mSheetDropDown_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (mIgnoreChanges)
            {
                return;
            }

            CommonComboBox dropDown = (CommonComboBox)sender;
            CommonComboBoxItem selection =
                (CommonComboBoxItem)dropDown.SelectedCommonItem;

            if (selection == null)
            {
                return;
            }

            // Stores the chosen layout and asks the model to refresh its state before the summary
            // line is rewritten.
            mContext.SelectedLayout = (ILayoutInfo)selection.Tag;
            mModel.UpdateModelState();

            this.UpdateSheetSummary();
        }

        private void mStrokeDropDown_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (mIgnoreChanges)
            {
                return;
            }

            // None as default
            IAppearanceStyle defaultStroke = null;
            // Index 0 is "None" and maps to null. Any other item's text is a key in
            // mDefaultStrokeDic, because each of those items was added together with its
            // dictionary entry.
            if (mStrokeDropDown.SelectedIndex != 0)
            {
                // Stroke selection
                defaultStroke = this.mDefaultStrokeDic[mStrokeDropDown.SelectedCommonItem.Text];
            }

            mContext.DefaultStroke = defaultStroke;

            // Update summary text
            this.UpdateStrokeTypeSummary(mStrokeDropDown.SelectedCommonItem.Text);
        }

        /// <summary>
        /// Fill all stroke names and make current file stroke selection as default 
        /// </summary>
        private void FillAndSelectStrokes()
        {
            // Mutes the stroke handler while items are added and the initial index is set. The
            // handler is replayed once at the end.
            mIgnoreChanges = true;

            // Add "None" selection
            this.AddNoneSelection(mStrokeDropDown);

            // Make current file stroke selection as default if the file contains strokes
            StyleManager.MakeCollection(mContext.Document,
                AppearanceStyleCollectionIDs.AppearanceStyleStrokeCollectionID);
            // The collection made on the previous line is then read through the shared filter,
            // which may return null. In that case only "None" is offered.
            List<IAppearanceStyle> strokes =
                DWGImportWizard.StyleAssignmentsPage.GetFilteredStrokeElements(mContext.Document);
            if (strokes != null)
            {
                foreach (IAppearanceStyle style in strokes)
                {
                    mStrokeDropDown.CommonItems.Add(new CommonComboBoxItem(style.Name));
                    // Dictionary.Add throws on a repeated key, so the filtered styles must have
                    // unique names.
                    mDefaultStrokeDic.Add(style.Name, style);
                }
            }

            // Set default selected item
            string name = mContext.DefaultStrokeName;
            // For example, a saved name that equals the "None" text is not a dictionary key, but
            // GetIndexByName finds it at 0. A name matching neither, or an empty one, falls back
            // to index 0.
            if (!string.IsNullOrEmpty(name)
                && (this.mDefaultStrokeDic.ContainsKey(name) ||
                    this.GetIndexByName(name) != -1))
            {
                // Could be "None"
                mStrokeDropDown.SelectedIndex = this.GetIndexByName(name);
            }
            else
            {
                // None as default
                mStrokeDropDown.SelectedIndex = 0;
            }

            mIgnoreChanges = false;
            // Replays the muted handler once so the context's DefaultStroke and the summary line
            // match the selection made above.
            this.mStrokeDropDown_SelectedIndexChanged(this, System.EventArgs.Empty);
        }

        private void AddNoneSelection(CommonComboBox comboBox)
        {
            comboBox.CommonItems.Add(new CommonComboBoxItem(StringTable.NoneSelection));
        }

        /// <summary>
        /// Returns the highest index whose text equals the name, or -1 if none does.
        /// </summary>
        private int GetIndexByName(string name)
        {
            // Reverse for loop for faster search
            for (int i = mStrokeDropDown.CommonItems.Count - 1; i >= 0; i--)
            {
                if (mStrokeDropDown.CommonItems[i].Text == name)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Syncs the dropdowns from the context. mIgnoreChanges is held around each selection
        /// update so the dropdown handlers do not write the value straight back. Because the
        /// handlers are muted, the summary lines are then refreshed here.
        /// </summary>
        private void Context_ValueChanged(object sender,
            WizardPropertyChangedEventArgs args)
        {
            // For multi-sheet file
            if (args.PropertyName == "SelectedLayout" && 
                !this.IsSingleSheet())
            {
                mIgnoreChanges = true;
                this.UpdateSheetSelection();
                mIgnoreChanges = false;

                this.UpdateSheetSummary();
            }
            // The constant must equal the context's property name, or stroke changes made
            // elsewhere are never reflected.
            if (args.PropertyName == kDefaultStrokeNameString)
            {
                mIgnoreChanges = true;
                this.UpdateStrokeSelection();
                mIgnoreChanges = false;

                this.UpdateStrokeTypeSummary(mStrokeDropDown.SelectedCommonItem.Text);
            }

        }

        private void UpdateStrokeSelection()
        {
            if (mStrokeDropDown.CommonItems.Count == 0)
            {
                return;
            }

            // Find item same as context selection
            foreach (CommonComboBoxItem item in mStrokeDropDown.CommonItems)
            {
                // If no item has the context's name, the current selection stays as it is.
                if (item.Text == mContext.DefaultStrokeName)
                {
                    mStrokeDropDown.SelectedCommonItem = item;
                    break;
                }
            }
        }

        private void UpdateSheetSelection()
        {
            // Find item same as context selection
            foreach (CommonComboBoxItem item in mSheetDropDown.CommonItems)
            {
                if ((ILayoutInfo)item.Tag == mContext.SelectedLayout)
                {
                    mSheetDropDown.SelectedCommonItem = item;
                    break;
                }
            }
        }
        #endregion

        // --------------------------------------------------------------------
        #region Fields
        private const string kDefaultStrokeNameString = "DefaultStrokeName";

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Label mStroketypeDescriptionLabel;
        private Label mStrokeTypeLabel;
        private CommonComboBox mStrokeDropDown;
        private Label mSheetLabel;
        private CommonComboBox mSheetDropDown;

        private IWizardModel mModel;
        private DWFImportWizardContext mContext;
        // Summary control
        private SummaryPanel mSummaryPanel;
        /// <summary>
        /// Maps each listed style name to its style object; "None" has no entry here.
        /// </summary>
        private Dictionary<string, IAppearanceStyle> mDefaultStrokeDic;
        private SimpleTextEntry mSheetSummaryEntry;
        private SimpleTextEntry mStrokeTypeSummaryEntry;
        /// <summary>
        /// True while the page itself is filling or selecting items; both dropdown handlers return
        /// at once while it is set.
        /// </summary>
        private bool mIgnoreChanges;
        #endregion
    }
}

/*
 * Hosts an IWizardModel in a modal dialog, with a navigation list of steps on the left and the
 * current step's view on the right. The model's PropertyChanged events come into
 * WizardModel_PropertyChanged, which rebuilds the list, swaps the view or enables the Back, Next
 * and Finish buttons. User actions go the other way: they call GoNext or GoPrevious, or set
 * CurrentStep after the earlier steps validate. ShowWizard resets the model, fills the list, hands
 * out the shared tooltip and restores the saved show/hide state before showing the dialog. The
 * flag mIgnoreNavigationSelectionChange keeps the form's own changes to the list selection from
 * re-entering the selection handler.
 */
namespace LANDEFEN.UI.CustomControls.Wizard { 
    using System;
    using System.Windows.Forms;

    using System.ComponentModel;
    using System.Drawing;
    public class WizardForm : CustomModalDialog {
        /// <summary>
        /// These keys store whether the navigation list is opened, through CustomControlDefaults.
        /// The key also includes GetType(), so each subclass keeps its own setting.
        /// </summary>
        private const string kWizarFormCategory = "WizardFormCategory";
        private const string kShowSummary = "ShowSummary";
        private System.ComponentModel.IContainer components;
        private V12Button mCancelButton;
        private V12Button mBackButton;
        private V12Button mNextButton;
        private V12Button mFinishButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private NavigationList mNavigationList;
        private System.Windows.Forms.Panel panel1;
        private RichToolTip mRichToolTip;

        protected System.Windows.Forms.SplitContainer mSplitContainer;
        protected RolloverLinkLabel mShowSettingsLinkLabel;
        protected ImageButton mRestoreDefaultsButton;

        /// <summary>
        /// Set while the form itself changes the list's items or selection, so
        /// mNavigationList_SelectedIndexChanged returns at once instead of validating and pushing a
        /// step back into the model.
        /// </summary>
        private bool mIgnoreNavigationSelectionChange;
        private IWizardModel mWizardModel;
        /// <summary>
        /// The context this form is subscribed to. It is kept so the handler can be detached from
        /// the old context when the model's Context changes, and again on dispose.
        /// </summary>
        private WizardContext mContext;
        private TipInfo mShowSettingsTipInfo;
        /// <summary>
        /// The minimum client size measured from the designer layout in the constructor. The
        /// MinimumClientSize setter uses it as a floor.
        /// </summary>
        private System.Drawing.Size mDefaultMinimumClientSize;
        /// <summary>
        /// These icons are static, so every instance shares them; OnLoad creates them on first use.
        /// </summary>
        private static V12Icon kRestoreButtonDefaultIcon;
        private static V12Icon kRestoreButtonRolloverIcon;
        private static V12Icon kRestoreButtonDisabledIcon;
        #region constructors & destructors
        /// <summary>
        /// SwitchStepView(null) runs first and takes the current step's view out of Panel2, so the
        /// form's own disposal does not dispose that view with its child controls. The model is
        /// disposed here as well, so the form owns the model passed to it.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                SwitchStepView(null);
                components.Dispose();
                if (mContext != null) {
                    mContext.ValueChanged -= ContextValueChangedHandler;
                    mContext = null;
                }
                if (mWizardModel != null) {
                    mWizardModel.PropertyChanged -= this.WizardModel_PropertyChanged;
                    mWizardModel.Dispose();
                    mWizardModel = null;
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
            LANDEFEN.UI.CustomControls.TipInfo tipInfo1 = new LANDEFEN.UI.CustomControls.TipInfo();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.mCancelButton = new LANDEFEN.UI.CustomControls.V12Button();
            this.mBackButton = new LANDEFEN.UI.CustomControls.V12Button();
            this.mNextButton = new LANDEFEN.UI.CustomControls.V12Button();
            this.mFinishButton = new LANDEFEN.UI.CustomControls.V12Button();
            this.mSplitContainer = new System.Windows.Forms.SplitContainer();
            this.mNavigationList = new LANDEFEN.UI.CustomControls.Wizard.NavigationList();
            this.panel1 = new System.Windows.Forms.Panel();
            this.mRestoreDefaultsButton = new LANDEFEN.UI.CustomControls.ImageButton();
            this.mShowSettingsLinkLabel = new LANDEFEN.UI.CustomControls.RolloverLinkLabel();
            this.mRichToolTip = new LANDEFEN.UI.CustomControls.RichToolTip(this.components);
            tableLayoutPanel2.SuspendLayout();
            this.mSplitContainer.Panel1.SuspendLayout();
            this.mSplitContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.BackColor = System.Drawing.Color.FromArgb(239, 239, 239);
            tableLayoutPanel2.Controls.Add(this.mCancelButton, 0, 0);
            tableLayoutPanel2.Controls.Add(this.mBackButton, 1, 0);
            tableLayoutPanel2.Controls.Add(this.mNextButton, 2, 0);
            tableLayoutPanel2.Controls.Add(this.mFinishButton, 3, 0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // mCancelButton
            // 
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.mCancelButton.LocationHint = new System.Drawing.Point(-1, -1);
            this.mCancelButton.LocationHintX = -1;
            this.mCancelButton.LocationHintY = -1;
            this.mCancelButton.MarginBottom = 0;
            this.mCancelButton.MarginLeft = 0;
            this.mCancelButton.MarginRight = 0;
            this.mCancelButton.MarginTop = 0;
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.ShowControl = true;
            this.mCancelButton.SizeHint = new System.Drawing.Size(0, 0);
            this.mCancelButton.SizeHintHeight = 0;
            this.mCancelButton.SizeHintWidth = 0;
            this.mCancelButton.UseVisualStyleBackColor = true;
            this.mCancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // mBackButton
            // 
            resources.ApplyResources(this.mBackButton, "mBackButton");
            this.mBackButton.LocationHint = new System.Drawing.Point(-1, -1);
            this.mBackButton.LocationHintX = -1;
            this.mBackButton.LocationHintY = -1;
            this.mBackButton.MarginBottom = 0;
            this.mBackButton.MarginLeft = 0;
            this.mBackButton.MarginRight = 0;
            this.mBackButton.MarginTop = 0;
            this.mBackButton.Name = "mBackButton";
            this.mBackButton.ShowControl = true;
            this.mBackButton.SizeHint = new System.Drawing.Size(0, 0);
            this.mBackButton.SizeHintHeight = 0;
            this.mBackButton.SizeHintWidth = 0;
            this.mBackButton.UseVisualStyleBackColor = true;
            this.mBackButton.Click += new System.EventHandler(this.BackButton_Click);
            // 
            // mNextButton
            // 
            resources.ApplyResources(this.mNextButton, "mNextButton");
            this.mNextButton.LocationHint = new System.Drawing.Point(-1, -1);
            this.mNextButton.LocationHintX = -1;
            this.mNextButton.LocationHintY = -1;
            this.mNextButton.MarginBottom = 0;
            this.mNextButton.MarginLeft = 0;
            this.mNextButton.MarginRight = 0;
            this.mNextButton.MarginTop = 0;
            this.mNextButton.Name = "mNextButton";
            this.mNextButton.ShowControl = true;
            this.mNextButton.SizeHint = new System.Drawing.Size(0, 0);
            this.mNextButton.SizeHintHeight = 0;
            this.mNextButton.SizeHintWidth = 0;
            this.mNextButton.UseVisualStyleBackColor = true;
            this.mNextButton.Click += new System.EventHandler(this.NextButton_Click);
            // 
            // mFinishButton
            // 
            resources.ApplyResources(this.mFinishButton, "mFinishButton");
            this.mFinishButton.LocationHint = new System.Drawing.Point(-1, -1);
            this.mFinishButton.LocationHintX = -1;
            this.mFinishButton.LocationHintY = -1;
            this.mFinishButton.MarginBottom = 0;
            this.mFinishButton.MarginLeft = 0;
            this.mFinishButton.MarginRight = 0;
            this.mFinishButton.MarginTop = 0;
            this.mFinishButton.Name = "mFinishButton";
            this.mFinishButton.ShowControl = true;
            this.mFinishButton.SizeHint = new System.Drawing.Size(0, 0);
            this.mFinishButton.SizeHintHeight = 0;
            this.mFinishButton.SizeHintWidth = 0;
            this.mFinishButton.UseVisualStyleBackColor = true;
            this.mFinishButton.Click += new System.EventHandler(this.FinishButton_Click);
            // 
            // mSplitContainer
            // 
            resources.ApplyResources(this.mSplitContainer, "mSplitContainer");
            this.mSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mSplitContainer.MinimumSize = new System.Drawing.Size(668, 422);
            this.mSplitContainer.Name = "mSplitContainer";
            // 
            // mSplitContainer.Panel1
            // 
            this.mSplitContainer.Panel1.BackColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.mSplitContainer.Panel1.Controls.Add(this.mNavigationList);
            this.mSplitContainer.Panel1.Controls.Add(this.panel1);
            // 
            // mSplitContainer.Panel2
            // 
            this.mSplitContainer.Panel2.BackColor = System.Drawing.Color.White;
            // 
            // mNavigationList
            // 
            this.mNavigationList.AllOpened = false;
            resources.ApplyResources(this.mNavigationList, "mNavigationList");
            this.mNavigationList.Name = "mNavigationList";
            this.mNavigationList.Layout += new System.Windows.Forms.LayoutEventHandler(this.mNavigationList_Layout);
            this.mNavigationList.SelectedIndexChanged += new System.EventHandler(this.mNavigationList_SelectedIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.mRestoreDefaultsButton);
            this.panel1.Controls.Add(this.mShowSettingsLinkLabel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // mRestoreDefaultsButton
            // 
            resources.ApplyResources(this.mRestoreDefaultsButton, "mRestoreDefaultsButton");
            this.mRestoreDefaultsButton.DisabledImage = null;
            this.mRestoreDefaultsButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.mRestoreDefaultsButton.FlatAppearance.BorderSize = 0;
            this.mRestoreDefaultsButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.mRestoreDefaultsButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.mRestoreDefaultsButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.mRestoreDefaultsButton.Image = null;
            this.mRestoreDefaultsButton.Name = "mRestoreDefaultsButton";
            this.mRestoreDefaultsButton.RolloverImage = null;
            tipInfo1.DetailsText = null;
            resources.ApplyResources(tipInfo1, "tipInfo1");
            this.mRichToolTip.SetTipInfo(this.mRestoreDefaultsButton, tipInfo1);
            this.mRestoreDefaultsButton.Click += new System.EventHandler(this.mRestoreDefaultsButton_Click);
            // 
            // mShowSettingsLinkLabel
            // 
            this.mShowSettingsLinkLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(41, 25, 102);
            resources.ApplyResources(this.mShowSettingsLinkLabel, "mShowSettingsLinkLabel");
            this.mShowSettingsLinkLabel.LinkColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.mShowSettingsLinkLabel.Name = "mShowSettingsLinkLabel";
            this.mShowSettingsLinkLabel.RolloverColor = System.Drawing.Color.FromArgb(41, 25, 102);
            this.mShowSettingsLinkLabel.TabStop = true;
            this.mShowSettingsLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mShowSettingsLinkLabel_LinkClicked);
            // 
            // mRichToolTip
            // 
            this.mRichToolTip.Active = true;
            this.mRichToolTip.AutomaticDelay = 500;
            this.mRichToolTip.AutoPopDelay = 5000;
            this.mRichToolTip.BorderColor = System.Drawing.Color.FromArgb(134, 134, 134);
            resources.ApplyResources(this.mRichToolTip, "mRichToolTip");
            this.mRichToolTip.ForeColor = System.Drawing.SystemColors.InfoText;
            this.mRichToolTip.InitialDelay = 500;
            this.mRichToolTip.ReshowDelay = 100;
            this.mRichToolTip.UseAnimation = true;
            this.mRichToolTip.UseFading = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.mCancelButton;
            this.Controls.Add(this.mSplitContainer);
            this.Controls.Add(tableLayoutPanel2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardForm";
            tableLayoutPanel2.ResumeLayout(false);
            this.mSplitContainer.Panel1.ResumeLayout(false);
            this.mSplitContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Fonts are set before the size is measured, so the sizes read afterwards reflect them.
        /// The window's MinimumSize is then fixed to the outer size that matches the default
        /// minimum client area.
        /// </summary>
        public WizardForm() {
            InitializeComponent();
            mRichToolTip.Font =  CustomControlDefaults.GetUIFont(9, FontStyle.Regular);
            this.Font = CustomControlDefaults.GetUIFont(11, FontStyle.Regular);
            mSplitContainer.Panel2MinSize = 454;
            mDefaultMinimumClientSize = MinimumClientSize;
            ClientSize = mDefaultMinimumClientSize;
            MinimumSize = Size;
            mShowSettingsTipInfo = new TipInfo();
            mRichToolTip.SetTipInfo(mShowSettingsLinkLabel, mShowSettingsTipInfo);
        }

        /// <summary>
        /// The getter stacks the split container's minimum height on top of the button row, and
        /// takes the wider of the two as the width. For example, a 668x422 minimum over a 500x40
        /// button row gives 668x462.
        /// </summary>
        private System.Drawing.Size MinimumClientSize {
            get {
                System.Drawing.Size size = new System.Drawing.Size();
                System.Drawing.Size mins = mSplitContainer.MinimumSize;
                size.Width = Math.Max(mins.Width, tableLayoutPanel2.Width);
                size.Height = mSplitContainer.MinimumSize.Height + tableLayoutPanel2.Height;
                return size;
            }
            // If either dimension is below the default, the whole default is used. MinimumSize is
            // cleared before ClientSize is assigned so that a smaller size is accepted; it is then
            // locked to the new outer Size, so the minimum always equals the size just set.
            set {
                System.Drawing.Size newMinimums = value;
                if ((newMinimums.Width < mDefaultMinimumClientSize.Width) || (newMinimums.Height < mDefaultMinimumClientSize.Height)) {
                    newMinimums = mDefaultMinimumClientSize;
                }
                mSplitContainer.MinimumSize = new System.Drawing.Size(mSplitContainer.MinimumSize.Width, newMinimums.Height - tableLayoutPanel2.Height);
                MinimumSize = System.Drawing.Size.Empty;
                ClientSize = newMinimums;
                MinimumSize = Size;
            }
        }

        /// <summary>
        /// The model must not be null: ShowWizard and the button handlers dereference it. The
        /// parameterless constructor leaves it null.
        /// </summary>
        public WizardForm(IWizardModel wizardModel)
            : this() {
            mWizardModel = wizardModel;
            mWizardModel.PropertyChanged += WizardModel_PropertyChanged;
        }
        #endregion constructors & destructors

        #region public methods
        public DialogResult ShowWizard() {
            return ShowWizard(null);
        }

        /// <summary>
        /// The model is reset before the list is filled, so the list shows the reset state.
        /// Tooltips are assigned after that, to the steps the model now enumerates.
        /// </summary>
        public DialogResult ShowWizard(Form owner) {
            mWizardModel.Reset();
            UpdateNavigationList(WizardModel);
            InitializeWizardStepToolTips(WizardModel);
            RestoreShowHideSettings();
            return ShowDialog(owner, /* centered */ true);
        }
        #endregion public methods

        #region protected methods & properties
        protected IWizardModel WizardModel { get { return mWizardModel; } }

        /// <summary>
        /// Subclasses override this to clear their own saved defaults. The base version removes
        /// only the saved show/hide flag. It is called after the user confirms the restore prompt.
        /// </summary>
        protected virtual void OnResetDefaultSettings(EventArgs e) {
            CustomControlDefaults.RemoveDefault(kWizarFormCategory, this.GetType(), kShowSummary);
        }

        private void RestoreShowHideSettings() {
            // When nothing has been saved, the default false leaves the list closed.
            SetNavigationListOpenState((bool)CustomControlDefaults.GetDefault(kWizarFormCategory, this.GetType(), kShowSummary, false));
        }

        private void SaveShowHideSettings() {
            CustomControlDefaults.SetDefault(kWizarFormCategory, this.GetType(), kShowSummary, mNavigationList.AllOpened);
        }



        #endregion protected methods & properties

        #region overrides & event handlers
        /// <summary>
        /// Places the dialog 100 pixels right of and 150 pixels below the top-level form's
        /// location, replacing whatever position the base set.
        /// </summary>
        protected override void SetInitialWindowState() {
            base.SetInitialWindowState();

            System.Drawing.Point startPoint = CustomControlDefaults.TopLevelForm.Location;
            startPoint.Offset(100, 150);
            Location = startPoint;
        }

        /// <summary>
        /// The context is saved only when the dialog result is OK, so Cancel or the close box
        /// discards its changes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
            if ((DialogResult == DialogResult.OK) && (WizardModel != null) && (WizardModel.Context != null)) {
                WizardModel.Context.Save();
            }
        }

        /// <summary>
        /// In design mode it returns before loading any icons. When the first control in Panel2 is
        /// a panel step, that step receives focus.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            if (DesignMode) {
                return;
            }

            //load up the restore button icons
            if (kRestoreButtonDefaultIcon == null) {
                kRestoreButtonDefaultIcon = new V12Icon(@"IW-Restore-Defaults_12.png", 0, 12, 12);
            }
            if (kRestoreButtonDisabledIcon == null) {
                kRestoreButtonDisabledIcon = new V12Icon(@"IW-Restore-Defaults_12.png", 0, 12, 12);
            }
            if (kRestoreButtonRolloverIcon == null) {
                kRestoreButtonRolloverIcon = new V12Icon(@"IW-Restore-Defaults_12.png", 0, 12, 12);
            }

            mRestoreDefaultsButton.Image = kRestoreButtonDefaultIcon.Bitmap;
            mRestoreDefaultsButton.DisabledImage = kRestoreButtonDisabledIcon.Bitmap;
            mRestoreDefaultsButton.RolloverImage = kRestoreButtonRolloverIcon.Bitmap;

            mNavigationList.Width = mSplitContainer.Panel1.Width;

            if (mSplitContainer.Panel2.Controls.Count > 0) {
                APanelWizardStep panel = mSplitContainer.Panel2.Controls[0] as APanelWizardStep;
                if (panel != null) {
                    panel.SetFocus();
                }
            }
        }

        /// <summary>
        /// A protected helper for subclasses. It scales the splitter distance from the 96-DPI
        /// layout to the current DPI; at 144 DPI, a distance of 200 becomes 300.
        /// </summary>
        protected void AdjustSplitterDistanceByDPI() {
            SizeF cur = CurrentAutoScaleDimensions;
            if (cur.Width != 96) {
                mSplitContainer.SplitterDistance = (int)((CurrentAutoScaleDimensions.Width*mSplitContainer.SplitterDistance)/96);
            }
        }

        /// <summary>
        /// Gives each panel-based step the form's tooltip, so the steps share its delays and
        /// styling.
        /// </summary>
        private void InitializeWizardStepToolTips(IWizardModel WizardModel) {
            foreach (IWizardStep wizardStep in WizardModel) {
                APanelWizardStep panelWizardStep = wizardStep as APanelWizardStep;
                if (panelWizardStep != null) {
                    panelWizardStep.RichToolTip = mRichToolTip;
                }
            }
        }

        /// <summary>
        /// Marks the request as handled and passes the current step's MoreInfoURLLink to
        /// InvokeHelp. Steps that are not panel steps get no help call.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent) {
            hevent.Handled = true;
            APanelWizardStep panelWizardStep = WizardModel.CurrentStep as APanelWizardStep;
            if (panelWizardStep != null) {
                this.InvokeHelp(panelWizardStep.MoreInfoURLLink);
            }
            base.OnHelpRequested(hevent);
        }

        /// <summary>
        /// Does nothing in the base class; subclasses override it to show help for the topic.
        /// </summary>
        protected virtual void InvokeHelp( string topicId) {
            
        }

        private void CancelButton_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.Cancel;
        }

        private void BackButton_Click(object sender, EventArgs e) {
            mWizardModel.GoPrevious();
        }

        /// <summary>
        /// The current step must validate, with this form as owner, before the model advances. If
        /// it fails, the wizard stays on that step.
        /// </summary>
        private void NextButton_Click(object sender, EventArgs e) {
            if (mWizardModel.CurrentStep == null) return;
            if (mWizardModel.CurrentStep.Validate(this)) {
                mWizardModel.GoNext();
            }
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it. OnClosing then saves the context because
        /// the result is OK.
        /// </summary>
        private void FinishButton_Click(object sender, EventArgs e) {
            if (mWizardModel.IsComplete) {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// To jump through the list, every step before the target must validate. If one fails, the
        /// selection snaps back to the model's current step.
        /// </summary>
        private void mNavigationList_SelectedIndexChanged(object sender, EventArgs e) {
            if (mIgnoreNavigationSelectionChange) return;
            if (mNavigationList.SelectedItem == null) return;
            if (ValidateSteps()) {
                mWizardModel.CurrentStep = (IWizardStep)(mNavigationList.SelectedItem.Tag);
            }
            else {
                SetNavigationListCurrentItem(mWizardModel.CurrentStep);
            }
        }

        /// <summary>
        /// Only steps before the selected index are checked, in order, stopping at the first
        /// failure. For example, selecting index 3 validates steps 0, 1 and 2. If the item is not
        /// found, IndexOf gives -1 and the method returns true.
        /// </summary>
        private bool ValidateSteps() {
            int selectedIndex = mNavigationList.Items.IndexOf(mNavigationList.SelectedItem);
            for (int ndx = 0; ndx < selectedIndex; ++ndx) {
                IWizardStep wizStep = (IWizardStep)(mNavigationList.Items[ndx].Tag);
                if (!wizStep.Validate(this)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The guard stays up while the list is cleared and refilled, so the selection events this
        /// causes do not reach the model. Each item's Tag holds its step, which the selection and
        /// validation code uses to map items back to steps.
        /// </summary>
        private void RefillNavigationList(IWizardModel wizardModel) {
            mIgnoreNavigationSelectionChange = true;
            //remove the NavigationItem tooltips so that the WizardSteps show which tooltip
            foreach (NavigationItem navItem in mNavigationList.Items) {
                mRichToolTip.SetTipInfo(navItem, null);
            }
            mNavigationList.Items.Clear();
            foreach (IWizardStep wizSrtep in wizardModel) {
                NavigationItem item = new NavigationItem();
                item.Title = wizSrtep.StepName;
                item.ContentControl = wizSrtep.SummaryPanel;
                item.Tag = wizSrtep;
                mNavigationList.Items.Add(item);
                mRichToolTip.SetTipInfo(item, wizSrtep.Tooltip);
            }
            mIgnoreNavigationSelectionChange = false;
        }

        /// <summary>
        /// Dispatches on the property name string; any name not listed is ignored.
        /// </summary>
        private void WizardModel_PropertyChanged(object sender, WizardPropertyChangedEventArgs args) {
            if (args.PropertyName == "Steps") {
                UpdateNavigationList(mWizardModel);
                InitializeWizardStepToolTips(WizardModel);
            }
            else if (args.PropertyName == "CurrentStep") {
                SetCurrentStep(mWizardModel.CurrentStep);
            }
            else if (args.PropertyName == "IsLastStep") {
                mNextButton.Enabled = !mWizardModel.AtLastStep;
            }
            else if (args.PropertyName == "IsFirstStep") {
                mBackButton.Enabled = !mWizardModel.AtFirstStep;
            }
            else if (args.PropertyName == "IsComplete") {
                mFinishButton.Enabled = mWizardModel.IsComplete;
            }
            else if (args.PropertyName == "Context") {
                UpdateContextPropertyChangedEvent();
            }
        }

        /// <summary>
        /// List updates are suspended while the list is rebuilt. SetCurrentStep is called only for
        /// a non-null step because it throws on null.
        /// </summary>
        private void UpdateNavigationList(IWizardModel wizardModel) {
            mNavigationList.SuspendUpdate();
            RefillNavigationList(wizardModel);
            if (wizardModel.CurrentStep != null) {
                SetCurrentStep(wizardModel.CurrentStep);
            }
            mNavigationList.ResumeUpdate();
        }

        /// <summary>
        /// Throws when wizardStep is null. Otherwise it updates the list selection first and then
        /// the displayed view.
        /// </summary>
        private void SetCurrentStep(IWizardStep wizardStep) {
            ThrowHelper.CheckArgumentNull(wizardStep, "wizardStep");
            SetNavigationListCurrentItem(wizardStep);
            SwitchStepView(wizardStep);
        }

        /// <summary>
        /// A null step empties Panel2. If the step's view is already shown, nothing happens. A step
        /// whose View is null leaves Panel2 empty.
        /// </summary>
        private void SwitchStepView(IWizardStep wizardStep) {
            if (wizardStep == null) {
                mSplitContainer.Panel2.Controls.Clear();
                return;
            }

            System.Windows.Forms.Control viewInDisplay = (mSplitContainer.Panel2.Controls.Count > 0) ? mSplitContainer.Panel2.Controls[0] : null;
            if (wizardStep.View == viewInDisplay) return;

            mSplitContainer.Panel2.SuspendLayout();
            //remove the current view, if necessary
            mSplitContainer.Panel2.Controls.Clear();

            if (wizardStep.View != null) {
                wizardStep.View.Dock = DockStyle.Fill;
                mSplitContainer.Panel2.Controls.Add(wizardStep.View);
            }
            mSplitContainer.Panel2.ResumeLayout(true);
        }

        /// <summary>
        /// Items are matched to the step by reference. If no item matches, the selection is left
        /// unchanged.
        /// </summary>
        private void SetNavigationListCurrentItem(IWizardStep wizardStep) {
            foreach (NavigationItem item in mNavigationList.Items) {
                if (item.Tag == wizardStep) {
                    mIgnoreNavigationSelectionChange = true;
                    mNavigationList.SelectedItem = item;
                    mIgnoreNavigationSelectionChange = false;
                    break;
                }
            }
        }

        private void mShowSettingsLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            mRichToolTip.Refresh();
            SetNavigationListOpenState(!mNavigationList.AllOpened);
        }

        /// <summary>
        /// The link text and tooltip follow the state that results, and the state is saved at once.
        /// </summary>
        private void SetNavigationListOpenState(bool open) {
            mNavigationList.AllOpened = open;

            if (mNavigationList.AllOpened) {
                mShowSettingsLinkLabel.Text = StringTable.ImportWizardHideCurrentSettings;
                mShowSettingsTipInfo.Title = StringTable.HideImportSettings;
                mShowSettingsTipInfo.TooltipText = StringTable.HideImportSettingsTooltip;
            }
            else {
                mShowSettingsLinkLabel.Text = StringTable.ImportWizardShowCurrentSettings;
                mShowSettingsTipInfo.Title = StringTable.ShowImportSettings;
                mShowSettingsTipInfo.TooltipText = StringTable.ShowImportSettingsTooltip;
            }

            SaveShowHideSettings();
        }

        /// <summary>
        /// After the user confirms, the reset hook runs and the button is disabled.
        /// ContextValueChangedHandler enables it again when a context value changes.
        /// </summary>
        private void mRestoreDefaultsButton_Click(object sender, EventArgs e) {
            mRichToolTip.Refresh();
            DialogResult result = V12MessageBox.Show(this, StringTable.WizardRestoreSettingsWarning
                    , null, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

            if (result == DialogResult.Yes) {
                OnResetDefaultSettings(EventArgs.Empty);
                mRestoreDefaultsButton.Enabled = false;
            }
        }

        /// <summary>
        /// The handler is detached from the old context before it is attached to the new one, so a
        /// context is never subscribed twice and the old one no longer calls back.
        /// </summary>
        private void UpdateContextPropertyChangedEvent() {
            if (mContext != null) {
                mContext.ValueChanged -= ContextValueChangedHandler;
            }

            mContext = mWizardModel.Context;

            if (mContext != null) {
                mContext.ValueChanged += ContextValueChangedHandler;
            }
        }

        private void ContextValueChangedHandler(object sender, WizardPropertyChangedEventArgs args) {
            mRestoreDefaultsButton.Enabled = true;
        }

        /// <summary>
        /// The minimum height follows the navigation list, the settings panel and the button row,
        /// while the width stays at the current client width. The setter falls back to the default
        /// when this total is smaller.
        /// </summary>
        private void mNavigationList_Layout(object sender, LayoutEventArgs e) {
            System.Drawing.Size minimumClientSize = new System.Drawing.Size(ClientSize.Width, mNavigationList.Height + panel1.Height + tableLayoutPanel2.Height);
            MinimumClientSize = minimumClientSize; 
        }

        /// <summary>
        /// After the default hit test, any edge or corner hit other than top or bottom is reported
        /// as plain border. Only vertical resizing then shows a sizing cursor.
        /// </summary>
        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            const int WM_NCHITTEST = 0x0084;
            const int HTBORDER = 18;
            if (m.Msg == WM_NCHITTEST) {
                int htValue = m.Result.ToInt32();
                if (IsResizing(htValue) && !IsVerticalResizing(htValue)) {
                    // The window is actually not going to resize, so make sure it doesn't look like it is sizeable.
                    m.Result = new IntPtr(HTBORDER);
                }
            }
        }

        /// <summary>
        /// The range 0xA to 0x11 covers the Win32 hit-test codes for the left, right, top and
        /// bottom edges and the four corners.
        /// </summary>
        private bool IsResizing(int ncHitTest) {
            return (ncHitTest >= 0xa && ncHitTest <= 0x11);
        }

        private bool IsVerticalResizing(int ncHitTest) {
            const int HTTOP = 12;
            const int HTBOTTOM = 15;
            return ncHitTest == HTTOP || ncHitTest == HTBOTTOM;
        }
        #endregion overrides & event handlers

    }
}

/*
 * Base UserControl for one wizard step, giving IWizardStep permissive defaults for subclasses to
 * override. In this base, the step is always complete, never bypassed and always valid, and
 * Prepare and ApplyState do nothing. It hosts a title, a description and a more-info link, and
 * Title reads and writes the title label. Init stores the wizard model. When the control loads
 * outside the designer, the link gets its tooltip, and clicking the link refreshes the rich
 * tooltip and sends a help message to the control's own window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace LANDEFEN.UI.CustomControls.Wizard
{
    /// <summary>
    /// Abtract class to be used when creating a a wizard panel
    /// To use this class, you would inherit one ApanelWizardStep to write your step. The representaion of the
    /// step should be in the control class, and the logic and model should be placed in a seperate class.
    /// </summary>
    #region AWizardPanel Class
    public class APanelWizardStep : UserControl, IWizardStep
    {
        #region Private Variables
        private IWizardModel mModel;

        private string mStepName;

        private string mMoreInfoLink;

        /// <summary>
        /// Must be assigned before the control loads at run time and before the link is clicked,
        /// since both paths use it without a null check.
        /// </summary>
        private RichToolTip mRichTooltip;

        private TipInfo mTipInfo = new TipInfo();
        private System.ComponentModel.IContainer components;

        protected Label mDescriptionLabel;
        private Label mTitleLabel;
        protected RolloverLinkLabel mMoreInfoLinkLabel;
        #endregion

        #region Constructor
        public APanelWizardStep()
        {
            InitializeComponent();

            // Set after InitializeComponent, so it replaces any font applied from resources.
            mTitleLabel.Font = CustomControlDefaults.GetUIFont(11, FontStyle.Bold);

        }
        #endregion Constructors

        #region Properties
        [Category("Misc")]
        public RichToolTip RichToolTip
        {
            get
            {
                return mRichTooltip;
            }
            set
            {
                mRichTooltip = value;
            }
        }

        [Category("Wizard")]
        public string MoreInfoURLLink
        {
            get
            {
                return mMoreInfoLink;
            }

            set
            {
                mMoreInfoLink = value;
            }
        }
        #endregion Public Properties

        #region Public Properties Explicit Interface Member Implementation

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control View
        {
            get
            {
                // The step serves as its own view.
                return this;
            }
        }

        /// <summary>
        /// Base steps have no summary panel; override to supply one.
        /// </summary>
        public virtual Control SummaryPanel
        {
            get
            {
                return null;
            }
        }
        [Localizable(true), Category("Wizard")]
        public string StepName
        {
            get
            {
                return mStepName;
            }
            set
            {
                mStepName = value;
            }
        }

        [DefaultValue(typeof(TipInfo), ",")]
        [Category("Wizard")]
        public virtual TipInfo Tooltip
        {
            get
            {
                return mTipInfo;
            }
            set
            {
                mTipInfo = value;
            }
        }

        [Category("Wizard"), Localizable(true)]
        public string Title
        {
            get
            {
                return mTitleLabel.Text;
            }
            set
            {
                mTitleLabel.Text = value;
            }
        }

        [Category("Wizard")]
        public virtual bool IsComplete
        {
            get { return true; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool BypassMeOnGoNext
        {
            get { return false; }
        }

        #endregion Public Properties Explicit Interface Member Implementation

        #region Public Methods
        public virtual bool Validate(IWin32Window owner)
        {
            // The default accepts the step; override to add checks.
            return true;
        }
        public virtual void Init(IWizardModel model)
        {
            mModel = model;
        }

        public virtual void Prepare()
        {
        }
        public virtual void ApplyState()
        {
        }
        public virtual void SetFocus()
        {
            // Focuses the first tab stop inside this step, searching nested containers and
            // wrapping around.
            SelectNextControl(this, true, true, true, true);

        }
        #endregion

        #region Event Handlers
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Skipped at design time.
            if (!DesignMode)
            {
                InitTooltip();
            }
        }
        #endregion  Event Handlers

        #region Internal Helper Functions

        private void InitTooltip()
        {
            mRichTooltip.SetTipInfo(this.mMoreInfoLinkLabel, new TipInfo(StringTable.Help, StringTable.ClickHereToOpenHelp));
        }
        #endregion

        #region UI

        private void mMoreInfoLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            mRichTooltip.Refresh();

            Win32.HELPINFO myHelpInfo = new Win32.HELPINFO();
            // Sets cbSize to the marshaled size of the structure before it is passed to the native
            // call.
            myHelpInfo.cbSize = Marshal.SizeOf(myHelpInfo);
            myHelpInfo.iContextType = 1;
            // Both fields carry this control's window handle; reading Handle creates the handle if
            // it does not exist yet.
            myHelpInfo.iCtrlId = this.Handle;
            myHelpInfo.hItemHandle = this.Handle;

            // SendMessage is synchronous, so the message is handled before this click handler
            // returns.
            Win32.SendMessage(this.Handle, 0x53, 0x0, ref myHelpInfo);
        }
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container and clears the model and tooltip references only
            // when the container exists, then the base disposal releases the child labels.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    mModel = null;
                    mRichTooltip = null;
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the link and the two labels, applies the localized layout from resources, hooks
        /// the link click, and sets a minimum size of 454 by 50.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(APanelWizardStep));
            this.mMoreInfoLinkLabel = new LANDEFEN.UI.CustomControls.RolloverLinkLabel();
            this.mTitleLabel = new System.Windows.Forms.Label();
            this.mDescriptionLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mMoreInfoLinkLabel
            // 
            this.mMoreInfoLinkLabel.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(25)))), ((int)(((byte)(102)))));
            resources.ApplyResources(this.mMoreInfoLinkLabel, "mMoreInfoLinkLabel");
            this.mMoreInfoLinkLabel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.mMoreInfoLinkLabel.Name = "mMoreInfoLinkLabel";
            this.mMoreInfoLinkLabel.RolloverColor = System.Drawing.Color.FromArgb(((int)(((byte)(41)))), ((int)(((byte)(25)))), ((int)(((byte)(102)))));
            this.mMoreInfoLinkLabel.TabStop = true;
            this.mMoreInfoLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mMoreInfoLinkLabel_LinkClicked);
            // 
            // mTitleLabel
            // 
            resources.ApplyResources(this.mTitleLabel, "mTitleLabel");
            this.mTitleLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(14)))), ((int)(((byte)(101)))), ((int)(((byte)(163)))));
            this.mTitleLabel.Name = "mTitleLabel";
            // 
            // mDescriptionLabel
            // 
            resources.ApplyResources(this.mDescriptionLabel, "mDescriptionLabel");
            this.mDescriptionLabel.Name = "mDescriptionLabel";
            // 
            // APanelWizardStep
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.mDescriptionLabel);
            this.Controls.Add(this.mTitleLabel);
            this.Controls.Add(this.mMoreInfoLinkLabel);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.MinimumSize = new System.Drawing.Size(454, 50);
            this.Name = "APanelWizardStep";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
    #endregion  APanelWizardStep panel
}

/*
 * Lets the user choose whether a DWG import opens a layout, a viewport or model space. Three radio
 * buttons set mOpenType, and UpdateOpenTypeControls reconciles that choice with the document's
 * layouts, syncs the buttons and places the matching sub-control in mBottomPanel. Each sub-control
 * is built lazily on first use with the shared context and summary panel, and is then kept for
 * reuse. All are reset when the context's SelectedLayout becomes null and are disposed with the
 * page. Init(model) must run before the buttons change, because Layouts reads through the context
 * it stores.
 */
namespace LANDEFEN.UI.UILib.DWGImportWizard
{
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Drawing;
   using System.Windows.Forms;

   using LANDEFEN.UI.CustomControls;
   using LANDEFEN.UI.CustomControls.Wizard;
   using LANDEFEN.UI.UILib.OpenImportDialog;

   /// <summary>
   /// Wizard Page for Selecting Layout, Viewport or ModelSpace
   /// </summary>
   public class WhatToOpenPage : APanelWizardStep
   {
      /// <summary>
      ///  Page Context
      /// </summary>
      private DWGImportWizardContext mContext;

      /// <summary>
      /// Summary Panel
      /// </summary>
      private SummaryPanel mSummaryPanel;

      /// <summary>
      /// The current choice; Init resets it to Layout, and UpdateOpenTypeControls may force it to
      /// ModelSpace.
      /// </summary>
      private OpenType mOpenType;
      /// <summary>
      /// Each of the three sub-controls stays null until its property getter first builds it, and
      /// goes back to null when disposed.
      /// </summary>
      private OpenLayoutControl mOpenLayoutControl = null;
      private OpenViewportControl mOpenViewportControl = null;
      private OpenModelSpaceControl mOpenModelSpaceControl = null;


      /// <summary>
      /// Standard dialog designer controls
      /// </summary>
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.RadioButton mLayoutRadioButton;
      private System.Windows.Forms.RadioButton mViewportRadioButton;
      private System.Windows.Forms.RadioButton mModelRadioButton;
      private System.Windows.Forms.Label mSeparatorLabel;
      private System.Windows.Forms.Panel mBottomPanel;

      /// <summary>
      /// Constructor
      /// </summary>
      public WhatToOpenPage()
      {
         // The container owns the summary panel, so Dispose(bool) releases it.
         components = new System.ComponentModel.Container();
         InitializeComponent();

         mSummaryPanel = new SummaryPanel();
         components.Add(mSummaryPanel);

         // The handlers lead to UpdateOpenTypeControls, which reads Layouts through mContext, so
         // no button may change before Init(model) has set the context.
         WireEvent();

         Tooltip = new TipInfo(StringTable.WhatToOpenTooltipTitle, StringTable.WhatToOpenTooltipText);

         MoreInfoURLLink = @"DWGImportWizardWhatToOpen";
      }

      /// <summary>
      /// Gets the SummaryPanel.
      /// </summary>
      public override Control SummaryPanel
      {
         get
         {
            return mSummaryPanel;
         }
      }

      //___________________________________________________________________________________________
      /// <summary>
      /// Initialize the Control
      /// </summary>
      public override void Init(IWizardModel model)
      {
         // base init
         base.Init(model);

         // Subscribed here and removed in Dispose; the handler re-initialises the page when the
         // selected layout is cleared.
         mContext = (DWGImportWizardContext)model.Context;
         mContext.ValueChanged += ContextValueChanged;

         // The private Init selects Layout by default and shows its sub-control.
         Init();
      }

      //___________________________________________________________________________________________
      public override void Prepare()
      {
         base.Prepare();
         // currently nothing is to be done to prepare the page.
      }

      /// <summary>
      /// Builds and initialises the sub-control once, then returns the same instance on every later
      /// call, so its state survives switching between choices.
      /// </summary>
      private OpenLayoutControl OpenLayoutControl
      {
         get
         {
            if (mOpenLayoutControl == null)
            {
               mOpenLayoutControl = new OpenLayoutControl(mContext, mSummaryPanel);
               mOpenLayoutControl.Init();
            }
            return mOpenLayoutControl;
         }
      }

      private OpenViewportControl OpenViewportControl
      {
         get
         {
            if (mOpenViewportControl == null)
            {
               mOpenViewportControl = new OpenViewportControl(mContext, mSummaryPanel);
               mOpenViewportControl.Init();
            }
            return mOpenViewportControl;
         }
      }

      private OpenModelSpaceControl OpenModelSpaceControl
      {
         get
         {
            if (mOpenModelSpaceControl == null)
            {
               mOpenModelSpaceControl = new OpenModelSpaceControl(mContext, mSummaryPanel);
               mOpenModelSpaceControl.Init();
            }
            return mOpenModelSpaceControl;
         }
      }

      /// <summary>
      /// The layouts come from the context's multi-layout document; this throws if read before
      /// Init(model).
      /// </summary>
      private IList<ILayoutInfo> Layouts
      {
         get
         {
            return mContext.MultiLayoutDoc.Layouts;
         }
      }

      /// <summary>
      /// The field is nulled after disposal so that a later getter call would build a fresh
      /// control.
      /// </summary>
      private void DisposeOpenLayoutControl()
      {
         if (mOpenLayoutControl != null)
         {
            mOpenLayoutControl.Dispose();
            mOpenLayoutControl = null;
         }
      }

      private void DisposeOpenViewportControl()
      {
         if (mOpenViewportControl != null)
         {
            mOpenViewportControl.Dispose();
            mOpenViewportControl = null;
         }
      }

      private void DisposeOpenModelSpaceControl()
      {
         if (mOpenModelSpaceControl != null)
         {
            mOpenModelSpaceControl.Dispose();
            mOpenModelSpaceControl = null;
         }
      }

      private void WireEvent()
      {
         mLayoutRadioButton.CheckedChanged += LayoutRadioButtonCheckedChanged;
         mViewportRadioButton.CheckedChanged += ViewportRadioButtonCheckedChanged;
         mModelRadioButton.CheckedChanged += ModelRadioButtonCheckedChanged;
      }

      /// <summary>
      /// Starts from Layout; UpdateOpenTypeControls then overrides this to ModelSpace when the
      /// document has only model space.
      /// </summary>
      private void Init()
      {
         mOpenType = OpenType.Layout;

         UpdateOpenTypeControls();
      }

      /// <summary>
      /// CheckedChanged fires on both the button that turns on and the one that turns off; the
      /// Checked test lets only the newly selected button act.
      /// </summary>
      private void ModelRadioButtonCheckedChanged(object sender, System.EventArgs e)
      {
         if (mModelRadioButton.Checked)
         {
            mOpenType = OpenType.ModelSpace;
            UpdateOpenTypeControls();
         }
      }

      private void ViewportRadioButtonCheckedChanged(object sender, System.EventArgs e)
      {
         if (mViewportRadioButton.Checked)
         {
            mOpenType = OpenType.Viewport;
            UpdateOpenTypeControls();
         }
      }

      private void LayoutRadioButtonCheckedChanged(object sender, System.EventArgs e)
      {
         if (mLayoutRadioButton.Checked)
         {
            mOpenType = OpenType.Layout;
            UpdateOpenTypeControls();
         }
      }

      private void UpdateOpenTypeControls()
      {
         // True only for a single layout that is model space; for example, one model-space layout
         // plus one paper layout gives false.
         bool onlyModelSpace = (Layouts.Count == 1 && Layouts[0].IsModelSpace);

         // Set if any layout is expandable and has a non-null Viewports list; the loop stops at
         // the first match.
         bool mightHaveViewports = false;
         foreach (ILayoutInfo layout in Layouts)
         {
            if (layout.Expandable && layout.Viewports != null)
            {
               mightHaveViewports = true;
               break;
            }
         }

         // With only model space there is nothing else to open, so the choice is forced and the
         // other two buttons are disabled.
         if (onlyModelSpace)
         {
            mOpenType = OpenType.ModelSpace;

            mLayoutRadioButton.Checked = false;
            mLayoutRadioButton.Enabled = false;
            mViewportRadioButton.Checked = false;
            mViewportRadioButton.Enabled = false;
         }

         if (!mightHaveViewports)
         {
            mViewportRadioButton.Checked = false;
            mViewportRadioButton.Enabled = false;
         }

         // Setting a button's Checked to true raises its CheckedChanged, which calls this method
         // again with the same type; the "if not checked" guards stop that nested call from going
         // any deeper.
         switch (mOpenType)
         {
            case OpenType.Layout:
            {
               if (!mLayoutRadioButton.Checked)
               {
                  mLayoutRadioButton.Checked = true;
               }
               mViewportRadioButton.Checked = false;
               mModelRadioButton.Checked = false;
               AddControl(this.OpenLayoutControl);
               this.OpenLayoutControl.Prepare();
               break;
            }
            case OpenType.ModelSpace:
            {
               if (!mModelRadioButton.Checked)
               {
                  mModelRadioButton.Checked = true;
               }
               mLayoutRadioButton.Checked = false;
               mViewportRadioButton.Checked = false;
               AddControl(this.OpenModelSpaceControl);
               this.OpenModelSpaceControl.Prepare();
               break;
            }
            case OpenType.Viewport:
            {
               if (!mViewportRadioButton.Checked)
               {
                  mViewportRadioButton.Checked = true;
               }
               mLayoutRadioButton.Checked = false;
               mModelRadioButton.Checked = false;
               AddControl(this.OpenViewportControl);
               this.OpenViewportControl.Prepare();
               break;
            }
         }
      }

      /// <summary>
      /// Layout is suspended while the panel is emptied and refilled. Clear removes the old child
      /// without disposing it, so the cached sub-controls can be shown again; null leaves the panel
      /// empty.
      /// </summary>
      private void AddControl(Control control)
      {
         SuspendLayout();
         mBottomPanel.Controls.Clear();
         if (control != null)
         {
            mBottomPanel.Controls.Add(control);
            control.Dock = DockStyle.Fill;
         }
         ResumeLayout();
      }

      /// <summary>
      /// Only a cleared SelectedLayout is acted on: every sub-control built so far is reset, and
      /// the page returns to the Layout choice.
      /// </summary>
      private void ContextValueChanged(object sender, WizardPropertyChangedEventArgs args)
      {
         if (args.PropertyName == "SelectedLayout")
         {
            if (mContext.SelectedLayout == null)
            {
               if (mOpenLayoutControl != null)
               {
                  mOpenLayoutControl.Reset();
               }
               if (mOpenModelSpaceControl != null)
               {
                  mOpenModelSpaceControl.Reset();
               }
               if (mOpenViewportControl != null)
               {
                  mOpenViewportControl.Reset();
               }
               Init();
            }
         }
      }

      /// <summary>
      /// AddControl(null) first takes the shown sub-control out of mBottomPanel, so each
      /// sub-control is disposed once, by the explicit calls below, and not again through the
      /// panel.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            AddControl(null);
            components.Dispose();
            DisposeOpenLayoutControl();
            DisposeOpenModelSpaceControl();
            DisposeOpenViewportControl();
            if (mContext != null)
            {
               mContext.ValueChanged -= ContextValueChanged;
               mContext = null;
            }
         }
         base.Dispose(disposing);
      }
      // ___________________________________________________________________________________________
      // Component Initialization - use the designer!

      #region Designer Generated Code

      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WhatToOpenPage));
         this.mLayoutRadioButton = new System.Windows.Forms.RadioButton();
         this.mViewportRadioButton = new System.Windows.Forms.RadioButton();
         this.mModelRadioButton = new System.Windows.Forms.RadioButton();
         this.mSeparatorLabel = new System.Windows.Forms.Label();
         this.mBottomPanel = new System.Windows.Forms.Panel();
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
         // mLayoutRadioButton
         // 
         resources.ApplyResources(this.mLayoutRadioButton, "mLayoutRadioButton");
         this.mLayoutRadioButton.Name = "mLayoutRadioButton";
         this.mLayoutRadioButton.UseVisualStyleBackColor = true;
         // 
         // mViewportRadioButton
         // 
         resources.ApplyResources(this.mViewportRadioButton, "mViewportRadioButton");
         this.mViewportRadioButton.Name = "mViewportRadioButton";
         this.mViewportRadioButton.UseVisualStyleBackColor = true;
         // 
         // mModelRadioButton
         // 
         resources.ApplyResources(this.mModelRadioButton, "mModelRadioButton");
         this.mModelRadioButton.Name = "mModelRadioButton";
         this.mModelRadioButton.UseVisualStyleBackColor = true;
         // 
         // mSeparatorLabel
         // 
         resources.ApplyResources(this.mSeparatorLabel, "mSeparatorLabel");
         this.mSeparatorLabel.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
         this.mSeparatorLabel.Name = "mSeparatorLabel";
         // 
         // mBottomPanel
         // 
         resources.ApplyResources(this.mBottomPanel, "mBottomPanel");
         this.mBottomPanel.Name = "mBottomPanel";
         // 
         // WhatToOpenPage
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.Controls.Add(this.mLayoutRadioButton);
         this.Controls.Add(this.mBottomPanel);
         this.Controls.Add(this.mViewportRadioButton);
         this.Controls.Add(this.mSeparatorLabel);
         this.Controls.Add(this.mModelRadioButton);
         this.Name = "WhatToOpenPage";
         this.Controls.SetChildIndex(this.mMoreInfoLinkLabel, 0);
         this.Controls.SetChildIndex(this.mModelRadioButton, 0);
         this.Controls.SetChildIndex(this.mSeparatorLabel, 0);
         this.Controls.SetChildIndex(this.mViewportRadioButton, 0);
         this.Controls.SetChildIndex(this.mBottomPanel, 0);
         this.Controls.SetChildIndex(this.mLayoutRadioButton, 0);
         this.Controls.SetChildIndex(this.mDescriptionLabel, 0);
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      // ___________________________________________________________________________________________
      // enumerations 
      enum OpenType { Layout, Viewport, ModelSpace }

      //___________________________________________________________________________________________

   }
}

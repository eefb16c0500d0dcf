/*
 * Builds a DWF import wizard on a ConditionalSimplePath of five pages and stores a
 * DWFImportWizardContext as the model's shared context, which the pages and the callback read back
 * by cast. The one-layer drawings page is added together with a callback that answers from the
 * context's selected layout, or from every layout of the multi-layout document when none is
 * selected. Resetting defaults clears the context before the base class reset runs. Help requests
 * are passed to the core action manager.
 */
using System;
using System.IO;
using System.Windows.Forms;

using LANDEFEN.CoreApi;

using LANDEFEN.UI.CustomControls.Wizard;
using LANDEFEN.UI.UILib.OpenImportDialog;

namespace LANDEFEN.UI.UILib.DWFImportWizard
{
    public sealed class DWFImportWizard : WizardForm
    {
        #region Constructors

        public DWFImportWizard()
            : base(new ConditionalSimplePath())
        {
            InitializeComponent();

            // The context is created after InitializeComponent and stored in the wizard model. The
            // Context property and the callback both read it back from there by casting.
            Context = new DWFImportWizardContext();

            Path.Steps.Add(new ImportOptionsPage());
            Path.Steps.Add(new MappingOptionsPage());
            Path.Steps.Add(new FileCleanUpPage());
            // This is the only step added with a callback, so the path has it available to decide
            // on this page from the layouts' one-layer state.
            Path.Steps.Add(new OneLayerDrawingsPage(), OneLayerDrawingPageCallback);
            Path.Steps.Add(new PackLayersPage());
        }

        #endregion

        #region Properties

        public DWFImportWizardContext Context
        {
            get
            {
                return (DWFImportWizardContext)WizardModel.Context;
            }
            private set
            {
                WizardModel.Context = value;
            }
        }

        private ConditionalSimplePath Path
        {
            get
            {
                return (ConditionalSimplePath)WizardModel;
            }
        }

        #endregion

        #region Designer

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DWFImportWizard));
            this.SuspendLayout();
            // 
            // DWFImportWizard
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "DWFImportWizard";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns false when the model has no context. Otherwise the selected layout's HasOneLayer
        /// decides. With no selected layout the HasOneLayer results of all layouts are ANDed:
        /// layouts {true, false} give false, and an empty layout list gives true.
        /// </summary>
        private bool OneLayerDrawingPageCallback(IWizardModel model, IWizardStep step)
        {
            if (model.Context == null)
            {
                return false;
            }

            DWFImportWizardContext context = (DWFImportWizardContext)model.Context;
            ILayoutInfo layoutInfo = context.SelectedLayout;

            if (layoutInfo != null)
            {
                return context.SelectedLayout.HasOneLayer;
            }


            IMultiLayoutDoc multiLayoutDoc = context.MultiLayoutDoc;
            bool res = true;
            foreach (ILayoutInfo info in multiLayoutDoc.Layouts)
            {
                res &= info.HasOneLayer;
            }

            return res;
        }

        #endregion

        #region Overrides

        protected override void OnResetDefaultSettings(EventArgs e)
        {
            // The context's stored options are cleared first, so the base reset sees the context
            // already at its defaults.
            Context.Reset();
            base.OnResetDefaultSettings(e);
        }

        #endregion

        #region Help

        protected override void InvokeHelp(string topicId)
        {
            // The topic id is passed as the only argument to the help action, with a null first
            // argument.
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[] { topicId });
        }

        #endregion
    }
}

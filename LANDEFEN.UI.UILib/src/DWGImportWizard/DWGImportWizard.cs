/*
 * Imports DWG drawings through a wizard that runs five pages in a fixed order on a
 * ConditionalSimplePath, with a DWGImportWizardContext stored as the model's context and shared by
 * the pages. Resetting default settings clears that context before the base handling runs, and
 * help requests are passed to the application's help action with the topic id.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls.Wizard;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.DWGImportWizard
{
    public class DWGImportWizard : WizardForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DWGImportWizard));
            this.SuspendLayout();
            // 
            // DWGImportWizard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "DWGImportWizard";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public DWGImportWizard()
            : base(new ConditionalSimplePath())
        {
            // The designer setup runs before the context and the steps are created.
            InitializeComponent();

            Context = new DWGImportWizardContext();

            // Pages run in the order they are added here.
            Path.Steps.Add(new WhatToOpenPage());
            Path.Steps.Add(new StyleAssignmentsPage());
            Path.Steps.Add(new ImportOptionsPage());
            Path.Steps.Add(new FileCleanUpPage());
            Path.Steps.Add(new PackLayersPage());
        }

        public DWGImportWizardContext Context
        {
            get
            {
                // The cast assumes that the model's context is a DWGImportWizardContext.
                return (DWGImportWizardContext)WizardModel.Context;
            }
            private set
            {
                WizardModel.Context = value;
            }
        }

        protected override void OnResetDefaultSettings(EventArgs e)
        {
            // The context is cleared before the base class handles the reset.
            Context.Reset();
            base.OnResetDefaultSettings(e);
        }

        ConditionalSimplePath Path
        {
            get
            {
                // WizardModel is the path passed to the base constructor.
                return (ConditionalSimplePath)WizardModel;
            }
        }

        bool OneLayerDrawingPageCallback(IWizardModel model, IWizardStep step)
        {
            DWGImportWizardContext context = (DWGImportWizardContext)model.Context;

            return true;
        }

        protected override void InvokeHelp(string topicId)
        {
            // Looks up the help action by name and passes the topic id as its only argument.
            Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, new object[] { topicId });
        }

    }
}

using System.Windows.Forms;
using System;

namespace LANDEFEN.UI.CustomControls.Wizard
{
    /// <summary>
    /// One wizard page, with its view, its summary and its validation.
    /// </summary>
    public interface IWizardStep : IDisposable
    {
        /// <returns>Will also return false if an exception is raised</returns>
        bool Validate(IWin32Window owner);
        /// <summary>
        /// Gives the step its model, so it can reach the shared Context.
        /// </summary>
        void Init(IWizardModel model);                  // Called from WizardModel when it is viewed
        /// <summary>
        /// Prepare runs before ApplyState when the step is shown.
        /// </summary>
        void Prepare();
        void ApplyState();                              // Use data from other wizardsteps to prepare the view for gui-representation
        string StepName { get; }
        
        TipInfo Tooltip{ get; }
        
        Control View { get; }
        Control SummaryPanel { get; }
        /// <summary>
        /// When true, GoNext passes over this step.
        /// </summary>
        bool BypassMeOnGoNext { get; }
    }
}

using System;

namespace LANDEFEN.UI.CustomControls.Wizard
{
    /// <summary>
    /// Delegate to check if a step is bypassable
    /// </summary>
    /// <param name="wizardModel"></param>
    /// <returns>True if step should be skipped, false else</returns>
    public delegate bool ConditionalStepCallback(IWizardModel wizardModel, IWizardStep wizardStep);
    
    
    
    /// <summary>
    /// Holds the wizard steps, where a step may carry a condition deciding whether it is skipped.
    /// </summary>
    public interface IConditionalStepIndexer
    {
        /// <param name="step"></param>
        void Add(IWizardStep step);
        /// <summary>
        /// Add a step with a predicate determining if the step should be performed
        /// </summary>
        /// <param name="step"></param>
        /// <param name="callback"></param>
        void Add(IWizardStep step, ConditionalStepCallback callback);
        /// <summary>
        /// Removes the specific wizardstep
        /// </summary>
        /// <param name="step"></param>
        void Remove(IWizardStep step);
    }
    
}

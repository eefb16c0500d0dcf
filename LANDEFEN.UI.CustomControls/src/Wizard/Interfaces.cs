using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.Wizard
{
    /// <summary>
    /// Interface for wizard model
    /// </summary>
    public interface IWizardModel : IEnumerable<IWizardStep>, IDisposable
    {
        /// <summary>
        /// Data shared bewteen all wizardsteps
        /// </summary>
        WizardContext Context { get; set; }

        /// <summary>
        /// Property that can be observered by external code, possible to implement in several different ways
        /// </summary>
        event WizardPropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reset the wizardmodel to it's first step
        /// </summary>
        void Reset();

        /// <summary>
        /// Get/set the current step
        /// reutnrs null if no step set to current
        /// </summary>
        IWizardStep CurrentStep { get; set; }
        
        /// <summary>
        /// Step position flags, typically used to enable or disable the navigation buttons.
        /// </summary>
        bool AtLastStep { get; }
        bool AtFirstStep { get; }
        /// <summary>
        /// True when the wizard has been brought to completion.
        /// </summary>
        bool IsComplete { get; }

        /// <summary>
        /// Move the wizard one step ahead. Command throws an exception when executed on the last step on unvalidated data
        /// </summary>
        void GoNext();

        /// <summary>
        /// Move the wizard one step back. Command throws an exception when executed on the first step on unvalidated data
        /// </summary>
        void GoPrevious();

        /// <summary>
        /// Refreshes the derived state, such as the position flags, after steps or data change.
        /// </summary>
        void UpdateModelState();
    }

    /// <summary>
    /// Handler for PropertyChanged on a wizard model.
    /// </summary>
    public delegate void WizardPropertyChangedEventHandler(object sender, WizardPropertyChangedEventArgs args);
}

/*
 * Exception type adding nothing beyond the message passed to Exception.
 */
using System;

namespace LANDEFEN.UI.CustomControls.Wizard
{
    public class WizardModelErrorException : Exception
    {
        public WizardModelErrorException(string message)
            : base(message)
        {
        }
    }

}

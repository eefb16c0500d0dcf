/*
 * Event arguments carrying one property name, set once in the constructor and then readable only.
 */
using System;
using System.Xml.Serialization;

namespace LANDEFEN.UI.CustomControls.Wizard
{
    public class WizardPropertyChangedEventArgs : EventArgs
    {
        private string mPropName;

        public WizardPropertyChangedEventArgs(string propertyName)
        {
            mPropName = propertyName;
        }

        public string PropertyName
        {
            get { return mPropName; }
        }
    }
}

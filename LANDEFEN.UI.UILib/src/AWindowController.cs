/*
 * Empty abstract base from which window controllers, including the palette controller base,
 * derive.
 */
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib
{
    public abstract class AWindowController
    {
        #region Methods


        protected AWindowController() { }


        #endregion Methods
    }
}

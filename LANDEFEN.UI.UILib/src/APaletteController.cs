/*
 * Abstract window-controller base requiring subclasses to resize to given bounds or move by a size
 * offset.
 */
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;


namespace LANDEFEN.UI.UILib
{
    public abstract class APaletteController : AWindowController
    {
        #region Methods


        public abstract void ChangeControllerBounds(Rectangle newBounds);

        public abstract void ChangeControllerLoaction(Size offset);


        #endregion Methods
    }
}

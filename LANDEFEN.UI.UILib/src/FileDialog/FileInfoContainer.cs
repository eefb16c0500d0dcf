/*
 * Hosts one info panel at a time, docked to fill the container. The InfoPanel setter adds the new
 * panel before removing the old one; assigning null just removes the current panel.
 */
using System.Windows.Forms;
using System.Drawing;


namespace LANDEFEN.UI.UILib.FileDialog
{
    public class FileInfoContainer : UserControl
    {
        private UserControl     mInfoPanel    = null;

        #region Construction & Deconstruction

        public FileInfoContainer() : base()
        {
            // An empty size clears any minimum, so the container can shrink freely.
            this.MinimumSize = Size.Empty;
        }

        #endregion

        #region Public Entries

        public UserControl InfoPanel
        {
            get { return mInfoPanel;  }
            set
            {
                // Reassigning the current panel does nothing, so it is never added twice.
                if (mInfoPanel != value)
                {
                    Control oldControl = (Control)mInfoPanel;
                    Control newControl = (Control)value;
   
                    if (newControl != null)
                    {
                        newControl.Bounds = this.ClientRectangle;

                        newControl.Dock = DockStyle.Fill;

                        this.Controls.Add(newControl);
                    }

                    mInfoPanel = value;

                    if (oldControl != null)
                        this.Controls.Remove(oldControl);
                }
            }
        }

        #endregion
    }
}

using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using System.Collections;


namespace LANDEFEN.UI.UILib
{
	/// <summary> Class for the global operations of custom controls.
	/// </summary>
    /// <threadsafety static="false" instance="false"/>
	public class CustomControlsManager
	{
		/// <summary> Register all controls for a ClassDesc. </summary>
		public static void RegisterInstance( Control cont, ACustomControlClassDesc cd )
		{
            // Registering a control again replaces its descriptor. A second Disposed handler is
            // also attached, but its Remove is harmless.
            msTable[cont] = cd;

            cont.Disposed += new EventHandler(DisposedHandler);
		}

        public static ACustomControlClassDesc GetClassDesc(Control cont)
        {
            // Returns null for a control that was never registered or has already been disposed.
            return (ACustomControlClassDesc)msTable[cont];
        }

        #region Private methods
        static private void DisposedHandler(object sender, EventArgs args)
        {
            // Dropping the entry on dispose stops the static table from keeping disposed controls
            // alive.
            msTable.Remove(sender);
        }
        #endregion

        #region Attributes
        // Keeps the mapping of class descriptors from custom controls.
        static private Hashtable msTable = new Hashtable();
        #endregion
	}
}

using System;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.CoreApi;



namespace LANDEFEN.UI.UILib
{
	/// <summary> Load all Classes derived from ACustomControlClassDesc. This class created all actions
	/// and menus when plugins are loaded. 
	/// </summary>
	internal class CustomControlLoaderClass
	{

		// Class initialization function, that gets called through its ClassDesc class
		public static void ClassInit( Type thisType ) 
		{
            // The callback runs after all plug-ins are loaded, so action items are created for
            // descriptors from every plug-in, not only those known when ClassInit runs.
            Core.TypeManager.AddPlugInsLoadedCallback(new CoreEventHandler(PostLoadCallback), new Type[] { typeof(ACustomControlClassDesc) });
		}

        private static void PostLoadCallback()
        {
            ACustomControlClassDesc.CreateActionItems();      
        }
	}
}

using System;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;

// Handles String resources
namespace LANDEFEN.UI.UILib.ToolBar
{
	/// <summary>
	/// Loads the toolbar string table once, in the static constructor, before any member is used.
	/// </summary>
	internal sealed class GlobalResources
	{
		// Globalization Static Variables
		private static ResourceManager mTable;

		/// <summary>
		///  Static Constructor to set up resource
		/// </summary>
		static GlobalResources() 
		{
			// Class Construction. Load up the classes
			mTable = new ResourceManager("LANDEFEN.UI.UILib.ToolBar.StringTable", Assembly.GetExecutingAssembly());
		}

		/// <summary>
		/// The type argument is ignored; the call only registers this table with the core resource
		/// manager under a fixed name.
		/// </summary>
		public static void ClassInit(Type thisType)
		{
			LANDEFEN.CoreApi.Core.ResourceManager.RegisterResourceManager( "Resource.UI.UILib.ToolBar", mTable );
		}

		///  Get a string from the current active resources
		///
		internal static string GetString(string id) 
		{
			// Returns null when the id is not in the table for the current culture or its
			// fallbacks.
			return mTable.GetString(id);
		}
	}
}

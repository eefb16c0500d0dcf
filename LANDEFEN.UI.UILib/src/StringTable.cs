using System;
using System.Reflection;
using System.Resources;
using LANDEFEN.CoreApi;
using System.Text;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Contains resource strings used in this assembly.
    /// </summary>
    /// <remarks>
    /// A resource manager loads the resource strings of this assembly.
    /// The strings can be fetched from the resource manager by calling <c>GetString</c> 
    /// method of this class.
    /// </remarks>
    internal class StringTable
    {
        #region Variables
        private static ResourceManager mStringTable;
        #endregion

        #region Constructor
        static StringTable()
        {
            // The base name must match the embedded resource name of this assembly's string table.
            mStringTable = new ResourceManager("LANDEFEN.UI.UILib.StringTable", Assembly.GetExecutingAssembly());

        }
        #endregion


        #region Methods

        /// <summary>
        /// Registers the resource manager of this assembly with the core.
        /// </summary>
        public static void ClassInit(Type thisType)
        {
            // Register the resource manager so that the Kernel will use it automatically
            ResourceManager registerResourceManager = StringTable.mStringTable;
            // Registers under the "Resource.UI.UILib" prefix, which the action descriptors below
            // use for their names and descriptions.
            CoreApi.Core.ResourceManager.RegisterResourceManager("Resource.UI.UILib", registerResourceManager);

        }

        /// <summary>
        /// Get a specify string from the resource manager.
        /// </summary>
        /// <param name="id">Resource Identifier</param>
        /// <returns>The resource manager associated sting if the specified resource exsits. </returns>
        public static string GetString(string id)
        {
            return mStringTable.GetString(id);
        }
        #endregion
    }

}

/*
 * On class init, registers a callback that runs after plug-ins load and then builds the layout
 * command action items.
 */
using System;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	class CommandLoaderClass
	{
		public static void ClassInit(System.Type thisType)
        {
            LANDEFEN.CoreApi.Core.TypeManager.AddPlugInsLoadedCallback(PostLoadCallback, new Type[] { typeof(ALayoutCommand) });
        }

        static void PostLoadCallback()
        {
            ALayoutCommand.CreateActionItems();
        }
	}
}

/*
 * Remembers a file dialog's filter index in one static field shared by all dialogs, copying it out
 * on save and back in on load. ClassInit must run first so that startup hooks the context change
 * that resets the index to 0 whenever a dataset is opened.
 */
using System;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib.FileDialog;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib {
	/// <summary>
	/// Persists file dialog settings between calls.
	/// </summary>
	internal class FileDialogSettings {
		/// <summary>
		/// Starts at 0, which LoadSettings applies until some dialog is saved.
		/// </summary>
		private static int msFilterIndex;

		public static void LoadSettings(FileDialog.FileDialog dialog)  {
			ThrowHelper.CheckArgumentNull(dialog, "dialog");

			// Set the individual settings
			dialog.FilterIndex = msFilterIndex;
		}

		public static void SaveSettings(FileDialog.FileDialog dialog) {
			ThrowHelper.CheckArgumentNull(dialog, "dialog");

			// Keep each setting in a static variable.
			msFilterIndex = dialog.FilterIndex;
		}

		public static void ClassInit(Type thisType) {
			Core.StartupEvent += new StartupEventHandler(Core_StartupEvent);
			Core.ShutdownEvent += new ShutdownEventHandler(Core_ShutdownEvent);
		}

		private static void Core_StartupEvent(Object source, EventArgs args) {
			Core.UIContextManager.UIContextChangedEvent += new UIContextChangedHandler(UIContextManager_UIContextChangedEvent);
		}

		private static void Core_ShutdownEvent(Object source, EventArgs args) {
			// Unsubscribes only if startup ran, since the subscription happens in the startup
			// handler.
			if (Core.CoreWasStarted) {
				Core.UIContextManager.UIContextChangedEvent -= new UIContextChangedHandler(UIContextManager_UIContextChangedEvent);
			}
		}

		private static void UIContextManager_UIContextChangedEvent(Object source, UIContextChangedEventArgs args) {
			// Other reasons keep the remembered index.
			if (args.Reason == UIContextChangedReason.DatasetOpened) {
				msFilterIndex = 0;
			}
		}
	}
}

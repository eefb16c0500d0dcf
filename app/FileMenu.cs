// The host's File > Export and File > Recent Files; stands in for the host program; not part of the product.
using System.IO;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.FileDialog;

namespace LANDEFEN.Host
{
	/// <summary>The host's entries of the File menu: Export and the list of recent files.</summary>
	public static class FileMenu
	{
		/// <summary>
		/// Asks for a file in one of the formats of the translators that export and has the
		/// translator write the drawing to it; the drawing keeps its own file.
		/// </summary>
		[ActionDesc(ID = "Action.Host.Export", UIName = "Export", MenuItemName = "&Export...",
			Description = "Writes the drawing to a file of another kind", CategoryID = "Category.Actions.Scene")]
		public static void Export()
		{
			Document document = Core.Scene.Document;
			string fileName;
			using (ExportFileDialog dialog = new ExportFileDialog())
			{
				dialog.Title = "Export";
				dialog.Filter = FileTranslatorManager.FilterForFileDialog(FileTranslatorCapabilities.Export);
				dialog.PreviewDocument = document;
				dialog.FileName = string.IsNullOrEmpty(Core.Scene.CurrentFileName)
					? FileIO.UntitledDocumentName
					: Path.GetFileNameWithoutExtension(Core.Scene.CurrentFileName);
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				fileName = dialog.FileName;
			}
			AFileTranslator translator = FileTranslatorManager.GetFileTranslator(Path.GetExtension(fileName).TrimStart('.'), FileTranslatorCapabilities.Export);
			translator.SaveFile(fileName, document, translator.SaveFileOptions);
		}

		/// <summary>The File menu's list of the recently opened files; choosing one opens it.</summary>
		[ActionDesc(ID = "Action.Host.RecentFiles", UIName = "Recent Files", Description = "Lists the recently opened files",
			CategoryID = "Category.Actions.Scene", Public = false)]
		public static MenuItem RecentFilesMenu()
		{
			MenuItem menu = new V12MenuItem("Recent &Files");
			FillRecentFiles(menu);
			menu.Popup += delegate { FillRecentFiles(menu); };
			return menu;
		}

		private static void FillRecentFiles(MenuItem menu)
		{
			menu.MenuItems.Clear();
			string[] files = App.MRUFileList.FileList;
			for (int i = 0; i < files.Length; i++)
			{
				string file = files[i];
				menu.MenuItems.Add(new V12MenuItem("&" + (i + 1) + " " + file, delegate
				{
					if (FileIO.CheckForSave())
					{
						Core.ActionManager["Action.PlugIns.OpenRecentFiles"].Invoke(null, file);
					}
				}));
			}
			if (files.Length == 0)
			{
				MenuItem none = new V12MenuItem("(none)");
				none.Enabled = false;
				menu.MenuItems.Add(none);
			}
		}
	}
}

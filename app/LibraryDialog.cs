// The host's library dialog and its command; stands in for the host program; not part of the product.
using System;
using System.IO;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.FileDialog;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Picks a library (a drawing file). Open adds the library's objects to the drawing; the
	/// Open Library button adds its styles to the drawing's styles.
	/// </summary>
	public class LibraryDialog : OpenLibraryDialog
	{
		public LibraryDialog()
		{
			Title = "Open Library";
			HelpTopicID = "OpenLibraryDialog";
			OpenLibraryButtonClicked += delegate(object sender, EventArgs e)
			{
				((Control)sender).FindForm().DialogResult = DialogResult.Yes;
			};
		}

		protected override string DefaultPath
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
		}

		protected override string OpenLibraryButtonToolTipText
		{
			get { return "Add the library's styles to the drawing"; }
		}

		public override OpenLibraryDialogResult ShowDialog(IWin32Window owner)
		{
			switch (ShowDialogInternal(owner))
			{
				case DialogResult.OK:
					return OpenLibraryDialogResult.AddObjects;
				case DialogResult.Yes:
					return OpenLibraryDialogResult.AddLibrary;
				default:
					return OpenLibraryDialogResult.Cancel;
			}
		}

		/// <summary>Shows the name the library was given in Document Setup, else its file name.</summary>
		protected override void OnSelectedFilenameChanged(EventArgs e)
		{
			string name = null;
			if (SelectedFilename != null)
			{
				name = Document.LoadProperties(SelectedFilename).Name;
				if (string.IsNullOrEmpty(name))
				{
					name = Path.GetFileNameWithoutExtension(SelectedFilename);
				}
			}
			LibraryDisplayName = name;
		}

		[ActionDesc(ID = "Action.Host.OpenLibrary", UIName = "Open Library", MenuItemName = "Open &Library...",
			Description = "Adds the objects or the styles of a library to the drawing", CategoryID = "Category.Actions.Scene")]
		public static void OpenLibrary()
		{
			using (LibraryDialog dialog = new LibraryDialog())
			{
				switch (dialog.ShowDialog(App.TopLevelForm))
				{
					case OpenLibraryDialogResult.AddObjects:
						FileIO.MergeFile(dialog.SelectedFilename);
						break;
					case OpenLibraryDialogResult.AddLibrary:
						Core.UndoManager.Begin();
						Core.Scene.Document.LoadStyleElements(dialog.SelectedFilename);
						Core.UndoManager.Accept("Open Library");
						break;
				}
				App.DisplayManager.RequestRedrawViews(LANDEFEN.Display.ADisplayManager.RedrawModeType.Full);
			}
		}
	}
}

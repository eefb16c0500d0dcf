/*
 * Tests the Open Library dialog in the running program. The constructor saves the current document
 * as symbols.irf, with an extra Hatch style and the name Site symbols, in a fresh temp folder next
 * to an empty Old folder. It then takes the style and name off the live document and points the
 * dialog at that folder. Dispose restores the kept document and deletes the folder. One test opens
 * the library's objects; the other adds only its styles.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.FileDialog;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class OpenLibraryTests : IDisposable
	{
		readonly ProgramFixture mProgram;
		readonly string mFolder = Path.Combine(Path.GetTempPath(), "OpenLibraryTests-" + Guid.NewGuid().ToString("N"));
		readonly string mLibrary;
		/// <summary>
		/// Field initializers run before the constructor body, so the document is kept before the
		/// constructor changes it.
		/// </summary>
		readonly KeptDocument mKept = new KeptDocument();

		public OpenLibraryTests(ProgramFixture program)
		{
			mProgram = program;
			Directory.CreateDirectory(Path.Combine(mFolder, "Old"));
			mLibrary = Path.Combine(mFolder, "symbols.irf");
			Document doc = Core.Scene.Document;
			IAppearanceStyle hatch = StyleManager.GetDefaultStyle(doc).DuplicateStyle(doc, AppearanceStyleCollectionIDs.DocumentStyles);
			hatch.Name = "Hatch";
			doc.Properties.Name = "Site symbols";
			doc.SaveSceneFile(mLibrary);
			doc.Properties.Name = null;
			// Removing the style again lets a test see it come back from the library.
			hatch.GetStyleCollection().Remove(hatch);
			Core.DefaultsManager.SetDefault("FileDialogCategory", typeof(LibraryDialog), "LastOpenedDirectory", mFolder);
		}

		public void Dispose()
		{
			mKept.Dispose();
			Directory.Delete(mFolder, true);
		}

		/// <summary>Selects the item of the name in the dialog's file list.</summary>
		static void Select(Form dialog, string name)
		{
			FileBrowser browser = All(dialog).OfType<FileBrowser>().Single();
			int eaten = 0;
			ShellIDList item;
			Win32.SFGAOF attributes = 0;
			// Resolves the bare name to an item in the folder the browser shows, which is mFolder
			// here.
			browser.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, name, ref eaten, out item, ref attributes);
			browser.SelectItem(item);
			// Lets the dialog react to the selection before its label and buttons are read.
			Application.DoEvents();
		}

		[Fact]
		public void OpenLibraryShowsTheLibrarysNameAndOpenAddsItsObjects()
		{
			int figures = Core.Scene.Document.Nodes.Count;
			string shown = null;
			Run(() => Menu(mProgram.Form.Menu, "File", "Open Library...").PerformClick(),
				On<Form>(d =>
				{
					Select(d, "symbols.irf");
					shown = Get<Label>(d, "mLibaryDisplayNameContentLabel").Text;
					Get<Button>(d, "mOkButton").PerformClick();
				}));
			Assert.Equal("Site symbols", shown);
			// The library was saved from this same document, so opening it adds as many nodes as
			// were already there; for example, 3 become 6.
			Assert.Equal(2 * figures, Core.Scene.Document.Nodes.Count);
		}

		[Fact]
		public void AFolderLeavesTheButtonsOffAndOpenLibraryAddsOnlyTheStyles()
		{
			Document doc = Core.Scene.Document;
			IAppearanceStyleCollection styles = StyleManager.FindCollection(doc, AppearanceStyleCollectionIDs.DocumentStyles);
			Assert.Null(styles.GetStyleFromName("Hatch", null));
			int figures = doc.Nodes.Count;
			Run(() => LibraryDialog.OpenLibrary(),
				On<Form>(d =>
				{
					Select(d, "Old");
					// With a folder selected, neither OK nor Open Library is enabled.
					Assert.False(Get<Button>(d, "mOkButton").Enabled);
					Assert.False(Get<Button>(d, "mOpenLibraryButton").Enabled);
					Select(d, "symbols.irf");
					Get<Button>(d, "mOpenLibraryButton").PerformClick();
				}));
			// The node count is unchanged while the Hatch style now exists, so the button added
			// styles only.
			Assert.Equal(figures, doc.Nodes.Count);
			Assert.NotNull(styles.GetStyleFromName("Hatch", null));
			Assert.Equal(mFolder, Core.DefaultsManager.GetDefault("FileDialogCategory", typeof(LibraryDialog), "LastOpenedDirectory", null));
		}
	}
}

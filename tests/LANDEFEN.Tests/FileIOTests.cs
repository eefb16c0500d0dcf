/*
 * Drives the program's File menu end to end: saving, opening, merging, importing, exporting and
 * the recent files. Each goes through the program's own file dialogs and the translator that reads
 * and writes drawing files. Each test uses the shared ProgramFixture and a fresh temporary folder,
 * made in the constructor and deleted in Dispose. ModalSteps.Run starts an action and handles, in
 * order, the modal windows it opens: On handlers fill in a dialog, and Answer presses a button of
 * a message and can keep its text. Assertions then read the scene's document, its file name and
 * the recent files list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host;
using LANDEFEN.Host.Tools;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls.CommonListView;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ContentManagement;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;
using OpenFileDialog = LANDEFEN.UI.UILib.FileDialog.OpenFileDialog;
using SaveFileDialog = LANDEFEN.UI.UILib.FileDialog.SaveFileDialog;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Tests of one xUnit collection do not run in parallel and share its fixture, so these tests
	/// take turns with the one running program.
	/// </summary>
	[Collection("Program")]
	public class FileIOTests : IDisposable
	{
		readonly ProgramFixture mProgram;
		/// <summary>
		/// xUnit makes a new instance per test, so each test gets a folder of its own.
		/// </summary>
		readonly string mFolder = Path.Combine(Path.GetTempPath(), "FileIOTests-" + Guid.NewGuid().ToString("N"));

		public FileIOTests(ProgramFixture program)
		{
			mProgram = program;
			Directory.CreateDirectory(mFolder);
		}

		public void Dispose()
		{
			Directory.Delete(mFolder, true);
		}

		/// <summary>
		/// True while any progress dialog is on screen; tests check it to see that progress closed
		/// after the work.
		/// </summary>
		bool ProgressShown
		{
			get { return Application.OpenForms.OfType<CommonProgressDialog>().Any(f => f.Visible); }
		}

		[Fact]
		public void SaveAsThenOpenGoThroughTheFileDialogsAndTheTranslator()
		{
			using (new KeptDocument())
			{
				Document doc = Core.Scene.Document;
				// A page size the test can recognise after reopening the file.
				doc.PageSize = new SizeF(0.42f, 0.297f);
				string file = Path.Combine(mFolder, "site.irf");
				Run(() => Menu(mProgram.Form.Menu, "File", "Save As...").PerformClick(),
					On<SaveFileDialog>(d =>
					{
						Assert.Equal(new[] { "Save", "Current Folder:" }, new[] { Get<Button>(d, "mOkButton").Text, Get<Label>(d, "mCurrentFolderLabel").Text });
						Assert.True(Get<Control>(d, "mInfoContainer").Right <= Get<TableLayoutPanel>(d, "tableLayoutPanel1").Width);
						// The name is typed without an extension; the saved name gets .irf, as the
						// next assertion shows.
						TypeFile(d, Path.Combine(mFolder, "site"));
					}));
				Assert.Equal(file, Core.Scene.CurrentFileName);
				Assert.False(doc.IsModified);
				// Opened again, the dialog proposes the saved name selected, so typing replaces it.
				Run(() => Menu(mProgram.Form.Menu, "File", "Save As...").PerformClick(),
					On<SaveFileDialog>(d =>
					{
						Assert.Equal("site", Get<ComboBox>(d, "mFilenameComboBox").SelectedText);
						d.DialogResult = DialogResult.Cancel;
					}));

				// The changed page size makes Open ask a question first, answered No, before its
				// dialog. The reopened file must bring back the 0.42 width.
				doc.PageSize = new SizeF(0.2794f, 0.2159f);
				Run(() => Menu(mProgram.Form.Menu, "File", "Open...").PerformClick(),
					Answer("No"),
					On<OpenFileDialog>(d =>
					{
						Assert.Equal(new[] { "Open", "Look in:" }, new[] { Get<Button>(d, "mOkButton").Text, Get<Label>(d, "mCurrentFolderLabel").Text });
						TypeFile(d, file);
					}));
				// Compared to 3 decimal places.
				Assert.Equal(0.42f, doc.PageSize.Width, 3);
				Assert.Equal(file, Core.Scene.CurrentFileName);
				Assert.False(doc.IsModified);
				Assert.Equal(file, App.MRUFileList.FileList[0]);
				Assert.False(ProgressShown);
				Assert.True(mProgram.Form.Enabled);
			}
		}

		[Fact]
		public void ATextSavedAndOpenedAgainKeepsItsWordsAndFormatting()
		{
			using (new KeptDocument())
			{
				TextEntity text = TextPropertyTests.PlaceText();
				LANDEFEN.GeomTypes.Text.Paragraph words = ((ATextObject)text.GetGeometry()).TextChannel[0];
				// The assertion below expects Te xt, so this inserted space is what must survive
				// the save and the reopen, along with the bold style and size 30.
				words.Insert(2, new LANDEFEN.GeomTypes.Text.Char(' ', words[0].Font, words[0].Color));
				text.SetFontStyle(LANDEFEN.GeomTypes.Text.V12FontStyle.Bold, true);
				text.SetFontSize(30f);
				Run(() => Menu(mProgram.Form.Menu, "File", "Save As...").PerformClick(),
					On<SaveFileDialog>(d => TypeFile(d, Path.Combine(mFolder, "words"))));
				Run(() => Menu(mProgram.Form.Menu, "File", "Open...").PerformClick(),
					On<OpenFileDialog>(d => TypeFile(d, Path.Combine(mFolder, "words.irf"))));

				// Walks two container levels of the document down to its text entities and takes
				// the last one named as the placed text.
				TextEntity read = Core.Scene.Document.Nodes.Cast<ANodeContainer>().SelectMany(f => f.Nodes.Cast<ANodeContainer>())
					.SelectMany(l => l.Nodes.OfType<TextEntity>()).Last(t => t.Name == text.Name);
				LANDEFEN.GeomTypes.Text.Paragraph readWords = ((ATextObject)read.GetGeometry()).TextChannel[0];
				Assert.Equal("Te xt", string.Concat(readWords.Select(c => c.Value)));
				Assert.Equal(FontStyle.Bold, readWords[0].Font.WinStyle);
				Assert.Equal(30f, read.CurrentFontScalar);
				Assert.Equal(text.GetJustificationPoint().X, read.GetJustificationPoint().X);
			}
		}

		[Fact]
		public void MergingABlockWhoseIDADifferentBlockHasAsksWhichToKeepAndTheMergedOneTakesItsPlace()
		{
			using (new KeptDocument())
			{
				Document doc = Core.Scene.Document;
				string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StartExperience", "Sample2.irf");
				string merged = Path.Combine(mFolder, "merged.irf");
				FileIO.LoadFile(sample);
				// The sample is loaded, its first block renamed and saved as the merged file.
				// Loading the sample again brings back the block's former name, so the merge meets
				// a block that differs from the one in the file.
				doc.Blocks[0].Name = "Wide Door";
				doc.SaveSceneFile(merged);
				FileIO.LoadFile(sample);
				// A filter's page that finds the block shows the block the merge kept.
				SearchFilterManager.GetBlockSearchFilterManager(doc).Add(new BlockSearchFilter(new BlockNamePredicate("door"), "Doors"));
				SelectionTests.Run(BlocksPalette.ActionID);
				// The palette's list holds the block pages; item 1 is taken as the filter's page,
				// and its list view is watched across the merge.
				CommonListView found = (CommonListView)((BlocksContentUI)UserInput.Find<ListBox>(App.GetPalette(BlocksPalette.ActionID)).Items[1]).ContentUI;
				// The merge asks in a form which block to keep. Choosing the merged one must also
				// put it in the block references and on the filter's page.
				Run(() => Menu(mProgram.Form.Menu, "File", "Merge").PerformClick(),
					On<OpenFileDialog>(d => TypeFile(d, merged)),
					On<Form>(d => All(d).OfType<Button>().First(b => b.Text == "Use the Merged").PerformClick()));
				Assert.Equal(3, doc.Blocks.Count);
				Assert.Equal("Wide Door", doc.ActiveLayer.Nodes.OfType<BlockRef>().First().BlockDefinition.Name);
				Assert.Equal(new[] { "Wide Door" }, found.Items.Select(i => i.ItemName));
				SelectionTests.Run(BlocksPalette.ActionID);
			}
		}

		[Fact]
		public void ProgressShowsWhileTheTranslatorWorksAndClosesAtTheEndOrWhenTheBinderGoes()
		{
			AFileTranslator translator = FileTranslatorManager.GetFileTranslator("irf", FileTranslatorCapabilities.Open);
			string file = Path.Combine(mFolder, "progress.irf");
			using (new KeptDocument())
			{
				// Checked while the binder still lives: after the save returns, no progress dialog
				// is visible and the main window is enabled.
				using (new ProgressDialogBinder("Saving", translator))
				{
					translator.SaveFile(file, Core.Scene.Document, null);
					Assert.False(ProgressShown);
					Assert.True(mProgram.Form.Enabled);
				}
				// This binder, made with false, keeps its dialog after the open: it stays at 100,
				// with the main window disabled, until the binder is disposed.
				ProgressDialogBinder binder = new ProgressDialogBinder("Opening", translator, false);
				translator.OpenFile(file, null, true, true);
				CommonProgressDialog dialog = Application.OpenForms.OfType<CommonProgressDialog>().Single(f => f.Visible);
				Assert.Equal("Opening", dialog.Title);
				Assert.Equal(100, dialog.Value);
				Assert.False(mProgram.Form.Enabled);
				binder.Dispose();
				// DoEvents lets the pending messages run before the dialog is checked as disposed.
				Application.DoEvents();
				Assert.True(dialog.IsDisposed);
				Assert.True(mProgram.Form.Enabled);
			}
		}

		[Fact]
		public void OpenReportsNewerAndUnreadableFilesAndOffersTheDialogAgain()
		{
			string newer = Path.Combine(mFolder, "newer.irf");
			string broken = Path.Combine(mFolder, "broken.irf");
			List<string> messages = new List<string>();
			using (new KeptDocument())
			{
				string name = Core.Scene.CurrentFileName;
				Core.Scene.Document.SaveSceneFile(newer);
				// Raising the saved Version field from 1 to 2 makes a file of a newer version for
				// the same reader.
				File.WriteAllText(newer, File.ReadAllText(newer).Replace("<Int32 Name=\"Version\">1<", "<Int32 Name=\"Version\">2<"));
				File.WriteAllText(broken, "not a drawing");
				// Unmodified, so Open goes straight to its dialog without a question.
				Core.Scene.Document.ModifiedFlag = false;
				// Each failed file gives a message and then the dialog again, until Cancel ends
				// the open with the document's name unchanged.
				Run(() => FileIO.Open(),
					On<OpenFileDialog>(d => TypeFile(d, newer)),
					Answer("OK", messages),
					On<OpenFileDialog>(d => TypeFile(d, broken)),
					Answer("OK", messages),
					On<OpenFileDialog>(d => d.DialogResult = DialogResult.Cancel));
				Assert.Contains("saved by a newer version", messages[0]);
				Assert.Equal("The file could not be opened.", messages[1]);
				Assert.Equal(name, Core.Scene.CurrentFileName);
				Assert.False(ProgressShown);
			}
		}

		[Fact]
		public void ImportStyleMapOfAFileThatIsNoDrawingShowsTheMessageAndAsksAgain()
		{
			string broken = Path.Combine(mFolder, "broken.irf");
			File.WriteAllText(broken, "not a drawing");
			List<string> messages = new List<string>();
			// A file that is no drawing gives one message and reopens the import dialog, which is
			// then cancelled.
			Run(() => Menu(mProgram.Form.Menu, "File", "Import Style Map...").PerformClick(),
				On<UI.UILib.FileDialog.ImportFileDialog>(d => TypeFile(d, broken)),
				Answer("OK", messages),
				On<UI.UILib.FileDialog.ImportFileDialog>(d => d.DialogResult = DialogResult.Cancel));
			Assert.Equal(new[] { "The style map could not be imported from this file." }, messages);
		}

		[Fact]
		public void SaveACopyAndSaveSelectionWriteFilesButKeepTheDocumentsName()
		{
			string plan = Path.Combine(mFolder, "plan.irf");
			using (new KeptDocument())
			{
				Document doc = Core.Scene.Document;
				// Naming the document plan gives the copy's proposed name, Copy of plan.
				doc.DataManager.CurrentFileName = plan;
				RectangleEntity rectangle = new RectangleEntity(new Point3(0, 0, 0), new Point3(0.2f, 0.3f, 0));
				doc.ActiveLayer.AddItem(rectangle);
				// The selected 0.2 by 0.3 rectangle is what Save Selection As writes.
				Core.ActiveUIContext.SelectionSet.AddEntity(rectangle);
				Run(() => Menu(mProgram.Form.Menu, "File", "Save a Copy...").PerformClick(),
					On<SaveFileDialog>(d =>
					{
						Assert.Equal("Copy of plan", Get<Control>(d, "mFilenameComboBox").Text);
						TypeFile(d, Path.Combine(mFolder, "copy"));
					}));
				Run(() => Menu(mProgram.Form.Menu, "File", "Save Selection As...").PerformClick(),
					On<SaveFileDialog>(d => TypeFile(d, Path.Combine(mFolder, "part"))));
				Core.ActiveUIContext.SelectionSet.Clear();
				Assert.Equal(plan, Core.Scene.CurrentFileName);
				Assert.True(File.Exists(Path.Combine(mFolder, "copy.irf")));

				// The selection's document gets the standard paper that fits it best.
				doc.LoadSceneFile(Path.Combine(mFolder, "part.irf"));
				// Legal, 0.2159 by 0.3556, is the paper the 0.2 by 0.3 selection gets.
				Assert.Equal("Legal", doc.CanvasName);
				Assert.Equal(new SizeF(0.2159f, 0.3556f), doc.PageSize);
			}
		}

		[Fact]
		public void ImportAddsTheFileAsOneUndoStepAndKeepsTheName()
		{
			string part = Path.Combine(mFolder, "part.irf");
			using (new KeptDocument())
			{
				Document doc = Core.Scene.Document;
				string name = Core.Scene.CurrentFileName;
				doc.SaveSceneFile(part);
				// Importing the saved copy of the same document doubles the top-level node count,
				// and a single Undo brings it back.
				int figures = doc.Nodes.Count;
				Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(),
					On<UI.UILib.FileDialog.ImportFileDialog>(d => TypeFile(d, part)));
				Assert.Equal(2 * figures, doc.Nodes.Count);
				Assert.Equal(name, Core.Scene.CurrentFileName);
				// The imported file becomes the first recent file, while the document keeps its
				// own name.
				Assert.Equal(part, App.MRUFileList.FileList[0]);
				Core.UndoManager.Undo();
				Assert.Equal(figures, doc.Nodes.Count);
			}
		}

		[Fact]
		public void ExportWritesThePageAsAPictureOfTheExportingTranslatorsAndTheDrawingKeepsItsName()
		{
			using (new KeptDocument())
			{
				Core.Scene.Document.PageSize = new SizeF(0.2f, 0.1f);
				string name = Core.Scene.CurrentFileName;
				Run(() => Menu(mProgram.Form.Menu, "File", "Export...").PerformClick(),
					On<UI.UILib.FileDialog.ExportFileDialog>(d =>
					{
						Assert.Equal("Bitmap images (*.png;*.bmp;*.jpg)|*.png;*.bmp;*.jpg", d.Filter);
						TypeFile(d, Path.Combine(mFolder, "page"));
					}));
				// The export is read back as page.png and its pixel size is checked.
				using (Bitmap picture = new Bitmap(Path.Combine(mFolder, "page.png")))
					Assert.Equal(new Size(1181, 591), picture.Size);
				Assert.Equal(name, Core.Scene.CurrentFileName);
			}
		}

		[Fact]
		public void TheFileMenuListsTheRecentFilesAndOpensTheOneChosen()
		{
			string file = Path.Combine(mFolder, "recent.irf");
			using (new KeptDocument())
			{
				Document doc = Core.Scene.Document;
				doc.PageSize = new SizeF(0.42f, 0.297f);
				doc.SaveSceneFile(file);
				// The file is saved with the 0.42 width and listed in the recent files; then the
				// open document is changed and marked modified.
				App.MRUFileList.AddFile(file);
				doc.PageSize = new SizeF(0.2794f, 0.2159f);
				doc.ModifiedFlag = true;
				MenuItem recent = Menu(mProgram.Form.Menu, "File", "Recent Files");
				// OnPopup is invoked through reflection, as opening the submenu would do, before
				// its entry of 1 and the path is looked for.
				typeof(MenuItem).GetMethod("OnPopup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(recent, new object[] { EventArgs.Empty });
				// The modified document makes opening ask first; answering No then opens the
				// chosen file.
				Run(() => Menu(recent, "1 " + file).PerformClick(), Answer("No"));
				Assert.Equal(0.42f, doc.PageSize.Width, 3);
				Assert.Equal(file, Core.Scene.CurrentFileName);
			}
		}

		[Fact]
		public void AFileDialogWithNoPanelOfItsOwnNamesTheChosenFileAndItsAttributes()
		{
			File.WriteAllText(Path.Combine(mFolder, "notes.txt"), "notes");
			// The plain FileDialog shows an info panel with a text box that names the selected
			// item and lists its shell attributes.
			using (UI.UILib.FileDialog.FileDialog dialog = new UI.UILib.FileDialog.FileDialog())
			{
				dialog.InitialDirectory = mFolder;
				Run(() => dialog.ShowDialog(), On<UI.UILib.FileDialog.FileDialog>(d =>
				{
					UI.UILib.FileDialog.FileBrowser browser = Get<UI.UILib.FileDialog.FileBrowser>(d, "mBrowserListView");
					int eaten = 0;
					UI.UILib.FileDialog.ShellIDList item;
					UI.CustomControls.Win32.SFGAOF attributes = 0;
					// Parsing the name relative to the browser's folder gives the item's ID list
					// to select.
					browser.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, "notes.txt", ref eaten, out item, ref attributes);
					browser.SelectItem(item);
					Application.DoEvents();
					// Single: the info panel holds exactly one text box.
					string info = All(d.InfoPanel).OfType<TextBox>().Single().Text;
					Assert.StartsWith("Name: notes.txt", info);
					Assert.Contains("SFGAO_FILESYSTEM", info);
					d.DialogResult = DialogResult.Cancel;
				}));
			}
		}

		[Fact]
		public void SavingOverAFileAsksFirstAndUnsavedChangesCanStopAnOpen()
		{
			string file = Path.Combine(mFolder, "kept.irf");
			File.WriteAllText(file, "old");
			List<string> messages = new List<string>();
			using (new KeptDocument())
			{
				// Typing an existing file's name asks before overwriting. No brings the dialog
				// back, and the file keeps its text old.
				Run(() => Menu(mProgram.Form.Menu, "File", "Save As...").PerformClick(),
					On<SaveFileDialog>(d => TypeFile(d, file)),
					Answer("No", messages),
					On<SaveFileDialog>(d => d.DialogResult = DialogResult.Cancel));
				Assert.Contains("already exists", messages[0]);
				Assert.Equal("old", File.ReadAllText(file));

				Core.Scene.Document.ModifiedFlag = true;
				// With unsaved changes, Open first asks to save them, and Cancel stops it before
				// the dialog appears.
				Run(() => FileIO.Open(), Answer("Cancel", messages));
				Assert.StartsWith("Save changes to", messages[1]);
			}
		}

		[Fact]
		public void AWildcardTypedInTheOpenDialogOnlyFiltersAndTheDialogStaysForTheFile()
		{
			using (new KeptDocument())
			{
				string file = Path.Combine(mFolder, "site.irf");
				Core.Scene.Document.SaveSceneFile(file);
				Core.Scene.Document.ModifiedFlag = false;
				// A typed wildcard only filters the list and leaves the dialog open, so a second
				// handler types the real file.
				Run(() => Menu(mProgram.Form.Menu, "File", "Open...").PerformClick(),
					On<OpenFileDialog>(d => TypeFile(d, "*.irf")),
					On<OpenFileDialog>(d => TypeFile(d, file)));
				Assert.Equal(file, Core.Scene.CurrentFileName);
			}
		}
	}
}

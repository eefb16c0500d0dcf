/*
 * Drives the New and New from Template commands through their real dialogs and checks the
 * document, file name and window title they produce, plus the stored template history. Each
 * scripted run gives Run an action that opens a modal window, then steps that fill that window and
 * press its buttons, or that answer the message boxes in between and record their text. The tests
 * share the program fixture of the "Program" collection. They either run inside a KeptDocument
 * scope or restore, in a finally block, the defaults and files they touch.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Tests in this xUnit collection share one ProgramFixture and are not run in parallel with one
	/// another.
	/// </summary>
	[Collection("Program")]
	public class NewDocumentTests
	{
		readonly ProgramFixture mProgram;

		public NewDocumentTests(ProgramFixture program)
		{
			mProgram = program;
		}

		[Fact]
		public void NewFromTheFileMenuMakesTheDocumentTheDialogDescribes()
		{
			using (new KeptDocument())
			{
				// Cleared first so the current document counts as unmodified when New runs; the
				// script has no step for any other window.
				Core.Scene.Document.ModifiedFlag = false;
				Run(() => Menu(mProgram.Form.Menu, "File", "New...").PerformClick(),
					On<NewFileDialog>(d =>
					{
						Get<TextBox>(d, "mNameTextBox").Text = "Site plan";
						Pick(Get<ComboBox>(d, "mCanvasComboBox"), "ISO A4");
						Get<Button>(d, "mPortraitButton").PerformClick();
						Get<Button>(d, "mOKButton").PerformClick();
					}));
				Document doc = Core.Scene.Document;
				Assert.Equal("Site plan", Core.Scene.CurrentFileName);
				Assert.Equal("ISO A4", doc.CanvasName);
				// Portrait A4 in meters is 0.21 wide by 0.297 high; each side is compared to 3
				// decimal places.
				Assert.Equal(0.21f, doc.PageSize.Width, 3);
				Assert.Equal(0.297f, doc.PageSize.Height, 3);
				Assert.Same(Core.UnitsManager.MetersConverter, doc.LengthConverter);
				// 1/32 is 0.03125, compared to 5 decimal places.
				Assert.Equal(1f / 32, doc.DefaultScale, 5);
				Assert.False(doc.IsModified);
				Assert.StartsWith("Site plan", mProgram.Form.Text);
			}
		}

		[Fact]
		public void NewRefusesBadNamesAndCanvasSizesAndCancelLeavesTheDocument()
		{
			string name = Core.Scene.CurrentFileName;
			List<string> messages = new List<string>();
			Core.Scene.Document.ModifiedFlag = false;
			// Three refused entries follow, each answered with OK and recorded in messages; a
			// Cancel then closes the dialog.
			Run(() => NewFileDialog.New(),
				On<NewFileDialog>(d =>
				{
					Get<TextBox>(d, "mNameTextBox").Text = "a/b";
					Get<Button>(d, "mOKButton").PerformClick();
				}),
				Answer("OK", messages),
				On<NewFileDialog>(d =>
				{
					// Spaces alone count as blank, as the second message shows.
					Get<TextBox>(d, "mNameTextBox").Text = "   ";
					Get<Button>(d, "mOKButton").PerformClick();
				}),
				Answer("OK", messages),
				On<NewFileDialog>(d =>
				{
					Get<TextBox>(d, "mNameTextBox").Text = "Plan";
					// 0.1 lies below the lower bound of 0.25 that the third message names.
					Get<ValueTextBox>(d, "mWidthTextBox").Value = 0.1f;
					Get<Button>(d, "mOKButton").PerformClick();
				}),
				Answer("OK", messages),
				On<NewFileDialog>(d => Get<Button>(d, "mCancelButton").PerformClick()));
			Assert.Contains("\"a/b\" is not valid", messages[0]);
			Assert.Contains("cannot be blank", messages[1]);
			Assert.Contains("between 0.25", messages[2]);
			// Cancel leaves the current file name as it was before New.
			Assert.Equal(name, Core.Scene.CurrentFileName);
		}

		[Fact]
		public void NewFromTemplateStartsFromTheTemplateAndAsksAgainWhenItCannotBeRead()
		{
			// A fresh GUID in the name keeps this file apart from those of other runs.
			string template = Path.Combine(Path.GetTempPath(), "template-" + System.Guid.NewGuid().ToString("N") + ".irf");
			// ChangeExtension replaces ".irf" with ".bad.irf", which gives a sibling file in the
			// same folder.
			string broken = Path.ChangeExtension(template, ".bad.irf");
			string defaultTemplate = Document.DefaultTemplateFile;
			List<string> messages = new List<string>();
			using (new KeptDocument())
			{
				// A width of 0.42 differs from the default, so the check on the new document's
				// width shows that it was built from the template.
				Core.Scene.Document.PageSize = new System.Drawing.SizeF(0.42f, 0.297f);
				Core.Scene.Document.SaveSceneFile(template);
				// Plain text, so opening it as a template fails and brings up the message recorded
				// first.
				File.WriteAllText(broken, "not a drawing");
				Run(() => Menu(mProgram.Form.Menu, "File", "New from Template...").PerformClick(),
					On<UI.UILib.FileDialog.OpenFileDialog>(d => TypeFile(d, broken)),
					Answer("OK", messages),
					On<UI.UILib.FileDialog.OpenFileDialog>(d => TypeFile(d, template)));
				Assert.Contains("The template could not be opened.", messages[0]);
				Assert.Equal(0.42f, Core.Scene.Document.PageSize.Width, 3);
				// The expected name is the untitled base name plus the counter value one below
				// NameCount, the number the new document took.
				Assert.Equal(FileIO.UntitledDocumentName + "-" + (NewFileData.NameCount - 1), Core.Scene.CurrentFileName);
				Assert.StartsWith(Core.Scene.CurrentFileName + " - ", mProgram.Form.Text);
				// Picking a template for one new document leaves the default template setting
				// unchanged.
				Assert.Equal(defaultTemplate, Document.DefaultTemplateFile);
			}
			File.Delete(template);
			File.Delete(broken);
		}

		[Fact]
		public void StartingKeepsTheSavedTemplateHistory()
		{
			string plan = Path.Combine(Path.GetTempPath(), "plan-" + System.Guid.NewGuid().ToString("N") + ".irf");
			string site = Path.ChangeExtension(plan, ".site.irf");
			// Written empty so that both listed paths name existing files.
			File.WriteAllText(plan, "");
			File.WriteAllText(site, "");
			// The prior value is kept so the finally block can put it back.
			object kept = Core.DefaultsManager.GetDefault("Template List", typeof(DocumentPreferences));
			string defaultTemplate = Document.DefaultTemplateFile;
			try
			{
				// The history is stored as a run of paths, each enclosed in angle brackets.
				Core.DefaultsManager.SetDefault("Template List", typeof(DocumentPreferences), "<" + plan + "><" + site + ">");
				// The preferences object is built with true and then discarded; only its effect on
				// the stored list is checked.
				new DocumentPreferences(true);
				string saved = (string)Core.DefaultsManager.GetDefault("Template List", typeof(DocumentPreferences));
				Assert.Contains("<" + plan + ">", saved);
				Assert.Contains("<" + site + ">", saved);
			}
			finally
			{
				Core.DefaultsManager.SetDefault("Template List", typeof(DocumentPreferences), kept);
				Document.DefaultTemplateFile = defaultTemplate;
				File.Delete(plan);
				File.Delete(site);
			}
		}
	}
}

/*
 * Drives the running program's help from its menus, dialogs and wizards, and checks which topic
 * each help window shows by reading that window's title. The tests share one program through the
 * "Program" collection fixture. Modal dialogs are stepped with Run and the On steps from
 * ModalSteps, and help windows are looked up in Application.OpenForms. Each test closes or
 * disposes the help windows it opens, so a later Viewer or Shown call sees only the windows that
 * test opened.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.Host;
using LANDEFEN.UI.UILib.DWGImportWizard;
using LANDEFEN.UI.UILib.FileDialog;
using LANDEFEN.UI.UILib.OpenImportDialog;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another and gives them the same fixture, so
	/// these tests share the program with the other "Program" test classes.
	/// </summary>
	[Collection("Program")]
	public class HelpTests
	{
		readonly ProgramFixture mProgram;

		public HelpTests(ProgramFixture program)
		{
			mProgram = program;
		}

		static HelpViewer Viewer()
		{
			// Single throws unless exactly one help window is open, so every test must close the
			// windows it opened.
			return Application.OpenForms.OfType<HelpViewer>().Single();
		}

		[Fact]
		public void HelpOfADialogAndOfTheHelpMenuShowsTheTopicAskedFor()
		{
			string topic = null;
			Run(() => Menu(mProgram.Form.Menu, "File", "Document Setup...").PerformClick(),
				On<UI.UILib.PageSetupDialog>(d =>
				{
					// F1 in the dialog.
					UserInput.Raise(d, "OnHelpRequested", new HelpEventArgs(Point.Empty));
					// The title is read while the dialog is still modal. Setting DialogResult
					// afterwards closes the dialog so that Run can go on.
					topic = Viewer().Text;
					Viewer().Close();
					d.DialogResult = DialogResult.Cancel;
				}));
			Assert.Equal("Help - Page Setup", topic);

			Menu(mProgram.Form.Menu, "Help", "Quick Start Guide").PerformClick();
			Assert.Equal("Help - Quick Start Guide", Viewer().Text);
			Viewer().Close();
		}

		/// <summary>The titles of the help windows open, which are then closed.</summary>
		static string Shown()
		{
			// The open windows are copied first, so disposing them does not change the collection
			// being walked.
			HelpViewer[] viewers = Application.OpenForms.OfType<HelpViewer>().ToArray();
			// Two open windows would give "A | B". The import test expects one title, so the
			// window opened before the import must have been replaced.
			string titles = string.Join(" | ", viewers.Select(v => v.Text));
			foreach (HelpViewer viewer in viewers)
				viewer.Dispose();
			return titles;
		}

		/// <summary>Imports a file of the kind with the text; the file is gone afterwards.</summary>
		void Import(string extension, string text, Tuple<Type, Action<Form>> step)
		{
			// A new Guid name keeps runs from clashing, and the extension decides which import
			// path the program takes.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
			File.WriteAllText(file, text);
			Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(), On<ImportFileDialog>(d => TypeFile(d, file)), step);
			File.Delete(file);
		}

		[Fact]
		public void TheImportLayoutDialogsHelpShowsItsTopicInPlaceOfTheHelpOpenBeforeIt()
		{
			string topic = null;
			Menu(mProgram.Form.Menu, "Help", "Help Topics").PerformClick();
			// A minimal DXF holding one SECTION marker and EOF is enough to reach the layout
			// dialog.
			Import(".dxf", "  0\nSECTION\n  0\nEOF\n", On<OpenImportDialog>(d =>
			{
				UserInput.Raise(d, "OnHelpRequested", new HelpEventArgs(Point.Empty));
				topic = Shown();
				d.DialogResult = DialogResult.Cancel;
			}));
			Assert.Equal("Help - Import Layout and Viewports", topic);
		}

		[Fact]
		public void AWizardStepsMoreInformationLinkShowsTheStepsTopic()
		{
			string topic = null;
			Import(".dwg", "AC1015", On<DWGImportWizard>(w =>
			{
				// Only the link on the wizard's current step is visible, so that one is picked.
				LinkLabel more = All(w).OfType<LinkLabel>().First(l => l.Name == "mMoreInfoLinkLabel" && l.Visible);
				// OnLinkClicked is protected, so it is called by reflection with the label's first
				// link, as a real click would.
				typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(more, new object[] { new LinkLabelLinkClickedEventArgs(more.Links[0]) });
				topic = Shown();
				Get<Button>(w, "mCancelButton").PerformClick();
			}));
			Assert.Equal("Help - DWG Import: What to Open", topic);
		}
	}
}

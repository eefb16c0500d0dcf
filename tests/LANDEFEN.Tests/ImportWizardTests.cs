/*
 * Opens and imports small drawing files through the program's file dialogs, the DWG and DWF
 * wizards and the layout dialogs, then checks the document the scene holds afterwards. xUnit
 * creates a new instance for each test, so each test gets its own temporary folder with a .dwg, a
 * .dwf and a .dxf written into it. Dispose releases mKept and deletes that folder. The tests read
 * and change Core.Scene and the program's menus, which the whole "Program" collection shares.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Host;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.DWFImportWizard;
using LANDEFEN.UI.UILib.DWGImportWizard;
using LANDEFEN.UI.UILib.OpenImportDialog;
using LANDEFEN.UI.UILib.PerformanceTunning;
using LANDEFEN.UI.UILib.ToolBar;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;
using OpenFileDialog = LANDEFEN.UI.UILib.FileDialog.OpenFileDialog;
using ImportFileDialog = LANDEFEN.UI.UILib.FileDialog.ImportFileDialog;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class ImportWizardTests : IDisposable
	{
		readonly ProgramFixture mProgram;
		/// <summary>
		/// The folder is per instance, so the fresh instance xUnit makes for each test gets a new
		/// folder.
		/// </summary>
		readonly string mFolder = Path.Combine(Path.GetTempPath(), "ImportWizardTests-" + Guid.NewGuid().ToString("N"));
		readonly KeptDocument mKept = new KeptDocument();

		public ImportWizardTests(ProgramFixture program)
		{
			mProgram = program;
			Directory.CreateDirectory(mFolder);
			// Each file holds only a short header text. The DXF holds one empty section and EOF.
			File.WriteAllText(Path.Combine(mFolder, "site.dwg"), "AC1015");
			File.WriteAllText(Path.Combine(mFolder, "sheet.dwf"), "(DWF V06.00)");
			File.WriteAllText(Path.Combine(mFolder, "site.dxf"), "  0\nSECTION\n  0\nEOF\n");
			Core.Scene.Document.ModifiedFlag = false;
		}

		public void Dispose()
		{
			mKept.Dispose();
			// The recursive delete also removes files a test wrote there, such as fake.dwg.
			Directory.Delete(mFolder, true);
		}

		static Layer OnlyLayer(Figure figure)
		{
			// Single throws unless the figure has exactly one node, and the cast fails if that
			// node is not a Layer.
			return (Layer)figure.Nodes.Single();
		}

		[Fact]
		public void OpeningADrawingGoesThroughTheWizardToTheModelSpaceOnTheChosenCanvas()
		{
			string dwg = Path.Combine(mFolder, "site.dwg");
			// Opening, rather than importing, goes through OpenFileDialog and then the wizard, and
			// it replaces the document.
			Run(() => Menu(mProgram.Form.Menu, "File", "Open...").PerformClick(),
				On<OpenFileDialog>(d => TypeFile(d, dwg)),
				On<DWGImportWizard>(w =>
				{
					Get<RadioButton>(w, "mModelRadioButton").Checked = true;
					Pick(Get<ComboBox>(w, "mCanvasSizeComboBox"), "ISO A4");
					// The two Next clicks move the wizard on to the step that holds the unit
					// choice.
					Get<Button>(w, "mNextButton").PerformClick();
					Get<Button>(w, "mNextButton").PerformClick();
					Pick(Get<ComboBox>(w, "mUnitComboBox"), "Feet");
					Get<Button>(w, "mFinishButton").PerformClick();
				}));
			Document doc = Core.Scene.Document;
			Assert.Equal(dwg, Core.Scene.CurrentFileName);
			// ISO A4 measures 297 by 210 mm, so the page is asserted as 0.297 by 0.21 in metres,
			// to three decimals.
			Assert.Equal(0.297f, doc.PageSize.Width, 3);
			Assert.Equal(0.21f, doc.PageSize.Height, 3);
			Assert.Same(Core.UnitsManager.FeetConverter, doc.LengthConverter);
			Figure model = (Figure)doc.Nodes.Single();
			Assert.Equal("Model", model.Name);
			Assert.Equal("0", OnlyLayer(model).Name);
			// Model space arrives as one figure named Model holding one packed layer "0".
			Assert.True(OnlyLayer(model).Packed);
			// The layer drop-down in the tools palette shows layer "0" as the current layer.
			LayerDropDownPanel layers = UserInput.Find<LayerDropDownPanel>(App.GetPalette(ToolsPalette.ActionID));
			Assert.Equal("0", UserInput.Find<TreeListBoxComboBox>(layers).Text);
		}

		[Fact]
		public void ChoosingViewportListsTheLayoutsViewportsAndBringsTheViewportIn()
		{
			Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(),
				On<ImportFileDialog>(d => TypeFile(d, Path.Combine(mFolder, "site.dwg"))),
				On<DWGImportWizard>(w =>
				{
					Get<RadioButton>(w, "mViewportRadioButton").Checked = true;
					Assert.Equal("Viewport 1", Get<ComboBox>(w, "mViewportComboBox").Text);
					Get<Button>(w, "mFinishButton").PerformClick();
				}));
			// An import appends a figure, so the last node is the viewport that was brought in.
			Assert.Equal("Viewport 1", ((Figure)Core.Scene.Document.Nodes.Last()).Name);
		}
			/// <summary>
			/// The first OK with an unknown font brings up one message. After that, the mapping
			/// dialog reopens and the first listed font is chosen.
			/// </summary>
			[Fact]
		public void MappingOptionsRefuseAMissingFontAndTheWizardRemembersItsChoicesUntilRestored()
		{
			string dwg = Path.Combine(mFolder, "site.dwg"), font = null;
			List<string> messages = new List<string>();
			Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(),
				On<ImportFileDialog>(d => TypeFile(d, dwg)),
				On<DWGImportWizard>(w =>
				{
					Get<Button>(w, "mNextButton").PerformClick();
					Get<Button>(w, "mNextButton").PerformClick();
					Get<Button>(w, "mMappingOptionsButton").PerformClick();
				}),
				On<MappingOptionsDialog>(m =>
				{
					Get<ComboBox>(m, "mFontComboBox").Text = "No Such Font";
					Get<Button>(m, "mOkBbutton").PerformClick();
				}),
				Answer("OK", messages),
				On<MappingOptionsDialog>(m =>
				{
					ComboBox fonts = Get<ComboBox>(m, "mFontComboBox");
					// The chained assignment sets the combo's text and keeps the same name for the
					// later check.
					font = fonts.Text = fonts.GetItemText(fonts.Items[0]);
					Assert.Equal("Dim.shx", Get<ComboBox>(m, "mSHXFontComboBox").Text);
					Get<Button>(m, "mOkBbutton").PerformClick();
				}),
				On<DWGImportWizard>(w => Get<Button>(w, "mFinishButton").PerformClick()));
			Assert.Single(messages);
			// A new context reads back the remembered font, which shows the choice outlived the
			// wizard.
			Assert.Equal(font, new DWGImportWizardContext().SubstitutionFont);
			Assert.Equal("0", OnlyLayer((Figure)Core.Scene.Document.Nodes.Last()).Name);

			// The wizard here is sent back to defaults, the confirmation is answered Yes, and then
			// both the wizard and the reappearing import dialog are cancelled.
			Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(),
				On<ImportFileDialog>(d => TypeFile(d, dwg)),
				On<DWGImportWizard>(w => Get<Button>(w, "mRestoreDefaultsButton").PerformClick()),
				Answer("Yes"),
				On<DWGImportWizard>(w => Get<Button>(w, "mCancelButton").PerformClick()),
				On<ImportFileDialog>(d => d.DialogResult = DialogResult.Cancel));
			// After the restore, the remembered substitution font reads back as Arial.
			Assert.Equal("Arial", new DWGImportWizardContext().SubstitutionFont);
		}

		[Fact]
		public void ADwfSheetOfOneLayerGetsTheOneLayerStepAndTheWizardsPackChoice()
		{
			Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(),
				On<ImportFileDialog>(d => TypeFile(d, Path.Combine(mFolder, "sheet.dwf"))),
				On<DWFImportWizard>(w =>
				{
					// Three Next clicks reach the step for a sheet of one layer, where
					// mYesRadioButton is shown.
					for (int i = 0; i < 3; i++)
						Get<Button>(w, "mNextButton").PerformClick();
					Assert.True(Get<RadioButton>(w, "mYesRadioButton").Visible);
					Get<Button>(w, "mNextButton").PerformClick();
					Get<RadioButton>(w, "mDontPackRadioButton").Checked = true;
					Get<Button>(w, "mFinishButton").PerformClick();
				}));
			Figure sheet = (Figure)Core.Scene.Document.Nodes.Last();
			Assert.Equal("Sheet 1", sheet.Name);
			Assert.False(OnlyLayer(sheet).Packed);

			// Packing from the performance tuning dialog packs the sheet's layer, which the wizard
			// had left unpacked. The first figure's first layer is asserted still unpacked.
			PerformanceTuningDialog.OpenPerformanceTuningDialog();
			PerformanceTuningTests.Pack("Pack layers imported from CAD");
			PerformanceTuningDialog.DialogInstance.Hide();
			Assert.True(OnlyLayer(sheet).Packed);
			Assert.False(Core.Scene.Document.Nodes.OfType<Figure>().First().Nodes.OfType<Layer>().First().Packed);
		}

		[Fact]
		public void TheDwfMappingStepListsEachFontOnceAndItsSummaryShowsTheChoices()
		{
			Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(),
				On<ImportFileDialog>(d => TypeFile(d, Path.Combine(mFolder, "sheet.dwf"))),
				On<DWFImportWizard>(w =>
				{
					Get<Button>(w, "mNextButton").PerformClick();
					ComboBox fonts = Get<ComboBox>(w, "mFontDropdown");
					List<string> names = fonts.Items.Cast<object>().Select(fonts.GetItemText).ToList();
					// A count of distinct names equal to the full count means no font is listed
					// twice.
					Assert.Equal(names.Distinct().Count(), names.Count);
					Assert.Contains(All(w), c => c.Text == "Substitute font: " + w.Context.SubstitutionFont);
					Assert.Contains(All(w), c => c.Text == "Style map: None");
					Get<Button>(w, "mCancelButton").PerformClick();
				}),
				On<ImportFileDialog>(d => d.DialogResult = DialogResult.Cancel));
		}

		[Fact]
		public void TheImportDialogPreviewsTheDrawingsPaperLayoutThroughTheDwgThumbnail()
		{
			Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(),
				On<ImportFileDialog>(d => TypeFile(d, Path.Combine(mFolder, "site.dxf"))),
				On<OpenImportDialog>(d =>
				{
					LayoutPaletteTree layouts = All(d).OfType<LayoutPaletteTree>().Single();
					layouts.SelectedItem = layouts.FindAllTreeItems().OfType<LayoutPaletteTreeItem>().First(i => i.Text == "Layout1");
					// The preview is cast to Bitmap, and the using block disposes it.
					using (Bitmap preview = (Bitmap)All(d).OfType<DwgPreviewBox>().Single().Preview)
					{
						// The 11 by 8.5 inch sheet is drawn 140 pixels wide in the 160 pixel picture.
						Assert.Equal(Color.Black.ToArgb(), preview.GetPixel(80, 26).ToArgb());
						// If the sheet is centred in a picture 160 pixels high, it is about 140 ×
						// 8.5 / 11 ≈ 108 pixels tall. That leaves (160 − 108) / 2 = 26 pixels
						// above it, so row 26 is on the sheet's edge and row 20 lies outside it.
						Assert.Equal(Color.White.ToArgb(), preview.GetPixel(80, 20).ToArgb());
					}
					d.DialogResult = DialogResult.Cancel;
				}));
		}

		[Fact]
		public void TheOpenLayoutDialogOpensTheChosenLayoutOnItsPageAndAFileOfAnotherKindIsRefused()
		{
			string dxf = Path.Combine(mFolder, "site.dxf"), fake = Path.Combine(mFolder, "fake.dwg");
			// This file has the .dwg extension but does not hold a drawing.
			File.WriteAllText(fake, "not a drawing");
			List<string> messages = new List<string>();
			Run(() => Menu(mProgram.Form.Menu, "File", "Open...").PerformClick(),
				On<OpenFileDialog>(d => TypeFile(d, dxf)),
				On<OpenLayoutDialog>(d =>
				{
					LayoutPaletteTree layouts = All(d).OfType<LayoutPaletteTree>().Single();
					// The last item in the tree is the layout chosen. Its page is checked as
					// 0.2794 m wide, which is 11 × 0.0254 m.
					layouts.SelectedItem = layouts.FindAllTreeItems().OfType<LayoutPaletteTreeItem>().Last();
					Get<Button>(d, "mOKButton").PerformClick();
				}));
			Document doc = Core.Scene.Document;
			Assert.Equal("Layout1", ((Figure)doc.Nodes.Single()).Name);
			Assert.Equal(0.2794f, doc.PageSize.Width, 4);

			Run(() => Menu(mProgram.Form.Menu, "File", "Import...").PerformClick(),
				On<ImportFileDialog>(d => TypeFile(d, fake)),
				Answer("OK", messages),
				On<ImportFileDialog>(d => d.DialogResult = DialogResult.Cancel));
			// Exactly one message is expected for the refused file, with this text.
			Assert.Equal("The file could not be imported.", messages.Single());
		}

		[Fact]
		public void ModelSpaceOffersTheDocumentsOwnPageSizeWhenNoPresetHasIt()
		{
			// An empty canvas name and a 0.5 by 0.25 page match no preset, so the model space step
			// keeps the document's own size.
			Core.Scene.Document.CanvasName = string.Empty;
			Core.Scene.Document.PageSize = new SizeF(0.5f, 0.25f);
			Core.Scene.Document.ModifiedFlag = false;
			Run(() => Menu(mProgram.Form.Menu, "File", "Open...").PerformClick(),
				On<OpenFileDialog>(d => TypeFile(d, Path.Combine(mFolder, "site.dwg"))),
				On<DWGImportWizard>(w =>
				{
					Get<RadioButton>(w, "mModelRadioButton").Checked = true;
					Get<Button>(w, "mFinishButton").PerformClick();
				}));
			Assert.Equal(0.5f, Core.Scene.Document.PageSize.Width, 3);
			Assert.Equal(0.25f, Core.Scene.Document.PageSize.Height, 3);
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.DWFImportWizard;
using LANDEFEN.UI.UILib.DWGImportWizard;
using LANDEFEN.UI.UILib.OpenImportDialog;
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
		readonly string mFolder = Path.Combine(Path.GetTempPath(), "ImportWizardTests-" + Guid.NewGuid().ToString("N"));
		readonly KeptDocument mKept = new KeptDocument();

		public ImportWizardTests(ProgramFixture program)
		{
			mProgram = program;
			Directory.CreateDirectory(mFolder);
			File.WriteAllText(Path.Combine(mFolder, "site.dwg"), "AC1015");
			File.WriteAllText(Path.Combine(mFolder, "sheet.dwf"), "(DWF V06.00)");
			File.WriteAllText(Path.Combine(mFolder, "site.dxf"), "  0\nSECTION\n  0\nEOF\n");
			Core.Scene.Document.ModifiedFlag = false;
		}

		public void Dispose()
		{
			mKept.Dispose();
			Directory.Delete(mFolder, true);
		}

		static Layer OnlyLayer(Figure figure)
		{
			return (Layer)figure.Nodes.Single();
		}

		[Fact]
		public void OpeningADrawingGoesThroughTheWizardToTheModelSpaceOnTheChosenCanvas()
		{
			string dwg = Path.Combine(mFolder, "site.dwg");
			Run(() => Menu(mProgram.Form.Menu, "File", "Open...").PerformClick(),
				On<OpenFileDialog>(d => TypeFile(d, dwg)),
				On<DWGImportWizard>(w =>
				{
					Get<RadioButton>(w, "mModelRadioButton").Checked = true;
					Pick(Get<ComboBox>(w, "mCanvasSizeComboBox"), "ISO A4");
					Get<Button>(w, "mNextButton").PerformClick();
					Get<Button>(w, "mNextButton").PerformClick();
					Pick(Get<ComboBox>(w, "mUnitComboBox"), "Feet");
					Get<Button>(w, "mFinishButton").PerformClick();
				}));
			Document doc = Core.Scene.Document;
			Assert.Equal(dwg, Core.Scene.CurrentFileName);
			Assert.Equal(0.297f, doc.PageSize.Width, 3);
			Assert.Equal(0.21f, doc.PageSize.Height, 3);
			Assert.Same(Core.UnitsManager.FeetConverter, doc.LengthConverter);
			Figure model = (Figure)doc.Nodes.Single();
			Assert.Equal("Model", model.Name);
			Assert.Equal("0", OnlyLayer(model).Name);
			Assert.True(OnlyLayer(model).Packed);
		}
	}
}

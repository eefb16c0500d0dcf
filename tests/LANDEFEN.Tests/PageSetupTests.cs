/*
 * Tests the Document Setup dialog in the running program, driven through ModalSteps, and checks
 * the paper size BestFitPaper picks. Each dialog test keeps the document in a KeptDocument and
 * restores it at the end.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;
using PageSetupDialog = LANDEFEN.UI.UILib.PageSetupDialog;

namespace LANDEFEN.Tests
{
	[Collection("Program")]
	public class PageSetupTests
	{
		readonly ProgramFixture mProgram;

		public PageSetupTests(ProgramFixture program)
		{
			mProgram = program;
		}

		[Fact]
		public void DocumentSetupAppliesTheCanvasUnitsAndLibraryNameAsOneUndoStep()
		{
			using (new KeptDocument())
			{
				Document doc = Core.Scene.Document;
				SizeF page = doc.PageSize;
				Run(() => Menu(mProgram.Form.Menu, "File", "Document Setup...").PerformClick(),
					On<PageSetupDialog>(d =>
					{
						Pick(Get<ComboBox>(d, "mCanvasComboBox"), "ISO A3");
						Get<TextBox>(d, "mLibraryDisplayNameTextBox").Text = "Site symbols";
						Get<Button>(d, "mOKButton").PerformClick();
					}));
				// ISO A3 is stored in meters, 0.42 by 0.297, and it switches the units to meters.
				Assert.Equal("ISO A3", doc.CanvasName);
				Assert.Equal(0.42f, doc.PageSize.Width, 3);
				Assert.Equal(0.297f, doc.PageSize.Height, 3);
				Assert.Same(Core.UnitsManager.MetersConverter, doc.LengthConverter);
				Assert.Equal(1f / 32, doc.DefaultScale, 5);
				Assert.Equal("Site symbols", doc.Properties.Name);

				// A single Undo takes back both the page size and the units, so the setup was
				// applied as one step.
				Core.UndoManager.Undo();
				Assert.Equal(page, doc.PageSize);
				Assert.Same(Core.UnitsManager.InchesConverter, doc.LengthConverter);
			}
		}

		[Fact]
		public void DocumentSetupRefusesABadSizeAndTakesTheUnitsScaleAndOrientation()
		{
			List<string> messages = new List<string>();
			using (new KeptDocument())
			{
				Document doc = Core.Scene.Document;
				// Landscape Letter, 0.2794 by 0.2159 m, so the portrait button has sides to swap.
				doc.PageSize = new SizeF(0.2794f, 0.2159f);
				Run(() => PageSetupDialog.PageSetUp(),
					On<PageSetupDialog>(d =>
					{
						Pick(Get<ComboBox>(d, "mUnitsComboBox"), "Feet");
						Get<Button>(d, "mPortraitButton").PerformClick();
						// 0.1 is below the allowed range, so OK shows a message, which the next
						// step answers, and the dialog stays open.
						Get<ValueTextBox>(d, "mHeightTextBox").Value = 0.1f;
						Get<Button>(d, "mOKButton").PerformClick();
					}),
					Answer("OK", messages),
					On<PageSetupDialog>(d =>
					{
						// The refused OK applied nothing: the width is still the landscape 0.2794.
						Assert.Equal(0.2794f, doc.PageSize.Width, 4);
						Get<ValueTextBox>(d, "mHeightTextBox").Value = 11f;
						Get<Button>(d, "mOKButton").PerformClick();
					}));
				// Exactly one message appeared, and it names the allowed range.
				Assert.Contains("between 0.25 in and 120", messages.Single());
				Assert.Same(Core.UnitsManager.FeetConverter, doc.LengthConverter);
				Assert.Equal(1f / 240, doc.DefaultScale, 6);
				Assert.Equal(0.2159f, doc.PageSize.Width, 4);
				// The height of 11 became 0.2794 m, which is 11 × 0.0254, and portrait put the
				// shorter side across.
				Assert.Equal(0.2794f, doc.PageSize.Height, 4);
			}
		}

		[Fact]
		public void BestFitPaperPrefersTheFullestPaperTheContentFitsOnElseTheLeastShrink()
		{
			List<SizeF> papers = CanvasDefaults.AvailableCanvasSizes.Select(c => new SizeF(c.Width, c.Height)).ToList();
			BestFitPaper fit = new BestFitPaper();
			// Letter holds 0.2 x 0.25 more fully than A4 does, whichever way round the content lies.
			Assert.Equal(new SizeF(0.2159f, 0.2794f), fit.BestFitPaperSize(new SizeF(0.2f, 0.25f), papers));
			// The content turned sideways picks the same paper.
			Assert.Equal(new SizeF(0.2159f, 0.2794f), fit.BestFitPaperSize(new SizeF(0.25f, 0.2f), papers));
			// Larger than every paper: ARCH E needs the least shrinking.
			Assert.Equal(new SizeF(0.9144f, 1.2192f), fit.BestFitPaperSize(new SizeF(3f, 3f), papers));
			// With no papers to choose from, the result is SizeF.Empty.
			Assert.Equal(SizeF.Empty, fit.BestFitPaperSize(new SizeF(1f, 1f), new SizeF[0]));
		}
	}
}

using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANDEFEN.Host;
using Xunit;
using static LANDEFEN.Tests.ModalSteps;

namespace LANDEFEN.Tests
{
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
					topic = Viewer().Text;
					Viewer().Close();
					d.DialogResult = DialogResult.Cancel;
				}));
			Assert.Equal("Help - Page Setup", topic);

			Menu(mProgram.Form.Menu, "Help", "Quick Start Guide").PerformClick();
			Assert.Equal("Help - Quick Start Guide", Viewer().Text);
			Viewer().Close();
		}
	}
}

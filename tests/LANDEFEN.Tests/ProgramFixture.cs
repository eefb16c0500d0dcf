using System;
using System.IO;
using System.Windows.Forms;
using LANDEFEN.Host;
using Xunit;

namespace LANDEFEN.Tests
{
	/// <summary>
	/// Starts the program once, as its start does, with the user's settings in a folder of its own.
	/// </summary>
	public class ProgramFixture
	{
		public readonly MainForm Form;

		public ProgramFixture()
		{
			string settings = Path.Combine(Path.GetTempPath(), "LANDEFEN.Tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(settings);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", settings);
			Form = Program.Start();
			// The window system cascades new windows, so where the main window opens depends on
			// the windows earlier tests made; the tests that drag to its edges want it on screen.
			Form.Location = System.Drawing.Point.Empty;
			Application.DoEvents();
		}
	}

	[CollectionDefinition("Program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}
}

using System;
using System.IO;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib.FileDialog;
using Xunit;

namespace LANDEFEN.Tests
{
	public class FileBrowserTests
	{
		/// <summary>Selects the item of the given name in the browser's view; returns what the view
		/// then has selected (the folder, then the item), empty when the view does not list it.</summary>
		static ShellIDList[] Select(FileBrowser browser, string name)
		{
			int eaten = 0;
			ShellIDList item;
			Win32.SFGAOF attributes = 0;
			Assert.Equal(Win32.HRESULT.S_OK, browser.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, name, ref eaten, out item, ref attributes));
			browser.SelectItem(item);
			Application.DoEvents();
			return browser.SelectedItems;
		}

		[Fact]
		public void BrowserListsFolderMadeByTheTest()
		{
			string folder = Path.Combine(Path.GetTempPath(), "FileBrowserTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "Drawings"));
			File.WriteAllText(Path.Combine(folder, "plan.txt"), "plan");
			File.WriteAllText(Path.Combine(folder, "notes.dat"), "notes");
			try
			{
				using (Form form = new Form())
				{
					FileBrowser browser = new FileBrowser();
					browser.Dock = DockStyle.Fill;
					form.Controls.Add(browser);
					form.Show();
					browser.Filter = AFileNameFilter.CreateFilter("Text files", new string[] { "*.txt" });
					browser.CurrentFolder = ShellIDList.FromPath(folder);
					Application.DoEvents();

					// The filter leaves the .dat file out of the list; folders always stay.
					Assert.Empty(Select(browser, "notes.dat"));

					ShellIDList[] selected = Select(browser, "Drawings");
					Assert.Equal(2, selected.Length);
					Assert.Equal(folder, ShellIDList.GetPath(selected[0]));
					Assert.Equal(Path.Combine(folder, "Drawings"), ShellIDList.GetPath(selected[0].Combine(selected[1])));

					selected = Select(browser, "plan.txt");
					Assert.Equal(2, selected.Length);
					Assert.Equal(Path.Combine(folder, "plan.txt"), ShellIDList.GetPath(selected[0].Combine(selected[1])));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}

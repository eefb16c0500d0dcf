/*
 * Checks the form that shows one bitmap: its client area takes the picture's size and the picture
 * is its background. A failed print is reported in a message box, and its help button raises
 * HelpRequested once.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class BitmapFormTests
	{
		[Fact]
		public void FormShowsThePictureAndReportsAFailedPrint()
		{
			using (ControlDefaults.Install(null))
			using (Bitmap picture = new Bitmap(320, 200))
			using (BitmapForm form = new BitmapForm(picture))
			{
				form.Show();
				Assert.Equal(picture.Size, form.ClientSize);
				Assert.Same(picture, form.BackgroundImage);

				// This machine has no printer: the error comes in a message box, answered here.
				List<string> boxes = new List<string>();
				// The box is modal, so PerformClick returns only after it closes. The timer's
				// ticks run inside the box's own message loop, where they record its title and
				// close it.
				Timer timer = new Timer { Interval = 200 };
				timer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms)
						if (open is V12MessageBox)
						{
							timer.Stop();
							boxes.Add(open.Text);
							open.Close();
							return;
						}
				};
				timer.Start();
				Button print = null;
				foreach (Control c in form.Controls)
					if (c.Name == "mPrintButton")
						print = (Button)c;
				print.PerformClick();
				timer.Dispose();
				// Exactly one box is recorded, because the timer stops at the first one it finds.
				Assert.Single(boxes);
				Assert.NotEmpty(boxes[0]);
			}
		}

		[Fact]
		public void HelpButtonAsksForHelpAsF1Does()
		{
			using (ControlDefaults.Install(null))
			using (Bitmap picture = new Bitmap(320, 200))
			using (BitmapForm form = new BitmapForm(picture))
			{
				int asked = 0;
				form.HelpRequested += delegate { asked++; };
				form.Show();
				UserInput.Find<Button>(form, "mHelpButton").PerformClick();
				Assert.Equal(1, asked);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class TimeSliderTests
	{
		[Fact]
		public void ScrubbingSetsTheFrameUnderThePointer()
		{
			// Frames 0 to 120 share the 242 pixels inside the border.
			V12TimeSlider slider = new V12TimeSlider { Size = new Size(244, 40), Minimum = 0, Maximum = 4, FrameRate = 30 };
			List<string> seen = new List<string>();
			slider.Scrubbing += (s, e) => seen.Add(e.Scrubbing ? "start" : "stop");
			slider.ValueChanged += delegate { seen.Add(slider.Value.ToString("0.###")); };

			UserInput.Mouse(slider, "Down", MouseButtons.Left, 122, 20);
			UserInput.Mouse(slider, "Move", MouseButtons.Left, 500, 20);
			UserInput.Mouse(slider, "Up", MouseButtons.Left, 500, 20);
			// The middle pixel is frame 60; past the end the last frame is kept.
			Assert.Equal(new[] { "start", "2", "4", "stop" }, seen);

			// Without a press, moving does not scrub.
			UserInput.Mouse(slider, "Move", MouseButtons.None, 10, 20);
			Assert.Equal(4.0, slider.Value);
		}

		[Fact]
		public void WatermarkStripIsDrawnWhenNoKeyMatches()
		{
			// A well-formed key that the licence check does not accept.
			Environment.SetEnvironmentVariable("METHYL_ETHYL_KETONE", new string('0', 48));
			V12TimeSlider slider = new V12TimeSlider { Size = new Size(300, 40), DisplayCurrentValue = false, DisplayTimeRuler = false };
			using (Bitmap picture = new Bitmap(300, 40))
			{
				slider.DrawToBitmap(picture, new Rectangle(0, 0, 300, 40));
				// Rows 1 to 4 hold the strip's two greys; below it is the slider's own background.
				for (int y = 1; y <= 4; y++)
					for (int x = 10; x < 180; x++)
						Assert.Contains(picture.GetPixel(x, y).R, new[] { 54, 80 });
				Color background = picture.GetPixel(100, 20);
				Assert.Equal(UIColorManager.GetColor("LightBorderColor").ToArgb(), background.ToArgb());
			}
		}
	}
}

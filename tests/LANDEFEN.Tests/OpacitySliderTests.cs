/*
 * Opens an OpacitySlider over a window. Checks that its track bar shows the window's opacity as a
 * percent and sets the opacity when moved.
 */
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class OpacitySliderTests
	{
		[Fact]
		public void SliderStepsSetTheWindowOpacity()
		{
			using (Form window = new Form { Opacity = 0.756 })
			using (OpacitySlider dialog = new OpacitySlider(window))
			{
				window.Show();
				dialog.Show(window);
				TrackBar slider = (TrackBar)dialog.Controls[0];
				// Opening shows the nearest percent and leaves the window alone.
				Assert.Equal(76, slider.Value);
				Assert.Equal(0.756, window.Opacity, 3);

				// Each track bar step is one percent, so 50 gives 0.5.
				slider.Value = 50;
				Assert.Equal(0.5, window.Opacity, 3);
				slider.Value = 100;
				Assert.Equal(1.0, window.Opacity, 3);
			}
		}
	}
}

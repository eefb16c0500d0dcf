/*
 * Setting a value above Maximum stores Maximum, and ValueChanged reports the clamped value.
 */
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class NumericSliderTests
	{
		[Fact]
		public void TypedValueIsClampedAndReported()
		{
			NumericSlider slider = new NumericSlider();
			slider.Minimum = 0;
			slider.Maximum = 10;
			decimal seen = -1;
			slider.ValueChanged += (s, e) => seen = slider.Value;
			// 25 is clamped to 10.
			slider.Value = 25;
			Assert.Equal(10m, slider.Value);
			Assert.Equal(10m, seen);
		}
	}
}

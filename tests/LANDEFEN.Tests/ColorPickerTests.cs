/*
 * Checks that the first predefined colour book loads with pages, and that pure red converts to hue
 * 0, saturation 100 and luminance 50.
 */
using LANDEFEN.UI.UILib.ColorUILib;
using Xunit;

namespace LANDEFEN.Tests
{
	public class ColorPickerTests
	{
		[Fact]
		public void PredefinedBooksLoadAndRgbGivesHsl()
		{
			ColorDocument document = new ColorDocument();
			ColorBook book = document.LoadFullBook(document.PredefinedColorBooks[0]);
			Assert.NotEmpty(book.ColorPages);

			document.SetRGB(255, 0, 0);
			Assert.Equal(0, document.Hue);
			Assert.Equal(100, document.Saturation);
			Assert.Equal(50, document.Luminance);
		}
	}
}

namespace LANDEFEN.UI.CustomControls.BaseRGBSlider
{
	using System.Drawing;

	class GradientHelper
	{
		public GradientHelper()
		{
		}

		/// <summary>
		/// Row i holds the two ends for channel i (0 red, 1 green, 2 blue). Column 0 sets that
		/// channel to 0 and column 1 sets it to 255. The other channels are kept, and alpha
		/// defaults to opaque.
		/// </summary>
		public static Color [,] UpdateGraident(Color color)
		{
			// information in color matrix is the max intensity of RGB
			Color [,] colorMatrix = new Color [3,2];

			// copy data from the color to max intensity in each dimension
			int red = color.R;
			int green = color.G;
			int blue = color.B;

			// if Red cross
			colorMatrix[0,0] = Color.FromArgb(0, green, blue);
			colorMatrix[0,1] = Color.FromArgb(255, green, blue);

			// if Green cross
			colorMatrix[1,0] = Color.FromArgb(red, 0, blue);
			colorMatrix[1,1] = Color.FromArgb(red, 255, blue);

			// if Blue cross
			colorMatrix[2,0] = Color.FromArgb(red, green, 0);
			colorMatrix[2,1] = Color.FromArgb(red, green, 255);
			return colorMatrix;
		}
	}
}

// Stand-in for the application core (LANDEFEN.BitmapApi); not part of the product.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using LANDEFEN.MathLib;

namespace LANDEFEN.BitmapApi
{
	/// <summary>The core service that reads image files and makes pixel storage (Core.GetService(typeof(ABitmapManager))).</summary>
	public abstract class ABitmapManager
	{
		/// <summary>A file dialog filter of the image formats that can be read (or, with save, written).</summary>
		public abstract string GetFilterString(bool save);

		/// <summary>Loads frame number frame of the file as RGBA pixels; channels null means all.</summary>
		public abstract BitmapFrame LoadBitmapFrameFromFile(string filename, int frame, object channels, bool keepFileOpen);

		/// <summary>New, unallocated storage for pixels of the given type.</summary>
		public abstract ABitmapStorage CreateStorage(Type pixelType);
	}

	/// <summary>Reads images through System.Drawing and keeps their pixels as ColorA32.</summary>
	public class BitmapManager : ABitmapManager
	{
		private const string kFormats =
			"BMP (*.bmp)|*.bmp|PNG (*.png)|*.png|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|GIF (*.gif)|*.gif|TIFF (*.tif;*.tiff)|*.tif;*.tiff";

		public override string GetFilterString(bool save)
		{
			if (save)
				return kFormats;
			return "Image files (*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff)|*.bmp;*.png;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|" + kFormats;
		}

		public override BitmapFrame LoadBitmapFrameFromFile(string filename, int frame, object channels, bool keepFileOpen)
		{
			using (Image image = Image.FromFile(filename))
			{
				if (frame > 0)
					image.SelectActiveFrame(new FrameDimension(image.FrameDimensionsList[0]), frame);
				using (Bitmap bitmap = new Bitmap(image))
				{
					ACLSCompliantBitmapStorage storage = (ACLSCompliantBitmapStorage)CreateStorage(typeof(ColorA32));
					storage.CopyFromSystemBitmap(bitmap);
					return new BitmapFrame(new BitmapInfo(filename, bitmap.Width, bitmap.Height), storage);
				}
			}
		}

		public override ABitmapStorage CreateStorage(Type pixelType)
		{
			if (pixelType != typeof(ColorA32))
				throw new NotSupportedException("Only ColorA32 pixels are stored: " + pixelType);
			return new ColorA32BitmapStorage();
		}
	}
}

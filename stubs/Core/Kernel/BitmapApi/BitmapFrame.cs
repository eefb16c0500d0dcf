// Stand-in for the application core (LANDEFEN.BitmapApi); not part of the product.
namespace LANDEFEN.BitmapApi
{
	/// <summary>Where a frame's image came from and its size in pixels.</summary>
	public class BitmapInfo
	{
		private readonly string mName;
		private readonly int mWidth;
		private readonly int mHeight;

		public BitmapInfo(string name, int width, int height)
		{
			mName = name;
			mWidth = width;
			mHeight = height;
		}

		/// <summary>The file the image was loaded from.</summary>
		public string Name
		{
			get { return mName; }
		}

		public int Width
		{
			get { return mWidth; }
		}

		public int Height
		{
			get { return mHeight; }
		}
	}

	/// <summary>One channel set of a frame and the storage holding its pixels.</summary>
	public class BitmapChannel
	{
		private readonly ABitmapStorage mStorage;

		public BitmapChannel(ABitmapStorage storage)
		{
			mStorage = storage;
		}

		public ABitmapStorage Storage
		{
			get { return mStorage; }
		}
	}

	/// <summary>One image (a frame of an image file): its info and its RGBA pixels.</summary>
	public class BitmapFrame
	{
		private readonly BitmapInfo mInfo;
		private readonly BitmapChannel mRGBA;

		public BitmapFrame(BitmapInfo info, ABitmapStorage rgba)
		{
			mInfo = info;
			mRGBA = new BitmapChannel(rgba);
		}

		public BitmapInfo Info
		{
			get { return mInfo; }
		}

		public BitmapChannel RGBA
		{
			get { return mRGBA; }
		}

		/// <summary>The storage of the frame's main (RGBA) channels.</summary>
		public ABitmapStorage GetMainStorage()
		{
			return mRGBA.Storage;
		}
	}
}

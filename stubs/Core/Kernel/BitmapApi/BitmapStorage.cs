// Stand-in for the application core (LANDEFEN.BitmapApi); not part of the product.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using LANDEFEN.MathLib;

namespace LANDEFEN.BitmapApi
{
	/// <summary>
	/// Pixel memory shared by reference count: it starts with one reference, and releasing the
	/// last one frees the pixels.
	/// </summary>
	public abstract class ABitmapStorage
	{
		private int mRefCount = 1;

		/// <summary>Drops one reference; with free set, the pixels are freed once none is left.</summary>
		public void ReleaseRef(bool free)
		{
			if (mRefCount > 0)
				mRefCount--;
			if (mRefCount == 0 && free)
				FreePixels();
		}

		protected abstract void FreePixels();
	}

	/// <summary>Storage whose pixels managed code can allocate, fill and copy out.</summary>
	public abstract class ACLSCompliantBitmapStorage : ABitmapStorage
	{
		public abstract void Allocate(int width, int height);

		/// <summary>The allocated size in pixels.</summary>
		internal abstract Size Size { get; }

		/// <summary>A new System.Drawing bitmap with a copy of the pixels.</summary>
		public abstract Bitmap CopyToSystemBitmap();

		/// <summary>Allocates to the bitmap's size and copies its pixels in.</summary>
		public abstract void CopyFromSystemBitmap(Bitmap bitmap);
	}

	/// <summary>Storage of 32-bit RGBA pixels (ColorA32), row by row from the top.</summary>
	internal class ColorA32BitmapStorage : ACLSCompliantBitmapStorage
	{
		private ColorA32[] mPixels;
		private int mWidth;
		private int mHeight;

		public override void Allocate(int width, int height)
		{
			mWidth = width;
			mHeight = height;
			mPixels = new ColorA32[width * height];
		}

		internal override Size Size
		{
			get { return new Size(mWidth, mHeight); }
		}

		public override Bitmap CopyToSystemBitmap()
		{
			Bitmap bitmap = new Bitmap(mWidth, mHeight, PixelFormat.Format32bppArgb);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, mWidth, mHeight), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			try
			{
				byte[] row = new byte[mWidth * 4];
				for (int y = 0; y < mHeight; y++)
				{
					for (int x = 0; x < mWidth; x++)
					{
						ColorA32 p = mPixels[y * mWidth + x];
						// Format32bppArgb is stored as B, G, R, A bytes.
						row[x * 4] = p.B;
						row[x * 4 + 1] = p.G;
						row[x * 4 + 2] = p.R;
						row[x * 4 + 3] = p.A;
					}
					Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row.Length);
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
			return bitmap;
		}

		public override void CopyFromSystemBitmap(Bitmap bitmap)
		{
			Allocate(bitmap.Width, bitmap.Height);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, mWidth, mHeight), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			try
			{
				byte[] row = new byte[mWidth * 4];
				for (int y = 0; y < mHeight; y++)
				{
					Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row, 0, row.Length);
					for (int x = 0; x < mWidth; x++)
						mPixels[y * mWidth + x] = new ColorA32(row[x * 4 + 2], row[x * 4 + 1], row[x * 4], row[x * 4 + 3]);
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
		}

		protected override void FreePixels()
		{
			mPixels = null;
			mWidth = mHeight = 0;
		}
	}
}

// Stand-in for the application core (LANDEFEN.Thumbnails); not part of the product.
using System;
using System.Drawing;
using LANDEFEN.CoreApi.Appearances;

namespace LANDEFEN.Thumbnails
{
	/// <summary>Objects the thumbnail manager keeps for rendering thumbnails with.</summary>
	public enum DefaultObjects
	{
		/// <summary>No entity: the style is drawn as the current entity would show it.</summary>
		NullObject
	}

	public class ThumbnailChangedEventArgs : EventArgs
	{
		private readonly Image mNewBitmap;

		public ThumbnailChangedEventArgs(Image newBitmap)
		{
			mNewBitmap = newBitmap;
		}

		public Image NewBitmap
		{
			get { return mNewBitmap; }
		}
	}

	/// <summary>Called when a requested thumbnail has been (re)rendered.</summary>
	public delegate void ThumbnailChanged(object sender, ThumbnailChangedEventArgs e);

	/// <summary>
	/// Renders style thumbnails for a document; a document keeps it among its custom objects as
	/// "LANDEFEN.ThumbnailManager".
	/// </summary>
	public interface IThumbnailManager
	{
		object GetObject(DefaultObjects which);

		/// <summary>The thumbnail as far as it is ready; callback gets the finished one, until ReleaseThumbnail.</summary>
		Image GetThumbnail(IAppearanceStyle style, int width, int height, object entity, ThumbnailChanged callback);

		void ReleaseThumbnail(ThumbnailChanged callback);
	}
}

// Stand-in for the application core (LANDEFEN.Components.FileTranslatorAPI); not part of the product.
using System.IO;

namespace LANDEFEN.Components.FileTranslatorAPI
{
	/// <summary>Why reading a file failed.</summary>
	public enum IOStatus
	{
		/// <summary>The file was written by an older version that can no longer be read.</summary>
		FileVersionTooOld,
		/// <summary>The file was written by a newer version.</summary>
		FileVersionTooNew
	}

	/// <summary>A file could not be read or written; Status says why.</summary>
	public class FileIOException : IOException
	{
		private readonly IOStatus mStatus;

		public FileIOException(IOStatus status, string message) : base(message)
		{
			mStatus = status;
		}

		public IOStatus Status
		{
			get { return mStatus; }
		}
	}
}

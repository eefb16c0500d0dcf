// Stand-in for the application core (LANDEFEN.AppApi); not part of the product.
using System;
using System.Collections.Generic;

namespace LANDEFEN.AppApi
{
	/// <summary>The most recently used files, newest first.</summary>
	public class MRUFileList
	{
		private const int kMaxCount = 10;
		private readonly List<string> mFiles = new List<string>();

		public string[] FileList
		{
			get { return mFiles.ToArray(); }
		}

		/// <summary>Puts the file at the top; a file already listed moves up, and the oldest falls off past ten.</summary>
		public void AddFile(string fileName)
		{
			mFiles.RemoveAll(delegate(string f) { return string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase); });
			mFiles.Insert(0, fileName);
			if (mFiles.Count > kMaxCount)
			{
				mFiles.RemoveRange(kMaxCount, mFiles.Count - kMaxCount);
			}
		}
	}
}

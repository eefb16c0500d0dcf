// Stand-in for the application core (LANDEFEN.AppApi); not part of the product.
using System;
using System.Collections.Generic;
using LANDEFEN.CoreApi;

namespace LANDEFEN.AppApi
{
	/// <summary>The most recently used files, newest first; kept in the user's defaults from one run to the next.</summary>
	public class MRUFileList
	{
		private const int kMaxCount = 10;
		private List<string> mFiles;

		public string[] FileList
		{
			get { return Files.ToArray(); }
		}

		/// <summary>Puts the file at the top; a file already listed moves up, and the oldest falls off past ten.</summary>
		public void AddFile(string fileName)
		{
			Files.RemoveAll(delegate(string f) { return string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase); });
			mFiles.Insert(0, fileName);
			if (mFiles.Count > kMaxCount)
			{
				mFiles.RemoveRange(kMaxCount, mFiles.Count - kMaxCount);
			}
			Core.DefaultsManager.SetDefault("Application", typeof(MRUFileList), string.Join("\n", mFiles.ToArray()));
		}

		/// <summary>The list, read from the defaults the first time it is asked for.</summary>
		private List<string> Files
		{
			get
			{
				if (mFiles == null)
				{
					string stored = (string)Core.DefaultsManager.GetDefault("Application", typeof(MRUFileList), (object)string.Empty);
					mFiles = new List<string>(stored.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
				}
				return mFiles;
			}
		}
	}
}

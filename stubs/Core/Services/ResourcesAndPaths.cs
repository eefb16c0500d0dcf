// Stand-in for the application core (LANDEFEN.CoreApi resource and path managers); not part of the product.
using System;
using System.Collections.Generic;
using System.IO;

namespace LANDEFEN.CoreApi
{
	/// <summary>
	/// String tables of the plug-ins, each registered under an ID prefix such as
	/// "Resource.UI.UILib"; "Resource.UI.UILib.OK" is the string "OK" of that table.
	/// </summary>
	public class CoreResourceManager
	{
		private Dictionary<string, System.Resources.ResourceManager> mTables =
			new Dictionary<string, System.Resources.ResourceManager>(StringComparer.Ordinal);

		public void RegisterResourceManager(string prefix, System.Resources.ResourceManager table)
		{
			mTables[prefix] = table;
		}

		/// <summary>The string for a full resource ID (longest registered prefix wins), or null.</summary>
		public string GetString(string id)
		{
			string bestPrefix = null;
			foreach (string prefix in mTables.Keys)
			{
				if (id.Length > prefix.Length && id[prefix.Length] == '.' && id.StartsWith(prefix, StringComparison.Ordinal) &&
				    (bestPrefix == null || prefix.Length > bestPrefix.Length))
				{
					bestPrefix = prefix;
				}
			}
			if (bestPrefix == null)
				return null;
			return mTables[bestPrefix].GetString(id.Substring(bestPrefix.Length + 1));
		}
	}

	/// <summary>Folders of the installation and the search for files a document refers to.</summary>
	public class PathManager
	{
		public enum SpecialFolder
		{
			Textures
		}

		private List<string> mSearchFolders = new List<string>();

		public PathManager()
		{
			mSearchFolders.Add(AppDomain.CurrentDomain.BaseDirectory);
			mSearchFolders.Add(GetFolderPath(SpecialFolder.Textures));
		}

		public string GetFolderPath(SpecialFolder folder)
		{
			switch (folder)
			{
				case SpecialFolder.Textures:
					return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Textures");
			}
			return null;
		}

		/// <summary>
		/// The full path of an existing file: the name itself if it exists, otherwise the same
		/// file name in the search folders; null when not found.
		/// </summary>
		public string LocateExternalFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return null;
			if (File.Exists(fileName))
				return Path.GetFullPath(fileName);
			string name = Path.GetFileName(fileName.Replace('\\', Path.DirectorySeparatorChar));
			foreach (string folder in mSearchFolders)
			{
				string candidate = Path.Combine(folder, name);
				if (File.Exists(candidate))
					return candidate;
			}
			return null;
		}
	}
}

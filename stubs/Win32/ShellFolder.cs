// Stand-in for the Windows shell (shell32) on machines without Windows; not part of the product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using LANDEFEN.UI.CustomControls;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace LANDEFEN.Win32Host
{
	/// <summary>A folder of the shell's namespace (IShellFolder): the desktop, the computer or a
	/// directory. Item lists passed in and out are relative to it.</summary>
	sealed class ShellFolder : Win32.IShellFolder
	{
		public readonly List<byte[]> Location;

		public ShellFolder(List<byte[]> location)
		{
			Location = location;
		}

		List<byte[]> Child(IntPtr pidl)
		{
			return ShellNamespace.Concat(Location, ShellNamespace.Read(pidl));
		}

		public int ParseDisplayName(IntPtr hwnd, IntPtr pbc, string pszDisplayName, ref int pchEaten, out IntPtr ppidl, ref Win32.SFGAOF pdwAttributes)
		{
			ppidl = IntPtr.Zero;
			try
			{
				List<byte[]> items = ShellNamespace.Parse(Location, pszDisplayName);
				if (pdwAttributes != 0)
					pdwAttributes &= (Win32.SFGAOF)ShellNamespace.Attributes(ShellNamespace.Concat(Location, items));
				pchEaten = pszDisplayName.Length;
				ppidl = ShellNamespace.Write(items);
				return 0;
			}
			catch (COMException e)
			{
				return e.ErrorCode;
			}
		}

		public void EnumObjects(IntPtr hwnd, Win32.SHCONTF grfFlags, out Win32.IEnumIDList ppenumIDList)
		{
			ppenumIDList = new IdListEnumerator(ShellNamespace.Children(Location, (uint)grfFlags));
		}

		public void BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv)
		{
			List<byte[]> location = Child(pidl);
			if (!ShellNamespace.IsFolder(location))
				throw new COMException("Not a folder", unchecked((int)0x8007010B));
			int hr = Ole32.QueryInterface(new ShellFolder(location), riid, out ppv);
			if (hr != 0)
				throw new COMException("No such interface", hr);
		}

		/// <summary>A stream (IStream) of a file's bytes as they are now.</summary>
		public void BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv)
		{
			string path = ShellNamespace.PathOf(Child(pidl));
			if (path == null || !File.Exists(path))
				throw new COMException("Not a file", unchecked((int)0x80070002));
			int hr = Ole32.QueryInterface(new MemoryStreamBase(File.ReadAllBytes(path)), riid, out ppv);
			if (hr != 0)
				throw new COMException("No such interface", hr);
		}

		/// <summary>Orders two items: by kind (computer, root, name), folders before files, then by
		/// name; the result is in the code of the HRESULT.</summary>
		public int CompareIDs(int lParam, IntPtr pidl1, IntPtr pidl2)
		{
			List<byte[]> a = ShellNamespace.Read(pidl1), b = ShellNamespace.Read(pidl2);
			List<byte[]> la = new List<byte[]>(Location), lb = new List<byte[]>(Location);
			int result = 0;
			for (int i = 0; result == 0 && i < Math.Min(a.Count, b.Count); i++)
			{
				la.Add(a[i]);
				lb.Add(b[i]);
				result = ShellNamespace.KindOf(a[i]).CompareTo(ShellNamespace.KindOf(b[i]));
				if (result == 0)
					result = ShellNamespace.IsFolder(lb).CompareTo(ShellNamespace.IsFolder(la));
				if (result == 0)
					result = string.Compare(ShellNamespace.TextOf(a[i]), ShellNamespace.TextOf(b[i]), StringComparison.CurrentCultureIgnoreCase);
				if (result == 0)
					result = string.CompareOrdinal(ShellNamespace.TextOf(a[i]), ShellNamespace.TextOf(b[i]));
			}
			if (result == 0)
				result = a.Count.CompareTo(b.Count);
			return (ushort)(short)Math.Sign(result);
		}

		public void CreateViewObject(IntPtr hwndOwner, ref Guid riid, out Win32.IShellView ppv)
		{
			ppv = new ShellView(this);
		}

		/// <summary>The attributes asked for that the item has (with no item, the folder's
		/// own).</summary>
		public void GetAttributesOf(uint cidl, ref IntPtr apidl, ref Win32.SFGAOF rgfInOut)
		{
			List<byte[]> location = cidl == 0 ? Location : Child(apidl);
			rgfInOut &= (Win32.SFGAOF)ShellNamespace.Attributes(location);
		}

		public void GetUIObjectOf(IntPtr hwndOwner, uint cidl, ref IntPtr apidl, ref Guid riid, IntPtr rgfReserved, out IntPtr ppv)
		{
			ppv = IntPtr.Zero;
			if (riid != typeof(Win32.IExtractIcon).GUID || cidl != 1)
				throw new COMException("No such interface", Ole32.E_NOINTERFACE);
			// Its IUnknown: the caller is managed code, which gets the object back from it, and
			// Mono cannot build the COM wrapper of an interface with an LPWStr StringBuilder.
			ppv = Marshal.GetIUnknownForObject(new ExtractIcon(Child(apidl)));
		}

		public void GetDisplayNameOf(IntPtr pidl, Win32.SHGNO uFlags, out Win32.STRRET pName)
		{
			pName = new Win32.STRRET();
			pName.uType = 0; // STRRET_WSTR
			pName.Data.pOleStr = Marshal.StringToCoTaskMemUni(ShellNamespace.DisplayName(Child(pidl), (uint)uFlags));
		}

		/// <summary>Renames an item of a directory; ppidlOut gets its new item.</summary>
		public void SetNameOf(IntPtr hwnd, IntPtr pidl, string pszName, Win32.SHGNO uFlags, out IntPtr ppidlOut)
		{
			ppidlOut = IntPtr.Zero;
			List<byte[]> location = Child(pidl);
			string path = ShellNamespace.PathOf(location);
			if (location.Count == 0 || ShellNamespace.KindOf(location[location.Count - 1]) != ShellNamespace.Name || path == null)
				throw new COMException("Cannot rename", Ole32.E_INVALIDARG);
			string target = Path.Combine(Path.GetDirectoryName(path), ShellNamespace.Normalize(pszName));
			if (Directory.Exists(path))
				Directory.Move(path, target);
			else
				File.Move(path, target);
			List<byte[]> renamed = ShellNamespace.Read(pidl);
			renamed[renamed.Count - 1] = ShellNamespace.Item(ShellNamespace.Name, Path.GetFileName(target));
			ppidlOut = ShellNamespace.Write(renamed);
		}
	}

	/// <summary>Hands out a folder's items one by one (IEnumIDList); the caller owns each
	/// list.</summary>
	sealed class IdListEnumerator : Win32.IEnumIDList
	{
		readonly List<byte[]> mItems;
		int mNext;

		public IdListEnumerator(List<byte[]> items)
		{
			mItems = items;
		}

		public int Next(int celt, out IntPtr rgelt, out int pceltFetched)
		{
			rgelt = IntPtr.Zero;
			pceltFetched = 0;
			if (celt < 1 || mNext >= mItems.Count)
				return Win32.HRESULT.S_FALSE;
			rgelt = ShellNamespace.Write(new byte[][] { mItems[mNext++] });
			pceltFetched = 1;
			return celt == 1 ? Win32.HRESULT.S_OK : Win32.HRESULT.S_FALSE;
		}

		public void Skip(int celt)
		{
			mNext = Math.Min(mItems.Count, mNext + celt);
		}

		public void Reset()
		{
			mNext = 0;
		}

		public void Clone(out IntPtr ppenum)
		{
			IdListEnumerator clone = new IdListEnumerator(mItems);
			clone.mNext = mNext;
			Ole32.QueryInterface(clone, typeof(Win32.IEnumIDList).GUID, out ppenum);
		}
	}

	/// <summary>An item's icon (IExtractIcon): the icon of its kind, drawn at the sizes
	/// asked.</summary>
	sealed class ExtractIcon : Win32.IExtractIcon
	{
		readonly string mKind;

		public ExtractIcon(List<byte[]> location)
		{
			mKind = ShellNamespace.IconKind(location);
		}

		/// <summary>The location is the icon's kind, not a file (GIL_NOTFILENAME): Extract draws
		/// it.</summary>
		public int GetIconLocation(Win32.GILInput uFlags, StringBuilder szIconFile, int cchMax, ref int piIndex, out Win32.GILOutput pwFlags)
		{
			szIconFile.Length = 0;
			szIconFile.Append(mKind);
			piIndex = 0;
			pwFlags = Win32.GILOutput.NOTFILENAME | Win32.GILOutput.PERCLASS;
			return 0;
		}

		/// <summary>The low word of nIconSize is the large icon's size, the high word the small
		/// one's (0: 32 and 16).</summary>
		public int Extract(string pszFile, int nIconIndex, ref IntPtr phiconLarge, ref IntPtr phiconSmall, int nIconSize)
		{
			int large = nIconSize & 0xFFFF, small = (nIconSize >> 16) & 0xFFFF;
			phiconLarge = Gdi32.NewBitmapHandle(ShellNamespace.Icon(pszFile, large == 0 ? 32 : large), true);
			phiconSmall = Gdi32.NewBitmapHandle(ShellNamespace.Icon(pszFile, small == 0 ? 16 : small), true);
			return 0;
		}
	}

	/// <summary>IShellLinkW and IPersistFile as their vtables are, with each string passed as the
	/// pointer it is: callers reach the shortcut object through COM (it is created with
	/// CoCreateInstance), and Mono's COM wrappers of managed objects do not take UTF-16 strings
	/// in.</summary>
	[ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IShellLinkW
	{
		void GetPath(IntPtr pszFile, int cch, IntPtr pfd, uint fFlags);
		void GetIDList(out IntPtr ppidl);
		void SetIDList(IntPtr pidl);
		void GetDescription(IntPtr pszName, int cch);
		void SetDescription(IntPtr pszName);
		void GetWorkingDirectory(IntPtr pszDir, int cch);
		void SetWorkingDirectory(IntPtr pszDir);
		void GetArguments(IntPtr pszArgs, int cch);
		void SetArguments(IntPtr pszArgs);
		void GetHotkey(out short pwHotkey);
		void SetHotkey(short wHotkey);
		void GetShowCmd(out int piShowCmd);
		void SetShowCmd(int iShowCmd);
		void GetIconLocation(IntPtr pszIconPath, int cch, out int piIcon);
		void SetIconLocation(IntPtr pszIconPath, int iIcon);
		void SetRelativePath(IntPtr pszPathRel, int dwReserved);
		void Resolve(IntPtr hwnd, int fFlags);
		void SetPath(IntPtr pszFile);
	}

	[ComImport, Guid("0000010B-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	interface IPersistFileW
	{
		void GetClassID(out Guid pClassID);
		[PreserveSig]
		int IsDirty();
		void Load(IntPtr pszFileName, int dwMode);
		void Save(IntPtr pszFileName, int fRemember);
		void SaveCompleted(IntPtr pszFileName);
		void GetCurFile(out IntPtr ppszFileName);
	}

	/// <summary>The shell's shortcut object (IShellLink, IPersistFile). A shortcut file (.lnk)
	/// here is text: a first line naming this format, then key=value lines.</summary>
	sealed class ShellLink : IShellLinkW, IPersistFileW
	{
		const string kHeader = "[LANDEFEN.Win32Host.ShellLink]";

		/// <summary>The target: a path, or (for a virtual item) the item list in hex.</summary>
		string mPath = string.Empty, mItems, mDescription = string.Empty, mWorkingDirectory = string.Empty,
			mArguments = string.Empty, mIconPath = string.Empty, mFile;
		int mIcon, mShowCmd = 1;
		short mHotkey;
		bool mDirty;

		/// <summary>Whether a file is a shortcut this object reads.</summary>
		public static bool IsLink(string path)
		{
			if (!path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
				return false;
			try
			{
				using (StreamReader reader = new StreamReader(path))
					return reader.ReadLine() == kHeader;
			}
			catch (IOException)
			{
				return false;
			}
		}

		static string Text(IntPtr p)
		{
			return p == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(p);
		}

		public void GetPath(IntPtr pszFile, int cch, IntPtr pfd, uint fFlags)
		{
			Args.WriteWStr(pszFile, cch, mPath);
		}

		public void GetIDList(out IntPtr ppidl)
		{
			List<byte[]> items;
			if (mItems != null)
			{
				items = new List<byte[]>();
				byte[] bytes = new byte[mItems.Length / 2];
				for (int i = 0; i < bytes.Length; i++)
					bytes[i] = Convert.ToByte(mItems.Substring(i * 2, 2), 16);
				for (int at = 0; at < bytes.Length; )
				{
					int cb = bytes[at] | (bytes[at + 1] << 8);
					byte[] item = new byte[cb];
					Buffer.BlockCopy(bytes, at, item, 0, cb);
					items.Add(item);
					at += cb;
				}
			}
			else
				items = ShellNamespace.FromPath(mPath);
			ppidl = ShellNamespace.Write(items);
		}

		public void SetIDList(IntPtr pidl)
		{
			List<byte[]> items = ShellNamespace.Read(pidl);
			string path = ShellNamespace.PathOf(items);
			mPath = path ?? string.Empty;
			mItems = null;
			if (path == null)
			{
				StringBuilder hex = new StringBuilder();
				foreach (byte[] item in items)
					foreach (byte b in item)
						hex.Append(b.ToString("X2"));
				mItems = hex.ToString();
			}
			mDirty = true;
		}

		public void GetDescription(IntPtr pszName, int cch) { Args.WriteWStr(pszName, cch, mDescription); }
		public void SetDescription(IntPtr pszName) { mDescription = Text(pszName); mDirty = true; }
		public void GetWorkingDirectory(IntPtr pszDir, int cch) { Args.WriteWStr(pszDir, cch, mWorkingDirectory); }
		public void SetWorkingDirectory(IntPtr pszDir) { mWorkingDirectory = Text(pszDir); mDirty = true; }
		public void GetArguments(IntPtr pszArgs, int cch) { Args.WriteWStr(pszArgs, cch, mArguments); }
		public void SetArguments(IntPtr pszArgs) { mArguments = Text(pszArgs); mDirty = true; }
		public void GetHotkey(out short pwHotkey) { pwHotkey = mHotkey; }
		public void SetHotkey(short wHotkey) { mHotkey = wHotkey; mDirty = true; }
		public void GetShowCmd(out int piShowCmd) { piShowCmd = mShowCmd; }
		public void SetShowCmd(int iShowCmd) { mShowCmd = iShowCmd; mDirty = true; }

		public void GetIconLocation(IntPtr pszIconPath, int cch, out int piIcon)
		{
			Args.WriteWStr(pszIconPath, cch, mIconPath);
			piIcon = mIcon;
		}

		public void SetIconLocation(IntPtr pszIconPath, int iIcon)
		{
			mIconPath = Text(pszIconPath);
			mIcon = iIcon;
			mDirty = true;
		}

		/// <summary>A relative path to the target, from the folder the shortcut is in.</summary>
		public void SetRelativePath(IntPtr pszPathRel, int dwReserved)
		{
			string relative = Text(pszPathRel);
			if (!string.IsNullOrEmpty(mFile) && relative.Length > 0)
			{
				mPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(mFile), ShellNamespace.Normalize(relative)));
				mItems = null;
				mDirty = true;
			}
		}

		/// <summary>Succeeds when the target is there.</summary>
		public void Resolve(IntPtr hwnd, int fFlags)
		{
			if (mItems == null && !File.Exists(mPath) && !Directory.Exists(mPath))
				throw new COMException("The shortcut's target is missing: " + mPath, unchecked((int)0x80070002));
		}

		public void SetPath(IntPtr pszFile)
		{
			mPath = ShellNamespace.Normalize(Text(pszFile));
			mItems = null;
			mDirty = true;
		}

		public void GetClassID(out Guid pClassID)
		{
			pClassID = new Guid("00021401-0000-0000-C000-000000000046");
		}

		public int IsDirty()
		{
			return mDirty ? 0 : 1;
		}

		public void Load(IntPtr pszFileName, int dwMode)
		{
			string path = ShellNamespace.Normalize(Text(pszFileName));
			if (!IsLink(path))
				throw new COMException("Not a shortcut: " + path, Ole32.E_FAIL);
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq < 0)
					continue;
				string value = line.Substring(eq + 1);
				switch (line.Substring(0, eq))
				{
					case "Path": mPath = value; break;
					case "Items": mItems = value; break;
					case "Description": mDescription = value; break;
					case "WorkingDirectory": mWorkingDirectory = value; break;
					case "Arguments": mArguments = value; break;
					case "IconPath": mIconPath = value; break;
					case "Icon": int.TryParse(value, out mIcon); break;
					case "ShowCmd": int.TryParse(value, out mShowCmd); break;
					case "Hotkey": short.TryParse(value, out mHotkey); break;
				}
			}
			mFile = path;
			mDirty = false;
		}

		/// <summary>Writes the shortcut to the file named, or (with none) to its own file.</summary>
		public void Save(IntPtr pszFileName, int fRemember)
		{
			string path = pszFileName == IntPtr.Zero ? mFile : ShellNamespace.Normalize(Text(pszFileName));
			StringBuilder text = new StringBuilder();
			text.AppendLine(kHeader);
			text.AppendLine("Path=" + mPath);
			if (mItems != null)
				text.AppendLine("Items=" + mItems);
			text.AppendLine("Description=" + mDescription);
			text.AppendLine("WorkingDirectory=" + mWorkingDirectory);
			text.AppendLine("Arguments=" + mArguments);
			text.AppendLine("IconPath=" + mIconPath);
			text.AppendLine("Icon=" + mIcon);
			text.AppendLine("ShowCmd=" + mShowCmd);
			text.AppendLine("Hotkey=" + mHotkey);
			File.WriteAllText(path, text.ToString());
			if (fRemember != 0 || pszFileName == IntPtr.Zero)
			{
				mFile = path;
				mDirty = false;
			}
		}

		public void SaveCompleted(IntPtr pszFileName)
		{
		}

		public void GetCurFile(out IntPtr ppszFileName)
		{
			ppszFileName = mFile == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUni(mFile);
		}
	}
}

// Stand-in for the Windows shell (shell32) on machines without Windows; not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace LANDEFEN.Win32Host
{
	/// <summary>The shell's namespace, over the file system. An item identifier list (PIDL) has the
	/// standard layout: items of <c>ushort cb; byte abID[cb - 2]</c>, ended by an item with cb = 0.
	/// Each item here is one byte of kind and the item's text in UTF-16: the computer, the root of
	/// the file system under it ("/"), or a name within its folder. The desktop (the empty list)
	/// holds the computer and what the user's desktop directory holds.</summary>
	static class ShellNamespace
	{
		public const byte Computer = 1, Root = 2, Name = 3;

		/// <summary>The parsing names of the computer and of the documents folder.</summary>
		public const string ComputerParsingName = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
		public const string DocumentsParsingName = "::{450D8FBA-AD25-11D0-98A8-0800361B1103}";

		public const uint SFGAO_LINK = 0x00010000, SFGAO_HIDDEN = 0x00080000, SFGAO_STREAM = 0x00400000,
			SFGAO_STORAGEANCESTOR = 0x00800000, SFGAO_FILESYSANCESTOR = 0x10000000, SFGAO_FOLDER = 0x20000000,
			SFGAO_FILESYSTEM = 0x40000000, SFGAO_HASSUBFOLDER = 0x80000000, SFGAO_CANRENAME = 0x10, SFGAO_CANDELETE = 0x20;

		public const uint SHCONTF_FOLDERS = 0x20, SHCONTF_NONFOLDERS = 0x40, SHCONTF_INCLUDEHIDDEN = 0x80;
		public const uint SHGDN_INFOLDER = 0x1, SHGDN_FORPARSING = 0x8000;

		#region Items and lists

		public static byte[] Item(byte kind, string text)
		{
			byte[] chars = Encoding.Unicode.GetBytes(text);
			byte[] item = new byte[3 + chars.Length];
			item[0] = (byte)(item.Length & 0xFF);
			item[1] = (byte)(item.Length >> 8);
			item[2] = kind;
			Buffer.BlockCopy(chars, 0, item, 3, chars.Length);
			return item;
		}

		public static byte KindOf(byte[] item)
		{
			return item.Length > 2 ? item[2] : (byte)0;
		}

		public static string TextOf(byte[] item)
		{
			return item.Length > 3 ? Encoding.Unicode.GetString(item, 3, item.Length - 3) : string.Empty;
		}

		/// <summary>The items of a list (zero is the empty list).</summary>
		public static List<byte[]> Read(IntPtr pidl)
		{
			List<byte[]> items = new List<byte[]>();
			if (pidl == IntPtr.Zero)
				return items;
			for (int offset = 0; ; )
			{
				int cb = (ushort)Marshal.ReadInt16(pidl, offset);
				if (cb == 0)
					break;
				byte[] item = new byte[cb];
				Marshal.Copy(pidl + offset, item, 0, cb);
				items.Add(item);
				offset += cb;
			}
			return items;
		}

		/// <summary>The bytes of a list of the items: the items, then the closing empty one.</summary>
		public static byte[] Bytes(IList<byte[]> items)
		{
			List<byte> bytes = new List<byte>();
			foreach (byte[] item in items)
				bytes.AddRange(item);
			bytes.Add(0);
			bytes.Add(0);
			return bytes.ToArray();
		}

		/// <summary>A new list (task memory, as the shell allocates them) of the items.</summary>
		public static IntPtr Write(IList<byte[]> items)
		{
			byte[] bytes = Bytes(items);
			IntPtr pidl = Marshal.AllocCoTaskMem(bytes.Length);
			Marshal.Copy(bytes, 0, pidl, bytes.Length);
			return pidl;
		}

		public static List<byte[]> Concat(IList<byte[]> first, IList<byte[]> second)
		{
			List<byte[]> items = new List<byte[]>(first);
			items.AddRange(second);
			return items;
		}

		public static bool SameItem(byte[] a, byte[] b)
		{
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
				if (a[i] != b[i])
					return false;
			return true;
		}

		#endregion

		#region Locations

		public static string DesktopDirectory
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); }
		}

		/// <summary>The file system path of a location, or null for the computer.</summary>
		public static string PathOf(IList<byte[]> items)
		{
			string path = DesktopDirectory;
			for (int i = 0; i < items.Count; i++)
			{
				switch (KindOf(items[i]))
				{
					case Computer:
						path = null;
						break;
					case Root:
						path = TextOf(items[i]);
						break;
					default:
						path = path == null ? null : Path.Combine(path, TextOf(items[i]));
						break;
				}
			}
			return path;
		}

		/// <summary>The location of an absolute path: the computer, its root, the names after.
		/// Windows paths as the program writes them are taken as MONO_IOMAP takes them: a drive
		/// letter names the one root, a backslash separates.</summary>
		public static List<byte[]> FromPath(string path)
		{
			path = Normalize(path);
			List<byte[]> items = new List<byte[]> { Item(Computer, string.Empty), Item(Root, "/") };
			foreach (string name in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				items.Add(Item(Name, name));
			return items;
		}

		public static string Normalize(string path)
		{
			path = path.Replace('\\', '/');
			if (path.Length >= 2 && path[1] == ':' && char.IsLetter(path[0]))
				path = path.Length == 2 ? "/" : path.Substring(2);
			return path;
		}

		public static bool IsFolder(IList<byte[]> items)
		{
			if (items.Count == 0 || (items.Count == 1 && KindOf(items[0]) == Computer))
				return true;
			string path = PathOf(items);
			return path != null && Directory.Exists(path);
		}

		public static bool Exists(IList<byte[]> items)
		{
			string path = PathOf(items);
			return IsFolder(items) || (path != null && File.Exists(path));
		}

		/// <summary>The shell attributes (SFGAO_*) of a location; throws for one that does not
		/// exist.</summary>
		public static uint Attributes(IList<byte[]> items)
		{
			if (items.Count == 0)
				return SFGAO_FOLDER | SFGAO_FILESYSANCESTOR | SFGAO_HASSUBFOLDER
					| (Directory.Exists(DesktopDirectory) ? SFGAO_FILESYSTEM | SFGAO_STORAGEANCESTOR : 0);
			if (items.Count == 1 && KindOf(items[0]) == Computer)
				return SFGAO_FOLDER | SFGAO_FILESYSANCESTOR | SFGAO_HASSUBFOLDER;
			string path = PathOf(items);
			string name = TextOf(items[items.Count - 1]);
			uint hidden = name.StartsWith(".") ? SFGAO_HIDDEN : 0;
			if (Directory.Exists(path))
				return SFGAO_FOLDER | SFGAO_FILESYSANCESTOR | SFGAO_FILESYSTEM | SFGAO_STORAGEANCESTOR | SFGAO_HASSUBFOLDER
					| (KindOf(items[items.Count - 1]) == Name ? SFGAO_CANRENAME | SFGAO_CANDELETE : 0) | hidden;
			if (File.Exists(path))
				return SFGAO_FILESYSTEM | SFGAO_STREAM | SFGAO_CANRENAME | SFGAO_CANDELETE | hidden
					| (ShellLink.IsLink(path) ? SFGAO_LINK : 0);
			throw new COMException("The item does not exist: " + path, unchecked((int)0x80070002));
		}

		/// <summary>The name of a location (SHGDN_*): with FORPARSING the path (or the parsing
		/// name), relative to the folder with INFOLDER; otherwise the name shown.</summary>
		public static string DisplayName(IList<byte[]> items, uint flags)
		{
			bool parsing = (flags & SHGDN_FORPARSING) != 0, inFolder = (flags & SHGDN_INFOLDER) != 0;
			if (items.Count == 0)
				return parsing ? DesktopDirectory : "Desktop";
			byte[] last = items[items.Count - 1];
			if (KindOf(last) == Computer)
				return parsing ? ComputerParsingName : "Computer";
			if (parsing && !inFolder)
				return PathOf(items);
			return TextOf(last);
		}

		/// <summary>The items a folder holds (SHCONTF_*), each as one item relative to it,
		/// folders first, each part sorted by name.</summary>
		public static List<byte[]> Children(IList<byte[]> folder, uint flags)
		{
			List<byte[]> children = new List<byte[]>();
			bool folders = (flags & SHCONTF_FOLDERS) != 0, files = (flags & SHCONTF_NONFOLDERS) != 0;
			bool hidden = (flags & SHCONTF_INCLUDEHIDDEN) != 0;
			if (folder.Count == 1 && KindOf(folder[0]) == Computer)
			{
				if (folders)
					children.Add(Item(Root, "/"));
				return children;
			}
			if (folder.Count == 0 && folders)
				children.Add(Item(Computer, string.Empty));
			string path = PathOf(folder);
			if (folder.Count == 0 && !Directory.Exists(path))
				return children;
			try
			{
				List<string> names = new List<string>();
				if (folders)
				{
					foreach (string d in Directory.GetDirectories(path))
						names.Add(Path.GetFileName(d));
					names.Sort(StringComparer.OrdinalIgnoreCase);
				}
				int firstFile = names.Count;
				if (files)
				{
					foreach (string f in Directory.GetFiles(path))
						names.Add(Path.GetFileName(f));
					names.Sort(firstFile, names.Count - firstFile, StringComparer.OrdinalIgnoreCase);
				}
				foreach (string name in names)
					if (hidden || !name.StartsWith("."))
						children.Add(Item(Name, name));
			}
			catch (UnauthorizedAccessException e)
			{
				throw new COMException(e.Message, unchecked((int)0x80070005));
			}
			catch (IOException e)
			{
				throw new COMException(e.Message, unchecked((int)0x80070003));
			}
			return children;
		}

		/// <summary>Parses a name relative to a folder into items relative to it. The desktop also
		/// takes absolute paths and the parsing names of the computer and the documents folder. The
		/// item must exist.</summary>
		public static List<byte[]> Parse(IList<byte[]> folder, string name)
		{
			const int E_INVALIDARG = unchecked((int)0x80070057);
			if (string.IsNullOrEmpty(name))
				throw new COMException("No name", E_INVALIDARG);
			List<byte[]> result;
			if (folder.Count == 0 && name.Equals(ComputerParsingName, StringComparison.OrdinalIgnoreCase))
				return new List<byte[]> { Item(Computer, string.Empty) };
			if (folder.Count == 0 && name.Equals(DocumentsParsingName, StringComparison.OrdinalIgnoreCase))
				result = FromPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			else
			{
				string path = Normalize(name);
				if (path.StartsWith("/"))
				{
					if (folder.Count != 0)
						throw new COMException("Not a name within the folder: " + name, E_INVALIDARG);
					result = FromPath(path);
				}
				else
				{
					result = new List<byte[]>();
					foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
					{
						if (part == ".")
							continue;
						if (part == "..")
						{
							if (result.Count == 0)
								throw new COMException("Not a name within the folder: " + name, E_INVALIDARG);
							result.RemoveAt(result.Count - 1);
						}
						else
							result.Add(Item(Name, part));
					}
					if (result.Count == 0)
						throw new COMException("No name", E_INVALIDARG);
				}
			}
			if (!Exists(Concat(folder, result)))
				throw new COMException("The item does not exist: " + name, unchecked((int)0x80070002));
			return result;
		}

		#endregion

		#region Icons

		/// <summary>Which icon a location shows: computer, drive, folder or file.</summary>
		public static string IconKind(IList<byte[]> items)
		{
			if (items.Count == 0)
				return "folder";
			switch (KindOf(items[items.Count - 1]))
			{
				case Computer: return "computer";
				case Root: return "drive";
			}
			return IsFolder(items) ? "folder" : "file";
		}

		static readonly Dictionary<string, Bitmap> msIcons = new Dictionary<string, Bitmap>();

		/// <summary>The icon of a kind at a size (drawn once, then kept).</summary>
		public static Bitmap Icon(string kind, int size)
		{
			lock (msIcons)
			{
				Bitmap icon;
				string key = kind + size;
				if (msIcons.TryGetValue(key, out icon))
					return icon;
				icon = new Bitmap(size, size);
				using (Graphics g = Graphics.FromImage(icon))
				{
					g.SmoothingMode = SmoothingMode.AntiAlias;
					float u = size / 16f;
					using (Pen outline = new Pen(Color.FromArgb(90, 90, 90), Math.Max(1f, u)))
					{
						switch (kind)
						{
							case "folder":
								using (Brush b = new SolidBrush(Color.FromArgb(240, 200, 80)))
								{
									PointF[] tab = { new PointF(1 * u, 3 * u), new PointF(6 * u, 3 * u), new PointF(7.5f * u, 5 * u), new PointF(15 * u, 5 * u),
										new PointF(15 * u, 13.5f * u), new PointF(1 * u, 13.5f * u) };
									g.FillPolygon(b, tab);
									g.DrawPolygon(outline, tab);
								}
								break;
							case "computer":
								g.FillRectangle(Brushes.LightSteelBlue, 2 * u, 2 * u, 12 * u, 8 * u);
								g.DrawRectangle(outline, 2 * u, 2 * u, 12 * u, 8 * u);
								g.FillRectangle(Brushes.Gray, 5 * u, 11 * u, 6 * u, 3 * u);
								break;
							case "drive":
								g.FillRectangle(Brushes.Silver, 1 * u, 5 * u, 14 * u, 6 * u);
								g.DrawRectangle(outline, 1 * u, 5 * u, 14 * u, 6 * u);
								g.FillEllipse(Brushes.LimeGreen, 11 * u, 7 * u, 2 * u, 2 * u);
								break;
							default:
								PointF[] page = { new PointF(3 * u, 1 * u), new PointF(10 * u, 1 * u), new PointF(13 * u, 4 * u), new PointF(13 * u, 15 * u), new PointF(3 * u, 15 * u) };
								g.FillPolygon(Brushes.White, page);
								g.DrawPolygon(outline, page);
								g.DrawLines(outline, new PointF[] { new PointF(10 * u, 1 * u), new PointF(10 * u, 4 * u), new PointF(13 * u, 4 * u) });
								break;
						}
					}
				}
				msIcons.Add(key, icon);
				return icon;
			}
		}

		#endregion
	}
}

// Stand-in for Windows' shlwapi.dll on machines without Windows; not part of the product.
using System;
using System.IO;
using System.Runtime.InteropServices;
using LANDEFEN.UI.CustomControls;
using Microsoft.Win32;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace LANDEFEN.Win32Host
{
	/// <summary>Answers the shlwapi functions the program declares.</summary>
	static class Shlwapi
	{
		/// <summary>Copies a name the shell returned (STRRET) into a buffer of UTF-16 characters;
		/// the string the shell allocated is freed.</summary>
		[Export("StrRetToBufW", Fail = Ole32.E_FAIL)]
		static IntPtr StrRetToBuf(Args a)
		{
			const int STRRET_WSTR = 0, STRRET_OFFSET = 1, STRRET_CSTR = 2;
			// The union lies where the runtime lays out the declared STRRET.
			IntPtr data = a[0] + (int)Marshal.OffsetOf(typeof(Win32.STRRET), "Data");
			string text;
			switch (Marshal.ReadInt32(a[0]))
			{
				case STRRET_WSTR:
					IntPtr p = Marshal.ReadIntPtr(data);
					text = Marshal.PtrToStringUni(p);
					Marshal.FreeCoTaskMem(p);
					break;
				case STRRET_OFFSET:
					text = Marshal.PtrToStringAnsi(a[1] + Marshal.ReadInt32(data));
					break;
				case STRRET_CSTR:
					text = Marshal.PtrToStringAnsi(data);
					break;
				default:
					return new IntPtr(Ole32.E_INVALIDARG);
			}
			Args.WriteWStr(a[2], a.Int(3), text ?? string.Empty);
			return IntPtr.Zero;
		}

		/// <summary>A stream over a binary registry value: it reads what the value holds and
		/// writes through to it. Zero when the key cannot be opened for the mode asked.</summary>
		[Export("SHOpenRegStream2W")]
		static IntPtr SHOpenRegStream2(Args a)
		{
			const long HKEY_CURRENT_USER = 0x80000001, HKEY_LOCAL_MACHINE = 0x80000002;
			long hkey = a[0].ToInt64() & 0xFFFFFFFF;
			RegistryKey root = hkey == HKEY_CURRENT_USER ? Registry.CurrentUser : hkey == HKEY_LOCAL_MACHINE ? Registry.LocalMachine : null;
			if (root == null)
				return IntPtr.Zero;
			bool write = (a.UInt(3) & 0x3) != 0;
			RegistryKey key = write ? root.CreateSubKey(a.WStr(1)) : root.OpenSubKey(a.WStr(1));
			if (key == null)
				return IntPtr.Zero;
			RegistryStream stream = new RegistryStream(key, a.WStr(2), write);
			return Marshal.GetComInterfaceForObject(stream, typeof(ComTypes.IStream));
		}

		sealed class RegistryStream : MemoryStreamBase
		{
			readonly RegistryKey mKey;
			readonly string mValue;
			readonly bool mWrite;

			public RegistryStream(RegistryKey key, string value, bool write)
				: base(key.GetValue(value) as byte[] ?? new byte[0])
			{
				mKey = key;
				mValue = value;
				mWrite = write;
			}

			protected override void Changed()
			{
				if (mWrite)
					mKey.SetValue(mValue, mBytes.ToArray(), RegistryValueKind.Binary);
			}
		}

		/// <summary>Nonzero for a UNC path (\\server\share) or a path on a network file system
		/// mounted here.</summary>
		[Export("PathIsNetworkPathW")]
		static IntPtr PathIsNetworkPath(Args a)
		{
			string path = a.WStr(0);
			if (string.IsNullOrEmpty(path))
				return IntPtr.Zero;
			if (path.StartsWith(@"\\") || path.StartsWith("//"))
				return new IntPtr(1);
			string full;
			try
			{
				full = Path.GetFullPath(path.Replace('\\', '/'));
			}
			catch (Exception)
			{
				return IntPtr.Zero;
			}
			string type = null;
			int longest = -1;
			if (File.Exists("/proc/mounts"))
			{
				foreach (string line in File.ReadAllLines("/proc/mounts"))
				{
					string[] fields = line.Split(' ');
					if (fields.Length < 3)
						continue;
					string mountPoint = fields[1].Replace("\\040", " ");
					bool under = full == mountPoint || full.StartsWith(mountPoint.TrimEnd('/') + "/");
					if (under && mountPoint.Length > longest)
					{
						longest = mountPoint.Length;
						type = fields[2];
					}
				}
			}
			string[] network = { "nfs", "nfs4", "cifs", "smb3", "smbfs", "ncpfs", "afs", "9p", "ceph", "glusterfs", "fuse.sshfs", "davfs", "fuse.davfs2" };
			return new IntPtr(type != null && Array.IndexOf(network, type) >= 0 ? 1 : 0);
		}
	}
}

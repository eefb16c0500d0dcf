// Stand-in for Windows' ole32.dll on machines without Windows; not part of the product.
using System;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace LANDEFEN.Win32Host
{
	/// <summary>Answers the ole32 functions the program declares, and CoCreateInstance, through
	/// which Mono creates COM classes: the shell's shortcut object is the stand-in's
	/// ShellLink.</summary>
	static class Ole32
	{
		public const int S_OK = 0;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int E_NOINTERFACE = unchecked((int)0x80004002);
		public const int STG_E_INVALIDFUNCTION = unchecked((int)0x80030001);
		const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

		static readonly Guid CLSID_ShellLink = new Guid("00021401-0000-0000-C000-000000000046");

		/// <summary>Wraps a COM interface pointer in a native COM object that forwards to it (see
		/// native/ole32.c); takes over one reference.</summary>
		[DllImport("ole32.dll", EntryPoint = "W32HostWrapUnknown")]
		static extern IntPtr WrapUnknown(IntPtr inner);

		/// <summary>The object as a COM object (System.__ComObject), as the shell hands its objects
		/// out, rather than as itself.</summary>
		public static object AsComObject(object o)
		{
			IntPtr wrapper = WrapUnknown(Marshal.GetIUnknownForObject(o));
			try
			{
				return Marshal.GetObjectForIUnknown(wrapper);
			}
			finally
			{
				Marshal.Release(wrapper);
			}
		}

		/// <summary>The object's interface of the given IID (AddRef'd), as COM returns it.</summary>
		public static int QueryInterface(object o, Guid iid, out IntPtr ppv)
		{
			IntPtr unknown = Marshal.GetIUnknownForObject(o);
			try
			{
				return Marshal.QueryInterface(unknown, ref iid, out ppv);
			}
			finally
			{
				Marshal.Release(unknown);
			}
		}

		[Export(Fail = E_FAIL)]
		static IntPtr CoCreateInstance(Args a)
		{
			Guid clsid = (Guid)Marshal.PtrToStructure(a[0], typeof(Guid));
			Guid iid = (Guid)Marshal.PtrToStructure(a[3], typeof(Guid));
			Marshal.WriteIntPtr(a[4], IntPtr.Zero);
			if (clsid != CLSID_ShellLink)
				return new IntPtr(REGDB_E_CLASSNOTREG);
			IntPtr ppv;
			int hr = QueryInterface(new ShellLink(), iid, out ppv);
			Marshal.WriteIntPtr(a[4], ppv);
			return new IntPtr(hr);
		}

		[Export(Fail = E_FAIL)]
		static IntPtr CreateStreamOnHGlobal(Args a)
		{
			HGlobalStream stream = new HGlobalStream(a[0], a.Bool(1));
			Marshal.WriteIntPtr(a[2], Marshal.GetComInterfaceForObject(stream, typeof(ComTypes.IStream)));
			return IntPtr.Zero;
		}

		/// <summary>Frees the storage of a STGMEDIUM: its global memory or stream, or hands it to
		/// pUnkForRelease.</summary>
		[Export]
		static IntPtr ReleaseStgMedium(Args a)
		{
			ComTypes.TYMED tymed = (ComTypes.TYMED)Marshal.ReadInt32(a[0]);
			IntPtr member = Marshal.ReadIntPtr(a[0], (int)Marshal.OffsetOf(typeof(ComTypes.STGMEDIUM), "unionmember"));
			IntPtr release = Marshal.ReadIntPtr(a[0], (int)Marshal.OffsetOf(typeof(ComTypes.STGMEDIUM), "pUnkForRelease"));
			if (release != IntPtr.Zero)
				Marshal.Release(release);
			else if (tymed == ComTypes.TYMED.TYMED_HGLOBAL)
				Kernel32.Free(member);
			else if ((tymed == ComTypes.TYMED.TYMED_ISTREAM || tymed == ComTypes.TYMED.TYMED_ISTORAGE) && member != IntPtr.Zero)
				Marshal.Release(member);
			return IntPtr.Zero;
		}
	}

	/// <summary>A stream over the bytes of a block of global memory (or a new, empty one): it
	/// starts as long as the block, grows as it is written, and frees the block when it goes if
	/// asked to.</summary>
	sealed class HGlobalStream : MemoryStreamBase
	{
		readonly IntPtr mHGlobal;
		readonly bool mDeleteOnRelease;

		public HGlobalStream(IntPtr hGlobal, bool deleteOnRelease)
			: base(Contents(hGlobal))
		{
			mHGlobal = hGlobal;
			mDeleteOnRelease = deleteOnRelease;
		}

		static byte[] Contents(IntPtr hGlobal)
		{
			int size = Kernel32.Size(hGlobal);
			byte[] bytes = new byte[Math.Max(size, 0)];
			if (size > 0)
				Marshal.Copy(hGlobal, bytes, 0, size);
			return bytes;
		}

		~HGlobalStream()
		{
			if (mDeleteOnRelease && mHGlobal != IntPtr.Zero)
				Kernel32.Free(mHGlobal);
		}
	}

	/// <summary>A COM stream (IStream) over bytes held in memory.</summary>
	class MemoryStreamBase : ComTypes.IStream
	{
		protected readonly System.IO.MemoryStream mBytes;

		public MemoryStreamBase(byte[] contents)
		{
			mBytes = new System.IO.MemoryStream();
			mBytes.Write(contents, 0, contents.Length);
			mBytes.Position = 0;
		}

		/// <summary>Called after the bytes changed.</summary>
		protected virtual void Changed()
		{
		}

		public void Read(byte[] pv, int cb, IntPtr pcbRead)
		{
			int read = mBytes.Read(pv, 0, Math.Min(cb, pv.Length));
			if (pcbRead != IntPtr.Zero)
				Marshal.WriteInt32(pcbRead, read);
		}

		public void Write(byte[] pv, int cb, IntPtr pcbWritten)
		{
			int n = Math.Min(cb, pv.Length);
			mBytes.Write(pv, 0, n);
			if (pcbWritten != IntPtr.Zero)
				Marshal.WriteInt32(pcbWritten, n);
			Changed();
		}

		public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
		{
			long position = mBytes.Seek(dlibMove, (System.IO.SeekOrigin)dwOrigin);
			if (plibNewPosition != IntPtr.Zero)
				Marshal.WriteInt64(plibNewPosition, position);
		}

		public void SetSize(long libNewSize)
		{
			mBytes.SetLength(libNewSize);
			Changed();
		}

		public void CopyTo(ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten)
		{
			byte[] buffer = new byte[Math.Max(0, Math.Min(cb, mBytes.Length - mBytes.Position))];
			int read = mBytes.Read(buffer, 0, buffer.Length);
			pstm.Write(buffer, read, IntPtr.Zero);
			if (pcbRead != IntPtr.Zero)
				Marshal.WriteInt64(pcbRead, read);
			if (pcbWritten != IntPtr.Zero)
				Marshal.WriteInt64(pcbWritten, read);
		}

		public void Commit(int grfCommitFlags)
		{
		}

		public void Revert()
		{
		}

		public void LockRegion(long libOffset, long cb, int dwLockType)
		{
			throw new COMException("Locking is not supported", Ole32.STG_E_INVALIDFUNCTION);
		}

		public void UnlockRegion(long libOffset, long cb, int dwLockType)
		{
			throw new COMException("Locking is not supported", Ole32.STG_E_INVALIDFUNCTION);
		}

		public void Stat(out ComTypes.STATSTG pstatstg, int grfStatFlag)
		{
			pstatstg = new ComTypes.STATSTG();
			pstatstg.type = 2; // STGTY_STREAM
			pstatstg.cbSize = mBytes.Length;
		}

		public void Clone(out ComTypes.IStream ppstm)
		{
			MemoryStreamBase clone = new MemoryStreamBase(mBytes.ToArray());
			clone.mBytes.Position = mBytes.Position;
			ppstm = clone;
		}
	}
}

// Stand-in for Windows' kernel32.dll on machines without Windows; not part of the product.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LANDEFEN.Win32Host
{
	/// <summary>Answers the kernel32 functions the program declares: global memory blocks. A
	/// block's handle is its address; blocks are fixed, and placed below 2 GB, since callers take
	/// the address of a locked block with IntPtr.ToInt32 (as a 32-bit program could).</summary>
	static class Kernel32
	{
		[DllImport("libc")]
		static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

		[DllImport("libc")]
		static extern int munmap(IntPtr addr, UIntPtr length);

		const int PROT_READ = 1, PROT_WRITE = 2, MAP_PRIVATE = 0x02, MAP_ANONYMOUS = 0x20;
		const long kLowStart = 0x10000000, kLowEnd = 0x7FFF0000, kGranularity = 0x10000;

		sealed class Block
		{
			public int Size;
			public long Mapped;
			public int Locks;
		}

		static readonly object msLock = new object();
		static readonly Dictionary<IntPtr, Block> msBlocks = new Dictionary<IntPtr, Block>();
		static long msHint = kLowStart;

		/// <summary>A new block of zeroed memory below 2 GB, or zero.</summary>
		public static IntPtr Alloc(int size)
		{
			if (size < 0)
				return IntPtr.Zero;
			long mapped = (Math.Max(size, 1) + kGranularity - 1) / kGranularity * kGranularity;
			lock (msLock)
			{
				for (int attempt = 0; attempt < 64; attempt++)
				{
					if (msHint + mapped > kLowEnd)
						msHint = kLowStart;
					IntPtr p = mmap(new IntPtr(msHint), new UIntPtr((ulong)mapped), PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, IntPtr.Zero);
					msHint += mapped;
					if (p == new IntPtr(-1))
						return IntPtr.Zero;
					if (p.ToInt64() + mapped <= kLowEnd)
					{
						msBlocks.Add(p, new Block { Size = size, Mapped = mapped });
						return p;
					}
					munmap(p, new UIntPtr((ulong)mapped));
				}
			}
			return IntPtr.Zero;
		}

		/// <summary>The size asked for a block, or -1.</summary>
		public static int Size(IntPtr handle)
		{
			lock (msLock)
			{
				Block block;
				return msBlocks.TryGetValue(handle, out block) ? block.Size : -1;
			}
		}

		public static bool Free(IntPtr handle)
		{
			Block block;
			lock (msLock)
			{
				if (!msBlocks.TryGetValue(handle, out block))
					return false;
				msBlocks.Remove(handle);
			}
			munmap(handle, new UIntPtr((ulong)block.Mapped));
			return true;
		}

		[Export]
		static IntPtr GlobalAlloc(Args a)
		{
			return Alloc(a.Int(1));
		}

		[Export]
		static IntPtr GlobalLock(Args a)
		{
			lock (msLock)
			{
				Block block;
				if (!msBlocks.TryGetValue(a[0], out block))
					return IntPtr.Zero;
				block.Locks++;
				return a[0];
			}
		}

		/// <summary>Nonzero while the block stays locked.</summary>
		[Export]
		static IntPtr GlobalUnlock(Args a)
		{
			lock (msLock)
			{
				Block block;
				if (!msBlocks.TryGetValue(a[0], out block) || block.Locks == 0)
					return IntPtr.Zero;
				block.Locks--;
				return new IntPtr(block.Locks);
			}
		}
	}
}

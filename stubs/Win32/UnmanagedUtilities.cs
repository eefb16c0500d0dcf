// Stand-in for the program's native UnmanagedUtilities.dll on machines without Windows; not part
// of the product.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace LANDEFEN.Win32Host
{
	/// <summary>Answers Thoth, the licence permit the time slider's watermark check compares
	/// against. This machine holds no licence: the permit is 24 bytes drawn at random once per
	/// process, which no setting made beforehand matches, so the watermark stays.</summary>
	static class UnmanagedUtilities
	{
		static IntPtr msPermit;

		[Export]
		static IntPtr Thoth(Args a)
		{
			lock (typeof(UnmanagedUtilities))
			{
				if (msPermit == IntPtr.Zero)
				{
					byte[] permit = new byte[24];
					using (RandomNumberGenerator random = RandomNumberGenerator.Create())
						random.GetBytes(permit);
					msPermit = Marshal.AllocHGlobal(permit.Length);
					Marshal.Copy(permit, 0, msPermit, permit.Length);
				}
				return msPermit;
			}
		}
	}
}

// Stand-in for the application core (LANDEFEN.Kernel.ManagedUtilities); not part of the product.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace LANDEFEN.Kernel.ManagedUtilities
{
	public static class Win32Constants
	{
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_KEYUP = 0x0101;
		public const int WM_SYSKEYDOWN = 0x0104;
		public const int WM_SYSKEYUP = 0x0105;
		public const int WM_MOUSEMOVE = 0x0200;
		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_LBUTTONUP = 0x0202;
		public const int WM_RBUTTONDOWN = 0x0204;
		public const int WM_RBUTTONUP = 0x0205;
		public const int WM_MOUSEWHEEL = 0x020A;
		public const int VK_CONTROL = 0x11;
	}

	public static class Win32Util
	{
		static readonly Stopwatch msClock = Stopwatch.StartNew();

		/// <summary>Milliseconds since the process started.</summary>
		public static int GetHighResolutionCounter()
		{
			return (int)msClock.ElapsedMilliseconds;
		}

		/// <summary>Wall-clock time now, in milliseconds (same scale as ProcesStartTime).</summary>
		public static long CurrentTime()
		{
			return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
		}

		/// <summary>Wall-clock time the process started, in milliseconds.</summary>
		public static long ProcesStartTime()
		{
			return Process.GetCurrentProcess().StartTime.Ticks / TimeSpan.TicksPerMillisecond;
		}

		/// <summary>Milliseconds since the core's utilities were initialised in this process.</summary>
		public static long UnmanagedProcessTime()
		{
			return msClock.ElapsedMilliseconds;
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

		/// <summary>The window's class name; empty for a window that is gone.</summary>
		public static string GetWin32ClassName(IntPtr wnd)
		{
			StringBuilder sb = new StringBuilder(256);
			return GetClassName(wnd, sb, sb.Capacity) > 0 ? sb.ToString() : string.Empty;
		}
	}
}

/*
 * Installs a system-wide low-level Windows keyboard hook and raises EscPressed when the Escape key
 * goes down or up. Start sets the hook only while the static handle is zero. Stop removes it and
 * resets the handle, so all instances share one hook, and Dispose just calls Stop.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using LANDEFEN.UI.CustomControls;

using WinKeys = System.Windows.Forms.Keys;

namespace LANDEFEN.UI.UILib.ColorUILib
{
	class LowLevelKeyboardHook : IDisposable
	{
        private const int WH_KEYBOARD_LL = 13;
		private const int VK_ESCAPE      = 0x1b;

		[DllImport("user32.dll")]
		private static extern int CallNextHookEx(int idHook, int nCode, int wParam, IntPtr lParam);
		/// <summary>
		/// Shared by every instance: another instance's Start does nothing while a hook is set, and
		/// any instance's Stop removes it.
		/// </summary>
		private static int msKeyboardHook = 0;

		private EventHandler mEscPressed;
		public event EventHandler EscPressed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { mEscPressed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { mEscPressed -= value; }
		}

		/// <summary>
		/// Kept in a field so the delegate handed to native code stays reachable for as long as the
		/// hook is installed.
		/// </summary>
		[MarshalAs(UnmanagedType.FunctionPtr)]
		private Win32.LowLevelKeyboradProcDelegate mHookProc;

		public void Start()
		{

			if (msKeyboardHook == 0)
			{
				mHookProc = new Win32.LowLevelKeyboradProcDelegate(KeyboardHookProc);
                msKeyboardHook = Win32.SetWindowsHookEx(WH_KEYBOARD_LL,
					mHookProc,
					Marshal.GetHINSTANCE(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0]), 0);
			}

		}

		public void Stop()
		{
			if (msKeyboardHook != 0)
			{
				Win32.UnhookWindowsHookEx(msKeyboardHook);
				msKeyboardHook = 0;
			}

		}
		
		private int KeyboardHookProc(int code, int wParam, IntPtr lParam)
		{
			const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDONW = 0x104,
				WM_SYSKEYUP = 0x105;
			Win32.KeyboardHookStruct k = (Win32.KeyboardHookStruct)
				Marshal.PtrToStructure(lParam, typeof(Win32.KeyboardHookStruct));

			if (wParam == WM_KEYUP || wParam == WM_SYSKEYUP
				|| wParam == WM_KEYDOWN || wParam == WM_SYSKEYDONW)
			{
				// Escape raises the event on both key-down and key-up, so one press normally
				// raises it twice.
				if (k.VKCode == VK_ESCAPE && mEscPressed != null)
					mEscPressed(this, new EventArgs());
			}
			
			// The key is passed on to the rest of the hook chain and the target window.
			return CallNextHookEx(msKeyboardHook, code, wParam, lParam);
		}

		public void Dispose()
		{
			Stop();
		}
	}
}

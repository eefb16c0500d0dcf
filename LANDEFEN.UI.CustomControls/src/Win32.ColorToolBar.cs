using System;
using System.Runtime.InteropServices;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// The part of the P/Invoke wrapper used by the colour picker, the text property controls and
    /// the toolbar drop-downs: screen pixel reading, window invalidation and activation, and the
    /// low-level keyboard hook of the eyedropper.
    /// </summary>
    public static partial class Win32
    {
        #region Enums

        /// <summary>Win32 BOOL values.</summary>
        public enum BOOL
        {
            False = 0,
            True = 1
        }

        #endregion

        #region Structures

        /// <summary>KBDLLHOOKSTRUCT: the key a low-level keyboard hook reports.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct KeyboardHookStruct
        {
            public int VKCode;
            public int ScanCode;
            public int Flags;
            public int Time;
            public IntPtr ExtraInfo;
        }

        #endregion

        #region Delegates

        /// <summary>LowLevelKeyboardProc: a nonzero result stops the key.</summary>
        public delegate int LowLevelKeyboradProcDelegate(int nCode, int wParam, IntPtr lParam);

        #endregion

        #region user32

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, ref RECT lpRect, int bErase);

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, int bErase);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>The hook handle is kept as an int, as its callers store it.</summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowsHookEx(int idHook, LowLevelKeyboradProcDelegate lpfn, IntPtr hMod, int dwThreadId);

        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(int idHook);

        #endregion

        #region gdi32

        /// <summary>Returns the pixel as a COLORREF (0x00BBGGRR).</summary>
        [DllImport("gdi32.dll")]
        public static extern int GetPixel(IntPtr hdc, int nXPos, int nYPos);

        #endregion
    }
}

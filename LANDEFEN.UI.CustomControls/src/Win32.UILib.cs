using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// The part of the P/Invoke wrapper used by the UI library's main window, palettes, layer
    /// picking and animation editors: message and key constants, the window class style of the
    /// drag overlay, and the XOR rubber band and bitmap capture helpers.
    /// </summary>
    public static partial class Win32
    {
        #region Constants

        /// <summary>Window messages.</summary>
        public const int WM_WINDOWPOSCHANGING = 0x0046;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_MBUTTONDOWN = 0x0207;

        /// <summary>Activation value: the window is activated (WM_MOUSEACTIVATE result; TRUE for
        /// WM_NCACTIVATE).</summary>
        public const int MA_ACTIVATE = 1;

        /// <summary>Mouse key state flags of mouse message wParams.</summary>
        public const int MK_RBUTTON = 0x0002;
        public const int MK_MBUTTON = 0x0010;

        /// <summary>Virtual key codes.</summary>
        public const int VK_RETURN = 0x0D;
        public const int VK_CONTROL = 0x11;
        public const int VK_ESCAPE = 0x1B;

        /// <summary>Window class style: saves the screen image under the window.</summary>
        public const int CS_SAVEBITS = 0x0800;

        /// <summary>Raster operations and drawing modes.</summary>
        private const int SRCCOPY = 0x00CC0020;
        private const int R2_NOTXORPEN = 10;
        private const int NULL_BRUSH = 5;

        #endregion

        #region Enums

        /// <summary>Stroke widths of DrawXORRectangle, in pixels.</summary>
        public enum WinThickness
        {
            Thin = 1,
            Thick = 2
        }

        #endregion

        #region gdi32

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteDC(IntPtr hdc);

        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);

        [DllImport("gdi32.dll")]
        private static extern int SetROP2(IntPtr hdc, int drawMode);

        [DllImport("gdi32.dll")]
        private static extern IntPtr GetStockObject(int obj);

        [DllImport("gdi32.dll", EntryPoint = "Rectangle")]
        private static extern bool DrawRectangle(IntPtr hdc, int left, int top, int right, int bottom);

        #endregion

        #region Helpers

        /// <summary>Copies what has been drawn on a graphics, from its origin, into a new bitmap.</summary>
        /// <param name="g">The graphics to copy from (for example a control's paint graphics).</param>
        /// <param name="size">Size of the area to copy.</param>
        public static Bitmap CaptureBitmap(Graphics g, Size size)
        {
            IntPtr hdc = g.GetHdc();
            IntPtr memDC = CreateCompatibleDC(hdc);
            IntPtr hbm = CreateCompatibleBitmap(hdc, size.Width, size.Height);
            IntPtr old = SelectObject(memDC, hbm);
            BitBlt(memDC, 0, 0, size.Width, size.Height, hdc, 0, 0, SRCCOPY);
            SelectObject(memDC, old);
            DeleteDC(memDC);
            g.ReleaseHdc(hdc);
            Bitmap bitmap = Image.FromHbitmap(hbm);
            DeleteObject(hbm);
            return bitmap;
        }

        /// <summary>Draws a rectangle outline combined with the screen by NOT-XOR, so that drawing
        /// the same rectangle again erases it.</summary>
        /// <param name="g">The graphics to draw on.</param>
        /// <param name="thickness">Pen width in pixels (see WinThickness).</param>
        /// <param name="penStyle">GDI pen style (0 solid, 1 dashed; dashes need a width of 1).</param>
        /// <param name="color">Pen color.</param>
        /// <param name="rect">The rectangle, in the coordinates of g.</param>
        public static void DrawXORRectangle(Graphics g, int thickness, int penStyle, Color color, Rectangle rect)
        {
            IntPtr hdc = g.GetHdc();
            IntPtr pen = CreatePen(penStyle, thickness, ColorTranslator.ToWin32(color));
            IntPtr oldPen = SelectObject(hdc, pen);
            IntPtr oldBrush = SelectObject(hdc, GetStockObject(NULL_BRUSH));
            int oldMode = SetROP2(hdc, R2_NOTXORPEN);
            DrawRectangle(hdc, rect.Left, rect.Top, rect.Right, rect.Bottom);
            SetROP2(hdc, oldMode);
            SelectObject(hdc, oldBrush);
            SelectObject(hdc, oldPen);
            DeleteObject(pen);
            g.ReleaseHdc(hdc);
        }

        #endregion
    }
}

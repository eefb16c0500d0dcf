/* Stand-in for Windows' gdi32.dll on machines without Windows; not part of the product.
 * Exports the gdi32 functions the program declares, and GdipEmfToWmfBits of gdiplus.dll, which
 * libgdiplus lacks; LANDEFEN.Win32Host.Gdi32 answers them. */
#include "bridge.h"

W32_EXPORT(CreateRoundRectRgn)
W32_EXPORT(DeleteObject)
W32_EXPORT(CreatePen)
W32_EXPORT(CreateSolidBrush)
W32_EXPORT(SelectObject)
W32_EXPORT(MoveToEx)
W32_EXPORT(LineTo)
W32_EXPORT(Polygon)
W32_EXPORT(FrameRgn)
W32_EXPORT(CreateCompatibleDC)
W32_EXPORT(CreateCompatibleBitmap)
W32_EXPORT(DeleteDC)
W32_EXPORT(BitBlt)
W32_EXPORT(SetROP2)
W32_EXPORT(GetStockObject)
W32_EXPORT(Rectangle)
W32_EXPORT(GetPixel)
W32_EXPORT(GdipEmfToWmfBits)
W32_EXPORT(DeleteEnhMetaFile)

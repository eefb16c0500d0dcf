/* Stand-in for Windows' kernel32.dll on machines without Windows; not part of the product.
 * Exports the kernel32 functions the program declares; LANDEFEN.Win32Host.Kernel32 answers them. */
#include "bridge.h"

W32_EXPORT(GlobalAlloc)
W32_EXPORT(GlobalLock)
W32_EXPORT(GlobalUnlock)

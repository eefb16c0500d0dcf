/* Stand-in for Windows' shlwapi.dll on machines without Windows; not part of the product.
 * Exports the shlwapi functions the program declares; LANDEFEN.Win32Host.Shlwapi answers them. */
#include "bridge.h"

W32_EXPORT(StrRetToBufW)
W32_EXPORT(SHOpenRegStream2W)
W32_EXPORT(PathIsNetworkPathW)

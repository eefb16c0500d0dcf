/* Stand-in for Windows' shell32.dll on machines without Windows; not part of the product.
 * Exports the shell32 functions the program declares; LANDEFEN.Win32Host.Shell32 answers them. */
#include "bridge.h"

W32_EXPORT(SHGetDesktopFolder)
W32_EXPORT(SHGetFolderLocation)
W32_EXPORT(SHGetPathFromIDList)
W32_EXPORT(SHGetFileInfo)
W32_EXPORT(SHGetSettings)
W32_EXPORT(ExtractIconEx)
W32_EXPORT(ILIsEqual)
W32_EXPORT(ILFindChild)
W32_EXPORT(ILClone)
W32_EXPORT(ILGetSize)
W32_EXPORT(ILCombine)
W32_EXPORT(ILRemoveLastID)
W32_EXPORT(ILFindLastID)
W32_EXPORT(ILSaveToStream)
W32_EXPORT(ILLoadFromStream)
W32_EXPORT(ILLoadFromStreamEx)
W32_EXPORT(ILFree)

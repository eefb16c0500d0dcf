/* Stand-in for the program's native UnmanagedUtilities.dll on machines without Windows; not part
 * of the product. Exports Thoth; LANDEFEN.Win32Host.UnmanagedUtilities answers it. */
#include "bridge.h"

W32_EXPORT(Thoth)

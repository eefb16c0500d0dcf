using System;

namespace LANDEFEN.UI.UILib.FileDialog
{
    internal partial class ILMethodsNET
    {
        /// <summary>
        /// Cuts the last item off the list in place by turning its length into the terminator.
        /// Returns 1 when an item was removed and 0 for an empty list, as the shell's
        /// ILRemoveLastID does.
        /// </summary>
        unsafe public override int ILRemoveLastID(IntPtr pidl)
        {
            SHITEMID* pLastItemId = (SHITEMID*)ILFindLastID(pidl);
            if (pLastItemId->cb == 0)
                return 0;

            pLastItemId->cb = 0;
            return 1;
        }
    }
}

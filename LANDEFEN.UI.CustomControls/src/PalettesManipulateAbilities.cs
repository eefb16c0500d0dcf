/*
 * Flag set of allowed palette operations; All combines Add, Remove and Compact into the value 7.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    [Flags]
    public enum PalettesManipulateAbilities
    {
        None = 0,
        Add = 0x1,
        Remove = 0x2,
        Compact = 0x4,
        All= Add | Remove | Compact,
    }
}

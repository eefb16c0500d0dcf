/*
 * Flag set of grips a palette has; Both is Header|Footer, value 3.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    [Flags]
    public enum PaletteGrips
    {
        None = 0,

        Header = 1,
        Footer = 2,

        Both=Header | Footer
    }
}

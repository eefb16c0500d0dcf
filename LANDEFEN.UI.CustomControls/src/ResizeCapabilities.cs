/*
 * Allowed resize directions. Horizontal is Left|Right (3), Vertical is Top|Bottom (48) and All is
 * both (51). Diagonal (64) lies outside All.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    [Flags]
    public enum ResizeCapabilities
    {
        None = 0,
        Left = 1,
        Right = 2,
        Horizontal = 3,
        
        Top = 16,
        Bottom = 32,
        Vertical = 48,

        All = 51,

        Diagonal = 64,
    }
}

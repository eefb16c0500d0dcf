/*
 * Edges being dragged in a resize. Each corner combines one vertical and one horizontal bit; for
 * example, TopRight is 0x1|0x8 = 9.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    [Flags]
    public enum ResizeDirection
    {
        None = 0,
        Top = 0x1,
        Bottom = 0x2,
        Left = 0x4,
        Right = 0x8,

        TopLeft=Top|Left,
        TopRight = Top|Right,
        BottomLeft=Bottom|Left,
        BottomRight=Bottom|Right
    }
}

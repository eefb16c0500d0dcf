/*
 * BorderPositions is a flag set of top and bottom borders. BorderType tells a full border from
 * head, tail and middle column borders.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    [Flags]
    public enum BorderPositions
    {
        None = 0,
        Top = 1,
        Bottom = 2
    }

    public enum BorderType
    {
        Full,
        HeadColumn,
        TailColumn,
        MiddleColumn
    }
}

/*
 * Which dimensions changed; Both is Width|Height, value 3.
 */
using System;

namespace LANDEFEN.UI.CustomControls
{
    [Flags]
    public enum SizeChangeTypes
    {
        None = 0,
        Width = 1,
        Height = 2,
        Both = 3
    }
}

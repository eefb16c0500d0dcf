using System;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Layout options; values combine with bitwise OR.
    /// </summary>
    [Flags]
    public enum AutoLayoutControlFlags
    {
        None=0,

        /// <summary>
        /// if anyone level control's flags includes Anchor***, ignore the middle controls' hints
        /// </summary>
        AnchorLeft=0x1,
        /// <summary>
        /// Horizontal anchors are given priority over vertical ones.
        /// </summary>
        AnchorRight=0x2,
        /// <summary>
        /// if anyone horizontal anchor conflicts with vertical anchor, always horizontal anchor has a privilege to beat vertial one.
        /// </summary>
        AnchorTop=0x4,
        /// <summary>
        /// Vertical anchors give way to horizontal ones when they conflict.
        /// </summary>
        AnchorBottom=0x8,

        /// <summary>
        /// when current control's layout is 100% conctained like propertybar's case;
        /// </summary>
        AlreadyPlaced=0x10,

        /// <summary>
        /// if propotionalWidth is true, current control defined width is meaningless 
        /// </summary>
        ProportionalWidth=0x20,
        /// <summary>
        ///  if propotionalHeight is true, current control defined height is meaningless 
        /// </summary>
        ProportionalHeight=0x40,

        /// <summary>
        /// Value 0x200 leaves 0x80 and 0x100 unused, so flags remain single bits.
        /// </summary>
        DontShow=0x200,

        /// <summary>
        /// Asks for the control to be laid out again; the Row and Column layouts place every
        /// control on each pass, so they do not read it.
        /// </summary>
        NeedsLayout=0x400,
        /// <summary>
        /// Line break before the control in flowing layouts; carried over when a control is
        /// replaced, not read by the Row and Column layouts.
        /// </summary>
        Break=0x800,
    }

    /// <summary>
    /// this is just for LANDEFEN.Control.PagePanel
    /// </summary>
    public enum AutoLayoutPanelStyle
    {
        Row,
        Column
    }
}

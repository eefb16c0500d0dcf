/*
 * Layout hints a control exposes to an auto-layout container. They cover visibility, a preferred
 * location and size whose parts can be set separately, four margins, and AutoLayoutControlFlags
 * that are set, cleared and tested by mask.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public interface IAutoLayoutControl
    {
        bool ShowControl { get; set; } 
        Point LocationHint { get; set; }
        int LocationHintX { get; set; }
        int LocationHintY { get; set; }
        Size SizeHint{get;set;}
        int SizeHintWidth { get; set; }
        int SizeHintHeight { get; set; }

        void SetFlag(AutoLayoutControlFlags flag);
        void ClearFlag(AutoLayoutControlFlags flag);
        bool TestFlag(AutoLayoutControlFlags flag);

        int MarginLeft { get; set; }
        int MarginRight { get; set; }
        int MarginTop { get; set; }
        int MarginBottom{get;set;}

    }
}

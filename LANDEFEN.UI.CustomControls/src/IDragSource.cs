/*
 * A draggable, dockable element. It exposes its dock state, ID, proportion and bounds, accepts new
 * bounds, and raises the begin, drag and end events DragHandler subscribes to.
 */
using System;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public interface IDragSource
    {
        DockState CurrentDockState { get; set; }
        int ID { get; set; }
        float Proportion { get; set; }
        Rectangle CurrentBounds { get; }


        void SetBounds(Rectangle newBounds,BorderChangingType changeType);

        event EventHandler BeginDrag;
        event EventHandler<BorderChangingEventArgs> Dragging;
        event EventHandler EndDrag;
    }
}

/*
 * A docking target that DragHandler polls during a drag. It reports the state a drag would produce
 * and applies a state immediately. When DockInDraggingFinished is true, it first shows an
 * indicator and the state is applied at the end of the drag.
 */
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public interface IDockProvider
    {
        Rectangle DockableBounds { get; }
        bool DockInDraggingFinished { get; }
        bool DockEnabled { get; }

        void UpdateDockArea(IDragSource dragSource);

        void ShowDockIndicator(IDockPanel dockPanel,IDragSource dragSource, DragSourceState newState);
        DragSourceState CheckDragSourceState(IDockPanel dockPanel, IDragSource dragSource, BorderChangingType borderChangeType, Rectangle expectedBounds);
        void ProcessDragSourceStateChange(IDockPanel dockPanel, IDragSource dragSource, DragSourceState newState);        
    }
}

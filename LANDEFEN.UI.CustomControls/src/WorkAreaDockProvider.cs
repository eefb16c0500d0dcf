using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Acts as a dock provider for the desktop working area. It never docks anything itself; it
    /// only snaps a dragged or resized item's bounds toward the edges of the working area.
    /// CheckDragSourceState proposes the snapped bounds, and ProcessDragSourceStateChange then
    /// applies them to the drag source.
    /// </summary>
    class WorkAreaDockProvider : IDockProvider
    {
        private Rectangle mDockableBounds = Rectangle.Empty;

        public WorkAreaDockProvider()
        {
            mDockableBounds = GraphicsHelper.GetWorkingArea();
        }

        public Rectangle DockableBounds
        {
            get
            {
                return mDockableBounds;
            }
        }

        public bool DockInDraggingFinished
        {
            get
            {
                return false;
            }
        }

        public bool DockEnabled
        {
            get
            {
                return true;
            }
        }

        public void UpdateDockArea(IDragSource dragSource)
        {
            // This re-reads the working area on every call, so later snapping uses the current
            // value and not the one captured by the constructor.
            mDockableBounds = GraphicsHelper.GetWorkingArea();
        }

        public void ShowDockIndicator(IDockPanel dockPanel, IDragSource dragSource, DragSourceState newState)
        {
        }

        public DragSourceState CheckDragSourceState(IDockPanel dockPanel, IDragSource dragSource, BorderChangingType borderChangeType, Rectangle expectedBounds)
        {
            DragSourceState result = new DragSourceState(expectedBounds);
            result.BorderChaningType = borderChangeType;
            
            // Because && binds tighter than ||, resizing snaps in every dock state, while moving
            // snaps only when the source is undocked.
            if (dragSource.CurrentDockState == DockState.Undocked && borderChangeType == BorderChangingType.Moving || borderChangeType == BorderChangingType.Resizing)
            {
                Rectangle rect = DockProcessHelper.OuterToInnerAnchor(dragSource.CurrentBounds, expectedBounds, DockableBounds, DockParameters.MagnetismDistance);
                // When the snap leaves the bounds unchanged, the result keeps ChangeType None, so
                // ProcessDragSourceStateChange does nothing.
                if (expectedBounds != rect)
                {
                    result.Bounds = rect;
                    result.AffectedProvider = this;
                    result.ChangeType = DragSourceStateChangeType.BoundsChanged;
                }
            }

            return result;            
        }

        public void ProcessDragSourceStateChange(IDockPanel dockPanel, IDragSource dragSource, DragSourceState newState)
        {
            // Only bounds changes are acted on here. Any other ChangeType is ignored by this
            // provider.
            if (newState.ChangeType == DragSourceStateChangeType.BoundsChanged)
            {
                dragSource.SetBounds(newState.Bounds, newState.BorderChaningType);
            }
        }
    }
}

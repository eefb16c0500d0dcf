/*
 * Coordinates docking while a registered drag source is being dragged. On each Dragging event it
 * asks every registered dock provider what the source's expected bounds would mean, picks one
 * result, and then either lets the source move, shows a dock indicator, or applies the change at
 * once. Drag sources are connected through their BeginDrag, Dragging and EndDrag events when they
 * are registered. Providers are polled in registration order, and that order decides ties. A
 * chosen state whose provider reports DockInDraggingFinished is held in mLastUnProcessedState
 * until EndDrag applies it.
 */
using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public class DragHandler : IDisposable
    {
        #region fields
        IDockPanel mDockPanel;
        List<IDockProvider> mProviders;
        List<IDragSource> mDragSources;

        /// <summary>
        /// The state chosen on the latest Dragging pass when its provider docks only at the end of
        /// the drag. Every Dragging pass and BeginDrag clear it, so only the last pass's deferred
        /// state reaches EndDrag.
        /// </summary>
        DragSourceState mLastUnProcessedState;
        #endregion

        #region Constructors
        /// <summary>
        /// The dock panel is passed to every provider call during a drag.
        /// </summary>
        public DragHandler(IDockPanel dockPanel)
        {
            ThrowHelper.CheckArgumentNull(dockPanel, "DockPanel");
            mDockPanel = dockPanel;
            mProviders = new List<IDockProvider>();
            mDragSources = new List<IDragSource>(); 
        }
        #endregion

        #region provider register
        public void RegisterProvider(IDockProvider provider)
        {
            ThrowHelper.CheckArgumentNull(provider, "provider");
            // A duplicate registration throws instead of being ignored, so each provider is polled
            // at most once per pass.
            if (mProviders.Contains(provider))
            {
                throw new ArgumentException("This dock provider has already been registered!");
            }
            mProviders.Add(provider);
        }

        public void UnRegisterProvider(IDockProvider provider)
        {
            ThrowHelper.CheckArgumentNull(provider, "provider");

            if (!mProviders.Contains(provider))
            {
                throw new ArgumentException("Trying to remove a provider that hasn't been registered!"); 
            }
            mProviders.Remove(provider);
        }
        #endregion

        #region drag source register
        public void RegisterDragSource(IDragSource dragSource)
        {
            ThrowHelper.CheckArgumentNull(dragSource, "drag source");
            if (mDragSources.Contains(dragSource))
            {
                throw new ArgumentException("This drag source has already been registered!");
            }

            mDragSources.Add(dragSource);
            // These subscriptions are what route the source's drag events into the handlers below.
            // UnRegisterDragSource removes the same three.
            dragSource.BeginDrag+=new EventHandler(DragSourceBeginDrag);
            dragSource.Dragging+=new EventHandler<BorderChangingEventArgs>(DragSourceDragging);
            dragSource.EndDrag += new EventHandler(DragSourceEndDrag);
        }

        public void UnRegisterDragSource(IDragSource dragSource)
        {
            ThrowHelper.CheckArgumentNull(dragSource, "drag source");

            if (!mDragSources.Contains(dragSource))
            {
                throw new ArgumentException("Trying to remove a drag source that hasn't been registered!");
            }

            // Removing with fresh delegate instances works because delegates compare equal by
            // target and method.
            dragSource.BeginDrag -= new EventHandler(DragSourceBeginDrag);
            dragSource.Dragging -= new EventHandler<BorderChangingEventArgs>(DragSourceDragging);
            dragSource.EndDrag -= new EventHandler(DragSourceEndDrag);
            mDragSources.Remove(dragSource);
        }
        #endregion

        #region drag source event handler
        private void DragSourceBeginDrag(object sender, EventArgs e)
        {
            // Providers refresh their dock areas for this source before any Dragging pass asks
            // them about it. The sender goes through `as`, so a sender that is not an IDragSource
            // arrives as null.
            foreach (IDockProvider provider in mProviders)
            {
                provider.UpdateDockArea(sender as IDragSource);
            }

            // Drops any deferred state left over from an earlier drag.
            mLastUnProcessedState = null;
        }

        private void DragSourceDragging(object sender, BorderChangingEventArgs e)
        {
            List<DragSourceState> results = new List<DragSourceState>();
            IDragSource dragSource = sender as IDragSource;

            foreach (IDockProvider provider in mProviders)
            {
                // A provider that is the dragged source itself is skipped, so a source is never
                // asked to dock into itself.
                if (provider == dragSource)
                    continue;
                if (!provider.DockEnabled)
                    continue;
                

                // A provider may return null; ProcessDockResults skips nulls.
                DragSourceState state = provider.CheckDragSourceState(mDockPanel, dragSource, e.ChangingType, e.ExpectBounds);
                results.Add(state);
            }

                // The stored state is reset before the branches, so a deferred state from an
                // earlier pass is lost if this pass picks nothing or an immediate change.
                DragSourceState currentState = ProcessDockResults(dragSource, results);
                mLastUnProcessedState = null;
                // If no provider claims the drag, an Undocked source follows to the expected
                // bounds and a docked source is left where it is.
                if (currentState == null || currentState.AffectedProvider == null)
                {
                    if (dragSource.CurrentDockState == DockState.Undocked)
                    {
                        dragSource.SetBounds(e.ExpectBounds, e.ChangingType);
                    }
                    return;
                }
                else if (currentState.AffectedProvider.DockInDraggingFinished)
                {
                    // This provider docks only when the drag finishes. The state is kept for
                    // EndDrag and an indicator is drawn now, while the source keeps moving to the
                    // expected bounds.
                    mLastUnProcessedState = currentState;
                    currentState.AffectedProvider.ShowDockIndicator(mDockPanel, dragSource, currentState);

                    dragSource.SetBounds(e.ExpectBounds, e.ChangingType);

                    return;
                }
                else
                {
                    // Otherwise the change is applied at once, and then every provider, including
                    // the one that applied it, refreshes its dock area for this source, as at
                    // BeginDrag.
                    currentState.AffectedProvider.ProcessDragSourceStateChange(mDockPanel, dragSource, currentState);

                    foreach (IDockProvider provider in mProviders)
                    {
                        provider.UpdateDockArea(dragSource);
                    }
                }
        }

        private void DragSourceEndDrag(object sender,EventArgs e)
        {
            // Only a deferred state left by the last Dragging pass is applied. A drag that ended
            // with nothing claimed applies nothing.
            if (mLastUnProcessedState != null)
            {
                 IDragSource dragSource = sender as IDragSource;
                if (mLastUnProcessedState.AffectedProvider != null)
                    mLastUnProcessedState.AffectedProvider.ProcessDragSourceStateChange(mDockPanel, dragSource, mLastUnProcessedState);
                mLastUnProcessedState = null;
            }
        }

        /// <summary>
        /// The first non-null DockStateChanged state wins over every other kind. Failing that, the
        /// first non-null state whose kind is not None wins; otherwise the result is null. For
        /// example, results [null, BoundsChanged, DockStateChanged] give the third, and [None,
        /// IDChanged, BoundsChanged] give IDChanged.
        /// </summary>
        private DragSourceState ProcessDockResults(IDragSource dragSource, List<DragSourceState> results) 
        {
            DragSourceState retVal = null;

            foreach (DragSourceState state in results)
            {
                if (state != null && state.ChangeType == DragSourceStateChangeType.DockStateChanged)
                {
                    retVal = state;
                    break;
                }
            }

            if (retVal == null)
            {
                foreach (DragSourceState state in results)
                {
                    if (state != null && state.ChangeType != DragSourceStateChangeType.None)
                    {
                        retVal = state;
                        break;
                    }
                }
            }
            return retVal;
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
        }
        #endregion
    }
}

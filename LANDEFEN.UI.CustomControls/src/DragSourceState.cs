/*
 * Describes a proposed position for a dragged item and what a dock provider decided about it. The
 * constructors default to undocked, ID -1, proportion 1.0 and no change, and the ChangeType is
 * left as None until a provider sets it. WorkAreaDockProvider fills one in CheckDragSourceState
 * and then acts on it in ProcessDragSourceStateChange, applying Bounds and BorderChaningType when
 * ChangeType is BoundsChanged. AffectedProvider records which provider produced the change.
 */
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public class DragSourceState
    {
        private DragSourceStateChangeType mStateChangeType;
        private DockState mDockState;
        private int mID;
        private float mProportion;
        private Rectangle mBounds;
        private IDockProvider mAffectedProvider;
        private DockState mAffectedProviderDockState;
        private int mAffectedProviderID;
        private float mAffectedProviderProportion;
        private BorderChangingType mBorderChangingType;

        /// <summary>
        /// Copies only the dock state, ID, proportion, bounds, border change type and affected
        /// provider. ChangeType goes back to None, and the affected provider's dock state, ID and
        /// proportion go back to Undocked, -1 and 1.0.
        /// </summary>
        public DragSourceState(DragSourceState state)
            : this(state.DockState, state.ID, state.Proportion, state.Bounds, state.BorderChaningType, state.AffectedProvider)
        {
        }

        /// <summary>
        /// This is an undocked state at the given bounds. The -1 ID and the proportion of 1.0 match
        /// the defaults used for the affected provider fields.
        /// </summary>
        public DragSourceState(Rectangle bounds)
            : this(DockState.Undocked, -1, 1.0f, bounds, BorderChangingType.None, null)
        {
        }

        public DragSourceState(DockState dockState, int id, float proportion, Rectangle bounds, BorderChangingType borderChangeType, IDockProvider affectedProvider)
        {
            mStateChangeType = DragSourceStateChangeType.None;
            mDockState = dockState;
            mID = id;
            mProportion = proportion;
            mBounds = bounds;
            mAffectedProvider = affectedProvider;
            mBorderChangingType = borderChangeType;
            mAffectedProviderDockState = DockState.Undocked;
            mAffectedProviderID = -1;
            mAffectedProviderProportion = 1.0f;
        }

        public DragSourceStateChangeType ChangeType
        {
            get
            {
                return mStateChangeType;
            }
            set
            {
                mStateChangeType = value;
            }
        }

        public DockState DockState
        {
            get
            {
                return mDockState;
            }
            set
            {
                mDockState = value;
            }
        }

        public int ID
        {
            get
            {
                return mID;
            }
            set
            {
                mID = value;
            }
        }

        public float Proportion
        {
            get
            {
                return mProportion;
            }
            set
            {
                mProportion = value;
            }
        }

        public Rectangle Bounds
        {
            get
            {
                return mBounds;
            }
            set
            {
                mBounds = value;
            }
        }

        public IDockProvider AffectedProvider
        {
            get
            {
                return mAffectedProvider;
            }
            set
            {
                mAffectedProvider = value;
            }
        }

        public DockState AffectedProviderDockState
        {
            get
            {
                return mAffectedProviderDockState;
            }
            set
            {
                mAffectedProviderDockState = value;
            }
        }

        public int AffectedProviderID
        {
            get
            {
                return mAffectedProviderID;
            }
            set
            {
                mAffectedProviderID = value;
            }
        }

        public float AffectedProviderProportion
        {
            get
            {
                return mAffectedProviderProportion;
            }
            set
            {
                mAffectedProviderProportion = value;
            }
        }

        public BorderChangingType BorderChaningType
        {
            get
            {
                return mBorderChangingType;
            }
            set
            {
                mBorderChangingType = value;
            }
        }
    }
}

/*
 * Event data for a binding-list change that is about to happen. It carries the kind of change and
 * whatever the chosen constructor fills in: the affected items, an affected index, or a From/To
 * pair for moves and swaps. A handler can set Cancelled. Each constructor sets only its own fields
 * and leaves the rest at their defaults, so AffectedItems stays null and AffectedIndex, From and
 * To stay 0 unless given.
 */
using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public class BindingListChangingEventArgs<T> : EventArgs
    {
        private BindingListChangeTypes mChangeType;
        private IList<T> mAffectedItems;
        private int mAffectedIndex;
        private int mFrom;
        private int mTo;
        private bool mCancelled;

        public bool Cancelled
        {
            get { return mCancelled; }
            set { mCancelled = value; }
        }

        public BindingListChangeTypes ListChangeType
        {
            get { return mChangeType; }
            set { mChangeType = value; }
        }

        public IList<T> AffectedItems
        {
            get { return mAffectedItems; }
            set { mAffectedItems = value; }
        }

        public int From
        {
            get { return mFrom; }
            set { mFrom = value; }
        }

        public int To
        {
            get { return mTo; }
            set { mTo = value; }
        }

        public int AffectedIndex
        {
            get { return mAffectedIndex; }
            set { mAffectedIndex = value; }
        }

        public BindingListChangingEventArgs(BindingListChangeTypes changeType)
        {
            mChangeType = changeType;
        }

        public BindingListChangingEventArgs(BindingListChangeTypes changeType, int from, int to)
            : this(changeType)
        {
            mFrom = from;
            mTo = to;
        }

        public BindingListChangingEventArgs(BindingListChangeTypes changeType, IEnumerable<T> affectItems)
            : this(changeType)
        {
            // The items are copied into a new list, so later changes to the passed sequence do not
            // show here. A null sequence throws from List<T>'s constructor.
            mAffectedItems = new List<T>(affectItems);
        }

        /// <summary>
        /// Chains through the sequence constructor first, so the copied list exists before the
        /// index is stored.
        /// </summary>
        public BindingListChangingEventArgs(BindingListChangeTypes changeType, int affectedIndex, IEnumerable<T> affectItems)
            : this(changeType, affectItems)
        {
            mAffectedIndex = affectedIndex;
        }

        /// <summary>
        /// Wraps the single item in a one-element array and reuses the sequence constructor, giving
        /// a one-item list with AffectedIndex left at 0.
        /// </summary>
        public BindingListChangingEventArgs(BindingListChangeTypes changeType, T affectItem)
            : this(changeType, new T[] { affectItem })
        {
        }

        public BindingListChangingEventArgs(BindingListChangeTypes changeType, int affectedIndex)
            : this(changeType)
        {
            mAffectedIndex = affectedIndex;
        }

        /// <summary>
        /// Gives the same one-item list as the single-item constructor, but builds it directly and
        /// also records the index.
        /// </summary>
        public BindingListChangingEventArgs(BindingListChangeTypes changeType, int affectedIndex, T affectedItem)
            : this(changeType)
        {
            mAffectedItems = new List<T>();
            mAffectedItems.Add(affectedItem);
            mAffectedIndex = affectedIndex;
        }
    }
}

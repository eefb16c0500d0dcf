using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public class BindingListChangedEventArgs<T> : EventArgs
    {
        // private members
        private BindingListChangeTypes mChangeType;
        private IList<T> mAffectedItems;
        private int mAffectedIndex;
        private int mFrom;
        private int mTo;

        // Public members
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

        // .ctors

        /// <summary>
        /// Creates new event args for specific ChangeType.
        /// </summary>
        /// <param name="changeType"></param>
        public BindingListChangedEventArgs(BindingListChangeTypes changeType)
        {
            ListChangeType = changeType;
        }

        /// <summary>
        /// Creates new event args for specific ChangeType.
        /// Stores the range from which and to which items were moved.
        /// </summary>
        /// <param name="changeType"></param>
        public BindingListChangedEventArgs(BindingListChangeTypes changeType, int from, int to) : this(changeType)
        {
            mFrom = from;
            mTo = to;
        }

        /// <summary>
        /// Creates new event args for specific ChangeType.
        /// Sets AffectedItems to items from affectItems.
        /// </summary>
        /// <param name="changeType"></param>
        /// <param name="affectItems"></param>
        public BindingListChangedEventArgs(BindingListChangeTypes changeType, IEnumerable<T> affectItems) : this(changeType)
        {
            // The items are copied into a new list, so later changes to the source do not affect
            // the event.
            AffectedItems = new List<T>(affectItems);
        }

        /// <summary>
        /// Creates new event args for specific ChangeType.
        /// Sets AffectedItems to items from affectItems.
        /// Stores index of first affected item.
        /// </summary>
        /// <param name="changeType"></param>
        /// <param name="affectedIndex"></param>
        /// <param name="affectItems"></param>
        public BindingListChangedEventArgs(BindingListChangeTypes changeType, int affectedIndex, IEnumerable<T> affectItems) : this(changeType, affectItems)
        {
            AffectedIndex = affectedIndex;
        }

        /// <summary>
        /// A single item is wrapped in a one-element array; AffectedIndex stays 0.
        /// </summary>
        public BindingListChangedEventArgs(BindingListChangeTypes changeType, T affectItem) : this(changeType, new T[] { affectItem }) {}
        /// <summary>
        /// AffectedItems stays null here; handlers must check for it.
        /// </summary>
        public BindingListChangedEventArgs(BindingListChangeTypes changeType, int affectedIndex) : this(changeType) 
        {
            AffectedIndex = affectedIndex; 
        }
        public BindingListChangedEventArgs(BindingListChangeTypes changeType, int affectedIndex, T affectedItem) : this(changeType)
        {
            // The item is added even when it is null, so the list always holds exactly one
            // element.
            AffectedItems = new List<T>();
            AffectedItems.Add(affectedItem);
            AffectedIndex = affectedIndex;
        }
    }
}

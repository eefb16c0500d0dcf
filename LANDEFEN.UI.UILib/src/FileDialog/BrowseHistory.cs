using System;
using System.Collections.Generic;
using System.ComponentModel;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    /// A last-in, first-out stack of browse steps. Adding to or removing from the stack raises
    /// BrowserHistoryChanged.
    /// </summary>
    public class BrowseHistory : Component
    {
        //
        // Constructors
        //
        public BrowseHistory()
            : base()
        {
            mHistoryList = new LANDEFEN.UI.CustomControls.BindingList<AHistoryEntry>();
            mHistoryList.BindingListChanged += HistoryListChanged;
        }

        public BrowseHistory(System.ComponentModel.IContainer container)
            : this()
        {
            ThrowHelper.CheckArgumentNull(container, nameof(container));
            container.Add(this);
        }

        //
        // Methods
        //

        /// <summary>
        /// Is the backward stack empty
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return mHistoryList.Count == 0;
            }
        }

        public void AddHistory(AHistoryEntry entry)
        {
            ThrowHelper.CheckArgumentNull(entry, nameof(entry));

            // Entries pushed while GoBack is running are ignored, so navigation caused by undoing
            // a step does not refill the history.
            if (!mIsGoBack)
            {
                mHistoryList.Add(entry);
            }
        }

        public void GoBack()
        {
            if (mHistoryList.Count > 0)
            {
                // when do go back from here, the history management is NOT required anymore
                // So set a flag here to ignore subsequent history push (due to go back)
                mIsGoBack = true;
                try
                {
                    // The entry is popped before GoBack runs, so the change event fires while the flag
                    // is still set. The flag is reset even if entry.GoBack throws.
                    AHistoryEntry entry = Pop();
                    entry.GoBack();
                }
                finally
                {
                    // Reset the flag when go back is done
                    mIsGoBack = false;
                }
            }
        }

        #region Events

        /// <summary>
        /// History change event
        /// </summary>
        public event System.EventHandler<BrowserHistoryChangedEventArgs> BrowserHistoryChanged
        {
            add
            {
                Events.AddHandler(msBrowseHistoryChangedObject, value);
            }
            remove
            {
                Events.RemoveHandler(msBrowseHistoryChangedObject, value);
            }
        }

        #endregion // Events

        #region Dispose

        /// <summary>
        /// Entries that implement IDisposable are disposed whatever the value of disposing. The
        /// handler is detached first, so no change events fire during teardown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            mHistoryList.BindingListChanged -= HistoryListChanged;
            for (int i = 0; i < mHistoryList.Count; i++)
            {
                System.IDisposable disposable = mHistoryList[i] as System.IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion // Dispose

        // Event on history change
        protected virtual void OnBrowserHistoryChanged(BrowserHistoryChangedEventArgs args)
        {
            EventHandler<BrowserHistoryChangedEventArgs> handler =
                (EventHandler<BrowserHistoryChangedEventArgs>)Events[msBrowseHistoryChangedObject];

            if (handler != null)
            {
                handler(this, args);
            }
        }

        #region Private Methods
        private void HistoryListChanged(object sender, BindingListChangedEventArgs<AHistoryEntry> args)
        {
            switch (args.ListChangeType)
            {
                case BindingListChangeTypes.Appended:
                case BindingListChangeTypes.Removed:
                    OnBrowserHistoryChanged(new BrowserHistoryChangedEventArgs());
                    break;
                default:
                    // Only Add and Remove are expected. Any other list change, such as a clear or
                    // a replace, throws from inside the list's event.
                    throw new NotSupportedException("Unsupported browse history change type");
            }
        }

        /// <summary>
        /// Pop the history from the history stack.
        /// </summary>
        /// <returns></returns>
        private AHistoryEntry Pop()
        {
            if (mHistoryList.Count > 0)
            {
                AHistoryEntry entry = mHistoryList[mHistoryList.Count - 1];
                mHistoryList.RemoveAt(mHistoryList.Count - 1);
                return entry;
            }
            else
            {
                // GoBack checks Count first, so this throw is reached only when Pop is misused.
                throw new System.InvalidOperationException("Stack is empty");
            }
        }
        #endregion // Private Methods

        #region Data Members

        // Flag when going back to last item in the backward chain
        private bool mIsGoBack = false;
        // Event of history change
        private static readonly object msBrowseHistoryChangedObject = new object();

        // entries in the history stack
        private LANDEFEN.UI.CustomControls.BindingList<AHistoryEntry> mHistoryList;

        #endregion // Data Members
    }

    public class BrowserHistoryChangedEventArgs : System.EventArgs
    {
        public BrowserHistoryChangedEventArgs()
            : base()
        {
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ContentManagement
{
    /// <summary>
    /// Maintains a list SearchFilters for a given document.
    /// </summary>
    public class SearchFilterManager : IEnumerable<SearchFilter>, IOSupport, INamedObject, IHandleProvider
    {
        /// <summary>
        /// Data sources that fill each filter as it is added or inserted; ASearchFilterDataSource
        /// adds and removes itself here as documents are linked and unlinked.
        /// </summary>
        List<ASearchFilterDataSource> mDataSourceList;
        LANDEFEN.UI.CustomControls.BindingList<SearchFilter> mFiltersList;
        string mName;
        Handle mHandle;

        /// <summary>
        /// Constructs a new SearchFilterManager.
        /// </summary>
        protected internal SearchFilterManager()
        {
            mDataSourceList = new List<ASearchFilterDataSource>();
            mFiltersList = new LANDEFEN.UI.CustomControls.BindingList<SearchFilter>();
            // The changing handler is what rejects duplicate filters, so every new list built for
            // this manager must hook it again.
            mFiltersList.BindingListChanging += new BindingListChangingEventHandler<SearchFilter>(mFiltersList_BindingListChanging);
        }

        /// <summary>
        /// The number of <code>SearchFilter</code>s in this manager.
        /// </summary>
        public int Count
        {
            get
            {
                return mFiltersList.Count;
            }
        }

        /// <summary>
        /// The list of <code>ASearchFilterDataSource</code>s associated with
        /// this instance.
        /// </summary>
        public IList<ASearchFilterDataSource> DataSources
        {
            get
            {
                return mDataSourceList;
            }
        }

        /// <summary>
        /// Gets an <code>SearchFilter</code> at the specified index
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when index is not valid.</exception>
        public SearchFilter this[int index]
        {
            get
            {
                return mFiltersList[index];
            }
        }

        /// <summary>
        /// Raised when the list of managed <code>SearchFilter</code>s change.
        /// </summary>
        public event BindingListChangedEventHandler<SearchFilter> SearchFilterListChanged
        {
            add
            {
                mFiltersList.BindingListChanged += value;
            }
            remove
            {
                mFiltersList.BindingListChanged -= value;
            }
        }

        /// <summary>
        /// Returns an enumerator that enumerates the <code>SearchFilter</code>s
        /// in this manager.
        /// </summary>
        /// <returns></returns>
        public IEnumerator<SearchFilter> GetEnumerator()
        {
            return mFiltersList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return mFiltersList.GetEnumerator();
        }

        #region IHandleProvider Members
        Handle IHandleProvider.Handle
        {
            get
            {
                return mHandle;
            }
            set
            {
                mHandle = value;
            }
        }
        #endregion

        #region INamedObject Members
        string INamedObject.Name
        {
            get
            {
                return mName;
            }
            set
            {
                mName = value;
            }
        }
        #endregion

        #region IOSupport Members
        /// <summary>
        /// Replaces both lists instead of clearing them, so handlers attached to the old filter
        /// list through SearchFilterListChanged stay on that old list, and any data sources that
        /// were attached are dropped.
        /// </summary>
        void IOSupport.LoadObjectData(IOProvider info)
        {
            mName = info.GetString("Name");
            mHandle = (Handle)info.GetObject("Handle", typeof(Handle));

            mDataSourceList = new List<ASearchFilterDataSource>();
            mFiltersList = new LANDEFEN.UI.CustomControls.BindingList<SearchFilter>();
            // Hooked before the loop, so a saved filter equal to one already loaded is silently
            // skipped.
            mFiltersList.BindingListChanging += mFiltersList_BindingListChanging;

            // Items are read under keys "0" to Count-1, matching the densely renumbered keys
            // written by SaveObjectData.
            int filterCount = info.GetInt32("Count");

            for (int i = 0 ; i < filterCount ; i++)
            {
                // Loaded filters do not go through FillSearchFilter; they get filled later when a
                // data source links the document.
                mFiltersList.Add((SearchFilter)info.GetObject(i.ToString(), typeof(SearchFilter)));
            }
        }

        void IOSupport.SaveObjectData(IOProvider info)
        {
            info.AddString("Name", mName);
            info.AddObject("Handle", mHandle);

            // Count the number of non temporary filters.
            int numFilters = 0;
            foreach(SearchFilter filter in mFiltersList)
            {
                if (filter.TemporaryFilter == false)
                    numFilters++;
            }

            info.AddInt32("Count", numFilters);
            // Keys are renumbered densely: with filters [A, temp, B], A is saved as "0" and B as
            // "1", not "2".
            int index = 0;
            for(int i = 0; i < mFiltersList.Count; i++)
            {
                if (mFiltersList[i].TemporaryFilter == false) 
                {
                    info.AddObject(index.ToString(), mFiltersList[i]);
                    index++;
                }
            }
        }
        #endregion

        /// <summary>
        /// Looks up the manager stored in the document's custom objects under typename and creates
        /// and registers one if none is there.
        /// </summary>
        internal static SearchFilterManager GetManagerInternal(Document doc, string typename)
        {
            ThrowHelper.CheckArgumentNull(doc, "doc");
            ThrowHelper.CheckStringNullOrEmpty(typename, "typename");

            CustomObjectManager com = doc.CustomObjects;
            // With no custom object manager, a fresh, unregistered manager is returned, so filters
            // added to it are not kept with the document.
            if (com == null)
            {
                Core.CER.AddCDATA("Null doc.CustomObjects in GetManagerInternal");
                return new SearchFilterManager();
            }

            object obj = com.FindObject(typename);
            // An object found under this name that is not a SearchFilterManager is treated as
            // absent, and a new manager is added under the same name.
            SearchFilterManager sfm = obj as SearchFilterManager;
            if (sfm == null)
            {
                sfm = new SearchFilterManager();
                ((INamedObject)sfm).Name = typename;

                com.AddObject(sfm);
            }

            return sfm;
        }

        /// <summary>
        /// Adds a <code>SearchFilter</code> to this manager.
        /// </summary>
        /// <param name="filter"></param>
        /// <exception cref="ArgumentNullException">Thrown when filter is <code>null</code>.</exception>
        public void Add(SearchFilter filter)
        {
            ThrowHelper.CheckArgumentNull(filter, "filter");

            // Filled before it is added, so listeners of SearchFilterListChanged see a filter that
            // is already populated, and a filter later rejected as a duplicate has still been
            // filled.
            FillSearchFilter(filter);
            // The add is cancelled without an exception if an equal filter is already present.
            mFiltersList.Add(filter);
        }

        /// <summary>
        /// Removes a <code>SearchFilter</code> from this manager.
        /// </summary>
        /// <param name="filter"></param>
        /// <exception cref="ArgumentNullException">Thrown when filter is <code>null</code>.</exception>
        public void Remove(SearchFilter filter)
        {
            ThrowHelper.CheckArgumentNull(filter, "filter");

            mFiltersList.Remove(filter);
        }

        /// <summary>
        /// Removes the <code>SearchFilter</code> from this manager at the specified index.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when index is not valid.</exception>
        public void RemoveAt(int index)
        {
            // Checked here so a bad index gives an exception naming "index".
            if (index < 0 || index >= mFiltersList.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            mFiltersList.RemoveAt(index);
        }

        /// <summary>
        /// Finds the index of a <code>SearchFilter</code> in this manager.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public int IndexOf(SearchFilter filter)
        {
            return mFiltersList.IndexOf(filter);
        }

        /// <summary>
        /// Inserts a <code>SearchFilter</code> into this manager at the index specified.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="filter"></param>
        /// <exception cref="ArgumentNullException">Thrown when filter is <code>null</code>.</exception>
        public void Insert(int index, SearchFilter filter)
        {
            ThrowHelper.CheckArgumentNull(filter, "filter");

            FillSearchFilter(filter);
            mFiltersList.Insert(index, filter);
        }

        /// <summary>
        /// Swaps two <code>SearchFilter</code>s in this manager at the specified indexes.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when from or to is not a valid index.</exception>
        public void Swap(int from, int to)
        {
            ThrowHelper.CheckArgumentOutOfRangeT<SearchFilter>(mFiltersList, from, "from");
            ThrowHelper.CheckArgumentOutOfRangeT<SearchFilter>(mFiltersList, to, "To");

            mFiltersList.Swap(from, to);
        }

        /// <summary>
        /// Notifies this object of an external change in the list of styles available in the document.
        /// This changes should be raised only by a <code>StyleDataSourceChangeNotification</code>.
        /// </summary>
        /// <param name="notification"></param>
        public void NotifyChanges(StyleDataSourceChangeNotification notification)
        {
            // The cast in foreach throws InvalidCastException if this manager holds any filter
            // that is not a StyleSearchFilter, so call this only on the style manager.
            foreach(StyleSearchFilter filter in this)
            {
                filter.NotifyChanges(notification);
            }
        }

        /// <summary>
        /// Notifies this object of an external change in the list of block available in the document.
        /// This changes should be raised only by a <code>BlockDataSourceChangeNotification</code>.
        /// </summary>
        /// <param name="notification"></param>
        public void NotifyChanges(BlockDataSourceChangeNotification notification)
        {
            // Same as above: every filter here must be a BlockSearchFilter, or the cast throws.
            foreach(BlockSearchFilter filter in this)
            {
                filter.NotifyChanges(notification);
            }
        }

        /// <summary>
        /// Gets the <code>SearchFilterManger</code> used to store
        /// the block search filters for the given <code>Document</code>.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown when doc is <code>null</code>.</exception>
        public static SearchFilterManager GetBlockSearchFilterManager(Document doc)
        {
            return GetManagerInternal(doc, "BlockSearchFilterManager");
        }

        /// <summary>
        /// Gets the <code>SearchFilterManger</code> used to store
        /// the style search filters for the given <code>Document</code>.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Thrown when doc is <code>null</code>.</exception>
        public static SearchFilterManager GetStyleSearchFilterManager(Document doc)
        {
            return GetManagerInternal(doc, "StyleSearchFilterManager");
        }

        private void FillSearchFilter(SearchFilter filter)
        {
            foreach(ASearchFilterDataSource dataSource in mDataSourceList)
            {
                dataSource.FillSearchFilter(filter);
            }
        }

        private void FillSearchFilters(IEnumerable<SearchFilter> filters)
        {
            foreach(ASearchFilterDataSource dataSource in mDataSourceList)
            {
                dataSource.FillSearchFilters(filters);
            }
        }

        /// <summary>
        /// Rejects the whole insert or add if any affected item equals a filter already present,
        /// judged by Equals and not by reference.
        /// </summary>
        void mFiltersList_BindingListChanging(object sender, BindingListChangingEventArgs<SearchFilter> args)
        {
            if (args.ListChangeType == BindingListChangeTypes.Inserted ||
                args.ListChangeType == BindingListChangeTypes.Appended)
            {
                // Can't allow duplicate search filters.
                foreach(SearchFilter filter in args.AffectedItems)
                {
                    // Compares only against existing items, so duplicates within one batch of
                    // affected items are not caught here.
                    int i = mFiltersList.FindIndex(aFilter => filter.Equals(aFilter));

                    if (i >= 0)
                    {
                        // A cancelled change leaves the list untouched and raises no exception for
                        // the caller.
                        args.Cancelled = true;
                        break;
                    }
                }
            }
        }
    }
}

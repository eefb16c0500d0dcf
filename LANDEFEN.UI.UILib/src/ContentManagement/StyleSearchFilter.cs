/*
 * Keeps a live result list of style metadata that match the inherited SearchFilter, updated step
 * by step as notifications arrive at NotifyChanges. The three change handlers are protected
 * virtual, so a derived filter can replace how Added, Removed or Changed notices edit Data. The
 * class adds an IncludeBlockStyles flag, and its Equals extends the inherited comparison with that
 * flag and TemporaryFilter.
 */
using System;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.UI.UILib.ContentManagement.FilterPredicate;
using System.Collections.Generic;

namespace LANDEFEN.UI.UILib.ContentManagement
{
    /// <summary>
    /// StyleFilter class defines a filter to include a set of styles.
    /// </summary>
    public class StyleSearchFilter : SearchFilter
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public StyleSearchFilter()
        {
        }

        public StyleSearchFilter(AFilterPredicate filterExpr)
            : base(filterExpr)
        {
        }

        public StyleSearchFilter(AFilterPredicate filterExpr, string name)
            : base(filterExpr, name)
        {
        }

        /// <summary>
        /// Gets or sets whether block styles (styles from blocks) are included in this filter.
        /// </summary>
        public bool IncludeBlockStyles
        {
            get { return mIncludeBlockStyles; }
            set { mIncludeBlockStyles = value; }
        }

        /// <summary>
        /// Gets the seach results.
        /// </summary>
        public MetadataCollection<IStyleMetadata> Data
        {
            get
            {
                // The collection is created on first access, so the handlers always have a
                // collection to search.
                if (mDataCollection == null)
                {
                    mDataCollection = new StyleMetadataCollection();
                }
                return mDataCollection;
            }
        }

        /// <summary>
        /// Notifies this filter that the data source is changed, source data may be changed
        /// by external object. Fires this method to refresh search result.
        /// </summary>
        public void NotifyChanges(DataSourceChangeNotification<IStyleMetadata> notification)
        {
            // Notices of any other ChangeType are ignored.
            if (notification.ChangeType == DataSourceChangeType.Added)
            {
                OnDataAdded(notification);
            }
            else if (notification.ChangeType == DataSourceChangeType.Removed)
            {
                OnDataRemoved(notification);
            }
            else if (notification.ChangeType == DataSourceChangeType.Changed)
            {
                OnDataChanged(notification);
            }
        }

        protected virtual void OnDataAdded(DataSourceChangeNotification<IStyleMetadata> notification)
        {
            // Objects already in Data or rejected by IncludeObject are skipped. The rest are
            // appended together with AddRange after the loop.
            List<IStyleMetadata> added = new List<IStyleMetadata>();
            foreach (IStyleMetadata data in notification.AffectObjects)
            {
                if (Data.IndexOf(data) < 0 && IncludeObject(data))
                {
                    added.Add(data);
                }
            }

            Data.AddRange(added);
        }

        /// <summary>
        /// An object is removed whenever it is present, whether or not it still matches; absent
        /// ones are skipped.
        /// </summary>
        protected virtual void OnDataRemoved(DataSourceChangeNotification<IStyleMetadata> notification)
        {
            foreach (IStyleMetadata data in notification.AffectObjects)
            {
                int index = Data.IndexOf(data);
                if (index >= 0)
                {
                    Data.RemoveAt(index);
                }
            }
        }

        protected virtual void OnDataChanged(DataSourceChangeNotification<IStyleMetadata> notification)
        {
            foreach (IStyleMetadata data in notification.AffectObjects)
            {
                int index = Data.IndexOf(data);

                // A changed object is tested again. It joins Data if it now matches and was
                // missing, and it leaves Data if it was present but no longer matches.
                if (IncludeObject(data))
                {
                    if (index < 0)
                        Data.Add(data);
                }
                else
                {
                    if (index >= 0)
                    {
                        Data.RemoveAt(index);
                    }
                }
            }
        }

        public override bool Equals(AFilterPredicate other)
        {
            // The inherited result (same runtime type and equal expressions) is combined below
            // with the two flags. For null or any other filter type, the cast gives null and the
            // method returns false.
            bool equal = base.Equals(other);

            StyleSearchFilter styleFilter = other as StyleSearchFilter;
            if (styleFilter == null)
                return false;

            // Example: two style filters with equal expressions, one with IncludeBlockStyles true
            // and one with it false, compare unequal.
            equal = equal
                    && (this.IncludeBlockStyles == styleFilter.IncludeBlockStyles)
                    && (this.TemporaryFilter == styleFilter.TemporaryFilter);           

            return equal;
        }

        private bool mIncludeBlockStyles;
        private MetadataCollection<IStyleMetadata> mDataCollection;
    }
}

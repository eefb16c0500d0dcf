/*
 * Keeps a live result list of block metadata that match the filter inherited from SearchFilter.
 * Callers push DataSourceChangeNotification objects into NotifyChanges, which routes Added,
 * Removed and Changed notices to the private handlers. Each handler edits the lazily created Data
 * collection in place rather than running a full search again. Membership is tested through
 * IncludeObject, so a filter with no expression accepts every object.
 */
using System;
using LANDEFEN.UI.UILib.ContentManagement.FilterPredicate;
using LANDEFEN.CoreApi.SceneGraph;
using System.Collections.Generic;

namespace LANDEFEN.UI.UILib.ContentManagement
{
    /// <summary>
    /// Represents a block search filter.
    /// </summary>
    public sealed class BlockSearchFilter : SearchFilter
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BlockSearchFilter()
        {
        }

        public BlockSearchFilter(AFilterPredicate filterExpr)
            : base(filterExpr)
        {
        }

        public BlockSearchFilter(AFilterPredicate filterExpr, string name)
            : base(filterExpr, name)
        {
        }

        /// <summary>
        /// Gets the search result.
        /// </summary>
        public MetadataCollection<IBlockMetadata> Data
        {
            get
            {
                // The collection is created on first access, so Data never returns null and the
                // handlers can call IndexOf on it before any result exists.
                if (mDataCollection == null)
                {
                    mDataCollection = new BlockMetadataCollection();
                }
                return mDataCollection;
            }
        }

        /// <summary>
        /// Notifies this filter that the data source is changed, source data may be changed
        /// by external object. Fires this method to refresh search result.
        /// </summary>
        public void NotifyChanges(DataSourceChangeNotification<IBlockMetadata> notification)
        {
            // Any ChangeType other than Added, Removed or Changed leaves Data untouched.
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

        private void OnDataAdded(DataSourceChangeNotification<IBlockMetadata> notification)
        {
            // Matches are gathered first and appended with one AddRange call. An object already in
            // Data is skipped, so a repeated Added notice does not add it twice.
            List<IBlockMetadata> added = new List<IBlockMetadata>();
            foreach (IBlockMetadata data in notification.AffectObjects)
            {
                if (Data.IndexOf(data) < 0 && IncludeObject(data))
                {
                    added.Add(data);
                }
            }

            Data.AddRange(added);
        }

        private void OnDataRemoved(DataSourceChangeNotification<IBlockMetadata> notification)
        {
            // Removal does not consult the filter: an object present in Data is dropped, and one
            // that is absent is ignored.
            foreach (IBlockMetadata data in notification.AffectObjects)
            {
                int index = Data.IndexOf(data);
                if (index >= 0)
                {
                    Data.RemoveAt(index);
                }
            }
        }

        private void OnDataChanged(DataSourceChangeNotification<IBlockMetadata> notification)
        {
            foreach (IBlockMetadata data in notification.AffectObjects)
            {
                int index = Data.IndexOf(data);

                // The object is tested again after its change. A match missing from Data is added,
                // and a present object that no longer matches is removed. In every other case
                // nothing happens.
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

        private MetadataCollection<IBlockMetadata> mDataCollection;
    }
}

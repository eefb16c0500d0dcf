using System.Collections.Generic;
using System.Linq;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib.ContentManagement
{
    /// <summary>
    /// Abstract data source class representing an object that fills in a search filter.
    /// </summary>
    public abstract class ASearchFilterDataSource
    {
        /// <summary>
        /// Constructs a new ASearchFilterDataSource.
        /// </summary>
        public ASearchFilterDataSource()
        {
            Core.UIContextManager.UIContextChangedEvent += new UIContextChangedHandler(UIContextManager_UIContextChangedEvent);
        }

        /// <summary>
        /// Updates the given <code>SearchFilter</code> for the purposes of all
        /// <code>SearchFilter</code> object maintained by this class.  This class
        /// must listen for changes to the <code>SearchFilter</code> and update them.
        /// </summary>
        /// <param name="filter">The <code>SearchFilter</code> to fill.</param>
        public void FillSearchFilter(SearchFilter filter)
        {
            // Wraps the one filter in an array so subclasses implement only the batch form.
            FillSearchFilters(new SearchFilter[] { filter });
        }

        /// <summary>
        /// Updates the given <code>SearchFilter</code>s for the purposes of all
        /// <code>SearchFilter</code> object maintained by this class.  This class
        /// must listen for changes to the <code>SearchFilter</code> and update them.
        /// </summary>
        /// <param name="filters">The <code>SearchFilter</code>s to fill.</param>
        public abstract void FillSearchFilters(IEnumerable<SearchFilter> filters);

        /// <summary>
        /// Subclasses must override this method to provide the <code>SearchFilterManager</code>
        /// that they will update.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        protected abstract SearchFilterManager GetTargetSearchFilterManager(Document doc);

        /// <summary>
        /// Called when a new document is set in the system.
        /// Subclasses may override this method to deal with a newly
        /// set Document.  They should always call the base class's implementation
        /// of this method to ensure this class is correctly hooked up to all the
        /// <code>SearchFilter</code> instances in the new document.
        /// </summary>
        /// <param name="doc">The new document.</param>
        protected virtual void LinkDocument(Document doc)
        {
            // Set up filters for the current document
            SearchFilterManager searchFilterManager = GetTargetSearchFilterManager(doc);

            if (searchFilterManager != null)
            {
                // Populate filters with exisiting data
                searchFilterManager.DataSources.Add(this);
                // Nothing to fill in an empty manager.
                if (searchFilterManager.Count > 0)
                {
                    FillSearchFilters(searchFilterManager);
                }
            }
        }

        /// <summary>
        /// This method must be called before setting a new document, or else
        /// references to this class will be improperly maintained in the previous
        /// document.
        /// </summary>
        /// <param name="oldDoc">The document to unlink.</param>
        protected virtual void UnlinkDocument(Document oldDoc)
        {
            // Unhook from filters for last document
            SearchFilterManager searchFilterManager = GetTargetSearchFilterManager(oldDoc);

            if (searchFilterManager != null)
            {
                searchFilterManager.DataSources.Remove(this);
            }
        }

        /// <summary>
        /// Links on context creation; on destruction, unlinks the previous document if no document
        /// is left, or otherwise links the one that is now active.
        /// </summary>
        void UIContextManager_UIContextChangedEvent(object source, UIContextChangedEventArgs args)
        {
            if (args.Reason == UIContextChangedReason.Created &&
                Core.ActiveUIContext.Document != null)
            {
                LinkDocument(Core.ActiveUIContext.Document);
            }

            if (args.Reason == UIContextChangedReason.Destroyed)
            {
                if (Core.ActiveUIContext.Document == null &&
                    args.PreviousDocument != null)
                {
                    UnlinkDocument(args.PreviousDocument);
                }
                else if (Core.ActiveUIContext.Document != null)
                {
                    // Another context is still active, so this links its document, and the
                    // destroyed context's document is not unlinked on this path.
                    LinkDocument(Core.ActiveUIContext.Document);
                }
            }
        }
    }
}

/*
 * Raises one StyleCollectionChanged event whenever an item is added to, removed from, moved in or
 * cleared from the saved or unsaved appearance style collection of the active document. It
 * subscribes to UI context changes. After each change it detaches from the old document's two
 * collections and attaches to the new document's, if there is one. The constructor attaches to the
 * document already active, and Dispose must be called to detach from the context manager and the
 * collections.
 */
using System;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.CoreApi.Appearances;

namespace LANDEFEN.UI.UILib
{
    public class DocumentStyleCollectionMonitor : IDisposable
    {
        public DocumentStyleCollectionMonitor()
        {
            LANDEFEN.CoreApi.Core.UIContextManager.UIContextChangedEvent += new UIContextChangedHandler(UIContextManagerUIContextChangedEventHandler);

            if (LANDEFEN.CoreApi.Core.ActiveUIContext != null && LANDEFEN.CoreApi.Core.ActiveUIContext.Document != null)
            {
                HookUpStyleCollectionChangedEvent(LANDEFEN.CoreApi.Core.ActiveUIContext.Document);
            }
        }

        public event AppearanceCollectionChangeHandler StyleCollectionChanged;

        #region IDisposable Members
        public void Dispose()
        {
            // A new delegate for the same method and target removes the one added in the
            // constructor.
            LANDEFEN.CoreApi.Core.UIContextManager.UIContextChangedEvent -= new UIContextChangedHandler(UIContextManagerUIContextChangedEventHandler);
            UnHookUpStyleCollectionChangedEvent();
        }
        #endregion

        private void UIContextManagerUIContextChangedEventHandler(Object source, UIContextChangedEventArgs args)
        {
            // Other reasons are ignored, so the collections are switched only once the new context
            // is in place.
            if (args.Reason == UIContextChangedReason.AfterChangeReason)
            {
                // Detaching first keeps the handlers attached to at most one document's
                // collections at a time. If the new context has no document, the monitor stays
                // detached.
                UnHookUpStyleCollectionChangedEvent();

                 if (args.NewUIContext != null && args.NewUIContext.Document != null)
                 {
                    HookUpStyleCollectionChangedEvent(args.NewUIContext.Document);
                 }
            }
        }

        private void HookUpStyleCollectionChangedEvent(Document document)
        {
            // The collection objects are kept in fields so the very same instances can be
            // unsubscribed later.
            mSavedStyleCollection = StyleManager.MakeCollection(document, AppearanceStyleCollectionIDs.kSaved);
            mSavedStyleCollection.Changed += new AppearanceCollectionChangeHandler(SavedStyleCollectionChangedHandler);

            mUnSavedStyleCollection = StyleManager.MakeCollection(document, AppearanceStyleCollectionIDs.kUnsaved);
            mUnSavedStyleCollection.Changed += new AppearanceCollectionChangeHandler(UnSavedStyleCollectionChangedHandler);
        }

        private void UnHookUpStyleCollectionChangedEvent()
        {
            // Each field is checked and reset to null, so calling this again, or when nothing is
            // attached, has no effect.
            if (mSavedStyleCollection != null)
            {
                mSavedStyleCollection.Changed -= new AppearanceCollectionChangeHandler(SavedStyleCollectionChangedHandler);
                mSavedStyleCollection = null;
            }

            if (mUnSavedStyleCollection != null)
            {
                mUnSavedStyleCollection.Changed -= new AppearanceCollectionChangeHandler(UnSavedStyleCollectionChangedHandler);
                mUnSavedStyleCollection = null;
            }
        }

        private void SavedStyleCollectionChangedHandler(object sender, AppearanceCollectionChangeEventArgs args)
        {
            // Change types other than these four are not forwarded.
            if (args.Type == AppearanceCollectionChangeEventArgs.ChangeType.AddReason ||
                args.Type == AppearanceCollectionChangeEventArgs.ChangeType.RemoveReason ||
                args.Type == AppearanceCollectionChangeEventArgs.ChangeType.ClearReason ||
                args.Type == AppearanceCollectionChangeEventArgs.ChangeType.MoveReason)
            {
                // The original sender is passed on, so subscribers can tell the saved collection
                // from the unsaved one.
                OnStyleCollectionChanged(sender, args);
            }
        }

        private void UnSavedStyleCollectionChangedHandler(object sender, AppearanceCollectionChangeEventArgs args)
        {
            if (args.Type == AppearanceCollectionChangeEventArgs.ChangeType.AddReason ||
                args.Type == AppearanceCollectionChangeEventArgs.ChangeType.RemoveReason ||
                args.Type == AppearanceCollectionChangeEventArgs.ChangeType.ClearReason ||
                args.Type == AppearanceCollectionChangeEventArgs.ChangeType.MoveReason)
            {
                OnStyleCollectionChanged(sender, args);
            }
        }

        private void OnStyleCollectionChanged(object sender, AppearanceCollectionChangeEventArgs args)
        {
            // The event is null while nobody subscribes.
            if (this.StyleCollectionChanged != null)
            {
                this.StyleCollectionChanged(sender, args);
            }
        }

        /// <summary>
        /// Both fields are null while no document is attached.
        /// </summary>
        private IAppearanceStyleCollection mSavedStyleCollection;
        private IAppearanceStyleCollection mUnSavedStyleCollection; 
    }
}

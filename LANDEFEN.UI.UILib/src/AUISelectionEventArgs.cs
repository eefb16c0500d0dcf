using System;
using System.ComponentModel;
using LANDEFEN.UI.CustomControls.CommonListView;

namespace LANDEFEN.UI.UILib
{
    #region Arg, Delegate, Interface...

    /// <summary>Arg of the UISelectionChanged event.</summary>
	public abstract class AUISelectionEventArgs : EventArgs
	{
        /// <summary>The model provided.</summary>
		public abstract IIndexedCollection Selection { get; }
	}

    #endregion

    /// <summary>UIEventsManager</summary>
    /// <description>This is a container for events generating by UI</description> 
    /// <seealso cref="EventHandlerList">Event container implements by system</seealso> 

    public class UIEventsManager
    {
        #region Consts

        /// <summary>
        /// One static list is shared by the whole process; handlers stay registered until removed,
        /// which keeps their targets alive.
        /// </summary>
        private static EventHandlerList mEventHandlers = new EventHandlerList();

        #endregion

        #region Methods

        #region UISelectionChangedHandler

        /// <summary>Add a event handler for UISelectionChanged eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <example>
        /// UIEventsManager.AddHandler(UIEventIDs.UISelectionChanged, EventHandlerA);
        /// UIEventsManager.AddHandler(UIEventIDs.UISelectionChanged, EventHandlerB);
        /// </example>
        /// <seealso cref="UISelectionChangedHandler">UISelectionChangedHandler</seealso>
        public static void AddHandler(string eventID, UISelectionChangedHandler handler)
        {
            // Handlers are keyed by the event ID string. EventHandlerList compares keys by
            // reference, so two equal strings that are different instances do not share an entry
            // unless they are the same object, as literals or constants are.
            mEventHandlers.AddHandler(eventID, handler);
        }

        /// <summary>remove an event handler for UISelectionChanged eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>

        /// <seealso cref="UISelectionChangedHandler">UISelectionChangedHandler</seealso>
        public static void RemoveHandler(string eventID, UISelectionChangedHandler handler)
        {
            mEventHandlers.RemoveHandler(eventID, handler);
        }

        #endregion

        #region EventHandler  

        /// <summary>Add a event handler for EventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <example>
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerA);
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerB);
        /// </example>
        public static void AddHandler(string eventID, EventHandler handler)
        {
            // Combines with any handler already stored under this ID. Adding a delegate of a
            // different type under the same ID makes Delegate.Combine throw.
            mEventHandlers.AddHandler(eventID, handler);
        }

        /// <summary>remove an event handler for EventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        public static void RemoveHandler(string eventID, EventHandler handler)
        {
            // Removing a handler that was never added has no effect.
            mEventHandlers.RemoveHandler(eventID, handler);
        }

        #endregion

        #region TriggerEvent

        /// <summary>Trigger an event and invoke corresponding event handlers</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <param name="sender">this object</param>
        /// <param name="e">arguments include information for event handlers</param>

        /// <seealso cref="AUISelectionEventArgs">AUISelectionEventArgs</seealso>
        public static void TriggerEvent(string eventID, object sender, AUISelectionEventArgs e)
        {
            // The cast throws InvalidCastException if this ID was registered with a different
            // delegate type. Each ID must be used with only one handler type.
            UISelectionChangedHandler handler = (UISelectionChangedHandler)mEventHandlers[eventID];
            // Triggering an ID with no subscribers is a no-op.
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>Trigger an event and invoke corresponding event handlers</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <param name="sender">this object</param>
        /// <param name="e">arguments include information for event handlers</param>
        public static void TriggerEvent(string eventID, object sender, EventArgs e)
        {
            // The overload is chosen by the static type of the argument, so an
            // AUISelectionEventArgs typed as EventArgs lands here and its cast can fail.
            EventHandler handler = (EventHandler)mEventHandlers[eventID];
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #region ChangeViewOptionsEvent

        /// <summary>Add a event handler for ChangeViewOptionsEventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <example>
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerA);
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerB);
        /// </example>
        /// <seealso cref="ViewOptionsChangedEventArgs">ViewOptionsChangedEventArgs</seealso>
        public static void AddHandler(string eventID, EventHandler<ViewOptionsChangedEventArgs> e)
        {
            mEventHandlers.AddHandler(eventID, e);
        }

        /// <summary>remove an event handler for ChangeViewOptionsEventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>

        /// <seealso cref="ViewOptionsChangedEventArgs">ViewOptionsChangedEventArgs</seealso>
        public static void RemoveHandler(string eventID, EventHandler<ViewOptionsChangedEventArgs> e)
        {
            mEventHandlers.RemoveHandler(eventID, e);
        }

        /// <summary>Trigger an event and invoke corresponding event handlers</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <param name="sender">this object</param>
        /// <param name="e">arguments include information for event handlers</param>

        /// <seealso cref="ViewOptionsChangedEventArgs">ViewOptionsChangedEventArgs</seealso>
        public static void TriggerEvent(string eventID, object sender, ViewOptionsChangedEventArgs e)
        {
            // Callers such as AContentUI pass a cloned options object, so handlers receive their
            // own copy.
            EventHandler<ViewOptionsChangedEventArgs> handler = (EventHandler<ViewOptionsChangedEventArgs>)mEventHandlers[eventID];
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #region SetActivePageEventHandler 

        /// <summary>Add a event handler for SetActivePageEventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <example>
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerA);
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerB);
        /// </example>
        /// <seealso cref="ContentManagement.SetActivePageEventArgs">SetActivePageEventArgs</seealso>
        public static void AddHandler(string eventID, EventHandler<ContentManagement.SetActivePageEventArgs> e)
        {
            mEventHandlers.AddHandler(eventID, e);
        }

        /// <summary>remove an event handler for SetActivePageEventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>

        /// <seealso cref="ContentManagement.SetActivePageEventArgs">SetActivePageEventArgs</seealso>
        public static void RemoveHandler(string eventID, EventHandler<ContentManagement.SetActivePageEventArgs> e)
        {
            mEventHandlers.RemoveHandler(eventID, e);
        }

        /// <summary>Trigger an event and invoke corresponding event handlers</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <param name="sender">this object</param>
        /// <param name="e">arguments include information for event handlers</param>

        /// <seealso cref="ContentManagement.SetActivePageEventArgs">SetActivePageEventArgs</seealso>
        public static void TriggerEvent(string eventID, object sender, ContentManagement.SetActivePageEventArgs e)
        {
            EventHandler<ContentManagement.SetActivePageEventArgs> handler = (EventHandler<ContentManagement.SetActivePageEventArgs>)mEventHandlers[eventID];
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion
        #region SelectItemsEventHandler

        /// <summary>Add a event handler for SelectItemsEventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <example>
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerA);
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerB);
        /// </example>
        public static void AddHandler<T>(string eventID, EventHandler<ContentManagement.SelectItemsEventArgs<T>> e)
        {
            mEventHandlers.AddHandler(eventID, e);
        }

        /// <summary>remove an event handler for SelectItemsEventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        public static void RemoveHandler<T>(string eventID, EventHandler<ContentManagement.SelectItemsEventArgs<T>> e)
        {
            mEventHandlers.RemoveHandler(eventID, e);
        }

        /// <summary>Trigger an event and invoke corresponding event handlers</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <param name="sender">this object</param>
        /// <param name="e">arguments include information for event handlers</param>
        public static void TriggerEvent<T>(string eventID, object sender, ContentManagement.SelectItemsEventArgs<T> e)
        {
            // Each T gives a different delegate type, so one ID must always be used with the same
            // T.
            EventHandler<ContentManagement.SelectItemsEventArgs<T>> handler = (EventHandler<ContentManagement.SelectItemsEventArgs<T>>)mEventHandlers[eventID];
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #region ActivateUIEventHandler

        /// <summary>Add a event handler for ActivateUIEventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <example>
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerA);
        /// UIEventsManager.AddHandler(UIEventIDs.XXX, EventHandlerB);
        /// </example>
        /// <seealso cref="ContentManagement.ActivateUIEventHandler">ActivateUIEventHandler</seealso>
        public static void AddHandler(string eventID, ContentManagement.ActivateUIEventHandler handler)
        {
            mEventHandlers.AddHandler(eventID, handler);
        }

        /// <summary>remove an event handler for ActivateUIEventHandler eventID</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>

        /// <seealso cref="ContentManagement.ActivateUIEventHandler">ActivateUIEventHandler</seealso>
        public static void RemoveHandler(string eventID, ContentManagement.ActivateUIEventHandler handler)
        {
            mEventHandlers.RemoveHandler(eventID, handler);
        }

        /// <summary>Trigger an event and invoke corresponding event handlers</summary>
        /// <param name="eventID">*use UIEventIDs consts if possible</param>
        /// <param name="sender">this object</param>
        /// <param name="e">arguments include information for event handlers</param>

        /// <seealso cref="ContentManagement.ActivateUIEventArgs">ActivateUIEventArgs</seealso>
        public static void TriggerEvent(string eventID, object sender, ContentManagement.ActivateUIEventArgs e)
        {
            // The cast is to the ActivateUIEventHandler delegate type, so the ID must have been
            // registered through the matching AddHandler.
            ContentManagement.ActivateUIEventHandler handler = (ContentManagement.ActivateUIEventHandler)mEventHandlers[eventID];
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #endregion
    }
}

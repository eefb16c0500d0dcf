using System;
using System.Collections.Generic;
using System.ComponentModel;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.GeomTypes.Text;

namespace LANDEFEN.UI.UILib.ElementPropertyManager
{
    /// <summary>
    /// A base object property class that can be used in the object property manager
    /// </summary>
    public abstract class AElementProperty : IClassDescProvider, IWidgetDescriptor, IComparable<AElementProperty>, IDisposable
    {
        #region #### PRIVATE ####
        private string mUIName; // Name that will appear in UI
        private Type mPropertyType; // .NET type of data managed by this property
        private int mID; // ID to identify the property
        private int mUIPriority; // Priority of this element property in property UI
        private String mCategory; // Category this element property belongs to
        private bool mIsReadOnly; // Is this element property read only?
        /// <summary>
        /// Set by the owner of the property; nothing in this class computes it from the related
        /// objects.
        /// </summary>
        private bool mIsVaries; // Is this element property varies between multi-selects
        private List<Object> mRelatedObjects;
        /// <summary>
        /// Only SuspendUpdate and ResumeUpdate change this flag, and it is a plain bool, so nested
        /// suspend calls do not stack: one resume ends every suspension.
        /// </summary>
        private bool mIgnoreChanged = false;
        /// <summary>
        /// Handlers are stored by key in this list, not in a field-backed event, so adding further
        /// events later costs no extra field per instance.
        /// </summary>
        private EventHandlerList mEvents;
        /// <summary>
        /// Key of the ValueChanged event in the event handler list.
        /// </summary>
        private static readonly object msValueChangedEvent = new object();
        #endregion
        #region #### PROTECTED ####
        /// <summary>
        /// Whether updates are currently suspended.
        /// </summary>
        /// <value></value>
        protected bool IgnoreChanged
        {
            // Derived classes are expected to check this before firing change notifications; the
            // base class itself never reads it.
            get { return mIgnoreChanged; }
        }
        #endregion
        #region #### PUBLIC ####
        /// <summary>
        /// Who I am.
        /// </summary>
        /// <value></value>
        public abstract LANDEFEN.CoreApi.ClassDesc ClassDesc { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AElementProperty()
        {
            // Created eagerly, so adding, removing and firing ValueChanged never meet a null list.
            mEvents = new EventHandlerList();
        }

        #region IElementProperty Members

        /// <summary>
        /// The name that will appear in the UI
        /// </summary>
        public string UIName
        {
            get { return mUIName; }
            set { mUIName = value; }
        }

        /// <summary>
        /// Ids must be unique among all property instances.
        /// This provides access and the ability to synchronize
        /// all instances of the same property ID as when the
        /// selection set is changed.
        /// </summary>
        public int ID
        {
            get { return mID; }
            set { mID = value; }
        }

        /// <summary>
        /// The category this property belongs to.
        /// </summary>
        public String Category
        {
            get { return mCategory; }
            set { mCategory = value; }
        }

        /// <summary>
        /// The priority of this element property which determines the order in
        /// which properties are displayed within a category.
        /// </summary>
        public int UIPriority
        {
            get { return mUIPriority; }
            set { mUIPriority = value; }
        }

        /// <summary>
        /// The underlying .NET property type supported by this element property.
        /// </summary>
        public Type PropertyType
        {
            get { return mPropertyType; }
            set { mPropertyType = value; }
        }

        /// <summary>
        /// Whether or not this property can be modified.
        /// </summary>
        /// <value></value>
        public bool IsReadOnly
        {
            get { return mIsReadOnly; }
            set { mIsReadOnly = value; }
        }

        /// <summary>
        /// Indicates whether this property varies amongst a multi-selection set.
        /// </summary>
        /// <value></value>
        public bool IsVaries
        {
            get { return mIsVaries; }
            set { mIsVaries = value; }
        }

        /// <summary>
        /// The value of the property.
        /// </summary>
        public virtual object Value
        {
            // The base stores no value: get returns null and set discards its argument until a
            // subclass overrides them.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Assigning a list here also runs SetRelatedObjects with the same reference, so subclasses
        /// see every new selection as it is assigned, including null.
        /// </summary>
        public List<object> RelatedObjects
        {
            get { return mRelatedObjects; }
            set
            {
                mRelatedObjects = value;
                // Runs after the field is stored, so an override can already read RelatedObjects.
                SetRelatedObjects(value);
            }
        }

        /// <summary>
        /// The value that the property was initially set to when a multi-select
        /// object selection is made. The IsVaries member should be used in
        /// conjunction with this member to indicate if any value modifications
        /// have been made to the property.
        /// </summary>
        /// <value></value>
        public virtual object InitialValue
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// A list of available values to set the value to. For instance,
        /// a line type property element might want to supply a list of
        /// line types available for assigning to the property.
        /// </summary>
        public virtual List<object> AvailableValues
        {
            get { return null; }
            set { }
        }
        /// <summary>
        /// A default value is a hardcoded value since some properties
        /// may default to values that originate elsewhere like those
        /// from preference data, or some other level of the DB...
        /// </summary>
        public virtual object DefaultValue
        {
            get { return null; }
            set { }
        }
        /// <summary>
        /// A convenient method to get the value of this property based
        /// upon a list of objects.
        /// </summary>
        /// <param name="nodeList"></param>
        /// <returns></returns>
        public virtual object GetValue(List<Object> nodeList)
        {
            // A null result here means "not supported" in the base, not "no value"; callers cannot
            // tell the two apart unless a subclass overrides this.
            return null;
        }

        public virtual List<object> GetAvailableValues(List<object> nodeList)
        {
            return null;
        }

        public virtual void SetValue(object value, List<object> nodeList)
        {
        }

        #endregion

        /// <summary>
        /// Informs the property subsystem to not update values during intervals
        /// when many values may need to be changed in the element property for
        /// performance reasons or design decisions/implementation.
        /// </summary>
        public void SuspendUpdate()
        {
            mIgnoreChanged = true;
        }

        /// <summary>
        /// Returns the class to normal mode.
        /// </summary>
        public void ResumeUpdate()
        {
            // Calling this without an earlier SuspendUpdate throws, so every resume must be paired
            // with exactly one suspend.
            if (mIgnoreChanged)
            {
                mIgnoreChanged = false;
                return;
            }
            throw new Exception("ResumeUpdate must call after SuspendUpdate.");
        }

        /// <summary>
        /// Handler for the value changed event.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { mEvents.AddHandler(msValueChangedEvent, value); }
            remove { mEvents.RemoveHandler(msValueChangedEvent, value); }
        }

        /// <summary>
        /// For private use only. Notification of the value change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnValueChanged(object sender, EventArgs e)
        {
            // Fire the handler
            EventHandler eh = mEvents[msValueChangedEvent] as EventHandler;
            if (eh != null)
            {
                // The sender is passed through unchanged, so handlers may receive an object other
                // than this property.
                eh(sender, e);
            }
        }

        /// <summary>
        /// Produce a notification of the value changing.
        /// </summary>
        public void UpdateUI()
        {
            // Fires even while updates are suspended, because the IgnoreChanged flag is not
            // checked here.
            OnValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Inform the element property of its associated objects
        /// </summary>
        /// <param name="selectedobject">Associated object</param>
        protected virtual void SetRelatedObjects( List<Object> selectedobject )
        {
        }

        /// <summary>
        /// For private use only. Scans a selection set for entity types.
        /// </summary>
        /// <param name="selectionSet"></param>
        /// <returns></returns>
        public static SelectionTypes GetSelectionType(ISelectionSet selectionSet)
        {
            // Gather information about the multi-select set
            SelectionTypes selectionType = SelectionTypes.NoEntity;
            // The cast inside foreach throws InvalidCastException if the set contains anything
            // that is not an AEntityNode. An empty set returns NoEntity.
            foreach (AEntityNode sceneGraphNode in selectionSet)
            {
                TextEntity textEntity = sceneGraphNode as TextEntity;
                if (textEntity != null)
                {
                    // Flags are OR-ed together, so a mixed selection reports every kind it
                    // contains; text is tested before the image check.
                    selectionType |= SelectionTypes.ContainsText;
                }
                else if (sceneGraphNode.IsImage)
                {
                    selectionType |= SelectionTypes.ContainsImageEntity;
                }
                else
                {
                    BlockRef blockRef = sceneGraphNode as BlockRef;
                    if (blockRef != null)
                    {
                        // A block reference is classed only by whether its definition holds
                        // images; its own style override is never looked at.
                        if (blockRef.BlockDefinition.HasImages)
                        {
                            selectionType |= SelectionTypes.ContainsImageBlock;
                        }
                        else
                        {
                            selectionType |= SelectionTypes.ContainsNoneImageBlock;
                        }
                    }
                    else if (sceneGraphNode.InternalStyle != null)
                    {
                        selectionType |= SelectionTypes.ContainsStyleOverrideEntities;
                    }
                    else
                    {
                        selectionType |= SelectionTypes.ContainsByLayerStylelEntity;
                    }
                }
            }
            return selectionType;
        }

        /// <summary>
        /// Gets a textual name that is appropriate for this property type.
        /// </summary>
        /// <param name="target">The target for which the name is requested.</param>
        /// <returns>The element name</returns>
        public virtual string GetName(object target) {
            AElementProperty elemProp = target as AElementProperty;
            if (elemProp != null) {
                // Returns the name of the target's runtime type, not this instance's UIName. Any
                // target that is not an element property yields null.
                return elemProp.GetType().Name;
            }
            return null;
        }

        /// <summary>
        /// Returns the value of this property for a specific time.
        /// </summary>
        /// <param name="t">TimeValue.</param>
        /// <param name="target">Target from which the value is requested.</param>
        /// <returns>The value</returns>
        public object GetValue(TimeValue t, object target) {
            List<Object> objects = target as List<Object>;
            if (objects != null) {
                // The time value is ignored: the result depends only on the list of objects.
                return GetValue( objects );
            }
            return null; 
        }

        /// <summary>
        /// Returns the value of this property for a specific time.
        /// </summary>
        /// <param name="t">TimeValue.</param>
        /// <param name="target">Target from which the value is requested.</param>
        /// <param name="validity">The output validity interval.</param>
        /// <returns>The value</returns>
        public object GetValue(TimeValue t, object target, out Interval validity) {
            // The validity interval is always the default Interval, whatever the subclass returns.
            validity = default(Interval);
            List<Object> objects = target as List<Object>;
            if (objects != null) {
                return GetValue( objects );
            }
            return null; 
        }

        /// <summary>
        /// Sets the value of this property with a specific time.
        /// </summary>
        /// <param name="t">TimeValue.</param>
        /// <param name="target">Target from which the value is set.</param>
        /// <param name="value">The value</param>
        public void SetValue(TimeValue t, object target, object value) {
            List<Object> objects = target as List<Object>;
            if (objects != null) {
                SetValue( value, objects );
            }
        }

        /// <summary>
        /// Sets the value of this property with a specific time.
        /// </summary>
        /// <param name="t">TimeValue.</param>
        /// <param name="target">Target from which the value is set.</param>
        /// <param name="value">The value.</param>
        /// <param name="record">Undo recording flag.</param>
        public void SetValue(TimeValue t, object target, object value, bool record) {
            List<Object> objects = target as List<Object>;
            if (objects != null) {
                // The undo recording flag is ignored; this behaves exactly like the overload
                // without it.
                SetValue( value, objects );
            }
        }

        private bool mIsEnabled = true;

        public bool Enabled
        {
            get { return mIsEnabled; }
            set {
                // Only a real change raises EnabledChanged, so setting the same value twice fires
                // once.
                if(mIsEnabled != value) {
                    mIsEnabled = value;
                    if(EnabledChanged != null) {
                        EnabledChanged(this, new EventArgs());
                    }
                }
            }
        }

        public event EventHandler EnabledChanged;

        public int CompareTo(AElementProperty other)
        {
            if(other != null)
            {
                // Orders by UIPriority alone. Properties with equal priority compare as 0, so
                // their relative order after a sort is not guaranteed.
                if (UIPriority > other.UIPriority)
                    return 1;
                if (UIPriority < other.UIPriority)
                    return -1;
                return 0;
            }
            throw new Exception("other object is null");
        }

        /// <summary>
        /// Disposes this object.
        /// </summary>
        public virtual void Dispose() {
        }
        #endregion
    }
}

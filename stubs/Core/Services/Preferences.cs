// Stand-in for the application core (LANDEFEN.CoreApi preferences); not part of the product.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace LANDEFEN.CoreApi
{
	public delegate void PropertyChangedEventHandler(object sender, PropertyEventArgs e);

	/// <summary>Names the property whose value changed.</summary>
	public class PropertyEventArgs : EventArgs
	{
		private string mName;

		public PropertyEventArgs(string name)
		{
			mName = name;
		}

		public string Name
		{
			get { return mName; }
		}
	}

	/// <summary>
	/// Marks a property of a Properties class as a preference; the subclass tells which widget
	/// edits it. Each Properties object holds its own attribute objects, bound to their property.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public abstract class PropertyAttribute : Attribute, IWidgetDescriptor
	{
		private string mUIName;
		private bool mStoreInDefaults;
		private bool mRequiresRestart;
		private PropertyInfo mProperty;
		private bool mDirty;
		private bool mEnabled = true;

		public string UIName { get { return mUIName; } set { mUIName = value; } }
		/// <summary>The live value is kept in the user defaults.</summary>
		public bool StoreInDefaults { get { return mStoreInDefaults; } set { mStoreInDefaults = value; } }
		public bool RequiresRestart { get { return mRequiresRestart; } set { mRequiresRestart = value; } }

		/// <summary>Name of the property.</summary>
		public string Name
		{
			get { return mProperty.Name; }
		}

		/// <summary>True once the property was changed.</summary>
		public bool Dirty
		{
			get { return mDirty; }
			internal set { mDirty = value; }
		}

		public bool Enabled
		{
			get { return mEnabled; }
			internal set { mEnabled = value; }
		}

		public object GetValue(TimeValue t, object target)
		{
			return mProperty.GetValue(target, null);
		}

		/// <summary>Preference values do not change over time: validity is all time.</summary>
		public object GetValue(TimeValue t, object target, out Interval validity)
		{
			validity = new Interval(true);
			return mProperty.GetValue(target, null);
		}

		public void SetValue(TimeValue t, object target, object value)
		{
			mProperty.SetValue(target, value, null);
		}

		internal Type PropertyType
		{
			get { return mProperty.PropertyType; }
		}

		internal void Bind(PropertyInfo property)
		{
			mProperty = property;
		}
	}

	public class BoolPropertyAttribute : PropertyAttribute
	{
	}

	public class IntPropertyAttribute : PropertyAttribute
	{
		private int mMinValue = int.MinValue;
		private int mMaxValue = int.MaxValue;
		private int mIncrement = 1;

		public int MinValue { get { return mMinValue; } set { mMinValue = value; } }
		public int MaxValue { get { return mMaxValue; } set { mMaxValue = value; } }
		public int Increment { get { return mIncrement; } set { mIncrement = value; } }
	}

	public class FloatPropertyAttribute : PropertyAttribute
	{
		private float mMinValue = float.MinValue;
		private float mMaxValue = float.MaxValue;
		private float mIncrement = 1f;
		private int mDecimalPlaces = 2;
		private string mUnitsName;

		public float MinValue { get { return mMinValue; } set { mMinValue = value; } }
		public float MaxValue { get { return mMaxValue; } set { mMaxValue = value; } }
		public float Increment { get { return mIncrement; } set { mIncrement = value; } }
		public int DecimalPlaces { get { return mDecimalPlaces; } set { mDecimalPlaces = value; } }
		public string UnitsName { get { return mUnitsName; } set { mUnitsName = value; } }
	}

	public class ColorPropertyAttribute : PropertyAttribute
	{
	}

	public class StringPropertyAttribute : PropertyAttribute
	{
	}

	public class FilenamePropertyAttribute : PropertyAttribute
	{
	}

	/// <summary>
	/// A set of preferences: the class's properties marked with a PropertyAttribute. A live object
	/// is the one the application uses; a non-live object is a copy a dialog edits and commits.
	/// </summary>
	public class Properties : ICloneable
	{
		private const string kDefaultsCategory = "Preferences";

		private string mID;
		private string mCategoryID;
		private string mUIName;
		private string mDescription;
		private bool mPublic;
		private bool mLive;
		private bool mStoring;
		private PropertyAttribute[] mProperties;

		public event PropertyChangedEventHandler PropertyValueChanged;

		public Properties(bool live)
		{
			mLive = live;

			List<PropertyInfo> infos = new List<PropertyInfo>(GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance));
			infos.Sort(delegate(PropertyInfo a, PropertyInfo b) { return a.MetadataToken.CompareTo(b.MetadataToken); });
			List<PropertyAttribute> list = new List<PropertyAttribute>();
			foreach (PropertyInfo pi in infos)
			{
				PropertyAttribute attr = (PropertyAttribute)Attribute.GetCustomAttribute(pi, typeof(PropertyAttribute), true);
				if (attr != null)
				{
					attr.Bind(pi);
					list.Add(attr);
				}
			}
			mProperties = list.ToArray();
		}

		public string ID { get { return mID; } set { mID = value; } }
		public string CategoryID { get { return mCategoryID; } set { mCategoryID = value; } }
		public string UIName { get { return mUIName; } set { mUIName = value; } }
		public string Description { get { return mDescription; } set { mDescription = value; } }
		public bool Public { get { return mPublic; } set { mPublic = value; } }

		/// <summary>The name panels show for the set: its UI name, or its description when it has none.</summary>
		public override string ToString()
		{
			return mUIName ?? mDescription ?? base.ToString();
		}

		public bool Live
		{
			get { return mLive; }
		}

		public PropertyAttribute[] AllProperties
		{
			get { return mProperties; }
		}

		public PropertyAttribute GetProperty(string name)
		{
			foreach (PropertyAttribute p in mProperties)
			{
				if (p.Name == name)
					return p;
			}
			return null;
		}

		/// <summary>
		/// Called by a property setter: marks it changed, stores a live value kept in the
		/// defaults, and raises the change event.
		/// </summary>
		protected void Invalidate(string name)
		{
			PropertyAttribute p = GetProperty(name);
			if (p != null)
			{
				p.Dirty = true;
				if (mLive && mStoring && p.StoreInDefaults)
					Core.DefaultsManager.SetDefault(kDefaultsCategory, GetType(), name, p.GetValue(TimeValue.Zero, this));
			}
			OnPropertyValueChanged(new PropertyEventArgs(name));
		}

		protected void SetEnabled(string name, bool enabled)
		{
			PropertyAttribute p = GetProperty(name);
			if (p != null)
				p.Enabled = enabled;
		}

		protected virtual void OnPropertyValueChanged(PropertyEventArgs e)
		{
			if (PropertyValueChanged != null)
				PropertyValueChanged(this, e);
		}

		/// <summary>A non-live copy with the same values, none of them marked changed.</summary>
		public virtual object Clone()
		{
			Properties copy = (Properties)Activator.CreateInstance(GetType(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
			                                                       null, new object[] { false }, null);
			foreach (PropertyAttribute p in mProperties)
			{
				PropertyAttribute q = copy.GetProperty(p.Name);
				q.SetValue(TimeValue.Zero, copy, p.GetValue(TimeValue.Zero, this));
				q.Dirty = false;
			}
			return copy;
		}

		/// <summary>Takes over the values that were changed in source (usually an edited copy).</summary>
		public void Commit(Properties source)
		{
			foreach (PropertyAttribute p in source.mProperties)
			{
				if (p.Dirty)
				{
					PropertyAttribute mine = GetProperty(p.Name);
					mine.SetValue(TimeValue.Zero, this, p.GetValue(TimeValue.Zero, source));
				}
			}
		}

		/// <summary>Reads the values kept in the defaults; from then on changes are stored.</summary>
		internal void LoadStoredValues()
		{
			foreach (PropertyAttribute p in mProperties)
			{
				if (p.StoreInDefaults && Core.DefaultsManager.HasDefault(kDefaultsCategory, GetType(), p.Name))
				{
					p.SetValue(TimeValue.Zero, this, Core.DefaultsManager.GetDefault(kDefaultsCategory, GetType(), p.Name));
					p.Dirty = false;
				}
			}
			mStoring = true;
		}
	}

	/// <summary>Application-wide preferences, registered with the preferences manager.</summary>
	public class GlobalPreferences : Properties
	{
		/// <summary>Raised by a non-live copy when one of its values changes.</summary>
		public event PropertyChangedEventHandler NonLivePropertyValueChanged;

		public GlobalPreferences(bool live) : base(live)
		{
		}

		protected override void OnPropertyValueChanged(PropertyEventArgs e)
		{
			base.OnPropertyValueChanged(e);
			if (!Live && NonLivePropertyValueChanged != null)
				NonLivePropertyValueChanged(this, e);
		}
	}

	/// <summary>The live preference objects by ID.</summary>
	public class PreferencesManager
	{
		private Dictionary<string, Properties> mPreferences = new Dictionary<string, Properties>(StringComparer.Ordinal);

		/// <summary>The live preferences with that ID, or null.</summary>
		public Properties this[string id]
		{
			get
			{
				Properties p;
				mPreferences.TryGetValue(id, out p);
				return p;
			}
		}

		/// <summary>
		/// Creates the live object of a Properties class (constructor taking bool live), gives it
		/// the values kept in the defaults and registers it under its ID.
		/// </summary>
		public void RegisterPreferences(Type t)
		{
			Properties p = (Properties)Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
			                                                    null, new object[] { true }, null);
			p.LoadStoredValues();
			mPreferences[p.ID] = p;
		}
	}

	/// <summary>The core's own settings: debug flags and fast update.</summary>
	public class CorePreferencesManager
	{
		private DebugFlags mDebugFlag = new DebugFlags();
		private bool mFastUpdate;

		public DebugFlags DebugFlag
		{
			get { return mDebugFlag; }
		}

		/// <summary>Set while the user drags a value, so the views redraw at lower quality.</summary>
		public bool FastUpdate
		{
			get { return mFastUpdate; }
			set { mFastUpdate = value; }
		}
	}

	/// <summary>Named debug switches; all start off.</summary>
	public class DebugFlags
	{
		private Dictionary<string, bool> mFlags = new Dictionary<string, bool>(StringComparer.Ordinal);

		public bool this[string name]
		{
			get
			{
				bool value;
				mFlags.TryGetValue(name, out value);
				return value;
			}
			set { mFlags[name] = value; }
		}

		public void RegisterDebugFlag(string name)
		{
			if (!mFlags.ContainsKey(name))
				mFlags[name] = false;
		}
	}

	/// <summary>Display quality settings the performance tuner switches.</summary>
	public class PerformancePreferences : GlobalPreferences
	{
		public const string kID = "Preferences.Core.PerformanceTuning";

		private bool mFastDisplay;
		private bool mDisableTransparency;
		private bool mDisableShadows;
		private bool mDisableRoughen;
		private bool mDisableDashes;
		private bool mDisableStrokeAndHatchFills;

		public PerformancePreferences(bool live) : base(live)
		{
			ID = kID;
			CategoryID = "Category.Preferences.Performance";
			UIName = "Performance";
			Description = "Display performance";
			Public = true;
		}

		[BoolProperty(UIName = "Fast display", StoreInDefaults = true)]
		public bool FastDisplay
		{
			get { return mFastDisplay; }
			set { mFastDisplay = value; Invalidate("FastDisplay"); }
		}

		[BoolProperty(UIName = "Disable transparency", StoreInDefaults = true)]
		public bool DisableTransparency
		{
			get { return mDisableTransparency; }
			set { mDisableTransparency = value; Invalidate("DisableTransparency"); }
		}

		[BoolProperty(UIName = "Disable shadows", StoreInDefaults = true)]
		public bool DisableShadows
		{
			get { return mDisableShadows; }
			set { mDisableShadows = value; Invalidate("DisableShadows"); }
		}

		[BoolProperty(UIName = "Disable roughen", StoreInDefaults = true)]
		public bool DisableRoughen
		{
			get { return mDisableRoughen; }
			set { mDisableRoughen = value; Invalidate("DisableRoughen"); }
		}

		[BoolProperty(UIName = "Disable dashes", StoreInDefaults = true)]
		public bool DisableDashes
		{
			get { return mDisableDashes; }
			set { mDisableDashes = value; Invalidate("DisableDashes"); }
		}

		[BoolProperty(UIName = "Disable stroke and hatch fills", StoreInDefaults = true)]
		public bool DisableStrokeAndHatchFills
		{
			get { return mDisableStrokeAndHatchFills; }
			set { mDisableStrokeAndHatchFills = value; Invalidate("DisableStrokeAndHatchFills"); }
		}
	}

	/// <summary>Appearance style settings.</summary>
	public class AppearanceStylePreferences : GlobalPreferences
	{
		public const string kID = "Preferences.Core.AppearanceStyle";

		private bool mScaleStyle = true;

		public AppearanceStylePreferences(bool live) : base(live)
		{
			ID = kID;
			CategoryID = "Category.Preferences.AppearanceStyle";
			UIName = "Styles";
			Description = "Appearance styles";
			Public = true;
		}

		/// <summary>Styles scale with the drawing scale.</summary>
		[BoolProperty(UIName = "Scale styles", StoreInDefaults = true)]
		public bool ScaleStyle
		{
			get { return mScaleStyle; }
			set { mScaleStyle = value; Invalidate("ScaleStyle"); }
		}
	}

	/// <summary>
	/// Object snap settings. The static members read the live object that the preferences
	/// manager holds.
	/// </summary>
	public class OSnapPreferences : GlobalPreferences
	{
		public const string kID = "Preferences.Core.OSnap";

		private bool mSnapOn;
		private int mSnapModes = 1;

		public OSnapPreferences(bool live) : base(live)
		{
			ID = kID;
			CategoryID = "Category.Preferences.OSnap";
			UIName = "Object Snap";
			Description = "Object snap";
			Public = true;
		}

		[BoolProperty(UIName = "Object snap on", StoreInDefaults = true)]
		public bool SnapOn
		{
			get { return mSnapOn; }
			set { mSnapOn = value; Invalidate("SnapOn"); }
		}

		/// <summary>Bit mask of the snap kinds chosen; 0 is none.</summary>
		[IntProperty(UIName = "Snap modes", StoreInDefaults = true, MinValue = 0)]
		public int SnapModes
		{
			get { return mSnapModes; }
			set { mSnapModes = value; Invalidate("SnapModes"); }
		}

		private static OSnapPreferences LivePreferences
		{
			get { return (OSnapPreferences)Core.PreferencesManager[kID]; }
		}

		public static bool ObjectSnapOn
		{
			get { return LivePreferences.SnapOn; }
		}

		public static bool IsAnyOSnapOptionSelected
		{
			get { return LivePreferences.SnapModes != 0; }
		}

		public static event PropertyChangedEventHandler OSnapPropertyValueChanged
		{
			add { LivePreferences.PropertyValueChanged += value; }
			remove { LivePreferences.PropertyValueChanged -= value; }
		}

		[ActionDesc(ID = "Action.DrawingGuides.OSnap", UIName = "Object Snap", Description = "Turns object snap on or off",
			CategoryID = "Category.Actions.DrawingGuides", WantsKeyUp = true, StickyKeyInterval = 0.25f)]
		private static void ToggleObjectSnap()
		{
			LivePreferences.SnapOn = !LivePreferences.SnapOn;
		}
	}

	/// <summary>Auto-layer settings the status bar switches.</summary>
	internal class AutoLayerPreferences : GlobalPreferences
	{
		private bool mAutoLayerOn = true;
		private bool mIsAnyOptionsSelected = true;

		public AutoLayerPreferences(bool live) : base(live)
		{
			ID = "Preferences.AutoLayerSettings";
			CategoryID = "Category.Preferences.AutoLayer";
			UIName = "Auto Layer";
			Description = "Auto layer";
			Public = true;
		}

		[BoolProperty(UIName = "Auto layer on", StoreInDefaults = true)]
		public bool AutoLayerOn
		{
			get { return mAutoLayerOn; }
			set { mAutoLayerOn = value; Invalidate("AutoLayerOn"); }
		}

		/// <summary>True when at least one kind of object gets auto layers.</summary>
		[BoolProperty(UIName = "Any auto layer option selected", StoreInDefaults = true)]
		public bool IsAnyOptionsSelected
		{
			get { return mIsAnyOptionsSelected; }
			set { mIsAnyOptionsSelected = value; Invalidate("IsAnyOptionsSelected"); }
		}
	}
}

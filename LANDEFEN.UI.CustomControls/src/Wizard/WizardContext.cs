using System;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls.Wizard
{
	/// <summary>
	/// This class is a container for objects needed by wizard and its descendant, as well as user pages, etc.
	/// This includes but not limited to application context object and document object,
	/// and whatever data descendant wizards deem needed.
	/// </summary>
	public class WizardContext
	{
		/// <summary>
		/// Shared category under which every context stores its remembered values.
		/// </summary>
		protected const string msWizardContextCategory = "WizardContextCategory";

		public event WizardPropertyChangedEventHandler ValueChanged;

		private struct PropEntry
		{
			public object Value;
			public bool NeedPersist;
			public PropEntry(object value, bool needPersist)
			{
				Value = value;
				NeedPersist = needPersist;
			}
		}

		private Dictionary<string, PropEntry> mProps;
		private bool mDirty;

		/// <summary>
		/// Flag indicating whether this context is dirty.
		/// </summary>
		public bool Dirty { get { return mDirty; } private set { mDirty = value; } }

		/// <summary>
		/// Restore the dirty flag to false and set internal data to notify persisting
		/// the current setting to file system.
		/// </summary>
		public virtual void Reset() { Dirty = false; }

		/// <summary>
		/// Persist the current setting into file system.
		/// </summary>
		public virtual void Save()
		{
			// Nothing is written when no value changed since the last Save or Reset.
			if (!Dirty)
				return;

			foreach (KeyValuePair<string, PropEntry> prop in mProps)
			{
				// Only values set with persist true are remembered. GetType() is the runtime type,
				// so each derived context keeps its own stored values.
				if (prop.Value.NeedPersist)
					CustomControlDefaults.SetDefault(msWizardContextCategory, GetType(), prop.Key, prop.Value.Value);
			}

			Dirty = false;
		}

		public WizardContext()
		{
			mProps = new Dictionary<string, PropEntry>();
		}

		/// <summary>
		/// Lookup order is a value set in this session, then a remembered value, then defaultValue.
		/// </summary>
		protected object GetObject(string id, object defaultValue)
		{
			PropEntry val;
			if (mProps.TryGetValue(id, out val))
				return val.Value;
			else if (CustomControlDefaults.HasDefault(msWizardContextCategory, GetType(), id))
				return CustomControlDefaults.GetDefault(msWizardContextCategory, GetType(), id, defaultValue);
			return defaultValue;
		}

		/// <summary>
		/// Same lookup, but remembered values are read under the given type instead of this
		/// context's runtime type.
		/// </summary>
		protected object GetObject(Type key, string id, object defaultValue)
		{
			PropEntry val;
			if (mProps.TryGetValue(id, out val))
				return val.Value;
			else if (CustomControlDefaults.HasDefault(msWizardContextCategory, key, id))
				return CustomControlDefaults.GetDefault(msWizardContextCategory, key, id, defaultValue);
			return defaultValue;
		}

		protected void SetObject(string key, object value)
		{
			SetObject(key, value, false);
		}

		protected void SetObject(string key, object value, bool persist)
		{
			// Setting an existing key replaces both its value and its persist flag.
			mProps[key] = new PropEntry(value, persist);
			Dirty = true;
			OnValueChanged(new WizardPropertyChangedEventArgs(key));
		}

		protected void RemoveObject(string key)
		{
			// Clears the remembered value as well as the session value. The dirty flag is left as
			// it was.
			CustomControlDefaults.RemoveDefault(msWizardContextCategory, GetType(), key);
			mProps.Remove(key);
			OnValueChanged(new WizardPropertyChangedEventArgs(key));
		}

		protected virtual void OnValueChanged(WizardPropertyChangedEventArgs args)
		{
			if (ValueChanged != null)
				ValueChanged(this, args);
		}
	}

} // namespace

// Stand-in for the application core (LANDEFEN.CoreApi action items); not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.CoreApi
{
	/// <summary>Editor modes in which an action can be used.</summary>
	[Flags]
	public enum SupportedEditorModes
	{
		None = 0,
		Normal = 1,
		Block = 2,
		SketchMode = 4,
		EmptyView = 8
	}

	/// <summary>Animation mode an action pushes while it runs.</summary>
	public enum AnimationModes
	{
		None
	}

	/// <summary>
	/// A command of the application. UI elements (menu items, buttons, shortcuts) link to it; its
	/// enabled and checked state is pushed to every linked element through the executor registered
	/// for the element's type.
	/// </summary>
	public abstract class AActionItem : ICategoryProvider, IComparable
	{
		[Flags]
		public enum RecordModes
		{
			Ignore = 0,
			Automatic = 1,
			Replay = 2
		}

		private bool mEnabled = true;
		private bool mCanEnabled = true;
		private bool mChecked;
		private int mIconIndex;
		private List<WeakReference> mUIControls = new List<WeakReference>();
		private ConditionalWeakTable<object, object> mInstances = new ConditionalWeakTable<object, object>();

		#region Invocation

		/// <summary>Runs the command itself.</summary>
		public abstract object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters);

		public object Invoke()
		{
			return Invoke(null);
		}

		/// <summary>
		/// Runs the command, wrapped in an undo step when AutoBeginAccept is set and with updates
		/// suspended when AutoSuspendResumeUpdate is set.
		/// </summary>
		public object Invoke(object instance, params object[] parameters)
		{
			bool suspend = AutoSuspendResumeUpdate;
			bool open = AutoBeginAccept;
			if (suspend)
				Core.SuspendUpdate();
			if (open)
				Core.UndoManager.Begin();
			try
			{
				object result = DoInvoke(instance, instance == null ? null : instance.GetType(), ReturnType, parameters);
				if (open)
				{
					open = false;
					Core.UndoManager.Accept(UIName != null ? UIName : ID);
				}
				return result;
			}
			catch (Exception e) when (CatchInvokeErrors)
			{
				Core.StatusManager.WriteError(ID + ": " + e.Message, Guid.Empty);
				return null;
			}
			finally
			{
				if (open)
					Core.UndoManager.Cancel();
				if (suspend)
					Core.ResumeUpdate();
			}
		}

		/// <summary>Called for every action event this item was added to.</summary>
		public virtual void InvokeCallback(string eventName)
		{
		}

		#endregion

		#region Description

		public abstract string ID { get; }
		public virtual string UIName { get { return null; } }
		public virtual string MenuItemName { get { return UIName; } }
		public virtual string Description { get { return UIName; } }
		public virtual Category Category { get { return null; } }
		public virtual Type ReturnType { get { return typeof(void); } }
		public virtual SupportedEditorModes SupportedEditorModes { get { return SupportedEditorModes.Normal; } }
		public virtual bool Public { get { return true; } }
		public virtual bool IsCreateMenuAction { get { return false; } }
		public virtual bool AutoBeginAccept { get { return false; } }
		public virtual bool CatchInvokeErrors { get { return false; } }
		public virtual bool AutoSuspendResumeUpdate { get { return false; } }
		public virtual bool AutoAnimationPushPopModeSpecified { get { return false; } }
		public virtual AnimationModes AutoAnimationPushPopMode { get { return AnimationModes.None; } }
		public virtual RecordModes Record { get { return RecordModes.Automatic; } }
		public virtual bool ToggleStyle { get { return false; } }
		public virtual bool NotYetImplemented { get { return false; } }
		public virtual string IconFile { get { return null; } }
		public virtual int IconWidth { get { return 16; } }
		public virtual int IconHeight { get { return 16; } }
		/// <summary>True when the action also wants the key-up of its shortcut (sticky keys).</summary>
		public virtual bool WantsKeyUp { get { return false; } }
		/// <summary>Sticky-key interval in seconds.</summary>
		public virtual float StickyKeyInterval { get { return 0f; } }

		#endregion

		#region State

		/// <summary>False while either this item or the global switch (CanEnabled) is off.</summary>
		public bool Enabled
		{
			get { return mEnabled && mCanEnabled; }
			set
			{
				mEnabled = value;
				PushEnabled();
			}
		}

		/// <summary>Global switch the action manager turns off to disable every action at once.</summary>
		public bool CanEnabled
		{
			get { return mCanEnabled; }
			set
			{
				mCanEnabled = value;
				PushEnabled();
			}
		}

		public bool Checked
		{
			get { return mChecked; }
			set
			{
				mChecked = value;
				foreach (object ui in LiveControls())
				{
					ActionExecutor executor = Core.ActionManager.GetExecutor(ui.GetType());
					if (executor != null)
						executor.Check(ui, value);
				}
			}
		}

		public int IconIndex
		{
			get { return mIconIndex; }
			set
			{
				mIconIndex = value;
				foreach (object ui in LiveControls())
				{
					ActionExecutor executor = Core.ActionManager.GetExecutor(ui.GetType());
					if (executor != null)
						executor.SetIconIndex(ui, value);
				}
			}
		}

		private void PushEnabled()
		{
			bool enabled = Enabled;
			foreach (object ui in LiveControls())
			{
				ActionExecutor executor = Core.ActionManager.GetExecutor(ui.GetType());
				if (executor != null)
					executor.Enable(ui, enabled);
			}
		}

		#endregion

		#region Linked UI

		/// <summary>Weak references to the UI elements linked to this action (a snapshot).</summary>
		public WeakReference[] ActionUIControls
		{
			get { return mUIControls.ToArray(); }
		}

		public void LinkToAction(object ui)
		{
			LinkToAction(ui, null);
		}

		/// <summary>
		/// Links a UI element; instance is the object the action runs on when that element invokes
		/// it.
		/// </summary>
		public void LinkToAction(object ui, object instance)
		{
			mUIControls.RemoveAll(delegate(WeakReference wr) { return !wr.IsAlive; });
			mUIControls.Add(new WeakReference(ui));
			mInstances.Remove(ui);
			if (instance != null)
				mInstances.Add(ui, instance);

			ActionExecutor executor = Core.ActionManager.GetExecutor(ui.GetType());
			if (executor != null)
			{
				executor.UIInstanceAdded(ui, this);
				executor.Enable(ui, Enabled);
				if (mChecked)
					executor.Check(ui, true);
			}
		}

		public void UnLinkFromAction(object ui)
		{
			mUIControls.RemoveAll(delegate(WeakReference wr) { return !wr.IsAlive || wr.Target == ui; });
			mInstances.Remove(ui);

			ActionExecutor executor = Core.ActionManager.GetExecutor(ui.GetType());
			if (executor != null)
				executor.UIInstanceRemoved(ui);
		}

		/// <summary>The instance given when ui was linked, or null.</summary>
		internal object InstanceFor(object ui)
		{
			object instance;
			mInstances.TryGetValue(ui, out instance);
			return instance;
		}

		private List<object> LiveControls()
		{
			List<object> list = new List<object>();
			foreach (WeakReference wr in mUIControls)
			{
				object ui = wr.Target;
				if (ui != null)
					list.Add(ui);
			}
			return list;
		}

		#endregion

		/// <summary>Orders by UI name, then by ID.</summary>
		public int CompareTo(object obj)
		{
			AActionItem other = (AActionItem)obj;
			int c = string.Compare(UIName, other.UIName, StringComparison.CurrentCulture);
			return c != 0 ? c : string.CompareOrdinal(ID, other.ID);
		}

		/// <summary>Text of a "Resource.…" ID from the resource tables; other strings as given.</summary>
		internal static string Resolve(string text)
		{
			if (text != null && text.StartsWith("Resource.", StringComparison.Ordinal))
			{
				string s = Core.ResourceManager.GetString(text);
				if (s != null)
					return s;
			}
			return text;
		}
	}

	/// <summary>Marks a method as an action; the action manager makes an action item of it.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ActionDescAttribute : Attribute
	{
		public string ID;
		public string UIName;
		public string MenuItemName;
		public string Description;
		public string CategoryID;
		public bool Public = true;
		public bool AutoBeginAccept;
		public bool InitEnabled = true;
		/// <summary>The action also wants the key-up of its shortcut (a sticky key).</summary>
		public bool WantsKeyUp;
		/// <summary>Sticky-key interval in seconds.</summary>
		public float StickyKeyInterval;
		public SupportedEditorModes SupportedEditorModes = SupportedEditorModes.Normal;
	}

	/// <summary>Subscribes an action method to an action event; CallbackMethod is a static method
	/// of the same class taking the AActionItem.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class ActionEventAttribute : Attribute
	{
		public string EventName;
		public string CallbackMethod;
	}

	/// <summary>Marks an ActionExecutor class as the executor for UI elements of UIType.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ActionExecutorAttribute : Attribute
	{
		private Type mUIType;

		public ActionExecutorAttribute(Type uiType)
		{
			mUIType = uiType;
		}

		public Type UIType
		{
			get { return mUIType; }
		}
	}

	/// <summary>
	/// Connects one kind of UI element to action items: wires the element's event to Invoke and
	/// applies enabled, checked and icon state to it.
	/// </summary>
	public abstract class ActionExecutor
	{
		private ConditionalWeakTable<object, AActionItem> mActions = new ConditionalWeakTable<object, AActionItem>();

		/// <summary>Runs the action linked to ui; returns what the action returned.</summary>
		public virtual object Invoke(object ui)
		{
			AActionItem ai = GetActionForUIInstance(ui);
			if (ai == null)
				return null;
			return ai.Invoke(ai.InstanceFor(ui));
		}

		public AActionItem GetActionForUIInstance(object ui)
		{
			AActionItem ai;
			mActions.TryGetValue(ui, out ai);
			return ai;
		}

		public virtual void UIInstanceAdded(object ui, AActionItem cmd)
		{
			mActions.Remove(ui);
			mActions.Add(ui, cmd);
		}

		public virtual void UIInstanceRemoved(object ui)
		{
			mActions.Remove(ui);
		}

		public abstract void Enable(object ui, bool enable);
		public abstract void Check(object ui, bool check);

		public virtual void SetIconIndex(object ui, int index)
		{
		}
	}

	/// <summary>Action item made from a method marked [ActionDesc].</summary>
	internal class MethodActionItem : AActionItem
	{
		private MethodInfo mMethod;
		private ActionDescAttribute mDesc;
		private ActionEventAttribute[] mEvents;

		public MethodActionItem(MethodInfo method, ActionDescAttribute desc)
		{
			mMethod = method;
			mDesc = desc;
			mEvents = (ActionEventAttribute[])Attribute.GetCustomAttributes(method, typeof(ActionEventAttribute));
			Enabled = desc.InitEnabled;
			if (desc.CategoryID != null)
				Core.CategoryManager.RegisterCategory(desc.CategoryID, desc.CategoryID.Substring(desc.CategoryID.LastIndexOf('.') + 1));
			foreach (ActionEventAttribute e in mEvents)
			{
				Core.ActionManager.AddActionEvent(this, e.EventName);
			}
		}

		public override object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters)
		{
			// Missing trailing arguments get the parameter's default, so a menu click can run an
			// action that takes arguments.
			ParameterInfo[] ps = mMethod.GetParameters();
			object[] args = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				if (iparameters != null && i < iparameters.Length)
					args[i] = iparameters[i];
				else if (ps[i].HasDefaultValue)
					args[i] = ps[i].DefaultValue;
				else if (ps[i].ParameterType.IsValueType)
					args[i] = Activator.CreateInstance(ps[i].ParameterType);
			}
			try
			{
				return mMethod.Invoke(mMethod.IsStatic ? null : instance, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		public override void InvokeCallback(string eventName)
		{
			foreach (ActionEventAttribute e in mEvents)
			{
				if (e.EventName == eventName && e.CallbackMethod != null)
				{
					MethodInfo callback = mMethod.DeclaringType.GetMethod(e.CallbackMethod,
						BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
					callback.Invoke(null, new object[] { this });
				}
			}
		}

		public override string ID { get { return mDesc.ID; } }
		public override string UIName { get { return Resolve(mDesc.UIName); } }

		/// <summary>The menu name, else the UI name; an action with neither is named in a menu by its description.</summary>
		public override string MenuItemName
		{
			get { return mDesc.MenuItemName != null ? Resolve(mDesc.MenuItemName) : (UIName ?? Description); }
		}

		public override string Description
		{
			get { return mDesc.Description != null ? Resolve(mDesc.Description) : UIName; }
		}

		/// <summary>The category named in the attribute (registered with the action when not yet known).</summary>
		public override Category Category
		{
			get { return Core.CategoryManager[mDesc.CategoryID]; }
		}

		public override Type ReturnType { get { return mMethod.ReturnType; } }
		public override SupportedEditorModes SupportedEditorModes { get { return mDesc.SupportedEditorModes; } }
		public override bool Public { get { return mDesc.Public; } }
		public override bool AutoBeginAccept { get { return mDesc.AutoBeginAccept; } }
		public override bool WantsKeyUp { get { return mDesc.WantsKeyUp; } }
		public override float StickyKeyInterval { get { return mDesc.StickyKeyInterval; } }
	}

	/// <summary>
	/// A named, ordered list of action IDs shown as a menu or toolbar. It is itself backed by an
	/// action item whose ID is ActionID. Saved and loaded through the serializer.
	/// </summary>
	public class ActionGroup : IOSupport, IEnumerable
	{
		private string mActionID;
		private string mUIName;
		private string mMenuItemName;
		private string mCategory;
		private string mDescription;
		private bool mAutoCreated;
		private List<string> mItems = new List<string>();
		private List<bool> mAutoCreatedItems = new List<bool>();

		public event EventHandler GroupChanged;

		/// <summary>For the serializer.</summary>
		public ActionGroup()
		{
		}

		public ActionGroup(string actionID, string uiName, string category, string description)
		{
			mActionID = actionID;
			mUIName = uiName;
			mCategory = category;
			mDescription = description;
		}

		public string ActionID { get { return mActionID; } }
		public string UIName { get { return AActionItem.Resolve(mUIName); } }

		public string MenuItemName
		{
			get { return mMenuItemName != null ? AActionItem.Resolve(mMenuItemName) : UIName; }
		}

		/// <summary>Category ID.</summary>
		public string Category { get { return mCategory; } }
		public string Description { get { return AActionItem.Resolve(mDescription); } }

		public bool AutoCreated
		{
			get { return mAutoCreated; }
			set { mAutoCreated = value; }
		}

		public int Count
		{
			get { return mItems.Count; }
		}

		public bool Contains(string actionID)
		{
			return mItems.Contains(actionID);
		}

		/// <summary>True for entries added by the category builder rather than by the user.</summary>
		public bool IsAutoCreatedItem(int index)
		{
			return mAutoCreatedItems[index];
		}

		public void Add(string actionID, bool autoCreated)
		{
			mItems.Add(actionID);
			mAutoCreatedItems.Add(autoCreated);
			OnGroupChanged();
		}

		public void Insert(int index, string actionID)
		{
			mItems.Insert(index, actionID);
			mAutoCreatedItems.Insert(index, false);
			OnGroupChanged();
		}

		public void Remove(string actionID)
		{
			int index = mItems.IndexOf(actionID);
			if (index >= 0)
				RemoveAt(index);
		}

		public void RemoveAt(int index)
		{
			mItems.RemoveAt(index);
			mAutoCreatedItems.RemoveAt(index);
			OnGroupChanged();
		}

		public IEnumerator GetEnumerator()
		{
			return mItems.GetEnumerator();
		}

		private void OnGroupChanged()
		{
			if (GroupChanged != null)
				GroupChanged(this, EventArgs.Empty);
		}

		#region IOSupport

		public void SaveObjectData(IOProvider info)
		{
			info.AddString("ActionID", mActionID);
			info.AddString("UIName", mUIName);
			info.AddString("MenuItemName", mMenuItemName);
			info.AddString("Category", mCategory);
			info.AddString("Description", mDescription);
			info.AddBoolean("AutoCreated", mAutoCreated);
			info.AddObject("Items", new ArrayList(mItems));
			char[] flags = new char[mAutoCreatedItems.Count];
			for (int i = 0; i < flags.Length; i++)
				flags[i] = mAutoCreatedItems[i] ? '1' : '0';
			info.AddString("AutoCreatedItems", new string(flags));
		}

		public void LoadObjectData(IOProvider info)
		{
			mActionID = info.GetString("ActionID");
			mUIName = info.GetString("UIName");
			mMenuItemName = info.GetString("MenuItemName");
			mCategory = info.GetString("Category");
			mDescription = info.GetString("Description");
			mAutoCreated = info.GetBoolean("AutoCreated");
			mItems.Clear();
			mAutoCreatedItems.Clear();
			ArrayList items = (ArrayList)info.GetObject("Items", typeof(ArrayList));
			string flags = info.GetString("AutoCreatedItems");
			for (int i = 0; i < items.Count; i++)
			{
				mItems.Add((string)items[i]);
				mAutoCreatedItems.Add(flags != null && i < flags.Length && flags[i] == '1');
			}
		}

		#endregion
	}
}

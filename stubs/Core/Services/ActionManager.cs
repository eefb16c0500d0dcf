// Stand-in for the application core (LANDEFEN.CoreApi.ActionManager); not part of the product.
using System;
using System.Collections.Generic;
using System.Reflection;
using LANDEFEN.CoreApi.ActionContexts;

namespace LANDEFEN.CoreApi
{
	/// <summary>
	/// Registry of action items by ID, of the executors that connect UI element types to actions,
	/// of action events and of the action contexts (shortcut scopes).
	/// </summary>
	public class ActionManager
	{
		private const string kDefaultContext = "LANDEFEN.CoreApi.IActionManager";

		private Dictionary<string, AActionItem> mItems = new Dictionary<string, AActionItem>(StringComparer.Ordinal);
		private Dictionary<Type, ActionExecutor> mExecutors = new Dictionary<Type, ActionExecutor>();
		private Dictionary<string, List<AActionItem>> mEvents = new Dictionary<string, List<AActionItem>>(StringComparer.Ordinal);
		private List<string> mContexts = new List<string>();
		private bool mCanEnabled = true;

		public ActionManager()
		{
			mContexts.Add(kDefaultContext);
		}

		/// <summary>
		/// The action with that ID, or null. Setting registers (or replaces) it; setting null
		/// removes it.
		/// </summary>
		public AActionItem this[string id]
		{
			get
			{
				AActionItem ai;
				mItems.TryGetValue(id, out ai);
				return ai;
			}
			set
			{
				if (value != null && this[id] == value)
					return;
				Remove(id);
				if (value == null)
					return;
				mItems[id] = value;
				value.CanEnabled = mCanEnabled;
				Core.CategoryManager.AddCategorizedObject(value);
			}
		}

		public void Remove(string id)
		{
			AActionItem old;
			if (mItems.TryGetValue(id, out old))
			{
				mItems.Remove(id);
				Core.CategoryManager.RemoveCategorizedObject(old);
				foreach (List<AActionItem> list in mEvents.Values)
				{
					list.Remove(old);
				}
			}
		}

		/// <summary>Turning this off disables every action (their CanEnabled) until it is turned on.</summary>
		public bool CanEnabled
		{
			get { return mCanEnabled; }
			set
			{
				mCanEnabled = value;
				foreach (AActionItem ai in mItems.Values)
				{
					ai.CanEnabled = value;
				}
			}
		}

		#region Action events

		/// <summary>item.InvokeCallback(eventName) runs each time the event is triggered.</summary>
		public void AddActionEvent(AActionItem item, string eventName)
		{
			List<AActionItem> list;
			if (!mEvents.TryGetValue(eventName, out list))
			{
				list = new List<AActionItem>();
				mEvents[eventName] = list;
			}
			list.Add(item);
		}

		public void TriggerActionEvent(string eventName)
		{
			List<AActionItem> list;
			if (mEvents.TryGetValue(eventName, out list))
			{
				foreach (AActionItem ai in list.ToArray())
				{
					ai.InvokeCallback(eventName);
				}
			}
		}

		#endregion

		#region Contexts

		/// <summary>Names of the action contexts; the first is the default context, always active.</summary>
		public IEnumerable<string> Contexts
		{
			get { return mContexts; }
		}

		public event ContextEventHandler ContextChanged;

		#endregion

		#region Executors and registration

		/// <summary>The executor registered for the type or its nearest base type, or null.</summary>
		public ActionExecutor GetExecutor(Type uiType)
		{
			for (Type t = uiType; t != null; t = t.BaseType)
			{
				ActionExecutor executor;
				if (mExecutors.TryGetValue(t, out executor))
					return executor;
			}
			return null;
		}

		/// <summary>
		/// Registers the [ActionExecutor] classes and the [ActionDesc] methods (static or instance,
		/// any visibility) of every type in the assembly.
		/// </summary>
		public void RegisterAssembly(Assembly assembly)
		{
			foreach (Type t in assembly.GetTypes())
			{
				foreach (ActionExecutorAttribute a in t.GetCustomAttributes(typeof(ActionExecutorAttribute), false))
				{
					mExecutors[a.UIType] = (ActionExecutor)Activator.CreateInstance(t, true);
				}

				foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public |
				                                      BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ActionDescAttribute desc = (ActionDescAttribute)Attribute.GetCustomAttribute(m, typeof(ActionDescAttribute));
					if (desc != null)
					{
						this[desc.ID] = new MethodActionItem(m, desc);
					}
				}
			}
		}

		#endregion
	}
}

namespace LANDEFEN.CoreApi.ActionContexts
{
	public delegate void ContextEventHandler(string context, ContextEventArgs args);

	/// <summary>What happened to an action context.</summary>
	public class ContextEventArgs : EventArgs
	{
		public enum EventTypes
		{
			ActiveChanged,
			InactiveChanged,
			Added,
			Removed
		}

		private EventTypes mType;

		public ContextEventArgs(EventTypes type)
		{
			mType = type;
		}

		public EventTypes Type
		{
			get { return mType; }
		}
	}
}

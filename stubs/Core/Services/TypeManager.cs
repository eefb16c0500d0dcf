// Stand-in for the application core (LANDEFEN.CoreApi.TypeManager); not part of the product.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using LANDEFEN.Components.UI.CommandModes;

namespace LANDEFEN.CoreApi
{
	/// <summary>Describes a class of a plug-in; registered with the type manager.</summary>
	public abstract class ClassDesc
	{
		private string mName;
		private Category mCategory;

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		/// <summary>The category the class is filed under.</summary>
		public Category Category
		{
			get { return mCategory; }
			set { mCategory = value; }
		}

		/// <summary>The type under which objects of this class are categorized.</summary>
		public virtual Type CategorizedType
		{
			get { return GetType(); }
		}
	}

	/// <summary>A class description that also describes the action made for the class.</summary>
	public abstract class ActionProviderClassDesc : ClassDesc
	{
		private string mActionID;
		private string mActionDescription;
		private string mMenuItemName;
		private string mActionCategoryID;
		private string[] mActionEvents;
		private AnimationModes mAutoAnimationPushPopMode;
		private bool mAutoAnimationPushPopModeSpecified;
		private bool mAutoBeginAccept;
		private bool mAutoSuspendResumeUpdate;
		private bool mCatchInvokeErrors;
		private string mIconFile;
		private int mIconIndex;
		private bool mInitEnabled = true;
		private bool mNotYetImplemented;
		private bool mPublic = true;
		private AActionItem.RecordModes mRecord = AActionItem.RecordModes.Automatic;
		private bool mToggleStyle;

		public string ActionID { get { return mActionID; } set { mActionID = value; } }
		public string ActionDescription { get { return mActionDescription; } set { mActionDescription = value; } }
		/// <summary>Menu text of the action; the class name until set.</summary>
		public string MenuItemName { get { return mMenuItemName != null ? mMenuItemName : Name; } set { mMenuItemName = value; } }
		public string ActionCategoryID { get { return mActionCategoryID; } set { mActionCategoryID = value; } }
		/// <summary>Action events the class's actions listen to.</summary>
		public string[] ActionEvents { get { return mActionEvents; } set { mActionEvents = value; } }
		public AnimationModes AutoAnimationPushPopMode { get { return mAutoAnimationPushPopMode; } set { mAutoAnimationPushPopMode = value; } }
		public bool AutoAnimationPushPopModeSpecified { get { return mAutoAnimationPushPopModeSpecified; } set { mAutoAnimationPushPopModeSpecified = value; } }
		public bool AutoBeginAccept { get { return mAutoBeginAccept; } set { mAutoBeginAccept = value; } }
		public bool AutoSuspendResumeUpdate { get { return mAutoSuspendResumeUpdate; } set { mAutoSuspendResumeUpdate = value; } }
		public bool CatchInvokeErrors { get { return mCatchInvokeErrors; } set { mCatchInvokeErrors = value; } }
		public string IconFile { get { return mIconFile; } set { mIconFile = value; } }
		public int IconIndex { get { return mIconIndex; } set { mIconIndex = value; } }
		public bool InitEnabled { get { return mInitEnabled; } set { mInitEnabled = value; } }
		public bool NotYetImplemented { get { return mNotYetImplemented; } set { mNotYetImplemented = value; } }
		public bool Public { get { return mPublic; } set { mPublic = value; } }
		public AActionItem.RecordModes Record { get { return mRecord; } set { mRecord = value; } }
		public bool ToggleStyle { get { return mToggleStyle; } set { mToggleStyle = value; } }

		/// <summary>Called by the class's actions when one of their action events fires.</summary>
		public virtual void ActionEvent(string eventName)
		{
		}
	}

	/// <summary>An object that knows the description of its class.</summary>
	public interface IClassDescProvider
	{
		ClassDesc ClassDesc { get; }
	}

	/// <summary>Class description of a procedural (pipeline) node.</summary>
	public abstract class ProcNodeClassDesc : ClassDesc
	{
	}

	/// <summary>Class description of a modifier node; names its modifier out sockets.</summary>
	public abstract class ModifierClassDesc : ProcNodeClassDesc
	{
		private string[] mModifierOutSockets;

		public string[] ModifierOutSockets
		{
			get { return mModifierOutSockets; }
			set { mModifierOutSockets = value; }
		}
	}

	/// <summary>
	/// Maps a type name that older files use (Source) to the name of the type that replaced it.
	/// Registered types of this kind are used when a type is looked up by name.
	/// </summary>
	public abstract class ATypeMatcher
	{
		public abstract string Source { get; }
		/// <summary>The current type name for files of that version.</summary>
		public abstract string Match(int version);
	}

	/// <summary>
	/// Registry of the plug-in types: finds each class's description, runs each class's static
	/// ClassInit(Type), creates instances by type name and runs the plug-ins-loaded callbacks.
	/// </summary>
	public class TypeManager
	{
		private Dictionary<string, Type> mTypes = new Dictionary<string, Type>(StringComparer.Ordinal);
		private Dictionary<Type, ClassDesc> mClassDescs = new Dictionary<Type, ClassDesc>();
		private Dictionary<string, ATypeMatcher> mTypeMatchers = new Dictionary<string, ATypeMatcher>(StringComparer.Ordinal);
		private List<CoreEventHandler> mPlugInsLoadedCallbacks = new List<CoreEventHandler>();
		private bool mPlugInsLoaded;

		/// <summary>Registers every type of a plug-in assembly (see RegisterType).</summary>
		public void RegisterAssembly(Assembly assembly)
		{
			foreach (Type t in assembly.GetTypes())
			{
				RegisterType(t);
			}
		}

		/// <summary>
		/// Registers a type: it becomes creatable by name, a type matcher is put to use, its class
		/// description (a static field of type ClassDesc declared on it) is recorded, a command
		/// mode description gets its action, and its static ClassInit(Type) runs.
		/// </summary>
		public void RegisterType(Type t)
		{
			mTypes[t.FullName] = t;
			if (t.ContainsGenericParameters)
				return;

			if (typeof(ATypeMatcher).IsAssignableFrom(t) && !t.IsAbstract)
			{
				ATypeMatcher matcher = (ATypeMatcher)Activator.CreateInstance(t, true);
				mTypeMatchers[matcher.Source] = matcher;
			}

			ClassDesc cd = FindClassDesc(t);
			if (cd != null)
			{
				mClassDescs[t] = cd;
				ACommandModeClassDesc modeDesc = cd as ACommandModeClassDesc;
				if (modeDesc != null)
					CommandModeManager.Instance.AddCommandMode(modeDesc);
			}

			MethodInfo init = t.GetMethod("ClassInit", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
			                              null, new Type[] { typeof(Type) }, null);
			if (init != null)
				init.Invoke(null, new object[] { t });
		}

		/// <summary>The class description of the type, or null if it has none.</summary>
		public ClassDesc GetClassDesc(Type t)
		{
			ClassDesc cd;
			if (!mClassDescs.TryGetValue(t, out cd))
			{
				cd = FindClassDesc(t);
				if (cd != null)
					mClassDescs[t] = cd;
			}
			return cd;
		}

		private static ClassDesc FindClassDesc(Type t)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (typeof(ClassDesc).IsAssignableFrom(f.FieldType))
					return (ClassDesc)f.GetValue(null);
			}
			return null;
		}

		/// <summary>Creates an object of the named type (full or short name) with its parameterless constructor.</summary>
		public object CreateInstance(string typeName)
		{
			return Activator.CreateInstance(FindType(typeName), true);
		}

		private Type FindType(string typeName)
		{
			Type t;
			if (mTypes.TryGetValue(typeName, out t))
				return t;
			foreach (Type registered in mTypes.Values)
			{
				if (registered.Name == typeName)
					return registered;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(typeName);
				if (t != null)
					return t;
			}
			ATypeMatcher matcher;
			if (mTypeMatchers.TryGetValue(typeName, out matcher))
				return FindType(matcher.Match(0));
			throw new TypeLoadException("Unknown type " + typeName);
		}

		/// <summary>
		/// Runs the named method of the base class of method's class on obj, without virtual
		/// dispatch (for IOSupport chains). Does nothing when the base class has no such method.
		/// </summary>
		public void CallBaseMethod(object obj, MethodBase method, params object[] args)
		{
			Type baseType = method.DeclaringType.BaseType;
			if (baseType == null)
				return;
			ParameterInfo[] ps = method.GetParameters();
			Type[] types = new Type[ps.Length];
			for (int i = 0; i < ps.Length; i++)
				types[i] = ps[i].ParameterType;
			MethodInfo target = baseType.GetMethod(method.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
			if (target == null || target.IsAbstract)
				return;

			DynamicMethod call = new DynamicMethod("CallBase", typeof(void), new Type[] { typeof(object), typeof(object[]) }, target.DeclaringType, true);
			ILGenerator il = call.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Castclass, target.DeclaringType);
			for (int i = 0; i < types.Length; i++)
			{
				il.Emit(OpCodes.Ldarg_1);
				il.Emit(OpCodes.Ldc_I4, i);
				il.Emit(OpCodes.Ldelem_Ref);
				il.Emit(OpCodes.Unbox_Any, types[i]);
			}
			il.Emit(OpCodes.Call, target);
			if (target.ReturnType != typeof(void))
				il.Emit(OpCodes.Pop);
			il.Emit(OpCodes.Ret);
			((Action<object, object[]>)call.CreateDelegate(typeof(Action<object, object[]>)))(obj, args);
		}

		#region Plug-ins loaded

		/// <summary>
		/// The callback runs once all plug-ins are loaded (at once, if that has already happened).
		/// The types name the classes the callback deals with.
		/// </summary>
		public void AddPlugInsLoadedCallback(CoreEventHandler callback, Type[] types)
		{
			mPlugInsLoadedCallbacks.Add(callback);
			if (mPlugInsLoaded)
				callback();
		}

		/// <summary>Called by the host after the plug-in assemblies are registered.</summary>
		public void PlugInsLoaded()
		{
			mPlugInsLoaded = true;
			foreach (CoreEventHandler callback in mPlugInsLoadedCallbacks.ToArray())
			{
				callback();
			}
		}

		#endregion
	}
}

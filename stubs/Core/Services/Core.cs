// Stand-in for the application core (LANDEFEN.CoreApi.Core); not part of the product.
using System;
using System.Collections.Generic;

namespace LANDEFEN.CoreApi
{
	public delegate void StartupEventHandler(object source, EventArgs args);
	public delegate void ShutdownEventHandler(object source, EventArgs args);
	public delegate void CoreEventHandler();
	public delegate void ProcessIdleHandler(object sender, EventArgs args);

	/// <summary>
	/// Static entry point of the core: the service managers, the scene, the active UI context and
	/// the start-up and shut-down events.
	/// </summary>
	/// <remarks>
	/// The managers exist from the first use. The host then registers each plug-in assembly
	/// (ActionManager.RegisterAssembly, TypeManager.RegisterAssembly, which runs the ClassInit
	/// methods, and PreferencesManager.RegisterPreferences for each preferences class), calls
	/// TypeManager.PlugInsLoaded(), reads Scene.Document (which makes the scene's UI context the
	/// active one) and calls <see cref="Startup"/>; at exit <see cref="Shutdown"/>.
	/// </remarks>
	public sealed class Core
	{
		private static readonly Core msInstance = new Core();
		private static ActionManager msActionManager;
		private static TypeManager msTypeManager;
		private static IDefaultsManager msDefaultsManager;
		private static PreferencesManager msPreferencesManager;
		private static CorePreferencesManager msCorePreferencesManager;
		private static CoreResourceManager msResourceManager;
		private static PathManager msPathManager;
		private static UIContextManager msUIContextManager;
		private static UnitsManager msUnitsManager;
		private static UndoManager msUndoManager;
		private static TimeManager msTimeManager;
		private static AnimationManager msAnimationManager;
		private static CategoryManager msCategoryManager;
		private static ThreadManager msThreadManager;
		private static StatusManager msStatusManager;
		private static ProgressManager msProgressManager;
		private static MemoryManager msMemoryManager;
		private static TempAppDataManager msTempAppDataManager;
		private static CER msCER;
		private static Scene msScene;
		private static Dictionary<Type, object> msServices = new Dictionary<Type, object>();
		private static bool msStarted;
		private static int msUpdateSuspendCount;

		static Core()
		{
			msThreadManager = new ThreadManager();
			msResourceManager = new CoreResourceManager();
			System.Resources.ResourceManager coreStrings = new System.Resources.ResourceManager("LANDEFEN.CoreApi.CoreStrings", typeof(Core).Assembly);
			msResourceManager.RegisterResourceManager("Resource.Kernel.CoreImp", coreStrings);
			msResourceManager.RegisterResourceManager("Resource.UnitNameTable", coreStrings);
			msCategoryManager = new CategoryManager();
			msActionManager = new ActionManager();
			msTypeManager = new TypeManager();
			msDefaultsManager = new DefaultsStore();
			msCorePreferencesManager = new CorePreferencesManager();
			msPreferencesManager = new PreferencesManager();
			msPathManager = new PathManager();
			msUIContextManager = new UIContextManager();
			msUnitsManager = new UnitsManager();
			msUndoManager = new UndoManager();
			msTimeManager = new TimeManager();
			msAnimationManager = new AnimationManager();
			msStatusManager = new StatusManager();
			msProgressManager = new ProgressManager();
			msMemoryManager = new MemoryManager();
			msTempAppDataManager = new TempAppDataManager();
			msCER = new CER();

			// The core's own preferences and actions (undo, redo, object snap).
			msPreferencesManager.RegisterPreferences(typeof(PerformancePreferences));
			msPreferencesManager.RegisterPreferences(typeof(AppearanceStylePreferences));
			msPreferencesManager.RegisterPreferences(typeof(OSnapPreferences));
			msPreferencesManager.RegisterPreferences(typeof(AutoLayerPreferences));
			msActionManager.RegisterAssembly(typeof(Core).Assembly);
		}

		private Core()
		{
		}

		#region Services

		public static ActionManager ActionManager { get { return msActionManager; } }
		public static TypeManager TypeManager { get { return msTypeManager; } }
		public static IDefaultsManager DefaultsManager { get { return msDefaultsManager; } }
		public static PreferencesManager PreferencesManager { get { return msPreferencesManager; } }
		public static CorePreferencesManager CorePreferencesManager { get { return msCorePreferencesManager; } }
		public static CoreResourceManager ResourceManager { get { return msResourceManager; } }
		public static PathManager PathManager { get { return msPathManager; } }
		public static UIContextManager UIContextManager { get { return msUIContextManager; } }
		public static UnitsManager UnitsManager { get { return msUnitsManager; } }
		public static UndoManager UndoManager { get { return msUndoManager; } }
		public static TimeManager TimeManager { get { return msTimeManager; } }
		public static AnimationManager AnimationManager { get { return msAnimationManager; } }
		public static CategoryManager CategoryManager { get { return msCategoryManager; } }
		public static ThreadManager ThreadManager { get { return msThreadManager; } }
		public static StatusManager StatusManager { get { return msStatusManager; } }
		public static ProgressManager ProgressManager { get { return msProgressManager; } }
		public static MemoryManager MemoryManager { get { return msMemoryManager; } }
		public static TempAppDataManager TempAppDataManager { get { return msTempAppDataManager; } }
		public static CER CER { get { return msCER; } }

		/// <summary>The telemetry service, once a plug-in has registered one.</summary>
		public static ICIPManager CIPManager
		{
			get { return (ICIPManager)GetService(typeof(ICIPManager)); }
		}

		/// <summary>The scene; made on first use.</summary>
		public static Scene Scene
		{
			get
			{
				if (msScene == null)
					msScene = new Scene();
				return msScene;
			}
		}

		/// <summary>The UI context whose document and selection the commands work on.</summary>
		public static AUIContext ActiveUIContext
		{
			get { return msUIContextManager.ActiveUIContext; }
		}

		/// <summary>The core itself; it exists once the core is loaded.</summary>
		public static Core CoreInterface
		{
			get { return msInstance; }
		}

		public static void RegisterService(Type serviceType, object service)
		{
			msServices[serviceType] = service;
		}

		public static object GetService(Type serviceType)
		{
			object service;
			msServices.TryGetValue(serviceType, out service);
			return service;
		}

		#endregion

		#region Update suspension

		/// <summary>Nested: updates resume when every SuspendUpdate has its ResumeUpdate.</summary>
		public static void SuspendUpdate()
		{
			msUpdateSuspendCount++;
		}

		public static void ResumeUpdate()
		{
			if (msUpdateSuspendCount > 0)
				msUpdateSuspendCount--;
		}

		#endregion

		#region Start-up and shut-down

		private static StartupEventHandler msStartupHandlers;

		/// <summary>
		/// Raised once the core has started; a handler added later (a palette or view made again
		/// after start-up) is called at once.
		/// </summary>
		public static event StartupEventHandler StartupEvent
		{
			add
			{
				msStartupHandlers += value;
				if (msStarted)
					value(msInstance, EventArgs.Empty);
			}
			remove { msStartupHandlers -= value; }
		}

		public static event ShutdownEventHandler ShutdownEvent;

		/// <summary>True once <see cref="Startup"/> has run.</summary>
		public static bool CoreWasStarted
		{
			get { return msStarted; }
		}

		/// <summary>Raises the start-up event; the host calls it once the plug-ins are loaded.</summary>
		public static void Startup()
		{
			msStarted = true;
			if (msStartupHandlers != null)
				msStartupHandlers(msInstance, EventArgs.Empty);
		}

		/// <summary>Raises the shut-down event.</summary>
		public static void Shutdown()
		{
			if (ShutdownEvent != null)
				ShutdownEvent(msInstance, EventArgs.Empty);
		}

		#endregion
	}
}

// Stand-in for the application core (LANDEFEN.CoreApi services); not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace LANDEFEN.CoreApi
{
	#region Categories

	/// <summary>A category of actions or other objects; IDs are dotted paths ("Category.Actions.Palette").</summary>
	public class Category : IComparable
	{
		private string mID;
		private string mName;

		public Category(string id, string name)
		{
			mID = id;
			mName = name;
		}

		public string ID { get { return mID; } }
		public string Name { get { return mName; } }

		internal string ParentID
		{
			get
			{
				int dot = mID.LastIndexOf('.');
				return dot < 0 ? null : mID.Substring(0, dot);
			}
		}

		/// <summary>Orders by name.</summary>
		public int CompareTo(object obj)
		{
			return string.Compare(mName, ((Category)obj).mName, StringComparison.CurrentCulture);
		}
	}

	/// <summary>An object filed under a category.</summary>
	public interface ICategoryProvider
	{
		Category Category { get; }
	}

	/// <summary>The category tree, and the categorized objects (the registered actions).</summary>
	public class CategoryManager
	{
		private Dictionary<string, Category> mCategories = new Dictionary<string, Category>(StringComparer.Ordinal);
		private List<ICategoryProvider> mObjects = new List<ICategoryProvider>();

		/// <summary>The category with that ID, or null.</summary>
		public Category this[string id]
		{
			get
			{
				Category c = null;
				if (id != null)
					mCategories.TryGetValue(id, out c);
				return c;
			}
		}

		/// <summary>Registers a category; missing parent categories are registered too, named after their last part.</summary>
		public void RegisterCategory(string id, string name)
		{
			if (mCategories.ContainsKey(id))
				return;
			Category c = new Category(id, name);
			mCategories[id] = c;
			string parent = c.ParentID;
			if (parent != null && parent.IndexOf('.') >= 0)
				RegisterCategory(parent, parent.Substring(parent.LastIndexOf('.') + 1));
		}

		/// <summary>The categories directly under id.</summary>
		public IList GetChildCategories(string id)
		{
			ArrayList list = new ArrayList();
			foreach (Category c in mCategories.Values)
			{
				if (c.ParentID == id)
					list.Add(c);
			}
			return list;
		}

		/// <summary>The objects of the type filed under the category (and, if recursive, under its sub-categories).</summary>
		public ICategoryProvider[] GetCategorizedObjects(string id, Type type, bool recursive)
		{
			List<ICategoryProvider> list = new List<ICategoryProvider>();
			foreach (ICategoryProvider o in mObjects)
			{
				if (!type.IsInstanceOfType(o))
					continue;
				Category c = o.Category;
				if (c != null && (c.ID == id || (recursive && c.ID.StartsWith(id + ".", StringComparison.Ordinal))))
					list.Add(o);
			}
			return list.ToArray();
		}

		internal void AddCategorizedObject(ICategoryProvider o)
		{
			mObjects.Add(o);
		}

		internal void RemoveCategorizedObject(ICategoryProvider o)
		{
			mObjects.Remove(o);
		}
	}

	#endregion

	#region Progress and status

	/// <summary>Tracks the progress of one operation and of its parts.</summary>
	public interface IProgressTracker
	{
		void StartTrack();
		void EndTrack();
		/// <summary>A part of this operation; weight is its share of the whole.</summary>
		IProgressTracker CreateChildTracker(string id, float weight);
	}

	/// <summary>Hands out progress trackers and knows which operations are running.</summary>
	public class ProgressManager
	{
		private class Tracker : IProgressTracker
		{
			private ProgressManager mManager;
			private string mID;
			private DateTime mStart;
			private List<Tracker> mChildren = new List<Tracker>();

			public Tracker(ProgressManager manager, string id)
			{
				mManager = manager;
				mID = id;
			}

			public void StartTrack()
			{
				mStart = DateTime.Now;
				mManager.mRunning.Add(this);
			}

			public void EndTrack()
			{
				foreach (Tracker child in mChildren)
				{
					mManager.mRunning.Remove(child);
				}
				mManager.mRunning.Remove(this);
				Trace.WriteLine(mID + ": " + (DateTime.Now - mStart).TotalSeconds.ToString("F2") + " s");
			}

			public IProgressTracker CreateChildTracker(string id, float weight)
			{
				Tracker child = new Tracker(mManager, id);
				mChildren.Add(child);
				child.StartTrack();
				return child;
			}
		}

		private List<IProgressTracker> mRunning = new List<IProgressTracker>();

		public IProgressTracker GetTracker(string id)
		{
			return new Tracker(this, id);
		}
	}

	/// <summary>Messages of the core for the user, written to the trace output.</summary>
	public class StatusManager
	{
		public void WriteCaption(string text, Guid source)
		{
			Trace.WriteLine(text);
		}

		public void WriteComment(string text, Guid source)
		{
			Trace.WriteLine(text);
		}

		public void WriteWarning(string text, Guid source)
		{
			Trace.TraceWarning(text);
		}

		public void WriteError(string text, Guid source)
		{
			Trace.TraceError(text);
		}
	}

	/// <summary>Crash error reporting: collects the data sent with a crash report.</summary>
	public class CER
	{
		private StringBuilder mData = new StringBuilder();

		public void AddCDATA(string data)
		{
			lock (mData)
			{
				mData.AppendLine(data);
			}
		}
	}

	/// <summary>Debug output, per debug category (a category is engaged when its debug flag is on).</summary>
	public static class DebugPrinter
	{
		public static bool DebugCategoryEngaged(string category)
		{
			return Core.CorePreferencesManager.DebugFlag[category];
		}

		public static void WriteLine(string text)
		{
			Debug.WriteLine(text);
		}
	}

	#endregion

	#region Threads and memory

	public delegate void BackgroundTaskHandler(object data);

	/// <summary>The main (UI) thread, idle notification and background tasks.</summary>
	public class ThreadManager
	{
		private Thread mMainThread = Thread.CurrentThread;
		private ProcessIdleHandler mProcessIdle;

		public Thread MainThread
		{
			get { return mMainThread; }
		}

		/// <summary>Raised when the message loop of the thread that subscribed runs out of messages.</summary>
		public event ProcessIdleHandler ProcessIdle
		{
			add
			{
				if (mProcessIdle == null)
					Application.Idle += ApplicationIdle;
				mProcessIdle += value;
			}
			remove
			{
				mProcessIdle -= value;
				if (mProcessIdle == null)
					Application.Idle -= ApplicationIdle;
			}
		}

		private void ApplicationIdle(object sender, EventArgs e)
		{
			if (mProcessIdle != null)
				mProcessIdle(this, e);
		}

		/// <summary>Runs task(data) later, in queue order, on the main window's thread (the tasks
		/// update the views); on a pool thread while there is no main window.</summary>
		public void QueueBackgroundTask(BackgroundTaskHandler task, object data, bool exclusive, float priority)
		{
			Form form = LANDEFEN.AppApi.App.TopLevelForm;
			if (form != null && form.IsHandleCreated)
				form.BeginInvoke((MethodInvoker)delegate { task(data); });
			else
				ThreadPool.QueueUserWorkItem(delegate(object state) { task(state); }, data);
		}
	}

	/// <summary>Memory use of the application.</summary>
	public class MemoryManager
	{
		/// <summary>Managed memory in use, in kilobytes.</summary>
		public int CurrentMemoryLoad
		{
			get { return (int)(GC.GetTotalMemory(false) / 1024); }
		}

		/// <summary>Frees what can be freed (amount is the load to free, in kilobytes).</summary>
		public void ForceFlush(int amount)
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
	}

	/// <summary>Temporary data attached to objects, by the ID of whoever attached it.</summary>
	public class TempAppDataManager
	{
		private Dictionary<object, Dictionary<object, object>> mData = new Dictionary<object, Dictionary<object, object>>();

		/// <summary>The data attached to obj under id, or null.</summary>
		public object this[object obj, object id]
		{
			get
			{
				Dictionary<object, object> byObject;
				object data = null;
				if (mData.TryGetValue(id, out byObject))
					byObject.TryGetValue(obj, out data);
				return data;
			}
		}

		public void Add(object obj, object id, object data)
		{
			Dictionary<object, object> byObject;
			if (!mData.TryGetValue(id, out byObject))
			{
				byObject = new Dictionary<object, object>();
				mData[id] = byObject;
			}
			byObject[obj] = data;
		}

		/// <summary>Removes everything attached under id.</summary>
		public void RemoveAll(object id)
		{
			mData.Remove(id);
		}
	}

	#endregion

	#region Misc

	/// <summary>The telemetry (customer involvement) service a plug-in registers with Core.RegisterService.</summary>
	public interface ICIPManager
	{
		int TimeStamp { get; }
		bool CIPActive { get; }
		void RegisterWaypoint(string waypointName, string stateName, string attributeName, string attributeValue);
		void RegisterWaypoint(string waypointName, string stateName, string attributeName, int attributeValue);
		void RegisterWaypoint(string waypointName, string stateName, string[] attributeNames, object[] attributeValues);
	}

	/// <summary>
	/// Collects repeated Invoke calls and runs the handlers once, Interval milliseconds after the
	/// first of them, with the arguments of the last. Runs on the UI thread.
	/// </summary>
	public class DeferredEvent
	{
		private EventHandler mHandlers;
		private System.Windows.Forms.Timer mTimer;
		private int mInterval;
		private object mSender;
		private EventArgs mArgs;

		public int Interval
		{
			get { return mInterval; }
			set { mInterval = value; }
		}

		public void Add(EventHandler handler)
		{
			mHandlers += handler;
		}

		public void Invoke(object sender, EventArgs args)
		{
			mSender = sender;
			mArgs = args;
			if (mTimer == null)
			{
				mTimer = new System.Windows.Forms.Timer();
				mTimer.Tick += TimerTick;
			}
			if (!mTimer.Enabled)
			{
				mTimer.Interval = Math.Max(1, mInterval);
				mTimer.Start();
			}
		}

		/// <summary>Drops the calls collected so far.</summary>
		public void ClearAccumulatedEvents()
		{
			if (mTimer != null)
				mTimer.Stop();
		}

		private void TimerTick(object sender, EventArgs e)
		{
			mTimer.Stop();
			if (mHandlers != null)
				mHandlers(mSender, mArgs);
		}
	}

	#endregion
}

// Stand-in for the application core (LANDEFEN.CoreApi dependency notification); not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;

namespace LANDEFEN.CoreApi
{
	/// <summary>Per-object flags; TEMP2 shares its bit with Delete (the range trim clears one and tests the other).</summary>
	[Flags]
	public enum V12ObjectFlags
	{
		None = 0,
		Delete = 1,
		V12FLAG_TEMP2 = Delete,
	}

	/// <summary>Base of every core object: a set of flags.</summary>
	public abstract class V12Object
	{
		[NonSerialized]
		private V12ObjectFlags mFlags;

		public bool TestFlag(V12ObjectFlags flag)
		{
			return (mFlags & flag) != 0;
		}

		public void SetFlag(V12ObjectFlags flag)
		{
			mFlags |= flag;
		}

		internal void ClearFlag(V12ObjectFlags flag)
		{
			mFlags &= ~flag;
		}
	}

	/// <summary>What a dependent answers to a notification; the stand-in goes on in every case.</summary>
	public enum NotificationResult
	{
		Continue = 0,
		ContinueNotification = 0,
		ContinueProcessingPackage = 0,
		NotifyOk = 0,
		Success = 0,
		RemoveMe = 1,
	}

	public delegate NotificationResult DependencyCallback(ref NotificationPackage np);

	/// <summary>A message sent by a node to the nodes that depend on it.</summary>
	public class NotificationPackage
	{
		/// <summary>Something of the originator changed (a value, an attribute, a transform).</summary>
		internal const int ChangeMessage = -2147483647;
		/// <summary>Children were added, removed or rewired.</summary>
		internal const int StructureMessage = -2147483645;
		/// <summary>The originator is going away (deleted, or its document was cleared).</summary>
		public const int ReleaseMessage = -2147483646;

		private readonly int mMessage;
		private readonly object mOriginator;
		private int mID;

		public NotificationPackage(int message, object originator)
		{
			mMessage = message;
			mOriginator = originator;
		}

		public int Message
		{
			get { return mMessage; }
		}

		/// <summary>The node the change happened to.</summary>
		public object Originator
		{
			get { return mOriginator; }
		}

		/// <summary>The slot, in the receiver's targets, of the node that sent this.</summary>
		public int ID
		{
			get { return mID; }
			internal set { mID = value; }
		}

		public bool IsChangeMessage
		{
			get { return mMessage == ChangeMessage; }
		}

		public bool IsStructureChangeMessage
		{
			get { return mMessage == StructureMessage || mMessage == ENNotifyPackage.AddItemMessage; }
		}
	}

	/// <summary>Message numbers shared by the notifications.</summary>
	public static class Notification
	{
		public const int kOnFieldChanged = NotificationPackage.ChangeMessage;
	}

	public static class DependencyNotificationMessages
	{
		/// <summary>Sent by a document after a file was opened into it.</summary>
		public const int PostOpenDocument = -2147483632;
	}

	public enum ENNotification
	{
		Modified = NotificationPackage.ChangeMessage,
	}

	/// <summary>Channel ids named in a notification.</summary>
	public static class GizmoChannelID
	{
		public const int Gizmo = 100;
	}

	/// <summary>The channels (transform, gizmo, ...) a notification is about.</summary>
	public class ChannelIDCollection : List<int>
	{
		public ChannelIDCollection(params int[] ids)
			: base(ids)
		{
		}
	}

	/// <summary>A notification about the named channels of an entity or gizmo.</summary>
	public class ENNotifyPackage : NotificationPackage
	{
		/// <summary>An item was added to the originator (e.g. a geometry container).</summary>
		public const int AddItemMessage = -2147483644;

		public ENNotifyPackage(ENNotification notification, object originator, ChannelIDCollection channels, object sender)
			: this((int)notification, originator, channels, sender)
		{
		}

		internal ENNotifyPackage(int message, object originator, ChannelIDCollection channels, object sender)
			: base(message, originator)
		{
		}
	}

	/// <summary>A node was added to or removed from a container.</summary>
	public class ContainerNotification : NotificationPackage
	{
		public enum ChangeType
		{
			NodeAdded,
			NodeRemoved,
		}

		private readonly ChangeType mType;
		private readonly object mNode;

		internal ContainerNotification(object container, ChangeType type, object node)
			: base(StructureMessage, container)
		{
			mType = type;
			mNode = node;
		}

		public ChangeType Type
		{
			get { return mType; }
		}

		public object Node
		{
			get { return mNode; }
		}
	}

	/// <summary>The view transform of a figure changed.</summary>
	public class ViewTransformNotification : NotificationPackage
	{
		internal ViewTransformNotification(object viewTransform)
			: base(ChangeMessage, viewTransform)
		{
		}
	}

	/// <summary>
	/// A node that others can depend on. A dependent lists the nodes it watches in Targets; when
	/// one of them calls NotifyDependents the package reaches the dependent's NotifyProc. Callbacks
	/// registered during a notification pass run once the outermost pass is over.
	/// </summary>
	public abstract class ADependencyNode : V12Object
	{
		[NonSerialized]
		private List<ADependencyNode> mDependents;
		[NonSerialized]
		private DependencyTargets mTargets;

		private static int msNotifyDepth;
		private static int msSuspendCount;
		private static List<EventHandler> msPostNotifyCallbacks = new List<EventHandler>();

		/// <summary>True while a notification pass is running.</summary>
		public static bool InNotifyProc
		{
			get { return msNotifyDepth > 0; }
		}

		/// <summary>Runs the handler after the current notification pass, or at once outside one.</summary>
		public static void RegisterPostNotifyCallback(EventHandler handler)
		{
			if (msNotifyDepth > 0)
			{
				msPostNotifyCallbacks.Add(handler);
			}
			else
			{
				handler(null, EventArgs.Empty);
			}
		}

		/// <summary>Stops notifications until the matching ResumeNotification; nothing is sent meanwhile.</summary>
		public static void SuspendNotification()
		{
			msSuspendCount++;
		}

		public static void ResumeNotification()
		{
			if (msSuspendCount > 0)
			{
				msSuspendCount--;
			}
		}

		/// <summary>Sends one package per node, with the given message and channels.</summary>
		public static void NotifyByArray<T>(IList<T> nodes, int message, ChannelIDCollection channels, object sender) where T : ADependencyNode
		{
			foreach (T node in nodes)
			{
				node.NotifyDependents(new ENNotifyPackage(message, node, channels, sender));
			}
		}

		/// <summary>The nodes this node watches.</summary>
		public DependencyTargets Targets
		{
			get
			{
				if (mTargets == null)
				{
					mTargets = new DependencyTargets(this);
				}
				return mTargets;
			}
		}

		/// <summary>Called when one of the targets sends a package.</summary>
		protected virtual NotificationResult NotifyProc(ref NotificationPackage np)
		{
			return NotificationResult.Continue;
		}

		/// <summary>Delivers the package to every node that has this node among its targets.</summary>
		public void NotifyDependents(NotificationPackage package)
		{
			if (msSuspendCount > 0 || mDependents == null || mDependents.Count == 0)
			{
				return;
			}
			msNotifyDepth++;
			try
			{
				foreach (ADependencyNode dependent in mDependents.ToArray())
				{
					int slot = dependent.mTargets == null ? -1 : dependent.mTargets.IndexOf(this);
					// A dependent that dropped this target while an earlier one was notified is
					// skipped.
					if (slot < 0)
					{
						continue;
					}
					package.ID = slot;
					dependent.NotifyProc(ref package);
				}
			}
			finally
			{
				msNotifyDepth--;
			}
			if (msNotifyDepth == 0)
			{
				RunPostNotifyCallbacks();
			}
		}

		private static void RunPostNotifyCallbacks()
		{
			while (msPostNotifyCallbacks.Count > 0)
			{
				EventHandler[] callbacks = msPostNotifyCallbacks.ToArray();
				msPostNotifyCallbacks.Clear();
				foreach (EventHandler callback in callbacks)
				{
					callback(null, EventArgs.Empty);
				}
			}
		}

		/// <summary>Stops watching every target.</summary>
		public void DeleteAllDependenciesFromMe()
		{
			if (mTargets != null)
			{
				mTargets.Count = 0;
			}
		}

		internal void AddDependent(ADependencyNode dependent)
		{
			if (mDependents == null)
			{
				mDependents = new List<ADependencyNode>();
			}
			if (!mDependents.Contains(dependent))
			{
				mDependents.Add(dependent);
			}
		}

		internal void RemoveDependent(ADependencyNode dependent)
		{
			if (mDependents != null)
			{
				mDependents.Remove(dependent);
			}
		}
	}

	/// <summary>The slots of nodes a dependency node watches; setting a slot starts watching that node.</summary>
	public class DependencyTargets
	{
		private readonly ADependencyNode mOwner;
		private readonly List<ADependencyNode> mSlots = new List<ADependencyNode>();

		internal DependencyTargets(ADependencyNode owner)
		{
			mOwner = owner;
		}

		public int Count
		{
			get { return mSlots.Count; }
			set
			{
				while (mSlots.Count > value)
				{
					this[mSlots.Count - 1] = null;
					mSlots.RemoveAt(mSlots.Count - 1);
				}
				while (mSlots.Count < value)
				{
					mSlots.Add(null);
				}
			}
		}

		public ADependencyNode this[int index]
		{
			get { return mSlots[index]; }
			set
			{
				ADependencyNode old = mSlots[index];
				if (old == value)
				{
					return;
				}
				mSlots[index] = value;
				if (old != null && !mSlots.Contains(old))
				{
					old.RemoveDependent(mOwner);
				}
				if (value != null)
				{
					value.AddDependent(mOwner);
				}
			}
		}

		internal int IndexOf(ADependencyNode node)
		{
			return mSlots.IndexOf(node);
		}
	}

	/// <summary>A stand-alone dependent that hands every package of its targets to a callback.</summary>
	public class DependencyNotifier : ADependencyNode, IDisposable
	{
		private DependencyCallback mCallback;

		private DependencyNotifier(DependencyCallback callback)
		{
			mCallback = callback;
		}

		public static DependencyNotifier MakeNotifier(ADependencyNode target, DependencyCallback callback)
		{
			DependencyNotifier notifier = new DependencyNotifier(callback);
			notifier.Targets.Count = 1;
			notifier.Targets[0] = target;
			return notifier;
		}

		/// <summary>Watches every dependency node among the targets, one slot each.</summary>
		public static DependencyNotifier MakeNotifier(DependencyCallback callback, IEnumerable targets)
		{
			DependencyNotifier notifier = new DependencyNotifier(callback);
			foreach (object target in targets)
			{
				ADependencyNode node = target as ADependencyNode;
				if (node != null)
				{
					notifier.Targets.Count++;
					notifier.Targets[notifier.Targets.Count - 1] = node;
				}
			}
			return notifier;
		}

		/// <summary>Puts the node in the slot (growing the slots if needed).</summary>
		public void SetWeakDependency(int slot, ADependencyNode node, bool notify)
		{
			if (Targets.Count <= slot)
			{
				Targets.Count = slot + 1;
			}
			Targets[slot] = node;
		}

		protected override NotificationResult NotifyProc(ref NotificationPackage np)
		{
			if (mCallback == null)
			{
				return NotificationResult.Continue;
			}
			return mCallback(ref np);
		}

		public void Dispose()
		{
			DeleteAllDependenciesFromMe();
			mCallback = null;
		}
	}
}

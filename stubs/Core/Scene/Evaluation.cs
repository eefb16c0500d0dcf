// Stand-in for the application core (LANDEFEN.CoreApi evaluation-graph traversal and type metadata); not part of the product.
using System;
using System.Collections.Generic;

namespace LANDEFEN.CoreApi
{
	/// <summary>An element of the animation scene tree (sockets, proc nodes, ...).</summary>
	public interface ISceneElement
	{
	}

	/// <summary>An element as the track and curve editors list it.</summary>
	public class ElementInfo
	{
		private readonly ISceneElement mElement;
		private bool mSelected;

		public ElementInfo(ISceneElement element)
		{
			mElement = element;
		}

		public ISceneElement Element
		{
			get { return mElement; }
		}

		public bool Selected
		{
			get { return mSelected; }
			set { mSelected = value; }
		}
	}

	/// <summary>An element together with the element it was reached from.</summary>
	public class ElementInfoStack : ElementInfo
	{
		private readonly ElementInfo mParentInfo;

		public ElementInfoStack(ISceneElement element, ElementInfo parentInfo)
			: base(element)
		{
			mParentInfo = parentInfo;
		}

		public ElementInfo ParentInfo
		{
			get { return mParentInfo; }
		}
	}

	/// <summary>An animated input of a proc node.</summary>
	public class ProcNodeInfoStack : ElementInfoStack
	{
		public ProcNodeInfoStack(InSocket socket, ElementInfo parentInfo)
			: base(socket, parentInfo)
		{
		}

		public InSocket Socket
		{
			get { return (InSocket)Element; }
		}
	}

	/// <summary>What a scene enumeration is to do after an element was processed.</summary>
	[Flags]
	public enum FilterFlags
	{
		None = 0,
		EnumChildren = 1,
		EnumDrawChildren = 2,
		EnumLinkedElements = 4,
		/// <summary>Process the element itself only.</summary>
		Regular_ElementOnly = 8,
		/// <summary>Process the children only.</summary>
		ChildrenOnly = 16,
		Descend = EnumChildren,
		Continue = EnumChildren,
		TraverseAll = EnumChildren | EnumDrawChildren | EnumLinkedElements,
		All = TraverseAll,
	}

	/// <summary>Called for an element before (true) and after (false) its children.</summary>
	public delegate FilterFlags SceneElementProcessor(ElementInfo eInfo, bool preChildTraversal);

	/// <summary>Enumerates the scene tree under an element, calling the processor on each element.</summary>
	public delegate void SceneEnumerator(ElementInfo eInfo, SceneElementProcessor proc, bool enumerateChildren);

	/// <summary>State handed along a traversal of the evaluation graph.</summary>
	public abstract class ATraversalContext
	{
		private string mTraversalID;

		/// <summary>Names the traversal (e.g. "V12SetRange").</summary>
		public string TraversalID
		{
			get { return mTraversalID; }
			set { mTraversalID = value; }
		}
	}

	/// <summary>An evaluation at a time.</summary>
	public class EvalContext : ATraversalContext
	{
		private readonly TimeValue mTime;

		public EvalContext(TimeValue time)
		{
			mTime = time;
		}

		public TimeValue Time
		{
			get { return mTime; }
		}
	}

	public class TimeContext : EvalContext
	{
		public TimeContext(TimeValue time)
			: base(time)
		{
		}
	}

	/// <summary>The values of the children evaluated so far.</summary>
	public class ChildValuesContainer
	{
	}

	/// <summary>Visits the sockets of the evaluation graph.</summary>
	public abstract class AEvalVisitor
	{
		protected AEvalVisitor()
		{
		}

		/// <summary>Before the socket's sources; false leaves them out.</summary>
		public virtual bool PreVisit(ATraversalContext tc, ChildValuesContainer childValues, ASocket en, ASocket parent)
		{
			return true;
		}
	}

	/// <summary>Clears a flag on every socket it visits.</summary>
	public class V12ObjectFlagClearingVisitor : AEvalVisitor
	{
		private readonly V12ObjectFlags mFlag;

		public V12ObjectFlagClearingVisitor(V12ObjectFlags flag)
		{
			mFlag = flag;
		}

		public override bool PreVisit(ATraversalContext tc, ChildValuesContainer childValues, ASocket en, ASocket parent)
		{
			en.ClearFlag(mFlag);
			return true;
		}
	}

	/// <summary>
	/// Walks the evaluation graph depth first from a socket towards its sources: an input leads
	/// to the output wired to it, an output to the inputs of its node it is computed from.
	/// </summary>
	public static class DFTraverser
	{
		public static void Traverse(ASocket root, AEvalVisitor visitor, ATraversalContext context, ChildValuesContainer childValues, int flags)
		{
			Visit(root, null, visitor, context, childValues, new HashSet<ASocket>());
		}

		private static void Visit(ASocket socket, ASocket parent, AEvalVisitor visitor, ATraversalContext context,
			ChildValuesContainer childValues, HashSet<ASocket> seen)
		{
			if (socket == null || !seen.Add(socket))
				return;
			if (!visitor.PreVisit(context, childValues, socket, parent))
				return;
			InSocket input = socket as InSocket;
			if (input != null)
			{
				Visit(input.Connection, socket, visitor, context, childValues, seen);
				return;
			}
			OutSocket output = socket as OutSocket;
			if (output != null && output.OwningProcNode != null)
			{
				foreach (InSocket source in output.OwningProcNode.InSockets)
				{
					if (output.DependsOnInSocket(source))
						Visit(source, socket, visitor, context, childValues, seen);
				}
			}
		}
	}

	/// <summary>What reflection found on a type, kept per type.</summary>
	public class MetaDataCache
	{
		private static readonly Dictionary<Type, MetaDataCache> msCache = new Dictionary<Type, MetaDataCache>();

		private readonly object[] mClassAttributes;
		private readonly Type[] mInterfaces;

		private MetaDataCache(Type type)
		{
			mClassAttributes = type.GetCustomAttributes(true);
			// Each interface after the ones it extends, so the most derived come last.
			List<Type> interfaces = new List<Type>(type.GetInterfaces());
			interfaces.Sort(delegate(Type a, Type b) { return a.GetInterfaces().Length.CompareTo(b.GetInterfaces().Length); });
			mInterfaces = interfaces.ToArray();
		}

		public static MetaDataCache GetMetaData(Type type)
		{
			lock (msCache)
			{
				MetaDataCache data;
				if (!msCache.TryGetValue(type, out data))
				{
					data = new MetaDataCache(type);
					msCache.Add(type, data);
				}
				return data;
			}
		}

		/// <summary>The attributes of the class, inherited ones included.</summary>
		public object[] ClassAttributes
		{
			get { return mClassAttributes; }
		}

		/// <summary>The interfaces the type implements, each after the interfaces it extends.</summary>
		public Type[] Interfaces
		{
			get { return mInterfaces; }
		}
	}
}

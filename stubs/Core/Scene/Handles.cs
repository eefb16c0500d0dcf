// Stand-in for the application core (LANDEFEN.Kernel.V12Interfaces handles, LANDEFEN.CoreApi names); not part of the product.
using System;
using System.Threading;

namespace LANDEFEN.Kernel.V12Interfaces
{
	/// <summary>The id by which a document finds one of its objects; 0 means not (or no longer) set.</summary>
	[Serializable]
	public struct Handle
	{
		private long mID;

		internal Handle(long id)
		{
			mID = id;
		}

		public bool IsInitialized
		{
			get { return mID != 0; }
		}

		internal long ID
		{
			get { return mID; }
		}
	}

	/// <summary>An object that carries a handle.</summary>
	public interface IHandleProvider
	{
		Handle Handle { get; set; }
	}

	public static class HandleSetter
	{
		/// <summary>Makes the handle stand for the id.</summary>
		public static void SetHandle(ref Handle handle, long id)
		{
			handle = new Handle(id);
		}
	}

	/// <summary>Hands out the next unused handle id.</summary>
	internal static class HandleSource
	{
		private static long msLast;

		public static Handle Next()
		{
			return new Handle(Interlocked.Increment(ref msLast));
		}
	}
}

namespace LANDEFEN.CoreApi
{
	/// <summary>An object known by a name, such as a document's custom objects.</summary>
	public interface INamedObject
	{
		string Name { get; set; }
	}

	/// <summary>A node of the scene graph.</summary>
	public interface INode
	{
		string Name { get; }
	}
}

// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph view masks); not part of the product.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi.SceneGraph
{
	public enum MakeNewMaskFlags
	{
		/// <summary>A copy of the mask, used by no one yet.</summary>
		MakeNewCloneType,
	}

	/// <summary>A mask clipping what a figure or an entity shows; either one simple mask or a nest of them.</summary>
	public interface IViewMask
	{
		/// <summary>How many figures, entities and nested masks use this mask.</summary>
		int RefCount { get; }

		/// <summary>The simple masks the mask is made of.</summary>
		IList<ISimpleViewMask> MaskList { get; }

		ViewMaskManager Manager { get; }
	}

	/// <summary>One mask shape, placed by its own transform.</summary>
	public interface ISimpleViewMask : IViewMask
	{
		/// <summary>True when the mask belongs to a block reference (and goes with it).</summary>
		bool BlockReferenceOwnsMask { get; }

		Matrix3 LocalToWorldTransform { get; set; }

		IViewMask MakeNewMask(MakeNewMaskFlags flags, object owner);
	}

	/// <summary>Makes masks out of simple masks.</summary>
	public class ViewMaskManager
	{
		internal static readonly ViewMaskManager Instance = new ViewMaskManager();

		private ViewMaskManager()
		{
		}

		/// <summary>A mask made of the given simple masks (each counts one more use).</summary>
		public IViewMask MakeNestedMask(ISimpleViewMask[] masks)
		{
			return new NestedViewMask(masks);
		}
	}

	/// <summary>Keeps the use counts of masks as they are set on figures and entities.</summary>
	internal static class ViewMasks
	{
		public static void Swap(ref IViewMask field, IViewMask value)
		{
			if (field is AViewMask)
				((AViewMask)field).mRefCount--;
			field = value;
			if (value is AViewMask)
				((AViewMask)value).mRefCount++;
		}
	}

	internal abstract class AViewMask : IViewMask
	{
		internal int mRefCount;

		public int RefCount
		{
			get { return mRefCount; }
		}

		public abstract IList<ISimpleViewMask> MaskList { get; }

		public ViewMaskManager Manager
		{
			get { return ViewMaskManager.Instance; }
		}
	}

	internal class SimpleViewMask : AViewMask, ISimpleViewMask
	{
		private Matrix3 mLocalToWorld = new Matrix3();
		internal bool mBlockReferenceOwnsMask;

		public override IList<ISimpleViewMask> MaskList
		{
			get { return new ReadOnlyCollection<ISimpleViewMask>(new ISimpleViewMask[] { this }); }
		}

		public bool BlockReferenceOwnsMask
		{
			get { return mBlockReferenceOwnsMask; }
		}

		public Matrix3 LocalToWorldTransform
		{
			get { return mLocalToWorld; }
			set { mLocalToWorld = value; }
		}

		public IViewMask MakeNewMask(MakeNewMaskFlags flags, object owner)
		{
			SimpleViewMask copy = new SimpleViewMask();
			copy.mLocalToWorld = (Matrix3)mLocalToWorld.Clone();
			return copy;
		}
	}

	internal class NestedViewMask : AViewMask
	{
		private readonly ISimpleViewMask[] mMasks;

		public NestedViewMask(ISimpleViewMask[] masks)
		{
			mMasks = (ISimpleViewMask[])masks.Clone();
			foreach (ISimpleViewMask mask in mMasks)
			{
				if (mask is AViewMask)
					((AViewMask)mask).mRefCount++;
			}
		}

		public override IList<ISimpleViewMask> MaskList
		{
			get { return new ReadOnlyCollection<ISimpleViewMask>(mMasks); }
		}
	}
}

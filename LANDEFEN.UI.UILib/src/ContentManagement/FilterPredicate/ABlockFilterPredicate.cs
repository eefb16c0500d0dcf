/*
 * Base for filter predicates that judge only block metadata: an object that is not an
 * IBlockMetadata is excluded, and any other is passed to the subclass's IncludeBlock.
 */
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib.ContentManagement.FilterPredicate
{
	public abstract class ABlockFilterPredicate : AFilterPredicate
	{
		public sealed override bool Equals(AFilterPredicate other)
		{
			if (other == null)
				return false;

			if (other == this)
				return true;

			ABlockFilterPredicate blockFP = other as ABlockFilterPredicate;
			if (blockFP == null)
				return false;

			return Equals(blockFP);
		}

		#region Overridables

		protected sealed override bool IncludeObjectCore(object data)
		{
			IBlockMetadata blockData = data as IBlockMetadata;
			if (blockData == null)
				return false;

			return IncludeBlock(blockData);
		}

		protected abstract bool IncludeBlock(IBlockMetadata data);

		/// <summary>
		/// By default two block predicates are equal when they share a runtime type; subclasses may
		/// override this to compare more.
		/// </summary>
		public virtual bool Equals(ABlockFilterPredicate data)
		{
			return GetType() == data.GetType();
		}

		#endregion
	}
}

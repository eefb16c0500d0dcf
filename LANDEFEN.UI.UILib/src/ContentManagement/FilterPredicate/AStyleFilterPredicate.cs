/*
 * Base for filter predicates over style metadata: objects that are not IStyleMetadata are excluded
 * and the rest go to IncludeStyle. Equality first requires the base AFilterPredicate comparison to
 * accept the other predicate.
 */
using LANDEFEN.CoreApi.Appearances;

namespace LANDEFEN.UI.UILib.ContentManagement.FilterPredicate
{
	public abstract class AStyleFilterPredicate : AFilterPredicate
	{
		public sealed override bool Equals(AFilterPredicate other)
		{
			if (!base.Equals(other))
				return false;

			if (other == this)
				return true;

			AStyleFilterPredicate styleFP = other as AStyleFilterPredicate;
			if (styleFP == null)
				return false;

			return Equals(styleFP);
		}

		#region Overridables

		protected sealed override bool IncludeObjectCore(object data)
		{
			IStyleMetadata styleData = data as IStyleMetadata;
			if (styleData == null)
				return false;

			return IncludeStyle(styleData);
		}

		protected abstract bool IncludeStyle(IStyleMetadata data);

		/// <summary>
		/// Default test: the same runtime type.
		/// </summary>
		public virtual bool Equals(AStyleFilterPredicate data)
		{
			return GetType() == data.GetType();
		}

		#endregion
	}
}

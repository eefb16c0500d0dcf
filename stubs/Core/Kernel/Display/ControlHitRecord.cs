// Stand-in for the application core (LANDEFEN.CoreApi); not part of the product.
namespace LANDEFEN.CoreApi
{
	/// <summary>One hit in an animation track or curve control: what was hit and how.</summary>
	public class ControlHitRecord
	{
		public enum HitType
		{
			/// <summary>A key that is selected, or that the hit has just selected.</summary>
			SelectedKey,
			/// <summary>A key that is not selected.</summary>
			Key,
			RangeStart,
			RangeEnd,
			RangeBar
		}

		private readonly object mNode;
		private HitType mType;
		private readonly int mIndex;

		/// <param name="node">The element hit (its UI handler is looked up from it).</param>
		/// <param name="index">The index of the part hit, such as a key, within the element.</param>
		public ControlHitRecord(object node, HitType type, int index)
		{
			mNode = node;
			mType = type;
			mIndex = index;
		}

		public object Node
		{
			get { return mNode; }
		}

		/// <summary>The index of the part hit within the element.</summary>
		public int Index
		{
			get { return mIndex; }
		}

		public HitType Type
		{
			get { return mType; }
			set { mType = value; }
		}

		/// <summary>True when the hit is on something already selected.</summary>
		public bool HitSelected()
		{
			return mType == HitType.SelectedKey;
		}
	}
}

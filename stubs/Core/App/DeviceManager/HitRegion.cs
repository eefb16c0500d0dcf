// Stand-in for the application core (LANDEFEN.Components.DeviceManager); not part of the product.
using LANDEFEN.MathLib;

namespace LANDEFEN.Components.DeviceManager
{
	/// <summary>
	/// A region of a viewport to hit test, in the viewport's client pixels: a pick box around a
	/// point, or a window dragged across the view.
	/// </summary>
	public class HitRegion
	{
		public enum HitType
		{
			/// <summary>The default pick: the aperture box around Point.</summary>
			Standard,
			/// <summary>The aperture box around Point.</summary>
			PickBox,
			/// <summary>A window; with crossing, touching it is enough, otherwise an object must lie inside.</summary>
			Window
		}

		public enum HitDirection
		{
			Standard,
			Any
		}

		private readonly HitType mType;
		private readonly HitDirection mDirection;
		private readonly bool mUseCrossing;
		private readonly int mAperture;
		private readonly Point2 mPoint;
		private readonly Box2 mBox;

		public HitRegion(HitType type, HitDirection direction, bool useCrossing, int aperture, Point2 point, Box2 box)
		{
			mType = type;
			mDirection = direction;
			mUseCrossing = useCrossing;
			mAperture = aperture;
			mPoint = point;
			mBox = box;
		}

		public HitType Type
		{
			get { return mType; }
		}

		public HitDirection Direction
		{
			get { return mDirection; }
		}

		public bool UseCrossing
		{
			get { return mUseCrossing; }
		}

		/// <summary>Half the pick box size in pixels.</summary>
		public int Aperture
		{
			get { return mAperture; }
		}

		public Point2 Point
		{
			get { return mPoint; }
		}

		public Box2 Box
		{
			get { return mBox; }
		}
	}
}

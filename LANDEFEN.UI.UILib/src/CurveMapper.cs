using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>	A hit test curve enumerator. </summary>
	class HitTestCurveEnum {
		/// <summary>
		/// Hit region in view coordinates. A single point gives an empty rectangle.
		/// </summary>
		private Rectangle mRect;
		/// <summary>	The hits. </summary>
		ArrayList hits;

		private IControl2DViewParams mViewParams;
		/// <summary>	Name of ui category. </summary>
		private string mUICategory;

		/// <summary>	Initializes a new instance of the <see cref="HitTestCurveEnum" /> class. </summary>
		/// <param name="uiHandlerCategory">	Name of category of UI Handler. </param>
		/// <param name="p">	The Point. </param>
		/// <param name="vParams">	The parameters. </param>
		public HitTestCurveEnum(string uiHandlerCategory, Point p,
			IControl2DViewParams vParams) {
			mUICategory = uiHandlerCategory;
			// A zero-size rectangle at the point, used for a click hit test.
			mRect = new Rectangle(p, new Size(0, 0));
			hits = new System.Collections.ArrayList();
			mViewParams = vParams;
		}

		/// <summary>	Initializes a new instance of the <see cref="HitTestCurveEnum" /> class. </summary>
		/// <param name="uiHandlerCategory">	Name of category of UI Handler. </param>
		/// <param name="p1">	The first Point. </param>
		/// <param name="p2">	The second Point. </param>
		/// <param name="vParams">	The parameters. </param>
		public HitTestCurveEnum(string uiHandlerCategory, Point p1, Point p2,
			IControl2DViewParams vParams) {
			mUICategory = uiHandlerCategory;
			Init(p1, p2);
			hits = new System.Collections.ArrayList();
			mViewParams = vParams;
		}

		/// <summary>	Initialize the p1 and p2 to the rect. </summary>
		/// <param name="p1">	The first Point. </param>
		/// <param name="p2">	The second Point. </param>
		private void Init(Point p1, Point p2) {
			// The corners are normalized so that the size is never negative, whichever direction
			// the user dragged.
			if (p2.X < p1.X) {
				int tmp = p1.X;
				p1.X = p2.X;
				p2.X = tmp;
			}
			if (p2.Y < p1.Y) {
				int tmp = p1.Y;
				p1.Y = p2.Y;
				p2.Y = tmp;
			}
			mRect = new System.Drawing.Rectangle(p1, new System.Drawing.Size(p2.X - p1.X,
				p2.Y - p1.Y));
		}

		/// <summary>	Gets or sets the hits. </summary>
		/// <value>	The hits. </value>
		public ArrayList Hits {
			set { hits = value; }
			get { return hits; }
		}

		/// <summary>	Processes. </summary>
		/// <param name="eInfo">	Information describing the element.</param>
		public void Proc(ElementInfo eInfo) {
			// The cast assumes any handler registered under this category is a curve handler. A
			// null result means the element is not a curve and it is skipped.
			ACurveControlUIHandler uih = (ACurveControlUIHandler)UIManager.GetUIHandler(
				mUICategory, eInfo.Element);
			// if it's a curve
			if (uih != null) {
				ProcNodeInfoStack pnis = eInfo as ProcNodeInfoStack;
				// A clone is used so that setting the per-socket units converter does not change
				// the shared view parameters used for other elements.
				IControl2DViewParams viewParams =
					(IControl2DViewParams)mViewParams.Clone();
				if ((pnis != null) && (pnis.Socket.UnitsConverter != null))
					viewParams.UnitsConverter = pnis.Socket.UnitsConverter;
				else
					viewParams.UnitsConverter = Core.UnitsManager.DefaultDimensionlessConverter;
				uih.HitTest(eInfo.Element, Hits, mRect, viewParams);
			}
		}
	}

	/// <summary>	Clear tracking selection. </summary>
	class ClearTrackSelectionEnum {
		/// <summary>	Name of ui category. </summary>
		private string mUICategory;

		/// <summary>	Initializes a new instance of the <see cref="ClearTrackSelectionEnum" /> class. </summary>
		/// <param name="uiHandlerCategory">	Name of category of UI Handler. </param>
		public ClearTrackSelectionEnum(string uiHandlerCategory) {
			mUICategory = uiHandlerCategory;
		}

		/// <summary>	Ends an enumeration. </summary>
		public void EndEnumeration() {
			Core.TempAppDataManager.RemoveAll(this);
		}

		/// <summary>	Processes. </summary>
		/// <param name="eInfo">	Information describing the element.</param>
		/// <param name="preChildTraversal">	True to prechild traversal. </param>
		/// <returns>	A FilterFlags. </returns>
		public FilterFlags Proc(ElementInfo eInfo, bool preChildTraversal) {
			ISceneElement se = eInfo.Element;

			// In the pre-child pass the element is tagged with temporary data owned by this
			// enumerator. An element reached again by another path is skipped. The tags are
			// released in EndEnumeration.
			if (preChildTraversal) {
				if (se is V12Object) {
					if (Core.TempAppDataManager[(V12Object)se, this] != null) {
						// no need to call ClearSelection multiple times
						return FilterFlags.Continue;
					}
					Core.TempAppDataManager.Add((V12Object)se, this, true);
				}
			} else {

				// get handler, call ClearSelection
				AControl2DUIHandler uih =
					(AControl2DUIHandler)UIManager.GetUIHandler(mUICategory, se);
				if (uih != null)
					uih.ClearSelection(se);
			}

			// Children, draw children and linked elements are all visited, which is why the
			// visited-tag guard is needed.
			return (FilterFlags.EnumChildren
				| FilterFlags.EnumDrawChildren
				| FilterFlags.EnumLinkedElements);
		}
	}

	/// <summary>	A time map for moving keys. </summary>
	class MoveKeysTimeMap : IValueMap {
		private double mOffset;
		/// <summary>	The view parameters. </summary>
		IControl2DViewParams mViewParams;

		/// <summary>	Constructor. </summary>
		/// <param name="o">	The o. </param>
		/// <param name="vp">	The vp. </param>
		public MoveKeysTimeMap(double o, IControl2DViewParams vp) {
			mOffset = o;
			mViewParams = vp;
		}

		/// <summary>	Gets or sets the offset. </summary>
		/// <value>	The offset. </value>
		public double Offset {
			get { return mOffset; }
			set { mOffset = value; }
		}

		/// <summary>	Gets the view parameters. </summary>
		/// <value>	The view parameters. </value>
		public IControl2DViewParams ViewParams {
			get { return mViewParams; }
		}

		/// <summary>	Maps. </summary>
		/// <param name="t">	The double to process. </param>
		/// <param name="weight">	The weight to use. </param>
		/// <returns>	A double. </returns>
		public double Map(double t, double weight) {
			// old callback implementation just exploited weights
			// to interpolate back to zero
			return mViewParams.SnapX(t + mOffset * weight);
		}
	}

	/// <summary>	A value map for moving keys. </summary>
	class MoveKeysValueMap : IValueMap {
		private double mOffset;
		/// <summary>	The view parameters. </summary>
		IControl2DViewParams mViewParams;

		/// <summary>	Constructor. </summary>
		/// <param name="o">	The o. </param>
		/// <param name="vp">	The vp. </param>
		public MoveKeysValueMap(double o, IControl2DViewParams vp) {
			mOffset = o;
			mViewParams = vp;
		}

		/// <summary>	Gets or sets the offset. </summary>
		/// <value>	The offset. </value>
		public double Offset {
			get { return mOffset; }
			set { mOffset = value; }
		}

		/// <summary>	Gets the view parameters. </summary>
		/// <value>	The view parameters. </value>
		public IControl2DViewParams ViewParams {
			get { return mViewParams; }
		}

		/// <summary>	Maps. </summary>
		/// <param name="t">	The double to process. </param>
		/// <param name="weight">	The weight to use. </param>
		/// <returns>	A double. </returns>
		public double Map(double t, double weight) {
			// old callback implementation just exploited weights
			// to interpolate back to zero
			return mViewParams.SnapY(t + mOffset * weight);
		}
	}

	/// <summary>	An enumerator that moves keys. </summary>
	class MoveKeysEnum {
		/// <summary>	The value. </summary>
		double mValue;
		/// <summary>	The time map. </summary>
		MoveKeysTimeMap mTimeMap;
		/// <summary>	The value map. </summary>
		MoveKeysValueMap mValueMap;

		/// <summary>	The hit. </summary>
		ControlHitRecord mHit;

		/// <summary>	Name of ui category. </summary>
		private string mUICategory;

		/// <summary>	Initializes a new instance of the <see cref="MoveKeysEnum" /> class. </summary>
		/// <param name="uiHandlerCategory">	Name of category of UI Handler. </param>
		/// <param name="x">	The x coordinate. </param>
		/// <param name="y">	The y coordinate. </param>
		/// <param name="vParams">	The parameters. </param>
		/// <param name="hit">	The hit. </param>
		public MoveKeysEnum(string uiHandlerCategory, double x, double y,
			IControl2DViewParams vParams, ControlHitRecord hit) {
			mUICategory = uiHandlerCategory;
			mTimeMap = new MoveKeysTimeMap(x, vParams);
			mValueMap = new MoveKeysValueMap(y, vParams);
			mHit = hit;
			mValue = y;
		}

		/// <summary>	Ends an enumeration. </summary>
		public void EndEnumeration() {
			Core.TempAppDataManager.RemoveAll(this);
		}

		/// <summary>	Processes. </summary>
		/// <param name="eInfo">	Information describing the element.</param>
		/// <param name="preChildTraversal">	True to prechild traversal. </param>
		/// <returns>	A FilterFlags. </returns>
		public FilterFlags Proc(ElementInfo eInfo, bool preChildTraversal) {
			ISceneElement se = eInfo.Element;

			if (preChildTraversal) {
				if (se is V12Object) {
					// Elements already handled through another path return Continue so their keys
					// are not moved twice.
					if (Core.TempAppDataManager[(V12Object)se, this] != null) {
						return FilterFlags.Continue;
					}
					Core.TempAppDataManager.Add((V12Object)se, this, true);
				}
			} else {
				AControl2DUIHandler uih = (AControl2DUIHandler)UIManager.GetUIHandler(
					mUICategory, se);
				if (uih != null) {
					// Time is mapped for every handler, and value only for curve handlers.
					uih.MapX(se, mTimeMap, mTimeMap.ViewParams, true, mHit);
					// if value is zero, no need to map this
					if (mValue != 0 && uih is ACurveControlUIHandler) {
						ProcNodeInfoStack pnis = eInfo as ProcNodeInfoStack;
						// The clone receives the socket's units converter for the value mapping.
						// The time map itself keeps the original parameters.
						IControl2DViewParams viewParams =
							(IControl2DViewParams)mTimeMap.ViewParams.Clone();
						if ((pnis != null) && (pnis.Socket.UnitsConverter != null)) {
							viewParams.UnitsConverter = pnis.Socket.UnitsConverter;
						}
						else {
							viewParams.UnitsConverter = Core.UnitsManager.DefaultDimensionlessConverter;
						}
						uih.MapY(se, mValueMap, viewParams, true, mHit);
					}
				}
			}

			return (FilterFlags.EnumChildren
				| FilterFlags.EnumDrawChildren
				| FilterFlags.EnumLinkedElements);
		}
	}
}

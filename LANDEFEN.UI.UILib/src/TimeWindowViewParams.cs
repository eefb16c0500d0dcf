/*
 * Holds the pan, zoom and snapping state of a time-based 2D view and converts between seconds or
 * values and pixel coordinates. Changing Pan, XZoom or YZoom raises ParamsChanged, but only when
 * the new value differs from the old one. On the X axis, seconds are turned into frames through
 * the time manager's frame rate, scaled by XZoom and shifted by Pan.X. The Y axis is scaled by
 * YZoom and negated, so larger values are drawn higher. WarpX unwarps times through ancestor time
 * warps of the element stack that callers set with SceneTreeInfo before drawing or hit-testing a
 * track and clear afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Represnts the view params for Track View and Dope Sheet
	/// </summary>
	public class TimeWindowViewParams : IControl2DViewParams, ICloneable
	{

		#region Private Members
		/// <summary>
		/// Pixel offset: XToView subtracts Pan.X from the scaled X, and YToView adds Pan.Y before
		/// negating.
		/// </summary>
		private Point mPan;
		private double mYZoom;
		private double mXZoom;
		private bool mSnapX;
		private bool mSnapY;
		private AUnitsConverter mUConverter;
		/// <summary>
		/// Element stack of the track being processed, set through SceneTreeInfo; WarpX walks up
		/// its parents.
		/// </summary>
		private ElementInfoStack	mEInfo;
		private Control2D mOwner;
		#endregion

		#region Constructor
		/// <summary>
		/// With these defaults, time 0 maps to pixel 0*rate*1 - (-30) = 30.
		/// </summary>
		public TimeWindowViewParams(Control2D owner)
		{
			this.mXZoom = 1;
			this.mYZoom = 1.67f;
			this.mPan = new Point (-30, -177);
			this.mUConverter = null;
			this.mSnapX = true;
			this.mSnapY = false;
			this.mEInfo = null;
			this.mOwner = owner;
		}

		/// <summary>
		/// Used only by Clone. The element stack and owner are shared with the source, and the new
		/// instance starts with no ParamsChanged subscribers.
		/// </summary>
		private TimeWindowViewParams(TimeWindowViewParams viewParams)
		{
			this.mXZoom = viewParams.mXZoom;
			this.mYZoom = viewParams.mYZoom;
			this.mPan = viewParams.mPan;
			this.mUConverter = viewParams.mUConverter;
			this.mSnapX = viewParams.mSnapX;
			this.mSnapY = viewParams.mSnapY;
			this.mEInfo = viewParams.mEInfo;
			this.mOwner = viewParams.mOwner;
		}
		#endregion

		#region IControl2DViewParams Members

		// Event that fires off when the params change
		public event Control2D.ViewParamsChangedHandler ParamsChanged;

		public object Clone() 
		{
			return new TimeWindowViewParams(this);
		}

		public Control2D Owner
		{
			get
			{
				return this.mOwner;
			}
		}

		public Point Pan
		{
			get
			{
				return this.mPan;
			}
			set
			{
				// Assigning the current value does not raise ParamsChanged.
				if (this.mPan != value)
				{
					this.mPan = value;
					this.OnParamsChanged();
				}
			}
		}

		public double YZoom
		{
			get
			{
				return this.mYZoom;
			}
			set
			{
				if (this.mYZoom != value)
				{
					this.mYZoom = value;
					// Zero or negative zooms are stored as 0.0001, which keeps the divisions in
					// YFromView and YOffsetFromView off zero.
					if (this.mYZoom <= 0.0001)
					{
						this.mYZoom = 0.0001;
					}
					this.OnParamsChanged();
				}
			}
		}

		public double XZoom
		{
			get
			{
				return this.mXZoom;
			}
			set
			{
				if (this.mXZoom != value)
				{
					this.mXZoom = value;
					if (this.mXZoom < 0.0001f)
					{
						this.mXZoom = 0.0001f;
					}
					this.OnParamsChanged();
				}
			}
		}

		public AUnitsConverter UnitsConverter
		{
			get
			{
				return this.mUConverter;
			}
			set
			{
				this.mUConverter = value;
			}
		}

		/// <summary>
		/// Inverse of XToView, from pixel to frames to seconds: with rate 30, XZoom 1 and Pan.X
		/// -30, pixel 60 gives (60-30)/1 = 30 frames, which is 1 second.
		/// </summary>
		public double XFromView(int v)
		{
			double val = (v + this.Pan.X)/this.XZoom;
			return val / Core.TimeManager.FrameRate;
		}

		/// <summary>
		/// The pan is not applied, so this converts pixel distances such as drag deltas into
		/// seconds.
		/// </summary>
		public double XOffsetFromView(int xOffset)
		{
			return xOffset/this.XZoom/Core.TimeManager.FrameRate;
		}

		/// <summary>
		/// The scaled frame is truncated to int before the pan is subtracted.
		/// </summary>
		public int XToView(double t)
		{
			double val = t*Core.TimeManager.FrameRate;
			return ((int)(val * this.XZoom) - this.Pan.X);

		}
		/// <summary>
		/// With YZoom 2 and Pan.Y -177, value 10 gives 20-177 = -157, which is negated to pixel
		/// 157.
		/// </summary>
		public int YToView(double val)
		{
			int v = (int)(val * this.YZoom) + this.Pan.Y;
			return -v;
		}

		/// <summary>
		/// Inverse of YToView: pixel 157 gives (157-177)/2 = -10, which is negated back to 10.
		/// </summary>
		public double YFromView(int y)
		{
			double val = (y + this.Pan.Y)/this.YZoom;
            return -val;
		}

		public double YOffsetFromView(int yOffset)
		{
			double val = yOffset / this.YZoom;
			return -val;
		}


		/// <summary>
		/// When snapping is on, the time manager snaps the time and the result is returned in
		/// seconds.
		/// </summary>
		public double SnapX(double t)
		{
			if (this.mSnapX)
			{
				TimeValue tv = Core.TimeManager.SnapTime(new TimeValue(t));
				return tv.Seconds;
			}
			else
			{
				return t;
			}
		}

		public double SnapY(double val)
		{
			if (this.mSnapY)
			{
				return val;
			}
			else
			{
				return val;
			}
		}

		public bool XSnapping
		{
			get
			{
				return this.mSnapX;
			}
			set
			{
				this.mSnapX = value;
			}
		}

		public bool YSnapping
		{
			get
			{
				return this.mSnapY;
			}
			set
			{
				this.mSnapY = value;
			}
		}

		public double WarpX(double val)
		{
			// The value is returned unchanged unless the debug flag "WarpKeyTimesinTrackEditor" is
			// set.
			bool widgetKeysNotWarped = Core.CorePreferencesManager.DebugFlag["WarpKeyTimesinTrackEditor"];
			if (widgetKeysNotWarped == false)
			{
				return val;
			}

			TimeValue t = new TimeValue(val);
			
			if(mEInfo != null && this.Owner is TrackControl)
			{
				ElementInfo eInfoStackPrev = mEInfo.ParentInfo;
				// Walking upward, the first ancestor that is not an ASocket is passed over, and
				// each ITimeWarp ancestor above it unwarps t. The walk ends at a null parent or
				// after the first parent that is not an ElementInfoStack.
				bool skip = true;
				while(eInfoStackPrev != null)
				{
					if(!(eInfoStackPrev.Element is ASocket))
					{
						// warp range data using parent's time warp
						if(!skip && eInfoStackPrev.Element is ITimeWarp)
						{
							ITimeWarp TW = (ITimeWarp)eInfoStackPrev.Element;
							t = TW.UnWarp(t, Interval.Never);
						}
						skip = false;
					}
					ElementInfoStack eInfoStack = eInfoStackPrev as ElementInfoStack;
					if(eInfoStack == null)
						break;
					eInfoStackPrev = eInfoStack.ParentInfo;
				}
			}
			return t.Seconds;
	
		}

		public ElementInfoStack SceneTreeInfo
		{
			set
			{
				// Setting null makes WarpX return its input unconverted.
				this.mEInfo = value as ElementInfoStack;
			}
		}

		#endregion

		// now our methods
		private void OnParamsChanged()
		{
			// The event is raised with empty args, and only when it has subscribers.
			if (this.ParamsChanged != null)
			{
				this.ParamsChanged(this, new EventArgs());
			}
		}
	}
}

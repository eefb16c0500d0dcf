// Stand-in for the application core (LANDEFEN.CoreApi time and animation); not part of the product.
using System;
using System.Collections.Generic;

namespace LANDEFEN.CoreApi
{
	/// <summary>A point in animation time, in seconds.</summary>
	public struct TimeValue : IComparable
	{
		private double mSeconds;

		public static readonly TimeValue Zero = new TimeValue(0);
		public static readonly TimeValue PositiveInfinity = new TimeValue(double.PositiveInfinity);
		public static readonly TimeValue NegativeInfinity = new TimeValue(double.NegativeInfinity);

		public TimeValue(double seconds)
		{
			mSeconds = seconds;
		}

		public double Seconds
		{
			get { return mSeconds; }
		}

		public static implicit operator double(TimeValue t)
		{
			return t.mSeconds;
		}

		public static TimeValue operator -(TimeValue a, TimeValue b)
		{
			return new TimeValue(a.mSeconds - b.mSeconds);
		}

		public static bool operator ==(TimeValue a, TimeValue b) { return a.mSeconds == b.mSeconds; }
		public static bool operator !=(TimeValue a, TimeValue b) { return a.mSeconds != b.mSeconds; }
		public static bool operator <(TimeValue a, TimeValue b) { return a.mSeconds < b.mSeconds; }
		public static bool operator >(TimeValue a, TimeValue b) { return a.mSeconds > b.mSeconds; }
		public static bool operator <=(TimeValue a, TimeValue b) { return a.mSeconds <= b.mSeconds; }
		public static bool operator >=(TimeValue a, TimeValue b) { return a.mSeconds >= b.mSeconds; }

		public override bool Equals(object obj)
		{
			return obj is TimeValue && ((TimeValue)obj).mSeconds == mSeconds;
		}

		public override int GetHashCode()
		{
			return mSeconds.GetHashCode();
		}

		public int CompareTo(object obj)
		{
			return mSeconds.CompareTo(((TimeValue)obj).mSeconds);
		}

		public override string ToString()
		{
			return mSeconds.ToString();
		}
	}

	/// <summary>A closed range of time; Never is the empty range.</summary>
	public struct Interval
	{
		private TimeValue mStart;
		private TimeValue mEnd;
		private bool mEmpty;

		/// <summary>The empty interval.</summary>
		public static readonly Interval Never = new Interval(false);

		/// <summary>forever true gives the interval of all time, false the empty one.</summary>
		public Interval(bool forever)
		{
			mStart = TimeValue.NegativeInfinity;
			mEnd = TimeValue.PositiveInfinity;
			mEmpty = !forever;
		}

		public Interval(TimeValue start, TimeValue end)
		{
			mStart = start;
			mEnd = end;
			mEmpty = false;
		}

		public TimeValue Start
		{
			get { return mStart; }
			set { mStart = value; mEmpty = false; }
		}

		public TimeValue End
		{
			get { return mEnd; }
			set { mEnd = value; mEmpty = false; }
		}

		public bool IsEmpty
		{
			get { return mEmpty; }
		}

		public bool IsInfinite
		{
			get { return !mEmpty && (double.IsInfinity(mStart.Seconds) || double.IsInfinity(mEnd.Seconds)); }
		}

		public bool IsInstant
		{
			get { return !mEmpty && mStart == mEnd; }
		}

		public bool InInterval(TimeValue t)
		{
			return !mEmpty && mStart <= t && t <= mEnd;
		}
	}

	/// <summary>An element that maps its parent's time to its own (and back).</summary>
	public interface ITimeWarp
	{
		/// <summary>The parent time for a time of this element.</summary>
		TimeValue UnWarp(TimeValue t, Interval valid);
		/// <summary>The range, in parent time, over which this element plays range.</summary>
		Interval GetPlaybackRange(Interval range);
	}

	/// <summary>A named time line and its animation range.</summary>
	public class Timeline
	{
		private Interval mAnimationRange;

		public Timeline(Interval animationRange)
		{
			mAnimationRange = animationRange;
		}

		public Interval AnimationRange
		{
			get { return mAnimationRange; }
			set { mAnimationRange = value; }
		}
	}

	/// <summary>The current time, the frame rate and the time lines.</summary>
	public class TimeManager
	{
		private TimeValue mCurrentTime = TimeValue.Zero;
		private double mFrameRate = 30;
		private Dictionary<string, Timeline> mTimelines = new Dictionary<string, Timeline>(StringComparer.Ordinal);

		public TimeManager()
		{
			mTimelines["Global Time"] = new Timeline(new Interval(TimeValue.Zero, new TimeValue(100 / mFrameRate)));
		}

		public TimeValue CurrentTime
		{
			get { return mCurrentTime; }
			set { mCurrentTime = value; }
		}

		/// <summary>Frames per second.</summary>
		public double FrameRate
		{
			get { return mFrameRate; }
		}

		public Dictionary<string, Timeline> Timelines
		{
			get { return mTimelines; }
		}

		public TimeValue FrameToTimeValue(int frame)
		{
			return new TimeValue(frame / mFrameRate);
		}

		/// <summary>The nearest frame.</summary>
		public int TimeValueToFrame(TimeValue t)
		{
			return (int)Math.Round(t.Seconds * mFrameRate);
		}

		/// <summary>The time of the nearest frame.</summary>
		public TimeValue SnapTime(TimeValue t)
		{
			return FrameToTimeValue(TimeValueToFrame(t));
		}
	}

	/// <summary>Animation state; ReferenceTime is the time unanimated values are read at.</summary>
	public class AnimationManager
	{
		private TimeValue mReferenceTime = TimeValue.Zero;

		public TimeValue ReferenceTime
		{
			get { return mReferenceTime; }
			set { mReferenceTime = value; }
		}
	}
}

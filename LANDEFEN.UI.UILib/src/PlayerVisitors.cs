/*
 * Helpers for editing track ranges. TrimRangeVisitor is an evaluation visitor that trims each
 * socket once to the interval between its evaluation time and a fixed start time.
 * AdjustRangeTimeMap is a value map that shifts times by an offset, weighted by which part of a
 * range bar was hit.
 */
using System;
using LANDEFEN.CoreApi;
using LANDEFEN.MathLib;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	internal class TrimRangeVisitor : AEvalVisitor
	{
		private TimeValue mStartTime;
        string mUICategory;

		public TrimRangeVisitor(string uiHandlerCategory, TimeValue startTime):
			base()
        {
            mUICategory = uiHandlerCategory;
			mStartTime = startTime;
		}
		
		public override bool PreVisit(
			ATraversalContext tc,
			ChildValuesContainer childValues,
			ASocket en,
			ASocket parent)
        {
			// The Delete flag marks a socket already visited; such a socket is not trimmed again.
			if(en.TestFlag(V12ObjectFlags.Delete))
            {
				return false;
			}

			EvalContext c = tc as EvalContext;
			en.SetFlag(V12ObjectFlags.Delete);
            ATrackControlUIHandler uih = (ATrackControlUIHandler)UIManager.GetUIHandler(mUICategory, en);
			if(uih != null)
            {
				Interval range;
				// The interval is ordered so its start is never after its end. An evaluation time
				// of 20 with a start of 50 gives [20, 50].
				if(c.Time < mStartTime)
                {
					range = new Interval(c.Time, mStartTime);
				}
                else
                {
					range = new Interval(mStartTime, c.Time);
				}
				uih.TrimRange(en, range);
			}
			return true;
		}
	}

    internal class AdjustRangeTimeMap : IValueMap
    {
        double mOffset;
        ControlHitRecord mHitData;
        Interval mRange;

        IControl2DViewParams mViewParams;
        public AdjustRangeTimeMap(double o, Interval animRange, ControlHitRecord hitData, IControl2DViewParams vp)
        {
            mOffset = o;
            mRange = animRange;
            mHitData = hitData;
            mViewParams = vp;
        }

        public IControl2DViewParams ViewParams
        {
            get { return mViewParams; }
        }

        public double Map(double t, double weight)
        {
            switch (mHitData.Type)
            {
                case ControlHitRecord.HitType.RangeBar:
                    // Hitting the bar moves every time by the full offset, then snaps the result.
                    return mViewParams.SnapX(t + mOffset);
                case ControlHitRecord.HitType.RangeStart:
                    // A zero-length range would divide by zero, so the time moves by the full
                    // offset without snapping.
                    if (mRange.Start == mRange.End)
                    {
                        return (t + mOffset);
                    }
                    TimeValue length = mRange.End - mRange.Start;
                    // The offset is weighted by distance from the end. For range 0–100 and offset
                    // 10, t=0 becomes 10, t=50 becomes 55, and t=100 stays 100.
                    double wt = (mRange.End - t) / length;
                    return mViewParams.SnapX(t + mOffset * wt);
                case ControlHitRecord.HitType.RangeEnd:
                    if (mRange.Start == mRange.End)
                    {
                        return (t + mOffset);
                    }
                    length = mRange.End - mRange.Start;
                    // The mirror case, weighted by distance from the start. For range 0–100 and
                    // offset 10, t=0 stays 0 and t=100 becomes 110.
                    wt = (t - mRange.Start) / length;
                    return mViewParams.SnapX(t + mOffset * wt);
            }
            // Any other hit type leaves the time unchanged.
            return t;
        }
    }
}

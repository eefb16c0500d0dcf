using System.Windows.Forms;
using System;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls.SchematicControl {
  /// <summary>
  /// This scrolls the schematic control to a specified point.
  /// An exponential drop off is amplied in the scrolling.
  /// </summary>
  internal class TimerScroll {
    SchematicControl mSv;
    Timer mScrollTimer;
    float mScrollPercent;
    float mScrollIncr = .01f;
    Point mStartPan;

    bool mZoom;
    float mStartZoom;
    float mEndZoom;
  
    Point mCenter;

    public TimerScroll(SchematicControl sv, Point center) {
      mSv = sv;
      mZoom = false;
      mCenter = center;
      mStartPan = mSv.Pan;
    }

    public TimerScroll(SchematicControl sv, Point center, float zoomTarget) {
      mSv = sv;
      mZoom = true;
      mStartZoom = mSv.Zoom;
      mEndZoom = zoomTarget;
      mCenter = center;
      mStartPan = mSv.Pan;
    }

    bool DoneScrolling() {
      if (mScrollTimer == null) { 
        return true;
      }

      if((mScrollPercent > 1) || (mScrollPercent < 0)) {
        mScrollTimer.Stop();
        mScrollTimer = null;
        mSv.TimerScroll = null;
        if (mScrollPercent < 0) {
          if (mZoom) {
            mSv.Zoom = mStartZoom;
          }
          mSv.Pan = mStartPan;
          return true;
        }
        if (mZoom) {
          mSv.Zoom = mEndZoom;
        }

        int cx = (int)mSv.TransformToView(mCenter.X);
        int cy = (int)mSv.TransformToView(mCenter.Y);
        Point p = new Point(cx - mSv.Width/2, cy - mSv.Height/2);
        mSv.Pan = p;

        return true;
      }

      return false;
    }

    /// <summary>
    /// Stop Scrolling due to manual interaction
    /// </summary>
    public void Stop() {
      mScrollTimer.Stop();
    }
 
    /// <summary>
    /// Used for switching direction / speed / or to stop with the 
    /// same timer object.
    /// </summary>
    public void StartScroll(float incr, int startDelay) {
      if(mScrollTimer == null) {
        mScrollTimer = new Timer();
        mScrollTimer.Interval = startDelay;
        mScrollTimer.Tick += new EventHandler(TimerTick);
        mScrollIncr = incr;
        mScrollPercent = (incr < 0) ? 1 : 0;
        mScrollTimer.Start();
      } else {
        if (mScrollPercent < 0) {
          mScrollPercent = 0;
        }
        if (mScrollPercent > 1) {
          mScrollPercent = 1;
        }
        mScrollIncr = incr;
      }
    }

    /// <summary>
    /// Timer tick function
    /// </summary>
    void TimerTick(object sender, EventArgs ea) {
      if (DoneScrolling()) {
        return;
      }
      mScrollTimer.Interval = 30;
      double f = 1.5 * (1 - mScrollPercent);

      f = Math.Exp(-(f*f));

      if (mZoom) {
        mSv.Zoom = (float)(f * (mEndZoom - mStartZoom) + mStartZoom);
      }

      int cx = (int)mSv.TransformToView(mCenter.X);
      int cy = (int)mSv.TransformToView(mCenter.Y);
      Point p = new Point(cx - mSv.Width/2, cy - mSv.Height/2);

      Point pan = new Point(
          (int)(f * (p.X - mStartPan.X) + mStartPan.X),
          (int)(f * (p.Y - mStartPan.Y) + mStartPan.Y));
      mSv.Pan = pan;

      mScrollPercent += mScrollIncr; 
    }
  }
}

/*
 * A Windows Forms timer that splits a duration into a fixed number of equal ticks, tracks progress
 * as a fraction, and stops itself after the last tick.
 */
using System;
namespace LANDEFEN.UI.CustomControls
{
    internal class FloatTimer : System.Windows.Forms.Timer
    {
        float mPercent;
        int mCallbackNum;
        int mNumSteps;

        public FloatTimer(int duration, int numSteps)
        {
            // Integer division: a duration of 300 over 10 steps gives an Interval of 30.
            Interval = duration / numSteps;
            mPercent = 0;
            mNumSteps = numSteps;
            mCallbackNum = 0;
        }

        public float Percent
        {
            get { return mPercent; }
        }

        public bool FirstTick
        {
            get { return (mCallbackNum == 1); }
        }

        public bool LastTick
        {
            get { return (mCallbackNum == mNumSteps); }
        }

        protected override void OnTick(EventArgs e)
        {
            mCallbackNum++;
            mPercent = (float)mCallbackNum / (float)mNumSteps;
            // The counters update before Tick handlers run, so handlers see Percent 0.3 on the
            // third of ten ticks and LastTick true on the final one, before Stop.
            base.OnTick(e);

            if (mNumSteps == mCallbackNum)
            {
                Stop();
            }
        }
    }
}

/*
 * Reports the progress of a frame countdown. Percent, FirstTick and LastTick are all derived from
 * the total frame count and the frames still remaining.
 */
namespace LANDEFEN.UI.CustomControls
{
    using System;

    public class FrameTickEventArgs : EventArgs
    {
        private int mTotalFrames;
        private int mRemainFrames;

        public FrameTickEventArgs(int totalFrames, int remainFrames)
        {
            this.mTotalFrames = totalFrames;
            this.mRemainFrames = remainFrames;
        }

        #region Property
        public float Percent
        {
            // Example: total 10 with 7 remaining gives 1 - 0.7 = 0.3. A total of zero divides by
            // zero in float and yields NaN or Infinity rather than throwing.
            get { return 1.0f - (float)this.mRemainFrames / (float)this.mTotalFrames; }
        }

        public bool FirstTick
        {
            // True once one frame has been used, which means the countdown is decremented before
            // these arguments are built.
            get { return this.mRemainFrames == this.mTotalFrames - 1; }
        }

        public bool LastTick
        {
            get { return this.mRemainFrames < 1; }
        }
        #endregion
    }
}

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// 动作
    /// </summary>
    public abstract class AAnimationJob
    {
        /// <summary>
        /// Set by the executor when the job is queued.
        /// </summary>
        private UIAnimationExecutor mContext;

        /// <summary>
        /// 动作名称
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// 动画的帧数
        /// </summary>
        public abstract int TotalFrames { get; }

        /// <summary>
        /// 上下文（父容器）
        /// </summary>
        public UIAnimationExecutor Context
        {
            get { return mContext; }
            internal set { mContext = value; }
        }

        /// <summary>
        /// 在开始时调用的方法
        /// </summary>
        public virtual void Begin()
        {
        }

        /// <summary>
        /// 在一帧结束时调用的方法
        /// </summary>
        /// <param name="e"></param>
        public virtual void OnFrameTick(FrameTickEventArgs e)
        {
        }

        /// <summary>
        /// 在结束时调用的方法
        /// </summary>
        public virtual void End()
        {
        }
    }
}

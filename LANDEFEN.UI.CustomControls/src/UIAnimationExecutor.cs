/*
 * Runs animation jobs grouped into numbered queues: different queues advance side by side, while
 * jobs within one queue run one after another in append order. Callers fill queues with
 * AppendTask, then call BeginAnimation, which either drives frames from a Windows Forms timer or,
 * when Animate is false, gives every job a single final tick at once. Each frame advances the head
 * job of every non-null queue between FrameBegin and FrameEnd; AnimationEnd fires once no queue
 * remains.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using LANDEFEN;


namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// 动画执行者
    /// </summary>
    public class UIAnimationExecutor : IDisposable
    {
        #region Constants

        /// <summary>
        /// Growth scales the requested queueId, not the current length: appending to queue 10 with
        /// 10 slots gives (int)(10 × 1.2) = 12 slots, enough for that index.
        /// </summary>
        const float kQueueIncreaseRatio = 1.2f;
        const int kInitialQueueNumber = 10;

        #endregion

        #region Variables

        // 是否动画
        private bool mAnimate;

        // 帧率
	    private int mFramesPerSecond = 15;
	
        // 当前队列数不足时，扩充队列
        private Queue<AAnimationJob>[] mJobQueues;

        /// <summary>
        /// Count of non-null queue slots; zero means every appended job has finished.
        /// </summary>
        private int mRemainActiveQueues;

        // 每个任务的剩余帧数
        private Dictionary<AAnimationJob, int> mJobFramesRemain;

        // 定时器（用于唤起动画）
        private Timer mTimer;

        #endregion

        #region Properties

        // 是否动画
        public virtual bool Animate
        {
            // Read only by BeginAnimation, so a change mid-run affects the next run.
            get { return mAnimate; }
            set { mAnimate = value; }
        }

        // 帧率
        public virtual int FrameRate
        {
            // Read only when a timer is created.
            get { return mFramesPerSecond; }
            set { mFramesPerSecond = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// 某一帧开始时发生
        /// </summary>
        public event EventHandler FrameBegin;

        /// <summary>
        /// 某一帧结束时发生
        /// </summary>
        public event EventHandler FrameEnd;

        /// <summary>
        /// 动画开始时发生
        /// </summary>
        public event EventHandler AnimationBegin;

        /// <summary>
        /// 动画结束时发生
        /// </summary>
        public event EventHandler AnimationEnd;

        #endregion

        /// <summary>
        /// 添加一个任务到指定队列
        /// </summary>
        /// <param name="queueId"></param>
        /// <param name="task"></param>
        public void AppendTask(int queueId, AAnimationJob task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task could not be null");
            }

            if (task.TotalFrames < 1)
            {
                throw new ArgumentException("There should be at least 1 frames");
            }

            if (queueId < 0)
            {
                throw new IndexOutOfRangeException("queueId can not be negative");
            }

            if (queueId + 1 > mJobQueues.Length)
            {
                Queue<AAnimationJob>[] jobQueues = new Queue<AAnimationJob>[(int)(queueId * kQueueIncreaseRatio)];
                mJobQueues.CopyTo(jobQueues, 0);
                mJobQueues = jobQueues;
            }

            // A null slot is either new or already drained; either way it becomes active again.
            if (mJobQueues[queueId] == null)
            {
                mJobQueues[queueId] = new Queue<AAnimationJob>();
                mRemainActiveQueues++;
            }

            mJobQueues[queueId].Enqueue(task);

            task.Context = this;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public UIAnimationExecutor()
        {
            mRemainActiveQueues = 0;
            mJobQueues = new Queue<AAnimationJob>[kInitialQueueNumber];
            mJobFramesRemain = new Dictionary<AAnimationJob, int>();
        }

        /// <summary>
        /// 开启动画
        /// </summary>
        public void BeginAnimation()
        {
            // Raised before either path, so handlers see it even when jobs then run immediately.
            OnAnimationBegin(EventArgs.Empty);

            // With no jobs and Animate true, the timer still starts; its first tick finds no
            // active queues and ends the animation.
            if (this.Animate)
            {
                StartTimer();
            }
            else
            {
                ProcessJobsImmediate();
                OnAnimationEnd(EventArgs.Empty);
            }
        }

        /// <summary>
        /// 在帧开始时调用的方法
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnFrameBegin(EventArgs e)
        {
            if (FrameBegin != null)
            {
                FrameBegin(this, e);
            }
        }

        /// <summary>
        /// 在帧结束时调用的方法
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnFrameEnd(EventArgs e)
        {
            if (FrameEnd != null)
            {
                FrameEnd(this, e);
            }
        }

        /// <summary>
        /// 动画执行时调用的方法
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnAnimationBegin(EventArgs e)
        {
            if (AnimationBegin != null)
            {
                AnimationBegin(this, e);
            }
        }

        protected virtual void OnAnimationEnd(EventArgs e)
        {
            if (AnimationEnd != null)
            {
                AnimationEnd(this, e);
            }
        }

        /// <summary>
        /// 判断是否所有动作都完成了
        /// </summary>
        private void CheckAnimationEnd()
        {
            if (mRemainActiveQueues == 0)
            {
                // The timer is stopped before the event, so an AnimationEnd handler can append
                // jobs and call BeginAnimation again, which builds a fresh timer.
                StopTimer();
                OnAnimationEnd(EventArgs.Empty);
            }
        }

        private void ProcessJobsImmediate()
        {
            // Each pass is one frame running the head job of every active queue from Begin to End,
            // so a queue holding three jobs needs three passes.
            while (mRemainActiveQueues > 0)
            {
                OnFrameBegin(EventArgs.Empty);

                // 只对每个队列的第一个动作进行帧计算
                for (int i = 0; i < mJobQueues.Length; i++)
                {
                    Queue<AAnimationJob> jobQueue = mJobQueues[i];
                    if (jobQueue != null)
                    {
                        AAnimationJob job = jobQueue.Dequeue();
                        job.Begin();
                        // 0 is what the timed path passes on a job's last frame, so each job
                        // receives only that final tick.
                        FrameTickEventArgs arg = new FrameTickEventArgs(job.TotalFrames, 0);
                        job.OnFrameTick(arg);
                        job.End();

                        if (jobQueue.Count == 0)
                        {
                            mJobQueues[i] = null;
                            mRemainActiveQueues--;
                        }
                    }
                }

                OnFrameEnd(EventArgs.Empty);
            }
        }

        private void StopTimer()
        {
            if (mTimer != null)
            {
                mTimer.Stop();
                // Nulled so a later StartTimer creates a new timer.
                mTimer.Dispose();
                mTimer = null;
            }
        }

        private void StartTimer()
        {
            if (mTimer == null)
            {
                mTimer = new Timer();
                // Integer division: the default 15 frames per second gives 66 ms between ticks.
                mTimer.Interval = 1000 / this.FrameRate;
                mTimer.Tick += new EventHandler(TimerTick);
                mTimer.Start();
            }
        }

        /// <summary>
        /// FrameEnd handlers run before CheckAnimationEnd may stop the timer and raise
        /// AnimationEnd.
        /// </summary>
        void TimerTick(object sender, EventArgs e)
        {
            // 一帧开始
            OnFrameBegin(EventArgs.Empty);

            // 执行动作
            TickingJobs(EventArgs.Empty);

            // 一帧结束
            OnFrameEnd(EventArgs.Empty);

            // 检查全部动画是否完成
            CheckAnimationEnd();
        }

        private void TickingJobs(EventArgs eventArgs)
        {
            // 只对每个队列的第一个动作进行帧计算
            for (int i = 0; i < mJobQueues.Length; i++)
            {
                Queue<AAnimationJob> jobQueue = mJobQueues[i];
                if (jobQueue != null)
                {
                    // Peek keeps the job at the head until its frames run out, so later jobs in
                    // this queue wait.
                    AAnimationJob job = jobQueue.Peek();
                    // A job missing from the dictionary is on its first frame, so its count is
                    // seeded and Begin runs once.
                    if (!mJobFramesRemain.ContainsKey(job))
                    {
                        mJobFramesRemain[job] = job.TotalFrames;
                        job.Begin();
                    }

                    // Decrementing before the tick means a 3-frame job sees remaining values 2, 1
                    // and 0, ending on the third tick.
                    mJobFramesRemain[job]--;

                    FrameTickEventArgs e = new FrameTickEventArgs(job.TotalFrames, mJobFramesRemain[job]);
                    job.OnFrameTick(e);

                    if (mJobFramesRemain[job] <= 0)
                    {
                        job.End();
                        jobQueue.Dequeue();
                        if (jobQueue.Count == 0)
                        {
                            mJobQueues[i] = null;
                            mRemainActiveQueues--;
                        }
                        // Removing the entry lets the same instance be appended again and restart
                        // from its full frame count.
                        mJobFramesRemain.Remove(job);
                    }
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Only stops the timer; queued jobs stay and AnimationEnd is not raised.
        /// </summary>
        public void Dispose()
        {
            StopTimer();
        }

        #endregion
    }
}

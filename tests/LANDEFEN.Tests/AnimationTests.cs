/*
 * Checks how UIAnimationExecutor runs queued animation jobs. Each Job writes the begin, per-frame
 * and end calls it receives into a shared list, and the tests compare that list with the expected
 * order. One test turns animation on and pumps window messages until AnimationEnd fires. The other
 * leaves animation off and expects every job to finish within BeginAnimation itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;
using Xunit;

namespace LANDEFEN.Tests
{
	public class AnimationTests
	{
		/// <summary>Writes what the executor asks of it into a shared log.</summary>
		class Job : AAnimationJob
		{
			readonly string mName;
			readonly int mFrames;
			readonly List<string> mLog;
			public Job(string name, int frames, List<string> log) { mName = name; mFrames = frames; mLog = log; }
			public override string Name { get { return mName; } }
			public override int TotalFrames { get { return mFrames; } }
			public override void Begin() { mLog.Add(mName + " begin"); }
			/// <summary>
			/// Percent is the share of TotalFrames done, so fade's first of 2 frames logs 0.5 and
			/// slide's first of 3 logs 0.33 under the 0.## format.
			/// </summary>
			public override void OnFrameTick(FrameTickEventArgs e) { mLog.Add(mName + " " + e.Percent.ToString("0.##")); }
			public override void End() { mLog.Add(mName + " end"); }
		}

		[Fact]
		public void QueuesPlayTheirJobsFrameByFrameSideBySide()
		{
			List<string> log = new List<string>();
			using (UIAnimationExecutor executor = new UIAnimationExecutor { Animate = true, FrameRate = 100 })
			{
				executor.AppendTask(0, new Job("fade", 2, log));
				executor.AppendTask(0, new Job("grow", 1, log));
				// A queue past the first ten makes room for itself.
				executor.AppendTask(12, new Job("slide", 3, log));
				bool ended = false;
				executor.AnimationEnd += delegate { ended = true; };
				executor.BeginAnimation();
				// The five-second limit bounds the wait, so a run that never raises AnimationEnd
				// fails at the assert instead of hanging.
				DateTime limit = DateTime.Now.AddSeconds(5);
				while (!ended && DateTime.Now < limit)
					Application.DoEvents();
				Assert.True(ended);
			}
			// One frame a tick for the head job of each queue; a queue's next job starts the tick
			// after the one before it ends.
			Assert.Equal(new[] {
				"fade begin", "fade 0.5", "slide begin", "slide 0.33",
				"fade 1", "fade end", "slide 0.67",
				"grow begin", "grow 1", "grow end", "slide 1", "slide end" }, log);
		}

		[Fact]
		public void WithoutAnimationEveryJobEndsAtOnce()
		{
			List<string> log = new List<string>();
			UIAnimationExecutor executor = new UIAnimationExecutor();
			executor.AppendTask(0, new Job("fade", 5, log));
			executor.AppendTask(0, new Job("grow", 2, log));
			executor.AppendTask(1, new Job("slide", 3, log));
			int ends = 0;
			executor.AnimationEnd += delegate { ends++; };
			executor.BeginAnimation();
			Assert.Equal(1, ends);
			// Without animation the head job of each queue runs in turn: fade from queue 0, then
			// slide from queue 1, then grow, the second job of queue 0. AnimationEnd fires once,
			// before BeginAnimation returns.
			Assert.Equal(new[] { "fade begin", "fade 1", "fade end", "slide begin", "slide 1", "slide end", "grow begin", "grow 1", "grow end" }, log);
			Assert.Throws<ArgumentException>(() => executor.AppendTask(0, new Job("none", 0, log)));
		}
	}
}

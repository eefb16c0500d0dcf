// Stand-in for the application core (LANDEFEN.Components.Viewport.ViewPanelAPI); not part of the product.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.DeviceManager;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Display.DisplayEvaluation;
using LANDEFEN.Display;
using LANDEFEN.MathLib;

namespace LANDEFEN.Components.Viewport.ViewPanelAPI
{
	/// <summary>
	/// A view onto the page. Page coordinates have their origin at the page centre with Y up;
	/// the view shows the page point Center in the middle of its window, at ZoomFactor times
	/// PixelsPerUnit pixels per page unit. The drawing happens in a child window (Controls[0],
	/// the SceneVisualizer's Window). A redraw asked for (by invalidating the window) draws the
	/// scene into a picture the window then shows, and is reported as an evaluation through
	/// EvaluationEvent: its start, its progress and its end. A redraw that takes long (many
	/// objects) goes on in steps with the program's messages handled between them, the window
	/// showing the last whole picture until it ends; a redraw asked for meanwhile follows it.
	/// The mouse goes to the base command mode of App.CommandModeManager.
	/// </summary>
	public class AView3D : UserControl
	{
		private static readonly List<AView3D> msViews = new List<AView3D>();

		/// <summary>How long a redraw draws before it lets the program handle its messages.</summary>
		private const int kStepMilliseconds = 25;

		private readonly ViewWindow mWindow;
		private readonly SceneVisualizer mSceneVisualizer;
		private float mZoomFactor = 1f;
		private PointF mCenter = PointF.Empty;
		private Bitmap mPicture;
		private Bitmap mNextPicture;
		private Graphics mNextGraphics;
		private IEnumerator<float> mRedraw;
		private Timer mStepTimer;
		private bool mRedrawAsked = true;
		private bool mShowingPicture;

		public event EventHandler ZoomFactorChanged;
		public event EventHandler<EvaluationEventArgs> EvaluationEvent;

		public AView3D()
		{
			mWindow = new ViewWindow(this);
			mWindow.Dock = DockStyle.Fill;
			Controls.Add(mWindow);
			mSceneVisualizer = new SceneVisualizer(this, mWindow);
			msViews.Add(this);
		}

		/// <summary>The views that exist, for the display manager.</summary>
		internal static IList<AView3D> Views
		{
			get { return msViews; }
		}

		public SceneVisualizer SceneVisualizer
		{
			get { return mSceneVisualizer; }
		}

		/// <summary>Screen pixels per page unit at a zoom factor of 1.</summary>
		public virtual float PixelsPerUnit
		{
			get { return 1f; }
		}

		public float ZoomFactor
		{
			get { return mZoomFactor; }
			set
			{
				if (value > 0 && value != mZoomFactor)
				{
					mZoomFactor = value;
					mWindow.Invalidate();
					if (ZoomFactorChanged != null)
					{
						ZoomFactorChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>The page point shown in the middle of the view.</summary>
		public PointF Center
		{
			get { return mCenter; }
			set
			{
				mCenter = value;
				mWindow.Invalidate();
			}
		}

		private float Scale
		{
			get { return mZoomFactor * PixelsPerUnit; }
		}

		/// <summary>The page point under a point of the view's client area.</summary>
		public Point3 MapScreenToPage(int x, int y)
		{
			Size size = mWindow.ClientSize;
			return new Point3(
				mCenter.X + (x - size.Width / 2f) / Scale,
				mCenter.Y - (y - size.Height / 2f) / Scale,
				0);
		}

		/// <summary>The point of the view's client area that shows a page point.</summary>
		public PointF MapPageToScreen(float x, float y)
		{
			Size size = mWindow.ClientSize;
			return new PointF(
				size.Width / 2f + (x - mCenter.X) * Scale,
				size.Height / 2f - (y - mCenter.Y) * Scale);
		}

		public HitItems HitTestSceneRegion(HitRegion region, bool needFullList)
		{
			return App.DisplayManager.HitTestSceneRegion(mSceneVisualizer, 1, region, needFullList);
		}

		/// <summary>Draws the scene in client coordinates, piece by piece, giving the progress (0..1) after each piece.</summary>
		protected virtual IEnumerable<float> PaintScene(Graphics g)
		{
			yield break;
		}

		/// <summary>Called when the mouse is pressed in the view, before the command mode gets it.</summary>
		protected virtual void OnViewMouseDown(MouseEventArgs e)
		{
		}

		/// <summary>Begins drawing the scene into the next picture.</summary>
		private void StartRedraw()
		{
			mRedrawAsked = false;
			Size size = new Size(Math.Max(1, mWindow.ClientSize.Width), Math.Max(1, mWindow.ClientSize.Height));
			if (mNextPicture == null || mNextPicture.Size != size)
			{
				if (mNextPicture != null)
				{
					mNextPicture.Dispose();
				}
				mNextPicture = new Bitmap(size.Width, size.Height);
			}
			mNextGraphics = Graphics.FromImage(mNextPicture);
			RaiseEvaluation(EvaluationEventArgs.EventType.EvaluationStart, 0f);
			mRedraw = PaintScene(mNextGraphics).GetEnumerator();
			Step(false);
		}

		/// <summary>
		/// Draws on until the redraw ends or has taken a step's time; then the rest follows on a
		/// timer, after the messages and timers waiting. An ended redraw's picture is shown (when
		/// not painting already).
		/// </summary>
		private void Step(bool show)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (mRedraw.MoveNext())
			{
				RaiseEvaluation(EvaluationEventArgs.EventType.Progress, mRedraw.Current);
				if (watch.ElapsedMilliseconds >= kStepMilliseconds)
				{
					if (mStepTimer == null)
					{
						mStepTimer = new Timer();
						mStepTimer.Interval = 1;
						mStepTimer.Tick += delegate
						{
							mStepTimer.Stop();
							Step(true);
						};
					}
					mStepTimer.Start();
					return;
				}
			}
			EndRedraw();
			Bitmap shown = mPicture;
			mPicture = mNextPicture;
			mNextPicture = shown;
			if (show)
			{
				mShowingPicture = true;
				mWindow.Invalidate();
				mShowingPicture = false;
			}
		}

		private void EndRedraw()
		{
			mRedraw.Dispose();
			mRedraw = null;
			mNextGraphics.Dispose();
			mNextGraphics = null;
			RaiseEvaluation(EvaluationEventArgs.EventType.EvaluationEnd, 1f);
		}

		private void RaiseEvaluation(EvaluationEventArgs.EventType type, float progress)
		{
			if (EvaluationEvent != null)
			{
				EvaluationEvent(this, new EvaluationEventArgs(type, progress));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				msViews.Remove(this);
				if (mStepTimer != null)
				{
					mStepTimer.Dispose();
				}
				if (mRedraw != null)
				{
					EndRedraw();
				}
				if (mPicture != null)
				{
					mPicture.Dispose();
				}
				if (mNextPicture != null)
				{
					mNextPicture.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>The window the view draws into.</summary>
		private class ViewWindow : Control
		{
			private readonly AView3D mView;

			public ViewWindow(AView3D view)
			{
				mView = view;
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
					| ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			}

			/// <summary>
			/// The core's view is a window of its own, outside the dialog-key handling of the
			/// controls around it: keys such as Tab go on to the shortcuts.
			/// </summary>
			protected override bool ProcessDialogKey(Keys keyData)
			{
				return false;
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);
				HitTest(e, false);
			}

			protected override void OnMouseWheel(MouseEventArgs e)
			{
				base.OnMouseWheel(e);
				HitTest(e, true);
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				base.OnMouseDown(e);
				mView.OnViewMouseDown(e);
				ACommandMode mode = App.CommandModeManager.BaseMode;
				if (mode != null)
				{
					mode.OnMouseDown(mView, e);
				}
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				base.OnMouseUp(e);
				ACommandMode mode = App.CommandModeManager.BaseMode;
				if (mode != null)
				{
					mode.OnMouseUp(mView, e);
				}
			}

			/// <summary>Lets the base mode look at the point and shows its cursor.</summary>
			private void HitTest(MouseEventArgs e, bool mouseWheel)
			{
				ACommandMode mode = App.CommandModeManager.BaseMode;
				if (mode != null)
				{
					float hitDistance = float.MaxValue;
					mode.HitTest(mView, e, mouseWheel, ref hitDistance);
					mView.Cursor = mode.StandardCursor;
				}
			}

			/// <summary>Asks for a redraw, unless the view only shows the picture it drew.</summary>
			protected override void OnInvalidated(InvalidateEventArgs e)
			{
				base.OnInvalidated(e);
				if (!mView.mShowingPicture)
				{
					mView.mRedrawAsked = true;
				}
			}

			/// <summary>Starts the redraw asked for (when none is under way) and shows the last whole picture.</summary>
			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				if (mView.mRedrawAsked && mView.mRedraw == null)
				{
					mView.StartRedraw();
				}
				if (mView.mPicture != null)
				{
					e.Graphics.DrawImageUnscaled(mView.mPicture, 0, 0);
				}
			}
		}
	}
}

// Rubber band of the host's tools; stands in for the host program's tool plug-ins; not part of the product.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LANDEFEN.Components.Viewport.ViewPanelAPI;

namespace LANDEFEN.Host.Tools
{
	/// <summary>
	/// A rectangle dragged with the mouse in a viewport, in the client pixels of the viewport's
	/// drawing window, drawn as a dashed frame over the scene while the drag lasts.
	/// </summary>
	internal class DragRectangle
	{
		/// <summary>A drag no wider and no higher than this many pixels counts as a click.</summary>
		private const int kClickSize = 3;

		private AView3D mView;
		private Point mStart;
		private Point mEnd;
		private bool mFromCenter;

		/// <summary>True between Start and Stop.</summary>
		public bool Dragging
		{
			get { return mView != null; }
		}

		/// <summary>When set, the start point is the rectangle's centre instead of a corner.</summary>
		public bool FromCenter
		{
			get { return mFromCenter; }
			set { mFromCenter = value; }
		}

		/// <summary>The point the drag started at.</summary>
		public Point StartPoint
		{
			get { return mStart; }
		}

		/// <summary>True when the drag is a right-to-left one (a crossing window for selection).</summary>
		public bool LeftwardDrag
		{
			get { return mEnd.X < mStart.X; }
		}

		/// <summary>The dragged rectangle with a positive size.</summary>
		public Rectangle Bounds
		{
			get
			{
				if (mFromCenter)
				{
					int dx = Math.Abs(mEnd.X - mStart.X);
					int dy = Math.Abs(mEnd.Y - mStart.Y);
					return Rectangle.FromLTRB(mStart.X - dx, mStart.Y - dy, mStart.X + dx, mStart.Y + dy);
				}
				return Rectangle.FromLTRB(Math.Min(mStart.X, mEnd.X), Math.Min(mStart.Y, mEnd.Y),
					Math.Max(mStart.X, mEnd.X), Math.Max(mStart.Y, mEnd.Y));
			}
		}

		/// <summary>True when the mouse hardly moved between Start and Stop.</summary>
		public bool IsClick
		{
			get { return Math.Abs(mEnd.X - mStart.X) <= kClickSize && Math.Abs(mEnd.Y - mStart.Y) <= kClickSize; }
		}

		public void Start(AView3D view, Point location)
		{
			mView = view;
			mStart = location;
			mEnd = location;
		}

		/// <summary>Moves the free corner and draws the frame over a fresh paint of the scene.</summary>
		public void Drag(Point location)
		{
			mEnd = location;
			Control window = mView.SceneVisualizer.Window;
			window.Refresh();
			using (Graphics g = window.CreateGraphics())
			using (Pen pen = new Pen(Color.Black))
			{
				pen.DashStyle = DashStyle.Dash;
				Rectangle bounds = Bounds;
				g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
			}
		}

		/// <summary>Ends the drag at the point and removes the frame.</summary>
		public void Stop(Point location)
		{
			mEnd = location;
			mView.SceneVisualizer.Window.Invalidate();
			mView = null;
		}
	}
}

/*
 * Implements a splitter bar that resizes a neighbouring control inside an AutoLayoutPanel by
 * changing that control's size hint, not by moving itself. A left press finds the neighbour,
 * suspends the panel's layout and adds a 5-pixel preview splitter at the press point. Mouse moves
 * slide the preview. Release applies the dragged distance to the neighbour's width or height,
 * clamped to MinimumDistance and MaximumDistance, and lays the panel out again. A right press
 * during a drag removes the preview without resizing. The IAutoLayoutControl members forward to
 * the wrapped AutoLayoutControl.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	public class V12Splitter : Splitter, IAutoLayoutControl
	{
		private const int kMinSize = 75;
		private const int kMaxSize = 900;

		private AutoLayoutControl mAutoLayoutControl;
		private int mSplitterBase;
		private V12Splitter mSplitterPreview;
		private AutoLayoutPanel mSV;
		private IAutoLayoutControl mNeighbor;
		private bool mPreRubber;

		public V12Splitter()
		{
			mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, true);
			BackColor = UIColorManager.GetColor("SplitterBar");
			MinimumDistance = kMinSize;
			MaximumDistance = kMaxSize;
		}

		private int mMinimumDistance;
		public int MinimumDistance
		{
			get
			{
				return mMinimumDistance;
			}
			set
			{
				// Raising the minimum above the maximum pulls the maximum up to it, and
				// MaximumDistance pulls the minimum down the same way, so the minimum never
				// exceeds the maximum. For example, Min 75 then Max 50 leaves both at 50.
				mMinimumDistance = value;
				if (mMaximumDistance < value)
				{
					mMaximumDistance = value;
				}
			}
		}

		private int mMaximumDistance;
		public int MaximumDistance
		{
			get
			{
				return mMaximumDistance;
			}
			set
			{
				mMaximumDistance = value;
				if (mMinimumDistance > value)
				{
					mMinimumDistance = value;
				}
			}
		}

		protected override void OnParentChanged(EventArgs args)
		{
			// mSV is null when the parent is not an AutoLayoutPanel, and a left press then does
			// nothing.
			mSV = this.Parent as AutoLayoutPanel;
		}
		
		private void GetPreRubber()
		{
			mPreRubber = true;
			// mPreRubber is true when this splitter comes before the panel's RubberIndex control
			// in window order. Example: with order [0, 1, 2], this splitter at control 1 and
			// RubberIndex 2, the result is true and the neighbour is control 0; with RubberIndex 0
			// the result is false and the neighbour is control 2.
			int[] wo = mSV.GetWindowOrder();
			int r = mSV.RubberIndex;
			for (int i=0; i<(wo.Length-1); i++)
			{
				if (mSV.Controls[wo[i]] == this)
				{
					break;
				}
				if (wo[i] == r)
				{
					mPreRubber = false;
					break;
				}
			}
			// The last slot is never checked, and a splitter in the first slot while before the
			// rubber gets no neighbour.
			for (int i=0; i<(wo.Length-1); i++)
			{
				if (mSV.Controls[wo[i]] == this)
				{
					if (mPreRubber)
					{
						mNeighbor = i > 0 ? (IAutoLayoutControl)mSV.Controls[wo[i-1]] : null;
					}
					else
					{
						mNeighbor = (IAutoLayoutControl)mSV.Controls[wo[i+1]];
					}
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs args)
		{
			if ((args.Button & MouseButtons.Right) == MouseButtons.Right)
			{
				if (mSplitterPreview == null)
				{
					return;
				}
				// A right press acts as a cancel: it drops the preview and resumes the layout
				// suspended by the left press, leaving the neighbour's size unchanged.
				mSV.Controls.Remove(mSplitterPreview);
				mSplitterPreview = null;
				mSV.ResumeLayout();
				return;
			}
			if (mSV == null)
			{
				return;
			}
			GetPreRubber();
			// Layout stays suspended for the whole drag and is resumed when the preview is removed
			// on release or cancel.
			mSV.SuspendLayout();
			Point p = PointToScreen(new Point(args.X, args.Y));
			Point l = mSV.PointToClient(p);
			// mSplitterBase is the press position along the drag axis in panel coordinates: X in a
			// row panel, Y otherwise.
			mSplitterBase = RowStyle ? l.X : l.Y;
			mSplitterPreview = new V12Splitter();
			mSplitterPreview.Size = RowStyle ? new Size(5, mSV.ClientSize.Height) : new Size(mSV.ClientSize.Width, 5);
			mSplitterPreview.BackColor = UIColorManager.GetColor("LightBorderColor");
			mSplitterPreview.Location = RowStyle ? new Point(mSplitterBase, 0) : new Point(0, mSplitterBase);
            mSV.Controls.Add(mSplitterPreview);
			mSplitterPreview.BringToFront();
		}

		private bool RowStyle
		{
			get
			{
				return mSV.Style == AutoLayoutPanelStyle.Row;
			}
		}

		private int NeighborExtent
		{
			get
			{
				if (RowStyle)
				{
					return (mNeighbor.SizeHintWidth);
				}
				return (mNeighbor.SizeHintHeight);
			}
			set
			{
				if (RowStyle)
				{
					mNeighbor.SizeHintWidth = value;
				}
				else
				{
					mNeighbor.SizeHintHeight = value;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs args)
		{
			if (mSplitterPreview != null)
			{
				Point p = PointToScreen(new Point(args.X, args.Y));
				Point l = mSV.PointToClient(p);
				int newX = l.X;
				// Positions closer than MinimumDistance to the panel's left or top edge are
				// treated as MinimumDistance.
				if (newX < MinimumDistance)
				{
					newX = MinimumDistance;
				}
				int newY = l.Y;
				if (newY < MinimumDistance)
				{
					newY = MinimumDistance;
				}
				int newBase = RowStyle ? newX : newY;
				int diff = mSplitterBase - newBase;
				// This returns after removing the preview and resuming layout.
				if (mNeighbor == null)
				{
					mSV.Controls.Remove(mSplitterPreview);
					mSplitterPreview = null;
					mSV.ResumeLayout();
					return;
				}
				if (mPreRubber)
				{
					// diff is positive when the splitter moved toward the panel origin. Before the
					// rubber, the neighbour comes before the splitter, so the sign flips. Base 200
					// released at 260 gives diff -60, which becomes +60, and a neighbour extent of
					// 150 becomes 210. After the rubber, the same drag makes it 90.
					diff = -diff;
				}
				int rowBase = NeighborExtent + diff;
				// The clamp includes both limits, so with the defaults the neighbour ends between
				// 75 and 900.
				if (rowBase < MinimumDistance)
				{
					rowBase = MinimumDistance;
				}
				if (rowBase > MaximumDistance)
				{
					rowBase = MaximumDistance;
				}
				
				// set new extent for row
				NeighborExtent = rowBase;

				mSV.Controls.Remove(mSplitterPreview);
				mSplitterPreview = null;
				mSV.ResumeLayout();
				// PerformLayout lays the panel out again with the new size hint.
				mSV.PerformLayout();
			}
		}

		protected override void OnMouseMove(MouseEventArgs args)
		{
			if (mSplitterPreview != null)
			{
				Point p = PointToScreen(new Point(args.X, args.Y));
				Point l = mSV.PointToClient(p);
				int newX = l.X;
				if (newX < MinimumDistance)
				{
					newX = MinimumDistance;
				}
				int newY = l.Y;
				if (newY < MinimumDistance)
				{
					newY = MinimumDistance;
				}
				int newBase = RowStyle ? newX : newY;
				int diff = mSplitterBase - newBase;
				if (mNeighbor == null)
				{
					return;
				}
				if (mPreRubber)
				{
					diff = -diff;
				}
				int rowBase = NeighborExtent + diff;
				// The preview moves only while the resulting extent lies strictly inside the
				// limits. Beyond them it stays at its last position, though release still clamps
				// and applies the change.
				if (rowBase > MinimumDistance && rowBase < MaximumDistance)
				{
					if (RowStyle)
					{
						mSplitterPreview.Location = new Point(newX, 0);
					}
					else
					{
						mSplitterPreview.Location = new Point(0, newY);
					}
				}
			}
		}

		#region IAutoLayoutControl Members

		public bool ShowControl
		{
			get
			{
				return mAutoLayoutControl.ShowControl;
			}
			set
			{
				mAutoLayoutControl.ShowControl = value;
			}
		}

		public Point LocationHint
		{
			get
			{
				return mAutoLayoutControl.LocationHint;
			}
			set
			{
				mAutoLayoutControl.LocationHint = value;
			}
		}

		public int LocationHintX
		{
			get
			{
				return mAutoLayoutControl.LocationHintX;
			}
			set
			{
				mAutoLayoutControl.LocationHintX = value;
			}
		}

		public int LocationHintY
		{
			get
			{
				return mAutoLayoutControl.LocationHintY;
			}
			set
			{
				mAutoLayoutControl.LocationHintY = value;
			}
		}
		
		public Size SizeHint
		{
			get
			{
				return mAutoLayoutControl.SizeHint;
			}
			set
			{
				mAutoLayoutControl.SizeHint = value;
			}
		}
		
		public int SizeHintWidth
		{
			get
			{
				return mAutoLayoutControl.SizeHintWidth;
			}
			set
			{
				mAutoLayoutControl.SizeHintWidth = value;
			}
		}

		public int SizeHintHeight
		{
			get
			{
				return mAutoLayoutControl.SizeHintHeight;
			}
			set
			{
				mAutoLayoutControl.SizeHintHeight = value;
			}
		}
		
		public void SetFlag(AutoLayoutControlFlags flag)
		{
			mAutoLayoutControl.SetFlag(flag);
		}
		
		public void ClearFlag(AutoLayoutControlFlags flag)
		{
			mAutoLayoutControl.ClearFlag(flag);
		}
		
		public bool TestFlag(AutoLayoutControlFlags flag)
		{
			return mAutoLayoutControl.TestFlag(flag);
		}
      
		public int MarginLeft
		{
			get
			{
				return mAutoLayoutControl.MarginLeft;
			}
			set
			{
				mAutoLayoutControl.MarginLeft = value;
			}
		}
      
		public int MarginRight
		{
			get
			{
				return mAutoLayoutControl.MarginRight;
			}
			set
			{
				mAutoLayoutControl.MarginRight = value;
			}
		}
		public int MarginTop
		{
			get
			{
				return mAutoLayoutControl.MarginTop;
			}
			set
			{
				mAutoLayoutControl.MarginTop = value;
			}
		}
		public int MarginBottom
		{
			get
			{
				return mAutoLayoutControl.MarginBottom;
			}
			set
			{
				mAutoLayoutControl.MarginBottom = value;
			}
		}

		#endregion
	}
}

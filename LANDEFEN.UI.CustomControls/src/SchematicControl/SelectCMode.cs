/*
 * Selection tool for the schematic control. A mouse press on a node selects it, with Ctrl toggling
 * or adding. A press on empty space starts a rubber band tracked in view coordinates. The band is
 * drawn either as a reversible XOR frame on screen or as a translucent rectangle painted in
 * PostRedrawEvent after invalidation. On release, the band is converted to model coordinates and
 * used to select nodes. EnterMode must run before use, because it subscribes the paint handler and
 * creates the brush and pen; ExitMode undoes both.
 */
namespace LANDEFEN.UI.CustomControls.SchematicControl
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class SelectCMode : ASVCommandMode
	{
		#region Members and Constructors

		private Point mPickPoint;
		private bool mDragging;

		private Rectangle mDragRect	= Rectangle.Empty;
		private Brush mFillBrush;
		private Pen	mOutlinePen;

		public SelectCMode(SchematicControl control)
			: base(control)
		{
		}

		#endregion

		#region Overridden ASVCommandMode Members

		public override void OnMouseDown(object sender, MouseEventArgs e)
		{
			mPickPoint = new Point(e.X, e.Y);

			// Hit testing works in model coordinates, so the view point is transformed first.
			ASVNode node	= SchematicControl.HitTest(this.SchematicControl.TransformFromView(mPickPoint));
			if(node != null)
			{
				// A press on a node never starts a rubber band.
				mDragging = false;
				//SelectNode
				if(node.Selected)
				{
					//modifier keys
					if((Control.ModifierKeys & Keys.Control) != 0)
						this.SchematicControl.DeSelectNode(node);
					else
					{
						this.SchematicControl.ClearSelection();
						this.SchematicControl.SelectNode(node);
					}
				}
				else
				{
					// With Ctrl, an unselected node is added to the existing selection.
					if((Control.ModifierKeys & Keys.Control) == 0)
						this.SchematicControl.ClearSelection();
					this.SchematicControl.SelectNode(node);
				}
			}
			else
			{
				mDragging = true;
				mDragRect.Location	= mPickPoint;
				mDragRect.Size		= new Size(0, 0);
			}
		}

		public override void OnMouseUp(object sender, MouseEventArgs e)
		{
			if(mDragging)
			{
				// The conversion happens before mDragRect can be emptied in the non-XOR branch.
				Rectangle target = SchematicControl.TransformFromView(mDragRect);

				if (SchematicControl.UseXORDragRect)
				{
					// Drawing the same reversible frame a second time erases it.
					this.XORRect(mDragRect);
				}
				else
				{
					mDragRect = Rectangle.Empty;
					// mDragging is cleared before the resulting repaint, so PostRedraw no longer
					// paints the band and the area is erased.
					InvalidateDragArea(new Point(e.X, e.Y));
				}

				// Drags of 2 model units or less in either direction count as a plain click on
				// empty space and leave the selection unchanged.
				if(target.Width > 2 && target.Height > 2)
				{
					if((Control.ModifierKeys & Keys.Control) == 0)
						this.SchematicControl.ClearSelection();
					this.SchematicControl.SelectNodes(target);
				}
			}
			mDragging = false;
		}

		public override void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (mDragging)
			{
				if (SchematicControl.UseXORDragRect)
				{
					// The previous frame is erased before the new one is drawn; an empty rect
					// means nothing is on screen (first move, or a repaint already wiped it).
					if (!mDragRect.IsEmpty)
					{
						this.XORRect(mDragRect);
					}

					// Normalizing keeps the width and height positive when dragging up or left:
					// pick (50,40) and mouse (20,60) give (20,40,30,20).
					int right	= Math.Max(mPickPoint.X, e.X);
					int left	= Math.Min(mPickPoint.X, e.X);
					int top		= Math.Min(mPickPoint.Y, e.Y);
					int bottom	= Math.Max(mPickPoint.Y, e.Y);

					mDragRect	= new Rectangle(left, top, right - left, bottom - top);
					this.XORRect(mDragRect);
				}
				else
				{
					InvalidateDragArea(new Point(e.X, e.Y));
				}
			}
		}

		public override void OnMouseFreeMove(object sender, MouseEventArgs e)
		{
			if(this.SchematicControl.HitTest(this.SchematicControl.TransformFromView(new Point(e.X, e.Y))) != null)
			{
				// The cross cursor marks a node under the mouse.
				Cursor.Current = Cursors.Cross;
			}
			else
			{
				Cursor.Current = Cursors.Default;
			}
		}

		public override void EnterMode()
		{
			SchematicControl.PostRedrawEvent += 
				new RedrawHandler(SchematicControl_PostRedrawEvent);
			
			// The partial alpha values (64 and 128) keep nodes under the band visible.
			this.mFillBrush		= new SolidBrush(Color.FromArgb(64, 200, 200, 200));
			this.mOutlinePen	= new Pen(Color.FromArgb(128, 64, 64, 64));
		}

		public override void ExitMode() 
		{
			// A new delegate for the same instance method removes the one added in EnterMode.
			SchematicControl.PostRedrawEvent -= 
				new RedrawHandler(SchematicControl_PostRedrawEvent);
			mFillBrush = null;
			mOutlinePen = null;
		}

		#endregion

		#region Protected Methods

		private void InvalidateDragArea(Point target)
		{
			Rectangle old = mDragRect;

			int right	= Math.Max(mPickPoint.X, target.X);
			int left	= Math.Min(mPickPoint.X, target.X);
			int top		= Math.Min(mPickPoint.Y, target.Y);
			int bottom	= Math.Max(mPickPoint.Y, target.Y);

			mDragRect = new Rectangle(left, top, right - left, bottom - top);
			
			// The union of the old and new rectangles is grown by one pixel, so both the area the
			// band left and its outline edge are repainted.
			Rectangle invalidateRect = Rectangle.Union(old, mDragRect);
			invalidateRect.Inflate(1, 1);

			SchematicControl.Invalidate(invalidateRect);
		}

		#endregion

		#region Schematic Control Event Handlers

		private void SchematicControl_PostRedrawEvent(object sender, PaintEventArgs e)
		{
			if(mDragging)
			{
				if (SchematicControl.UseXORDragRect)
				{
					// The repaint already wiped the XOR frame, so emptying the rect stops
					// OnMouseMove from XORing it back on screen.
					mDragRect = Rectangle.Empty;
				}
				else
				{
					e.Graphics.FillRectangle(mFillBrush, mDragRect);
					e.Graphics.DrawRectangle(mOutlinePen, mDragRect);
				}
			}
		}

		#endregion

		#region Private Methods

		private void XORRect(Rectangle rect)
		{
			//Eliminate part of rect outside of the client area
			Rectangle visible = Rectangle.Intersect(SchematicControl.ClientRectangle, rect);

			// DrawReversibleFrame works in screen coordinates, so the clipped rect is converted.
			Rectangle screenRect = SchematicControl.RectangleToScreen(visible);
			ControlPaint.DrawReversibleFrame(screenRect, this.SchematicControl.BackColor, FrameStyle.Dashed);
		}

		#endregion
	}

}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
	/// <summary>
	/// Draws a line between items where dragged items will land, straight onto the control surface
	/// outside normal painting.
	/// </summary>
	public class InsertionMark 
	{
		private const int kPenWidth = 2;

        private CommonListView mListView;
		private int     mInsertIndex = -1;
		private Pen     mMarkPen;
		private Pen     mErasePen;
		private Graphics mGraphics;
		/// <summary>
		/// Draw only paints when this is set, so an unchanged mark is not redrawn on every drag
		/// move.
		/// </summary>
		private bool    mChanged; // will be set if InsertIndex or IsVertical changes

		private bool	mIsVertical;

		public InsertionMark(CommonListView listview)
		{
			mListView = listview;
			mListView.Resize += new EventHandler(ListViewResize);
		}

		/// <summary>
		/// The cached Graphics is tied to the old control size, so it is dropped and recreated on
		/// next use.
		/// </summary>
		private void ListViewResize(object sender, EventArgs e)
		{
			if(this.mGraphics != null)
			{
				mGraphics.Dispose();
				mGraphics = null;
			}
		}

		/// <summary>
		/// UIUpdate/Draw use this property to draw the insertion mark inbetween
		/// certain items. The insertion mark will be drawn to the left border
		/// of item with index = InsertIndex, or to the right border of item
		/// with index = InsertIndex -1 if the new insert index = listview.items.Count;
		/// </summary>
		public int InsertIndex
		{
			set
			{ 
				mInsertIndex = value;
				mChanged = true;
			}

			get
			{ 
				return mInsertIndex;
			}
		}

		public bool IsVertical
		{
			set
			{
				mIsVertical = value;
				mChanged = true;
			}
			get
			{
				return mIsVertical;
			}
		}

		public void Erase()
		{
			DrawInsertionMark(true);
		}

		public void Draw()
		{
			DrawInsertionMark(false);
		}
		
        private Graphics Graphics
		{
			get
			{
				if(mGraphics == null)
				{
					mGraphics = mListView.CreateGraphics();
				}
				return mGraphics;
			}
		}

		/// <summary>
		/// Based on current InsertIndex, draw an insert mark.
		/// If erase == true, we erase the insert mark using the mListView.BackColor.
		/// Therefore we must call this function twice, one time with erase == false,
		/// another with erase == true before the insert mark is finally removed.
		/// Since the Graphics object is dedicated and not mixed with other controls, 
		/// erase operation will not destroy the UI already existent.
		/// </summary>
		/// <param name="erase">Whether to erase this mark</param>
		private void DrawInsertionMark(bool erase)
		{
			// New pens are made on every call; the erase pen picks up the current BackColor each
			// time.
			mMarkPen = new Pen(Color.Black, kPenWidth);
			mErasePen = new Pen(mListView.BackColor, kPenWidth);

			// -1 means no mark; nothing is drawn or erased.
			if(mInsertIndex == -1)
			{   //No Insertion at all, since the source is equal to destination
				return;
			}

			// Display an insertion mark to the left border of the item indicated by InsertIndex
			if(mInsertIndex < -1 || mInsertIndex > mListView.Items.Count)
			{
				// Valid range is 0 to Items.Count inclusive; Count places the mark after the last
				// item.
				throw new Exception("Wrong Insert Index");
			}

			Rectangle itemRect;
			bool isRightFromLast = false;
			//If the mark goes after the last item
			if(mInsertIndex == mListView.Items.Count) 
			{
				// With Count equal to zero and index zero this reads Items[-1], so an empty list
				// must keep the index at -1.
				itemRect = mListView.GetItemBound(mListView.Items[mInsertIndex-1]);
				isRightFromLast = true; //Draw to the right of the last item
			}
			else
			{
				itemRect = mListView.GetItemBound(mListView.Items[mInsertIndex]);
			}
			// Erase always draws; Draw paints only after InsertIndex or IsVertical changed, and
			// either call clears the flag.
			if(erase || mChanged)
			{
				mChanged = false;
				// Erasing redraws the same line in the background colour, so erase must run before
				// InsertIndex changes or the old line stays.
				Pen p = erase ? mErasePen : mMarkPen;  //Set endpoints of line

				Point parpoint = Point.Empty; //parallel to items, could mean width, could mean height
				Point vepoint = Point.Empty; //perpendicular to items, could mean width, could mean height
				if(mIsVertical)
				{
					parpoint = itemRect.Location;
					// The line sits half a margin before the item, in the gap between neighbours;
					// with ItemMarginX 10 it is 5 pixels left.
					parpoint.Offset(-mListView.ItemMarginX/2,0);
					if(isRightFromLast)
					{
						Size itemSize = mListView.ItemSize;
						// After the last item the line moves one full item width plus margin,
						// landing half a margin past its right edge.
						parpoint.Offset(itemSize.Width + mListView.ItemMarginX, 0);
					}
					vepoint = parpoint;
					vepoint.Y += itemRect.Height;
				}
				else
				{
					parpoint = itemRect.Location;
					parpoint.Offset(0, -mListView.ItemMarginY/2);
					if(isRightFromLast)
					{
						// Same shift as the vertical case but downward, using item height plus
						// ItemMarginY.
						parpoint.Offset(0, mListView.ItemSize.Height + mListView.ItemMarginY);
					}
					vepoint = parpoint;
					vepoint.X += itemRect.Width;
				}

				Graphics.DrawLine ( p, parpoint, vepoint);
			}
		} //end private DrawInsertionMark() 
        
	} //end class InsertionMark
}

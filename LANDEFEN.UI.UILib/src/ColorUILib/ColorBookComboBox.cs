/*
 * Provides an owner-drawn drop-down list whose rows are colour books followed by commands, where
 * picking a row raises an event instead of only changing the selected index. Items is kept as
 * three contiguous sections (predefined books, user-defined books, then commands), and the
 * explicit interfaces add, insert and index within one section while shifting the start offsets of
 * later ones. Each row is an AComboBoxListItem that draws itself and, on Invoke, calls back into
 * its owning box to raise SelectedColorBookChanged or CommandClicked. Rows that close a group are
 * measured taller and drawn with a rule line, and while the list is open a polling timer shows the
 * selected row's text as a tooltip when the cursor rests over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.CoreImp;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.ColorUILib
{
	/// <summary>
	/// Summary description for ColorBookComboBox.
	/// </summary>		
	public class ColorBookComboBox : ComboBox, IPredefinedColorBookItems, IUserDefinedColorBookItems, ICommandItems
	{		
		private const int kGeneralItemHeight = 19;
		private const int kSpecailItemHeight = 28;

		/// <summary>
		/// Section sizes and start offsets within Items; the predefined section stays at 0, and
		/// only the section Add, Insert and RemoveAt methods move the later offsets.
		/// </summary>
		int mCommandItemsCount;
		int mUserDefinedColorBookItemsCount;
		int mPredefinedColorBookItemsCount;
		int mPredefinedBookItemsStart;
		int mUserDefinedBookItemsStart;
		int mCommandItemsStart;		

		/// <summary>
		/// Caller-set counts that decide which rows end a group when measuring and drawing; neither
		/// the section methods nor ClearItems update them.
		/// </summary>
		int mUserCount;
		int mPredefinedCount;

		public int UserCount
		{
			get { return mUserCount; }
			set { mUserCount = value; }
		}

		public int PredefinedCount
		{
			get { return mPredefinedCount; }
			set { mPredefinedCount = value; }
		}

		/// <summary>
		/// Bounds of the most recently drawn selected row, in the list's coordinates, which TimeOut
		/// tests the cursor against.
		/// </summary>
		Rectangle mHotLightRectangle;
		Timer mTimer;
		/// <summary>
		/// Cursor position of the last tip request, -1 before any; mTipTimer is the pending 100 ms
		/// delay before a tip shows, null when none is pending.
		/// </summary>
		int mTipX = -1, mTipY = -1;
		Timer mTipTimer = null;

		ToolTip mToolTip;

		public ColorBookComboBox()
		{			
			this.DropDownStyle = ComboBoxStyle.DropDownList;
			this.DrawMode = DrawMode.OwnerDrawVariable;
			// Mono pages the drop-down by ItemHeight, not by the measured heights; a pixel over an
			// ordinary row keeps a last page holding a taller group-end row inside the list.
			this.ItemHeight = kGeneralItemHeight + 1;
			mHotLightRectangle = new Rectangle();

			// Polls the cursor while the list is open; OnDropDown starts it and OnDropDownClosed
			// stops it.
			mTimer = new Timer();
			mTimer.Interval = V12ToolTip.StandardDelay;
			mTimer.Stop();

			mToolTip = new ToolTip();
			V12ToolTip.InitializeToolTipStyle(mToolTip);

			mTimer.Tick += new EventHandler(TimeOut);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		
			// The tooltip and poll timer belong to this box, so they are released here after the
			// base control, with the Tick handler detached first.
			if(disposing)
			{
				if(mToolTip != null)
				{
					mToolTip.Dispose();
				}
				if(mTimer != null)
				{
					mTimer.Tick -= new EventHandler(TimeOut);
					mTimer.Dispose();
				}
			}
		}

		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown (e);

			mTimer.Start();
		}		
		
		protected override void OnDropDownClosed(EventArgs e)
		{
			base.OnDropDownClosed (e);

			// Stops polling, disposes any pending tip delay and deactivates the tip, so no tooltip
			// is left over after the list closes.
			mTimer.Stop();
			if(mTipTimer != null)
			{			
				mTipTimer.Stop();
				mTipTimer.Tick -= new EventHandler(ToolTipTimerHandler);
				mTipTimer.Dispose();							
			}
			if(mToolTip != null)
			{
				mToolTip.Active = false;
			}			
		}

		private void ToolTipTimerHandler(object sender, EventArgs e)
		{		
			// One-shot: the delay timer is stopped and dropped after showing the tip once.
			mTipTimer.Stop();
			ShowTooltip();
			mTipTimer = null;
		}

		private void ShowTooltip()
		{
			if(mToolTip == null)
			{
				mToolTip = new ToolTip();
				mToolTip.UseFading = true;
				V12ToolTip.InitializeToolTipStyle(mToolTip);
			}

			Point point = this.PointToClient(Cursor.Position);
			// Puts the tip below the cursor by the cursor height less 10 px; it shows the selected
			// row's text for 4 seconds.
			point.Y += (this.Cursor.Size.Height - 10);

			if(this.SelectedItem == null)
			{
				return;
			}

			mToolTip.Active = true;
			mToolTip.Show(((AComboBoxListItem)this.SelectedItem).Text, this, point, 4000);
		}

		private void StartTipTimer(Point p)
		{
			// Skips restarting when the cursor has not moved and a tip is already active, so a
			// steady hover does not re-show the tip.
			if(p.X == mTipX && p.Y == mTipY && mToolTip != null && mToolTip.Active)
			{
				return;
			}
			else
			{
				if(mToolTip != null)
				{
					mToolTip.Hide(this);
					mToolTip.Active = false;
				}
				mTipY = p.Y;
				mTipX = p.X;
				mTipTimer = new Timer();
				mTipTimer.Interval = 100;
				mTipTimer.Tick += new EventHandler(ToolTipTimerHandler);
				mTipTimer.Start();
			}
		}

		private void TimeOut(Object sender, EventArgs e)
		{
			Point p = Cursor.Position;
			p = this.PointToClient(p);
			// Subtracting the control height moves the point into the coordinates of the list
			// below the box, matching mHotLightRectangle.
			p.Y -= this.Height;
			
			// Over the selected row any pending delay is dropped and a new one started; elsewhere
			// the delay is cancelled and the tip hidden.
			if(mHotLightRectangle.Contains(p))
			{
				if(mTipTimer != null)
				{
					mTipTimer.Stop();
					mTipTimer = null;
				}

				StartTipTimer(p);
				return;
			}
			else
			{
				if(mTipTimer != null)
				{
					mTipTimer.Stop();
					mTipTimer = null;
				}

				if(mToolTip != null)
				{
					mToolTip.Hide(this);
					mToolTip.Active = false;
				}		
			}			
		}

		/// <summary>
		/// Resets section counters and offsets along with the items; UserCount and PredefinedCount
		/// keep their values.
		/// </summary>
		public void ClearItems()
		{
			this.Items.Clear();
			
			mCommandItemsCount = 0;
			mUserDefinedColorBookItemsCount = 0;
			mPredefinedColorBookItemsCount = 0;
			mPredefinedBookItemsStart = 0;
			mUserDefinedBookItemsStart = 0;
			mCommandItemsStart = 0;
		}

		/// <summary>
		/// Indexes relative to the command section's start; a position past the last item throws.
		/// </summary>
		CommandItem ICommandItems.this[int index] 
		{
			get 
			{
				if(mCommandItemsCount == 0)
				{
					throw new IndexOutOfRangeException();
				}
				int loc = mCommandItemsStart;
				if(loc == -1 || (loc+index) >= this.Items.Count)
				{
					throw new IndexOutOfRangeException();
				}
				return (CommandItem)this.Items[loc+index];
			}
		}

		int ICommandItems.Count
		{
			get
			{
				return mCommandItemsCount;
			}
		}
		
		/// <summary>
		/// Indexes relative to the user-defined section's start.
		/// </summary>
		ColorBookItem IUserDefinedColorBookItems.this[int index]
		{
			get
			{
				if(mUserDefinedColorBookItemsCount == 0)
				{
					throw new IndexOutOfRangeException();
				}
				int start = mUserDefinedBookItemsStart;
				int end = mCommandItemsStart;
				if(start == -1 || (start+index) > end)
				{
					throw new IndexOutOfRangeException();
				}
				return (ColorBookItem)this.Items[start+index];
			}
		}

		int IUserDefinedColorBookItems.Count
		{
			get
			{
				return mUserDefinedColorBookItemsCount;
			}
		}
				
		ColorBookItem IPredefinedColorBookItems.this[int index] 
		{
			get 
			{
				// The predefined section starts at index 0, so the index maps straight to Items.
				if(mPredefinedColorBookItemsCount == 0 || index >= mPredefinedColorBookItemsCount)
				{
					throw new IndexOutOfRangeException();
				}
				
				return (ColorBookItem)this.Items[index];
			}
		}

		int IPredefinedColorBookItems.Count
		{
			get
			{
				return mPredefinedColorBookItemsCount;
			}
		}

		/// <summary>
		/// Example: with 2 predefined books and 1 user-defined book, user books start at 2 and
		/// commands at 3; adding a predefined book inserts at 0+2 = 2 and moves those starts to 3
		/// and 4.
		/// </summary>
		void IPredefinedColorBookItems.Add(ColorBookItem bookItem)
		{
			mUserDefinedBookItemsStart++;
			mCommandItemsStart++;
			
			int start = mPredefinedBookItemsStart;

			bookItem.comboBox = this;
			this.Items.Insert(start+mPredefinedColorBookItemsCount, bookItem);

			mPredefinedColorBookItemsCount++;		
		}
		
		/// <summary>
		/// The index is relative to the section; later sections shift by one as in Add.
		/// </summary>
		void IPredefinedColorBookItems.Insert(int index, ColorBookItem bookItem)
		{
			mUserDefinedBookItemsStart++;
			mCommandItemsStart++;

			int start = mPredefinedBookItemsStart;
			bookItem.comboBox = this;
			this.Items.Insert(start+index, bookItem);
			mPredefinedColorBookItemsCount++;
		}

		/// <summary>
		/// Mirror of Insert: both later section starts move back by one.
		/// </summary>
		void IPredefinedColorBookItems.RemoveAt(int index)
		{
			mUserDefinedBookItemsStart--;
			mCommandItemsStart--;
			
			int start = mPredefinedBookItemsStart;
			this.Items.RemoveAt(start+index);
			mPredefinedColorBookItemsCount--;
		}

		/// <summary>
		/// Only the command section lies after user-defined books, so only its start moves.
		/// </summary>
		void IUserDefinedColorBookItems.Add(ColorBookItem bookItem)
		{
			mCommandItemsStart++;

			int start = mUserDefinedBookItemsStart;
			bookItem.comboBox = this;
			this.Items.Insert(start + mUserDefinedColorBookItemsCount, bookItem);

			mUserDefinedColorBookItemsCount++;
		}

		void IUserDefinedColorBookItems.Insert(int index, ColorBookItem bookItem)
		{
			mCommandItemsStart++;

			int start = mUserDefinedBookItemsStart;
			bookItem.comboBox = this;
			this.Items.Insert(start+index, bookItem);

			mUserDefinedColorBookItemsCount++;
		}
		
		void IUserDefinedColorBookItems.RemoveAt(int index)
		{
			mCommandItemsStart--;

			int start = mUserDefinedBookItemsStart;
			this.Items.RemoveAt(start+index);

			mUserDefinedColorBookItemsCount--;
		}

		/// <summary>
		/// Commands are the last section, so no offsets shift.
		/// </summary>
		void ICommandItems.Add(CommandItem commandItem)
		{
			int start = mCommandItemsStart;
			commandItem.comboBox = this;
			this.Items.Insert(start + mCommandItemsCount, commandItem);

			mCommandItemsCount++;
		}

		/// <summary>
		/// All three views return this box itself, each exposing one section through its explicit
		/// interface.
		/// </summary>
		public IPredefinedColorBookItems PredefinedBookItems
		{
			get
			{
				return this;
			}
		}

		public IUserDefinedColorBookItems UserDefinedBookItems
		{
			get
			{
				return this;
			}
		}

		public ICommandItems CommandItemList
		{
			get
			{
				return this;
			}
		}

		public delegate void ColorBookChangedEventHandler(ColorBook book);
		public event ColorBookChangedEventHandler SelectedColorBookChanged;

		/// <summary>
		/// Called from ColorBookItem.Invoke; does nothing when there are no subscribers.
		/// </summary>
		internal void OnSelectedColorBookChanged(ColorBook book)
		{
			if(SelectedColorBookChanged != null)
			{
				SelectedColorBookChanged(book);
			}
		}

		public delegate void ItemClickedEventHandler(string command);
		public event ItemClickedEventHandler CommandClicked;
		
		internal void OnSelectedCommandChanged(String name)
		{					
			if(CommandClicked != null)
			{
				CommandClicked(name);
			}			
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			int ruleLinePosition = 23;
			int backingHeight = 9;
			
			if (e.Index >= 0)
			{
				AComboBoxListItem item = (AComboBoxListItem)Items[e.Index];
				e.DrawBackground();
				if ((e.State & DrawItemState.Selected) != 0)
				{
					// Recording the selected row's bounds here is what lets the hover tooltip find
					// the highlighted row.
					mHotLightRectangle = e.Bounds;			
				}

				if(e.Index == mUserCount+mPredefinedCount-1 || e.Index == mPredefinedCount - 1)
				{
					Rectangle itemRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, kGeneralItemHeight);
                    // Unless the state is exactly NoAccelerator with NoFocusRect, or the row is
                    // the one after the command start, the 9 px below the text area are painted
                    // white so the highlight covers only the text area.
                    if (e.State != (DrawItemState.NoAccelerator | DrawItemState.NoFocusRect) && e.Index != mCommandItemsStart + 1)
					{
						Rectangle Backing = new Rectangle(e.Bounds.X, e.Bounds.Y + kGeneralItemHeight, e.Bounds.Width, backingHeight);
						e.Graphics.FillRectangle(Brushes.White, Backing);
					}

					e.Graphics.DrawLine(Pens.Black, e.Bounds.X, e.Bounds.Y + ruleLinePosition, e.Bounds.Width + e.Bounds.X, e.Bounds.Y + ruleLinePosition);
					
					item.Draw(e, itemRect);
				}
				else
				{
					Rectangle itemRect = e.Bounds;
					item.Draw(e, itemRect);
				}
			}
			base.OnDrawItem (e);
		}
		
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			// Must pick the same group-end rows as OnDrawItem, or the rule line and backing would
			// be drawn past the end of a 19 px row.
			if(e.Index == mUserCount+mPredefinedCount-1 || e.Index == mPredefinedCount - 1)
			{
				e.ItemHeight = kSpecailItemHeight;
			}
			else
			{
				e.ItemHeight = kGeneralItemHeight;
			}

			base.OnMeasureItem (e);
		}

		/// <summary>
		/// Runs the committed row's action; base is not called, so the SelectionChangeCommitted
		/// event itself is not raised.
		/// </summary>
		protected override void OnSelectionChangeCommitted(EventArgs e)
		{		
			((AComboBoxListItem)this.SelectedItem).Invoke();
		}

		/// <summary>
		/// Setting SelectedIndex in code does not commit a selection, so the row is invoked here to
		/// raise the same event a user pick would.
		/// </summary>
		public void SetSelectedIndex(int index)
		{
			this.SelectedIndex = index;
			if(this.SelectedItem != null)
			{
				((AComboBoxListItem)this.SelectedItem).Invoke();			
			}		
		}

		#region Private methods
		
		private void InitializeComponent()
		{			
			this.SuspendLayout();
			
			this.ResumeLayout(false);

		}
		#endregion
	}
	
	/// <summary>
	/// Base of every row: Text feeds the tooltip, comboBox is the owning box, and Draw and Invoke
	/// do nothing unless overridden.
	/// </summary>
	public abstract class AComboBoxListItem
	{
		public abstract String Text { get; }

		public abstract ColorBookComboBox comboBox
		{
			get;
			set;
		}

		public virtual void Draw(DrawItemEventArgs e, Rectangle r) 
		{
			
		}

		public virtual void Invoke()
		{
		
		}
	}
	/// <summary>
	/// A row for one colour book; invoking it reports the book through the owner's
	/// SelectedColorBookChanged.
	/// </summary>
	public class ColorBookItem : AComboBoxListItem
	{
		private ColorBookComboBox mBookComboBox;
		private ColorBook mColorBook;

		public ColorBookItem(ColorBook colorBook)
		{
			mColorBook = colorBook;
		}

		public ColorBook SelectColorBook
		{
			get
			{
				return mColorBook;
			}
		}

		public override ColorBookComboBox comboBox
		{
			get
			{
				return mBookComboBox;
			}
			set
			{
				mBookComboBox = value;
			}
		}

		public override string Text
		{
			get
			{
				return mColorBook.Name;
			}
		}

		/// <summary>
		/// White text on a selected row, black otherwise, drawn as one unwrapped line within r.
		/// </summary>
		public override void Draw(DrawItemEventArgs e, Rectangle r)
		{
			Brush Brush;
			
			StringFormat drawFormat = new StringFormat(System.Drawing.StringFormatFlags.NoWrap);

			if ((e.State & DrawItemState.Selected) != 0)
			{
				Brush = Brushes.White;
			}
			else
			{
				Brush = Brushes.Black;
			}

			e.Graphics.DrawString(mColorBook.Name, e.Font, Brush, r, drawFormat);

			base.Draw (e, r);
		}

		/// <summary>
		/// Needs comboBox, which the box's Add and Insert methods set when the row is added.
		/// </summary>
		public override void Invoke()
		{
			comboBox.OnSelectedColorBookChanged(mColorBook);
		}	
	}

	/// <summary>
	/// A row naming a command; invoking it raises the owner's CommandClicked with that name.
	/// </summary>
	public class CommandItem : AComboBoxListItem
	{
		private ColorBookComboBox mBookComboBox;
		String mName;
		
		public CommandItem(String commandName)
		{						
			mName = commandName;			
		}

		public override ColorBookComboBox comboBox
		{
			get
			{
				return mBookComboBox;
			}
			set
			{
				mBookComboBox = value;
			}
		}

		public override string Text
		{
			get
			{
				return mName;
			}
		}

		public override void Draw(DrawItemEventArgs e, Rectangle r)
		{
			Brush Brush;
			
			StringFormat drawFormat = new StringFormat(System.Drawing.StringFormatFlags.NoWrap);

			if ((e.State & DrawItemState.Selected) != 0)
			{
				Brush = Brushes.White;
			}
			else
			{
				Brush = Brushes.Black;
			}

			e.Graphics.DrawString(mName, e.Font, Brush, r, drawFormat);

			base.Draw (e, r);
		}

		public override void Invoke()
		{				
			comboBox.OnSelectedCommandChanged(mName);			
		}
	}
}

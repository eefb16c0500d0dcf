/*
 * An owner-drawn list box that serves as a drop-down list of ICommonItem objects, and each item
 * draws and measures itself. Every selection change goes through AcceptedIndex, which raises
 * AcceptedIndexChanged. Gaining focus saves the current index so Escape can restore it. Return and
 * Escape both end the interaction by raising the lost-focus notification. The mouse wheel scrolls
 * the view by sending WM_VSCROLL messages.
 */
namespace LANDEFEN.UI.CustomControls
{
	using System;
	using System.Windows.Forms;

	public class CommonDropDownListBox : ListBox, IDropDownList
	{
		#region Members and Constructor

		private const int WM_VSCROLL = 0x0115;
		private const int SB_LINEUP = 0;
		private const int SB_LINEDOWN = 1;

		private EventHandler AcceptedIndexChangedEvent;
		private int mLastSelectedIndex;

		public CommonDropDownListBox()
		{
			this.BorderStyle = BorderStyle.FixedSingle;
			// OwnerDrawVariable makes the list call OnMeasureItem for each item, so each item can
			// set its own height.
			this.DrawMode = DrawMode.OwnerDrawVariable;
		}

		#endregion
		
		#region protected Overridden methods

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Index is -1 when there is no item to paint, so item drawing is skipped, but the base
			// call still raises DrawItem.
			if(e.Index != -1)
			{
				ICommonItem item = this[e.Index];
				item.OnDrawItem(e);
			}
			base.OnDrawItem(e);
		}

		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			// The base call runs first, so the item's OnMeasureItem has the last word over any
			// size set by MeasureItem handlers.
			base.OnMeasureItem(e);
			if(e.Index != -1)
			{
				ICommonItem item = this[e.Index];
				item.OnMeasureItem(e);
			}
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			switch(e.KeyData)
			{
				case Keys.Return : 
					// accept the selected item
					OnLostFocus(EventArgs.Empty);
					break;
				case Keys.Escape : 
					// restore last selected item
					AcceptedIndex = mLastSelectedIndex;
					OnLostFocus(EventArgs.Empty);
					break;
			}
			base.OnKeyUp (e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			mLastSelectedIndex = SelectedIndex;
			base.OnGotFocus (e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			// Every selection change, by mouse or by keys, counts as accepted and raises
			// AcceptedIndexChanged.
			AcceptedIndex = SelectedIndex;
			base.OnSelectedIndexChanged (e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// The base handler is not called, so each wheel event scrolls one line (up for a
			// positive delta) instead of using the default wheel handling.
			if(e.Delta > 0)
				Win32.SendMessage(Handle,WM_VSCROLL,(IntPtr)SB_LINEUP,IntPtr.Zero);
			else
				Win32.SendMessage(Handle,WM_VSCROLL,(IntPtr)SB_LINEDOWN,IntPtr.Zero);
		}

		#endregion

		#region public Events

		public event EventHandler AcceptedIndexChanged
		{
			add { AcceptedIndexChangedEvent += value; }
			remove { AcceptedIndexChangedEvent -= value; }
		}

		#endregion

		#region Properties

		public int AcceptedIndex
		{
			get
			{
				return this.SelectedIndex;
			}
			set
			{
				SelectedIndex	= value;
				// The event is raised on every assignment, even when the index is unchanged.
				if(AcceptedIndexChangedEvent != null)
					AcceptedIndexChangedEvent(this,EventArgs.Empty);
			}
		}

		#endregion

		#region IDropDownList Members

		public int Count
		{
			get
			{
				return Items.Count;
			}
		}

		public void Add(ICommonItem item)
		{
			Items.Add(item);
		}

		public void AddRange(ICommonItem[]items)
		{
			Items.AddRange(items);
		}

		public void Clear()
		{
			Items.Clear();
			this.SelectedIndex = -1;
		}

		public bool Contains(ICommonItem item)
		{
			return Items.Contains(item);
		}

		public int IndexOf(ICommonItem item)
		{
			return Items.IndexOf(item);
		}

		public void Insert(int index,ICommonItem item)
		{
			Items.Insert(index,item);
		}

		public bool Remove(ICommonItem item)
		{
			bool retVal = false;
			// Membership is checked first so the return value tells the caller whether anything
			// was removed.
			if(Items.Contains(item))
			{
				Items.Remove(item);
				retVal = true;
			}
			return retVal;
		}

		public void RemoveAt(int index)
		{
			Items.RemoveAt(index);
		}

		public Control GetControl()
		{
			return this;
		}

		public ICommonItem this[int index]
		{
			get
			{
				// The cast throws if something other than an ICommonItem was added to Items
				// directly.
				return (ICommonItem)Items[index];
			}
		}

		#endregion
	}
}

/*
 * A list box that shows an in-place tooltip with an item's full text when the mouse rests on an
 * item whose text is wider than its row. While the mouse is inside the control and EnableTooltip
 * is set, an Application.Idle handler reads the cursor position. Only when the hovered index
 * changes does it hide the old tip, measure the new item's text and, if the text is too wide, show
 * it over the row. The constructor hooks the tooltip's native window so hit tests on it report
 * transparent, and Dispose releases that hook and the idle handler.
 */
#region Using Directives

using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace LANDEFEN.UI.CustomControls
{
	public class CommonListBox : ListBox
	{
		#region instance variable

		int mLastHoverItemIndex = -1;

		#endregion instance variable

		const int kOwnTooltip = 1; //bit
		const int kToolTipDuration = 2000;

		ToolTip mToolTip;
		/// <summary>
		/// Holds flag bits, with kOwnTooltip as the mask for EnableTooltip; a new BitVector32 is
		/// all zero, so tooltips stay off until EnableTooltip is set.
		/// </summary>
		BitVector32 mBits;

		#region Ctor

		class ListBoxTooltipNativeWindow:NativeWindow
		{
			protected override void WndProc(ref Message m) {
				// Answering WM_NCHITTEST with -1 (HTTRANSPARENT) sends mouse input to the window
				// underneath, so the list keeps getting mouse moves and leave events while the tip
				// covers an item.
				if(m.Msg == Win32.WM_NCHITTEST) {
					m.Result = (System.IntPtr) (-1);
				}
				else {
					base.WndProc (ref m);
				}
			}
		}

		private ListBoxTooltipNativeWindow mNativeWindow;

		public CommonListBox()
		{
			mToolTip = new ToolTip();
			V12ToolTip.InitializeToolTipStyle(mToolTip);
			
			// The handle is read by reflection, because ToolTip exposes no public Handle.
			IntPtr tooltipHandle = GetTooltipHandle(mToolTip);
			mNativeWindow = new ListBoxTooltipNativeWindow();
			mNativeWindow.AssignHandle(tooltipHandle);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if(disposing)
			{
				mNativeWindow.ReleaseHandle();
				mToolTip.Dispose();

				// Removing a delegate that was never added is a no-op, so this is harmless when
				// the mouse never entered.
				Application.Idle -= new EventHandler(Application_Idle);
			}
		}
		#endregion Ctor

		public bool EnableTooltip
		{
			get
			{
				return mBits[kOwnTooltip];
			}
			set
			{
				mBits[kOwnTooltip] = value;
			}
		}
		private int VisibleItemCount
		{
			get
			{
				// Rounds height over item height to the nearest whole count: a height of 100 with
				// items 16 high gives 6.25 + 0.5 = 6.75, truncated to 6.
				return (int) ((float) this.Height/ (float)this.GetItemHeight(0) + .5F);
			}
		}

		private object HoverItem
		{
			get
			{
				int hoverItemIndex = this.GetHoveredItemIndex();
				if(hoverItemIndex < 0)
				{
					return null;
				}

				return this.Items[hoverItemIndex];
			}
		}

		private Rectangle HoverItemBound
		{
			get
			{
				int hoverItemIndex = this.GetHoveredItemIndex();
				if(hoverItemIndex < 0)
				{
					return Rectangle.Empty;
				}

				return this.GetItemRectangle(hoverItemIndex);
			}
		}

		private int GetHoveredItemIndex()
		{
			// IndexFromPoint returns -1 when the point is not over an item, and callers treat that
			// as "no hover".
			Point mouseLocation = this.PointToClient(Cursor.Position);
			return this.IndexFromPoint(mouseLocation);
		}

		#region Event handling

 		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			
			if(EnableTooltip)
			{
				// Delegate removal matches on target and method, so the new EventHandler in
				// OnMouseLeave detaches this one.
				Application.Idle += new EventHandler(Application_Idle);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			
			if(EnableTooltip)
			{
				Application.Idle -= new EventHandler(Application_Idle);
			}
		}

		private void Application_Idle(System.Object sender, System.EventArgs e)
		{
			int hoverItemIndex = GetHoveredItemIndex();
			// Returning early while the index is unchanged means the text is measured and the tip
			// shown at most once per item change, not on every idle.
			if(hoverItemIndex == mLastHoverItemIndex)
			{
				return;
			}
			mLastHoverItemIndex = hoverItemIndex;

			// The tip is hidden first so that moving onto a short item, or off all items (-1),
			// leaves no stale tip.
			mToolTip.Hide(this);
			if(hoverItemIndex >= 0)
			{

				MaybeShowTooltip(hoverItemIndex);
			}
		}

		private string GetTooltipText(int hoverItemIndex)
		{

			if(hoverItemIndex < 0)
			{
				return string.Empty;
			}

			string hoverItem = this.Items[hoverItemIndex] as string;
			if(hoverItem != null)
			{
				return hoverItem;
			}

			return this.Items[hoverItemIndex].ToString();
		}

		private void MaybeShowTooltip(int hoverItemIndex)
		{
			Rectangle itemRect = GetItemRectangle(hoverItemIndex);
			string tooltipText = GetTooltipText(hoverItemIndex);
			if(TextExceedBound(tooltipText, itemRect))
			{
				ShowInPlaceToolTip(tooltipText, itemRect);
			}
		}

		private bool TextExceedBound(string tooltipText, Rectangle bound)
		{
			bool exceedBound;
			using(Graphics gr = this.CreateGraphics())
			{
				// A tip is needed only when the measured text is wider than the row, e.g. 180 px
				// of text in a 150 px row.
				exceedBound = gr.MeasureString(tooltipText, Font).Width > bound.Width;
			}
			return exceedBound;
		}

		private void ShowInPlaceToolTip(string tooltipText, Rectangle bound)
		{
			// Placing the tip at the item's top-left lays the full text over the truncated row; it
			// closes after kToolTipDuration milliseconds.
			mToolTip.Show(tooltipText, this, bound.Location.X, bound.Location.Y, kToolTipDuration);
		}
		
		#endregion Event handling

		/// <summary>
		/// Looks first for the private tooltip_window field; if it is absent, it falls back to
		/// invoking the non-public Handle property.
		/// </summary>
		private IntPtr GetTooltipHandle(ToolTip tooltip)
		{
			// Mono's ToolTip has no Handle property; its window is the control in tooltip_window.
			FieldInfo window = typeof(ToolTip).GetField("tooltip_window", BindingFlags.NonPublic | BindingFlags.Instance);
			if(window != null)
			{
				return ((Control) window.GetValue(tooltip)).Handle;
			}
			return (IntPtr) typeof(ToolTip).InvokeMember ("Handle", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty, null, tooltip, null);
		}
	}
}

/*
 * Renders CommonListView rows as an icon, a single line of text and a push button at the right
 * edge, and tracks that button's look through mouse events. MouseButtonDown records the pressed
 * button and marks it as last clicked, clearing the flag on the other items. MouseMove moves
 * buttons between Normal, Default, Hot and Pressed, and starts a delay timer whose tick shows the
 * button's tooltip. MouseButtonUp raises ListViewItemButtonClicked only when the release lands on
 * the button that was pressed. The code treats items as IButtonItem and works with Buttons[0],
 * repainting through one Graphics made from the parent.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
	public class TextBesideIconButtonItemUI:AItemViewUI
	{
		/// <summary>
		/// EndEllipsis cuts long item names with an ellipsis on a single line, with no extra
		/// padding.
		/// </summary>
		private const TextFormatFlags kTextFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding;
		private Graphics mGraphics;
		/// <summary>
		/// Backing delegate for ListViewItemButtonClicked.
		/// </summary>
		private ListViewButtonClickEventHandler bg;
		private const int kDuration = 4000;
		private const int kButtonRightMargin = 2;
		/// <summary>
		/// The button under the last press, or null when the press missed the button.
		/// </summary>
		private ButtonInfo mMouseDownItemButton;
		/// <summary>
		/// The item whose button is hovered; the tooltip timer restarts only when this changes.
		/// </summary>
		private ICommonListViewItem mToolTipItem;
		private Timer mToolTipTimer;
		private V12ToolTip mButtonToolTip;
		
		public TextBesideIconButtonItemUI(CommonListView parent):base(parent)
		{
			mToolTipTimer = new Timer();
			mToolTipTimer.Interval = V12ToolTip.StandardDelay;
			mToolTipTimer.Tick += ToolTipTimerTickHandler;
		}
		
		/// <summary>
		/// Created once and cached, so buttons can be repainted from mouse handlers outside a paint
		/// event; it is released in Dispose.
		/// </summary>
		private Graphics Graphics
		{
			get 
			{
				if(mGraphics == null)
				{
					mGraphics = mParent.CreateGraphics();
				}
					
				return mGraphics;
			}
		}
		
		public override Size ItemSize(Size iconSize,Font font)
		{
			Size itemSize;
			itemSize = new Size();
			int scrollBarWidth = mParent.VScrollBarWidth;
			// Fills the client width less both side margins and the scroll bar: a client width of
			// 300, ItemMarginX 4 and a 17 px bar give 300 - 8 - 17 = 275.
			itemSize.Width = mParent.ClientSize.Width - 2*mParent.ItemMarginX - scrollBarWidth;
			itemSize.Height = iconSize.Height + mParent.ItemBoundMargin.Vertical;
			return itemSize;
		}
		
		public override Rectangle GetItemTextBound(Rectangle rect)
		{
			Rectangle textBound;
			textBound = new Rectangle();
			textBound.Height = mParent.Font.Height;
			// With a row 275 wide, a 32 px icon and margins of 4 on each side: width = 275 - 32 -
			// 8 - 8 = 227, X = left + 32 + 8 + 4, and Y centers one font line, e.g. (0 + 40 - 13)
			// / 2 = 13.
			textBound.Width = rect.Width - mParent.IconSize.Width-mParent.ItemBoundMargin.Horizontal - 2*mParent.ItemBoundMargin.Right;
			
			var textBoundX = rect.Left + mParent.IconSize.Width+mParent.ItemBoundMargin.Horizontal + mParent.ItemBoundMargin.Right;
			var textBoundY =(rect.Top + rect.Bottom - textBound.Height)/2;
			textBound.Location = new Point(textBoundX,textBoundY);
			return textBound;
		}
		
		public Rectangle GetItemButtonBound(Rectangle r,IButtonItem item,int buttonIndex)
		{
			// An out-of-range index yields Rectangle.Empty, which contains no point, so hit tests
			// against it fail.
			if(item.Buttons.Count <= buttonIndex || buttonIndex < 0)
			{
				return Rectangle.Empty;
			}
			
			ButtonInfo button = item.Buttons[buttonIndex];
			Rectangle bound;
			bound = new Rectangle();
			bound.Size = button.ButtonSize;
			// Right-aligned with a 2 px margin and centered vertically: a row ending at 275 with a
			// 60 px button puts X at 213.
			bound.X = r.Right - bound.Width - kButtonRightMargin;
			bound.Y = r.Top + (r.Height - bound.Height)/2;
			return bound;
		}
		
		public void DrawButton(Graphics g,Rectangle r,IButtonItem item,int buttonIndex)
		{
			if(item.Buttons.Count <= buttonIndex || buttonIndex < 0)
			{
				return;
			}

			ButtonInfo button = item.Buttons[buttonIndex];
			Rectangle bound = GetItemButtonBound(r,item,buttonIndex);
			ButtonRenderer.DrawButton(g,bound,button.ButtonText,button.ButtonFont,button.ButtonFocused,button.ButtonState);
		}
		
		
		public override void DrawItem(Graphics g, ICommonListViewItem item, Rectangle r)
		{
			// Rows of 1 px or less in either direction are not drawn.
			if(r.Width <= 1 || r.Height <= 1)
			{
				return;
			}

			Rectangle row = r;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			Brush panelBrush = new SolidBrush(mParent.BackColor);
			g.FillRectangle(panelBrush,r);
			panelBrush.Dispose();
			Rectangle iconRect;
			iconRect = new Rectangle();
			
			iconRect.Size = mParent.IconSize;
			
			Point p = r.Location;
			iconRect.Location = new Point(p.X + mParent.ItemBoundMargin.Left, r.Location.Y + mParent.ItemBoundMargin.Top);
			
			Rectangle textRect = GetItemTextBound(r);

			Rectangle itemBound = r;
			// Shrinking by one pixel keeps the inset border inside r.
			itemBound.Width -= 1;
			itemBound.Height -= 1;
			GraphicsPath itemBoundPath = GraphicsHelper.CreateRoundRectangle(itemBound,1.0f);
			
			// A selected row gets a gradient fill and a border; an indicated row gets only a
			// border in another color; the rollover look is used only when neither applies.
			if(item.Selected || item.Indicated)
			{
				if(item.Selected)
				{
					ColorBlend colorBlend = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;
					LinearGradientBrush gb = new LinearGradientBrush(r,Color.White,Color.White,90);
					gb.InterpolationColors = colorBlend;
					g.FillPath(gb,itemBoundPath);
					gb.Dispose();
				}

				Pen pen;
				if(item.Selected)
				{
					pen = new Pen(Color.FromArgb(155,200,235),1);
				}
				else
				{
					pen = new Pen(Color.FromArgb(160,183,238),1);
				}

				pen.Alignment = PenAlignment.Inset;
				g.DrawPath(pen,itemBoundPath);
				
				pen.Dispose();
			}
			else if(item.Rollovered)
			{
				Pen pen;
				pen = new Pen(Color.FromArgb(223,223,223),1);
				pen.Alignment = PenAlignment.Inset;
				var gs = new LinearGradientBrush(r,Color.FromArgb(235,242,248),Color.FromArgb(224,234,246),90);
				g.FillPath(gs,itemBoundPath);
				g.DrawPath(pen,itemBoundPath);
				pen.Dispose();
				gs.Dispose();
			}
			
			// Clipping to the row keeps icons, text and the button from spilling onto neighboring
			// rows.
			g.SetClip(row);
			
			if(item.ItemImage != null)
			{
				g.DrawImage(item.ItemImage,iconRect);
			}
			
			if(item.StateImage != null)
			{
				Image image = item.StateImage;
				Size imageSize = mParent.StateIconAutoSize ? mParent.StateImageSize : image.Size;
				// Moves the state image to the icon's bottom-right corner and then by
				// StateImageOffset: a 32x32 icon with a 12x12 state image shifts by 20, 20.
				iconRect.Offset(iconRect.Size.Width - imageSize.Width, iconRect.Size.Height - imageSize.Height);
				iconRect.Offset(mParent.StateImageOffset);
				iconRect.Size = imageSize;
				g.DrawImage(image, iconRect);
			}

			TextRenderer.DrawText(g,item.ItemName,mParent.Font,textRect,mParent.ForeColor,kTextFormatFlags);
			
			DrawButton(g,r,(IButtonItem)item,0);
			g.ResetClip();
			itemBoundPath.Dispose();
		}

		public void UpdateButtonState(Graphics g,IButtonItem item, PushButtonState state)
		{
			if(item.Buttons.Count < 1)
			{
				return;
			}

			ButtonInfo button = item.Buttons[0];
			Rectangle r = mParent.ActiveViewMode.CommonListViewUI.GetItemBound(item as ICommonListViewItem);
			// Redrawing only on a real state change avoids repainting the button on every mouse
			// move.
			if(button.ButtonState != state)
			{
				button.ButtonState = state;
				DrawButton(g,r,item,0);
			}
		}
		
		public bool HitTestItemButton(Point point,ICommonListViewItem item)
		{
			Rectangle bound = mParent.ActiveViewMode.CommonListViewUI.GetItemBound(item);
			Rectangle boundButton = GetItemButtonBound(bound,(IButtonItem)item,0);
			
			if(boundButton.Contains(point))
			{
				return true;
			}
			
			return false;
		}

		public override void MouseLeave(EventArgs args)
		{
			base.MouseLeave(args);
			
			HideToolTip();
		}
		
		public override void MouseMove(MouseEventArgs args, ICommonListViewItem clickedItem)
		{
			Point point = args.Location;
			IButtonItem item = clickedItem as IButtonItem;
			if(item.Buttons.Count < 1)
			{
				return;	
			}
			
			ButtonInfo button = item.Buttons[0];
			if(HitTestItemButton(point,clickedItem))
			{
				// The timer starts only when the pointer reaches a new item's button, so moving
				// within one button keeps the running delay.
				if(mToolTipItem != clickedItem)
				{
					mToolTipItem = clickedItem;
					mToolTipTimer.Start();
				}

				// Other rows go back to Normal, or Default if theirs was the last clicked, so only
				// the hovered button looks hot.
				foreach(IButtonItem listItem in mParent.Items)
				{
					if(listItem != clickedItem)
					{
						if(!listItem.Buttons[0].ButtonLastClicked)
						{
							UpdateButtonState(Graphics,listItem,PushButtonState.Normal);
						}
						else
						{
							UpdateButtonState(Graphics,listItem,PushButtonState.Default);
						}
					}
				}
				
				// A press on a button followed by a move back over its last-clicked button shows
				// it pressed again.
				if(mMouseDownItemButton != null && button.ButtonLastClicked)
				{
					UpdateButtonState(Graphics,item,PushButtonState.Pressed);
				}
				else
				{
					UpdateButtonState(Graphics,item,PushButtonState.Hot);
				}
			}
			else
			{
				HideToolTip();
				// Off the button, a last-clicked button shows Hot while a press is still recorded,
				// otherwise Default.
				if(button.ButtonLastClicked)
				{
					if(mMouseDownItemButton != null)
					{
						UpdateButtonState(Graphics,item,PushButtonState.Hot);
					}
					else
					{
						UpdateButtonState(Graphics,item,PushButtonState.Default);
					}
				}
				else
				{
					UpdateButtonState(Graphics,item,PushButtonState.Normal);
				}
			}
		}
		
		private void HideToolTip()
		{
			if(mButtonToolTip != null && mButtonToolTip.Active)
			{
				mButtonToolTip.Hide();	
			}
			mToolTipItem = null;
		}
		
		public override void MouseButtonUp(MouseEventArgs args, ICommonListViewItem item)
		{
			// On release, any last-clicked button falls back from Pressed or Hot to Default.
			foreach(IButtonItem localItem in mParent.Items)
			{
				if(localItem.Buttons[0].ButtonLastClicked)
				{
					UpdateButtonState(Graphics,localItem,PushButtonState.Default);
				}
			}
			
			{
				Point point = args.Location;
				ButtonInfo button = ((IButtonItem)item).Buttons[0];
				
				// The click fires only when the release is over the button, a handler is attached
				// and the press began on this same button.
				if(HitTestItemButton(point,item) && bg != null && mMouseDownItemButton == button)
				{
					ListViewButtonClickEventArgs eaDelegate = new ListViewButtonClickEventArgs(button);
					bg(mParent,eaDelegate);
				}
				
				mMouseDownItemButton = null;
			}
		}
		
		public override void MouseButtonDown(MouseEventArgs args, ICommonListViewItem clickedItem)
		{
			Point point = args.Location;
			// This is recorded only when the press lands on the button. MouseButtonUp still requires
			// a hit test before it fires.
			mMouseDownItemButton = HitTestItemButton(point,clickedItem) ? ((IButtonItem)clickedItem).Buttons[0] : null;
			if(HitTestItemButton(point,clickedItem))
			{
				foreach(IButtonItem listItem in mParent.Items)
				{
					if(listItem == clickedItem)
					{
						// Only the clicked item keeps ButtonLastClicked; every other item is
						// cleared and drawn Normal.
						listItem.Buttons[0].ButtonLastClicked = true;
						UpdateButtonState(Graphics,listItem,PushButtonState.Pressed);
					}
					else
					{
						listItem.Buttons[0].ButtonLastClicked = false;
						UpdateButtonState(Graphics,listItem,PushButtonState.Normal);
					}
				}
			}
		}
		
		public event ListViewButtonClickEventHandler ListViewItemButtonClicked
		{
			// Synchronized makes add and remove lock on the instance, so concurrent subscribers
			// cannot lose each other's delegates.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add 
			{
				bg += value;
			}
			
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove 
			{
				bg -= value;
			}
		}
		
		public override  CommonListViewHitTestInfo HitTest(Point point, CommonListViewHitTestInfo info)
		{
			// -1 means the point hit no item, so the info is returned without item details.
			if(info.ItemIndex == -1)
			{
				return info;
			}
			
			CommonListViewHitTestItemInfo itemInfo = new CommonListViewHitTestItemInfo();
			Rectangle bound_item = mParent.ActiveViewMode.CommonListViewUI.GetItemBound(info.Item);
			Rectangle bound_text = GetItemTextBound(bound_item);
			Rectangle bound_alarm = GetItemButtonBound(bound_item,(IButtonItem)info.Item,0);
			itemInfo.HitText = bound_text.Contains(point);
			// HitSpecial is set when the point lies inside the first button's bound.
			itemInfo.HitSpecial = bound_alarm.Contains(point);
			info.HitItemInfo = itemInfo;
			return info;
		}
		
		void ToolTipTimerTickHandler(object sender, EventArgs e) 
		{
			// Stopping at once makes each hover delay show the tooltip a single time.
			mToolTipTimer.Stop();
			if(mToolTipItem != null) 
			{
				if(mButtonToolTip != null && mButtonToolTip.Active)
				{
					mButtonToolTip.Hide();
				}
				
				IButtonItem buttonItem = mToolTipItem as IButtonItem;
				if(buttonItem != null && buttonItem.Buttons.Count > 0)
				{
					string buttonText = buttonItem.Buttons[0].ToolTipText;
					// The earlier tooltip is hidden before a new one is made, and the new one
					// stays for kDuration milliseconds.
					mButtonToolTip = new V12ToolTip();
					mButtonToolTip.Show(buttonText,kDuration);
				}
			}
		}

		public override void Dispose()
		{
			if(mGraphics != null)
			{
				// Releases the Graphics cached by the Graphics property, if it was ever created.
				mGraphics.Dispose();
			}
			
			base.Dispose();
		}
	}
}

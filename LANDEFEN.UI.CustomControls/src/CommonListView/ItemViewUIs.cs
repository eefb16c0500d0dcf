/*
 * Measures, lays out and paints single items of a CommonListView, taking margins, font, colors and
 * icon sizes from the parent list view. The abstract AItemViewUI gives a default hit test: it asks
 * the parent's active view mode for the item's bounds, then checks the point against this UI's
 * text bound. TextBelowIconItemUI puts the icon at the top and one text line at the bottom.
 * DrawItem reuses GetItemTextBound, so painting and hit testing agree on where the text sits.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls.CommonListView;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
	public abstract class AItemViewUI : IDisposable
	{
		protected CommonListView mParent;
		public abstract Size ItemSize(Size iconSize, Font font);
		public abstract void DrawItem(Graphics g, ICommonListViewItem item, Rectangle r);
		public abstract Rectangle GetItemTextBound(Rectangle rect);
		public virtual void Dispose() {}
		public AItemViewUI(CommonListView parent)
		{
			mParent = parent;
		}
		/// <summary>
		/// HitItemInfo is filled only when the incoming info already names an item; an ItemIndex of
		/// -1 means nothing was hit, and the info is returned untouched.
		/// </summary>
		public virtual CommonListViewHitTestInfo HitTest(Point point, CommonListViewHitTestInfo info)
		{
			if (info.ItemIndex == -1)
				return info;
			CommonListViewHitTestItemInfo itemInfo = new CommonListViewHitTestItemInfo();
			
			Rectangle b = mParent.ActiveViewMode.CommonListViewUI.GetItemBound(info.Item);

			Rectangle textBound = GetItemTextBound(b);

			itemInfo.HitText = textBound.Contains(point);

			info.HitItemInfo = itemInfo;
			return info;
		}
		public virtual void MouseMove(MouseEventArgs args, ICommonListViewItem item) {}
		public virtual void MouseButtonDown(MouseEventArgs args, ICommonListViewItem item) {}
		public virtual void MouseButtonUp(MouseEventArgs args, ICommonListViewItem item) {}
		public virtual void MouseWheel(MouseEventArgs e, ICommonListViewItem item) {}
		public virtual void MouseLeave(EventArgs args) {}
		public virtual void MouseEnter(EventArgs args) {}
	}

	public class TextBelowIconItemUI : AItemViewUI
	{
		#region Constructors

		public TextBelowIconItemUI(CommonListView parent) : base(parent) {}

		#endregion

		#region Inherited

		/// <summary>
		/// Ignores the font argument and uses the parent's font height, adding one text line below
		/// the icon. Example: a 48x48 icon with horizontal and vertical margins of 8 and a font
		/// height of 13 gives 56x69.
		/// </summary>
		public override Size ItemSize(Size iconSize, Font font)	
		{
			return
				new Size
				{
					Width = iconSize.Width + mParent.ItemBoundMargin.Horizontal,
					Height = iconSize.Height + mParent.Font.Height + mParent.ItemBoundMargin.Vertical
				};
		}

		/// <summary>
		/// The text line spans the item width minus the side margins and rests on the bottom
		/// margin. Example: item (10,20,100,80), all margins 4, font height 13 gives x 14, width
		/// 92, y 100-13-4 = 83, height 13.
		/// </summary>
		public override Rectangle GetItemTextBound(Rectangle rect)
		{
			Rectangle r = new Rectangle();
			r.Height = mParent.Font.Height;
			r.Width = rect.Width - mParent.ItemBoundMargin.Horizontal;
			r.Location = new Point(rect.Left + mParent.ItemBoundMargin.Left, rect.Bottom - r.Height - mParent.ItemBoundMargin.Bottom);
			return r;
		}

		public override void DrawItem(Graphics g, ICommonListViewItem item, Rectangle r)
		{
			// Degenerate rectangles are skipped, since the one-pixel shrink below would leave no
			// room for a path.
			if (r.Width <= 1 || r.Height <= 1)
				return;

			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;


			g.FillRectangle(new SolidBrush(mParent.BackColor), r);
		
			Rectangle imageBound = new Rectangle();
			imageBound.Size = mParent.IconSize;


			Point p = r.Location;

			imageBound.Location = new Point
			(
				p.X + mParent.ItemBoundMargin.Left,
				r.Location.Y + mParent.ItemBoundMargin.Top
			);

			Rectangle textBound = GetItemTextBound(r);

			Rectangle rr = r;
			rr.Width -= 1; //account for rectangle path limitations.
			rr.Height -= 1;//account for rectangle path limitations.

			System.Drawing.Drawing2D.GraphicsPath gp 
				= GraphicsHelper.CreateRoundRectangle(rr, 1f);

			#region General update - Check if item is selected/indicated and draw backgound.

			// Disabled items get no highlight. Selected items get a gradient fill from the shared
			// selection color blend. Selected or indicated items get an inset border. The rollover
			// look applies only when neither holds.
			if (item.Enabled)
			{
				if (item.Selected || item.Indicated)
				{
					if (item.Selected)
					{
						System.Drawing.Drawing2D.ColorBlend cb
							= UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;
						System.Drawing.Drawing2D.LinearGradientBrush br 
							= new System.Drawing.Drawing2D.LinearGradientBrush(r, Color.White, Color.White, 90.0f);
						br.InterpolationColors = cb;
						g.FillPath(br, gp);
						br.Dispose();
					}

					Pen pen = new Pen(Color.FromArgb(155,200,235), 1.0f);
					pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
					g.DrawPath(pen, gp);
					pen.Dispose();
				}
				else if (item.Rollovered)
				{
					Pen pen = new Pen(Color.FromArgb(185, 220, 250), 1.0f);
					pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
					Brush br = new SolidBrush(Color.FromArgb(230, 240, 250));
					g.FillPath(br, gp);
					g.DrawPath(pen, gp);
					pen.Dispose();
					br.Dispose();
				}
			}
			#endregion //General update
		

			#region Draw image / state image
			if (item.ItemImage != null)
			{
				if (item.Enabled)
					g.DrawImage(item.ItemImage, imageBound);
				else
				{
					// Disabled icons are drawn from a thumbnail scaled to the icon bound, because
					// DrawImageDisabled takes only a location, not a target size.
					Image img = item.ItemImage.GetThumbnailImage(imageBound.Width, imageBound.Height, null, IntPtr.Zero);
					ControlPaint.DrawImageDisabled(g, img,imageBound.Location.X, imageBound.Location.Y, mParent.BackColor);
					img.Dispose();
				}
			}
			if (item.StateImage != null)
			{
				Image i = item.StateImage;
				
				Size size;
				// With auto size on, every state image uses the parent's fixed state image size;
				// otherwise each uses its own size.
				if (mParent.StateIconAutoSize)
					size = mParent.StateImageSize;
				else
					size = i.Size;

				// Moves the bound so the state image's bottom right corner meets the icon's, then
				// adds the parent's extra offset. Example: a 48x48 icon at (14,24) with a 16x16
				// state image lands at (46,56) before the offset.
				imageBound.Offset(imageBound.Size.Width - size.Width, imageBound.Size.Height - size.Height);
				imageBound.Offset(mParent.StateImageOffset); 

				imageBound.Size = size;

				if (item.Enabled)
					g.DrawImage(i, imageBound);
				else
				{
					Image img = i.GetThumbnailImage(size.Width, size.Height, null, IntPtr.Zero);
					ControlPaint.DrawImageDisabled(g, img,imageBound.Location.X, imageBound.Location.Y, mParent.BackColor);
					img.Dispose();
				}
			}
			#endregion //Image and state image

			#region Draw text

			// Text is single line, centered and cut with an ellipsis. NoPrefix keeps an ampersand
			// in a name from becoming a mnemonic underline.
			if (item.Enabled)
				TextRenderer.DrawText(g, item.ItemName, mParent.Font, textBound, mParent.ForeColor, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
			else
				TextRenderer.DrawText(g, item.ItemName, mParent.Font, textBound, Color.Gray, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
			#endregion //Draw text
		}
		#endregion
	}
}

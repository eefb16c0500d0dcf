/*
 * Builds tree items for a list-style palette tree that show a text column followed by sub-item
 * columns. ListPaletteTreeItem forwards each mouse event to its base class and then to all its
 * sub-items. When drawing, it reads column right edges from the owning ListPaletteTree's
 * RightList, clips its own text to the first edge, and draws sub-item k between edges k and k+1.
 * ListPaletteSubItem renders an icon, text or both into the rectangle it receives, and
 * ListPaletteSubItemCollection keeps sub-items in insertion order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls.CommonTabControl;

namespace LANDEFEN.UI.CustomControls
{
    public class ListPaletteTreeItem : PaletteTreeItem, ICloneable
    {
        /// <summary>
        /// Horizontal indent in pixels per tree level; kTextMargin is the TextMargin every new item
        /// starts with.
        /// </summary>
        const int kLevelOffset = 10;
        const int kTextMargin = 25;

        ListPaletteSubItemCollection mSubItems;
        public ListPaletteSubItemCollection SubItems
        {
            get { return mSubItems; }
            set { mSubItems = value; }
        }

        public IPaletteTreeIndexer Nodes
        {
            get { return Children; }
        }

        /// <summary>
        /// True when there are no children or every child has Skip set.
        /// </summary>
        public bool AllChildrenSkipped 
        {
            get
            {
                if (Children.Count > 0)
                {
                    for (int i = 0; i < Children.Count; i++)
                    {
                        if (!Children[i].Skip)
                            return false;
                    }
                }

                return true;
            }
        }

        public ListPaletteTreeItem()
        {
            mSubItems = new ListPaletteSubItemCollection();
            // Row height follows the default control font plus 2 pixels.
            this.Height = Control.DefaultFont.Height + 2;
            this.TextMargin = kTextMargin;
        }

        protected internal override void OnMouseDown(MouseEventArgs e)
        {
            // Base handling runs before the sub-items see the event; each sub-item receives the
            // same arguments without a hit test of its own.
            base.OnMouseDown(e);
            for (int i = 0; i < mSubItems.Count; i++)
            {
                mSubItems[i].OnMouseDown(e);
            }
        }

        protected internal override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            for (int i = 0; i < mSubItems.Count; i++)
            {
                mSubItems[i].OnMouseUp(e);
            }
        }

        protected internal override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            for (int i = 0; i < mSubItems.Count; i++)
            {
                mSubItems[i].OnMouseEnter(e);
            }
        }

        protected internal override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            for (int i = 0; i < mSubItems.Count; i++)
            {
                mSubItems[i].OnMouseLeave(e);
            }
        }

        protected internal override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            for (int i = 0; i < mSubItems.Count; i++)
            {
                mSubItems[i].OnMouseMove(e);
            }
        }

        protected override void DrawText(PaintEventArgs pe)
        {
            // Tree must be a ListPaletteTree whose RightList holds at least one entry; each entry
            // is a column's right edge in pixels.
            List<int> margins = ((ListPaletteTree)Tree).RightList;

            Font font = Tree.Font;
            // An underlined font is created for this call only and disposed at the end; the tree's
            // own font is never disposed here.
            if (this.Underline)
            {
                font = new Font(font, font.Style | FontStyle.Underline);
            }

            pe.Graphics.TextRenderingHint = V12Control.TextRenderingHint;

            Rectangle bounds = this.Rect;
            Rectangle rc = new Rectangle(bounds.Left, this.Rect.Top, this.Rect.Width, this.Height);

            // width only bounds the measurement; the drawn text rectangle is limited by the first
            // column edge instead.
            int width = rc.Width - 2 * TextMargin - TextOffset - Level * kLevelOffset - RightTextMargin; ;
            SizeF clipSize = new SizeF(width, rc.Height);
            StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
            sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            sf.Alignment = StringAlignment.Near;
            sf.Trimming = StringTrimming.EllipsisCharacter;
            
            Brush brush = new SolidBrush(this.ForeColor);

            SizeF sz = pe.Graphics.MeasureString(this.Text, font, clipSize, sf);

            // Text starts after TextMargin, TextOffset and 10 pixels per level; leaf items drop
            // the TextMargin when NoFirstColumnMargin is set.
            float left = rc.Left + TextMargin + TextOffset + Level * kLevelOffset;

            if (((ListPaletteTree)Tree).NoFirstColumnMargin && this.Children.Count == 0)
            {
                left = left - TextMargin; ;
            }

            // Centred vertically in the row, then shifted by the tree's ScrollOffset.
            float top = rc.Top + rc.Height / 2 - sz.Height / 2 + Tree.ScrollOffset;
            Rectangle r = new Rectangle((int)left, (int)top, (int)(margins[0] - left), (int)sz.Height);

            // Nothing is drawn when indentation pushes the text start to or past the first column
            // edge.
            if (margins[0] - left > 0)
            {
                pe.Graphics.DrawString(this.Text, font, brush, r, sf);
            }

            if (margins.Count > 1)
            {
                for (int i = 1; i < margins.Count; i++)
                {
                    // Column i holds sub-item i-1 and is drawn only if that sub-item exists and
                    // the column is wider than SubItemMargin. Example: RightList [200, 300, 400]
                    // with SubItemMargin 5 gives sub-item 0 x 205, width 95, and sub-item 1 x 305,
                    // width 95.
                    if (mSubItems.Count >= i && margins[i] - margins[i - 1] - ((ListPaletteTree)Tree).SubItemMargin > 0)
                    {
                        // The last sub-item's column is narrowed by the scrollbar width while the
                        // bar is visible.
                        int scrollRectWidth = i == mSubItems.Count && Tree.ScrollBar != null && Tree.ScrollBar.Visible ? Tree.ScrollBar.Width : 0;
                        r = new Rectangle(margins[i - 1] + ((ListPaletteTree)Tree).SubItemMargin, (int)top, margins[i] - margins[i - 1] - ((ListPaletteTree)Tree).SubItemMargin - scrollRectWidth, (int)sz.Height);
                        CustomDrawContext context = new CustomDrawContext(pe.Graphics, r, font, sf, brush);
                        mSubItems[i - 1].DrawItem(context);
                    }
                }
            }

            if (font != Tree.Font)
            {
                font.Dispose();
            }
            brush.Dispose();
        }

        /// <summary>
        /// Children are cloned recursively and each must be a ListPaletteTreeItem. SubItems is
        /// copied by reference, so the clone and the original share one collection and changes to
        /// it appear in both.
        /// </summary>
        public object Clone()
        {
            ListPaletteTreeItem item = new ListPaletteTreeItem();

            if (this.Children != null && this.Children.Count > 0)
            {
                for(int i = 0; i < this.Children.Count; i++)
                {
                    item.Children.Add((ListPaletteTreeItem)((ListPaletteTreeItem)Children[i]).Clone());
                }
            }

            item.SubItems = this.SubItems;

            item.Active = this.Active;
            item.BackColor = this.BackColor; ;
            item.ForeColor = this.ForeColor; ;
            item.Height = this.Height; ;
            item.Level = this.Level; ;
            item.Tag = this.Tag; ;
            item.Text = this.Text; ;
            item.TextMargin = this.TextMargin;
            item.TextOffset = this.TextOffset; ;
            item.Skip = this.Skip; ;
            item.Underline = this.Underline;

            return item;
        }
    }

    public class ListPaletteSubItem
    {
        string mText;
        Image mIcon;
        bool mShowText;
        bool mShowIcon;

        ListPaletteTreeItem mParent;
        public ListPaletteTreeItem Parent
        {
            get { return mParent; }
            set { mParent = value; }
        }

        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }

        public bool ShowText
        {
            get { return mShowText; }
            set { mShowText = value; }
        }

        public Image Icon
        {
            get { return mIcon; }
            set { mIcon = value; }
        }

        public bool ShowIcon
        {
            get { return mShowIcon; }
            set { mShowIcon = value; }
        }

        /// <summary>
        /// Chains to the default constructor for the initial flags, then records the parent.
        /// </summary>
        public ListPaletteSubItem(ListPaletteTreeItem parent)
            : this()
        {
            this.mParent = parent;
        }

        public ListPaletteSubItem(string text)
        {
            // Text is shown and the icon hidden by default.
            this.mText = text;
            this.mShowText = true;
            this.mShowIcon = false;
            this.mIcon = null;
            this.mParent = null;
        }

        public ListPaletteSubItem()
        {
            this.mText = string.Empty;
            this.mShowText = true;
            this.mShowIcon = false;
            this.mIcon = null;
            this.mParent = null;
        }

        protected internal virtual void DrawItem(CustomDrawContext context)
        {
            ThrowHelper.CheckArgumentNull(context, "context");

            // Picks a layout from ShowIcon and ShowText; with both false nothing is drawn.
            if (this.ShowIcon && this.ShowText)
            {
                DrawIconAndText(context);
            }
            else if (this.ShowIcon && !this.ShowText)
            {
                DrawIconOnly(context);
            }
            else if (!this.ShowIcon && this.ShowText)
            {
                DrawTextOnly(context);
            }
        }

        protected internal virtual void DrawIconAndText(CustomDrawContext context)
        {
            // Splits the bounds into two halves, icon on the left and text on the right; bounds
            // 100 wide give 50 to each.
            Rectangle rect1 = new Rectangle(context.Bounds.Location, new Size(context.Bounds.Width / 2, context.Bounds.Height));
            context.DrawImage(this.mIcon, rect1);

            Rectangle rect2 = new Rectangle(rect1.Right, rect1.Top, rect1.Width, rect1.Height);
            context.DrawText(this.mText, rect2);
        }

        protected internal virtual void DrawTextOnly(CustomDrawContext context)
        {
            context.DrawText(this.mText);
        }

        protected internal virtual void DrawIconOnly(CustomDrawContext context)
        {
            context.DrawImage(this.mIcon);
        }

        /// <summary>
        /// Empty hooks that ListPaletteTreeItem calls for each mouse event; derived sub-items can
        /// override them.
        /// </summary>
        protected internal virtual void OnMouseDown(MouseEventArgs e)
        {           
        }

        protected internal virtual void OnMouseMove(MouseEventArgs e)
        {           
        }

        protected internal virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        protected internal virtual void OnMouseEnter(EventArgs e)
        {           
        }

        protected internal virtual void OnMouseLeave(EventArgs e)
        {           
        }
    }

    public class ListPaletteSubItemCollection : System.Collections.CollectionBase
    {
        public ListPaletteSubItem this[int index]
        {
            get
            {
                // Any exception in the getter is caught, so an out-of-range index yields null
                // instead of throwing; the setter does not catch.
                try
                {
                    return this.List[index] as ListPaletteSubItem;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                List[index] = value;
            }
        }	

        public int Add(ListPaletteSubItem item)
        {
            int index;
            // Returns the position at which the item was stored.
            index = this.List.Add(item);
            return index;
        }
        public void AddRange(ListPaletteSubItem[] items)
        {
            // The adds are grouped under the list's SyncRoot lock, and items keep their array
            // order.
            lock (this.List.SyncRoot)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    List.Add(items[i]);
                }
            }
        }	
    }
}

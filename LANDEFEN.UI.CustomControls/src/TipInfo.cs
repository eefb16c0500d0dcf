/*
 * Holds the title, message and details text of one rich tooltip, measures the layout the first
 * time it is needed, caches it and draws it. Text setters drop the cached layout, and CalcSize
 * must run, with ToolTip set, before Draw, because Draw reuses the bounds that CalcSize leaves
 * behind. TipInfoConverter turns a tip into a comma-joined string and back so it can be edited as
 * one property value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LANDEFEN.UI.CustomControls
{
    [TypeConverter(typeof(TipInfoConverter))]
    public class TipInfo
    {
        /// <summary>
        /// Shared instance whose three texts are all null.
        /// </summary>
        public static TipInfo Empty = new TipInfo();
        /// <summary>
        /// 8 units on every side, added around the measured content in CalcSize.
        /// </summary>
        private static Padding msMargin = new Padding(8);
        private const int kMessageIdent = 5;
        private const int kTitleSpacing = 5;
        private string mTitle;
        private string mTooltipText;
        private string mDetailsText;
        private RichToolTip mToolTip;
        private Rectangle mTitleBounds;
        private Rectangle mMessageBounds;
        private Rectangle mDetailsBounds;
        /// <summary>
        /// Cached layout size; empty means not yet measured. InitSize resets it together with the
        /// three bounds.
        /// </summary>
        private Size mTipSize;

        [Localizable(true)]
        [DefaultValue("")]
        public string Title
        {
            get { return mTitle; }
            // Each text setter clears the cached layout so the next CalcSize measures again.
            set { mTitle = value; InitSize(); }
        }

        [Localizable(true)]
        [DefaultValue("")]
        
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string TooltipText
        {
            get { return mTooltipText; }
            set { mTooltipText = value; InitSize(); }
        }

        [Localizable(true)]
        [DefaultValue("")]
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, "+
                "Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", 
                typeof(System.Drawing.Design.UITypeEditor))]
        public string DetailsText
        {
            get { return mDetailsText; }
            set { mDetailsText = value; InitSize(); }
        }

        public TipInfo() { }

        /// <summary>
        /// Writes the fields directly without InitSize, since a new object's layout is already
        /// empty.
        /// </summary>
        public TipInfo(string title, string tooltipText, string detailsText)
        {
            mTitle = title;
            mTooltipText = tooltipText;
            mDetailsText = detailsText;
        }

        public TipInfo(string title, string tooltipText) 
            : this(title, tooltipText, String.Empty) 
        { 
        }

        public override string ToString()
        {
            return mTitle + "," + mTooltipText + "," + mDetailsText;
        }

        /// <summary>
        /// Details text alone does not count; only a title or tooltip text makes the tip serialize.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return !String.IsNullOrEmpty(mTitle)
                || !String.IsNullOrEmpty(mTooltipText);
        }
                
        internal RichToolTip ToolTip
        {
            get { return mToolTip; }
            set { mToolTip = value; }
        }

        internal Size CalcSize()
        {
            // A computed size already includes the 16-unit margin growth, so it is never empty
            // again. This keeps the margin shifts below from being applied twice, until a setter
            // calls InitSize.
            if (!mTipSize.IsEmpty) return mTipSize;
            // Reading the font from ToolTip means ToolTip must be assigned before this runs.
            Font font = this.ToolTip.Font;

            if (!String.IsNullOrEmpty(mTitle))
            {
                Font titleFont = new Font(font, FontStyle.Bold);
                mTitleBounds.Size = TextRenderer.MeasureText(mTitle, titleFont);
                titleFont.Dispose();
            }

            // The title stays at the origin. The message is indented 5 and, when there is a title,
            // placed 5 below it.
            this.mMessageBounds.X = kMessageIdent;
            if (!String.IsNullOrEmpty(mTitle))
            {
                this.mMessageBounds.Y = mTitleBounds.Height + kTitleSpacing;
            }
            
            if (!String.IsNullOrEmpty(mTooltipText))
            {
                mMessageBounds.Size =
                    TextRenderer.MeasureText(mTooltipText, font);
            }
            
            // Details start at the message's right edge on the same top line, so they sit beside
            // the message, not under it.
            this.mDetailsBounds.Location = new Point(mMessageBounds.Right, mMessageBounds.Top);
            if (!String.IsNullOrEmpty(mDetailsText))
            {                
                this.mDetailsBounds.Size =
                    TextRenderer.MeasureText(mDetailsText, font);
            }            
            
            // A 60x15 title and a 100x30 message put the message at (5,20)-(105,50), giving a
            // 105x50 box. Adding the margins makes the tip 121x66 and moves every bound by 8 right
            // and down.
            this.mTipSize = GetBBox(new Rectangle[] {mTitleBounds, mMessageBounds, mDetailsBounds}).Size;
            mTitleBounds.X += msMargin.Left;
            mTitleBounds.Y += msMargin.Top;
            mMessageBounds.X += msMargin.Left;
            mMessageBounds.Y += msMargin.Top;
            mDetailsBounds.X += msMargin.Left;
            mDetailsBounds.Y += msMargin.Top;
            mTipSize.Width += msMargin.Horizontal;
            mTipSize.Height += msMargin.Vertical;
            return mTipSize;
        }

        private void InitSize()
        {
            this.mTitleBounds = Rectangle.Empty;
            this.mMessageBounds = Rectangle.Empty;
            this.mDetailsBounds = Rectangle.Empty;
            this.mTipSize = Size.Empty;
        }
        
        private Rectangle GetBBox(Rectangle[] rectangle)
        {
            // minP starts at int.MaxValue so the first rectangle sets it; maxP starts at the
            // origin.
            Point minP = new Point(int.MaxValue, int.MaxValue);
            Point maxP = Point.Empty;
            foreach (Rectangle rect in rectangle)
            {
                minP.X = Math.Min(minP.X, rect.X);
                minP.Y = Math.Min(minP.Y, rect.Y);
                maxP.X = Math.Max(maxP.X, rect.Right);
                maxP.Y = Math.Max(maxP.Y, rect.Bottom);
            }
            return new Rectangle(minP.X, minP.Y, maxP.X - minP.X, maxP.Y - minP.Y);
        }

        /// <summary>
        /// Draws with the bounds CalcSize stored. The title is drawn on one line from its top-left
        /// corner; message and details are drawn in their rectangles.
        /// </summary>
        internal void Draw(DrawToolTipEventArgs e)
        {
            Font font = this.ToolTip.Font;
            using(Font titleFont = new Font(font, FontStyle.Bold))
            {
                if (!String.IsNullOrEmpty(mTitle))
                {
                    TextRenderer.DrawText(e.Graphics, mTitle, titleFont,
                        mTitleBounds.Location, ToolTip.ForeColor, TextFormatFlags.SingleLine);
                }
                if (!String.IsNullOrEmpty(mTooltipText))
                {
                    TextRenderer.DrawText(e.Graphics, mTooltipText, font,
                        mMessageBounds, ToolTip.ForeColor,
                        TextFormatFlags.Default);
                }
                if (!String.IsNullOrEmpty(mDetailsText))
                {
                    TextRenderer.DrawText(e.Graphics, mDetailsText, font,
                        mDetailsBounds, ToolTip.ForeColor,
                        TextFormatFlags.Default);
                }
            }
        }
        
        public override bool Equals(object obj)
        {
            TipInfo tip = obj as TipInfo;
            // Objects that are not a TipInfo fall back to object.Equals. Otherwise all three texts
            // must match ordinally, with null equal only to null.
            if (null == tip) return base.Equals(obj);
            return string.Equals(tip.Title, this.Title) &&
                string.Equals(tip.TooltipText, this.TooltipText) &&
                string.Equals(tip.DetailsText, this.DetailsText);
        }

        public override int GetHashCode()
        {
            // Sums the three hashes with null counted as 0, so tips that Equals calls equal hash
            // the same.
            int hash = mTitle == null ? 0 : mTitle.GetHashCode();
            hash += mTooltipText == null ? 0 : mTooltipText.GetHashCode();
            hash += mDetailsText == null ? 0 : mDetailsText.GetHashCode();
            return hash;
        }
    }
    
    public class TipInfoConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context,
            Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context,
            Type destinationType)
        {
            return destinationType == typeof(TipInfo);
        }

        public override object ConvertFrom(ITypeDescriptorContext context,
            System.Globalization.CultureInfo culture, object value)
        {
            string str = value as string;
            if (null == str) return null;
            // "Save,Stores file," gives Title "Save", TooltipText "Stores file" and DetailsText
            // empty. Parts after the third are ignored.
            string[] splited = str.Split(',');            
            TipInfo info = new TipInfo();
            // Fewer than two parts leaves both texts null; a third part, if present, is the
            // details text.
            if (splited.Length >= 2)
            {
                info.Title = splited[0];
                info.TooltipText = splited[1];                
                if (splited.Length >= 3) info.DetailsText = splited[2];
            }
            
            // An empty title or tooltip becomes null, matching ToString, which writes null as
            // empty. An empty details part stays an empty string.
            if (info.Title == string.Empty) info.Title = null;
            if (info.TooltipText == string.Empty) info.TooltipText = null;
            return info;
        }

        public override object ConvertTo(ITypeDescriptorContext context, 
            System.Globalization.CultureInfo culture, object value, 
            Type destinationType)
        {
            // Returns the comma-joined string whatever destinationType asks for; any value that is
            // not a TipInfo gives null.
            if (value is TipInfo)
                return ((TipInfo)value).ToString();
            return null;
        }
    }
}

/*
 * One tab of a TabSwitch, holding its text, optional color overrides and the horizontal span it
 * was last painted at. Its color getters fall back to the owning TabSwitch unless set here, and
 * the selected tab uses the owner's selected colors. Owner must therefore be set before any color
 * or paint call. PaintTab draws at the running x position, records the span for HitTest and
 * advances the position.
 */
using System.Drawing; 
using System.Windows.Forms; 

namespace LANDEFEN.UI.CustomControls 
{ 
public class TabEntry  
{ 
	internal const int kTextIndent = 5; 
	internal const int kTabNotch   = 8;

  	public TabEntry (string name)  
	{ 
		mText = name; 
  	} 

	public TabEntry(){}

	string mText;
	public string Text { get {return mText;} set {mText = value;}} 
	TabSwitch mOwner;
	public TabSwitch Owner 
	{ 
  		get { return mOwner; } 
  		set { mOwner = value;} 
  	} 
  	
  	bool TabSelected
  	{
  	    get { return (Owner.SelectedTab == this); }
  	}
  	
  	Color mForeColor;
  	Color mBackColor;
  	Color mSelectedTabTextColor;
  	internal bool mFixedWidthTabs = true;
  	

	bool mForeColorSet = false;
	bool mBackColorSet = false;
	bool mSelectedTabTextColorSet = false;

	public Color BackColor
	{ 
	    get {
		// The selected tab takes the owner's selected color even over a value set here; next comes
		// the own value, then the owner's default.
		if (TabSelected) { return Owner.SelectedTabColor;}
		if (mBackColorSet) { return mBackColor; }
  		return Owner.TabColor; } 
  		set { mBackColorSet = true; mBackColor = value;} 
  	} 
	public Color ForeColor 
	{ 
	    get { 
		if (TabSelected) { return SelectedTabTextColor; }
		if (mForeColorSet) { return mForeColor; }
  		return Owner.TabTextColor;} 
  		set { mForeColorSet = true; mForeColor = value;}  
  	} 

	public Color SelectedTabTextColor
	{
	    get
	    {
		if (mSelectedTabTextColorSet) { return mSelectedTabTextColor; }
		return Owner.SelectedTabTextColor ; 
	    }
	    set
	    {
		mSelectedTabTextColor = value;
		mSelectedTabTextColorSet = true;
	    }
	}

  	/// <summary>Paints the tab used by these tabs</summary> 
 	internal void PaintTab (PaintEventArgs pea, ref int tabPos)
	{  
             if (Owner.FixedWidthTabs) 
             { 
  		    mWidth = Owner.TabWidth; 
             } 
             else 
             { 
                    // Example: text measured at 30 pixels gives a 40 pixel tab, 5 pixels of indent
                    // on each side.
                    mWidth = TextWidth (pea) + (2 * kTextIndent); 
             } 
 
  	    DrawTabBoundery (pea, tabPos);  
            DrawTabString (pea, Text, tabPos); 
 
            mStart = tabPos; 
            tabPos += mWidth; 
	}  
	void DrawTabBoundery (PaintEventArgs pea, int tabPos)  
	{  
		Brush gradientBrush = GradientBackgroundBrush.Create (Owner.Height, BackColor);
		Point[] polyPoints = new Point[4];
		int height = Owner.Height;
		// With tabPos 0, mWidth 40 and height 15 the points are (0,15), (0,0), (32,0) and (47,15).
		// The slanted edge runs 7 pixels into the next slot. DrawLines leaves the bottom edge
		// unstroked.
		polyPoints [0] = new Point (tabPos,Owner.Height); 
		polyPoints [1] = new Point (tabPos, 0);
		polyPoints [2] = new Point (tabPos + mWidth - kTabNotch, 0);
		polyPoints [3] = new Point (tabPos + mWidth - kTabNotch + height, Owner.Height);
                pea.Graphics.FillPolygon (gradientBrush, polyPoints);
                gradientBrush.Dispose();
                Pen p = new Pen (ForeColor, 1);
                pea.Graphics.DrawLines(p, polyPoints);
                p.Dispose();
            }


     internal int TextWidth (PaintEventArgs pea) 
     { 
            StringFormat format = new StringFormat (StringFormatFlags.NoWrap); 
            format.Alignment = StringAlignment.Near; 
            format.Trimming = StringTrimming.Character;
            // Measured without wrapping, limited to the owner's width, with the fraction
            // truncated.
            return (int)(pea.Graphics.MeasureString(Text,Owner.Font,Owner.Width, format)).Width; 
      }


	/// <summary>Draws text clipped to "mWidth"</summary> 
	void DrawTabString (PaintEventArgs pea, string text, int tabPos) 
	{ 
            Brush textBrush = new SolidBrush(ForeColor);
            int availWidth = mWidth; 
            SizeF sizePossible = new SizeF (availWidth, Owner.Height); 
            StringFormat format = new StringFormat (StringFormatFlags.NoWrap); 
            format.Alignment = StringAlignment.Near; 
            format.Trimming = StringTrimming.Character; 
            SizeF sizeText = pea.Graphics.MeasureString (text, Owner.Font, sizePossible, format); 
 	    float x = tabPos + kTextIndent;
	    // Vertically centered in the owner's height; Owner.Height/2 is integer division before the
	    // float subtraction.
	    RectangleF rect = new RectangleF (x, Owner.Height/2 - sizeText.Height/2, sizeText.Width, sizeText.Height) ;
      	    pea.Graphics.DrawString (text, Owner.Font, textBrush, rect, format);
            textBrush.Dispose();
 	}  
  
      	internal bool HitTest (MouseEventArgs e) 
  	{ 
            // Strict bounds, so a click exactly on a shared boundary hits neither tab; before the
            // first paint mWidth is 0 and nothing hits.
            return e.X > mStart && e.X < mStart + mWidth; 
 	}  

  	int mStart = 0; 
   	int mWidth = 0; 
  
  	object mTag; 
  	public object Tag { get { return mTag; } set { mTag = value; } } 
 } 

} 

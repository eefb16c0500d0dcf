/*
 * Panel that draws a row of tabs and tracks which one is selected. Tabs are added and removed
 * through the explicit ITabEntryCollection members reached via Tabs. Add also sets each entry's
 * Owner, which the entries need for their colors. Painting lays the tabs out left to right and
 * draws the selected one again on top. Clicks pick the tab whose recorded span contains the mouse,
 * and setting SelectedIndex raises SelectedTabChanged.
 */
using System; 
using System.Collections; 
using System.Drawing; 
using System.Windows.Forms; 


namespace LANDEFEN.UI.CustomControls 
{ 
    public class TabSwitch : V12Panel, ITabEntryCollection  {  
  
 	public TabSwitch()  
 	{  
            BackColor = UIColorManager.GetColor("UIBackground");            
            ForeColor = UIColorManager.GetColor("UIForeground");
            TabColor = UIColorManager.GetColor("TabColor");
            SelectedTabColor = UIColorManager.GetColor("SelectedTabColor");
            TabTextColor = UIColorManager.GetColor("TabTextColor");
            SelectedTabTextColor = UIColorManager.GetColor("SelectedTabTextColor");
            SetStyle(ControlStyles.UserMouse, true);
            // ResizeRedraw repaints on resize, which the layout needs because tab widths are
            // recomputed from Width on each paint.
            SetStyle(ControlStyles.ResizeRedraw, true);
 	}  
  
        private static readonly object msSelectedTabChangedEvent = new object (); 
        private ArrayList mTabs = new ArrayList ();  
	internal int mTabHeight = 15; 
	private int mTabWidth = 40; 
        private bool mFixedWidthTabs = false; 

        public int TabWidth { get { return mTabWidth; } set { mTabWidth = value; } } 
        public int TabHeight { get { return mTabHeight; } set { mTabHeight = value; } } 
        /// <summary>If true, all tabs are of equal size</summary> 
        /// <remarks> 
        /// If FixedWidthTabs is false, the size of each tab is given by the size of the 
        /// text on the tab. 
        /// </remarks> 
        public bool FixedWidthTabs { get { return mFixedWidthTabs; } set { mFixedWidthTabs = value; } } 
	 protected override void OnPaint (PaintEventArgs pea)
	{
            pea.Graphics.TextRenderingHint = V12Control.TextRenderingHint;
	  	PaintTabs (pea); 
	  	base.OnPaint (pea);
	}  

	void PaintTabs (PaintEventArgs pea)  
	{  
            if (mTabs.Count == 0) { return; }

            int tabPos = 0;
            int tabs = 0;
            // Overwrites TabWidth on every paint, so a value set through the property is replaced
            // before use.
            TabWidth = ComputeTabWidth(pea);
            int savePos = 0;
            foreach (TabEntry tab in mTabs) {
                if (tabs == mSelectedIndex) {
                    savePos = tabPos;
                }
                tab.PaintTab(pea, ref tabPos);
                tabs++;
            }
            // The selected tab is painted again from its saved start so its slanted edge covers
            // the neighbor instead of being covered. savePos is a copy, so the running position is
            // untouched.
            SelectedTab.PaintTab(pea, ref savePos);
	}  
	
	int ComputeTabWidth (PaintEventArgs pea) 
        {
            // Height is held back for the last tab's slant. Example: Width 200, Height 15 and 3
            // tabs give 61; with a longest text of 30 the result is min(61, 40) = 40. Count is not
            // zero here because PaintTabs returns early on an empty list.
            int tabWidth = (Width - Height) / mTabs.Count;
            int maxTextWidth = 0;
            foreach (TabEntry tab in mTabs) {
                maxTextWidth = Math.Max(maxTextWidth, tab.TextWidth(pea));
            }
            return Math.Min(tabWidth,maxTextWidth + 10);
        }

        protected override void OnMouseDown(MouseEventArgs e) 
        {
            base.OnMouseDown (e);
            int tabIdx = 0;
            foreach (TabEntry tab in mTabs) {
                // The painted spans do not overlap, so at most one tab matches; a click outside
                // every span leaves the selection unchanged.
                if (tab.HitTest(e)) { SelectedIndex = tabIdx; }
                tabIdx++;
            }
        } 

	public ITabEntryCollection Tabs 
	{ 
  		get {return this; }  
	} 

  	TabEntry ITabEntryCollection.this [int i]  
	{ 
		get {return (TabEntry)(mTabs [i]);} 
	} 

	int ITabEntryCollection.Count  
	{ 
    		get { if (mTabs != null) { return mTabs.Count; } else {return 0;} } 
  	} 

	void ITabEntryCollection.Add (TabEntry tab)  
	{
        	mTabs.Add(tab); 
        	tab.Owner = this; 
                Invalidate(); 
  	} 

	void ITabEntryCollection.Remove (TabEntry tab)  
	{ 
		// mSelectedIndex is only pulled back when it falls past the end, so afterwards it may
		// point at a different tab.
		mTabs.Remove (tab); 
		if (mSelectedIndex >= mTabs.Count && mTabs.Count > 0) { mSelectedIndex = mTabs.Count - 1; }
		Invalidate (); 
  	}  
  	  
  	
	public TabEntry SelectedTab
	{
		get {return (Tabs [mSelectedIndex]);}
	}
	int mSelectedIndex = 0;
	public int SelectedIndex
	{
		get { return mSelectedIndex;}
		set
		{
		    // There is no range or equality check, so each assignment repaints and raises
		    // SelectedTabChanged, even for the current index.
		    mSelectedIndex = value;
                    Invalidate();
		    OnSelectedTabChanged (new EventArgs ());
                }
  	  }
  	protected virtual void OnSelectedTabChanged (EventArgs e)  
  	{ 
    		// Handlers live in the control's Events list under the static key.
    		EventHandler eh = (EventHandler) Events [msSelectedTabChangedEvent];
  		if (eh != null) {eh (this, e);} 
  	} 

 	public event EventHandler SelectedTabChanged  
 	{
    		add { Events.AddHandler (msSelectedTabChangedEvent, value);} 
    		remove { Events.RemoveHandler (msSelectedTabChangedEvent, value);}
 	} 

        Color mTabColor;
        Color mSelTabColor;
        Color mTabTextColor;
        Color mSelTabTextColor;

        public Color TabColor { get { return mTabColor; } set { mTabColor = value; } } 
        public Color SelectedTabColor { get { return mSelTabColor; } set { mSelTabColor = value; } } 
        public Color TabTextColor { get { return mTabTextColor; } set { mTabTextColor = value; } } 
        public Color SelectedTabTextColor { get { return mSelTabTextColor; } set { mSelTabTextColor = value; } } 

  }
    
   
  	 
}

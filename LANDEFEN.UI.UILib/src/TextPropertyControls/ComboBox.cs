/*
 * Owner-drawn combo boxes whose entries implement IComboBoxItem. The abstract base shows a tooltip
 * after a hover delay, keeps the last accepted text and restores it when typed input is abandoned,
 * and raises UpdateDataEvent through OnUpdateDataEvent, which only subclasses call. The Text
 * setter, Add, Remove, Insert and the SelectedIComboBoxItem setter null the event field under a
 * lock while they run, so changes made by code reach no listener. NumberComboBox parses typed text
 * on Return or on focus loss and checks it against MinValue and MaxValue. A valid number is
 * reported and a matching item is selected; otherwise a message is shown and the old text comes
 * back. WidthFactorComboBox lists custom values from a static list shared by every instance, then
 * fixed factors, and puts newly accepted values first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
	//Abstract base class for ComboBox'es
	public abstract class AComboBox : ComboBox, IComboBoxIndexer, IAutoLayoutControl
	{
		#region Data Members.
		
		/// <summary>
		/// Point size NumberComboBox applies to its font, keeping the inherited font family.
		/// </summary>
		protected const float  kFontSize = 8.25f;
        /// <summary>
        /// Light gray pen for the line that DrawSeperator draws under the last custom entry.
        /// </summary>
        private static Pen  	msSparatorPen;
        /// <summary>
        /// Screen Graphics shared by all instances, used only to measure item text when sizing the
        /// drop-down.
        /// </summary>
        protected  static Graphics msGraphics;
    
        /// <summary>
        /// Both brushes take the colors the control has at construction. NumberComboBox draws
        /// highlighted items with the back-color brush and all other items with the fore-color
        /// brush.
        /// </summary>
        protected SolidBrush    mForeColorBrush;
        protected SolidBrush    mBackColorBrush;     
        protected StringFormat  mStringFormat;  
        /// <summary>
        /// Last accepted text: recorded on the first key of a typing run and after each selection
        /// change. Escape, focus loss with no selection, and ShowMessageBox put it back.
        /// </summary>
        protected string        mOriginalText;
      
        /// <summary>
        /// The tooltip is created on first use; the timer is null whenever no delay is pending.
        /// </summary>
        private V12ToolTip      mV12ToolTip = null;
        private Timer           mToolTipTimer = null;

        /// <summary>
        /// True while the user is typing, so later keys don't overwrite mOriginalText with
        /// half-typed text.
        /// </summary>
        private bool            mIsInput;
         
           
        private AutoLayoutControl   mAutoLayoutControl;
        
		private UpdateDataEventHandler mUpdateDataEvent;

        /// <summary>
        /// Static, so it is shared across instances. It is set while a message box or focus-loss
        /// validation runs, so the focus change these cause doesn't start validation again.
        /// </summary>
        protected static bool   msLeaving;

        public event UpdateDataEventHandler UpdateDataEvent
        {
            // A synchronized instance accessor locks on the instance, the same lock the
            // suppressing setters take with lock(this).
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { mUpdateDataEvent += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { mUpdateDataEvent -= value; }
        }
		 
		#endregion
		
		#region Constructors and destructors

		
		static AComboBox() 
		{
			msLeaving = false;
			msSparatorPen = new Pen(ControlPaint.LightLight(Color.Gray));
			msGraphics = Graphics.FromHwnd(IntPtr.Zero);  
		}
	
		/// <summary>
		/// OwnerDrawFixed leaves item painting to OnDrawItem in subclasses.
		/// </summary>
		protected AComboBox()
		{
           
			DrawMode = DrawMode.OwnerDrawFixed;
            
			TabStop = true;

			mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, false);

			mStringFormat = new StringFormat(StringFormatFlags.NoWrap);
			mForeColorBrush = new SolidBrush(ForeColor);                  
			mBackColorBrush = new SolidBrush(BackColor);              
			
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
                mForeColorBrush.Dispose();
                mBackColorBrush.Dispose();
			}
			
			base.Dispose(disposing);
		}
		#endregion

				  	
		#region Properties
		
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
                // Handlers are detached for the duration of base.Text, so any selection change it
                // triggers fires nothing. The finally block restores them even if the set throws.
                lock(this)
                {
                    UpdateDataEventHandler scopeUpdateEvent = mUpdateDataEvent;
                    try
                    {
                        mUpdateDataEvent = null;
                        base.Text = value;
                    }
                    finally
                    {
                        mUpdateDataEvent = scopeUpdateEvent;
                    }
                }
			}
		}
	
		#endregion
	  			
		#region Overriden methodss
	  	
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);

			// No tooltip while the list is open; OnDropDown also cancels one that is pending.
			if (!DroppedDown)
			{
				StartToolTipTimer();
			}
		}
		
		protected override void OnMouseLeave(EventArgs e)
		{
            base.OnMouseLeave(e);

            HideToolTip();
        }

        protected override void OnKeyDown(KeyEventArgs e)
		{
            base.OnKeyDown(e);

            // KeyDown comes before the text changes. Typing "5" then "0" over "2" records "2" on
            // the first key, and the second key keeps it.
            if(!mIsInput)
            {
                mOriginalText = this.Text;
            }

            switch(e.KeyCode)
            {
                // Return ends the typing run without restoring; NumberComboBox validates
                // afterwards.
                case Keys.Return:
            
                    mIsInput = false;
                    break;

                case Keys.Escape:

                    // Escape reverts only when no item is selected; otherwise mIsInput stays true.
                    if(SelectedIComboBoxItem == null)
                    {
                        mIsInput = false;
                        Text = mOriginalText;                        
                    }
                    break;

                default:

                    mIsInput = true;
                    break;
            }
		}
		
		protected override void OnLostFocus(EventArgs e)
		{
            base.OnLostFocus(e);                                                          

            // Text typed without selecting a list item is dropped and replaced by the last
            // accepted text.
            if (mIsInput)
			{      
                mIsInput = false;

                if (SelectedIComboBoxItem == null)
                {
                    this.Text = mOriginalText;
                }                
            }
		}
		
		protected override void OnDropDown(EventArgs e)
		{
            base.OnDropDown(e);

            // Recomputed on every open so the list is as wide as its widest item.
            DropDownWidth = GetMaxItemLength();
            
            HideToolTip();
        }
        
        protected override void OnSelectedIndexChanged(EventArgs e)
		{
            base.OnSelectedIndexChanged(e);
            // A selection makes the current text the new restore point.
            mOriginalText = this.Text;
        }
		
        #endregion
					  
		#region Methods
		
		private void ShowToolTip()
		{
			if (mV12ToolTip == null)
			{
				mV12ToolTip = new V12ToolTip();
			}
			mV12ToolTip.Active = true;
			// Shows the ToolTip property text for 2000 ms; the base property returns an empty
			// string.
			mV12ToolTip.Show(ToolTip, 2000);
		}
		
		private void HideToolTip()
		{
			// Cancels a pending delay and drops the timer, so the next hover builds a new one.
			if (mToolTipTimer != null)
			{
				mToolTipTimer.Stop();
                mToolTipTimer = null;
			}
		    if (mV12ToolTip != null)
			{
				mV12ToolTip.Hide();
				mV12ToolTip.Active = false;
            }			
		}

		private void StartToolTipTimer()
		{
			if (mToolTipTimer == null)
			{
				mToolTipTimer = new Timer();
				// Delay before the tooltip appears, taken from V12ToolTip.StandardDelay.
				mToolTipTimer.Interval = V12ToolTip.StandardDelay;
				mToolTipTimer.Tick += new EventHandler(ToolTipTimerTickHandler);
            }
			mToolTipTimer.Start();
		}
		
		private void ToolTipTimerTickHandler(object sender, EventArgs e)
		{
            // One-shot: stops, shows the tooltip, then clears the field so the next hover starts
            // over.
            mToolTipTimer.Stop();            
            ShowToolTip();            
			mToolTipTimer = null;
		}
					  	 				  
		protected virtual string     		ToolTip								{ get { return string.Empty; } }
		
		protected void OnUpdateDataEvent(object data)
        {        
            // Sender is this control; data is an item's Tag or a parsed float, depending on the
            // caller.
            if(mUpdateDataEvent != null )
			{
				mUpdateDataEvent(this,data);
			}
		}

		protected virtual int GetMaxItemLength()
		{
			float maxLength = GetMaxTextLength(msGraphics);
			// Room is left for the scrollbar only when there are more items than the list shows at
			// once. With no items GetMaxTextLength returns -1, so the width is kept at 1 or more.
			int scrollBarWidth = (Count > MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;          
			// Example: widest text 42.6 px, 10 items, MaxDropDownItems 8, scrollbar 17 px. That
			// gives 59.6, and the int cast truncates it to 59.
			return Math.Max((int)(maxLength + scrollBarWidth), 1);
		}
		
		protected virtual float GetMaxTextLength(Graphics g)
		{
			float maxLength = -1;
  
			// Each entry must be an IComboBoxItem; the enumerator yields null for any other entry,
			// and item.Text would then throw.
			foreach(IComboBoxItem item in this)
			{
				float curLength = g.MeasureString(item.Text,Font).Width;
				if (curLength   > maxLength)            
				{
					maxLength = curLength;
				}
			}         
			
			return maxLength;
		}
		
		protected static void DrawSeperator( Graphics g, Rectangle rect)
		{
			// Horizontal line one pixel above the item's bottom edge, inset 1 px on the left and 2
			// px on the right.
			g.DrawLine(	msSparatorPen,
						rect.X + 1, rect.Y + rect.Height - 1,
						rect.X + rect.Width - 2, rect.Y + rect.Height - 1);
		}
		
        protected void ShowMessageBox(string msg)
        {
            // The modal box takes focus, so msLeaving blocks validation on focus loss. Afterwards
            // the old text is restored and all of it is selected for retyping.
            msLeaving = true;

            V12MessageBox.Show(msg,AppInterface.ApplicationName, MessageBoxButtons.OK);                		
			
			Text = mOriginalText;
            
			SelectAll();

            msLeaving = false;
        }

		#endregion
       
		#region IComboBoxIndexer Members
		
		public void Add(IComboBoxItem item)
		{
			lock(this)
            {
                UpdateDataEventHandler scopeUpdateEvent = mUpdateDataEvent;
                try
                {
                    mUpdateDataEvent = null;
                    Items.Add(item);
                }
                finally
                {
                    mUpdateDataEvent = scopeUpdateEvent;
                }
            }            
		}
		
		public void AddRange(IComboBoxItem[] items)
		{
			Items.AddRange(items);			
		}
		
		public void Clear()
		{
			Items.Clear();
		}
		
		public void Remove(IComboBoxItem item)
		{
            lock(this)
            {
                UpdateDataEventHandler scopeUpdateEvent = mUpdateDataEvent;
                try
                {
                    mUpdateDataEvent = null;
                    Items.Remove(item);            
                }
                finally
                {
                    mUpdateDataEvent = scopeUpdateEvent;
                }
            }
		}
		
		public void RemoveAt(int index)
		{
			Items.RemoveAt(index);
		}
		
		public void Insert(int index, IComboBoxItem item)
		{
            lock(this)
            {
                UpdateDataEventHandler scopeUpdateEvent = mUpdateDataEvent;
                try
                {
                    mUpdateDataEvent = null;
                    Items.Insert(index,item);
                }
                finally
                {
                    mUpdateDataEvent = scopeUpdateEvent;
                }
            }
		}
		
		public IComboBoxItem this[int index]
		{
			// Returns null for an entry that is not an IComboBoxItem.
			get { return Items[index] as IComboBoxItem; }
			set { Items[index] = value; }
		}
		
		public int Count 
		{
			get { return Items.Count; } 
		}
		
		public IEnumerator GetEnumerator()
		{
			// Walks by index through the indexer, rechecking Count on each step.
			for (int i = 0; i < Count; ++i)
			{
				yield return this[i];
			}
		}
		
		public IComboBoxItem SelectedIComboBoxItem  
		{
			get 
			{ 
				// Null when nothing is selected or the selected entry is not an IComboBoxItem.
				return 	 SelectedItem as IComboBoxItem;
			}			 
			set 
			{ 
                lock(this)
                {
                    UpdateDataEventHandler scopeUpdateEvent = mUpdateDataEvent;
                    try
                    {
                        mUpdateDataEvent = null;
                        SelectedItem =  value;
                    }
                    finally
                    {
                        mUpdateDataEvent = scopeUpdateEvent;
                    }
                }
			}
		}
	
		#endregion
		
		#region IAutoLayoutControl Members


		/// <summary>
		/// All IAutoLayoutControl members forward to the helper created in the constructor.
		/// </summary>
		public bool ShowControl           { get { return mAutoLayoutControl.ShowControl; } set { mAutoLayoutControl.ShowControl = value; } }
        public Point LocationHint         { get { return mAutoLayoutControl.LocationHint; } set { mAutoLayoutControl.LocationHint = value; } }
        public int LocationHintX          { get { return mAutoLayoutControl.LocationHintX; } set { mAutoLayoutControl.LocationHintX = value; } }
        public int LocationHintY          { get { return mAutoLayoutControl.LocationHintY; } set { mAutoLayoutControl.LocationHintY = value; } }
        public Size  SizeHint             { get { return mAutoLayoutControl.SizeHint; } set { mAutoLayoutControl.SizeHint = value; } }
        public int  SizeHintWidth         { get { return mAutoLayoutControl.SizeHintWidth; } set { mAutoLayoutControl.SizeHintWidth = value; } }
        public int  SizeHintHeight        { get { return mAutoLayoutControl.SizeHintHeight; } set { mAutoLayoutControl.SizeHintHeight = value; } }
        
        public void SetFlag(AutoLayoutControlFlags flag)                  { mAutoLayoutControl.SetFlag(flag); } 
        public void ClearFlag(AutoLayoutControlFlags flag)                { mAutoLayoutControl.ClearFlag(flag); } 
        public bool TestFlag(AutoLayoutControlFlags flag)                 { return mAutoLayoutControl.TestFlag(flag); }
           
        public int  MarginLeft            { get { return mAutoLayoutControl.MarginLeft; } set { mAutoLayoutControl.MarginLeft = value; } }
        public int  MarginRight           { get { return mAutoLayoutControl.MarginRight; } set { mAutoLayoutControl.MarginRight = value; } }
        public int  MarginTop             { get { return mAutoLayoutControl.MarginTop; } set { mAutoLayoutControl.MarginTop = value; } }
        public int  MarginBottom          { get { return mAutoLayoutControl.MarginBottom; } set { mAutoLayoutControl.MarginBottom = value; } }
   	                                          
        #endregion
	}
	
	
	//Base class for Number ComboBox'es
	public class NumberComboBox : AComboBox
	{
		#region Constructors and destructors
		
		public NumberComboBox()
		{
			Font = new Font(Font.FontFamily, kFontSize);		
		}
		
		#endregion
		
		#region Overriden methodss
		
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);

			// A user pick from the list reports the item's Tag. Selections made through the
			// SelectedIComboBoxItem setter have the event field nulled, so they report nothing.
			if (SelectedIComboBoxItem != null)
			{
				OnUpdateDataEvent(SelectedIComboBoxItem.Tag);
            }			
		}
		
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch(e.KeyCode)
            {
				case Keys.Return:
                    // Runs after the base has ended the typing run.
                    CheckValidation();
                    break;
			}
        }
        
		
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			
			// Index -1 is the edit area with no item; out-of-range indexes are skipped too.
			if ( e.Index == -1 || e.Index > Items.Count - 1 ) return;
			
			e.DrawBackground();
			e.DrawFocusRectangle();
						        
			Graphics g = e.Graphics;                                  
			
			IComboBoxItem item = this[e.Index];         
			              
			// Hot or selected items get the back color over the highlight background, which
			// DrawBackground paints.
			if ((e.State & (DrawItemState.HotLight | DrawItemState.Selected)) != 0x00)
			{                             
				g.DrawString(	item.Text, e.Font, 
								mBackColorBrush, 
								e.Bounds, mStringFormat);
            }
			else 
			{
				g.DrawString(	item.Text, e.Font, 
								mForeColorBrush, 
								e.Bounds, mStringFormat);
			}
			
			// Custom entries come first, so the line marks where they end; with 2 custom values it
			// falls under index 1. The default CustomNumberCount of -1 gives -2, which matches no
			// index.
			if (e.Index == CustomNumberCount -1 )
			{
				DrawSeperator(g,e.Bounds);
			}                                          
		}
		
		protected override void OnLostFocus(EventArgs e)
		{
			// base.OnLostFocus is not called, so this replaces the base restore logic. Validation
			// runs only when no other validation is in progress, the text is non-empty and it
			// differs from the last accepted text.
			if (!msLeaving && (Text.Length != 0) && Text.CompareTo(mOriginalText)!=0)
			{
				msLeaving = true;
				
				CheckValidation();
                // Clears the text selection left after validation.
                Select(0,0);
								
                msLeaving = false;
			}
		}
		
		#endregion
	
		#region Properties
		
		
		/// <summary>
		/// Number of custom entries at the top of the list; -1 means none.
		/// </summary>
		protected virtual    int    CustomNumberCount       { get { return -1; } }
		
		protected virtual    string OverFlowMsg			    { get { return string.Empty; } }
		
		protected  virtual   string InValidNumberMsg         { get { return StringTable.ShouldInputNumberMsg; } }
		
		protected  virtual   float  MaxValue                 { get { return float.MaxValue; } }
		
		/// <summary>
		/// float.Epsilon is the smallest positive float, so 0 and negative values fail the range
		/// check and get OverFlowMsg.
		/// </summary>
		protected  virtual   float  MinValue                 { get { return float.Epsilon; } }
		 
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Hook for keeping an accepted value; the base does nothing.
		/// </summary>
		protected virtual void AddCustomNumber(float num)
		{
		}
		
		protected virtual bool TryParseString(string str,out float result)
		{                		
			// float.TryParse uses the current culture's number format.
			return float.TryParse(str,out result);
		}
		
		protected void CheckValidation()
		{
            // With the list open and an item highlighted, that item's Tag is reported and the text
            // is not parsed.
            if(DroppedDown && SelectedIComboBoxItem !=null)
            {
                OnUpdateDataEvent(SelectedIComboBoxItem.Tag);
            }
            else
            {
			
			    float result;
			    // Example in WidthFactorComboBox: "1.5" parses and lies in range, so it is added
			    // at the top, reported, then selected. "2000" exceeds MaxValue and gets
			    // OverFlowMsg; "abc" gets InValidNumberMsg.
			    if (TryParseString(Text,out result))
			    {
				    if (result >= MinValue && result <= MaxValue)
				    {
					    AddCustomNumber(result);            
					    OnUpdateDataEvent(result);
					    foreach(IComboBoxItem item in this)
					    {
						    // Unboxing requires each Tag to be a boxed float. The setter below
						    // fires no event, because the value was already reported.
						    if ( result == (float)item.Tag)
						    {
							    SelectedIComboBoxItem = item;
						    }					        
					    }					    
				    }
				    else
				    {  				     					  
					    ShowMessageBox(OverFlowMsg);		
                        return;
				    }
			    }
			    else 
			    {                    
				    ShowMessageBox(InValidNumberMsg);
                }                 
			}
                       
		}
		
		#endregion
	}
	
	//Width Factor ComboBox
	public class WidthFactorComboBox : NumberComboBox
	{
		#region Static Data Members.
		
		/// <summary>
		/// Fixed factors, listed after the custom values.
		/// </summary>
		static readonly float[]	kFontWidthes			= new float [] {10f, 5f, 4f, 3f, 2f, 1f, 0.8f, 0.6f, 0.4f, 0.2f, 0.1f};
		/// <summary>
		/// Static, so every WidthFactorComboBox created later starts with all custom values
		/// accepted so far, newest first.
		/// </summary>
		static private List<float>	msCustomWidthList = new List<float>();
		
        #endregion
        
		#region Constructors and destructors
		
		public WidthFactorComboBox()
		{  
			// Batches the additions so the list repaints once.
			BeginUpdate();
			foreach (float value in msCustomWidthList)
			{
				float textWidth = value;
				Add(new NumberComboBoxItem(textWidth));
			}
			foreach (float value in kFontWidthes)
			{
				float fontWidth = value;
				Add(new NumberComboBoxItem(fontWidth));
			}			
			EndUpdate();
		}
		
		#endregion
		
		#region Properties
		
		protected override string ToolTip 	{ get { return StringTable.WidthFactorComboBoxToolTip; } }
		
        protected override int CustomNumberCount { get { return msCustomWidthList.Count; } }
        
		protected override void AddCustomNumber(float num)
		{
			// A value already in this box, fixed or custom, is not added again.
			foreach(IComboBoxItem item in this)
			{
				if (num == (float)item.Tag)
				{
					return;
				}
			}
			
			// Recorded at the front of the shared list and inserted at index 0 here; other boxes
			// that already exist don't get it.
			msCustomWidthList.Insert(0, num);
			
			Insert(0, new NumberComboBoxItem(num));
		}
				
		/// <summary>
		/// Upper bound for width factors; the lower bound stays float.Epsilon.
		/// </summary>
		protected override float MaxValue                 { get { return 1000f; } }
		
		protected override string OverFlowMsg 			  { get { return StringTable.WidthFactorOverFlowMsg; } }
		
		#endregion
	
	}
}

/*
 * A numeric control drawn in three zones split at TextPercentage of the width: a label on the
 * left, an up/down bump box centered on the split, and a borderless text box on the right. The
 * value changes three ways: dragging horizontally adds one Increment per PixelSnap pixels to the
 * value held when the drag began; pressing the bump box steps once and then repeats on a timer;
 * and typing commits on Return, Escape or loss of focus. All three paths clamp with LimitValue and
 * assign Value, which raises ValueChanged and rewrites the text box. Drag state lives in mPressed,
 * mFirstMove, mBasePoint, mBaseValue and mCancel, and OnMouseUp resets it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
	public class SliderButton : V12Panel, IAutoLayoutControl
    {
        private System.ComponentModel.Container components;
        private bool mPressed;
        private bool mIndeterminate;

        /// <summary>
        /// Fraction of the width that lies left of the split; with Width 200 and 0.65 the split is
        /// at x=130, the text box is 70 wide and starts at 130+13=143.
        /// </summary>
        private float mTextPercentage=0.65F;
        decimal mValue = 0.0M;
        private decimal mMinimum = -10000.0M;
        private decimal mMaximum = 10000.0M;
        /// <summary>
        /// The slider bounds only scale the tick drawing; clamping always uses Minimum and Maximum.
        /// </summary>
        private decimal mSliderMinimum;
        private decimal mSliderMaximum;
        private bool mUseSliderMinimum = false;
        private bool mUseSliderMaximum = false;

        private int mDecimalPlaces;       // defines the number of decimal digits
        
        /// <summary>
        /// Stays true from press until the first mouse move, which records the drag base instead of
        /// changing the value.
        /// </summary>
        private bool mFirstMove = true;
        private int mBasePoint;
        private decimal mBaseValue;
        /// <summary>
        /// Pixels of horizontal drag per Increment; it divides the pixel offset, so it must not be
        /// zero.
        /// </summary>
        private int mPixelSnap = 1;
        private decimal mIncrement = 1.0M;

        public decimal Increment
        {
            get { return mIncrement; }
            set { mIncrement = value; }
        }
        public int PixelSnap
        {
            get { return mPixelSnap; }
            set { mPixelSnap = value; }
        }
		public decimal Value
		{
			get {return mValue;}
			set 
			{
                // ValueChanged and the repaint happen only on a real change, but the text box is
                // still rewritten on every set, so retyped text is reformatted even when the
                // number is the same.
                if (mValue != value)
                {
                    mValue = value;
                    OnValueChanged(new EventArgs());
                    this.Invalidate();
                }
                if (!mIndeterminate)
                {
                    mEditBox.Text = ValueText;
                }
			}
        }
        public decimal Minimum
        {
            get { return mMinimum; }
            set { mMinimum = value; }
        }
        public decimal Maximum
        {
            get { return mMaximum; }
            set { mMaximum = value; }
        }

        public decimal SliderMinimum
        {
            get
            {
                // Without an explicit slider minimum, the tick range falls back to Minimum.
                if (!mUseSliderMinimum)
                {
                    return mMinimum;
                }
                return mSliderMinimum;
            }
            set
            {
                mSliderMinimum = value;
                mUseSliderMinimum = true;
            }
        }

        public decimal SliderMaximum
        {
            get
            {
                if (!mUseSliderMaximum)
                {
                    return mMaximum;
                }
                return mSliderMaximum;
            }
            // Assigning a slider bound also switches it on; UseSliderMaximum can switch it off
            // again.
            set
            {
                mSliderMaximum = value;
                mUseSliderMaximum = true;
            }
        }

        public bool UseSliderMinimum
        {
            get { return mUseSliderMinimum; }
            set { mUseSliderMinimum = value; }
        }

        public bool UseSliderMaximum
        {
            get { return mUseSliderMaximum; }
            set { mUseSliderMaximum = value; }
        }

        public int DecimalPlaces
        {
            get { return mDecimalPlaces; }
            set { mDecimalPlaces = value; }
        }

        public float TextPercentage
        {
            get { return mTextPercentage; }
            set { mTextPercentage = value; }
        }

        private string ValueText
        {
            get 
            {
                // "F" plus DecimalPlaces gives fixed-point text, e.g. 3.14159 with 2 places shows
                // "3.14".
                return Value.ToString("F" + DecimalPlaces.ToString());
            }
        }

        /// <summary>
        /// Pixel layout constants: border thickness, width of the up/down box, half-length of its
        /// plus/minus strokes, and height of the idle tick.
        /// </summary>
        static int msBorderWidth = 1;
        static int msUpDownWidth = 13;
        static int msUpDownWidthBorder = 3;
        static int msSliderTickHeight = 6;

        public bool Indterminate
        {
            get { return mIndeterminate; }
            // While indeterminate the text box is blanked and the Value setter stops writing into
            // it.
            set
            {
                mIndeterminate = value;
                if (mEditBox != null && mIndeterminate)
                {
                    mEditBox.Text = "";
                }
            }
        }

        public SliderButton()
		{
			InitializeComponent(); 
			// The text box must exist before any resize, because OnResize positions it;
			// SetupTextBox calls OnResize itself for the first layout.
			SetupTextBox();
			this.SetStyle(ControlStyles.UserMouse,true); 
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            MarginTop = UIInfo.MarginTop;
            MarginBottom = UIInfo.MarginBottom;
            MarginRight = UIInfo.MarginRight;
            MarginLeft = UIInfo.MarginLeft;
		}

        protected override void OnMouseEnter(EventArgs ea)
        {
            base.OnMouseEnter(ea);
            this.Cursor = Cursors.Default;
        }

        protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
            mEditBox.Size = new System.Drawing.Size((int)(Width - Width * mTextPercentage), Height);
			// The text box is vertically centered, one pixel above true center.
			mEditBox.Location = new System.Drawing.Point((int) (Width*mTextPercentage)+msUpDownWidth,
				this.Height/2-mEditBox.Height/2-1);
		}
		protected override void OnPaintBackground(PaintEventArgs pea)
		{
            if (GradientBackground)
            {
                // A new gradient brush is made for each paint and disposed right after the fill.
                Brush mybush = GradientBackgroundBrush.Create(this);
                pea.Graphics.FillRectangle(mybush, 0, 0, Width, Height);
                mybush.Dispose();
                return;
            }
            base.OnPaintBackground(pea);	
		}
		/// <summary>
		/// Walks up at most four ancestors looking for a ColumnShelfPanel and returns false at the
		/// first missing parent.
		/// </summary>
		private bool OnToolShelf()
		{
			if(this.Parent is ColumnShelfPanel)
			{
				return true;
			}
			if(this.Parent == null)
			{
				return false;
			}
			if(this.Parent.Parent is ColumnShelfPanel)
			{
				return true;
			}
			if(this.Parent.Parent == null)
			{
				return false;
			}
			if(this.Parent.Parent.Parent is ColumnShelfPanel)
			{
				return true;
			}
			if(this.Parent.Parent.Parent == null)
			{
				return false;
			}
			if(this.Parent.Parent.Parent.Parent is ColumnShelfPanel)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Paint order: optional system button face, label, then either themed borders or a
		/// window-colored edit area, then the position ticks over them.
		/// </summary>
		private void PaintForEditMode(PaintEventArgs pea)
		{
			
			if(UIColorManager.UseWindowsColors)
			{
				ButtonState state = ButtonState.Normal;
				if( !this.Enabled)
				{
					state |= ButtonState.Inactive;
				}
				ControlPaint.DrawButton(pea.Graphics,0,0,this.Width,this.Height,state);	
			}
			Brush b = new SolidBrush(this.ForeColor);

            // Room for the label left of the bump box; with Width 200 that is 130-2-13=115 pixels.
            int iStringWidth = (int)(Width * mTextPercentage) - 2*msBorderWidth - msUpDownWidth;
            SizeF sf = new SizeF(iStringWidth, Height - 2*msBorderWidth);
            StringFormat sFormat = new StringFormat(StringFormatFlags.NoWrap);
            sFormat.Alignment = StringAlignment.Near;
            sFormat.Trimming = StringTrimming.Character;

            SizeF stringSize = pea.Graphics.MeasureString(Text, Font, sf, sFormat);
            // On a tool shelf the label sits 5 px from the left edge; otherwise it ends 5 px left
            // of the split.
            float stringX = OnToolShelf() ? 5 : Width * mTextPercentage - stringSize.Width - 5;
            RectangleF textArea = new RectangleF(stringX, Height / 2 - stringSize.Height / 2, stringSize.Width, stringSize.Height);
            pea.Graphics.DrawString(Text, Font, b, textArea, sFormat);
			if(!UIColorManager.UseWindowsColors)
			{		
				DrawBorders(pea);
			}
			else
			{			
				Brush SelectedBackground = new SolidBrush(SystemColors.Window);
				pea.Graphics.FillRectangle(SelectedBackground,Width*mTextPercentage+msUpDownWidth/2,msBorderWidth+1,
					Width-Width*mTextPercentage-msUpDownWidth/2,Height);
				SelectedBackground.Dispose();
			}
			// Outside a drag one short tick marks Value; during a drag a short tick stays at the
			// starting value and a full-height tick follows the current value.
			if(mFirstMove)
			{
				DrawTick(Value,msSliderTickHeight,pea,ForeColor);
			}
			else
			{
				DrawTick(mBaseValue,msSliderTickHeight,pea,ForeColor);
				DrawTick(Value,Height-2,pea,ForeColor);
			}
		}

		/// <summary>
		/// Draws the outer frame, the editable background, and the bump box: two uprights at
		/// split-6 and split+7, a middle divider, a plus sign in the upper quarter and a minus sign
		/// in the lower quarter.
		/// </summary>
		private void DrawBorders(PaintEventArgs pea)
		{			
			Pen dbc = UIColorManager.GetPen("DarkBorderColor");
			Pen mda = UIColorManager.GetPen("MediumBorderColor");
			Pen lbc = UIColorManager.GetPen("LightBorderColor");
	
			pea.Graphics.DrawLine(mda,0,0,0,Height-1);
			pea.Graphics.DrawLine(mda,0,Height-1,Width,Height-1);
			pea.Graphics.DrawLine(mda,Width,0,Width,Height-1);			
			pea.Graphics.DrawLine(mda,0,0,Width,0);

			Brush selectedBackground = UIColorManager.GetBrush("EditableTextBackground");
			pea.Graphics.FillRectangle(selectedBackground,Width*mTextPercentage+msUpDownWidth/2,msBorderWidth,
				Width-Width*mTextPercentage-msUpDownWidth/2,Height);

			int x0 = (int)(Width*mTextPercentage) - msUpDownWidth/2;
			int x1 = (int)(Width*mTextPercentage) + msUpDownWidth/2 + 1;
			
			int y0 = 1;
			int y1 = Height-2;

			Pen p = UIColorManager.GetPen("DarkBorderColor");
			pea.Graphics.DrawLine(p,x0, y0, x0, y1);
			pea.Graphics.DrawLine(p,x1, y0, x1, y1);
			pea.Graphics.DrawLine(p,x0, Height/2, x1, Height/2);
			p = new Pen(UIColorManager.GetColor("DarkBorderColor"),2);
			x0 = (int)(Width*mTextPercentage)+1;
			y0 = Height/4+1;
			pea.Graphics.DrawLine(p,x0-msUpDownWidthBorder, y0, x0+msUpDownWidthBorder, y0);
			pea.Graphics.DrawLine(p,x0, y0-msUpDownWidthBorder, x0, y0+msUpDownWidthBorder);
			y0 = Height-Height/4 - 1;
			pea.Graphics.DrawLine(p,x0-msUpDownWidthBorder, y0, x0+msUpDownWidthBorder, y0);
            p.Dispose();
		}

		protected override void OnPaint(PaintEventArgs pea)
		{
            pea.Graphics.TextRenderingHint = V12Control.TextRenderingHint;
			PaintForEditMode(pea);
			base.OnPaint(pea);
		}

		/// <summary>
		/// Maps val into the slider range as a ratio clamped to 0..1 (0 when the range is empty or
		/// inverted) and draws a 3-px tick of the given length up from the bottom edge. Example:
		/// range 0..100, val 25, Width 200 gives ratio 0.25, track 130-6-2=122, x=(int)30.5+1=31.
		/// </summary>
		private void DrawTick(decimal val,int height,PaintEventArgs pea, Color col)
		{
            decimal ratio = 0.0M;
            if (SliderMaximum > SliderMinimum)
            {
                ratio = (val - SliderMinimum) / (SliderMaximum - SliderMinimum);
            }
            if (ratio < 0.0M)
            {
                ratio = 0.0M;
            }
            else if (ratio > 1.0M)
            {
                ratio = 1.0M;
            }
            Pen p = new Pen(col,3);
			int x = (int)(ratio*((int)(Width*mTextPercentage)-msUpDownWidth/2-2))+1;
			pea.Graphics.DrawLine(p,x,Height-height,x,Height);			
            p.Dispose();
		}

		protected override void OnMouseDown(MouseEventArgs mea)
		{				
			// A right click during a drag restores the starting value and sets mCancel, so further
			// moves are ignored until release.
			if(!mFirstMove)
			{
				if((mea.Button & MouseButtons.Right) == MouseButtons.Right)
				{
					Value = mBaseValue;
					mCancel = true;					
				}
			}
			int x = (int)(Width*mTextPercentage);
			// A press strictly inside split±6 steps the value instead of starting a drag; mPressed
			// stays false, so the release only stops the repeat timer.
			if((mea.X > (x - msUpDownWidth/2)) && (mea.X < (x + msUpDownWidth/2)))
			{
				mClickY = mea.Y;
				base.OnMouseDown(mea);
				BumpSlider();
				return;
			}
			mPressed=true;
			this.Invalidate();
			this.Update();
			base.OnMouseDown(mea);
		}

		int mClickY;
		/// <summary>
		/// A press below the vertical middle steps down, otherwise up; the saved mClickY keeps the
		/// same direction for every repeat.
		/// </summary>
		void BumpSlider()
		{
			int y = Height/2;
			if(mClickY > y)
			{
                Value = LimitValue(Value - Increment);
			}
			else
			{
                Value = LimitValue(Value + Increment);
			}
			
			// The repeat timer is created once per press: the first repeat comes after 500 ms,
			// then UpDownTick shortens the interval to 50 ms until OnMouseUp stops and drops it.
			if(mClickTimer == null)
			{
				mClickTimer = new Timer();
				mClickTimer.Interval = 500;
                mClickTimer.Tick += new EventHandler(UpDownTick);						
				mClickTimer.Start();
			}
		}
		
		void UpDownTick(System.Object sender, EventArgs args)
		{
			mClickTimer.Interval =50;
			BumpSlider();
		}
		public bool Pressed
		{
			get {return mPressed;}
		}
        /// <summary>
        /// Clamps to Minimum and Maximum, not to the slider bounds.
        /// </summary>
        private decimal LimitValue(decimal val)
        {
            if (val < Minimum)
            {
                return Minimum;
            }
            if (val > Maximum)
            {
                return Maximum;
            }
            return val;
        }
		bool mCancel = false;
		protected override void OnMouseMove(MouseEventArgs mea)
		{
			base.OnMouseMove(mea);
			if(mPressed)
			{
				if(mCancel)
				{
					return;
				}
                if (mFirstMove)
                {
                    // The first move records the screen position for restoring the cursor on
                    // release, takes mouse capture, and fixes the base point and value.
                    mStartPoint = Cursor.Position;
                    Capture = true;

                    mBasePoint = mea.X;
                    mBaseValue = Value;
                    mFirstMove = false;
                    return;
                }
                else
                {
                    // Integer pixel steps: with base 10, Increment 0.5 and PixelSnap 4, a 10-px
                    // move gives 10/4=2 steps, so 11.0.
                    decimal test = LimitValue(mBaseValue + (mea.X - mBasePoint) / mPixelSnap * Increment);
                    if (test != this.Value)
                    {
                        Value = test;
                        Update();
                    }
                }

				// Near either edge of the virtual screen width the cursor jumps to the other side,
				// and mBasePoint shifts by the same distance so the pixel offset, and thus the
				// value, keeps growing without a jump.
				int bound = 4;
				int width = SystemInformation.VirtualScreen.Width;
                if (Cursor.Position.X < bound)
				{
					Cursor.Position = new Point(width - 2*bound, Cursor.Position.Y);
					mBasePoint = mBasePoint + width - 2*bound;
					return;
				}
				if(Cursor.Position.X > width - bound)
				{
					Cursor.Position = new Point(bound, Cursor.Position.Y);
					mBasePoint = mBasePoint - (width - 2*bound);
				}
			
			}
		}
        protected override void OnMouseUp(MouseEventArgs mea)
		{							
			if(mClickTimer != null)
			{
				mClickTimer.Stop();
                mClickTimer = null;
			}
			// Presses in the bump box only end their repeat here; the drag cleanup below needs
			// mPressed.
			if(!mPressed)
			{
				base.OnMouseUp(mea);
				return;
			}
			if(!mFirstMove)
			{
				// After a drag the cursor returns to where the drag began, undoing any edge
				// wrapping.
				Cursor.Position = mStartPoint;
			}
			if(this.Capture)
			{
				this.Capture = false;
			}
			mPressed=false;

			mFirstMove = true;
			mCancel=false;
			// ValueChanged is raised once more on every drag release, whether or not the value
			// moved.
			OnValueChanged(new EventArgs());
			this.Invalidate();
			this.Update();
			base.OnMouseUp(mea);
		}
        /// <summary>
        /// Static, so one start point is shared by every SliderButton; it is written at drag start
        /// and read at release.
        /// </summary>
        private static System.Drawing.Point mStartPoint;
        SliderTextBox mEditBox;
        Timer mClickTimer;


        protected override void OnLostFocus(EventArgs ea)
        {
            // Losing focus mid-drag finishes the drag as if the button were released.
            if (mPressed)
            {
                MouseEventArgs mea = new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0);
                OnMouseUp(mea);
            }
        }
		private void SetupTextBox()
		{
			// Layout is suspended while the text box is added and first positioned.
			SuspendLayout();
			mEditBox = new SliderTextBox(this);
			mEditBox.BorderStyle = BorderStyle.None;
			Controls.Add(mEditBox);
			OnResize(new EventArgs());
			ResumeLayout();
		}
		/// <summary>
		/// Commits its text to the owning button on Return or Escape (then selects all) and
		/// whenever it loses focus.
		/// </summary>
		private class SliderTextBox : V12TextBox
		{
			private SliderButton mButton;

			public SliderTextBox(SliderButton but)
			{
				mButton = but;
				AcceptsReturn = false;
				TabStop=true;
			}
			protected override void OnKeyDown(KeyEventArgs kea)
			{
				if(kea.KeyData == Keys.Return || kea.KeyData == Keys.Escape)
				{
					if(mButton != null)
					{
						mButton.SetValue(this.Text);
						SelectAll();
					}
				}
				base.OnKeyDown(kea);
			}

			protected override void OnLostFocus(EventArgs e)
			{
				if(mButton != null)
				{
					mButton.SetValue(Text);
				}
				base.OnLostFocus(e);
			}
			protected override void OnGotFocus(EventArgs e)
			{
				base.OnGotFocus (e);
			}
		}

		/// <summary>
		/// Parses and clamps first, so KeyboardPreChanged fires only for text that converted; text
		/// that fails to parse or overflows decimal is ignored, leaving Value and the typed text
		/// unchanged.
		/// </summary>
		private void SetValue(string val)
		{
			try
			{
				decimal test = LimitValue(Convert.ToDecimal(val));
                OnKeyboardPreChanged(new EventArgs());				
				Value = test;
				OnKeyboardPostChanged(new EventArgs());
			}
			catch(System.FormatException )
			{
			}
			catch(System.OverflowException )
			{
			}
		}

		private static readonly object ValueChangedEvent = new object();

		public event System.EventHandler ValueChanged
		{
			add{Events.AddHandler(ValueChangedEvent,value);}
			remove{Events.RemoveHandler(ValueChangedEvent,value);}
		}
		/// <summary>
		/// Raised by the Value setter on a real change and by every drag release.
		/// </summary>
		protected virtual void OnValueChanged( EventArgs e )
		{
			// Invokes the delegates. 
			EventHandler myDelegate = (EventHandler)Events[ValueChangedEvent]; 
			if (myDelegate!=null)
				myDelegate(this, e); 
		}

		/// <summary>
		/// KeyboardPreChanged and KeyboardPostChanged bracket the Value assignment for typed
		/// entries only, so handlers see the value before and after it.
		/// </summary>
		private static readonly object KeyboardPreChangedEvent = new object();
		public event System.EventHandler KeyboardPreChanged
		{
			add{Events.AddHandler(KeyboardPreChangedEvent,value);}
			remove{Events.RemoveHandler(KeyboardPreChangedEvent,value);}
		}
		protected virtual void OnKeyboardPreChanged( EventArgs e )
		{
			EventHandler myDelegate = (EventHandler)Events[KeyboardPreChangedEvent]; 
			if (myDelegate!=null)
				myDelegate(this, e); 
		}

		private static readonly object KeyboardPostChangedEvent = new object();
		public event System.EventHandler KeyboardPostChanged
		{
			add{Events.AddHandler(KeyboardPostChangedEvent,value);}
			remove{Events.RemoveHandler(KeyboardPostChangedEvent,value);}
		}
		protected virtual void OnKeyboardPostChanged( EventArgs e )
		{
			EventHandler myDelegate = (EventHandler)Events[KeyboardPostChangedEvent]; 
			if (myDelegate!=null)
				myDelegate(this, e); 
		}

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		protected override void OnBackColorChanged(EventArgs e)
		{
			// The general UI background is swapped for the control background; the reassignment
			// runs this handler once more.
			if(this.BackColor == UIColorManager.GetColor("UIBackground"))
			{
				this.BackColor = UIColorManager.GetColor("ControlBackground");
			}
		}

		protected override void OnEnabledChanged(EventArgs ea)
		{
			base.OnEnabledChanged (ea);
			// This ForeColor is also used for the label text and the ticks.
			if(this.Enabled)
			{
				this.ForeColor=Color.Black;
			}
			else
			{
				this.ForeColor=UIColorManager.GetColor("DisabledText");
			}
		}

		#region Component Designer generated code
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion
    }
}

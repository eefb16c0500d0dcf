/*
 * Draws a progress bar with a border, a horizontal gradient fill split into up to 20 chunks, and
 * an optional percentage label. Value, Minimum and Maximum keep 0 <= Minimum <= Value <= Maximum:
 * the Value setter rejects out-of-range input, while Minimum and Maximum adjust each other and
 * clamp Value. Painting maps the value to a whole percent and then to a whole number of 5% chunks,
 * so the fill grows in steps rather than smoothly. PerformStep and Increment advance the value
 * with clamping.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls
{
	public class CommonProgressBar : V12Control
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Scale used for the percent arithmetic, and the default Maximum.
		/// </summary>
		private const int mPercent = 100; 

		private Color mEndColor;
		private Color mStartColor;
		private bool mShowPercentage;
		private Color mBorderColor;
		
		private int mValue;
		private int mStep;
		private int mMinimum;
		private int mMaximum;

		public CommonProgressBar()
		{

			// Uses user painting with double buffering. ResizeRedraw repaints the whole bar on
			// resize, since every drawing step depends on Width and Height.
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);
			UpdateStyles();

			// Default Values
			Size = new Size(205,26);
			mEndColor = Color.FromArgb(39,14,92);
			mStartColor = Color.FromArgb(70,165,220);
			mBorderColor = Color.Gray;
			mShowPercentage = true;
			mStep = 1;
			mValue = 0;
			mMaximum = mPercent;
			mMinimum = 0; 

		}
	
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Properties
            /// <summary>
            /// Color and label properties repaint at once with Refresh, while the range properties
            /// below only Invalidate.
            /// </summary>
            public Color BorderColor
            {
                get { return mBorderColor; }
                set 
                { 
                    mBorderColor = value;
                    this.Refresh(); 
                }
            }

            public Color EndColor
            {
                get { return mEndColor; }
                set 
                { 
                    mEndColor = value; 
                    this.Refresh(); 
                }
            }

            public Color StartColor
            {
                get { return mStartColor; }
                set 
                { 
                    mStartColor = value;
                    this.Refresh(); 
                }
            }
                

            public bool ShowPercentage
            {
                get { return mShowPercentage; }
                set 
                { 
                    mShowPercentage = value;
                    this.Refresh(); 
                }
            }


            /// <summary>
            /// Values of zero or less, or above Maximum, are ignored and the old step is kept.
            /// </summary>
            public int Step
            {
                get { return mStep; }
                set 
                { 
                    // Make sure that the value does not stray outside the valid range.
                    if(value <= 0)
                    {
                        return;
                    }

                    if (value > mMaximum)
                    {
                        return;
                    }

                    mStep = value; 
                }
            }


            /// <summary>
            /// Out-of-range values are dropped, not clamped; with range 0..100, setting 120 leaves
            /// the old value. Increment clamps instead.
            /// </summary>
            public int Value
            {
                get { return mValue; }
                set 
                {   
                    if(value > mMaximum)
                    {
                        return;
                    }

                    if(value < mMinimum)
                    {
                        return;
                    }
                    
                    mValue = value;
                    this.Invalidate();
                
                }
            } 


            /// <summary>
            /// Negative values are ignored. Maximum is raised first when needed, so the Value clamp
            /// that follows passes the Value setter's checks. For example, with range 0..100 and
            /// value 10, setting Minimum to 150 gives Maximum 150, Minimum 150 and Value 150.
            /// </summary>
            public int Minimum
            {
                get { return mMinimum; }
                set 
                {
                    if (value < 0 )
                    {
                        return;
                    }
                            
                    if(Maximum < value)
                    {
                        Maximum = value;
                    }
                
                    mMinimum = value;

                    if(Value < mMinimum)
                    {
                        Value = mMinimum;
                    }

                    this.Invalidate();
                }
            }

            /// <summary>
            /// Works like Minimum in reverse: it lowers Minimum first when needed, then pulls Value
            /// down to the new maximum.
            /// </summary>
            public int Maximum
            {
                get { return mMaximum; }
                set 
                { 
                    if (value < 0)
                    {
                        return;
                    }
                       
                    if (Minimum > value)
                    {
                        Minimum = value;
                    }
                    
                    mMaximum = value;

                    if (Value > mMaximum)
                    {
                        Value = mMaximum;
                    }

                    this.Invalidate();
                }
            }

		#endregion //Properties
		

		#region Method Overrides
		
		/// <summary>
		/// Order matters: the chunk gaps are painted over the fill, and the label box over both.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Set SmoothingMode for graphics of panel
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

			DrawBorder(e.Graphics);
			DrawColorFilling(e.Graphics);
			DrawChunkIntervals(e.Graphics);

			if(mShowPercentage)
			{
				DrawPercentage(e.Graphics);
			}
		}

		#endregion //Method Overrides

		#region Drawing Methods
		
		private void DrawBorder(Graphics g)
		{
			// Width - 1 and Height - 1 keep the one-pixel border inside the client area.
			g.DrawRectangle(new Pen(mBorderColor, 1), 0, 0, Width - 1, Height - 1);
		}

		/// <summary>
		/// Paints 2-pixel BackColor gaps over the fill at multiples of the chunk width. numChunk
		/// uses the same integer steps as DrawColorFilling: value 47 of 0..100 gives 4700 / 100 =
		/// 47 percent and 47 / 5 = 9 chunks. Gaps are drawn only for i = 1..8, so none falls at the
		/// fill's right edge.
		/// </summary>
		private void DrawChunkIntervals(Graphics g)
		{
			int numChunk;
			if (mMinimum == mMaximum) 
			{
				numChunk = 0;
			} 
			else 
			{
				numChunk = ((mValue - mMinimum) * mPercent) / 
								(mMaximum - mMinimum) / 5;
			}
			                                                                                                                                                                                
			for (int i = 1; i < numChunk; i++)
			{
				float x = ((Width - 4) / 20f) * i;
				RectangleF rect = new RectangleF(x , 1f, 2, Height - 3);
				g.FillRectangle(new SolidBrush(this.BackColor), rect);
			}	
		}

		private void DrawColorFilling(Graphics g)
		{
            Region destRegion;
			// Width of one 5% chunk inside the 2-pixel inset; for the default width of 205 this is
			// 201 / 20 = 10.05.
			float interval = ((float)(Width - 4)) / 20;

            if (mMinimum == mMaximum) 
			{
                destRegion = new Region(new RectangleF(2, 2, 0, Height - 4));
			}
			else
			{  
                // The percent and the chunk count are integer divisions, so the fill is a whole
                // number of chunks: 47 percent gives 9 chunks, and 9 * 10.05 = 90.45 pixels wide.
                destRegion = new Region(new RectangleF(2, 
                    2, 
                    ((mValue - mMinimum) * mPercent)/ (mMaximum - mMinimum) / 5 * interval,
                    Height - 4));
			}

            LinearGradientBrush fillBrush;
            RectangleF fillRectangle = destRegion.GetBounds(g);

            // Nothing is filled below 5 percent, or when Minimum equals Maximum, because the
            // region is then zero wide.
            if (fillRectangle.Width == 0 || destRegion.GetBounds(g).Height == 0)
			{
				return;
			}

            // The gradient spans the whole control, not just the filled part, so a partly filled
            // bar shows only the start-color side of it.
            fillBrush = new LinearGradientBrush(new Rectangle(0, 0, Width, Height), 
                mStartColor, 
                mEndColor, 
                LinearGradientMode.Horizontal);
			
			g.FillRegion(fillBrush, destRegion);
			fillBrush.Dispose();	
		}

		/// <summary>
		/// Draws a white 38x16 box near the centre with the whole percent inside it. The text's
		/// left offset grows with the number of digits: 10 pixels left of centre below 10 percent,
		/// 13 below 100, and 16 at 100.
		/// </summary>
		private void DrawPercentage(Graphics g)
		{
			g.DrawRectangle(new Pen(mBorderColor, (float)1), 
				Width / 2f - 20, Height / 2f - 8, (float)38, (float)16);
            g.FillRectangle(new SolidBrush(Color.White), 
                new RectangleF(Width / 2f - 20, Height / 2f - 8, (float)38, (float)16));

            // When Minimum equals Maximum the label shows 0, the range difference, and no division
            // is performed.
            if (mMaximum - mMinimum == 0)
            {
                g.DrawString((mMaximum - mMinimum).ToString() + StringTable.PercentageSymbol, 
                    this.Font, 
                    new SolidBrush(this.ForeColor), 
                    new RectangleF(Width / 2f - 10, Height / 2f - 6, (float)40, (float)16)); 
            }
            else if (((mValue - mMinimum) * mPercent) / (mMaximum - mMinimum) < 10)
			{
				g.DrawString(((mValue - mMinimum) * mPercent / (mMaximum - mMinimum)).ToString()
					+ StringTable.PercentageSymbol, 
                    this.Font, 
                    new SolidBrush(this.ForeColor), 
                    new RectangleF(Width / 2f - 10, Height / 2f - 6, (float)40, (float)16));
			}
			else if (((mValue - mMinimum) * mPercent) / (mMaximum - mMinimum) < mPercent)
			{
				g.DrawString(((mValue - mMinimum) * mPercent / (mMaximum - mMinimum)).ToString() 
					+ StringTable.PercentageSymbol, 
                    this.Font, 
                    new SolidBrush(this.ForeColor),
                    new RectangleF(Width / 2f - 13, Height / 2f - 6, (float)40, (float)16));
			}
			else
			{
				g.DrawString(((mValue - mMinimum) * mPercent/ (mMaximum - mMinimum)).ToString() 
					+ StringTable.PercentageSymbol, 
                    this.Font, 
                    new SolidBrush(this.ForeColor), 
                    new RectangleF(Width / 2f - 16, Height / 2f - 6, (float)40, (float)16));
			}
		}
		#endregion //Drawing Methods

		#region Supporting Methods
		/// <summary>
		/// Adds Step through Increment, so the result is clamped to Maximum.
		/// </summary>
		public void PerformStep()
		{
			Increment(mStep);
		}

		/// <summary>
		/// Only positive steps are added, so a zero or negative step leaves the value where it is.
		/// Unlike the Value setter, an overshoot is clamped; for example, value 95 plus step 10
		/// with Maximum 100 gives 100.
		/// </summary>
		public void Increment(int step)
		{
			// Increment takes the incremental value for the set value and bounds the value within the Min and Max
			if(step > 0)
			{
				mValue += step; 
			}
			       	
			// Check the Min and Max bounds
			if (mValue < mMinimum)
			{
				mValue = mMinimum; 
			}
			
			if(mValue > mMaximum)
			{
				mValue = mMaximum; 
			}
			
            this.Invalidate(); 
            
        }
		#endregion //Supporting Methods
    }
}

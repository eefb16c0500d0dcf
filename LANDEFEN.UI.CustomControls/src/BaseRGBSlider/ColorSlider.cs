/*
 * A horizontal slider control that fills a bar with a solid color or a two-color left-to-right
 * gradient and draws an outlined triangle marker under the bar at the position of Value within
 * Minimum..Maximum. The bar is inset 4 px on each side and leaves 5 px below it for the marker.
 * The brush and the triangle path are rebuilt from the bar rectangle whenever it or the colors
 * change. A left press arms a drag box, and moving out of that box raises DragSliderBegin once and
 * then sets Value from the pointer X. Releasing the button sets Value again and may raise
 * DragSliderEnd.
 */
namespace LANDEFEN.UI.CustomControls.BaseRGBSlider
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;

	public class ColorSlider : System.Windows.Forms.UserControl
	{
		private const int kTriangleHeight = 5;
		private const int kTriangleHalfWidth = 4;

		public delegate void ValueChangedEventDelegate(object sender,ValueChangedEventArgs e);
		private ValueChangedEventDelegate valueChangedEvent;
		private EventHandler dragSliderBeginEvent;
		private EventHandler dragSliderEndEvent;

		private Color mGradientStartColor = Color.Black;
		private Color mGradientEndColor = Color.Black;
		/// <summary>
		/// Set only when DragSliderBegin had subscribers; OnMouseUp and OnLostFocus raise
		/// DragSliderEnd only while it is true, so an end event follows only a begin event.
		/// </summary>
		private bool mIsStartDragTickCalled;
		private int mValue;
		private int mMinimum;
		private int mMaximum = 255;
		private GraphicsPath mGraphicsPath;
		private Brush mSliderBrush;
		/// <summary>
		/// Bar area: X = 4, width = control width − 8, height = control height − 5; the triangle
		/// sits just below its bottom edge.
		/// </summary>
		private Rectangle mColorRectange;

		/// <summary>
		/// Empty when no drag is armed; OnMouseDown places a SystemInformation.DragSize box with
		/// its top-left corner at the press point, and OnMouseUp and OnLostFocus clear it.
		/// </summary>
		private Rectangle mDragBox;
		/// <summary>
		/// Stays true from the press until the first move out of mDragBox, so DragSliderBegin is
		/// raised once per drag.
		/// </summary>
		private bool mFirstDrag;

		public ColorSlider()
		{
			InitializeComponent();

			Point p = new Point(4,0);
			int w = this.Width - 8;
			Size s = new Size(w,this.Height - 5);
			mColorRectange = new Rectangle(p,s);

			// The triangle path and the brush are both sized from mColorRectange, so they are
			// built after it.
			CreateTrianglePath();
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer ,true);
			SetBrush();
		}

		public event ValueChangedEventDelegate ValueChanged
		{
			add{ valueChangedEvent +=value;	}
			remove{	valueChangedEvent -=value; }
		}

		protected virtual void OnValueChanged(ValueChangedEventArgs e)
		{
			if(valueChangedEvent!=null)
			{
				valueChangedEvent(this,e);
			}
		}

		public event EventHandler DragSliderBegin
		{
			add{ dragSliderBeginEvent +=value;	}
			remove{	dragSliderBeginEvent -=value; }
		}

		protected virtual void OnDragSliderBegin(EventArgs e)
		{
			if(dragSliderBeginEvent!=null)
			{
				mIsStartDragTickCalled = true;
				dragSliderBeginEvent(this,e);
			}
		}

		public event EventHandler DragSliderEnd
		{
			add{ dragSliderEndEvent +=value;	}
			remove{	dragSliderEndEvent -=value; }
		}

		protected virtual void OnDragSliderEnd(EventArgs e)
		{
			if(dragSliderEndEvent!=null)
			{
				dragSliderEndEvent(this,e);
				mIsStartDragTickCalled = false;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// The box extends right and down from the press point, so a one-pixel move left or up
			// already leaves it, while small moves right or down are ignored.
			if((!mDragBox.IsEmpty)&&(!mDragBox.Contains(e.Location)))
			{
				if (mFirstDrag)
				{
					// send begin event
					OnDragSliderBegin(EventArgs.Empty);
					mFirstDrag = false;
				}
				SetColorSliderValue(e.Location);
			}
			base.OnMouseMove (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				if(TriangleContains(e.Location))
				{
					// if the mouse down happen on label, then create drag box, and wait for mouse move event
					Size dragSize = SystemInformation.DragSize;
					mDragBox = new Rectangle(e.Location, dragSize );
					mFirstDrag = true;
				}
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Value follows the pointer X on every mouse up, including a plain click with no drag
			// and with any button.
			SetColorSliderValue(e.Location);
			if((!mDragBox.IsEmpty)&&(!mDragBox.Contains(e.Location))&& mIsStartDragTickCalled)
			{
				OnDragSliderEnd(EventArgs.Empty);
			}
			//set drag box to null
			mDragBox = Rectangle.Empty;
			base.OnMouseUp (e);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			g.DrawRectangle(Pens.Black,mColorRectange);

			// Draw brush
			g.FillRectangle(mSliderBrush,mColorRectange);

			int nItem = (Maximum-Minimum+1);
			// Example: range 0..255 gives nItem 256; with bar width 100 and Value 127, posX =
			// 128*100/256 = 50, so the triangle's tip is drawn at x 54.
			int posX = (( Value - Minimum + 1 ) * mColorRectange.Width / nItem);

			// Move 
			g.TranslateTransform(posX,0);
			g.DrawPath(Pens.Black,mGraphicsPath);
			g.ResetTransform();
		}

		protected override void OnResize(EventArgs e)
		{
			int w = this.Width - 8;
			int h = this.Height - 5;
			// When the control is too small, the old rectangle, brush and path are kept.
			if((w>0)&&(h>0))
			{
				mColorRectange.Width = w;
				mColorRectange.Height = h;
				SetBrush();
				CreateTrianglePath();
				this.Invalidate();
			}
			base.OnResize (e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			if(!mDragBox.IsEmpty)
			{
				mDragBox = Rectangle.Empty;
			}
			if(mIsStartDragTickCalled)
			{
				OnDragSliderEnd(EventArgs.Empty);
			}
			base.OnLostFocus (e);
		}


		protected override void Dispose(bool disposing)
		{
			if(mGraphicsPath!=null)
			{
				mGraphicsPath.Dispose();
			}

			if(mSliderBrush!=null)
			{
				mSliderBrush.Dispose();
			}
			base.Dispose (disposing);
		}
		public int Value
		{
			get { return mValue; }
			set
			{
				if (mValue != value)
				{
					mValue = LimitValue(value);
					ValueChangedEventArgs e = new ValueChangedEventArgs(mValue);
					OnValueChanged(e);
					this.Invalidate();
				}
			}
		}


		public Color GradientStartColor
		{
			get{ return mGradientStartColor; }
			set{ 
				mGradientStartColor = value;
				SetBrush();
				this.Invalidate();
			}
		}

		public Color GradientEndColor
		{
			get { return mGradientEndColor; }
			set { 
				mGradientEndColor = value;
				SetBrush();
				this.Invalidate();
			}
		}

		public int Minimum
		{
			get { return mMinimum; }
			// Changing Minimum or Maximum neither re-clamps Value nor repaints; the new range
			// applies at the next Value set or paint.
			set { mMinimum = value; }
		}

		public int Maximum
		{
			get { return mMaximum; }
			set { mMaximum = value; }
		}

		private void CreateTrianglePath()
		{
			if(mGraphicsPath!=null)
			{
				mGraphicsPath.Dispose();
			}
			mGraphicsPath = new GraphicsPath();
			// Left base (0, H+4), apex (4, H) touching the bar's bottom edge, right base (8, H+4);
			// the path is built at x 0, and OnPaint shifts it to posX.
			Point[] p = 
				{
					new Point(0,(mColorRectange.Height+kTriangleHeight - 1)),
					new Point(kTriangleHalfWidth,(mColorRectange.Height)),
					new Point((kTriangleHalfWidth*2),(mColorRectange.Height+kTriangleHeight - 1))
				};
			mGraphicsPath.AddPolygon(p);
		}

		private int LimitValue(int value)
		{
			
			if(value >Maximum) value = Maximum;
			if(value <Minimum) value = Minimum;
			return value;
		}

		private bool TriangleContains(Point point)
		{
			if((point.X>0)&&(point.X<this.Width))
			{
				return true;
			}
			return false;
		}

		private void SetColorSliderValue(Point e)
		{
			int nItem = (Maximum-Minimum+1);
			// Inverse of the paint position: width 100, range 0..255, X 54 gives (54−4+1)*256/100
			// = 130, then −1 = 129, whose marker tip paints at 54 again; the Value setter clamps
			// the result.
			int val = ((e.X-kTriangleHalfWidth+1)*(nItem)/mColorRectange.Width) + Minimum -1;
			this.Value = val;
		}

		private void SetBrush()
		{
			if(mSliderBrush!=null)
			{
				mSliderBrush.Dispose();
			}

			if(GradientStartColor==GradientEndColor)
			{
				mSliderBrush = new SolidBrush(this.GradientStartColor);
			}
			else
			{
				// The gradient runs from the bar's left edge to its right edge, so
				// GradientStartColor shows at Minimum.
				mSliderBrush = new LinearGradientBrush(mColorRectange.Location,
					new Point(mColorRectange.Width+mColorRectange.Location.X,
					mColorRectange.Location.Y),
					GradientStartColor,GradientEndColor);
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorSlider));
			this.SuspendLayout();
			// 
			// ColorSlider
			// 
			resources.ApplyResources(this, "$this");
			this.DoubleBuffered = true;
			this.Name = "ColorSlider";
			this.ResumeLayout(false);

		}
		#endregion
	}
}

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using LANDEFEN.UI.CustomControls;
using Microsoft.Win32;
using System.ComponentModel;
using System.Resources;

namespace LANDEFEN.UI.UILib.ColorUILib
{
    /// <summary>
    /// Represents the control for the current colo.
    /// </summary>
    public partial class ColorWheelControl : UserControl
    {
        #region Private Constant Member

        private const Int32 kColorCount = 1536;        //The number of color set in the ring.

        private const Int32 kCircleDegree = 360;       //The maximum degree of the wheel.

        private const Int32 kMaximumHueValue = 360;    //The maximum hue value.

        private const Int32 kMaximumSatValue = 100;    //The maximum saturation value.

        private const Int32 kMaximumLumValue = 100;    //The maximum luminance value.

        private const Double kDefaultOffsetAngle = -152;//The default offset value that want to make the rgb color can take up the visual best position on the user side.

        private const Int32 kDefaultOuterCircleRadius = 85;//The default outer circle radius.

        private const Int32 kDefaultWheelWidth = 22;    //The default wheel width.

        private const Int32 kWheelEdgeWidth = 4;        //The default edge width between different colors on the wheel.

        private const Int32 kDefaultPickerRadius = 8;  //The picker radius for determine the picker bound rect and connote some method.

        private const Int32 kDefaultWheelPickerWidth = 4;   //The color wheel picker width.

        private const Int32 kDefaultTrianglepickerWidth = 3;//The triangle picker width.

        private const Int32 kLargeIncrementStep = 10;       //The Increment step when press the shift key.
        
        private const Int32 kSmallIncrementStep = 1;        //The Increment step when didn't press the shift key.
        #endregion

        #region Private Enum Type Definition

        private enum MouseState
        {
            MouseUp = 0,               
            ClickOnWheel,
            DragInWheel,
            ClickOnTriangle,
            DragInTriangle,
            ClickOutsideRegion, 
            DragOutsideRegion,            
        }

        private enum FocusState
        {
            None = 0,
            OnColorWheel,
            OnTriangle,
        }

        private enum ColorWheel
        {
            OuterEdge = 0,
            Wheel,
            InnerEdge,
        }

        #endregion

        #region Private Filed Member
        private ColorDocument mDocument;           //The ColorDocument instance.

        private Int32 mHue;                        //The hue value.            
        private Int32 mSaturation;                 //The saturation value.
        private Int32 mLuminance;                  //The luminance value.

        private Point mWheelPickerPosition;        //The position of wheel picker.
        private Point mTrianglePickerPosition;     //The position of triangle picker.

        private Rectangle mOuterRectangle;         //The rect that contain all the items.

        private Int32 mWheelWidth;                 //The wheel width of the wheel.
        private Double mOffsetAngle;               //The offset angle.
        private Region mWheelRegion;               //The visual area for the wheel color.
        private Region mTriangleRegion;            //The visual area for the triangle color.
        private Region mSelectTrianglePickerRegion; //The selecting TrianglePicker Region.

        private Rectangle mTriangleBoundRect;      //The bounding rectangle for triangle.
        private Rectangle mWheelPickerBoundRect;   //The bounding rectangle for wheel picker.     
        private Rectangle mTrianglePickerBoundRect;      //The bounding rectangle for triangle picker.

        private Int32 mPickerRadius;               //The picker radius.
        private Int32 mPickerPathRadius;           //The picker circle path radius value.
        private Int32 mWheelPickerWidth;           //The wheel picker width.
        private Int32 mTrianglePickerWidth;        //The color line picker width.

        private MouseState mCurrentMouseState;     //The current mouse state.
        private FocusState mCurrentFocus;          //The current focus state.

        private Bitmap mColorWheelImage;           //The image that contain all the contrl item.
        private Graphics mGraphics;                //The graphics object.
        private Bitmap mRingImage;                 //The image that drawn out color wheel.        
        private Point mCenterPoint = Point.Empty;  //The center of the whole control.

        private Pen mPickerPen = new Pen(Color.Black, 2);   //The pen that use for picker border. 
        private Size mControlSize = Size.Empty;             //The size of the ColorWheelControl window. 

        private System.ComponentModel.IContainer components;
        #endregion

        #region Constructor

        // constructor
        public ColorWheelControl()
        {
            //Set the control style.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, true);
            DoubleBuffered = true;

            InitializeComponent();

            //Get the ColorDocument and hook onto the ColorChanged event.
            mDocument = ColorForm.Document;
            // The document is shared through a static property on the form, so the handler must be
            // removed in Dispose.
            mDocument.ColorChanged += new ColorDocument.ColorChangedEventHandler(CurrentColorChangedEventHandler);
        }

        #endregion

        #region Properties

        //The hue value.
        private Int32 Hue
        {
            get
            {
                return mHue;
            }

            set
            {
                // Out-of-range values are ignored, and an equal value does not repaint. Note that
                // 360 is accepted even though the wrap arithmetic elsewhere yields only 0..359.
                if (value != mHue && value >= 0 && value <= kMaximumHueValue)
                {
                    this.mHue = value;
                    // Only the triangle area is repainted, because its gradient's right vertex
                    // takes its colour from the hue.
                    this.Update(mTriangleBoundRect);
                }
            }
        }

        #endregion

        #region Public Methods

        //Respond current color change.
        public void CurrentColorChangedEventHandler(ColorChangedEventArgs e)
        {
            Int32 degree;
            //Determine if the hue value are differen from current hue value.
            if (Hue != e.H)
            {
                //Calculate the degree and the wheel picker position according to the hue value.
                degree = ConvertHueToDegrees(e.H);                           
                CalculateWheelPickerPosition(degree);
                SetWheelPickerBound();
               
                Hue = e.H;
            }

            //Determine if the luminance and the saturation value are differen from
            //Current luminance and the saturation value.
            if (mSaturation != e.S || mLuminance != e.L)
            {
                this.mSaturation = e.S;
                this.mLuminance = e.L;

                //Set the tiangle picker position andr bounding region.
                SetTrianglePickerPosition(this.mSaturation, this.mLuminance);
                SetTrianglePickerBound();

                //Draw the triangle picker.
                UpdateWithBackground(ClientRectangle);
            }
        }

        #endregion

        #region Overridden Methods

        // Paint event.
        protected override void OnPaint(PaintEventArgs e)
        {           
            // Paint requests that do not touch the square drawing area skip the redraw.
            if (e.ClipRectangle.IntersectsWith(mOuterRectangle))
            {
                //Draw color wheel and triangle.
                DrawColorWheel();
                DrawColorTriangle();

                //Draw the wheel and triangle picker.
                DrawWheelPicker();
                DrawTrianglePicker();
                    
                //Draw the control image.
                DrawColorWheelImage(e);
            }
        }

        //SizeChanged event.
        protected override void OnSizeChanged(EventArgs e)
        {
            if (mControlSize != Size)
            {
                //Initialize the whole parameters.
                InitializeParameters();
            }

            base.OnSizeChanged(e);
        }

        #endregion

        #region Private Methods

        //Update the ColorWheelControl.
        private void Update(Rectangle clipRect)
        {
            // Painting before the handle exists would fail in CreateGraphics, so updates before
            // creation are dropped.
            if (IsHandleCreated)
            {
                using (Graphics g = CreateGraphics())
                {
                    //Construct a paintEventArgs.
                    PaintEventArgs e = new PaintEventArgs(g, clipRect);
                    //Call paint function.
                    OnPaint(e);
                }
            }
           
        }

        //Paint with background.
        private void UpdateWithBackground(Rectangle rect)
        {
            IntPtr hWnd = Handle;
            Win32.RECT r;
            r.left = rect.Left;
            r.top = rect.Top;
            r.right = rect.Right;
            r.bottom = rect.Bottom;

            // Invalidating with erase set to true makes Windows clear the background before
            // WM_PAINT. This removes the old triangle picker.
            Win32.InvalidateRect(hWnd, ref r, 1);
        }        

        //Mouse down event.
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Focus();    //Select the control.

                //Handle the mouse click event.
                HandleMouse(this, e);
            }

            base.OnMouseDown(e);
        }
       
        //Mouse move event.
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                HandleMouse(this, e);
            }

            base.OnMouseMove(e);
        }

        //Mouse Up event.
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Resetting to MouseUp makes the next press run the hit test again. The focus state is
            // left as is, so arrow keys keep targeting the last area clicked.
            mCurrentMouseState = MouseState.MouseUp;
        }

        //Handle the Mouse Click/Move event.
        private void HandleMouse(object sender, MouseEventArgs e)
        {
            //Get the mouse position.
            Point mousePos = new Point(e.X, e.Y);

            //Determine current mouse state.
            if (mCurrentMouseState == MouseState.MouseUp && !mousePos.IsEmpty)
            {
                //If the mouse event in the trianle region.
                if (TriangleSelectRegion().IsVisible(mousePos))
                {
                    mCurrentMouseState = MouseState.ClickOnTriangle;
                    mCurrentFocus = FocusState.OnTriangle;
                }
                    //If the mouse event in the color wheel region.
                else if (mWheelRegion.IsVisible(mousePos))
                {
                    mCurrentMouseState = MouseState.ClickOnWheel;
                    mCurrentFocus = FocusState.OnColorWheel;
                }
                    //If the mouse event out of the color wheel and triangle region.
                else
                {
                    mCurrentMouseState = MouseState.ClickOutsideRegion;
                    mCurrentFocus = FocusState.None;
                }

            }

            Int32 degree;

            switch (mCurrentMouseState)
            {
                case MouseState.ClickOnWheel:
                case MouseState.DragInWheel:
                    //Calculate the degree according to the mouse position.
                    degree = CalculateDegrees(mousePos);             
                    
                    CalculateWheelPickerPosition(degree);
                    SetWheelPickerBound();

                    //Set the current hue value and invalidate the control.
                    Hue = ConvertDegreesToHue(degree);

                    //Update the document.
                    mDocument.Hue = this.Hue;

                    break;

                case MouseState.ClickOnTriangle:                               
                case MouseState.DragInTriangle:
                    //Set the triangle picker position.
                    mTrianglePickerPosition = GetTrianglePickerPosition(mousePos);
                    SetTrianglePickerBound();
                    
                    // This call sets mSaturation and mLuminance from the clamped picker position.
                    // The document is then written with all three components.
                    GetSatLumValue(mTrianglePickerPosition);
                
                    // refresh triangle picker and current color       
                    UpdateWithBackground(ClientRectangle);

                    //Update the document.
                    mDocument.SetHSL(mHue, mSaturation, mLuminance);

                    break;

                default:
                    break;
            }

            // After the first handled event, each click state becomes its drag state, so the hit
            // test is skipped until the mouse is released.
            switch (mCurrentMouseState)
            {
                case MouseState.ClickOnWheel:
                    mCurrentMouseState = MouseState.DragInWheel;
                    break;
                case MouseState.ClickOnTriangle:
                    mCurrentMouseState = MouseState.DragInTriangle;
                    break;
                case MouseState.ClickOutsideRegion:
                    mCurrentMouseState = MouseState.DragOutsideRegion;
                    break;
                    
                default:
                    break;
            }           
        }

        //Process key board messages.
        public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
        {
            Boolean processed = false;

            //Key down messages.
            if (msg.Msg == Win32.WM_KEYDOWN)
            {
                Int32 keyCode = (Int32)msg.WParam;
                Keys key = (Keys)keyCode;
                Int32 incrementStep;

                // Shift is read from the current modifier state, not from the message, to choose a
                // step of 10 instead of 1.
                if ((ModifierKeys & Keys.Shift) != 0)
                {
                    //Increment step.
                    incrementStep = kLargeIncrementStep;
                }
                else
                {
                    incrementStep = kSmallIncrementStep;
                }

                if (mCurrentFocus == FocusState.OnColorWheel)
                {
                    processed = ProcessKeyForWheel(key, incrementStep);
                }
                else if (mCurrentFocus == FocusState.OnTriangle)
                {
                    processed = ProcessKeyForTriangle(key, incrementStep);
                }
            }

            // Keys not used by the wheel or triangle fall through to the base handling, so Tab and
            // other navigation keys still work.
            if (!processed)
            {
                processed = base.PreProcessMessage(ref msg);
            }

            return processed;
        }

        //Process key board for color wheel messages.
        private Boolean ProcessKeyForWheel(Keys keyCode, Int32 incrementStep)
        {
            Int32 hue = mDocument.Hue;
            Boolean processed = true;

            //Process Up/Right and Down/Left for color wheel.
            switch (keyCode)
            {
                case Keys.Up:
                case Keys.Right:
                    hue += incrementStep;
                    break;
                case Keys.Left:
                case Keys.Down:
                    hue -= incrementStep;
                    break;
                default:
                    processed = false;
                    break;

            }

            //Limit the new hue value.
            hue = (hue + kMaximumHueValue) % kMaximumHueValue;

            //Update the color.
            mDocument.Hue = hue;
           
            return processed;
        }

        //Process key board for triangle messages.
        private Boolean ProcessKeyForTriangle(Keys keyCode, Int32 incrementStep)
        {
            Int32 saturation = mDocument.Saturation;
            Int32 lumiance = mDocument.Luminance;
            Boolean processed = true;

            // Up and Down adjust luminance and Left and Right adjust saturation, each clamped to
            // 0..100. The document raises ColorChanged, which moves the triangle picker here.
            switch (keyCode)
            {
                //Process Up and Down for luminance component.
                case Keys.Up:
                    lumiance += incrementStep;
                    if (lumiance > kMaximumLumValue)
                    {
                        lumiance = kMaximumLumValue;
                    }
                    mDocument.Luminance = lumiance;
                    break;
                case Keys.Down:
                    lumiance -= incrementStep;
                    if (lumiance < 0)
                    {
                        lumiance = 0;
                    }
                    mDocument.Luminance = lumiance;
                    break;
                    
                //Process Right and Left for saturation component.
                case Keys.Right:
                    saturation += incrementStep;
                    if (saturation > kMaximumSatValue)
                    {
                        saturation = kMaximumSatValue;
                    }
                    mDocument.Saturation = saturation;
                    break;
                case Keys.Left:
                    saturation -= incrementStep;
                    if (saturation < 0)
                    {
                        saturation = 0;
                    }
                    mDocument.Saturation = saturation;
                    break;
                default:
                    processed = false;
                    break;
            }

            return processed;
        }

        //Initialize the parameters at the construct time and resize time.
        private void InitializeParameters()
        {
            //Set the outer rectangle that contain the whole item.
            mOuterRectangle = ClientRectangle;
            // The drawing area is the largest square that fits, anchored at the top-left of the
            // client area. All ring and triangle geometry assumes width equals height.
            if (ClientRectangle.Width > ClientRectangle.Height)
            {
                mOuterRectangle.Width = ClientRectangle.Height;
            }
            else
            {
                mOuterRectangle.Height = ClientRectangle.Width;
            }

            //Calculate others parameters.
            mWheelWidth = (mOuterRectangle.Width * kDefaultWheelWidth) / (2 * kDefaultOuterCircleRadius);

            mOffsetAngle = kDefaultOffsetAngle;
            mPickerRadius = kDefaultPickerRadius;
            mPickerPathRadius = (mOuterRectangle.Width - mWheelWidth) / 2;
            mWheelPickerWidth = kDefaultWheelPickerWidth;
            mTrianglePickerWidth = kDefaultTrianglepickerWidth;

            //Initialize the graphic object for the control.
            mColorWheelImage = new Bitmap(mOuterRectangle.Width, mOuterRectangle.Width);
            mGraphics = Graphics.FromImage(mColorWheelImage);

            //Initialize the graphic object for the color ring.
            mRingImage = new Bitmap(mOuterRectangle.Width, mOuterRectangle.Width);
            DrawRing();

            //Set region area.
            SetWheelRegion();
            SetTriangleRegion();

            //Calculate the degree by the hue value.
            Int32 degree = ConvertHueToDegrees(mHue);

            CalculateWheelPickerPosition(degree);            
            SetTrianglePickerPosition(mSaturation, mLuminance);

            SetWheelPickerBound();
            SetTrianglePickerBound();       

            // The size is recorded so OnSizeChanged rebuilds only when the size really changes.
            mControlSize = Size;
        }

        //Set the region for the wheel.
        private void SetWheelRegion()
        {
            Int32 halfWidth = mOuterRectangle.Width / 2;

            // Add the outer rectangle's region.
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(mOuterRectangle);
            mWheelRegion = new Region(path);

            // then exclude the inner rectangle from the region.
            GraphicsPath path1 = new GraphicsPath();
            Int32 x = mOuterRectangle.X + mWheelWidth;
            Int32 y = mOuterRectangle.Y + mWheelWidth;
            Int32 width = mOuterRectangle.Width - 2 * mWheelWidth;
            Int32 height = width;
            Rectangle rect = new Rectangle(x, y, width, height);
            path1.AddEllipse(rect);

            Region wheelRegion1 = new Region(path1);
            mWheelRegion.Exclude(wheelRegion1);

            mCenterPoint = new Point(mOuterRectangle.X + halfWidth, mOuterRectangle.Y + halfWidth);

            wheelRegion1.Dispose();
            path1.Dispose();
            path.Dispose();
        }

        //Set the region for the triangle.
        private void SetTriangleRegion()
        {
            // The triangle fits inside the ring's hole. Its side is 4/5 of the inner diameter,
            // moved right by 1/5 and down by 1/10, which centres a triangle whose apex points
            // right.
            Int32 triWidth = mOuterRectangle.Width - 2 * mWheelWidth;
            Int32 width = (Int32)(triWidth * 4.0 / 5);
            Int32 x = (Int32)(mOuterRectangle.X + mWheelWidth + triWidth / 5.0);
            Int32 y = (Int32)(mOuterRectangle.Y + mWheelWidth + triWidth / 10.0);

            using(GraphicsPath path = new GraphicsPath())//Calculate the triangle vertice.
            {
                Point[] trianglePoints = new Point[3];
                trianglePoints[0] = new Point(x, y);
                trianglePoints[1] = new Point(x + width, (Int32)(y + width / 2.0));
                trianglePoints[2] = new Point(x, y + width);

                path.AddPolygon(trianglePoints);
                mTriangleRegion = new Region(path);

                mTriangleBoundRect = new Rectangle(x, y, width, width);
            }
        }

        //Set the Select region for triangle.
        private Region TriangleSelectRegion()
        {
            // A new region is built each time so it follows the current picker bounds. The
            // previous one is disposed to release the GDI+ handle.
            if( mSelectTrianglePickerRegion != null)
            {
                mSelectTrianglePickerRegion.Dispose();
            }
            mSelectTrianglePickerRegion = new Region(mTrianglePickerBoundRect);
            mSelectTrianglePickerRegion.Union(mTriangleRegion);

            return mSelectTrianglePickerRegion;
        }

        //Convert the hue value to degree.
        private Int32 ConvertHueToDegrees(Int32 hue)
        {
            // The offset shifts hue 0 to the drawn position of red on the ring. Example: hue 0
            // with offset -152 gives (0 - 152 + 360) % 360 = 208 degrees. Adding 360 first keeps
            // the operand of % non-negative.
            return (Int32)( hue + mOffsetAngle + kMaximumHueValue) % kMaximumHueValue;
        }

        //Convert the degree to hue value.
        private Int32 ConvertDegreesToHue(Int32 degrees)
        {
            //Calculate the hue value according to the degree.
            Int32 newDegree = degrees - (Int32)mOffsetAngle;

            //Make sure the hue value between 0 and 360.
            newDegree = (newDegree + kMaximumHueValue) % kMaximumHueValue;

            return newDegree;
        }

        //Set the triangle picker position.
        private void SetTrianglePickerPosition( Int32 sat, Int32 lum)
        {
            Point position = new Point();
            Int32 width;

            // Despite its name, width here is the vertical offset from the triangle top. Luminance
            // 100 maps to 0 (top, white) and luminance 0 maps to the full bound width (bottom,
            // black).
            width = (Int32)(( 1.0 - lum / (Double)kMaximumLumValue) * mTriangleBoundRect.Width);    //The focus x_position.

            // Mirrors GetSatLumValue. The horizontal extent at this offset is twice the offset in
            // the upper half and twice the remaining height in the lower half. Saturation then
            // scales across that extent.
            if( width < mTriangleBoundRect.Width / 2)
            {
                 position.X = mTriangleBoundRect.X + (Int32)((Double)sat * width * 2 / kMaximumSatValue);      //The focus x_position 
            }
            else
            {
                position.X = mTriangleBoundRect.X + (Int32)((Double)sat * (mTriangleBoundRect.Width - width) * 2) / kMaximumSatValue;   //The focus x_position when luminance < width / 2.
            }
            
            position.Y = mTriangleBoundRect.Y + width;

            mTrianglePickerPosition = position;
        }

        //Set the wheel picker bounding rectangle.
        private void SetWheelPickerBound()
        {
            Int32 width;
            Int32 height;

            Int32 x;
            Int32 y;

            //set the picker bounding rect.
            x = mWheelPickerPosition.X - mPickerRadius;
            y = mWheelPickerPosition.Y - mPickerRadius;
            width = mPickerRadius * 2;
            height = width;

            mWheelPickerBoundRect = new Rectangle(x, y, width, height);
        }

        //Set the triangle picker bounding rectangle.
        private void SetTrianglePickerBound()
        {
            Int32 width;
            Int32 height;

            Int32 x;
            Int32 y;

            //set the picker bounding rect.
            x = mTrianglePickerPosition.X - mPickerRadius;
            y = mTrianglePickerPosition.Y - mPickerRadius;
            width = mPickerRadius * 2;
            height = width;

            mTrianglePickerBoundRect = new Rectangle(x, y, width, height);
        }

        //Get the ColorWheel region.
        private Region GetRingRegion(ColorWheel type)
        {
            GraphicsPath path = null;
            GraphicsPath pathInner = null;
            Region regionInner = null;
            Rectangle innerRect;
            Rectangle outerRect;
            Region region = null;
            switch (type)
            {
                case ColorWheel.OuterEdge:
                    // Ring regions are built in bitmap coordinates from (0,0), not client
                    // coordinates, because they clip drawing into mRingImage.
                    outerRect = new Rectangle(0, 0, mOuterRectangle.Width, mOuterRectangle.Height);
                    path = new GraphicsPath();
                    path.AddEllipse(outerRect);
                    region = new Region(path);
                    // The 2-pixel inset and the 4-pixel size reduction leave the outer edge band
                    // narrower than kWheelEdgeWidth. This keeps the outer band from overlapping
                    // the main hue band.
                    innerRect = new Rectangle(outerRect.X + kWheelEdgeWidth + 2, 
                        outerRect.Y + kWheelEdgeWidth + 2, 
                        outerRect.Width - 2 * kWheelEdgeWidth - 4, 
                        outerRect.Height - 2 * kWheelEdgeWidth - 4
                        );
                    pathInner = new GraphicsPath();
                    pathInner.AddEllipse(innerRect);
                    regionInner = new Region(pathInner);

                    region.Exclude(regionInner);
                    break;

                case ColorWheel.Wheel:
                    int x, y, wid, high;
                    x = y = kWheelEdgeWidth;
                    wid = mOuterRectangle.Width - 2 * kWheelEdgeWidth;
                    high = mOuterRectangle.Height - 2 * kWheelEdgeWidth;
                    outerRect = new Rectangle(x, y, wid, high);
                    path = new GraphicsPath();
                    path.AddEllipse(outerRect);
                    region = new Region(path);

                    // The main band's hole is inset by 2 pixels on each side, so it stops short of
                    // the inner edge band drawn afterward.
                    x = y = mWheelWidth - kWheelEdgeWidth + 2;
                    wid = mOuterRectangle.Width - 2 * mWheelWidth + 2 * kWheelEdgeWidth - 4;
                    high = mOuterRectangle.Height - 2 * mWheelWidth + 2 * kWheelEdgeWidth - 4;
                    innerRect = new Rectangle(x, y, wid, high);
                    pathInner = new GraphicsPath();
                    pathInner.AddEllipse(innerRect);
                    regionInner = new Region(pathInner);

                    region.Exclude(regionInner);
                    break;

                case ColorWheel.InnerEdge:
                    x = y = mWheelWidth - kWheelEdgeWidth;
                    wid = mOuterRectangle.Width - 2 * mWheelWidth + 2 * kWheelEdgeWidth;
                    high = mOuterRectangle.Height - 2 * mWheelWidth + 2 * kWheelEdgeWidth;
                    outerRect = new Rectangle(x, y, wid, high);
                    path = new GraphicsPath();
                    path.AddEllipse(outerRect);
                    region = new Region(path);
                    x = y = mWheelWidth;
                    wid = mOuterRectangle.Width - 2 * mWheelWidth;
                    high = mOuterRectangle.Height - 2 * mWheelWidth;
                    innerRect = new Rectangle(x, y, wid, high);
                    pathInner = new GraphicsPath();
                    pathInner.AddEllipse(innerRect);
                    regionInner = new Region(pathInner);

                    region.Exclude(regionInner);
                    break;
            }

            if (path != null)
            {
                path.Dispose();
            }

            if (pathInner != null)
            {
                pathInner.Dispose();
            }

            if (regionInner != null)
            {
                regionInner.Dispose();
            }
           
            return region;

        }
        
        //Draw the color wheel.
        private void DrawColorWheelImage(PaintEventArgs e)
        {            
            e.Graphics.DrawImage(mColorWheelImage, ClientRectangle.X, ClientRectangle.Y); //Draw the image.
        }

        //Draw the color wheel.
        private void DrawColorWheel()
        {
            // The whole control image is cleared and redrawn in a fixed order: ring, triangle,
            // wheel picker, triangle picker. Later items draw over earlier ones.
            mGraphics.Clear(Color.Transparent);
            Region oldRegion = mGraphics.Clip;
            mGraphics.Clip = mWheelRegion;
            try
            {
                mGraphics.DrawImage(mRingImage, new Point(mOuterRectangle.X, mOuterRectangle.Y));
            }
            finally
            {
                mGraphics.Clip = oldRegion;
            }
        }

        //Draw the color ring image.
        private void DrawRing()
        {
            // The ring is drawn as 1536 thin pie slices, each 360/1536 = 0.234375 degrees wide.
            // This gives a smooth gradient.
            Double angle = 360.0 / kColorCount;
            Int32 rectSize = mOuterRectangle.Width;

            using (Graphics g = Graphics.FromImage(mRingImage))//Draw the wheel.
            {
                g.InterpolationMode = InterpolationMode.NearestNeighbor;
                try
                {
                    //Draw the outer edge.
                    g.Clip = GetRingRegion(ColorWheel.OuterEdge);
                    DrawRing(g, angle, rectSize, ColorWheel.OuterEdge);

                    //Draw the wheel.              
                    g.Clip = GetRingRegion(ColorWheel.Wheel);
                    DrawRing(g, angle, rectSize, ColorWheel.Wheel);

                    //Draw inner edge.               
                    g.Clip = GetRingRegion(ColorWheel.InnerEdge);
                    DrawRing(g, angle, rectSize, ColorWheel.InnerEdge);

                }
                finally
                {
                    g.Dispose();
                }
            }
        }

        //Draw the ring.
        private void DrawRing(Graphics graphics, Double sweepAngle, Int32 diameter, ColorWheel wheelType)
        {
            Color clr = Color.Empty;
            Color clrOuter = Color.Empty;
            Color clrInner = Color.Empty;
            Int32 r, g, b;
            Rectangle outerRect = new Rectangle(0, 0, diameter, diameter);
            Rectangle wheelRect = new Rectangle(
                kWheelEdgeWidth, kWheelEdgeWidth, diameter - 2 * kWheelEdgeWidth, diameter - 2 * kWheelEdgeWidth);
            Rectangle innerRect = new Rectangle(
                mWheelWidth - kWheelEdgeWidth, mWheelWidth - kWheelEdgeWidth,
                diameter - 2 * mWheelWidth + 2 * kWheelEdgeWidth, diameter - 2 * mWheelWidth + 2 * kWheelEdgeWidth);

            using (SolidBrush brush = new SolidBrush(Color.Empty))
            {
                Rectangle rect = Rectangle.Empty;                

                for (Int32 i = 0; i < kColorCount; i++)
                {                   
                    //Fill the color.
                    switch(wheelType)
                    {
                        case ColorWheel.OuterEdge:
                            clrOuter = GetRingOuterColor(i);
                            brush.Color = clrOuter;
                            rect = outerRect;
                            break;

                        case ColorWheel.Wheel:       
                            // Convert Hue value to degrees.
                            ColorDocument.HSLToRGB((i * kMaximumHueValue)/ kColorCount, 
                                 kMaximumSatValue, 47, out r, out g, out b);
                            clr = Color.FromArgb(r, g, b);
                            brush.Color = clr;
                            rect = wheelRect;
                            break;

                        case ColorWheel.InnerEdge:
                            clrInner = GetRingInnerColor(i);
                            brush.Color = clrInner;
                            rect = innerRect;
                            break;
                    }

                    // Draw the pie.
                    graphics.FillPie(brush, rect, (float)(i * sweepAngle + mOffsetAngle), (float)sweepAngle);        
                }
            }
        }

        //Get the outer color value.
        private Color GetRingOuterColor(Int32 i)
        {
            Int32 r, g, b;
            Int32 lum = 50;

            // The outer edge darkens the slices in the lower-left half of the index range to
            // create a shaded rim. Example: at i = 640, lum = 50 - 100*(256)/3072 = 42.
            if (i > 3 * kColorCount / 12 && i <= 6 * kColorCount / 12)
            {
                lum = 50 - 100 * (i - 3 * kColorCount / 12) / (2 * kColorCount);
            }
            else if (i > 6 * kColorCount / 12 && i <= 9 * kColorCount / 12)
            {
                lum = 37 + 100 * (i - 6 * kColorCount / 12) / (2 * kColorCount);
            }
            ColorDocument.HSLToRGB((i * kMaximumHueValue) / kColorCount,
                kMaximumSatValue, lum, out r, out g, out b);

            return Color.FromArgb(r, g, b);
        }

        //Get the inner color value.
        private Color GetRingInnerColor( Int32 i)
        {
            Int32 r, g, b;
            Int32 lum = 50;
            // The inner edge shades the opposite quarters from the outer edge. Together they give
            // the ring a bevelled look.
            if (i <= 3 * kColorCount / 12)
            {
                lum = 37 + 100 * i / (2 * kColorCount);
            }
            else if (i >= 9 * kColorCount / 12)
            {
                lum = 50 - 100 * (i - 9 * kColorCount / 12) / (2 * kColorCount);
            }
            ColorDocument.HSLToRGB((i * kMaximumHueValue) / kColorCount,
                kMaximumSatValue, lum, out r, out g, out b);
            return Color.FromArgb(r, g, b);
        }

        //Draw the color triangle.
        private void DrawColorTriangle()
        {
            Point[] colorTrianglePoint = GetTriangleVerticesPoints();   
            //Set the colors for each vertices
            Color[] color = GetTriangleVerticesColors();

            Region oldRegion = mGraphics.Clip;
            mGraphics.Clip = mTriangleRegion;
            try
            {
                //Add the lumination effect by adding the PathGradientBrush fade color effect.
                PathGradientBrush pGradientBrush = new PathGradientBrush(colorTrianglePoint);
                pGradientBrush.SurroundColors = color;

                //Set the center location and color of the first path fade effect.
                pGradientBrush.CenterPoint = colorTrianglePoint[1];
                pGradientBrush.CenterColor = color[1];

                mGraphics.FillPolygon(pGradientBrush, colorTrianglePoint);
                pGradientBrush.Dispose();
            }
            finally
            {
                mGraphics.Clip = oldRegion;
            }
        }

        //Get the triangle's vertices points.
        private Point[] GetTriangleVerticesPoints()
        {
            //Define three vertices for the color triangle.                       
            return new Point[] 
            { 
                mTriangleBoundRect.Location, 
                new Point(mTriangleBoundRect.X + mTriangleBoundRect.Width, 
                          mTriangleBoundRect.Y + mTriangleBoundRect.Height / 2 ), 
                new Point(mTriangleBoundRect.X, mTriangleBoundRect.Y + mTriangleBoundRect.Height)
            };
        }

        //Get the triangle's vertices colors.
        private Color[] GetTriangleVerticesColors()
        {
            Color[] color = new Color[3];

            //The top vertice color is white.
            color[0] = Color.White;

            Int32 red;
            Int32 green;
            Int32 blue;
            ColorDocument.HSLToRGB(mHue, kMaximumSatValue, 50, out red, out green, out blue);
            color[1] = Color.FromArgb(red, green, blue);

            //The bottom vertice color is black.
            color[2] = Color.Black;

            return color;
        }

        //Draw the color wheel picker.  
        private void DrawWheelPicker()
        {
            Rectangle pickerRect = mWheelPickerBoundRect;
            // The box is shrunk by 2 pixels so the anti-aliased ellipse stays inside the clip
            // rectangle. The inner ellipse added to the same path leaves a hollow ring under the
            // default alternate fill.
            pickerRect.Width -= 2;
            pickerRect.Height -= 2;

            //Draw the outer bounding rectangle.
            Int32 outerRectWidth = mWheelPickerWidth;            
            Int32 innerRectX = pickerRect.X + outerRectWidth;
            Int32 innerRectY = pickerRect.Y + outerRectWidth;
            Int32 innerRectWidth = pickerRect.Width - 2 * outerRectWidth;
            Int32 innerRectHeight = innerRectWidth;
            Region oldRegion = mGraphics.Clip;

            Region region = new Region(mWheelPickerBoundRect);  
            mGraphics.Clip = region;
            SmoothingMode oldMode = mGraphics.SmoothingMode;
            mGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            try
            {
                using (GraphicsPath gpath = new GraphicsPath())
                {
                    gpath.AddEllipse(pickerRect);
                    Rectangle innerRect = new Rectangle(innerRectX, innerRectY, innerRectWidth, innerRectHeight);
                    gpath.AddEllipse(innerRect);

                    mGraphics.FillPath(Brushes.Black, gpath);
                }
            }
            finally
            {
                mGraphics.Clip = oldRegion;
                mGraphics.SmoothingMode = oldMode;
                if (region != null)
                {
                    region.Dispose();
                }
            }

        }

        //Draw the color triangle picker.
        private void DrawTrianglePicker()
        {
            Rectangle pickerRect = mTrianglePickerBoundRect;
            // A 1-pixel inset with 3 fewer pixels of size leaves room for the 2-pixel border pen
            // inside the clip.
            pickerRect.X += 1;
            pickerRect.Y += 1;
            pickerRect.Width -= 3;
            pickerRect.Height -= 3;

            //Draw the outer bounding rectangle.
            Int32 outerRectWidth = mTrianglePickerWidth;             
            Int32 innerRectX = pickerRect.X + outerRectWidth;
            Int32 innerRectY = pickerRect.Y + outerRectWidth;
            Int32 innerRectWidth = pickerRect.Width - 2 * outerRectWidth;
            Int32 innerRectHeight = innerRectWidth;

            Region oldRegion = mGraphics.Clip;
            Region region = new Region(mTrianglePickerBoundRect);  
            SmoothingMode oldMode = mGraphics.SmoothingMode;
            mGraphics.Clip = region;
            mGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            try
            {
               
                using (GraphicsPath gpath = new GraphicsPath())
                {
                    gpath.AddEllipse(pickerRect);
                    Rectangle innerRect = new Rectangle(innerRectX, innerRectY, innerRectWidth, innerRectHeight);
                    gpath.AddEllipse(innerRect);

                    mGraphics.FillPath(Brushes.White, gpath);               
                    mGraphics.DrawPath(mPickerPen, gpath);                  
                }
            }
            finally
            {
                mGraphics.SmoothingMode = oldMode;
                mGraphics.Clip = oldRegion;
                if (region != null)
                {
                    region.Dispose();
                }
            }
        }

        //Calculate the wheel picker position according to the degree.
        private void CalculateWheelPickerPosition(Int32 degrees)
        {
            // Positions the picker on the circle midway through the ring's thickness, using the
            // same clockwise screen-angle convention as CalculateDegrees and FillPie.
            Double radians = ((Double)degrees) * Math.PI * 2 / kCircleDegree;

            mWheelPickerPosition.X = mCenterPoint.X + (Int32)(mPickerPathRadius * Math.Cos(radians));
            mWheelPickerPosition.Y = mCenterPoint.Y + (Int32)(mPickerPathRadius * Math.Sin(radians));
        }

        //Calculate degree.
        private Int32 CalculateDegrees(Point selectedPoint)
        {
            Int32 deltaX = selectedPoint.X - mCenterPoint.X;
            Int32 deltaY = selectedPoint.Y - mCenterPoint.Y;
            Int32 degree;

            // A vertical line through the centre would divide by zero in the Atan path. Straight
            // down is 90 and straight up (or the centre itself) is 270.
            if (deltaX == 0)
            {
                if (deltaY > 0)
                {
                    degree = 90;
                }
                else
                {
                    degree = 270;
                }
            }
            else
            {
                // Atan only covers -90..90 degrees, so points left of the centre get 180 added to
                // reach the opposite half. The final modulo folds negative angles into 0..359.
                // Screen Y grows downward, so angles run clockwise, matching FillPie and
                // CalculateWheelPickerPosition.
                degree = (Int32)(Math.Atan((Double)deltaY / deltaX) * kCircleDegree / (Math.PI * 2));
                if (deltaX < 0)
                {
                    degree += 180;
                }
                degree = (degree + kCircleDegree) % kCircleDegree;
            }
            return degree;
        }

        //Get the triangle picker position.
        private Point GetTrianglePickerPosition(Point selectedPoint)
        {
            //Determine the position if the position inside the triangle region.
            if (mTriangleRegion.IsVisible(selectedPoint))
            {
                return selectedPoint;
            }

            Point newPos = selectedPoint;

            //Determine if the x_pos is inside the triangle horizonatl range.
            if (selectedPoint.X <= mTriangleBoundRect.X)
            {
                newPos.X = mTriangleBoundRect.X;

                if (selectedPoint.Y <= mTriangleBoundRect.Y)
                {
                    newPos.Y = mTriangleBoundRect.Y;
                }
                else if (selectedPoint.Y >= (mTriangleBoundRect.Y + mTriangleBoundRect.Width))
                {
                    newPos.Y = mTriangleBoundRect.Y + mTriangleBoundRect.Width;
                }
                else
                {
                    newPos.Y = selectedPoint.Y;
                }
            }
            else if (selectedPoint.X >= mTriangleBoundRect.X + mTriangleBoundRect.Width)
            {
                newPos.X = mTriangleBoundRect.X + mTriangleBoundRect.Width;
                newPos.Y = mTriangleBoundRect.Y + mTriangleBoundRect.Width / 2;
            }
            else
            {
                // Diagonal clamp: each pixel left of the triangle's left edge moves the top limit
                // down by half a pixel and the bottom limit up by half, following the 2:1 slope of
                // the two slanted sides. Since selectedPoint.X is greater than the rectangle X
                // here, the offset term is negative.
                Int32 topLimit = mTriangleBoundRect.Y - (mTriangleBoundRect.X - selectedPoint.X) / 2;
                Int32 bottomLimit = mTriangleBoundRect.Y + mTriangleBoundRect.Width + (mTriangleBoundRect.X - selectedPoint.X) / 2;

                if (selectedPoint.Y <= topLimit)
                {
                    newPos.Y = topLimit;
                }
                else if (selectedPoint.Y >= bottomLimit)
                {
                    newPos.Y = bottomLimit;
                }
            }

            return newPos;
        }

        //Get the saturation and luminance value according to the selected point.
        private void GetSatLumValue(Point selectedPoint)
        {
            Int32 width = selectedPoint.X - mTriangleBoundRect.X;
            Int32 height = mTriangleBoundRect.Width + mTriangleBoundRect.Y - selectedPoint.Y;

            //Calculate the luminance value.
            Double dDiv = Convert.ToDouble(height) * kMaximumLumValue / Convert.ToDouble(mTriangleBoundRect.Width);
            mLuminance = (Int32)Math.Round(dDiv);
            if (mLuminance > kMaximumLumValue)
            {
                mLuminance = kMaximumLumValue;
            }

            //Calculate the saturation value.
            Int32 curWidth;

            // The triangle's apex is at mid-height on the right, so its horizontal extent grows
            // toward the middle and shrinks after it. Each half needs its own formula.
            if (height < mTriangleBoundRect.Width / 2)
            {
                // In the upper half, the horizontal extent at this height grows at twice the
                // distance from the bottom. Example: with a width of 100 and height 20, the extent
                // is 40.
                curWidth = height * 2;
            }
            else
            {
                // In the lower half, the usable width shrinks as the point nears the bottom
                // vertex. Doubling the distance from the top of the bounding rectangle gives it,
                // matching the 2:1 slope of the lower edge.
                curWidth = (selectedPoint.Y - mTriangleBoundRect.Y) * 2;
            }

            // A point on the top or bottom vertex has zero extent. Saturation is forced to 0 there
            // rather than dividing by zero.
            if (curWidth == 0)
            {
                mSaturation = 0;
            }
            else
            {
                dDiv = Convert.ToDouble(width) * kMaximumSatValue / Convert.ToDouble(curWidth);
                mSaturation = (Int32)Math.Round(dDiv);
            }

            if (mSaturation > kMaximumSatValue)
            {
                mSaturation = kMaximumSatValue;
            }
        }

        //Free the resources.
        private void DisposeResource()
        {
            if( mWheelRegion != null)
            {
                mWheelRegion.Dispose();
            }

            if( mTriangleRegion != null)
            {
                mTriangleRegion.Dispose();
            }

            if (mPickerPen != null)
            {
                mPickerPen.Dispose();
            }

            if (mGraphics != null)
            {
                mGraphics.Dispose();
            }

            if (mColorWheelImage != null)
            {
                mColorWheelImage.Dispose();
            }

            if (mRingImage != null)
            {
                mRingImage.Dispose();
            }

            if( mSelectTrianglePickerRegion != null)
            {
                mSelectTrianglePickerRegion.Dispose();
            }
        }

        #endregion

        #region Cleaning up

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeResource();
                // Unsubscribing from the shared document keeps it from holding this disposed
                // control and calling back into it.
                mDocument.ColorChanged -= new ColorDocument.ColorChangedEventHandler(CurrentColorChangedEventHandler);

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ColorWheelControl));
            SuspendLayout();

            // 
            // ColorWheelControl
            // 			
            Name = "ColorWheelControl";
            resources.ApplyResources(this, "$this");
            ResumeLayout(false);
        }
        #endregion
    }       
}

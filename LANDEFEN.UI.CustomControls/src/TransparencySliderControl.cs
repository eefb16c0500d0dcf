/*
 * Draws a horizontal slider inside a capsule-shaped window region and maps the mouse X position
 * onto a decimal Value between Minimum and Maximum. Geometry lives in two rectangles:
 * mSliderButtonRectangle is the white track and mScrollbarRectangle the grey thumb, whose X is the
 * track's X plus mValueLength × (Value − Minimum) / (Maximum − Minimum). InitializeSpinner and
 * InitializeFormRegion rebuild this geometry and the border path from the current size, and run
 * again on each resize and whenever the range changes. Dragging with the left button calls
 * UpdateOpacity, which sets Value, which moves the thumb, raises ValueChanged and repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls
{
  /// <summary>
  /// 用于透明度设置的滑块
  /// 使用双缓冲绘制
  /// 闭包在区域内
  /// </summary>
  
  public class TransparencySliderControl : UserControl
  {
    const int kMarginLeft = 10; //左边距离
    const int kMarginTop = 8; //上边距离
    /// <summary>
    /// Track height; the thumb instead spans the control height minus twice kMarginTop.
    /// </summary>
    const int kSliderSpinnerHeight = 6;
    const int kSilderSpinnerScrollbarWidth = 5; //滑块宽度

    //拉动滑块事件
    public event SliderValueChanged ValueChanged;
    /// <summary>
    /// Carries no arguments; handlers read Value.
    /// </summary>
    public delegate void SliderValueChanged();


    //值范围
    private decimal mMinValue = 0.0M; 
    private decimal mMaxValue = 0.6M;
    /// <summary>
    /// The Value setter itself does not clamp; only the Minimum and Maximum setters pass the value
    /// through Constrain.
    /// </summary>
    private decimal mValue = 0.0M;

    //画滑动条使用的刷子
    private Brush mBackGroundBrush;
    private Brush mSliderbarBrush = new SolidBrush(Color.FromArgb(190, 190, 190));
    private Brush mWhiteBrush = new SolidBrush(Color.White);
    private Pen mBorderPen = new Pen(Color.FromArgb(102, 102, 126), 1.4f);
    private Pen mFormBorderPen = new Pen(Color.FromArgb(102, 102, 126), 1.6f);

    //背景长度矩形
    private Rectangle mScrollbarRectangle;
    //背景矩形 过去默认称为背景矩形
    private Rectangle mSliderButtonRectangle;
    //路径指定背景
    private System.Drawing.Drawing2D.GraphicsPath mBorderPath;
    //从当前坐标轴开始计数，位置
    private int mValueStartPointX;
    //从当前坐标轴开始计数，长度
    private int mValueLength;

    //布局管理变量
    private System.ComponentModel.IContainer components;

    //构造和初始化函数
    public TransparencySliderControl()
    {
      InitializeComponent();
      this.DoubleBuffered = true;

      //外框矩形、透明矩形、路径矩形初始化
      this.mSliderButtonRectangle = new Rectangle();
      this.mScrollbarRectangle = new Rectangle();
      this.mBorderPath = new GraphicsPath();

      //刷子
      this.mBackGroundBrush = new LinearGradientBrush(
                                                      this.ClientRectangle, 
                                                      Color.FromArgb(254,254,254),
                                                      Color.FromArgb(220,220,220),
                                                      90f);

      // Geometry and the gradient brush start from the default size here; OnSizeChanged recomputes
      // them once the real size is known.
      InitializeSpinner();
      InitializeFormRegion();
      
      //窗口
      this.Region = new Region(this.mBorderPath);
    }
    //公共方法
    public decimal Minimum
    {
      get { return this.mMinValue; }
      set
      {
        // Raising Minimum above Maximum drags Maximum up with it, keeping Maximum ≥ Minimum; the
        // current value is then clamped and the geometry rebuilt.
        if (this.mMinValue != value)
        {
          this.mMinValue = value;
          if (this.mMaxValue < this.mMinValue)
          {
            this.mMaxValue = this.mMinValue;
          }
          this.Value = this.Constrain(this.mValue);
          this.InitializeSpinner();
          this.Invalidate();
        }
      }
    }
    public decimal Maximum
    {
      get { return this.mMaxValue; }
      set
      {
        if (this.mMaxValue != value)
        {
          this.mMaxValue = value;
          // A Maximum below Minimum collapses the range onto Minimum rather than moving Minimum.
          if (this.mMaxValue < this.mMinValue)
          {
            this.mMaxValue = this.mMinValue;
          }
          // Goes through the Value setter, so clamping can move the thumb and raise ValueChanged.
          this.Value = this.Constrain(this.mValue);
          this.InitializeSpinner();
          this.Invalidate();
        }
      }
    }
    public decimal Value
    {
      get { return this.mValue; }
      set
      {
        //如果test 控件的 value 值，则验证一下
        if (this.mValue != value)
        {
          this.mValue = value;
          //如果最大和最小相同，则
          if (this.mMaxValue == this.mMinValue)
          {
            // With an empty range the value is pinned to Minimum and the setter returns without
            // moving the thumb, raising ValueChanged or repainting.
            this.mValue = this.mMinValue;
            return;
          }
          //更新slider控件对应位置的值
          int pointX
            = (int)((decimal)this.mValueLength * (this.mValue - this.mMinValue) / (this.mMaxValue - this.mMinValue));
          // E.g. range 0–0.6, mValueLength 175 and Value 0.3 give pointX = (int)87.5 = 87, so the
          // thumb's left edge sits 87 past the track's X.
          mScrollbarRectangle.Location = new Point(this.mSliderButtonRectangle.X + pointX, kMarginTop);
          // Listeners run before the repaint request; TransparencySlider writes the owner's
          // opacity from here.
          this.OnValueChanged();
          this.Invalidate();
        }
      }
    }
    private void OnValueChanged()
    {
      if (this.ValueChanged != null)
      {
        this.ValueChanged();
      }
    }

    //初始化
    private void InitializeSpinner()
    {
      //初期化 滑块控件初始值
      //默认值值更新
      this.mSliderButtonRectangle.Size = new Size(this.Width - kMarginLeft*2, kSliderSpinnerHeight);
      // Track is full width minus kMarginLeft on each side and vertically centred; e.g. a 200×36
      // control gives a 180×6 track at (10, 15).
      this.mSliderButtonRectangle.Location = new Point(kMarginLeft, (this.Height - kSliderSpinnerHeight) / 2);

      //默认值长度更新
      this.mValueStartPointX = this.mSliderButtonRectangle.X + 2;
      // Thumb travel is the track width less the thumb width, so at Maximum the 5-wide thumb ends
      // at the track's right edge; 180 − 5 = 175.
      this.mValueLength = this.mSliderButtonRectangle.Width - kSilderSpinnerScrollbarWidth;

      // 确保 当 mMinValue == mMaxValue 的时候，不会导致 除以0的问题。如果这样的话就把 PointX 的值为0
      int pointX = 0;
      if (this.mMinValue != this.mMaxValue)
      {
        //对pointX 进行更新
        pointX = (int)((decimal)this.mValueLength * (this.mValue - this.mMinValue) / (this.mMaxValue - this.mMinValue));
      }

      //填充矩形内容
      this.mScrollbarRectangle.Size = new Size(kSilderSpinnerScrollbarWidth, this.Height - kMarginTop*2);
      // Thumb is kMarginTop from the top and Height − 2·kMarginTop tall, 20 for a 36-high control.
      this.mScrollbarRectangle.Location = new Point(this.mSliderButtonRectangle.X + pointX, kMarginTop);
    
    }
    /// <summary>
    /// Builds a capsule: a left arc from 120° sweeping 120° and a right arc from −60° sweeping
    /// 120°, each on a circle whose diameter is the control height; CloseAllFigures joins their
    /// ends with straight top and bottom edges.
    /// </summary>
    private void InitializeFormRegion()
    {
      this.mBorderPath.Reset();
      Rectangle boundsRect = new Rectangle();
      boundsRect.Size = new Size(Height, Height);

      this.mBorderPath.AddArc(boundsRect, 120.0f, 120.0f);
      boundsRect.Location = new Point(this.Width - boundsRect.Height, boundsRect.Location.Y);
      this.mBorderPath.AddArc(boundsRect, -60.0f, 120.0f);

      this.mBorderPath.CloseAllFigures();
    }

    //更新透明度
    private void UpdateOpacity(int pointX)
    {
      // Maps mouse X back to a value: X is clamped to [mValueStartPointX, Width −
      // mValueStartPointX], then (X − start) / mValueLength scales the range; e.g. X = 99 on a
      // 200-wide control gives 87/175 ≈ 0.497, so about 0.298 on a 0–0.6 range.
      pointX = this.ConstraintPointX(pointX);
      float percent = (float)(pointX - this.mValueStartPointX) / (float)this.mValueLength;

      this.Value = (decimal)percent * (mMaxValue - mMinValue) + mMinValue;
    }

    //使X坐标在 指定范围内
    private int ConstraintPointX(int pointX)
    {
      if (pointX < this.mValueStartPointX)
      {
        pointX = this.mValueStartPointX;
      }
      if (pointX > this.Width - this.mValueStartPointX)
      {
        pointX = this.Width - this.mValueStartPointX;
      }
      return pointX;
    }

    //使值在指定范围内
    private decimal Constrain(decimal value)
    {
      // Clamps to [Minimum, Maximum]; the range setters establish Maximum ≥ Minimum before calling
      // it.
      if (value < this.mMinValue)
      {
        value = this.mMinValue;
      }
      if (value > this.mMaxValue)
      {
        value = this.mMaxValue;
      }
      return value;
    }

    //绘图方法，开始绘制
    protected override void OnPaint(PaintEventArgs e)
    {
      System.Drawing.Graphics graphics = e.Graphics;
      // Painted back to front: capsule background and outline, white track, then thumb, so the
      // thumb stays visible over the track.
      graphics.SmoothingMode = SmoothingMode.AntiAlias;

      //边缘厚度设定
      mBorderPen.Alignment = PenAlignment.Inset;
      // Inset alignment keeps each stroke inside its shape's edge rather than centred on it.
      mFormBorderPen.Alignment = PenAlignment.Inset;

      ////框体背景＋边缘涂色
      graphics.FillPath(this.mBackGroundBrush, this.mBorderPath);
      graphics.DrawPath(this.mFormBorderPen, this.mBorderPath);

      //白色矩形＋边框
      graphics.FillRectangle(mWhiteBrush, this.mSliderButtonRectangle);
      graphics.DrawRectangle(this.mBorderPen, this.mSliderButtonRectangle);

      ////指明Value 的矩形+边框
      graphics.FillRectangle(this.mSliderbarBrush, this.mScrollbarRectangle);
      graphics.DrawRectangle(mBorderPen, this.mScrollbarRectangle);

      

      base.OnPaint(e);
    }

    //鼠标响应事件
    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // A left-button press jumps the thumb to the pointer; OnMouseMove with the left button held
      // continues it as a drag.
      if (e.Button == MouseButtons.Left)
      {
        this.UpdateOpacity(e.X);
      }
    }
    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (e.Button == MouseButtons.Left)
      {
        this.UpdateOpacity(e.X);
      }
    }

    //触发变化事件
    protected override void OnSizeChanged(EventArgs e)
    {
      
      // Geometry, region and gradient brush all depend on the client size, so all are rebuilt on
      // every resize (the brush only when the client area is not empty).
      base.OnSizeChanged(e);
      this.InitializeFormRegion();

      //这样写是为了 窗体最小化的时候，不会因为最小化而出现问题
      this.InitializeSpinner();

      this.Region = new Region(this.mBorderPath);
      
      if (this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
      {
        this.mBackGroundBrush = new LinearGradientBrush(this.ClientRectangle,
                                                        Color.FromArgb(254, 254, 254),
                                                        Color.FromArgb(220, 220, 220),
                                                        90f);
      }

      this.Invalidate();
    }

    //释放资源
    protected override void Dispose(bool disposing)
    {
      // Disposes the pens, brushes and path this control created, then the designer container.
      if (this.mBackGroundBrush != null)
      {
        this.mBackGroundBrush.Dispose();
      }
      if (this.mSliderbarBrush != null)
      {
        this.mSliderbarBrush.Dispose();
      }
      if (this.mWhiteBrush != null)
      {
        this.mWhiteBrush.Dispose();
      }
      if (this.mBorderPath != null)
      {
        this.mBorderPath.Dispose();
        
      }
      if (this.mBorderPen != null)
      {
        this.mBorderPen.Dispose();
      }
      if (this.mFormBorderPen!=null)
      {
        this.mFormBorderPen.Dispose();
      }
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
    #endregion
  }
}

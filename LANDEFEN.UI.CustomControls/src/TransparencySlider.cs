/*
 * Borderless popup form that lets the user set another form's opacity with a
 * TransparencySliderControl. The slider's value is a transparency: on each slider change the
 * owner's Opacity is set to 1 minus it, and the change is then re-announced through
 * OpacityValueChanged. The popup places itself around the mouse cursor inside the working area and
 * closes as soon as it loses activation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
  public class TransparencySlider : System.Windows.Forms.Form
  {
    const int kWidth = 200;
    const int kHeight = 36;
    /// <summary>
    /// Upper transparency for owners that are not PaletteForm: 0.6 keeps the owner at least 40%
    /// opaque.
    /// </summary>
    const decimal kMaxValue = 0.6M;
    const decimal kMinValue = 0.0M;

    /// <summary>
    /// Key for OpacityValueChanged in the Component Events list.
    /// </summary>
    private static readonly object msOpacityValueChangeEventObject = new object();

    //成员变量
    private TransparencySliderControl mSliderControl;
    /// <summary>
    /// The form whose Opacity seeds the slider at start and is written on each slider change.
    /// </summary>
    private Form mForm;

    //组件设计器变量
    private System.ComponentModel.IContainer components;

    //构造函数
    public TransparencySlider(Form f)
    {
      this.mForm = f;
      // InitializeControl must precede InitializeForm, because CaculateLocation reads the slider's
      // width and height.
      InitializeComponent();
      InitializeControl();
      InitializeForm();
    }

    //公共方法
    public double Maximum
    {
      get
      {
        return (double)this.mSliderControl.Maximum;
      }
      set { this.mSliderControl.Maximum = (decimal)value; }
    }

    public double Minimum
    {
      get { return (double)this.mSliderControl.Minimum; }
      set { this.mSliderControl.Minimum = (decimal)value; }
    }

    public double OpacityValue
    {
      // Mirrors the owner's new opacity, e.g. a slider value of 0.25 gives 0.75.
      get { return 1.0 - (double)this.mSliderControl.Value; }
    }

    public event EventHandler OpacityValueChanged
		{
			add { this.Events.AddHandler(msOpacityValueChangeEventObject, value);}
			remove{this.Events.RemoveHandler(msOpacityValueChangeEventObject, value);}
		}

		protected virtual void OnOpacityValueChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler) Events[msOpacityValueChangeEventObject];
			if((handler != null))
			{
				handler(this, e);
			}
		}

    //初始化
    private void InitializeControl()
    {
      //添加滑动条控件
      this.mSliderControl = new TransparencySliderControl();
      this.SuspendLayout();

      //取最大值
      decimal maxSliderValue = this.mForm is PaletteForm
        ? (decimal)(1.0 - ((PaletteForm)mForm).MinPaletteOpacity)
        : TransparencySlider.kMaxValue;

      //初始化滑动条的变量
      this.mSliderControl.Minimum = TransparencySlider.kMinValue;
      // PaletteForm owners cap transparency at 1 − MinPaletteOpacity, e.g. MinPaletteOpacity 0.3
      // gives a maximum of 0.7; other owners use kMaxValue.
      this.mSliderControl.Maximum = maxSliderValue;
      // Set before ValueChanged is hooked, so the initial position never writes back to the owner
      // or raises OpacityValueChanged; an owner at opacity 0.9 starts the slider at 0.1.
      this.mSliderControl.Value = (decimal)(1.0 - this.mForm.Opacity);
      this.mSliderControl.ValueChanged += new TransparencySliderControl.SliderValueChanged(SliderControlValueChangedHandler);

      this.mSliderControl.Dock = DockStyle.Fill;
      this.Controls.Add(this.mSliderControl);
      this.ResumeLayout();
      
      this.DoubleBuffered = true;
    }
    private void SliderControlValueChangedHandler()
    {
      mForm.Opacity = 1.0 - (double)this.mSliderControl.Value;
      this.OnOpacityValueChanged(System.EventArgs.Empty);
    }

    private void InitializeForm()
    {
      //初始化窗体
      this.FormBorderStyle = FormBorderStyle.None;
      this.AllowDrop = false;
      this.ShowInTaskbar = false;
      this.MinimizeBox = false;
      this.MaximizeBox = false;
      this.HelpButton = false;
      this.Size = new Size(TransparencySlider.kWidth, TransparencySlider.kHeight);
      this.StartPosition = FormStartPosition.Manual;
      this.Location = this.CaculateLocation();
      this.Opacity = 0.8f;
      // Making the background colour the transparency key leaves only the slider's shaped region
      // visible.
      this.TransparencyKey = this.BackColor;
    }

    /// <summary>
    /// Centres the slider on the cursor, then shifts it by half a slider width or height when the
    /// centred box would cross the working area; e.g. with a 200-wide slider and the cursor 50 from
    /// a left edge at 0, the centre moves to 150 and the left side lands at the cursor.
    /// </summary>
    private Point CaculateLocation()
    {
      Point location = this.PointToScreen(Cursor.Position);
      System.Drawing.Rectangle bounds = SystemInformation.WorkingArea;
      
      //选择最合适的位置
      if (location.X - this.mSliderControl.Width / 2 < bounds.Left)
      {
        location.X = location.X + this.mSliderControl.Width / 2;
      }

      if (location.X + this.mSliderControl.Width / 2 > bounds.Right)
      {
        location.X = location.X - this.mSliderControl.Width / 2;
      }

      if (location.Y + this.mSliderControl.Height / 2 > bounds.Bottom)
      {
        location.Y = location.Y - this.mSliderControl.Height / 2;
      }

      if (location.Y - this.mSliderControl.Height / 2 < bounds.Top)
      {
        location.Y = location.Y + this.mSliderControl.Height / 2;
      }

      return this.PointToClient(new Point(location.X - this.mSliderControl.Width / 2, location.Y - this.mSliderControl.Height / 2));
    }
		
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			// Closing on deactivation makes the popup vanish when the user clicks elsewhere.
			this.Close();
		}
    
    protected override void Dispose(bool disposing )
    {
      if ( mSliderControl != null )
      {
        // The handler is detached before disposal so the slider keeps no reference back to this
        // form.
        mSliderControl.ValueChanged -= new TransparencySliderControl.SliderValueChanged(SliderControlValueChangedHandler);
        mSliderControl.Dispose();
      }
      if( disposing && (components != null) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransparencySlider));
      // 
      // TransparencySlider
      // 
      this.SuspendLayout();
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "TransparencySlider";
      this.ResumeLayout(false);

    }
  }
}

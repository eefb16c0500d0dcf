/*
 * Extender component that gives each Control a TipInfo property and shows that information in an
 * owner-drawn, rounded, gradient-filled tooltip. SetTipInfo registers a control in mTipInfos and
 * gives the wrapped WinForms ToolTip a placeholder caption so it pops up at all. The Popup handler
 * then asks the TipInfo for the size, and the Draw handler paints background and border before
 * letting the TipInfo draw its content. Controls that are only read through GetTipInfo and never
 * set are ignored by both handlers. Delay, animation, activity and fore-colour properties forward
 * to the wrapped ToolTip, while Font and BorderColor are held here.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
  /// <summary>
  /// 带提示信息的 tooltip
  /// </summary>
  [ProvideProperty("TipInfo", typeof(Control))]
  public class RichToolTip : Component, IExtenderProvider
  {
    protected ToolTip mToolTip;
    /// <summary>
    /// Holds TipInfo objects handed out by GetTipInfo for controls with nothing registered; keeping
    /// them apart from mTipInfos means reading a property never registers a control for drawing.
    /// </summary>
    private Dictionary<Control, TipInfo> mTempCreated;
    private Dictionary<Control, TipInfo> mTipInfos;
    private System.Drawing.Color mBorderColor = System.Drawing.Color.FromArgb(134, 134, 134);
    private System.Drawing.Drawing2D.ColorBlend mColorBlend;
    private System.Drawing.Font mFont;
    private System.Drawing.Pen mBorderPen;
    /// <summary>
    /// Corner width and height passed to Win32.CreateRoundRectRgn for both the painted region and
    /// the window region.
    /// </summary>
    const int kRadius = 3;
    const int kLineWeight = 1;
    private System.ComponentModel.IContainer components;

    [DllImport("user32.dll")]
    static extern int SetWindowRgn(IntPtr hwnd, IntPtr hRgn, int fRedraw);
    /// <summary>
    /// mBorderPen is created lazily, so it may still be null here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      if (disposing && mBorderPen != null)
      {
        mBorderPen.Dispose();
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
      this.components = new System.ComponentModel.Container();
      this.mToolTip = new System.Windows.Forms.ToolTip(this.components);
    }

    #endregion

    public RichToolTip()
    {
      // Must run first because it creates mToolTip, which the handlers below attach to; OwnerDraw
      // makes the ToolTip raise Draw instead of painting itself.
      InitializeComponent();

      mTipInfos = new Dictionary<Control, TipInfo>();

      mToolTip.OwnerDraw = true;
      mToolTip.Popup += new PopupEventHandler(ToolTip_Popup);
      mToolTip.Draw += new DrawToolTipEventHandler(ToolTip_Draw);

      mColorBlend = new System.Drawing.Drawing2D.ColorBlend();
      mColorBlend.Colors = new System.Drawing.Color[] 
		{
			System.Drawing.Color.FromArgb(236, 236, 238),
			System.Drawing.Color.FromArgb(245, 245, 247),
			System.Drawing.Color.FromArgb(225, 225, 227),
			System.Drawing.Color.FromArgb(242, 242, 244)};
      mColorBlend.Positions = new float[] { 0.0f, 0.4f, 0.5f, 1.0f };
    }

    public RichToolTip(System.ComponentModel.IContainer container)
      : this()
    {
      // Adding to the container lets the hosting form dispose this component along with its other
      // components.
      container.Add(this);
    }

    #region IExtenderProvider Members

    public bool CanExtend(object extendee)
    {
      return extendee is Control && !(extendee is System.Windows.Forms.ToolTip);
    }

    [DefaultValue(typeof(TipInfo), ",")]
    public TipInfo GetTipInfo(Control control)
    {
      // Never returns null: each call for an unregistered control creates a new TipInfo and
      // replaces any earlier one in mTempCreated.
      TipInfo info;
      if (mTipInfos.TryGetValue(control, out info))
      {
        return info;
      }
      else
      {
        if (mTempCreated == null)
        {
          mTempCreated = new Dictionary<Control, TipInfo>();
        }

        info = new TipInfo();
        mTempCreated[control] = info;
        return info;
      }
    }

    public void SetTipInfo(Control control, TipInfo info)
    {
      // A null control is ignored; a null info unregisters the control and clears its ToolTip
      // caption so it stops popping up.
      if (control == null)
      {
        return;
      }
      if (info == null)
      {
        this.mTipInfos.Remove(control);
        this.mToolTip.SetToolTip(control, null);
      }
      else
      {
        info.ToolTip = this;
        this.mTipInfos[control] = info;
        // A non-empty caption is what makes the ToolTip pop up for this control; the word itself
        // is never shown because Draw is handled here for registered controls.
        this.mToolTip.SetToolTip(control, "Text");
      }
    }

    #endregion

    #region 属性

    public int InitialDelay
    {
      get { return this.mToolTip.InitialDelay; }
      set { this.mToolTip.InitialDelay = value; }
    }

    public int ReshowDelay
    {
      get { return this.mToolTip.ReshowDelay; }
      set { this.mToolTip.ReshowDelay = value; }
    }

    public int AutomaticDelay
    {
      get { return this.mToolTip.AutomaticDelay; }
      set { this.mToolTip.AutomaticDelay = value; }
    }

    public int AutoPopDelay
    {
      get { return this.mToolTip.AutoPopDelay; }
      set { this.mToolTip.AutoPopDelay = value; }
    }

    public bool UseAnimation
    {
      get { return this.mToolTip.UseAnimation; }
      set { this.mToolTip.UseAnimation = value; }
    }

    public bool UseFading
    {
      get { return this.mToolTip.UseFading; }
      set { this.mToolTip.UseFading = value; }
    }

    public bool Active
    {
      get { return this.mToolTip.Active; }
      set { this.mToolTip.Active = value; }
    }

    [Localizable(true)]
    public System.Drawing.Font Font
    {
      get
      {
        if (mFont == null)
        {
          // Falls back lazily to Control.DefaultFont, so assigning null restores the default on
          // the next read.
          mFont = Control.DefaultFont;
        }

        return mFont;
      }
      set
      {
        mFont = value;
      }
    }

    public System.Drawing.Color ForeColor
    {
      get { return mToolTip.ForeColor; }
      set { mToolTip.ForeColor = value; }
    }

    public System.Drawing.Color BorderColor
    {
      get { return mBorderColor; }
      set
      {
        // Only an existing pen is rebuilt; if none exists yet, EnsureBorderPen creates it with the
        // new colour at the next draw.
        if (mBorderColor != value)
        {
          mBorderColor = value;
          UpdateBorderPenIfNeeded();
        }
      }
    }

    #endregion

    #region 方法
    public void Refresh()
    {
      // Switching Active off hides any visible tip; switching it back on leaves the ToolTip
      // enabled for later popups.
      this.mToolTip.Active = false;
      this.mToolTip.Active = true;
    }

    #endregion

    #region 铆易胁垄脢脗录镁

    protected IntPtr TipHandle
    {
      get
      {
        // ToolTip keeps its window handle non-public, so it is read through reflection;
        // SetWindowRgn needs it to shape the popup window.
        return (IntPtr)typeof(ToolTip).InvokeMember("Handle", System.Reflection.BindingFlags.Instance |
          System.Reflection.BindingFlags.NonPublic |
          System.Reflection.BindingFlags.GetProperty,
          null, mToolTip, null);
      }
    }

    void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
    {
      TipInfo info;

      //额确保这个Control是r被注册过的Control,注 册Control的函数是setTipInfo
      if (this.mTipInfos.TryGetValue(e.AssociatedControl, out info))
      {
        EnsureBorderPen();
        // hRegion only shapes the painted background; a second region is created for SetWindowRgn
        // because the window takes ownership of the handle passed to it.
        IntPtr hRegion = Win32.CreateRoundRectRgn(e.Bounds.X, e.Bounds.Y, e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height, kRadius, kRadius);
        System.Drawing.Drawing2D.LinearGradientBrush bgBrush = GetBackgroundBrush(e.Bounds);
        Region region = Region.FromHrgn(hRegion);
        e.Graphics.FillRegion(bgBrush, region);
        Win32.FrameRegion(e.Graphics, region, mBorderColor, kLineWeight, kLineWeight);
        RichToolTip.SetWindowRgn(this.TipHandle, Win32.CreateRoundRectRgn(e.Bounds.X, e.Bounds.Y, e.Bounds.X + e.Bounds.Width, e.Bounds.Y + e.Bounds.Height, kRadius, kRadius), 1);
        // TipInfo paints last so its content lies on top of the background and border.
        info.Draw(e);
        bgBrush.Dispose();
        region.Dispose();
        // The handle used to build the Region is deleted afterward; the window owns its own region.
        Win32.DeleteObject(hRegion); 
      }
    }

    void ToolTip_Popup(object sender, PopupEventArgs e)
    {
      TipInfo info;
      if (this.mTipInfos.TryGetValue(e.AssociatedControl, out info))
      {
        // TipInfo decides the popup size; Draw later receives these bounds as e.Bounds.
        Size size = info.CalcSize();
        e.ToolTipSize = size;
        // Clears the window region left from a previous showing, whose shape was cut for the old
        // bounds; Draw applies a new one.
        RichToolTip.SetWindowRgn(this.TipHandle, IntPtr.Zero, 0);
      }
    }

    private void UpdateBorderPenIfNeeded()
    {
      if (mBorderPen == null)
      {
        return;
      }
      mBorderPen.Dispose();
      mBorderPen = new Pen(mBorderColor);
    }

    private void EnsureBorderPen()
    {
      if (mBorderPen != null)
      {
        return;
      }
      mBorderPen = new Pen(mBorderColor);
    }

    private System.Drawing.Drawing2D.LinearGradientBrush GetBackgroundBrush(Rectangle bounds)
    {
      System.Drawing.Color c1 = System.Drawing.Color.FromArgb(253, 253, 253);
      System.Drawing.Color c2 = System.Drawing.Color.FromArgb(230, 230, 234);
      // Angle 90 runs the gradient from near-white at the top of bounds to grey at the bottom; the
      // caller disposes the brush.
      return new System.Drawing.Drawing2D.LinearGradientBrush(bounds, c1, c2, 90);
    }
    #endregion
  }
}

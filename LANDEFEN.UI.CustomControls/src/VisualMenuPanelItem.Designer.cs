using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Drawing2D = System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls {
  /// <summary>
  /// Visual Menu Item
  /// </summary>
  public partial class VisualMenuPanelItem : UserControl {
    #region Constructors
    public VisualMenuPanelItem() {
      InitializeComponent();
      SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.OptimizedDoubleBuffer, true);

      mPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
    }
    #endregion

    #region Event Handler
    public event EventHandler ItemClick;
    #endregion

    #region Public Properties
    /// <summary>
    /// Get and Set the Item menu name
    /// </summary>
    [Localizable(true)]
    public string MenuName {
      get { return mMenuNameLabel.Text; }
      set { mMenuNameLabel.Text = value; }
    }

    /// <summary>
    /// Get and Set the Item description
    /// </summary>
    [Localizable(true)]
    public string MenuDescription {
      get { return mDescriptionLabel.Text; }
      set { mDescriptionLabel.Text = value; }
    }

    /// <summary>
    /// Image to be displayed in the item
    /// </summary>
    [Localizable(true)]
    public Image Image {
      get { return mPictureBox.Image; }
      set { mPictureBox.Image = value; }
    }

    /// <summary>
    /// callback function for item click
    /// </summary>
    public void PerformItemClick() {
      OnItemClick(new EventArgs());
    }

    /// <summary>
    /// Item selected
    /// Property for Selected  item
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Selected {
      get { return mSelected; }
      set {
        mSelected = value;
        Invalidate();
      }
    }
    #endregion

    #region Override Methods
    protected override void Select(bool directed, bool forward) {
      if (Parent != null) {
        VisualMenuPanel parent = Parent as VisualMenuPanel;
        if (parent != null) {
          parent.SelectedItem = this;
        }
      }
      base.Select(directed, forward);
    }

    /// <summary>
    /// Mouse click event handler.
    /// This makesure item click is not captured by other controls
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e) {
      Capture = false;
      base.OnMouseClick(e);
      PerformItemClick();
    }

    protected override void OnMouseMove(MouseEventArgs e) {
      if (mLocation != e.Location) {
        mLocation = e.Location;
        if (!Focused) {
          Focus();
        }
        Select();
      }
      base.OnMouseMove(e);
    }

    protected override void OnKeyPress(KeyPressEventArgs e) {
      if (e.KeyChar == '\r') {
        PerformItemClick();
        e.Handled = true;
      }
      base.OnKeyPress(e);
    }

    /// <summary>
    /// this is called whenever the control needs to be repainted
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);

      if (mSelected) {
        Rectangle rect = ClientRectangle;
        rect.Inflate(-2, -2);
        using (Drawing2D.GraphicsPath path = GraphicsHelper.CreateRoundRectangle(rect, 1.0f)) {
          e.Graphics.FillPath(HighlightBrush, path);
        }

        Rectangle rect1 = new Rectangle(rect.Location, new Size(rect.Width - 1, rect.Height - 1));
        using (Drawing2D.GraphicsPath path1 = GraphicsHelper.CreateRoundRectangle(rect1, 1.0f)) {
          using (Pen pen = new Pen(Color.FromArgb(155, 200, 235), 1.0f)) {
            e.Graphics.DrawPath(pen, path1);
          }
        }
      }

      if (mPictureBox.Image != null) {
        if (Enabled) {
          Rectangle destRect = new Rectangle(mPictureBox.Left, mPictureBox.Top, mPictureBox.Image.Width,
                                             mPictureBox.Image.Height);
          e.Graphics.DrawImage(mPictureBox.Image, destRect);
        }
        else {
          ControlPaint.DrawImageDisabled(e.Graphics, mPictureBox.Image, mPictureBox.Bounds.X, mPictureBox.Bounds.Y,
                                         BackColor);
        }
      }

      if (!String.IsNullOrEmpty(mMenuNameLabel.Text)) {
        if (Enabled) {
          e.Graphics.DrawString(mMenuNameLabel.Text, mMenuNameLabel.Font, Brushes.Black,
                                mMenuNameLabel.Location);
        }
        else {
          e.Graphics.DrawString(mMenuNameLabel.Text, mMenuNameLabel.Font, Brushes.Gray,
                                mMenuNameLabel.Location);
        }
      }

      if (!String.IsNullOrEmpty(mDescriptionLabel.Text)) {
        Rectangle bounds = new Rectangle(mDescriptionLabel.Location, mDescriptionLabel.ClientSize);
        e.Graphics.DrawString(mDescriptionLabel.Text, mDescriptionLabel.Font, Brushes.Gray, bounds);
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && mHighlightBrush != null) {
        mHighlightBrush.Dispose();
        mHighlightBrush = null;
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Helper Functions
    void OnItemClick(EventArgs e) {
      if (ItemClick != null) {
        ItemClick(this, e);
      }
    }

    Brush HighlightBrush {
      get {
        if (mHighlightBrush == null) {
          Drawing2D.ColorBlend blend = new Drawing2D.ColorBlend(3);
          blend.Colors = new Color[] { Color.FromArgb(255, 248, 252, 254), Color.FromArgb(255, 203, 229, 246), Color.FromArgb(255, 220, 238, 250) };
          blend.Positions = new float[] { 0.0f, 0.7f, 1.0f };

          Rectangle rect = ClientRectangle;
          rect.Inflate(-2, -2);
          mHighlightBrush = new Drawing2D.LinearGradientBrush(rect, Color.White, Color.White, 90);
          (mHighlightBrush as Drawing2D.LinearGradientBrush).InterpolationColors = blend;
        }

        return mHighlightBrush;
      }
    }
    #endregion

    #region Event Handler

    void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VisualMenuPanelItem));
      this.mMenuNameLabel = new System.Windows.Forms.Label();
      this.mDescriptionLabel = new System.Windows.Forms.Label();
      this.mPictureBox = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.mPictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // mMenuNameLabel
      // 
      resources.ApplyResources(this.mMenuNameLabel, "mMenuNameLabel");
      this.mMenuNameLabel.Name = "mMenuNameLabel";
      // 
      // mDescriptionLabel
      // 
      resources.ApplyResources(this.mDescriptionLabel, "mDescriptionLabel");
      this.mDescriptionLabel.Name = "mDescriptionLabel";
      // 
      // mPictureBox
      // 
      resources.ApplyResources(this.mPictureBox, "mPictureBox");
      this.mPictureBox.Name = "mPictureBox";
      this.mPictureBox.TabStop = false;
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.mDescriptionLabel);
      this.Controls.Add(this.mMenuNameLabel);
      this.Controls.Add(this.mPictureBox);
      this.Name = "VisualMenuPanelItem";
      ((System.ComponentModel.ISupportInitialize)(this.mPictureBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #region Fields

    PictureBox mPictureBox;
    Label mMenuNameLabel;
    Label mDescriptionLabel;
    bool mSelected;
    Brush mHighlightBrush;

    Point mLocation;
    #endregion
  }
}

namespace LANDEFEN.UI.CustomControls.Wizard {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  internal class NavigationList : UserControl {
    const float kItemSelectedPenWidth = 1.0f;
    const float kItemRolloveredPenWidth = 1.0f;
    const float kItemSeparatorPenWidth = 1.0f;
    const float kItemTitelTextSize = 10.0f;

    static readonly Color mItemTitleTextColor = Color.FromArgb(41, 25, 102);   //RGB: 41, 25, 102
    static readonly Color mItemSelectedPenColor = Color.FromArgb(155, 200, 235);  //RGB: 155, 200, 235
    static readonly Color mItemRolloveredPenColor = Color.FromArgb(185, 220, 250);  //RGB: 185, 220, 250
    static readonly Color mItemRolloveredBrushColor = Color.FromArgb(230, 240, 250);  //RGB: 230, 240, 250
    static readonly Color mItemSeparatorPenColor = Color.FromArgb(224, 224, 224);     //RGB: 224, 224, 224

    public const int kItemTitleHeight = 27;

    // brush and pen resources
    Font mItemTitleTextFont;
    Brush mItemTitleTextBrush;
    Pen mItemSelectedPen;
    Brush mItemRolloveredBrush;
    Pen mItemRolloveredPen;
    StringFormat mItemTitleTextFormat;
    Pen mItemSeparatorPen;
    Pen mItemFocusedPen;

    SelectionList<NavigationItem> mItems;
    NavigationItem mRolloveredItem;
    NavigationItem mOldSelectedItem;

    ToolTip mToolTip;
    Timer mToolTipTimer;

    bool mAllOpened;
    IContainer components;

    #region Constructors

    public NavigationList() {
      InitializeComponent();
      mItems = new SelectionList<NavigationItem>();
      mItems.BindingListChanged += ItemsBindingListChanged;
      mItems.SelectedIndexChanged += ItemsSelectedIndexChanged;
    }
    #endregion

    #region Event Handler
    public event EventHandler SelectedIndexChanged {
      add { mItems.SelectedIndexChanged += value; }
      remove { mItems.SelectedIndexChanged -= value; }
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// All items are opened ignores individual item settings
    /// </summary>
    [DefaultValue(false)]
    public bool AllOpened {
      get { return mAllOpened; }
      set {
        if (mAllOpened != value) {
          mAllOpened = value;
          SetOpenedStatus(value);
        }
      }
    }
    #endregion

    #region Public Methods

    public void SuspendUpdate() {
    }
    public void ResumeUpdate() {
    }
    #endregion

    #region Protected Methods

    protected override void OnGotFocus(EventArgs e) {
      base.OnGotFocus(e);
      if (SelectedItem != null) {
        SelectedItem.Focus();
      }
    }
    #endregion

    #region Interals Properties
    /// <summary>
    /// Get the Navigation Items list object
    /// </summary>
    internal IList<NavigationItem> Items {
      get { return mItems; }
    }

    internal NavigationItem RolloveredItem {
      get { return mRolloveredItem; }
      set {
        if (mRolloveredItem == value) return;

        NavigationItem oldItem = mRolloveredItem;
        mRolloveredItem = value;

        //invalidate
        if (oldItem != null) {
          oldItem.Invalidate();
        }
        if (mRolloveredItem != null) {
          mRolloveredItem.Invalidate();
          StartToolTipTimer();
        }
        else {
          HideToolTip();
        }
      }
    }

    internal NavigationItem SelectedItem {
      get { return mItems.SelectedItem; }
      set { mItems.SelectedItem = value; }
    }
    #endregion

    #region Privates Properties

    Pen ItemSelectedPen {
      get {
        if (mItemSelectedPen == null) {
          mItemSelectedPen = new Pen(mItemSelectedPenColor, kItemSelectedPenWidth);
        }
        return mItemSelectedPen;
      }
    }

    Brush ItemRolloveredBrush {
      get {
        if (mItemRolloveredBrush == null) {
          mItemRolloveredBrush = new SolidBrush(mItemRolloveredBrushColor);
        }
        return mItemRolloveredBrush;
      }
    }

    Pen ItemRolloveredPen {
      get {
        if (mItemRolloveredPen == null) {
          mItemRolloveredPen = new Pen(mItemRolloveredPenColor, kItemRolloveredPenWidth);
        }
        return mItemRolloveredPen;
      }
    }

    Font ItemTitleTextFont {
      get {
        if (mItemTitleTextFont == null) {
          mItemTitleTextFont = new Font(Font.FontFamily, kItemTitelTextSize);
        }
        return mItemTitleTextFont;
      }
    }

    Brush ItemTitleTextBrush {
      get {
        if (mItemTitleTextBrush == null) {
          mItemTitleTextBrush = new SolidBrush(mItemTitleTextColor);
        }
        return mItemTitleTextBrush;
      }
    }

    StringFormat ItemTitleTextFormat {
      get {
        if (mItemTitleTextFormat == null) {
          mItemTitleTextFormat = new StringFormat(StringFormatFlags.NoWrap);
          mItemTitleTextFormat.Alignment = StringAlignment.Near;
          mItemTitleTextFormat.Trimming = StringTrimming.EllipsisCharacter;
        }
        return mItemTitleTextFormat;
      }
    }

    Pen ItemSeparatorPen {
      get {
        if (mItemSeparatorPen == null) {
          mItemSeparatorPen = new Pen(mItemSeparatorPenColor, kItemSeparatorPenWidth);
        }
        return mItemSeparatorPen;
      }
    }

    Pen ItemFocusedPen {
      get {
        if (mItemFocusedPen == null) {
          mItemFocusedPen = new Pen(Color.Black, 1.0f);
          mItemFocusedPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        }
        return mItemFocusedPen;
      }
    }
    #endregion

    #region Private Methods

    void DisposeItemSelectedPen() {
      if (mItemSelectedPen != null) {
        mItemSelectedPen.Dispose();
        mItemSelectedPen = null;
      }
    }

    void DisposeItemRolloveredBrush() {
      if (mItemRolloveredBrush != null) {
        mItemRolloveredBrush.Dispose();
        mItemRolloveredBrush = null;
      }
    }

    void DisposeItemRolloveredPen() {
      if (mItemRolloveredPen != null) {
        mItemRolloveredPen.Dispose();
        mItemRolloveredPen = null;
      }
    }

    void DisposeItemTitleTextFont() {
      if (mItemTitleTextFont != null) {
        mItemTitleTextFont.Dispose();
        mItemTitleTextFont = null;
      }
    }

    void DisposeItemTitleTextBrush() {
      if (mItemTitleTextBrush != null) {
        mItemTitleTextBrush.Dispose();
        mItemTitleTextBrush = null;
      }
    }

    void DisposeItemTitleTextFormat() {
      if (mItemTitleTextFormat != null) {
        mItemTitleTextFormat.Dispose();
        mItemTitleTextFormat = null;
      }
    }

    void DisposeItemSeparatorPen() {
      if (mItemSeparatorPen != null) {
        mItemSeparatorPen.Dispose();
        mItemSeparatorPen = null;
      }
    }

    /// <summary>
    /// Event handler for binding list changed
    /// </summary>
    void ItemsBindingListChanged(object sender, BindingListChangedEventArgs<NavigationItem> args) {
      if (args.AffectedItems == null || args.AffectedItems.Count < 1) {
        return;
      }

      if (args.ListChangeType == BindingListChangeTypes.Appended) {
        AppendItems(args.AffectedItems);
      }

      if (args.ListChangeType == BindingListChangeTypes.Removed) {
        CleanUpItems(args.AffectedItems);
      }

      Invalidate();
    }

    //event handler for items selecte index change
    void ItemsSelectedIndexChanged(object sender, EventArgs e) {
      if (mOldSelectedItem == SelectedItem) return;

      if (mOldSelectedItem != null) {
        mOldSelectedItem.Invalidate();
      }
      mOldSelectedItem = SelectedItem;
      if (SelectedItem != null) {
        SelectedItem.Invalidate();
      }
    }

    void AppendItems(IList<NavigationItem> items) {
      SuspendLayout();
      foreach (NavigationItem item in items) {

        InitializeItem(item);
        Controls.Add(item);

        item.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

        item.Top = item.ComputeYOffset();
        item.Width = Width - Padding.Left - Padding.Right;

        //set opened status as per global opened state
        item.SetOpenedStatus(AllOpened);

        item.Layout += ItemLayoutChanged;
      }

      UpdateHeight();
      ResumeLayout(false);
    }

    void UpdateHeight() {
      int height = 0;
      foreach (NavigationItem item in mItems) {
        height += item.Height;
      }
      if (Height != height) {
        Height = height;
      }
    }

    //triggered when item layout is changed
    void ItemLayoutChanged(object sender, LayoutEventArgs e) {
      UpdateItems();
      UpdateHeight();
    }

    void InitializeItem(NavigationItem item) {
      item.SelectedPen = ItemSelectedPen;
      item.RolloveredBrush = ItemRolloveredBrush;
      item.RolloveredPen = ItemRolloveredPen;
      item.TitleTextBrush = ItemTitleTextBrush;
      item.TitleTextFont = ItemTitleTextFont;
      item.TitleHeight = kItemTitleHeight;
      item.TitleTextFormat = ItemTitleTextFormat;
      item.SeparatorPen = ItemSeparatorPen;
      item.FocusedPen = ItemFocusedPen;
      item.ParentList = this;
    }

    void CleanUpItems(IList<NavigationItem> items) {
      SuspendLayout();
      foreach (NavigationItem item in items) {
        Controls.Remove(item);
        item.Layout -= ItemLayoutChanged;
        item.Dispose();
      }
      UpdateItems();
      UpdateHeight();
      ResumeLayout(false);
      PerformLayout();
    }
    /// <summary>
    /// Called when [all] property changes, set all items with content opened
    /// </summary>
    void SetOpenedStatus(bool opened) {
      foreach (NavigationItem item in mItems) {
        if (item.ContentControl != null) {
          item.SetOpenedStatus(opened);
        }
      }
      UpdateItems();
      UpdateHeight();
    }

    void UpdateItems() {
      foreach(NavigationItem item in mItems) {
        var index = item.ComputeYOffset();
        if (item.Top != index) {
          item.Top = index;
        }
      }
    }

    void StartToolTipTimer() {
      if (RolloveredItem == null || string.IsNullOrEmpty(RolloveredItem.ToolTipText))
        return;

      if (mToolTipTimer == null) {
        mToolTipTimer = new Timer();
        mToolTipTimer.Enabled = true;
        mToolTipTimer.Interval = V12ToolTip.StandardDelay;
        mToolTipTimer.Tick += ToolTipTimerTick;
      }
      mToolTipTimer.Start();
    }

    void ToolTipTimerTick(object sender, EventArgs e) {
      mToolTipTimer.Stop();

      if (RolloveredItem == null || string.IsNullOrEmpty(RolloveredItem.ToolTipText))
        return;

      if (mToolTip == null) {
        mToolTip = new ToolTip();
        V12ToolTip.InitializeToolTipStyle(mToolTip);
      }

      var pos = PointToClient(Cursor.Position);
      mToolTip.Show(RolloveredItem.ToolTipText, this,
        new Point(pos.X, pos.Y + 20), 5000);
    }

    void HideToolTip() {
      if (mToolTipTimer != null)
        mToolTipTimer.Stop();
      if (mToolTip != null)
        mToolTip.Hide(Parent);
    }
    #endregion

    #region Overrides
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }

      if (disposing) {
        DisposeItemSelectedPen();
        DisposeItemRolloveredBrush();
        DisposeItemRolloveredPen();
        DisposeItemTitleTextFont();
        DisposeItemTitleTextFormat();
        DisposeItemSeparatorPen();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigationList));
      this.SuspendLayout();
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Name = "NavigationList";
      this.ResumeLayout(false);
    }
    #endregion
  }
}

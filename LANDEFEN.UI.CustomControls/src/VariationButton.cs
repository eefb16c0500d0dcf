/*
 * Combines a bolt toggle button, a numeric up-down and a suffix label into one control, laid out
 * left to right in OnLayout. Clicking the bolt flips VariationState. That setter swaps the bolt
 * icon, enables or disables the number box and raises VariationStateChanged. Changes in the number
 * box are re-raised as ValueChanged, with this control as sender. Both events are stored in the
 * component's Events list under private key objects. The IAutoLayoutControl members are
 * implemented explicitly and all forward to an AutoLayoutControl helper created in the
 * constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls {
  public class VariationButton : UserControl, IAutoLayoutControl {
    /// <summary>
    /// Fixed width added to the measured text width for the up-down's spin arrows and edges. For
    /// example, text measured at 21 pixels gives a 47-pixel box.
    /// </summary>
    private const int kUpdownWidth = 26;

    /// <summary>
    /// The coloured bolt is shown while VariationState is true; the grey one while it is false.
    /// </summary>
    private readonly V12Icon msBolt = new V12Icon("Flash.png",0,16,16);
    private readonly V12Icon msBoltGrey = new V12Icon("Flash-Grey.png",0,16,16);

    /// <summary>
    /// Private keys under which the two events' handlers are stored in the Events list.
    /// </summary>
    private readonly object mVariationStateChanged = new object();
    private readonly object mVariationValueChanged = new object();

    private bool            mVariationState;
    private AutoLayoutControl mAutoLayoutControl;

    private ToolTip         mTooltip;
    private Button          mBoltButton;
    private NumericUpDown   mNumericUpDown;
    private Label           mSuffixLabel;

    /// <summary>
    /// InitializeComponent must run first, because every property set here forwards to a child
    /// control it creates. Minimum and Maximum are set before Value, so the value 0 falls inside
    /// 0..100. Setting VariationState to true loads the coloured icon, enables the box and raises
    /// VariationStateChanged while no handler is attached yet.
    /// </summary>
    public VariationButton( ) {
      InitializeComponent();
      mAutoLayoutControl = new AutoLayoutControl(this,0,false);
      Minimum = new Decimal(0);
      Maximum = new Decimal(100);
      Increment = new Decimal(1);
      Value = new Decimal(0);
      VariationState = true;
      SuffixText = StringTable.PercentageSymbol;
      TooltipText = StringTable.VariationButtonToolTip;
    }

    protected override void Dispose( bool disposing ) {
      if (disposing) {
        mTooltip.Dispose();
        // The child handlers are detached before base disposal disposes the child controls.
        mNumericUpDown.ValueChanged -= NumericUpDownValueChanged;
        mBoltButton.Click -= BoltButtonClick;        
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Children are placed at y=0 from left to right, and the height is the taller of the button
    /// and the box. For example, a 16x23 button, a 47x20 box and a 15-pixel-wide label put the
    /// label at x=63 and give a 78x23 client area.
    /// </summary>
    protected override void OnLayout(LayoutEventArgs e) {
      base.OnLayout(e);

      int lwidth = 0;
      int lheight = 0;

      //space the bolt button at the left
      mBoltButton.Location = new Point(lwidth,0);
      lwidth += mBoltButton.Width;
      lheight = Math.Max(lheight,mBoltButton.Height);

      mNumericUpDown.Location = new Point(lwidth,0);
      lwidth += mNumericUpDown.Width;
      lheight = Math.Max(lheight,mNumericUpDown.Height);

      mSuffixLabel.Location = new Point(lwidth,0);
      lwidth += mSuffixLabel.Width;
      // The suffix label is stretched to the row height computed from the button and the box.
      mSuffixLabel.Height = lheight; //so can be used with right aligned

      this.ClientSize = new Size(lwidth,lheight);
    }

    #region Component Designer generated code  

    /// <summary>
    /// The bolt button's border and hover colours are all set to the control's BackColor at this
    /// moment, so the button shows as a bare icon. A later BackColor change is not carried over to
    /// these colours.
    /// </summary>
    private void InitializeComponent( ) {
      this.mTooltip = new ToolTip();

      this.mBoltButton = new Button();
      this.mNumericUpDown = new NumericUpDown();
      this.mSuffixLabel = new Label();

      //variationButtonToolTip
      this.mTooltip.ShowAlways = true;
      this.mTooltip.ReshowDelay = 0;
      this.mTooltip.InitialDelay = V12ToolTip.StandardDelay;
      this.mTooltip.AutomaticDelay = 500;
      V12ToolTip.InitializeToolTipStyle(this.mTooltip);      
      this.mTooltip.SetToolTip(this.mBoltButton,StringTable.VariationButtonToolTip);     

      //bolt button
      this.mBoltButton.Width = msBolt.Bitmap.Width;
      this.mBoltButton.ImageAlign = ContentAlignment.MiddleCenter;
      this.mBoltButton.FlatStyle = FlatStyle.Flat;
      this.mBoltButton.FlatAppearance.BorderColor = this.BackColor;
      this.mBoltButton.FlatAppearance.CheckedBackColor = this.BackColor;
      this.mBoltButton.FlatAppearance.MouseDownBackColor = this.BackColor;
      this.mBoltButton.FlatAppearance.MouseOverBackColor = this.BackColor;

      //numeric updown
      this.mNumericUpDown.Width = CalcWidth();

      //event handlers
      mNumericUpDown.ValueChanged += NumericUpDownValueChanged;
      mBoltButton.Click += BoltButtonClick;

      //suffix label
      this.mSuffixLabel.AutoSize = true;
      this.mSuffixLabel.TextAlign = ContentAlignment.MiddleCenter;     

      //add controls to control
      this.Controls.Add(mBoltButton);
      this.Controls.Add(mNumericUpDown);
      this.Controls.Add(mSuffixLabel);

    }
    #endregion


    #region Custom Methods

    private void NumericUpDownValueChanged(object sender,EventArgs e) {
      OnVariationValueChanged(e);
    }

    private int CalcWidth( ) {
      int width,totalWidth;
      using (Graphics graphics = mNumericUpDown.CreateGraphics()) {
        // The widest text measured is three digits, matching the default maximum of 100.
        width = (int) graphics.MeasureString("100",mNumericUpDown.Font).Width;
        totalWidth = width + kUpdownWidth;
      }
      return totalWidth;
    }

    #endregion


    #region LANDEFEN widget() specific

    // Fires the VariationStateChanged event
    protected virtual void OnVariationStateChanged(EventArgs eventArgs){
      // The lookup returns null when no handler is attached, so the event is raised only if
      // someone listens.
      EventHandler handler = (EventHandler) Events[mVariationStateChanged];
      if(handler != null)
        handler(this,eventArgs);
    }

    // Fires the VariationValueChanged event
    protected virtual void OnVariationValueChanged(EventArgs eventArgs){
      EventHandler handler = (EventHandler) Events[mVariationValueChanged];
      if(handler != null)
        handler(this,eventArgs);
    }

    private void BoltButtonClick(object sender,EventArgs e) {
      // The toggle goes through the property, so the icon, the enabled state and the event all
      // follow.
      VariationState = !VariationState;      
    }

    /// <summary>
    /// Adjusts button icon
    /// </summary>
    private void UpdateButtonImage(){
      mBoltButton.Image = mVariationState ? msBolt.Bitmap : msBoltGrey.Bitmap;
    }

    public string TooltipText {
      get {
        return mTooltip.ToolTipTitle;
      }
      set {
        mTooltip.SetToolTip(mBoltButton,value);
      }
    }

    public string SuffixText {
      get {
        return mSuffixLabel.Text;
      }
      set {
        mSuffixLabel.Text = value;
      }
    }

    public bool VariationState {
      get {
        return mVariationState;
      }
      set {
        // The setter raises the event on every assignment, even when the value is unchanged. The
        // icon and the enabled state are updated before the event fires, so handlers see them
        // already changed.
        mVariationState = value;
        UpdateButtonImage();
        mNumericUpDown.Enabled = value;
        OnVariationStateChanged(EventArgs.Empty);
      }
    }

    public Decimal Value {
      get {
        return mNumericUpDown.Value;
      }
      set {
        // NumericUpDown throws ArgumentOutOfRangeException for a value outside Minimum..Maximum.
        mNumericUpDown.Value = value;
      }
    }

    public Decimal Minimum {
      get {
        return mNumericUpDown.Minimum;
      }
      set {
        // NumericUpDown raises Maximum to match a Minimum set above it, and moves the current
        // value into the new range.
        mNumericUpDown.Minimum = value;
      }
    }

    public Decimal Maximum {
      get {
        return mNumericUpDown.Maximum;
      }
      set {
        mNumericUpDown.Maximum = value;
      }
    }

    public Decimal Increment {
      get {
        return mNumericUpDown.Increment;
      }
      set {
        mNumericUpDown.Increment = value;
      }
    }

    #endregion

    #region Events

    public event EventHandler VariationStateChanged {
      add {
        Events.AddHandler(mVariationStateChanged,value);
      }
      remove {
        Events.RemoveHandler(mVariationStateChanged,value);
      }
    }

    /// <summary>
    /// Handlers receive this control as sender, not the inner NumericUpDown.
    /// </summary>
    public event EventHandler ValueChanged {
      add {
        Events.AddHandler(mVariationValueChanged,value);
      }
      remove {
        Events.RemoveHandler(mVariationValueChanged,value);
      }
    }

    #endregion

    #region IAutoLayoutControl Members

    /// <summary>
    /// The explicit interface members are reachable only through an IAutoLayoutControl reference.
    /// Each one, flags included, forwards to the helper created in the constructor.
    /// </summary>
    bool IAutoLayoutControl.ShowControl {
      get {
        return mAutoLayoutControl.ShowControl;
      }
      set {
        mAutoLayoutControl.ShowControl = value;
      }
    }

    Point IAutoLayoutControl.LocationHint {
      get {
        return mAutoLayoutControl.LocationHint;
      }
      set {
        mAutoLayoutControl.LocationHint = value;
      }
    }

    int IAutoLayoutControl.LocationHintX {
      get {
        return mAutoLayoutControl.LocationHintX;
      }
      set {
        mAutoLayoutControl.LocationHintX = value;
      }
    }

    int IAutoLayoutControl.LocationHintY {
      get {
        return mAutoLayoutControl.LocationHintY;
      }
      set {
        mAutoLayoutControl.LocationHintY = value;
      }
    }

    Size IAutoLayoutControl.SizeHint {
      get {
        return mAutoLayoutControl.SizeHint;
      }
      set {
        mAutoLayoutControl.SizeHint = value;
      }
    }

    int IAutoLayoutControl.SizeHintWidth {
      get {
        return mAutoLayoutControl.SizeHintWidth;
      }
      set {
        mAutoLayoutControl.SizeHintWidth = value;
      }
    }

    int IAutoLayoutControl.SizeHintHeight {
      get {
        return mAutoLayoutControl.SizeHintHeight;
      }
      set {
        mAutoLayoutControl.SizeHintHeight = value;
      }
    }

    void IAutoLayoutControl.SetFlag(AutoLayoutControlFlags flag) {
      mAutoLayoutControl.SetFlag(flag);
    }

    void IAutoLayoutControl.ClearFlag(AutoLayoutControlFlags flag) {
      mAutoLayoutControl.ClearFlag(flag);
    }

    bool IAutoLayoutControl.TestFlag(AutoLayoutControlFlags flag) {
      return mAutoLayoutControl.TestFlag(flag);
    }

    int IAutoLayoutControl.MarginLeft {
      get {
        return mAutoLayoutControl.MarginLeft;
      }
      set {
        mAutoLayoutControl.MarginLeft = value;
      }
    }

    int IAutoLayoutControl.MarginRight {
      get {
        return mAutoLayoutControl.MarginRight;
      }
      set {
        mAutoLayoutControl.MarginRight = value;
      }
    }

    int IAutoLayoutControl.MarginTop {
      get {
        return mAutoLayoutControl.MarginTop;
      }
      set {
        mAutoLayoutControl.MarginTop = value;
      }
    }

    int IAutoLayoutControl.MarginBottom {
      get {
        return mAutoLayoutControl.MarginBottom;
      }
      set {
        mAutoLayoutControl.MarginBottom = value;
      }
    }

    #endregion

  }

}

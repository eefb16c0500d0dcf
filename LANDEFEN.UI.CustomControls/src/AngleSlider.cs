/*
 * A one-row angle editor built from a name label, a square dial (CirclePanel), a value text box
 * and a degree sign label. The angle lives in mAngleValue. Setting AngleValue moves the dial's
 * tick and raises AngleValueChanged, which rewrites the text box. AngleValueChangedCommitted is
 * held back while a dial drag runs between OnStartDragTick and OnFinishDragTick, and is raised
 * once when the drag ends. The control width is the sum of the part widths and margins. Resizing
 * clamps to that sum and lays the parts out again, and OnLoad rescales every part when the screen
 * is not at 96 DPI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{    
    /// <summary>
    /// Composite control whose IAutoLayoutControl members all forward to a private
    /// AutoLayoutControl helper; the MarginLeft and MarginRight setters also refresh SizeHintWidth
    /// when AutoSize is on.
    /// </summary>
    public class AngleSlider : UserControl, IAutoLayoutControl
    {
        public enum AngleRotationDirection
        {
            Clockwise = 0,
            CounterClockwise = 1,
        }

        #region --- Fields ---

        /// <summary>
        /// Degrees per radian (180/π), used to convert between AngleValue and AngleInRadians.
        /// </summary>
        private const double kAngleRadian = 57.29577951308232;
        private const int kLabelWidth = 48;
        private const int kValueTextBoxWidth = 47;
        /// <summary>
        /// One full turn; it is the default Maximum and the modulus used to wrap BaseAngle.
        /// </summary>
        private const int kMaximumAngle = 360;

        // Event handler for AngleValueChangedCommitted
        private EventHandler mAngleValueChangedCommitted = null;

        private float mBaseAngle;
        private float mMaximum = kMaximumAngle;
        private float mMinimum;
        private int mLabelWidth;
        private int mTextBoxWidth;
        /// <summary>
        /// Current angle in degrees, as returned by AngleMap.CheckInputAngleValue.
        /// </summary>
        private float mAngleValue;
        private bool mIndeterminate;
        /// <summary>
        /// Smallest width the control may have; AngleSliderWidthChanged widens the control back to
        /// this value whenever a resize goes below it.
        /// </summary>
        private int mMinimumWidth;
        private System.ComponentModel.IContainer components = null;

        private AngleMap mAngleMap;
        private Label mNameLabel;
        private CirclePanel mCirclePanel;
        private AngleValueTextBox mValueTextBox;
        private Label mDegreeLabel;
        private AutoLayoutControl mAutoLayoutControl;
        private AngleRotationDirection mRotationDirection;
        private int mCirclePanelMarginLeft = 1;
        /// <summary>
        /// The dial is square, so this one value is its width, its height and the control's height.
        /// </summary>
        private int mCirclePanelHeight = 30;
        private int mValueTextBoxMarginLeft = 2;
        private int mDegreeLabelMarginLeft = 1;
        private int mDegreeLabelWidth = 9;
        private Color mTextBorderColor;
        /// <summary>
        /// True between OnStartDragTick and OnFinishDragTick; while set, OnAngleValueChanged does
        /// not raise the committed event.
        /// </summary>
        private bool mIsDragging;
        #endregion

        #region --- Properties ---

        // Maximum value AngleSlider can reach, default is 360.0
        public float Maximum
        {
            get
            {
                return mMaximum;
            }
            set
            {
                // Changes smaller than 1e-7 are ignored, so assigning the current value again does
                // nothing.
                if (Math.Abs(value - mMaximum) > 1e-07)
                {
                    mMaximum = value;
                    // Keeps Maximum >= Minimum: with Minimum 10, setting Maximum to 5 stores 10.
                    if (mMaximum < Minimum)
                    {
                        mMaximum = Minimum;
                    }
                }
            }
        }

        // Minimum value AngleSlider can reach, default is 0.0
        public float Minimum
        {
            get
            {
                return mMinimum;
            }
            set
            {
                if (Math.Abs(value - mMinimum) > 1e-07)
                {
                    mMinimum = value;
                    // Keeps Minimum <= Maximum: with Maximum 360, setting Minimum to 400 stores
                    // 360.
                    if (mMinimum > Maximum)
                    {
                        mMinimum = Maximum;
                    }
                }
            }
        }

        public float BaseAngle
        {
            get { return mBaseAngle; }
            set
            {
                if (Math.Abs(value - mBaseAngle) > 1e-07)
                {
                    // Wraps the value into [0, 360) so it also works for negatives: -90 gives (-90
                    // + 360) % 360 = 270, and 450 gives 90.
                    mBaseAngle = (value % kMaximumAngle + kMaximumAngle) % kMaximumAngle;
                    // Folds the upper half down so the stored base angle lies in (-180, 180]: 270
                    // becomes -90 and 190 becomes -170.
                    if (mBaseAngle > 180.0f)
                    {
                        mBaseAngle -= kMaximumAngle;
                    }

                    // Redraws the tick for the unchanged AngleValue, because the dial maps
                    // AngleValue through AngleMap before drawing it.
                    mCirclePanel.UpdateTickPosition(mAngleValue);
                }
            }
        }

        public float AngleValue
        {
            get { return mAngleValue; }
            set
            {
                // The comparison uses the raw input against the stored, already checked value.
                if (Math.Abs(value - mAngleValue) > 1e-07)
                {
                    float checkedAngleValue = AngleMap.CheckInputAngleValue(value);
                    mAngleValue = checkedAngleValue;
                    // The dial is null only before Initialization has run; in that case the value
                    // is stored without a redraw or an event.
                    if (mCirclePanel != null)
                    {
                        mCirclePanel.UpdateTickPosition(checkedAngleValue);
                        OnAngleValueChanged(EventArgs.Empty);
                    }
                }
            }
        }

        public float AngleInRadians
        {
            // Degrees divided by degrees per radian: 90 gives about 1.5708.
            get { return mAngleValue / (float)kAngleRadian; }
            set
            {
                // Converts to degrees rounded to two decimals before going through AngleValue:
                // 1.5708 × 57.2958 = 90.0002, stored as 90.
                AngleValue = (float)Math.Round(value * kAngleRadian, 2);
            }
        }

        public int LabelWidth
        {
            get { return mLabelWidth; }
            set
            {
                if (mLabelWidth != value)
                {
                    // Zero or negative widths become 0; the control is then resized from the new
                    // width by ChangeWidth.
                    if (value <= 0)
                    {
                        mLabelWidth = 0;
                    }
                    else
                    {
                        mLabelWidth = value;
                    }
                    ChangeWidth();
                }
            }
        }

        public int TextBoxWidth
        {
            get { return mTextBoxWidth; }
            set
            {
                if (mTextBoxWidth != value)
                {
                    // Same clamping as LabelWidth: non-positive becomes 0, then the control width
                    // is recomputed.
                    if (value <= 0)
                    {
                        mTextBoxWidth = 0;
                    }
                    else
                    {
                        mTextBoxWidth = value;
                    }
                    ChangeWidth();
                }
            }
        }

        [DefaultValue(ContentAlignment.MiddleRight)]
        public ContentAlignment NameLabelTextAlign
        {
            get { return mNameLabel.TextAlign; }
            set
            {
                if (mNameLabel != null)
                {
                    mNameLabel.TextAlign = value;
                }
            }
        }

        [DefaultValue(AngleRotationDirection.CounterClockwise)]
        public AngleRotationDirection RotationDirection
        {
            get { return mRotationDirection; }
            set { mRotationDirection = value; }
        }

        public Color TextBorderColor
        {
            get
            {
                return mTextBorderColor;
            }
            set
            {
                // The color is stored only once the text box exists, and the text box is
                // invalidated so it is painted again.
                if (mValueTextBox != null)
                {
                    mTextBorderColor = value;
                    mValueTextBox.Invalidate();
                }
            }
        }

        internal System.Windows.Forms.TextBox ValueTextBox
        {
            get { return mValueTextBox; }
        }

        internal CirclePanel AngleWidget
        {
            get { return mCirclePanel; }
        }

        public bool Indeterminate
        {
            get
            {
                return mIndeterminate;
            }

            set
            {
                if (mIndeterminate != value)
                {
                    mIndeterminate = value;

                    if (mValueTextBox != null)
                    {
                        // Indeterminate shows an empty text box; clearing it shows AngleValue
                        // again, rounded to two decimals.
                        if (mIndeterminate)
                        {
                            mValueTextBox.Text = string.Empty;
                        }
                        else
                        {
                            float value1 = (float)Math.Round((double)AngleValue, 2);
                            mValueTextBox.Text = value1.ToString();
                        }
                    }
                }
            }
        }

        //Interface implementation
        public bool ShowControl
        {
            get
            {
                return mAutoLayoutControl.ShowControl;
            }
            set
            {
                mAutoLayoutControl.ShowControl = value;
            }
        }

        public Point LocationHint
        {
            get
            {
                return mAutoLayoutControl.LocationHint;
            }
            set
            {
                mAutoLayoutControl.LocationHint = value;
            }
        }

        public int LocationHintX
        {
            get
            {
                return mAutoLayoutControl.LocationHintX;
            }
            set
            {
                mAutoLayoutControl.LocationHintX = value;
            }
        }

        public int LocationHintY
        {
            get
            {
                return mAutoLayoutControl.LocationHintY;
            }
            set
            {
                mAutoLayoutControl.LocationHintY = value;
            }
        }

        public Size SizeHint
        {
            get
            {
                return mAutoLayoutControl.SizeHint;
            }
            set
            {
                mAutoLayoutControl.SizeHint = value;
            }
        }

        public int SizeHintWidth
        {
            get
            {
                return mAutoLayoutControl.SizeHintWidth;
            }
            set
            {
                mAutoLayoutControl.SizeHintWidth = value;
            }
        }

        public int SizeHintHeight
        {
            get
            {
                return mAutoLayoutControl.SizeHintHeight;
            }
            set
            {
                mAutoLayoutControl.SizeHintHeight = value;
            }
        }

        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }

        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        public int MarginLeft
        {
            get
            {
                return mAutoLayoutControl.MarginLeft;
            }
            set
            {
                mAutoLayoutControl.MarginLeft = value;

                // With AutoSize, the layout hint covers the control plus both margins: width 138
                // with margins 3 and 5 gives 146.
                if (AutoSize)
                {
                    SizeHintWidth = Width + MarginRight + value;
                }
            }
        }

        public int MarginRight
        {
            get
            {
                return mAutoLayoutControl.MarginRight;
            }
            set
            {
                mAutoLayoutControl.MarginRight = value;

                if (AutoSize)
                {
                    // Mirrors MarginLeft: the hint width is Width plus the stored left margin and
                    // the new right margin.
                    SizeHintWidth = Width + MarginLeft + value;
                }
            }
        }

        public int MarginTop
        {
            get
            {
                return mAutoLayoutControl.MarginTop;
            }
            set
            {
                mAutoLayoutControl.MarginTop = value;
            }
        }

        public int MarginBottom
        {
            get
            {
                return mAutoLayoutControl.MarginBottom;
            }
            set
            {
                mAutoLayoutControl.MarginBottom = value;
            }
        }

        internal AngleMap AngleMap
        {
            get { return mAngleMap; }
        }

        internal CirclePanel CirclePanel
        {
            get { return mCirclePanel; }
        }
        #endregion

        #region --- Constructor ---

        /// <summary>
        /// Initialization must run first: InitializeControls configures and lays out the child
        /// controls it creates.
        /// </summary>
        public AngleSlider()
        {
            Initialization();
            InitializeControls();
        }
        #endregion

        #region --- Event Handler ---
        public event System.EventHandler AngleValueChanged
        {
            // Stored in the component's Events list under a static key, unlike the committed
            // event, which uses a private delegate field.
            add { Events.AddHandler(msAngleValueChangedEvent, value); }
            remove { Events.RemoveHandler(msAngleValueChangedEvent, value); }
        }

        public event System.EventHandler AngleValueChangedCommitted
        {
            // Handlers are chained with Delegate.Combine into mAngleValueChangedCommitted, which
            // OnAngleValueChangedCommitted invokes.
            add { mAngleValueChangedCommitted = (System.EventHandler)System.Delegate.Combine(mAngleValueChangedCommitted, value); }
            remove { mAngleValueChangedCommitted = (System.EventHandler)System.Delegate.Remove(mAngleValueChangedCommitted, value); }
        }

        private static readonly object msAngleValueChangedEvent = new object();

        public event System.EventHandler StartDragTick
        {
            add { Events.AddHandler(msStartDragTickEvent, value); }
            remove { Events.RemoveHandler(msStartDragTickEvent, value); }
        }

        public event System.EventHandler FinishDragTick
        {
            add { Events.AddHandler(msFinishDragTickEvent, value); }
            remove { Events.RemoveHandler(msFinishDragTickEvent, value); }
        }

        private static readonly object msStartDragTickEvent = new object();
        private static readonly object msFinishDragTickEvent = new object();

        /// <summary>
        /// This method raises the AngleValueChanged event
        /// </summary>
        public virtual void OnAngleValueChanged(EventArgs e)
        {
            System.EventHandler handler = (System.EventHandler)Events[msAngleValueChangedEvent];
            if (handler != null)
            {
                // Handlers receive this control as sender.
                handler(this, e);
            }
            // During a dial drag each move raises only AngleValueChanged; the committed event
            // comes once from OnFinishDragTick.
            if (!mIsDragging)
            {
                OnAngleValueChangedCommitted(e);
            }
        }

        protected virtual void OnAngleValueChangedCommitted(EventArgs e)
        {
            if (mAngleValueChangedCommitted != null)
            {
                mAngleValueChangedCommitted(this, e);
            }
        }

        public virtual void OnStartDragTick(EventArgs e)
        {
            System.EventHandler handler = (System.EventHandler)Events[msStartDragTickEvent];
            if (handler != null)
            {
                handler(this, e);
            }
            // The flag is set after the handlers run, so StartDragTick handlers still see the
            // control as not dragging.
            mIsDragging = true;
        }

        public virtual void OnFinishDragTick(EventArgs e)
        {
            System.EventHandler handler = (System.EventHandler)Events[msFinishDragTickEvent];
            if (handler != null)
            {
                handler(this, e);
            }
            // Clearing the flag before raising the committed event means a value set from a
            // committed handler commits again at once.
            mIsDragging = false;
            OnAngleValueChangedCommitted(e);
        }
        #endregion

        #region --- Event Process ---

        /// <summary>
        /// Made visible in the designer because Text supplies the name label's caption through
        /// OnTextChanged.
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        [DefaultValue(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // The label shows Text followed by StringTable.AngleSliderTextSuffix; with AutoSize
            // on, the width follows the new caption.
            mNameLabel.Text = Text + StringTable.AngleSliderTextSuffix;
            
            if (AutoSize)
            {
                AdjustNameLabelWidth();
            }
            
        }

        protected override void OnAutoSizeChanged(EventArgs e)
        {
            base.OnAutoSizeChanged(e);
            // Unlike OnTextChanged, this refits the label width whether AutoSize was switched on
            // or off.
            AdjustNameLabelWidth();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Refits the label on every font change, although MeasureTextLength measures with
            // CustomControlDefaults.DefaultUIFont rather than this control's Font.
            AdjustNameLabelWidth();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region --- Private Methods ---

        private void Initialization()
        {
            // AngleMap is created before CirclePanel and AngleValueTextBox, which are both handed
            // this control.
            mAngleMap = new AngleMap(this);
            mNameLabel = new System.Windows.Forms.Label();
            mCirclePanel = new CirclePanel(this);
            mValueTextBox = new AngleValueTextBox(this);
            mDegreeLabel = new System.Windows.Forms.Label();
            mAutoLayoutControl = new AutoLayoutControl(
                this, new AutoLayoutControlFlags(), false);

            // Layout is suspended while the four children are added and resumed without an
            // immediate layout pass; positions come from DoLayout later.
            SuspendLayout();
            Controls.Add(mNameLabel);
            Controls.Add(mCirclePanel);
            Controls.Add(mValueTextBox);
            Controls.Add(mDegreeLabel);
            ResumeLayout(false);
        }

        private void InitializeControls()
        {
            // Widths are set before DoLayout, which places the parts from these fields.
            mLabelWidth = kLabelWidth;
            mTextBoxWidth = kValueTextBoxWidth;

            // NameLabel      
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            mNameLabel.AutoSize = false;

            // Positions the parts before label text and margins are set; every position depends
            // only on the width and margin fields.
            DoLayout();
            mNameLabel.AutoEllipsis = true;
            mNameLabel.Margin = new System.Windows.Forms.Padding(0);
            mNameLabel.Text = StringTable.AngleString;
            mNameLabel.TextAlign = ContentAlignment.MiddleLeft;

            // Circle Point Widget
            mCirclePanel.Margin = new System.Windows.Forms.Padding(mCirclePanelMarginLeft, 0, 0, 0);
            mRotationDirection = AngleSlider.AngleRotationDirection.CounterClockwise;

            // Value TextBox
            mValueTextBox.Margin = new System.Windows.Forms.Padding(mValueTextBoxMarginLeft, 0, 0, 0);
            mValueTextBox.TextAlign = HorizontalAlignment.Right;
            mValueTextBox.Text = mAngleValue.ToString();
            mTextBorderColor = Color.FromArgb(190, 210, 233);

            // Degree Label
            mDegreeLabel.Margin = new System.Windows.Forms.Padding(mDegreeLabelMarginLeft, 0, 0, 0);
            mDegreeLabel.Text = "°";
            mDegreeLabel.TextAlign = ContentAlignment.MiddleLeft;

            // Control size
            Size = new Size(
                mLabelWidth + mCirclePanelMarginLeft + mCirclePanelHeight
                + mValueTextBoxMarginLeft + mTextBoxWidth + mDegreeLabelMarginLeft
                + mDegreeLabelWidth, mCirclePanelHeight);

            // Same sum as the size; it is set after Size, which is fine because the SizeChanged
            // handler is only attached by RegisterEvent below.
            mMinimumWidth = mLabelWidth + mCirclePanelMarginLeft + mCirclePanelHeight
                + mValueTextBoxMarginLeft + mTextBoxWidth + mDegreeLabelMarginLeft + mDegreeLabelWidth;
            

            // Attaching handlers last keeps the initial Size assignment from running the width
            // clamp.
            RegisterEvent();
        }

        private void RegisterEvent()
        {
            //
            // Because of the usage of AdjustNameLabelWidth(), need to register these two event.
            //

            AngleValueChanged += new System.EventHandler(AngleValueChangedForTextBox);
            this.SizeChanged += new System.EventHandler(AngleSliderWidthChanged);
            // The dial raises UpdateUIEvent while the tick is dragged, so the text box follows the
            // tick before AngleValue changes.
            mAngleMap.UpdateUIEvent += new AngleMap.UpdateUIEventHandler(UpdateTextBoxUI);
        }

        private void UpdateTextBoxUI(float value)
        {
            // Rounds to two decimals; unlike AngleValueChangedForTextBox it writes the text even
            // while Indeterminate is set.
            float rounded = (float)System.Math.Round((double)value, 2);
            mValueTextBox.Text = rounded.ToString();
        }

        private void AngleValueChangedForTextBox(object sender, System.EventArgs e)
        {
            // While Indeterminate, value changes leave the empty text box as it is.
            if (!mIndeterminate)
            {
                float value = (float)Math.Round((double)AngleValue, 2);
                mValueTextBox.Text = value.ToString();
            }
        }

        private void DoLayout()
        {
            // Each part starts right after the previous part's Right edge plus its margin; the
            // label and text box are centered vertically in the 30 px row, so a text box 20 px
            // high sits at y = 5.
            mNameLabel.Location = new Point(0, (mCirclePanelHeight - mNameLabel.Height) / 2);
            mNameLabel.Width = mLabelWidth;

            mCirclePanel.Location = new Point(mNameLabel.Right + mCirclePanelMarginLeft, 0);
            mCirclePanel.Size = new Size(mCirclePanelHeight, mCirclePanelHeight);

            mValueTextBox.Location = new Point(mCirclePanel.Right + mValueTextBoxMarginLeft, (mCirclePanelHeight - mValueTextBox.Height) / 2);
            mValueTextBox.Width = mTextBoxWidth;

            // The degree label spans the full row height and relies on its MiddleLeft alignment
            // for vertical centering.
            mDegreeLabel.Location = new Point(mValueTextBox.Right + mDegreeLabelMarginLeft, 0);
            mDegreeLabel.Size = new System.Drawing.Size(mDegreeLabelWidth, mCirclePanelHeight);
        }

        private void AngleSliderWidthChanged(object sender, System.EventArgs e)
        {
            if (Width < mMinimumWidth)
            {
                // Setting Width here raises SizeChanged again; that second call passes the check
                // and lays out, and so does this one.
                Width = mMinimumWidth;
            }

            DoLayout();
        }

        private void ChangeWidth()
        {
            // Setting Width raises SizeChanged, so AngleSliderWidthChanged lays out the parts for
            // the new widths.
            Width = mLabelWidth + mCirclePanelMarginLeft + mCirclePanelHeight
                + mValueTextBoxMarginLeft + mTextBoxWidth + mDegreeLabelMarginLeft
                + mDegreeLabelWidth;

            mMinimumWidth = LabelWidth + mCirclePanelMarginLeft + mCirclePanelHeight
                + mValueTextBoxMarginLeft + TextBoxWidth + mDegreeLabelMarginLeft + mDegreeLabelWidth;
        }

        private void AdjustNameLabelWidth()
        {
            // Measured caption width plus 4 px padding becomes the new label width; the control
            // grows or shrinks by the difference, so a 60 px caption turns 48 into 64 and a 138 px
            // control into 154.
            int length = MeasureTextLength();
            //4 pixels for padding.
            length += 4;
            int changeLength = length - mLabelWidth;
            mLabelWidth = length;
            Width += changeLength;

            // Only a parent that takes part in auto layout gets the refreshed SizeHintWidth.
            if (Parent != null && Parent is IAutoLayoutControl)
            {
                SizeHintWidth = Width + MarginLeft + MarginRight;
            }
        }

        private int MeasureTextLength()
        {
            return TextRenderer.MeasureText(mNameLabel.Text,
                CustomControlDefaults.DefaultUIFont).Width;
        }

        private void AdjustLayoutOnDpi(float factor)
        {
            // Every pixel measure is scaled by the same factor. At 144 DPI the factor is 1.5, so
            // the 30 px dial becomes 45 and the 47 px text box becomes 71 (70.5 rounded).
            // The control width and mMinimumWidth are then recomputed from the scaled parts.
            mLabelWidth = (int)System.Math.Round(mLabelWidth * factor);
            mTextBoxWidth = (int)System.Math.Round(mTextBoxWidth * factor);
            // At a factor of 1.5 the 48 px label becomes 72.
            mCirclePanelHeight = (int)System.Math.Round(mCirclePanelHeight * factor);
            mCirclePanelMarginLeft = (int)System.Math.Round(mCirclePanelMarginLeft * factor);
            mValueTextBoxMarginLeft = (int)System.Math.Round(mValueTextBoxMarginLeft * factor);
            mDegreeLabelMarginLeft = (int)System.Math.Round(mDegreeLabelMarginLeft * factor);
            mDegreeLabelWidth = (int)System.Math.Round(mDegreeLabelWidth * factor);

            // ChangeWidth rebuilds the width and minimum from the scaled values; DoLayout then
            // repositions the parts with the scaled sizes.
            ChangeWidth();
            DoLayout();
        }
        #endregion

        #region --- Override Base Class ---

        protected override void OnLoad(EventArgs e)
        {
            using (Graphics g = CreateGraphics())
            {
                // 96 DPI is the unscaled base; at 120 DPI the factor is 1.25.
                if (g.DpiX != 96)
                {
                    AdjustLayoutOnDpi(g.DpiX / 96);
                }
            }

            base.OnLoad(e);
        }
        #endregion
    }
}

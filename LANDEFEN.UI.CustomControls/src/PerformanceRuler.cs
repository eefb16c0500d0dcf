/*
 * Horizontal meter control: designer-placed captions for a title and the minimum, maximum and
 * current values sit around a label, on which PaintMeter draws a bar proportional to the current
 * value. MinimumValue, MaximumValue and CurrentValue keep min ≤ current ≤ max by moving the other
 * bound or clamping the value as each is set. Between BeginInit and EndInit those rules are
 * suspended so properties can be assigned in any order, and EndInit then clamps the current value
 * once. Caption texts and visibility pass straight through to the labels.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public partial class PerformanceRuler : UserControl, ISupportInitialize
    {
        public PerformanceRuler()
        {
            InitializeComponent();
            TabStop = false;
            mMeterColor = Color.FromArgb(208, 208, 208);
        }

        #region Properties

        /// <summary>
        /// Lowering the maximum to or below the minimum drags the minimum down to it, then the
        /// current value is clamped. For example, min 10 with max set to 5 leaves min 5 and current
        /// 5.
        /// </summary>
        public int MaximumValue
        {
            get { return mMaximumValue; }
            set
            {
                mMaximumValue = value;
                if (!mInitializing)
                {
                    if (mMinimumValue >= mMaximumValue)
                    {
                        mMinimumValue = mMaximumValue;
                    }
                    CurrentValue = ClampValue(mCurrentValue);
                    mMeterLabel.Invalidate();
                }
            }
        }

        /// <summary>
        /// Raising the minimum to or above the maximum pushes the maximum up to it, then the
        /// current value is clamped into the new range.
        /// </summary>
        public int MinimumValue
        {
            get { return mMinimumValue; }
            set
            {
                mMinimumValue = value;
                if (!mInitializing)
                {
                    if (mMaximumValue <= mMinimumValue)
                    {
                        mMaximumValue = mMinimumValue;
                    }
                    CurrentValue = ClampValue(mCurrentValue);
                }
            }
        }

        /// <summary>
        /// Outside initialization the value is clamped, so range 0..100 and value 150 stores 100. A
        /// value equal to the stored one skips the repaint, and otherwise Refresh repaints at once.
        /// </summary>
        public int CurrentValue
        {
            get { return mCurrentValue; }
            set
            {
                if (mCurrentValue != value)
                {
                    int newValue = value;
                    if (!mInitializing)
                    {
                        newValue = ClampValue(newValue);
                    }
                    mCurrentValue = newValue;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Marked Localizable so the designer can keep the title in per-culture resources.
        /// </summary>
        [Localizable(true)]
        public string TitleString
        {
            get { return mTitleStringLabel.Text; }
            set { mTitleStringLabel.Text = value; }
        }

        public string MinimumValueTipString
        {
            get { return mMinimumValueTipLabel.Text; }
            set { mMinimumValueTipLabel.Text = value; }
        }

        public string MaximumValueTipString
        {
            get { return mMaximumValueTipLabel.Text; }
            set { mMaximumValueTipLabel.Text = value; }
        }

        public string CurrentValueTipString
        {
            get { return mCurrentValueTipLabel.Text; }
            set { mCurrentValueTipLabel.Text = value; }
        }

        public bool ShowMeterTitle
        {
            get { return mTitleStringLabel.Visible; }
            set { mTitleStringLabel.Visible = value; }
        }

        public bool ShowMinimumValueTip
        {
            get { return mMinimumValueTipLabel.Visible; }
            set { mMinimumValueTipLabel.Visible = value; }
        }

        public bool ShowCurrentValueTip
        {
            get { return mCurrentValueTipLabel.Visible; }
            set { mCurrentValueTipLabel.Visible = value; }
        }

        public bool ShowMaximumValueTip
        {
            get { return mMaximumValueTipLabel.Visible; }
            set { mMaximumValueTipLabel.Visible = value; }
        }

        /// <summary>
        /// Colour of both the meter's outline and its filled bar.
        /// </summary>
        public Color MeterColor
        {
            get { return mMeterColor; }
            set
            {
                mMeterColor = value;

                // repaint meter
                Invalidate();
            }
        }

        #endregion

        #region ISupportInitialize Members

        public void BeginInit()
        {
            mInitializing = true;
        }

        /// <summary>
        /// Values set during initialization were stored unclamped, so the current value is clamped
        /// into the final range here.
        /// </summary>
        public void EndInit()
        {
            mInitializing = false;
            CurrentValue = ClampValue(mCurrentValue);
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// The minimum is applied last, so it wins if the bounds ever cross; range 0..100 maps -5
        /// to 0 and 150 to 100.
        /// </summary>
        private int ClampValue(int value)
        {
            return Math.Max(Math.Min(mMaximumValue, value), mMinimumValue);
        }

        /// <summary>
        /// Draws three nested layers inside the meter label: a white fill over its client area, a
        /// one-pixel outline in MeterColor inset by 1, and a bar inset a further 3 pixels, starting
        /// at the left and GetMeterLength pixels wide.
        /// </summary>
        private void PaintMeter(object sender, PaintEventArgs e)
        {
            Rectangle rect = mMeterLabel.ClientRectangle;

            // underlying white panel
            using (Brush brush = new SolidBrush(Color.White))
            {
                e.Graphics.FillRectangle(brush, rect);
            }

            // draw the inner rect
            rect.Inflate(-1, -1);
            using (Pen pen = new Pen(mMeterColor))
            {
                e.Graphics.DrawRectangle(pen, rect);
            }

            // draw the filled in meter
            rect.Inflate(-3, -3);
            using (Brush fillBrush = new SolidBrush(mMeterColor))
            {
                int meterLength = GetMeterLength();

                // fill one pixel past the inner rect height
                Rectangle fillRect = new Rectangle(rect.Location, new Size(meterLength, rect.Height + 1));
                e.Graphics.FillRectangle(fillBrush, fillRect);
            }
        }

        private int GetMeterLength()
        {
            // Zero, the minimum, or a zero maximum yield an empty bar, and the zero-maximum case
            // also keeps the division below from dividing by zero.
            if (mCurrentValue == 0 || mCurrentValue == mMinimumValue || mMaximumValue == 0)
            {
                return 0;
            }

            // The usable width is the label width minus the 8 pixels of insets plus one, so a
            // 208-pixel label at 50 of 100 gives (int)(0.5 * 201) = 100.
            return (int)((float)mCurrentValue / (float)MaximumValue * ((mMeterLabel.ClientRectangle.Width - 8) + 1));
        }

        #endregion

        private int mMaximumValue;
        private int mMinimumValue;
        private int mCurrentValue;
        private Color mMeterColor;
        /// <summary>
        /// True between BeginInit and EndInit; while set, the setters store values without
        /// adjusting one another.
        /// </summary>
        private bool mInitializing;
    }
}

/*
 * A progress window that shows a bar, the elapsed and estimated remaining time, a tip area and an
 * optional cancel button. Callers set Minimum, Maximum and Value. Each accepted Value goes through
 * UpdateProgress, which moves the bar, rewrites the time labels and may pump window messages. A 50
 * ms timer refreshes the same labels without pumping messages. ShowDialog(owner) disables the
 * owner form and its owned forms, then shows this window modelessly above them; FormClosed
 * re-enables only those that were enabled before. Cancelling needs both a CancelEvent handler and
 * CanCancel set to true, and dialog keys such as Escape never pass beyond this form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    public class CommonProgressDialog : V12Form
    {
        /// <summary>
        /// Extra pixels added to the estimated height of the tip text.
        /// </summary>
        private const int kTipContentMargin = 20;
        /// <summary>
        /// Smallest height, in pixels, the rich text tip area is given.
        /// </summary>
        private const int kMinHeightOfTipControl = 70;

        private IContainer components;
        private System.Windows.Forms.Timer mTimer;
        private System.Windows.Forms.Button mCancelButton;
        private System.Windows.Forms.Label mElapsedLabel;
        private System.Windows.Forms.Label mRemainingLabel;
        private CommonProgressBar mProgressBar;
        private RichTextBox mTipContentRichTextBox;
        private Control mTipControl;

        private float mRemainingTime = 0;
        /// <summary>
        /// Start time in DateTime ticks (100 ns units), set on Load; while it is 0, elapsed time
        /// shows as zero.
        /// </summary>
        private long mStartTime = 0;
        /// <summary>
        /// A value of 0 means UpdateProgress has not run yet; the first call records its time and
        /// value here as the baseline.
        /// </summary>
        private long mLastTime = 0;
        private int mLastValue = -1;

        /// <summary>
        /// Starts true and is cleared on mouse up, which ends the message loop in
        /// mCancelButton_MouseDown.
        /// </summary>
        private bool mIsMouseDown = true;

        /// <summary>
        /// Last accepted value; UpdateProgress copies it to the bar.
        /// </summary>
        private int mValue;

        private Form mOwner = null;
        /// <summary>
        /// Maps each form disabled by ShowDialog to its Enabled state beforehand, so FormClosed can
        /// restore it.
        /// </summary>
        private Dictionary<Form, bool> mOwnerFormsTable=null;

        public event CancelEventHandler CancelEvent;

        public CommonProgressDialog()
            :this(null)
        {
        }

        /// <summary>
        /// The tip area sits under the elapsed label, is as wide as the bar and reaches down to the
        /// top of the cancel button.
        /// </summary>
        public CommonProgressDialog(Control tipControl)
        {
            InitializeComponent();
            
            if (tipControl == null)
            {
                mTipContentRichTextBox = new RichTextBox();
                mTipContentRichTextBox.BorderStyle = BorderStyle.None;
                mTipContentRichTextBox.Location = new Point(mElapsedLabel.Location.X, mElapsedLabel.Location.Y + mElapsedLabel.Height);
                mTipContentRichTextBox.ReadOnly = true;
                mTipContentRichTextBox.ScrollBars = RichTextBoxScrollBars.None;
                mTipContentRichTextBox.Size = new System.Drawing.Size(mProgressBar.Width, mCancelButton.Location.Y - mTipContentRichTextBox.Location.Y);
                mTipContentRichTextBox.Text = "";
                this.Controls.Add(mTipContentRichTextBox);
                mTipControl = mTipContentRichTextBox;

            }
            else
            {
                // In this branch mTipContentRichTextBox stays null, so TextTipContent and
                // RtfTipContent throw.
                mTipControl = tipControl;
                mTipControl.Location = new Point(mElapsedLabel.Location.X, mElapsedLabel.Location.Y + mElapsedLabel.Height);
                mTipControl.Size = new System.Drawing.Size(mProgressBar.Width, mCancelButton.Location.Y - mTipControl.Location.Y);
                this.Controls.Remove(mTipContentRichTextBox);
                this.Controls.Add(mTipControl);
            }

            mProgressBar.BackColor = this.BackColor;
            // Maximum is set before Minimum, and Value = 0 always passes the value == 0 test, so
            // the labels are drawn once during construction.
            this.Maximum = 100;
            this.Minimum = 0;
            this.Step = 1;
            this.Value = 0;
            mTimer.Interval = 50;
            // Stays disabled until Load checks for a CancelEvent handler.
            mCancelButton.Enabled = false;
        }

        public void DontShowPercentage()
        {
            mElapsedLabel.Visible = false;
            mRemainingLabel.Visible = false;

            mProgressBar.ShowPercentage = false;

            this.MinimumSize = new Size(50, 50);
            // The 50 pixels taken from the height match the distance the cancel button moves up
            // below.
            this.Height -= 50;

            mCancelButton.Location = new Point(mCancelButton.Location.X, mCancelButton.Location.Y - 50);
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonProgressDialog));
            this.mTimer = new System.Windows.Forms.Timer(this.components);
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mElapsedLabel = new System.Windows.Forms.Label();
            this.mRemainingLabel = new System.Windows.Forms.Label();
            this.mProgressBar = new CommonProgressBar();
            this.SuspendLayout();
            // 
            // mTimer
            // 
            this.mTimer.Enabled = true;
            this.mTimer.Tick += new System.EventHandler(this.TimerTick);
            // 
            // mCancelButton
            // 
            this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.mCancelButton, "mCancelButton");
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.UseVisualStyleBackColor = true;
            this.mCancelButton.MouseDown += new MouseEventHandler(mCancelButton_MouseDown);
            this.mCancelButton.MouseUp += new MouseEventHandler(mCancelButton_MouseUp);
            // 
            // mElapsedLabel
            // 
            resources.ApplyResources(this.mElapsedLabel, "mElapsedLabel");
            this.mElapsedLabel.Name = "mElapsedLabel";
            // 
            // mRemainingLabel
            // 
            resources.ApplyResources(this.mRemainingLabel, "mRemainingLabel");
            this.mRemainingLabel.Name = "mRemainingLabel";
            // 
            // mProgressBar
            // 
            this.mProgressBar.BackColor = System.Drawing.SystemColors.Control;
            this.mProgressBar.BorderColor = System.Drawing.Color.Gray;
            this.mProgressBar.EndColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(14)))), ((int)(((byte)(92)))));
            this.mProgressBar.GradientBackground = false;
            resources.ApplyResources(this.mProgressBar, "mProgressBar");
            this.mProgressBar.LocationHint = new System.Drawing.Point(-1, -1);
            this.mProgressBar.LocationHintX = -1;
            this.mProgressBar.LocationHintY = -1;
            this.mProgressBar.MarginBottom = 1;
            this.mProgressBar.MarginLeft = 2;
            this.mProgressBar.MarginRight = 10;
            this.mProgressBar.MarginTop = 2;
            this.mProgressBar.Maximum = 100;
            this.mProgressBar.Minimum = 0;
            this.mProgressBar.Name = "mProgressBar";
            this.mProgressBar.ShowControl = true;
            this.mProgressBar.ShowPercentage = true;
            this.mProgressBar.SizeHint = new System.Drawing.Size(0, 0);
            this.mProgressBar.SizeHintHeight = 0;
            this.mProgressBar.SizeHintWidth = 0;
            this.mProgressBar.StartColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(165)))), ((int)(((byte)(220)))));
            this.mProgressBar.Step = 1;
            this.mProgressBar.Value = 0;
            // 
            // CommonProgressDialog
            // 
            this.AcceptButton = this.mCancelButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ControlBox = false;
            this.Controls.Add(this.mProgressBar);
            this.Controls.Add(this.mRemainingLabel);
            this.Controls.Add(this.mElapsedLabel);
            this.Controls.Add(this.mCancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommonProgressDialog";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CommonProgressDialog_FormClosed);
            this.Load += new System.EventHandler(this.CommonProgressDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public int Value
        {
            get
            {
                return mProgressBar.Value;
            }

            set
            {
                // Values outside [Minimum, Maximum] throw instead of being clamped.
                if (value > Maximum || value < Minimum)
                {
                    throw new ArgumentOutOfRangeException("Progess value must be in [Maximum, Minimum].");
                }
                // 0 is always pushed, even when the bar already shows 0; any other value equal to
                // the bar's current value is ignored.
                if (value == 0 || value != mProgressBar.Value)
                {
                    mValue = value;
                    UpdateProgress(true);
                }
            }
        }

        public int Step
        {
            get
            {
                return mProgressBar.Step;
            }
            
            set
            {
                // Zero and negative steps are ignored without error.
                if (value <= 0)
                {
                    return;
                }
                mProgressBar.Step = value;
            }
        }

        public int Maximum 
        { 
            get
            {
                return mProgressBar.Maximum;
            }
            set
            {
                // Lowering Maximum below Minimum first moves Minimum down to the same value, then
                // clamps Value. For example, with range 0..100 and Value 80, setting Maximum to 50
                // makes Value 50. The Maximum and Minimum setters call each other only with the
                // same value, so the inner test is false and the recursion stops after one level.
                if (Minimum > value)
                {
                    this.Minimum = value;
                }

                mProgressBar.Maximum = value;

                if (Value > mProgressBar.Maximum)
                {
                    Value = mProgressBar.Maximum;
                }
            }
        }

        public int Minimum 
        {
            get
            {
                return mProgressBar.Minimum;
            }
            set
            {
                // Mirrors Maximum: raising Minimum above Maximum first raises Maximum, then pulls
                // Value up to the new minimum.
                if (Maximum < value)
                {
                    this.Maximum = value;
                }

                mProgressBar.Minimum = value;

                if (Value < mProgressBar.Minimum)
                {
                    Value = mProgressBar.Minimum;
                }
            }
        }

        public string Title
        {
            get 
            { 
                return Text;
            }

            set 
            { 
                Text = value;
            }
        }

        public string TextTipContent
        {
            get
            {
                // Available only when the constructor built its own rich text box, meaning no
                // custom tip control was passed in.
                if (mTipContentRichTextBox != null)
                {
                    return mTipContentRichTextBox.Text;
                }
                else
                {
                    throw new InvalidOperationException("TipControl on progress dialog uses custom control but not RichTextBox, TextTipContent can not be used.");
                }
            }

            set
            {
                if (mTipContentRichTextBox != null)
                {
                    mTipContentRichTextBox.Text = value;
                }
                else
                {
                    throw new InvalidOperationException("TipControl on progress dialog uses custom control but not RichTextBox, TextTipContent can not be set.");
                }
                // Setting the text resizes the tip area and moves the cancel button to fit it.
                UpdateTipContentSize();
            }
        }

        public string RtfTipContent
        {
            get
            {
                if (mTipContentRichTextBox != null)
                {
                    return mTipContentRichTextBox.Rtf;
                }
                else
                {
                    throw new InvalidOperationException("TipControl on progress dialog uses custom control but not RichTextBox, RtfTipContent can not be used.");
                }
            }

            set
            {
                if (mTipContentRichTextBox != null)
                {
                    mTipContentRichTextBox.Rtf = value;
                }
                else
                {
                    throw new InvalidOperationException("TipControl on progress dialog uses custom control but not RichTextBox, RtfTipContent can not be set.");
                }
                UpdateTipContentSize();
            }
        }

        public bool CanCancel
        {
            get
            {
                return mCancelButton.Enabled;
            }

            set
            {
                // Enabling cancel without a handler throws, because the cancel click would have
                // nothing to notify.
                if ((value) && (CancelEvent == null))
                {
                    throw new InvalidOperationException("Provide a CancelEvent handle instead of setting this property to true directly.");
                }
                mCancelButton.Enabled = value;
            }
        }

        public Control TipControl
        {
            get
            {
                if (mTipControl != null)
                {
                    return mTipControl;
                }
                else
                {
                    throw new InvalidOperationException("Cann't find the TipControl.");
                }
            }
        }

        private void UpdateTipContentSize()
        {
            Size textSize = mTipContentRichTextBox.PreferredSize;
            // Estimates the height from the one-line preferred area wrapped to the current width.
            // For example, a preferred size of 600x20 and a width of 300 give 600*20/300+20 = 60,
            // which is raised to the 70 minimum.
            int neededHeight = textSize.Width * textSize.Height / mTipContentRichTextBox.Width + kTipContentMargin;
            neededHeight = Math.Max(neededHeight, kMinHeightOfTipControl);
            Point newLocation = mCancelButton.Location;
            // The cancel button moves by the change in tip height; the form's own size is left as
            // it is.
            newLocation.Y += neededHeight - mTipContentRichTextBox.Height;
            mCancelButton.Location = newLocation;
            mTipContentRichTextBox.Height = neededHeight;
        }

        private void UpdateProgress(bool processMessages)
        {
            // The timer can still tick, and Value can still be set, after the form is gone.
            if (IsDisposed)
            {
                return;
            }

            long currentTime = DateTime.Now.Ticks;
            if (mLastTime == 0)
            {
                mLastTime = currentTime;
                mLastValue = mValue;
            }

            mProgressBar.Value = mValue;

            float elapsedTime = 0;
            if (mStartTime != 0)
            {
                // Ticks are converted to seconds by dividing by 10,000,000.
                elapsedTime = (currentTime - mStartTime) / 10000000f;
				//to avoid flickering UI on the progress-dialog, round the elapsed time up to 1 sec once half a second has passed
				if ( elapsedTime < 1.0f && elapsedTime >= 0.5f ) {
					elapsedTime = 1;
				}
            }
            mElapsedLabel.Text = string.Format(StringTable.GetString("ProgressElapsedTimeFormatString"), GetTimeStr(elapsedTime));
            // At Maximum the remaining time is shown as 0 straight away, with no waiting for the
            // throttle below.
            if (mValue == Maximum)
            {
                 mRemainingTime = 0;
                 mRemainingLabel.Text = string.Format(StringTable.GetString("ProgressRemainingTimeFormatString"), GetTimeStr(mRemainingTime));
           
                 if (processMessages)
                 {
                     Application.DoEvents();
                 }
            }
            else if ((currentTime - mLastTime) >= 20000000 / 10)
            {
                if (mValue > 0)
                {		
						//The remaining time is (total time spent)*(total to do)/progress) - total time spent
						mRemainingTime = (float)((currentTime - mStartTime)*(Maximum - mValue)) / mValue / 10000000f;
						// Until Maximum is reached, at least one second is shown as remaining.
						mRemainingTime = Math.Max(mRemainingTime, 1);
                    mRemainingLabel.Text = string.Format(StringTable.GetString("ProgressRemainingTimeFormatString"), GetTimeStr(mRemainingTime));
                
                    if (processMessages)
                    {
                        Application.DoEvents();
                    }
                }
                mLastValue = mValue;
                mLastTime = currentTime;
            }
        }

        /// <summary>
        /// Once Value reaches Maximum the timer stops after this final refresh. Passing false keeps
        /// the timer from pumping messages.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            if (mValue == Maximum)
            {
                mTimer.Stop();
            }
            UpdateProgress(false);
        }

        private string GetTimeStr(float timeInSecond)
        {
            string timeStr;
            // Fractions are truncated and minutes are not capped: 125.7 s shows as 2:05 and 3725 s
            // as 62:05.
            int intTime = (int)timeInSecond;
            int minutes = intTime / 60;
            timeStr = (intTime % 60).ToString("D2");
            timeStr = minutes.ToString() + ":" + timeStr;
            return timeStr;
        }

        private void mCancelButton_MouseUp(object sender, MouseEventArgs e)
        {
            mIsMouseDown = false;
            // Mouse up ends the wait loop in MouseDown, then raises CancelEvent only when
            // cancelling is allowed.
            if (CancelEvent != null && CanCancel)
            {
                CancelEvent(this, new CancelEventArgs());
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        private void mCancelButton_MouseDown(object sender, MouseEventArgs e)
        {
            // Pumps messages while the button is held down; the mouse-up message is handled inside
            // this loop and clears the flag.
            while (mIsMouseDown)
            {
                Application.DoEvents();
            }
        }

        private void CommonProgressDialog_Load(object sender, EventArgs e)
        {
            mTimer.Start();
            mStartTime = DateTime.Now.Ticks;
            // CanCancel reads the button's Enabled state, so the button stays enabled only if it
            // was already enabled and a handler exists.
            if (CancelEvent != null && CanCancel)
            {
                mCancelButton.Enabled = true;
            }
            else
            {
                mCancelButton.Enabled = false;
            }
        }

        private void CommonProgressDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (mTimer != null)
            {
                // The timer is released here so that no further ticks reach a closed form.
                mTimer.Dispose();
                mTimer = null;
            }

            if (mOwnerFormsTable != null)
            {
                foreach (KeyValuePair<Form, bool> item in mOwnerFormsTable)
                {
                    // Forms that were already disabled before ShowDialog stay disabled.
                    if ((item.Key != null) && (item.Value))
                    {
                        item.Key.Enabled = true;
                    }
                }
            }
        }

        public void ShowDialog(IWin32Window owner)
        {
            ThrowHelper.CheckArgumentNull(owner, "owner");

            mOwner = owner as Form;
            // Only a Form owner causes anything to happen; any other IWin32Window leaves the
            // dialog hidden.
            if (mOwner != null)
            {
                mOwnerFormsTable = new Dictionary<Form, bool>();
                mOwnerFormsTable.Add(mOwner, mOwner.Enabled);

                //Make all parent windows which are the children of desktop window disable,
                //otherwise this dialog may be sent to the background.
                mOwner.Enabled = false;
                foreach (Form ownedForm in mOwner.OwnedForms)
                {
                    // The state is recorded before disabling, so FormClosed restores each form
                    // exactly as it was.
                    mOwnerFormsTable.Add(ownedForm, ownedForm.Enabled);
                    if (ownedForm.Enabled == true)
                    {
                        ownedForm.Enabled = false;
                    }
                }

                // Show keeps this window above its owner without blocking the caller; Update
                // paints it at once, before the caller's work begins.
                this.Show(mOwner);
                this.Update();
            }
        }

		// catch the Escape key, so that the app won't get it, CommonProgressDialog can't be closed.
		protected override bool ProcessDialogKey( Keys keyData ) {
			// Base handling still runs; returning true regardless stops the key from going any
			// further.
			base.ProcessDialogKey( keyData );
			// the true return means it has been processed, the app won't get it
			return true;
		}
    }
} // namespace LANDEFEN.UI.UILib

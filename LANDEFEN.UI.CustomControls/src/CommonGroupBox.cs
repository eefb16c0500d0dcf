using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using LANDEFEN.UI.CustomControls.Properties;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// A group box that have a combo box and a button for option.
	/// <para>CommonComboBox—Select to display different panels.</para>
	/// <para>CommonLabel—Display the Caption text of the common group box.</para>
	/// <para>CommonButton—To expand and collapse.</para>
	/// <para>The common properties and methods of the common group box are provided for developers.</para>
	/// <para>The messages transmitted by the common group box are supported for developers.</para>
    /// </summary>
	public class CommonGroupBox : GroupBox, IAutoLayoutControl
	{
		#region offset and sleeptime
		private const int kImageOffset = 2;
		private const int kTestLabelPostionXY = -100;
		private const int kSleepTime = 10;
		private const int kHeightChangeStep = 15;
		private const int kMinimumSizeAdjuster = 3;
		private const int kAllItemsY = 0;
		private const int kButtonSizeAdjuster = 2;
		private const int kHideLabelSizeAdjuster = 2;
		private const int kCommonLabelPositionAdjuster = 3;
		private const float kScaleForButtonSize = 1.0f;
		private const float kScaleForButtonPosition = 0.5f;
		private const float kScaleForLabelPosition = 0.5f;
		private const float kScaleForHideLabelPosition = 0.35f;
		private const float kScaleForHideLabelSize = 0.15f;
		#endregion
		#region fields
		private ComboBox mCommonComboBox;
		private Label mCommonLabel;
		private Button mCommonButton;
		private Label mHideLabel;
		private Label mTestLabel;
		private AutoLayoutControl mAutoLayoutControl;
		private List<Control> mControlList;
		private VisualStyleRenderer mVisualStyleRenderer;
		private bool mCollapsed;
		private int mChangedHeight;
		private int mTempHeight;
		private bool mIsActing;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor of CommonComboBox, to intialize the controls.
		/// </summary>
		public CommonGroupBox()
		{
			InitializeComponent();
		}
		#endregion

		#region Advanced properties
		private bool mShowComboBox = true;
		/// <summary>
		/// Whether show the combobox, default value is true.
		/// </summary>
		public bool ShowComboBox
		{
			get { return mShowComboBox; }
			set 
			{
				mShowComboBox = value;
				// Layout is recomputed before visibility changes because the hide label width
				// depends on which header parts are shown.
				RefreshItems();
				mCommonComboBox.Visible = value;
			}
		}

		private bool mShowButton = true;
		/// <summary>
		/// Whether show the button, default value is true.
		/// </summary>
		public bool ShowButton
		{
			get { return mShowButton; }
			set 
			{
				mShowButton = value;
				RefreshItems();
				mCommonButton.Visible = value;
			}
		}

		/// <summary>
		/// Whether is collapsed, default value is false.
		/// </summary>
		public bool Collapsed
		{
			get { return mCollapsed; }
			set 
			{
				// Collapse or expand runs only when the state actually changes; setting the
				// current value again does nothing except store it.
				if (value == true) // true
				{
					if (mCollapsed == false) // false
					{
						CollapseAll();
					}
				}

				else // false
				{
					if (mCollapsed == true) // true
					{
						ExpandAll();
					}
				}
				
				mCollapsed = value;
			}
		}
		/// <summary>
		/// Color of the label, default value is black.
		/// </summary>
		public Color LabelColor
		{
			get { return mCommonLabel.ForeColor; }
			set 
			{
				mCommonLabel.ForeColor = value;
			}
		}

		/// <summary>
		/// Height of group box after changed.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ChangedHeight
		{
			get { return mChangedHeight; }
			set
			{
				// Resizing through ChangedHeight is ignored while the box is collapsed, and an
				// equal value is also ignored.
				if (!mCollapsed)
				{
					if (value < this.Height)
					{
						// A shrink is clamped so the header row always fits; a request below combo
						// box height plus three pixels uses that minimum instead.
						if (value < mCommonComboBox.Height + kMinimumSizeAdjuster)
						{
							mChangedHeight = mCommonComboBox.Height + kMinimumSizeAdjuster;
						}
							
						else
						{
							mChangedHeight = value;
						}
						Collapse();
					}

					else if (value > this.Height)
					{
							mChangedHeight = value;
						Expand();
					}
				}
			}
		}

		/// <summary>
		/// Caption text of the group box.
		/// </summary>
		[Localizable(true)]
		public string Caption
		{
			get { return mCommonLabel.Text; }
			set
			{
				mCommonLabel.Text = value;
				RefreshItems();
				if (mCollapsed == true)
				{
					UpdateButtonImage(Resources.UpArrows);
				}

				else
				{
					UpdateButtonImage(Resources.DownArrows);
				}
			}
		}

		#endregion

		#region Public Method
		
		/// <summary>
		/// Add the panel control into commonGroupBox.
		/// </summary>
		/// <param name="value">The control that would add into commonGroupBox.</param>
		public void AddPanel(Control value)
		{
			// Unnamed panels get a generated name counting up from the current item count and skipping
			// names already in use, two digits wide, so the combo box entry and the Controls key match.
			if (value.Name == String.Empty)
			{
				int index = mCommonComboBox.Items.Count;
				while (Controls.ContainsKey(StringTable.PanelString + index.ToString("D2")))
				{
					++index;
				}
				value.Name = StringTable.PanelString + index.ToString("D2");
			}
			// Adding a panel that is already a child does not add a second combo box entry; it
			// only refreshes the layout.
			if (!Controls.Contains(value))
			{
				Controls.Add(value);
				mCommonComboBox.Items.Add(value.Name);
				// Every add resets the selection to the first panel, but ShowSelectedPanel is not
				// called here, so the z-order is left as is.
				mCommonComboBox.SelectedIndex = 0;
				mCommonComboBox.Width = GetComboBoxWidth();

				value.Dock = DockStyle.Fill;
			}

			RefreshItems();
		}

		/// <summary>
		/// Remove the control from commonGroupBox.
		/// </summary>
		/// <param name="value">The control that is to be removed from commonGroupBox.</param>
		public void RemovePanel(Control value)
		{
			if (Controls.Contains(value))
			{
				Controls.Remove(value);
				mCommonComboBox.Items.Remove(value.Name);
				// With no panels left, nothing is selected or brought to the front.
				if (mCommonComboBox.Items.Count > 0)
				{
					mCommonComboBox.SelectedIndex = 0;
					ShowSelectedPanel();
				}
				mCommonComboBox.Width = GetComboBoxWidth();
			}

			RefreshItems();
		}
		#endregion

		#region Implements IAutoLayoutControl
		/// <summary>
		/// Gets or sets a value indicating whether show or hide this control.
		/// </summary>
		public bool ShowControl
		{
			get { return mAutoLayoutControl.ShowControl; }
			set { mAutoLayoutControl.ShowControl = value; }
		}

		/// <summary>
		/// Gets or sets a composite value of LocationHintX and LocationHintY.
		/// </summary>
		public Point LocationHint
		{
			get { return mAutoLayoutControl.LocationHint; }
			set { mAutoLayoutControl.LocationHint = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating the structure's x-coordinates are relative to left or right.
		/// </summary>
		public int LocationHintX
		{
			get { return mAutoLayoutControl.LocationHintX; }
			set { mAutoLayoutControl.LocationHintX = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating the structure's y-coordinates are relative to top or bottom.
		/// </summary>
		public int LocationHintY
		{
			get { return mAutoLayoutControl.LocationHintY; }
			set { mAutoLayoutControl.LocationHintY = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating the size resizes as a composite of width and height.
		/// </summary>
		public Size SizeHint
		{
			get { return mAutoLayoutControl.SizeHint; }
			set { mAutoLayoutControl.SizeHint = value; }
		}

		/// <summary>
		/// Gets or sets the width which resizes along with the form.
		/// </summary>
		public int SizeHintWidth
		{
			get { return mAutoLayoutControl.SizeHintWidth; }
			set { mAutoLayoutControl.SizeHintWidth = value; }
		}

		/// <summary>
		/// Gets or sets the height which resizes along with the form.
		/// </summary>
		public int SizeHintHeight
		{
			get { return mAutoLayoutControl.SizeHintHeight; }
			set { mAutoLayoutControl.SizeHintHeight = value; }
		}

		/// <summary>
		/// Enables a scale method.
		/// </summary>
		public void SetFlag(AutoLayoutControlFlags flag)
		{
			mAutoLayoutControl.SetFlag(flag);
		}

		/// <summary>
		/// Disables a scale method.
		/// </summary>
		public void ClearFlag(AutoLayoutControlFlags flag)
		{
			mAutoLayoutControl.ClearFlag(flag);
		}

		/// <summary>
		/// Test whether a certain scale method is enabled.
		/// </summary>
		public bool TestFlag(AutoLayoutControlFlags flag)
		{
			return mAutoLayoutControl.TestFlag(flag);
		}

		/// <summary>
		/// Gets or sets the margin width to be kept distance from the form's left border.
		/// </summary>
		public int MarginLeft
		{
			get { return mAutoLayoutControl.MarginLeft; }
			set { mAutoLayoutControl.MarginLeft = value; }
		}

		/// <summary>
		/// Gets or sets the margin width to be kept distance from the form's right border.
		/// </summary>
		public int MarginRight
		{
			get { return mAutoLayoutControl.MarginRight; }
			set { mAutoLayoutControl.MarginRight = value; }
		}

		/// <summary>
		/// Gets or sets the margin height to be kept distance from the form's top border.
		/// </summary>
		public int MarginTop
		{
			get { return mAutoLayoutControl.MarginTop; }
			set { mAutoLayoutControl.MarginTop = value; }
		}

		/// <summary>
		/// Gets or sets the margin height to be kept distance from the form's bottom border.
		/// </summary>
		public int MarginBottom
		{
			get { return mAutoLayoutControl.MarginBottom; }
			set { mAutoLayoutControl.MarginBottom = value; }
		}
		#endregion

		#region Initialization
		/// <summary>
		/// Create and arrange the inner controls.
		/// </summary>
		private void InitializeComponent()
		{
			if (VisualStyleRenderer.IsSupported)
			{
				mVisualStyleRenderer = new VisualStyleRenderer(VisualStyleElement.Button.GroupBox.Normal.ClassName,
					                                           VisualStyleElement.Button.GroupBox.Normal.Part, 1);
			}

			mControlList = new List<Control>();
			Text = String.Empty;

			mTestLabel = new Label();
			mTestLabel.AutoSize = true;
			mTestLabel.Visible = false;
			mTestLabel.Location = new Point(kTestLabelPostionXY, kTestLabelPostionXY);

			mAutoLayoutControl = new AutoLayoutControl(this, default(AutoLayoutControlFlags), true);

			mHideLabel = new Label();

			mCommonButton = new Button();
			mCommonButton.Click += new EventHandler(CommonButtonClick);
			mCommonButton.TabStop = false;
			mCommonButton.BackgroundImageLayout = ImageLayout.Center;

			mCommonComboBox = new ComboBox();
			mCommonComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			mCommonComboBox.SelectionChangeCommitted += new EventHandler(CommonComboBoxSelectionChangeCommitted);

			mCommonLabel = new Label();
			mCommonLabel.AutoSize = true;
			mCommonLabel.ForeColor = (mVisualStyleRenderer == null) 
				? SystemColors.ControlText 
				: mVisualStyleRenderer.GetColor(ColorProperty.TextColor);

			Controls.Add(mCommonButton);
			Controls.Add(mCommonComboBox);
			Controls.Add(mCommonLabel);
			Controls.Add(mHideLabel);
			Controls.Add(mTestLabel);

			Paint += new PaintEventHandler(CommonGroupBoxPaint);

			SuspendLayout();
			ResumeLayout(false);
			RefreshItems();
		}
		#endregion

		#region Expand and Collapse method
		/// <summary>
		/// Collapse the common group box slowly.
		/// </summary>
		private void Collapse()
		{
			mIsActing = true;
			// Listeners are told before the first step, with the starting height and the target,
			// so they see the change before any layout happens.
			HeightChangingEventArgs e = new HeightChangingEventArgs(HeightChangingReason.Collapse, Height, mChangedHeight);
			OnHeightChanging(e);
			// Integer division drops the remainder; with a height of 200 and a target of 26, steps
			// = 174 / 15 = 11, and the final assignment covers the last 9 pixels.
			int steps = (Height - mChangedHeight) / kHeightChangeStep;

			while (steps-- > 0)
			{
				Height -= kHeightChangeStep;
				// The loop blocks the UI thread for about 10 ms per step; Update forces a repaint
				// so each intermediate height is drawn before the next step.
				Thread.Sleep(kSleepTime);
				Update();
			}

			// Setting the exact target after the loop makes the end height right even when the gap
			// is not a multiple of the step or is smaller than one step.
			Height = mChangedHeight;
			OnHeightChanged(EventArgs.Empty);
			mIsActing = false;
		}

		/// <summary>
		/// Expand the common group box slowly.
		/// </summary>
		private void Expand()
		{
			mIsActing = true;
			HeightChangingEventArgs e = new HeightChangingEventArgs(HeightChangingReason.Expand, Height, mChangedHeight);
			OnHeightChanging(e);
			// A gap smaller than one step gives zero steps, so the height jumps straight to the
			// target below.
			int steps = (mChangedHeight - Height) / kHeightChangeStep;

			while (steps-- > 0)
			{
				Height += kHeightChangeStep;
				Thread.Sleep(kSleepTime);
				Update();
			}

			Height = mChangedHeight;
			OnHeightChanged(EventArgs.Empty);
			mIsActing = false;
		}

		/// <summary>
		/// Collapse From change to the minimum.
		/// </summary>
		private void CollapseAll()
		{
			mIsActing = true;
			// The current height is saved so ExpandAll can return to it; a second CollapseAll
			// without an ExpandAll in between would overwrite it with the collapsed height.
			mTempHeight = Height;
			// The collapsed height keeps only the header row, the combo box height plus a few
			// pixels.
			mChangedHeight = mCommonComboBox.Height + kMinimumSizeAdjuster;
			Collapse();
			
			// Panels are hidden only after the animation, so their contents stay visible while the
			// box shrinks.
			for (int i = 0; i < mControlList.Count; ++i)
			{
				mControlList[i].Hide();
			}

			UpdateButtonImage(Resources.UpArrows);
			mIsActing = false;
		}

		/// <summary>
		/// Expand commonGroupButton from minimum to the value of the variable changed.
		/// </summary>
		private void ExpandAll()
		{
			mIsActing = true;
			// Panels are shown before growing, so their contents appear as the box opens.
			for (int i = 0; i < mControlList.Count; ++i)
			{
				mControlList[i].Show();
			}

			// This restores the height saved by the last CollapseAll; before any collapse it holds
			// zero.
			mChangedHeight = mTempHeight;
			Expand();

			UpdateButtonImage(Resources.DownArrows);
			mIsActing = false;
		}
		#endregion

		#region Event handle method
		private void CommonGroupBoxPaint(object sender, EventArgs e)
		{
			// Layout is recomputed on every paint so the header follows font and caption changes
			// made outside these setters.
			RefreshItems();
		}

		private void CommonButtonClick(object sender, EventArgs e)
		{
			// Clicks during an animation are dropped, since the loop's Update calls can let a
			// pending click reach this handler again.
			if (mIsActing == false)
			{
				if (mCollapsed == false)
				{
					CollapseAll();
					mCollapsed = true;
				}
				else if(mCollapsed == true)
				{
					ExpandAll();
					mCollapsed = false;
				}
			}
		}

        /// <summary>
        /// Update the background image of the common button.
        /// </summary>
        /// <param name="image">The image that is to be display on the common button.</param>
		private void UpdateButtonImage(Image image)
		{
			if (image == null)
			{
				return;
			}

			// The arrow is drawn inset by kImageOffset on each side; a button smaller than 2 * 2
			// pixels in either direction gets no image instead of a zero or negative bitmap size.
			if (mCommonButton.Bounds.Width - 2 * kImageOffset > 0 && mCommonButton.Bounds.Height - 2 * kImageOffset > 0)
			{
				Bitmap tempImage = new Bitmap(image, mCommonButton.Bounds.Width - 2 * kImageOffset, 
					                                   mCommonButton.Bounds.Height - 2 * kImageOffset);
			
				mCommonButton.BackgroundImage = tempImage;
			}

			else
			{
				mCommonButton.BackgroundImage = null;
			}
		}

        /// <summary>
        /// If select an item of the common combo box.
        /// </summary>
		private void CommonComboBoxSelectionChangeCommitted(object sender, EventArgs e)
		{
			OnSelectedIndexChanging();
			ShowSelectedPanel();
			OnSelectedIndexChanged();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Refresh the items position.
		/// </summary>
		private void RefreshItems()
		{
			mCommonButton.Size = GetButtonSize();
			mCommonButton.Location = GetButtonPosition();
			mCommonLabel.Location = GetLabelPosition();
			mCommonComboBox.Location = GetComboBoxPosition();
			mCommonComboBox.Width = GetComboBoxWidth();
			mHideLabel.Location = GetHideLabelPosition();
			mHideLabel.Size = GetHideLabelSize();

		}

		/// <summary>
		/// Put the selected panel to the front.
		/// </summary>
		private void ShowSelectedPanel()
		{
			// The panel is found by the combo box text, which relies on each panel's Name matching
			// its item; a renamed panel yields index -1 and the indexer throws.
			Controls[Controls.IndexOfKey(mCommonComboBox.SelectedItem.ToString())].BringToFront();
			// The header controls are brought forward after the panel so the docked, full-size
			// panel does not cover them.
			mCommonComboBox.BringToFront();
			mCommonButton.BringToFront();
			mCommonLabel.BringToFront();
		}
		#endregion

		#region Get position and size method
		/// <summary>
		/// Get the size of the button.
		/// </summary>
		/// <returns>Size of the button.</returns>
		private Size GetButtonSize()
		{
			// The button is square, its side the label height plus two; a 13 pixel label gives a
			// 15 by 15 button.
			return new Size((int)Math.Round(mCommonLabel.Size.Height * kScaleForButtonSize, 0) + kButtonSizeAdjuster,
				            (int)Math.Round(mCommonLabel.Size.Height * kScaleForButtonSize, 0) + kButtonSizeAdjuster);
		}

        /// <summary>
        /// Get the position of the button.
        /// </summary>
        /// <returns>Position of the button.</returns>
		private Point GetButtonPosition()
		{
			return new Point((int)Math.Round(mCommonLabel.Size.Height * kScaleForButtonPosition, 0),
				             (mCommonComboBox.Height - mCommonButton.Height) / 2);
		}

        /// <summary>
        /// Get the position of the label.
        /// </summary>
        /// <returns>Position of the label.</returns>
		private Point GetLabelPosition()
		{
			if (mShowButton == true)
			{
				// The label starts right after the button, so the button must be sized and placed
				// first, as RefreshItems does.
				return new Point(mCommonButton.Left + mCommonButton.Width,
					(mCommonComboBox.Height - mCommonLabel.Height - kCommonLabelPositionAdjuster) / 2);
			}

			else
			{
				return new Point((int)Math.Round(mCommonLabel.Size.Height * kScaleForLabelPosition, 0),
				             (mCommonComboBox.Height - mCommonLabel.Height - kCommonLabelPositionAdjuster) / 2);
			}
		}

        /// <summary>
        /// Get the position of the combo box.
        /// </summary>
        /// <returns>Position of the combo box.</returns>
		private Point GetComboBoxPosition()
		{
			// The combo box follows the label, so the label must be placed before this is called.
			return new Point(mCommonLabel.Left + mCommonLabel.Width, kAllItemsY);
		}

        /// <summary>
        /// Get the width of the combo box.
        /// </summary>
        /// <returns>Width of the combo box.</returns>
		private int GetComboBoxWidth()
		{
			// An invisible auto-size label measures the first item text in the combo box font;
			// with no items, a run of spaces gives a fallback width.
			mTestLabel.Font = mCommonComboBox.Font;
			if (mCommonComboBox.Items.Count != 0)
			{
				mTestLabel.Text = mCommonComboBox.Items[0].ToString();
			}

			else
			{
				mTestLabel.Text = "        ";
			}

			mTestLabel.Visible = false;
			// The combo box height is added to leave room for the drop-down arrow, which is about
			// as wide as the box is high.
			return mTestLabel.Width + mCommonComboBox.Height;
		}

        /// <summary>
        /// Get the position of the hide label.
        /// </summary>
        /// <returns>Position of the hide label.</returns>
		private Point GetHideLabelPosition()
		{
			// This Point constructor takes one int; Windows Forms reads it as a packed value, low
			// 16 bits for x and high 16 bits for y, so small values give x only and y = 0.
			return new Point((int)Math.Round(mCommonLabel.Size.Height * kScaleForHideLabelPosition, 0));
		}

        /// <summary>
        /// Get the size of the hide label.
        /// </summary>
        /// <returns>Size of the hide label.</returns>
		private Size GetHideLabelSize()
		{
			if (mShowButton == true && mShowComboBox == true)
			{
				// The width covers every visible header part plus padding from the label height; a
				// 13 pixel label gives round(1.95) = 2 per padding unit.
				return new Size(
					2 * (int)Math.Round(mCommonLabel.Size.Height * kScaleForHideLabelSize) + 
					mCommonButton.Width + mCommonLabel.Width + mCommonComboBox.Width, mCommonLabel.Height);
			}

			else if (mShowButton == true && mShowComboBox == false)
			{
				return new Size((int)Math.Round(mCommonLabel.Size.Height * kScaleForHideLabelSize) + 
					            mCommonButton.Width + mCommonLabel.Width, mCommonLabel.Height);
			}

			else if (mShowButton == false && mShowComboBox == true)
			{
				return new Size(2 * (int)Math.Round(mCommonLabel.Size.Height * kScaleForHideLabelSize) + 
					            mCommonLabel.Width + mCommonComboBox.Width, mCommonLabel.Height);
			}

			else
			{
				return new Size((int)Math.Round(mCommonLabel.Size.Height * kScaleForHideLabelSize) + 
					            mCommonLabel.Width, mCommonLabel.Height);
			}
		}
		#endregion

		/// <summary>
		/// Override the OnControlAdded method to add the control into mControlList.
		/// </summary>
		/// <param name="e">Event args,like parent, control,and so on.</param>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
            Control control = e.Control;
			// Only controls other than the built-in header controls are tracked, so collapse hides
			// panels and leaves the header visible.
			if ((control != mCommonButton) 
				&& (control != mCommonComboBox) 
				&& (control != mCommonLabel) 
				&& (control != mHideLabel) 
				&& (control != mTestLabel))
			{
				mControlList.Add(control);
			}
		}

		/// <summary>
		/// Override the OnControlRemoved method to remove the control.
		/// </summary>
		/// <param name="e">Event args,like parent, control,and so on.</param>
		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);

            Control control = e.Control;
			if (mControlList.Contains(control))
			{
				mControlList.Remove(control);
			}
		}

		#region Methods and enumerations implements Notification Tranmission
        /// <summary>
        /// Define a kind of event for height changing.
        /// </summary>
        public class HeightChangingEventArgs : EventArgs
        {
            #region Constructor
            /// <summary>
            /// Initialize a new instance of CommonGroupBox HeightChange events.
            /// </summary>
            /// <param name="reason">A CommonGroupBox.HeightChangingReason value.</param>
            /// <param name="currentHeight">A value representing the current height of CommonGroupBox.</param>
            /// <param name="targetHeight">A value representing the target height of CommonGroupBox.</param>
            public HeightChangingEventArgs(HeightChangingReason reason, int currentHeight, int targetHeight)
            {
                mReason = reason;
                mCurrentHeight = currentHeight;
                mTargetHeight = targetHeight;
            }
            #endregion

	#region Internal Variable
            private HeightChangingReason mReason;
            private int mCurrentHeight;
            private int mTargetHeight;
	#endregion

            #region API.
            /// <summary>
            /// A CommonGroupBox.HeightChangingReason value.
            /// </summary>
            public HeightChangingReason HeightChangingReason
            {
                get { return mReason; }
            }

            /// <summary>
            /// A value representing the current height of CommonGroupBox.
            /// </summary>
            public int CurrentHeight
            {
                get { return mCurrentHeight; }
            }

            /// <summary>
            /// A value representing the target height of CommonGroupBox.
            /// </summary>
            public int TargetHeight
            {
                get { return mTargetHeight; }
            }
            #endregion
        }

        /// <summary>
        /// A function waiting to receive Height Changed event.
        /// </summary>
        public delegate void HeightChangedHandler();

        /// <summary>
        /// A function waiting to receive Height Changing event.
        /// </summary>
        /// <param name="e">
        /// A CommonGroupBox.HeightChangingEventArgs argument,
        /// receiving parameters.
        /// </param>
        /// <param name="sender">
        /// The object triggering the Height Changing event.
        /// </param>
        public delegate void HeightChangingHandler(Object sender, HeightChangingEventArgs e);

		/// <summary>
		/// Define the reason enumerations of the height changing notification.
		/// </summary>
		public enum HeightChangingReason
		{
            /// <summary>
            /// Indicating CommonGroupBox going to be Collapsed.
            /// </summary>
			Collapse,
            /// <summary>
            /// Indicating CommonGroupBox going to be Expanded.
            /// </summary>
			Expand,
            /// <summary>
            /// Indicating CommonGroupBox going to be Resized.
            /// </summary>
			Resize
		}

        /// <summary>
        /// A function waiting to receive Selected Index Changed event.
        /// </summary>
        public delegate void SelectedIndexChangedHandler();

        /// <summary>
        /// A function waiting to receive Selected Index Changing event.
        /// </summary>
        public delegate void SelectedIndexChangingHandler();

		#region Internal Event
        private SelectedIndexChangedHandler mSelectedIndexChanged;
        private SelectedIndexChangingHandler mSelectedIndexChanging;
        private EventHandler mHeightChanged;
        private HeightChangingHandler mHeightChanging;
		#endregion

		#region API
        /// <summary>
        /// Send SelectedIndexChanged Notification.
        /// </summary>
        private void OnSelectedIndexChanged()
        {
            if (mSelectedIndexChanged != null)
            {
                mSelectedIndexChanged();
            }
        }

        /// <summary>
        /// Adding or Removing a SelectedIndexChanged event.
        /// </summary>
        public event SelectedIndexChangedHandler SelectedIndexChanged
        {
            // Synchronized locks on the instance while handlers are added or removed; raising the
            // events is not locked.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mSelectedIndexChanged += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mSelectedIndexChanged -= value;
            }
        }

        /// <summary>
        /// Send SelectedIndexChanging Notification.
        /// </summary>
        private void OnSelectedIndexChanging()
        {
            if (mSelectedIndexChanging != null)
            {
                mSelectedIndexChanging();
            }
        }

        /// <summary>
        /// Adding or Removing a SelectedIndexChanging event.
        /// </summary>
        public event SelectedIndexChangingHandler SelectedIndexChanging
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mSelectedIndexChanging += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mSelectedIndexChanging -= value;
            }
        }

        /// <summary>
        /// Send HeightChanged Notification.
        /// </summary>
        /// <param name="e">Notification arguments.</param>
        private void OnHeightChanged(EventArgs e)
        {
            if (mHeightChanged != null)
            {
                mHeightChanged(this, e);
            }
        }

        /// <summary>
        /// Adding or Removing a HeightChanged event.
        /// </summary>
        public event EventHandler HeightChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mHeightChanged += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mHeightChanged -= value;
            }
        }

        /// <summary>
        /// Send HeightChanging Notification.
        /// </summary>
        /// <param name="e">
        /// Notification arguments.
        /// </param>
        private void OnHeightChanging(HeightChangingEventArgs e)
        {
            if (mHeightChanging != null)
            {
                mHeightChanging(this, e);
            }
        }

        /// <summary>
        /// Adding or Removing a HeightChanging event.
        /// </summary>
        public event HeightChangingHandler HeightChanging
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mHeightChanging += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mHeightChanging -= value;
            }
        }
		#endregion
		#endregion
	}

    /// <summary>
    /// Implementation of AutoLayoutCheckBox.
    /// </summary>
    public class V12CheckBox : CheckBox, IAutoLayoutControl
    {
        #region Constructor
        /// <summary>
        /// Initialize the V12CheckBox instance.
        /// </summary>
        /// <dependency>System.Windows.Forms.CheckBox</dependency>
        public V12CheckBox()
        {
            mAutoLayoutControl = new AutoLayoutControl(this, default(AutoLayoutControlFlags), false);
        }
        #endregion

        #region Implements IAutoLayoutControl
        /// <summary>
        /// References IAutoLayoutControl.
        /// </summary>
        private AutoLayoutControl mAutoLayoutControl;

        /// <summary>
        /// Gets or sets a value indicating whether show or hide this control.
        /// </summary>
        public bool ShowControl
        {
            get { return mAutoLayoutControl.ShowControl; }
            set { mAutoLayoutControl.ShowControl = value; }
        }

        /// <summary>
        /// Gets or sets a composite value of LocationHintX and LocationHintY.
        /// </summary>
        /// <dependency>System.Drawing.Point</dependency>
        public Point LocationHint
        {
            get { return mAutoLayoutControl.LocationHint; }
            set { mAutoLayoutControl.LocationHint = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the structure's x-coordinates are relative to left or right.
        /// </summary>
        public int LocationHintX
        {
            get { return mAutoLayoutControl.LocationHintX; }
            set { mAutoLayoutControl.LocationHintX = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the structure's y-coordinates are relative to top or bottom.
        /// </summary>
        public int LocationHintY
        {
            get { return mAutoLayoutControl.LocationHintY; }
            set { mAutoLayoutControl.LocationHintY = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the size resizes as a composite of width and height.
        /// </summary>
        /// <dependency>System.Drawing.Size</dependency>
        public Size SizeHint
        {

            get { return mAutoLayoutControl.SizeHint; }
            set { mAutoLayoutControl.SizeHint = value; }
        }

        /// <summary>
        /// Gets or sets the width which resizes along with the form.
        /// </summary>
        public int SizeHintWidth
        {
            get { return mAutoLayoutControl.SizeHintWidth; }
            set { mAutoLayoutControl.SizeHintWidth = value; }
        }

        /// <summary>
        /// Gets or sets the height which resizes along with the form.
        /// </summary>
        public int SizeHintHeight
        {
            get { return mAutoLayoutControl.SizeHintHeight; }
            set { mAutoLayoutControl.SizeHintHeight = value; }
        }

        /// <summary>
        /// Enables a scale method.
        /// Scale method can also be logically "OR" masked.
        /// </summary>
        /// <remarks>AutoLayoutControl.IAutoLayoutControlFlags</remarks>
        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }

        /// <summary>
        /// Disables a scale method.
        /// </summary>
        /// <remarks>AutoLayoutControl.IAutoLayoutControlFlags</remarks>
        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        /// <summary>
        /// Test whether a certain scale method is enabled.
        /// </summary>
        /// <remarks>AutoLayoutControl.IAutoLayoutControlFlags</remarks>
        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        /// <summary>
        /// Gets or sets the margin width to be kept distance from the form's left border.
        /// </summary>
        public int MarginLeft
        {
            get { return mAutoLayoutControl.MarginLeft; }
            set { mAutoLayoutControl.MarginLeft = value; }
        }

        /// <summary>
        /// Gets or sets the margin width to be kept distance from the form's right border.
        /// </summary>
        public int MarginRight
        {
            get { return mAutoLayoutControl.MarginRight; }
            set { mAutoLayoutControl.MarginRight = value; }
        }

        /// <summary>
        /// Gets or sets the margin height to be kept distance from the form's top border.
        /// </summary>
        public int MarginTop
        {
            get { return mAutoLayoutControl.MarginTop; }
            set { mAutoLayoutControl.MarginTop = value; }
        }

        /// <summary>
        /// Gets or sets the margin height to be kept distance from the form's bottom border.
        /// </summary>
        public int MarginBottom
        {
            get { return mAutoLayoutControl.MarginBottom; }
            set { mAutoLayoutControl.MarginBottom = value; }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Treats the Space key as an input key for the V12CheckBox instance.
        /// </summary>
        /// <param name="keyData">
        /// The System.Windows.Forms.Keys value representing the keyboard code.
        /// </param>
        ///<returns>true if Space key has been Hitted; otherwise the base result.</returns>
        protected override bool IsInputKey(Keys keyData)
        {
            // Space is claimed as an input key so the check box receives it before a containing
            // form or dialog can handle it.
            if (keyData == Keys.Space)
            {
                return true;
            }

            return base.IsInputKey(keyData);
        }
        #endregion
    }

    /// <summary>
    /// Class provides exception methods for C# programming.
    /// <para>CheckArgumentNull － Methods to check whether a parameter is null.</para>
    /// <para>CheckStringNullOrEmpty － Methods to check whether a string is null or empty.</para>
    /// <para>CheckArgumentOutOfRange－Methods to check whether the parameter is out of range.</para>
    /// <para>CheckArgumentOutOfRangeT－A generic method to check whether the parameter is out of range.</para>
    /// </summary>
	public static class ThrowHelper
	{
		/// <summary>
		/// Methods to check whether a parameter is null.
		/// </summary>
        /// <param name="parameter">The object you want to check.</param>
		/// <param name="parameterName">The Object's name.</param>
		public static void CheckArgumentNull(Object parameter, string parameterName)
		{
			if (parameter == null)
			{
				// The formatted text goes in as the ParamName argument of this constructor, not as
				// the message.
				throw new ArgumentNullException(string.Format("{0} can not be null", parameterName));
			}
		}

		/// <summary>
		/// Methods to check whether a string is null or empty.
		/// </summary>
		/// <param name="parameter">The string you want to check.</param>
		/// <param name="parameterName">The string's name.</param>
		public static void CheckStringNullOrEmpty(string parameter, string parameterName)
		{
			CheckArgumentNull(parameter, parameterName);
			if (parameter == String.Empty)
			{
				throw new ArgumentException(string.Format("{0} is empty", parameterName));
			}
		}

		/// <summary>
		/// Methods to check whether the parameter is out of range.
		/// </summary>
		/// <param name="list">The list need to check.</param>
		/// <param name="index">The parameter index.</param>
		/// <param name="indexName">The index name.</param>
		public static void CheckArgumentOutOfRange(IList list, int index, string indexName)
		{
			// A null list is reported under the index name, since no separate list name is passed.
			CheckArgumentNull(list, indexName);
			if (index < 0 || index >= list.Count)
			{
				throw new ArgumentOutOfRangeException(string.Format("{0} argument out of range", indexName));
			}
		}

		/// <summary>
		/// Methods to check whether the parameter is out of range.
		/// </summary>
		/// <typeparam name="T">Generic type template.</typeparam>
		/// <param name="list">The list need to check.</param>
		/// <param name="index">The parameter index.</param>
		/// <param name="indexName">The index name.</param>
        public static void CheckArgumentOutOfRangeT<T>(IList<T> list, int index, string indexName)
        {
            CheckArgumentNull(list, indexName);
            if (index < 0 || index >= list.Count)
            {
                throw new ArgumentOutOfRangeException(string.Format("{0} argument out of range", indexName));
            }
        }
	}
}

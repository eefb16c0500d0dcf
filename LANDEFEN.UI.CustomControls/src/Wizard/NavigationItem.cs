/*
 * Draws one entry of a NavigationList: a title strip TitleHeight pixels high and, below it, an
 * optional content control shown only while the parent's AllOpened is true. Selection, rollover
 * and the open state live in the parent, so most members read or write mParent. Painting layers
 * the rollover fill, selection fill, title text, focus outline and separator in that order. Pens,
 * brushes, font and format come from the parent, while the rounded paths, gradient brush and title
 * rectangle are built lazily here and dropped on resize. Mouse input counts only inside the title
 * rectangle, and Up/Down move the parent's selection.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls.Wizard
{
	internal class NavigationItem : UserControl
	{
		#region Constructor
		
		public NavigationItem()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			SetStyle(ControlStyles.Selectable, false);
			// The whole item is repainted on resize, with double-buffered painting done only in
			// WM_PAINT.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		}

		#endregion

		#region Public Property

		public string Title
		{
			get { return mTitle; }
			set
			{
				mTitle = value;
			}
		}

		/// <summary>
		/// Assigning replaces the current control: the old one is removed and its handlers detached
		/// without being disposed. A null value leaves the item with no content.
		/// </summary>
		public Control ContentControl
		{
			get { return mContentControl; }
			set
			{
				RemoveContentControl();
				if (value == null)
				{
					return;
				}

				mContentControl = value;
				AddContentControl();
			}
		}

		public string ToolTipText
		{
			get { return mToolTipText; }
			set { mToolTipText = value; }
		}

		#endregion

		#region Event Handler

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// Clicks outside the title rectangle, such as in the padding or on the content area,
			// do not change the selection here.
			SetSelectedItem(e.X, e.Y);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			SetRolloveredItem(e.X, e.Y);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// MouseDown is raised only for presses inside the title rectangle, so listeners never
			// see presses elsewhere on the item.
			if (HitTest(e.X, e.Y))
			{
				base.OnMouseDown(e);
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
            // Requires ParentList to be set.
            mParent.RolloveredItem = null;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// The cached title rectangle, paths and gradient brush all depend on Width, so they
			// are cleared here and rebuilt on the next paint.
			base.OnSizeChanged(e);

			// 重置TitleRect
			mTitleRect = Rectangle.Empty;

			// 重置SelectedPath
			DisposeSelectedPath();

			DisposeFocusedPath();

			// 重置SelectedBrush
			DisposeSelectedBrush();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Without a parent, the Selected, Rollovered and AllOpened checks below cannot be
			// made, so nothing beyond the base painting is drawn.
			if (mParent == null)
			{
				return;
			}

			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

			// The call order is the z-order. Fills go under the text, and the focus outline sits
			// inside the selection outline because FocusedPath is inset one pixel further.
			DrawRolloveredRect(e);
			DrawSelectedRect(e);
			DrawText(e);
			DrawFocusedRect(e);
			DrawSeparator(e);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			Keys key = keyData;
			switch (key)
			{
				case Keys.Up:
					OnUpKeyDown();
					return true;

				case Keys.Down:
					OnDownKeyDown();
					return true;

				// Right, like every other key, goes to the default dialog-key handling; only Up
				// and Down are consumed.
				case Keys.Right:
				default:
					return base.ProcessDialogKey(keyData);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// The focus outline is drawn only while focused, so focus changes need a repaint.
			this.Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			this.Invalidate();
		}

		#endregion

		#region Internal Property

		internal NavigationList ParentList
		{
			get { return mParent; }
			set { mParent = value; }
		}

		internal Pen SelectedPen
		{
			get { return mSelectedPen; }
			set { mSelectedPen = value; }
		}

		internal Brush RolloveredBrush
		{
			get { return mRolloveredBrush; }
			set { mRolloveredBrush = value; }
		}

		internal Pen RolloveredPen
		{
			get { return mRolloveredPen; }
			set { mRolloveredPen = value; }
		}

		internal Font TitleTextFont
		{
			get { return mTitleTextFont; }
			set { mTitleTextFont = value; }
		}

		internal Brush TitleTextBrush
		{
			get { return mTitleTextBrush; }
			set { mTitleTextBrush = value; }
		}

		internal StringFormat TitleTextFormat
		{
			get { return mTitleTextFormat; }
			set { mTitleTextFormat = value; }
		}

		internal Pen SeparatorPen
		{
			get { return mSeparatorPen; }
			set { mSeparatorPen = value; }
		}

		internal Pen FocusedPen
		{
			get { return mFocusedPen; }
			set { mFocusedPen = value; }
		}

		internal int TitleHeight
		{
			get { return mTitleHeight; }
			set
			{
				mTitleHeight = value;
				UpdateHeight();
			}
		}

		#endregion

		#region Internal Function

		/// <summary>
		/// Sums the heights of the items before this one in the parent's list. Example: heights 27,
		/// 80 and 27 give the third item an offset of 107; an item not in the list gets the total
		/// of all heights.
		/// </summary>
		internal int ComputeYOffset()
		{
			int height = 0;
			foreach (NavigationItem item in mParent.Items)
			{
				if (this == item)
				{
					break;
				}

				height += item.Height;
			}

			return height;
		}

		/// <summary>
		/// Shows or hides the content, then recomputes the height from the parent's AllOpened state
		/// rather than from the argument.
		/// </summary>
		internal void SetOpenedStatus(bool opened)
		{
			if (mContentControl != null)
			{
				mContentControl.Visible = opened;
			}
			UpdateHeight();
		}

		#endregion

		#region Private Property

		bool Selected
		{
			get { return mParent.SelectedItem == this; }
		}

		bool Rollovered
		{
			get { return mParent.RolloveredItem == this; }
		}

		/// <summary>
		/// Cached, with Rectangle.Empty marking it as stale. It spans the full width starting at
		/// Padding.Top, so the bottom padding and the content lie below it.
		/// </summary>
		Rectangle TitleRect
		{
			get
			{
				if (mTitleRect.IsEmpty)
				{
                    mTitleRect = new Rectangle(0, Padding.Top, Width, mTitleHeight);
				}

				return mTitleRect;
			}
		}

		GraphicsPath SelectedPath
		{
			get
			{
				if (mSelectedPath == null)
				{
                    // Inset one pixel on each side so the outline pen stays inside the title
                    // strip; the rollover drawing uses this same path.
                    Rectangle roundRect = new Rectangle(TitleRect.Left + 1, TitleRect.Top + 1, TitleRect.Width - 2, TitleRect.Height - 2);
					mSelectedPath = GraphicsHelper.CreateRoundRectangle(roundRect, kRadius);
				}
				return mSelectedPath;
			}
		}

		Brush SelectedBrush
		{
			get
			{
				if (mSelectedBrush == null)
				{
                    ColorBlend selectionColorBlend = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;
                    Rectangle rect = new Rectangle(TitleRect.Left + 1, TitleRect.Top + 1, TitleRect.Width - 2, TitleRect.Height - 2);
                    // The two white end colors are replaced by the InterpolationColors blend, and
                    // the 90-degree angle runs the gradient from top to bottom.
                    LinearGradientBrush linearGradientBrush = new LinearGradientBrush(rect, Color.White, Color.White, 90);
				    linearGradientBrush.InterpolationColors = selectionColorBlend;

					mSelectedBrush = linearGradientBrush;
				}
				return mSelectedBrush;
			}
		}

		GraphicsPath FocusedPath
		{
			get
			{
				if (mFocusedPath == null)
				{
                    // Inset two pixels, one pixel inside the selection outline.
                    Rectangle roundRect = new Rectangle(TitleRect.Left + 2, TitleRect.Top + 2, TitleRect.Width - 4, TitleRect.Height - 4);
					mFocusedPath = GraphicsHelper.CreateRoundRectangle(roundRect, kRadius);
				}

				return mFocusedPath;
			}
		}

		bool Opened
		{
			get { return mParent.AllOpened; }
		}

		#endregion

		#region Private Function

		/// <summary>
		/// Returns this item when it is first in the list, so pressing Up on the first item keeps
		/// the selection.
		/// </summary>
		NavigationItem GetForeItem()
		{
			NavigationItem ret = this;
			int index = mParent.Items.IndexOf(this);
			if (index > 0)
			{
				ret = mParent.Items[index - 1];
			}

			return ret;
		}

		/// <summary>
		/// Returns this item when it is last in the list, so pressing Down on the last item keeps
		/// the selection.
		/// </summary>
		NavigationItem GetNextItem()
		{
			NavigationItem ret = this;
			int index = mParent.Items.IndexOf(this);
			if (index < mParent.Items.Count - 1)
			{
				ret = mParent.Items[index + 1];
			}

			return ret;
		}

		void DisposeSelectedPath()
		{
			if (mSelectedPath != null)
			{
				mSelectedPath.Dispose();
				mSelectedPath = null;
			}
		}

		void DisposeFocusedPath()
		{
			if (mFocusedPath != null)
			{
				mFocusedPath.Dispose();
				mFocusedPath = null;
			}
		}

		void DisposeSelectedBrush()
		{
			if (mSelectedBrush != null)
			{
				mSelectedBrush.Dispose();
				mSelectedBrush = null;
			}
		}

		void DrawText(PaintEventArgs e)
		{
			// Nothing is drawn unless a title, font, brush and format are all present.
			if (string.IsNullOrEmpty(Title) ||
				TitleTextFont == null ||
				TitleTextBrush == null ||
				mTitleTextFormat == null)
			{
				return;
			}

			// Text is measured against the title width minus the horizontal padding, then centred
			// vertically. Example: a 27-pixel title and a 15-pixel-high string give a top of 13 -
			// 7.5 = 5.5, since TitleRect.Height / 2 is integer division.
			SizeF layoutSize = new SizeF(TitleRect.Width - this.Padding.Left - this.Padding.Right, TitleRect.Height);
			SizeF stringSize = e.Graphics.MeasureString(Title, TitleTextFont, layoutSize, mTitleTextFormat);
            RectangleF layoutRect = new RectangleF(TitleRect.Left + Padding.Left,
                    TitleRect.Top + TitleRect.Height / 2 - stringSize.Height / 2, stringSize.Width, stringSize.Height);

            e.Graphics.DrawString(Title, TitleTextFont, TitleTextBrush, layoutRect, mTitleTextFormat);
		}

		void DrawSelectedRect(PaintEventArgs e)
		{
			// Only the parent's SelectedItem gets the selection fill, and only when the brush, pen
			// and path are all available.
			if (!Selected)
			{
				return;
			}
			if (SelectedBrush == null ||
				SelectedPen == null ||
				SelectedPath == null)
			{
				return;
			}

			e.Graphics.FillPath(SelectedBrush, SelectedPath);
			e.Graphics.DrawPath(SelectedPen, SelectedPath);
		}

		void DrawRolloveredRect(PaintEventArgs e)
		{
			if (!Rollovered)
			{
				return;
			}
			if (RolloveredBrush == null ||
				RolloveredPen == null ||
				SelectedPath == null)
			{
				return;
			}

			e.Graphics.FillPath(RolloveredBrush, SelectedPath);
			e.Graphics.DrawPath(RolloveredPen, SelectedPath);
		}

		void DrawFocusedRect(PaintEventArgs e)
		{
			// The focus outline marks keyboard focus on the selected item only.
			if (!Focused || !Selected)
			{
				return;
			}

			if (FocusedPen == null ||
				FocusedPath == null)
			{
				return;
			}

			e.Graphics.DrawPath(FocusedPen, FocusedPath);
		}

		void DrawSeparator(PaintEventArgs e)
		{
			// Separators appear only while the list is opened, drawn along the last pixel row
			// between the left and right padding.
			if (!mParent.AllOpened)
			{
				return;
			}

			if (SeparatorPen == null)
			{
				return;
			}

            Point left = new Point(Padding.Left, Height - 1);
			Point right = new Point(this.Width - this.Padding.Right, Height - 1);
			e.Graphics.DrawLine(SeparatorPen, left, right);
		}

		void AddContentControl()
		{
			if (mContentControl != null)
			{
				// Layout is suspended while the control is placed below the title and stretched to
				// the padded width; it is resumed without an immediate layout pass.
				this.SuspendLayout();

				Controls.Add(mContentControl);
				mContentControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                mContentControl.Location = new Point(Padding.Left, TitleRect.Bottom);
				mContentControl.TabStop = false;
                mContentControl.Width = Width - Padding.Left - Padding.Right;

				if (mParent != null)
				{
					// Before the item is attached to a list the open state cannot be read, so the
					// content keeps its current visibility until SetOpenedStatus is called.
					SetOpenedStatus(Opened);
				}
				UpdateHeight();

				// Height then follows the content's size changes, and a click on the content
				// selects this item.
				mContentControl.SizeChanged += ContentControlSizeChanged;
				mContentControl.MouseClick += ContentControlMouseClick;

				this.ResumeLayout(false);
			}
		}

		void UpdateHeight()
		{
            // Example: a 27-pixel title with 2 pixels of padding top and bottom gives 31 when
            // closed, or 131 with a 100-pixel content control in an opened list.
            int height = mTitleHeight + Padding.Top + Padding.Bottom;

			if (mParent != null && Opened)
			{
				if (mContentControl != null)
				{
					height += mContentControl.Height;
				}
			}

			if(this.Height != height)
			{
				this.Height = height;
			}
		}

		void RemoveContentControl()
		{
			if (mContentControl != null)
			{
				this.SuspendLayout();

				RemoveContentControlCore();

				UpdateHeight();
				this.ResumeLayout(false);
				this.PerformLayout();
			}
		}

		void RemoveContentControlCore()
		{
			if (mContentControl == null)
			{
				return;
			}

			// Handlers are detached so the removed control no longer resizes or selects this item.
			Controls.Remove(mContentControl);
			mContentControl.SizeChanged -= ContentControlSizeChanged;
			mContentControl.MouseClick -= ContentControlMouseClick;
			mContentControl = null;
		}

		void ContentControlSizeChanged(object sender, EventArgs e)
		{
			UpdateHeight();
		}

		void SetSelectedItem(int x, int y)
		{
			if (HitTest(x, y))
			{
				SetSelectedItem(this);
			}
		}

		void SetRolloveredItem(int x, int y)
		{
			if (HitTest(x, y))
			{
                mParent.RolloveredItem = this;
				return;
			}

            mParent.RolloveredItem = null;
		}

		bool HitTest(int x, int y)
		{
			return TitleRect.Contains(x, y);
		}

		/// <summary>
		/// Moves from the parent's current selection, not from this item.
		/// </summary>
		void OnUpKeyDown()
		{
			if (mParent.SelectedItem != null)
			{
				SetSelectedItem(mParent.SelectedItem.GetForeItem());
			}
		}

		void OnDownKeyDown()
		{
			if (mParent.SelectedItem != null)
			{
				SetSelectedItem(mParent.SelectedItem.GetNextItem());
			}
		}

		void ContentControlMouseClick(object sender, MouseEventArgs e)
		{
			SetSelectedItem(this);
		}

		void SetSelectedItem(NavigationItem item)
		{
			// Disabled items are skipped, and the newly selected item takes focus so it receives
			// the next Up/Down key.
			if (item.Enabled)
			{
				mParent.SelectedItem = item;
				mParent.SelectedItem.Focus();
			}
		}

		#endregion

		#region Override

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeSelectedPath();
				DisposeFocusedPath();
				DisposeSelectedBrush();
				// The content is taken out of Controls before base.Dispose, which disposes child
				// controls, so it is not disposed with the item.
				RemoveContentControlCore();

				mParent = null;

				if (mToolTip != null)
				{
					mToolTip.Dispose();
				}

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Initialize

		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigationItem));
			this.SuspendLayout();
			// 
			// NavigationItem
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "NavigationItem";
			this.ResumeLayout(false);
		}

		#endregion

		#region Private Member
		
		private Brush mSelectedBrush;
		/// <summary>
		/// The pens, brushes, font and format from here to mTitleTextFormat are assigned from
		/// outside and are not disposed by the item.
		/// </summary>
		private Pen mSelectedPen;
		private Brush mRolloveredBrush;
		private Pen mRolloveredPen;
		private Font mTitleTextFont;
		private Brush mTitleTextBrush;
		private Pen mSeparatorPen;
		private Pen mFocusedPen;
		private StringFormat mTitleTextFormat;
		Rectangle mTitleRect = Rectangle.Empty;
		/// <summary>
		/// Title strip height in pixels until TitleHeight is set.
		/// </summary>
		int mTitleHeight = 27;
		string mTitle;
		GraphicsPath mSelectedPath;
		GraphicsPath mFocusedPath;
		Control mContentControl;
		NavigationList mParent;
		ToolTip mToolTip;
		string mToolTipText;

        /// <summary>
        /// Corner radius of the selection and focus outlines.
        /// </summary>
        const int kRadius = 1;
		IContainer components = null;

		#endregion
	}
}

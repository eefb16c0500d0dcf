/*
 * Provides an abstract combo-box-like control: a TextBoxWithButton whose button, or a left click
 * on the control, toggles a ToolStripDropDown that hosts whatever control a subclass assigns to
 * DropDownControl. The assigned control is wrapped in a ToolStripControlHost. Its size is
 * recomputed from ContentSize, DropDownWidth, DropDownHeight and DropDownAutoSize when it is
 * assigned and each time the drop-down opens, and its own SizeChanged then resizes the drop-down
 * to match. The private mShowDropDown flag records whether the popup is believed open, and the
 * toggle, the close handler and the mouse handlers all share it. Subclasses supply SelectedIndex
 * and SelectedItem and raise the selection events through the protected On methods.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace LANDEFEN.UI.CustomControls
{
    public abstract class ACustomComboBox : TextBoxWithButton
    {
        #region Events

        public event EventHandler DropDown;
        public event EventHandler DropDownClosed;
        
        #endregion //Events

        #region Data Members

        /// <summary>
        /// When true the popup opens just below the control's bottom-left corner; when false it
        /// opens at DropDownLocation.
        /// </summary>
        bool mDropDownInDefaultLocation = true;
        Point mDropDownLocation = Point.Empty;
        /// <summary>
        /// These two are upper bounds for the content size when DropDownAutoSize is on, and the
        /// exact size otherwise; see UpdateDropDownSize.
        /// </summary>
        int mDropDownHeight = 100;
        int mDropDownWidth = 100;
        /// <summary>
        /// Desired content size, read only by UpdateDropDownSize, which may shrink it to the
        /// drop-down limits.
        /// </summary>
        Size mContentSize = new Size(100, 100);

        ToolStripDropDown mDropDown;
        /// <summary>
        /// True while the popup is considered open. AdjustDropDown decides between opening and
        /// closing on this flag, so it must stay in step with the real popup state.
        /// </summary>
        bool mShowDropDown = false;
        bool mDropDownAutoSize = false;

        /// <summary>
        /// Never shown; it is kept only so that PreferredHeight gives this control the height of a
        /// standard DropDownList combo box for the same font.
        /// </summary>
        ComboBox mDummyComboBox;

        #endregion //Data Members

        public bool DropDownInDefaultLocation
        {
            get
            {
                return mDropDownInDefaultLocation;
            }

            set
            {
                mDropDownInDefaultLocation = value;
            }
        }

        /// <summary>
        /// Used only when DropDownInDefaultLocation is false. It is passed straight to
        /// ToolStripDropDown.Show, so it is a screen point, not a client point.
        /// </summary>
        public Point DropDownLocation
        {
            get
            {
                return mDropDownLocation;
            }

            set
            {
                mDropDownLocation = value;
            }
        }

        /// <summary>
        /// The setter only stores the value and does not resize an open popup; it takes effect at
        /// the next opening or content assignment.
        /// </summary>
        public int DropDownWidth
        {
            get
            {
                return mDropDownWidth;
            }

            set
            {
                if (mDropDownWidth != value)
                {
                    mDropDownWidth = value;
                }
            }
        }

        public int DropDownHeight
        {
            get
            {
                return mDropDownHeight;
            }

            set
            {
                if (mDropDownHeight != value)
                {
                    mDropDownHeight = value;
                }
            }
        }

        public bool DropDownAutoSize
        {
            get
            {
                return mDropDownAutoSize;
            }

            set
            {
                mDropDownAutoSize = value;
            }
        }

        public Size ContentSize
        {
            get
            {
                return mContentSize;
            }

            set
            {
                mContentSize = value;
            }
        }

        public abstract int SelectedIndex
        {
            get;
            set;
        }

        public abstract object SelectedItem
        {
            get;
            set;
        }

        Control mDropDownContent;
        protected Control DropDownControl
        {
            get
            {
                return mDropDownContent;
            }

            set
            {
                if (mDropDownContent != value)
                {
                    // The old content is unhooked first, so a control that has been replaced no
                    // longer resizes this drop-down.
                    if (mDropDownContent != null)
                    {
                        mDropDownContent.SizeChanged -= DropDownContentSizeChanged;
                    }

                    mDropDownContent = value;
                    // mDropDownContent is assigned before this call because UpdateDropDownSize
                    // reads DropDownControl. The SizeChanged hook is attached afterwards, so this
                    // first sizing does not feed back into DropDownContentSizeChanged.
                    UpdateDropDownContainer(mDropDownContent);

                    if (mDropDownContent != null)
                    {
                        mDropDownContent.SizeChanged += DropDownContentSizeChanged;
                    }
                }
            }
        }

        public ACustomComboBox()
        {

            // Lets the control receive focus.
            SetStyle(ControlStyles.Selectable, true);

            AutoScaleMode = AutoScaleMode.None;
            AutoSize = false;
            BackColor = Color.White;

            // The button half of TextBoxWithButton toggles the popup through the same path as a
            // click on the control itself.
            ButtonDown += ButtonTextBoxButtonDown;

            mDummyComboBox = new ComboBox();
            mDummyComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            mDummyComboBox.DrawMode = DrawMode.OwnerDrawFixed;

            mDummyComboBox.FormattingEnabled = true;

            mDummyComboBox.Font = this.Font;

            // The popup has AutoSize off, so its Size must be set explicitly, which
            // DropDownContentSizeChanged does.
            mDropDown = new ToolStripDropDown();
            mDropDown.Font = CustomControlDefaults.DefaultUIFont;
            mDropDown.Padding = new Padding(0, 0, 0, 0);
            mDropDown.RenderMode = ToolStripRenderMode.System;
            mDropDown.AutoSize = false;
            mDropDown.Width = this.Width;
            mDropDown.DropShadowEnabled = false;
            mDropDown.LayoutStyle = ToolStripLayoutStyle.Flow;
            // Opening resizes the content before it is displayed. Closed keeps mShowDropDown
            // consistent when the popup closes on its own, for example on a click elsewhere.
            mDropDown.Opening += CustomDropDownOpening;
            mDropDown.Closed += CustomDropDownClosed;
        }

        /// <summary>
        /// Keeps the popup exactly the size of its content whenever the content is resized,
        /// including the resize that UpdateDropDownSize makes on each opening.
        /// </summary>
        private void DropDownContentSizeChanged(object sender, EventArgs e)
        {
            mDropDown.Size = mDropDownContent.Size;
        }

        #region Item Combobox Delegation
        public event EventHandler SelectedIndexChanged;
        #endregion Item Combobox Delegation

        protected virtual void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectionChangeCommitted;
        protected virtual void OnSelectionChangeCommitted()
        {
            if (SelectionChangeCommitted != null)
            {
                SelectionChangeCommitted(this, EventArgs.Empty);
            }
        }

        #region Override
        /// <summary>
        /// Any Height set before the handle exists is replaced here by the hidden combo box's
        /// preferred height.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.Height = mDummyComboBox.PreferredHeight;
        }

        /// <summary>
        /// The font is copied first so that PreferredHeight is measured with the new font.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            mDummyComboBox.Font = this.Font;
            this.Height = mDummyComboBox.PreferredHeight;
        }

        /// <summary>
        /// Unhooks the four handlers this class attached before disposing the popup and the hidden
        /// combo box. Both fields are set to null so a second Dispose skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ButtonDown -= ButtonTextBoxButtonDown;
                if (mDropDownContent != null)
                {
                    mDropDownContent.SizeChanged -= DropDownContentSizeChanged;
                }
                if (mDropDown != null)
                {
                    mDropDown.Opening -= CustomDropDownOpening;
                    mDropDown.Closed -= CustomDropDownClosed;
                    mDropDown.Dispose();
                    mDropDown = null;
                }
                if (mDummyComboBox != null)
                {
                    mDummyComboBox.Dispose();
                    mDummyComboBox = null;
                }
            }
            base.Dispose(disposing);
        }
        #endregion Override

        #region Implement DropDown

        /// <summary>
        /// Lets subclasses close the popup, for example after an item is picked; clearing the flag
        /// makes the next click open it again.
        /// </summary>
        protected void CloseDropDown()
        {
            mDropDown.Hide();
            mShowDropDown = false;
        }

        /// <summary>
        /// OnDropDown is raised before the size is computed, so DropDown handlers can change
        /// ContentSize or the limits and have them applied to this opening.
        /// </summary>
        private void CustomDropDownOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OnDropDown();
            UpdateDropDownSize();
        }

        /// <summary>
        /// If the popup closes because of a click on this control, the flag stays true. The same
        /// click then reaches OnMouseDown or ButtonDown, where AdjustDropDown sees true and only
        /// clears the flag instead of reopening. A close caused anywhere else clears the flag, so
        /// the next click opens the popup.
        /// </summary>
        private void CustomDropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (!this.ClientRectangle.Contains(PointToClient(Cursor.Position)))
            {
                mShowDropDown = false;
            }
            OnDropDownClosed();
        }

        /// <summary>
        /// With DropDownAutoSize the content size is capped by the limits; for example ContentSize
        /// 150x60 with limits 100x100 gives 100x60. Without it the limits are used as they are,
        /// giving 100x100. Setting the content's Size then raises DropDownContentSizeChanged, which
        /// resizes the popup.
        /// </summary>
        private void UpdateDropDownSize()
        {
            int height = mContentSize.Height;
            int width = mContentSize.Width;

            if (mDropDownAutoSize)
            {
                height = height > mDropDownHeight ? mDropDownHeight : height;
                width = width > mDropDownWidth ? mDropDownWidth : width;
            }
            else
            {
                height = mDropDownHeight;
                width = mDropDownWidth;
            }

            if(DropDownControl != null)
            {
                DropDownControl.Size = new Size(width, height);
            }
        }


        #endregion //Implement DropDown

        private void ButtonTextBoxButtonDown(object sender, MouseEventArgs e)
        {
            // Only the left button toggles the popup from the button half.
            if (e.Button == MouseButtons.Left)
            {
                AdjustDropDown();
            }
        }

        /// <summary>
        /// Clears any previous host, so the popup holds only the current content, docked to fill it
        /// with no margin, or nothing when content is null.
        /// </summary>
        private void UpdateDropDownContainer(Control content)
        {
            if (mDropDown.Items.Count != 0)
            {
                mDropDown.Items.Clear();
            }

            if (content != null)
            {
                content.Dock = DockStyle.Fill;
                ToolStripControlHost toolStripControl = new ToolStripControlHost(content);
                toolStripControl.AutoSize = false;
                toolStripControl.Margin = new Padding(0, 0, 0, 0);
                mDropDown.Items.Add(toolStripControl);
            }

            UpdateDropDownSize();
        }

        /// <summary>
        /// Toggles the popup. The default position PointToScreen(0, Height) is the screen point
        /// under the control's bottom-left corner; for example, a control at screen (200, 300) with
        /// Height 21 opens at (200, 321).
        /// </summary>
        private void AdjustDropDown()
        {
            if (mShowDropDown)
            {
                mDropDown.Hide();
                mShowDropDown = false;
            }
            else
            {
                Point p = mDropDownInDefaultLocation ?
                    PointToScreen(new Point(0, Height)) : mDropDownLocation;
                mDropDown.Show(p);
                // Focus moves into the content so keyboard input goes to it while the popup is
                // open.
                DropDownControl.Focus();
                mShowDropDown = true;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                AdjustDropDown();
            }

            // A right click only clears the flag, so the next left click opens the popup rather
            // than closing it.
            if (e.Button == MouseButtons.Right)
            {
                mShowDropDown = false;
            }
        }

        protected virtual void OnDropDown()
        {
            if(DropDown != null)
            {
                DropDown(this,EventArgs.Empty);
            }
        }

        protected virtual void OnDropDownClosed()
        {
            if (DropDownClosed != null)
            {
                DropDownClosed(this, EventArgs.Empty);
            }
        }
    }
}

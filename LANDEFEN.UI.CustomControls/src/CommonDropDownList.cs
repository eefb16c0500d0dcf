/*
 * Builds a combo-style control from three parts: a preview panel, a painted drop-down button, and
 * a borderless top-level form that hosts a pluggable list control. Below it is the item collection
 * that tracks a selected index. Any change to the collection reloads the items into the
 * IDropDownList, and an index the list accepts is written back into the collection's selection,
 * whose change repaints the preview. A left mouse-down on the control, the preview or the button
 * toggles the popup, which is sized from item height and count and placed on screen beside the
 * control. The constructor must create the collection and the default list before
 * InitializeComponent, because building the popup reads both.
 */
namespace LANDEFEN.UI.CustomControls
{
    #region library

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    #endregion
    
    /// <summary>
    /// A DropDownList class to show a list of items and provide preview for the selected one
    /// </summary>
    public class CommonDropDownList : System.Windows.Forms.UserControl
    {
        #region constants

        /// <summary>
        /// One-pixel margin on every side between the control's edge and its children; DrawFrame
        /// paints its border in this ring, so the preview box and button never cover it.
        /// </summary>
        private const int kPadding = 1;
        /// <summary>
        /// Upper bound for the list box item height, which otherwise follows the preview box
        /// height; a preview taller than 255 pixels gives rows exactly 255 pixels tall.
        /// </summary>
        private const int kMaxListBoxItemHeight = 255;

        #endregion

        #region attirbutes

        /// <summary>
        /// Keys into the inherited Events list for the preview-color and drop-down-state events, so
        /// those handlers live there instead of in delegate fields.
        /// </summary>
        private static readonly object msPreviewBoxColorChangedEvent = new object();
        private static readonly object msIsDropDownChangedEvent = new object();
        /// <summary>
        /// Backing delegates for PreDropDown and PreviewBoxDoubleClick; null until a handler is
        /// added.
        /// </summary>
        private EventHandler mPreDrpDn;
        private EventHandler mPreviewDblClk;
        private PreviewBoxPanel mPreviewBox;
        private Button mDropDownButton;
        /// <summary>
        /// Borderless top-level form that pops up below or above the control and hosts
        /// mDropDownBox; SetDropDownList replaces it.
        /// </summary>
        private Form mDropDownListForm;
        /// <summary>
        /// The default list, used until SetDropDownList supplies another IDropDownList.
        /// </summary>
        private CommonDropDownListBox mCommonDropDownListBox;
        /// <summary>
        /// True while the popup counts as open; DrawFrame and ClearDrawFrame do nothing while it is
        /// set.
        /// </summary>
        private bool mIsDropDown;
        /// <summary>
        /// Width and height limits for the popup. The width is overwritten with this control's
        /// width in WidthConsistent mode; the height caps the list and decides whether a scroll bar
        /// is counted.
        /// </summary>
        private int mDropDownListFormMaxWidth = 100;
        private int mDropDownListFormMaxHeight = 100;
        /// <summary>
        /// Three corners of the arrow on the drop-down button, recomputed by SetDropDownListLayout
        /// and filled by the button's paint handler.
        /// </summary>
        private Point[] mButtonTrianglePoints;
        private GraphicsPath mButtonTrianglePath;
        private DropDownListItemCollection mListItems;
        /// <summary>
        /// Selected index recorded when the popup was last opened; the preview paint passes it as
        /// the item index.
        /// </summary>
        private int mLastSelectedIndex;
        private float mPreviewBoxPercentage;
        private Color mFrameColor = Color.LightBlue;
        /// <summary>
        /// The pluggable list that shows items in the popup and reports the index the user accepts
        /// through AcceptedIndexChanged.
        /// </summary>
        private IDropDownList mList;
        /// <summary>
        /// The control returned by mList.GetControl(), docked inside the popup form.
        /// </summary>
        private Control mDropDownBox;
        private DropDownAlignment mDropDownAlign;
        
        #endregion

        #region construction
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CommonDropDownList()
        {
            mIsDropDown = false;

            // The collection is created and hooked first because InitializeComponent reloads its
            // items into the list. A list change reloads the items and re-lays out the popup; a
            // selection change repaints the preview.
            mListItems = new DropDownListItemCollection();
            mListItems.ListChanged += new EventHandler(ListItemsListChangedHandler);
            mListItems.SelectedIndexChanged += new EventHandler(ListItemsSelectedIndexChangedHandler);

            mCommonDropDownListBox = new CommonDropDownListBox();

            // register control events
            this.SizeChanged += new EventHandler(CommonDropDownListSizeChangedHandler);

            // set default drop down list
            mList = mCommonDropDownListBox;
            // An index accepted in the list is copied into the collection's SelectedIndex, which
            // then raises SelectedIndexChanged and repaints the preview.
            mList.AcceptedIndexChanged += new EventHandler(AcceptedIndexChangedHandler);

            // Must follow the lines above: building the popup calls mList.GetControl() and
            // iterates mListItems.
            InitializeComponent();
            
            AutoScaleMode = AutoScaleMode.Dpi;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Swaps the list shown in the popup. The old form is disposed, the accepted-index handler
        /// moves from the old list to the new one, and a new form is built around the new list's
        /// control and filled with the current items.
        /// </summary>
        public void SetDropDownList(IDropDownList list)
        {
            // Disposing the form also disposes the controls it contains, including the old list's
            // control.
            mDropDownListForm.Dispose();

            // The new form starts hidden, so the state is reset to closed.
            mIsDropDown = false;

            // The handler is moved before the new form is built, so items reloaded into the new
            // list already report back here.
            mList.AcceptedIndexChanged -= AcceptedIndexChangedHandler;
            mList = list;
            mList.AcceptedIndexChanged += AcceptedIndexChangedHandler;

            InitializeDropDownListForm();
        }

        /// <summary>
        /// Raised just before the popup is shown, after its layout and accepted index are set, so
        /// handlers can still adjust the list.
        /// </summary>
        public event EventHandler PreDropDown
        {
            add { mPreDrpDn += value; }
            remove { mPreDrpDn -= value; }
        }

        /// <summary>
        /// Forwarded from the preview box's double click, with the preview box as sender.
        /// </summary>
        public event EventHandler PreviewBoxDoubleClick
        {
            add { mPreviewDblClk += value; }
            remove { mPreviewDblClk -= value; }
        }

        /// <summary>
        /// Occurs when preview box color changes
        /// </summary>
        public event EventHandler PreviewBoxColorChanged
        {
            add { Events.AddHandler(msPreviewBoxColorChangedEvent, value); }
            remove { Events.RemoveHandler(msPreviewBoxColorChangedEvent, value); }
        }
        
        /// <summary>
        /// Occurs when selected index of dropdown changes
        /// </summary>
        public event EventHandler SelectedIndexChanged
        {
            // Subscribes straight to the collection's event, so handlers receive the collection,
            // not this control, as sender.
            add { mListItems.SelectedIndexChanged += value; }
            remove { mListItems.SelectedIndexChanged -= value; }
        }

        /// <summary>
        /// Occurs when dropDown close or open
        /// </summary>
        public event EventHandler IsDropDownChanged
        {
            add { Events.AddHandler(msIsDropDownChangedEvent, value); }
            remove { Events.RemoveHandler(msIsDropDownChangedEvent, value); }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Launch 'PreviewBoxColorChanged event' if customclor changes
        /// in the property box
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPreviewBoxColorChanged(EventArgs e)
        {
            // Handlers are looked up by key in the Events list; the result is null when none was
            // added.
            EventHandler handler = (EventHandler)Events[msPreviewBoxColorChangedEvent];
            
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Launch 'SelectedIndexChanged event' when 
        /// SelectedIndex in the property box changes
        /// </summary>
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            EventHandler handler = new EventHandler(ListItemsSelectedIndexChangedHandler);
            
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Launch 'IsDropDownChanged' event if IsDropDown changes
        /// in the property box
        /// </summary>
        protected virtual void OnIsDropDownChanged(EventArgs e)
        {
            // Same key lookup as for the color event, using the drop-down key.
            EventHandler handler = (EventHandler)Events[msIsDropDownChangedEvent];
            
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region private event handlers
        
        /// <summary>
        /// Paint dropdown button
        /// </summary>
        protected virtual void DropDownButtonPaintHandler(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

            #region Draw gradient of the button
            // When disabled, both gradient stops use the same UIBackground color, which gives a
            // flat fill.
            Color color1 = this.Enabled ? Color.White : UIColorManager.GetColor("UIBackground");
            Color color2 = this.Enabled ? Color.LightGray : UIColorManager.GetColor("UIBackground");

            // An angle of 90 degrees runs the gradient top to bottom, white to light gray while
            // enabled.
            using (LinearGradientBrush brush = new LinearGradientBrush(
                       mDropDownButton.ClientRectangle,
                       color1,
                       color2,
                       90f))
            {
                e.Graphics.FillRectangle(brush,
                                         mDropDownButton.ClientRectangle);
            }
            #endregion

            #region Draw the "trigger" of the drop down button
            using (SolidBrush brush = new SolidBrush(this.Enabled ? Color.Black : Color.LightGray))
            {
                // Uses the corners computed in SetDropDownListLayout, so the arrow stays centred
                // after a resize.
                e.Graphics.FillPolygon(brush, mButtonTrianglePoints);
            }
            #endregion
        }

        /// <summary>
        /// Paint selected item on preview box
        /// </summary>
        private void PreviewBoxPaintHandler(object sender, PaintEventArgs e)
        {
            // Nothing is painted while no item is selected, so the preview box shows only its back
            // color.
            if (mListItems.SelectedItem != null)
            {
                // The item draws itself into the preview box's client area, using the control's
                // font and no selection or focus state.
                DrawItemEventArgs args = new DrawItemEventArgs(e.Graphics,
                                                               Font,
                                                               PreviewBounds,
                                                               mLastSelectedIndex,
                                                               DrawItemState.None);

                mListItems.SelectedItem.OnDrawItem(args);
            }
        }

        /// <summary>
        /// Handler mouse down on dropdown button. An event handler
        /// on mouse down with left button, which controls the dropdown
        /// behaviors(show/hide) through buttons and set focus on dropdown container
        /// </summary>
        private void DropDownButtonMouseDownHandler(object sender, MouseEventArgs e)
        {
            // Left button as default
            if (e.Button == MouseButtons.Left)
            {
                // When open, the click closes the popup through the same path as a focus loss;
                // when closed, the popup is laid out and shown.
                if (mIsDropDown == true)
                {
                    // Hides the popup, drops the flag if the pointer has left the control, and
                    // erases the frame.
                    DropDownBoxLostFocusHandler(sender, e);
                }
                else
                {
                    // Layout runs on every open, so the position follows the control if it has
                    // moved on screen since the last layout.
                    SetDropDownListFormLayout();

                    // Both the preview index and the list's accepted index take the current
                    // selection, so the list opens at the selected item, or at -1 when nothing is
                    // selected.
                    mLastSelectedIndex = mListItems.SelectedIndex;
                    mList.AcceptedIndex = mListItems.SelectedIndex;

                    if (mPreDrpDn != null)
                    {
                        // A fresh EventArgs each time, with this control as sender.
                        mPreDrpDn(this, new EventArgs());
                    }

                    mDropDownListForm.Show();
                }
                // The flag is toggled after either branch and written directly, so
                // IsDropDownChanged is not raised here.
                mIsDropDown = !mIsDropDown;
            }
        }

        /// <summary>
        ///  Handles mouse up events of the drop down box, when the
        ///  mouse pointer lies outside the client rectangle of this control,
        ///  it will change the behaviors of the dropdown control.
        /// </summary>
        private void DropDownBoxLostFocusHandler(object sender, EventArgs e)
        {
            mDropDownListForm.Hide();
            
            // PointToScreen(Location) adds Location to the screen position of the client origin,
            // so subtracting Location again leaves that origin. For an origin at (500, 300) and
            // Location (20, 10), the call gives (520, 310) and the rectangle starts at (500, 300).
            Point formScreenPoint = PointToScreen(Location);
            Rectangle rect = new Rectangle(formScreenPoint.X - Location.X,
                                           formScreenPoint.Y - Location.Y,
                                           Width,
                                           Height);

            // When the focus loss comes from a click on this control, the pointer is inside and
            // the flag stays true. The mouse-down handler that follows then sees an open popup and
            // toggles it to closed instead of reopening it.
            if (rect.Contains(Cursor.Position) == false)
            {
                mIsDropDown = false;
            }

            // Erases the hover frame; this only has effect once the flag is false.
            ClearDrawFrame();
            // Focus returns to the preview box once the popup is hidden.
            mPreviewBox.Focus();
        }

        /// <summary>
        /// Left click will close dropdown container
        /// </summary>
        private void DropDownBoxMouseUpHandler(object sender, MouseEventArgs e)
        {
            // Releasing the left button inside the list closes the popup; the selection itself
            // reaches the collection through AcceptedIndexChanged.
            if (e.Button == MouseButtons.Left)
            {
                DropDownBoxLostFocusHandler(this, EventArgs.Empty);

                // Repaints the preview so it shows the item just accepted.
                mPreviewBox.Invalidate();
            }
        }

        /// <summary>
        /// When user clicks left button, dropdown container display
        /// </summary>
        private void PreviewBoxMouseDownHandler(object sender, MouseEventArgs e)
        {
            // A mouse-down on the preview opens or closes the popup just as the button does; the
            // shared handler checks for the left button.
            DropDownButtonMouseDownHandler(this, e);
        }

        ///<summary>
        ///Scroll mouse wheel to select item in the dropdown componeng
        ///</summary>
        private void PreviewBoxMouseWheelHandler(object sender, MouseEventArgs e)
        {
            // Change selected item in the dropdown componeng
            if (e.Delta < 0 && mListItems.SelectedIndex < mListItems.Count - 1)
            {
                // A negative delta (wheel turned toward the user) moves to the next item and a
                // positive one to the previous, stopping at the ends. With 3 items and index 2,
                // turning down changes nothing; with no selection (-1), turning down selects index
                // 0 and turning up does nothing.
                mListItems.SelectedIndex += 1;
            }
            else if (e.Delta > 0 && mListItems.SelectedIndex > 0)
            {
                mListItems.SelectedIndex -= 1;
            }
        }

        /// <summary>
        /// Propagate the doubleclick event to public property
        /// </summary>
        private void PreviewBoxDoubleClickHandler(object sender, EventArgs e)
        {
            if (mPreviewDblClk != null)
                mPreviewDblClk(sender, e);
        }

        /// <summary>
        ///  Mouse leave event on  dropdown button
        /// </summary>
        private void DropDownButtonMouseLeaveHandler(object sender, EventArgs e)
        {
            ClearDrawFrame();
        }

        /// <summary>
        /// Mouse leave event on preview box
        /// </summary>
        private void PreviewBoxMouseLeaveHandler(object sender, EventArgs e)
        {
            ClearDrawFrame();
        }

        /// <summary>
        /// Mouse enter event on preview box
        /// </summary>
        private void PreviewBoxMouseEnterHandler(object sender, EventArgs e)
        {
            DrawFrame();
        }

        /// <summary>
        /// Mouse enter event on combo box dropdown button
        /// </summary>
        private void DropDownButtonMouseEnterHandler(object sender, EventArgs e)
        {
            DrawFrame();
        }
        
        ///<summary>
        /// Erase frame line when mouse leaves the control
        ///</summary>
        private void CommonDropDownListMouseLeaveHandler(object sender, EventArgs e)
        {
            ClearDrawFrame();
        }

        ///<summary>
        /// Draw frame line when mouse hovers the control
        ///</summary>
        private void CommonDropDownListMouseEnterHandler(object sender, EventArgs e)
        {
            DrawFrame();
        }

        ///<summary>
        /// Handler mouse down on this control on left button
        ///</summary>
        private void CommonDropDownListMouseDownHandler(object sender, MouseEventArgs e)
        {
            // Clicks in the padding ring outside the children arrive here and toggle the popup
            // too.
            DropDownButtonMouseDownHandler(this, e);
        }

        /// <summary>
        /// Occurs when selected index on item changed
        /// </summary>
        private void ListItemsSelectedIndexChangedHandler(object sender, EventArgs e)
        {
            // Repaints the preview on any selection change, whether it comes from the list, the
            // wheel or code.
            mPreviewBox.Invalidate();
        }

        /// <summary>
        /// Resize dependent controls when control resize occurs
        /// </summary>
        private void CommonDropDownListResizeHandler(object sender, EventArgs e)
        {
            // Hides the popup before the new layout, since its position and size were computed for
            // the old bounds.
            mDropDownListForm.Hide();

            SetDropDownListLayout();

            Invalidate();

            // Invalidate preview box to draw item on preview box
            mPreviewBox.Invalidate();
        }

        ///<summary>
        /// Sync accepted index changed
        ///</summary>
        private void AcceptedIndexChangedHandler(object sender, EventArgs e)
        {
            // The accepted index must lie in -1 to Count - 1, or the collection's setter throws.
            mListItems.SelectedIndex = mList.AcceptedIndex;
        }

        private void ListItemsListChangedHandler(object sender, EventArgs e)
        {
            // Repopulates the list from the collection, then resizes the popup, because the item
            // count sets its height.
            ReloadItems();
            SetDropDownListFormLayout(); 
        }

        ///<summary>
        /// Reset position and size of drop down list.
        ///</summary>
        private void DropDownListFormLoadHandler(object sender, EventArgs e)
        {
            // Re-lays out when the form loads on its first show, placing it against the control's
            // current position.
            SetDropDownListFormLayout();
        }

        private void CommonDropDownListSizeChangedHandler(object sender, EventArgs e)
        {
            // In WidthConsistent mode the popup width follows the control's width on every size
            // change.
            if (mDropDownAlign == DropDownAlignment.WidthConsistent)
            {
                mDropDownListFormMaxWidth = this.Width;
            }
            SetDropDownListFormLayout();
        }

        #endregion

        #region public properties

        /// <summary>
        /// Setting either limit re-lays out the popup at once. In WidthConsistent mode the width is
        /// overwritten again on the next size change or alignment set.
        /// </summary>
        public int DropDownMaxWidth
        {
            get
            {
                return mDropDownListFormMaxWidth;
            }
            set
            {
                mDropDownListFormMaxWidth = value;
                SetDropDownListFormLayout();
            }
        }

        public int DropDownMaxHeight
        {
            get
            {
                return mDropDownListFormMaxHeight;
            }
            set
            {
                mDropDownListFormMaxHeight = value;
                SetDropDownListFormLayout();
            }
        }

        /// <summary>
        /// Color of the hover frame; DrawFrame reads it each time, so a change shows on the next
        /// mouse enter.
        /// </summary>
        public Color FrameColor
        {
            get 
            {
                return mFrameColor;
            }
            set 
            {
                mFrameColor = value;
            }
        }

        [DefaultValue(DropDownAlignment.LeftAlignment)]
        public DropDownAlignment DropDownAlign
        {
            get 
            {
                return mDropDownAlign;
            }

            set 
            {
                mDropDownAlign = value;

                // In WidthConsistent mode the width limit becomes the control's width, plus the
                // system scroll bar width when the default list box's items would overflow the
                // height limit; a 120-pixel control with 17-pixel bars gives 137.
                if (value == DropDownAlignment.WidthConsistent)
                {
                    // Only the default list box type can be measured for a scroll bar; any other
                    // list control takes the plain width.
                    CommonDropDownListBox dropDownBox = mList.GetControl() as CommonDropDownListBox;

                    if (dropDownBox != null && HasScrollBar(dropDownBox))
                    {
                        mDropDownListFormMaxWidth = Width + SystemInformation.VerticalScrollBarWidth;
                        SetDropDownListFormLayout();
                    }
                    else
                    {
                        mDropDownListFormMaxWidth = Width;
                        SetDropDownListFormLayout();
                    }
                }
                // Layout runs for every alignment, so switching alignment moves the popup to the
                // new side.
                SetDropDownListFormLayout();
            }
        }

        /// <summary>
        /// Gets a list of DropDownListItems that are 
        /// contained in the combo box
        /// </summary>
        public DropDownListItemCollection Items
        {
            get
            {
                return mListItems;
            }
        }

        /// <summary>
        /// Percentage of preview box over combo box
        /// </summary>
        [DefaultValue(0.8f)]
        public float PreviewBoxPercentage
        {
            get
            {
                return mPreviewBoxPercentage;
            }
            set
            {
                // The range is 0 to 1 inclusive; the rest of the width inside the padding goes to
                // the button.
                if (value < 0 || value > 1)
                {
                    throw new System.ArgumentOutOfRangeException("Value",
                        string.Format("The value {0} is out of range",
                                    value.ToString()));
                }

                mPreviewBoxPercentage = value;
                // Resizes the preview and button to the new share, then repaints.
                SetDropDownListLayout();
                Invalidate();
            }
        }

        /// <summary>
        /// Color of the preview box
        /// </summary>
        public Color PreviewBoxColor
        {
            get
            {
                return mPreviewBox.BackColor;
            }
            set
            {
                if (mPreviewBox.BackColor != value)
                {
                    OnPreviewBoxColorChanged(new EventArgs());

                    mPreviewBox.BackColor = value;
                    // Repaints so the item is drawn over the new back color.
                    mPreviewBox.Invalidate();
                }
            }
        }

        public bool IsDropDown
        {
            get
            {
                return mIsDropDown;
            }
            set
            {
                // Raises IsDropDownChanged only on a real change; setting this flag does not show
                // or hide the popup form.
                if (mIsDropDown != value)
                {
                    OnIsDropDownChanged(new EventArgs());
                    
                    mIsDropDown = value;
                }
            }
        }

        /// <summary>
        /// Size and location of the preview box
        /// </summary>
        public Rectangle PreviewBounds
        {
            get
            {
                // The preview box's client rectangle, so its origin is (0, 0) in preview
                // coordinates rather than this control's.
                return mPreviewBox.ClientRectangle;
            }
        }

        #endregion

        #region public invalidate methods

        /// <summary>
        /// Invalidate preview box without re-loading the items
        /// </summary>
        public void InvalidatePreview()
        {
            mPreviewBox.Invalidate();
        }

        /// <summary>
        /// Hides the inherited Invalidate(bool), so it only runs when called through this type.
        /// With doChildren true it also repaints the popup form, which is top-level and not among
        /// this control's children.
        /// </summary>
        public new void Invalidate(bool doChildren)
        {
            base.Invalidate(doChildren);

            if (doChildren)
            {
                mDropDownListForm.Invalidate(doChildren);
            }
        }

        /// <summary>
        /// Invalidate preview box
        /// </summary>
        public void RefreshPreview()
        {
            mPreviewBox.Invalidate();
        }

        /// <summary>
        /// Invalidate dropdown button
        /// </summary>
        public void RefreshDropDownButton()
        {
            mDropDownButton.Invalidate();
        }

        /// <summary>
        /// Invalidate the drop down box
        /// </summary>
        public void RefreshDropDownListBox()
        {
            // mDropDownBox is the control of the current list, so this repaints whichever list is
            // installed.
            mDropDownBox.Invalidate();
        }

        #endregion

        #region assistand methods

        /// <summary>
        /// Builds the inline parts first, then the popup, whose layout reads the preview box height
        /// for its item height.
        /// </summary>
        private void InitializeComponent()
        {
            InitializeDropDownList();
            InitializeDropDownListForm();
        }

        /// <summary>
        /// Creates the preview box and button, lays them out, wires their events and adds them as
        /// children.
        /// </summary>
        private void InitializeDropDownList()
        {
            mPreviewBox = new PreviewBoxPanel();
            mDropDownButton = new Button();
            mButtonTrianglePoints = new Point[3];
            mButtonTrianglePath = new GraphicsPath();

            // set default color
            BackColor = Color.White;
            mPreviewBox.BackColor = Color.White;

            // Set up default datas
            mPreviewBoxPercentage = 0.8f;

            // Layout this control and dependent controls
            SetDropDownListLayout();
            
            #region Register event handlers
            // Mouse-downs on the control, the preview box and the button all reach
            // DropDownButtonMouseDownHandler, so any left click on the control toggles the popup.
            MouseEnter += new EventHandler(CommonDropDownListMouseEnterHandler);
            MouseLeave += new EventHandler(CommonDropDownListMouseLeaveHandler);
            MouseDown += new MouseEventHandler(CommonDropDownListMouseDownHandler);

            // register this control event
            Resize += new EventHandler(CommonDropDownListResizeHandler);

            // register preview box events
            mPreviewBox.Paint += new PaintEventHandler(PreviewBoxPaintHandler);
            mPreviewBox.MouseEnter += new EventHandler(PreviewBoxMouseEnterHandler);
            mPreviewBox.MouseLeave += new EventHandler(PreviewBoxMouseLeaveHandler);
            mPreviewBox.MouseDown += new MouseEventHandler(PreviewBoxMouseDownHandler);
            // The wheel changes the selection without opening the popup.
            mPreviewBox.MouseWheel += new MouseEventHandler(PreviewBoxMouseWheelHandler);
            mPreviewBox.DoubleClick += new EventHandler(PreviewBoxDoubleClickHandler);

            // register drop down button events
            mDropDownButton.Paint += new PaintEventHandler(DropDownButtonPaintHandler);
            mDropDownButton.MouseDown += new MouseEventHandler(DropDownButtonMouseDownHandler);
            mDropDownButton.MouseEnter += new EventHandler(DropDownButtonMouseEnterHandler);
            mDropDownButton.MouseLeave += new EventHandler(DropDownButtonMouseLeaveHandler);
            
            #endregion
            // Add to control
            Controls.Add(mPreviewBox);
            Controls.Add(mDropDownButton);
        }

        /// <summary>
        /// Creates the popup form around the current list's control; called at construction and
        /// from SetDropDownList.
        /// </summary>
        private void InitializeDropDownListForm()
        {
            // Initialize form
            mDropDownListForm = new Form();
            // No border, manual placement and no taskbar entry make the form act as a popup whose
            // Location is set by SetDropDownListFormLayout.
            mDropDownListForm.FormBorderStyle = FormBorderStyle.None;
            mDropDownListForm.StartPosition = FormStartPosition.Manual;
            mDropDownListForm.ShowInTaskbar = false;
            mDropDownListForm.MinimumSize = new Size(0, 0);
            // As a top-level form, the popup can extend beyond the bounds of this control and of
            // its parent form.
            mDropDownListForm.TopLevel = true;

            // Need ReloadItems()
            mDropDownBox = mList.GetControl();

            // Layout dropdown list form          
            SetDropDownListFormLayout();

            // Reload items in the dropdown box
            ReloadItems();

            #region Register event handlers
            // Load re-lays out the popup on its first show; losing focus or releasing the mouse in
            // the list closes it.
            mDropDownListForm.Load += new EventHandler(DropDownListFormLoadHandler);
            mDropDownBox.LostFocus += new EventHandler(DropDownBoxLostFocusHandler);
            mDropDownBox.MouseUp += new MouseEventHandler(DropDownBoxMouseUpHandler);
            #endregion

            // Add to control
            mDropDownListForm.Controls.Add(mDropDownBox);
        }

        /// <summary>
        /// Set the layout of current control and its dependent controls
        /// </summary>
        private void SetLayout()
        {
            SetDropDownListLayout();
            SetDropDownListFormLayout();
        }

        /// <summary>
        /// Set the layout of current control and its dependent controls
        /// </summary>
        private void SetDropDownListLayout()
        {
            // Layout preview box and dropdown button
            mPreviewBox.Size = new Size((int)((this.Width - 2 * kPadding) * mPreviewBoxPercentage),
                                        this.Height - 2 * kPadding);
            // Both sizes come from the width inside the padding, split by the percentage and
            // truncated. For Width 100, Height 30 and 0.8, the preview is 98 × 0.8 = 78.4, so 78
            // wide, and the button is 98 × 0.2, so 19 wide; both are 28 high, and the button sits
            // at x = 2 + 78 = 80.
            mDropDownButton.Size = new Size((int)((this.Width - 2 * kPadding) * (1 - mPreviewBoxPercentage)),
                                        this.Height - 2 * kPadding);

            mPreviewBox.Location = new Point(kPadding, kPadding);
            mDropDownButton.Location = new Point(2 * kPadding + mPreviewBox.Width,
                                            kPadding);

            // Layout the button trigger
            mButtonTrianglePoints[0] = new Point(mDropDownButton.Width / 2 - 3,
                                                 mDropDownButton.Height / 2 - 3);
            // A downward arrow 6 pixels wide and 6 high, centred on the button; a 19 × 28 button
            // gives corners (6, 11), (12, 11) and (9, 17).
            mButtonTrianglePoints[1] = new Point(mDropDownButton.Width / 2 + 3,
                                                 mDropDownButton.Height / 2 - 3);
            mButtonTrianglePoints[2] = new Point(mDropDownButton.Width / 2,
                                                 mDropDownButton.Height / 2 + 3);
            
            mButtonTrianglePath.AddLines(mButtonTrianglePoints);
            mButtonTrianglePath.CloseFigure();
        }

        private bool HasScrollBar(CommonDropDownListBox box)
        {
            // True when all items at the current row height would be taller than the height limit;
            // 6 rows of 20 pixels (120) exceed a 100-pixel limit.
            return (box.ItemHeight * mListItems.Count) > mDropDownListFormMaxHeight;
        }

        /// <summary>
        /// Set the layout of current control and its dependent controls
        /// </summary>
        private void SetDropDownListFormLayout()
        {
            // Sizes the popup first, then places it on screen next to the control within the
            // working area.
            int height = 0;
            int width = 0;

            // Same conversion as in DropDownBoxLostFocusHandler: formScreenPoint minus Location is
            // the screen position of this control's client origin.
            Point formScreenPoint = PointToScreen(Location);
            int x = 0;
            int y = 0;

            // Only the default list box type gets item-based sizing; any other list control fills
            // the fixed limits.
            CommonDropDownListBox dropDownBox = mDropDownBox as CommonDropDownListBox;

            if (dropDownBox != null)
            {
                // Row height follows the preview height so list rows match the preview, capped at
                // kMaxListBoxItemHeight.
                if (mPreviewBox.Height <= kMaxListBoxItemHeight)
                {
                    dropDownBox.ItemHeight = mPreviewBox.Height;
                }
                else
                {
                    dropDownBox.ItemHeight = kMaxListBoxItemHeight;
                }
                
                if (!HasScrollBar(dropDownBox))
                {
                    // Fits every row plus 2 pixels; 4 rows of 20 pixels give 82.
                    height = dropDownBox.ItemHeight * mListItems.Count + 2;
                    if (mDropDownAlign == DropDownAlignment.WidthConsistent)
                    {
                        width = this.Width;
                    }
                    else 
                    {
                        width = mDropDownListFormMaxWidth;
                    }
                }
                else
                {
                    // Rounds the height limit down to whole rows plus 2: a limit of 100 with
                    // 30-pixel rows gives 3 × 30 + 2 = 92. The width grows by the scroll bar
                    // width.
                    height = (mDropDownListFormMaxHeight / dropDownBox.ItemHeight)
                             * dropDownBox.ItemHeight + 2;
                    if (mDropDownAlign == DropDownAlignment.WidthConsistent)
                    {
                        width = this.Width + SystemInformation.VerticalScrollBarWidth;
                    }
                    else 
                    {
                        width = mDropDownListFormMaxWidth + SystemInformation.VerticalScrollBarWidth;
                    }
                }

                // An empty list still gets one row of height.
                if (mListItems.Count == 0)
                {
                    mDropDownListForm.Size = new Size(width, dropDownBox.ItemHeight + 2);
                }
                else
                {
                    mDropDownListForm.Size = new Size(width, height);
                }

                mDropDownBox.Dock = DockStyle.Fill;
            }
            else
            {
                // For other list controls, WidthConsistent also forces the width limit to the
                // control's width.
                if (mDropDownAlign == DropDownAlignment.WidthConsistent)
                {
                    mDropDownListFormMaxWidth = this.Width;
                }
            
                mDropDownListForm.Size = new Size(mDropDownListFormMaxWidth, mDropDownListFormMaxHeight);
            
                mDropDownBox.Dock = DockStyle.Fill;
            }

            // Bounds the popup must stay inside, spanning all monitors.
            Rectangle rect = GetWoringArea();

            // Left-aligned and width-consistent popups start at the control's left edge.
            if (mDropDownAlign == DropDownAlignment.LeftAlignment
                || mDropDownAlign == DropDownAlignment.WidthConsistent)
            {
                // horization layout
                if (formScreenPoint.X - Location.X < rect.Left)
                {
                    // The popup is clamped to the area's left edge, or shifted left so its right
                    // edge meets the area's right edge.
                    x = rect.Left;
                }
                else if (formScreenPoint.X - Location.X + mDropDownListForm.Width > rect.Right)
                {
                    x = rect.Right - mDropDownListForm.Width;
                }
                else
                {
                    x = formScreenPoint.X - Location.X;
                }

                // vertical layout
                if (formScreenPoint.Y - Location.Y + Height + mDropDownListForm.Height 
                    > rect.Bottom)
                {
                    // The popup opens below the control unless it would cross the bottom, in which
                    // case it opens above. A control at screen y 700, 30 high, with a 102-pixel
                    // popup and a bottom at 740 gives 832 > 740, so y = 598.
                    y = formScreenPoint.Y - Location.Y - mDropDownListForm.Height;
                }
                else
                {
                    y = formScreenPoint.Y - Location.Y + Height;
                }

                mDropDownListForm.Location = new Point(x, y);
                return;
            }

            // horization layout
            if (formScreenPoint.X - Location.X + Width 
                  -mDropDownListForm.Width < rect.Left)
            {
                // Other alignments put the popup's right edge at the control's right edge; a
                // control at screen x 500, 100 wide, with a 150-pixel popup gives x = 450. If that
                // crosses the left edge, the popup starts at the primary working area's left edge;
                // if the control's right edge passes the area's right edge, the popup ends at the
                // primary area's right edge.
                Rectangle screen = SystemInformation.WorkingArea;
                x = screen.Left;
            }
            else if (formScreenPoint.X - Location.X + Width > rect.Right)
            {
                x = SystemInformation.WorkingArea.Right - 
                    mDropDownListForm.Width;
            }
            else
            {
                x = formScreenPoint.X - Location.X + Width - mDropDownListForm.Width;
            }

            // vertical layout                  
            if (formScreenPoint.Y - Location.Y + Height + mDropDownListForm.Height
                > rect.Bottom)
            {
                y = formScreenPoint.Y - Location.Y - mDropDownListForm.Height;
            }
            else
            {
                y = formScreenPoint.Y - Location.Y + Height;
            }

             mDropDownListForm.Location = new Point( x, y);
        }

        /// <summary>
        /// Returns the primary screen's working area or, with several monitors, the smallest
        /// rectangle holding every screen's working area. Two side-by-side 1920-pixel screens with
        /// the primary on the left give left 0 and right 3840.
        /// </summary>
        private Rectangle GetWoringArea()
        {          
            Rectangle workingArea = SystemInformation.WorkingArea;
            int top = workingArea.Top;
            int bottom = workingArea.Bottom;
            int left = workingArea.Left;
            int right = workingArea.Right;

            // The virtual screen equals the primary bounds only with a single monitor, so the
            // union is skipped then.
            if (SystemInformation.VirtualScreen != Screen.PrimaryScreen.Bounds)          
            {
                foreach (Screen screen in Screen.AllScreens)
                {
                   left = Math.Min(screen.WorkingArea.Left, left);
                   right = Math.Max(screen.WorkingArea.Right, right);
                   top = Math.Min(screen.WorkingArea.Top, top);
                   bottom = Math.Max(screen.WorkingArea.Bottom, bottom);
                }

                workingArea = new Rectangle(left, top, right - left, bottom - top);
            }
     
            return workingArea;
        }

        /// <summary>
        /// Rebuilds the list from scratch: it clears it, adds each item in collection order, then
        /// pushes the selection as the accepted index.
        /// </summary>
        private void ReloadItems()
        {
            mList.Clear();

            foreach (ICommonItem item in mListItems)
            {
                 mList.Add(item);
            }

            // If the list raises AcceptedIndexChanged here, the handler writes the same index
            // back, which the collection ignores because it only acts on a change.
            mList.AcceptedIndex = mListItems.SelectedIndex;
        }

        /// <summary>
        /// Draws a 1-pixel rectangle in the padding ring with the frame color. It goes straight to
        /// the screen through CreateGraphics, so it is not part of normal painting and disappears
        /// on the next repaint of the control.
        /// </summary>
        private void DrawFrame()
        {
            using (Graphics g = CreateGraphics())
            {
                // No frame is drawn while the popup is open.
                if (mIsDropDown == false)
                {
                    using (Pen pen = new Pen(mFrameColor))
                    {
                        g.DrawLines(pen,
                                    new Point[]
                        {
                            new Point(0, 0),
                            new Point(Width - 1, 0),
                            new Point(Width - 1, Height - 1),
                            new Point(0, Height - 1),
                            new Point(0, 0)
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Erases the frame by redrawing the same outline in BackColor; skipped while the popup is
        /// open.
        /// </summary>
        private void ClearDrawFrame()
        {
            using (Graphics g = CreateGraphics())
            {
                if (mIsDropDown == false)
                {
                    using (Pen pen = new Pen(BackColor))
                    {
                        g.DrawLines(pen,
                                    new Point[]
                        {
                            new Point(0, 0),
                            new Point(Width - 1, 0),
                            new Point(Width - 1, Height - 1),
                            new Point(0, Height - 1),
                            new Point(0, 0)
                        });
                    }
                }
            }
        }

        #endregion

        #region assistant class

        /// <summary>
        /// Double buffered panel showing the selected item
        /// </summary>
        private class PreviewBoxPanel : Panel
        {
            /// <summary>
            /// Double buffering lets the preview item repaint without flicker.
            /// </summary>
            public PreviewBoxPanel()
            {
                this.DoubleBuffered = true;
            }
        }
        
        #endregion

        #region IDisposable pattern

        /// <summary>
        /// Detaches handlers from the control, its children, the list control, the collection and
        /// the list, then disposes the popup form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // unregister this control event
                MouseEnter -= new EventHandler(CommonDropDownListMouseEnterHandler);
                MouseLeave -= new EventHandler(CommonDropDownListMouseLeaveHandler);
                MouseDown -= new MouseEventHandler(CommonDropDownListMouseDownHandler);
                Resize -= new EventHandler(CommonDropDownListResizeHandler);

                // unregister preview box events
                mPreviewBox.Paint -= new PaintEventHandler(PreviewBoxPaintHandler);
                mPreviewBox.MouseEnter -= new EventHandler(PreviewBoxMouseEnterHandler);
                mPreviewBox.MouseLeave -= new EventHandler(PreviewBoxMouseLeaveHandler);
                mPreviewBox.MouseDown -= new MouseEventHandler(PreviewBoxMouseDownHandler);
                mPreviewBox.DoubleClick -= new EventHandler(PreviewBoxDoubleClickHandler);

                // unregister drop down button events
                mDropDownButton.Paint -= new PaintEventHandler(DropDownButtonPaintHandler);
                mDropDownButton.MouseDown -= new MouseEventHandler(DropDownButtonMouseDownHandler);
                mDropDownButton.MouseEnter -= new EventHandler(DropDownButtonMouseEnterHandler);
                mDropDownButton.MouseLeave -= new EventHandler(DropDownButtonMouseLeaveHandler);

                // unregister drop down list form events
                mDropDownListForm.Load -= new EventHandler(DropDownListFormLoadHandler);
                mDropDownBox.LostFocus -= new EventHandler(DropDownBoxLostFocusHandler);
                mDropDownBox.MouseUp -= new MouseEventHandler(DropDownBoxMouseUpHandler);

                // unregister events for nested classes
                mListItems.SelectedIndexChanged -= new EventHandler(ListItemsSelectedIndexChangedHandler);
                mListItems.ListChanged -= new EventHandler(ListItemsListChangedHandler);
                mList.AcceptedIndexChanged -= new EventHandler(AcceptedIndexChangedHandler);

                // The popup form is top-level and not a child of this control, so it is disposed
                // here along with the list control it holds.
                mDropDownListForm.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }

}

namespace LANDEFEN.UI.CustomControls
{
    #region library

    using System;
    using System.Collections;
    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// Represents a strongly typed collection of <see cref="ICommonItem"/>
    /// </summary>
    public class DropDownListItemCollection : IEnumerable
    {
        #region attributes

        /// <summary>
        /// Items in order; duplicates are allowed, and lookups act on the first match.
        /// </summary>
        private List<ICommonItem> mCollection;
        /// <summary>
        /// -1 means no selection; otherwise an index into mCollection that Insert, Remove and
        /// RemoveAt keep pointing at the same item or reset.
        /// </summary>
        private int mSelectedIndex;
        /// <summary>
        /// Raised by the SelectedIndex and SelectedItem setters, by the shifts in Insert, Remove
        /// and RemoveAt, and by Clear when something was selected.
        /// </summary>
        private EventHandler mSelectedIndexChanged;
        /// <summary>
        /// Raised after every add, range add, insert, removal, clear or replacement.
        /// </summary>
        private EventHandler mListChanged;

        #endregion

        #region public method

        public event EventHandler SelectedIndexChanged
        {
            add { mSelectedIndexChanged += value; }
            remove { mSelectedIndexChanged -= value; }
        }

        public event EventHandler ListChanged { add { mListChanged += value; } remove { mListChanged -= value; } }

        /// <summary>
        /// Gets the index of currently selected item in the collection, 
        /// or -1 if no item is currently selected
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return mSelectedIndex;
            }
            set
            {
                // Accepts -1 through Count - 1; with an empty list, only -1 passes.
                if (value < -1 || 
                    value > mCollection.Count - 1)
                {
                    throw new System.ArgumentOutOfRangeException("Value",
                        string.Format("Value of '{0}' is not valid for 'SelectedIndex'",
                                      value));
                }

                // Setting the current index raises nothing.
                if (mSelectedIndex != value)
                {
                    mSelectedIndex = value;

                    if (mSelectedIndexChanged != null)
                    {
                        mSelectedIndexChanged(this, EventArgs.Empty);  
                    }
                
                }
            }
        }

        /// <summary>
        /// Gets currently selected item
        /// </summary>
        public ICommonItem SelectedItem
        {
            get
            {
                if (mSelectedIndex == -1)
                    return null;
                return mCollection[mSelectedIndex];
            }         
            set
            {
                // Null and items not in the collection are rejected; a duplicate item selects its
                // first occurrence.
                if (value == null)
                {
                    throw new System.ArgumentException(string.Format("'{0}' is not a DropDownListItem",
                                                                   value));
                }

                if (!mCollection.Contains(value))
                {
                    throw new System.ArgumentException(string.Format("The '{0}' is not valid item for 'SelectedItem'",
                                                                   value));
                }
                
                if (mSelectedIndex != mCollection.IndexOf(value))
                {
                    mSelectedIndex = mCollection.IndexOf(value);
                 
                    if (mSelectedIndexChanged != null)
                    {
                        mSelectedIndexChanged(this, EventArgs.Empty);  
                    }

                }
            }
        }

        /// <summary>
        /// Gets the number of items in the list
        /// </summary>
        public int Count
        {
            get
            {
                return mCollection.Count;
            }
        }

        /// <summary>
        /// Gets or sets the item at the specified index
        /// </summary>
        /// <returns>The item at the specified index</returns>
        public ICommonItem this[int index]
        {
            get
            {
                // An index outside the list throws from List<T>.
                return mCollection[index];
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentException(
                        string.Format("'{0}' is not a CommonDropDownListItem",
                                       value));
                }
                // The comparison is by reference, since ICommonItem is an interface type;
                // assigning the same item again raises nothing.
                if (value != mCollection[index])
                {
                    mCollection[index] = value;

                    if (mListChanged != null)
                    {
                        mListChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Appends without touching the selection, then raises ListChanged.
        /// </summary>
        public void Add(ICommonItem item)
        {
            mCollection.Add(item);

            if (mListChanged != null)
            {
                mListChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds the specified proerty-management items to the end of the list
        /// </summary>
        public void AddRange(ICommonItem[] items)
        {
            // Raises a single ListChanged for the whole array.
            mCollection.AddRange(items);

            if (mListChanged != null)
            {
                mListChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes all items from the list
        /// </summary>
        public void Clear()
        {
            mCollection.Clear();
            // The selection is reset before ListChanged, so handlers see -1; SelectedIndexChanged
            // is raised only if something was selected.
            SelectedIndex = -1;

            if (mListChanged != null)
            {
                mListChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets whether specifid item is item in the list or not
        /// </summary>
        /// <param name="item">The item to locate in the Collection</param>
        /// <returns>Returns true if the item is in the collection. Otherwise, return false</returns>
        public bool Contains(ICommonItem item)
        {
            return mCollection.Contains(item);
        }

        /// <summary>
        /// Gets the index of the item in the list
        /// </summary>
        /// <param name="item">The item to locate in the collection</param>
        /// <returns>The index of the item if found otherwise, returns -1</returns>
        public int IndexOf(ICommonItem item)
        {
            if (mCollection.Contains(item))
            {
                return mCollection.IndexOf(item);
            }
            return -1;
        }

        /// <summary>
        /// Insert an item into the collection at specified index
        /// </summary>
        /// <param name="index">the index where item should be inserted</param>
        /// <param name="item">the item to be inserted into collection</param>
        public void Insert(int index, ICommonItem item)
        {
            // Count itself is allowed, which appends at the end.
            if (index < 0 || index > mCollection.Count)
            {
                throw new ArgumentOutOfRangeException("index",
                    "Index must be within the bounds of the List");
            }

            mCollection.Insert(index, item);

            // ListChanged runs before the shift below, so its handlers still see the old index,
            // and the control's reload pushes that old index to its list.
            if (mListChanged != null)
            {
                mListChanged(this, EventArgs.Empty);
            }

            // Keeps the same item selected: with index 2 selected, inserting at 1 moves the
            // selection to 3 and raises SelectedIndexChanged.
            if (index <= mSelectedIndex)
            {
                SelectedIndex += 1;
            }
        }

        /// <summary>
        /// Removes a specific item from the list
        /// </summary>
        /// <returns>true if item is found and succesfully removed otherwise return false</returns>
        public bool Remove(ICommonItem item)
        {
            // Removes only the first occurrence; returns false when the item is absent.
            if (!mCollection.Contains(item))
            {
                return false;
            }

            int position = mCollection.IndexOf(item);
            mCollection.RemoveAt(position);

            if (mListChanged != null)
            {
                mListChanged(this, EventArgs.Empty);
            }

            // Removing before the selection shifts it down, and removing the selected item clears
            // it. With index 3 selected, removing at 1 gives 2 and removing at 3 gives -1.
            if (position < mSelectedIndex)
            {
                SelectedIndex -= 1;
            }
            
            else if (position == mSelectedIndex)
            {
                SelectedIndex = -1;
            }
            return true;
        }

        /// <summary>
        /// Removes the item at the specified index
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index < 0 || index > mCollection.Count - 1)
            {
                throw new ArgumentOutOfRangeException("index",
                    "Index must be within the bounds of the List");
            }

            mCollection.RemoveAt(index);

            if (mListChanged != null) 
            {
                mListChanged(this, EventArgs.Empty);
            }

            // Same selection adjustment as in Remove, applied after ListChanged.
            if (index < mSelectedIndex)
            {
                SelectedIndex -= 1;
            }
           
            else if (index == mSelectedIndex)
            {
                SelectedIndex = -1;
            }
        }

        public DropDownListItemCollection()
        {
            mCollection = new List<ICommonItem>();
            // Starts empty with nothing selected.
            mSelectedIndex = -1;
        }

        public IEnumerator GetEnumerator()
        {
            // Returns the list's own enumerator, so changing the collection during a foreach
            // throws InvalidOperationException.
            return mCollection.GetEnumerator();
        }

        #endregion
    }
}

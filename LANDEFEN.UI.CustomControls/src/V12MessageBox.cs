using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Class that creates and executes TopLevel message boxes with a dontShowMe option.
    /// </summary>
    public class V12MessageBox:Form
    {
		#region constants

		const int kTopMargin = 10;
		const int kBottomMargin = 5;
		const int kSideMargin = 15;
        // space between the icon and the text
        const int kIconMargin = 10;
        // height of each button
        const int kButtonHeight = 30;
        // minimum width of button
        const int kButtonWidth = 75;
        // the spacing between buttons
        const int kButtonSpacing = 10;
        // the space between each row of text
        const int kSpaceBetweenRows = 3;
        // height of the dont show me option
        const int kDontShowMeHeight = 30;
        // the text label size
        const int kTextLabelWidth = 400;
        /// <summary>
        /// This is the text height above which autowrap switches to a scrolling label.
        /// </summary>
        const int kTextLabelMaxHeight = 190;
        // the vertical spacing between the icon and the text
        const int kVerticalSpacing = 15;
        /// <summary>
        /// This is the settings section name. Changing it orphans every stored choice.
        /// </summary>
        const string kDontShowThisToMeAgainString = "DontShowThisToMeAgain";
        const int kIconSize = 32;

        #endregion

        #region members

        /// <summary>
        /// the string[] of messagebox text
        /// </summary>
        string[] mLines;
        /// <summary>
        /// whether the GUI has a check box to indicate that they don't want to see this messagebox again
        /// </summary>
        bool mHasDontShowMe;
        /// <summary>
        /// the height of each row of text
        /// </summary>
        int mLineHeight;
        /// <summary>
        /// the string identifying this "Don't show me" to the specific
        /// </summary>
        string mDontShowMeID;
        /// <summary>
        /// the name of the clicked button
        /// in order to adapt to different button conbinations, instead of checking for several fixed types,
        /// I have to record the user-clicked button 
        /// </summary>
        static string mClickedButtonName;

        // the message text will be wrapped or not
        bool mAutoWrap;

        /// <summary>
        /// This flag is set only by ButtonClick. It tells OnClosed whether a button has already
        /// chosen the result.
        /// </summary>
        bool mButtonCloseMessageBox;

        string mText;

        ///  push each button's text into an array
        string[] mButtonNameString;

        // the message icon
        Icon mCurrentIcon;

        // the default button
        Button mDefaultButton;          

        // image list
        ImageList mImageList;

        /// <summary>
        /// record the default button index in the button list,
        /// defaultButtonNo=-1 if no default button is set
        /// </summary>
        int mDefaultButtonNo;
        /// <summary>
        /// record the "OK" button index in the button list
        /// if there is no "OK" button, set okButtonNo to -1
        /// </summary>
        int mOkButtonNo;
        /// <summary>
        /// record the "Cancel" button index in the button list
        /// if there is no "Cancel" button, set cancelButtonNo to -1
        /// </summary>
        int mCancelButtonNo;
        /// <summary>
        /// For AutoWrap this is the text label that is used to hold the message text.
        /// </summary>
        BottomlessRichText mTextLabel;

        /// <summary>
        /// This holds the wrap width in pixels after the -1 default has been resolved.
        /// </summary>
        int mAutoWrapMaxWidth;

        /// <summary>
        /// whether to show the message box icon
        /// </summary>
        bool mShowIcon = true;

        #endregion

        #region properties

        /// <summary>
        /// get the clicked button name
        /// </summary>
        public static string ClickedButtonName
        {
            get
            {
                // The backing field is static. It holds the text of the last button clicked in any
                // instance, and it is not reset when a dialog closes through Escape, X, server
                // mode or suppression. Read it straight after Show returns, on the same thread.
                return mClickedButtonName;
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// create a new messagebox instance
        /// </summary>
        /// <param name="messageBoxParent">win32 window object</param>
        /// <param name="title">the messagebox title</param>
        /// <param name="text">text to appear in the messagebox</param>
        /// <param name="images">the list of icons that can be used in the text message</param>
        /// <param name="currentIcon">an icon object</param>
        /// <param name="hasDontShowMe">recording if dontshowagain is needed</param>
        /// <param name="buttonLabels">an array containing the string of o,pbutton labels</param>
        /// <param name="okButton">the index of the ok/yes/abort button in the button list</param>
        /// <param name="cancelButton">the index of the cancel/no/retry button in the button list</param>
        /// <param name="dontShowMeID">the string identifying this messagebox</param>
        /// <param name="defaultButton">the index of default button</param>
        /// <param name="showIcon">an indicator that represent show icon or not</param>
        /// <param name="autowrap">word wrapp in messgabebox label</param>
        /// <param name="helpButton">An indication that you want a help button placed in the messagebox title bar.</param>
        /// <param name="autoWrapWidth">The pixel width that you want to use as the maximun text width.  -1 uses the default value of 400.</param>
        internal V12MessageBox(IWin32Window messageBoxParent, string title, string text, ImageList images, Icon currentIcon,
            bool hasDontShowMe, string[] buttonLabels, int okButton, int cancelButton,
            string dontShowMeID, int defaultButton, bool showIcon, bool autowrap, bool helpButton, int autoWrapWidth)
		{
			mDontShowMeID = dontShowMeID;

            // Initialize the title
            if (title != null)
            {
                this.Text = title;
            }
            else
            {
                this.Text = StringTable.MessageBoxTitle;
            }
			
            // split the string into several lines
			mLines = text.Split('\n');

            mText = text;
            
            // image list
            mImageList = images;

            // whether to show the message box icon
            mShowIcon = showIcon;

            // record all the button names
            mButtonNameString = buttonLabels;
			
            // record whether the don't show me option is needed
			mHasDontShowMe = hasDontShowMe;
			StartPosition = FormStartPosition.CenterScreen;

			// set the MessageBox icon
			mCurrentIcon = currentIcon;

            // record the array index of the okButton
            mOkButtonNo = okButton;

            // record the array index of the cancelButton
            mCancelButtonNo = cancelButton;

            // record the defaultButton
            mDefaultButtonNo = defaultButton;

			//MessageBox format
			ShowIcon = true;
			ShowInTaskbar = false;

            // remove the maximum and minimum button
            MaximizeBox = false;
            MinimizeBox = false;

            HelpButton = helpButton;
            mAutoWrap = autowrap;
			SizeGripStyle = SizeGripStyle.Hide;

            AutoScaleMode = AutoScaleMode.Dpi;

            FormBorderStyle = FormBorderStyle.FixedDialog;

            // Any negative width selects the 400-pixel default. Zero is taken as given.
            mAutoWrapMaxWidth = (autoWrapWidth < 0) ? kTextLabelWidth : autoWrapWidth;

            Form ownerForm = messageBoxParent as Form;

            if (ownerForm != null)
            {
                // Owner is only set from the owner's own thread, and only while the owner is live
                // and enabled. Otherwise the dialog starts without an owner until EnabledChanged
                // fires.
                if (!ownerForm.IsDisposed && !ownerForm.InvokeRequired && ownerForm.Enabled)
                {
                    Owner = ownerForm;
                }
                
                // The handler stays attached until this dialog closes. It keeps Owner in step
                // with the owner form, attaching it only while that form is enabled and detaching
                // it while the form is disabled or disposed.
                ownerForm.EnabledChanged += this.OwnerFormEnabledChanged;
                FormClosed += delegate { ownerForm.EnabledChanged -= this.OwnerFormEnabledChanged; };
            }

            // Icon and font are copied only when a live top-level form exists. Otherwise the form
            // defaults apply.
            if (CustomControlDefaults.Manager != null &&
                CustomControlDefaults.Manager.TopLevelForm != null &&
                !CustomControlDefaults.Manager.TopLevelForm.IsDisposed)
            {
                Icon = CustomControlDefaults.Manager.TopLevelForm.Icon;
                Font = CustomControlDefaults.DefaultUIFont;
            }
        }

        private void OwnerFormEnabledChanged(object sender, EventArgs e)
        {
            // The cast assumes the handler is only ever attached to a Form, which the constructor
            // guarantees.
            Form owner = (Form)sender;
            if (owner.Enabled && !owner.IsDisposed)
            {
                Owner = owner;
            }
            else
            {
                Owner = null;
            }
        }
        
        /// <summary>
        /// constructor for showing a messagebox
        /// </summary>
        /// <param name="text">the text of messagebox</param>
        /// <param name="title">the title of messagebox</param>
        /// <param name="hasDontShowMe">recording if dontshowagain is needed</param>
        /// <param name="buttonLabels">an array containing the string of o,pbutton labels</param>
        /// <param name="okButton">the index of the ok/yes/abort button in the button list</param>
        /// <param name="cancelButton">the index of the cancel/no/retry button in the button list</param>
        /// <param name="dontShowMeID">the string identifying this messagebox</param>
        internal V12MessageBox(string text, string title, bool hasDontShowMe, string[] buttonLabels, int okButton, int cancelButton, string dontShowMeID)
            :this(CustomControlDefaults.Manager.TopLevelForm, title, text, null, null, hasDontShowMe,
                buttonLabels, okButton, cancelButton, dontShowMeID, -1, true, true, false, -1)  
		{	
        }
		#endregion 
		#region private method

        /// <summary>
        /// automatically return the labelWidth and labelHeight according to
        /// the text, font, and client size.
        /// </summary>
        /// <returns>the size of the messagebox</returns>
        private System.Drawing.Size ComputeSize()
        {
            float labelWidth = 0;
            float labelHeight = 0;     // width and height of the text

            int height = 0;		// height for the text

            if (mAutoWrap)
            {
                // If AutoWrap is on, then height depends upon BottomlessRichText.
                mTextLabel = new BottomlessRichText();
                Controls.Add(mTextLabel);

                // 25 = kSideMargin (15) + kIconMargin (10). The hard-coded values must be kept in
                // step with those constants.
                int leftMargin = 25;	// 15 pixels for the space between the client border and the icon
                // 10 pixels for the space between the icon and text
                int topMargin = 10;

                if (mShowIcon)
                {
                    // With the default 400 wrap width and an icon, the label is 368 pixels wide
                    // and starts at x = 57. The starting height of 1 is only a seed.
                    mTextLabel.Size = new System.Drawing.Size(mAutoWrapMaxWidth - kIconSize, 1);
                    leftMargin += kIconSize;
                }
                else
                {
                    // Let the text label take all available width.
                    mTextLabel.Size = new System.Drawing.Size(mAutoWrapMaxWidth, 1);
                }
                mTextLabel.ImageList = mImageList;
                mTextLabel.ContentText = mText;

                // the left-top point of the text label
                mTextLabel.Location = new System.Drawing.Point(leftMargin, topMargin);
                // Width is fixed and ContentText is assigned before the size is read, so the
                // height read here comes after the content is set. Reordering these steps would
                // return the seed height.
                labelWidth = mTextLabel.Width;
                height = mTextLabel.Height;
            }
            else
            {
                // Measuring uses the form's Font, which must already be the final UI font from the
                // constructor.
                Graphics createGraphics = CreateGraphics();

                // for each line, compute width and height
                foreach (string rowText in mLines)
                {
                    SizeF labelSize = createGraphics.MeasureString(rowText, this.Font);
                    if (labelSize.Width > labelWidth)
                    {
                        labelWidth = labelSize.Width;
                    }
                    if (labelSize.Height > labelHeight)
                    {
                        labelHeight = labelSize.Height;
                    }
                }

                createGraphics.Dispose();

                // set line spacing
                mLineHeight = (int)labelHeight;
                // Every row gets the tallest measured height. For example, 3 lines at 16 px give
                // 16*3 + 3*2 = 54.
                height = (int)(labelHeight * mLines.Length + kSpaceBetweenRows * (mLines.Length - 1));
            }

            return new System.Drawing.Size((int)labelWidth, height);
        }

        // compute the size of the MessageBox
        private Size MessageBoxSize(int width, int height)
        {
            // adjust the width and height
            if (height < kIconSize)
            {
                height = kIconSize;
            }

            // for the dontshowme option
            if (mHasDontShowMe)
            {
                height += kDontShowMeHeight;
            }

            // ============= height =============
            // client top, bottom margin and the button row
            height += kTopMargin + kBottomMargin + kButtonHeight + kVerticalSpacing;
            // title
            height += SystemInformation.CaptionHeight + 2 * SystemInformation.FixedFrameBorderSize.Height;
            // ==================================

            // ============= width ==============
            // icon space
            if (mShowIcon)
            {
                // For example, a 300-px text width with an icon and no autowrap becomes 300 + 42 +
                // 30 = 372, plus the frame.
                width += kIconSize + kIconMargin;
            }

            // client left, right margin
            if (mAutoWrap)
            {
                // In autowrap mode only one side margin is added, because the label position
                // already includes the left margin.
                width += kSideMargin;
            }
            else
            {
                width += 2 * kSideMargin;
            }
            // client left, right border
            width += 2 * SystemInformation.FixedFrameBorderSize.Width;
            // ==================================

            return new Size(width, height);
        }
        #endregion 
		#region public method

        /// <summary>
        /// Display the messagebox form
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            Size size = ComputeSize();
            Size mbSize = MessageBoxSize(size.Width, size.Height);

            // If we have autowrap then we lay out our own text and allow the
            // the vertical scroll bar to take care of it if the necessary height
            // is greater than the available.
            Size maxLblSize = this.MessageBoxSize(mAutoWrapMaxWidth, kTextLabelMaxHeight);
            // Text taller than the limit gets a fixed-height label with a vertical scroll bar, and
            // the form is capped at the maximum size. The comparison uses the raw label height
            // against a size that already includes margins, so the threshold sits above 190 px of
            // text.
            if (mAutoWrap && size.Height > maxLblSize.Height && mTextLabel != null)
            {
                mTextLabel.MaximumSize = new Size(mTextLabel.Size.Width, kTextLabelMaxHeight);
                mTextLabel.MinimumSize = mTextLabel.MaximumSize;
                mTextLabel.ScrollBars = RichTextBoxScrollBars.Vertical;
                Size = maxLblSize;
            }
            else
            {
                Size = mbSize;
            }

            // Centring must come after the final Size is set. CreateButtons and CreateDontShowMe
            // can still widen the form afterwards without re-centring.
            CenterToScreen();

			//
			// create the checkbox and buttons for the messagebox
			//
			if (mHasDontShowMe)
			{
				// if the dontShowMe is turned ON, add the check box.
				CreateDontShowMe();
			}

            
            // add the buttons
            CreateButtons(mButtonNameString, mOkButtonNo, mCancelButtonNo, mDefaultButtonNo);


            // DialogBox appearance and message
            base.OnShown(e);
            
            // always focus default button after dialogbox appearance
            if (mDefaultButton != null)
            {
                // Focus is set after base.OnShown so that the default button keeps it once the
                // form is activated.
                mDefaultButton.Focus();
            }

            // Force a redraw to ensur we don't have leftover areas where they aren't redrawn
            // as desired, such as shrinking by just one pixel.
            this.Invalidate();
            this.Update();

            // remove the create region
            Region = null;

            return;
		}

		/// <summary>
        /// Create the each buttons and add them to the controls
        /// </summary>
        /// <param name="buttonLabels"> an array containing the string of button labels</param>
        /// <param name="okButton"> the index of the ok/yes/abort button in the button list</param>
        /// <param name="cancelButton">the index of the cancel/no/retry button in the button list</param>
        private void CreateButtons(string[] buttonLabels,int okButton, int cancelButton, int defaultButton)
        {
            // compute the height of the button
            int numOfButtons = buttonLabels.Length;

            // if there is no button, then return
            if (numOfButtons < 1)
            {
                return;
            }

            // adjust the defaultButton to the valid index
            if (defaultButton < 0)
            {
                defaultButton = 0;
            }
            else if (defaultButton >= numOfButtons)
            {
                defaultButton = numOfButtons - 1;
            }

            // create the buttons and add them to the Controls member variable of the messagebox so that
            // we can see them in the messagebox
            Button[] buttonArray = new Button[numOfButtons];
            int count = 0;

            int buttonWidth = 0;
            foreach (string buttonName in buttonLabels)
            {
                buttonArray[count] = new Button();
                buttonArray[count].AutoSize = true;
                buttonArray[count].Text = buttonName;

                this.Controls.Add(buttonArray[count]);

                // add the button width from all buttons
                buttonWidth += buttonArray[count].Width;
                count++;
            }
            // add the button spacing after adding all buttons
            buttonWidth += (numOfButtons - 1) * kButtonSpacing;

            // adjust the dialog width if it is too small
            int newWidth = buttonWidth + 2 * SystemInformation.FixedFrameBorderSize.Width
                + 2 * kSideMargin;

            if (this.Width < newWidth)
            {
                this.Width = newWidth;
            }

            // ---- add the event handler for each button
            int buttonTop, buttonLeft, componentNo;

            buttonTop = this.ClientSize.Height - kBottomMargin - kButtonHeight;
            // The button row is centred on the client width. A form widened just above still gives
            // a left edge of at least kSideMargin.
            buttonLeft = this.ClientSize.Width / 2 - buttonWidth / 2;

            /** add other events if more than two buttons cannot determine which button is ok, yes, abort, 
             *  or yes and no button, abort, retry button according to whether DialogResult is clicked or not, 
             * we have to add extra codes in this section        
             */
            // create the array of buttons
            for (componentNo = 0; componentNo < buttonArray.Length; componentNo++)
            {
                // compute the button location, left-align
                if (componentNo == 0)
                {
                    // the first row is excluded
                    buttonArray[componentNo].Location = new Point(buttonLeft, buttonTop);
                }
                else
                {
                    buttonArray[componentNo].Location = new Point(buttonArray[componentNo - 1].Right + kButtonSpacing,
                        buttonTop);
                }

                // Tag holds the button's index in the label array.
                buttonArray[componentNo].Tag = componentNo;

                // add accept button
                if (componentNo == okButton)
                {
                    AcceptButton = buttonArray[componentNo];
                }

                // add cancel button
                if (componentNo == cancelButton)
                {
                    CancelButton = buttonArray[componentNo];
                }

                buttonArray[componentNo].Click += new EventHandler(ButtonClick);
            }
            // The focused button can differ from the AcceptButton, so Enter and the initial focus
            // may trigger different buttons.
            mDefaultButton = buttonArray[defaultButton];

            return;
        }

        /// <summary>
        /// record which button is clicked, and close the messagebox
        /// </summary>
        private void ButtonClick(object sender, EventArgs e)
        {
            // record the clicked button name
            mClickedButtonName = ((Button)sender).Text;
            // Set before DialogResult: Mono closes a modal form as soon as DialogResult is set, and
            // OnClosed must then already know that a button chose the result.
            mButtonCloseMessageBox = true;

            // record this clicked button index in the button list
            Button clickButton = (Button)sender;

            // The label text is checked before AcceptButton and CancelButton. A custom button
            // whose text equals StringTable.Yes therefore returns Yes even when it is also the
            // okButton. Only labels that match none of these strings fall through to the Accept
            // and Cancel checks.
            if (clickButton.Text == StringTable.Yes)
            {
                DialogResult = DialogResult.Yes;
            }
            else if (clickButton.Text == StringTable.No)
            {
                DialogResult = DialogResult.No;
            }
            else if (clickButton.Text == StringTable.Abort)
            {
                DialogResult = DialogResult.Abort;
            }
            else if (clickButton.Text == StringTable.Retry)
            {
                DialogResult = DialogResult.Retry;
            }
            else if (StringTable.Ignore == clickButton.Text)
            {
                DialogResult = DialogResult.Ignore;
            }
            else if (clickButton == AcceptButton)
            {
                DialogResult = DialogResult.OK;
            }
            else if (clickButton == CancelButton)
            {
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                // Any other custom label, one that is neither the accept nor the cancel button,
                // also reports OK. Callers tell such buttons apart through ClickedButtonName.
                DialogResult = DialogResult.OK;
            }

            Close();
        }

        /// <summary>
        /// by pressing Esc key, close the messagebox and set DialogResult to Cancel
        /// </summary>
        /// <param name="keyData">Esc</param>
        /// <returns>True or flase</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the form without setting DialogResult. mButtonCloseMessageBox
            // therefore stays false, and OnClosed picks Cancel or No from the labels that are
            // present.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Paint the MessageBox GUI including icon and text.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The icon follows mShowIcon (false only for MessageBoxIcon.None), while the form's
            // ShowIcon property is always true.
            if (mShowIcon)
            {
                PaintIcon(e);
            }

            // In autowrap mode the BottomlessRichText control draws the text, so it is not painted
            // here as well.
            if (!mAutoWrap)
            {
                PaintText(e);
            }
        }

        /// <summary>
        /// Paint the message box icon.
        /// </summary>
        private void PaintIcon(PaintEventArgs e)
        {
            int xStart = kSideMargin;

            // the top of the icon
            int yStart = kTopMargin;

            // if there is no valid icon, use the default info icon
            if (mCurrentIcon == null || mCurrentIcon.Height <= 0 || mCurrentIcon.Width <= 0)
            {
                // When no icon was given, for example a null icon argument, the shared 32-px info
                // image is drawn in its place.
                e.Graphics.DrawImage(msInfoIcon.Bitmap, (float)xStart, (float)yStart, (float)kIconSize, (float)kIconSize);
            }
            else
            {
                // Draw the icon
                e.Graphics.DrawIcon(mCurrentIcon, new Rectangle(xStart, yStart, kIconSize, kIconSize));
            }
        }

        /// <summary>
        /// Paint the message box text.
        /// </summary>
        private void PaintText(PaintEventArgs e)
        {
            int xStart = kSideMargin + kIconMargin;

            // show icon or not
            if (mShowIcon)
            {
                xStart += kIconSize;
            }
            // the top of the text
            int yStart = kTopMargin;

            SolidBrush brush = new SolidBrush(Color.Black);

            // if there is only one line, the text should be vertical-aligned
            if (mLines.Length == 1)
            {
                // A single line is centred on the icon. With a 16-px line: 10 + 16 - 8 = 18.
                yStart = kTopMargin + kIconSize / 2 - mLineHeight / 2;
            }
            // draw the text line by line
            for (int rowNo = 0; rowNo < mLines.Length; rowNo++)
            {
                string rowText = mLines[rowNo];

                e.Graphics.DrawString(rowText, this.Font, brush, new PointF(xStart, yStart));
                yStart += mLineHeight + kSpaceBetweenRows;
            }
            brush.Dispose();
        }

        /// <summary>
        /// create the CheakMe check box and its message and add them to the contrl list
        /// </summary>
        private void CreateDontShowMe()
        {
            // add check box
            V12CheckBox dontShowAgain = new V12CheckBox();
            dontShowAgain.Checked = false;
            dontShowAgain.AutoSize = true;
            dontShowAgain.Text = StringTable.DontShowAgain;

            int cboxTop, innerForm_width, newWidth;

            System.Drawing.Size dontShowAgain_clientSize = ClientSize;
            // The checkbox sits directly above the button row, in the 30 px reserved by
            // MessageBoxSize.
            cboxTop = dontShowAgain_clientSize.Height - kBottomMargin - kButtonHeight - kDontShowMeHeight;

            dontShowAgain.Location = new Point(kSideMargin, cboxTop);
            dontShowAgain.Click += new EventHandler(this.DontShowMeAgainClick);
            
            this.Controls.Add(dontShowAgain);

            // adjust the Form size
            Size checkBoxSize = dontShowAgain.Size;
            innerForm_width = checkBoxSize.Width;

            newWidth = innerForm_width + 2 * kSideMargin + 2 * SystemInformation.FixedFrameBorderSize.Width;

            if (this.Width < newWidth)
            {
                this.Width = newWidth;
            }
        }

        /// <summary>
        /// the event handler of the "Don't show me" check box
        /// </summary>
        private void DontShowMeAgainClick(object sender, EventArgs e)
        {
            V12CheckBox check = (V12CheckBox)sender;
            bool state = check.Checked;

            // The setting is stored on every click, checked or unchecked, under "DontShowAgain_"
            // plus the ID. It is read back by CheckDontShow with the same key.
            CustomControlDefaults.SetDefault(kDontShowThisToMeAgainString, this.GetType(),
                "DontShowAgain_" + mDontShowMeID, state);
        }

        /// <summary>
        /// compare to the stored "Don't show me" bitmap, return boolean value to indicate if this messagebox should show
        /// </summary>
        /// <param name="dontShowMeID">the string identifying this messageboxes</param>
        /// <returns>true or false</returns>
        public static bool CheckDontShow(string dontShowMeID)
        {
            // A null or empty ID never suppresses a dialog.
            if (!String.IsNullOrEmpty(dontShowMeID))
            {
                // read setting
                bool dontshow = (bool)CustomControlDefaults.GetDefault(kDontShowThisToMeAgainString,
                    typeof(V12MessageBox), "DontShowAgain_" + dontShowMeID, false);

                if (dontshow)
                {
                    return true;
                }
            }
            return false;
        }
		#endregion

        #region public static methods
        
        /// <summary>
        /// Displays a message box with specified text.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                             string text)
        {
            return CreateV12MessageBox(parent, text, null, null, MessageBoxButtons.OK, null, null, false, null, false, false, -1);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text and caption.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent, 
                                                             string text, 
                                                             string title)
        {
            return CreateV12MessageBox(parent, text, null, title, MessageBoxButtons.OK, null, null, false, null, false, false, -1);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text, caption, and buttons.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                             string text, 
                                                             string title, 
                                                             MessageBoxButtons buttons)
        {   
            return CreateV12MessageBox(parent, text, null, title, buttons, null, null, false, null, false, false, -1);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                             string text, 
                                                             string title, 
                                                             MessageBoxButtons buttons, 
                                                             MessageBoxIcon icon)
        {
            return CreateV12MessageBox(parent, text, null, title, buttons, icon, null, false, null, false, false, -1);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon 
        /// and with the specified button as default.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                             string text, 
                                                             string title, 
                                                             MessageBoxButtons buttons, 
                                                             MessageBoxIcon icon,
                                                             MessageBoxDefaultButton defaultButton)
        {
            return CreateV12MessageBox(parent, text, null, title, buttons, icon, defaultButton, false, null, false, false, -1);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon and
        /// don't show me.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                             string text, 
                                                             string title, 
                                                             MessageBoxButtons buttons,
                                                             string dontShowAgainID)
        {
            return Show(parent, text, title, buttons, dontShowAgainID, false, false, -1);
        }

        
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                            string text, 
                                                            string title, 
                                                            MessageBoxButtons buttons,
                                                            string dontShowAgainID,
                                                            bool autoWrap,
                                                            bool helpButton,
                                                            int autoWrapWidth)
        {
            // A suppressed dialog answers as if its first, affirmative button had been clicked.
            // For example, YesNo gives Yes and RetryCancel gives Retry. ClickedButtonName is not
            // updated on this path.
            if (CheckDontShow(dontShowAgainID))
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OK:
                        return DialogResult.OK;
                    case MessageBoxButtons.OKCancel:
                        return DialogResult.OK;
                    case MessageBoxButtons.YesNo:
                        return DialogResult.Yes;
                    case MessageBoxButtons.YesNoCancel:
                        return DialogResult.Yes;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Abort;
                    case MessageBoxButtons.RetryCancel:
                        return DialogResult.Retry;
                    default:
                        return DialogResult.OK;
                }
            }
            return V12MessageBox.CreateV12MessageBox(parent,
                                                text,
                                                null,
                                                title,
                                                buttons,
                                                null,
                                                null,
                                                true,
                                                dontShowAgainID,
                                                autoWrap,
                                                helpButton,
                                                autoWrapWidth);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon and don't
        /// show me.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                             string text, 
                                                             string title, 
                                                             MessageBoxButtons buttons,
                                                             string dontShowAgainID,
                                                             MessageBoxIcon icon)
        {
            if (CheckDontShow(dontShowAgainID))
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OK:
                        return DialogResult.OK;
                    case MessageBoxButtons.OKCancel:
                        return DialogResult.OK;
                    case MessageBoxButtons.YesNo:
                        return DialogResult.Yes;
                    case MessageBoxButtons.YesNoCancel:
                        return DialogResult.Yes;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Abort;
                    case MessageBoxButtons.RetryCancel:
                        return DialogResult.Retry;
                    default:
                        return DialogResult.OK;
                }
            }
            return V12MessageBox.CreateV12MessageBox(parent,
                                                        text,
                                                        null,
                                                        title,
                                                        buttons,
                                                        icon,
                                                        null,
                                                        true,
                                                        dontShowAgainID,
                                                        false,
                                                        false,
                                                        -1);
        }
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon and don't
        /// show me.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                             string text, 
                                                             string title, 
                                                             MessageBoxButtons buttons,
                                                             string dontShowAgainID,
                                                             MessageBoxIcon icon,
                                                             MessageBoxDefaultButton defaultButton)
        {
            if (CheckDontShow(dontShowAgainID))
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OK:
                        return DialogResult.OK;
                    case MessageBoxButtons.OKCancel:
                        return DialogResult.OK;
                    case MessageBoxButtons.YesNo:
                        return DialogResult.Yes;
                    case MessageBoxButtons.YesNoCancel:
                        return DialogResult.Yes;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Abort;
                    case MessageBoxButtons.RetryCancel:
                        return DialogResult.Retry;
                    default:
                        return DialogResult.OK;
                }
            }
            return V12MessageBox.CreateV12MessageBox(parent,
                                                        text,
                                                        null,
                                                        title,
                                                        buttons,
                                                        icon,
                                                        defaultButton,
                                                        true,
                                                        dontShowAgainID,
                                                        false,
                                                        false,
                                                        -1);
        }
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                            string text, string title,
                                                            string[] buttonLabels, int okButton, int cancelButton)
        {
            return CreateUserDefinedV12MessBox(parent, text, null, title, false, buttonLabels, okButton, cancelButton,
                null, null, null, false, false, -1);
        }
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                            string text, string title,
                                                            string[] buttonLabels, int okButton, int cancelButton,
                                                            MessageBoxIcon icon)
        {
            return CreateUserDefinedV12MessBox(parent, text, null, title, false, buttonLabels, okButton, cancelButton,
                null, icon, null, false, false, -1);
        }
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                            string text, string title,
                                                            string[] buttonLabels, int okButton, int cancelButton,
                                                            MessageBoxIcon icon,
                                                            MessageBoxDefaultButton defaultButton)
        {
            return CreateUserDefinedV12MessBox(parent, text, null, title, false, buttonLabels, okButton, cancelButton,
                null, icon, defaultButton, false, false, -1);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                        string text, string title, 
                                                        bool hasDontShowMe, string[] buttonLabels, int okButton, int cancelButton, string dontShowMeID)
        {
            // With custom labels, a suppressed dialog always answers OK. This holds even when
            // okButton is -1 or points at a label that reads "No".
            if (CheckDontShow(dontShowMeID))
            {
                // if the dontShowAgainID option is ON or not is determinded in the above lines
                return DialogResult.OK;
            }
            return CreateUserDefinedV12MessBox(parent, text, null, title, hasDontShowMe, buttonLabels, okButton, cancelButton,
                    dontShowMeID, null, null, false, false, -1);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                                string text, string title, 
                                                                bool hasDontShowMe, string[] buttonLabels, int okButton, int cancelButton, string dontShowMeID,
                                                                MessageBoxIcon icon)
        {
            if (CheckDontShow(dontShowMeID))
            {
                // if the dontShowAgainID option is ON or not is determinded in the above lines
                return DialogResult.OK;
            }
            return CreateUserDefinedV12MessBox(parent, text, null, title, hasDontShowMe, buttonLabels, okButton, cancelButton,
                    dontShowMeID, icon, null, false, false, -1);
        }
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                                string text, string title, 
                                                                bool hasDontShowMe, string[] buttonLabels, int okButton, int cancelButton, string dontShowMeID,
                                                                MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (CheckDontShow(dontShowMeID))
            {
                // if the dontShowAgainID option is ON or not is determinded in the above lines
                return DialogResult.OK;
            }
            return CreateUserDefinedV12MessBox(parent, text, null, title, hasDontShowMe, buttonLabels, okButton, cancelButton,
                    dontShowMeID, icon, defaultButton, false, false, -1);
        }
        
		
        /// <summary>
        /// Displays a message box with specified text,buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                                   string text, 
                                                                   MessageBoxButtons buttons,
                                                                   MessageBoxIcon icon,
                                                                   MessageBoxDefaultButton defaultButton)
        {
            return CreateV12MessageBox(parent, text, null, null, buttons, icon, defaultButton, false, null, false, false, -1);
        }
        
        /// <summary>
        /// Displays a message box with specified text,buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                            string text,
                                                            MessageBoxButtons buttons,
                                                            string dontShowAgainID,
                                                            MessageBoxIcon icon,
                                                            MessageBoxDefaultButton defaultButton)
        {
            if (CheckDontShow(dontShowAgainID))
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OK:
                        return DialogResult.OK;
                    case MessageBoxButtons.OKCancel:
                        return DialogResult.OK;
                    case MessageBoxButtons.YesNo:
                        return DialogResult.Yes;
                    case MessageBoxButtons.YesNoCancel:
                        return DialogResult.Yes;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Abort;
                    case MessageBoxButtons.RetryCancel:
                        return DialogResult.Retry;
                    default:
                        return DialogResult.OK;
                }
            }
            return V12MessageBox.CreateV12MessageBox(parent,
                                                        text,
                                                        null,
                                                        null,
                                                        buttons,
                                                        icon,
                                                        defaultButton,
                                                        true,
                                                        dontShowAgainID,
                                                        false,
                                                        false,
                                                        -1);
        }
        
        /// <summary>
        /// Displays a message box with specified text, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                                string text, 
                                                                string[] buttonLabels, int okButton, int cancelButton,
                                                                MessageBoxIcon icon,
                                                                MessageBoxDefaultButton defaultButton)
        {
            return CreateUserDefinedV12MessBox(parent, text, null, null, false, buttonLabels, okButton, cancelButton,
                    null, icon, defaultButton, false, false, -1);
        }
        
        /// <summary>
        /// Displays a message box with specified text, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(IWin32Window parent,
                                                                string text, 
                                                                bool hasDontShowMe, string[] buttonLabels, int okButton, int cancelButton, string dontShowMeID,
                                                                MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (CheckDontShow(dontShowMeID))
            {
                // if the dontShowAgainID option is ON or not is determinded in the above lines
                return DialogResult.OK;
            }
            return CreateUserDefinedV12MessBox(parent, text, null, null, hasDontShowMe, buttonLabels, okButton, cancelButton,
                    dontShowMeID, icon, defaultButton, false, false, -1);
        }

        /////////////////////
        // New AutoWrap Methods
        ////////////////////////

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and option to autowrap message text.
        /// </summary>
        public static DialogResult Show(IWin32Window parent, string text,
            string title, MessageBoxButtons buttons, bool autowrap)
        {
            return CreateV12MessageBox(parent, text, null, title, buttons, null, null, false, null, autowrap, false, -1);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon, and option to autowrap message text.
        /// </summary>
        public static DialogResult Show(IWin32Window parent, string text,
            string title, MessageBoxButtons buttons,
            MessageBoxIcon icon, bool autowrap)
        {
            return CreateV12MessageBox(parent, text, null, title, buttons, icon, null, false, null, autowrap, false, -1);
        }
        
        
        /// <summary>
        /// Displays a message box with specified text, caption, and user defined buttons and option to autowrap message text.
        /// </summary>
        public static DialogResult Show(IWin32Window parent, string text,
            string title, string[] buttonLabels, int okButton, 
            int cancelButton, bool autowrap)
        {
            return CreateUserDefinedV12MessBox(parent, text, null, title, false, buttonLabels,
                okButton, cancelButton, null, null, null, autowrap, false, -1);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and don't
        /// show me.  Also includes the option to autowrap message text.
        /// </summary>
        public static DialogResult Show(IWin32Window parent, string text,
            string title, MessageBoxButtons buttons, string dontShowAgainID,
            bool autowrap)
        {
            if (CheckDontShow(dontShowAgainID))
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OK:
                        return DialogResult.OK;
                    case MessageBoxButtons.OKCancel:
                        return DialogResult.OK;
                    case MessageBoxButtons.YesNo:
                        return DialogResult.Yes;
                    case MessageBoxButtons.YesNoCancel:
                        return DialogResult.Yes;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Abort;
                    case MessageBoxButtons.RetryCancel:
                        return DialogResult.Retry;
                    default:
                        return DialogResult.OK;
                }
            }
            return V12MessageBox.CreateV12MessageBox(parent,
                                                text,
                                                null,
                                                title,
                                                buttons,
                                                null,
                                                null,
                                                true,
                                                dontShowAgainID,
                                                autowrap,
                                                false,
                                                -1);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon and
        /// default button.  Also includes the option to automatically wrap
        /// the message text.
        /// </summary>
        public static DialogResult Show(IWin32Window parent, string text,
            string title, MessageBoxButtons buttons,
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, bool autowrap)
        {
            return CreateV12MessageBox(parent, text, null, title, buttons, icon,
                defaultButton, false, null, autowrap, false, -1);
        }

        #endregion

        /// <summary>
        /// Displays a message box with specified text.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text)
        {
            // Overloads without a parent use CustomControlDefaults.TopLevelForm as the owner.
            return Show(CustomControlDefaults.TopLevelForm, text);
        }

        /// <summary>
        /// Displays a message box with specified text and caption.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, and buttons.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, MessageBoxButtons buttons)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, icon);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and  options.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and don't
        /// show me.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, MessageBoxButtons buttons, string dontShowAgainID)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, dontShowAgainID);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon, and
        /// don't show me.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, MessageBoxButtons buttons, string dontShowAgainID, MessageBoxIcon icon)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, dontShowAgainID, icon);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, icon, default
        /// button and don't show me.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, MessageBoxButtons buttons, string dontShowAgainID, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, dontShowAgainID, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, string[] buttonLabels, int okButton, int cancelButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttonLabels, okButton, cancelButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, string[] buttonLabels, int okButton, int cancelButton, MessageBoxIcon icon)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttonLabels, okButton, cancelButton, icon);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, string[] buttonLabels, int okButton, int cancelButton, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttonLabels, okButton, cancelButton, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text,
            string title, bool hasDontShowMe, string[] buttonLabels, int okButton, 
            int cancelButton, string dontShowMeID)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, hasDontShowMe, buttonLabels,
                okButton, cancelButton, dontShowMeID);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title, bool hasDontShowMe,
            string[] buttonLabels,int okButton, int cancelButton,
            string dontShowMeID, MessageBoxIcon icon)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, hasDontShowMe, buttonLabels, okButton,
                cancelButton, dontShowMeID, icon);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text,string title, bool hasDontShowMe,
            string[] buttonLabels, int okButton, int cancelButton,string dontShowMeID,
            MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, hasDontShowMe, buttonLabels, okButton,
                cancelButton, dontShowMeID, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, MessageBoxButtons buttons,
           MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, buttons, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, MessageBoxButtons buttons,
                                                            string dontShowAgainID, MessageBoxIcon icon,
                                                            MessageBoxDefaultButton defaultButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, buttons, dontShowAgainID, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string[] buttonLabels,
                                                            int okButton, int cancelButton, 
                                                            MessageBoxIcon icon,
                                                            MessageBoxDefaultButton defaultButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, buttonLabels, okButton, cancelButton, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, bool hasDontShowMe,
                                                            string[] buttonLabels, 
                                                            int okButton, int cancelButton,
                                                            string dontShowMeID, 
                                                            MessageBoxIcon icon, 
                                                            MessageBoxDefaultButton defaultButton)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, hasDontShowMe, buttonLabels, okButton,
                cancelButton, dontShowMeID, icon, defaultButton);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string title,
                                                            string[] buttonLabels,
                                                            int okButton, int cancelButton, 
                                                            string dontShowMeID)
        {
            // This overload always turns on the checkbox, unlike the plain custom-label overloads.
            return Show(CustomControlDefaults.TopLevelForm, text, title, true, buttonLabels, okButton,
                                cancelButton, dontShowMeID);
        }

        /// <summary>
        /// Displays a message box with specified text, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, 
                                                            MessageBoxButtons buttons,
                                                            MessageBoxDefaultButton defaultButton)
        {
            return V12MessageBox.CreateV12MessageBox(CustomControlDefaults.TopLevelForm,
                                                        text,
                                                        null,
                                                        null,
                                                        buttons,
                                                        null,
                                                        defaultButton,
                                                        false,
                                                        null,
                                                        false,
                                                        false, 
                                                        -1);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and other options
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, 
                                                            string title, 
                                                            MessageBoxButtons buttons, 
                                                            bool autowrap)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, autowrap);
        }

        
        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and icon.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, 
                                                            string title, 
                                                            MessageBoxButtons buttons, 
                                                            MessageBoxIcon icon, 
                                                            bool autowrap)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, icon, autowrap);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and 
        /// options.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, 
                                                            string title, 
                                                            string[] buttonLabels, 
                                                            int okButton, 
                                                            int cancelButton, 
                                                            bool autowrap)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttonLabels, okButton,
                cancelButton, autowrap);
        }

        /// <summary>
        /// Displays a message box with specified text, caption, buttons, and don't
        /// show me.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, 
                                                            string title, 
                                                            MessageBoxButtons buttons, 
                                                            string dontShowAgainID, 
                                                            bool autowrap)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, dontShowAgainID, autowrap);
        }

        public static System.Windows.Forms.DialogResult Show(string text, 
                                                            string title, 
                                                            MessageBoxButtons buttons, 
                                                            MessageBoxIcon icon, 
                                                            MessageBoxDefaultButton defaultButton,
                                                            bool autowrap)
        {
            return Show(CustomControlDefaults.TopLevelForm, text, title, buttons, icon, defaultButton, autowrap);
        }

        /// <summary>
        /// Displays an autowrapped message box with specified text, image list and other options.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, ImageList images, 
                                                            MessageBoxButtons buttons, MessageBoxIcon icon, 
                                                            string dontShowAgainID, bool helpButton)
        {
            // This overload always uses autowrap and passes no title. The image list is handed to
            // the text control for the message.
            if (CheckDontShow(dontShowAgainID))
            {
                switch (buttons)
                {
                    case MessageBoxButtons.OK:
                        return DialogResult.OK;
                    case MessageBoxButtons.OKCancel:
                        return DialogResult.OK;
                    case MessageBoxButtons.YesNo:
                        return DialogResult.Yes;
                    case MessageBoxButtons.YesNoCancel:
                        return DialogResult.Yes;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Abort;
                    case MessageBoxButtons.RetryCancel:
                        return DialogResult.Retry;
                    default:
                        return DialogResult.OK;
                }
            }
            return CreateV12MessageBox(CustomControlDefaults.TopLevelForm,
                                        text, images, null, buttons, icon, null, true, dontShowAgainID, true, helpButton, -1);
        }

        /// <summary>
        /// Displays an autowrapped message box with specified text, user defined buttons and other options.
        /// </summary>
        public static System.Windows.Forms.DialogResult Show(string text, string[] buttonLabels, int okButton,
            int cancelButton, MessageBoxIcon icon, string dontShowAgainID, bool helpButton)
        {
            if (CheckDontShow(dontShowAgainID))
            {
                // Suppressed custom-label dialogs answer OK, the same as the other custom-label
                // overloads.
                return DialogResult.OK;
            }
            return CreateUserDefinedV12MessBox(CustomControlDefaults.TopLevelForm,
                                        text, null, null, true, buttonLabels, okButton, cancelButton, dontShowAgainID,
                                        icon, null, true, helpButton, -1);
        }

		#region static methods


        private static int[] GetOKCancel(MessageBoxButtons buttons)
        {
            int[] result;
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    // Each pair holds the indexes of the accept and cancel buttons in the label
                    // arrays from GetButtonNameTable. -1 means there is no such button. The two
                    // tables must keep the same button order.
                    result = new int[2] { 0, -1 };
                    break;
                case MessageBoxButtons.OKCancel:
                    result = new int[2] { 0, 1 };
                    break;
                case MessageBoxButtons.YesNo:
                    result = new int[2] { 0, 1 };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    result = new int[2] { 0, 2 };
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    // AbortRetryIgnore has no accept or cancel button, so Enter does nothing
                    // special. Escape and X fall through to Cancel in OnClosed.
                    result = new int[2] { -1, -1 };
                    break;
                case MessageBoxButtons.RetryCancel:
                    result = new int[2] { -1, 1 };
                    break;
                default:
                    throw new System.ArgumentException("Unsupport MessageBoxButtons value");
            }

            return result;
        }

        private static string[] GetButtonNameTable(MessageBoxButtons buttons)
        {
            string[] result;
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    result = new string[] { StringTable.OK };
                    break;
                case MessageBoxButtons.OKCancel:
                    result = new string[] { StringTable.OK, StringTable.Cancel };
                    break;
                case MessageBoxButtons.YesNo:
                    result = new string[] { StringTable.Yes, StringTable.No };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    result = new string[] { StringTable.Yes, StringTable.No, StringTable.Cancel };
                    break;
                case MessageBoxButtons.RetryCancel:
                    result = new string[] { StringTable.Retry, StringTable.Cancel };
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    result = new string[] { StringTable.Abort, StringTable.Retry, StringTable.Ignore };
                    break;
                default:
                    throw new System.ArgumentException("Unsupport MessageBoxButtons value");
            }

            return result;
        }

        private static System.Drawing.Icon GetIcon(object icon, out bool showIcon)
        {
            System.Drawing.Icon result = null;

            showIcon = true;
            MessageBoxIcon mb;
            try
            {
                if (icon == null)
                {
                    return result;
                }
                // A value that fails to unbox to MessageBoxIcon is treated as no icon given, and
                // the info image is shown.
                mb = (MessageBoxIcon)icon;
            }
            catch
            {
                // not a valid message box icon value, ignore this value
                return result;
            }

            switch (mb)
            {
                // Information, Error, Stop and Warning share values with Asterisk, Hand and
                // Exclamation, so they land in these cases.
                case MessageBoxIcon.Asterisk:
                    result = System.Drawing.SystemIcons.Asterisk;
                    break;
                case MessageBoxIcon.Hand:
                    result = System.Drawing.SystemIcons.Error;
                    break;
                case MessageBoxIcon.Exclamation:
                    result = System.Drawing.SystemIcons.Exclamation;
                    break;
                case MessageBoxIcon.Question:
                    result = System.Drawing.SystemIcons.Question;
                    break;
                case MessageBoxIcon.None:
                    // None is the only value that hides the icon entirely. A null icon still shows
                    // the info image.
                    showIcon = false;
                    result = null;
                    break;
                default:
                    throw new System.ArgumentException("Unsupport MessageBoxIcon type");
            }

            return result;
        }

        private static int GetDefaultIndex(object defaultButton)
        {
            int result = -1;
            MessageBoxDefaultButton db;
            try
            {
                if (defaultButton == null)
                {
                    return result;
                }

                // As with the icon, a value that fails to unbox means there is no default button,
                // which CreateButtons turns into button 0.
                db = (MessageBoxDefaultButton)defaultButton;
            }
            catch
            {
                // not a valid default button value, ignore this value
                return result;
            }

            switch (db)
            {
                case MessageBoxDefaultButton.Button1:
                    result = 0;
                    break;
                case MessageBoxDefaultButton.Button2:
                    result = 1;
                    break;
                case MessageBoxDefaultButton.Button3:
                    result = 2;
                    break;

                default:
                    throw new System.ArgumentException("Unsupport MessageBoxDefaultButton type");
            }
            return result;
        }
        /// <summary>
        /// Create the messageBox with a set of pre-defined buttons. Show the messageBox.
        /// </summary>
        /// <param name="parent">The function must be called by a win32 object who impement the iwin32Window interface</param>
        /// <param name="text">The text of the message box</param>
        /// <param name="images">The image list</param>
        /// <param name="title">Title bar text</param>
        /// <param name="buttons">The pre-defined buttons</param>
        /// <param name="icon">The icon</param>
        /// <param name="defaultButton">The default button</param>
        /// <param name="hasDontShowMe">Allow turning off this message box in the future</param>
        /// <param name="dontShowMeID">An ID for the don't show me message box</param>
        /// <param name="autowrap">Whethe to autowrap a message</param>
        /// <param name="helpButton">Include the help button on the title bar</param>
        /// <param name="autoWrapWidth">The fixed width for the maximum message line.</param>
        /// <returns>A set of DialogResult</returns>
        private static DialogResult CreateV12MessageBox(IWin32Window parent,
                                                        string text,
                                                        ImageList images,
                                                        string title,
                                                        MessageBoxButtons buttons, 
                                                        object icon,
                                                        object defaultButton,
                                                        bool hasDontShowMe,
                                                        string dontShowMeID,
                                                        bool autowrap,
                                                        bool helpButton,
                                                        int autoWrapWidth)
        {
            // get the buttons being asked for from the predefined buttons
            string[] buttonLabels = GetButtonNameTable(buttons);

            // get the OK and Cancel button
            int[] okCancel = GetOKCancel(buttons);


            // convert the icon into an Icon object
            System.Drawing.Icon currentIcon = GetIcon(icon, out bool showIcon);
            int defaultIndex = GetDefaultIndex(defaultButton);

            // in server mode, return a default result without showing the messageBox
            if (msServerMode)
            {
                // Server mode answers with the cautious choice (Cancel, No or Ignore). The "don't
                // show again" path answers with the affirmative one instead. GetButtonNameTable
                // and GetOKCancel have already run at this point, so an unsupported
                // MessageBoxButtons value throws even in server mode. That is also why this switch
                // needs no default branch.
                switch (buttons)
                {
                    case MessageBoxButtons.OK:
                        return DialogResult.OK;
                    case MessageBoxButtons.OKCancel:
                        return DialogResult.Cancel;
                    case MessageBoxButtons.YesNo:
                        return DialogResult.No;
                    case MessageBoxButtons.YesNoCancel:
                        return DialogResult.Cancel;
                    case MessageBoxButtons.AbortRetryIgnore:
                        return DialogResult.Ignore;
                    case MessageBoxButtons.RetryCancel:
                        return DialogResult.Cancel;
                }
            }

            // our controls aren't locked for cross-thread calls
            Control.CheckForIllegalCrossThreadCalls = false;

            V12MessageBox mb = new V12MessageBox(parent, title, text, images, currentIcon,
                hasDontShowMe, buttonLabels, okCancel[0], okCancel[1],
                dontShowMeID, defaultIndex, showIcon,
                autowrap, helpButton, autoWrapWidth);

            // Set an empty Region so that the form doesn't appear until it's moved and we've
            // got our dialog centered.  We then remove this region in OnShown().
            System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, 0, 0);
            // The empty region hides the form while ShowDialog first displays it at its initial
            // size. OnShown sizes and centres the dialog and then clears the region, so the user
            // never sees the form before it is sized. If this line is removed, the unsized form
            // can flash on screen.
            mb.Region = new Region(r);
            
            DialogResult result = mb.ShowDialog();
            
            // The dialog is disposed once its result has been read. ShowDialog does not dispose
            // the form itself.
            mb.Dispose();
            return result;
        }


        /// <summary>
        /// Create the messageBox with a user defined buttons.  Show the messageBox.
        /// </summary>
        /// <param name="parent">Called by the win32 window object</param>
        /// <param name="text">Text appears in the message box</param>
        /// <param name="images">Icon list</param>
        /// <param name="title">title text name</param>
        /// <param name="hasDontShowMe">previously determined whether to creat the don't show me check box</param>
        /// <param name="buttonLabels">the text of all buttons</param>
        /// <param name="okButton">the sequence number of the button to click from returning OK</param>
        /// <param name="cancelButton">the sequence number of the button to click from returning cancel</param>
        /// <param name="dontShowMeID">ID for the don't show me</param>
        /// <param name="icon">the image of the message box icon</param>
        /// <param name="defaultButton">the first selected button</param>
        /// <param name="autowrap">autowrap for message box textr</param>
        /// <param name="helpButton">Allow the help button on the form</param>
        /// <param name="autoWrapWidth">The maximum width of the message box text.</param>
        /// <returns>A set of DialogResult</returns>
        private static DialogResult CreateUserDefinedV12MessBox(IWin32Window parent,
                                                                string text, 
                                                                ImageList images,
                                                                string title,
                                                                bool hasDontShowMe,
                                                                string[] buttonLabels,
                                                                int okButton,
                                                                int cancelButton,
                                                                string dontShowMeID,
                                                                object icon, 
                                                                object defaultButton,
                                                                bool autowrap,
                                                                bool helpButton,
                                                                int autoWrapWidth)
        {
            // convert the icon into a Icon object
            System.Drawing.Icon currentIcon = GetIcon(icon, out bool showIcon);
            int defaultIndex = GetDefaultIndex(defaultButton);
            

            // in server mode, return a default result without showing the messageBox
            if (msServerMode)
            {
                // With custom labels there is no way to tell which label is the negative one, so
                // server mode always answers Cancel, whatever the labels say.
                return DialogResult.Cancel;
            }

            // our controls aren't locked for cross-thread calls
            Control.CheckForIllegalCrossThreadCalls = false;

            V12MessageBox mb = new V12MessageBox(parent, title, text, images, currentIcon,
                hasDontShowMe, buttonLabels, okButton, 
                cancelButton, dontShowMeID, defaultIndex, showIcon,
                autowrap, helpButton, autoWrapWidth);

            // Set an empty Region so that the form doesn't appear until it's moved and we've
            // got our dialog centered.  We then remove this region in OnShown().
            System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, 0, 0);
            mb.Region = new Region(r);

            // The dialog is disposed once its result has been read.
            DialogResult result = mb.ShowDialog();
            mb.Dispose();
            return result;
        }
        #endregion

		#region V12MessageBox override

        /// <summary>
        /// close this messageBox
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            //if the user closes the form without pressing a buton using the X at the top right, we need to make
            //sure that we set a correct dialogResult. This should be the cancel or it then check if a NO button is
            //used
            if (!mButtonCloseMessageBox)
            {
                // Cancel is checked before No, so YesNoCancel closed with X or Escape gives
                // Cancel. YesNo gives No. OK or AbortRetryIgnore falls back to Cancel.
                if (ButtonNameContainString(StringTable.Cancel))
                {
                    DialogResult = DialogResult.Cancel;
                }
                else if (ButtonNameContainString(StringTable.No))
                {
                    DialogResult = DialogResult.No;
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                }
            }
            
            base.OnClosed(e);
        }

        /// <summary>
        /// this function will return true if any of the buttons in the message box contains the string
        /// specified
        /// </summary>
        /// <param name="nameString">Button name</param>
        /// <returns>Returns true or false</returns>
        private bool ButtonNameContainString(string nameString)
        {
            bool containString = false;

            foreach (string buttonName in mButtonNameString)
            {
                // This is an exact, case-sensitive comparison against the localised StringTable
                // text. A custom label such as "No thanks" does not count as No.
                if (buttonName == nameString)
                {
                    containString = true;
                    break;
                }
            }
            return containString;
        }

        #endregion

        public static bool ServerMode
        {
            // The server mode flag is static and applies process-wide to every later Show call, on
            // any thread.
            get { return msServerMode; }
            set { msServerMode = value; }
        }

        /// <summary>
        /// The fallback info image is loaded once and shared by all instances.
        /// </summary>
        private static V12Icon msInfoIcon = new V12Icon("info2_32.png", 0, 32, 32);
        private static bool msServerMode = false;
    }

}

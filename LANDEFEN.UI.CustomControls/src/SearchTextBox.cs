/*
 * A search box made of a borderless TextBox with a search icon and a delete button on the right.
 * It moves between three states. SearchNothing shows BackgroundString in grey italics with the
 * search icon. SearchAll is empty text ready for typing, with the delete button shown.
 * SearchSometing holds the user's text. Focus and text events of the inner TextBox pick the next
 * state through the SearchBoxState setter. The two ignore flags stop the code's own text and focus
 * changes from feeding back into those handlers. SearchString returns the typed text with a
 * trailing asterisk, and an empty string while the placeholder is shown.
 */
namespace LANDEFEN.UI.CustomControls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;

    public class SearchTextBox : UserControl
    {
        #region Private Fields

        /// <summary>
        /// Appended to the text by the SearchString getter, and removed once from the end by its
        /// setter.
        /// </summary>
        private static readonly string msAsteriskString = "*";


        private TextBox mTextBox;

        private ImageButton mDeleteButton;

        private string mBackgroundString;

        private Font mItalicFont;

        private SearchBoxState mSearchboxState;

        private PictureBox mSearchPictureBox;

        /// <summary>
        /// Raised around text written by the code, so TextChanged does not work out a new state
        /// from it. SearchStringChanged is still raised for those writes.
        /// </summary>
        private bool mIgnoreTextChange = false;

        /// <summary>
        /// Raised while SetSearchNothingState moves focus away, so the focus handlers do not switch
        /// state in the middle of that transition.
        /// </summary>
        private bool mIgnoreFocusChange = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SearchTextBox"/> class.
        /// </summary>
        public SearchTextBox()
        {
            InitializeComponent();

            mItalicFont = new Font(this.Font, FontStyle.Italic);

            mBackgroundString = string.Empty;
            mSearchboxState = SearchBoxState.SearchNothing;

            mTextBox.GotFocus += new EventHandler(mTextBox_GotFocus);
            mTextBox.LostFocus += new EventHandler(mTextBox_LostFocus);
            mTextBox.TextChanged += new EventHandler(mTextBox_TextChanged);

            mDeleteButton.Click += new EventHandler(mDeleteButton_Click);
        }
        #endregion

        #region Events
        public event EventHandler SearchStringChanged;
        #endregion

        #region Properties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string SearchString
        {
            get
            {
                // The placeholder counts as no search. Empty text gives "*", unless
                // BackgroundString is itself empty, in which case the placeholder check catches it
                // first and the result is an empty string.
                if (mTextBox.Text.Equals(mBackgroundString))
                {
                    return string.Empty;
                }

                return mTextBox.Text + msAsteriskString;
            }

            set
            {
                // Null or empty shows the placeholder. Otherwise one trailing asterisk is removed,
                // so "abc*" becomes "abc". The resulting text change then picks the state through
                // TextChanged.
                if (string.IsNullOrEmpty(value))
                {
                    value = mBackgroundString;
                }
                else
                {
                    string lastCharacter = value.Substring(value.Length - 1, 1);
                    if (lastCharacter.Equals(msAsteriskString))
                    {
                        value = value.Substring(0, value.Length - 1);
                    }
                }

                // Writing only on a real change avoids a TextChanged event, and a state re-check,
                // when the value is already shown.
                if (!value.Equals(mTextBox.Text))
                {   
                    mTextBox.Text = value;
                }
            }
        }


        /// <summary>
        /// A new value takes effect the next time the SearchNothing state is applied. Text that is
        /// already displayed is left unchanged.
        /// </summary>
        [Localizable(true)]
        public string BackgroundString
        {
            get { return mBackgroundString; }
            set { mBackgroundString = value; }
        }
        #endregion

        #region OnEvents
        /// <summary>
        /// Raises the <see cref="E:SearchStringChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnSearchStringChanged(EventArgs e)
        {
            if (SearchStringChanged != null)
            {
                SearchStringChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.FontChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> containing the event data.</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // The old italic font is released before the new one is made. Only the placeholder
            // uses it right away, because the other states use the parent's font.
            DisposingItalicFont();
            mItalicFont = new Font(this.Font, FontStyle.Italic);
            if (mSearchboxState == SearchBoxState.SearchNothing)
            {
                mTextBox.Font = mItalicFont;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Applies the starting state here rather than in the constructor, because the designer
            // assigns BackgroundString only after construction.
            UpdateSearchTextBoxByState(mSearchboxState);
        }
        #endregion

        #region Internal State
        private SearchBoxState SearchBoxState
        {
            get { return mSearchboxState; }
            // Does not store the value itself. Each Set*State method writes mSearchboxState while
            // applying its look.
            set
            {
                UpdateSearchTextBoxByState(value);
            }
        }
        #endregion

        #region Setting For State
        private void UpdateSearchTextBoxByState(SearchBoxState state)
        {
            switch (state)
            {
                case SearchBoxState.SearchNothing:
                    SetSearchNothingState();
                    break;
                case SearchBoxState.SearchAll:
                    SetSearchAllState();
                    break;
                case SearchBoxState.SearchSometing:
                    SetSearchSometingState();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Focus moves on to the next tab stop before the placeholder is written. The flag stops
        /// the LostFocus handler from running the same transition again while the text is still
        /// empty.
        /// </summary>
        private void SetSearchNothingState()
        {
            mIgnoreFocusChange = true;
            if (this.Parent != null)
            {
                this.Parent.SelectNextControl(this, true, true, true, false);
            }
            mIgnoreFocusChange = false;

            mSearchboxState = SearchBoxState.SearchNothing;
            SetTextBoxToNothingState();

            ShowSearchIcon();
        }

        private void SetSearchAllState()
        {
            mSearchboxState = SearchBoxState.SearchAll;
            SetTextBoxToSearchAll();

            ShowDeleteButton();
        }

        private void SetSearchSometingState()
        {
            mSearchboxState = SearchBoxState.SearchSometing;
            SetTextBoxToSearchSomething();

            ShowDeleteButton();
        }

        private void SetTextBoxToNothingState()
        {
            // Writing the placeholder here must not count as typing, otherwise TextChanged would
            // treat it as a new state.
            mIgnoreTextChange = true;
            mTextBox.Text = mBackgroundString;
            mIgnoreTextChange = false;

            mTextBox.ForeColor = Color.Gray;
            mTextBox.Font = mItalicFont;
        }

        private void SetTextBoxToSearchAll()
        {
            mIgnoreTextChange = true;
            mTextBox.Text = string.Empty;
            mIgnoreTextChange = false;
            // Puts the caret at the start with no selection, ready for typing.
            mTextBox.SelectionStart = 0;
            mTextBox.SelectionLength = 0;

            mTextBox.ForeColor = Color.Black;
            // Typed text uses the parent's font (its own without a parent) instead of the italic
            // one.
            mTextBox.Font = this.Parent != null ? this.Parent.Font : this.Font;
        }

        /// <summary>
        /// Leaves the text as the user typed it and changes only colour and font, so it raises no
        /// TextChanged event.
        /// </summary>
        private void SetTextBoxToSearchSomething()
        {
            mTextBox.ForeColor = Color.Black;
            mTextBox.Font = this.Parent != null ? this.Parent.Font : this.Font;
        }

        private void ShowSearchIcon()
        {
            mDeleteButton.Visible = false;
            mSearchPictureBox.Visible = true;
        }

        private void ShowDeleteButton()
        {
            mSearchPictureBox.Visible = false;
            mDeleteButton.Visible = true;
        }

        #endregion

        #region Events
        private void mDeleteButton_Click(object sender, EventArgs e)
        {
            // Resets to the placeholder and moves focus away. Listeners are still told through
            // SearchStringChanged, because the text changes.
            this.SearchBoxState = SearchBoxState.SearchNothing;
        }

        private void mTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!mIgnoreTextChange)
            {
                // Empty text is checked first, so with an empty BackgroundString an empty box
                // counts as SearchAll. Typing text exactly equal to the placeholder switches to
                // SearchNothing, which moves focus away.
                if (IsSearchAllState)
                {
                    this.SearchBoxState = SearchBoxState.SearchAll;
                }
                else if (IsSearchNothingState)
                {
                    this.SearchBoxState = SearchBoxState.SearchNothing;
                }
                else
                {
                    this.SearchBoxState = SearchBoxState.SearchSometing;
                }
            }

            // Raised for every text change, including those made by the code itself while
            // mIgnoreTextChange is set.
            OnSearchStringChanged(e);
        }

        private void mTextBox_LostFocus(object sender, EventArgs e)
        {
            if (mIgnoreFocusChange)
            {
                return;
            }

            // Leaving for the delete button keeps the current state, and the button's Click
            // handler resets the box instead.
            if (mDeleteButton.Focused)
            {
                return;
            }

            // Only an empty box goes back to the placeholder when focus leaves. Typed text stays
            // as it is.
            if (IsSearchAllState)
            {
                this.SearchBoxState = SearchBoxState.SearchNothing;
            }
        }

        private void mTextBox_GotFocus(object sender, EventArgs e)
        {
            if (mIgnoreFocusChange)
            {
                return;
            }

            // Entering a box that shows the placeholder clears it, so the user types into empty
            // text.
            if (IsSearchNothingState)
            {
                this.SearchBoxState = SearchBoxState.SearchAll;
            }
        }
        #endregion

        #region Some Private Function
        private bool IsSearchAllState
        {
            get { return string.IsNullOrEmpty(mTextBox.Text); }
        }

        private bool IsSearchNothingState
        {
            get { return mTextBox.Text.Equals(mBackgroundString); }
        }

        /// <summary>
        /// Nulls the field so a second call, for example from Dispose after a font change, does
        /// nothing.
        /// </summary>
        private void DisposingItalicFont()
        {
            if (mItalicFont != null)
            {
                mItalicFont.Dispose();
                mItalicFont = null;
            }
        }
        #endregion

        #region  Auto genetated

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the italic font is released here. The child controls are disposed by the
                // base class through the Controls collection.
                DisposingItalicFont();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mTextBox = new System.Windows.Forms.TextBox();
            this.mSearchPictureBox = new System.Windows.Forms.PictureBox();
            this.mDeleteButton = new LANDEFEN.UI.CustomControls.ImageButton();
            ((System.ComponentModel.ISupportInitialize)(this.mSearchPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mTextBox
            // 
            this.mTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.mTextBox.BackColor = System.Drawing.Color.White;
            this.mTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mTextBox.Location = new System.Drawing.Point(0, 2);
            this.mTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.mTextBox.Name = "mTextBox";
            this.mTextBox.Size = new System.Drawing.Size(110, 13);
            this.mTextBox.TabIndex = 0;
            // 
            // mSearchPictureBox
            // 
            this.mSearchPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Right)));
            this.mSearchPictureBox.BackColor = System.Drawing.Color.White;
            this.mSearchPictureBox.Image = global::LANDEFEN.UI.CustomControls.Properties.Resources.Search_Filter_Box_Search;
            this.mSearchPictureBox.Location = new System.Drawing.Point(84, 0);
            this.mSearchPictureBox.Margin = new System.Windows.Forms.Padding(0);
            this.mSearchPictureBox.Name = "mSearchPictureBox";
            this.mSearchPictureBox.Size = new System.Drawing.Size(16, 18);
            this.mSearchPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.mSearchPictureBox.TabIndex = 2;
            this.mSearchPictureBox.TabStop = false;
            // 
            // mDeleteButton
            // 
            this.mDeleteButton.BackColor = System.Drawing.Color.White;
            this.mDeleteButton.DisabledImage = global::LANDEFEN.UI.CustomControls.Properties.Resources.Search_Filter_Box_Delete;
            this.mDeleteButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.mDeleteButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.mDeleteButton.FlatAppearance.BorderSize = 0;
            this.mDeleteButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.White;
            this.mDeleteButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.White;
            this.mDeleteButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.White;
            this.mDeleteButton.ForeColor = System.Drawing.Color.White;
            this.mDeleteButton.Image = global::LANDEFEN.UI.CustomControls.Properties.Resources.Search_Filter_Box_Delete;
            this.mDeleteButton.Location = new System.Drawing.Point(84, 0);
            this.mDeleteButton.Margin = new System.Windows.Forms.Padding(0);
            this.mDeleteButton.Name = "mDeleteButton";
            this.mDeleteButton.RolloverImage = global::LANDEFEN.UI.CustomControls.Properties.Resources.Search_Filter_Box_Delete;
            this.mDeleteButton.Size = new System.Drawing.Size(16, 18);
            this.mDeleteButton.TabIndex = 1;
            this.mDeleteButton.TabStop = false;
            this.mDeleteButton.UseVisualStyleBackColor = true;
            this.mDeleteButton.Visible = false;
            // 
            // SearchTextBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.mSearchPictureBox);
            this.Controls.Add(this.mDeleteButton);
            this.Controls.Add(this.mTextBox);
            this.Name = "SearchTextBox";
            this.Size = new System.Drawing.Size(100, 18);
            ((System.ComponentModel.ISupportInitialize)(this.mSearchPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
    }
}

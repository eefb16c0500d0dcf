/*
 * Button that paints only an image, switching among three stored ones: a default image, a rollover
 * image while the mouse is over the enabled button, and a disabled image while it is disabled.
 * Setting Image records the default, and mouse enter, mouse leave and enabled changes swap the
 * displayed image through BaseImage. The flat-style checked, pressed and hover colours follow
 * BackColor whenever it changes. OnPaint clears to the back colour, draws the current image at its
 * own size from the top-left corner, and adds a focus rectangle when focused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// this control provides a few states for the Image button
    /// </summary>
    public class ImageButton : Button
    {
        /// <summary>
        /// AllPaintingInWmPaint skips the separate background-erase message, leaving OnPaint's
        /// Clear as the background fill.
        /// </summary>
        public ImageButton()
        {
            InitializeComponent();
            UpdateFlatAppearanceBackColor();
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }
 
        #region Properties

        /// <summary>
        /// Setting stores the image as the default that mouse leave and re-enabling return to, and
        /// shows it at once. Reading returns whatever is shown now, which may be the rollover or
        /// disabled image.
        /// </summary>
        [Category("Appearance")]
        public new Image Image
        {
            get { return base.Image; }
            set
            {
                mDefaultImage = value;
                base.Image = value;
            }
        }

        /// <summary>
        /// Changes only the displayed image and leaves the stored default alone; the state handlers
        /// switch images through it.
        /// </summary>
        protected Image BaseImage
        {
            get { return base.Image; }
            set { base.Image = value; }
        }

        /// <summary>
        /// Shown on mouse enter while enabled, and left null it blanks the button then; setting it
        /// does not change what is currently shown.
        /// </summary>
        [Category("Appearance")]
        public Image RolloverImage
        {
            get { return mRolloverImage; }
            set { mRolloverImage = value; }
        }

        /// <summary>
        /// Shown while the button is disabled; setting it takes effect at the next change of
        /// Enabled.
        /// </summary>
        [Category("Appearance")]
        public Image DisabledImage
        {
            get { return mDisabledImage; }
            set { mDisabledImage = value; }
        }

        #endregion

        #region Overrides

        protected override void OnPaint(PaintEventArgs pevent)
        {
            pevent.Graphics.SetClip(pevent.ClipRectangle);
            pevent.Graphics.Clear(BackColor);

            // draw the icon on top of the graphics
            if (Image != null)
            {
                // The image is drawn unscaled at the top-left corner, so anything larger than the
                // button is cut off at its edges.
                int x = 0;
                int y = 0;
                pevent.Graphics.DrawImage(BaseImage, x, y, BaseImage.Width, BaseImage.Height);
            }

            // reset clipping so focus rect is drawn correctly
            pevent.Graphics.ResetClip();

            // Draw focus rectangle
            if (Focused)
            {
                Rectangle buttonRect = new Rectangle(0, 0, Width, Height);
                ControlPaint.DrawFocusRectangle(pevent.Graphics, buttonRect);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // Skipped while disabled so hovering never replaces the disabled image.
            if (this.Enabled)
            {
                BaseImage = mRolloverImage;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (this.Enabled)
            {
                BaseImage = mDefaultImage;
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            UpdateFlatAppearanceBackColor();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            if (!this.Enabled)
            {
                BaseImage = mDisabledImage;
            }
            else
            {
                // Re-enabling picks the rollover or default image from where the cursor is at that
                // moment, since it may already be over the button.
                Point mousePosition = this.PointToClient(Cursor.Position);
                Rectangle controlBounds = new Rectangle(0, 0, this.Width, this.Height);
                if (controlBounds.Contains(mousePosition))
                {
                    BaseImage = mRolloverImage;
                }
                else
                {
                    BaseImage = mDefaultImage;
                }
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Called from the constructor and on every BackColor change so flat-style interaction
        /// colours match the background.
        /// </summary>
        private void UpdateFlatAppearanceBackColor()
        {
            this.FlatAppearance.CheckedBackColor = this.BackColor;
            this.FlatAppearance.MouseDownBackColor = this.BackColor;
            this.FlatAppearance.MouseOverBackColor = this.BackColor;
        }

        #endregion

        /// <summary>
        /// Each image starts null, and null leaves the button showing only its back colour in that
        /// state.
        /// </summary>
        private Image mDefaultImage = null;
        private Image mRolloverImage = null;
        private Image mDisabledImage = null;

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FlatAppearance
            // 
            this.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.FlatAppearance.BorderSize = 0;
            this.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            // 
            // ImageButton
            // 
            this.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}

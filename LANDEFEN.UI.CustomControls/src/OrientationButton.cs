/*
 * A button that paints itself. It clears to BackColor, then draws a 2-pixel blue frame when Toggle
 * is on, or a SelectionColorBlend gradient while the pointer is over it. It then draws its own
 * centred Image, which hides Button.Image, and a focus rectangle. Toggle switches BackColor to
 * white and restores the colour saved by the BackColorChanged handler. Enter presses the form's
 * AcceptButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace LANDEFEN.UI.CustomControls {
	public class OrientationButton : Button {
        private System.Drawing.Drawing2D.ColorBlend mColorBlend;
        private Color mBackColor = Color.Empty;

		public OrientationButton() {
            this.ImageAlign = ContentAlignment.MiddleCenter;
            this.FlatAppearance.MouseOverBackColor = Color.White;

            // Keeps mBackColor in step with colours set while the button is not toggled.
            this.BackColorChanged += new System.EventHandler(OrientationButton_BackColorChanged);
            mColorBlend = UIColorManager.GetColorEntry("SelectionColorBlend").ColorBlend;
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

		public bool Toggle {
			get {
				return mToggle;
			}
			set {
                mToggle = value;
                Invalidate();
                // mToggle is set first, so setting BackColor to white fires the handler with
                // mToggle true and the saved colour is kept.
                ChangedBackColor();
			}
		}

        /// <summary>
        /// OnPaint draws this image and does not call the base paint, so only this image is drawn.
        /// </summary>
        public new Image Image {
            get {
                return mImage;
            }
            set {
				mImage = value;
			}
        }

        protected override void OnPaint(PaintEventArgs pevent) {
            pevent.Graphics.Clear(this.BackColor);
            if (mToggle) {
                Pen pen = new Pen(Color.FromArgb(49, 106, 197), 2);

                using (pen) {
                    pevent.Graphics.DrawRectangle(pen, 0, 0, this.Width, this.Height);
                }
            }
            else if (mNeedHighlight) {
                System.Drawing.Rectangle temp = pevent.ClipRectangle;
                System.Drawing.Drawing2D.LinearGradientBrush br = new System.Drawing.Drawing2D.LinearGradientBrush(temp, Color.White, Color.White, 90f);
                br.InterpolationColors = mColorBlend;
                pevent.Graphics.FillRectangle(br, temp);
                br.Dispose();
            }

            if (mImage != null) {
                // Centred, then offset 2 pixels up and left. For example, Width 32 and an image 16
                // wide give x = 6.
                pevent.Graphics.DrawImage(mImage, new Point((this.Width - mImage.Width) / 2 - 2, (this.Height - mImage.Height) / 2 - 2));
            }

            if (this.Focused) {
                Rectangle rect = new Rectangle(1, 1, this.Width - 2, this.Height - 2);
                ControlPaint.DrawFocusRectangle(pevent.Graphics, rect);
            }
        }

        protected override void OnMouseEnter(EventArgs e) {
            base.OnMouseEnter(e);
            // OnPaint reads this flag to draw the hover gradient.
            mNeedHighlight = true;
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave(e);
            mNeedHighlight = false;
        }

        protected override bool ProcessDialogKey(Keys keyData) {
            // Enter clicks the form's AcceptButton even when that is another button; otherwise
            // default key handling runs.
            if (keyData == Keys.Enter) {
                Form form = this.FindForm();
                if ((form != null) && (form.AcceptButton != null)) {
                    form.AcceptButton.PerformClick();
                    return true;
                }

            }
            return base.ProcessDialogKey(keyData);
        }

        private void ChangedBackColor() {
            if (Toggle) {
                BackColor = Color.White;
            }
            else {
                BackColor = mBackColor;
            }
        }

		#region Private Data
		private bool mToggle;
        private bool mNeedHighlight;
        private Image mImage;
        #endregion

        private void OrientationButton_BackColorChanged(object sender, System.EventArgs e) {
            // Colours set while toggled, including the white from ChangedBackColor, are not saved.
            if (!mToggle) {
                mBackColor = this.BackColor;
            }
        }
	}
}

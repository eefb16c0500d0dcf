/*
 * A one-row table that shows a label and an image side by side, with a percent column padding the
 * right. SetTextImage stores the text and image and rebuilds the layout, and every resize then
 * refits the label's width so the image stays in view.
 */
namespace LANDEFEN.UI.CustomControls.Wizard {

using System;
using System.Windows.Forms;
using System.Drawing;

	public class TextImageControl : TableLayoutPanel {

		string mText;

		Image mImage;

		Label mLabel;

		PictureBox mPictureBox;

		public TextImageControl() {
			Label l = new Label();
 			// A throwaway Label's default height gives the panel one text line's height before any
 			// content is set.
 			Height = l.Height;
			l.Dispose();
		}

		public void SetTextImage(string text, Image image) {
			ThrowHelper.CheckStringNullOrEmpty(text, "text");
			ThrowHelper.CheckArgumentNull(image, "image");
			
			mText = text;
			mImage = image;

			InitializeComponent();
		}

		protected override void OnSizeChanged (EventArgs e) {
			base.OnSizeChanged (e);
			if (mLabel != null && mPictureBox != null) {
			  mLabel.Width = GetLabelWidth();
			}
		}


		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);

			if (disposing) {
				if (mLabel != null) {
					mLabel.Dispose();
				}
				if (mPictureBox != null) {
					mPictureBox.Dispose();
				}
			}
		}

		private Label Label {
			get {
				if (mLabel == null) {
					mLabel = new Label();
					mLabel.Margin = new Padding(0);
					mLabel.AutoSize = false;
					mLabel.AutoEllipsis = true;
				}
				return mLabel;
			}
		}

		private PictureBox PictureBox {
			get {
				if (mPictureBox == null) {
					mPictureBox = new PictureBox();
					mPictureBox.Margin = new Padding(0);
				}
				return mPictureBox;
			}
		}

		private void ClearPanel() {
			if (Controls.Count > 0) {
				Controls.Clear();
			}
			if (ColumnStyles.Count > 0) {
				ColumnStyles.Clear();
				ColumnCount = 0;
			}
			if (RowStyles.Count > 0) {
				RowStyles.Clear();
				RowCount = 0;
			}
		}

		/// Do not allow the width of the label to extend the overall width of the control.
		/// Ellipsis will be added as necessary.
		private int GetLabelWidth() {

			int textWidth, imageWidth;
			Size size = TextRenderer.MeasureText(mText, Font);
			textWidth = size.Width + 2;
			// Example: a 200 px panel with a 16 px image and text measuring 250 px gives min(252,
			// 182) = 182, and the label shows an ellipsis.
			imageWidth = Width - mImage.Size.Width - 2;
			return Math.Min(textWidth, imageWidth);
		}


		/// <summary>
		/// ClearPanel runs first, so repeated SetTextImage calls replace the row and columns rather
		/// than adding more.
		/// </summary>
		private void InitializeComponent() {
			SuspendLayout();

			ClearPanel();

			// 
			// Text
			//
			RowStyles.Add(new RowStyle(SizeType.AutoSize));

			Label.Text = mText;
			Label.Width = GetLabelWidth();

			ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			Controls.Add(Label, 0, 0);


			//
			// Image
			//
			PictureBox.Size = mImage.Size;
			PictureBox.Image = mImage;
			ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			Controls.Add(PictureBox, 1, 0);

			// Pad the right with a cell
			ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1F));

			ResumeLayout(false);
			PerformLayout();

		}

	}
}

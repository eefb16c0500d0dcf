/*
 * Dialog that shows a bitmap as its background, with the client area sized to the image, plus
 * Close, Help and Print buttons. Print runs a one-page PrintDocument whose handler places the
 * image in the printable area. An exception from printing is shown in a message box instead of
 * propagating.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Simple form that displays a bitmap on its background
    /// </summary>
	public class BitmapForm : Form
	{
		private IContainer components;
		private Button mCloseButton;
		private Button mHelpButton;
		private Button mPrintButton;

        /// <summary>
        /// Constructor that also asks for the bitmap to show on the background
        /// </summary>
		public BitmapForm(Bitmap image)
		{
			this.BackgroundImage = image;
			InitializeComponent();
			// This is set after InitializeComponent, whose ApplyResources call for the form can
			// set its size, so the image's size is the one kept.
			this.ClientSize = image.Size;
		}

        private void OnPrintButtonClick(object sender, EventArgs e)
		{
			using (PrintDocument printDoc = new PrintDocument())
			{
				printDoc.PrintPage += OnPrintDocument;
				try
				{
					printDoc.Print();
				}
				catch (System.Exception exc)
				{
					// Show message
					V12MessageBox.Show(exc.Message, StringTable.PrintBitmapErrorMessageTitle, MessageBoxButtons.OK);
				}
				finally
				{
					// The handler is detached whether or not printing failed.
					printDoc.PrintPage -= OnPrintDocument;
				}
			}
		}

        private void OnHelpButtonClick(object sender, EventArgs e)
		{
			OnHelpRequested(new HelpEventArgs(Cursor.Position));
		}

        private void OnPrintDocument(object sender, PrintPageEventArgs e)
		{
			Image image = BackgroundImage;
			e.PageSettings.Margins = new Margins(10, 10, 10, 10);
			int w = image.Width;
			int h = image.Height;
			int pw, ph;
			int px0, py0;

			pw = (int)e.PageSettings.PrintableArea.Width;
			ph = (int)e.PageSettings.PrintableArea.Height;
			px0 = (int)e.PageSettings.PrintableArea.X;
			py0 = (int)e.PageSettings.PrintableArea.Y;

			Rectangle dr = new Rectangle(0, 0, 0, 0);

			// Each axis is handled on its own. An image at least as large as the printable extent
			// is scaled to fill it; otherwise it is centered at pixel size. With pw 800 and w 300,
			// xc is 250.
			if (w >= pw)
			{
				dr.X = px0;
				dr.Width = pw;
			}
			else
			{
				int xc = pw / 2 - w / 2;
				dr.X = px0 + xc;
				dr.Width = w;
			}

			if (h >= ph)
			{
				dr.Y = py0;
				dr.Height = ph;
			}
			else
			{
				int yc = ph / 2 - h / 2;
				dr.Y = py0 + yc;
				dr.Height = h;
			}

			e.Graphics.DrawImage(image, dr, 0, 0, w, h, GraphicsUnit.Pixel);
			// Only one page is ever printed.
			e.HasMorePages = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BitmapForm));
			this.mCloseButton = new Button();
			this.mHelpButton = new Button();
			this.mPrintButton = new Button();
			this.SuspendLayout();
			// 
			// mCloseButton
			// 
			resources.ApplyResources(this.mCloseButton, "mCloseButton");
			this.mCloseButton.DialogResult = DialogResult.OK;
			this.mCloseButton.Name = "mCloseButton";
			// 
			// mHelpButton
			// 
			resources.ApplyResources(this.mHelpButton, "mHelpButton");
			this.mHelpButton.Name = "mHelpButton";
			this.mHelpButton.UseVisualStyleBackColor = true;
			this.mHelpButton.Click += new EventHandler(this.OnHelpButtonClick);
			// 
			// mPrintButton
			// 
			resources.ApplyResources(this.mPrintButton, "mPrintButton");
			this.mPrintButton.Name = "mPrintButton";
			this.mPrintButton.UseVisualStyleBackColor = true;
			this.mPrintButton.Click += new EventHandler(this.OnPrintButtonClick);
			// 
			// BitmapForm
			// 
			this.AcceptButton = this.mCloseButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.mCloseButton;
			this.Controls.Add(this.mPrintButton);
			this.Controls.Add(this.mHelpButton);
			this.Controls.Add(this.mCloseButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BitmapForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.ResumeLayout(false);
		}
	}

} // namespace

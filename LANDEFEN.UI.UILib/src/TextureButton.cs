/*
 * Provides a texture picker control made of a preview box, a browse button and a name label. The
 * button, or a double-click on the preview, opens a file dialog and loads the chosen file through
 * the bitmap manager. Images wider or taller than the default Direct3D adapter's hardware texture
 * limit are rejected, and the user is asked again until a valid file is loaded or the dialog is
 * cancelled. Setting Texture refreshes the preview and the label and raises TextureChanged. When
 * the label's text is wider than the label, hovering shows the full name in a tooltip after a
 * delay.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LANDEFEN.CoreApi;
using LANDEFEN.BitmapApi;
using System.ComponentModel;
using System.IO;
using LANDEFEN.UI.CustomControls;
using Microsoft.DirectX.Direct3D;

namespace LANDEFEN.UI.UILib
{
    public class TextureButton : UserControl
    {
        /// <summary>
        /// Key object under which TextureChanged handlers are stored in the control's Events list.
        /// </summary>
        private static readonly object msTextureChangedEvent = new object();
        private static readonly String msHasNoPreviewString = StringTable.GetString("HasNoPreviewString");

        /// <summary>
        /// Screen position where the pending or shown tooltip was started; -1 means none yet.
        /// </summary>
        private int mTipx = -1;
        private int mTipy = -1;
        /// <summary>
        /// Last cursor position seen, used to ignore MouseMove events where the cursor did not
        /// move.
        /// </summary>
        private System.Drawing.Point mLastCursorPosition = Point.Empty;
        private System.Windows.Forms.PictureBox mPreviewBox;
        private System.Windows.Forms.Button mButton;
        private BitmapFrame mTexture;
        private Bitmap mBitmap;
        private Label mPictureNameLabel;
        private Timer mTimer;
        private IContainer components;
        private V12ToolTip mPictureNameToolTip;
        /// <summary>
        /// Hardware texture limit, read once in the constructor and used by CheckImageSize.
        /// </summary>
        private Size mMaxTextureSize;

        public TextureButton()
        {
            InitializeComponent();
            // Created after InitializeComponent so the preview box exists and its size can be
            // used.
            mBitmap = new Bitmap(mPreviewBox.Width, mPreviewBox.Height);
            mMaxTextureSize = GetMaxTextureSize();
            mPictureNameLabel.Text = msHasNoPreviewString;
        }

        public event EventHandler TextureChanged
        {
            add { Events.AddHandler(msTextureChangedEvent, value); }
            remove { Events.RemoveHandler(msTextureChangedEvent, value); }
        }

        protected virtual void OnTextureChanged(EventArgs e)
        {
            EventHandler textureChanged = (EventHandler)Events[msTextureChangedEvent];
            if (textureChanged != null)
            {
                textureChanged(this, e);
            }
        }

        [Category("Property")]
        [Description("Texture")]
        public BitmapFrame Texture
        {
            get { return mTexture; }

            set
            {
                // Assigning the same object again does nothing and raises no event. A different
                // object with the same content still rebinds and raises the event.
                if (ReferenceEquals(mTexture, value))
                {
                    return;
                }

                mTexture = value;
                BindImage();
                OnTextureChanged(EventArgs.Empty);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextureButton));
            this.mPreviewBox = new System.Windows.Forms.PictureBox();
            this.mButton = new System.Windows.Forms.Button();
            this.mPictureNameLabel = new System.Windows.Forms.Label();
            this.mTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.mPreviewBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mPreviewBox
            // 
            resources.ApplyResources(this.mPreviewBox, "mPreviewBox");
            this.mPreviewBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mPreviewBox.Name = "mPreviewBox";
            this.mPreviewBox.TabStop = false;
            this.mPreviewBox.DoubleClick += new System.EventHandler(this.mPreviewBox_DoubleClick);
            // 
            // mButton
            // 
            resources.ApplyResources(this.mButton, "mButton");
            this.mButton.AutoEllipsis = true;
            this.mButton.Name = "mButton";
            this.mButton.UseVisualStyleBackColor = true;
            this.mButton.Click += new System.EventHandler(this.ButtonClickHandler);
            // 
            // mPictureNameLabel
            // 
            resources.ApplyResources(this.mPictureNameLabel, "mPictureNameLabel");
            this.mPictureNameLabel.AutoEllipsis = true;
            this.mPictureNameLabel.Name = "mPictureNameLabel";
            this.mPictureNameLabel.MouseLeave += new System.EventHandler(this.mPictureNameLabel_MouseLeave);
            this.mPictureNameLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mPictureNameLabel_MouseMove);
            // 
            // TextureButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.mPictureNameLabel);
            this.Controls.Add(this.mButton);
            this.Controls.Add(this.mPreviewBox);
            this.Name = "TextureButton";
            ((System.ComponentModel.ISupportInitialize)(this.mPreviewBox)).EndInit();
            this.ResumeLayout(false);

        }

        void ButtonClickHandler(object sender, EventArgs e)
        {
            String currentFilename = null;
            // The current texture's file is passed on so the dialog can preselect it.
            if (Texture != null && Texture.Info != null) {
                currentFilename = Core.PathManager.LocateExternalFile(Texture.Info.Name);
            }

            BitmapFrame frame = GetBitmapFrame(currentFilename);
            // A null frame means the user cancelled, so the current texture stays as it was.
            if (frame != null)
            {
                Texture = frame;
            }
        }

        private BitmapFrame GetBitmapFrame(String currentFilename)
        {
            ABitmapManager man = (ABitmapManager)Core.GetService(typeof(ABitmapManager));
            BitmapFrame frame = null;
            String filename = null;

            // Repeats until a frame both loads and fits the texture limit. Only a cancelled dialog
            // (null filename) leaves the loop with null.
            do
            {
                filename = GetFileName(currentFilename, man.GetFilterString(false));
                if (filename == null)
                {
                    frame = null;
                    break;
                }

                try
                {
                    frame = man.LoadBitmapFrameFromFile(filename, 0, null, false);

                    // An oversize frame releases its storage reference before it is discarded, and
                    // then the user is prompted again.
                    if (!CheckImageSize(frame))
                    {
                        ((ACLSCompliantBitmapStorage)frame.GetMainStorage()).ReleaseRef(true);
                        frame = null;
                        string message = String.Format(StringTable.GetString("ImageTooLargeWarningMessage"), mMaxTextureSize.Width, mMaxTextureSize.Height);
                        V12MessageBox.Show(message, StringTable.GetString("InvalidImageMessageTitle"));
                    }
                }
                catch
                {
                    // Any exception from loading or from the size check is reported as an invalid
                    // format, and the loop asks for another file.
                    frame = null;
                    V12MessageBox.Show(StringTable.GetString("InvalidImageFormatErrorMessage"), StringTable.GetString("InvalidImageMessageTitle"));
                }
            }
            while (frame == null);  // if bad file selected, prompt for another file

            return frame;
        }

        private String GetFileName(String filename, String filter)
        {
            using (UI.UILib.FileDialog.OpenFileDialog fileDialog = new  UI.UILib.FileDialog.OpenFileDialog())
            {
                fileDialog.Category = "File.Open.Texture";
                fileDialog.Filter = filter;
                fileDialog.ValidateFileExtension = true;
                fileDialog.RestoreDirectory = true;
                // The working directory is captured before the dialog opens so it can be put back
                // on both the OK and the cancel paths.
                String myWorkingDirectory = System.Environment.CurrentDirectory;
                // A path is preselected only if it still exists on disk.
                if (filename != null && File.Exists(filename))
                {
                    fileDialog.FileName = filename;
                }
                
                fileDialog.DefaultDirectory = LANDEFEN.CoreApi.Core.PathManager.GetFolderPath(CoreApi.PathManager.SpecialFolder.Textures);

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Must restore working directory as the FileDialog (and possibly
                    // BitmapManager) will mangle it.
                    System.Environment.CurrentDirectory = myWorkingDirectory;
                    return fileDialog.FileName;
                }
                else
                {
                    // Must restore working directory as the FileDialog (and possibly
                    // BitmapManager) will mangle it.
                    System.Environment.CurrentDirectory = myWorkingDirectory;
                    return null;
                }
            }
        }

        private bool CheckImageSize(BitmapFrame frame)
        {
            // Both limits are inclusive. With a 4096×4096 limit, a 4096×2048 image passes and a
            // 4097×1 image fails.
            return frame.Info.Width <= mMaxTextureSize.Width && frame.Info.Height <= mMaxTextureSize.Height;
        }

        private Size GetMaxTextureSize()
        {
            int adapter = Microsoft.DirectX.Direct3D.Manager.Adapters.Default.Adapter;
            // Reads the caps of the hardware device type on the default adapter.
            Caps caps = Manager.GetDeviceCaps(adapter, Microsoft.DirectX.Direct3D.DeviceType.Hardware);
            int width = caps.MaxTextureWidth;
            int height = caps.MaxTextureHeight;
            return new Size(width, height);
        }

        private void BindImage()
        {
            // If any link from frame to storage is missing, the preview is cleared and the
            // no-preview text is shown.
            if (mTexture == null || mTexture.RGBA == null || mTexture.RGBA.Storage == null)
            {
                mPreviewBox.Image = null;
                mPictureNameLabel.Text = msHasNoPreviewString;
                return;
            }

            // Have to do this as we might get an exception with providing our own bitmap to draw on
            Image image = ((ACLSCompliantBitmapStorage)mTexture.RGBA.Storage).CopyToSystemBitmap();
            mPreviewBox.Image = image;

            // Without Info, the image is still shown but the label is left empty.
            if (mTexture.Info == null)
            {
                mPictureNameLabel.Text = string.Empty;
                return;
            }

            // Only the file name is shown; the directory part is removed.
            mPictureNameLabel.Text = Path.GetFileName(mTexture.Info.Name);
        }

        private void DrawPreview(Image image)
        {
            // Keep drawing in the same bitmap so we can keep the compatible bounds
            using (Graphics g = Graphics.FromImage(mBitmap))
            {
                // The whole source image is stretched into the full mBitmap, so the preview box
                // size wins over the image's aspect ratio.
                Rectangle destinationRect = new Rectangle(0, 0, mBitmap.Width, mBitmap.Height);
                g.DrawImage(image, destinationRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);

                mPreviewBox.Image = mBitmap;
            }
        }

        void ToolTipTimerHandler(object sender, EventArgs e)
        {
            // The timer fires once: it is stopped and dropped on its first tick.
            mTimer.Stop();
            mTimer = null;
            if (mPictureNameToolTip == null)
            {
                mPictureNameToolTip = new V12ToolTip();
            }
            // The label may be disposed by the time the timer fires, in which case no tooltip is
            // shown.
            if (!mPictureNameLabel.IsDisposed)
            {
                mPictureNameToolTip.Show(mPictureNameLabel.Text, 4000);
            }
        }

        private void mPictureNameLabel_MouseMove(object sender, MouseEventArgs e)
        {
            System.Drawing.Point mCursorPos = Cursor.Position;
            if (mCursorPos == mLastCursorPosition)
            {
                return;
            }
            mLastCursorPosition = mCursorPos;
            // A tooltip is scheduled only when the measured text is at least as wide as the label,
            // which is when the ellipsis cuts it off.
            if (GetStringLength(mPictureNameLabel.Text) >= mPictureNameLabel.Width)
            {
                // Any pending timer is cancelled so the delay starts again from the latest move.
                if (mTimer != null)
                {
                    mTimer.Stop();
                    mTimer = null;
                }
                Point pos = mPictureNameLabel.PointToScreen(new Point(e.X, e.Y));

                // A move to the screen point already recorded starts no new timer.
                if (pos.X == mTipx && pos.Y == mTipy)
                {
                    return;
                }
                HideToolTip();
                mTipy = pos.Y;
                mTipx = pos.X;
                // A fresh one-shot timer waits the standard tooltip delay before
                // ToolTipTimerHandler shows the text.
                mTimer = new Timer();
                mTimer.Interval = V12ToolTip.StandardDelay;
                mTimer.Tick += new System.EventHandler(ToolTipTimerHandler);
                mTimer.Start();
            }
        }

        private void mPictureNameLabel_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the label cancels a pending tooltip and hides one that is showing.
            if (mTimer != null)
            {
                mTimer.Stop();
                mTimer = null;
            }
            HideToolTip();
        }

        private void HideToolTip()
        {
            if (mPictureNameToolTip != null)
            {
                mPictureNameToolTip.Hide();
            }
        }

        private int GetStringLength(string s)
        {
            int width;
            using (var g = this.CreateGraphics())
            {
                // Measured with this control's Font and cut to whole pixels, then compared with
                // the label width.
                width = (int)g.MeasureString(s, this.Font).Width;
            }
            return width;
        }

        private void mPreviewBox_DoubleClick(object sender, EventArgs e)
        {
            // A double-click on the preview does the same as clicking the browse button.
            mButton.PerformClick();
        }
    }
}

/*
 * Borderless notification form that is shown without taking focus. It is clipped to a 220x90
 * rounded rectangle, with a stretched image at the left and a text label at the right.
 * SetFormCenter must be called after the form's size is final: it positions the form, builds the
 * rounded region and lays out both children from it.
 */
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
    public partial class CanvasWorkingNotificationForm : Form
    {
        /// <summary>
        /// Size of the visible rounded area; the literals 110 and 45 below are half of these
        /// values.
        /// </summary>
        const int kWidth = 220;
        const int kHeight = 90;
        const int kRadius = 10;
        const int kImageMargin = 50;
        const int kImageSize = 60;
        Rectangle mFormBounds;

        public CanvasWorkingNotificationForm()
            : base()
        {
            InitializeComponent();
            BackColor = Color.FromArgb(204, 204, 204);
            InitializePictureBox();
        }

        #region Properties

        public string ContentText
        {
            get
            {
                return mContentLabel.Text;
            }
            set
            {
                mContentLabel.Text = value;
            }
        }

        public Rectangle RoundFormBounds
        {
            get
            {
                return mFormBounds;
            }
        }

        #endregion

        #region Methods

        public void SetFormCenter(Point center)
        {
            int x0 = center.X - Width / 2;
            int y0 = center.Y - Height / 2;
            Location = new Point(x0, y0);
            // Centers the rounded rectangle inside the form; for example, a 300x150 form gives
            // bounds (40,30,220,90).
            x0 = Width / 2 - 110;
            y0 = Height / 2 - 45;
            mFormBounds = new Rectangle(x0, y0, kWidth, kHeight);
            // Only the region is painted and receives input, so the part of the form outside the
            // rounded rectangle is cut away.
            Region = GraphicsHelper.CreateRoundRectRegion(mFormBounds, kRadius);
            LayoutContentLabel();
            LayoutPictureBox();
        }

        void InitializePictureBox()
        {
            mPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            mPictureBox.Image = IconMan.GetBitmap("roller.gif");
        }

        void LayoutContentLabel()
        {
            int x0 = mFormBounds.X + 110;
            // The label starts at the horizontal middle and fills the right half, with its top a
            // quarter of its height above the vertical center.
            int y0 = mFormBounds.Y + 45 - mContentLabel.Height / 4;
            mContentLabel.Location = new Point(x0, y0);
            mContentLabel.Width = 110;
        }

        void LayoutPictureBox()
        {
            // The 60-pixel image is centered 50 pixels from the left edge and on the vertical
            // center, which places it at bounds.X+20, bounds.Y+15.
            int x0 = mFormBounds.X + kImageMargin - 30;
            int y0 = mFormBounds.Y + 45 - 30;
            mPictureBox.Location = new Point(x0, y0);
            mPictureBox.Size = new Size(kImageSize, kImageSize);
        }

        #endregion

        #region Override

        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        #endregion
    }
}

/*
 * Shows a borderless popup with no taskbar button whose window region is a rounded rectangle with
 * a triangular stem. It hosts one content control inside a border as wide as the corner radius.
 * Any change to content, anchor side, grip position, radius or anchor margin reruns UpdateLayout.
 * UpdateLayout sizes the form, builds the stem points with GetStem and the outline with
 * GetBoundPath in an unrotated, top-anchored frame, and maps both through one shared Matrix to the
 * chosen side. The mapped stem tip is kept so UpdateLocation can place the form with that tip on
 * StemPoint.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls
{
	public partial class BalloonForm : Form
	{
		private const int kMinStemOffsetX = 10;
		private const int kMinStemOffsetY = 10;
		/// <summary>
		/// Never null after construction: a null Content is replaced by a NullContent placeholder,
		/// and the current content is always a child in Controls.
		/// </summary>
		private Control mContent;
		/// <summary>
		/// Stem tip in client coordinates after the matrix is applied; UpdateLocation subtracts it
		/// from StemPoint to get the form's Location.
		/// </summary>
		private Point mLocalStemPoint;
		private Point mStemPoint;
		private AnchorSides mAnchorSide;
		private GripPositions mGripPosition;
		private GraphicsPath mBoundPath;
		/// <summary>
		/// Rebuilt by each UpdateLayout. GetStem adds the rotation for the anchor side,
		/// UpdateLayout adds the margin shift, and GetBoundPath applies the result to the outline.
		/// </summary>
		private Matrix matrix;
		private int mAnchorMargin;
		private int mRadius;

		public Control Content
		{
			get { return mContent; }
			set
			{
				if (mContent != value)
				{
					// UpdateContent removes and disposes the old content, so the form owns any
					// control assigned here. Assigning null while a NullContent is shown still
					// swaps in a fresh placeholder.
					UpdateContent(value ?? new NullContent());
					UpdateLayout();
				}
			}
		}

		private void UpdateContent(Control value)
		{
			if (mContent != null)
			{
				RemoveContent(mContent);
			}

			if (value != null)
			{
				AddContent(value);
			}

			mContent = value;
		}

		private void AddContent(Control content)
		{
			Controls.Add(content);
		}

		private void RemoveContent(Control content)
		{
			Controls.Remove(content);
			content.Dispose();
		}

		public Point StemPoint
		{
			get { return mStemPoint; }
			set
			{
				if (mStemPoint != value)
				{
					mStemPoint = value;
					// Only moves the form; size and outline depend on the local stem point, not on
					// the screen point.
					UpdateLocation(mStemPoint);
				}
			}
		}

		public AnchorSides AnchorSide
		{
			get { return mAnchorSide; }
			set
			{
				if (mAnchorSide != value)
				{
					mAnchorSide = value;
					UpdateLayout();
				}
			}
		}

		public GripPositions GripPosition
		{
			get { return mGripPosition; }
			set
			{
				if (mGripPosition != value)
				{
					mGripPosition = value;
					UpdateLayout();
				}
			}
		}

		public int Radius
		{
			get { return mRadius; }
			set
			{
				if (mRadius != value)
				{
					mRadius = value;
					UpdateLayout();
				}
			}
		}

		public int AnchorMargin
		{
			get { return mAnchorMargin; }
			set
			{
				if (mAnchorMargin != value)
				{
					mAnchorMargin = value;
					UpdateLayout();
				}
			}
		}

		public void Activate(bool active)
		{
			if (active)
			{
				// UpdateLayout changes mLocalStemPoint without moving the form, so the position is
				// recomputed from StemPoint before showing.
				UpdateLocation(mStemPoint);
				Win32.ShowNoActivate(this);
			}
			else
			{
				Hide();
			}
		}

		private void UpdateLocation(Point stemPoint)
		{
			// Example: a local stem tip at (20,0) and a StemPoint of (300,200) give Location
			// (280,200), which puts the tip on the target point.
			Location = new Point(stemPoint.X - mLocalStemPoint.X, stemPoint.Y - mLocalStemPoint.Y);
		}

		private void UpdateLayout()
		{
            // Content sits one radius in from each edge. With a 100x50 control and radius 16, the
            // client area becomes 132x82 before the anchor margin is added.
            mContent.Location = new Point(mRadius, mRadius);
            ClientSize = new Size(mContent.Width + 2 * mRadius, mContent.Height + 2 * mRadius);
            Padding = new Padding(mRadius);

            Rectangle boundRect = ClientRectangle;

            // A fresh matrix is needed here because GetStem adds its rotation to this field.
            matrix = new Matrix();
			Point[] stemPoints = GetStem(ref boundRect, mStemPoint, mGripPosition, mAnchorSide, mRadius);

			// The client area grows by the anchor margin on the stem's side so the stem fits. For
			// Top, the whole shape is shifted down by the margin, so the 82-high body plus an
			// 8-pixel stem fills 90 pixels.
			switch (mAnchorSide)
			{
				case AnchorSides.Top:
					ClientSize = new Size(ClientSize.Width, ClientSize.Height + mAnchorMargin);
					matrix.Translate(0, mAnchorMargin);
					break;

				case AnchorSides.Left:
					ClientSize = new Size(ClientSize.Width + mAnchorMargin, ClientSize.Height);
					matrix.Translate(0, mAnchorMargin);
					break;

				case AnchorSides.Bottom:
					ClientSize = new Size(ClientSize.Width, ClientSize.Height + mAnchorMargin);
					break;

				case AnchorSides.Right:
					ClientSize = new Size(ClientSize.Width + mAnchorMargin, ClientSize.Height);
					break;
			}
            
			// boundRect still has the body size from before the margin was added, with width and
			// height swapped by GetStem for Left and Right.
			mBoundPath = GetBoundPath(boundRect, mAnchorSide, mRadius, stemPoints);
			// The window region clips the form to the balloon outline.
			Region = new Region(mBoundPath);
			// stem[1] is the tip, and mapping it with the same matrix as the outline gives its
			// client position. In the default Top/First case the tip (20,-8) becomes (20,0).
			matrix.TransformPoints(stemPoints);
            mLocalStemPoint = stemPoints[1];
            Invalidate();
            Update();
        }

        /// <summary>
        /// Returns the stem triangle as base point, tip, base point, laid on the top edge of
        /// boundRect with the tip mAnchorMargin above it, and adds to the matrix the rotation that
        /// carries this frame to the anchor side. For Left and Right the ref rectangle's width and
        /// height are swapped, so the stem is measured along the side it ends up on.
        /// </summary>
        private Point[] GetStem(ref Rectangle boundRect, Point stemPoint, GripPositions gripPos, AnchorSides anchorSide, int radius)
        {
            Point[] stem = new Point[3];

            // Distance of the stem from the left end: corner radius plus 4, which keeps the stem
            // clear of the rounded corner.
            int offset = mRadius + 4;
            bool transfer = false;

            switch (anchorSide)
            {
                case AnchorSides.Bottom:
                    matrix.Translate(boundRect.Width, boundRect.Height);
                    matrix.Rotate(180);
                    transfer = true;
                    break;

                case AnchorSides.Left:
                    boundRect.Size = new Size(boundRect.Height, boundRect.Width);
                    matrix.Translate(0, boundRect.Width);
                    matrix.Rotate(-90);
                    transfer = true;
                    break;

                case AnchorSides.Right:
                    boundRect.Size = new Size(boundRect.Height, boundRect.Width);
                    matrix.Translate(boundRect.Height, 0);
                    matrix.Rotate(90);
                    break;
            }

            // Bottom and Left rotate the frame's left end onto the far end of the side, so the
            // offset is measured from the far end. Example: width 132, radius 16 and margin 8 give
            // offset 104, a stem from 104 to 112 with its tip over 112, and Bottom's 180-degree
            // turn maps that tip to x = 20, as in the Top case.
            if (transfer)
            {
                offset = boundRect.Width - mRadius - 4 - mAnchorMargin;
            }

            switch (gripPos)
            {
                case GripPositions.First:
                    stem[0] = new Point(boundRect.Left + offset, boundRect.Top);
                    stem[1] = new Point(boundRect.Left + offset, boundRect.Top - mAnchorMargin);
                    stem[2] = new Point(boundRect.Left + offset + mAnchorMargin, boundRect.Top);
                    // Moving the tip to the other base corner keeps the stem's straight edge on
                    // the same side after rotation as in the Top case.
                    if (transfer)
                    {
                        stem[1] = new Point(boundRect.Left + offset + mAnchorMargin, boundRect.Top - mAnchorMargin);
                    }
                    break;

                case GripPositions.Middle:
                    // Middle centres an isosceles stem of width mAnchorMargin, so it needs no
                    // transfer adjustment; integer halving drops a pixel for odd margins.
                    stem[0] = new Point(boundRect.Left + boundRect.Width / 2 - mAnchorMargin / 2, boundRect.Top);
                    stem[1] = new Point(boundRect.Left + boundRect.Width / 2, boundRect.Top - mAnchorMargin);
                    stem[2] = new Point(boundRect.Left + boundRect.Width / 2 + mAnchorMargin / 2, boundRect.Top);
                    break;

                case GripPositions.Last:
                    // Mirrors First from the right end, with the straight edge at Right - offset.
                    stem[0] = new Point(boundRect.Right - offset - mAnchorMargin, boundRect.Top);
                    stem[1] = new Point(boundRect.Right - offset, boundRect.Top - mAnchorMargin);
                    stem[2] = new Point(boundRect.Right - offset, boundRect.Top);
                    if (transfer)
                    {
                        stem[1] = new Point(boundRect.Right - offset - mAnchorMargin, boundRect.Top - mAnchorMargin);
                    }
                    break;
            }

            return stem;
        }

        /// <summary>
        /// Traces the outline clockwise from the top-left corner, inset one pixel from boundRect.
        /// It uses four quarter arcs of diameter 2*mRadius joined by straight sides, with the three
        /// stem points spliced into the top side. The finished path is mapped through the shared
        /// matrix.
        /// </summary>
        private GraphicsPath GetBoundPath(Rectangle boundRect, AnchorSides anchorSide, int radius, Point[] stem)
        {
			GraphicsPath boundPath = new GraphicsPath();
            int left = boundRect.Left;
            int top = boundRect.Top;
            int right = boundRect.Right;
            int bottom = boundRect.Bottom;

            Point topLeft = new Point(left + mRadius, top + 1);
			Point topRight = new Point(right - mRadius, top + 1);
			Point rightTop = new Point(right - 1, top + mRadius);
			Point rightBottom = new Point(right - 1, bottom - mRadius);
			Point bottomRight = new Point(right - mRadius - 1, bottom - 1);
			Point leftTop = new Point(left + 1, top + mRadius);
			Point leftBottom = new Point(left + 1, bottom - mRadius);
			Point bottomLeft = new Point(left + mRadius, bottom - 1);

            // 绘制顶端曲线
			boundPath.AddArc(left + 1, top + 1, 2 * mRadius, 2 * mRadius, 180, 90);
			boundPath.AddLine(topLeft, stem[0]);

			//绘制气泡框
			boundPath.AddLine(stem[0].X, stem[0].Y + 1, stem[1].X, stem[1].Y + 1);
			boundPath.AddLine(stem[1].X, stem[1].Y + 1, stem[2].X, stem[2].Y + 1);

			boundPath.AddLine(stem[2].X, stem[2].Y + 1, topRight.X, topRight.Y);
			boundPath.AddArc(right - 2 * mRadius - 1, top + 1, 2 * mRadius, 2 * mRadius, 270, 90);
			boundPath.AddLine(rightTop, rightBottom);
			boundPath.AddArc(right - 2 * mRadius - 1, bottom - 2 * mRadius - 1, 2 * mRadius, 2 * mRadius, 0, 90);
			boundPath.AddLine(bottomRight, bottomLeft);
			boundPath.AddArc(left + 1, bottom - 2 * mRadius - 1, 2 * mRadius, 2 * mRadius, 90, 90);
			boundPath.AddLine(leftBottom, leftTop);
			boundPath.CloseFigure();

			boundPath.Transform(matrix);

            return boundPath;
        }

        /// <summary>
        /// 绘制外边界,边界拓宽1个像素
        /// </summary>
        /// <param name="boundPath"></param>
		private GraphicsPath GetOuterBoundPath(GraphicsPath boundPath)
		{
			// Scale factors that widen the path by about one pixel overall; for a 132-pixel-wide
			// form, scaleX is 133/132.
			float scaleX = (this.Width + 1f) / this.Width;
			float scaleY = (this.Height + 1f) / this.Height;

            // 缩放,平移
			RectangleF bounds = boundPath.GetBounds();
			GraphicsPath scaledBoundPath = (GraphicsPath)boundPath.Clone();

			Matrix scaleMatrix = new Matrix();
			scaleMatrix.Reset();
			// Matrix calls prepend by default, so points are first moved by minus half the bounds
			// size, then scaled, then moved back. This scales about (bounds.Width/2,
			// bounds.Height/2).
			scaleMatrix.Translate(bounds.Width / 2, bounds.Height / 2);
			scaleMatrix.Scale(scaleX, scaleY);
			scaleMatrix.Translate(-bounds.Width / 2, -bounds.Height / 2);
			scaledBoundPath.Transform(scaleMatrix);

            return scaledBoundPath;
        }

		/// <summary>
		/// Placeholder used when no content is given, so UpdateLayout always has a control to size
		/// around.
		/// </summary>
		class NullContent : UserControl
		{
			public NullContent()
			{
				BackColor = Color.Gray;
			}
		}

		#region Constructor

		public BalloonForm()
		{
            // InitializeData runs last, so its field values, including an anchor margin of 8, are
            // the ones in effect.
            InitializeComponent();
            InitializeUI();
            InitializeData();
		}

		#endregion

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams ret = base.CreateParams;
				// Adds an extended window style bit to whatever the base class supplies, each time
				// the window handle is created.
				ret.ExStyle |= 0x08000000;
				return ret;
			}
		}

		//----------------------------------------------------------------------
		// 初始化
		#region Initialize

		private void InitializeUI()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;

            BackColor = SystemColors.Info;
            ForeColor = SystemColors.InfoText;
            mAnchorMargin = 12;
        }

		private void InitializeData()
		{
			// Fields are set directly rather than through the properties, so no UpdateLayout runs
			// here; layout is first computed when a property changes.
			mContent = new NullContent();
			mStemPoint = Point.Empty;
			mAnchorSide = AnchorSides.Top;
			mGripPosition = GripPositions.First;
			mRadius = 16;
			mAnchorMargin = 8;

			AddContent(mContent);
		}

		#endregion

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Region stays null until UpdateLayout has run, so no frame is drawn before the first
            // layout.
            if(Region != null)
            {
                if(!Region.IsEmpty(e.Graphics))
                {
                    Win32.FrameRegion(e.Graphics, Region, Color.Black, 1, 1);		// 为窗口区域绘边
                }
            }
        }
    }
}

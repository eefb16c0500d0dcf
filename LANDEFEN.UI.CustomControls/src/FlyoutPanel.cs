using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LANDEFEN.UI.CustomControls {
	/// <summary>Represents a flyout panel.</summary>
	/// <remarks>
	/// Since the imitative FlyoutPanel is a owner-drawn floating window,
	/// the owner control must be set correctly, so this control is created
	/// with the constructor that takes an owner control.
	/// </remarks>
	[FloatingWindow(true)] // This control creates its own parent
	public class FlyoutPanel : FlyoutPanelBase {
		#region Constructors -----------------------

		/// <summary>Initialize an instance of FlyoutPanel class.</summary>
		/// <param name="owner">The control to activate a flyout window.</param>
		/// <remarks>
		/// Normally called by owner control, i.e developer
		/// </remarks>
		public FlyoutPanel(Control owner)
			: base(owner) {
			// The two-pixel padding on every side leaves room for the border lines drawn in
			// DrawBound.
			Padding = new Padding(kBorderMargin);

			// FooterInBottom is set before FooterHeight, so the footer height goes into the bottom
			// padding.
			FooterInBottom = true;
			GripOnLeft = true;
			// Setting FooterHeight also sizes the grip box: 13 minus twice the vertical margin of
			// 2 gives a 9x9 box.
			FooterHeight = kDefaultFooterHeight;

			BackColor = Color.FromArgb(250, 250, 250);
			// The limits are computed only after padding and grip box are set, because the minimum
			// size is derived from both.
			InitializeMinMaxSize();
		}
		/// <summary>Disposes all allocated unmanaged resources.</summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				DisposeFooterBrush();
				DisposeFooterLinePen();
			}

			base.Dispose(disposing);
		}
		#endregion


		#region Events -----------------------------

		/// <summary>Raised when the footer location has changed.</summary>
		public event EventHandler FooterLocationChanged;
		/// <summary>Raised when the grip location has changed.</summary>
		public event EventHandler GripLocationChanged;
		#endregion

		#region Properties -------------------------

		/// <summary>Gets/sets whether the flyout panel has a resize grip.</summary>
		public bool ResizeGrip {
			get {
				return mResizeGrip;
			}
			set {
				mResizeGrip = value;
			}
		}
		/// <summary>Gets/sets the height of this flyout panel's footer.</summary>
		/// <remarks>
		/// The panel can be resized by its footer only.
		/// </remarks>
		public int FooterHeight {
			get {
				if (!FooterInBottom) {
					// The footer height is not stored separately; it is the padding on whichever
					// side the footer is on.
					return Padding.Top;
				} else {
					return Padding.Bottom;
				}
			}
			set {
				if (FooterHeight != value) {
					Padding padding = Padding;
					if (FooterInBottom) {
						padding.Bottom = value;
					} else {
						padding.Top = value;
					}
					Padding = padding;
					// Update grip box size too...
					mGripBox.Height = value - kGripBoxVerticalMargin * 2;
					mGripBox.Width = mGripBox.Height;
				}
			}
		}
		/// <summary>Gets/sets a value indicating the corner radius.</summary>
		/// <value>The corner radius, if 0, each corner is sharp one...</value>
		public int CornerRadius {
			get {
				return mCornerRadius;
			}
			set {
				mCornerRadius = value;
			}
		}

		/// <summary>Gets a value indicating whether this flyout panel has grip on left side or not.</summary>
		public bool GripOnLeft {
			get {
				return mGripOnLeft;
			}
			set {
				if (mGripOnLeft != value) {
					mGripOnLeft = value;
					UpdateGripLocation();
					OnGripLocationChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>Gets/sets a boolean value indicating whether this flyout panel has footer in bottom
		/// or not.</summary>
		/// <value>True if footer is in bottom; False if footer is in top part.</value>
		public bool FooterInBottom {
			get {
				return mFooterInBottom;
			}
			set {
				if (mFooterInBottom != value) {
					mFooterInBottom = value;
					UpdateFooterLocation();
					// The cached gradient brush depends on the footer side and bounds, so it is
					// dropped and rebuilt lazily when next painted.
					DisposeFooterBrush();
					OnFooterLocationChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>Gets/sets the color of the border for this flyout panel.</summary>
		public Color BorderColor {
			get {
				return mBorderColor;
			}
			set {
				mBorderColor = value;
				Invalidate();
			}
		}

		/// <summary>Gets/set the minimum width</summary>
		public int MinimumWidth {
			get {
				return mMinimalBounds.Width;
			}
			set {
				// The minimum is kept between 0 and the current maximum so the two limits never
				// cross.
				value = Clamp(value, 0, mMaximalBounds.Width);
				UpdateMinimalSize(value, mMinimalBounds.Height);
			}
		}
		/// <summary>Gets/set the minimum height..</summary>
		public int MinimumHeight {
			get {
				return mMinimalBounds.Height;
			}
			set {
				value = Clamp(value, 0, mMaximalBounds.Height);
				UpdateMinimalSize(mMinimalBounds.Width, value);
			}
		}
		/// <summary>Gets/set the maximum width</summary>
		public int MaximumWidth {
			get {
				return mMaximalBounds.Width;
			}
			set {
				// The maximum is never allowed below the current minimum.
				value = Math.Max(mMinimalBounds.Width, value);
				UpdateMaximalSize(value, mMaximalBounds.Height);
			}
		}
		/// <summary>Gets/set the maximum height.</summary>
		public int MaximumHeight {
			get {
				return mMaximalBounds.Height;
			}
			set {
				value = Math.Max(mMinimalBounds.Height, value);
				UpdateMaximalSize(mMaximalBounds.Width, value);
			}
		}

		#endregion

		#region Helpers ----------------------------

		/// <summary>Updates the maximal size of this flyout panel.</summary>
		/// <param name="width">The new width</param>
		/// <param name="height">The new height</param>
		private void UpdateMaximalSize(int width, int height) {
			// The size is re-checked only when a limit actually changes, so assigning an unchanged
			// value does not resize the form.
			bool adjust = false;
			if (width != mMaximalBounds.Width) {
				mMaximalBounds.Width = width;
				adjust = true;
			}
			if (height != mMaximalBounds.Height) {
				mMaximalBounds.Height = height;
				adjust = true;
			}
			if (adjust) {
				EnsureMinMaxSize();
			}
		}
		/// <summary>Updates the minimal size of this flyout panel.</summary>
		/// <param name="width">The new width</param>
		/// <param name="height">The new height</param>
		private void UpdateMinimalSize(int width, int height) {
			bool adjust = false;
			if (width != mMinimalBounds.Width) {
				mMinimalBounds.Width = width;
				adjust = true;
			}
			if (height != mMinimalBounds.Height) {
				mMinimalBounds.Height = height;
				adjust = true;
			}
			if (adjust) {
				EnsureMinMaxSize();
			}
		}
		/// <summary>Initializes the minimal and maximal sizes of this flyout panel.</summary>
		private void InitializeMinMaxSize() {
			// The minimum width fits the grip box plus horizontal padding, so the grip always
			// fits; the minimum height is only the padding. E.g. 9 + 2 + 2 = 13 wide and 2 + 13 =
			// 15 tall.
			mMinimalBounds.Width = mGripBox.Width + Padding.Horizontal;
			mMinimalBounds.Height = Padding.Vertical;
			Rectangle screenBounds = Screen.FromControl(this).Bounds;
			// The maximum is half of the screen the panel is on when it is created; it is not
			// recalculated if the panel moves to another screen.
			mMaximalBounds.Size = new Size(screenBounds.Width / 2, screenBounds.Height / 2);
		}

		/// <summary>Updates the location of the grip box.</summary>
		private void UpdateGripLocation() {
			if (mGripOnLeft) {
				mGripBox.X = kGripBoxHorizontalMargin;
			} else {
				// On the right the box ends one pixel past the margin; e.g. with width 200 the box
				// starts at 200 - 4 - 9 + 1 = 188.
				mGripBox.X = Width - kGripBoxHorizontalMargin - mGripBox.Width + 1;
			}
			int topOrBottom;
			if (FooterInBottom) {
				topOrBottom = Height - Padding.Bottom;
			} else {
				topOrBottom = 0;
			}

			mGripBox.Y = topOrBottom + kGripBoxVerticalMargin;
		}
		/// <summary>Updates the location of footer part inside this flyout panel.</summary>
		private void UpdateFooterLocation() {
			// The footer is the larger of the top and bottom paddings; swap them
			// when the footer has moved to the other side.
			if (mFooterInBottom && Padding.Top < Padding.Bottom ||
				!mFooterInBottom && Padding.Top > Padding.Bottom) {
				return;
			}

			Padding padding = Padding;
			int old = padding.Top;
			padding.Top = padding.Bottom;
			padding.Bottom = old;
			Padding = padding;

			UpdateGripLocation();
		}

		/// <summary>OnSizeChanged override.</summary>
		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);

			// A size change invalidates the brush, the window region and the grip position, which
			// all depend on the current bounds.
			DisposeFooterBrush();
			UpdateRegion();
			UpdateGripLocation();
		}

		/// <summary>OnContentChanged override.</summary>
		protected override void OnContentChanged(EventArgs args) {
			// New content can change the size, so the limits are applied again before
			// ContentChanged handlers run.
			EnsureMinMaxSize();
			base.OnContentChanged(args);
		}

		/// <summary>OnMinimumSizeChanged override.</summary>
		protected override void OnMinimumSizeChanged(EventArgs e) {
			// The form's own MinimumSize and MaximumSize are mirrored into the custom limits, so
			// both kinds of setting feed one set of limits.
			MinimumWidth = MinimumSize.Width;
			MinimumHeight = MinimumSize.Height;
			base.OnMinimumSizeChanged(e);
		}
		/// <summary>OnMaximumSizeChanged override.</summary>
		protected override void OnMaximumSizeChanged(EventArgs e) {
			if (MaximumSize.Width > 0) {
				MaximumWidth = MaximumSize.Width;
			}
			if (MaximumSize.Height > 0) {
				MaximumHeight = MaximumSize.Height;
			}
			base.OnMaximumSizeChanged(e);
		}

		/// <summary>Ensures size of this flyout panel falls into our predefined 
		/// minimal and maximal values.</summary>
		private void EnsureMinMaxSize() {
			if (Size.Width >= mMinimalBounds.Width
				&& Size.Height >= mMinimalBounds.Height
				&& Size.Width <= mMaximalBounds.Width
				&& Size.Height <= mMaximalBounds.Height
				) {
				return;
			}
			Size size = Size.Empty;
			size.Width = Clamp(Size.Width, mMinimalBounds.Width, mMaximalBounds.Width);
			size.Height = Clamp(Size.Height, mMinimalBounds.Height, mMaximalBounds.Height);
			if (size != Size) {
				// Resizing goes through DoResize with the current bounds as the starting point, so
				// clamping follows the same anchored edges as a drag. The start bounds are then
				// cleared so a later drag does not reuse them.
				Size delta = new Size(size.Width - Size.Width, size.Height - Size.Height);
				mResizeStartBounds = Bounds;
				DoResize(delta);
				mResizeStartBounds = Rectangle.Empty;
			}
		}
		/// <summary>Clamps a value into a specific range.</summary>
		/// <param name="v">The value to be clamped.</param>
		/// <param name="min">The minimal value.</param>
		/// <param name="max">The maximum value.</param>
		/// <returns>A value under [min..max].</returns>
		private int Clamp(int v, int min, int max) {
			return Math.Max(min, Math.Min(v, max));
		}

		/// <summary>Raises the FooterLocationChanged event.</summary>
		/// <param name="args">An EventArgs object with event data.</param>
		protected virtual void OnFooterLocationChanged(EventArgs args) {
			if (FooterLocationChanged != null) {
				FooterLocationChanged(this, args);
			}
		}
		/// <summary>Raises the GripLocationChanged event.</summary>
		/// <param name="args">An EventArgs object with event data.</param>
		protected virtual void OnGripLocationChanged(EventArgs args) {
			if (GripLocationChanged != null) {
				GripLocationChanged(this, args);
			}
		}

		/// <summary>Updates the region for this flyout panel.</summary>
		protected virtual void UpdateRegion() {
			// CreateRoundRectRgn excludes the right and bottom edges, so one pixel is added on
			// each side to keep the last row and column.
			Region = GetRoundRectRegion(new Rectangle(0, 0, Width, Height), CornerRadius);

			if (Content != null) {
				Content.Region = GetClientRegion(Content.ClientRectangle, CornerRadius, FooterInBottom);
			}
		}
		/// <summary>Gets a region for a round rectangle (instead of with sharp corner).</summary>
		private Region GetRoundRectRegion(Rectangle bounds, int radius) {
			IntPtr hr = Win32.CreateRoundRectRgn(bounds.Left, bounds.Top, bounds.Right + 1, bounds.Bottom + 1, radius, radius);
			Region region = Region.FromHrgn(hr);
			// Region.FromHrgn copies the handle's data, so the native region is deleted here to
			// avoid leaking a GDI object.
			Win32.DeleteObject(hr);
			return region;
		}

		/// <summary>Gets a region for the client area inside this control.</summary>
		private Region GetClientRegion(Rectangle bounds, int radius, bool footerInBottom) {
			using (GraphicsPath path = new GraphicsPath()) {
				path.AddLine(bounds.Left, bounds.Top, bounds.Right, bounds.Top);
				path.AddLine(bounds.Right, bounds.Top, bounds.Right, bounds.Bottom - radius);
				// The path rounds only the two bottom corners; for a bottom footer it is turned
				// 180 degrees so the rounded corners face the top, away from the footer.
				if (radius > 0) {
					path.AddArc(new Rectangle(bounds.Right - 2 * radius, bounds.Bottom - 2 * radius, 2 * radius, 2 * radius), 0, 90);
				}
				path.AddLine(bounds.Right - radius, bounds.Bottom, bounds.Left + radius, bounds.Bottom);
				if (radius > 0) {
					path.AddArc(new Rectangle(bounds.Left - 1, bounds.Bottom - 2 * radius, 2 * radius, 2 * radius), 90, 90);
				}
				path.AddLine(bounds.Left, bounds.Bottom - radius, bounds.Left, bounds.Top);

				if (footerInBottom) {
					// Flip it upside down...
					Matrix matrix = new Matrix();
					// Rotating about the half-pixel-adjusted center keeps the flipped path on the
					// same pixel grid as before.
					matrix.Translate((bounds.Width - 0.5f) / 2, (bounds.Height - 0.5f) / 2);
					matrix.Rotate(180);
					matrix.Translate(-(bounds.Width - 0.5f) / 2, -(bounds.Height - 0.5f) / 2);
					path.Transform(matrix);
					matrix.Dispose();
				}

				return new Region(path);
			}
		}

		/// <summary>OnPaintBackground override.</summary>
		protected override void OnPaintBackground(PaintEventArgs e) {
			base.OnPaintBackground(e);

			// The footer is not painted when its height is 2 or less, which is no more than the
			// border margin.
			if (FooterHeight > 2) {
				DrawFooter(e);
			}
			DrawBound(e);
		}

		/// <summary>Draws a border around this flyout panel</summary>
		private void DrawBound(PaintEventArgs e) {
			GraphicsState gs = e.Graphics.Save();
			e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
			e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			using (Pen pen = new Pen(BorderColor, 1)) {
				// An inset pen keeps the one-pixel border inside the bounds so the window region
				// does not clip it.
				pen.Alignment = PenAlignment.Inset;
				if (CornerRadius > 0) {
					e.Graphics.DrawPath(pen,
						GraphicsHelper.CreateRoundRectangle(new Rectangle(0, 0, Width - 1, Height - 1), CornerRadius));
				} else {
					e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
				}
			}
			using (Pen pen = new Pen(kBorderColorInner, 1)) {
				// A second lighter rectangle one pixel inside gives the border a two-line look; it
				// ignores the corner radius.
				e.Graphics.DrawLine(pen, 1, 1, Width - 2, 1);
				e.Graphics.DrawLine(pen, 1, Height - 2, Width - 2, Height - 2);
				e.Graphics.DrawLine(pen, 1, 1, 1, Height - 2);
				e.Graphics.DrawLine(pen, Width - 2, 1, Width - 2, Height - 2);
			}
			e.Graphics.Restore(gs);
		}

		/// <summary>OnPaint override.</summary>
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if (mResizeGrip) {
				DrawGrip(e);
			}
		}

		/// <summary>Draws the grip located in the corner of this flyout panel.</summary>
		private void DrawGrip(PaintEventArgs e) {
			Image image = null;
			if (FooterInBottom && GripOnLeft) {
				image = Properties.Resources.grip_bottom_left;
			}
			if (FooterInBottom && !GripOnLeft) {
				image = Properties.Resources.grip_bottom_right;
			}
			if (!FooterInBottom && GripOnLeft) {
				image = Properties.Resources.grip_top_left;
			}
			if (!FooterInBottom && !GripOnLeft) {
				image = Properties.Resources.grip_top_right;
			}

			if (image != null) {
				// If the footer is too short, the grip box size is empty or negative and the image
				// is skipped.
				if (!mGripBox.Size.IsEmpty) {
					e.Graphics.DrawImage(image, mGripBox);
				}
			}
		}
		/// <summary>Draws footer part of this flyout panel.</summary>
		private void DrawFooter(PaintEventArgs e) {
			e.Graphics.FillRectangle(FooterBrush, FooterBound);
			if (FooterInBottom) {
				// The separator line is drawn on the footer edge that faces the content.
				e.Graphics.DrawLine(FooterLinePen, FooterBound.Left, FooterBound.Top, FooterBound.Right, FooterBound.Top);
			} else {
				e.Graphics.DrawLine(FooterLinePen, FooterBound.Left, FooterBound.Bottom - 1, FooterBound.Right, FooterBound.Bottom - 1);
			}
		}
		/// <summary>Gets a pen object to draw the line that separates this window and footer part.</summary>
		private Pen FooterLinePen {
			get {
				if (mFooterLinePen == null) {
					mFooterLinePen = new Pen(Color.FromArgb(240, 237, 245));
				}
				return mFooterLinePen;
			}
		}
		/// <summary>Disposes all allocated unmanaged resources for FooterLinePen property.</summary>
		private void DisposeFooterLinePen() {
			if (mFooterLinePen != null) {
				// The pen is not set to null after disposal; this is only called from Dispose.
				mFooterLinePen.Dispose();
			}
		}
		/// <summary>Gets a brush object to paint footer part.</summary>
		private Brush FooterBrush {
			get {
				if (mFooterBrush == null) {
					if (FooterInBottom) {
						// The brush is created with the footer bounds that exist at that moment;
						// callers must dispose it whenever the size or side changes.
						mFooterBrush = new LinearGradientBrush(
							FooterBound, Color.White, Color.LightGray, 90);
					} else {
						mFooterBrush = new LinearGradientBrush(
							FooterBound, Color.LightGray, Color.White, 90);
					}
				}
				return mFooterBrush;
			}
		}
		/// <summary>Disposes all allocated unmanaged resources for FooterBrush property.</summary>
		private void DisposeFooterBrush() {
			if (mFooterBrush != null) {
				mFooterBrush.Dispose();
				mFooterBrush = null;
			}
		}

		/// <summary>Gets the bound for the footer part.</summary>
		protected Rectangle FooterBound {
			get {
				if (FooterInBottom) {
					return new Rectangle(0, Height - FooterHeight, Width, FooterHeight);
				} else {
					return new Rectangle(0, 0, Width, FooterHeight);
				}
			}
		}

		/// <summary>OnMouseMove override.</summary>
		protected override void OnMouseMove(MouseEventArgs mea) {
			base.OnMouseMove(mea);

			if (!mResizeGrip) {
				return;
			}
			if (!mIsDragging) {
				Cursor = mGripBox.Contains(mea.Location) ? GetResizeCursor() : Cursors.Default;
			} else if (mIsDragging) {
				Point pt = PointToScreen(mea.Location);
				// Mouse moves outside the working area are ignored, so a drag cannot grow the
				// panel past the screen edge.
				if (!Screen.FromControl(this).WorkingArea.Contains(pt)) {
					return;
				}

				// The delta is always measured from the screen point where the drag began and
				// applied to the start bounds, so errors do not build up over many moves.
				Size delta = new Size(pt.X - mResizeStartPoint.X, pt.Y - mResizeStartPoint.Y);
				DoResize(delta);
			}
		}

		/// <summary>Resizes this flyout panel from the bounds it had when resizing started.</summary>
		/// <param name="delta">The change in sizes.</param>
		private void DoResize(Size delta) {
			if (delta.IsEmpty) {
				return;
			}
			// The resize always starts from mResizeStartBounds, so callers must set it first; an
			// empty rectangle would resize from the origin.
			Rectangle newBounds = mResizeStartBounds;

			// Check height constraints….
			if (mFooterInBottom) {
				if (newBounds.Height + delta.Height < mMinimalBounds.Height) {
					delta.Height = mMinimalBounds.Height - newBounds.Height;
				}
				if (newBounds.Height + delta.Height > mMaximalBounds.Height) {
					delta.Height = mMaximalBounds.Height - newBounds.Height;
				}

			} else {
				// With the footer on top, dragging down shrinks the panel, so the sign of the
				// height delta is reversed and the bottom edge stays fixed.
				if (newBounds.Height - delta.Height < mMinimalBounds.Height) {
					delta.Height = newBounds.Height - mMinimalBounds.Height;
				}
				if (newBounds.Height - delta.Height > mMaximalBounds.Height) {
					delta.Height = newBounds.Height - mMaximalBounds.Height;
				}
			}

			// Check width constraints….
			if (mGripOnLeft) {
				// With the grip on the left the right edge stays fixed: a positive width delta
				// shrinks the panel and moves X right by the same amount.
				if (newBounds.Width - delta.Width < mMinimalBounds.Width) {
					delta.Width = newBounds.Width - mMinimalBounds.Width;
				}
				if (newBounds.Width - delta.Width > mMaximalBounds.Width) {
					delta.Width = newBounds.Width - mMaximalBounds.Width;
				}
			} else {
				if (newBounds.Width + delta.Width < mMinimalBounds.Width) {
					delta.Width = mMinimalBounds.Width - newBounds.Width;
				}
				if (newBounds.Width + delta.Width > mMaximalBounds.Width) {
					delta.Width = mMaximalBounds.Width - newBounds.Width;
				}
			}

			// Apply all delta changes.
			if (mFooterInBottom) {
				newBounds.Height += delta.Height;

			} else {
				newBounds.Height -= delta.Height;
				// Moving Y by the same amount the height shrinks keeps the bottom edge still.
				newBounds.Y += delta.Height;
			}

			if (mGripOnLeft) {
				newBounds.Width -= delta.Width;
				newBounds.X += delta.Width;
			} else {
				newBounds.Width += delta.Width;
			}

			if (newBounds != Bounds) {
				Bounds = newBounds;
				UpdateGripLocation();
				// Painting right away keeps the panel in step with the mouse during a drag.
				Update();
			}
		}

		/// <summary>Gets a cursor to indicate this flyout panel can be resized.</summary>
		private Cursor GetResizeCursor() {
			// A bottom-left or top-right grip resizes along the NE-SW diagonal; the other two
			// corners resize along NW-SE.
			if (mFooterInBottom == mGripOnLeft) {
				return Cursors.SizeNESW;
			} else {
				return Cursors.SizeNWSE;
			}
		}


		/// <summary>OnMouseDown override.</summary>
		protected override void OnMouseDown(MouseEventArgs mea) {
			base.OnMouseDown(mea);
			if (mea.Button == MouseButtons.Left && mGripBox.Contains(mea.Location)) {
				Capture = true;
				mIsDragging = true;
				mResizeStartPoint = PointToScreen(mea.Location);
				mResizeStartBounds = this.Bounds;
			}
		}
		/// <summary>OnMouseUp override.</summary>
		protected override void OnMouseUp(MouseEventArgs mea) {
			base.OnMouseUp(mea);
			if (mea.Button == MouseButtons.Left) {
				Capture = false;
				mIsDragging = false;
				mResizeStartBounds = Rectangle.Empty;
				Cursor = Cursors.Default;
			}
		}
		/// <summary>OnMouseCaptureChanged override.</summary>
		protected override void OnMouseCaptureChanged(EventArgs e) {
			// Losing capture from any cause, such as another window taking the mouse, ends the
			// drag even without a mouse-up.
			mIsDragging = false;

			base.OnMouseCaptureChanged(e);
		}

		private static readonly Color kBorderColorInner = Color.FromArgb(255, 227, 227, 227);

		#endregion

		#region Fields -----------------------------

		bool mResizeGrip = true;

		/// <summary>The location of this flyout panel relative to its footer part.</summary>
		private bool mFooterInBottom;
		/// <summary>Stores a boolean value indicating whether resizing grip box
		/// is on left or right side.</summary>
		private bool mGripOnLeft;
		/// <summary>Stores the bound for the grip box.</summary>
		private Rectangle mGripBox;

		/// <summary>Stores a minimal dimension for the flyout panel.</summary>
		private Rectangle mMinimalBounds;
		/// <summary>Stores a maximal dimension for the flyout panel.</summary>
		private Rectangle mMaximalBounds;

		/// <summary>Stores the corner radius. If zero, the panel will be drawn
		/// with sharp corners.</summary>
		private int mCornerRadius = kDefaultCornerRadius;
		private Brush mFooterBrush;
		private Pen mFooterLinePen;
		/// <summary>Stores the border color.</summary>
		private Color mBorderColor = Color.FromArgb(134, 134, 134);
		private bool mIsDragging;
		/// <summary>Stores the point in screen coordinates where resizing starts.</summary>
		private Point mResizeStartPoint = Point.Empty;
		/// <summary>Stores the bounds at the time mouse-resizing starts.</summary>
		private Rectangle mResizeStartBounds = Rectangle.Empty;

		private const int kGripBoxHorizontalMargin = 4;
		private const int kGripBoxVerticalMargin = 2;
		/// <summary>Width of border margin, in pixels.</summary>
		private const int kBorderMargin = 2;

		/// <summary>Default footer height.</summary>
		private const int kDefaultFooterHeight = 13;

		/// <summary>Default corner radius.</summary>
		private const int kDefaultCornerRadius = 1;


		#endregion
	}
}

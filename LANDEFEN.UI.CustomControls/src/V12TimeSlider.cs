/*
 * A horizontal time slider that maps a range of seconds onto the control's width in whole frames,
 * draws a yellow cursor, an optional frame-number readout and an optional tick ruler, and lets the
 * user drag to set the value. Mouse down captures the mouse, raises Scrubbing with true and sets
 * Value; moves while pressed keep setting Value; mouse up raises Scrubbing with false. Setting
 * Value raises ValueChanged and repaints the strip spanning the old and new cursor. On first paint
 * a static flag records whether an environment variable's hex text matches 24 bytes returned by a
 * native function; if it does not, each paint tiles a bitmap built from those bytes across the
 * top.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
	{
	/// <summary>
	/// This is the base control for animation time controls in the LANDEFEN framework.
	/// </summary>
	public class V12TimeSlider : V12Panel
		{
		#region Types
		public delegate void ScrubEventHandler(object source, ScrubEventArgs sea);
		/// <summary>
		/// Carries true when a drag starts and false when the mouse is released; see StartScrub and
		/// StopScrub.
		/// </summary>
		public class ScrubEventArgs : EventArgs
			{
			private bool mScrubbing;
			public ScrubEventArgs(bool isScrubbing) { mScrubbing = isScrubbing; }
			public bool Scrubbing { get { return mScrubbing; } }
			}
		#endregion
		/// <summary>
		/// Key object for the control's Events list, which holds the handlers in place of a
		/// delegate field.
		/// </summary>
		private static readonly object ValueChangedEvent = new object();
		
		public event EventHandler ValueChanged
			{
			add { Events.AddHandler(ValueChangedEvent, value); }
			remove { Events.RemoveHandler(ValueChangedEvent, value); }
			}
		
		private static readonly object ScrubbingEvent = new object();
		public event ScrubEventHandler Scrubbing
			{
			add { Events.AddHandler(ScrubbingEvent, value); }
			remove { Events.RemoveHandler(ScrubbingEvent, value); }
			}
			
		#region Construction and destruction
		/// <summary>
		/// Defaults to a 0 to 10 second range at 30 frames per second, with the value at the
		/// minimum and both the readout and the ruler shown; the three styles send all painting
		/// through OnPaint into a back buffer.
		/// </summary>
		public V12TimeSlider()
			{
			mPressed = false;
			mMin = 0.0;
			mMax = 10.0;
			mValue = mMin;
			mFPS = 30.0;
			mDisplayCurrent = true;
			mDisplayTimeRuler = true;
			BackColor = UIColorManager.GetColor("LightBorderColor");
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			}
		#endregion
		#region Accessors
		public double Value
			{
			get { return mValue; }
			set
				{
				// The old cursor rectangle is read before mValue changes so the repainted strip
				// covers both positions, e.g. a cursor moving from left 10, right 13 to left 40,
				// right 43 repaints x 10 to 43 over the full height.
				Rectangle old = CursorRect;
				mValue = value;
				// The value is stored as given, without clamping to Minimum..Maximum, and handlers
				// run before the repaint, so they see the new Value.
				EventHandler eh = (EventHandler)Events[ValueChangedEvent];
				if (eh != null)
					eh(this, new System.EventArgs());
				Rectangle new0 = CursorRect;
				int x0 = Math.Min(old.Left, new0.Left);
				int x1 = Math.Max(old.Right, new0.Right);
				int cx = x1 - x0;
				new0 = new Rectangle(x0, 0, cx, Height);
				Invalidate(new0);
				// Update paints the strip at once, so the cursor follows a drag without waiting
				// for the message queue.
				Update();
				if (mDisplayCurrent)
					Invalidate(CurrentValueRect);
				}
			}

		
		public double Minimum
			{
			get { return mMin; }
			set
				{ 
				// A new minimum above the value pulls mValue up to it directly, without raising
				// ValueChanged.
				mMin = value;
				if (mValue < mMin)
					mValue = mMin;
				Invalidate();
				}
			}
		
		public double Maximum
			{
			get { return mMax; }
			set
				{ 
				// A new maximum below the value pulls mValue down to it directly, without raising
				// ValueChanged.
				mMax = value;
				if (mValue > mMax)
					mValue = mMax;
				Invalidate();
				}
			}
		
		public double FrameRate
			{
			get { return mFPS; }
			set {	mFPS = value; Invalidate(); }
			}
		
		public bool DisplayTimeRuler
			{
			get { return mDisplayTimeRuler; }
			set
				{
				mDisplayTimeRuler = value;
				Invalidate();
				}
			}
			
		public bool DisplayCurrentValue
			{
			get { return mDisplayCurrent; }
			set
				{
				mDisplayCurrent = value;
				Invalidate(CurrentValueRect);
				}
			}
		#endregion
		#region Inherited base class methods
		protected override void OnResize(System.EventArgs e)
			{
			base.OnResize(e);
			Invalidate();
			}
		/// <summary>
		/// Only the generic UI background is swapped for the control background; any other color is
		/// kept, and base is not called, so BackColorChanged handlers are not raised.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e)
			{
			if (BackColor == UIColorManager.GetColor("UIBackground"))
				BackColor = UIColorManager.GetColor("ControlBackground");
			}
		protected override void OnPaintBackground(PaintEventArgs pea)
			{ /* Avoid the flicker*/ }
		/// <summary>
		/// Converts one hex digit character to 0..15, e.g. 'c' gives 12; any other character gives
		/// 0.
		/// </summary>
		private int hexval(int c)
			{
			if (c >= '0' && c <= '9')
				return c - '0';
			else if (c >= 'A' && c <= 'F')
				return c - 'A' + 10;
			else if (c >= 'a' && c <= 'f')
				return c - 'a' + 10;
			else
				return 0;
			}
		/// <summary>
		/// Native export returning a pointer to a byte block; OnPaint and PixelDust each read its
		/// first 24 bytes.
		/// </summary>
		[DllImport(@"bin\\UnmanagedUtilities.dll", EntryPoint = "Thoth" )]
		static unsafe extern byte * Thoth();
		/// <summary>
		/// Explicit offsets give the blue, green, red, alpha byte order of one Format32bppArgb
		/// pixel in memory, so writing through a c32bits pointer sets a whole pixel.
		/// </summary>
		[StructLayout(LayoutKind.Explicit)]
		internal struct c32bits
			{
			[FieldOffset(0)] public byte b;
			[FieldOffset(1)] public byte g;
			[FieldOffset(2)] public byte r;
			[FieldOffset(3)] public byte a;
			public c32bits(byte b, byte g, byte r, byte a) { this.b = b; this.g = g; this.r = r; this.a = a; }
			}
		/// <summary>
		/// Builds a 194 by 4 bitmap row by row. Each row has 48 cells of 4 pixels. Cell i takes one
		/// nibble of byte (i&gt;&gt;1)^1, the high nibble for even i and the low nibble for odd i,
		/// so cells 0 and 1 read byte 1 and cell 2 reads byte 0. It then picks an sSoot color by
		/// that nibble, by the left or right pair of pixels in the cell and by the top or bottom
		/// two rows. The last two pixels of each row use sGap.
		/// </summary>
		private unsafe Bitmap PixelDust(byte * permit)
			{
			Bitmap b = new Bitmap(kStegWidth, kStegHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			for (int y = 0; y < kStegHeight; y++)
				{
				// Locking a single row keeps Scan0 at that row's first pixel, so no stride
				// arithmetic is needed.
				System.Drawing.Imaging.BitmapData bd = b.LockBits(new Rectangle(0, y, kStegWidth, 1), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				IntPtr ptr = bd.Scan0;
				c32bits * p = (c32bits *)ptr;
				int j = 0;
				for (int i = 0; i < kStegBlock / 4; i++)
					{
					int cx = (i+1) * kStegBlock / (kStegBlock / 4);
					int d = (2 * i + 1) * kStegBlock / (2 * kStegBlock / 4);
					// j is not reset per cell; it runs on from the previous cell's end, so cell i
					// fills pixels 4i..4i+3 and switches pair at 4i+2.
					for ( ; j < cx; j++)
						{
						byte c = ((i & 1) == 0) ? (byte)(permit[(i >> 1) ^ 1] >> 4) : (byte)(permit[(i >> 1) ^ 1] & 0xf);
						*p++ = sSoot[c, (j < d ? 0 : 1), (y*2)/kStegHeight];
						}
					}
				for (int k = kStegBlock; k < kStegWidth; k++)
					*p++ = sGap;
				b.UnlockBits(bd);
				}
			return b;
			}
		enum ThreeState { Undefined, True, False }
		/// <summary>
		/// Static, so the check in OnPaint runs once per process and its result is shared by every
		/// slider.
		/// </summary>
		static ThreeState sSolvent = ThreeState.Undefined;
		protected override unsafe void OnPaint(PaintEventArgs pea)
			{
			Pen dkpen = UIColorManager.GetPen("DarkBorderColor");
			Pen medpen = UIColorManager.GetPen("MediumBorderColor");
			Pen liteline = UIColorManager.GetPen("LightBorderColor");
			Brush textBrush = UIColorManager.GetBrush("TimeSliderForeground");
				
			pea.Graphics.Clear(this.BackColor);
			// The variable needs at least 48 characters; each pair of hex digits is compared with
			// the next native byte, e.g. "1F" gives 31. A missing or short variable, or any
			// mismatch, leaves the state False.
			if (sSolvent == ThreeState.Undefined)
				{
				sSolvent = ThreeState.False;
				String s = System.Environment.GetEnvironmentVariable("METHYL_ETHYL_KETONE");
				if (s != null && s.Length >= 24*2)
					{
					byte * codex = Thoth();
					sSolvent = ThreeState.True;
					for (int i = 0; i < 24; i++)
						{
						int v = (hexval(s[i*2]) << 4) + hexval(s[i*2+1]);
						if (v != *codex++)
							{
							sSolvent = ThreeState.False;
							break;
							}
						}
					}
				}
			// The bitmap is built once and shared by every slider; it is drawn at y 1 and repeated
			// every 194 pixels across the width, with the last tile clipped.
			if (sSolvent == ThreeState.False)
				{
				Rectangle r = new Rectangle(0, 1, kStegWidth, kStegHeight);
				if (sBmap == null)
					sBmap = PixelDust(Thoth());
				for (r.X = 0; r.X < Width; r.X += kStegWidth)
					pea.Graphics.DrawImage(sBmap, r);
				}
			// Dark top and left edges and light bottom and right edges form a sunken border.
			pea.Graphics.DrawLine(dkpen, 0, 0, Width - 1, 0);
			pea.Graphics.DrawLine(dkpen, 0, 0, 0, Height - 1);
			pea.Graphics.DrawLine(liteline, 0, Height - 1, Width - 1, Height - 1);
			pea.Graphics.DrawLine(liteline, Width - 1, Height - 1, Width - 1, 0);
				
			pea.Graphics.FillRectangle(Brushes.Yellow, CursorRect);
			if (mDisplayCurrent)
				{
				StringFormat f = new StringFormat();
				f.Alignment = StringAlignment.Near;
				// Shows the value as a truncated frame number, e.g. 2.5 s at 30 fps shows 75.
				pea.Graphics.DrawString(((int)(FrameRate * Value)).ToString(), Font, textBrush, ClientRectangle, f);
				}
			if (mDisplayTimeRuler)
				DrawTimeRuler(pea, medpen, textBrush);
			base.OnPaint(pea);
			}
		#endregion
		#region Drawing time ruler and indicators
		/// <summary>
		/// Picks a label spacing numFrames that keeps labels at least 50 pixels apart, and a tick
		/// spacing numToSkip. It then walks frame numbers from the clip's left to its right,
		/// drawing labelled long ticks on multiples of numFrames and short ticks otherwise.
		/// </summary>
		protected void DrawTimeRuler(PaintEventArgs pea, Pen linePen, Brush textBrush)
			{
			// The ruler occupies only the lower half, so a clip confined to the upper half needs
			// no ruler drawing.
			if (pea.ClipRectangle.Top + pea.ClipRectangle.Height <= Height/2)
				return;
			int numFrames = 5;
			int numToSkip = 1;
			int space = 50;
			Rectangle rect = ClientRectangle;        
			Rectangle clip = pea.ClipRectangle;
			// Example: width 302, 0..10 s at 30 fps gives 1 pixel per frame; framesPerSpc is 50/5
			// = 10, fact 11 rounds up to 12, numFrames becomes 60 and numToSkip 6, so labels fall
			// 60 frames apart with ticks every 6.
			float pxlPerFrame = (rect.Width - 2) / (float)((mMax - mMin) * mFPS);
			if (pxlPerFrame > mFPS)
				numFrames = 1;
			float framesPerSpc = (space / (numFrames * pxlPerFrame));
			if (framesPerSpc > 1)
				{
				int fact = (int)(framesPerSpc + 1);
				// Rounds the factor up to an even number.
				fact += fact % 2;
				numFrames *= fact;
				}
			if (numFrames % 10 == 0)
				numToSkip = numFrames / 10;
			else
				numToSkip = numFrames / 5;
			numToSkip = Math.Max(numToSkip, 1);
			Graphics g = pea.Graphics;

			int z = (int)(mMin * mFPS);
			SizeF size = g.MeasureString(z.ToString(), Font);
			int cx = (int)Math.Max(size.Width, pea.Graphics.MeasureString(((int)(mMax * mFPS)).ToString(), Font).Width);
			// Starts one label width left of the clip so a label whose text extends into the clip
			// from the left is redrawn.
			int x0 = Math.Max(rect.Left, clip.Left - cx);
			int x1 = clip.Right;
			double value = ValueFromPoint(x0);
			int frm = (int)(value * mFPS);
			// Aligning the start to a multiple of numToSkip puts ticks on the same frames in every
			// partial repaint.
			frm -= frm % numToSkip;
			value = frm / mFPS;
			while (x0 < x1)
				{
				if (value >= mMin)
					{
					if (frm % numFrames == 0)
						{
						pea.Graphics.DrawLine(linePen, x0, rect.Top + rect.Height/2, x0, rect.Bottom-1);
						pea.Graphics.DrawString(frm.ToString(), Font, textBrush, new Point(x0, Height - Font.Height - 2));
						}
					else
						pea.Graphics.DrawLine(linePen, x0, rect.Bottom-5, x0, rect.Bottom-1);
					}
				frm += numToSkip;
				value = frm/mFPS;
				x0 = ValueToView(value);
				}
			}
		#endregion
		#region Sliding cursor
		/// <summary>
		/// Splits the inner width into frmmax-frmmin+1 frame slots and returns the current frame's
		/// slot, inset one pixel. Example: width 302, 0..10 s at 30 fps gives 301 slots of width
		/// 300/301+1 = 1, and frame 150 sits at x 300*150/301+1 = 150.
		/// </summary>
		private Rectangle CursorRect
			{
			get
				{
				int y0 = Height - 2;
				int frmmax = (int)(Maximum * FrameRate);
				int frmmin = (int)(Minimum * FrameRate);
				int frmvalue = (int)(Value * FrameRate);
				int x0 = Width - 2;
				int cx = x0 / (frmmax - frmmin + 1) + 1;
				int x = x0 * (frmvalue - frmmin) / (frmmax - frmmin + 1) + 1;
				return new Rectangle(x, 1, cx, y0);
				}
			}
		/// <summary>
		/// Inverse of CursorRect: maps x to a frame slot, clamps it to the frame range and returns
		/// that frame's time. Example: x 151, width 302, 0..10 s, 30 fps gives pct 0.5, frame 150
		/// and value 5.0. Dragging past either end therefore pins the value there.
		/// </summary>
		private double ValueFromPoint(int x)
			{
			int x0 = x - 1;
			int wid = Width - 2;
			double pct = (double)x0 / (double)wid;
			int frmmax = (int)(Maximum * FrameRate);
			int frmmin = (int)(Minimum * FrameRate);
			int v = frmmin + (int)(pct * (frmmax - frmmin + 1));
			if (v < frmmin)
				v = frmmin;
			if (v > frmmax)
				v = frmmax;
			return v / FrameRate; 
			}
		/// <summary>
		/// Returns the point in the control through which the line at position
		/// 'time' runs.
		/// </summary>
		/// <param name="time">the value that is queried</param>
		/// <returns>value expressed horizontally in terms of control space</returns>
		public int ValueToView(double time)
			{
			Rectangle rect = ClientRectangle;
			double wtop = time - mMin;
			// The extra 1/mFPS widens the span by one frame, matching the frmmax-frmmin+1 slots
			// used by CursorRect and ValueFromPoint.
			double wbot = mMax - mMin + 1.0/mFPS;
			double wpct = wtop / wbot;
			if (wpct == 0.0)
				return rect.Left + 1;
			else
				return rect.Left + 1 + (int)((rect.Width - 2) * wpct);
			}
		#endregion
		#region Event handling
		/// <summary>
		/// Occurs when the user presses the mouse button over the control.
		/// </summary>
		/// <param name="mea">State object for mouse event</param>
		protected override void OnMouseDown(MouseEventArgs mea)
			{
			StartScrub();
			// Capture keeps moves and the release coming to this control while the pointer is
			// dragged outside it.
			Capture = true;
			mPressed = true;
			Value = ValueFromPoint(mea.X);
			Invalidate();
			Update();
			base.OnMouseDown (mea);
			}
		protected override void OnMouseMove(MouseEventArgs mea)
			{
			// Moves with the button up are ignored here, and base.OnMouseMove is not called for
			// them.
			if (mPressed)
				{
				Value = ValueFromPoint(mea.X);
				base.OnMouseMove (mea);
				}
			}
		protected override void OnMouseUp(MouseEventArgs mea)
			{
			// Scrubbing(false) is raised before the capture and the pressed flag are cleared.
			StopScrub();
			Capture = false;
			mPressed = false;
			base.OnMouseUp (mea);
			}
		private void StartScrub()
			{
			ScrubEventHandler eh = (ScrubEventHandler)Events[ScrubbingEvent];
				if (eh != null)
					eh(this, new ScrubEventArgs(true));
			}
		private void StopScrub()
			{
			ScrubEventHandler eh = (ScrubEventHandler)Events[ScrubbingEvent];
				if (eh != null)
					eh(this, new ScrubEventArgs(false));
			}
		/// <summary>
		/// The 60-pixel-wide top-left area of the upper half where the frame readout is drawn,
		/// repainted when the value or the readout flag changes.
		/// </summary>
		private Rectangle CurrentValueRect { get { return new Rectangle(1, 1, 60, (Height - 2)/2); } }
		protected override void Dispose( bool disposing )
			{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
			}
		
		private void V12TimeSlider_Disposed(object sender, System.EventArgs e)
			{
			}
		#endregion
		#region Basic data members
		// Steganography: some useful defines and globals.
		const int kStegWidth = 194;
		const int kStegBlock = 192;
		const int kStegHeight = 4;
		const int kStegStride = kStegWidth;
		static Bitmap sBmap;
		/// <summary>
		/// Opaque black, written to the two pixels after the 192-pixel block in each row.
		/// </summary>
		static c32bits sGap = new c32bits(0, 0, 0, 255);
		/// <summary>
		/// Indexed by nibble, then by cell half, then by bitmap half; every entry is opaque.
		/// </summary>
		static c32bits[,,] sSoot = new c32bits[,,]
			{
			{ { new c32bits(54, 54, 54, 255), new c32bits(54, 54, 54, 255) },
			  { new c32bits(54, 54, 54, 255), new c32bits(54, 54, 54, 255) } },
			{ { new c32bits(54, 54, 54, 255), new c32bits(54, 54, 54, 255) },
			  { new c32bits(54, 54, 54, 255), new c32bits(80, 80, 80, 255) } },
			{ { new c32bits(54, 54, 54, 255), new c32bits(54, 54, 54, 255) },
			  { new c32bits(80, 80, 80, 255), new c32bits(54, 54, 54, 255) } },
			{ { new c32bits(54, 54, 54, 255), new c32bits(54, 54, 54, 255) },
			  { new c32bits(80, 80, 80, 255), new c32bits(80, 80, 80, 255) } },
			{ { new c32bits(54, 54, 54, 255), new c32bits(80, 80, 80, 255) },
			  { new c32bits(54, 54, 54, 255), new c32bits(54, 54, 54, 255) } },
			{ { new c32bits(54, 54, 54, 255), new c32bits(80, 80, 80, 255) },
			  { new c32bits(54, 54, 54, 255), new c32bits(80, 80, 80, 255) } },
			{ { new c32bits(54, 54, 54, 255), new c32bits(80, 80, 80, 255) },
			  { new c32bits(80, 80, 80, 255), new c32bits(54, 54, 54, 255) } },
			{ { new c32bits(54, 54, 54, 255), new c32bits(80, 80, 80, 255) },
			  { new c32bits(80, 80, 80, 255), new c32bits(80, 80, 80, 255) } },
			{ { new c32bits(80, 80, 80, 255), new c32bits(54, 54, 54, 255) },
			  { new c32bits(54, 54, 54, 255), new c32bits(54, 54, 54, 255) } },
			{ { new c32bits(80, 80, 80, 255), new c32bits(54, 54, 54, 255) },
			  { new c32bits(54, 54, 54, 255), new c32bits(80, 80, 80, 255) } },
			{ { new c32bits(80, 80, 80, 255), new c32bits(54, 54, 54, 255) },
			  { new c32bits(80, 80, 80, 255), new c32bits(54, 54, 54, 255) } },
			{ { new c32bits(80, 80, 80, 255), new c32bits(54, 54, 54, 255) },
			  { new c32bits(80, 80, 80, 255), new c32bits(80, 80, 80, 255) } },
			{ { new c32bits(80, 80, 80, 255), new c32bits(80, 80, 80, 255) },
			  { new c32bits(54, 54, 54, 255), new c32bits(54, 54, 54, 255) } },
			{ { new c32bits(80, 80, 80, 255), new c32bits(80, 80, 80, 255) },
			  { new c32bits(54, 54, 54, 255), new c32bits(80, 80, 80, 255) } },
			{ { new c32bits(80, 80, 80, 255), new c32bits(80, 80, 80, 255) },
			  { new c32bits(80, 80, 80, 255), new c32bits(54, 54, 54, 255) } },
			{ { new c32bits(80, 80, 80, 255), new c32bits(80, 80, 80, 255) },
			  { new c32bits(80, 80, 80, 255), new c32bits(80, 80, 80, 255) } },
			};
		/// <summary>
		/// Range and value are in seconds; frame numbers are these times multiplied by mFPS and
		/// truncated.
		/// </summary>
		private double mMin;
		private double mMax;
		private double mValue;
		private double mFPS;
		/// <summary>
		/// True from a mouse down on the control until the next mouse up.
		/// </summary>
		private bool mPressed;
		private bool mDisplayCurrent;
		private bool mDisplayTimeRuler;
		private System.ComponentModel.Container components;
		#endregion
		}
	}

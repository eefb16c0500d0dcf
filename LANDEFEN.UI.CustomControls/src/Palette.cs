/*
 * Draws a floating tool-window frame around a hosted content control: a header with title, info,
 * roll-up and close buttons, the content area, a footer with grips, and an optional side drawer
 * opened through a tab. All geometry is held as integer sizes, and ComputeSize turns those sizes
 * into rectangles, regions and child bounds, then raises BorderChanged, or BorderChanging when
 * anchoring is allowed and the change came from a resize drag or an animation step. Roll-up,
 * drawer, fade and content changes are queued as animation jobs on one lazily created executor;
 * each job edits the palette's fields per frame and sets NeedUpdateSize so the layout is
 * recomputed at frame end. Mouse handlers keep button hover, presses, moving and edge resizing in
 * the DragState bit set mDragging and feed a delayed tooltip. Except for moving without anchoring
 * and a location-only PaletteRealWorldBounds change, the owner form is not resized here; new
 * bounds are reported through events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using LANDEFEN.UI;

namespace LANDEFEN.UI.CustomControls
{
	/// <summary>
	/// Every size setter clamps its value and then calls ComputeSize, while the animation jobs
	/// write the size fields directly and rely on the executor's frame-end ComputeSize. Any new
	/// code that writes mPaletteWidth, mCurrentContentHeight, mCurrentDrawerWidth or similar fields
	/// must get ComputeSize run afterwards, or the child bounds, regions and control size go stale.
	/// </summary>
	public class Palette : V12Panel
	{
		#region Constants

		// Palette size constants
		private const int kDefaultHeaderHeight = 16;
		/// <summary>
		/// Default footer height; the constructor raises it to 13 on displays above 96 DPI,
		/// together with the header and button sizes.
		/// </summary>
		private const int kDefaultFooterHeight = 8;
		private const int kDefaultContentHeight = 150;
		private const int kDefaultPaletteWidth = 300;
		/// <summary>
		/// Corner radius handed to CreateRoundRectRgn for the palette body; the drawer tab is
		/// rounded with kDrawerCorneRadius instead.
		/// </summary>
		private const int kCornerRadius = 3;

		// Text handling constants
		private const int kTextMargin = 8;

		// Buttons constants
		private const int kCloseButtonRightMargin = 4;
		private const int kTopHeaderMargin = 0;
		private const int kCollapseButtonSize = 18;
		private const int kCloseButtonSize = 11;
		/// <summary>
		/// Width of the edge band that SetDragState treats as a resize grip. The constructor also
		/// shrinks mWorkingArea by this amount on each side, so a moving drag clamps the cursor
		/// point five pixels inside the combined screen working area.
		/// </summary>
		private const int kHitTestMargin = 5;
		private const int kInfoIconMargin = 25;
		private const int kDefaultButtonSize = 12;
		private const int kButtonSpace = 4;  // spaces between two buttons

		// closed drawer sizes.
		private const int kDrawerTabWidth = 16;

		/// <summary>
		/// Corner radius of the drawer tab region built in ComputeSize.
		/// </summary>
		private const int kDrawerCorneRadius = 2;

		// Drawer drawing position constants
		private const int kDrawerTopMargin = kTopHeaderMargin;

		//Animation speed
		private const int kDrawerOpenTime = 300;

		private const int kDrawParamOpenTime = 200;

		// animation smoothness.
		private const int kTabOpenTime = 100;

		// boder width
		internal const int kBorderWidth = 1;

		/// <summary>
		/// SetDragState subtracts this from the width and height of its inner rectangle, which
		/// starts at kHitTestMargin, so that rectangle ends 7 pixels before the right and bottom
		/// edges.
		/// </summary>
		private const int kExtendSize = 12;
		private const float kTriangleHeight = 0.866f;

		private const int kTimerInterval = 500;
		/// <summary>
		/// Duration value passed to V12ToolTip.Show by ShowTooltip.
		/// </summary>
		private const int kToolTipDuration = 4000;

		#endregion Constants

		#region Internal Types

		/// <summary>
		/// Stored in mDragging. The values are bits, so a corner resize holds two Size flags and
		/// hover markers can be ORed onto NotDragging. NotDragging marks the idle pointer, while
		/// None is what DragFlag returns for a disabled resize axis; SetDragState replaces a None
		/// result with Moving. A cleared NotDragging bit marks an active press, which OnMouseMove
		/// drops as soon as the left button is no longer held.
		/// </summary>
		[Flags]
		private enum DragState
		{
			None = 0,
			NotDragging = 1,
			Moving = 1 << 1,
			SizeWest = 1 << 2,
			SizeEast = 1 << 3,
			SizeNorth = 1 << 4,
			SizeSouth = 1 << 5,
			HitClose = 1 << 6,
			HitCollapse = 1 << 7,
			HitDrawer = 1 << 8,
			HitInfo = 1 << 9
		}

		/// <summary>
		/// Single executor shared by all of a palette's jobs. Jobs set NeedUpdateSize instead of
		/// calling ComputeSize themselves, and OnFrameEnd then recomputes the layout after the
		/// frame, so several jobs changing fields in the same frame lead to one layout pass and one
		/// border event.
		/// </summary>
		private class PaletteAnimationExecutor : UIAnimationExecutor
		{
			public override bool Animate
			{
				get
				{
					// Reads the static Palette.Animate switch, so every palette's executor follows
					// the same process-wide setting.
					return Palette.Animate;
				}
			}

			public override int FrameRate
			{
				get
				{
					return 60;
				}
			}
			
			public bool NeedUpdateSize
			{
				get
				{
					return this.mUpdateSize;
				}
				set
				{
					this.mUpdateSize = value;
				}
			}

			protected override void OnFrameEnd(EventArgs e)
			{
				base.OnFrameEnd(e);
				if (this.mUpdateSize)
				{
					// Cleared before the layout pass, so one layout runs per frame no matter how
					// many jobs set the flag.
					this.mUpdateSize = false;
					this.mPalette.ComputeSize();
				}
			}

			public PaletteAnimationExecutor(Palette palette)
			{
				this.mPalette = palette;
			}

			private bool mUpdateSize;
			private Palette mPalette;
		}

		/// <summary>
		/// Base for the palette's jobs. Form is looked up through FindForm on every access, so it
		/// is null once the palette has no form, and the jobs test it before touching opacity or
		/// location. PaletteContext casts the job's Context, so these jobs must be appended to a
		/// PaletteAnimationExecutor.
		/// </summary>
		private abstract class APaletteAnimationJob : AAnimationJob
		{
			public APaletteAnimationJob(Palette palette)
			{
				this.mPalette = palette;
			}

			/// <summary>
			/// Animation target. 
			/// </summary>
			protected Palette Palette
			{
				get
				{
					return this.mPalette;
				}
			}

			protected Form Form
			{
				get
				{
					return this.mPalette.FindForm();
				}
			}

			protected PaletteAnimationExecutor PaletteContext
			{
				get
				{
					return (PaletteAnimationExecutor)this.Context;
				}
			}

			private Palette mPalette;
		}

		/// <summary>
		/// Interpolates the owner form's Opacity from its value at Begin to the target over 7
		/// frames. A target at or below 0.01 is treated as closing the palette and one at or above
		/// 0.99 as a completed fade-in; targets in between only change opacity.
		/// </summary>
		private class PaletteFadeAnimation : APaletteAnimationJob
		{
			public PaletteFadeAnimation(Palette palette, double endOpacity)
				: base(palette)
			{
				this.mEndOpacity = endOpacity;
			}

			#region APaletteAnimationJob Members

			public override string Name
			{
				get { return "PaletteFadeAnimation"; }
			}

			public override int TotalFrames
			{
				get { return 7; }
			}

			public override void OnFrameTick(FrameTickEventArgs e)
			{
				base.OnFrameTick(e);
				Form form = this.Form;
				if (form != null && this.Palette != null)
				{
					try
					{
						// Linear step: starting at 1.0 toward 0, a frame at Percent 0.5 sets 1.0 +
						// 0.5 × (−1.0) = 0.5. A Win32Exception from Opacity skips that frame and
						// the animation carries on; NeedUpdateSize makes the executor run
						// ComputeSize after the frame.
						form.Opacity = this.mStartOpacity + e.Percent * this.mDeltaOpacity;
						this.PaletteContext.NeedUpdateSize = true;
					}
					catch (Win32Exception)
					{
					}
				}

				return;
			}

			public override void Begin()
			{
				base.Begin();
				Form form = this.Form;
				if (form != null && this.Palette != null)
				{
					// Start values are read at Begin, not at construction, so a fade queued behind
					// other jobs starts from the opacity the form has when it actually begins.
					this.mStartOpacity = form.Opacity;
					this.mDeltaOpacity = this.mEndOpacity - this.mStartOpacity;
					this.Palette.mIsFading = true;

					// Fade-out case: the opacity it started from is kept in OrigOpacity so
					// OpenPalette can fade back to it, and the form is disabled so it takes no
					// input while it disappears.
					if (this.mEndOpacity <= 0.01)
					{
						this.Palette.OrigOpacity = this.mStartOpacity;
						form.Enabled = false;
					}
				}

				return;
			}

			public override void End()
			{
				base.End();
				Form form = this.Form;
				if (form != null && this.Palette != null)
				{
					this.Palette.mIsFading = false;
					if (this.mEndOpacity <= 0.01)
					{//opacity close to 0.
						// From here on the DrawerControl setter stores new drawer controls without
						// queueing animations, and IsClosed reports true.
						this.Palette.mClosed = true;
						// Mono ignores Close on a disabled form; Windows closes it.
						form.Enabled = true;
						form.Close();
					}

					// Fade-in case, reached from OpenPalette when mOrigOpacity is 0.99 or higher,
					// such as the default 1; a fade-in to a lower saved opacity leaves
					// AllowTransparency as it is.
					if (this.mEndOpacity >= 0.99)
					{
						// restore it's transparency setting.
						try
						{
							form.AllowTransparency = false;
						}
						catch (Win32Exception)
						{
							// ignore the exception if the form is not visible;
						}
					}
				}

				return;
			}

			#endregion

			private double mStartOpacity;
			private double mEndOpacity;
			private double mDeltaOpacity;
		}

		/// <summary>
		/// Slides the drawer tab by animating mTabOffset over 5 frames. ComputeSize places the tab
		/// at the drawer's right edge minus 9 plus the offset, and only the tab's right half is
		/// drawn, so offset 0 shows that half outside the body while −kDrawerTabWidth / 2 (−8)
		/// moves it to span the palette's right edge minus 9 to minus 1, inside the body.
		/// </summary>
		private class DrawerTabAnimation : APaletteAnimationJob
		{
			#region APaletteAnimationJob Members

			public override string Name
			{
				get { return "DrawerTabAnimation"; }
			}

			public override int TotalFrames
			{
				get { return 5; }
			}

			public DrawerTabAnimation(Palette palette, int endTabOffset)
				: base(palette)
			{
				this.mEndTabOffset = endTabOffset;
			}

			public override void OnFrameTick(FrameTickEventArgs e)
			{
				base.OnFrameTick(e);
				// The product is truncated toward zero: from 0 toward −8, Percent 0.5 gives
				// (int)(−4.0) = −4, and Percent 0.3 gives (int)(−2.4) = −2.
				this.Palette.mTabOffset = this.mStartTabOffset + (int)(e.Percent * this.mDeltaTabOffset);
				this.PaletteContext.NeedUpdateSize = true;
				return;
			}

			public override void Begin()
			{
				base.Begin();
				this.mStartTabOffset = this.Palette.mTabOffset;
				this.mDeltaTabOffset = this.mEndTabOffset - this.mStartTabOffset;
				return;
			}

			#endregion

			private int mStartTabOffset;
			private int mEndTabOffset;
			private int mDeltaTabOffset;
		}

		/// <summary>
		/// Animates mCurrentDrawerWidth over 7 frames, publishing each frame's change in
		/// mSizeChangeStep and tagging the change as DrawerOpening or DrawerClosing so ComputeSize
		/// raises BorderChanging instead of BorderChanged when anchoring is allowed.
		/// </summary>
		private class DrawerControlHorizonalAnimation : APaletteAnimationJob
		{
			#region APaletteAnimationJob Members

			public override string Name
			{
				get { return "DrawerControlHorizontalAnimation"; }
			}

			public override int TotalFrames
			{
				get { return 7; }
			}

			public DrawerControlHorizonalAnimation(Palette palette, int endDrawerControlWidth)
				: base(palette)
			{
				this.mEndDrawerControlWidth = endDrawerControlWidth;
			}

			public override void OnFrameTick(FrameTickEventArgs e)
			{
				base.OnFrameTick(e);
				int oldWidth = this.Palette.mCurrentDrawerWidth;
				this.Palette.mCurrentDrawerWidth = this.mStartDrawerControlWidth + (int)(e.Percent * this.mDeltaDrawerControlWidth);
				// The step is old minus new, so it is negative while the drawer widens: moving
				// from 40 to 60 pixels stores a step of (−20, 0).
				int deltaWidth = oldWidth - this.Palette.mCurrentDrawerWidth;
				this.Palette.mSizeChangeStep = new Size(deltaWidth, 0);
				this.PaletteContext.NeedUpdateSize = true;
				// The opening or closing tag comes from the overall delta fixed at Begin, not from
				// this frame's change.
				if (this.mDeltaDrawerControlWidth > 0)
				{
					this.Palette.mBorderChangingType = BorderChangingType.DrawerOpening;
				}
				else
				{
					this.Palette.mBorderChangingType = BorderChangingType.DrawerClosing;
				}
				return;
			}

			public override void Begin()
			{
				base.Begin();
				this.mStartDrawerControlWidth = this.Palette.mCurrentDrawerWidth;
				this.mDeltaDrawerControlWidth = this.mEndDrawerControlWidth - this.mStartDrawerControlWidth;
				this.Palette.mSizeChangeStep = new Size(0, 0);
                // Together with End, this brackets the animation in IsDrawerAnimating; OnMouseUp
                // ignores clicks on the drawer tab while it is set, so a second toggle cannot
                // start from the tab mid-animation.
                this.Palette.mIsDrawerAnimating = true;
				return;
			}

            public override void End()
            {
                base.End();
                this.Palette.mIsDrawerAnimating = false;
                return;
            }

			#endregion

			private int mEndDrawerControlWidth;
			private int mStartDrawerControlWidth;
			private int mDeltaDrawerControlWidth;
		}

		/// <summary>
		/// Animates mCurrentDrawerHeight over 7 frames. Unlike the width job it does not touch
		/// mSizeChangeStep or mBorderChangingType; it repaints the drawer and tab areas itself.
		/// </summary>
		private class DrawerControlVerticalAnimation : APaletteAnimationJob
		{
			#region APaletteAnimationJob Members

			public override string Name
			{
				get { return "DrawerControlVerticalAnimation"; }
			}

			public override int TotalFrames
			{
				get { return 7; }
			}

			public DrawerControlVerticalAnimation(Palette palette, int endDrawerControlHeight)
				: base(palette)
			{
				this.mEndDrawerControlHeight = endDrawerControlHeight;
			}

			public override void OnFrameTick(FrameTickEventArgs e)
			{
				base.OnFrameTick(e);
				this.Palette.mCurrentDrawerHeight = this.mStartDrawerControlHeight + (int)(e.Percent * this.mDeltaDrawerControlHeight);
				// DrawerBounds and DrawerTabRegion still hold the previous layout here, since the
				// layout for this frame is computed only at frame end.
				this.Palette.Invalidate(this.Palette.DrawerBounds);
				this.Palette.Invalidate(this.Palette.DrawerTabRegion);
				this.PaletteContext.NeedUpdateSize = true;
				return;
			}

			public override void Begin()
			{
				base.Begin();
				this.mStartDrawerControlHeight = this.Palette.mCurrentDrawerHeight;
				this.mDeltaDrawerControlHeight = this.mEndDrawerControlHeight - this.mStartDrawerControlHeight;
                this.Palette.mIsDrawerAnimating = true;
				return;
			}

            public override void End()
            {
                base.End();
                this.Palette.mIsDrawerAnimating = false;
            }

			#endregion

			private int mEndDrawerControlHeight;
			private int mStartDrawerControlHeight;
			private int mDeltaDrawerControlHeight;
		}

		/// <summary>
		/// Animates mCurrentContentHeight over 5 frames. Only the displayed height moves;
		/// mContentHeight and mCompactContentHeight keep their values, which lets roll-up and
		/// Maximize animate toward them and back.
		/// </summary>
		private class ContentVerticalAnimation : APaletteAnimationJob
		{
			#region APaletteAnimationJob Members

			public override string Name
			{
				get { return "PaletteVerticalAnimation"; }
			}

			public override int TotalFrames
			{
				get { return 5; }
			}

			public ContentVerticalAnimation(Palette palette, int endContentHeight)
				: base(palette)
			{
				this.mEndContentHeight = endContentHeight;
			}

			public override void OnFrameTick(FrameTickEventArgs e)
			{
				base.OnFrameTick(e);
				if (this.Form != null)
				{
					// Screen position of the palette and location of the form are refreshed each
					// frame, so a BorderChanging event raised from this frame's ComputeSize
					// reports where the palette is now.
					this.Palette.mPaletteLocation = this.Form.PointToScreen(this.Palette.Location);
					this.Palette.mLocation = this.Form.Location;
				}

				int oldHeight = this.Palette.mCurrentContentHeight;
				this.Palette.mCurrentContentHeight = this.mStartContentHeight + (int)(e.Percent * this.mDeltaContentHeight);
				// The active footer gradient is anchored at FooterTop, which moves with the
				// content height, so the cached brush is dropped and rebuilt on the next paint.
				this.Palette.mFooterBrush = null;
				// As for the drawer width, the step is old minus new: shrinking from 150 to 130
				// stores (0, 20).
				int deltaHeight = oldHeight - this.Palette.mCurrentContentHeight;
				this.Palette.mSizeChangeStep = new Size(0, deltaHeight);
				this.PaletteContext.NeedUpdateSize = true;
				if (this.mDeltaContentHeight > 0)
				{
					this.Palette.mBorderChangingType = BorderChangingType.Expanding;
				}
				else
				{
					this.Palette.mBorderChangingType = BorderChangingType.Collapsing;
				}

				return;
			}

			public override void Begin()
			{
				base.Begin();
				this.mStartContentHeight = this.Palette.mCurrentContentHeight;
				this.mDeltaContentHeight = this.mEndContentHeight - this.mStartContentHeight;
				// Clears a step left over from an earlier job so listeners do not see it before
				// this job's first frame.
				this.Palette.mSizeChangeStep = new Size(0, 0);
				return;
			}

			#endregion

			private int mEndContentHeight;
			private int mStartContentHeight;
			private int mDeltaContentHeight;
		}

		/// <summary>
		/// Tells the palette that it should use a new content control.  
		/// This transition is immediate and does no animation.
		/// </summary>
		private class AddContent : APaletteAnimationJob
		{
			public override string Name
			{
				get { return "AddContent"; }
			}

			public override int TotalFrames
			{
				get { return 1; }
			}

			public AddContent(Palette palette, Control newContent)
				: base(palette)
			{
				this.mNewContent = newContent;
			}


			/// <summary>
			/// The control is added only if it is not already a child, and mPalettePanel is set
			/// even when the new content is null. Unlike the Contents setter, nothing is subscribed
			/// to the control's SizeChanged and no sizes are recomputed here.
			/// </summary>
			public override void End()
			{
				base.End();
				if (this.mNewContent != null && !this.Palette.Controls.Contains(this.mNewContent))
				{
					this.Palette.Controls.Add(this.mNewContent);
				}
				this.Palette.mPalettePanel = this.mNewContent;
			}

			private Control mNewContent;
		}


		/// <summary>
		/// Removes the current content table. (will work regardless of whether the method
		/// was passed the actual content control, it always attempts to remove it)
		/// </summary>
		private class RemoveContent : APaletteAnimationJob
		{
			public override string Name
			{
				get { return "RemoveContent"; }
			}

			public override int TotalFrames
			{
				get { return 1; }
			}

			public RemoveContent(Palette palette, Control content)
				: base(palette)
			{
				this.mContent = content;
			}

			/// <summary>
			/// Removes the control only if it is still a child; mPalettePanel is left pointing at
			/// it.
			/// </summary>
			public override void End()
			{
				base.End();
				if (this.mContent != null && this.Palette.Controls.Contains(this.mContent))
				{
					this.Palette.Controls.Remove(this.mContent);
				}
			}

			private Control mContent;
		}

		/// <summary>
		/// One-frame job that styles the drawer control with a transparent back colour and the
		/// stretched gradient bitmap before adding it. AppendDrawerOpenCloseTasks and the
		/// DrawerControl setter queue it after the drawer's size animations.
		/// </summary>
		private class AddDrawerControl : APaletteAnimationJob
		{
			public override string Name
			{
				get { return "AddDrawerControl"; }
			}

			public override int TotalFrames
			{
				get { return 1; }
			}

			public AddDrawerControl(Palette palette, Control newDrawerControl)
				: base(palette)
			{
				this.mNewDrawerControl = newDrawerControl;
			}

			public override void End()
			{
				base.Begin();
				if (this.mNewDrawerControl != null && !this.Palette.Controls.Contains(this.mNewDrawerControl))
				{
					this.mNewDrawerControl.BackColor = Color.Transparent;
					// The bitmap is built once, from the drawer width at its first use, and then
					// reused for later drawer controls.
					this.mNewDrawerControl.BackgroundImage = this.Palette.DrawerControlBackgroundImage;
					this.mNewDrawerControl.BackgroundImageLayout = ImageLayout.Stretch;
					this.Palette.Controls.Add(this.mNewDrawerControl);
				}
			}

			private Control mNewDrawerControl;
		}

		private class RemoveDrawerControl : APaletteAnimationJob
		{
			public override string Name
			{
				get { return "RemoveDrawerControl"; }
			}

			public override int TotalFrames
			{
				get { return 1; }
			}

			public RemoveDrawerControl(Palette palette, Control drawerControl)
				: base(palette)
			{
				this.mDrawerControl = drawerControl;
			}

			/// <summary>
			/// Removal also clears the background bitmap that AddDrawerControl gave the control, so
			/// the detached control no longer refers to the palette's shared bitmap.
			/// </summary>
			public override void End()
			{
				base.End();
				if (this.mDrawerControl != null && this.Palette.Controls.Contains(this.mDrawerControl))
				{
					this.Palette.Controls.Remove(this.mDrawerControl);
					this.mDrawerControl.BackgroundImage = null;
				}
			}

			private Control mDrawerControl;
		}

		/// <summary>
		/// One-frame job with no effect of its own; AppendCompactStateChangeTasks queues it first
		/// in every roll-up or roll-down sequence.
		/// </summary>
		private class PreRolledUp : APaletteAnimationJob
		{
			public override string Name
			{
				get
				{
					return "PreRolledUp";
				}
			}

			public override int TotalFrames
			{
				get
				{
					return 1;
				}
			}

			public PreRolledUp(Palette palette)
				: base(palette)
			{
			}

			public override void End()
			{
				base.End();
			}
		}

		/// <summary>
		/// Commits the roll-up state once the size animations are done, so RolledUp and
		/// InCompactState report the old state while the content is still moving. It then repaints
		/// the collapse button, whose icon depends on mInCompactState, and raises
		/// CompactStateChanged.
		/// </summary>
		private class PostRolledUp : APaletteAnimationJob
		{
			public override string Name
			{
				get
				{
					return "PostRolledUp";
				}
			}

			public override int TotalFrames
			{
				get
				{
					return 1;
				}
			}

			public PostRolledUp(Palette palette, bool rollup)
				: base(palette)
			{
				this.mRollUp = rollup;
			}

			public override void End()
			{
				base.End();
				this.Palette.mRolledUp = this.mRollUp;
				this.Palette.mInCompactState = this.mRollUp;
				this.Palette.Invalidate(this.Palette.GetCollapseButtonRect());
				this.Palette.OnCompactStateChanged(EventArgs.Empty);
			}

			private bool mRollUp;
		}

		/// <summary>
		/// One-frame job that sets mHasDrawer when it runs, so the drawer parts appear or vanish at
		/// a chosen point in a task sequence.
		/// </summary>
		private class UpdateHasDrawer : APaletteAnimationJob
		{
			public override string Name
			{
				get
				{
					return "UpdateHasDrawer";
				}
			}

			public override int TotalFrames
			{
				get
				{
					return 1;
				}
			}

			public UpdateHasDrawer(Palette palette, bool hasDrawer)
				: base(palette)
			{
				this.mHasDrawer = hasDrawer;
			}

			public override void End()
			{
				base.End();
				this.Palette.mHasDrawer = this.mHasDrawer;
			}

			private bool mHasDrawer;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Fixes the default look and sizes, then builds mWorkingArea, the screen area within which
		/// a moving drag keeps the cursor point.
		/// </summary>
		public Palette()
		{
			this.InitializeComponent();
			this.ForeColor = UIColorManager.GetColor("Color.PaletteHeaderText");

			this.Text = "Primary Content";

			// UserPaint with AllPaintingInWmPaint and double buffering makes OnPaintBackground and
			// OnPaint draw the whole frame into one buffer; ResizeRedraw repaints everything each
			// time ComputeSize changes Size.
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.UserPaint, true);

			using (Graphics g = this.CreateGraphics())
			{
				float dpiX = g.DpiX;

				// Above 96 DPI the header, footer and buttons take fixed larger sizes rather than
				// scaled ones; at 96 DPI the field initialisers of 16, 8 and 12 stand.
				if (dpiX > 96)
				{
					this.mHeaderHeight = 20;
					this.mFooterHeight = 13;
					this.mButtonSize = 15;
				}
			}

			Screen screen = Screen.FromControl(this);
			// Size limits come from the bounds of the screen showing the control; OnMouseDown
			// recomputes them from the current screen and subtracts the drawer width.
			this.mMaxPaletteWidth = screen.Bounds.Width + 12;
			this.mMaxPaletteHeight = screen.Bounds.Height + 12;

			this.mWorkingArea = SystemInformation.WorkingArea;
			
			//Initialize workspace.
			{
				int top = this.mWorkingArea.Top;
				int bottom = this.mWorkingArea.Bottom;
				int left = this.mWorkingArea.Left;
				int right = this.mWorkingArea.Right;

				// The virtual screen differs from the primary bounds when more monitors are
				// attached, and the working area then becomes the box around all working areas:
				// two 1920×1040 areas side by side give left 0, right 3840, top 0, bottom 1040.
				if (SystemInformation.VirtualScreen != Screen.PrimaryScreen.Bounds)
				{
					foreach (Screen aScreen in Screen.AllScreens)
					{
						left = Math.Min(aScreen.WorkingArea.Left, left);
                    	right = Math.Max(aScreen.WorkingArea.Right, right);
                    	top = Math.Min(aScreen.WorkingArea.Top, top);
                    	bottom = Math.Max(aScreen.WorkingArea.Bottom, bottom);
					}

					this.mWorkingArea = new Rectangle(left, top, right - left, bottom - top);
				}

				// adjust them to give us some more spaces for hit testing
				this.mWorkingArea.X += kHitTestMargin;
				// Shrinking by kHitTestMargin on every side turns that 3840×1040 area into
				// 3830×1030 starting at (5, 5).
				this.mWorkingArea.Y += kHitTestMargin;
				this.mWorkingArea.Width -= (kHitTestMargin * 2);
				this.mWorkingArea.Height -= (kHitTestMargin * 2);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Releases the cached brushes and pen, the animation executor and the tooltip, and
			// unhooks the content control's SizeChanged handler before the base disposal runs.
			if (disposing)
			{
				this.ClearGraphicsResource();
				if (this.mAnimeExecutor != null)
				{
					this.mAnimeExecutor.Dispose();
				}
				if (this.mPalettePanel != null)
				{
					this.mPalettePanel.SizeChanged -= new EventHandler(PalettePanelSizeChanged);
				}

				if (this.mToolTip != null)
				{
					this.mToolTip.Active = false;
					this.mToolTip = null;
				}

				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets whether the palette can be docked to the application window.
		/// When this value is true, other controls can set the Anchor and NeedUpdateOwnerLocation
		/// properties of the palette in order to dock the palette to an edge of the application
		/// window.  Controls trying to dock the palette can listen for the BorderChanging
		/// events and apply the necessary Anchor/Location changes to the palette.
		/// </summary>
		public bool AllowAnchoring
		{
			get
			{
				return this.mAllowAnchoring;
			}
			set
			{
				this.mAllowAnchoring = value;
			}
		}

        /// <summary>
        /// Static, so one switch covers every palette; it starts off, in which case OpenPalette
        /// shows the form at once without fading.
        /// </summary>
        private static bool msAnimate = false;

		public static bool Animate
		{
			get
			{
				return Palette.msAnimate;
			}
			set
			{
                Palette.msAnimate = value;
			}
		}

		/// <summary>
		/// Gets or sets whether height of the palette can be changed by the user.  
		/// This value can be overridden by the Contents control (but defaults to obeying this property).  
		/// If you want to change the value of AllowHeightResize, you must ensure that your
		/// Contents control does not set it's own value of AllowHeightResize.
		/// </summary>
		public bool AllowHeightResize
		{
			get
			{
				return this.mAllowHeightResize;
			}
			set
			{
				this.mAllowHeightResize = value;
			}
		}

		/// <summary>
		/// Gets or sets whether width of the palette can be changed by the user.  
		/// This value can be overridden by the Contents control (but defaults to obeying this property).  
		/// If you want to change the value of AllowWidthResize, you must ensure that your
		/// Contents control does not set it's own value of AllowWidthResize.
		/// </summary>
		public bool AllowWidthResize
		{
			get
			{
				return this.mAllowWidthResize;
			}
			set
			{
				this.mAllowWidthResize = value;
			}
		}

		/// <summary>
		/// Gets or sets the height of the main content area when the palette is in the rolled up state.
		/// </summary>
		public int CompactContentHeight
		{
			get
			{
				return this.mCompactContentHeight;
			}
			// Equality is tested before the clamp, and the clamp is at 0, not at MinPaletteHeight:
			// −10 is stored as 0. The layout changes only while the palette is compact; otherwise
			// the value waits for the next roll-up.
			set
			{
				if (value == this.mCompactContentHeight)
				{
					return;
				}

				this.mCompactContentHeight = Math.Max(value, 0);

				if (this.mInCompactState)
				{
					this.mCurrentContentHeight = this.mCompactContentHeight;
					this.mFooterBrush = null;
					this.ComputeSize();
				}
			}
		}

		/// <summary>
		/// Gets the palette content size. Use this property to get
		/// the content size when the palette is collapsed(rolled up).
		/// </summary>
		public int CurrentContentHeight
		{
			get
			{
				return this.mCurrentContentHeight;
			}
		}

		/// <summary>
		/// Gets or sets the content control
		/// </summary>
		public Control Contents
		{
			get
			{
				return this.mPalettePanel;
			}
			// The old control is unhooked and removed before the new one is attached. The palette
			// then adopts the new control's size, clamped to the minimums: a 200×40 panel with
			// 50×50 minimums gives width 200 and height 50, stored as the compact height if the
			// palette is compact and as the normal height otherwise. A null value falls back to
			// 300 wide and 150 high.
			set
			{
				if (this.mPalettePanel == value)
				{
					return;
				}

				if (this.mPalettePanel != null)
				{
					this.mPalettePanel.SizeChanged -= new EventHandler(PalettePanelSizeChanged);
					this.Controls.Remove(this.mPalettePanel);
				}

				this.mPalettePanel = value;

				if (this.mPalettePanel != null)
				{
					this.mPalettePanel.SizeChanged += new EventHandler(PalettePanelSizeChanged);
					this.Controls.Add(this.mPalettePanel);
					this.mPaletteWidth = Math.Max(this.mPalettePanel.Width, this.mMinPaletteWidth);

					if (this.mInCompactState)
					{
						this.mCompactContentHeight = Math.Max(this.mPalettePanel.Height, this.mMinPaletteHeight);
					}
					else
					{
						this.mContentHeight = Math.Max(this.mPalettePanel.Height, this.mMinPaletteHeight);
					}
				}
				else
				{
					this.mPaletteWidth = Math.Max(Palette.kDefaultPaletteWidth, this.mMinPaletteWidth);
					if (this.mInCompactState)
					{
						this.mCompactContentHeight = Math.Max(Palette.kDefaultContentHeight, this.mMinPaletteHeight);
					}
					else
					{
						this.mContentHeight = Math.Max(Palette.kDefaultContentHeight, this.mMinPaletteHeight);
					}
				}

				// The displayed height follows whichever height matches the current state, and
				// ComputeSize then sizes the content control to it.
				this.mCurrentContentHeight = this.mInCompactState ? this.mCompactContentHeight : this.mContentHeight;

				this.ComputeSize();
			}
		}
		
		/// <summary>
		/// Runs when the content control resizes itself. ComputeSize sets mIgnorePanelSizeChange
		/// while it assigns the control's Bounds, so the palette's own layout does not come back
		/// here. mSuspendUpdates makes the two setters skip their ComputeSize calls, so the layout
		/// runs once at the end.
		/// </summary>
		private void PalettePanelSizeChanged(object sender, EventArgs e)
		{
			if (!this.mIgnorePanelSizeChange && this.mPalettePanel != null)
			{
				this.mSuspendUpdates = true;
				this.ContentWidth = this.mPalettePanel.Width;
				this.ContentHeight = this.mPalettePanel.Height;
				this.mSuspendUpdates = false;
				this.ComputeSize();
			}
		}

		/// <summary>
		/// Gets the palete border width. This is the distance between the palette 
		/// frame and the palette client area.
		/// </summary>
		public int PaletteBorderWidth
		{
			get
			{
				return Palette.kBorderWidth;
			}
		}

		/// <summary>
		/// Gets or sets the height of the main content area when the palette is in the minimized (non-rolled up) state.
		/// </summary>
		public int ContentHeight
		{
			get
			{
				return this.mContentHeight;
			}
			// As with the compact height, equality is tested before clamping, here at
			// MinPaletteHeight. While compact, only the stored value changes and the roll-down
			// animation uses it later.
			set
			{
				if (value == this.mContentHeight)
				{
					return;
				}

				this.mContentHeight = Math.Max(value, this.mMinPaletteHeight);

				if (!this.mInCompactState)
				{
					this.mCurrentContentHeight = this.mContentHeight;
					this.mFooterBrush = null;
					this.ComputeSize();
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the main content area.
		/// </summary>
		public int ContentWidth
		{
			get
			{
				return this.mPaletteWidth;
			}
			// No equality test: each assignment clamps to MinPaletteWidth and recomputes the
			// layout.
			set
			{
				this.mPaletteWidth = Math.Max(value, this.mMinPaletteWidth);
				this.ComputeSize();
			}
		}

		public Control DrawerControl
		{
			get
			{
				return this.mDrawerControl;
			}
			// Queues a drawer change and starts it; HasDrawer changes at once. Once the palette
			// has faded out and closed, the control is only stored. With the drawer closed only
			// the tab moves: null to a control slides it out, a control to null tucks it in, and a
			// swap of two controls queues nothing. With the drawer open, the old control is
			// removed, the drawer is resized to the new control, or to the closed height for null,
			// and the new control is added.
			set
			{
				if (this.mDrawerControl == value)
				{
					return;
				}

				this.mHasDrawer = (value != null);

				if (this.mClosed)
				{
					this.DrawerControlInternal = value;
					return;
				}

				Form ownerForm = this.FindForm();
				if (ownerForm != null)
				{
					// Form and palette screen positions are captured for the BorderChanging events
					// raised while the drawer animates.
					this.mLocation = ownerForm.Location;
					this.mPaletteLocation = ownerForm.PointToScreen(this.Location);
				}

				if (this.mDrawerClosed)
				{
					if (this.mDrawerControl == null || value == null)
					{
						// if there is no drawer control, simply close the palette drawer.
						// if the drawer control instance provided is null, simply close the palette drawer.
						// close the drawer tab
						if(this.mDrawerControl != null)
						{
							this.AnimationExecutor.AppendTask(0, new DrawerTabAnimation(this, -kDrawerTabWidth / 2));
						}
						if (value != null)
						{
							this.AnimationExecutor.AppendTask(0, new DrawerTabAnimation(this, 0));
						}
					}
				}
				else
				{
					// remove the current drawer control
					if (this.mDrawerControl != null)
					{
						this.AnimationExecutor.AppendTask(0, new RemoveDrawerControl(this, this.mDrawerControl));
					}
					this.AppendResizeDrawerTasks(this.AnimationExecutor, value);
					if (value != null)
					{
						this.AnimationExecutor.AppendTask(0, new AddDrawerControl(this, value));
					}
				}

				// The field changes before any queued job runs; the jobs hold their own control
				// references, so they still remove the old control and add the new one.
				this.DrawerControlInternal = value;
				this.AnimationExecutor.BeginAnimation();
			}
		}

		/// <summary>
		/// Get or set the state of the palette drawer.  An animation occurs when this
		/// value is changed.  If there is no drawer control, but this property is set
		/// to open the drawer, an exception is thrown
		/// </summary>
		public bool DrawerClosed
		{
			get
			{
				return this.mDrawerClosed;
			}
			// The field flips before the tasks are queued, so DrawerClosed already reports the
			// target state while the drawer animates. A docked drawer cannot change while the
			// palette is compact, and opening without a drawer control throws ArgumentException.
			set
			{
				if (this.mDrawerClosed == value)
				{
					return;
				}
				// if the palette is rolled up, and the drawer is docked to the content, then
				// we can't change the drawer state.
				if(this.mInCompactState && this.mDrawerDockedToContents && !this.mUseCustomizedDrawerHeight)
				{
					return;
				}

				if (this.mDrawerControl == null && value == false)
				{
					// if this is true, then the drawer is closed and should be opened
					throw new ArgumentException("Attempting to open a palette drawer, but no drawer control has been set.");
				}
				Form ownerForm = this.FindForm();
				if (ownerForm != null)
				{
					this.mLocation = ownerForm.Location;
					this.mPaletteLocation = ownerForm.PointToScreen(this.Location);
				}
				this.mDrawerClosed = value;
				// The argument is the opening flag, the inverse of the closed state;
				// DrawerClosedChanged is raised from inside this call, before the animation
				// begins.
				this.AppendDrawerOpenCloseTasks(this.AnimationExecutor, !value);
				this.AnimationExecutor.BeginAnimation();
			}
		}

		/// <summary>
		/// Backing delegate, raised by AppendDrawerOpenCloseTasks whenever open or close tasks are
		/// queued.
		/// </summary>
		private event EventHandler mDrawerClosedChanged;
		public event EventHandler DrawerClosedChanged
		{
			add
			{
				mDrawerClosedChanged += value;
			}

			remove
			{
				mDrawerClosedChanged -= value;
			}
		}

		/// <summary>
		/// Get or set the value of the height of the Palette when the drawer is closed.
		/// This property effects the clickable area of the drawer tab.  Setting
		/// this value does not actually change the drawer closed height, as an
		/// animation needs to occur.
		/// </summary>
		public int DrawerClosedHeight
		{
			// A docked drawer without a customized height follows the content, so the stored value
			// is ignored in favour of the current content height.
			get
			{
				if (this.mDrawerDockedToContents && !mUseCustomizedDrawerHeight)
				{
					return this.mCurrentContentHeight;
				}
				return this.mDrawerClosedHeight;
			}
			set
			{
				// Setting is refused with a plain Exception in that docked case; otherwise the
				// value is clamped at 0 and only a repaint follows, with no layout pass.
				if (this.mDrawerDockedToContents && !mUseCustomizedDrawerHeight)
				{
					throw new Exception("Can't set the drawer height when the drawer is docked to the contents");
				}
				this.mDrawerClosedHeight = Math.Max(value, 0);
				this.Invalidate();
			}
		}

		/// <summary>
		/// Gets a value indicating whether there is a drawer control attached to the palette.
		/// </summary>
		public bool HasDrawer
		{
			get
			{
				return this.mHasDrawer;
			}
		}

		/// <summary>
		/// Gets or sets the height of the palette header.
		/// </summary>
		public int HeaderHeight
		{
			get
			{
				return this.mHeaderHeight;
			}
			set
			{
				// The active header gradient spans 0 to HeaderBottom, so the cached brush is
				// dropped before the height changes.
				this.mHeaderBrush = null;
				this.mHeaderHeight = Math.Max(value, 0);
				this.ComputeSize();
			}
		}

		/// <summary>
		/// Gets or sets the height of the palette footer.
		/// </summary>
		public int FooterHeight
		{
			get
			{
				return this.mFooterHeight;
			}
			set
			{
				// Same for the footer gradient, which spans FooterTop to FooterTop plus the footer
				// height.
				this.mFooterBrush = null;
				this.mFooterHeight = Math.Max(value, 0);
				this.ComputeSize();
			}
		}

		/// <summary>
		/// Gets a value indicating whether the palette is in the minimized (non-rolled up) state.
		/// When this method returns true, the value of CurrentContentHeight should be used
		/// to know how tall the main content area is.
		/// </summary>
		public bool InCompactState
		{
			get
			{
				return this.mInCompactState;
			}
		}

		/// <summary>
		/// True from the Begin of a PaletteFadeAnimation until its End.
		/// </summary>
		public bool IsFading
		{
			get
			{
				return this.mIsFading;
			}
		}

		/// <summary>
		/// Set by the drawer width and height jobs between their Begin and End.
		/// </summary>
		public bool IsDrawerAnimating
		{
			get
			{
				return this.mIsDrawerAnimating;
			}
		}

		/// <summary>
		/// Gets or sets the minimum height of the palette.
		/// </summary>
		public int MinPaletteHeight
		{
			get
			{
				return this.mMinPaletteHeight;
			}
			// Above 96 DPI the value is scaled by DpiY / 96: 50 at 144 DPI becomes 75. It is then
			// clamped to 0..mMaxPaletteHeight, and a content height below the new minimum is
			// raised and the layout recomputed.
			set
			{
				int height = value;
				using (Graphics g = this.CreateGraphics())
				{
					if (g.DpiY > 96)
					{
						height = (int)((height * g.DpiY) / 96);
					}
				}

				this.mMinPaletteHeight = Math.Min(Math.Max(height, 0), this.mMaxPaletteHeight);

				if (this.mContentHeight < this.mMinPaletteHeight)
				{
					this.mContentHeight = Math.Max(this.mMinPaletteHeight, 0);
					this.ComputeSize();
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum width of the palette.
		/// </summary>
		public int MinPaletteWidth
		{
			get
			{
				return this.mMinPaletteWidth;
			}
			// The width is scaled by the vertical DPI in the same way, then clamped to
			// 0..mMaxPaletteWidth, and a narrower palette is widened to the new minimum.
			set
			{
				int width = value;
				using (Graphics g = this.CreateGraphics())
				{
					if (g.DpiY > 96)
					{
						width = (int)((width * g.DpiY) / 96);
					}
				}

				this.mMinPaletteWidth = Math.Min(Math.Max(width, 0), this.mMaxPaletteWidth);

				if (this.mPaletteWidth < this.mMinPaletteWidth)
				{
					this.mPaletteWidth = this.mMinPaletteWidth;
					this.ComputeSize();
				}
			}
		}

		public ContextMenu RightClickMenu
		{
			get
			{
				return this.mRightClickMenu;
			}
			set
			{
				this.mRightClickMenu = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the content area of the palette is rolled up.
		/// </summary>
		public bool RolledUp
		{
			get
			{
				return this.mRolledUp;
			}
			// Queues the roll-up or roll-down sequence and starts it. mRolledUp itself changes
			// only when the PostRolledUp job runs at the end of that sequence.
			set
			{
				if (this.mRolledUp == value)
				{
					return;
				}

                // Before rolling down with a docked drawer, the drawer is restored and the tab
                // parked at −8, tucked inside the body, so the DrawerTabAnimation queued after the
                // content grows slides it out from there.
                if(!value && this.mDrawerDockedToContents && !mUseCustomizedDrawerHeight)
                {
                    this.mHasDrawer = (this.mDrawerControl != null);
                    this.mTabOffset = -Palette.kDrawerTabWidth / 2;
                }

				this.AppendCompactStateChangeTasks(this.AnimationExecutor, value);
				this.AnimationExecutor.BeginAnimation();
			}
		}

		/// <summary>
		/// Gets or sets whether the title for the palette should be displayed.
		/// </summary>
		public bool UseTitle
		{
			get
			{
				return this.mUseTitle;
			}
			set
			{
				this.mUseTitle = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the close button for the palette should be displayed.
		/// </summary>
		public bool UseCloseButton
		{
			get
			{
				return this.mUseCloseButton;
			}
			set
			{
				this.mUseCloseButton = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the info button for the palette should be displayed.
		/// </summary>
		public bool UseInfoButton
		{
			// Both the global CustomControlDefaults.ShowInfoButtonDefault and this palette's own
			// flag must be true. The drawing and hit-test code call this getter, so the global
			// switch both hides the button and disables its clicks.
			get
			{
                return (CustomControlDefaults.ShowInfoButtonDefault && this.mUseInfoButton);
			}
			set
			{
				this.mUseInfoButton = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the roll up button for the palette should be displayed.
		/// </summary>
		public bool UseRollupButton
		{
			get
			{
				return this.mUseRollupButton;
			}
			set
			{
				this.mUseRollupButton = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the grips for the palette should be displayed
		/// </summary>
		public PaletteGrips UseGrips
		{
			get
			{
				return this.mUseGrips;
			}
			set
			{
				this.mUseGrips = value;
			}
		}

		public bool UseCustomizedDrawerHeight
		{
			get
			{
				return mUseCustomizedDrawerHeight;
			}

			set
			{
				this.mUseCustomizedDrawerHeight = value;
			}
		}

		public bool UseDefaultRightClickMenu
		{
			get
			{
				return this.mUseDefaultRightClickMenu;
			}
			set
			{
				this.mUseDefaultRightClickMenu = value;
			}
		}

		/// <summary>
		/// Only when this is true and UseCustomizedDrawerHeight is false does the drawer follow the
		/// content: ComputeSize sizes it to the current content height, rolling up hides it, and
		/// DrawerClosedHeight becomes read-only. DrawDrawerControl and DrawTabRegion test this flag
		/// alone when placing the drawer's top line and icon. Neither setter recomputes the layout.
		/// </summary>
		public bool DrawerDockedToContents
		{
			get
			{
				return this.mDrawerDockedToContents;
			}
			set
			{
				this.mDrawerDockedToContents = value;
			}
		}

		/// <summary>
		/// Gets or sets the bounds of the palette.  setting this property causes the palette to animate
		/// to the new bounds.
		/// </summary>
		public Rectangle PaletteRealWorldBounds
		{
			// The screen rectangle uses the owner form's PointToScreen of this control's Location,
			// with the size of the last computed palette body; without a form the local body
			// bounds are returned.
			get
			{
				// first we need to locate the currect owner form
				Form ownerForm = this.FindForm();

				if (ownerForm == null)
				{
					return this.mPaletteBounds;
				}

				// first we get the real world location of the form
				Point p = ownerForm.PointToScreen(this.Location);
				return new Rectangle(p, this.mPaletteBounds.Size);
			}
			// Applies a requested screen rectangle. A pure move shifts the owner form by the
			// offset and returns. Otherwise the body size is derived from the rectangle, clamped
			// to the minimums and to a form no larger than the maxima, stored, and laid out with
			// ComputeSize; an axis that gets clamped drops its part of the move, so that edge
			// stays put.
			set
			{
				//First locate the currect owner form.
				Form ownerForm = this.FindForm();

				if (ownerForm == null)
				{
					return;
				}

				// we will try to keep the proper area of the form when the size of the 
				// palette has changed.
				bool updateLoc = false;
				Rectangle curRealBound = this.PaletteRealWorldBounds;

				// first we compare the locations of the two rectangle to find the offset of the two.
				Size ownerFormLocationOffset = new Size(value.Left - curRealBound.Left, value.Top - curRealBound.Top);
				Size ownerFormSizeShift = ownerForm.Size;
				if (value.Size == curRealBound.Size)
				{
					// we don't want to change the size of the form, we simply move the form.
					ownerForm.Location += ownerFormLocationOffset;
					return;
				}
				
				// now we need to calculate the desired size of the window. We need to take
				// the required space for the non-body (header/drawer/footer/border etc) 
				// into account before we can get the body size.
				
				// we need to know the required actual location of the top-left corner.
				Point newOwnerLocation = Point.Empty;
				// Subtracting the two border pixels and the header, footer and border heights: a
				// 302×200 rectangle with a 16 header and 8 footer gives width 300 and content
				// height 200 − 16 − 8 − 2 = 174.
				int paletteWidth = value.Width - 2;// 1 px for border
				int affordPaletteHeight = value.Height - this.mHeaderHeight - 
					this.mFooterHeight - 2; // 1 px for header/footer border.

				// we need to make sure that the desired content width will be greater then 
				// it's minimal size.
				if (paletteWidth < this.mMinPaletteWidth)
				{
					paletteWidth = this.mMinPaletteWidth;
					ownerFormLocationOffset.Width = 0;
				}
				if (affordPaletteHeight < this.mMinPaletteHeight)
				{
					affordPaletteHeight = this.mMinPaletteHeight;
					ownerFormLocationOffset.Height = 0;
				}

				// we also need to limit the maximium space that the window shift.
				if (ownerFormSizeShift.Width + paletteWidth - this.mPaletteWidth > this.mMaxPaletteWidth)
				{
					// The form's predicted width is its current width plus the body's change;
					// above the maximum the growth is cut. With a 400-wide form, body width 300,
					// maximum 1932 and a request of 2000, the body gets 300 + 1932 − 400 = 1832,
					// so the form reaches exactly 1932.
					paletteWidth = this.mPaletteWidth + this.mMaxPaletteWidth - ownerFormSizeShift.Width;
					ownerFormLocationOffset.Width = 0;
				}
				
				// In compact state the requested height is neither checked against the maximum nor
				// stored, since the displayed height belongs to the compact height.
				if (!this.mInCompactState && 
                    ownerFormSizeShift.Height + affordPaletteHeight - this.mCurrentContentHeight > this.mMaxPaletteHeight)
				{
					affordPaletteHeight = this.mCurrentContentHeight + this.mMaxPaletteHeight - ownerFormSizeShift.Height;
					ownerFormLocationOffset.Height = 0;
				}

				if (ownerFormLocationOffset.Width != 0 || ownerFormLocationOffset.Height != 0)
				{
					updateLoc = true;
					newOwnerLocation = ownerForm.Location + ownerFormLocationOffset;
				}

				this.mPaletteWidth = paletteWidth;

				// Compact palettes keep their content height; only the width takes effect.
				if (!this.mInCompactState)
				{
					this.mCurrentContentHeight = affordPaletteHeight;
					this.mContentHeight = this.mCurrentContentHeight;
					this.mFooterBrush = null;
				}

				this.ComputeSize(updateLoc, newOwnerLocation);
				// Forces the owner window and each form it owns to repaint now, then the palette
				// itself, so they show the new layout before the setter returns.
				if (ownerForm.Owner != null)
				{
					ownerForm.Owner.Update();
					foreach (Form aFollower in ownerForm.Owner.OwnedForms)
					{
						aFollower.Update();
					}
				}
				this.Update();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the location of the owner window of 
		/// this control has been changed and is not synchronized with the ownerFormOriginalLoaction 
		/// properly.
		/// </summary>
		public bool NeedUpdateOwnerLocation
		{
			get
			{
				return this.mNeedUpdateLocation;
			}
			set
			{
				this.mNeedUpdateLocation = value;
			}
		}

		public Point OwnerOriginalLoaction
		{
			get
			{
				return this.mOriginalLocation;
			}
			set
			{
				this.mOriginalLocation = value;
			}
		}

		/// <summary>
		/// Last per-frame change set by the drawer width and content height jobs, as old minus new:
		/// a content height going from 150 to 130 in one frame reads (0, 20).
		/// </summary>
		public Size SizeChangingStep
		{
			get
			{
				return this.mSizeChangeStep;
			}
		}

		/// <summary>
		/// Gets whether the window has been maximized by a caller.
		/// </summary>
		public bool Maximized
		{
			get
			{
				return this.mMaximized;
			}
		}

		#endregion

		#region File Private Properties
		private Control mPalettePanel;
		/// <summary>
		/// Written by the fade-out job's Begin and read by OpenPalette.
		/// </summary>
		private double mOrigOpacity = 1;
		private bool mIsFading;
		/// <summary>
		/// Active header and footer gradients are cached until a size change nulls them; the
		/// inactive path brushes are rebuilt on every access.
		/// </summary>
		private LinearGradientBrush mHeaderBrush;
		private LinearGradientBrush mFooterBrush;
		private LinearGradientBrush mDrawerHandleBrush;
		private System.Drawing.Drawing2D.PathGradientBrush mDeactiveHeaderBrush;
		private System.Drawing.Drawing2D.PathGradientBrush mDeactiveFooterBrush;
		private System.Drawing.Drawing2D.PathGradientBrush mDeactiveDrawerHandleBrush;
		private Pen mBorderPen;
		private ContextMenu mRightClickMenu;
		/// <summary>
		/// Screen point of the last left press; moving and resizing measure their deltas from it.
		/// </summary>
		private Point mMouseBase;
		/// <summary>
		/// Last screen point handled by a resize drag, used to skip mouse moves that did not change
		/// position.
		/// </summary>
		private Point mResizeLoc;
		/// <summary>
		/// Owner form location at the press, also shifted by UpdateOwnerLocation; moves and resizes
		/// add their offsets to it.
		/// </summary>
		private Point mLocation;
		/// <summary>
		/// Content width and height at the press, the base for the expected sizes during a resize.
		/// </summary>
		private Size mSize;
		/// <summary>
		/// Screen position of the palette's top-left, captured at the press and by size-changing
		/// code, used for BorderChanging bounds.
		/// </summary>
		private Point mPaletteLocation;
		/// <summary>
		/// Owner form size at the press, checked against the maxima during a resize.
		/// </summary>
		private Size mPaletteFormSize;


		private Control mDrawerControl;
		private bool mHasDrawer;
		/// <summary>
		/// Animated drawer width; 0 means fully closed, which ComputeSize also uses to give a
		/// closed drawer's tab the DrawerClosedHeight.
		/// </summary>
		private int mCurrentDrawerWidth;
		private int mCurrentDrawerHeight;
		private bool mUseCustomizedDrawerHeight;
		/// <summary>
		/// Raised by ComputeSize around its assignment of the content control's Bounds, so
		/// PalettePanelSizeChanged ignores the resulting SizeChanged.
		/// </summary>
		private bool mIgnorePanelSizeChange;
		
		private int HeaderBottom
		{
			get { return this.mHeaderHeight; }
		}

		/// <summary>
		/// Top of the footer, below the header and the displayed content: 16 + 150 = 166 with the
		/// defaults.
		/// </summary>
		private int FooterTop
		{
			get { return this.mHeaderHeight + this.mCurrentContentHeight; }
		}

		/// <summary>
		/// Gets and sets the indicator of the palette's current state, actice or deactive.
		/// </summary>
		internal bool Activated
		{
			get
			{
				return this.mActivated;
			}
			// A change repaints at once, since the header, footer and tab brushes and the title
			// shadow depend on this state.
			set
			{
				if (value != this.mActivated)
				{
					this.mActivated = value;
					this.Invalidate();
					this.Update();
				}
			}
		}

		private Control DrawerControlInternal
		{
			get
			{
				return this.mDrawerControl;
			}
			// Cached sizes are reset to −1 so DrawerControlWidth and DrawerControlHeight read the
			// new control on next use; a control set while the drawer is closed starts at the
			// closed height.
			set
			{
				this.mDrawerControl = value;
				this.mDrawerControlWidth = -1;
				this.mDrawerControlHeight = -1;
				if (this.mDrawerClosed && value != null)
				{
					this.mCurrentDrawerHeight = this.DrawerClosedHeight;
				}
			}
		}

		private Control ContentsInternal
		{
			get
			{
				return this.mPalettePanel;
			}
			// Stores the control and takes its height as mContentHeight without the minimum clamp,
			// SizeChanged hookup or layout pass that the Contents setter performs.
			set
			{
				this.mPalettePanel = value;
				this.mContentHeight = this.mPalettePanel == null ? 0 : this.mPalettePanel.Height;
			}
		}

		/// <summary>
		/// Lazily cached: −1 means not read yet, and it stays −1 while there is no drawer control.
		/// The setter writes through to the control, so it needs one.
		/// </summary>
		private int DrawerControlWidth
		{
			get
			{
				if (this.mDrawerControlWidth < 0 && this.mDrawerControl != null)
				{
					this.mDrawerControlWidth = this.mDrawerControl.Width;
				}
				return this.mDrawerControlWidth;
			}
			set
			{
				this.mDrawerControl.Width = value;
				this.mDrawerControlWidth = value;
			}
		}

		private int DrawerControlHeight
		{
			get
			{
				if (this.mDrawerControlHeight < 0 && this.mDrawerControl != null)
				{
					this.mDrawerControlHeight = this.mDrawerControl.Height;
				}
				return this.mDrawerControlHeight;
			}
			set
			{
				this.mDrawerControl.Height = value;
				this.mDrawerControlHeight = value;
			}
		}

		internal double OrigOpacity
		{
			get
			{
				return this.mOrigOpacity;
			}
			set
			{
				this.mOrigOpacity = value;
			}
		}
		#endregion

		#region Protected methods

		/// <summary>
		/// Repaints only the header strip, where DrawTitleString draws the text.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			Rectangle titleRect = new Rectangle(0, 0, this.mPaletteWidth, this.mHeaderHeight);
			this.Invalidate(titleRect);
		}

		#endregion

		#region Compute Size

		/// <summary>
		/// Layout pass that reports no change of owner location.
		/// </summary>
		private void ComputeSize()
		{
			ComputeSize(false, new Point());
		}

		private GraphicsPath mBorderPath;
		/// <summary>
		/// Scratch path that ComputeSize resets and fills with the body, drawer and tab rectangles
		/// only to measure their combined extent; the setter disposes the path it replaces.
		/// </summary>
		private GraphicsPath BorderBounds
		{
			get
			{
				if (mBorderPath == null)
				{
					mBorderPath = new GraphicsPath();
				}
				return mBorderPath;
			}
			set
			{
				if (mBorderPath == value)
				{
					return;
				}
				if (mBorderPath != null)
				{
					mBorderPath.Dispose();
				}
				mBorderPath = value;
			}
		}

		private Rectangle mPaletteBounds;
		private Rectangle mDrawerBounds;
		private Rectangle mDrawerTabBounds;

		private Region mBorderRegion;
		private Region mMainBorderRegion;
		private Region mDrawerTabRegion;
		private Rectangle mDrawerTabRect;

		/// <summary>
		/// Outline of body, drawer and tab together. The getter runs a layout pass if none has
		/// built it yet, and the setter disposes the region it replaces, so a reference held across
		/// layout passes ends up pointing at a disposed region.
		/// </summary>
		internal Region BorderRegion
		{
			get
			{
				if (mBorderRegion == null)
				{
					ComputeSize();
				}
				return mBorderRegion;
			}
			set
			{
				if (mBorderRegion == value)
				{
					return;
				}
				if (mBorderRegion != null)
				{
					mBorderRegion.Dispose();
					mBorderRegion = null;
				}
				mBorderRegion = value;
			}
		}

		/// <summary>
		/// Body-only outline, copied before the drawer is added; OnPaintBackground frames it.
		/// </summary>
		private Region MainBorderRegion
		{
			get
			{
				return this.mMainBorderRegion;
			}
			set
			{
				if (this.mMainBorderRegion == value)
				{
					return;
				}
				if (this.mMainBorderRegion != null)
				{
					this.mMainBorderRegion.Dispose();
					this.mMainBorderRegion = null;
				}
				this.mMainBorderRegion = value;
			}
		}

		/// <summary>
		/// Right half of the rounded tab, used for painting, hover tests and invalidation; the
		/// getter supplies an empty region if none exists.
		/// </summary>
		private Region DrawerTabRegion
		{
			get
			{
				if (mDrawerTabRegion == null)
				{
					mDrawerTabRegion = new Region();
				}
				return mDrawerTabRegion;
			}
			set
			{
				if (mDrawerTabRegion == value)
				{
					return;
				}
				if (mDrawerTabRegion != null)
				{
					mDrawerTabRegion.Dispose();
					mDrawerTabRegion = null;
				}
				mDrawerTabRegion = value;
			}
		}

		/// <summary>
		/// Changing the rectangle through this setter disposes both tab brushes so they are rebuilt
		/// to fit; ComputeSize writes the field directly.
		/// </summary>
		private Rectangle DrawerTabRect
		{
			get
			{
				return mDrawerTabRect;
			}
			set
			{
				if (mDrawerTabRect != value)
				{
					mDrawerTabRect = value;
					if (mDeactiveDrawerHandleBrush != null)
					{
						mDeactiveDrawerHandleBrush.Dispose();
						mDeactiveDrawerHandleBrush = null;
					}
					if (this.mDrawerHandleBrush != null)
					{
						this.mDrawerHandleBrush.Dispose();
						this.mDrawerHandleBrush = null;
					}
				}
			}
		}

		private Rectangle PaletteBounds
		{
			get
			{
				return mPaletteBounds;
			}
		}

		private Rectangle DrawerBounds
		{
			get
			{
				return mDrawerBounds;
			}
		}

		private Rectangle DrawerTabBounds
		{
			get
			{
				return mDrawerTabBounds;
			}
		}

		/// <summary>
		/// Builds the layout from the size fields. With anchoring allowed and a resize in progress,
		/// it only reports the expected bounds through BorderChanging. Otherwise it lays out body,
		/// drawer and tab, sizes the control and its children, rebuilds the regions, and raises
		/// either BorderChanging for an anchored animation step or BorderChanged with the owner
		/// location to apply.
		/// </summary>
		private void ComputeSize(bool updateLoc, Point loc)
		{
			// stop computing size while mSuspendUpdates is true.  This is needed when
			// animations or transitions between states are separated into multiple
			// steps.  Without avoiding ComputeSize at each step, graphical
			// artifacts can occur until the code completes each step as the
			// sizes will be in between what each step desires.
			if (this.mSuspendUpdates)
			{
				return;
			}

			ResizeDirection direction;
			Rectangle bounds;
			int width;
			int height;
			BorderChangingEventArgs args;

			// Anchored resize: bounds are built from the drag's expected sizes and location
			// offset, and the palette's own fields are left alone. With an expected width of 300,
			// a 16 header, 150 content and 8 footer, the rectangle is 302 × 176.
			if (this.mAllowAnchoring && this.mBorderChangingType == BorderChangingType.Resizing)
			{
				direction = ResizeDirection.None;
				width = this.mExpectPaletteWidth + 2;
				height = this.mInCompactState ? this.mCompactContentHeight : this.mExpectPaletteHeight;
				bounds = new Rectangle(this.mPaletteLocation + this.mLocationOffset, new Size(width, this.mHeaderHeight + height + this.mFooterHeight + 2));
				// Direction flags mirror the Size bits in mDragging, so a top-left drag reports
				// Top | Left.
				if ((mDragging & DragState.SizeNorth) != DragState.None)
				{
					direction |= ResizeDirection.Top;
				}
				if ((mDragging & DragState.SizeEast) != DragState.None)
				{
					direction |= ResizeDirection.Right;
				}
				if ((mDragging & DragState.SizeSouth) != DragState.None)
				{
					direction |= ResizeDirection.Bottom;
				}
				if ((mDragging & DragState.SizeWest) != DragState.None)
				{
					direction |= ResizeDirection.Left;
				}

				args = new BorderChangingEventArgs(this.mBorderChangingType, bounds, direction);
				// Reset before the event so a handler that triggers another layout pass is not
				// taken for the same resize step again.
				this.mBorderChangingType = BorderChangingType.None;
				this.OnBorderChanging(args);
				return;
			}

			this.BorderBounds.Reset();
			// With the defaults the body spans 0,0 to 302×176: 300 + 2 border pixels wide, 16 +
			// 150 + 8 + 2 high.
			this.mPaletteBounds = new Rectangle(0, 0, this.mPaletteWidth + 2, this.mHeaderHeight + this.mCurrentContentHeight + this.mFooterHeight + 2);
			// The drawer starts at the body's right edge and the header's bottom; 2 border pixels
			// are added to its width only while its width is above 0, so a closed drawer has zero
			// width.
			this.mDrawerBounds = new Rectangle(this.mPaletteBounds.Right, this.mHeaderHeight, this.mCurrentDrawerWidth, this.mCurrentDrawerHeight + 2);
			if (this.mCurrentDrawerWidth > 0)
			{
				this.mDrawerBounds.Width += 2;
			}
			// A docked drawer takes the content height, and mCurrentDrawerHeight is synced so
			// later animations start from it.
			if (this.mDrawerDockedToContents && !this.mUseCustomizedDrawerHeight)
			{
				this.mDrawerBounds.Height = this.mCurrentContentHeight;
				this.mCurrentDrawerHeight = this.mCurrentContentHeight;
			}
			// Tab example: with a closed drawer the drawer's right edge is 302, so offset 0 puts
			// the tab at 293..309 and offset −8 at 285..301.
			this.mDrawerTabBounds = new Rectangle(this.mDrawerBounds.Right - kDrawerTabWidth / 2 - kBorderWidth + this.mTabOffset, this.mDrawerBounds.Top, kDrawerTabWidth, this.mDrawerBounds.Height);
			if (this.mHasDrawer && this.mCurrentDrawerWidth == 0)
			{
				this.mDrawerTabBounds.Height = this.DrawerClosedHeight;
			}
			// The tab rectangle is the tab's right half: with the tab at 293..309 it starts at
			// (293 + 309) / 2 = 301 and is 8 wide.
			this.mDrawerTabRect = new Rectangle((this.mDrawerTabBounds.Left + this.mDrawerTabBounds.Right) / 2, this.mDrawerTabBounds.Top, this.mDrawerTabBounds.Width / 2, this.mDrawerTabBounds.Height);

			if (this.mPalettePanel != null)
			{
				// The flag hides the SizeChanged caused by this assignment from
				// PalettePanelSizeChanged.
				this.mIgnorePanelSizeChange = true;
				this.mPalettePanel.Bounds = new Rectangle(kBorderWidth, this.mHeaderHeight, this.mPaletteWidth, this.mCurrentContentHeight);
				this.mIgnorePanelSizeChange = false;
			}
			// The drawer control sits flush against the drawer's right border; a hidden drawer
			// control is not moved.
			if (this.mDrawerControl != null && this.mDrawerControl.Visible)
			{
				if(this.mDrawerDockedToContents && !this.mUseCustomizedDrawerHeight)
				{
					this.mDrawerControl.Bounds = new Rectangle(this.mDrawerBounds.Right - DrawerControlWidth - kBorderWidth, this.mDrawerBounds.Top + kBorderWidth, this.DrawerControlWidth, this.mDrawerBounds.Height - 2);
				}
				else
				{
					this.mDrawerControl.Bounds = new Rectangle(this.mDrawerBounds.Right - DrawerControlWidth - kBorderWidth, this.mDrawerBounds.Top + kBorderWidth, this.DrawerControlWidth, this.DrawerControlHeight);
				}
			}

			this.BorderBounds.AddRectangle(this.mPaletteBounds);
			this.BorderBounds.AddRectangle(this.mDrawerBounds);
			this.BorderBounds.AddRectangle(this.mDrawerTabBounds);

			// The control's Size reaches the right and bottom of the combined rectangles measured
			// from its origin: a tab reaching 309 makes the control 309 wide although the body
			// ends at 302.
			RectangleF formBounds = this.BorderBounds.GetBounds();
			Rectangle rect = new Rectangle((int)formBounds.X, (int)formBounds.Y, (int)formBounds.Width, (int)formBounds.Height);
			this.Size = new Size(rect.Right, rect.Bottom);
			// The body outline is kept separately in MainBorderRegion before the drawer is added.
			// With a drawer, the tab region loses its left half, matching mDrawerTabRect, and the
			// remainder is joined to the outline.
			this.BorderRegion = this.GetRoundRectRegion(this.mPaletteBounds, kCornerRadius);
			this.MainBorderRegion = this.BorderRegion.Clone();
			this.DrawerTabRegion.MakeEmpty();
			if (this.HasDrawer)
			{
				this.BorderRegion.Union(this.mDrawerBounds);
				this.DrawerTabRegion = this.GetRoundRectRegion(this.mDrawerTabBounds, kDrawerCorneRadius);
				this.DrawerTabRegion.Exclude(new Rectangle(mDrawerTabBounds.Left, mDrawerTabBounds.Top, mDrawerTabBounds.Width / 2, mDrawerTabBounds.Height));
				BorderRegion.Union(DrawerTabRegion);
			}

			// Animation steps from the drawer width and content height jobs, and from
			// SetRollupNoAnim, are reported through BorderChanging when anchoring is allowed, and
			// BorderChanged is not raised for them.
			if (this.mAllowAnchoring)
			{
				if (this.mBorderChangingType == BorderChangingType.DrawerOpening || this.mBorderChangingType == BorderChangingType.DrawerClosing ||
					this.mBorderChangingType == BorderChangingType.Collapsing || this.mBorderChangingType == BorderChangingType.Expanding)
				{
					args = new BorderChangingEventArgs(this.mBorderChangingType, new Rectangle(this.mPaletteLocation, this.Size), ResizeDirection.None);
					this.mBorderChangingType = BorderChangingType.None;
					this.OnBorderChanging(args);
					return;
				}
			}

			// The normal path: listeners receive whether the owner form should move and where.
			this.OnBorderChanged(new BorderChangedEventArgs(updateLoc, loc));
		}

		/// <summary>
		/// CreateRoundRectRgn leaves out the right and bottom edges, so 1 is added to both to cover
		/// the whole rectangle. If the call returns a zero handle, a plain rectangular region is
		/// used; otherwise the GDI handle is deleted once the Region has been built from it.
		/// </summary>
		private Region GetRoundRectRegion(Rectangle bounds, int radius)
		{
			IntPtr hRgn = Win32.CreateRoundRectRgn(bounds.Left, bounds.Top,
				bounds.Right + 1, bounds.Bottom + 1, radius, radius);

			Region rc;
			if (hRgn == IntPtr.Zero)
			{
				rc = new Region(bounds);
			}
			else
			{
				rc = Region.FromHrgn(hRgn);
				Win32.DeleteObject(hRgn);
			}

			return rc;
		}


		/// <summary>
		/// The active state uses the cached gradient; the inactive state rebuilds the radial brush
		/// on each access. The footer brush below follows the same pattern.
		/// </summary>
		private Brush HeaderBrush
		{
			get
			{
				if (!this.Activated)
				{
					this.CreateDeactiveHeaderBrush();
					return this.mDeactiveHeaderBrush;
				}

				this.CreateActiveHeaderBrush();
				return this.mHeaderBrush;
			}
		}

		private Brush FooterBrush
		{
			get
			{
				if (!this.Activated)
				{
					this.CreateDeactiveFooterBrush();
					return this.mDeactiveFooterBrush;
				}

				this.CreateActiveFooterBrush();
				return this.mFooterBrush;
			}
		}

		private Brush DrawerTabBrush
		{
			get
			{
				if (!this.Activated)
				{
					this.CreateDeactiveDrawerBrush();
					return this.mDeactiveDrawerHandleBrush;
				}

				this.CreateAcitveDrawerHandlerBrush();
				return this.mDrawerHandleBrush;
			}
		}

		private Image mDrawerControlBackgroundImage;
		/// <summary>
		/// Two-row bitmap, one pixel row per colour, as wide as the drawer control at first use and
		/// at least 1. It is stretched over the drawer by DrawDrawerControl and, as the drawer
		/// control's background, by ImageLayout.Stretch.
		/// </summary>
		private Image DrawerControlBackgroundImage
		{
			get
			{
				if (this.mDrawerControlBackgroundImage == null)
				{
					Color[] c = new Color[] { Color.FromArgb(253, 253, 253), Color.FromArgb(226, 226, 235) };
					this.mDrawerControlBackgroundImage = new Bitmap(Math.Max(this.DrawerControlWidth, 1), c.Length);

					using (Graphics g = Graphics.FromImage(this.mDrawerControlBackgroundImage))
					{
						for (int i = 0; i < c.Length; i++)
						{
							using (Pen p = new Pen(c[i]))
							{
								g.DrawLine(p, 0, i, this.mDrawerControlBackgroundImage.Width, i);
							}
						}
					}
				}
				return this.mDrawerControlBackgroundImage;
			}
		}

		/// <summary>
		/// Dark 1-pixel pen, created on first use and reused for the footer and drawer lines.
		/// </summary>
		private Pen BorderPen
		{
			get
			{
				if (this.mBorderPen == null)
				{
					this.mBorderPen = new Pen(Color.FromArgb(63, 63, 63), 1);
				}
				return this.mBorderPen;
			}
		}

		/// <summary>
		/// Vertical four-stop gradient across the header from 0 to HeaderBottom, with its darkest
		/// stop at 0.55 of the height: about y = 8.8 for a 16-pixel header. It is built only when
		/// the cache is empty.
		/// </summary>
		private void CreateActiveHeaderBrush()
		{
			if (this.mHeaderBrush == null)
			{
				mHeaderBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, this.HeaderBottom), Color.White, Color.Black);
				Color[] mainColors = new Color[4]{	Color.FromArgb(219, 220, 225),
													Color.FromArgb(151, 161, 171),
													Color.FromArgb(89, 99, 109),
													Color.FromArgb(151, 161, 171)};
				float[] positions = new float[] { 0f, 0.45f, 0.55f, 1f };
				ColorBlend colorBlend = new ColorBlend(4);
				colorBlend.Colors = mainColors;
				colorBlend.Positions = positions;
				mHeaderBrush.InterpolationColors = colorBlend;
			}
		}

		private void CreateActiveFooterBrush()
		{
			if (this.mFooterBrush == null)
			{
				// The gradient spans FooterTop to one pixel past the footer: 166 to 175 with the
				// defaults.
				mFooterBrush = new LinearGradientBrush(new Point(0, this.FooterTop), new Point(0, this.FooterTop + this.FooterHeight + 1), Color.White, Color.Black);
				Color[] mainColors = new Color[4]{	Color.FromArgb(219, 220, 225),
													Color.FromArgb(151, 161, 171),
													Color.FromArgb(89, 99, 109),
													Color.FromArgb(151, 161, 171)};
				float[] positions = new float[] { 0f, 0.45f, 0.55f, 1f };
				ColorBlend colorBlend = new ColorBlend(4);
				colorBlend.Colors = mainColors;
				colorBlend.Positions = positions;
				mFooterBrush.InterpolationColors = colorBlend;
			}
		}

		/// <summary>
		/// Rebuilt on each access. The horizontal gradient fills mDrawerTabRect with the same stop
		/// positions as the header, in lighter colours while the pointer is over the tab.
		/// </summary>
		private void CreateAcitveDrawerHandlerBrush()
		{
			if (this.mDrawerHandleBrush != null)
			{
				this.mDrawerHandleBrush.Dispose();
			}

			this.mDrawerHandleBrush = new LinearGradientBrush(mDrawerTabRect, Color.Black, Color.White, LinearGradientMode.Horizontal);
			Color[] mainColors = new Color[4];
			if ((this.mDragging & DragState.HitDrawer) != 0)
			{
				mainColors[3] = Color.FromArgb(219, 220, 225);
				mainColors[2] = Color.FromArgb(191, 201, 211);
				mainColors[1] = Color.FromArgb(145, 155, 165);
				mainColors[0] = Color.FromArgb(191, 201, 211);
			}
			else
			{
				mainColors[3] = Color.FromArgb(219, 220, 225);
				mainColors[2] = Color.FromArgb(151, 161, 171);
				mainColors[1] = Color.FromArgb(89, 99, 109);
				mainColors[0] = Color.FromArgb(151, 161, 171);
			}

			float[] positions = new float[] { 0f, 0.45f, 0.55f, 1f };
			ColorBlend colorBlend = new ColorBlend(4);
			colorBlend.Colors = mainColors;
			colorBlend.Positions = positions;
			this.mDrawerHandleBrush.InterpolationColors = colorBlend;
		}

		/// <summary>
		/// Radial brush for the inactive footer: the ellipse's radius is the strip's diagonal, so
		/// the whole strip lies inside it. With width 302 and height 8 the radius is about 302.1.
		/// The center colour sits at the strip's middle and blends outward.
		/// </summary>
		private void CreateDeactiveFooterBrush()
		{
			if (this.mDeactiveFooterBrush != null)
			{
				this.mDeactiveFooterBrush.Dispose();
			}

			int left = 0;
			int top = this.FooterTop;
			int width = this.mPaletteWidth + 2;
			int height = this.mFooterHeight;

			float radius = (float)Math.Sqrt((double)width * width + height * height);
			using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
			{
				gp.AddEllipse(left + width / 2 - radius, top + height / 2 - radius, 2 * radius, 2 * radius);
				this.mDeactiveFooterBrush = new System.Drawing.Drawing2D.PathGradientBrush(gp);
				this.mDeactiveFooterBrush.CenterColor = Color.FromArgb(151, 161, 171);
				this.mDeactiveFooterBrush.CenterPoint = new PointF((float)width / 2, (float)height / 2 + top);
				this.mDeactiveFooterBrush.SurroundColors = new Color[] { Color.FromArgb(89, 99, 109) };
			}
		}

		/// <summary>
		/// Same radial scheme for the header, with the strip starting at y = 0.
		/// </summary>
		private void CreateDeactiveHeaderBrush()
		{
			if (this.mDeactiveFooterBrush != null)
			{
				this.mDeactiveHeaderBrush.Dispose();
			}

			int width = this.mPaletteWidth + 2;
			int height = this.mHeaderHeight;

			float radius = (float)Math.Sqrt((double)width * width + height * height);
			using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
			{
				gp.AddEllipse(width / 2 - radius, height / 2 - radius, 2 * radius, 2 * radius);
				this.mDeactiveHeaderBrush = new System.Drawing.Drawing2D.PathGradientBrush(gp);
				this.mDeactiveHeaderBrush.CenterColor = Color.FromArgb(151, 161, 171);
				this.mDeactiveHeaderBrush.CenterPoint = new PointF((float)width / 2, (float)height / 2);
				this.mDeactiveHeaderBrush.SurroundColors = new Color[] { Color.FromArgb(89, 99, 109) };
			}
		}

		/// <summary>
		/// Same radial scheme over the tab rectangle, in lighter colours while the pointer is over
		/// the tab.
		/// </summary>
		private void CreateDeactiveDrawerBrush()
		{
			if (this.mDeactiveDrawerHandleBrush != null)
			{
				this.mDeactiveDrawerHandleBrush.Dispose();
			}

			Color centerColor, surroingColor;
			if ((this.mDragging & DragState.HitDrawer) != 0)
			{
				centerColor = Color.FromArgb(191, 201, 211);
				surroingColor = Color.FromArgb(127, 137, 147);
			}
			else
			{
				centerColor = Color.FromArgb(151, 161, 171);
				surroingColor = Color.FromArgb(89, 99, 109);
			}

			int width = this.mDrawerTabRect.Width;
			int height = this.mDrawerTabRect.Height;

			float radius = (float)Math.Sqrt((double)width * width + (double)height * height);
			using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath())
			{
				gp.AddEllipse(this.mDrawerTabRect.Left + width / 2 - radius, this.mDrawerTabRect.Top + height / 2 - radius, 2 * radius, 2 * radius);
				this.mDeactiveDrawerHandleBrush = new System.Drawing.Drawing2D.PathGradientBrush(gp);
				this.mDeactiveDrawerHandleBrush.CenterColor = centerColor;
				this.mDeactiveDrawerHandleBrush.CenterPoint = new PointF((float)width / 2 + this.mDrawerTabRect.Left, (float)height / 2 + this.mDrawerTabRect.Top);
				this.mDeactiveDrawerHandleBrush.SurroundColors = new Color[] { surroingColor };
			}
		}

		/// <summary>
		/// Disposes and clears both tab brushes so their next use rebuilds them.
		/// </summary>
		private void ResetDrawerTabBrushes()
		{
			if (this.mDeactiveDrawerHandleBrush != null)
			{
				this.mDeactiveDrawerHandleBrush.Dispose();
				this.mDeactiveDrawerHandleBrush = null;
			}

			if (this.mDrawerHandleBrush != null)
			{
				this.mDrawerHandleBrush.Dispose();
				this.mDrawerHandleBrush = null;
			}
		}
		#endregion

		#region Paint
		/// <summary>
		/// Paints the frame under the child controls: clears, fills the header and footer, frames
		/// the body outline and draws the line between content and footer.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			Graphics g = pevent.Graphics;
			// Mono does not clip a child window to its form's region as Windows does, so the parts
			// outside the palette's shape are cleared rather than left black.
			g.Clear(this.BackColor);

			// paint header and footer
			g.FillRectangle(this.HeaderBrush, 0, 0, this.mPaletteWidth + 2, this.mHeaderHeight);
			g.FillRectangle(this.FooterBrush, 0, this.FooterTop, this.mPaletteWidth + 2, this.FooterTop + this.FooterHeight);

			// draw border;
			Win32.FrameRegion(g, this.mMainBorderRegion, Color.FromArgb(63, 63, 63), kBorderWidth, kBorderWidth);
			Point start = new Point(0, this.FooterTop);
			Point end = new Point(this.mPaletteWidth, this.FooterTop);
			pevent.Graphics.DrawLine(this.BorderPen, start, end);
		}

		/// <summary>
		/// Header and footer decorations come first, then the drawer, whose parts are drawn only
		/// while HasDrawer is true and a tab region exists; base.OnPaint runs last.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pevent)
		{
			DrawHeader(pevent);
			DrawFooter(pevent);
			if (HasDrawer && this.mDrawerTabRegion != null)
			{
				DrawDrawerControl(pevent);
				DrawTabRegion(pevent);
			}

			base.OnPaint(pevent);
		}

		/// <summary>
		/// Fills an open drawer with the stretched background bitmap, then draws its top line and,
		/// when the drawer control reaches below the body, a vertical line down its left side.
		/// </summary>
		private void DrawDrawerControl(PaintEventArgs pevent)
		{
			Graphics g = pevent.Graphics;
			int top;
			if (this.mDrawerDockedToContents)
			{
				top = this.mHeaderHeight;
			}
			else
			{
				// Undocked drawers base the line on the header center and closed height: with a 16
				// header and a closed height of 100, top = 8 − 50 = −42.
				top = this.mHeaderHeight / 2 - this.DrawerClosedHeight / 2;
			}
			if (this.mDrawerBounds.Width > 0)
			{
				Rectangle rect = this.mDrawerBounds;
				g.DrawImage(this.DrawerControlBackgroundImage, new Rectangle(rect.Left, rect.Top + kBorderWidth, rect.Width, rect.Height - kBorderWidth * 2),
				new Rectangle(0, 0, this.DrawerControlBackgroundImage.Width, this.DrawerControlBackgroundImage.Height - kBorderWidth),
				GraphicsUnit.Pixel);
			}

			if (this.mCurrentDrawerWidth > 0)
			{
				Point start = new Point(this.mPaletteWidth, top);
				Point end = new Point(this.mPaletteWidth + this.mCurrentDrawerWidth, top);
				pevent.Graphics.DrawLine(this.BorderPen, start, end);
				if (this.mDrawerControl != null)
				{
					// dY1 is the body's bottom, 16 + 150 + 8 + 2 = 176 by default, and dY2 the
					// drawer control's bottom. A docked control 200 high gives dY2 = 216, so a
					// line is drawn at x = 302 from 174 to 216.
					int dY1 = this.mHeaderHeight + this.mCurrentContentHeight + this.mFooterHeight + kBorderWidth * 2;
					int dY2 = top + this.mDrawerControl.Height;
					if (dY1 < dY2)
					{
						start = new Point(this.mPaletteWidth + kBorderWidth * 2, dY1 - kBorderWidth * 2);
						end.X = this.mPaletteWidth + kBorderWidth * 2;
						end.Y = this.mDrawerControl != null ? (top + this.mDrawerControl.Height) : top;
						pevent.Graphics.DrawLine(this.BorderPen, start, end);
					}
				}
			}
		}

		/// <summary>
		/// Fills and frames the tab's right half, then draws the drawer icon only when the tab
		/// sticks out past the body: with a closed drawer and a 300 body, offset 0 gives iconX = 0
		/// + 300 + 0 + 1 = 301, which is drawn, while offset −8 gives 293, which is not.
		/// </summary>
		private void DrawTabRegion(PaintEventArgs pevent)
		{
			if (this.mDrawerTabRect.Width == 0 || this.mDrawerTabRect.Height == 0)
			{
				return;
			}
			Graphics g = pevent.Graphics;
			int drawerHeight = this.mCurrentDrawerHeight;

			pevent.Graphics.FillRegion(this.DrawerTabBrush, this.mDrawerTabRegion);
			Win32.FrameRegion(g, this.mDrawerTabRegion, Color.FromArgb(63, 63, 63), kBorderWidth, kBorderWidth);
			int iconX = this.mCurrentDrawerWidth + this.mPaletteWidth + this.mTabOffset + kBorderWidth;
			if (iconX > this.mPaletteWidth)
			{
				int iconY;
				if (this.mDrawerDockedToContents)
				{
					// Docked drawers center the icon on the drawer height below the header; others
					// center it on the header.
					iconY = this.mHeaderHeight + drawerHeight / 2 - msOpenDrawerIcon.Bitmap.Height / 2;
				}
				else
				{
					iconY = this.mHeaderHeight / 2 - msOpenDrawerIcon.Bitmap.Height / 2;
				}
				// The open icon shows while the drawer is closed, the close icon while it is open.
				Bitmap bmpToDraw = mDrawerClosed ? msOpenDrawerIcon.Bitmap : msCloseDrawerIcon.Bitmap;
				pevent.Graphics.DrawImage(bmpToDraw, iconX, iconY);
			}
		}

		/// <summary>
		/// Title first, then the buttons, whose rectangles come from the Get*ButtonRect methods,
		/// and the header grips when enabled.
		/// </summary>
		private void DrawHeader(PaintEventArgs pevent)
		{
			DrawTitleString(pevent);
			DrawCollapseButton(pevent);
			DrawCloseButton(pevent);
			DrawInfoButton(pevent);
			if ((this.mUseGrips & PaletteGrips.Header) != 0)
			{
				// Grip size follows the header: a 16-pixel header gives dots of radius 16 / 4 + 1
				// = 5.
				DrawGrips(pevent, new Point(this.mPaletteWidth / 2, HeaderBottom / 2 - 1), HeaderBottom / 4 + 1);
			}
		}

		private void DrawFooter(PaintEventArgs pevent)
		{
			if ((this.mUseGrips & PaletteGrips.Footer) != 0)
			{
				DrawGrips(pevent, new Point(this.mPaletteWidth / 2, FooterTop + this.FooterHeight / 2 - 1), this.FooterHeight / 4 + 1);
			}
		}

		/// <summary>
		/// The title is measured without wrapping against the body width less both margins, trimmed
		/// with an ellipsis, and drawn white; only an active palette gets the black shadow one
		/// pixel down and right.
		/// </summary>
		private void DrawTitleString(PaintEventArgs pevent)
		{
			if (!this.mUseTitle)
			{
				return;
			}

			Graphics g = pevent.Graphics;
            Font titleFont = CustomControlDefaults.GetUIFont(10f, FontStyle.Regular);
			g.TextRenderingHint = V12Control.TextRenderingHint;
			int maxWidth = this.mPaletteWidth - 2 * kTextMargin;
			SizeF caption = new SizeF(maxWidth, this.mHeaderHeight);
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
			format.Alignment = StringAlignment.Near;
			format.Trimming = StringTrimming.EllipsisCharacter;
			SizeF titleSize = g.MeasureString(this.Text, titleFont, caption, format);
			RectangleF titleRect = new RectangleF(kTextMargin, 0, titleSize.Width, titleSize.Height);
			
			if (this.Activated)
			{
				titleRect.Offset(1, 1);
				g.DrawString(this.Text, titleFont, Brushes.Black, titleRect, format);
				titleRect.Offset(-1, -1);
			}

			g.DrawString(this.Text, titleFont, Brushes.White, titleRect, format);
		}

		/// <summary>
		/// Three dots at x − 2r, x and x + 2r. FillEllipse takes x and y as the top-left corner, so
		/// each dot extends right of and below its point. The caller's smoothing mode is restored
		/// in finally.
		/// </summary>
		private void DrawGrips(PaintEventArgs pevent, Point center, int radius)
		{
			int x = center.X;
			int y = center.Y;
			Graphics g = pevent.Graphics;
			System.Drawing.Drawing2D.SmoothingMode oldMode = g.SmoothingMode;
			try
			{
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				g.FillEllipse(Brushes.White, x, y, radius, radius);
				g.FillEllipse(Brushes.White, x - 2 * radius, y, radius, radius);
				g.FillEllipse(Brushes.White, x + 2 * radius, y, radius, radius);
			}
			finally
			{
				g.SmoothingMode = oldMode;
			}
		}

		/// <summary>
		/// Maximize icons show while compact and minimize icons otherwise, each with a rollover
		/// variant while the HitCollapse bit is set.
		/// </summary>
		private void DrawCollapseButton(PaintEventArgs pevent)
		{
			if (!this.mUseRollupButton)
			{
				return;
			}

            V12Icon icon;
            if (this.mInCompactState)
            {
				if ((this.mDragging & DragState.HitCollapse) != 0)
				{
					icon = msMaxiRolloverIcon;
				}
				else
				{
					icon = msMaximizeIcon;
				}
            }
            else
            {
                if ((this.mDragging & DragState.HitCollapse) != 0)
                {
                    icon = msMiniRolloverIcon;
                }
                else
                {
					icon = msMinimizeIcon;
                }
            }

			pevent.Graphics.DrawImage(icon.Bitmap, this.GetCollapseButtonRect());
		}

		/// <summary>
		/// Rollover variant while the pointer is over the button or it is pressed.
		/// </summary>
		private void DrawCloseButton(PaintEventArgs pevent)
		{
			if (!this.mUseCloseButton)
			{
				return;
			}

			V12Icon icon;
			if ((this.mDragging & DragState.HitClose) != 0)
			{
				icon = msCloseRolloverIcon;
			}
			else
			{
				icon = msCloseIcon;
			}

			pevent.Graphics.DrawImage(icon.Bitmap, this.GetCloseButtonRect());
		}

		/// <summary>
		/// Same, and nothing is drawn when UseInfoButton reports false.
		/// </summary>
		private void DrawInfoButton(PaintEventArgs pevent)
		{
			if (!this.UseInfoButton)
			{
				return;
			}

			V12Icon icon;
			if ((this.mDragging & DragState.HitInfo) != 0)
			{
				icon = msInfoRolloverIcon;
			}
			else
			{
				icon = msInfoIcon;
			}

			pevent.Graphics.DrawImage(icon.Bitmap, this.GetInfoButtonRect());
		}

		/// <summary>
		/// Called only from Dispose; it disposes each cached brush and the pen that exist.
		/// </summary>
		private void ClearGraphicsResource()
		{
			if (this.mHeaderBrush != null)
			{
				this.mHeaderBrush.Dispose();
			}
			if (this.mDeactiveHeaderBrush != null)
			{
				this.mDeactiveHeaderBrush.Dispose();
			}
			if (this.mFooterBrush != null)
			{
				this.mFooterBrush.Dispose();
			}
			if (this.mDeactiveFooterBrush != null)
			{
				this.mDeactiveFooterBrush.Dispose();
			}
			if (this.mDrawerHandleBrush != null)
			{
				this.mDrawerHandleBrush.Dispose();
			}
			if (this.mDeactiveDrawerHandleBrush != null)
			{
				this.mDeactiveDrawerHandleBrush.Dispose();
			}
			if (this.mBorderPen != null)
			{
				this.mBorderPen.Dispose();
			}
		}

		#endregion
		/// <summary>
		/// Keys into the inherited Events list for the public events declared at the end of the
		/// class.
		/// </summary>
		private static readonly object BorderChangedEvent = new object();
		private static readonly object InfoButtonClickedEvent = new object();
		private static readonly object CompactStateChangedEvent = new object();
		private static readonly object BorderChangingEvent = new object();
		private static readonly object CompactStateChangingEvent = new object();


		/// <summary>
		/// True once a fade-out has ended and closed the form.
		/// </summary>
		internal bool IsClosed
		{
			get
			{
				return this.mClosed;
			}
		}


		#region Private Members

		/// <summary>
		/// Static icons shared by every palette. DrawImage scales each to the rectangle from the
		/// Get*ButtonRect methods, so with mButtonSize 15 above 96 DPI they are drawn 15 pixels
		/// square.
		/// </summary>
		private static V12Icon msMinimizeIcon = new V12Icon("Min.png", 0, 12, 12);
		private static V12Icon msCloseIcon = new V12Icon("Close.png", 0, 12, 12);
		private static V12Icon msOpenDrawerIcon = new V12Icon("Open-Drawer.png", 0, 10, 10);
		private static V12Icon msCloseDrawerIcon = new V12Icon("Close-Drawer.png", 0, 10, 10);
		private static V12Icon msInfoIcon = new V12Icon("Info.png", 0, 12, 12);

		private static V12Icon msMiniRolloverIcon = new V12Icon("minimize_rollover.png", 0, 12, 12);
		private static V12Icon msCloseRolloverIcon = new V12Icon("close_rollover.png", 0, 12, 12);

		private static V12Icon msMaximizeIcon = new V12Icon("maximize.png", 0, 12, 12);
		private static V12Icon msMaxiRolloverIcon = new V12Icon("maximize_rollover.png", 0, 12, 12);
		private static V12Icon msInfoRolloverIcon = new V12Icon("info_rollover.png", 0, 12, 12);
			
		private bool mActivated = true;
		/// <summary>
		/// mRolledUp and mInCompactState are set together by PostRolledUp and SetRollupNoAnim; the
		/// size code reads mInCompactState.
		/// </summary>
		private bool mRolledUp = false;
		private bool mInCompactState;

		private int mCompactContentHeight;
		/// <summary>
		/// Drawer tab offset: 0 puts the visible half outside the body, −8 tucks it in.
		/// </summary>
		private int mTabOffset;
		private bool mClosed;
		private bool mUseInfoButton;
		/// <summary>
		/// While set, ComputeSize returns at once; SuspendUpdates, ResumeUpdates and
		/// PalettePanelSizeChanged set and clear it.
		/// </summary>
		private bool mSuspendUpdates;
		private bool mDrawerDockedToContents;
		private int mMaxPaletteWidth;
		private int mMaxPaletteHeight;
		private bool mAllowAnchoring;
		private bool mNeedUpdateLocation;
		private Point mOriginalLocation;
		/// <summary>
		/// Kind of change to report next; animations and drags set it, and ComputeSize clears it
		/// once it has been reported through BorderChanging.
		/// </summary>
		private BorderChangingType mBorderChangingType;
		/// <summary>
		/// Owner form offset produced by dragging the west or north edge.
		/// </summary>
		private Size mLocationOffset;
		private bool mIsDrawerAnimating;
		/// <summary>
		/// Content size a resize drag asks for; only the anchored branch of ComputeSize reads
		/// these.
		/// </summary>
		private int mExpectPaletteWidth;
		private int mExpectPaletteHeight;
		private System.Windows.Forms.Timer mToolTipTimer;
		private V12ToolTip mToolTip;
		private IContainer components;

		private int mHeaderHeight = kDefaultHeaderHeight;
		private int mFooterHeight = kDefaultFooterHeight;
		private int mContentHeight = kDefaultContentHeight;
		private int mCurrentContentHeight = kDefaultContentHeight;
		private int mPaletteWidth = kDefaultPaletteWidth;
		private bool mAllowWidthResize = true;
		private bool mAllowHeightResize = true;
		private bool mUseTitle = true;
		private bool mUseCloseButton = true;
		private bool mUseRollupButton = true;
		/// <summary>
		/// Minimums in pixels before the DPI scaling their setters apply.
		/// </summary>
		private int mMinPaletteHeight = 50;
		private int mMinPaletteWidth = 50;
		private Size mSizeChangeStep = new Size(0, 0);
		private Rectangle mWorkingArea = Rectangle.Empty;
		private int mButtonSize = kDefaultButtonSize;
		private PaletteGrips mUseGrips = PaletteGrips.Footer;
		private bool mUseDefaultRightClickMenu = true;
		/// <summary>
		/// Idle at start; mouse down and up move it between idle, button presses and drags.
		/// </summary>
		private DragState mDragging = DragState.NotDragging;
		private bool mDrawerClosed = true;
		/// <summary>
		/// Default height of a closed drawer's tab.
		/// </summary>
		private int mDrawerClosedHeight = 100;
		private int mDrawerControlWidth = -1;
		private int mDrawerControlHeight = -1;
		/// <summary>
		/// Point where the last tip timer was started; hovering at the same point starts no new
		/// timer.
		/// </summary>
		private Point mTipLocation = Point.Empty;
		#endregion

		#region Private methods

		/// <summary>
		/// Both toggles go through their properties, so they take the animated paths.
		/// </summary>
		private void Rollup()
		{
			this.RolledUp = !this.RolledUp;
		}

		private void OpenDrawer()
		{
			this.DrawerClosed = !this.DrawerClosed;
		}

		/// <summary>
		/// A button acts only if the press started on it, which set its Hit bit, and the release is
		/// still inside it. Close returns at once, skipping the other checks. Drawer clicks are
		/// ignored while a drawer animation runs.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (this.HitCloseButton(e) && (this.mDragging & DragState.HitClose) != 0)
			{
				ClosePalette();
				return;
			}

			// hit the buttons?
			if (this.HitRollupButton(e) && (this.mDragging & DragState.HitCollapse) != 0)
			{
				this.Rollup();
			}

            if (this.HitDrawerButton(e) && (this.mDragging & DragState.HitDrawer) != 0 && !this.mIsDrawerAnimating)
            {
                this.OpenDrawer();
            }

			if (this.HitInfoButton(e) && (this.mDragging & DragState.HitInfo) != 0)
			{
				this.OnInfoButtonClicked(new EventArgs());
			}

            if(this.mEndPosChanging != null)
            {
                // The end-of-drag test is per bit, so corner drags qualify too, while OnMouseDown
                // raises StartPosChanging only for single-state drags.
                if ((this.mDragging == DragState.Moving) ||
                    ((this.mDragging & DragState.SizeEast) != 0) ||
                    ((this.mDragging & DragState.SizeNorth) != 0) ||
                    ((this.mDragging & DragState.SizeSouth) != 0) ||
                    ((this.mDragging & DragState.SizeWest) != 0))
                {
                    this.mEndPosChanging(this, this.BuildBorderChangingEventArgs(this.mDragging));
                }
            }
			// Any press or drag ends here and the pointer returns to idle.
			mDragging = DragState.NotDragging;
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Clears each hover bit and repaints only the element that had it, so no highlight remains
		/// after the pointer leaves.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if ((this.mDragging & DragState.HitDrawer) != 0)
			{
				this.Invalidate(this.mDrawerTabRegion);
			}
			mDragging &= ~DragState.HitDrawer;

			if ((this.mDragging & DragState.HitCollapse) != 0)
			{
				this.Invalidate(GetCollapseButtonRect());
			}
			mDragging &= ~DragState.HitCollapse;

			if ((this.mDragging & DragState.HitClose) != 0)
			{
				this.Invalidate(GetCloseButtonRect());
			}
			mDragging &= ~DragState.HitClose;

			if ((this.mDragging & DragState.HitInfo) != 0)
			{
				this.Invalidate(this.GetInfoButtonRect());
			}
			mDragging &= ~DragState.HitInfo;

			this.Cursor = Cursors.Default;
			this.HideToolTip();
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
		}

		/// <summary>
		/// Four cases: with no button held it updates button hover; with a Moving press it drags
		/// the palette; with a Size press it computes a resize; otherwise, when idle, it sets the
		/// edge cursor.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// when we are not dragging, refresh buttons.
			if (e.Button == MouseButtons.None)
			{
				// Each prev...Valid holds whether the pointer is over that element now, and each
				// prev...MouseOver whether it was highlighted before this move.
				bool prevDrawerValid = this.HitDrawerButton(e);
				bool prevDrawerMouseOver = (this.mDragging & DragState.HitDrawer) != 0;
				
				bool prevRollupValid = this.HitRollupButton(e);
				bool prevRollupMouseOver = (this.mDragging & DragState.HitCollapse) != 0;

				bool prevCloseValid = this.HitCloseButton(e);
				bool prevCloseMouseOver = (this.mDragging & DragState.HitClose) != 0;

				bool prevInfoValid = this.HitInfoButton(e);
				bool prevInfoMouseOver = (this.mDragging & DragState.HitInfo) != 0;

				mDragging &= ~DragState.HitDrawer;
				mDragging &= ~DragState.HitCollapse;
				mDragging &= ~DragState.HitClose;
				mDragging &= ~DragState.HitInfo;

				// Over any element, its bit is set, it is repainted and a tip timer started for
				// it; the drag code below is skipped.
				if (prevRollupValid || prevCloseValid || prevDrawerValid || prevInfoValid)
				{
					if (prevDrawerValid)
					{
						this.mDragging |= DragState.HitDrawer;
						this.Invalidate(this.mDrawerTabRegion);
					}

					if (prevRollupValid)
					{
						this.mDragging |= DragState.HitCollapse;
						this.Invalidate(GetCollapseButtonRect());
					}

					if (prevCloseValid)
					{
						this.mDragging |= DragState.HitClose;
						this.Invalidate(GetCloseButtonRect());
					}

					if (prevInfoValid)
					{
						this.mDragging |= DragState.HitInfo;
						this.Invalidate(GetInfoButtonRect());
					}

					// hilight over buttons.
					// change cursor to prevent drag
					this.Cursor = Cursors.Default;

					// show the tip.
                    this.StartTipTimer(e.Location, mDragging);
					return;
				}

				if (prevDrawerMouseOver && !prevDrawerValid)
				{
					this.Invalidate(this.mDrawerTabRegion);
				}
				if (prevRollupMouseOver && !prevRollupValid)
				{
					this.Invalidate(GetCollapseButtonRect());
				}
				if (prevCloseMouseOver && !prevCloseValid)
				{
					this.Invalidate(GetCloseButtonRect());
				}
				if (prevInfoMouseOver && !prevInfoValid)
				{
					this.Invalidate(GetInfoButtonRect());
				}
			}
            // A press whose button is no longer held, for instance one released outside the
            // control, is dropped back to idle.
            if((this.mDragging & DragState.NotDragging) == DragState.None)
            {
                if(e.Button != MouseButtons.Left)
                {
                    this.mDragging = DragState.NotDragging;
                }
            }
			Point newLoc = new Point(e.X, e.Y);

			if ((this.mDragging & DragState.Moving) != 0)
			{
				Form form = this.FindForm();
				if (form == null)
				{
					return;
				}

                // The cursor point is converted to screen space and clamped into mWorkingArea, so
                // the drag offset stops growing once the cursor leaves the combined working area.
                newLoc = this.PointToScreen(newLoc);
                if (!this.mWorkingArea.Contains(newLoc))
                {
                    newLoc.X = Math.Max(this.mWorkingArea.Left, Math.Min(newLoc.X, this.mWorkingArea.Right));
                    newLoc.Y = Math.Max(this.mWorkingArea.Top, Math.Min(newLoc.Y, this.mWorkingArea.Bottom));
                }
				
				// Offset from the press point; the form moves to its press-time location plus this
				// offset.
				Size dragDelta = new Size(newLoc.X - this.mMouseBase.X, newLoc.Y - this.mMouseBase.Y);
				if (dragDelta.Height != 0 && dragDelta.Width != 0)
				{
					if (!this.mAllowAnchoring)
					{
						form.Location = mLocation + dragDelta;
					}
					else
					{
						// We should never get here unless the control is being
						// anchored, and if we're being anchored, then somebody
						// has hooked up to the BorderChanging event.
						// Form.Location will be set when the event is handled.
						mBorderChangingType = BorderChangingType.Moving;
						// With anchoring, the form is not moved here; the requested rectangle is
						// reported through BorderChanging.
						int bodySize = this.mInCompactState ? this.mCompactContentHeight : this.mCurrentContentHeight;
						Rectangle realBounds = new Rectangle(
							this.mPaletteLocation + dragDelta,
							new Size(this.ContentWidth + 2, this.mHeaderHeight + this.mFooterHeight + bodySize + 2));

						BorderChangingEventArgs e1 = new BorderChangingEventArgs(this.mBorderChangingType, realBounds, ResizeDirection.None);
						this.OnBorderChanging(e1);
					}
				}
				return;
			}
			else if ((this.mDragging & (DragState.SizeWest | DragState.SizeEast | DragState.SizeNorth | DragState.SizeSouth)) != 0)
			{
				// get the window object
				Form form = this.FindForm();
				if (form == null)
				{
					return;
				}

                // resize, Need to change the size of the window.
                newLoc = this.PointToScreen(newLoc);
                // Moves that land on the same screen point as the last handled one are skipped.
                Size moveDelta = new Size(newLoc.X - this.mResizeLoc.X, newLoc.Y - this.mResizeLoc.Y);
                if (moveDelta.Height == 0 && moveDelta.Width == 0)
                {
                    return;
                }
                this.mResizeLoc = newLoc;

                Size dragDelta = new Size(newLoc.X - this.mMouseBase.X, newLoc.Y - this.mMouseBase.Y);
                
                // Offsets are recomputed from the press point on each move, not accumulated.
                mLocationOffset = new Size(0,0);
                var sizeDelta = new Size(0,0);
                if (dragDelta.Height != 0 || dragDelta.Width != 0)
                {
                    Console.WriteLine("delta = " + dragDelta);
                    // calculate new size of the palette
                    if ((mDragging & DragState.SizeWest) != DragState.None)
                    {
                        // West and north drags move the origin with the cursor and change the size
                        // the other way: dragging the west edge 20 pixels left gives an offset of
                        // −20 and a width gain of 20.
                        mLocationOffset.Width += dragDelta.Width;
                        sizeDelta.Width -= dragDelta.Width;
                    }
                    if ((mDragging & DragState.SizeEast) != DragState.None)
                    {
                        sizeDelta.Width += dragDelta.Width;
                    }

                    if ((mDragging & DragState.SizeNorth) != DragState.None)
                    {
                        mLocationOffset.Height += dragDelta.Height;
                        sizeDelta.Height -= dragDelta.Height;
                    }
                    if ((mDragging & DragState.SizeSouth) != DragState.None)
                    {
                        sizeDelta.Height += dragDelta.Height;
                    }

                    if (sizeDelta.Width != 0 || sizeDelta.Height != 0)
                    {
                        this.mBorderChangingType = BorderChangingType.Resizing;
                    }
                    int expectPaletteHeight = this.mSize.Height + sizeDelta.Height;
                    int expectPaletteWidth = this.mSize.Width + sizeDelta.Width;

                    if (expectPaletteHeight < this.mMinPaletteHeight && expectPaletteWidth < this.mMinPaletteWidth)
                    {
                        this.mBorderChangingType = BorderChangingType.None;
                    }

                    // A height below the minimum is raised to it, and a north shift is reduced by
                    // the shortfall so the bottom edge stays put.
                    if (expectPaletteHeight < this.mMinPaletteHeight)
                    {
                        if (this.mLocationOffset.Height != 0)
                        {
                            this.mLocationOffset.Height += (expectPaletteHeight - this.mMinPaletteHeight);
                        }
                        expectPaletteHeight = this.mMinPaletteHeight;
                    }

                    // Same for the width: with a content width of 60, a 50 minimum and a west drag
                    // of +30, the width becomes 50 and the offset +30 − 20 = +10, keeping the east
                    // edge in place.
                    if (expectPaletteWidth < this.mMinPaletteWidth)
                    {
                        if (this.mLocationOffset.Width != 0)
                        {
                            this.mLocationOffset.Width += (expectPaletteWidth - this.mMinPaletteWidth);
                        }
                        expectPaletteWidth = this.mMinPaletteWidth;
                    }

                    int expectFormHeight = this.mPaletteFormSize.Height + sizeDelta.Height;
                    int expectFormWidth = this.mPaletteFormSize.Width + sizeDelta.Width;

                    if (expectFormHeight > this.mMaxPaletteHeight && expectFormWidth > this.mMaxPaletteWidth)
                    {
                        this.mBorderChangingType = BorderChangingType.None;
                    }

                    // The form's predicted size is limited to the maxima the same way, shrinking
                    // both the expected size and any origin shift by the excess.
                    if (expectFormWidth > this.mMaxPaletteWidth)
                    {
                        if (this.mLocationOffset.Width != 0)
                        {
                            this.mLocationOffset.Width += (expectFormWidth - this.mMaxPaletteWidth);
                        }
                        expectPaletteWidth += (this.mMaxPaletteWidth - expectFormWidth);
                    }

                    if (expectFormHeight > this.mMaxPaletteHeight)
                    {
                        if (this.mLocationOffset.Height != 0 )
                        {
                            this.mLocationOffset.Height += (expectFormHeight - this.mMaxPaletteHeight);
                        }
                        expectPaletteHeight += (this.mMaxPaletteHeight - expectFormHeight);
                    }
                    
                    Console.WriteLine("sizeDelta = " + sizeDelta);
                    // Expected sizes are stored only when the drag changes the size, so a pure
                    // origin shift leaves the previous values.
                    if (sizeDelta.Width != 0 || sizeDelta.Height != 0)
                    {
                        this.mExpectPaletteWidth = expectPaletteWidth;
                        this.mExpectPaletteHeight = expectPaletteHeight;
                    }

                    bool updateLoc = false;
                    Point newOwnerLocation = new Point();
                    Console.WriteLine("locDelta = " + this.mLocationOffset);
                    if (this.mLocationOffset.Width != 0 || this.mLocationOffset.Height != 0)
                    {
                        updateLoc = true;
                        newOwnerLocation = this.mLocation + this.mLocationOffset;
                    }
                    // Only the anchored branch of ComputeSize reads the expected sizes; otherwise
                    // the call lays out with the current fields and passes the new owner location
                    // through BorderChanged.
                    this.ComputeSize(updateLoc, newOwnerLocation);
                }
				return;
			}
            else if ((this.mDragging & DragState.NotDragging) != DragState.None)
            {
                // SetDragState is called only for its cursor change; the idle state is restored
                // afterwards and a tip timer started for it.
                DragState preDrag = this.mDragging;
                SetDragState(e);
                this.mDragging = preDrag;
                StartTipTimer(e.Location, this.mDragging);
            }
		}

		/// <summary>
		/// Maps a resize flag to None when its axis is disabled: North and South depend on
		/// AllowHeightResize, all others on AllowWidthResize. With height resizing off, a top-left
		/// corner gives None | SizeWest = SizeWest.
		/// </summary>
		private DragState DragFlag(DragState state)
		{
			if (state == DragState.SizeNorth || state == DragState.SizeSouth)
			{
				if (!this.mAllowHeightResize)
				{
					return DragState.None;
				}
				else
				{
					return state;
				}
			}
			else
			{
				if (!this.mAllowWidthResize)
				{
					return DragState.None;
				}
				else
				{
					return state;
				}
			}
		}

		/// <summary>
		/// Classifies a point as an edge or the body. The border band lies inside the body bounds
		/// but outside an inner rectangle starting at 5,5; points off the band move the palette.
		/// Top and bottom bands are checked first and ignored while rolled up, so a rolled-up
		/// palette resizes only sideways. Each zone sets a matching cursor and combines DragFlag
		/// results, and a zone left with None moves the palette.
		/// </summary>
		private void SetDragState(MouseEventArgs e)
		{
			Point p = new Point(e.X, e.Y);
			Rectangle paletteBounds = new Rectangle(0 /* left */, 0 /* top */, this.mPaletteWidth + 1 + kBorderWidth, this.Height + kBorderWidth);
			Rectangle innerBorder = new Rectangle(kHitTestMargin, kHitTestMargin, this.mPaletteWidth - kExtendSize, this.Height - kExtendSize);

			bool mHaveBorder = paletteBounds.Contains(p) && !innerBorder.Contains(p);

			if (!mHaveBorder)
			{
				this.Cursor = Cursors.Default;
				mDragging = DragState.Moving;
			}
			else if (e.Y < kHitTestMargin && !this.mRolledUp)
			{
				if (e.X < kHitTestMargin)
				{
					if (this.mAllowHeightResize && this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeNWSE;
					}
					else if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}

					mDragging = DragFlag(DragState.SizeNorth) | DragFlag(DragState.SizeWest);
				}
				else if (e.X > this.mPaletteWidth - kHitTestMargin)
				{
					if (this.mAllowHeightResize && this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeNESW;
					}
					else if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}

					mDragging = DragFlag(DragState.SizeNorth) | DragFlag(DragState.SizeEast);
				}
				else
				{
					if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}

					mDragging = DragFlag(DragState.SizeNorth);
				}

				// All resizing is disabled for this edge, so the edge drags the palette instead.
				if (this.mDragging == DragState.None)
				{
					mDragging = DragState.Moving;
				}
			}
			else if (e.Y > this.Height - kHitTestMargin && !this.mRolledUp)
			{
				if (e.X < kHitTestMargin)
				{
					if (this.mAllowHeightResize && this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeNESW;
					}
					else if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}

					mDragging = DragFlag(DragState.SizeSouth) | DragFlag(DragState.SizeWest);
				}
				else if (e.X > this.mPaletteWidth - kHitTestMargin)
				{
					if (this.mAllowHeightResize && this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeNWSE;
					}
					else if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
					mDragging = DragFlag(DragState.SizeSouth) | DragFlag(DragState.SizeEast);
				}
				else
				{
					if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
					mDragging = DragFlag(DragState.SizeSouth);
				}
				if (this.mDragging == DragState.None)
				{
					mDragging = DragState.Moving;
				}
			}
			else if (e.X < kHitTestMargin)
			{
				if (e.Y < kHitTestMargin && !this.mRolledUp)
				{

					if (this.mAllowHeightResize && this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeNWSE;
					}
					else if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
					mDragging = DragFlag(DragState.SizeWest) | DragFlag(DragState.SizeNorth);
				}
				else if (e.Y > this.Height - kHitTestMargin && !this.mRolledUp)
				{
					if (this.mAllowHeightResize && this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeNESW;
					}
					else if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
					mDragging = DragFlag(DragState.SizeWest) | DragFlag(DragState.SizeSouth);
				}
				else
				{
					if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
					mDragging = DragFlag(DragState.SizeWest);
				}
				if (this.mDragging == DragState.None)
				{
					mDragging = DragState.Moving;
				}
			}
			else if (e.X > this.mPaletteWidth - kHitTestMargin)
			{
				if (e.Y < kHitTestMargin && !this.mRolledUp)
				{
					if (this.mAllowHeightResize && this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeNWSE;
					}
					else if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
					mDragging = DragFlag(DragState.SizeEast) | DragFlag(DragState.SizeNorth);
				}
				else if (e.Y > this.Height - kHitTestMargin & !this.mRolledUp)
				{
					if (this.mAllowHeightResize && this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeNESW;
					}
					else if (this.mAllowHeightResize)
					{
						this.Cursor = Cursors.SizeNS;
					}
					else if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
					mDragging = DragFlag(DragState.SizeEast) | DragFlag(DragState.SizeSouth);
				}
				else
				{
					if (this.mAllowWidthResize)
					{
						this.Cursor = Cursors.SizeWE;
					}
					else
					{
						this.Cursor = Cursors.Default;
					}
					mDragging = DragFlag(DragState.SizeEast);
				}
				if (this.mDragging == DragState.None)
				{
					mDragging = DragState.Moving;
				}
			}
			else
			{
				this.Cursor = Cursors.Default;
				mDragging = DragState.Moving;
			}
		}

		/// <summary>
		/// Captures the baselines that the drag code measures from, refreshes the maxima from the
		/// current screen, and records which button or edge was pressed, in this priority: close,
		/// info, roll-up, drawer tab, then edges.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			// Hide the tool tip
			HideToolTip();


			// Only a single left press starts anything; double clicks are left to
			// OnMouseDoubleClick.
			if (e.Button != MouseButtons.Left || e.Clicks > 1)
			{
				return;
			}

			Form form = this.FindForm();
			if (form == null)
			{
				return;
			}

            this.mMouseBase = this.PointToScreen(new Point(e.X, e.Y));

            this.mResizeLoc = mMouseBase;
			this.mLocation = form.Location;
			this.mPaletteLocation = form.PointToScreen(this.Location);

			this.mSize = new Size(this.ContentWidth, this.CurrentContentHeight);
			this.mPaletteFormSize = form.Size;
			Screen screen = Screen.FromControl(this);

			this.mMaxPaletteWidth = screen.Bounds.Width + 12;
			this.mMaxPaletteHeight = screen.Bounds.Height + 12;

			// A drawer control reduces the width the body may grow to by its width plus 2 border
			// pixels.
			if (this.mDrawerControl != null)
			{
				this.mMaxPaletteWidth -= (this.mDrawerControl.Width + 2);
			}


			// find out the mouse down state.
			if (this.HitCloseButton(e))
			{
				this.mDragging = DragState.HitClose;
			}
			else if (this.HitInfoButton(e))
			{
				this.mDragging = DragState.HitInfo;
			}
			else if (this.HitRollupButton(e))
			{
				this.mDragging = DragState.HitCollapse;
			}
			else if (this.HitDrawerButton(e))
			{
				this.mDragging = DragState.HitDrawer;
			}
			else
			{
				this.SetDragState(e);
                // StartPosChanging is raised only when the state equals a single flag, so corner
                // resizes do not raise it.
                if(this.mStartPosChanging != null)
                {
                    if ((this.mDragging == DragState.Moving) ||
                        ((this.mDragging == DragState.SizeEast) ) ||
                        ((this.mDragging == DragState.SizeNorth)) ||
                        ((this.mDragging == DragState.SizeSouth)) ||
                        ((this.mDragging == DragState.SizeWest)))
                    {
                        this.mStartPosChanging(this, this.BuildBorderChangingEventArgs(this.mDragging));
                    }
                }
			}
		}

        /// <summary>
        /// Backing delegates for StartPosChanging and EndPosChanging, invoked directly by the mouse
        /// handlers.
        /// </summary>
        private event BorderChangingEventHandler mStartPosChanging;
        public event BorderChangingEventHandler StartPosChanging
        {
            add
            {
                mStartPosChanging += value;
            }

            remove
            {
                mStartPosChanging -= value;
            }
        }

        private event BorderChangingEventHandler mEndPosChanging;
        public event BorderChangingEventHandler EndPosChanging
        {
            add
            {
                mEndPosChanging += value;
            }

            remove
            {
                mEndPosChanging -= value;
            }
        }
		/// <summary>
		/// Hit tests return false for a hidden button, so hidden buttons take neither presses nor
		/// hover.
		/// </summary>
		private bool HitCloseButton(MouseEventArgs e)
		{
			if (!this.mUseCloseButton)
			{
				return false;
			}
			else
			{
				return this.GetCloseButtonRect().Contains(e.Location);
			}
		}

		private bool HitInfoButton(MouseEventArgs e)
		{
			if (!this.UseInfoButton)
			{
				return false;
			}
			else
			{
				return this.GetInfoButtonRect().Contains(e.Location);
			}
		}

		private bool HitRollupButton(MouseEventArgs e)
		{
			if (!this.mUseRollupButton)
			{
				return false;
			}
			else
			{
				return this.GetCollapseButtonRect().Contains(e.Location);
			}
		}

		/// <summary>
		/// The three buttons are right-aligned with kButtonSpace between them. With width 300 and
		/// 12-pixel buttons, info sits at x = 300 − 4 − 36 − 8 + 1 = 253, collapse at 269 and close
		/// at 284, each at y = 8 − 6 = 2 in a 16 header.
		/// </summary>
		private Rectangle GetInfoButtonRect()
		{
			int x = this.mPaletteWidth - kCloseButtonRightMargin - 3 * this.mButtonSize - kButtonSpace * 2 + kBorderWidth;
			int y = this.mHeaderHeight / 2 - this.mButtonSize / 2;

			return new Rectangle(x, y, this.mButtonSize, this.mButtonSize);
		}

		private Rectangle GetCollapseButtonRect()
		{
			int x = this.mPaletteWidth - kCloseButtonRightMargin - 2 * this.mButtonSize - kButtonSpace + kBorderWidth;
			int y = this.mHeaderHeight / 2 - this.mButtonSize / 2;

			return new Rectangle(x, y, this.mButtonSize, this.mButtonSize);
		}

		private Rectangle GetCloseButtonRect()
		{
			int x = this.mPaletteWidth - kCloseButtonRightMargin - this.mButtonSize;
			int y = this.mHeaderHeight / 2 - this.mButtonSize / 2;

			return new Rectangle(x, y, this.mButtonSize, this.mButtonSize);
		}

		/// <summary>
		/// Tests the tab's right-half region built by ComputeSize; with no drawer the test is
		/// false.
		/// </summary>
		private bool HitDrawerButton(MouseEventArgs e)
		{
			if (!this.HasDrawer)
			{
				return false;
			}
			Point mouseP = new Point(e.X, e.Y);
			return this.mDrawerTabRegion.IsVisible(mouseP);
		}

		/// <summary>
		/// Maps a single drag flag to a change type and direction; combined corner flags and button
		/// states give None for both, and the bounds are left empty.
		/// </summary>
		private BorderChangingEventArgs BuildBorderChangingEventArgs(DragState dragState)
		{
			BorderChangingType bType = BorderChangingType.None;
			ResizeDirection direction = ResizeDirection.None;
			if (dragState == DragState.Moving)
			{
				bType = BorderChangingType.Moving;
			}
			if (dragState == DragState.SizeEast)
			{
				bType = BorderChangingType.Resizing;
				direction = ResizeDirection.Right;
			}
			if (dragState == DragState.SizeNorth)
			{
				bType = BorderChangingType.Resizing;
				direction = ResizeDirection.Top;
			}
			if (dragState == DragState.SizeSouth)
			{
				bType = BorderChangingType.Resizing;
				direction = ResizeDirection.Bottom;
			}
			if (dragState == DragState.SizeWest)
			{
				bType = BorderChangingType.Resizing;
				direction = ResizeDirection.Left;
			}

			return new BorderChangingEventArgs(bType, Rectangle.Empty, direction);
		}

		/// <summary>
		/// The tested rectangle is the body's width and the control's full height, so a left double
		/// click anywhere over the body toggles roll-up.
		/// </summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);

			Rectangle headerRegion = new Rectangle(0, 0, this.mPaletteWidth, this.Size.Height);
			bool inHeaderArea = headerRegion.Contains(e.Location);

			if (e.Button == MouseButtons.Left)
			{
				// toggle the rollup state
				if (inHeaderArea)
				{
					this.RolledUp = !this.RolledUp;
				}
			}
		}

		/// <summary>
		/// Returns no tip text; the palette shows its own tips through ShowTooltip.
		/// </summary>
		public override string GetTip()
		{
			return string.Empty;
		}

        /// <summary>
        /// Creates the tooltip on first use and shows the text for the hovered element.
        /// </summary>
        private void ShowTooltip(DragState currentDragState)
        {
            if (this.mToolTip == null)
            {
                this.mToolTip = new V12ToolTip();
            }
            this.mToolTip.Show(this.GetTipString(currentDragState), kToolTipDuration);
        }

		/// <summary>
		/// Based on the mDragging local variable being set, pull up the formatted string
		/// for the tip window.
		/// </summary>
		/// <returns>A formatted string for the tip window of this control.</returns>
        private string GetTipString(DragState currentDragState)
		{
			// Plain idle state gives the palette's title; hover states give the close, roll-up or
			// info text, the roll-up text depending on mRolledUp; anything else, such as the
			// drawer tab, gives an empty string.
			if (currentDragState == DragState.NotDragging)
			{
				return this.Text;
			}

			if ((currentDragState & DragState.HitClose) != 0)
			{
				return StringTable.ClosePalette;
			}

			if ((currentDragState & DragState.HitCollapse) != 0)
			{
				if (this.mRolledUp == true)
				{
					return StringTable.MaximizePalette;
				}
				else
				{
					return StringTable.MinimizePalette;
				}
			}

			if ((currentDragState & DragState.HitInfo) != 0)
			{
				return StringTable.PaletteInfo;
			}

			return string.Empty;
		}

		/// <summary>
		/// Removes the mToolTipTimer and the Tooltip form from the screen.  Used usually
		/// in to HideTooltip on MouseLeave/The Palette Closing Method/etc.
		/// </summary>
		private void HideToolTip()
		{
			// Stops and forgets the pending timer so no tip appears later, and hides any visible
			// tip.
			if (this.mToolTipTimer != null)
			{
				this.mToolTipTimer.Stop();
				this.mToolTipTimer = null;
			}

			if (this.mToolTip != null)
			{
				this.mToolTip.Hide();
			}
		}

		/// <summary>
		/// Starts a tip timer.  The Tip Timer then calls ShowTooltip.  StartTipTimer checks
		/// first whether it should be started.  (If the mouse is over the same button/
		/// dragState, it should NOT start a timer, as an existing timer is already present.
		/// It only should create a new timer, if the mouseover has changed to a new location.
		/// The newly created tip timer is configured with the current tip, and started.
		/// </summary>
		/// <param name="mousePoint">Current Mouse Location</param>
		/// <param name="currentDragState">Information about current dragging state (what button is being hovered over)</param>
		private void StartTipTimer(Point mousePoint, DragState currentDragState)
		{
			//Check to see whether we are already crafting a tip
			if (mousePoint == this.mTipLocation)
			{
				//Leave the Function, and don't change anything.
				return;
			}

			// A timer is created only if none is pending; the existing one is started again for a
			// new point, and its Tag carries the state to show when it fires.
			if (this.mToolTipTimer == null)
			{
				this.mToolTipTimer = new System.Windows.Forms.Timer();
                this.mToolTipTimer.Interval = V12ToolTip.StandardDelay;
				this.mToolTipTimer.Tick += new EventHandler(TipTimerTickHander);
			}

			this.mToolTipTimer.Start();
			this.mToolTipTimer.Tag = currentDragState;
			this.mTipLocation = mousePoint;
		}

		/// <summary>
		/// This is called after the tipTimer has finished waiting (with the standard delay).  However,
		/// we need to check and see whether it should really show the tooltip.
		/// </summary>
		/// <param name="sender">Sending TipTimer</param>
		/// <param name="e">EventArgs with Tip String</param>
		private void TipTimerTickHander(Object sender, EventArgs e)
		{
			// One-shot: the timer is stopped and dropped after showing the tip, so the next hover
			// creates a new one.
			this.mToolTipTimer.Stop();
			ShowTooltip((DragState)this.mToolTipTimer.Tag);
			this.mToolTipTimer = null;
		}

		/// <summary>
		/// Moves the owner location by the given offset and notifies listeners of the new location.
		/// </summary>
		public void UpdateOwnerLocation(Size offset)
		{
			// Shifts the stored owner location and tells listeners to move the form there; this
			// method does not move the form itself.
			Form ownerForm = this.FindForm();
			if (ownerForm == null)
			{
				return;
			}

			Point newOwnerLocation = this.mLocation + offset;
			this.mLocation += offset;
			this.OnBorderChanged(new BorderChangedEventArgs(true, newOwnerLocation));
		}

		/// <summary>
		/// This method triggers the palete close animation. It triggers an animation that changes
		/// the opacity of the palette window gradually, then close the palette window.
		/// </summary>
		public void ClosePalette()
		{
			// Fading to 0 makes the fade job close the form at its end and mark the palette
			// closed.
			this.HideToolTip();
			this.AnimationExecutor.AppendTask(0, new PaletteFadeAnimation(this, 0));
			this.AnimationExecutor.BeginAnimation();
		}

		/// <summary>
		/// This method opens the palette animatedly;
		/// </summary>
		public void OpenPalette()
		{
			// With animation on, the form is shown almost transparent and faded up to
			// mOrigOpacity; if Opacity cannot be set, the form is shown opaque without a fade.
			// With animation off, the form is shown, its saved opacity restored and the layout
			// computed at once.
			Form form = this.FindForm();
			if (form != null)
			{
				if (Palette.Animate)
				{
					bool opacitySet = true;
					try
					{
						form.Opacity = 0.01;
					}
					catch (Win32Exception)
					{
						form.Opacity = 1;
						opacitySet = false;
					}
					form.Show();
					if (opacitySet)
					{
						// The fade-in goes to the opacity saved by the last fade-out. If the
						// palette was never faded out it is 1, so the fade ends fully opaque.
						this.AnimationExecutor.AppendTask(0, new PaletteFadeAnimation(this, this.mOrigOpacity));
						this.AnimationExecutor.BeginAnimation();
					}
				}
				else
				{
					form.Show();
					try
					{
						form.Opacity = this.mOrigOpacity;
					}
					catch (Win32Exception)
					{
						// ignore the exception if the form is not visible
					}
					this.ComputeSize();
				}
			}
		}

		/// <summary>
		/// Immediate version of RolledUp: state, displayed height and border change type are set
		/// directly, a docked drawer is hidden while rolled up, and one layout pass runs between
		/// the Changing and Changed events.
		/// </summary>
		public void SetRollupNoAnim(bool val)
		{
			if (val == this.mRolledUp)
			{
				return;
			}
			this.OnCompactStateChanging(EventArgs.Empty);
			this.mRolledUp = val;
			if (this.mRolledUp)
			{
				this.mCurrentContentHeight = this.mCompactContentHeight;
				this.mInCompactState = true;
				this.mBorderChangingType = BorderChangingType.Collapsing;
			}
			else
			{
				this.mCurrentContentHeight = this.mContentHeight;
				this.mInCompactState = false;
				this.mBorderChangingType = BorderChangingType.Expanding;
			}
			if (this.mDrawerControl != null && this.mDrawerDockedToContents)
			{
                if (!this.mUseCustomizedDrawerHeight)
                {
                    this.mHasDrawer = !val;
                }
			}

			this.ComputeSize();
			this.OnCompactStateChanged(new EventArgs());
		}

		/// <summary>
		/// Suspends layout passes; ResumeUpdates does not run one, so the next ComputeSize call,
		/// from any setter or frame end, applies the pending sizes.
		/// </summary>
		internal void SuspendUpdates()
		{
			this.mSuspendUpdates = true;
		}

		internal void ResumeUpdates()
		{
			this.mSuspendUpdates = false;
		}

		#endregion

		#region Animation

		PaletteAnimationExecutor mAnimeExecutor;

		/// <summary>
		/// CompactStateChanging is raised while queueing, before anything moves, and PostRolledUp
		/// commits the state at the end. Rolling up a docked drawer closes it first if open, then
		/// tucks the tab, then shrinks the content. Rolling down grows the content first and then
		/// slides the tab out.
		/// </summary>
		private void AppendCompactStateChangeTasks(PaletteAnimationExecutor context, bool rollup)
		{
			this.OnCompactStateChanging(EventArgs.Empty);

			int inCompactSize = rollup ? this.mCompactContentHeight : this.mContentHeight;

			context.AppendTask(0, new PreRolledUp(this));
			if (rollup)
			{
				if (this.HasDrawer && this.DrawerDockedToContents && !this.mUseCustomizedDrawerHeight)
				{
					if (this.mDrawerClosed == true)
					{
						context.AppendTask(0, new DrawerTabAnimation(this, -kDrawerTabWidth / 2));
					}
					else
					{
						// Setting the field directly skips the DrawerClosed setter and its checks;
						// AppendDrawerOpenCloseTasks still raises DrawerClosedChanged.
						this.mDrawerClosed = true;
						this.AppendDrawerOpenCloseTasks(context, false);
						context.AppendTask(0, new DrawerTabAnimation(this, -kDrawerTabWidth / 2));
					}
				}
				context.AppendTask(0, new ContentVerticalAnimation(this, inCompactSize));
			}
			else
			{
				context.AppendTask(0, new ContentVerticalAnimation(this, inCompactSize));
                if (this.HasDrawer  && this.DrawerDockedToContents && !this.mUseCustomizedDrawerHeight)
				{
					context.AppendTask(0, new DrawerTabAnimation(this, 0));
				}
			}
			context.AppendTask(0, new PostRolledUp(this, rollup));
		}

		/// <summary>
		/// Opening widens the drawer, then grows its height, then adds the control; closing removes
		/// the control first, then shrinks the height to the closed height, then the width to 0. A
		/// docked drawer closes to the current content height.
		/// </summary>
		private void AppendDrawerOpenCloseTasks(PaletteAnimationExecutor context, bool openDrawer)
		{
			int width = 0;
			int height = 0;
			if (openDrawer)
			{
				width = this.DrawerControlWidth;
				height = this.DrawerControlHeight;
			}
			else
			{
				height = mDrawerClosedHeight;
				if (this.mDrawerDockedToContents && !this.mUseCustomizedDrawerHeight)
				{
					height = this.mCurrentContentHeight;
				}
			}

			if (openDrawer)
			{
				context.AppendTask(0, new DrawerControlHorizonalAnimation(this, width));
				context.AppendTask(0, new DrawerControlVerticalAnimation(this, height));
				context.AppendTask(0, new AddDrawerControl(this, this.mDrawerControl));
			}
			else
			{
				context.AppendTask(0, new RemoveDrawerControl(this, this.mDrawerControl));
				context.AppendTask(0, new DrawerControlVerticalAnimation(this, height));
				context.AppendTask(0, new DrawerControlHorizonalAnimation(this, width));
			}
			// Raised when the tasks are queued, before the drawer has moved.
			if (this.mDrawerClosedChanged != null)
			{
				this.mDrawerClosedChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Sets the width immediately and animates the content height toward the control's height
		/// plus header and footer, at least MinPaletteHeight; a null control queues nothing.
		/// </summary>
		private void AppendResizeContentTasks(PaletteAnimationExecutor context, Control content)
		{
			if (content == null)
			{
				return;
			}
			this.ContentWidth = content.Width;

			int height = Math.Max(content.Height + this.HeaderHeight + this.FooterHeight, this.MinPaletteHeight);
			context.AppendTask(0, new ContentVerticalAnimation(this, height));
		}

		/// <summary>
		/// The drawer grows wider before taller and shrinks shorter before narrower: from a closed
		/// width of 0 to a 120-wide control, width comes first. A docked drawer's height is the
		/// current content height; with no control, it is the closed height.
		/// </summary>
		private void AppendResizeDrawerTasks(PaletteAnimationExecutor context, Control drawerControl)
		{
			int drawerWidth = 0;
			int drawerHeight = 0;
			if (drawerControl == null)
			{
				drawerHeight = this.mDrawerClosedHeight;
				if (this.mDrawerDockedToContents && !this.mUseCustomizedDrawerHeight)
				{
					drawerHeight = this.mCurrentContentHeight;
				}
			}
			else
			{
				drawerWidth = drawerControl.Width;
				drawerHeight = drawerControl.Height;
				if (this.mDrawerDockedToContents && !this.mUseCustomizedDrawerHeight)
				{
					drawerHeight = this.mCurrentContentHeight;
				}
			}

			int deltaWidth = drawerWidth - this.mCurrentDrawerWidth;
			if (deltaWidth > 0)
			{
				context.AppendTask(0, new DrawerControlHorizonalAnimation(this, drawerWidth));
				context.AppendTask(0, new DrawerControlVerticalAnimation(this, drawerHeight));
			}
			else
			{
				context.AppendTask(0, new DrawerControlVerticalAnimation(this, drawerHeight));
				context.AppendTask(0, new DrawerControlHorizonalAnimation(this, drawerWidth));
			}
		}


		/// <summary>
		/// Created on first use and kept for the palette's lifetime; Dispose disposes it.
		/// </summary>
		private PaletteAnimationExecutor AnimationExecutor
		{
			get
			{
				if (this.mAnimeExecutor == null)
				{
					this.mAnimeExecutor = new PaletteAnimationExecutor(this);
				}
				return this.mAnimeExecutor;
			}
		}
        #endregion

        #region Maximize and Close

        /// <summary>
        /// mPreviousContentHeight of −1 means there is no Maximize to restore from.
        /// </summary>
        private bool mMaximized;
        private bool mPreviousCompactState;
        private int mPreviousContentHeight = -1;

        /// <summary>
        /// Maximize the palette.
        /// </summary>
        /// <param name="expectedContentHeight">The height of the content view of the palette. Must be greater then current height.</param>
        public void Maximize(int expectedContentHeight)
        {
            // Does nothing unless the request exceeds the current height. It records the state to
            // restore, rolls down a compact palette, and grows further only if the request exceeds
            // the normal height and height resizing is allowed: from a compact height of 40 with a
            // normal height of 150, a request of 120 just rolls down to 150. The content animation
            // changes only the displayed height, so ContentHeight keeps its earlier value.
            int currentH = this.mInCompactState ? this.mCompactContentHeight : this.mContentHeight;
            if (expectedContentHeight <= currentH)
            {
                return;
            }
            this.mPreviousCompactState = this.mInCompactState;
            this.mPreviousContentHeight = currentH;
            this.mMaximized = true;

            if (this.mInCompactState)
            {
                this.AppendCompactStateChangeTasks(this.AnimationExecutor, false);
            }

            if (expectedContentHeight > this.mContentHeight && this.mAllowHeightResize)
            {
                this.AnimationExecutor.AppendTask(0, new ContentVerticalAnimation(this, expectedContentHeight));
            }

            this.AnimationExecutor.BeginAnimation();
        }

        /// <summary>
        /// Restore the content size after the window has been maximized.
        /// </summary>
        public void RestoreContentHeight()
        {
            // Returns to the recorded height and, if the palette was compact, queues the roll-up
            // again. A compact palette recorded its compact height, so the first animation already
            // reaches it and the roll-up sequence then commits the compact state.
            if (this.mPreviousContentHeight == -1)
            {
                return;
            }

            this.mMaximized = false;

            this.AnimationExecutor.AppendTask(0, new ContentVerticalAnimation(this, this.mPreviousContentHeight));

            if (this.mPreviousCompactState)
            {
                this.AppendCompactStateChangeTasks(this.AnimationExecutor, true);
            }


            this.mPreviousContentHeight = -1;

            this.AnimationExecutor.BeginAnimation();
        }

        #endregion

        #region Initialize resources

		/// <summary>
		/// Creates the component container that Dispose releases.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
        }
        #endregion
        #region Events

        /// <summary>
        /// Handlers are stored in the inherited Events list under the static keys declared above.
        /// </summary>
        public event BorderChangedEventHandler BorderChanged
        {
            add
            {
                this.Events.AddHandler(Palette.BorderChangedEvent, value);
            }
            remove
            {
                this.Events.RemoveHandler(Palette.BorderChangedEvent, value);
            }
        }

        public event BorderChangingEventHandler BorderChanging
        {
            add
            {
                this.Events.AddHandler(Palette.BorderChangingEvent, value);
            }

            remove
            {
                this.Events.RemoveHandler(Palette.BorderChangingEvent, value);
            }
        }

        public event EventHandler CompactStateChanging
        {
            add
            {
                this.Events.AddHandler(Palette.CompactStateChangingEvent, value);
            }
            remove
            {
                this.Events.RemoveHandler(Palette.CompactStateChangingEvent, value);
            }
        }

        public event EventHandler CompactStateChanged
        {
            add
            {
                this.Events.AddHandler(Palette.CompactStateChangedEvent, value);
            }
            remove
            {
                this.Events.RemoveHandler(Palette.CompactStateChangedEvent, value);
            }
        }

        public event EventHandler InfoButtonClicked
        {
            add
            {
                this.Events.AddHandler(Palette.InfoButtonClickedEvent, value);
            }

            remove
            {
                this.Events.RemoveHandler(Palette.InfoButtonClickedEvent, value);
            }
        }

        /// <summary>
        /// Each On... method fetches the delegate for its key and invokes it if any handler is
        /// attached; derived classes can override them to act before or instead of the handlers.
        /// </summary>
        protected virtual void OnBorderChanged(BorderChangedEventArgs e)
        {
            BorderChangedEventHandler borderChangedEvent = (BorderChangedEventHandler)this.Events[Palette.BorderChangedEvent];

            if (borderChangedEvent != null)
            {
                borderChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Raised from ComputeSize and from anchored moves in OnMouseMove, carrying the requested
        /// screen rectangle.
        /// </summary>
        protected virtual void OnBorderChanging(BorderChangingEventArgs e)
        {
            BorderChangingEventHandler borderChangingEvent = (BorderChangingEventHandler)this.Events[Palette.BorderChangingEvent];

            if (borderChangingEvent != null)
            {
                borderChangingEvent(this, e);
            }
        }

        /// <summary>
        /// Raised by AppendCompactStateChangeTasks when queueing and by SetRollupNoAnim before
        /// changing state.
        /// </summary>
        protected virtual void OnCompactStateChanging(EventArgs e)
        {
            EventHandler compactStateChangingEvent = (EventHandler)this.Events[Palette.CompactStateChangingEvent];

            if (compactStateChangingEvent != null)
            {
                compactStateChangingEvent(this, e);
            }
        }

        /// <summary>
        /// Raised by PostRolledUp and SetRollupNoAnim once the compact state has changed.
        /// </summary>
        protected virtual void OnCompactStateChanged(EventArgs e)
        {
            EventHandler compactStateChangedEvent = (EventHandler)this.Events[Palette.CompactStateChangedEvent];

            if (compactStateChangedEvent != null)
            {
                compactStateChangedEvent(this, e);
            }
        }

        /// <summary>
        /// Raised by OnMouseUp when a press and its release both land on the info button.
        /// </summary>
        protected virtual void OnInfoButtonClicked(EventArgs e)
        {
            EventHandler infoButtonClickedEvent = (EventHandler)this.Events[Palette.InfoButtonClickedEvent];

            if (infoButtonClickedEvent != null)
            {
                infoButtonClickedEvent(this, e);
            }
        }

        #endregion
    }
}

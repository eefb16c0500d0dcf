/*
 * Lays out child controls along one axis of a WinForms panel: a Row panel fills from left to right
 * and a Column panel from top to bottom. Each child has a size hint and anchor flags that say
 * which end of the free span it sticks to. The Append and AddControl methods wrap plain controls,
 * set those flags and hints, and add the child; the Append overloads that take several controls
 * nest a Row panel inside. Each layout event runs DoLayout, which resets the free span to the
 * inset client area and places unanchored children at their own hints. It then walks the anchored
 * children in collection order, taking leading ones from the front of the span and trailing ones
 * from the back, and gives a child anchored at both ends what remains. The panel also supports
 * drag-scrolling handed to the nearest scrollable panel above it, a rollup title that collapses
 * the children, a background fade and nestable paint freezing.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.IO;

namespace LANDEFEN.UI.CustomControls
{
	public partial class AutoLayoutPanel : Panel, IAutoLayoutControl
	{
		/// <summary>
		/// Fractions of a width are stored in integer size hints as thousandths: 0.25f becomes 250,
		/// and 0.3333f truncates to 333. LookForProportionalSize turns them back into pixels for
		/// the length of one layout.
		/// </summary>
		private const float kPercentageConverter = 1000;
		/// <summary>
		/// One pan cursor, built from embedded resource bytes, is shared by every panel. It is
		/// shown while the pointer is over a scrollable panel whose content overflows.
		/// </summary>
		private static Cursor msPanCursor = new Cursor(new MemoryStream(LANDEFEN.UI.CustomControls.Properties.Resources.panhand));

		public AutoLayoutPanel(AutoLayoutPanelStyle style) : base()
		{
			InitAutoLayoutPanel( style );
		}

		/// <summary>
		/// InitAutoLayoutPanel resets mScollable to false, so the flag must be assigned after that
		/// call; swapping the two lines would lose the scrollable setting.
		/// </summary>
		public AutoLayoutPanel(AutoLayoutPanelStyle style, bool scrollable) : base()
		{
			InitAutoLayoutPanel( style );
			mScollable = scrollable;
		}

		/// <summary>
		/// Column panels start with a 4 pixel top inset and Row panels with none; the other insets
		/// are zero. mAutoLayoutControl carries this panel's own hints and flags for when it is
		/// itself the child of another panel, and ResizeRedraw repaints the whole panel on every
		/// resize.
		/// </summary>
		private void InitAutoLayoutPanel( AutoLayoutPanelStyle style )
		{
			mStyle = style;
			if( style == AutoLayoutPanelStyle.Column ) {
				mOffsetTop = 4;
			}
			else {
				mOffsetTop = 0;
			}

			mOffsetLeft = 0;
			mOffsetBottom = mOffsetRight = 0;
			mScollable = false;

			mAutoLayoutControl = new AutoLayoutControl( this, AutoLayoutControlFlags.None, true );
			SetStyle( ControlStyles.ResizeRedraw, true );
		}

		/// <summary>
		/// Runs the panel's own placement after the base handling, so every layout request
		/// repositions all children, including the PerformLayout calls made by scrolling and by
		/// SetRubberControl.
		/// </summary>
		protected override void OnLayout( LayoutEventArgs e )
		{
			base.OnLayout( e );

			DoLayout();
		}

		protected override void OnPaint( PaintEventArgs pea )
		{
			// The shared text rendering hint is set before base.OnPaint, so any Paint handlers
			// draw text with it.
			pea.Graphics.TextRenderingHint = V12Control.TextRenderingHint;
			base.OnPaint( pea );
		}

		/// <summary>
		/// Controls that already implement IAutoLayoutControl, such as nested panels, are used as
		/// they are. Any other control gets an AutoLayoutControlContainer wrapper, and that wrapper
		/// becomes the child; RemoveControl relies on this to find wrapped controls.
		/// </summary>
		private IAutoLayoutControl GetAutoLayoutControl( Control cont )
		{
			IAutoLayoutControl ret = cont as IAutoLayoutControl;
			if( ret != null ) {
				return ret;
			}
			return new AutoLayoutControlContainer( cont );
		}

		/// <summary>
		/// Column only: adds a full-width child one row tall, anchored left, right and top, so it
		/// stacks below the children added before it. Other styles throw ArgumentException.
		/// </summary>
		public virtual IAutoLayoutControl Append( Control cont )
		{
			if( mStyle != AutoLayoutPanelStyle.Column ) {
				throw new ArgumentException( "Append with no size only for vertical layout" );
			}
			return AddControlLeftRightTop( cont, UIInfo.RowHeight(1) );
		}

		/// <summary>
		/// There is no style check here: the child is anchored left and top, with a fixed pixel
		/// width and one row of height.
		/// </summary>
		public IAutoLayoutControl Append( Control cont, int width )
		{
			return AddControlLeftTop( cont, width, UIInfo.RowHeight(1) );
		}

		/// <summary>
		/// Width is a fraction of the panel width. 0.5f is stored as 500 with ProportionalWidth
		/// set, and it becomes 200 pixels in a panel 400 pixels wide during layout.
		/// </summary>
		public IAutoLayoutControl Append( Control cont, float width )
		{
			IAutoLayoutControl ret = AddControlLeftTop( cont, (int)(width * kPercentageConverter), UIInfo.RowHeight(1) );
			ret.SetFlag( AutoLayoutControlFlags.ProportionalWidth );
			return ret;
		}

		public IAutoLayoutControl Append( Control cont, int width, int height )
		{
			return AddControlLeftTop( cont, width, height );
		}

		public IAutoLayoutControl Append( Control cont, float width, int height )
		{
			IAutoLayoutControl ret = AddControlLeftTop( cont, (int)(width * kPercentageConverter), height );
			ret.SetFlag( AutoLayoutControlFlags.ProportionalWidth );
			return ret;
		}

		/// <summary>
		/// Builds a nested Row panel that holds both controls side by side, each anchored left, top
		/// and bottom so it takes the row's full height. That row is appended across this panel's
		/// width at one row height. The return value is the nested row, not either control.
		/// </summary>
		public IAutoLayoutControl Append( Control c1, int width1, Control c2, int width2 )
		{
			AutoLayoutPanel al = new AutoLayoutPanel( AutoLayoutPanelStyle.Row );

			al.AddControlLeftTopBottom( c1, width1 );
			al.AddControlLeftTopBottom( c2, width2 );

			return AddControlLeftRightTop( al, UIInfo.RowHeight(1) );
		}

		/// <summary>
		/// Works like the integer overload, but each width is a fraction of the nested row's width,
		/// stored in thousandths.
		/// </summary>
		public IAutoLayoutControl Append( Control c1, float width1, Control c2, float width2 )
		{
			AutoLayoutPanel al = new AutoLayoutPanel( AutoLayoutPanelStyle.Row );

			IAutoLayoutControl ctrl;
			ctrl = al.AddControlLeftTopBottom( c1, (int)(width1 * kPercentageConverter) );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			ctrl = al.AddControlLeftTopBottom( c2, (int)(width2 * kPercentageConverter) );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return AddControlLeftRightTop( al, UIInfo.RowHeight(1) );
		}

		/// <summary>
		/// Every control gets the same pixel width in the nested row. An empty array yields an
		/// empty row that still takes one row of height.
		/// </summary>
		public IAutoLayoutControl Append( Control[] conts, int width )
		{
			AutoLayoutPanel al = new AutoLayoutPanel( AutoLayoutPanelStyle.Row );

			foreach( Control c in conts ) {
				al.AddControlLeftTopBottom( c, width );
			}

			return AddControlLeftRightTop( al, UIInfo.RowHeight(1) );
		}

		/// <summary>
		/// Works like the previous overload, but the nested row gets the given height instead of
		/// one row.
		/// </summary>
		public IAutoLayoutControl Append( Control[] conts, int width, int height )
		{
			AutoLayoutPanel al = new AutoLayoutPanel( AutoLayoutPanelStyle.Row );

			foreach( Control c in conts ) {
				al.AddControlLeftTopBottom( c, width );
			}

			return AddControlLeftRightTop( al, height );
		}

		/// <summary>
		/// widths is read in step with conts, so it needs at least as many entries; otherwise
		/// indexing throws IndexOutOfRangeException.
		/// </summary>
		public IAutoLayoutControl Append( Control[] conts, int[] widths )
		{
			AutoLayoutPanel al = new AutoLayoutPanel( AutoLayoutPanelStyle.Row );
			int i = 0;

			foreach( Control c in conts ) {
				al.AddControlLeftTopBottom( c, widths[i++] );
			}

			return AddControlLeftRightTop( al, UIInfo.RowHeight(1) );
		}

		/// <summary>
		/// Fractional widths are relative to the nested row. {0.25f, 0.75f} is stored as 250 and
		/// 750, so a 400 pixel row splits into 100 and 300 pixels.
		/// </summary>
		public IAutoLayoutControl Append( Control[] conts, float[] widths )
		{
			AutoLayoutPanel al = new AutoLayoutPanel( AutoLayoutPanelStyle.Row );
			int i = 0;

			foreach( Control c in conts ) {
				IAutoLayoutControl ctrl;
				ctrl = al.AddControlLeftTopBottom( c, (int)(widths[i++] * kPercentageConverter) );
				ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );
			}

			return AddControlLeftRightTop( al, UIInfo.RowHeight(1) );
		}

		public IAutoLayoutControl Append( Control[] conts, float[] widths, int height )
		{
			AutoLayoutPanel al = new AutoLayoutPanel( AutoLayoutPanelStyle.Row );
			int i = 0;

			foreach( Control c in conts ) {
				IAutoLayoutControl ctrl;
				ctrl = al.AddControlLeftTopBottom( c, (int)(widths[i++] * kPercentageConverter) );
				ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );
			}

			return AddControlLeftRightTop( al, height );
		}

		/// <summary>
		/// Row only: anchors the child right and top, so the grid pass takes its place from the far
		/// end of the free span.
		/// </summary>
		public IAutoLayoutControl AppendOnRight( Control cont, int width )
		{
			if( mStyle != AutoLayoutPanelStyle.Row ) {
				throw new ArgumentException( "Append on Right only for horizontal layout" );
			}
			return AddControlRightTop( cont, width, UIInfo.RowHeight(1) );
		}

		public IAutoLayoutControl AppendOnRight( Control cont, float width )
		{
			if( mStyle != AutoLayoutPanelStyle.Row ) {
				throw new ArgumentException( "Append on Right only for horizontal layout" );
			}
			IAutoLayoutControl ret = AddControlRightTop( cont, (int)(width * kPercentageConverter), UIInfo.RowHeight(1) );
			ret.SetFlag( AutoLayoutControlFlags.ProportionalWidth );
			return ret;
		}

		/// <summary>
		/// Column only: adds a full-width child one row tall, anchored to the bottom. In a Column
		/// panel such children stack upward from the bottom of the free span.
		/// </summary>
		public IAutoLayoutControl AppendOnBottom( Control cont )
		{
			if( mStyle != AutoLayoutPanelStyle.Column ) {
				throw new ArgumentException( "Append on Bottom only for vertical layout" );
			}
			return AddControlLeftRightBottom( cont, UIInfo.RowHeight(1) );
		}

		public IAutoLayoutControl AppendOnBottom( Control cont, int width )
		{
			if( mStyle != AutoLayoutPanelStyle.Column ) {
				throw new ArgumentException( "Append on Bottom only for vertical layout" );
			}
			return AddControlLeftBottom( cont, width, UIInfo.RowHeight(1) );
		}

		public IAutoLayoutControl AppendOnBottom( Control cont, float width )
		{
			if( mStyle != AutoLayoutPanelStyle.Column ) {
				throw new ArgumentException( "Append on Bottom only for vertical layout" );
			}
			IAutoLayoutControl ret = AddControlLeftBottom( cont, (int)(width * kPercentageConverter), UIInfo.RowHeight(1) );
			ret.SetFlag( AutoLayoutControlFlags.ProportionalWidth );
			return ret;
		}

		/// <summary>
		/// Every AddControl method follows the same steps: wrap the control if needed, set the
		/// anchor flags named in the method, add the child, then set SizeHint. The flags depend on
		/// style. In a Row panel AnchorLeft takes the next free column, while in a Column panel it
		/// only pins the child to x = 0.
		/// </summary>
		public IAutoLayoutControl AddControlLeft( Control cont, int width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, height );

			return ctrl;
		}

		/// <summary>
		/// Float overloads store width times 1000 and set ProportionalWidth, so the width is read
		/// as a fraction of the panel width at each layout.
		/// </summary>
		public IAutoLayoutControl AddControlLeft( Control cont, float width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), height );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		public IAutoLayoutControl AddControlRight( Control cont, int width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorRight );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlRight( Control cont, float width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorRight );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), height );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		public IAutoLayoutControl AddControlTop( Control cont, int width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorTop );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlTop( Control cont, float width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorTop );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), height );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		public IAutoLayoutControl AddControlBottom( Control cont, int width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlBottom( Control cont, float width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), height );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		/// <summary>
		/// A length of 0 is stored along the direction anchored at both ends, because the grid pass
		/// computes that length from the free span or from the layout area.
		/// </summary>
		public IAutoLayoutControl AddControlLeftRight( Control cont, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorRight );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( 0, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlLeftTop( Control cont, int width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorTop );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlLeftTop( Control cont, float width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorTop );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), height );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		public IAutoLayoutControl AddControlLeftBottom( Control cont, int width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlLeftBottom( Control cont, float width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), height );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		public IAutoLayoutControl AddControlRightTop( Control cont, int width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorTop );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlRightTop( Control cont, float width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorTop );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), height );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		public IAutoLayoutControl AddControlRightBottom( Control cont, int width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlRightBottom( Control cont, float width, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), height );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		/// <summary>
		/// Top and bottom anchors make the height follow the panel. A Row panel gives the child the
		/// full layout height, and a Column panel gives it whatever part of the free span is left
		/// when the child is reached.
		/// </summary>
		public IAutoLayoutControl AddControlTopBottom( Control cont, int width )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorTop
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, 0 );

			return ctrl;
		}

		public IAutoLayoutControl AddControlTopBottom( Control cont, float width )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorTop
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), 0 );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		public IAutoLayoutControl AddControlLeftRightTop( Control cont, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorTop );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( 0, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlLeftRightBottom( Control cont, int height )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( 0, height );

			return ctrl;
		}

		public IAutoLayoutControl AddControlLeftTopBottom( Control cont, int width )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorTop
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, 0 );

			return ctrl;
		}

		public IAutoLayoutControl AddControlLeftTopBottom( Control cont, float width )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorTop
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), 0 );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		public IAutoLayoutControl AddControlRightTopBottom( Control cont, int width )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorTop
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( width, 0 );

			return ctrl;
		}

		public IAutoLayoutControl AddControlRightTopBottom( Control cont, float width )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorTop
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			ctrl.SizeHint = new Size( (int)(width * kPercentageConverter), 0 );
			ctrl.SetFlag( AutoLayoutControlFlags.ProportionalWidth );

			return ctrl;
		}

		/// <summary>
		/// No SizeHint is set: with anchors on all four sides, both lengths are computed at layout
		/// time.
		/// </summary>
		public IAutoLayoutControl AddControlLeftRightTopBottom( Control cont )
		{
			IAutoLayoutControl ctrl = GetAutoLayoutControl( cont );
			ctrl.SetFlag( AutoLayoutControlFlags.AnchorLeft
					| AutoLayoutControlFlags.AnchorRight
					| AutoLayoutControlFlags.AnchorTop
					| AutoLayoutControlFlags.AnchorBottom );

			Controls.Add( (Control)ctrl );

			return ctrl;
		}

		/// <summary>
		/// No anchor flags are set, so DoLayout places the child in its first pass at its own
		/// LocationHint, where negative coordinates count back from the far edge.
		/// </summary>
		public void AddControl( Control control )
		{
			IAutoLayoutControl alc = GetAutoLayoutControl( control );
			Controls.Add( (Control)alc );
		}

		/// <summary>
		/// A wrapped control is not itself a child. When the control is not found directly, the
		/// wrappers are searched for one that holds it; only the first match is removed, and
		/// nothing happens if none matches.
		/// </summary>
		public void RemoveControl( Control control )
		{
			if( Controls.Contains( control ) ) {
				Controls.Remove( control );
			}
			else {
				foreach( Control comp in Controls ) {
					AutoLayoutControlContainer alc = comp as AutoLayoutControlContainer;
					if( alc != null ) {
						if( alc.Control == control ) {
							Controls.Remove( comp );
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// For each child marked ProportionalWidth, saves the stored thousandths at the child's
		/// index in sizes. It then replaces the width hint with pixels scaled against the panel's
		/// full Width: 250 with a Width of 400 gives 100. sizes is allocated only when such a child
		/// exists, with one slot per child; slots for the other children stay 0.
		/// </summary>
		private void LookForProportionalSize( ref int[] sizes )
		{
			int n = 0;
			foreach( IAutoLayoutControl al in Controls ) {
				if( !al.TestFlag( AutoLayoutControlFlags.ProportionalWidth ) ) {
					n++;
				}
				else {
					if( sizes == null ) {
						sizes = new int[Controls.Count];
					}
					sizes[n] = al.SizeHintWidth;
					al.SizeHintWidth = (int)((float)sizes[n]/kPercentageConverter*Width);
					n++;
				}
			}
		}

		/// <summary>
		/// Puts the saved thousandths back after layout, so the next layout scales from the
		/// fraction again and not from the pixel width of this one.
		/// </summary>
		private void ResetProportionSize( int[] sizes )
		{
			int n = 0;
			foreach( IAutoLayoutControl al in Controls ) {
				if( !al.TestFlag( AutoLayoutControlFlags.ProportionalWidth ) ) {
					n++;
				}
				else {
					al.SizeHintWidth = sizes[n];
					n++;
				}
			}
		}

		/// <summary>
		/// SuspendLayout keeps the Location and Size changes below from each raising a layout, and
		/// ResumeLayout(true) at the end performs any pending one. Each child is cast to
		/// IAutoLayoutControl, which the Add and Append methods ensure by wrapping.
		/// </summary>
		protected void DoLayout()
		{
			SuspendLayout();

			foreach( IAutoLayoutControl al in Controls ) {
				// AlreadyPlaced from the previous layout is cleared so that the passes below,
				// which skip placed children, see every child again.
				al.ClearFlag( AutoLayoutControlFlags.AlreadyPlaced );
			}

			// mSizeHint is the layout area: the client size minus the four insets, kept at least 1
			// by 1 so the span below holds at least one pixel. It is separate from the SizeHint
			// property, which is this panel's own hint as a child.
			mSizeHint.Width = ClientSize.Width-mOffsetLeft-mOffsetRight;
			mSizeHint.Height = ClientSize.Height-mOffsetTop-mOffsetBottom;

			if( mSizeHint.Width < 1 ) {
				mSizeHint.Width = 1;
			}
			if( mSizeHint.Height < 1 ) {
				mSizeHint.Height = 1;
			}

			// The free span along the layout axis runs from mTopControlLoc to mBottomControlLoc
			// inclusive. In a Column panel whose layout area is 300 pixels high it starts as
			// 0..299, and each placed child shrinks it from one end.
			mTopControlLoc = 0;
			if( mStyle == AutoLayoutPanelStyle.Column ) {
				mBottomControlLoc = mSizeHint.Height-1;
			}
			else {
				mBottomControlLoc = mSizeHint.Width-1;
			}

			int[] sizes = null;
			LookForProportionalSize( ref sizes );

			// Children with no anchor flags are placed first, at their own LocationHint, and they
			// consume span as a leading-anchored child would, or as a trailing-anchored one when
			// their location counts back from the far edge. Anchored children are handled
			// afterwards by the grid pass for the panel's style.
			foreach( IAutoLayoutControl al in Controls ) {
				// Hidden children are skipped entirely and take no span.
				if( al.TestFlag( AutoLayoutControlFlags.DontShow ) ) {
					continue;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorLeft )
					|| al.TestFlag( AutoLayoutControlFlags.AnchorRight )
					|| al.TestFlag( AutoLayoutControlFlags.AnchorTop )
					|| al.TestFlag( AutoLayoutControlFlags.AnchorBottom ) ) {
					continue;
				}

				PlaceControl( al );
			}

			// Panels of any other style place only the unanchored children.
			switch( mStyle ) {
				default:
					break;

				case AutoLayoutPanelStyle.Row:
					LayoutHorizontalGrid();
					break;

				case AutoLayoutPanelStyle.Column:
					LayoutVerticalGrid();
					break;
			}

			if( sizes != null ) {
				ResetProportionSize( sizes );
			}

			ResumeLayout( true );
		}

		/// <summary>
		/// The rubber child is the first one anchored at both ends of the layout axis (left and
		/// right in a Row panel, top and bottom otherwise); -1 means none. Setting the current
		/// index does nothing. Any other value goes through SetRubberControl and must be a valid
		/// child index.
		/// </summary>
		public int RubberIndex
		{
			get
			{
				for( int i = 0; i < Controls.Count; i++ ) {
					IAutoLayoutControl al = (IAutoLayoutControl)Controls[i];
					if( al.TestFlag( FirstFlag ) && al.TestFlag( LastFlag ) ) {
						return i;
					}
				}
				return -1;
			}
			set
			{
				int cur = RubberIndex;
				if( cur == value ) {
					return;
				}

				SetRubberControl( (IAutoLayoutControl)Controls[value] );
			}
		}

		/// <summary>
		/// The leading anchor for the panel's axis: AnchorLeft for Row panels, and AnchorTop for
		/// Column panels and any other style.
		/// </summary>
		public AutoLayoutControlFlags FirstFlag
		{
			get
			{
				return mStyle == AutoLayoutPanelStyle.Row ?
						AutoLayoutControlFlags.AnchorLeft :
						AutoLayoutControlFlags.AnchorTop;
			}
		}

		public AutoLayoutControlFlags LastFlag
		{
			get
			{
				return mStyle == AutoLayoutPanelStyle.Row ?
						AutoLayoutControlFlags.AnchorRight :
						AutoLayoutControlFlags.AnchorBottom;
			}
		}

		/// <summary>
		/// Returns the child at the far end of the visual order: the first trailing-only child in
		/// Controls, which layout places against the far edge. With no trailing-only child, it
		/// falls back to the last child in Controls that carries the leading flag, which may be the
		/// rubber child.
		/// </summary>
		public IAutoLayoutControl LastControl
		{
			get
			{
				IAutoLayoutControl ftol = null;
				IAutoLayoutControl last = null;

				foreach( IAutoLayoutControl al in Controls ) {
					if( al.TestFlag( FirstFlag ) ) {
						ftol = al;
					}
					if( last == null && al.TestFlag( LastFlag ) && !al.TestFlag( FirstFlag ) ) {
						last = al;
					}
				}

				return last != null ? last : ftol;
			}
		}

		/// <summary>
		/// Lists child indices in visual order along the axis: leading-only children in Controls
		/// order, then the rubber child, then trailing-only children from the end of Controls
		/// backward. Example: Controls [A lead, B lead, C trail, D trail, R rubber] gives [0, 1, 4,
		/// 3, 2], that is A B R D C. Children with neither flag, and any extra child flagged at
		/// both ends, are left out, and the unused tail of the array stays 0.
		/// </summary>
		public int[] GetWindowOrder()
		{
			int[] ret = new int[Controls.Count];
			int n = 0;
			for( int i = 0; i < Controls.Count; i++ ) {
				IAutoLayoutControl al;
				al = (IAutoLayoutControl)Controls[i];
				if( al.TestFlag( FirstFlag ) && !al.TestFlag( LastFlag ) ) {
					ret[n++] = i;
				}
			}

			int ri = RubberIndex;
			if( ri != -1 ) {
				ret[n++] = ri;
			}

			for( int i = Controls.Count-1; i >= 0; i-- ) {
				IAutoLayoutControl al;
				al = (IAutoLayoutControl)Controls[i];
				if( al.TestFlag( LastFlag ) && !al.TestFlag( FirstFlag ) ) {
					ret[n++] = i;
				}
			}

			return ret;
		}

		/// <summary>
		/// Makes newRubber the stretching child. Everything before it in visual order becomes
		/// leading-only, and everything after it becomes trailing-only. Controls are then re-added
		/// so that iteration order puts the leading children first, the rubber child last, and the
		/// trailing children in between. Because layout fills the span in iteration order, the
		/// rubber child is placed last of them and receives what remains. Children that are not in
		/// the visual order (GetWindowOrder leaves them out) keep their places in Controls.
		/// </summary>
		public void SetRubberControl( IAutoLayoutControl newRubber )
		{
			// order holds visual positions, so ri below is the new rubber's visual position.
			// newRubber must be one of the listed children; otherwise ri stays -1.
			int[] order = GetWindowOrder();
			int ri = -1;

			// Only the first listed entries of order name children; the others leave its tail at 0.
			int listed = 0;
			int rubber = RubberIndex;
			for( int i = 0; i < Controls.Count; i++ ) {
				IAutoLayoutControl al = (IAutoLayoutControl)Controls[i];
				// Counts the entries GetWindowOrder filled: each child with exactly one of the two
				// axis flags, plus the current rubber child.
				if( al.TestFlag( FirstFlag ) != al.TestFlag( LastFlag ) || i == rubber ) {
					listed++;
				}
			}

			for( int i = 0; i < listed; i++ ) {
				if( Controls[order[i]] == (Control)newRubber ) {
					ri = i;
				}
			}

			// iorder[slot] names the visual position whose child goes into that listed slot of
			// Controls. Example: visual A B X Y Z with X as the new rubber (ri 2) gives iorder [0,
			// 1, 4, 3, 2], so Controls become A B Z Y X. Z is then placed first at the far edge, Y
			// next to it, and X fills the gap.
			int[] iorder = new int[order.Length];
			int nextIndex = 0;

			for( int i = 0; i < listed; i++ ) {
				if( i == ri ) {
					break;
				}

				IAutoLayoutControl al;
				al = (IAutoLayoutControl)Controls[order[i]];
				// Children visually before the new rubber, including the old rubber if it is among
				// them, become leading-only and keep their slots.
				al.ClearFlag( LastFlag );
				al.SetFlag( FirstFlag );

				iorder[nextIndex] = nextIndex;
				nextIndex++;
			}

			// The rubber's slot receives the visually last child, so that child is placed first
			// among the trailing children, against the far edge.
			iorder[ri] = listed-1;
			IAutoLayoutControl newAL = (IAutoLayoutControl)Controls[order[ri]];
			newAL.SetFlag( FirstFlag );
			newAL.SetFlag( LastFlag );

			// Slot i, counting down from the last, takes visual position nextIndex, counting up
			// from ri. The last slot therefore gets the rubber child, and the slots before it get
			// the trailing children from nearest to farthest.
			for( int i = listed-1; i > ri; i-- ) {
				IAutoLayoutControl al;
				al = (IAutoLayoutControl)Controls[order[i]];
				al.ClearFlag( FirstFlag );
				al.SetFlag( LastFlag );

				iorder[i] = nextIndex;
				nextIndex++;
			}

			// Painting is frozen while Controls is cleared and refilled, so the intermediate
			// states are not drawn. PerformLayout then places the children with their new flags
			// before painting resumes.
			FreezePainting = true;

			Control[] orderedControls = new Control[order.Length];
			for( int i = 0; i < listed; i++ ) {
				orderedControls[i] = Controls[order[i]];
			}
			// A copy of the old children is taken because Controls.Clear empties the live
			// collection.
			Control[] oldControls = new Control[Controls.Count];
			Controls.CopyTo( oldControls, 0 );

			Controls.Clear();

			// The ordered children take the places that listed children held, in their new order.
			int next = 0;
			foreach( Control c in oldControls ) {
				Controls.Add( Array.IndexOf( orderedControls, c ) < 0 ? c : orderedControls[iorder[next++]] );
			}

			PerformLayout();

			FreezePainting = false;
		}

		/// <summary>
		/// Gives the length of a control along the panel's axis: its width in a Row panel, its
		/// height otherwise.
		/// </summary>
		public int GetExtent( Control c )
		{
			return mStyle == AutoLayoutPanelStyle.Row ? c.Width : c.Height;
		}

		/// <summary>
		/// Row pass over the children in Controls order. Leading-only children start at the front
		/// of the free span, trailing-only ones end at its back, and a child anchored at both ends
		/// gets the whole span left at that point. Across the other axis, the vertical anchors put
		/// a child at the top, at the bottom or over the full height.
		/// </summary>
		private void LayoutHorizontalGrid()
		{
			foreach( IAutoLayoutControl al in Controls ) {
				Control c = (Control)al;

				// Children placed in the unanchored pass carry AlreadyPlaced and are skipped here,
				// as are hidden ones.
				if( al.TestFlag( AutoLayoutControlFlags.DontShow ) || al.TestFlag( AutoLayoutControlFlags.AlreadyPlaced ) ) {
					continue;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorLeft )
						&& !al.TestFlag( AutoLayoutControlFlags.AnchorRight ) ) {
					// A result of -1 marks the child as placed without moving it, so it keeps its
					// previous position and size.
					int i = FirstEmptyColumn();
					if( i == -1 ) {
						al.SetFlag( AutoLayoutControlFlags.AlreadyPlaced );
						continue;
					}
					al.LocationHintX = i;
				}

				if( !al.TestFlag( AutoLayoutControlFlags.AnchorLeft )
						&& al.TestFlag( AutoLayoutControlFlags.AnchorRight ) ) {
					int i = LastEmptyColumn();
					if( i == -1 ) {
						al.SetFlag( AutoLayoutControlFlags.AlreadyPlaced );
						continue;
					}
					// Right-aligns the child with the end of the free span. With the span ending
					// at 399 and a width of 50, x is 350, covering 350..399.
					al.LocationHintX = i-al.SizeHintWidth+1;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorLeft )
						&& al.TestFlag( AutoLayoutControlFlags.AnchorRight ) ) {
					int i1 = FirstEmptyColumn();
					if( i1 == -1 ) {
						al.SetFlag( AutoLayoutControlFlags.AlreadyPlaced );
						continue;
					}
					al.LocationHintX = i1;

					int i2 = LastEmptyColumn();
					// The width covers the free span inclusively: a span of 100..349 gives 250.
					al.SizeHintWidth = i2-i1+1;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorTop )
						&& !al.TestFlag( AutoLayoutControlFlags.AnchorBottom ) ) {
					al.LocationHintY = 0;
				}

				if( !al.TestFlag( AutoLayoutControlFlags.AnchorTop )
						&& al.TestFlag( AutoLayoutControlFlags.AnchorBottom ) ) {
					if( mScollable ) {
						throw new ArgumentException( "Scrollable AutoLayoutPanels can't have aanay controls docked to the bottom" );
					}
					// Bottom-only children sit flush with the bottom of the layout area: a height
					// of 100 and a hint of 24 give y 76.
					al.LocationHintY = mSizeHint.Height-al.SizeHintHeight;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorTop )
						&& al.TestFlag( AutoLayoutControlFlags.AnchorBottom ) ) {
					if( mScollable ) {
						throw new ArgumentException( "Scrollable AutoLayoutPanels can't have aanay controls docked to the bottom" );
					}
					al.LocationHintY = 0;
					al.SizeHintHeight = mSizeHint.Height;
				}

				PlaceControl( al );
			}
		}

		/// <summary>
		/// Column pass, the mirror of the Row pass: the vertical anchors claim rows from the free
		/// span, and the horizontal anchors pin the child left, right or across the full width.
		/// Unlike the Row pass, it does not check Scrollable.
		/// </summary>
		private void LayoutVerticalGrid()
		{
			foreach( IAutoLayoutControl al in Controls ) {
				if( al.TestFlag( AutoLayoutControlFlags.DontShow ) || al.TestFlag( AutoLayoutControlFlags.AlreadyPlaced ) ) {
					continue;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorTop )
						&& !al.TestFlag( AutoLayoutControlFlags.AnchorBottom ) ) {
					int i = FirstEmptyRow();
					if( i == -1 ) {
						al.SetFlag( AutoLayoutControlFlags.AlreadyPlaced );
						continue;
					}
					al.LocationHintY = i;
				}

				if( !al.TestFlag( AutoLayoutControlFlags.AnchorTop )
						&& al.TestFlag( AutoLayoutControlFlags.AnchorBottom ) ) {
					int i = LastEmptyRow();
					if( i == -1 ) {
						al.SetFlag( AutoLayoutControlFlags.AlreadyPlaced );
						continue;
					}
					al.LocationHintY = i-al.SizeHintHeight+1;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorTop )
						&& al.TestFlag( AutoLayoutControlFlags.AnchorBottom ) ) {
					int i1 = FirstEmptyRow();
					if( i1 == -1 ) {
						al.SetFlag( AutoLayoutControlFlags.AlreadyPlaced );
						continue;
					}
					al.LocationHintY = i1;

					int i2 = LastEmptyRow();
					al.SizeHintHeight = i2-i1+1;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorLeft )
						&& !al.TestFlag( AutoLayoutControlFlags.AnchorRight ) ) {
					al.LocationHintX = 0;
				}

				if( !al.TestFlag( AutoLayoutControlFlags.AnchorLeft )
						&& al.TestFlag( AutoLayoutControlFlags.AnchorRight ) ) {
					// Right-only children end at the right edge of the layout area: a width of 400
					// and a hint of 120 give x 280.
					al.LocationHintX = mSizeHint.Width-al.SizeHintWidth;
				}

				if( al.TestFlag( AutoLayoutControlFlags.AnchorLeft )
						&& al.TestFlag( AutoLayoutControlFlags.AnchorRight ) ) {
					al.LocationHintX = 0;
					al.SizeHintWidth = mSizeHint.Width;
				}

				PlaceControl( al );
			}
		}

		/// <summary>
		/// A panel lays out along one axis only, so rows and columns share the same two span
		/// bounds; the Column and Row names only match the pass that calls them.
		/// </summary>
		private int FirstEmptyColumn()
		{
			return mTopControlLoc;
		}

		private int LastEmptyColumn()
		{
			return mBottomControlLoc;
		}

		private bool IsColumnEmpty( int col )
		{
			return !Occupied( col );
		}

		private int FirstEmptyRow()
		{
			return mTopControlLoc;
		}

		private int LastEmptyRow()
		{
			return mBottomControlLoc;
		}

		private bool IsRowEmpty( int row )
		{
			return !Occupied( row );
		}

		/// <summary>
		/// Negative hints count back from the far edge of the layout area: x of -50 in an area 400
		/// pixels wide becomes 350. The location adds the child's margin, the panel inset and,
		/// vertically, the scroll offset. The size is the hint minus the margins, applied only when
		/// both results are positive. FillInGrid gets the resolved position without margins or
		/// offsets.
		/// </summary>
		private void PlaceControl( IAutoLayoutControl control )
		{
			int x, y;

			Point pt = control.LocationHint;
			x = pt.X;
			if( x < 0 ) {
				x = mSizeHint.Width+x;
			}
			y = control.LocationHint.Y;
			if( y < 0 ) {
				y = mSizeHint.Height+y;
			}

			Point ploc = new Point(
					x+control.MarginLeft+mOffsetLeft,
					y+control.MarginTop+ScrollOffset+mOffsetTop );
			((Control)control).Location = ploc;

			Size size = control.SizeHint;
			Size realSize = new Size(
					size.Width-control.MarginLeft-control.MarginRight,
					control.SizeHint.Height-control.MarginTop-control.MarginBottom );

			Size pSize = ((Control)control).Size;

			if( realSize.Height > 0 && realSize.Width > 0 ) {
				((Control)control).Size = realSize;
				// An unchanged Size does not resize a nested panel, so that panel would not lay
				// itself out from this step. DoLayout is called directly so its own children still
				// follow their current hints.
				if( pSize == realSize ) {
					AutoLayoutPanel apan = control as AutoLayoutPanel;
					if( apan != null ) {
						apan.DoLayout();
					}
				}
			}

			// AlreadyPlaced keeps the grid pass from placing this child a second time in the same
			// layout.
			control.SetFlag( AutoLayoutControlFlags.AlreadyPlaced );

			FillInGrid( control, x, y );
		}

		/// <summary>
		/// Shrinks the free span by the child's extent along the axis. A leading child moves the
		/// front to just past its end: y 0 with a height of 24 leaves the span starting at 24. A
		/// trailing child moves the back to just before its start: x 350 leaves the span ending at
		/// 349.
		/// </summary>
		private void FillInGrid( IAutoLayoutControl control, int gridX, int gridY )
		{
			int next = gridX + control.SizeHint.Width;
			int down = gridY + control.SizeHint.Height;

			// A child anchored to neither end along the axis takes the span from the end that its
			// own location counts from: the start, or the far end when it is negative.
			if( mStyle == AutoLayoutPanelStyle.Column ) {
				bool fromTop = control.TestFlag( AutoLayoutControlFlags.AnchorTop )
						|| (!control.TestFlag( AutoLayoutControlFlags.AnchorBottom ) && control.LocationHintY >= 0);
				if( fromTop ) {
					SetOccupied( down-1, fromTop );
				}
				else {
					SetOccupied( gridY, fromTop );
				}
			}
			else {
				bool fromLeft = control.TestFlag( AutoLayoutControlFlags.AnchorLeft )
						|| (!control.TestFlag( AutoLayoutControlFlags.AnchorRight ) && control.LocationHintX >= 0);
				if( fromLeft ) {
					SetOccupied( next-1, fromLeft );
				}
				else {
					SetOccupied( gridX, fromLeft );
				}
			}
		}

		/// <summary>
		/// True when index lies outside the free span, that is, where a leading or trailing child
		/// has already taken it.
		/// </summary>
		private bool Occupied( int index )
		{
			return mTopControlLoc > index || mBottomControlLoc < index;
		}

		/// <summary>
		/// fromTop moves the front of the span to index+1; otherwise the back moves to index-1.
		/// </summary>
		private void SetOccupied( int index, bool fromTop )
		{
			if( fromTop ) {
				mTopControlLoc = index+1;
			}
			else {
				mBottomControlLoc = index-1;
			}
		}

		/// <summary>
		/// Walks up through parents that are AutoLayoutPanels, starting with gc itself, and returns
		/// the first that is scrollable. It returns null when the chain of panel parents ends
		/// without one. Mouse handling uses it to find the panel that a drag should scroll.
		/// </summary>
		private static AutoLayoutPanel GetTopMostGrid( AutoLayoutPanel gc )
		{
			if( gc.Scrollable ) {
				return gc;
			}
			else if( gc.Parent is AutoLayoutPanel ) {
				return GetTopMostGrid( (AutoLayoutPanel)gc.Parent );
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// The ForwardMouse* methods let other code forward mouse events into this panel, so that
		/// drag-scrolling keeps working when the pointer is over a child.
		/// </summary>
		internal void ForwardMouseDown( MouseEventArgs mea )
		{
			this.OnMouseDown( mea );
		}

		protected override void OnMouseDown( MouseEventArgs mea )
		{
			base.OnMouseDown( mea );

			// A press in a non-scrolling panel inside a scrollable one is converted, through
			// screen coordinates, into the scrolling panel's client coordinates and handled there,
			// so pressing inside nested panels scrolls the outer one.
			mScollingGrid = GetTopMostGrid( this );
			if( mScollingGrid == null ) {
				return;
			}
			if( mScollingGrid != this ) {
				Point pt = PointToScreen( new Point( mea.X, mea.Y ) );
				Point npt = mScollingGrid.PointToClient( pt );
				MouseEventArgs nea = new MouseEventArgs( mea.Button, mea.Clicks, npt.X, npt.Y, mea.Delta );
				mScollingGrid.OnMouseDown( nea );
				return;
			}

			// Records the press Y and the scroll offset at that moment. Capture keeps move and up
			// events coming to this panel after the pointer leaves it.
			mDragging = true;
			mDragBaseY = mea.Y;
			mAutoScollY = ScrollOffset;
			Capture = true;
		}

		internal void ForwardMouseUp( MouseEventArgs mea )
		{
			OnMouseUp( mea );
		}

		protected override void OnMouseUp( MouseEventArgs mea )
		{
			base.OnMouseUp( mea );

			// Ends any drag and releases capture, whether or not this panel started one.
			Capture = false;
			mDragging = false;
		}

		internal void ForwardMouseMove( MouseEventArgs mea )
		{
			OnMouseMove( mea );
		}

		/// <summary>
		/// The top of the content counts as visible when the first child in Controls is at or below
		/// y 0; an empty panel counts as visible.
		/// </summary>
		private bool FirstControlVisible()
		{
			if( Controls.Count == 0 ) {
				return true;
			}
			Control ctrl = Controls[0];
			return ctrl.Location.Y >= 0;
		}

		/// <summary>
		/// The bottom counts as visible when the last child in Controls ends at least 5 pixels
		/// above the bottom of c. When it does and c sits in a scrollable AutoLayoutPanel, that
		/// parent must also show its last child, so the check repeats one level up.
		/// </summary>
		private static bool LastControlVisible( Control c )
		{
			if( c.Controls.Count == 0 ) {
				return true;
			}
			Control ctrl = c.Controls[c.Controls.Count-1];
			bool visible = ctrl.Location.Y+ctrl.Size.Height <= c.Size.Height-5;
			if( !visible ) {
				return false;
			}
			else {
				AutoLayoutPanel apanel = c.Parent as AutoLayoutPanel;
				if( apanel != null && apanel.Scrollable ) {
					return LastControlVisible( apanel );
				}
				return visible;
			}
		}

		/// <summary>
		/// The new offset is the offset at press time plus how far the pointer has moved since.
		/// Pressed at y 100 with offset 0, a move to y 80 asks for -20, which moves the content up.
		/// A negative change is refused while the bottom is already visible, and a positive one
		/// while the top is. Update repaints at once instead of waiting for queued paint messages.
		/// </summary>
		protected override void OnMouseMove( MouseEventArgs mea )
		{
			base.OnMouseMove( mea );

			if( mDragging ) {
				int scrollOffset = mDragBaseY - mea.Y;
				int nscroll = mAutoScollY-scrollOffset;

				int oScroll = nscroll-ScrollOffset;
				if( oScroll < 0 && LastControlVisible( this ) ) {
					return;
				}
				if( oScroll > 0 && FirstControlVisible() ) {
					return;
				}

				// PlaceControl adds ScrollOffset to every child's Y, so the new value takes effect
				// through PerformLayout.
				ScrollOffset = nscroll;
				PerformLayout();
				Update();
			}
		}

		internal void ForwardMouseEnter( System.EventArgs ea )
		{
			OnMouseEnter( ea );
		}

		/// <summary>
		/// Entering a nested panel is handed to its scrolling panel. The pan cursor is shown only
		/// on a scrollable panel with children whose content runs past the top or the bottom.
		/// </summary>
		protected override void OnMouseEnter( System.EventArgs ea )
		{
			base.OnMouseEnter( ea );

			AutoLayoutPanel apan = GetTopMostGrid( this );
			if( apan == null ) {
				return;
			}
			if( apan != this ) {
				apan.OnMouseEnter( ea );
				return;
			}

			if( !mScollable ) {
				return;
			}
			if( Controls.Count == 0 || (FirstControlVisible() && LastControlVisible( this )) ) {
				return;
			}

			Cursor = msPanCursor;
		}

		internal void ForwardMouseLeave( System.EventArgs ea )
		{
			OnMouseLeave( ea );
		}

		protected override void OnMouseLeave( System.EventArgs ea )
		{
			base.OnMouseLeave( ea );

			AutoLayoutPanel apan = GetTopMostGrid( this );
			if( apan == null ) {
				Cursor = Cursors.Default;
				return;
			}
			if( apan != this ) {
				apan.OnMouseEnter( ea );
				return;
			}

			Cursor = Cursors.Default;
		}

		/// <summary>
		/// The title copies the panel's Text at this moment. It is added anchored left, right and
		/// top at the rollup title height.
		/// </summary>
		private void AddRollupButton()
		{
			mRollupButton = new RollupTitle();
			mRollupButton.Text = Text;
			AddControlLeftRightTop( mRollupButton, UIInfo.RollupTitleHeight );
		}

		private void SizeRollupButton()
		{
			if( mRollupButton == null ) {
				return;
			}
			mRollupButton.Size = new Size( Width-6, 10 );
		}

		/// <summary>
		/// Fades the background from UIBackground toward LightBorderColor in steps of 0.1. The
		/// first step comes after 100 ms, and later steps every 30 ms.
		/// </summary>
		public void FadeUp()
		{
			if( mFader == null ) {
				mFader = new Fader( this );
			}
			mFader.StartFade( 0.1f, 100 );
		}

		/// <summary>
		/// Fades back toward UIBackground, with the first step after 30 ms. Either call made while
		/// a fade runs turns that fade around from its current shade.
		/// </summary>
		public void FadeDown()
		{
			if( mFader == null ) {
				mFader = new Fader( this );
			}
			mFader.StartFade( -0.1f, 30 );
		}

		/// <summary>
		/// Drives the background fade with a Windows Forms timer, whose ticks run on the UI thread.
		/// mFadePercent runs from 0, meaning UIBackground, to 1, meaning LightBorderColor.
		/// </summary>
		class Fader
		{
			private Timer mFadeTimer;
			private float mFadeIncr = 0.01f;
			private float mFadePercent;
			private AutoLayoutPanel mPanel;

			public Fader( AutoLayoutPanel panel )
			{
				mPanel = panel;
			}

			/// <summary>
			/// A fade ends once the percentage leaves 0..1. The timer stops, and the panel's fader
			/// reference is cleared so the next fade builds a new Fader. A fade that ended below 0
			/// also resets BackColor, so the panel goes back to its default background.
			/// </summary>
			private bool DoneFading()
			{
				if( mFadeTimer == null ) {
					return true;
				}
				if( mFadePercent > 1.0f || mFadePercent < 0.0f ) {
					if( mFadePercent < 0.0f ) {
						mPanel.ResetBackColor();
					}
					mFadeTimer.Stop();
					mFadeTimer = null;
					mPanel.mFader = null;
					return true;
				}
				return false;
			}

			/// <summary>
			/// A new fade starts at the end it moves away from: 0 when incr is positive, 1 when it
			/// is negative. If a fade is already running, the percentage is clamped into 0..1 and
			/// only the direction changes, so the color turns around from where it is.
			/// </summary>
			public void StartFade( float incr, int startDelay )
			{
				if( mFadeTimer == null ) {
					mFadeTimer = new Timer();
					mFadeTimer.Interval = startDelay;
					mFadeTimer.Tick += new System.EventHandler( FadeTick );

					mFadeIncr = incr;
					mFadePercent = incr < 0.0f ? 1.0f : 0.0f;

					mFadeTimer.Start();
				}
				else {
					if( mFadePercent < 0.0f ) {
						mFadePercent = 0.0f;
					}
					if( mFadePercent > 1.0f ) {
						mFadePercent = 1.0f;
					}
					mFadeIncr = incr;
				}
			}

			/// <summary>
			/// After the first tick the interval drops to the 30 ms step. The color is a linear
			/// blend on each channel: with percent 0.5, channel values 200 and 100 give 150. The
			/// percentage advances after the color is set, so the starting value is drawn on the
			/// first tick.
			/// </summary>
			private void FadeTick( System.Object sender, System.EventArgs ea )
			{
				if( DoneFading() ) {
					return;
				}

				mFadeTimer.Interval = 30;

				System.Drawing.Color b1 = UIColorManager.GetColor( "UIBackground" );
				System.Drawing.Color b2 = UIColorManager.GetColor( "LightBorderColor" );
				System.Drawing.Color f = System.Drawing.Color.FromArgb( (int)(b1.R + mFadePercent*(b2.R-b1.R)),
									 (int)(b1.G + mFadePercent*(b2.G-b1.G)),
									 (int)(b1.B + mFadePercent*(b2.B-b1.B)) );

				mPanel.BackColor = f;

				mFadePercent += mFadeIncr;
			}
		}

		/// <summary>
		/// Null unless a fade is running; the Fader clears it when its fade ends.
		/// </summary>
		private Fader mFader;

		/// <summary>
		/// Flat title button for a rollup panel; clicking it collapses or restores the panel that
		/// holds it.
		/// </summary>
		class RollupTitle : PushButton
		{
			public RollupTitle()
			{
				RollupTitle = true;
				BackColor = System.Drawing.Color.White;
				ForeColor = System.Drawing.Color.Black;

				MarginTop = 0;
				MarginRight = 0;
				MarginLeft = 0;
				MarginBottom = 0;

				NoBorder = true;
				TabStop = false;
			}

			/// <summary>
			/// Toggles ShowControl on every child of the parent except the first in Controls, so
			/// the title must be the parent's first child to stay visible. Rolling up keeps the
			/// parent's height hint in Tag and sets the hint to 25; rolling down restores it from
			/// Tag. The grandparent panel is laid out again because it is the panel that reads the
			/// parent's height hint.
			/// </summary>
			protected override void OnClick( System.EventArgs args )
			{
				AutoLayoutPanel parent = Parent as AutoLayoutPanel;
				if( parent == null ) {
					return;
				}

				bool first = true;
				foreach( IAutoLayoutControl ctrl in parent.Controls ) {
					if( first == true ) {
						first = false;
					}
					else {
						ctrl.ShowControl = !ctrl.ShowControl;
					}
				}
				RolledUp = !RolledUp;
				if( RolledUp ) {
					Tag = parent.SizeHintHeight;
					parent.SizeHintHeight = 25;
				}
				else {
					parent.SizeHintHeight = (int)Tag;
				}

				AutoLayoutPanel gParent = parent.Parent as AutoLayoutPanel;
				if( gParent != null ) {
					gParent.PerformLayout();
				}
				Invalidate();
			}

			/// <summary>
			/// Paints a vertical gradient between two light grays, a 2 pixel light line near the
			/// top, a 1 pixel dark line on the top edge and a 2 pixel line at the bottom. Each
			/// brush and pen is disposed right after its one use.
			/// </summary>
			protected override void OnPaintBackground( PaintEventArgs pea )
			{
				Color c1 = Color.FromArgb( 225, 225, 225 );
				Color c2 = Color.FromArgb( 245, 245, 245 );
				LinearGradientBrush lgb = new LinearGradientBrush( new Point( 0, 0 ),
								   new Point( 0, Height ),
								   c1, c2 );
				pea.Graphics.FillRectangle( lgb, 0, 0, Width, Height );
				lgb.Dispose();

				Pen p;
				p = new Pen( c2, 2.0f );
				Point p1, p2;
				p1 = new Point( 0, 2 );
				p2 = new Point( Width, 2 );
				pea.Graphics.DrawLine( p, p1, p2 );
				p.Dispose();

				c1 = Color.FromArgb( 113, 113, 113 );
				p = new Pen( c1, 1.0f );
				p1 = new Point( 0, 0 );
				p2 = new Point( Width, 0 );
				pea.Graphics.DrawLine( p, p1, p2 );
				p.Dispose();

				c1 = Color.FromArgb( 190, 190, 190 );
				p = new Pen( c1, 2.0f );
				p1 = new Point( 0, Height-1 );
				p2 = new Point( Width, Height-1 );
				pea.Graphics.DrawLine( p, p1, p2 );
				p.Dispose();
			}
		}

		/// <summary>
		/// Holds this panel's own hints, margins and flags. The IAutoLayoutControl members below
		/// forward to it, and that is how a parent panel lays this panel out.
		/// </summary>
		private AutoLayoutControl mAutoLayoutControl;

		/// <summary>
		/// Insets of the layout area inside the client area. PlaceControl adds left and top to
		/// every child's location, and DoLayout subtracts all four from the client size.
		/// </summary>
		private int mOffsetTop;
		private int mOffsetLeft;
		private int mOffsetBottom;
		private int mOffsetRight;

		private AutoLayoutPanelStyle mStyle;

		/// <summary>
		/// Pointer Y and ScrollOffset when the drag started; OnMouseMove measures movement from
		/// these.
		/// </summary>
		private int mDragBaseY;
		private int mAutoScollY;
		private int mScrollOffset;
		private AutoLayoutPanel mScollingGrid;
		private bool mDragging;
		private bool mScollable;
		private bool mUseRollupTitle;

		/// <summary>
		/// Inclusive bounds of the free span along the layout axis. DoLayout resets them, and
		/// SetOccupied shrinks them as children are placed.
		/// </summary>
		private int mTopControlLoc;
		private int mBottomControlLoc;
		/// <summary>
		/// Size of the layout area from the last DoLayout; this is not the SizeHint property.
		/// </summary>
		private Size mSizeHint = new Size( 0, 0 );

		/// <summary>
		/// Nesting count for FreezePainting; redraw is off while it is above zero.
		/// </summary>
		private int mPaintFrozen;

		public AutoLayoutPanelStyle Style {
			get {
				return mStyle;
			}
		}

		public bool Scrollable {
			get {
				return mScollable;
			}
			set {
				mScollable = value;
			}
		}
		/// <summary>
		/// PlaceControl adds this to every child's Y; a larger value moves the content down.
		/// </summary>
		public int ScrollOffset {
			get {
				return mScrollOffset;
			}
			set {
				mScrollOffset = value;
			}
		}

		/// <summary>
		/// Sums the height hints of shown children, for sizing a panel to its content; hidden
		/// children add nothing. A shown child anchored at both ends of the axis makes it throw
		/// ArgumentException.
		/// </summary>
		public int TotalGridHeight {
			get {
				int height = 0;
				foreach( IAutoLayoutControl ctrl in Controls ) {
					if( ctrl.ShowControl ) {
						if( ctrl.TestFlag( FirstFlag ) && ctrl.TestFlag( LastFlag ) ) {
							throw new ArgumentException( "Can't call TotalGridHeight on a panel with a rubber window" );
						}
						height += ctrl.SizeHintHeight;
					}
				}
				return height;
			}
		}

		/// <summary>
		/// Sets this panel's own height hint, which its parent uses, to the content height plus
		/// bottomMargin. It throws whenever TotalGridHeight does.
		/// </summary>
		public void AutoSetHeight( int bottomMargin )
		{
			SizeHintHeight = TotalGridHeight+bottomMargin;
		}

		public int TotalGridWidth {
			get {
				int width = 0;
				foreach( IAutoLayoutControl ctrl in Controls ) {
					if( ctrl.ShowControl ) {
						if( ctrl.TestFlag( FirstFlag ) && ctrl.TestFlag( LastFlag ) ) {
							throw new ArgumentException( "Can't call TotalGridWidth on a panel with a rubber window" );
						}
						width += ctrl.SizeHintWidth;
					}
				}
				return width;
			}
		}

		/// <summary>
		/// Sets this panel's own width hint to the summed child widths plus leftMargin. It throws
		/// whenever TotalGridWidth does.
		/// </summary>
		public void AutoSetWidth( int leftMargin )
		{
			SizeHintWidth = TotalGridWidth+leftMargin;
		}

		public event System.EventHandler ShowControlChanged;

		/// <summary>
		/// Raises ShowControlChanged with this panel as sender; nothing happens when no handler is
		/// attached.
		/// </summary>
		internal void TriggerShowControlChanged()
		{
			if( ShowControlChanged != null ) {
				ShowControlChanged( this, new System.EventArgs() );
			}
		}

		/// <summary>
		/// Visibility and the hints below live in mAutoLayoutControl; a parent panel reads them
		/// when it lays this panel out.
		/// </summary>
		public bool ShowControl
		{
			get { return mAutoLayoutControl.ShowControl; }
			set { mAutoLayoutControl.ShowControl = value; }
		}

		[Localizable( true )]
		public Point LocationHint
		{
			get { return mAutoLayoutControl.LocationHint; }
			set { mAutoLayoutControl.LocationHint = value; }
		}

		[Localizable( true )]
		public int LocationHintX
		{
			get { return mAutoLayoutControl.LocationHintX; }
			set { mAutoLayoutControl.LocationHintX = value; }
		}

		[Localizable( true )]
		public int LocationHintY
		{
			get { return mAutoLayoutControl.LocationHintY; }
			set { mAutoLayoutControl.LocationHintY = value; }
		}

		[Localizable( true )]
		public Size SizeHint
		{
			get { return mAutoLayoutControl.SizeHint; }
			set { mAutoLayoutControl.SizeHint = value; }
		}

		[Localizable( true )]
		public int SizeHintWidth
		{
			get { return mAutoLayoutControl.SizeHintWidth; }
			set { mAutoLayoutControl.SizeHintWidth = value; }
		}

		[Localizable( true )]
		public int SizeHintHeight
		{
			get { return mAutoLayoutControl.SizeHintHeight; }
			set { mAutoLayoutControl.SizeHintHeight = value; }
		}

		public void SetFlag( AutoLayoutControlFlags flag )
		{
			mAutoLayoutControl.SetFlag( flag );
		}

		public void ClearFlag( AutoLayoutControlFlags flag )
		{
			mAutoLayoutControl.ClearFlag( flag );
		}

		public bool TestFlag( AutoLayoutControlFlags flag )
		{
			return mAutoLayoutControl.TestFlag( flag );
		}

		[Localizable( true )]
		public int MarginLeft
		{
			get { return mAutoLayoutControl.MarginLeft; }
			set { mAutoLayoutControl.MarginLeft = value; }
		}

		[Localizable( true )]
		public int MarginRight
		{
			get { return mAutoLayoutControl.MarginRight; }
			set { mAutoLayoutControl.MarginRight = value; }
		}

		[Localizable( true )]
		public int MarginTop
		{
			get { return mAutoLayoutControl.MarginTop; }
			set { mAutoLayoutControl.MarginTop = value; }
		}

		[Localizable( true )]
		public int MarginBottom
		{
			get { return mAutoLayoutControl.MarginBottom; }
			set { mAutoLayoutControl.MarginBottom = value; }
		}

		/// <summary>
		/// Inset changes take effect at the next layout.
		/// </summary>
		[Localizable( true )]
		public int OffsetTop
		{
			get { return mOffsetTop; }
			set { mOffsetTop = value; }
		}

		[Localizable( true )]
		public int OffsetBottom
		{
			get { return mOffsetBottom; }
			set { mOffsetBottom = value; }
		}

		[Localizable( true )]
		public int OffsetLeft
		{
			get { return mOffsetLeft; }
			set { mOffsetLeft = value; }
		}

		[Localizable( true )]
		public int OffsetRight
		{
			get { return mOffsetRight; }
			set { mOffsetRight = value; }
		}

		/// <summary>
		/// Each assignment of true adds a rollup title. Assigning false only clears the flag and
		/// leaves an existing title in place.
		/// </summary>
		public bool UseRollupTitle
		{
			get {
				return mUseRollupTitle;
			}
			set {
				mUseRollupTitle = value;
				if( mUseRollupTitle ) {
					AddRollupButton();
				}
			}
		}

		private RollupTitle mRollupButton;

		/// <summary>
		/// A freeze counts only when the handle exists and the panel is visible. Otherwise setting
		/// true is ignored, and a later false finds nothing to undo. Freezes nest, so redraw
		/// resumes only once every counted freeze has been released.
		/// </summary>
		public bool FreezePainting
		{
			get {
				return mPaintFrozen > 0;
			}
			set {
				if( value && IsHandleCreated && Visible ) {
					// if never locked, send the WM_SETREDRAW message with false wParam
					if( mPaintFrozen++ == 0 ) {
						Win32.SendMessage( Handle, (uint)Win32.WM_SETREDRAW, 0, 0 );
					}
				}

				if( !value ) {
					if( mPaintFrozen != 0 ) {
						// if last unlock is requested, send the WM_SETREDRAW message with true wParam
						// and invalidate the control with erasing in order to bring it back to repainting
						if( --mPaintFrozen == 0 ) {
							Win32.SendMessage( Handle, (uint)Win32.WM_SETREDRAW, 1, 0 );
							this.Invalidate( true );
						}
					}
				}
			}
		}
	}
}

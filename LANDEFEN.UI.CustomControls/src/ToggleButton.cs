/*
 * A two-state button drawn either as a small check glyph with its text to the right, or, in
 * push-button style, as text inside a beveled frame. Each mouse press flips Checked, which raises
 * CheckChanged through the component Events list and repaints. mPressed moves the text down and
 * right by one pixel while the button is held. Pens, brushes and colors are looked up by name from
 * UIColorManager. A static table maps each grouped button to its group array, so that checking one
 * button unchecks the others; a button's entry is removed when it is disposed.
 */
namespace LANDEFEN.UI.CustomControls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;
	using System.Collections;

	/// <summary>
	/// A two state button with a 3D appearance.<BR>
	/// This button can be used to represent a boolean property or set<BR><BR>
	/// </summary>
	public class ToggleButton : LANDEFEN.UI.CustomControls.V12Control
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Deducted once on each side when the text's bounding box is measured.
		/// </summary>
		private static int msBorderWidth = 1;
		private static int msCheckBoxSize = 8;
		private bool mChecked;
		private bool mPressed;
		private System.Drawing.Color mCheckedColor;
		/// <summary>
		/// Key under which CheckChanged handlers are stored in the component's Events list.
		/// </summary>
		private static readonly object CheckChangedEvent = new object();
		/// <summary>
		/// Shared by all instances: each grouped button maps to the full array of its group, and
		/// its entry is held until that button is disposed.
		/// </summary>
		private static System.Collections.Hashtable msRadioGroups = new System.Collections.Hashtable();
		private bool mPushButtonStyle = false;

		public ToggleButton()
		{
			InitializeComponent();
			InitializeToggleButton();
			GradientBackground = false;
			MarginTop = UIInfo.MarginTop;
			MarginBottom = UIInfo.MarginBottom;
			MarginRight = UIInfo.MarginRight;
			MarginLeft = UIInfo.MarginLeft;
			BackColor = UIColorManager.GetColor( "UIBackground" );
		}

		private void InitializeToggleButton()
		{
			mChecked = false;
			mPressed = false;
			mCheckedColor = UIColorManager.GetColor( "CheckedColor" );
			SetStyle( ControlStyles.ResizeRedraw, true );
		}

		private void ToggleChecked()
		{
			Checked = !Checked;
		}

		/// <summary>
		/// The setter does not repaint; the new style shows at the next paint.
		/// </summary>
		public bool PushButtonStyle
		{
			get { return mPushButtonStyle; }
			set { mPushButtonStyle = value; }
		}

		/// <summary>
		/// Yields 8 only outside push-button style; it is read only on the push-button painting
		/// path, where it is 0.
		/// </summary>
		private int CheckBoxSize
		{
			get
			{
				if ( !mPushButtonStyle ) {
					return ToggleButton.msCheckBoxSize;
				} else {
					return 0;
				}
			}
		}

		/// <summary>
		/// Checks the parent and up to three further ancestors for a ColumnShelfPanel, returning
		/// false at the first null parent; more distant ancestors are not examined.
		/// </summary>
		private bool OnToolShelf()
		{
			if ( Parent is ColumnShelfPanel ) {
				return true;
			}
			if ( null == Parent ) {
				return false;
			}
			if ( Parent.Parent is ColumnShelfPanel ) {
				return true;
			}
			if ( null == Parent.Parent ) {
				return false;
			}
			if ( Parent.Parent.Parent is ColumnShelfPanel ) {
				return true;
			}
			if ( null == Parent.Parent.Parent ) {
				return false;
			}
			if ( Parent.Parent.Parent.Parent is ColumnShelfPanel ) {
				return true;
			}
			return false;
		}

		protected override void OnMouseEnter( System.EventArgs ea )
		{
			base.OnMouseEnter( ea );
			Cursor = Cursors.Default;
		}

		protected override void OnPaint( PaintEventArgs pea )
		{
			pea.Graphics.TextRenderingHint = TextRenderingHint;
			Pen darkPen = UIColorManager.GetPen( "DarkBorderColor" );
			Pen mediumPen = UIColorManager.GetPen( "MediumBorderColor" );
			Pen lightPen = UIColorManager.GetPen( "LightBorderColor" );

			if ( mPushButtonStyle ) {
				pea.Graphics.TextRenderingHint = TextRenderingHint;
				Brush stringBrush = new SolidBrush( ForeColor );
				SizeF stringBoundingBox = new SizeF( Width - 2 * ToggleButton.msBorderWidth - CheckBoxSize, Height - 2 * ToggleButton.msBorderWidth );
				StringFormat format = new StringFormat( StringFormatFlags.NoWrap );
				SizeF stringSize = pea.Graphics.MeasureString( Text, Font, stringBoundingBox, format );
				// Example: Width 100, border 1, CheckBoxSize 0 and text 40 wide give (99)/2 = 49
				// by integer division, minus 20, so x is 29, or 30 while pressed.
				float stringX = ( Width - CheckBoxSize - ToggleButton.msBorderWidth ) / 2 - stringSize.Width / 2 + ( ( mPressed ) ? 1 : 0 );
				if ( OnToolShelf() ) {
					// On a tool shelf the text is left-aligned 5 px in from the edge instead of
					// centered.
					stringX = 5 + ( ( mPressed ) ? 1 : 0 );
				}
				RectangleF stringRect = new RectangleF( stringX, Height / 2 - stringSize.Height / 2 + ( ( mPressed ) ? 1 : 0 ),
					stringSize.Width, stringSize.Height );
				pea.Graphics.DrawString( Text, Font, stringBrush, stringRect, format );
				// Bevel: dark top line, medium left, bottom and right lines, light inner top and
				// right lines.
				pea.Graphics.DrawLine( darkPen, 1, 0, Width - 2, 0 );
				pea.Graphics.DrawLine( mediumPen, 0, 1, 0, Height - 1 );
				pea.Graphics.DrawLine( mediumPen, 0, Height - 1, Width - 1, Height - 1 );
				pea.Graphics.DrawLine( mediumPen, Width - 1, 1, Width - 1, Height - 1 );
				pea.Graphics.DrawLine( lightPen, 1, 1, Width - 2, 1 );
				pea.Graphics.DrawLine( lightPen, Width - 2, 1, Width - 2, Height - 2 );
				pea.Graphics.DrawLine( lightPen, Width - 2 - CheckBoxSize, 1, Width - 2 - CheckBoxSize, Height - 2 );
				base.OnPaint( pea );
				return;
			}
			// Glyph layout, e.g. Height 20: y 5, wid 10, w2 15, wid2 12, so the glyph spans
			// x..x+12 horizontally and rows 5..17.
			int x = 8;
			int y = Height / 4;
			int wid = Height / 2;
			int w2 = y + wid;
			int wid2 = wid + 2;
			if ( Text == "" ) {
				// Without text the glyph is centered, e.g. Width 40 puts x at (40−12)/2 = 14.
				x = ( Width - wid2 ) / 2;
			}
			Brush textBrush = new SolidBrush( ForeColor );
			SizeF boundingBox = new SizeF( Width - 2 * msBorderWidth - wid2 - x, Height - 2 * msBorderWidth );
			StringFormat textFormat = new StringFormat( StringFormatFlags.NoWrap );
			SizeF textSize = pea.Graphics.MeasureString( Text, Font, boundingBox, textFormat );
			// The text starts 4 px right of the glyph.
			float textX = x + wid2 + 4 + ( ( mPressed ) ? 1 : 0 );
			RectangleF textRect = new RectangleF( textX, Height / 2 - textSize.Height / 2 + ( ( mPressed ) ? 1 : 0 ),
				textSize.Width, textSize.Height );
			// Render string
			pea.Graphics.DrawString( Text, Font, textBrush, textRect, textFormat );
			// Render Controls Check Box
			if ( UIColorManager.UseWindowsColors ) {
				ButtonState bstate = ButtonState.Normal;
				if ( Checked ) {
					bstate |= ButtonState.Checked;
				}
				// The native check box is drawn with 2 px more on every side than the custom
				// glyph.
				x -= 2;
				y -= 2;
				wid2 += 4;
				wid += 4;
				ControlPaint.DrawCheckBox( pea.Graphics, x, y, wid2, wid, bstate );
			} else {
				// A new SolidBrush is created for the checked state on every paint; the unchecked
				// brush comes from UIColorManager.
				Brush bstate = ( Checked ) ? new SolidBrush( mCheckedColor ) : UIColorManager.GetBrush( "UncheckedColor" );

				// Render Controls Check Dart
				pea.Graphics.FillRectangle( bstate, x + 1, y + 2, wid2 - 1, w2 - y );
				// Lines 
				// Middle
				pea.Graphics.DrawLine( lightPen, x + 1, w2, x + 1 + 2, w2 + 2 ); // bottom left
				pea.Graphics.DrawLine( lightPen, wid2 - 2 + x - 1, w2 + 2, x + wid2 - 1, w2 ); // bottom right
				pea.Graphics.DrawLine( lightPen, x + 2, w2 + 1, wid2 - 2 + x, w2 + 1 );
				// Inner
				pea.Graphics.DrawLine( mediumPen, x, y + 3, x + 2, y + 1 ); // top left
				pea.Graphics.DrawLine( mediumPen, wid2 - 2 + x, y + 1, x + wid2, y + 3 ); // top right
				pea.Graphics.DrawLine( mediumPen, x + 2, y + 1, wid2 - 2 + x, y + 1 );
				// Outer
				pea.Graphics.DrawLine( darkPen, x + 2, y, wid2 - 2 + x, y );
				pea.Graphics.DrawLine( mediumPen, x + 2, w2 + 2, wid2 - 2 + x, w2 + 2 );
				pea.Graphics.DrawLine( mediumPen, x, y + 2, x, w2 );
				pea.Graphics.DrawLine( mediumPen, x + wid2, y + 2, x + wid2, w2 );
				pea.Graphics.DrawLine( darkPen, x, y + 2, x + 2, y );
				pea.Graphics.DrawLine( mediumPen, x, w2, x + 2, w2 + 2 );
				pea.Graphics.DrawLine( darkPen, wid2 - 2 + x, y, x + wid2, y + 2 ); // top right
				pea.Graphics.DrawLine( mediumPen, wid2 - 2 + x, w2 + 2, x + wid2, w2 );

			}
		}

		/// <summary>
		/// The state flips on press with any button, not on release; Update repaints at once so the
		/// pressed offset is shown right away.
		/// </summary>
		protected override void OnMouseDown( MouseEventArgs mea )
		{
			ToggleChecked();
			mPressed = true;
			Invalidate();
			Update();
			base.OnMouseDown( mea );
		}

		protected override void OnMouseUp( MouseEventArgs mea )
		{
			// Release only removes the pressed offset; the checked state set on press stays.
			mPressed = false;
			Invalidate();
			Update();
			base.OnMouseUp( mea );
		}

		protected virtual void OnCheckedChanged( EventArgs e )
		{
			EventHandler eh = (EventHandler)( Events[ CheckChangedEvent ] );
			if ( eh != null ) {
				eh( this, e );
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing ) {
				if ( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public bool Checked
		{
			get
			{
				return mChecked;
			}
			set
			{
				// Only real changes raise CheckChanged; this also ends the radio-group chain,
				// since unchecking the other buttons reaches their handler with Checked false.
				if ( Checked != value ) {
					mChecked = value;
					OnCheckedChanged( new EventArgs() );
					Invalidate();
				}
			}
		}

		public event EventHandler CheckChanged
		{
			add
			{
				Events.AddHandler( CheckChangedEvent, value );
			}
			remove
			{
				Events.RemoveHandler( CheckChangedEvent, value );
			}
		}

		public System.Drawing.Color CheckedColor
		{
			get { return mCheckedColor; }
			set
			{
				mCheckedColor = value;
				// Update only repaints regions that are already invalid, so the new color may
				// appear only at the next repaint.
				Update();
			}
		}

		// This method takes an array of ToggleButtons and makes it a "radio" group ... 
		// only one can be true at a time
		public static void MakeRadioGroup( ToggleButton[] buts )
		{
			// Calling this again for a button replaces its group in the table but adds another
			// pair of handlers.
			foreach (ToggleButton tb in buts )
			{
				msRadioGroups[ tb ] = buts;
				tb.CheckChanged += new EventHandler( RadioCheckedChanged );
				tb.Disposed += new EventHandler( RadioDispose );
			}
		}

		private static void RadioDispose( object sender, EventArgs args )
		{
			// Only the sender's own entry is removed; other buttons' group arrays still hold it.
			msRadioGroups.Remove( sender );
		}

		private static void RadioCheckedChanged( object sender, EventArgs args )
		{
			ToggleButton tb = (ToggleButton)sender;
			// Only a button becoming checked acts; unchecking never checks another button, so a
			// group can have none checked.
			if (!tb.Checked)
				return;
			ToggleButton[] others = (ToggleButton[])msRadioGroups[ tb ];
			if ( others == null )
				return;
			foreach ( ToggleButton tb2 in others ) {
				if ( tb2 != tb ) {
					// Each uncheck raises that button's CheckChanged, which returns at once
					// because it is not checked.
					tb2.Checked = false;
				}
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}

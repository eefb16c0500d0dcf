/*
 * Owner-draws a Windows Forms menu item with a vertical gradient background, a check glyph,
 * left-aligned text and a right-aligned shortcut. Measuring comes first: each item's measure pass
 * measures every V12MenuItem sibling under the same parent and caches its text and shortcut sizes.
 * It then gives all siblings the widest text and shortcut widths, and gives itself the summed menu
 * height. Drawing reuses those cached parts and sizes, the shared system menu font and a static
 * glyph bitmap built in the static constructor. A caption of exactly "-" is drawn as a separator
 * line instead of text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls {
	public class V12MenuItem : MenuItem {
	
		private const int kSeperatorHeight = 6;
		private const int kMargin = 4;
		private const int kSepMargin = 5;

		/// <summary>
		/// Caption text before the first tab and the shortcut after it, with their sizes;
		/// MeasureText fills them, and mAccelPart stays null when Text has no tab.
		/// </summary>
		private String mTextPart;
		private SizeF mTextSize;
		private String mAccelPart;
		private SizeF mAccelSize;
		/// <summary>
		/// Widest text and shortcut widths among all V12MenuItem siblings, written into every
		/// sibling by SizeParent so all rows share one column layout.
		/// </summary>
		private int mMaxTextWidth;
		private int mMaxAccelWidth;
		/// <summary>
		/// Summed height of the sibling rows, used as the far end of the background gradient.
		/// </summary>
		private int mParentHeight;
		private bool mShowInItalics;

		private static Font msFont;
		private static Bitmap menuGlyphs;

		public V12MenuItem() {
		}

		public V12MenuItem(String text) {
			Text = text;
		}

		public V12MenuItem(String text, EventHandler h)  {
			Text = text;
			this.Click += h;
		}


		public override MenuItem CloneMenu() {
			return new V12MenuItem() { 
				Text = Text,
			};
		}


		protected override void OnMeasureItem(MeasureItemEventArgs e) {
			base.OnMeasureItem (e);
			SizeParent(e);
			if (Text == "-") {
				e.ItemHeight = kSeperatorHeight;
			}
			else {
				// The int cast truncates: text measured 15.6 px high gives a 15 + 4 = 19 px row.
				e.ItemHeight = (int) mTextSize.Height + kMargin;
			}
			// Example: widest text 80 and widest shortcut 40 give 80 + 40 + 4 * 5 = 140 px, the
			// same for every sibling.
			e.ItemWidth = mMaxTextWidth + mMaxAccelWidth + 4 * kSepMargin;
		}

		Font GetMenuItemFont() {
			return msFont;
		}

		Brush MakeGradientBrush(DrawItemEventArgs e) {
			Color start, end;
			start = UIColorManager.GetColor("MenuBackgroundTop");
			end = UIColorManager.GetColor("MenuBackgroundBottom");
			if (mParentHeight == 0) {
				// suboptimal, we have no choice right now,
				// maybe suboptimal is ok anyway; we read use
				// this only to display alerts
				mParentHeight = 300;
			}
			// The gradient runs from y 0 to the summed menu height rather than across this row's
			// bounds, so the colour at a given y depends on where that y falls within the whole
			// menu.
			Point p1 = new Point(e.Bounds.Left, 0);
			Point p2 = new Point(e.Bounds.Left, mParentHeight);
			return new LinearGradientBrush(p1, p2, start, end);
		}
		/// <summary>
		/// Custom-draw the menu item
		/// GDI+
		/// </summary>
		protected override void OnDrawItem(DrawItemEventArgs e) {
			base.OnDrawItem (e);

			if (Text == "-") {
				DrawSeperator(e);
				return;
			}

			Brush b, textBrush;

			DrawItemState state = e.State;

			Brush gradient = null;
			if ((e.State & DrawItemState.Selected) != 0) {
				b = UIColorManager.GetBrush("MenuHighlightBackground");
				textBrush = UIColorManager.GetBrush("MenuHightlightText");
			}
			else {
				// draw gradient gray background
				gradient = MakeGradientBrush(e);
				b = gradient;
				textBrush = UIColorManager.GetBrush("MenuText");
			}
			// Disabled overrides the text brush in both selected and normal states and leaves the
			// background choice unchanged.
			if ((e.State & DrawItemState.Disabled) != 0) {
				textBrush = UIColorManager.GetBrush("MenuTextDisabled");
			}
			e.Graphics.FillRectangle(b, e.Bounds);
			// Only the gradient brush is created in this method, so only it is disposed; the
			// highlight and text brushes come from UIColorManager.
			if (gradient != null) {
				gradient.Dispose();
				gradient = null;
			}
			// now draw menu icon
			if ((e.State & DrawItemState.Checked) != 0) {
				// The check glyph fills a 15 px column at x 2; the caption starts at X + 5 + 10 so
				// it clears that column.
				DrawMenuGlyph(e.Graphics, 2, e.Bounds.Y, 15, e.Bounds.Height, MenuGlyph.Checkmark);
			}


			StringFormat f = new StringFormat(StringFormatFlags.NoWrap);
			f.HotkeyPrefix = HotkeyPrefix.Show;
			
			Font ifont = GetMenuItemFont();
			// Measured with the same NoWrap and hotkey format as MeasureText, then centred
			// vertically: a 20 px row with 15 px text gives an offset of (20 - 15) / 2 + 1 = 3.
			SizeF size = e.Graphics.MeasureString(mTextPart, ifont, 100000, f);

			// now draw text
			e.Graphics.DrawString(mTextPart, ifont, textBrush, e.Bounds.X + kSepMargin + 10, e.Bounds.Y + (e.Bounds.Height - (int) size.Height)/2 + 1, f);
			// The shortcut is right-aligned kSepMargin in from the row's right edge and centred
			// the same way.
			if (mAccelPart != null) {
				 size = e.Graphics.MeasureString(mAccelPart, ifont);
				// now draw text
				e.Graphics.DrawString(mAccelPart, ifont, textBrush, e.Bounds.Right - kSepMargin - size.Width, e.Bounds.Y + (e.Bounds.Height - (int) size.Height)/2 + 1);
			}
		}

		/// <summary>
		/// The only way to get rid of the default rendering is to
		/// draw it ourselves
		/// </summary>
		private void DrawSeperator(DrawItemEventArgs e) {

			Brush gradient = MakeGradientBrush(e);
			e.Graphics.FillRectangle(gradient, e.Bounds);
			
			
			// The separator line crosses the row's vertical middle, inset 5 px on each side.
			int y = e.Bounds.Y + e.Bounds.Height/2;
			int x1 = e.Bounds.X + 5;
			int x2 = e.Bounds.X + e.Bounds.Width - 5;

			Pen pen = UIColorManager.GetPen("MenuSeparator");
			e.Graphics.DrawLine(pen, x1, y, x2, y);

			gradient.Dispose();
		}

		private void SizeParent(MeasureItemEventArgs e) {
			// Every sibling is measured before the totals are taken; items that are not
			// V12MenuItem add neither width nor height.
			foreach (MenuItem item in Parent.MenuItems) {
				V12MenuItem vitem = item as V12MenuItem;
				if (vitem != null) {
					vitem.MeasureText(e);
				}
			}
			int maxTextWidth = 0;
			int maxAccelWidth = 0;
			// The height sum is rebuilt from zero on each call and stored only on this item, so
			// each item computes its own copy in its own measure pass.
			mParentHeight = 0;
			foreach (MenuItem item in Parent.MenuItems) {
				V12MenuItem vitem = item as V12MenuItem;
				if (vitem != null) {
					SizeF textSize = vitem.mTextSize;
					int textWidth = (int) textSize.Width;
					if (vitem.Text == "-") {
						mParentHeight += kSeperatorHeight;
					}
					else {
						mParentHeight += (int) textSize.Height + kMargin;
					}
					SizeF accelSize = vitem.mAccelSize;
					int accelWidth = 0;
					if (vitem.mAccelPart != null) {
						accelWidth = (int) accelSize.Width;
					}
					if (textWidth > maxTextWidth) {
						maxTextWidth = textWidth;
					}
					if (accelWidth > maxAccelWidth) {
						maxAccelWidth = accelWidth;
					}
				}
			}
			foreach (MenuItem item in Parent.MenuItems) {
				V12MenuItem vitem = item as V12MenuItem;
				if (vitem != null) {
					vitem.mMaxTextWidth = maxTextWidth;
					vitem.mMaxAccelWidth = maxAccelWidth;
				}
			}
		}

		private bool MeasureText(MeasureItemEventArgs e) {

			// Parts and sizes are computed on the first call only; later calls return false and
			// keep the cached values.
			if (mTextPart != null) {
				return false;
			}

			// With at most two parts only the first tab splits: "Open\tCtrl+O" gives "Open" and
			// "Ctrl+O", and any later tabs stay in the shortcut.
			string [] parts = this.Text.Split(new char[] { '\t' }, 2);
			mTextPart = parts [0];
			if (parts.Length > 1) {
				mAccelPart = parts [1];
			}

			StringFormat f = new StringFormat(StringFormatFlags.NoWrap);
			f.HotkeyPrefix = HotkeyPrefix.Show;
			Font font = GetMenuItemFont();
			mTextSize = e.Graphics.MeasureString(mTextPart, font, 100000, f);
			if (mAccelPart != null) {
				mAccelSize = e.Graphics.MeasureString(mAccelPart, font);
			}
			return true;
		}

		static V12MenuItem() {
			msFont = SystemInformation.MenuFont;
			MakeMenuGlyphsBitmap();
		}

		public bool ShowInItalics {
			get {
				return mShowInItalics;
			}
			set {
				mShowInItalics = value;
			}
		}

		private static void MakeMenuGlyphsBitmap() {
			if (menuGlyphs != null) {
				menuGlyphs.Dispose();
			}
			// One 16x16 cell per MenuGlyph from Arrow to Bullet, side by side in a 48x16 strip, so
			// Checkmark sits at x 16.
			menuGlyphs = new Bitmap(48, 16);
			using (Graphics g = Graphics.FromImage(menuGlyphs)) {
				g.Clear(Color.White);
				int x = 0;
				for (MenuGlyph glyph = MenuGlyph.Arrow; glyph <= MenuGlyph.Bullet; glyph++) {
					// This method has a bug; if the white is 0xFFFFFF, 
					// then the image does not render properly, but goes
					// through... try again
					ControlPaint.DrawMenuGlyph(g, x, 0, 16, 16, glyph);
					x += 16;
				}
			}
			// White becomes transparent so only the glyph's strokes are drawn.
			menuGlyphs.MakeTransparent(Color.White);
		}

		private static void DrawMenuGlyph(Graphics graphics, int x, int y, int w, int h, MenuGlyph glyph) {
			ImageAttributes ia = new ImageAttributes();
			ColorMap [] mapper = new ColorMap[1];
			mapper[0] = new ColorMap();
			// Black strokes are recoloured to the MenuText colour looked up on each draw.
			mapper[0].OldColor = Color.Black;
			mapper[0].NewColor = UIColorManager.GetColor("MenuText");
			ia.SetRemapTable(mapper);
			Rectangle r = new Rectangle(x, y, w, h);
			graphics.DrawImage(menuGlyphs, r, (int) glyph * 16, 0, 16, 16, GraphicsUnit.Pixel, ia);
		}
		
		/// <summary>
		/// Drops single '&amp;' markers and treats '&amp;&amp;' according to forText: "Save
		/// &amp;&amp; E&amp;xit" gives "Save &amp; Exit" when forText is true and "Save &amp;&amp;
		/// Exit" when false; a trailing lone '&amp;' is dropped.
		/// </summary>
		public static string RemoveAmpersands(string s, bool forText) {
			
			ThrowHelper.CheckArgumentNull(s, "s");
			
			if (s.Length == 0) {
				return s;
			}
			
			string result = string.Empty;
			System.Text.StringBuilder b = new System.Text.StringBuilder();

			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '&') {
					b.Append(s[i]);
				}
				else if (i + 1 < s.Length && s[i + 1] == '&') {
					if (forText) {
						b.Append(s[i]);
					}
					else {
						b.Append(s[i], 2);
					}
					// Skips the second '&' of the pair so it is not read again as a new marker.
					i++;
				}
			}

			return b.ToString();
		}
	}
}

// Stand-in for Windows' Character Map program (charmap.exe) on machines without Windows; not part of the product.
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace LANDEFEN.CharMap
{
	/// <summary>
	/// The characters of a font in a grid: a click on one adds it to the characters to copy, and
	/// Copy puts those on the clipboard.
	/// </summary>
	public class CharMapForm : Form
	{
		private const int kColumns = 20;
		private const int kCell = 24;
		/// <summary>
		/// The grid always shows the fixed range kFirst to kLast whatever the font holds, unlike
		/// Windows' Character Map, which shows the chosen font's characters.
		/// </summary>
		private const int kFirst = 0x21;
		private const int kLast = 0x24F;

		private readonly ComboBox mFonts = new ComboBox();
		private readonly Panel mGrid = new Panel();
		private readonly TextBox mChosen = new TextBox();

		public CharMapForm()
		{
			Text = "Character Map";
			mFonts.DropDownStyle = ComboBoxStyle.DropDownList;
			mFonts.SetBounds(8, 8, kColumns * kCell, 24);
			foreach (FontFamily family in new InstalledFontCollection().Families)
			{
				mFonts.Items.Add(family.Name);
			}
			mFonts.SelectedItem = mFonts.Items.Contains("Arial") ? "Arial" : FontFamily.GenericSansSerif.Name;
			mFonts.SelectedIndexChanged += delegate { mGrid.Invalidate(); };
			int rows = (kLast - kFirst) / kColumns + 1;
			mGrid.SetBounds(8, 40, kColumns * kCell + 18, 12 * kCell);
			mGrid.AutoScroll = true;
			Panel cells = new Panel();
			cells.SetBounds(0, 0, kColumns * kCell + 1, rows * kCell + 1);
			cells.BackColor = Color.White;
			cells.Paint += PaintCells;
			// One click adds the character here; Windows' Character Map only enlarges it, adding
			// it on a double click or Select.
			cells.MouseClick += delegate(object sender, MouseEventArgs e)
			{
				int c = kFirst + e.Y / kCell * kColumns + e.X / kCell;
				if (e.X < kColumns * kCell && c <= kLast)
				{
					mChosen.AppendText(((char)c).ToString());
				}
			};
			mGrid.Controls.Add(cells);
			mChosen.SetBounds(8, 48 + 12 * kCell, kColumns * kCell - 80, 24);
			Button copy = new Button();
			copy.Text = "Copy";
			copy.SetBounds(kColumns * kCell - 64, 46 + 12 * kCell, 72, 26);
			copy.Click += delegate
			{
				if (mChosen.Text.Length > 0)
				{
					Clipboard.SetText(mChosen.Text);
				}
			};
			Controls.AddRange(new Control[] { mFonts, mGrid, mChosen, copy });
			ClientSize = new Size(kColumns * kCell + 34, 82 + 12 * kCell);
		}

		private void PaintCells(object sender, PaintEventArgs e)
		{
			using (Font font = new Font((string)mFonts.SelectedItem ?? FontFamily.GenericSansSerif.Name, 12f, GraphicsUnit.Pixel))
			{
				for (int c = kFirst; c <= kLast; c++)
				{
					int i = c - kFirst;
					Rectangle cell = new Rectangle(i % kColumns * kCell, i / kColumns * kCell, kCell, kCell);
					e.Graphics.DrawRectangle(Pens.Silver, cell);
					TextRenderer.DrawText(e.Graphics, ((char)c).ToString(), font, cell, Color.Black,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
				}
			}
		}

		[STAThread]
		public static void Main()
		{
			Application.Run(new CharMapForm());
		}
	}
}

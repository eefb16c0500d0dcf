using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib.TextPropertyControls
{
	/// <summary>
	/// Lists font names as items whose Tag is the name: the installed TrueType font families, the
	/// SHX fonts in the program's Fonts folder, or both, as FontListType says.
	/// </summary>
	public class FontFamilyComboBox : AComboBox
	{
		#region Data Members.

		/// <summary>
		/// SHX fonts are files of this folder under the program's directory, listed with their
		/// extension (for example "Dim.shx").
		/// </summary>
		private const string kShxFontFolder = "Fonts";
		private const string kShxFontPattern = "*.shx";

		private FontListTypes mFontListType = FontListTypes.None;

		#endregion

		#region Constructors and destructors

		public FontFamilyComboBox()
		{
			FontListType = FontListTypes.All;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Which fonts are listed; setting it refills the list.
		/// </summary>
		public FontListTypes FontListType
		{
			get { return mFontListType; }
			set
			{
				if (mFontListType != value)
				{
					mFontListType = value;
					FillFonts();
				}
			}
		}

		protected override string ToolTip
		{
			get { return StringTable.FontComboBoxToolTip; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// True when the text names a listed font, which is then selected. Otherwise the font is
		/// reported as not available, the text goes back to the last accepted one and false is
		/// returned.
		/// </summary>
		public bool CheckInput()
		{
			foreach (IComboBoxItem item in this)
			{
				if (string.Compare(item.Text, Text, StringComparison.OrdinalIgnoreCase) == 0)
				{
					SelectedIComboBoxItem = item;
					return true;
				}
			}

			ShowMessageBox(StringTable.FontNotAvailableMsg);
			return false;
		}

		private void FillFonts()
		{
			List<string> names = new List<string>();

			if ((mFontListType & FontListTypes.TrueType) != 0)
			{
				using (InstalledFontCollection fonts = new InstalledFontCollection())
				{
					// A family can be reported once per face file (libgdiplus does); it is listed once.
					foreach (FontFamily family in fonts.Families)
					{
						if (!names.Contains(family.Name))
						{
							names.Add(family.Name);
						}
					}
				}
			}

			if ((mFontListType & FontListTypes.SHX) != 0)
			{
				string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, kShxFontFolder);
				if (Directory.Exists(folder))
				{
					foreach (string file in Directory.GetFiles(folder, kShxFontPattern))
					{
						names.Add(Path.GetFileName(file));
					}
				}
			}

			names.Sort(StringComparer.CurrentCultureIgnoreCase);

			BeginUpdate();
			Clear();
			foreach (string name in names)
			{
				Add(new FontComboBoxItem(name));
			}
			EndUpdate();
		}

		#endregion

		#region Overriden methodss

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);

			if (e.Index == -1 || e.Index > Items.Count - 1) return;

			e.DrawBackground();
			e.DrawFocusRectangle();

			IComboBoxItem item = this[e.Index];
			// Hot or selected rows use the back colour brush, as in NumberComboBox.
			if ((e.State & (DrawItemState.HotLight | DrawItemState.Selected)) != 0x00)
			{
				e.Graphics.DrawString(item.Text, e.Font, mBackColorBrush, e.Bounds, mStringFormat);
			}
			else
			{
				e.Graphics.DrawString(item.Text, e.Font, mForeColorBrush, e.Bounds, mStringFormat);
			}
		}

		#endregion

		#region Nested structure

		private class FontComboBoxItem : IComboBoxItem
		{
			private string mName;

			public FontComboBoxItem(string name)
			{
				mName = name;
			}

			public override string ToString()
			{
				return mName;
			}

			#region IComboBoxItem Members

			public string Text
			{
				get { return mName; }
			}

			public object Tag
			{
				get { return mName; }
			}

			#endregion
		}

		#endregion
	}
}

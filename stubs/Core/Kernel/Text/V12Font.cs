// Stand-in for the application core (LANDEFEN.GeomTypes.Text); not part of the product.
using System;
using System.Drawing;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.GeomTypes.Text
{
	/// <summary>
	/// A character's font: a TrueType family or an SHX font file (a name ending in ".shx"),
	/// its style, and its size and width relative to the text entity's own.
	/// </summary>
	public class V12Font
	{
		private string mName = "Arial";
		private V12FontStyle mStyle = V12FontStyle.Regular;
		private float mRelativeScale = 1f;
		private float mRelativeWidth = 1f;

		public static V12Font Copy(V12Font font)
		{
			return (V12Font)font.MemberwiseClone();
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public V12FontStyle Style
		{
			get { return mStyle; }
			set { mStyle = value; }
		}

		/// <summary>The style as a System.Drawing font style.</summary>
		public FontStyle WinStyle
		{
			get
			{
				FontStyle s = FontStyle.Regular;
				if ((mStyle & V12FontStyle.Bold) != 0) s |= FontStyle.Bold;
				if ((mStyle & V12FontStyle.Italic) != 0) s |= FontStyle.Italic;
				if ((mStyle & V12FontStyle.Underline) != 0) s |= FontStyle.Underline;
				return s;
			}
		}

		public bool IsShxFont
		{
			get { return mName != null && mName.EndsWith(".shx", StringComparison.OrdinalIgnoreCase); }
		}

		/// <summary>Size as a factor of the entity's font size.</summary>
		public float RelativeScale
		{
			get { return mRelativeScale; }
			set { mRelativeScale = value; }
		}

		/// <summary>Width as a factor of the entity's width factor.</summary>
		public float RelativeWidth
		{
			get { return mRelativeWidth; }
			set { mRelativeWidth = value; }
		}

		/// <summary>The size in points this font has in the given entity.</summary>
		public float SizeInPoints(TextEntity entity)
		{
			return mRelativeScale * entity.CurrentFontScalar;
		}
	}
}

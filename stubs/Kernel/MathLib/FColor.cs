// Stand-in for the application core (LANDEFEN.MathLib); not part of the product.
using System.Drawing;

namespace LANDEFEN.MathLib
{
	/// <summary>A colour with float channels in 0..1.</summary>
	public class FColor
	{
		public float R, G, B, A;

		public FColor(float r, float g, float b, float a)
		{
			R = r; G = g; B = b; A = a;
		}

		public FColor(Color color) : this(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f) { }

		/// <summary>The colour book and colour name this colour was picked from; never null.</summary>
		public ColorBookInfo ColorBookInfo
		{
			get { return mColorBookInfo; }
		}

		public void SetColorBookInfo(string colorBook, string colorName)
		{
			mColorBookInfo = new ColorBookInfo(colorBook, colorName);
		}

		public void ClearColorBookInfo()
		{
			mColorBookInfo = new ColorBookInfo(null, null);
		}

		public bool ColorBookInfoEquals(FColor other)
		{
			return other != null && mColorBookInfo.ColorBook == other.mColorBookInfo.ColorBook &&
				mColorBookInfo.ColorName == other.mColorBookInfo.ColorName;
		}

		ColorBookInfo mColorBookInfo = new ColorBookInfo(null, null);

		public Color SystemColor
		{
			get { return Color.FromArgb(ToByte(A), ToByte(R), ToByte(G), ToByte(B)); }
		}

		static int ToByte(float v)
		{
			int i = (int)System.Math.Round(v * 255f);
			return i < 0 ? 0 : (i > 255 ? 255 : i);
		}
	}
}

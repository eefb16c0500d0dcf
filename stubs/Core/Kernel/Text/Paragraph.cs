// Stand-in for the application core (LANDEFEN.GeomTypes.Text); not part of the product.
using System.Collections;
using System.Collections.Generic;

namespace LANDEFEN.GeomTypes.Text
{
	/// <summary>
	/// A paragraph: its characters, and a closing paragraph mark that keeps the formatting at
	/// its end. Index Count (one past the last character) gives the paragraph mark, so an
	/// empty paragraph still has a character 0 to read formatting from.
	/// </summary>
	public class Paragraph : IEnumerable<Char>
	{
		/// <summary>Line spacing as a factor of the font size.</summary>
		public const float DefaultLeading = 1f;

		private readonly List<Char> mChars = new List<Char>();
		private readonly Char mParagraphMark;
		private JustificationType mJustification = JustificationType.DefaultJustification;
		private float mLeading = DefaultLeading;

		public Paragraph(Char paragraphMark)
		{
			mParagraphMark = paragraphMark;
		}

		/// <summary>The character at index, or the paragraph mark for an index at or past the end.</summary>
		public Char this[int index]
		{
			get { return index < mChars.Count ? mChars[index] : mParagraphMark; }
		}

		/// <summary>The number of characters, not counting the paragraph mark.</summary>
		public int Count
		{
			get { return mChars.Count; }
		}

		public int CharCount
		{
			get { return mChars.Count; }
		}

		public JustificationType Justification
		{
			get { return mJustification; }
			set { mJustification = value; }
		}

		public float Leading
		{
			get { return mLeading; }
			set { mLeading = value; }
		}

		public void Add(Char chr)
		{
			mChars.Add(chr);
		}

		public void Insert(int index, Char chr)
		{
			mChars.Insert(index, chr);
		}

		public void RemoveAt(int index)
		{
			mChars.RemoveAt(index);
		}

		/// <summary>A paragraph with the same mark, formatting and characters, for undo.</summary>
		internal Paragraph Copy()
		{
			Paragraph p = new Paragraph(mParagraphMark);
			p.mChars.AddRange(mChars);
			p.mJustification = mJustification;
			p.mLeading = mLeading;
			return p;
		}

		public IEnumerator<Char> GetEnumerator()
		{
			return mChars.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return mChars.GetEnumerator();
		}
	}
}

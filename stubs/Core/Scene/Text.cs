// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph text entities and geometry); not part of the product.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using LANDEFEN.CoreApi;
using LANDEFEN.GeomTypes.Text;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>
	/// Holds an object's geometry for display; its dependents hear when geometry is put in
	/// (AddItemMessage).
	/// </summary>
	public class GeometryContainer : ADependencyNode
	{
		private object mGeometry;

		/// <summary>Puts the geometry in (the flags are the display channels' dirty marks).</summary>
		public void SetChannels(object geometry, bool boundsDirty, bool displayDirty)
		{
			mGeometry = geometry;
			NotifyDependents(new ENNotifyPackage(ENNotifyPackage.AddItemMessage, this, null, this));
		}

		internal object Geometry
		{
			get { return mGeometry; }
		}
	}

	/// <summary>The geometry of a text entity: its text and formatting.</summary>
	public abstract class ATextObject
	{
		private readonly TextChannel mTextChannel;

		protected ATextObject(TextChannel textChannel)
		{
			mTextChannel = textChannel;
		}

		public TextChannel TextChannel
		{
			get { return mTextChannel; }
		}
	}

	/// <summary>Plain formatted text: one paragraph per line, every character in one font and colour.</summary>
	public class TextObject : ATextObject
	{
		public TextObject(string text, V12Font font, TextColor color, JustificationType justification)
			: base(new TextChannel())
		{
			foreach (string line in text.Split('\n'))
			{
				Paragraph paragraph = new Paragraph(new Char('\n', V12Font.Copy(font), color));
				paragraph.Justification = justification;
				foreach (char c in line)
				{
					paragraph.Add(new Char(c, V12Font.Copy(font), color));
				}
				TextChannel.Add(paragraph);
			}
		}
	}

	/// <summary>
	/// A text entity: the entity-wide text settings, and its text object as geometry. The settings
	/// that belong to characters and paragraphs (font, colour, tracking, justification, leading) are
	/// put on every one of them, or while the text is edited on the selected ones. Its lines go
	/// down from the justification point, a line of the text's height (the font size in points)
	/// per paragraph, each character in a box half as wide as high (times the width factor); a
	/// line starts at the point, is centred on it or ends at it by its paragraph's justification.
	/// </summary>
	public class TextEntity : Entity
	{
		/// <summary>The glyphs' em size as a part of the line height.</summary>
		internal const float kEmPerLine = 0.75f;

		/// <summary>The em size glyph outlines are made at before they are scaled to the text.</summary>
		private const float kOutlineEm = 100f;

		private readonly GeometryContainer mGeometryContainer = new GeometryContainer();
		private bool mEditing;
		private float mFontScalar = 1f;
		private float mWidthFactor = 1f;
		private float mLineWeight;
		private Point3 mJustificationPoint;

		public TextEntity(ATextObject text)
		{
			mGeometryContainer.SetChannels(text, true, true);
			if (text != null)
			{
				text.TextChannel.ChannelChangeEvent += delegate { Changed(Notification.kOnFieldChanged); };
			}
		}

		public GeometryContainer GeometryContainer
		{
			get { return mGeometryContainer; }
		}

		/// <summary>The text object (an ATextObject).</summary>
		public object GetGeometry()
		{
			return mGeometryContainer.Geometry;
		}

		/// <summary>True while the text is edited: its channel's selection is what changes.</summary>
		public bool Editing
		{
			get { return mEditing; }
			set { mEditing = value; }
		}

		/// <summary>The size the fonts' relative scales are multiplied by.</summary>
		public float CurrentFontScalar
		{
			get { return mFontScalar; }
		}

		/// <summary>The width the fonts' relative widths are multiplied by.</summary>
		public float CurrentWidthFactor
		{
			get { return mWidthFactor; }
		}

		public float LineWeightInPoints
		{
			get { return mLineWeight; }
		}

		public Point3 GetJustificationPoint()
		{
			return mJustificationPoint;
		}

		public void SetJustificationPoint(Point3 point)
		{
			Point3 old = mJustificationPoint;
			mJustificationPoint = point;
			SceneUndo.Record(delegate { SetJustificationPoint(old); }, delegate { SetJustificationPoint(point); });
			Changed(Notification.kOnFieldChanged);
		}

		public void SetFontSize(float size)
		{
			float old = mFontScalar;
			mFontScalar = size;
			Record(delegate { SetFontSize(old); }, delegate { SetFontSize(size); });
		}

		public void SetFontWidthRatio(float ratio)
		{
			float old = mWidthFactor;
			mWidthFactor = ratio;
			Record(delegate { SetFontWidthRatio(old); }, delegate { SetFontWidthRatio(ratio); });
		}

		public void SetLineWeight(float lineWeight)
		{
			float old = mLineWeight;
			mLineWeight = lineWeight;
			Record(delegate { SetLineWeight(old); }, delegate { SetLineWeight(lineWeight); });
		}

		public void SetTracking(float tracking)
		{
			ChangeChars(delegate(Char c) { c.Tracking = tracking; });
		}

		public void SetLeading(float leading)
		{
			ChangeParagraphs(delegate(Paragraph p) { p.Leading = leading; });
		}

		public void SetColor(TextColor color)
		{
			ChangeChars(delegate(Char c) { c.Color = color; });
		}

		public void SetFontFamily(string family)
		{
			ChangeChars(delegate(Char c) { c.Font = V12Font.Copy(c.Font); c.Font.Name = family; });
		}

		/// <summary>Turns the style (bold, italic, underline) on or off.</summary>
		public void SetFontStyle(V12FontStyle style, bool set)
		{
			ChangeChars(delegate(Char c)
			{
				c.Font = V12Font.Copy(c.Font);
				c.Font.Style = set ? (c.Font.Style | style) : (c.Font.Style & ~style);
			});
		}

		public void SetJustification(JustificationType justification)
		{
			ChangeParagraphs(delegate(Paragraph p) { p.Justification = justification; });
		}

		/// <summary>The text's channel, or null without text.</summary>
		private TextChannel Channel
		{
			get
			{
				ATextObject text = GetGeometry() as ATextObject;
				return text == null ? null : text.TextChannel;
			}
		}

		/// <summary>
		/// Changes every character (paragraph marks too), or while editing the selected ones,
		/// recording their fonts, colours and tracking for undo.
		/// </summary>
		private void ChangeChars(System.Action<Char> change)
		{
			TextChannel channel = Channel;
			if (channel == null)
			{
				return;
			}
			List<Char> chars = new List<Char>();
			for (int i = 0; i < channel.Count; i++)
			{
				for (int j = 0; j <= channel[i].Count; j++)
				{
					if (!mEditing || Selected(channel, i, j))
					{
						chars.Add(channel[i][j]);
					}
				}
			}
			V12Font[] fonts = chars.ConvertAll(c => c.Font).ToArray();
			TextColor[] colors = chars.ConvertAll(c => c.Color).ToArray();
			float[] trackings = chars.ConvertAll(c => c.Tracking).ToArray();
			chars.ForEach(change);
			Record(delegate
			{
				for (int i = 0; i < chars.Count; i++)
				{
					chars[i].Font = fonts[i];
					chars[i].Color = colors[i];
					chars[i].Tracking = trackings[i];
				}
				Changed(Notification.kOnFieldChanged);
			}, delegate { chars.ForEach(change); Changed(Notification.kOnFieldChanged); });
		}

		/// <summary>
		/// Changes every paragraph, or while editing those the selection touches, recording their
		/// justification and leading for undo.
		/// </summary>
		private void ChangeParagraphs(System.Action<Paragraph> change)
		{
			TextChannel channel = Channel;
			if (channel == null)
			{
				return;
			}
			List<Paragraph> paragraphs = new List<Paragraph>();
			for (int i = 0; i < channel.Count; i++)
			{
				if (!mEditing || (i >= channel.SelectStart.ParagraphIndex && i <= channel.SelectEnd.ParagraphIndex))
				{
					paragraphs.Add(channel[i]);
				}
			}
			JustificationType[] justifications = paragraphs.ConvertAll(p => p.Justification).ToArray();
			float[] leadings = paragraphs.ConvertAll(p => p.Leading).ToArray();
			paragraphs.ForEach(change);
			Record(delegate
			{
				for (int i = 0; i < paragraphs.Count; i++)
				{
					paragraphs[i].Justification = justifications[i];
					paragraphs[i].Leading = leadings[i];
				}
				Changed(Notification.kOnFieldChanged);
			}, delegate { paragraphs.ForEach(change); Changed(Notification.kOnFieldChanged); });
		}

		public override Box3 GetBoundingBox()
		{
			TextChannel channel = Channel;
			if (channel == null)
			{
				return base.GetBoundingBox();
			}
			Box3 box = new Box3();
			for (int i = 0; i < channel.Count; i++)
			{
				box.Add(CharBox(i, 0));
				box.Add(CharBox(i, System.Math.Max(0, channel[i].Count - 1)));
			}
			return box;
		}

		public void SetDirection(bool vertical)
		{
			TextChannel channel = Channel;
			if (channel == null)
			{
				return;
			}
			bool old = channel.VerticalDirection;
			channel.VerticalDirection = vertical;
			Record(delegate { SetDirection(old); }, delegate { SetDirection(vertical); });
		}

		private float LineHeight
		{
			get { return Core.UnitsManager.PointsConverter.ConvertFrom(mFontScalar); }
		}

		private float CharWidth
		{
			get { return LineHeight * mWidthFactor / 2; }
		}

		/// <summary>
		/// The box of the character at index in the paragraph, in the text's own space; the index
		/// of the paragraph's end gives the box just after its last character.
		/// </summary>
		internal Box3 CharBox(int paragraph, int index)
		{
			Paragraph p = Channel[paragraph];
			float width = CharWidth;
			float line = p.Count * width;
			float left = mJustificationPoint.X + index * width -
				(p.Justification == JustificationType.Right ? line : p.Justification == JustificationType.Center ? line / 2 : 0);
			float top = mJustificationPoint.Y - paragraph * LineHeight;
			return new Box3(new Point3(left, top - LineHeight, 0), new Point3(left + width, top, 0));
		}

		/// <summary>The place between characters nearest the point (in the text's own space).</summary>
		public TextPosition PositionAt(Point3 point)
		{
			TextChannel channel = Channel;
			int paragraph = (int)System.Math.Floor((mJustificationPoint.Y - point.Y) / LineHeight);
			paragraph = System.Math.Max(0, System.Math.Min(channel.Count - 1, paragraph));
			int index = (int)System.Math.Round((point.X - CharBox(paragraph, 0).Min.X) / CharWidth);
			return new TextPosition(paragraph, System.Math.Max(0, System.Math.Min(channel[paragraph].Count, index)));
		}

		/// <summary>True when the character at index in the paragraph lies in the channel's selection.</summary>
		internal static bool Selected(TextChannel channel, int paragraph, int index)
		{
			TextPosition start = channel.SelectStart;
			TextPosition end = channel.SelectEnd;
			return (paragraph > start.ParagraphIndex || (paragraph == start.ParagraphIndex && index >= start.CharIndex)) &&
				(paragraph < end.ParagraphIndex || (paragraph == end.ParagraphIndex && index < end.CharIndex));
		}

		/// <summary>
		/// Calls glyphs with each character's text, the character, its box and the box its text
		/// goes in (the same; for a stacked character its upper part goes in the upper half of the
		/// box and its lower part in the lower half).
		/// </summary>
		internal void ForEachGlyphs(System.Action<string, Char, Box3, Box3> glyphs)
		{
			TextChannel channel = Channel;
			for (int i = 0; i < channel.Count; i++)
			{
				for (int j = 0; j < channel[i].Count; j++)
				{
					Char c = channel[i][j];
					Box3 box = CharBox(i, j);
					if (c.StackType == StackType.Normal)
					{
						glyphs(c.Value.ToString(), c, box, box);
						continue;
					}
					StringBuilder text = new StringBuilder();
					foreach (Char part in Char.Convert2Normanl(c))
					{
						text.Append(part.Value);
					}
					string[] parts = text.ToString().Split(c.Value);
					float middle = (box.Min.Y + box.Max.Y) / 2;
					glyphs(parts[0], c, box, new Box3(new Point3(box.Min.X, middle, 0), box.Max));
					glyphs(parts[1], c, box, new Box3(box.Min, new Point3(box.Max.X, middle, 0)));
				}
			}
		}

		/// <summary>
		/// The outlines of the text's glyphs as closed contours in the text's own space, each
		/// glyph in its font and style, centred in its box and stretched by the width factor as the
		/// view draws it.
		/// </summary>
		public List<Point3[]> GetOutlines()
		{
			List<Point3[]> contours = new List<Point3[]>();
			ForEachGlyphs(delegate(string text, Char c, Box3 box, Box3 glyphBox)
			{
				float scale = (glyphBox.Max.Y - glyphBox.Min.Y) * kEmPerLine / kOutlineEm;
				float centre = (box.Min.X + box.Max.X) / 2;
				using (Font font = new Font(c.Font.Name, kOutlineEm, c.Font.WinStyle, GraphicsUnit.Pixel))
				using (StringFormat format = new StringFormat())
				using (GraphicsPath path = new GraphicsPath())
				{
					format.Alignment = StringAlignment.Center;
					path.AddString(text, font.FontFamily, (int)font.Style, kOutlineEm, PointF.Empty, format);
					path.Flatten();
					if (path.PointCount == 0)
					{
						return;
					}
					PointF[] points = path.PathPoints;
					byte[] types = path.PathTypes;
					int first = 0;
					for (int k = 1; k <= points.Length; k++)
					{
						if (k < points.Length && (types[k] & (byte)PathPointType.PathTypeMask) != (byte)PathPointType.Start)
						{
							continue;
						}
						Point3[] contour = new Point3[k - first];
						for (int m = first; m < k; m++)
						{
							contour[m - first] = new Point3(centre + points[m].X * scale * mWidthFactor, glyphBox.Max.Y - points[m].Y * scale, 0);
						}
						contours.Add(contour);
						first = k;
					}
				}
			});
			return contours;
		}

		private void Record(System.Action undo, System.Action redo)
		{
			SceneUndo.Record(undo, redo);
			Changed(Notification.kOnFieldChanged);
		}
	}
}

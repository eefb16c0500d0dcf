// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph text entities and geometry); not part of the product.
using System.Collections.Generic;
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
	/// put on every one of them. Its box starts at the justification point: a line of the text's
	/// height (the font size in points) per paragraph, half as wide as high per character.
	/// </summary>
	public class TextEntity : Entity
	{
		private readonly GeometryContainer mGeometryContainer = new GeometryContainer();
		private bool mEditing;
		private float mFontScalar = 1f;
		private float mWidthFactor = 1f;
		private float mLineWeight;
		private bool mVertical;
		private Point3 mJustificationPoint;

		public TextEntity(ATextObject text)
		{
			mGeometryContainer.SetChannels(text, true, true);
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

		/// <summary>True while the text is being typed in.</summary>
		public bool Editing
		{
			get { return mEditing; }
			internal set { mEditing = value; }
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

		/// <summary>Changes every character (paragraph marks too), recording their fonts, colours and tracking for undo.</summary>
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
					chars.Add(channel[i][j]);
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

		/// <summary>Changes every paragraph, recording their justification and leading for undo.</summary>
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
				paragraphs.Add(channel[i]);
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
			int longest = 1;
			for (int i = 0; i < channel.Count; i++)
			{
				longest = System.Math.Max(longest, channel[i].Count);
			}
			float height = Core.UnitsManager.PointsConverter.ConvertFrom(mFontScalar);
			return new Box3(new Point3(mJustificationPoint.X, mJustificationPoint.Y - height * channel.Count, 0),
				new Point3(mJustificationPoint.X + longest * height * mWidthFactor / 2, mJustificationPoint.Y, 0));
		}

		public void SetDirection(bool vertical)
		{
			bool old = mVertical;
			mVertical = vertical;
			Record(delegate { SetDirection(old); }, delegate { SetDirection(vertical); });
		}

		private void Record(System.Action undo, System.Action redo)
		{
			SceneUndo.Record(undo, redo);
			Changed(Notification.kOnFieldChanged);
		}
	}
}

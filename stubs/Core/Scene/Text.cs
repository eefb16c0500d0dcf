// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph text entities and geometry); not part of the product.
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

	/// <summary>A text entity: the entity-wide text settings, and its text object as geometry.</summary>
	public class TextEntity : Entity
	{
		private readonly GeometryContainer mGeometryContainer = new GeometryContainer();
		private bool mEditing;
		private float mFontScalar = 1f;
		private float mWidthFactor = 1f;
		private float mLineWeight;
		private float mTracking;
		private float mLeading;
		private TextColor mColor;
		private string mFontFamily;
		private V12FontStyle mFontStyle;
		private JustificationType mJustification;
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
			float old = mTracking;
			mTracking = tracking;
			Record(delegate { SetTracking(old); }, delegate { SetTracking(tracking); });
		}

		public void SetLeading(float leading)
		{
			float old = mLeading;
			mLeading = leading;
			Record(delegate { SetLeading(old); }, delegate { SetLeading(leading); });
		}

		public void SetColor(TextColor color)
		{
			TextColor old = mColor;
			mColor = color;
			Record(delegate { SetColor(old); }, delegate { SetColor(color); });
		}

		public void SetFontFamily(string family)
		{
			string old = mFontFamily;
			mFontFamily = family;
			Record(delegate { SetFontFamily(old); }, delegate { SetFontFamily(family); });
		}

		/// <summary>Turns the style (bold, italic, underline) on or off.</summary>
		public void SetFontStyle(V12FontStyle style, bool set)
		{
			V12FontStyle old = mFontStyle;
			mFontStyle = set ? (mFontStyle | style) : (mFontStyle & ~style);
			V12FontStyle now = mFontStyle;
			Record(delegate { mFontStyle = old; Changed(Notification.kOnFieldChanged); }, delegate { mFontStyle = now; Changed(Notification.kOnFieldChanged); });
		}

		public void SetJustification(JustificationType justification)
		{
			JustificationType old = mJustification;
			mJustification = justification;
			Record(delegate { SetJustification(old); }, delegate { SetJustification(justification); });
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

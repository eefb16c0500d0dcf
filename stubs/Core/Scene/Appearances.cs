// Stand-in for the application core (LANDEFEN.CoreApi.Appearances styles); not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.CoreApi.Appearances
{
	/// <summary>A pipeline (stroke, fill, effect) a style can be made of.</summary>
	public interface IPipeline
	{
	}

	/// <summary>One input of a style's pipeline: the proc node plugged in.</summary>
	public class PipelineConnection
	{
		private readonly AProcNode mConnection;
		private readonly bool mForDisplay;

		public PipelineConnection(AProcNode connection, bool forDisplay)
		{
			mConnection = connection;
			mForDisplay = forDisplay;
		}

		/// <summary>The proc node plugged in, or null for an empty input.</summary>
		public AProcNode Connection
		{
			get { return mConnection; }
		}

		/// <summary>True for inputs that only feed the on-screen display.</summary>
		public bool ForDisplay
		{
			get { return mForDisplay; }
		}
	}

	/// <summary>Something with pipeline inputs (a style, or a proc node with pipelines plugged in).</summary>
	public interface IPipelineConnections
	{
		IList<PipelineConnection> Connections { get; }
	}

	/// <summary>What the style search filters look at.</summary>
	public interface IStyleMetadata
	{
		/// <summary>True for styles kept in the document, false for library styles.</summary>
		bool InternalStyle { get; }

		/// <summary>The block the style belongs to, or null for a document style.</summary>
		BlockDefinition StyleBlock { get; }
	}

	/// <summary>A named appearance (strokes, fills, effects) that layers and entities draw with.</summary>
	public interface IAppearanceStyle : IPipelineConnections
	{
		string Name { get; set; }

		/// <summary>The name space style names are kept unique in.</summary>
		int NameSpaceID { get; }

		BlockDefinition StyleBlock { get; }

		/// <summary>True for the block style that draws with the layer the block is inserted on.</summary>
		bool IsByInsertLayerStyle { get; }

		Document Document { get; }

		/// <summary>A copy of the style, put in the collection of the document.</summary>
		IAppearanceStyle DuplicateStyle(Document document, string collectionID);

		/// <summary>The collection the style is kept in, or null.</summary>
		IAppearanceStyleCollection GetStyleCollection();

		/// <summary>True when a layer or an entity of its document draws with it.</summary>
		bool IsStyleUsed();
	}

	public static class AppearanceStyleCollectionIDs
	{
		/// <summary>The document's saved styles (layer styles).</summary>
		public const string DocumentStyles = "DocumentStyles";
		public const string Layers = DocumentStyles;
		public const string kSaved = DocumentStyles;
		public const string Default = DocumentStyles;
		/// <summary>Styles in use that are not saved in the document.</summary>
		public const string UnsavedDocumentStyles = "UnsavedDocumentStyles";
		public const string kUnsaved = UnsavedDocumentStyles;
		public const string Materials = "Materials";
		public const string Strokes = "Strokes";
		public const string StrokeStyle = Strokes;
		public const string StyleStrokes = Strokes;
		public const string AppearanceStyleStrokeCollectionID = Strokes;
		/// <summary>Styles shared from the library, read only.</summary>
		public const string SharedStylesReadOnly = "SharedStylesReadOnly";
	}

	public static class AppearanceChannelIDs
	{
		public const int Transform = 1;
	}

	/// <summary>A style and the layers and entities that draw with it.</summary>
	public class StyleAndObjects
	{
		private readonly IAppearanceStyle mStyle;
		private readonly object[] mObjects;

		internal StyleAndObjects(IAppearanceStyle style, object[] objects)
		{
			mStyle = style;
			mObjects = objects;
		}

		public IAppearanceStyle Style
		{
			get { return mStyle; }
		}

		public object[] Objects
		{
			get { return mObjects; }
		}
	}

	public delegate void AppearanceCollectionChangeHandler(object sender, AppearanceCollectionChangeEventArgs args);

	public class AppearanceCollectionChangeEventArgs : EventArgs
	{
		public enum ChangeType
		{
			AddReason,
			Insertion = AddReason,
			RemoveReason,
			Removal = RemoveReason,
			ClearReason,
			MoveReason,
			/// <summary>Styles of the collection were edited in place.</summary>
			Changed,
		}

		private readonly ChangeType mType;
		private readonly StyleAndObjects[] mStylesAndObjects;

		internal AppearanceCollectionChangeEventArgs(ChangeType type, StyleAndObjects[] stylesAndObjects)
		{
			mType = type;
			mStylesAndObjects = stylesAndObjects;
		}

		public ChangeType Type
		{
			get { return mType; }
		}

		public StyleAndObjects[] StylesAndObjects
		{
			get { return mStylesAndObjects; }
		}
	}

	/// <summary>An ordered set of styles of a document; changes raise Changed.</summary>
	public interface IAppearanceStyleCollection : IEnumerable
	{
		string ID { get; }

		event AppearanceCollectionChangeHandler Changed;

		void Add(IAppearanceStyle style);

		void Remove(IAppearanceStyle style);

		bool Contains(IAppearanceStyle style);

		/// <summary>The style of the name belonging to the block (null: a document style), or null.</summary>
		IAppearanceStyle GetStyleFromName(string name, BlockDefinition block);

		bool IsDefaultStyle(IAppearanceStyle style);
	}

	internal class AppearanceStyleCollection : IAppearanceStyleCollection
	{
		private readonly string mID;
		private readonly Document mDocument;
		internal readonly List<IAppearanceStyle> mStyles = new List<IAppearanceStyle>();
		internal IAppearanceStyle mDefault;

		public event AppearanceCollectionChangeHandler Changed;

		public AppearanceStyleCollection(Document document, string id)
		{
			mDocument = document;
			mID = id;
		}

		public string ID
		{
			get { return mID; }
		}

		public void Add(IAppearanceStyle style)
		{
			if (mStyles.Contains(style))
				return;
			mStyles.Add(style);
			AppearanceStyle s = style as AppearanceStyle;
			if (s != null && s.mCollection == null)
				s.mCollection = this;
			SceneUndo.Record(delegate { Remove(style); }, delegate { Add(style); });
			Raise(AppearanceCollectionChangeEventArgs.ChangeType.AddReason, style);
			mDocument.MarkModified();
		}

		public void Remove(IAppearanceStyle style)
		{
			if (!mStyles.Remove(style))
				return;
			AppearanceStyle s = style as AppearanceStyle;
			if (s != null && s.mCollection == this)
				s.mCollection = null;
			SceneUndo.Record(delegate { Add(style); }, delegate { Remove(style); });
			Raise(AppearanceCollectionChangeEventArgs.ChangeType.RemoveReason, style);
			mDocument.MarkModified();
		}

		/// <summary>Empties the collection (the default style stays) without undo records.</summary>
		internal void Clear()
		{
			foreach (IAppearanceStyle style in mStyles)
			{
				AppearanceStyle s = style as AppearanceStyle;
				if (s != null && s.mCollection == this)
					s.mCollection = null;
			}
			mStyles.Clear();
			mDefault = null;
			if (Changed != null)
				Changed(this, new AppearanceCollectionChangeEventArgs(AppearanceCollectionChangeEventArgs.ChangeType.ClearReason, new StyleAndObjects[0]));
		}

		public bool Contains(IAppearanceStyle style)
		{
			return mStyles.Contains(style);
		}

		public IAppearanceStyle GetStyleFromName(string name, BlockDefinition block)
		{
			foreach (IAppearanceStyle style in mStyles)
			{
				if (style.Name == name && style.StyleBlock == block)
					return style;
			}
			return null;
		}

		public bool IsDefaultStyle(IAppearanceStyle style)
		{
			return style != null && style == mDefault;
		}

		public IEnumerator GetEnumerator()
		{
			return mStyles.ToArray().GetEnumerator();
		}

		internal void Raise(AppearanceCollectionChangeEventArgs.ChangeType type, IAppearanceStyle style)
		{
			if (Changed != null)
			{
				StyleAndObjects[] items = { new StyleAndObjects(style, StyleManager.UsersOf(mDocument, style).ToArray()) };
				Changed(this, new AppearanceCollectionChangeEventArgs(type, items));
			}
		}
	}

	/// <summary>
	/// The stand-in style: a name, its pipeline inputs, the block it belongs to, and one input of
	/// its own, its opacity (0 to 1), which can be animated.
	/// </summary>
	internal class AppearanceStyle : AProcNode, IAppearanceStyle, IStyleMetadata
	{
		private static readonly FloatInSocketDesc msOpacity = new FloatInSocketDesc("Opacity", "Opacity", 1f, 0f, 1f, 0f, 1f, 0.01f, 2, null);

		internal Document mDocument;
		internal AppearanceStyleCollection mCollection;
		internal BlockDefinition mStyleBlock;
		internal bool mIsByInsertLayerStyle;
		internal readonly List<PipelineConnection> mConnections = new List<PipelineConnection>();

		public AppearanceStyle(Document document, string name)
		{
			mDocument = document;
			SetName(name);
			AddInSocket(msOpacity);
		}

		public override string Name
		{
			get { return base.Name; }
			set
			{
				if (base.Name == value)
					return;
				string old = base.Name;
				base.Name = value;
				SceneUndo.Record(delegate { Name = old; }, delegate { Name = value; });
				foreach (AppearanceStyleCollection c in StyleManager.CollectionsOf(mDocument))
				{
					if (c.Contains(this))
						c.Raise(AppearanceCollectionChangeEventArgs.ChangeType.Changed, this);
				}
				if (mDocument != null)
					mDocument.MarkModified();
			}
		}

		public int NameSpaceID
		{
			get { return StyleManager.StyleNameSpaceID; }
		}

		public BlockDefinition StyleBlock
		{
			get { return mStyleBlock; }
		}

		public bool IsByInsertLayerStyle
		{
			get { return mIsByInsertLayerStyle; }
		}

		public Document Document
		{
			get { return mDocument; }
		}

		public bool InternalStyle
		{
			get { return mDocument != null; }
		}

		public IList<PipelineConnection> Connections
		{
			get { return new ReadOnlyCollection<PipelineConnection>(mConnections); }
		}

		public IAppearanceStyle DuplicateStyle(Document document, string collectionID)
		{
			AppearanceStyle copy = new AppearanceStyle(document, Name);
			copy.mConnections.AddRange(mConnections);
			copy.mStyleBlock = document == mDocument ? mStyleBlock : null;
			StyleManager.MakeCollection(document, collectionID).Add(copy);
			return copy;
		}

		public IAppearanceStyleCollection GetStyleCollection()
		{
			return mCollection;
		}

		/// <summary>The name, as lists show the style.</summary>
		public override string ToString()
		{
			return Name;
		}

		public bool IsStyleUsed()
		{
			return StyleManager.UsersOf(mDocument, this).Count > 0;
		}
	}

	/// <summary>Compares styles by what they draw: the name and the pipelines plugged in.</summary>
	internal class StyleEqualityComparer : IEqualityComparer<IAppearanceStyle>
	{
		public bool Equals(IAppearanceStyle x, IAppearanceStyle y)
		{
			if (ReferenceEquals(x, y))
				return true;
			if (x == null || y == null || x.Name != y.Name || x.Connections.Count != y.Connections.Count)
				return false;
			for (int i = 0; i < x.Connections.Count; i++)
			{
				PipelineConnection a = x.Connections[i];
				PipelineConnection b = y.Connections[i];
				if (a.ForDisplay != b.ForDisplay || (a.Connection == null) != (b.Connection == null)
					|| (a.Connection != null && a.Connection.GetType() != b.Connection.GetType()))
					return false;
			}
			return true;
		}

		public int GetHashCode(IAppearanceStyle style)
		{
			return style == null || style.Name == null ? 0 : style.Name.GetHashCode();
		}
	}

	/// <summary>The style collections of the documents.</summary>
	public static class StyleManager
	{
		internal const int LayerNameSpaceID = 1;
		internal const int StyleNameSpaceID = 2;

		/// <summary>Category ids of the proc node classes a style's pipelines are made of.</summary>
		public const string EffectsCategory = "Category.Pipelines.Effects";
		public const string StrokesCategory = "Category.Pipelines.Strokes";
		public const string FillsCategory = "Category.Pipelines.Fills";

		private static readonly IEqualityComparer<IAppearanceStyle> msEqualityComparer = new StyleEqualityComparer();

		public static IEqualityComparer<IAppearanceStyle> EqualityComparer
		{
			get { return msEqualityComparer; }
		}

		/// <summary>The collection of the document with the id, made when missing.</summary>
		public static IAppearanceStyleCollection MakeCollection(Document document, string collectionID)
		{
			if (document == null)
				return null;
			AppearanceStyleCollection collection;
			if (!document.mStyleCollections.TryGetValue(collectionID, out collection))
			{
				collection = new AppearanceStyleCollection(document, collectionID);
				document.mStyleCollections.Add(collectionID, collection);
			}
			return collection;
		}

		/// <summary>Plugs the pipelines into the style in place of the ones it had (recorded for undo).</summary>
		public static void SetConnections(IAppearanceStyle style, IList<PipelineConnection> connections)
		{
			AppearanceStyle s = (AppearanceStyle)style;
			List<PipelineConnection> old = new List<PipelineConnection>(s.mConnections);
			List<PipelineConnection> now = new List<PipelineConnection>(connections);
			s.mConnections.Clear();
			s.mConnections.AddRange(now);
			SceneUndo.Record(delegate { SetConnections(style, old); }, delegate { SetConnections(style, now); });
			if (s.mCollection != null)
				s.mCollection.Raise(AppearanceCollectionChangeEventArgs.ChangeType.Changed, s);
			if (s.mDocument != null)
				s.mDocument.MarkModified();
		}

		/// <summary>The collection of the document with the id, or null.</summary>
		public static IAppearanceStyleCollection FindCollection(Document document, string collectionID)
		{
			if (document == null)
				return null;
			AppearanceStyleCollection collection;
			document.mStyleCollections.TryGetValue(collectionID, out collection);
			return collection;
		}

		/// <summary>The document's default style, made (and saved) when missing.</summary>
		public static IAppearanceStyle GetDefaultStyle(Document document)
		{
			if (document == null)
				return null;
			AppearanceStyleCollection styles = (AppearanceStyleCollection)MakeCollection(document, AppearanceStyleCollectionIDs.DocumentStyles);
			if (styles.mDefault == null)
			{
				AppearanceStyle style = new AppearanceStyle(document, "Default");
				styles.mDefault = style;
				styles.Add(style);
			}
			return styles.mDefault;
		}

		/// <summary>The document styles belonging to the block, with the block's by-insert-layer style when asked.</summary>
		public static IEnumerable GetBlockStyles(BlockDefinition block, bool includeByInsertLayer)
		{
			List<IAppearanceStyle> styles = new List<IAppearanceStyle>();
			Document document = SceneNodes.DocumentOf(block);
			IAppearanceStyleCollection collection = FindCollection(document, AppearanceStyleCollectionIDs.DocumentStyles);
			if (collection != null)
			{
				foreach (IAppearanceStyle style in collection)
				{
					if (style.StyleBlock == block && (includeByInsertLayer || !style.IsByInsertLayerStyle))
						styles.Add(style);
				}
			}
			return styles;
		}

		/// <summary>The block's by-insert-layer style, made (and saved) when missing.</summary>
		public static IAppearanceStyle CreateByInsertLayerStyle(BlockDefinition block, Document document)
		{
			IAppearanceStyleCollection collection = MakeCollection(document, AppearanceStyleCollectionIDs.DocumentStyles);
			foreach (IAppearanceStyle style in collection)
			{
				if (style.IsByInsertLayerStyle && style.StyleBlock == block)
					return style;
			}
			AppearanceStyle byInsertLayer = new AppearanceStyle(document, "ByInsertLayer");
			byInsertLayer.mStyleBlock = block;
			byInsertLayer.mIsByInsertLayerStyle = true;
			collection.Add(byInsertLayer);
			return byInsertLayer;
		}

		internal static IEnumerable<AppearanceStyleCollection> CollectionsOf(Document document)
		{
			if (document == null)
				return new AppearanceStyleCollection[0];
			return new List<AppearanceStyleCollection>(document.mStyleCollections.Values);
		}

		/// <summary>The layers and entities of the document that draw with the style.</summary>
		internal static List<object> UsersOf(Document document, IAppearanceStyle style)
		{
			List<object> users = new List<object>();
			if (document != null)
			{
				ForwardTraverser.Traverse(document, new StyleUserVisitor(style, users));
			}
			return users;
		}

		private class StyleUserVisitor : SceneGraphVisitor
		{
			private readonly IAppearanceStyle mStyle;
			private readonly List<object> mUsers;

			public StyleUserVisitor(IAppearanceStyle style, List<object> users)
			{
				mStyle = style;
				mUsers = users;
			}

			public override TraversalAction PreVisitLayer(Layer layer)
			{
				if (layer.Style == mStyle)
					mUsers.Add(layer);
				return TraversalAction.Continue;
			}

			public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
			{
				if (blockRef.InternalStyle == mStyle)
					mUsers.Add(blockRef);
				return TraversalAction.Skip;
			}

			public override TraversalAction VisitEntity(Entity entity)
			{
				if (entity.InternalStyle == mStyle)
					mUsers.Add(entity);
				return TraversalAction.Continue;
			}
		}
	}

	/// <summary>Visits the pipeline inputs of a style; every input goes on by default.</summary>
	public abstract class AppearanceVisitor
	{
		public virtual TraversalAction PreVisitConnection(IPipelineConnections p, int connection)
		{
			return TraversalAction.Continue;
		}
	}

	/// <summary>Walks the pipeline inputs of a style depth first.</summary>
	public static class AppearanceTraverserForward
	{
		public static void Traverse(IPipelineConnections root, AppearanceVisitor visitor)
		{
			Visit(root, visitor);
		}

		private static bool Visit(IPipelineConnections node, AppearanceVisitor visitor)
		{
			if (node == null)
				return true;
			IList<PipelineConnection> connections = node.Connections;
			for (int i = 0; i < connections.Count; i++)
			{
				TraversalAction action = visitor.PreVisitConnection(node, i);
				if (action == TraversalAction.StopTraversing)
					return false;
				if (action == TraversalAction.Continue && !Visit(connections[i].Connection as IPipelineConnections, visitor))
					return false;
			}
			return true;
		}
	}
}

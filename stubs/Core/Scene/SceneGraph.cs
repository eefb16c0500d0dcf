// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph nodes); not part of the product.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi
{
	/// <summary>An attribute of a layer, layer group or figure changed.</summary>
	public class AttributeNotification : NotificationPackage
	{
		public enum AttributeType
		{
			Name,
			Locked,
			Visibility,
			Packed,
			Style,
		}

		private readonly AttributeType mAttribute;

		internal AttributeNotification(SceneGraph.AttributedNodeContainer container, AttributeType attribute)
			: base(ChangeMessage, container)
		{
			mAttribute = attribute;
		}

		public AttributeType Attribute
		{
			get { return mAttribute; }
		}

		public SceneGraph.AttributedNodeContainer Container
		{
			get { return (SceneGraph.AttributedNodeContainer)Originator; }
		}
	}
}

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>How far an entity's display data is from its current state.</summary>
	public enum RefreshStates
	{
		Clean,
		NotRefreshed,
		DescendantChanged,
		MayNeedNodeState,
		FullRefresh,
	}

	/// <summary>The scale an entity is evaluated at (transform scale); equal scales can share display data.</summary>
	public struct EvalScale : IEquatable<EvalScale>
	{
		private readonly float mScale;

		internal EvalScale(float scale)
		{
			mScale = scale;
		}

		public bool Equals(EvalScale other)
		{
			return mScale == other.mScale;
		}

		public override bool Equals(object obj)
		{
			return obj is EvalScale && Equals((EvalScale)obj);
		}

		public override int GetHashCode()
		{
			return mScale.GetHashCode();
		}

		public static bool operator ==(EvalScale a, EvalScale b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(EvalScale a, EvalScale b)
		{
			return !a.Equals(b);
		}
	}

	/// <summary>Container and document lookups shared by containers and entities.</summary>
	internal static class SceneNodes
	{
		public static ANodeContainer GetContainer(INode node)
		{
			if (node is ANodeContainer)
				return ((ANodeContainer)node).Container;
			if (node is AEntityNode)
				return ((AEntityNode)node).Container;
			return null;
		}

		public static void SetContainer(INode node, ANodeContainer container)
		{
			if (node is ANodeContainer)
				((ANodeContainer)node).mContainer = container;
			else if (node is AEntityNode)
				((AEntityNode)node).mContainer = container;
		}

		public static Document DocumentOf(INode node)
		{
			for (INode n = node; n != null; n = GetContainer(n))
			{
				if (n is Document)
					return (Document)n;
				// The contents of a block definition belong to the document holding the block.
				if (n is BlockDefinition && ((BlockDefinition)n).mDocument != null)
					return ((BlockDefinition)n).mDocument;
			}
			return null;
		}

		/// <summary>
		/// Tells the node's dependents, marks its document modified (and, when nodes came or went,
		/// changed) and has the views drawn again.
		/// </summary>
		public static void Changed(ADependencyNode node, NotificationPackage package)
		{
			node.NotifyDependents(package);
			Document doc = DocumentOf((INode)node);
			if (doc != null)
			{
				doc.MarkModified();
				if (package is ContainerNotification)
					doc.MarkContentsChanged();
				LANDEFEN.AppApi.App.DisplayManager.RequestRedrawViews(LANDEFEN.Display.ADisplayManager.RedrawModeType.Invalidate);
			}
		}

		/// <summary>Calls the action for the node and every container below it (not inside block references).</summary>
		public static void ForEachContainer(INode node, Action<ANodeContainer> action)
		{
			ANodeContainer container = node as ANodeContainer;
			if (container != null)
			{
				action(container);
				foreach (INode child in container.mNodes.ToArray())
				{
					ForEachContainer(child, action);
				}
			}
		}

		/// <summary>Calls the action for every entity under the node (block references count as one).</summary>
		public static void ForEachEntity(INode node, Action<AEntityNode> action)
		{
			if (node is AEntityNode)
			{
				action((AEntityNode)node);
			}
			else if (node is ANodeContainer)
			{
				foreach (INode child in ((ANodeContainer)node).mNodes.ToArray())
				{
					ForEachEntity(child, action);
				}
			}
		}
	}

	/// <summary>A node that holds other nodes in order (document, figure, layer, group, block).</summary>
	public abstract class ANodeContainer : ADependencyNode, INode, IHandleProvider
	{
		internal readonly List<INode> mNodes = new List<INode>();
		internal ANodeContainer mContainer;
		private string mName;
		private Handle mHandle = HandleSource.Next();

		/// <summary>The container holding this one, or null at the top.</summary>
		public ANodeContainer Container
		{
			get { return mContainer; }
		}

		public IList<INode> Nodes
		{
			get { return new ReadOnlyCollection<INode>(mNodes); }
		}

		public virtual string Name
		{
			get { return mName; }
			set
			{
				if (mName == value)
					return;
				string old = mName;
				mName = value;
				SceneUndo.Record(delegate { Name = old; }, delegate { Name = value; });
				OnNameChanged();
			}
		}

		internal virtual void OnNameChanged()
		{
			SceneNodes.Changed(this, new NotificationPackage(NotificationPackage.ChangeMessage, this));
		}

		Handle IHandleProvider.Handle
		{
			get { return mHandle; }
			set { mHandle = value; }
		}

		/// <summary>Appends the node (taking it out of its old container) and returns its index.</summary>
		public int AddItem(INode node)
		{
			return InsertItem(mNodes.Count, node);
		}

		public int IndexOf(INode node)
		{
			return mNodes.IndexOf(node);
		}

		/// <summary>Moves the node at index from to index to; a negative or out-of-range index leaves it.</summary>
		public void ReorderItem(int from, int to)
		{
			if (from == to || from < 0 || to < 0 || from >= mNodes.Count || to >= mNodes.Count)
				return;
			INode node = mNodes[from];
			mNodes.RemoveAt(from);
			mNodes.Insert(to, node);
			SceneUndo.Record(delegate { ReorderItem(to, from); }, delegate { ReorderItem(from, to); });
			SceneNodes.Changed(this, new NotificationPackage(NotificationPackage.StructureMessage, this));
		}

		internal int InsertItem(int index, INode node)
		{
			ANodeContainer old = SceneNodes.GetContainer(node);
			if (old != null)
			{
				old.RemoveItem(node, false);
			}
			if (index > mNodes.Count)
				index = mNodes.Count;
			mNodes.Insert(index, node);
			SceneNodes.SetContainer(node, this);
			SceneUndo.Record(delegate { RemoveItem(node, false); }, delegate { InsertItem(index, node); });
			SceneNodes.Changed(this, new ContainerNotification(this, ContainerNotification.ChangeType.NodeAdded, node));
			// The node's own dependents hear of its new container too (its layer may be another).
			if (node is ADependencyNode)
				((ADependencyNode)node).NotifyDependents(new NotificationPackage(NotificationPackage.ChangeMessage, node));
			return index;
		}

		/// <summary>Takes the node out; release tells the node's own dependents it is gone.</summary>
		internal void RemoveItem(INode node, bool release)
		{
			int index = mNodes.IndexOf(node);
			if (index < 0)
				return;
			mNodes.RemoveAt(index);
			SceneNodes.SetContainer(node, null);
			SceneUndo.Record(delegate { InsertItem(index, node); }, delegate { RemoveItem(node, release); });
			SceneNodes.Changed(this, new ContainerNotification(this, ContainerNotification.ChangeType.NodeRemoved, node));
			if (release && node is ADependencyNode)
			{
				((ADependencyNode)node).NotifyDependents(new NotificationPackage(NotificationPackage.ReleaseMessage, node));
			}
		}
	}

	/// <summary>A container with the lock, visibility and pack attributes (figure, layer group, layer).</summary>
	public abstract class AttributedNodeContainer : ANodeContainer
	{
		private bool mLocked;
		private bool mVisibility = true;
		private bool mPacked;

		public bool Locked
		{
			get { return mLocked; }
			set { SetAttribute(ref mLocked, value, AttributeNotification.AttributeType.Locked, delegate(bool v) { Locked = v; }); }
		}

		public bool Visibility
		{
			get { return mVisibility; }
			set { SetAttribute(ref mVisibility, value, AttributeNotification.AttributeType.Visibility, delegate(bool v) { Visibility = v; }); }
		}

		/// <summary>Packed containers are drawn as batches of their entities.</summary>
		public bool Packed
		{
			get { return mPacked; }
			set { SetAttribute(ref mPacked, value, AttributeNotification.AttributeType.Packed, delegate(bool v) { Packed = v; }); }
		}

		private void SetAttribute(ref bool field, bool value, AttributeNotification.AttributeType type, Action<bool> setter)
		{
			if (field == value)
				return;
			bool old = field;
			field = value;
			SceneUndo.Record(delegate { setter(old); }, delegate { setter(value); });
			SceneNodes.Changed(this, new AttributeNotification(this, type));
		}

		internal override void OnNameChanged()
		{
			SceneNodes.Changed(this, new AttributeNotification(this, AttributeNotification.AttributeType.Name));
		}

		/// <summary>The number of objects drawn when unpacked: every entity below (a block reference counts once).</summary>
		public int GetUnpackedObjectsCount()
		{
			int count = 0;
			SceneNodes.ForEachEntity(this, delegate { count++; });
			return count;
		}
	}

	/// <summary>A figure: a view of part of the drawing placed on the page through its view transform.</summary>
	public class Figure : AttributedNodeContainer
	{
		private readonly ViewTransform mViewTransform;
		private IViewMask mViewMask;

		public Figure()
		{
			mViewTransform = new ViewTransform(this);
		}

		public ViewTransform ViewTransform
		{
			get { return mViewTransform; }
		}

		/// <summary>The mask clipping the whole figure, or null.</summary>
		public IViewMask ViewMask
		{
			get { return mViewMask; }
			set
			{
				if (mViewMask == value)
					return;
				IViewMask old = mViewMask;
				ViewMasks.Swap(ref mViewMask, value);
				SceneUndo.Record(delegate { ViewMask = old; }, delegate { ViewMask = value; });
				SceneNodes.Changed(this, new NotificationPackage(NotificationPackage.ChangeMessage, this));
			}
		}

		/// <summary>The figures holding the entities of the selection, each once, in the order first met.</summary>
		public static IList<Figure> FindFigures(System.Collections.IEnumerable selection)
		{
			List<Figure> figures = new List<Figure>();
			foreach (object item in selection)
			{
				INode node = item as INode;
				Figure figure = node == null ? null : Document.FindFigure(node);
				if (figure != null && !figures.Contains(figure))
				{
					figures.Add(figure);
				}
			}
			return figures;
		}
	}

	/// <summary>A group of layers (or of further groups) inside a figure.</summary>
	public class LayerGroup : AttributedNodeContainer
	{
	}

	/// <summary>A layer: holds entities and gives them its style unless they have their own.</summary>
	public class Layer : AttributedNodeContainer
	{
		private IAppearanceStyle mStyle;
		private bool mAutoLayer;
		private object mCadInfo;

		public Layer()
		{
		}

		public Layer(IAppearanceStyle style)
		{
			mStyle = style;
		}

		public IAppearanceStyle Style
		{
			get { return mStyle; }
		}

		public void SetStyle(IAppearanceStyle style)
		{
			if (mStyle == style)
				return;
			IAppearanceStyle old = mStyle;
			mStyle = style;
			SceneUndo.Record(delegate { SetStyle(old); }, delegate { SetStyle(style); });
			SceneNodes.Changed(this, new AttributeNotification(this, AttributeNotification.AttributeType.Style));
		}

		/// <summary>A layer made (or taken over) for one style when objects are created.</summary>
		public bool AutoLayer
		{
			get { return mAutoLayer; }
			set
			{
				if (mAutoLayer == value)
					return;
				bool old = mAutoLayer;
				mAutoLayer = value;
				SceneUndo.Record(delegate { AutoLayer = old; }, delegate { AutoLayer = value; });
				SceneNodes.Changed(this, new NotificationPackage(NotificationPackage.ChangeMessage, this));
			}
		}

		/// <summary>What a CAD import recorded about the layer it came from (the drawing's file), or null.</summary>
		public object CadInfo
		{
			get { return mCadInfo; }
			set { mCadInfo = value; }
		}

		/// <summary>The name space layer names are kept unique in.</summary>
		public int NameSpaceID
		{
			get { return StyleManager.LayerNameSpaceID; }
		}
	}

	/// <summary>A group of entities handled as one.</summary>
	public class Group : ANodeContainer
	{
	}

	public delegate void BlockMetadataChangedHandler(object sender, BlockMetadataChangedArgs args);

	public class BlockMetadataChangedArgs : EventArgs
	{
		public enum ChangeType
		{
			Name,
			Contents,
		}

		private readonly ChangeType mType;

		internal BlockMetadataChangedArgs(ChangeType type)
		{
			mType = type;
		}

		public ChangeType Type
		{
			get { return mType; }
		}
	}

	/// <summary>Blocks came into a document (a merge) or changed (a rename, a substitution).</summary>
	public class BlocksChangedEventArgs : EventArgs
	{
		public enum ChangeType
		{
			Added,
			Changed,
		}

		private readonly ChangeType mType;
		private readonly ReadOnlyCollection<BlockDefinition> mBlocks;

		internal BlocksChangedEventArgs(ChangeType type, IList<BlockDefinition> blocks)
		{
			mType = type;
			mBlocks = new ReadOnlyCollection<BlockDefinition>(blocks);
		}

		public ChangeType Type
		{
			get { return mType; }
		}

		public ReadOnlyCollection<BlockDefinition> Blocks
		{
			get { return mBlocks; }
		}
	}

	/// <summary>What the block search filters look at.</summary>
	public interface IBlockMetadata
	{
		/// <summary>True for blocks defined in the document, false for blocks from a library.</summary>
		bool InternalBlock { get; }

		string Name { get; }
	}

	/// <summary>A block: entities defined once and placed by block references.</summary>
	public class BlockDefinition : ANodeContainer, IBlockMetadata
	{
		internal Document mDocument;
		internal Guid mID = Guid.NewGuid();
		internal string mDescription;

		public event BlockMetadataChangedHandler MetadataChanged;

		internal override void OnNameChanged()
		{
			base.OnNameChanged();
			if (MetadataChanged != null)
			{
				MetadataChanged(this, new BlockMetadataChangedArgs(BlockMetadataChangedArgs.ChangeType.Name));
			}
			if (mDocument != null)
			{
				mDocument.OnBlocksChanged(BlocksChangedEventArgs.ChangeType.Changed, new BlockDefinition[] { this });
			}
		}

		/// <summary>The ID the block keeps in every drawing it is saved to or merged into.</summary>
		public Guid ID
		{
			get { return mID; }
		}

		/// <summary>What the block shows, in words; null when none was given.</summary>
		public string Description
		{
			get { return mDescription; }
		}

		/// <summary>
		/// Takes the name, description and entities of the other block (which is left empty); the
		/// ID stays, so the references to this block show the other's entities from now on.
		/// </summary>
		internal void Substitute(BlockDefinition other)
		{
			foreach (INode node in mNodes.ToArray())
			{
				RemoveItem(node, true);
			}
			foreach (INode node in other.mNodes.ToArray())
			{
				AddItem(node);
			}
			mDescription = other.mDescription;
			Name = other.Name;
		}

		/// <summary>True when an image is among the block's entities.</summary>
		public bool HasImages
		{
			get
			{
				bool images = false;
				SceneNodes.ForEachEntity(this, delegate(AEntityNode e) { images |= e.IsImage; });
				return images;
			}
		}

		public bool InternalBlock
		{
			get { return mDocument != null; }
		}

		/// <summary>The union of the boxes of the block's entities, each through its transform.</summary>
		internal Box3 GetBoundingBox()
		{
			Box3 box = new Box3();
			foreach (INode node in mNodes)
			{
				AEntityNode entity = node as AEntityNode;
				if (entity != null)
				{
					box.Add(entity.GetBoundingBox() * entity.Transform);
				}
			}
			return box;
		}
	}

	/// <summary>A drawable object of the scene.</summary>
	public abstract class AEntityNode : ADependencyNode, INode, IHandleProvider
	{
		internal ANodeContainer mContainer;
		private string mName;
		private Handle mHandle = HandleSource.Next();
		private Matrix3 mTransform = new Matrix3();
		private IAppearanceStyle mInternalStyle;
		private IViewMask mViewMask;
		private bool mIsClipped;
		private bool mIsDeleted;
		private bool mIsHighlighted;
		internal bool mIsImage;
		private RefreshStates mRefreshState = RefreshStates.Clean;

		public string Name
		{
			get { return mName; }
			set
			{
				if (mName == value)
					return;
				string old = mName;
				mName = value;
				SceneUndo.Record(delegate { Name = old; }, delegate { Name = value; });
				Changed(Notification.kOnFieldChanged);
			}
		}

		/// <summary>The entity as lists of objects show it (the pick handler's node picker): by its name.</summary>
		public override string ToString()
		{
			return mName ?? base.ToString();
		}

		/// <summary>A deleted entity's handle reads as not set (until an undo brings the entity back).</summary>
		Handle IHandleProvider.Handle
		{
			get { return mIsDeleted ? new Handle() : mHandle; }
			set { mHandle = value; }
		}

		/// <summary>The layer or group holding the entity.</summary>
		public ANodeContainer Container
		{
			get { return mContainer; }
		}

		/// <summary>The layer the entity is on (through any groups), or null.</summary>
		public Layer Layer
		{
			get
			{
				for (ANodeContainer c = mContainer; c != null; c = c.Container)
				{
					if (c is Layer)
						return (Layer)c;
				}
				return null;
			}
		}

		/// <summary>Local to figure space.</summary>
		public Matrix3 Transform
		{
			get { return mTransform; }
		}

		public void SetTransform(Matrix3 transform, bool notify)
		{
			Matrix3 old = mTransform;
			mTransform = transform;
			SceneUndo.Record(delegate { SetTransform(old, true); }, delegate { SetTransform(transform, true); });
			if (notify)
			{
				Changed(Notification.kOnFieldChanged);
			}
			else
			{
				Document doc = SceneNodes.DocumentOf(this);
				if (doc != null)
					doc.MarkModified();
			}
		}

		public void ChangeTransform(Matrix3 transform, bool notify)
		{
			SetTransform(transform, notify);
		}

		/// <summary>The entity's extents in its own space.</summary>
		public abstract Box3 GetBoundingBox();

		/// <summary>The style set on the entity itself; null when it draws with its layer's style.</summary>
		public IAppearanceStyle InternalStyle
		{
			get { return mInternalStyle; }
		}

		/// <summary>The style the entity draws with.</summary>
		public IAppearanceStyle Style
		{
			get
			{
				if (mInternalStyle != null)
					return mInternalStyle;
				Layer layer = Layer;
				return layer == null ? null : layer.Style;
			}
		}

		/// <summary>Gives the entity the style; its layer's style makes it draw by layer again.</summary>
		public void SetStyle(IAppearanceStyle style)
		{
			Layer layer = Layer;
			IAppearanceStyle own = (layer != null && layer.Style == style) ? null : style;
			if (own == mInternalStyle)
				return;
			IAppearanceStyle old = mInternalStyle;
			mInternalStyle = own;
			SceneUndo.Record(delegate { mInternalStyle = old; Changed(Notification.kOnFieldChanged); }, delegate { SetStyle(style); });
			Changed(Notification.kOnFieldChanged);
		}

		public IViewMask ViewMask
		{
			get { return mViewMask; }
			set
			{
				if (mViewMask == value)
					return;
				IViewMask old = mViewMask;
				ViewMasks.Swap(ref mViewMask, value);
				SceneUndo.Record(delegate { ViewMask = old; }, delegate { ViewMask = value; });
				Changed(Notification.kOnFieldChanged);
			}
		}

		public bool IsClipped
		{
			get { return mIsClipped; }
			set
			{
				if (mIsClipped == value)
					return;
				bool old = mIsClipped;
				mIsClipped = value;
				SceneUndo.Record(delegate { IsClipped = old; }, delegate { IsClipped = value; });
				Changed(Notification.kOnFieldChanged);
			}
		}

		/// <summary>True once the entity was deleted from its document.</summary>
		public bool IsDeleted
		{
			get { return mIsDeleted; }
		}

		internal void MarkDeleted(bool deleted)
		{
			mIsDeleted = deleted;
			if (deleted)
			{
				mIsHighlighted = false;
			}
		}

		/// <summary>Drawn highlighted (display only; not recorded).</summary>
		public bool IsHighlighted
		{
			get { return mIsHighlighted; }
			set { mIsHighlighted = value; }
		}

		public bool IsImage
		{
			get { return mIsImage; }
		}

		/// <summary>In the selection set of the active UI context.</summary>
		public bool Selected
		{
			get
			{
				AUIContext context = Core.ActiveUIContext;
				SelectionSet selection = context == null ? null : context.SelectionSet as SelectionSet;
				return selection != null && selection.Contains(this);
			}
		}

		public RefreshStates RefreshState
		{
			get { return mRefreshState; }
			set { mRefreshState = value; }
		}

		/// <summary>
		/// The scale the entity is evaluated at: the transform's area scale. styleScale comes back
		/// multiplied by it.
		/// </summary>
		public static EvalScale CalculateScale(Matrix3 transform, float styleScale, out float evaluatedStyleScale)
		{
			float det = transform[0, 0] * transform[1, 1] - transform[0, 1] * transform[1, 0];
			float scale = (float)Math.Sqrt(Math.Abs(det));
			evaluatedStyleScale = styleScale * scale;
			return new EvalScale(scale);
		}

		internal void Changed(int message)
		{
			SceneNodes.Changed(this, new ENNotifyPackage(message, this, null, this));
		}

		/// <summary>Takes over where and how other draws (a packed batch draws its entities so).</summary>
		internal void TakeDrawState(AEntityNode other)
		{
			mContainer = other.mContainer;
			mInternalStyle = other.mInternalStyle;
			mViewMask = other.mViewMask;
			mIsClipped = other.mIsClipped;
			mRefreshState = other.mRefreshState;
		}
	}

	/// <summary>A plain drawable entity (curve, area, image).</summary>
	public class Entity : AEntityNode
	{
		internal Box3 mBounds = new Box3();
		private float mStyleScale = 1f;

		/// <summary>True when a view mask clips the entity.</summary>
		public bool IsMasked
		{
			get { return ViewMask != null; }
		}

		/// <summary>The factor applied to the style's widths for this entity.</summary>
		public float StyleScale
		{
			get { return mStyleScale; }
		}

		public override Box3 GetBoundingBox()
		{
			return new Box3(mBounds.Min, mBounds.Max);
		}
	}

	/// <summary>An entity that places a block.</summary>
	public abstract class BlockEntity : AEntityNode
	{
	}

	/// <summary>A reference to a block definition, placed by its transform.</summary>
	public class BlockRef : BlockEntity
	{
		internal BlockDefinition mBlockDefinition;

		public BlockRef(BlockDefinition definition)
		{
			mBlockDefinition = definition;
		}

		public BlockDefinition BlockDefinition
		{
			get { return mBlockDefinition; }
		}

		/// <summary>The transform the block is placed with.</summary>
		public Matrix3 ActualTransform
		{
			get { return Transform; }
		}

		public void SetActualTransform(Matrix3 transform, bool notify)
		{
			SetTransform(transform, notify);
		}

		public override Box3 GetBoundingBox()
		{
			return mBlockDefinition == null ? new Box3() : mBlockDefinition.GetBoundingBox();
		}
	}

	/// <summary>The view transform of a figure: its scale and position on the page.</summary>
	public class ViewTransform : ADependencyNode
	{
		private readonly Figure mFigure;
		private float mViewportScale = 1f;
		private Vector3 mPosition;

		internal ViewTransform(Figure figure)
		{
			mFigure = figure;
		}

		/// <summary>The drawing scale: figure units per page unit (96 for 1:96).</summary>
		public float ViewportScale
		{
			get { return mViewportScale; }
			set
			{
				if (mViewportScale == value)
					return;
				float old = mViewportScale;
				mViewportScale = value;
				SceneUndo.Record(delegate { ViewportScale = old; }, delegate { ViewportScale = value; });
				Changed();
			}
		}

		/// <summary>Page units per figure unit.</summary>
		public float Scale
		{
			get { return mViewportScale == 0 ? 0 : 1f / mViewportScale; }
		}

		/// <summary>Where the figure's origin sits on the page.</summary>
		public Vector3 Position
		{
			get { return mPosition; }
			set
			{
				Vector3 old = mPosition;
				mPosition = value;
				SceneUndo.Record(delegate { Position = old; }, delegate { Position = value; });
				Changed();
			}
		}

		/// <summary>Figure space to page space: scaled by Scale, then moved to Position.</summary>
		public Matrix4 FigureToPage
		{
			get
			{
				Matrix4 m = new Matrix4();
				float s = Scale;
				m[0, 0] = s;
				m[1, 1] = s;
				m[2, 2] = s;
				m[3, 0] = mPosition.X;
				m[3, 1] = mPosition.Y;
				m[3, 2] = mPosition.Z;
				return m;
			}
		}

		private void Changed()
		{
			NotifyDependents(new ViewTransformNotification(this));
			Document doc = SceneNodes.DocumentOf(mFigure);
			if (doc != null)
				doc.MarkModified();
		}
	}

	/// <summary>A drawing scale as shown to the user, e.g. "1:96".</summary>
	public class ViewportScale
	{
		private readonly float mScale;
		private readonly AUnitsConverter mUnits;

		public ViewportScale(float scale)
			: this(scale, null)
		{
		}

		public ViewportScale(float scale, AUnitsConverter unitsOverride)
		{
			mScale = scale;
			mUnits = unitsOverride;
		}

		public float Scale
		{
			get { return mScale; }
		}

		/// <summary>"1:n", or with a units override "1 unit = n units" in that unit.</summary>
		public string UIValue
		{
			get
			{
				string n = mScale.ToString("0.###", System.Globalization.CultureInfo.CurrentCulture);
				if (mUnits == null)
					return "1:" + n;
				return "1" + mUnits.AbbreviativeName + " = " + n + mUnits.AbbreviativeName;
			}
		}
	}
}

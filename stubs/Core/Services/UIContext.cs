// Stand-in for the application core (LANDEFEN.CoreApi UI contexts and selection); not part of the product.
using System;
using System.Collections;
using System.Collections.Generic;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi
{
	/// <summary>
	/// Kind of editor a UI context belongs to. The drawing's normal editor answers to the names
	/// the UI uses for it (Lite, Drawing, ModelSpace); the block editor to Block and BlockEditor.
	/// </summary>
	public enum UIContextEditorType
	{
		Full,
		Lite,
		Drawing = Lite,
		ModelSpace = Lite,
		Block,
		BlockEditor = Block,
		ThreeDView
	}

	/// <summary>Why the active UI context (or its document) changed.</summary>
	public enum UIContextChangedReason
	{
		None,
		Normal,
		ActiveChanged,
		AfterChangeReason,
		ContainerOpened,
		ContextActivated,
		Created,
		DatasetOpened,
		Delete,
		Destroyed,
		DocumentActivated,
		DocumentChanged,
		EditorTypeChanged,
		EnterContext,
		ExitContext,
		FileOpened,
		LoadCompleted,
		New,
		SelectionSet,
		SetCurrent
	}

	public delegate void UIContextChangedHandler(object source, UIContextChangedEventArgs args);

	public class UIContextChangedEventArgs : EventArgs
	{
		private AUIContext mPreviousUIContext;
		private AUIContext mNewUIContext;
		private Document mPreviousDocument;
		private UIContextChangedReason mReason;

		public UIContextChangedEventArgs(AUIContext previousUIContext, AUIContext newUIContext, Document previousDocument, UIContextChangedReason reason)
		{
			mPreviousUIContext = previousUIContext;
			mNewUIContext = newUIContext;
			mPreviousDocument = previousDocument;
			mReason = reason;
		}

		public AUIContext PreviousUIContext { get { return mPreviousUIContext; } }
		public AUIContext NewUIContext { get { return mNewUIContext; } }
		public Document PreviousDocument { get { return mPreviousDocument; } }
		public UIContextChangedReason Reason { get { return mReason; } }
	}

	/// <summary>Keeps the active UI context and tells listeners when it or its document changes.</summary>
	public class UIContextManager
	{
		private AUIContext mActiveUIContext;

		public event UIContextChangedHandler UIContextChangedEvent;

		public AUIContext ActiveUIContext
		{
			get { return mActiveUIContext; }
		}

		/// <summary>
		/// Makes context the active one (it may be the same context, whose document changed) and
		/// raises UIContextChangedEvent. previousDocument is the document shown before.
		/// </summary>
		public void SetActiveUIContext(AUIContext context, Document previousDocument, UIContextChangedReason reason)
		{
			AUIContext previous = mActiveUIContext;
			mActiveUIContext = context;
			if (UIContextChangedEvent != null)
				UIContextChangedEvent(this, new UIContextChangedEventArgs(previous, context, previousDocument, reason));
		}
	}

	public delegate void DocumentChangedEventHandler(object source, DocumentChangedEventArgs args);

	public class DocumentChangedEventArgs : EventArgs
	{
		private Document mPreviousDocument;

		public DocumentChangedEventArgs(Document previousDocument)
		{
			mPreviousDocument = previousDocument;
		}

		public Document PreviousDocument
		{
			get { return mPreviousDocument; }
		}
	}

	/// <summary>Makes unique names within a name space of a document.</summary>
	public abstract class NameManager
	{
		public abstract string GenerateName(string baseName, object nameSpaceID);
	}

	/// <summary>Creates document objects in a UI context.</summary>
	public abstract class ObjectCreator
	{
		public abstract Layer CreateLayer(IAppearanceStyle style);
	}

	/// <summary>
	/// A view on a document that commands work in: its document, active layer and container,
	/// editor type and selection set. The scene provides the concrete context for its document;
	/// this base holds the selection set, the editor type and the change events.
	/// </summary>
	public abstract class AUIContext
	{
		private SelectionSet mSelectionSet = new SelectionSet();
		private UIContextEditorType mEditorType = UIContextEditorType.Full;

		public event EventHandler ActiveLayerChanged;
		public event DocumentChangedEventHandler DocumentChangedEvent;

		public abstract Document Document { get; }
		public abstract Layer ActiveLayer { get; set; }
		public abstract ANodeContainer ActiveContainer { get; }
		/// <summary>Top node of what this context shows (the document, or the open block).</summary>
		public abstract ANodeContainer RootNode { get; }
		public abstract NameManager NameManager { get; }
		public abstract ObjectCreator ObjectCreator { get; }
		public abstract ViewTransform ActiveViewTransform { get; }
		/// <summary>View transform of the figure holding node.</summary>
		public abstract ViewTransform GetViewTransform(AEntityNode node);

		public ISelectionSet SelectionSet
		{
			get { return mSelectionSet; }
		}

		public UIContextEditorType EditorType
		{
			get { return mEditorType; }
			set { mEditorType = value; }
		}

		/// <summary>For the concrete context: raise after the active layer changed.</summary>
		protected void OnActiveLayerChanged()
		{
			if (ActiveLayerChanged != null)
				ActiveLayerChanged(this, EventArgs.Empty);
		}

		/// <summary>For the concrete context: raise after the document was replaced.</summary>
		protected void OnDocumentChanged(Document previousDocument)
		{
			mSelectionSet.Clear();
			if (DocumentChangedEvent != null)
				DocumentChangedEvent(this, new DocumentChangedEventArgs(previousDocument));
		}
	}

	public enum SceneSelectionChangedMessage
	{
		ADD,
		Changed,
		SelectionCleared,
		SelectionSetCleared
	}

	public class SceneSelectionChangedEventArgs : EventArgs
	{
		private SceneSelectionChangedMessage mMessage;

		public SceneSelectionChangedEventArgs(SceneSelectionChangedMessage message)
		{
			mMessage = message;
		}

		public SceneSelectionChangedMessage Message
		{
			get { return mMessage; }
		}
	}

	public delegate void SelectionChangedHandler(AEntityNode entity, SceneSelectionChangedEventArgs msg);

	/// <summary>The selected entities of a UI context, in selection order.</summary>
	public interface ISelectionSet : IEnumerable
	{
		int Count { get; }
		AEntityNode this[int index] { get; }
		/// <summary>The selected entities in drawing order.</summary>
		IEnumerable DrawOrderAccess { get; }
		event SelectionChangedHandler SelectionChangedEvent;
		void AddEntity(AEntityNode entity);
		void RemoveEntity(AEntityNode entity);
		void Clear();
		void ClearIfNeeded();
		/// <summary>Ends a batch of changes; listeners then update once.</summary>
		void SelectionChangesFinished();
		void AssignStyle(IAppearanceStyle style);
		/// <summary>Bounds of the selected entities; transform, when given, is applied after each entity's own.</summary>
		Box3 GetWorldBoundingBox(Matrix3 transform);
	}

	/// <summary>
	/// Selection set of a UI context. Changes raise SelectionChangedEvent and the
	/// "NodeSelectionChanged" action event.
	/// </summary>
	public class SelectionSet : ISelectionSet
	{
		private List<AEntityNode> mEntities = new List<AEntityNode>();

		public event SelectionChangedHandler SelectionChangedEvent;

		public int Count
		{
			get { return mEntities.Count; }
		}

		public AEntityNode this[int index]
		{
			get { return mEntities[index]; }
		}

		public bool Contains(AEntityNode entity)
		{
			return mEntities.Contains(entity);
		}

		public IEnumerable DrawOrderAccess
		{
			get
			{
				// Drawing order is the order of the entities in the document tree.
				List<AEntityNode> ordered = new List<AEntityNode>();
				ForwardTraverser.Traverse(Core.ActiveUIContext.RootNode, new DrawOrderVisitor(this, ordered));
				return ordered;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return mEntities.ToArray().GetEnumerator();
		}

		public void AddEntity(AEntityNode entity)
		{
			if (mEntities.Contains(entity))
				return;
			mEntities.Add(entity);
			Raise(entity, SceneSelectionChangedMessage.ADD);
		}

		public void RemoveEntity(AEntityNode entity)
		{
			if (mEntities.Remove(entity))
				Raise(entity, SceneSelectionChangedMessage.Changed);
		}

		public void Clear()
		{
			mEntities.Clear();
			Raise(null, SceneSelectionChangedMessage.SelectionSetCleared);
		}

		public void ClearIfNeeded()
		{
			if (mEntities.Count > 0)
				Clear();
		}

		/// <summary>Ends a batch of changes: listeners update and the views draw the new selection.</summary>
		public void SelectionChangesFinished()
		{
			Raise(null, SceneSelectionChangedMessage.Changed);
			LANDEFEN.AppApi.App.DisplayManager.RequestRedrawViews(LANDEFEN.Display.ADisplayManager.RedrawModeType.Invalidate);
		}

		public void AssignStyle(IAppearanceStyle style)
		{
			foreach (AEntityNode entity in mEntities)
			{
				entity.SetStyle(style);
			}
			Raise(null, SceneSelectionChangedMessage.Changed);
		}

		public Box3 GetWorldBoundingBox(Matrix3 transform)
		{
			Box3 box = new Box3();
			foreach (AEntityNode entity in mEntities)
			{
				// World space is the page's: the figure's view transform places the entity there.
				Box3 b = entity.GetBoundingBox() * entity.Transform;
				ViewTransform view = Core.ActiveUIContext.GetViewTransform(entity);
				if (view != null)
					b = b * view.FigureToPage;
				if (transform != null)
					b = b * transform;
				box.Add(b);
			}
			return box;
		}

		private void Raise(AEntityNode entity, SceneSelectionChangedMessage message)
		{
			if (SelectionChangedEvent != null)
				SelectionChangedEvent(entity, new SceneSelectionChangedEventArgs(message));
			Core.ActionManager.TriggerActionEvent("NodeSelectionChanged");
		}

		private class DrawOrderVisitor : SceneGraphVisitor
		{
			private SelectionSet mSet;
			private List<AEntityNode> mOrdered;

			public DrawOrderVisitor(SelectionSet set, List<AEntityNode> ordered)
			{
				mSet = set;
				mOrdered = ordered;
			}

			public override TraversalAction PreVisitBlockReference(BlockRef blockRef)
			{
				if (mSet.Contains(blockRef))
					mOrdered.Add(blockRef);
				return TraversalAction.Skip;
			}

			public override TraversalAction VisitEntity(Entity entity)
			{
				if (mSet.Contains(entity))
					mOrdered.Add(entity);
				return TraversalAction.Skip;
			}
		}
	}
}

// Stand-in for the application core (LANDEFEN.CoreApi scene and its UI context); not part of the product.
using System;
using System.Collections.Generic;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.CoreApi
{
	public delegate void SceneEventHandler(object source, SceneEventArgs e);

	/// <summary>A scene event; the source is the document it happened to.</summary>
	public class SceneEventArgs : EventArgs
	{
		public enum EventType
		{
			/// <summary>The document is about to be emptied for a new document.</summary>
			NewCommand,
			/// <summary>The document is about to be emptied for a file; Args is { file name }.</summary>
			ClearCommand,
			/// <summary>A file was read into the document; Args is { file name }.</summary>
			LoadFile,
			/// <summary>The document was reset to a new one.</summary>
			NewDocument,
			/// <summary>The document was saved; Args is { file name }.</summary>
			SaveDocument,
			/// <summary>The document became modified.</summary>
			DocumentModified,
			/// <summary>The open file is about to be closed.</summary>
			FILE_CLOSING,
			/// <summary>A part of the document is being opened for editing.</summary>
			OpenPartID,
		}

		private readonly EventType mType;
		private readonly object mArgs;
		private readonly bool mIsNestedEvent;

		public SceneEventArgs(EventType type, object args, bool isNestedEvent)
		{
			mType = type;
			mArgs = args;
			mIsNestedEvent = isNestedEvent;
		}

		public EventType Type
		{
			get { return mType; }
		}

		public object Args
		{
			get { return mArgs; }
		}

		/// <summary>True for the repeat of an event raised in a nested document space.</summary>
		public bool IsNestedEvent
		{
			get { return mIsNestedEvent; }
		}
	}

	/// <summary>
	/// The scene: the open document and the UI context showing it. Reset and file reads keep the
	/// same document object and replace its contents; the UI context then tells its listeners.
	/// </summary>
	public class Scene
	{
		private readonly Document mDocument;
		private readonly SceneUIContext mContext;
		private bool mActivated;

		public event SceneEventHandler SceneEvent;

		internal Scene()
		{
			mDocument = new Document();
			mDocument.ResetContents();
			mContext = new SceneUIContext(mDocument);
		}

		/// <summary>The open document. The first read makes the scene's UI context the active one.</summary>
		public Document Document
		{
			get
			{
				if (!mActivated)
				{
					mActivated = true;
					UIContextChangedReason[] reasons =
					{
						UIContextChangedReason.Created,
						UIContextChangedReason.EnterContext,
						UIContextChangedReason.ContextActivated,
						UIContextChangedReason.Normal,
						UIContextChangedReason.AfterChangeReason,
						UIContextChangedReason.DocumentActivated,
						UIContextChangedReason.SetCurrent,
					};
					foreach (UIContextChangedReason reason in reasons)
					{
						Core.UIContextManager.SetActiveUIContext(mContext, null, reason);
					}
				}
				return mDocument;
			}
		}

		/// <summary>The document's file name; null for a document never saved.</summary>
		public string CurrentFileName
		{
			get { return mDocument.DataManager.CurrentFileName; }
		}

		/// <summary>Closes the open file and starts a new document from the default template.</summary>
		public void Reset()
		{
			Document.Reset();
		}

		internal void RaiseSceneEvent(Document document, SceneEventArgs.EventType type, object args)
		{
			if (SceneEvent != null)
				SceneEvent(document, new SceneEventArgs(type, args, false));
		}

		/// <summary>Objects were added to the document or taken out: the UI context tells its listeners the document changed.</summary>
		internal void DocumentContentsChanged(Document document)
		{
			if (document == mDocument)
				Core.UIContextManager.SetActiveUIContext(mContext, mDocument, UIContextChangedReason.DocumentChanged);
		}

		/// <summary>The document's contents were replaced (reset, or a file read): the UI context tells its listeners.</summary>
		internal void DocumentReplaced(Document document, bool fileOpened)
		{
			if (document != mDocument)
				return;
			mContext.DocumentReplaced();
			List<UIContextChangedReason> reasons = new List<UIContextChangedReason>();
			reasons.Add(UIContextChangedReason.DocumentChanged);
			reasons.Add(UIContextChangedReason.Created);
			reasons.Add(UIContextChangedReason.AfterChangeReason);
			reasons.Add(UIContextChangedReason.DocumentActivated);
			if (fileOpened)
			{
				reasons.Add(UIContextChangedReason.DatasetOpened);
				reasons.Add(UIContextChangedReason.FileOpened);
				reasons.Add(UIContextChangedReason.LoadCompleted);
			}
			reasons.Add(UIContextChangedReason.SetCurrent);
			foreach (UIContextChangedReason reason in reasons)
			{
				Core.UIContextManager.SetActiveUIContext(mContext, mDocument, reason);
			}
		}
	}

	/// <summary>The UI context of the scene's document.</summary>
	internal class SceneUIContext : AUIContext
	{
		private readonly Document mDocument;
		private readonly SceneNameManager mNameManager;
		private readonly SceneObjectCreator mObjectCreator = new SceneObjectCreator();
		internal BlockDefinition mOpenBlock;

		public SceneUIContext(Document document)
		{
			mDocument = document;
			mNameManager = new SceneNameManager(document);
			EditorType = UIContextEditorType.ModelSpace;
		}

		public override Document Document
		{
			get { return mDocument; }
		}

		public override Layer ActiveLayer
		{
			get { return mDocument.ActiveLayer; }
			set
			{
				if (mDocument.ActiveLayer == value)
					return;
				mDocument.ActiveLayer = value;
				OnActiveLayerChanged();
			}
		}

		/// <summary>The open block in the block editor, otherwise the document.</summary>
		public override ANodeContainer ActiveContainer
		{
			get { return mOpenBlock != null ? (ANodeContainer)mOpenBlock : mDocument; }
		}

		public override ANodeContainer RootNode
		{
			get { return ActiveContainer; }
		}

		public override NameManager NameManager
		{
			get { return mNameManager; }
		}

		public override ObjectCreator ObjectCreator
		{
			get { return mObjectCreator; }
		}

		/// <summary>The view transform of the active layer's figure.</summary>
		public override ViewTransform ActiveViewTransform
		{
			get
			{
				Figure figure = SceneGraph.Document.FindFigure(mDocument.ActiveLayer);
				return figure == null ? null : figure.ViewTransform;
			}
		}

		public override ViewTransform GetViewTransform(AEntityNode node)
		{
			Figure figure = SceneGraph.Document.FindFigure(node);
			return figure == null ? null : figure.ViewTransform;
		}

		internal void DocumentReplaced()
		{
			mOpenBlock = null;
			OnDocumentChanged(mDocument);
			OnActiveLayerChanged();
		}
	}

	/// <summary>Makes names unique among the layers (figures, groups) or the styles of a document.</summary>
	internal class SceneNameManager : NameManager
	{
		private readonly Document mDocument;

		public SceneNameManager(Document document)
		{
			mDocument = document;
		}

		/// <summary>The base name if it is free, else the base name with the first free number ("Layer 2").</summary>
		public override string GenerateName(string baseName, object nameSpaceID)
		{
			HashSet<string> used = new HashSet<string>();
			if (nameSpaceID is int && (int)nameSpaceID == StyleManager.StyleNameSpaceID)
			{
				foreach (AppearanceStyleCollection collection in StyleManager.CollectionsOf(mDocument))
				{
					foreach (IAppearanceStyle style in collection)
						used.Add(style.Name);
				}
			}
			else
			{
				SceneNodes.ForEachContainer(mDocument, delegate(ANodeContainer c) { used.Add(c.Name); });
			}
			string name = string.IsNullOrEmpty(baseName) ? "Layer" : baseName;
			if (!used.Contains(name))
				return name;
			for (int i = 2; ; i++)
			{
				string candidate = name + " " + i;
				if (!used.Contains(candidate))
					return candidate;
			}
		}
	}

	internal class SceneObjectCreator : ObjectCreator
	{
		public override Layer CreateLayer(IAppearanceStyle style)
		{
			return new Layer(style);
		}
	}
}

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>Opens and closes blocks for editing in the scene's UI context.</summary>
	public static class BlockEditorManager
	{
		/// <summary>Closes the block being edited and goes back to the drawing.</summary>
		public static void ExitBlockEditing()
		{
			AUIContext context = Core.ActiveUIContext;
			if (context == null || context.EditorType != UIContextEditorType.BlockEditor)
				return;
			SceneUIContext sceneContext = context as SceneUIContext;
			if (sceneContext != null)
				sceneContext.mOpenBlock = null;
			context.EditorType = UIContextEditorType.ModelSpace;
			Core.UIContextManager.SetActiveUIContext(context, context.Document, UIContextChangedReason.EditorTypeChanged);
		}
	}
}

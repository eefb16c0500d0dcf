// Stand-in for the application core (LANDEFEN.CoreApi.SceneGraph document); not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>The file side of a document: its file name.</summary>
	public interface IDataManager
	{
		/// <summary>The file the document was read from or last saved to; null for a new one.</summary>
		string CurrentFileName { get; set; }

		/// <summary>The folder of CurrentFileName, or an empty string.</summary>
		string CurrentFolder { get; }

		/// <summary>The number of scene nodes held in memory.</summary>
		int LoadCount { get; }
	}

	/// <summary>The objects plug-ins keep in a document (colour books, search filters, ...), by name.</summary>
	public class CustomObjectManager
	{
		internal readonly List<INamedObject> mObjects = new List<INamedObject>();

		/// <summary>The object of the name, or null.</summary>
		public INamedObject FindObject(string name)
		{
			return mObjects.Find(delegate(INamedObject o) { return o.Name == name; });
		}

		/// <summary>Adds the object (giving it a handle when it has none yet).</summary>
		public void AddObject(INamedObject obj)
		{
			IHandleProvider provider = obj as IHandleProvider;
			if (provider != null && !provider.Handle.IsInitialized)
			{
				provider.Handle = HandleSource.Next();
			}
			mObjects.Add(obj);
		}
	}

	/// <summary>Finds the objects of a document by handle.</summary>
	public class ObjectManager
	{
		private readonly Document mDocument;

		internal ObjectManager(Document document)
		{
			mDocument = document;
		}

		/// <summary>The node, block or custom object of the document with the handle, or null.</summary>
		public IHandleProvider FindObject(Handle handle)
		{
			if (!handle.IsInitialized)
				return null;
			IHandleProvider found = Find(mDocument, handle);
			foreach (BlockDefinition block in mDocument.mBlocks)
			{
				if (found == null)
					found = Find(block, handle);
			}
			foreach (INamedObject obj in mDocument.CustomObjects.mObjects)
			{
				IHandleProvider provider = obj as IHandleProvider;
				if (found == null && provider != null && provider.Handle.ID == handle.ID)
					found = provider;
			}
			return found;
		}

		private static IHandleProvider Find(INode node, Handle handle)
		{
			IHandleProvider provider = node as IHandleProvider;
			if (provider != null && provider.Handle.IsInitialized && provider.Handle.ID == handle.ID)
				return provider;
			ANodeContainer container = node as ANodeContainer;
			if (container != null)
			{
				foreach (INode child in container.mNodes)
				{
					IHandleProvider found = Find(child, handle);
					if (found != null)
						return found;
				}
			}
			return null;
		}
	}

	/// <summary>Named properties of a document.</summary>
	public class DocumentProperties
	{
		private string mName;

		/// <summary>The name shown for the document in libraries, or null.</summary>
		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}
	}

	/// <summary>
	/// A drawing: its page (size, units, canvas), figures with their layer groups, layers and
	/// entities, blocks, styles and custom objects. It is saved to and read from a scene file
	/// (XML through the core serializer), with a thumbnail of the page.
	/// </summary>
	public class Document : ANodeContainer
	{
		/// <summary>Decides what happens when a merged file brings a block whose ID a different block of the document has.</summary>
		public class BlockSubstutitionConflict
		{
			/// <summary>
			/// True keeps the document's block (the merged references show it); false puts the
			/// merged block in its place, so the document's references show the merged one too.
			/// This one keeps the document's.
			/// </summary>
			public virtual bool KeepDocumentBlock(BlockDefinition documentBlock, BlockDefinition mergedBlock)
			{
				return true;
			}
		}

		private class DataManagerImp : IDataManager
		{
			private readonly Document mDocument;
			private string mCurrentFileName;

			public DataManagerImp(Document document)
			{
				mDocument = document;
			}

			public string CurrentFileName
			{
				get { return mCurrentFileName; }
				set { mCurrentFileName = value; }
			}

			public string CurrentFolder
			{
				get { return string.IsNullOrEmpty(mCurrentFileName) ? string.Empty : Path.GetDirectoryName(mCurrentFileName); }
			}

			public int LoadCount
			{
				get
				{
					int count = 0;
					Count(mDocument, ref count);
					return count;
				}
			}

			private static void Count(INode node, ref int count)
			{
				count++;
				ANodeContainer container = node as ANodeContainer;
				if (container != null)
				{
					foreach (INode child in container.mNodes)
						Count(child, ref count);
				}
			}
		}

		private static string msDefaultTemplateFile = GetDefaultTemplateFile();

		internal readonly Dictionary<string, AppearanceStyleCollection> mStyleCollections = new Dictionary<string, AppearanceStyleCollection>();
		internal readonly List<BlockDefinition> mBlocks = new List<BlockDefinition>();
		private readonly DataManagerImp mDataManager;
		private readonly CustomObjectManager mCustomObjects = new CustomObjectManager();
		private readonly ObjectManager mObjectManager;
		private readonly DocumentProperties mProperties = new DocumentProperties();
		private SizeF mPageSize;
		private string mCanvasName;
		private AUnitsConverter mCanvasLengthConverter;
		private AUnitsConverter mLengthConverter;
		private float mDefaultScale;
		private FColor mCanvasColor = new FColor(1f, 1f, 1f, 1f);
		private Layer mActiveLayer;
		private bool mModified;
		private bool mWriteThumbnail = true;
		private TemplateFileState mTemplateFileState = TemplateFileState.None;
		private int mLoading;

		public event EventHandler CanvasLengthConverterChanged;

		/// <summary>Raised when blocks come in by a merge or change (not while the document is cleared or read).</summary>
		public event EventHandler<BlocksChangedEventArgs> BlocksChanged;

		internal Document()
		{
			mDataManager = new DataManagerImp(this);
			mObjectManager = new ObjectManager(this);
			SetDefaultPage();
		}

		#region Templates

		/// <summary>The template a new document starts from; null or empty starts it blank.</summary>
		public static string DefaultTemplateFile
		{
			get { return msDefaultTemplateFile; }
			set { msDefaultTemplateFile = value; }
		}

		/// <summary>The installed default template (Templates\Default.irf beside the program), or an empty string when there is none.</summary>
		public static string GetDefaultTemplateFile()
		{
			string file = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates"), "Default.irf");
			return File.Exists(file) ? file : string.Empty;
		}

		public static bool IsTemplateFileExist(string fileName)
		{
			return !string.IsNullOrEmpty(fileName) && File.Exists(fileName);
		}

		/// <summary>What happened to the template at the last reset.</summary>
		public TemplateFileState TemplateFileState
		{
			get { return mTemplateFileState; }
		}

		#endregion

		#region Page and units

		/// <summary>The page size in metres.</summary>
		public SizeF PageSize
		{
			get { return mPageSize; }
			set
			{
				if (mPageSize == value)
					return;
				SizeF old = mPageSize;
				mPageSize = value;
				SceneUndo.Record(delegate { PageSize = old; }, delegate { PageSize = value; });
				PageChanged();
			}
		}

		/// <summary>The name of the standard canvas size, or an empty string for a custom size.</summary>
		public string CanvasName
		{
			get { return mCanvasName; }
			set
			{
				if (mCanvasName == value)
					return;
				string old = mCanvasName;
				mCanvasName = value;
				SceneUndo.Record(delegate { CanvasName = old; }, delegate { CanvasName = value; });
				PageChanged();
			}
		}

		/// <summary>The unit page sizes and positions are shown in.</summary>
		public AUnitsConverter CanvasLengthConverter
		{
			get { return mCanvasLengthConverter; }
			set
			{
				if (mCanvasLengthConverter == value)
					return;
				AUnitsConverter old = mCanvasLengthConverter;
				mCanvasLengthConverter = value;
				SceneUndo.Record(delegate { CanvasLengthConverter = old; }, delegate { CanvasLengthConverter = value; });
				PageChanged();
				if (CanvasLengthConverterChanged != null)
					CanvasLengthConverterChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>The unit drawing lengths are shown in.</summary>
		public AUnitsConverter LengthConverter
		{
			get { return mLengthConverter; }
			set
			{
				if (mLengthConverter == value)
					return;
				AUnitsConverter old = mLengthConverter;
				mLengthConverter = value;
				SceneUndo.Record(delegate { LengthConverter = old; }, delegate { LengthConverter = value; });
				PageChanged();
			}
		}

		/// <summary>Page units per drawing unit (1/96 for a drawing scale of 96).</summary>
		public float DefaultScale
		{
			get { return mDefaultScale; }
			set
			{
				if (mDefaultScale == value)
					return;
				float old = mDefaultScale;
				mDefaultScale = value;
				SceneUndo.Record(delegate { DefaultScale = old; }, delegate { DefaultScale = value; });
				PageChanged();
			}
		}

		public FColor CanvasColor
		{
			get { return mCanvasColor; }
		}

		private void PageChanged()
		{
			NotifyDependents(new NotificationPackage(NotificationPackage.ChangeMessage, this));
			MarkModified();
		}

		private void SetDefaultPage()
		{
			mPageSize = new SizeF(0.2794f, 0.2159f);
			mCanvasName = string.Empty;
			mCanvasLengthConverter = Core.UnitsManager.InchesConverter;
			mLengthConverter = Core.UnitsManager.InchesConverter;
			mDefaultScale = 1f;
			mProperties.Name = null;
		}

		#endregion

		#region Contents

		public IDataManager DataManager
		{
			get { return mDataManager; }
		}

		public CustomObjectManager CustomObjects
		{
			get { return mCustomObjects; }
		}

		public ObjectManager ObjectManager
		{
			get { return mObjectManager; }
		}

		public DocumentProperties Properties
		{
			get { return mProperties; }
		}

		/// <summary>The blocks defined in the document.</summary>
		public IList<BlockDefinition> Blocks
		{
			get { return mBlocks.AsReadOnly(); }
		}

		internal void OnBlocksChanged(BlocksChangedEventArgs.ChangeType type, IList<BlockDefinition> blocks)
		{
			if (mLoading == 0 && blocks.Count > 0 && BlocksChanged != null)
				BlocksChanged(this, new BlocksChangedEventArgs(type, blocks));
		}

		/// <summary>The layer new objects go on; the first layer when none was chosen (or it left the document).</summary>
		public Layer ActiveLayer
		{
			get
			{
				if (mActiveLayer == null || SceneNodes.DocumentOf(mActiveLayer) != this)
					mActiveLayer = FirstLayer(this);
				return mActiveLayer;
			}
			set { mActiveLayer = value; }
		}

		private static Layer FirstLayer(ANodeContainer container)
		{
			foreach (INode node in container.mNodes)
			{
				if (node is Layer)
					return (Layer)node;
				if (node is ANodeContainer && !(node is Group))
				{
					Layer layer = FirstLayer((ANodeContainer)node);
					if (layer != null)
						return layer;
				}
			}
			return null;
		}

		/// <summary>The figure holding the node, or null.</summary>
		public static Figure FindFigure(INode node)
		{
			for (INode n = node; n != null; n = SceneNodes.GetContainer(n))
			{
				if (n is Figure)
					return (Figure)n;
			}
			return null;
		}

		/// <summary>Deletes the node from its container (recorded for undo); its dependents hear it is released.</summary>
		public void DeleteObject(INode node)
		{
			ANodeContainer container = SceneNodes.GetContainer(node);
			if (container == null)
				return;
			AUIContext context = Core.ActiveUIContext;
			SceneNodes.ForEachEntity(node, delegate(AEntityNode entity)
			{
				if (context != null && entity.Selected)
					context.SelectionSet.RemoveEntity(entity);
			});
			SetDeleted(node, true);
			SceneUndo.Record(delegate { SetDeleted(node, false); }, delegate { SetDeleted(node, true); });
			container.RemoveItem(node, true);
		}

		public void DeleteObjects(INode[] nodes)
		{
			foreach (INode node in nodes)
			{
				DeleteObject(node);
			}
		}

		private static void SetDeleted(INode node, bool deleted)
		{
			SceneNodes.ForEachEntity(node, delegate(AEntityNode entity) { entity.MarkDeleted(deleted); });
		}

		#endregion

		#region Modified flag

		/// <summary>True when the document changed since it was read, reset or saved.</summary>
		public bool IsModified
		{
			get { return mModified; }
		}

		/// <summary>Setting it raises the DocumentModified scene event when the document becomes modified.</summary>
		public bool ModifiedFlag
		{
			get { return mModified; }
			set
			{
				bool was = mModified;
				mModified = value;
				if (value && !was)
				{
					Core.Scene.RaiseSceneEvent(this, SceneEventArgs.EventType.DocumentModified, null);
				}
			}
		}

		/// <summary>An edit happened (ignored while the document is being cleared or read).</summary>
		internal void MarkModified()
		{
			if (mLoading == 0)
				ModifiedFlag = true;
		}

		/// <summary>Nodes were added or taken out (ignored while the document is being cleared or read).</summary>
		internal void MarkContentsChanged()
		{
			if (mLoading == 0)
				Core.Scene.DocumentContentsChanged(this);
		}

		#endregion

		#region Reset, open, merge, save

		/// <summary>When true, saving puts a thumbnail of the page in the file.</summary>
		public bool WriteThumbnail
		{
			get { return mWriteThumbnail; }
			set { mWriteThumbnail = value; }
		}

		/// <summary>Empties the document and starts it from the default template (or blank).</summary>
		internal void Reset()
		{
			Scene scene = Core.Scene;
			scene.RaiseSceneEvent(this, SceneEventArgs.EventType.FILE_CLOSING, null);
			scene.RaiseSceneEvent(this, SceneEventArgs.EventType.NewCommand, null);
			ResetContents();
			mModified = false;
			scene.RaiseSceneEvent(this, SceneEventArgs.EventType.NewDocument, null);
			scene.DocumentReplaced(this, false);
		}

		/// <summary>Clears the document and reads the default template into it, recording how that went.</summary>
		internal void ResetContents()
		{
			string template = DefaultTemplateFile;
			BeginLoad();
			try
			{
				ClearContents();
				if (string.IsNullOrEmpty(template))
				{
					mTemplateFileState = TemplateFileState.None;
					CreateDefaultContents();
				}
				else if (!File.Exists(template))
				{
					mTemplateFileState = TemplateFileState.FileNotFound;
					CreateDefaultContents();
				}
				else
				{
					try
					{
						SceneFile.Apply(this, SceneFile.Read(template), false, null);
						mTemplateFileState = TemplateFileState.None;
					}
					catch (Exception)
					{
						ClearContents();
						CreateDefaultContents();
						mTemplateFileState = TemplateFileState.TranslateError;
					}
				}
				// The template's name is not the new document's.
				mDataManager.CurrentFileName = null;
			}
			finally
			{
				EndLoad();
			}
		}

		/// <summary>Reads the scene file into the document, replacing what it held.</summary>
		public void LoadSceneFile(string fileName)
		{
			SceneFile data = SceneFile.Read(fileName);
			LoadContents(fileName, delegate { SceneFile.Apply(this, data, false, null); });
		}

		/// <summary>
		/// Replaces what the document held by what read puts in (a file's contents, read by its
		/// translator); the listeners then hear that the file was opened.
		/// </summary>
		public void LoadContents(string fileName, Action read)
		{
			Scene scene = Core.Scene;
			scene.RaiseSceneEvent(this, SceneEventArgs.EventType.FILE_CLOSING, null);
			scene.RaiseSceneEvent(this, SceneEventArgs.EventType.ClearCommand, new object[] { fileName });
			BeginLoad();
			try
			{
				ClearContents();
				read();
				mDataManager.CurrentFileName = fileName;
			}
			finally
			{
				EndLoad();
			}
			mModified = false;
			scene.RaiseSceneEvent(this, SceneEventArgs.EventType.LoadFile, new object[] { fileName });
			NotifyDependents(new NotificationPackage(DependencyNotificationMessages.PostOpenDocument, this));
			scene.DocumentReplaced(this, true);
		}

		/// <summary>
		/// Adds the figures, blocks and styles of the scene file. A block whose ID the document
		/// has is the document's block; when the two differ the conflict manager (if any) may
		/// have the merged one take its place.
		/// </summary>
		public void MergeSceneFile(string fileName, BlockSubstutitionConflict conflictManager)
		{
			SceneFile data = SceneFile.Read(fileName);
			SceneFile.Apply(this, data, true, conflictManager);
			MarkModified();
		}

		/// <summary>Adds the styles of the scene file that the document does not have yet.</summary>
		public void LoadStyleElements(string fileName)
		{
			SceneFile.ApplyStyles(this, SceneFile.Read(fileName), true);
			MarkModified();
		}

		/// <summary>
		/// Reads the style map (a scene file's styles): styles the document lacks are added, and
		/// with applyToLayers each layer named like a style takes that style.
		/// </summary>
		public void LoadStyleMap(string fileName, bool applyToLayers)
		{
			Dictionary<string, IAppearanceStyle> styles = SceneFile.ApplyStyles(this, SceneFile.Read(fileName), true);
			if (applyToLayers)
			{
				SceneNodes.ForEachContainer(this, delegate(ANodeContainer container)
				{
					Layer layer = container as Layer;
					IAppearanceStyle style;
					if (layer != null && layer.Name != null && styles.TryGetValue(layer.Name, out style))
						layer.SetStyle(style);
				});
			}
			MarkModified();
		}

		/// <summary>Writes the document to the file; afterwards it is no longer modified.</summary>
		public void SaveSceneFile(string fileName)
		{
			SceneFile.Write(SceneFile.FromDocument(this, false), fileName);
			mModified = false;
			Core.Scene.RaiseSceneEvent(this, SceneEventArgs.EventType.SaveDocument, new object[] { fileName });
		}

		/// <summary>The thumbnail saved in the scene file, or null.</summary>
		public Image LoadThumbnail(string fileName)
		{
			return SceneFile.ReadThumbnail(fileName);
		}

		/// <summary>The properties (the library display name) saved in the scene file.</summary>
		public static DocumentProperties LoadProperties(string fileName)
		{
			DocumentProperties properties = new DocumentProperties();
			properties.Name = SceneFile.Read(fileName).PropertiesName;
			return properties;
		}

		/// <summary>A new document (not the scene's) with this one's page, styles and blocks and the selected entities.</summary>
		public Document CopySelectionToNewDocument()
		{
			SceneFile data = SceneFile.FromDocument(this, true);
			Document copy = new Document();
			copy.BeginLoad();
			try
			{
				SceneFile.Apply(copy, data, false, null);
			}
			finally
			{
				copy.EndLoad();
			}
			return copy;
		}

		internal void BeginLoad()
		{
			mLoading++;
			SceneUndo.Suspended++;
		}

		internal void EndLoad()
		{
			mLoading--;
			SceneUndo.Suspended--;
		}

		/// <summary>Takes everything out of the document and puts its page back to the defaults.</summary>
		private void ClearContents()
		{
			foreach (INode node in mNodes.ToArray())
			{
				SetDeleted(node, true);
				RemoveItem(node, true);
			}
			mBlocks.Clear();
			foreach (AppearanceStyleCollection collection in mStyleCollections.Values)
			{
				collection.Clear();
			}
			mCustomObjects.mObjects.Clear();
			mActiveLayer = null;
			SetDefaultPage();
			if (CanvasLengthConverterChanged != null)
				CanvasLengthConverterChanged(this, EventArgs.Empty);
		}

		/// <summary>A blank drawing: one figure with one layer in the default style.</summary>
		private void CreateDefaultContents()
		{
			Figure figure = new Figure();
			figure.Name = "Figure 1";
			Layer layer = new Layer(StyleManager.GetDefaultStyle(this));
			layer.Name = "Layer 1";
			figure.AddItem(layer);
			AddItem(figure);
			mActiveLayer = layer;
		}

		#endregion
	}
}

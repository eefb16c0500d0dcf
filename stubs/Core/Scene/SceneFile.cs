// Stand-in for the application core (scene file reading and writing); not part of the product.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.Kernel.IO.Xml;
using LANDEFEN.MathLib;

namespace LANDEFEN.CoreApi.SceneGraph
{
	/// <summary>
	/// The contents of a scene file, written and read by the core serializer: the page, the
	/// styles, the blocks (named by their IDs wherever the file refers to one), the node tree,
	/// the custom objects (each one serialized on its own, so one that cannot be read does not
	/// spoil the file) and a PNG thumbnail.
	/// </summary>
	internal class SceneFile
	{
		internal const int kVersion = 1;

		public int Version = kVersion;
		public float PageWidth;
		public float PageHeight;
		public string CanvasName;
		public string CanvasUnit;
		public int CanvasDecimals;
		public string LengthUnit;
		public int LengthDecimals;
		public float DefaultScale;
		public string PropertiesName;
		public StyleData[] Styles;
		public NodeData[] Blocks;
		public NodeData[] Nodes;
		public string[] CustomObjectNames;
		public string[] CustomObjects;
		public string Thumbnail;

		internal class StyleData
		{
			public string Name;
			public string Block;
			public bool ByInsertLayer;
			public bool IsDefault;
		}

		internal class NodeData
		{
			public string Kind;
			public string Name;
			public bool Locked;
			public bool Visible = true;
			public bool Packed;
			public bool AutoLayer;
			public string Style;
			public string StyleBlock;
			public float[] Transform;
			public float[] Bounds;
			public bool IsImage;
			public string Block;
			public string ID;
			public string Description;
			public float ViewportScale = 1f;
			public float[] Position;
			public NodeData[] Children;
			public object Text;
			public float[] TextSettings;
		}

		#region Reading and writing files

		public static SceneFile Read(string fileName)
		{
			object data;
			using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8))
			{
				try
				{
					data = new Serializer().Deserialize(reader, typeof(SceneFile));
				}
				catch (XmlException e)
				{
					throw new IOException("'" + fileName + "' is not a scene file.", e);
				}
			}
			SceneFile file = data as SceneFile;
			if (file == null)
				throw new IOException("'" + fileName + "' is not a scene file.");
			if (file.Version > kVersion)
				throw new FileIOException(IOStatus.FileVersionTooNew, "'" + fileName + "' was written by a newer version.");
			if (file.Version < kVersion)
				throw new FileIOException(IOStatus.FileVersionTooOld, "'" + fileName + "' was written by a version that is no longer read.");
			return file;
		}

		public static void Write(SceneFile file, string fileName)
		{
			// Written to memory first, so a failure leaves no half-written file.
			using (MemoryStream stream = new MemoryStream())
			{
				using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
				{
					new Serializer().Serialize(writer, file);
				}
				File.WriteAllBytes(fileName, stream.ToArray());
			}
		}

		public static Image ReadThumbnail(string fileName)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(fileName);
			XmlNode node = xml.DocumentElement == null ? null : xml.DocumentElement.SelectSingleNode("*[@Name='Thumbnail']");
			if (node == null || node.Name != "String" || node.InnerText.Length == 0)
				return null;
			using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(node.InnerText)))
			{
				return new Bitmap(Image.FromStream(stream));
			}
		}

		#endregion

		#region Document to file

		public static SceneFile FromDocument(Document doc, bool selectedOnly)
		{
			SceneFile file = new SceneFile();
			file.PageWidth = doc.PageSize.Width;
			file.PageHeight = doc.PageSize.Height;
			file.CanvasName = doc.CanvasName;
			file.CanvasUnit = doc.CanvasLengthConverter == null ? null : doc.CanvasLengthConverter.Name;
			file.CanvasDecimals = doc.CanvasLengthConverter == null ? 0 : doc.CanvasLengthConverter.DecimalPlaces;
			file.LengthUnit = doc.LengthConverter == null ? null : doc.LengthConverter.Name;
			file.LengthDecimals = doc.LengthConverter == null ? 0 : doc.LengthConverter.DecimalPlaces;
			file.DefaultScale = doc.DefaultScale;
			file.PropertiesName = doc.Properties.Name;

			List<StyleData> styles = new List<StyleData>();
			IAppearanceStyleCollection collection = StyleManager.FindCollection(doc, AppearanceStyleCollectionIDs.DocumentStyles);
			if (collection != null)
			{
				foreach (IAppearanceStyle style in collection)
				{
					StyleData data = new StyleData();
					data.Name = style.Name;
					data.Block = BlockID(style.StyleBlock);
					data.ByInsertLayer = style.IsByInsertLayerStyle;
					data.IsDefault = collection.IsDefaultStyle(style);
					styles.Add(data);
				}
			}
			file.Styles = styles.ToArray();

			List<NodeData> blocks = new List<NodeData>();
			foreach (BlockDefinition block in doc.mBlocks)
			{
				blocks.Add(FromNode(block, false));
			}
			file.Blocks = blocks.ToArray();
			file.Nodes = FromChildren(doc, selectedOnly);

			List<string> names = new List<string>();
			List<string> objects = new List<string>();
			if (!selectedOnly)
			{
				foreach (INamedObject obj in doc.CustomObjects.mObjects)
				{
					if (!(obj is Kernel.V12Interfaces.IOSupport))
						continue;
					StringWriter text = new StringWriter();
					new Serializer().Serialize(text, obj);
					names.Add(obj.Name);
					objects.Add(text.ToString());
				}
			}
			file.CustomObjectNames = names.ToArray();
			file.CustomObjects = objects.ToArray();

			if (doc.WriteThumbnail && !selectedOnly)
			{
				file.Thumbnail = RenderThumbnail(doc);
			}
			return file;
		}

		private static NodeData[] FromChildren(ANodeContainer container, bool selectedOnly)
		{
			List<NodeData> children = new List<NodeData>();
			foreach (INode node in container.mNodes)
			{
				NodeData data = FromNode(node, selectedOnly);
				if (data != null)
					children.Add(data);
			}
			return children.ToArray();
		}

		/// <summary>The node's data; null for an entity left out, or a container left empty, of a selection copy.</summary>
		private static NodeData FromNode(INode node, bool selectedOnly)
		{
			NodeData data = new NodeData();
			data.Name = node.Name;
			AEntityNode entity = node as AEntityNode;
			if (entity != null)
			{
				if (selectedOnly && !entity.Selected)
					return null;
				data.Kind = node is BlockRef ? "BlockRef" : node is TextEntity ? "Text" : "Entity";
				data.Transform = ToArray(entity.Transform);
				data.IsImage = entity.IsImage;
				if (entity.InternalStyle != null)
				{
					data.Style = entity.InternalStyle.Name;
					data.StyleBlock = BlockID(entity.InternalStyle.StyleBlock);
				}
				if (node is BlockRef)
				{
					data.Block = BlockID(((BlockRef)node).BlockDefinition);
				}
				TextEntity text = node as TextEntity;
				if (text != null)
				{
					// The text object (paragraphs and characters with their formatting) and the
					// text's own size, width factor, line weight and justification point.
					data.Text = text.GetGeometry();
					Point3 point = text.GetJustificationPoint();
					data.TextSettings = new float[] { text.CurrentFontScalar, text.CurrentWidthFactor, text.LineWeightInPoints, point.X, point.Y, point.Z };
				}
				else
				{
					Box3 box = entity.GetBoundingBox();
					data.Bounds = box.IsEmpty ? null : new float[] { box.Min.X, box.Min.Y, box.Min.Z, box.Max.X, box.Max.Y, box.Max.Z };
				}
				return data;
			}

			ANodeContainer container = (ANodeContainer)node;
			data.Kind = node is Figure ? "Figure" : node is LayerGroup ? "LayerGroup" : node is Layer ? "Layer" : node is BlockDefinition ? "Block" : "Group";
			AttributedNodeContainer attributed = node as AttributedNodeContainer;
			if (attributed != null)
			{
				data.Locked = attributed.Locked;
				data.Visible = attributed.Visibility;
				data.Packed = attributed.Packed;
			}
			Layer layer = node as Layer;
			if (layer != null)
			{
				data.AutoLayer = layer.AutoLayer;
				if (layer.Style != null)
				{
					data.Style = layer.Style.Name;
					data.StyleBlock = BlockID(layer.Style.StyleBlock);
				}
			}
			BlockDefinition block = node as BlockDefinition;
			if (block != null)
			{
				data.ID = BlockID(block);
				data.Description = block.Description;
			}
			Figure figure = node as Figure;
			if (figure != null)
			{
				data.ViewportScale = figure.ViewTransform.ViewportScale;
				Vector3 p = figure.ViewTransform.Position;
				data.Position = new float[] { p.X, p.Y, p.Z };
			}
			data.Children = FromChildren(container, selectedOnly);
			if (selectedOnly && data.Children.Length == 0 && !(node is Figure))
				return null;
			return data;
		}

		private static string BlockID(BlockDefinition block)
		{
			return block == null ? null : block.ID.ToString();
		}

		/// <summary>True when the file's block has the block's name, description and entities.</summary>
		private static bool SameBlock(BlockDefinition block, NodeData data)
		{
			StringWriter ours = new StringWriter();
			new Serializer().Serialize(ours, FromNode(block, false));
			StringWriter theirs = new StringWriter();
			new Serializer().Serialize(theirs, data);
			return ours.ToString() == theirs.ToString();
		}

		private static float[] ToArray(Matrix3 m)
		{
			float[] values = new float[12];
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 3; col++)
					values[row * 3 + col] = m[row, col];
			return values;
		}

		private static Matrix3 ToMatrix(float[] values)
		{
			Matrix3 m = new Matrix3();
			if (values != null && values.Length == 12)
			{
				for (int row = 0; row < 4; row++)
					for (int col = 0; col < 3; col++)
						m[row, col] = values[row * 3 + col];
			}
			return m;
		}

		/// <summary>The page on its canvas colour with each entity's page box, as base-64 PNG.</summary>
		private static string RenderThumbnail(Document doc)
		{
			SizeF page = doc.PageSize;
			if (page.Width <= 0 || page.Height <= 0)
				return null;
			int width = 128;
			int height = Math.Max(1, (int)(width * page.Height / page.Width));
			using (Bitmap bitmap = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(doc.CanvasColor.SystemColor);
					LANDEFEN.BitmapApi.BitmapRenderer.EntityBoxVisitor visitor = new LANDEFEN.BitmapApi.BitmapRenderer.EntityBoxVisitor();
					ForwardTraverser.Traverse(doc, visitor);
					// Page space has its origin at the page centre and y going up.
					Box3 pageBox = new Box3(new Point3(-page.Width / 2, -page.Height / 2, 0), new Point3(page.Width / 2, page.Height / 2, 0));
					LANDEFEN.BitmapApi.BitmapRenderer.DrawBoxes(g, visitor.Boxes, pageBox, new RectangleF(0, 0, width, height), false);
					g.DrawRectangle(Pens.Gray, 0, 0, width - 1, height - 1);
				}
				using (MemoryStream stream = new MemoryStream())
				{
					bitmap.Save(stream, ImageFormat.Png);
					return Convert.ToBase64String(stream.ToArray());
				}
			}
		}

		#endregion

		#region File to document

		/// <summary>
		/// Puts the file's contents into the document. A merge keeps the document's page and adds
		/// the figures after its own; styles it already has (by name) are kept, and so are blocks
		/// it has (by ID), unless the block differs and the conflict manager has the file's take
		/// its place.
		/// </summary>
		public static void Apply(Document doc, SceneFile file, bool merge, Document.BlockSubstutitionConflict conflictManager)
		{
			if (!merge)
			{
				doc.PageSize = new SizeF(file.PageWidth, file.PageHeight);
				doc.CanvasName = file.CanvasName ?? string.Empty;
				doc.CanvasLengthConverter = FindConverter(file.CanvasUnit, file.CanvasDecimals, doc.CanvasLengthConverter);
				doc.LengthConverter = FindConverter(file.LengthUnit, file.LengthDecimals, doc.LengthConverter);
				doc.DefaultScale = file.DefaultScale;
				doc.Properties.Name = file.PropertiesName;
			}

			Dictionary<string, BlockDefinition> blocks = BlocksByID(doc);
			List<KeyValuePair<BlockDefinition, NodeData>> newBlocks = new List<KeyValuePair<BlockDefinition, NodeData>>();
			List<KeyValuePair<BlockDefinition, NodeData>> conflicts = new List<KeyValuePair<BlockDefinition, NodeData>>();
			foreach (NodeData data in file.Blocks ?? new NodeData[0])
			{
				BlockDefinition block;
				if (data.ID != null && blocks.TryGetValue(data.ID, out block))
				{
					if (!SameBlock(block, data))
						conflicts.Add(new KeyValuePair<BlockDefinition, NodeData>(block, data));
					continue;
				}
				block = NewBlock(data);
				block.mDocument = doc;
				doc.mBlocks.Add(block);
				blocks[BlockID(block)] = block;
				newBlocks.Add(new KeyValuePair<BlockDefinition, NodeData>(block, data));
			}

			Dictionary<string, IAppearanceStyle> styles = ApplyStyles(doc, file, merge, blocks);
			Reader reader = new Reader(doc, styles, blocks);
			foreach (KeyValuePair<BlockDefinition, NodeData> pair in newBlocks)
			{
				reader.AddChildren(pair.Key, pair.Value.Children);
			}
			List<BlockDefinition> substituted = new List<BlockDefinition>();
			foreach (KeyValuePair<BlockDefinition, NodeData> pair in conflicts)
			{
				BlockDefinition merged = NewBlock(pair.Value);
				reader.AddChildren(merged, pair.Value.Children);
				if (conflictManager != null && !conflictManager.KeepDocumentBlock(pair.Key, merged))
				{
					pair.Key.Substitute(merged);
					substituted.Add(pair.Key);
				}
			}
			reader.AddChildren(doc, file.Nodes);
			doc.OnBlocksChanged(BlocksChangedEventArgs.ChangeType.Added, newBlocks.ConvertAll(pair => pair.Key));
			doc.OnBlocksChanged(BlocksChangedEventArgs.ChangeType.Changed, substituted);

			if (!merge)
			{
				for (int i = 0; file.CustomObjects != null && i < file.CustomObjects.Length; i++)
				{
					try
					{
						INamedObject obj = new Serializer().Deserialize(new StringReader(file.CustomObjects[i]), typeof(object)) as INamedObject;
						if (obj != null)
						{
							obj.Name = file.CustomObjectNames[i];
							doc.CustomObjects.mObjects.Add(obj);
						}
					}
					catch (Exception)
					{
						// An object whose type is not loaded is left out; the rest of the file still reads.
					}
				}
			}
		}

		/// <summary>The file's block (not yet in a document), without its entities.</summary>
		private static BlockDefinition NewBlock(NodeData data)
		{
			BlockDefinition block = new BlockDefinition();
			block.Name = data.Name;
			block.mDescription = data.Description;
			if (data.ID != null)
				block.mID = new Guid(data.ID);
			return block;
		}

		/// <summary>The document's blocks by ID.</summary>
		private static Dictionary<string, BlockDefinition> BlocksByID(Document doc)
		{
			Dictionary<string, BlockDefinition> blocks = new Dictionary<string, BlockDefinition>();
			foreach (BlockDefinition block in doc.mBlocks)
			{
				blocks[BlockID(block)] = block;
			}
			return blocks;
		}

		/// <summary>Adds the file's styles the document lacks; returns every style of the file's names, by name.</summary>
		public static Dictionary<string, IAppearanceStyle> ApplyStyles(Document doc, SceneFile file, bool keepExisting)
		{
			Dictionary<string, BlockDefinition> blocks = BlocksByID(doc);
			Dictionary<string, IAppearanceStyle> byKey = ApplyStyles(doc, file, keepExisting, blocks);
			Dictionary<string, IAppearanceStyle> byName = new Dictionary<string, IAppearanceStyle>();
			foreach (StyleData data in file.Styles ?? new StyleData[0])
			{
				IAppearanceStyle style;
				if (data.Block == null && data.Name != null && byKey.TryGetValue(Key(data.Name, null), out style))
					byName[data.Name] = style;
			}
			return byName;
		}

		private static Dictionary<string, IAppearanceStyle> ApplyStyles(Document doc, SceneFile file, bool keepExisting, Dictionary<string, BlockDefinition> blocks)
		{
			AppearanceStyleCollection collection = (AppearanceStyleCollection)StyleManager.MakeCollection(doc, AppearanceStyleCollectionIDs.DocumentStyles);
			Dictionary<string, IAppearanceStyle> styles = new Dictionary<string, IAppearanceStyle>();
			foreach (StyleData data in file.Styles ?? new StyleData[0])
			{
				BlockDefinition block = null;
				if (data.Block != null)
					blocks.TryGetValue(data.Block, out block);
				IAppearanceStyle style = collection.GetStyleFromName(data.Name, block);
				if (style == null)
				{
					AppearanceStyle created = new AppearanceStyle(doc, data.Name);
					created.mStyleBlock = block;
					created.mIsByInsertLayerStyle = data.ByInsertLayer;
					if (data.IsDefault && collection.mDefault == null)
						collection.mDefault = created;
					collection.Add(created);
					style = created;
				}
				styles[Key(data.Name, data.Block)] = style;
			}
			return styles;
		}

		private static string Key(string name, string block)
		{
			return (block ?? string.Empty) + "\u0001" + (name ?? string.Empty);
		}

		/// <summary>The length unit of the name, with its decimal places; the fallback when the name is unknown.</summary>
		private static AUnitsConverter FindConverter(string name, int decimals, AUnitsConverter fallback)
		{
			foreach (AUnitsConverter converter in Core.UnitsManager.GetConverters(Units.Length))
			{
				if (converter.Name == name)
				{
					converter.DecimalPlaces = decimals;
					return converter;
				}
			}
			return fallback;
		}

		/// <summary>Builds the nodes of the file under a container.</summary>
		private class Reader
		{
			private readonly Document mDocument;
			private readonly Dictionary<string, IAppearanceStyle> mStyles;
			private readonly Dictionary<string, BlockDefinition> mBlocks;

			public Reader(Document doc, Dictionary<string, IAppearanceStyle> styles, Dictionary<string, BlockDefinition> blocks)
			{
				mDocument = doc;
				mStyles = styles;
				mBlocks = blocks;
			}

			public void AddChildren(ANodeContainer parent, NodeData[] children)
			{
				foreach (NodeData data in children ?? new NodeData[0])
				{
					INode node = Make(data);
					if (node != null)
						parent.AddItem(node);
				}
			}

			private IAppearanceStyle Style(NodeData data)
			{
				IAppearanceStyle style = null;
				if (data.Style != null)
					mStyles.TryGetValue(Key(data.Style, data.StyleBlock), out style);
				return style;
			}

			private INode Make(NodeData data)
			{
				switch (data.Kind)
				{
				case "Figure":
				{
					Figure figure = new Figure();
					Attributes(figure, data);
					figure.ViewTransform.ViewportScale = data.ViewportScale;
					if (data.Position != null && data.Position.Length == 3)
						figure.ViewTransform.Position = new Vector3(data.Position[0], data.Position[1], data.Position[2]);
					AddChildren(figure, data.Children);
					return figure;
				}
				case "LayerGroup":
				{
					LayerGroup group = new LayerGroup();
					Attributes(group, data);
					AddChildren(group, data.Children);
					return group;
				}
				case "Layer":
				{
					Layer layer = new Layer(Style(data) ?? StyleManager.GetDefaultStyle(mDocument));
					Attributes(layer, data);
					layer.AutoLayer = data.AutoLayer;
					AddChildren(layer, data.Children);
					return layer;
				}
				case "Group":
				{
					Group group = new Group();
					group.Name = data.Name;
					AddChildren(group, data.Children);
					return group;
				}
				case "BlockRef":
				{
					BlockDefinition block = null;
					if (data.Block != null)
						mBlocks.TryGetValue(data.Block, out block);
					return MakeEntity(new BlockRef(block), data);
				}
				case "Text":
				{
					TextEntity text = new TextEntity(data.Text as ATextObject);
					float[] settings = data.TextSettings;
					if (settings != null && settings.Length == 6)
					{
						text.SetFontSize(settings[0]);
						text.SetFontWidthRatio(settings[1]);
						text.SetLineWeight(settings[2]);
						text.SetJustificationPoint(new Point3(settings[3], settings[4], settings[5]));
					}
					return MakeEntity(text, data);
				}
				case "Entity":
					return MakeEntity(new Entity(), data);
				}
				return null;
			}

			private static void Attributes(AttributedNodeContainer container, NodeData data)
			{
				container.Name = data.Name;
				container.Locked = data.Locked;
				container.Visibility = data.Visible;
				container.Packed = data.Packed;
			}

			private INode MakeEntity(AEntityNode entity, NodeData data)
			{
				entity.Name = data.Name;
				entity.SetTransform(ToMatrix(data.Transform), false);
				entity.mIsImage = data.IsImage;
				IAppearanceStyle style = Style(data);
				if (style != null)
					entity.SetStyle(style);
				Entity plain = entity as Entity;
				if (plain != null && data.Bounds != null && data.Bounds.Length == 6)
				{
					plain.mBounds = new Box3(new Point3(data.Bounds[0], data.Bounds[1], data.Bounds[2]),
						new Point3(data.Bounds[3], data.Bounds[4], data.Bounds[5]));
				}
				return entity;
			}
		}

		#endregion
	}
}

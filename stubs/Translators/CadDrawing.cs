// Stand-in for the reader of DWG, DWF and DXF files (an outside piece with no served package); not part of the product.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.OpenImportDialog;

namespace LANDEFEN.PlugIns.FileTranslators
{
	/// <summary>
	/// The layouts of a CAD drawing as the import dialogs show them. There is no DWG reader on
	/// this machine: a file is checked by its signature, and it then describes what every such
	/// drawing holds: the model space and the default paper layout (a DWF, one sheet of one layer).
	/// </summary>
	public class CadDrawing : IMultiLayoutDoc
	{
		private readonly PreviewInfoCollection<ILayoutInfo> mLayouts = new PreviewInfoCollection<ILayoutInfo>();
		private readonly PlotStyleType mPlotStyleType;
		private readonly string mFileName;

		private CadDrawing(PlotStyleType plotStyleType, string fileName)
		{
			mPlotStyleType = plotStyleType;
			mFileName = fileName;
		}

		/// <summary>Reads the file's layouts; an IOException when it is not a file of the kind.</summary>
		public static CadDrawing Read(string fileName)
		{
			string extension = Path.GetExtension(fileName).ToLowerInvariant();
			string head;
			using (StreamReader reader = new StreamReader(fileName, Encoding.ASCII))
			{
				head = extension == ".dxf" ? reader.ReadLine() + "\n" + reader.ReadLine() : new string(new char[] { (char)reader.Read(), (char)reader.Read(), (char)reader.Read(), (char)reader.Read() });
			}
			string signature = extension == ".dwg" ? "AC10" : extension == ".dwf" ? "(DWF" : "0\nSECTION";
			if (head.Replace(" ", "") != signature)
			{
				throw new IOException("'" + fileName + "' is not a " + extension.TrimStart('.').ToUpperInvariant() + " file.");
			}
			AUnitsConverter inches = Core.UnitsManager.InchesConverter;
			if (extension == ".dwf")
			{
				CadDrawing sheet = new CadDrawing(PlotStyleType.None, fileName);
				sheet.mLayouts.Add(new Layout("Sheet 1", new SizeF(11f, 8.5f), false, inches, true, null));
				return sheet;
			}
			CadDrawing drawing = new CadDrawing(PlotStyleType.ColorDependent, fileName);
			drawing.mLayouts.Add(new Layout("Model", SizeF.Empty, true, inches, false, null));
			drawing.mLayouts.Add(new Layout("Layout1", new SizeF(11f, 8.5f), false, inches, false, new Viewport("Viewport 1")));
			return drawing;
		}

		public PreviewInfoCollection<ILayoutInfo> Layouts
		{
			get { return mLayouts; }
		}

		/// <summary>An AutoCAD drawing (not a DWF sheet) is previewed by the DWG thumbnail.</summary>
		public bool UseCustomPreviewBox
		{
			get { return mPlotStyleType != PlotStyleType.None; }
		}

		public PlotStyleType PlotStyleType
		{
			get { return mPlotStyleType; }
		}

		public bool SupportBlockSubstitution
		{
			get { return mPlotStyleType != PlotStyleType.None; }
		}

		public bool Allow3DImport
		{
			get { return mPlotStyleType != PlotStyleType.None; }
		}

		/// <summary>The drawing's ISOLINES setting (AutoCAD's default).</summary>
		public int NumberOfIsoLines
		{
			get { return 4; }
		}

		public APreviewBox GetCustomPreviewBox()
		{
			return new DwgPreviewBox(mFileName);
		}

		/// <summary>
		/// The picture the file keeps of itself: its paper layout (the first layout with a page) as
		/// a sheet in the page's proportions with its viewports side by side half an inch in; with
		/// no paper layout, an empty sheet.
		/// </summary>
		public Image Thumbnail()
		{
			const int kSize = 160;
			ILayoutInfo paper = null;
			foreach (ILayoutInfo layout in mLayouts)
			{
				if (paper == null && !layout.PageSize.IsEmpty)
				{
					paper = layout;
				}
			}
			SizeF page = paper != null ? paper.PageSize : new SizeF(11f, 8.5f);
			float scale = (kSize - 20) / Math.Max(page.Width, page.Height);
			RectangleF sheet = new RectangleF((kSize - page.Width * scale) / 2, (kSize - page.Height * scale) / 2, page.Width * scale, page.Height * scale);
			Bitmap picture = new Bitmap(kSize, kSize);
			using (Graphics g = Graphics.FromImage(picture))
			{
				g.Clear(Color.White);
				g.DrawRectangle(Pens.Black, sheet.X, sheet.Y, sheet.Width, sheet.Height);
				if (paper != null && paper.Viewports != null)
				{
					float inset = 0.5f * scale;
					float width = (sheet.Width - inset) / paper.Viewports.Count - inset;
					for (int i = 0; i < paper.Viewports.Count; i++)
					{
						RectangleF frame = new RectangleF(sheet.X + inset + i * (width + inset), sheet.Y + inset, width, sheet.Height - 2 * inset);
						g.DrawRectangle(Pens.Gray, frame.X, frame.Y, frame.Width, frame.Height);
						g.DrawString(paper.Viewports[i].Name, SystemFonts.DefaultFont, Brushes.Gray, frame);
					}
				}
			}
			return picture;
		}

		private class Viewport : IViewportInfo
		{
			private readonly string mName;

			public Viewport(string name)
			{
				mName = name;
			}

			public string Name
			{
				get { return mName; }
			}

			public Image Preview
			{
				get { return null; }
			}

			public bool UseHLR
			{
				get { return false; }
			}
		}

		private class Layout : ILayoutInfo
		{
			private readonly string mName;
			private readonly SizeF mPageSize;
			private readonly bool mIsModelSpace;
			private readonly AUnitsConverter mUnits;
			private readonly bool mHasOneLayer;
			private readonly PreviewInfoCollection<IViewportInfo> mViewports;

			public Layout(string name, SizeF pageSize, bool isModelSpace, AUnitsConverter units, bool hasOneLayer, IViewportInfo viewport)
			{
				mName = name;
				mPageSize = pageSize;
				mIsModelSpace = isModelSpace;
				mUnits = units;
				mHasOneLayer = hasOneLayer;
				if (viewport != null)
				{
					mViewports = new PreviewInfoCollection<IViewportInfo>();
					mViewports.Add(viewport);
				}
			}

			public string Name
			{
				get { return mName; }
			}

			public Image Preview
			{
				get { return null; }
			}

			public SizeF PageSize
			{
				get { return mPageSize; }
			}

			public PageSizeUnits PageSizeUnit
			{
				get { return PageSizeUnits.Inches; }
			}

			public bool IsModelSpace
			{
				get { return mIsModelSpace; }
			}

			public AUnitsConverter LengthUnitConverter
			{
				get { return mUnits; }
			}

			/// <summary>The plot style table the layout names (none here).</summary>
			public string StyleSheet
			{
				get { return null; }
			}

			public PreviewInfoCollection<IViewportInfo> Viewports
			{
				get { return mViewports; }
			}

			public bool Expandable
			{
				get { return mViewports != null; }
			}

			/// <summary>True when the page is chosen on opening: the layout has none of its own.</summary>
			public bool SetPageSize
			{
				get { return mPageSize.IsEmpty; }
			}

			public bool UseHLR
			{
				get { return false; }
			}

			public bool HasOneLayer
			{
				get { return mHasOneLayer; }
			}
		}
	}
}

// Stand-in for the DWG, DWF and DXF translator plug-ins (outside pieces with no served package); not part of the product.
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.DWFImportWizard;
using LANDEFEN.UI.UILib.DWGImportWizard;
using LANDEFEN.UI.UILib.OpenImportDialog;

namespace LANDEFEN.PlugIns.FileTranslators
{
	/// <summary>What the user chose for the drawing in the import dialog.</summary>
	public class CadImportOptions
	{
		/// <summary>The layout or viewport brought in; the figure is named after it.</summary>
		public string Name;
		/// <summary>The page in metres (opening only), or empty to keep the page.</summary>
		public SizeF PageSize = SizeF.Empty;
		public string CanvasName;
		public AUnitsConverter DrawingUnit;
		public IAppearanceStyle DefaultStroke;
		public string StyleMap;
		public bool PackLayers;

		/// <summary>A canvas size in its unit, in metres.</summary>
		public static SizeF Metres(SizeF size, PageSizeUnits unit)
		{
			AUnitsConverter converter = CanvasInfo.GetUnitsConverter(unit);
			return new SizeF(converter.ConvertFrom(size.Width), converter.ConvertFrom(size.Height));
		}
	}

	/// <summary>
	/// Opens and imports CAD drawings: the file's layouts are shown in the import dialog, and the
	/// chosen layout comes in as a figure with the drawing's layer "0", on the chosen page, in the
	/// chosen units and stroke, with the style map applied.
	/// </summary>
	public abstract class CadTranslator : AFileTranslator
	{
		public override FileTranslatorCapabilities Capabilities
		{
			get { return FileTranslatorCapabilities.Open | FileTranslatorCapabilities.Import; }
		}

		/// <summary>The user's choices (from the dialog when interactive), or null when cancelled.</summary>
		protected abstract CadImportOptions Ask(CadDrawing drawing, Document document, bool open, bool interactive);

		/// <summary>The picture the drawing keeps of its layout.</summary>
		public override Image GetPreview(string fileName)
		{
			return CadDrawing.Read(fileName).Thumbnail();
		}

		public override Document OpenFile(string fileName, object options, bool interactive, bool showProgress)
		{
			CadDrawing drawing = CadDrawing.Read(fileName);
			Document document = Core.Scene.Document;
			CadImportOptions choice = Ask(drawing, document, true, interactive);
			if (choice == null)
			{
				OnCancelSuccessful();
				return null;
			}
			// A new document holding only the drawing.
			document.LoadContents(fileName, delegate
			{
				if (!choice.PageSize.IsEmpty)
				{
					document.PageSize = choice.PageSize;
					document.CanvasName = choice.CanvasName ?? CanvasDefaults.SearchName(choice.PageSize);
				}
				if (choice.DrawingUnit != null)
				{
					document.LengthConverter = choice.DrawingUnit;
				}
				Add(document, choice, fileName, showProgress);
			});
			return document;
		}

		public override bool ImportFile(string fileName, Document document, object options, bool interactive, bool showProgress)
		{
			CadImportOptions choice = Ask(CadDrawing.Read(fileName), document, false, interactive);
			if (choice == null)
			{
				return false;
			}
			Add(document, choice, fileName, showProgress);
			return true;
		}

		private void Add(Document document, CadImportOptions choice, string fileName, bool showProgress)
		{
			if (showProgress)
			{
				OnProgressStart();
			}
			Figure figure = new Figure();
			figure.Name = choice.Name;
			Layer layer = new Layer(choice.DefaultStroke ?? StyleManager.GetDefaultStyle(document));
			layer.Name = "0";
			layer.CadInfo = fileName;
			layer.Packed = choice.PackLayers;
			figure.AddItem(layer);
			document.AddItem(figure);
			if (!string.IsNullOrEmpty(choice.StyleMap))
			{
				document.LoadStyleMap(choice.StyleMap, true);
			}
			SetProgress(100);
			if (showProgress)
			{
				OnProgressEnd();
			}
		}
	}

	/// <summary>AutoCAD drawings (*.dwg), through the DWG import wizard.</summary>
	public class DWGTranslator : CadTranslator
	{
		public override string Description
		{
			get { return "AutoCAD drawings"; }
		}

		public override string[] Extensions
		{
			get { return new string[] { "dwg" }; }
		}

		protected override CadImportOptions Ask(CadDrawing drawing, Document document, bool open, bool interactive)
		{
			using (DWGImportWizard wizard = new DWGImportWizard())
			{
				DWGImportWizardContext context = wizard.Context;
				context.MultiLayoutDoc = drawing;
				context.Document = document;
				if (interactive && wizard.ShowWizard(App.TopLevelForm) != DialogResult.OK)
				{
					return null;
				}
				ILayoutInfo layout = context.SelectedLayout ?? drawing.Layouts[0];
				CadImportOptions choice = new CadImportOptions();
				choice.Name = context.SelectedViewport != null ? context.SelectedViewport.Name : layout.Name;
				CanvasInfo canvas = context.SelectedCanvasInfo;
				if (open && canvas != null)
				{
					choice.PageSize = CadImportOptions.Metres(new SizeF(canvas.CanvasWidth, canvas.CanvasHeight), canvas.CanvasUnit);
					choice.CanvasName = canvas.CanvasName;
				}
				choice.DrawingUnit = context.DrawingUnit;
				choice.DefaultStroke = context.DefaultStroke;
				choice.StyleMap = context.StyleMap;
				choice.PackLayers = context.PackLayers;
				return choice;
			}
		}
	}

	/// <summary>Design web format sheets (*.dwf), through the DWF import wizard.</summary>
	public class DWFTranslator : CadTranslator
	{
		public override string Description
		{
			get { return "Design web format files"; }
		}

		public override string[] Extensions
		{
			get { return new string[] { "dwf" }; }
		}

		protected override CadImportOptions Ask(CadDrawing drawing, Document document, bool open, bool interactive)
		{
			using (DWFImportWizard wizard = new DWFImportWizard())
			{
				DWFImportWizardContext context = wizard.Context;
				context.MultiLayoutDoc = drawing;
				context.Document = document;
				if (interactive && wizard.ShowWizard(App.TopLevelForm) != DialogResult.OK)
				{
					return null;
				}
				ILayoutInfo sheet = context.SelectedLayout ?? drawing.Layouts[0];
				CadImportOptions choice = new CadImportOptions();
				choice.Name = sheet.Name;
				if (open)
				{
					choice.PageSize = CadImportOptions.Metres(sheet.PageSize, sheet.PageSizeUnit);
				}
				choice.DrawingUnit = context.LengthUnitConverter;
				choice.DefaultStroke = context.DefaultStroke;
				choice.StyleMap = context.StyleMap;
				choice.PackLayers = context.PackLayers;
				return choice;
			}
		}
	}

	/// <summary>Drawing exchange files (*.dxf), through the single-form open-layout and import dialogs, titled as
	/// the UI names them (the dialogs choose their help topic by the title).</summary>
	public class DXFTranslator : CadTranslator
	{
		public override string Description
		{
			get { return "Drawing exchange files"; }
		}

		public override string[] Extensions
		{
			get { return new string[] { "dxf" }; }
		}

		protected override CadImportOptions Ask(CadDrawing drawing, Document document, bool open, bool interactive)
		{
			CadImportOptions choice = new CadImportOptions();
			if (open)
			{
				using (OpenLayoutDialog dialog = new OpenLayoutDialog("Open Layout and Viewports", drawing, true, true, true, true))
				{
					if (interactive && dialog.ShowDialog(App.TopLevelForm) != DialogResult.OK)
					{
						return null;
					}
					choice.Name = dialog.SelectedViewport != null ? dialog.SelectedViewport.Name : dialog.SelectedLayout.Name;
					choice.PageSize = CadImportOptions.Metres(dialog.LayoutSize, dialog.PageSizeUnit);
					choice.CanvasName = dialog.CanvasName;
					choice.DrawingUnit = dialog.DrawingUnit;
					choice.DefaultStroke = dialog.DefaultStroke;
					choice.StyleMap = dialog.StyleMapFile;
					choice.PackLayers = dialog.PackLayers;
				}
			}
			else
			{
				using (OpenImportDialog dialog = new OpenImportDialog("Import Layout and Viewports", drawing, false, true, true))
				{
					if (interactive && dialog.ShowDialog(App.TopLevelForm) != DialogResult.OK)
					{
						return null;
					}
					choice.Name = dialog.SelectedViewport != null ? dialog.SelectedViewport.Name : dialog.SelectedLayout.Name;
					choice.DrawingUnit = dialog.DrawingUnit;
					choice.DefaultStroke = dialog.DefaultStroke;
					choice.StyleMap = dialog.StyleMapFile;
				}
			}
			return choice;
		}
	}
}

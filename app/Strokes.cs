// The host's strokes; stand in for the host program's stroke plug-in and stroke library; not part of the product.
using System;
using System.Collections.Generic;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Display;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ToolBar;

namespace LANDEFEN.Host
{
	/// <summary>A stroke: a line of one width (in points) along the shapes a style draws.</summary>
	public class SolidStroke : AProcNode, IPipeline
	{
		public static readonly SolidStrokeClassDesc msCD = new SolidStrokeClassDesc();
		private static readonly FloatInSocketDesc msWidth = new FloatInSocketDesc("Width", "Width", 1f, 0f, 1000f, 0f, 10f, 0.1f, 2, null);

		public SolidStroke(string name, float width)
		{
			AddInSocket(msWidth);
			Name = name;
			InSockets[0].SetValue(Core.AnimationManager.ReferenceTime, width);
		}

		public float Width
		{
			get { return (float)InSockets[0].GetValue(Core.AnimationManager.ReferenceTime); }
		}

		public class SolidStrokeClassDesc : ProcNodeClassDesc
		{
			public SolidStrokeClassDesc()
			{
				Name = "Solid Stroke";
				Core.CategoryManager.RegisterCategory(StyleManager.StrokesCategory, "Strokes");
				Category = Core.CategoryManager[StyleManager.StrokesCategory];
			}
		}
	}

	/// <summary>
	/// Puts a stroke into every style of a document in place of the strokes the style has: a copy
	/// of the stroke given at its width times the scale, or none. The stroke library it brings
	/// into documents holds three widths of solid stroke.
	/// </summary>
	public class StrokeReplacer : IReplaceStrokes
	{
		private static readonly string[] msLibraryNames = { "Default Stroke", "Thin Stroke", "Bold Stroke" };
		private static readonly float[] msLibraryWidths = { 1f, 0.5f, 2f };

		public static void ClassInit(Type thisType)
		{
			Core.RegisterService(typeof(IReplaceStrokes), new StrokeReplacer());
		}

		public List<IPipeline> GetStrokesFromStyle(IAppearanceStyle style)
		{
			List<IPipeline> strokes = new List<IPipeline>();
			foreach (PipelineConnection connection in style.Connections)
			{
				if (connection.Connection is SolidStroke)
				{
					strokes.Add((SolidStroke)connection.Connection);
				}
			}
			return strokes;
		}

		public void ReplaceStrokesInAllStyles(IPipeline newPipeline, float scale, Document doc)
		{
			SolidStroke stroke = newPipeline as SolidStroke;
			foreach (IAppearanceStyle style in StyleManager.MakeCollection(doc, AppearanceStyleCollectionIDs.DocumentStyles))
			{
				List<PipelineConnection> connections = new List<PipelineConnection>();
				foreach (PipelineConnection connection in style.Connections)
				{
					if (!(connection.Connection is SolidStroke))
					{
						connections.Add(connection);
					}
				}
				if (stroke != null)
				{
					connections.Add(new PipelineConnection(new SolidStroke(stroke.Name, stroke.Width * scale), false));
				}
				StyleManager.SetConnections(style, connections);
			}
		}

		/// <summary>Brings the stroke library into the document when its strokes are not there yet.</summary>
		public static void LoadLibrary(Document doc)
		{
			IAppearanceStyleCollection strokes = StyleManager.MakeCollection(doc, AppearanceStyleCollectionIDs.StyleStrokes);
			for (int i = 0; i < msLibraryNames.Length; i++)
			{
				if (strokes.GetStyleFromName(msLibraryNames[i], null) == null)
				{
					IAppearanceStyle style = StyleManager.GetDefaultStyle(doc).DuplicateStyle(doc, AppearanceStyleCollectionIDs.StyleStrokes);
					style.Name = msLibraryNames[i];
					StyleManager.SetConnections(style, new[] { new PipelineConnection(new SolidStroke(msLibraryNames[i], msLibraryWidths[i]), false) });
				}
			}
		}

		/// <summary>Opens the dialog that replaces the strokes of all the document's styles.</summary>
		[ActionDesc(ID = "Action.Styles.ReplaceStrokes", UIName = "Replace Strokes...",
			Description = "Puts one stroke, scaled, in all the document's styles", CategoryID = "Category.Actions.Styles")]
		public static void ReplaceStrokes()
		{
			LoadLibrary(Core.ActiveUIContext.Document);
			using (GlobalStrokeDialog dialog = new GlobalStrokeDialog())
			{
				dialog.ShowDialog(App.TopLevelForm);
			}
			App.DisplayManager.RequestRedrawViews(ADisplayManager.RedrawModeType.Invalidate);
		}

		/// <summary>
		/// Opens the parameters of the stroke in effect in a form of their own: the stroke of the
		/// creation style, or of the active layer's style while new objects take the layer's; a
		/// style without a stroke of its own draws with the library's default stroke.
		/// </summary>
		[ActionDesc(ID = "Action.Styles.StrokeParameters", UIName = "Stroke Parameters...",
			Description = "Shows the parameters of the current style's stroke", CategoryID = "Category.Actions.Styles")]
		public static void StrokeParameters()
		{
			Document doc = Core.ActiveUIContext.Document;
			IAppearanceStyle style = ObjectCreationManager.Style ?? Core.ActiveUIContext.ActiveLayer.Style;
			List<IPipeline> strokes = new StrokeReplacer().GetStrokesFromStyle(style);
			if (strokes.Count == 0)
			{
				LoadLibrary(doc);
				strokes = new StrokeReplacer().GetStrokesFromStyle(StyleManager.MakeCollection(doc, AppearanceStyleCollectionIDs.StyleStrokes).GetStyleFromName(msLibraryNames[0], null));
			}
			new ProcNodeForm((SolidStroke)strokes[0], false).Show();
		}
	}
}

// The host's strokes; stand in for the host program's stroke plug-in and stroke library; not part of the product.
using System;
using System.Collections.Generic;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.Appearances;
using LANDEFEN.CoreApi.SceneGraph;
using LANDEFEN.Display;
using LANDEFEN.MathLib;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.ToolBar;

namespace LANDEFEN.Host
{
	/// <summary>
	/// A stroke: a line of one width (in points) along the shapes a style draws, with its colour,
	/// dashes, ends, texture and the object it may follow. The parameters its own panel shows (see
	/// StrokeUIHandler) are left out of the generated ones.
	/// </summary>
	public class SolidStroke : AProcNode, IPipeline
	{
		public static readonly SolidStrokeClassDesc msCD = new SolidStrokeClassDesc();
		private static readonly FloatInSocketDesc msWidth = new FloatInSocketDesc("Width", "Width", 1f, 0f, 1000f, 0f, 10f, 0.1f, 2, null);
		private static readonly IntInSocketDesc msDashes = new IntInSocketDesc("Dashes", "Dashes", 0, 0, 100, 1);
		private static readonly BoolInSocketDesc msScaleWithObject = new BoolInSocketDesc("ScaleWithObject", "Scale With Object", true);
		private static readonly ColorInSocketDesc msColor = new ColorInSocketDesc("Color", "Colour", new FColor(0f, 0f, 0f, 1f));
		private static readonly OptionListInSocketDesc msCap = new OptionListInSocketDesc("Cap", "Cap", 0,
			new object[] { 0, 1, 2 }, new string[] { "Butt", "Round", "Square" });
		private static readonly TextureInSocketDesc msTexture = new TextureInSocketDesc("Texture", "Texture", "Texture File");
		private static readonly StringInSocketDesc msTextureFile = new StringInSocketDesc("TextureFile", "Texture File", "") { AutoUI = false };
		private static readonly EntityInSocketDesc msFollow = new EntityInSocketDesc("Follow", "Follow Object");
		private static readonly FloatInSocketDesc msOpacity = new FloatInSocketDesc("Opacity", "Opacity", 1f, 0f, 1f, 0f, 1f, 0.01f, 0, null) { AutoUI = false };
		private static readonly FloatInSocketDesc msAlignment = new FloatInSocketDesc("Alignment", "Alignment", 0.5f, 0f, 1f, 0f, 1f, 0.005f, 0, null) { AutoUI = false };
		private static readonly FloatInSocketDesc msDashLength = new FloatInSocketDesc("DashLength", "Dash Length", 0.005f, 0f, 1f, 0f, 0.05f, 0.001f, 3, null) { AutoUI = false };
		private static readonly BoolInSocketDesc msKeepDashes = new BoolInSocketDesc("KeepDashes", "Keep Dashes", false) { AutoUI = false };
		private static readonly FloatInSocketDesc msOffset = new FloatInSocketDesc("Offset", "Offset", 0f, -1f, 1f, -0.05f, 0.05f, 0.001f, 3, null) { AutoUI = false };
		private static readonly FloatInSocketDesc msAngle = new FloatInSocketDesc("Angle", "Angle", 0f, (float)-Math.PI, (float)Math.PI, (float)-Math.PI, (float)Math.PI, 0.01f, 2, null) { AutoUI = false };
		private static readonly OptionListInSocketDesc msJoin = new OptionListInSocketDesc("Join", "Join", 0,
			new object[] { 0, 1, 2 }, new string[] { "Miter", "Round", "Bevel" }) { AutoUI = false };
		private static readonly OptionListInSocketDesc msPattern = new OptionListInSocketDesc("Pattern", "Pattern", 0,
			new object[] { 0, 1, 2 }, new string[] { "Solid", "Dashed", "Dotted" }) { AutoUI = false };
		private static readonly ColorInSocketDesc msGapColor = new ColorInSocketDesc("GapColor", "Gap Colour", new FColor(1f, 1f, 1f, 1f)) { AutoUI = false };
		private static readonly ColorInSocketDesc msCasingColor = new ColorInSocketDesc("CasingColor", "Casing Colour", new FColor(0f, 0f, 0f, 1f)) { AutoUI = false };

		public SolidStroke(string name, float width)
		{
			foreach (InSocketDesc desc in new InSocketDesc[] { msWidth, msDashes, msScaleWithObject, msColor, msCap, msTexture, msTextureFile, msFollow,
				msOpacity, msAlignment, msDashLength, msKeepDashes, msOffset, msAngle, msJoin, msPattern, msGapColor, msCasingColor })
			{
				AddInSocket(desc);
			}
			Name = name;
			InSockets[0].SetValue(Core.AnimationManager.ReferenceTime, width);
		}

		public float Width
		{
			get { return (float)InSockets[0].GetValue(Core.AnimationManager.ReferenceTime); }
		}

		/// <summary>A stroke of the same name and parameters, its width times the scale.</summary>
		public SolidStroke Scaled(float scale)
		{
			SolidStroke copy = new SolidStroke(Name, Width * scale);
			for (int i = 1; i < InSockets.Count; i++)
			{
				copy.InSockets[i].SetValue(Core.AnimationManager.ReferenceTime, InSockets[i].GetValue(Core.AnimationManager.ReferenceTime));
			}
			return copy;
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
					connections.Add(new PipelineConnection(stroke.Scaled(scale), false));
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

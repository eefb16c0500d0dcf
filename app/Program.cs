// The program's start: stands in for the host program that loads the UI; not part of the product.
using System;
using System.Reflection;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.BitmapApi;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.PlugIns.FileTranslators;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	public static class Program
	{
		public const string MainMenuSite = "MainMenu";

		private static PaletteManager msPalettes;

		[STAThread]
		public static void Main()
		{
			// An error nothing handled ends the program; the drawing is kept in a crash backup first.
			Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e)
			{
				Console.Error.WriteLine(e.Exception);
				string backup = FileIO.SaveCrashBackupFile();
				if (backup.Length > 0)
				{
					MessageBox.Show("The program has to close. The drawing was saved to " + backup + ".", App.TopLevelForm.Text);
				}
				Environment.Exit(1);
			};
			Application.Run(Start());
			msPalettes.ShuttingDown();
			DesktopManager.DisposeDesktops();
			((CIPManager)Core.CIPManager).UninitCIP();
			Core.Shutdown();
		}

		/// <summary>
		/// Loads the UI as the host does and returns the shown main window.
		/// </summary>
		public static MainForm Start()
		{
			// The programs Windows has (charmap.exe) are found on the path whatever the working folder; their stand-ins are beside the program.
			Environment.SetEnvironmentVariable("PATH", AppDomain.CurrentDomain.BaseDirectory + System.IO.Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			CustomControlDefaults.Manager = new DefaultsAdapter();
			Core.CorePreferencesManager.DebugFlag["UseNewPalettes"] = true;
			Core.CorePreferencesManager.DebugFlag["PerformanceTuning"] = true;
			Core.RegisterService(typeof(ABitmapManager), new BitmapManager());
			Core.RegisterService(typeof(IBitmapRender), new BitmapRender());
			FileTranslatorManager.RegisterFileTranslator(new IRFTranslator());
			FileTranslatorManager.RegisterFileTranslator(new DWGTranslator());
			FileTranslatorManager.RegisterFileTranslator(new DWFTranslator());
			FileTranslatorManager.RegisterFileTranslator(new DXFTranslator());
			FileTranslatorManager.RegisterFileTranslator(new BitmapTranslator());

			LoadPlugIn(typeof(AAppForm).Assembly);
			LoadPlugIn(typeof(Program).Assembly);
			Core.PreferencesManager.RegisterPreferences(typeof(UIPreferences));
			Core.PreferencesManager.RegisterPreferences(typeof(AutoSavePreferences));
			Core.PreferencesManager.RegisterPreferences(typeof(DocumentPreferences));
			// The core's category of the desktop commands, which the UI files them under.
			Core.CategoryManager.RegisterCategory("Category.Actions.UserInterface.Desktops", "Desktops");
			Core.TypeManager.PlugInsLoaded();

			MainForm form = new MainForm();
			App.TopLevelForm = form;
			App.DockPanel = form.DockPanel;
			MessageFilter.InstallMessageFilter(form);
			LANDEFEN.Win32Host.HelpKey.Install();

			ActionGroupManager.LoadFile(ActionGroupManager.StandardActionGroupFile);
			UIManager.RegisterMenuSite(MainMenuSite, "Main Menu", "Action.Menus.MainMenu");
			App.MainMenuBuilder = form.BuildMainMenu;
			KeyboardManager.LoadStandardKeyboardFile();

			form.Show();
			Settings.FollowAutoLayerSettings();
			// The scene's first document makes its UI context the active one; the desktop's
			// controls find it there.
			LANDEFEN.CoreApi.SceneGraph.Document document = Core.Scene.Document;
			// The document's viewport; the desktop's view frame shows it.
			App.ActiveViewport = ViewportClassDesc.Watched(new LANDEFEN.Components.Viewport.ViewPanelAPI.AViewport());
			DesktopManager.CurDesktop = DesktopManager.StandardFile;

			PaletteManager palettes = msPalettes = new PaletteManager();
			App.PaletteFinder = palettes.GetPalette;
			App.CleanScreenToggler = palettes.ToggleCleanScreen;
			palettes.RegisterPalette(typeof(ToolsPalette).FullName, ToolsPalette.ActionID, "Tools", "Tools",
				"The tools, their options and the style and layer lists",
				new PaletteStateInfo(true, false, false, DockState.WindowRight, 0, 1f, 0, 1f,
					new System.Drawing.Point(40, 120), 260, 300, 260, 300));
			palettes.RegisterPalette(typeof(PropertiesPalette).FullName, PropertiesPalette.ActionID, "Properties", "Properties",
				"The properties of the selected objects",
				new PaletteStateInfo(new System.Drawing.Point(300, 150), 240, 160));
			palettes.RegisterPalette(typeof(TextPalette).FullName, TextPalette.ActionID, "Text", "Text",
				"The font, size, colour and justification of the selected text or of new text",
				new PaletteStateInfo(new System.Drawing.Point(760, 420), 220, 320));
			palettes.RegisterPalette(typeof(StyleSearchPalette).FullName, StyleSearchPalette.ActionID, "Style Search", "Style Search",
				"Searches of the document's styles and the styles they find",
				new PaletteStateInfo(new System.Drawing.Point(740, 300), 220, 220));
			palettes.RegisterPalette(typeof(BlocksPalette).FullName, BlocksPalette.ActionID, "Blocks", "Blocks",
				"The document's blocks and block searches; places the chosen block",
				new PaletteStateInfo(new System.Drawing.Point(720, 120), 280, 240));
			palettes.RegisterPalette(typeof(AnimationPalette).FullName, AnimationPalette.ActionID, "Animation", "Animation",
				"The track and curve editors of the animated values",
				new PaletteStateInfo(new System.Drawing.Point(200, 380), 420, 320));
			palettes.RegisterPalette(typeof(DocMapPalette).FullName, DocMapPalette.ActionID, "Figures and Layers", "Figures and Layers",
				"The document's figures and their layers",
				new PaletteStateInfo(true, false, false, DockState.WindowRight, 0, 1f, 1, 0.2f,
					new System.Drawing.Point(40, 440), 260, 60, 260, 60));
			palettes.RegisterPalette(typeof(StylesPalette).FullName, StylesPalette.ActionID, "Styles", "Styles",
				"The document's styles",
				new PaletteStateInfo(true, false, false, DockState.WindowRight, 0, 1f, 2, 0.2f,
					new System.Drawing.Point(40, 520), 260, 60, 260, 60));
			palettes.MakeActionItems();
			Core.ActionManager["Action.Tool.StatusBar"].Checked = true;
			form.BuildMainMenu();
			palettes.ShowInitialPalettes();

			Core.Startup();
			((CIPManager)Core.CIPManager).InitCIP(form.Handle);
			LANDEFEN.ToolAPI.ATool.ActiveTool = Tools.SelectTool.msCD.GetTool();
			QuickTour.ShowAtStart();
			App.ActiveViewport.ZoomPageSize();
			// The drawing's view has the keyboard focus, so keys go to the drawing's shortcuts.
			App.ActiveViewport.SceneVisualizer.Window.Focus();
			return form;
		}

		/// <summary>
		/// Registers a plug-in assembly: its types and actions with the core, its custom controls
		/// and layout commands with the UI.
		/// </summary>
		static void LoadPlugIn(Assembly assembly)
		{
			Core.ActionManager.RegisterAssembly(assembly);
			Core.TypeManager.RegisterAssembly(assembly);
			foreach (Type t in assembly.GetTypes())
			{
				if (t.IsAbstract)
					continue;
				if (t.IsSubclassOf(typeof(ACustomControlClassDesc)))
					ACustomControlClassDesc.RegisterCustomControl(t);
				else if (t.IsSubclassOf(typeof(ALayoutCommand)))
					ALayoutCommand.RegisterCommand(t);
				else if (t.IsSubclassOf(typeof(AWidgetGenerator)))
					UIManager.RegisterWidgetHandler(t);
				else if (t.IsSubclassOf(typeof(AUIHandler)))
					UIManager.RegisterUIHandler(t);
				else if (t.IsSubclassOf(typeof(APipelineUIHandler)))
					UIManager.RegisterPipelineUIHandler(t);
				else if (t.IsSubclassOf(typeof(AAggregatorUIHandler)))
					UIManager.RegisterAggregatorUIHandler(t);
				else if (t.IsSubclassOf(typeof(UI.UILib.ElementPropertyManager.AElementProperty)))
					UI.UILib.ElementPropertyManager.ElementPropertyManager.RegisterProperty(t);
				else if (t.IsSubclassOf(typeof(LANDEFEN.ToolAPI.ATool)))
					LANDEFEN.ToolAPI.ATool.AddToolClass((LANDEFEN.ToolAPI.AToolClassDesc)Core.TypeManager.GetClassDesc(t));
			}
		}
	}
}

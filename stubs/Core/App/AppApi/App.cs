// Stand-in for the application core (LANDEFEN.AppApi); not part of the product.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.Display;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.AppApi
{
	/// <summary>
	/// The application object: the main window and the pieces hanging off it. The program's start
	/// sets TopLevelForm, DockPanel, ActiveViewport and the three hooks
	/// (PaletteFinder, CleanScreenToggler, MainMenuBuilder) where the host would set them; the
	/// status bar and the secondary view register themselves when they are activated.
	/// </summary>
	public static class App
	{
		private static readonly MRUFileList msMRUFileList = new MRUFileList();
		private static readonly ADisplayManager msDisplayManager = new DisplayManager();
		private static string msSerialNumber = string.Empty;

		/// <summary>The main window (an AAppForm).</summary>
		public static Form TopLevelForm { get; set; }

		/// <summary>The main window's palette dock panel.</summary>
		public static DockPanel DockPanel { get; set; }

		/// <summary>The status bar currently shown; V12StatusBar sets and clears it.</summary>
		public static IStatusStrip StatusBar { get; set; }

		/// <summary>The secondary view currently shown; SecondaryView sets and clears it.</summary>
		public static Control SecondaryView { get; set; }

		/// <summary>The command mode stack that drives the viewports.</summary>
		public static CommandModeManager CommandModeManager
		{
			get { return CommandModeManager.Instance; }
		}

		/// <summary>The viewport that has the focus; the same as AViewport.ActiveViewport.</summary>
		public static AViewport ActiveViewport
		{
			get { return AViewport.ActiveViewport; }
			set { AViewport.ActiveViewport = value; }
		}

		public static ADisplayManager DisplayManager
		{
			get { return msDisplayManager; }
		}

		public static MRUFileList MRUFileList
		{
			get { return msMRUFileList; }
		}

		/// <summary>True while an object creation tool runs.</summary>
		public static bool ObjectCreationToolIsActive { get; set; }

		/// <summary>The product serial number; empty until the start sets one.</summary>
		public static string SerialNumber
		{
			get { return msSerialNumber; }
			set { msSerialNumber = value ?? string.Empty; }
		}

		/// <summary>Looks up an open palette by its action ID; set by the start to the palette manager's lookup.</summary>
		public static Func<string, Control> PaletteFinder { get; set; }

		/// <summary>Toggles clean screen; set by the start to the palette manager's toggle.</summary>
		public static Action CleanScreenToggler { get; set; }

		/// <summary>Rebuilds the main window's menu; set by the start.</summary>
		public static Action MainMenuBuilder { get; set; }

		public static Font DefaultUIFont
		{
			get { return Control.DefaultFont; }
		}

		public static Font GetUIFont(float size, FontStyle style)
		{
			return new Font(DefaultUIFont.FontFamily, size, style);
		}

		/// <summary>The palette's control for the action ID, or null when it is not open.</summary>
		public static Control GetPalette(string actionID)
		{
			return PaletteFinder == null ? null : PaletteFinder(actionID);
		}

		public static void ToggleCleanScreen()
		{
			if (CleanScreenToggler != null)
			{
				CleanScreenToggler();
			}
		}

		public static void UpdateMainMenu()
		{
			if (MainMenuBuilder != null)
			{
				MainMenuBuilder();
			}
		}

		/// <summary>Shows "name - application" in the main window's caption, or only the application name for an unnamed document.</summary>
		public static void UpdateTitleBar()
		{
			if (TopLevelForm == null)
			{
				return;
			}
			string fileName = null;
			if (LANDEFEN.CoreApi.Core.Scene != null)
			{
				fileName = LANDEFEN.CoreApi.Core.Scene.CurrentFileName;
			}
			TopLevelForm.Text = string.IsNullOrEmpty(fileName)
				? AppInterface.ApplicationName
				: Path.GetFileName(fileName) + " - " + AppInterface.ApplicationName;
		}

		/// <summary>Repaints every open window now, so nothing waits for a paint message.</summary>
		public static void ForceUpdateWindows()
		{
			foreach (Form form in Application.OpenForms)
			{
				form.Update();
			}
		}

		public static DragDropEffects DoDragDrop(Control source, object data, DragDropEffects allowedEffects)
		{
			return source.DoDragDrop(data, allowedEffects);
		}
	}
}

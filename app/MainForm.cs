// The host's main window; stands in for the host program; not part of the product.
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Main window: the palette dock panel fills it, and the desktop, which the UI adds to the form
	/// itself, is kept over the dock panel's middle cell.
	/// </summary>
	public class MainForm : AAppForm
	{
		private DockPanel mDockPanel;
		private Panel mDesktopArea;

		public MainForm()
		{
			Text = "LANDEFEN";
			ClientSize = new System.Drawing.Size(1024, 720);
			mDockPanel = new DockPanel();
			mDesktopArea = new Panel();
			mDesktopArea.Dock = DockStyle.Fill;
			mDockPanel.Controls.Add(mDesktopArea, 1, 1);
			Controls.Add(mDockPanel);
			mDesktopArea.SizeChanged += delegate { PlaceDesktops(); };
			mDesktopArea.LocationChanged += delegate { PlaceDesktops(); };
			Core.Scene.SceneEvent += SceneEvent;
		}

		/// <summary>
		/// A new document without a file name (one started from a template) is named as the UI
		/// names new documents, with the number it took for it.
		/// </summary>
		private void SceneEvent(object source, SceneEventArgs e)
		{
			if (e.Type == SceneEventArgs.EventType.NewDocument && string.IsNullOrEmpty(Core.Scene.CurrentFileName))
			{
				Core.Scene.Document.DataManager.CurrentFileName = FileIO.UntitledDocumentName + "-" + (NewFileData.NameCount - 1);
			}
		}

		public DockPanel DockPanel
		{
			get { return mDockPanel; }
		}

		public void BuildMainMenu()
		{
			MenuItem site = UIManager.GetMenuSite(Program.MainMenuSite).Menu;
			MainMenu menu = new MainMenu();
			while (site.MenuItems.Count > 0)
			{
				MenuItem item = site.MenuItems[0];
				site.MenuItems.RemoveAt(0);
				menu.MenuItems.Add(item);
			}
			Menu = menu;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (!e.Cancel && !FileIO.CheckForSave())
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Windows activates the window whose menu bar is clicked, giving the focus back to its
		/// active control, so the open menu reads the keys; Mono with no window manager does not
		/// (the focus stayed in a floating palette or, after a dialog, in no window).
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x00A1 && !ContainsFocus) // WM_NCLBUTTONDOWN
			{
				Focus();
			}
			base.WndProc(ref m);
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control != mDockPanel)
			{
				e.Control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
				e.Control.BringToFront();
				PlaceDesktops();
			}
		}

		private void PlaceDesktops()
		{
			foreach (Control control in Controls)
			{
				if (control != mDockPanel)
				{
					control.Bounds = mDesktopArea.Bounds;
				}
			}
		}
	}
}

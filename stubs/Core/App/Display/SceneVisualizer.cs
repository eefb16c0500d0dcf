// Stand-in for the application core (LANDEFEN.Display); not part of the product.
using System.Windows.Forms;
using LANDEFEN.Components.Viewport.ViewPanelAPI;

namespace LANDEFEN.Display
{
	/// <summary>What draws a view's scene: the view and the window it draws into.</summary>
	public class SceneVisualizer
	{
		private readonly AView3D mView;
		private readonly Control mWindow;

		public SceneVisualizer(AView3D view, Control window)
		{
			mView = view;
			mWindow = window;
		}

		public AView3D View
		{
			get { return mView; }
		}

		/// <summary>The window the scene is drawn into.</summary>
		public Control Window
		{
			get { return mWindow; }
		}
	}
}

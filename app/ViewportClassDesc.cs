// The host's viewport control descriptor; stands in for the host program's viewport plug-in; not part of the product.
using System.Windows.Forms;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib;
using LANDEFEN.UI.UILib.PerformanceTunning;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Lets a desktop's view frame show the core's viewport.
	/// </summary>
	class ViewportClassDesc : ACustomControlClassDesc
	{
		public static ViewportClassDesc msCD = new ViewportClassDesc();

		public ViewportClassDesc()
		{
			Name = "Viewport";
			ActionCategoryID = "Category.Actions.Views";
			ActionID = "Action.CustomControls.Viewport";
			ActionDescription = "The drawing's page";
			FixedWidth = false;
			FixedHeight = false;
			Dockable = true;
			Floatable = true;
			CreateFloaterAction = true;
			CreateSecondaryViewAction = true;
		}

		/// <summary>
		/// The document's viewport, which the program makes with the document, is shown by the
		/// first frame that asks for a viewport; every other frame gets one of its own.
		/// </summary>
		public override Control GetCustomControl()
		{
			AViewport viewport = AViewport.ActiveViewport;
			if (viewport != null && viewport.Parent == null && !viewport.IsDisposed)
			{
				return viewport;
			}
			return Watched(new AViewport());
		}

		/// <summary>A viewport, watched by a busy notice for its long redraws while it lives.</summary>
		public static AViewport Watched(AViewport viewport)
		{
			CanvasWorkingMonitor monitor = new CanvasWorkingMonitor(viewport);
			viewport.Disposed += delegate { monitor.Dispose(); };
			return viewport;
		}

		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}
	}
}

namespace LANDEFEN.UI.UILib
{
    ///<summary> 
    ///This interface allows viewers to respond to activate/deactivate notifications.
    ///This is helpful for viewers that need to do extra processing (e.g. Opengl viewers use this to
    ///share display list, vertext buffer and other graphics object across multipler viewers).
    ///</summary>
    public interface IViewChangeNotification
	{
		/// <summary>
		/// Called as the viewer becomes active; per-viewer work started here belongs undone in
		/// Deactivate.
		/// </summary>
		void Activate();
		void Deactivate();
	}	
}

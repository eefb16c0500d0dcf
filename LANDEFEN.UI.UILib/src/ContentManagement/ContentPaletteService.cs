/*
 * Handler signature taking a sender and ActivateUIEventArgs for UI activation.
 */
namespace LANDEFEN.UI.UILib.ContentManagement
{
	public delegate void ActivateUIEventHandler(object sender, ActivateUIEventArgs args);
}

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Button a content UI offers for the toolbar of its palette page (see AContentUI.Commands).
	/// </summary>
	public class CommonToolBarButton : PushButton
	{
	}
}

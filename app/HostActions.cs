// The host's own actions; stands in for the host program; not part of the product.
using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	/// <summary>
	/// Actions of the host that open parts of the UI which the UI itself gives no action.
	/// </summary>
	static class HostActions
	{
		[ActionDesc(
			ID = "Action.UI.CustomizeUI",
			UIName = "Resource.UI.UILib.CUI_Customize UI",
			Description = "Opens the editor of the desktop's layout",
			CategoryID = "Category.Actions.UserInterface")]
		public static void CustomizeUI()
		{
			CUIForm.CUIMode();
		}
	}
}

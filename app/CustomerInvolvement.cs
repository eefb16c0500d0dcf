// The host's Help > Customer Involvement Program; stands in for the host program; not part of the product.
using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib;

namespace LANDEFEN.Host
{
	public static class CustomerInvolvement
	{
		/// <summary>Asks again whether the user takes part in the customer involvement program.</summary>
		[ActionDesc(ID = "Action.Host.CustomerInvolvementProgram", UIName = "Customer Involvement Program",
			MenuItemName = "Customer &Involvement Program...", Description = "Asks whether you take part in the customer involvement program",
			CategoryID = "Category.Actions.Help")]
		public static void CustomerInvolvementProgram()
		{
			((CIPManager)Core.CIPManager).OptInCIP();
		}
	}
}

// Stand-in for the application core (LANDEFEN.AppApi); not part of the product.
using System.Windows.Forms;

namespace LANDEFEN.AppApi
{
	public static class AppInterface
	{
		/// <summary>The product name of the running program.</summary>
		public static string ApplicationName
		{
			get { return Application.ProductName; }
		}
	}
}

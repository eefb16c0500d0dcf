// Stand-in for the application core (LANDEFEN.AppApi); not part of the product.
using System.Windows.Forms;

namespace LANDEFEN.AppApi
{
	/// <summary>The status bar as the application sees it (App.StatusBar).</summary>
	public interface IStatusStrip
	{
		string Status { get; set; }
		string DebugStatus { get; set; }
		void AddItem(ToolStripItem item);
		void RemoveItem(ToolStripItem item);
		void SetStatusButtonState(bool value);
	}
}

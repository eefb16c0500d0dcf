using LANDEFEN.UI.CustomControls;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Interface to return the shortcut table associated with
	/// context id.
	/// </summary>
	public interface IShortcutTableIndexer
	{
		ShortcutTable this[string context] { get; }
	}
}

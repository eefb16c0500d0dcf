/*
 * Internal enum of UI context changes: entering or leaving the block editor.
 */
namespace LANDEFEN.UI.UILib
{
	internal enum UIContextChangeType
	{
		None,
		EnterBlockEditor,
		ExitBlockEditor,
	}
}

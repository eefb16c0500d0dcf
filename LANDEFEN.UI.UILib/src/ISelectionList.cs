/*
 * Handler signature for UI selection changes, carrying AUISelectionEventArgs.
 */
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
    public delegate void UISelectionChangedHandler(object sender, AUISelectionEventArgs e);
}

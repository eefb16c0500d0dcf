/*
 * Handler signature taking a sender and KeypressInvokeArgs for keypress invocation.
 */
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib
{
	public delegate void KeypressInvokeHander(object sender, KeypressInvokeArgs args);
}

/*
 * Placeholder label for an empty layout slot: centred text, a single border, and the localized
 * "CUI_Empty" text.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	internal class EmptyControl : V12Label
	{
		public EmptyControl()
		{
			this.TextAlign = ContentAlignment.MiddleCenter;
			this.BorderStyle = BorderStyle.FixedSingle;
			Text = StringTable.GetString("CUI_Empty");
		}
	}
}

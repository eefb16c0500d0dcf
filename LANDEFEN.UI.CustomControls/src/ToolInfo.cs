/*
 * Holds a tool's bounding rectangle, set once in the constructor and read through ToolBounds.
 */
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
	public class ToolInfo
	{
		private Rectangle mBounds;

		public ToolInfo(Rectangle bounds)
		{
			mBounds = bounds;
		}

		public Rectangle ToolBounds
		{
			get{return mBounds;}
		}
	}
}

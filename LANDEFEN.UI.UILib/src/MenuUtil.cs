using System.Collections;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib
{
	public class MenuUtil
	{
		public static ContextMenu CreateContextMenu(MenuItem menu)
		{
			ContextMenu contextmenu = new ContextMenu();
			
			// need to copy over the menu items to a temp list as they can not be moved
			// to the context menu if they are already attached to parent menu
			ArrayList menuItems = new ArrayList();
			// Adding an item to another menu detaches it from its current parent. Adding straight
			// from menu.MenuItems would change the collection while it is being enumerated.
			foreach (MenuItem item in menu.MenuItems)
			{
				menuItems.Add(item);
			}

			foreach (MenuItem item in menuItems)
			{
				contextmenu.MenuItems.Add(item);				 
			}

			return contextmenu;
		}
	}
}

/*
 * Builds a menu with one entry for each public custom control class descriptor that asks for a
 * secondary view action. Each entry is bound to that descriptor's action ID plus ".Secondary". The
 * static action method creates a new menu on each call, so it reflects the descriptors present at
 * that time.
 */
using System;

using System.Collections;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;
using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.UILib
{
    /// <summary> Menu that adds menu item to create a new secondary view of all registed secondary view types.
    /// 
    /// </summary>
	public class SecondaryViewMenu : V12MenuItem
	{
        public SecondaryViewMenu()
        {
            this.Text = "All Views";

            ArrayList items = new ArrayList();

            foreach (ACustomControlClassDesc cd in ACustomControlClassDesc.CustomControlClassDescs)
            {
                if (cd.Public && cd.CreateSecondaryViewAction)
                {
                    ActionItemMenuItem menuItem = new ActionItemMenuItem(cd.ActionID + ".Secondary");
                    items.Add(menuItem);
                }
            }

            // Entries are sorted by their Text with String.Compare before being added, so the menu
            // shows them in alphabetical order.
            items.Sort(new Comp());
            foreach (MenuItem menuItem in items)
            {
                MenuItems.Add(menuItem);
            }
        }

        #region Actions
        [ActionDesc(ID = "Action.Menus.SecondaryViewMenu", UIName = "Resource.UI.UILib.SecondaryViewLabel", Description = "Resource.UI.UILib.SecondaryView", CategoryID = "Category.Actions.UserInterface", Public=false)]
        public static MenuItem GetSecondaryViewMenu()
        {

            return new SecondaryViewMenu();
        }



        #endregion


        #region My Comp class for sort

  
        private class Comp : IComparer
        {
            public int Compare(object x, object y)
            {
                // These casts rely on the list holding only menu items, which the constructor
                // ensures.
                MenuItem xmi = (MenuItem)x;
                MenuItem ymi = (MenuItem)y;

                return System.String.Compare(xmi.Text, ymi.Text);
            }
        }
        #endregion


	}
}

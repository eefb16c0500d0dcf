/*
 * Keeps a static registry of action groups, loads and saves it, builds groups that mirror the
 * action categories, and turns groups into menus. Each registered group gets an
 * ActionGroupActionItem in Core.ActionManager and an entry in msActionItemMap from that item's ID
 * back to the group, so groups, including nested ones, are referenced by action ID. LoadFile reads
 * the group list through ArrayHolder and registers it. It then creates or updates one auto-created
 * group per category under Category.Actions and removes stale auto-created entries, saving the
 * file again when anything changed.
 */
using System;
using System.Collections;
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.IO.Xml;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.CustomControls;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Summary description for UIActions.
	/// </summary>
	public sealed class ActionGroupManager
	{

        /// <summary>
        /// The debug category appears in menus only when this environment variable is set.
        /// </summary>
        private static bool msShowDebugMenu = System.Environment.GetEnvironmentVariable("CaltetroDebugMenu") != null;

        private static ArrayList msGroups = new ArrayList();
        /// <summary>
        /// msHolder wraps msGroups so the serializer writes one object. Both must refer to the same
        /// list, or SaveFile writes a stale list; LoadFile keeps this true by taking msGroups from
        /// the loaded holder.
        /// </summary>
        private static ArrayHolder msHolder = new ArrayHolder(msGroups); // For saving / loading
        /// <summary>
        /// Maps an action item ID to its group. Removed groups keep their key with a null value.
        /// </summary>
        private static Hashtable msActionItemMap = new Hashtable();

		
        /// <summary>
        /// Adds the group to the list and publishes its action item. The list accepts duplicates,
        /// while the msActionItemMap entry is overwritten by ID.
        /// </summary>
        public static void RegisterActionGroup(ActionGroup group)
        {
			msGroups.Add(group);
            AddActionItem(group);
        }
    
        public static void UnregisterActionGroup(ActionGroup group)
        {
            // The group's action item must still be in Core.ActionManager, because
            // RemoveActionItem reads its ID.
            RemoveActionItem(group);
            msGroups.Remove(group);

            // Need to go through all groups to check for any references to this group
            string actionID = group.ActionID;

            // Groups can contain other groups by action ID, so every remaining group drops its
            // references to this one.
            RemvoveFromAllGroups(actionID);
        }

        // Remove all of the references to this action.
        private static void RemvoveFromAllGroups(string actionID)
        {
            ActionGroup ag;
            System.Collections.ArrayList remList;

            foreach (object o in msGroups)
            {
                ag = (ActionGroup)o;

                // Keep track of references to remove
                remList = null;

                // Matches are collected first and removed after the loop so that ag is not changed
                // while it is being enumerated. Every matching entry is collected, so repeated
                // references are all listed.
                foreach (string curAction in ag)
                {
                    // There's a reference
                    if (curAction == actionID)
                    {
                        if (remList == null)
                        {
                            remList = new System.Collections.ArrayList();
                        }

                        remList.Add(curAction);
                    }
                }
                // Remove the references
                if (remList != null)
                {
                    foreach (string s in remList)
                    {
                        ag.Remove(s);
                    }
                }
            }
        }
        
        #region Saving/Loading
        public static int Count
        {
			get {return msGroups.Count;}
		}

		/// <summary>
		/// i is an index into the current list; ArrayList throws ArgumentOutOfRangeException
		/// outside 0 to Count - 1.
		/// </summary>
		public static ActionGroup GetGroup(int i)
        {
			return (ActionGroup)msGroups[i];
		}
		
        /// <summary>
        /// Returns true or throws. A missing file, or any exception while reading, registering or
        /// building category groups, ends in AppReinstallException, and the original exception is
        /// not passed on.
        /// </summary>
        public static bool LoadFile(string fileName)
        {			
			System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
			if (!fi.Exists)
            {
                throw new LANDEFEN.Kernel.V12Interfaces.AppReinstallException();
			}

			System.IO.StreamReader sr = null;

			try
            {
			    //	Deserialize a file
                Serializer s = new Serializer();
                sr = new System.IO.StreamReader(fileName);

                object obj = s.Deserialize(sr, typeof(ArrayList));
                msHolder = (ArrayHolder) obj;
				msGroups = msHolder.mArr;

                // Registration must come first, because CreateCategoryGroup looks in
                // msActionItemMap to decide whether a category's group already exists and should
                // be updated rather than made anew.
                RegisterGroups();
                CreateCategoryGroups(fileName);

				return true;
			}
			catch
			{
                throw new LANDEFEN.Kernel.V12Interfaces.AppReinstallException();
            }
			finally
			{
				if(sr != null)
				{
					sr.Close();
				}
			}
		}

        private static void UnregisterGroups()
        {
            foreach (ActionGroup o in msGroups)
            {
				RemoveActionItem(o);
			}
        }

        private static void RegisterGroups()
        {
            foreach (ActionGroup o in msGroups)
            {
                AddActionItem(o);
            }
        }

        /// <summary>
        /// Writes msHolder, which wraps the current msGroups. Exceptions from the writer or
        /// serializer propagate, and the file is closed either way.
        /// </summary>
        public static void SaveFile(string fileName)
        {
            System.IO.StreamWriter sw = null;

            try
            {
                Serializer ser = new Serializer();
                sw = new System.IO.StreamWriter(fileName);
                ser.Serialize(sw, msHolder);
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }

        public static string StandardActionGroupFile
        {
           
            get { return System.AppDomain.CurrentDomain.BaseDirectory + "\\User Interface\\ActionGroups.grp"; }
        }
        #endregion
        
        #region maps
        private static void AddActionItem(ActionGroup group)
        {
            ActionGroupActionItem ai = new ActionGroupActionItem(group);
			Core.ActionManager[ai.ID] = ai;
            // Keyed by the item's ID, which is what GroupFromAction and the lookups in the
            // category code use.
            msActionItemMap[ai.ID] = group;
        }

        private static void RemoveActionItem(ActionGroup group)
        {
            AActionItem ai = Core.ActionManager[group.ActionID];
            Core.ActionManager.Remove(group.ActionID);
            // The key stays with a null value, so GroupFromAction and GroupFromCategoryID return
            // null for it, as Hashtable also does for unknown keys.
            msActionItemMap[ai.ID] = null;
        }

        public static ActionGroup GroupFromAction(AActionItem item)
        {
            return (ActionGroup)msActionItemMap[item.ID];
        }
        #endregion

        #region various conversions

        public static ActionGroup GroupFromCategoryID(string catID)
        {
            // Category groups use Actions. plus the category ID as their action ID, the same rule
            // CreateCategoryGroup uses; Category.Actions becomes Actions.Category.Actions.
            string actionID = "Actions."+catID;

            return (ActionGroup)msActionItemMap[actionID];
        }
        /// <summary>
        /// Entries whose ID is not in Core.ActionManager are skipped. This includes the separator
        /// ID, which becomes a "-" item only when an action with that ID is registered. Actions
        /// returning MenuItem supply their own item, actions returning ActionGroup become submenus
        /// built by recursion, and any other action becomes an ActionItemMenuItem.
        /// </summary>
        public static MenuItem ConvertToMenu(ActionGroup group)
        {
            MenuItem menu = new ActionGroupMenuItem(group);
             
            foreach (string str in group)
            {
                AActionItem ai = Core.ActionManager[str];
                if (ai != null)
                {
                    // The debug category is hidden unless msShowDebugMenu is set.
                    if (ai.ID == "Actions.Category.Actions.Debug" && (!msShowDebugMenu))
                    {
                        continue;
                    }

                    MenuItem mi;
                    if (ai.ReturnType == typeof(MenuItem))
                    {
                        // The action is invoked with a null target and no arguments, and must
                        // return the item to insert.
                        mi = (MenuItem)ai.Invoke(null, new object[] { });// itself
                        mi.Popup += new EventHandler(PopupHandler);
                        
                    }
                    else if (ai.ReturnType == typeof(ActionGroup))
                    {

                        ActionGroup ag = (ActionGroup)ai.Invoke(null, new object[] { });// itself
                        mi = ConvertToMenu(ag);
                    }
                    else if (str == "Action.UI.Separator")
                    {
                        mi = new V12MenuItem();
                        mi.Text ="-";
                    }
                    else
                    {
                        mi = new ActionItemMenuItem(str);
                    }

                    menu.MenuItems.Add(mi);
                }
            }
            
            return menu;
        }

        private static void PopupHandler(object sender, EventArgs args)
        {
        }

		/// <summary>
		/// Menu item used as a group's submenu header. It is linked to the group's action item when
		/// one is registered and unlinked again on dispose.
		/// </summary>
		private class ActionGroupMenuItem : V12MenuItem
		{
			private AActionItem mActionItem;

			public ActionGroupMenuItem(ActionGroup group)
				: base()
			{
				Text = group.MenuItemName;

				AActionItem item = Core.ActionManager[group.ActionID];
				mActionItem = item;

				if (mActionItem != null)
				{
					mActionItem.LinkToAction(this);
				}
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && mActionItem != null)
				{
					mActionItem.UnLinkFromAction(this);
				}

				base.Dispose(disposing);
			}
		}

		#endregion

        #region Building groups from categories
        /// <summary>
        /// Walks the category tree from Category.Actions, then removes stale auto-created entries.
        /// The file is written back only when either step reports a change.
        /// </summary>
        private static void CreateCategoryGroups(string fileName)
        {
            bool needsUpdate = false;
            CreateCategoryGroup("Category.Actions", ref needsUpdate);
            CleanUpCategoryGroups(ref needsUpdate);

            if (needsUpdate)
            {
                SaveFile(fileName);
            }
        }

        // Yes. This is silly. But we don't have a choice since every category currently
        // has to have a backing action item
        private static void CreateCategoryGroup(string catID, ref bool needsUpdate)
        {
            //Cat these item out of the group we already have
            if (catID == "Category.Actions.Groups")
            {
                // The category that holds the generated groups gets no group, and because the
                // recursion comes later, neither do its child categories.
                return;
            }

            // Example: category Category.Actions gives action ID Actions.Category.Actions, the key
            // its group is stored under.
            string actionID = "Actions."+catID;
            ActionGroup ag = (ActionGroup)msActionItemMap[actionID];

            // Check to see if we already generated a group for this category
            if (ag != null)
            {
                UpdateGroup(ag, catID, ref needsUpdate);
            }
            else
            {
                MakeCategoryGroup(catID, actionID);
            }
			
            // Recurse!
			IList list = Core.CategoryManager.GetChildCategories(catID);

            if (list != null)
			{
                foreach(Category c in list)
				{
                    CreateCategoryGroup(c.ID, ref needsUpdate);

                    // Set for each child visited, so whenever the root category has any child
                    // category the file is saved again.
                    needsUpdate = true; // Do this after everything so we don't try to write if we don't have a category
                }
            }
        }

        /// <summary>
        /// Only adds entries, never removes them. Missing child-category groups and missing public,
        /// named actions are appended with the same true flag MakeCategoryGroup uses, and each
        /// addition sets needsUpdate.
        /// </summary>
        internal static void UpdateGroup(ActionGroup ag, string catID, ref bool needsUpdate)
        {
            // Update the group list

            // Check for missing child categories
            IList list = Core.CategoryManager.GetChildCategories(catID);
            if (list != null)
            {
                object[] catArr = new object[list.Count];
                list.CopyTo(catArr, 0);
                // Sorting fixes the order in which new entries are appended. Array.Sort throws
                // InvalidOperationException if the elements can't be compared.
                Array.Sort(catArr);

                foreach (Category c in catArr)
                {
                    string id = "Actions." + c.ID;
                    if (!ag.Contains(id))
                    {
                        ag.Add(id, true);
                        needsUpdate = true;
                    }

                }
            }

            {
                // Check for missing child actions
                ICategoryProvider[] actionArr = Core.CategoryManager.GetCategorizedObjects(catID, typeof(AActionItem), false);
                if (actionArr != null)
                {
                    Array.Sort(actionArr);

                    foreach (AActionItem ai in actionArr)
                    {
                        // Actions without a UIName or not marked Public are left out, matching
                        // what CleanUpCategoryGroups later removes.
                        if (ai.UIName != null && ai.Public)
                        {
                            if (!ag.Contains(ai.ID))
                            {
                                ag.Add(ai.ID, true);
                                needsUpdate = true;
                            }
                        }
                    }
                }
            }
        }

        private static void MakeCategoryGroup(string catID, string actionID)
        {
            // The category must exist, because its Name is read right away.
            Category cat = Core.CategoryManager[catID];
            ActionGroup ag = new ActionGroup(actionID, cat.Name, "Category.Actions.Groups",
                                             "Action Groups for category: " + cat.Name);

            // Marks the group so that CleanUpCategoryGroups will check it.
            ag.AutoCreated = true;

            IList subCats = Core.CategoryManager.GetChildCategories(catID);
            if (subCats != null)
            {
                object[] catArr = new object[subCats.Count];
                subCats.CopyTo(catArr, 0);
                Array.Sort(catArr);

                foreach (Category c in catArr)
                {
                    string id = "Actions." + c.ID;
                    ag.Add(id, true);
                }
            }

            // add actions
            ICategoryProvider[] actionArr = Core.CategoryManager.GetCategorizedObjects(catID, typeof(AActionItem), false);
            if (actionArr != null)
            {
                Array.Sort(actionArr);
                foreach (AActionItem ai in actionArr)
                {
                    if (ai.UIName != null && ai.Public)
                    {
                        ag.Add(ai.ID, true);
                    }
                }
            }

            // A category with no child categories and no qualifying actions gets no group and is
            // not registered, so the next load tries again.
            if (ag.Count != 0)
            {
                RegisterActionGroup(ag);
            }
        }

        
        /// <summary>
        /// For each auto-created group whose category still exists, flags the auto-created entries
        /// that should go and removes them; groups left empty are unregistered. Entries not marked
        /// auto-created are kept, and groups of vanished categories are left unchanged.
        /// </summary>
        private static void CleanUpCategoryGroups(ref bool needsUpdate)
        {
            ArrayList removeGroups = new ArrayList();

            foreach (ActionGroup ag in msGroups)
            {
                if (ag.AutoCreated)
                {
                    string id = ag.ActionID;
                    // Strips the Actions. prefix to recover the category ID;
                    // Actions.Category.Actions gives Category.Actions.
                    string catID = id.Remove(0, "Actions.".Length);
                    Category cat = Core.CategoryManager[catID];
                    if (cat != null)
                    {
                        // needsRemove[i] matches the i-th entry in enumeration order, which
                        // RemoveAt(i) relies on.
                        bool[] needsRemove = new bool[ag.Count];
                        int index = 0;

                        foreach (string actionID in ag)
                        {
                            bool isAutoCreated = ag.IsAutoCreatedItem(index);
                            // We can't remove these since the user has removed them and created the group. Hence, we will not delete them
                            if (!isAutoCreated)
                            {
                                // The index advances on skipped entries too, keeping it aligned
                                // with the enumeration.
                                index++;
                                continue;
                            }

                            AActionItem ai = Core.ActionManager[actionID];
                            if (ai == null)
                            {
                                needsRemove[index] = true; // Gone actionItem
                            }
                            else
                            {
                                ActionGroup check = (ActionGroup)msActionItemMap[ai.ID];

                                // An entry that is itself a group's action item is kept even when
                                // its category differs. A plain action is dropped once its
                                // category is no longer this one.
                                if (check == null && catID != ai.Category.ID)
                                {
                                    needsRemove[index] = true; // Moved action Item
                                }
                                if (!ai.Public)
                                {
                                    needsRemove[index] = true;  // Not public anymore
                                }
                                if (ai.UIName == null)
                                {
                                    needsRemove[index] = true; // Not public anymore
                                }
                            }

                            ++index;
                        }

                        // Remove all the needed items
                        for (int i = (ag.Count - 1); i >= 0; --i)
                        {
                            // Running from the end keeps the indices of entries not yet removed
                            // valid.
                            if (needsRemove[i])
                            {
                                ag.RemoveAt(i);
                                needsUpdate = true;
                            }
                        }

                        // If the group is now empty lets clean it up too
                        if (ag.Count == 0)
                        {
                            removeGroups.Add(ag);
                        }
                    }
                }
            }

            // Empty groups are unregistered after the loop, because UnregisterActionGroup removes
            // from msGroups, which was being enumerated.
            foreach (ActionGroup ag in removeGroups)
            {
                UnregisterActionGroup(ag);
                needsUpdate = true;
            }
        }
        #endregion
    }

    // Used to seiralize the array, so we can store it as a class
    class ArrayHolder : IOSupport
    {
        internal ArrayList mArr;

        public ArrayHolder(ArrayList arr)
	    {
		    mArr = arr;
	    }

        #region IOSupport interface
	    // For IOSupport
        public void SaveObjectData(IOProvider info)
        {
            // Saved under the key Arr, which LoadObjectData must read back with the same key.
            info.AddObject("Arr", mArr);
        }

        public void LoadObjectData(IOProvider info)
        {
            mArr = (ArrayList)info.GetObject("Arr", typeof(ArrayList));
        }
	    #endregion

    }
}

/*
 * Presents an ActionGroup as an action item: identity, names, description and category come
 * straight from the group, and invoking it returns the group itself. Its supported editor modes
 * are the combined modes of the member actions registered in Core.ActionManager. That combined
 * value is cached and rebuilt each time the group raises GroupChanged. Reading Category registers
 * the group's category when Core.CategoryManager does not yet know it.
 */
using System;
using LANDEFEN.CoreApi;
using System.Resources;
using System.Windows.Forms;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// This will be a front for other action items.
    /// </summary>
    internal class ActionGroupActionItem : AActionItem
    {
        ActionGroup mGroup;
        /// <summary>
        /// Cached union of member modes, valid only while the GroupChanged subscription keeps it
        /// rebuilt.
        /// </summary>
        SupportedEditorModes mSupportedEditorModes;

        public ActionGroupActionItem(ActionGroup group)
        {
            mGroup = group;

            InitSupportedEditorModes();

            // Without this handler the cached modes would go stale when the group's membership
            // changes.
            mGroup.GroupChanged += new EventHandler(GroupChanged);
        }

        /// <summary>
        /// Resets mSupportedEditorModes.  
        /// Should call whenever mGroup gets updated for any reason
        /// </summary>
        private void InitSupportedEditorModes()
        {
            //initialize to nothing
            mSupportedEditorModes = SupportedEditorModes.None;
            
            AActionItem item;
            // Member IDs are looked up one by one, and IDs with no registered action return null
            // and are skipped.
            foreach (string id in mGroup)
            {
                item = Core.ActionManager[id];

                if (item != null)
                {
                    // Modes are OR-ed together, so members supporting A and B yield A|B, while an
                    // empty group stays None.
                    mSupportedEditorModes |= item.SupportedEditorModes;
                }
            }
        }

        void GroupChanged(object sender, EventArgs e)
        {
            InitSupportedEditorModes();
        }

        public override object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters)
        {
            // All arguments are ignored, and the group is returned to match ReturnType.
            return mGroup;
        }

        public override string ID
        {
            get { return mGroup.ActionID; }
        }

        public override string UIName
        {
            get { return mGroup.UIName; }
        }

        public override string MenuItemName
        {
            get { return mGroup.MenuItemName; }
        }

        public override SupportedEditorModes SupportedEditorModes
        {
            get { return mSupportedEditorModes; }
        }

        public override string Description
        {
            get { return mGroup.Description; }
        }

        public override Category Category
        {
            get 
            {
                Category c = Core.CategoryManager[mGroup.Category];

                if (c == null)
                {
                    // The category string serves as both arguments, and the manager is then
                    // queried again for the new entry.
                    Core.CategoryManager.RegisterCategory(mGroup.Category, mGroup.Category);

                    return Core.CategoryManager[mGroup.Category];
                }

                return c;
            }
        }

        public override Type ReturnType
        {
            get { return typeof(ActionGroup); }
        }

        public override bool IsCreateMenuAction
        {
            get { return true; }
        }

        public override bool AutoBeginAccept
        {
            get { return false; }
        }

        public override RecordModes Record
        {
            get { return RecordModes.Ignore; }
        }

        public override bool Public
        {
            get { return true; }
        }
    }
}

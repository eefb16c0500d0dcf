using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    class PaletteDesc
    {
        const string kCategory = "Palettes";

        string mType;       // the form class name
        string mActionID;
        string mUIName;
        string mMenuItemName;// name shown in the top-level menu item. should be same as UIName in most cases,
        // but could be different if UIName contains special char not allowed in  menu name such as '/'
        string mDesc;
        bool mInitVisibleState;
        PaletteForm mForm = null;       // the form object. null while the form is not opened
        bool mCleanScreenHidden = false; // a flag indicating whether this palette is closed becasue clean screen
        // was toggled. The default state of this variable is false. it reverts to false if window>all palettes
        // is executed after clean screen called

        List<PaletteDesc> mPalettes = null;// a list of PaletteDesc's that can be chosen from the <Palettes>
        // submenu of a right-click palette menu. this property would have to be set from outside this class (from the
        // UIServices DLL where all PaletteDess are made and added
        bool mPalettesSorted = false;      // flag indicating whether the mPalettes list has been sorted. we only want to sort
                                           // the list first time we call SortPalette()
        bool mOpen = false;  // open state of the form. could be either ClosePalette was called or the Form onClosing signal

        PaletteController mController;

        bool mClosePaletteHidden = false;

        internal List<PaletteDesc> Palettes
        {
            get { return mPalettes; }
            set { mPalettes = value; }
        }

        internal bool CloseForHidden
        {
            // This is true when the palette is hidden by either clean screen or close-all, so it
            // can be told apart from a close by the user.
            get { return mCleanScreenHidden || mClosePaletteHidden; }
        }

        public event EventHandler PaletteOpened;
        public event EventHandler PaletteClosed;
        public event EventHandler PaletteActivated;
        public event EventHandler PaletteDeactivate;

        public PaletteDesc(string type, string actionID, string uiName, string menuItemName, string desc,
            bool initVisibleState)
        {
            mType = type;
            mActionID = actionID;
            mUIName = uiName;
            mMenuItemName = menuItemName;
            mDesc = desc;
            mInitVisibleState = initVisibleState;
            // The hidden flag starts out equal to the initial visible state. A palette that is
            // visible by default can therefore be reopened by ToggleClosePalette(false) before it
            // has ever had a form.
            mClosePaletteHidden = initVisibleState;
        }

        public PaletteDesc(string type, string actionID, string uiName, string desc, bool initVisibleState)
            : this(type, actionID, uiName, uiName, desc, initVisibleState)
        { }

        public PaletteController Controller
        {
            get { return mController; }
        }

        public string ActionID
        {
            get
            {
                return mActionID;
            }
        }

        public string UIName
        {
            get
            {
                return mUIName;
            }
        }

        public string MenuItemName
        {
            get
            {
                return mMenuItemName;
            }
        }

        public string Desc
        {
            get
            {
                return mDesc;
            }
        }

        protected string Type
        {
            get
            {
                return mType;
            }
        }

        public PaletteForm Form
        {
            get { return mForm; }
        }

        public virtual bool InMasterGroup
        {
            get { return false; }
        }

        /// <summary>
        /// Get the open status from the default store to determine whether the palette
        /// should be opened the first time it is shown
        /// </summary>
        public virtual bool InitOpen
        {
            get
            {
                // If nothing has been stored for this action ID yet, false is returned, so the
                // palette starts closed.
                return (bool)Core.DefaultsManager.GetDefault(kCategory, typeof(PaletteDesc), mActionID, false);
            }
        }

        internal virtual ContentType PaletteContentType
        {
            get { return ContentType.None; }
        }

        internal virtual bool SupportBlockEditor
        {
            get { return true; }
        }

        protected virtual void UpdateInitialZOrder()
        {

        }

        /// <summary>
        /// Call this method to automatically show the palette if the default status was open
        /// </summary>
        public virtual void ShowPalette()
        {
            if (InitOpen)
                OpenPalette();
        }

        public virtual void CloseWhenOpenMasterGroup(DockState dockState)
        {

        }

        // any time we hide a palette for clean screen purpose, we need to call
        // this method to notify all content groups. The actual closing of palette shall be
        // performed by Clean Screen action itself. Derived palette descriptions override this;
        // the base version does nothing and returns false
        public virtual bool TogglePaletteState(UIContextChangeType contextChangeType)
        {
            return false;
        }

        /// <summary>
        /// Opens the palette if it is closed, otherwise closes it. Returns the new open state
        /// </summary>
        public virtual bool TogglePaletteState()
        {
            // mOpen only turns false in mForm_Closed, so there is a window where the palette is
            // open but its form reference is gone.
            if (mOpen)
            {
                // Protect against NREs
                if (mForm == null)
                    return false;

                // Ignore "action" until palette is (un)faded
                if (mForm.IsFading)
                    return true;
                ClosePalette();
                return false;
            }
            else
            {
                OpenPalette();
                return true;
            }
        }

        public virtual void ToggleClosePalette(bool close)
        {
            // With no form and no close-hidden flag there is nothing to close and nothing to
            // restore.
            if (!mClosePaletteHidden && mForm == null)
                return;

            if (mOpen)
            {
                if (close)
                {
                    mClosePaletteHidden = true;
                    ClosePalette();
                }
            }
            else
            {
                if (!close)
                {
                    mClosePaletteHidden = false;
                    OpenPalette();
                }
            }
        }

        public virtual void ToggleShowDefaultPalette()
        {
            // This brings the palette back to its default visibility: it opens only if visible by
            // default, and closes only if hidden by default.
            if (mInitVisibleState && !mOpen)
            {
                OpenPalette();
            }
            else if (!mInitVisibleState && mOpen && mForm != null)
            {
                ClosePalette();
            }
        }

        public virtual void ToggleExpandAllState(bool expandAll)
        {
            if (mOpen && mForm != null)
            {
                this.mForm.Palette.RolledUp = expandAll;
            }
        }

        public virtual void ToggleExpandActiveState(bool rollUp)
        {
            if (mForm != null && mForm.Palette != null)
                mForm.Palette.RolledUp = rollUp;
        }

        public virtual void ToggleMaximizePalette(int expectedHeight)
        {
            if (mForm != null && mForm.Palette != null)
            {
                if (mForm.Palette.Maximized)
                {
                    mForm.Palette.RestoreContentHeight();
                }
                else
                {
                    mForm.Palette.Maximize(expectedHeight);
                }
            }
        }

        /// <summary>
        /// Open a new palette. create the form, associate the events and show the form
        /// </summary>
        void OpenPalette()
        {
            // mOpen is set before the form exists, so anything the steps below trigger already
            // sees the palette as open.
            mOpen = true;
            mForm = (PaletteForm)Core.TypeManager.CreateInstance(mType);
            mController = new PaletteController(mForm);
            mForm.Closed += new EventHandler(mForm_Closed);
            mForm.Activated += new EventHandler(FormActivated);
            mForm.Deactivate += new EventHandler(FormDeactivate);
            mForm.Owner = App.TopLevelForm;
            mForm.Palette.MouseDown += new MouseEventHandler(PaletteMouseDown);
            // The open status is saved as true straight away, so a palette that stays open until
            // exit opens again through InitOpen on the next start.
            Core.DefaultsManager.SetDefault(kCategory, typeof(PaletteDesc), mActionID, true);
            mForm.Palette.OpenPalette();
            Core.ActionManager[mActionID].Checked = true;
            // Opening by any route clears both hidden flags, so a later "show again" request only
            // reopens palettes that are still hidden.
            mCleanScreenHidden = false;
            mClosePaletteHidden = false;
            if (PaletteOpened != null)
                PaletteOpened(this, EventArgs.Empty);
        }

        void FormDeactivate(object sender, EventArgs e)
        {
            if (PaletteDeactivate != null)
                PaletteDeactivate(this, e);
        }

        private void FormActivated(object sender, EventArgs e)
        {
            if (PaletteActivated != null)
                PaletteActivated(this, e);
        }

        private void PaletteMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenu cm = mForm.Palette.RightClickMenu;
                // When the default menu is used it is rebuilt on every right click, so the
                // Expand/Collapse text follows the current rolled-up state.
                if (mForm.Palette.UseDefaultRightClickMenu)
                    cm = CreateDefaultPaletteRCMenu();
                if (cm != null)
                    cm.Show(mForm.Palette, e.Location);
            }
        }

        void mForm_Closed(object sender, EventArgs e)
        {
            mOpen = false;
            Core.ActionManager[mActionID].Checked = false;
            // A clean-screen close leaves the saved open status untouched, so the palette still
            // opens on the next start if it was open before the screen was cleared.
            if (!mCleanScreenHidden)
                Core.DefaultsManager.SetDefault(kCategory, typeof(PaletteDesc), mActionID, false);
            // Detaching here lets a later OpenPalette create a fresh form without a second set of
            // handlers piling onto one that is being discarded.
            mForm.Closed -= new EventHandler(mForm_Closed);
            mForm.Activated -= new EventHandler(FormActivated);
            mForm.Deactivate -= new EventHandler(FormDeactivate);
            // Once mForm is null the palette counts as never opened, and ToggleCleanScreen and
            // ToggleClosePalette return early unless their own hidden flag is set.
            mForm = null;
            if (PaletteClosed != null)
                PaletteClosed(this, EventArgs.Empty);
        }

        public void Shutdown()
        {
            UpdateInitialZOrder();
            // detach from the form so that closing it during shutdown does not
            // change the open status kept in the default store
            if (mForm != null)
            {
                mForm.Closed -= new EventHandler(mForm_Closed);
                mForm.Activated -= new EventHandler(FormActivated);
                mForm.Deactivate -= new EventHandler(FormDeactivate);
            }
        }

        void ClosePalette()
        {
            mForm.Palette.ClosePalette();
        }

        /// <summary>
        /// Create a default rightclick palette menu with a default set of menuitems
        /// </summary>
        /// <returns></returns>
        ContextMenu CreateDefaultPaletteRCMenu()
        {
            ContextMenu cm = new ContextMenu();

            // the transparency item
            V12MenuItem mi = new V12MenuItem();
            mi.Text = StringTable.GetString("PaletteRCMenuTransparency");
            mi.Click += new EventHandler(TransparencyHandler);
            cm.MenuItems.Add(mi);

            // roll up/down item
            mi = new V12MenuItem();
            // The item shows the action the click will take: "Expand" while rolled up and
            // "Collapse" while expanded.
            if (mForm.Palette.RolledUp)
                mi.Text = StringTable.GetString("PaletteRCMenuExpand");
            else
                mi.Text = StringTable.GetString("PaletteRCMenuCollapse");
            mi.Click += new EventHandler(RollupHandler);
            cm.MenuItems.Add(mi);

            // the close item
            mi = new V12MenuItem();
            mi.Text = StringTable.GetString("PaletteRCMenuClose");
            mi.Click += new EventHandler(CloseHandler);
            cm.MenuItems.Add(mi);

            // we have a palette list, loop through it and add a sub menu
            if (mPalettes != null && mPalettes.Count > 0)
            {
                V12MenuItem submenuPalettes = new V12MenuItem();
                submenuPalettes.Text = StringTable.GetString("PaletteRCMenuPalettes");
                SortPalettes();

                foreach (PaletteDesc pd in mPalettes)
                {
                    // Each entry is tied to another palette's action ID, so choosing it toggles
                    // that palette through its PaletteActionItem.
                    ActionItemMenuItem ai = new ActionItemMenuItem(pd.ActionID);
                    submenuPalettes.MenuItems.Add(ai);
                }
                cm.MenuItems.Add(submenuPalettes);
            }
            return cm;
        }

        void TransparencyHandler(object sender, EventArgs e)
        {
            try
            {
                TransparencySlider ts = new TransparencySlider(mForm);
                ts.Show();
            }
            catch (Win32Exception) // not sure how this exception would ever occur
            { } 
        }

        private void CloseHandler(object sender, EventArgs e)
        {
            ClosePalette();
        }

        private void RollupHandler(object sender, EventArgs e)
        {
            mForm.Palette.RolledUp = !mForm.Palette.RolledUp;
        }

        void SortPalettes()
        {
            // The list is sorted only the first time. Entries added to Palettes afterwards keep
            // the order they were added in.
            if (!mPalettesSorted)
            {
                mPalettes.Sort(new PaletteDescComparer());
                mPalettesSorted = true;
            }
        }

        /// <summary>
        /// make a new palette action item listed in Window>Palettes
        /// </summary>
        public void MakeActionItem()
        {
            PaletteActionItem pai = new PaletteActionItem(this);
            // The action is registered under the palette's action ID, so
            // Core.ActionManager[mActionID] works in OpenPalette and mForm_Closed only after this
            // has run.
            Core.ActionManager[mActionID] = pai;
        }

        /// If you have a method which calls ClosePalette for clean screen purposes,
        /// you have to set mCleanScreenHidden yourself or else everything
        /// downstream will break
        public virtual void ToggleCleanScreen(bool cleanScreen)
        {
            // The same pattern as ToggleClosePalette, but keyed on the clean-screen flag: hide
            // only while open, restore only while closed.
            if (!mCleanScreenHidden && mForm == null)
                return;

            if (mOpen)
            {
                if (cleanScreen)
                {
                    // The flag is set before closing so that mForm_Closed sees it and keeps the
                    // saved open status.
                    mCleanScreenHidden = true;
                    ClosePalette();
                }
            }
            else
            {
                if (!cleanScreen)
                {
                    mCleanScreenHidden = false;
                    OpenPalette();
                }
            }
        }

        class PaletteDescComparer : Comparer<PaletteDesc>
        {
            public override int Compare(PaletteDesc x, PaletteDesc y)
            {
                // Leading and trailing '&' mnemonic markers are trimmed so that, for example,
                // "&Layers" sorts as "Layers". An '&' in the middle of the name is kept.
                string s1 = x.UIName.Trim(new char[] { '&' });
                string s2 = y.UIName.Trim(new char[] { '&' });
                // string.CompareTo compares by the current culture, so the order can differ
                // between locales.
                return s1.CompareTo(s2);
            }
        }
    }

    class PaletteActionItem : AActionItem
    {
        PaletteDesc mPD;

        public PaletteActionItem(PaletteDesc pd)
        {
            mPD = pd;
        }

        public override object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters)
        {

            // A palette in the master group is not toggled from here.
            if (!mPD.InMasterGroup)
            {
                bool opened = mPD.TogglePaletteState();
                // The action's check mark is set to match the new open state. This repeats what
                // OpenPalette and mForm_Closed already set, and covers the fade case, where no
                // close happens.
                Core.ActionManager[mPD.ActionID].Checked = opened;
            }
            return null;
        }

        public override string ID
        {
            get { return mPD.ActionID; }
        }

        public override string UIName
        {
            get { return mPD.UIName; }
        }

        public override string MenuItemName
        {
            get { return mPD.MenuItemName; }
        }

        public override SupportedEditorModes SupportedEditorModes
        {
            get
            {
                // Palettes that do not support the block editor are offered in normal mode only.
                if (mPD.SupportBlockEditor)
                    return SupportedEditorModes.Block | SupportedEditorModes.Normal;
                else
                    return SupportedEditorModes.Normal;
            }
        }

        public override string Description
        {
            get { return mPD.Desc; }
        }

        public override Category Category
        {
            get
            {
                return Core.CategoryManager["Category.Actions.Palette"];
            }
        }

        public override bool Public
        {
            get
            {
                // Only standalone palettes with no content type are listed publicly.
                return !mPD.InMasterGroup && mPD.PaletteContentType == ContentType.None;
            }
        }
    }
}

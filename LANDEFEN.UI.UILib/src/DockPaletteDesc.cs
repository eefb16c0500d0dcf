/*
 * Manages one dockable palette's lifecycle and saved layout. It creates the palette content on
 * demand, hands it to App.DockPanel, and writes its state to Core.DefaultsManager under per-action
 * keys when it closes or when the application exits. mPaletteContent is non-null only while the
 * palette is open: OpenPalette sets it through CreatePaletteContent, and CloseWithStateInfo
 * disposes and clears it. Three flags record why a palette was hidden (clean screen, a master
 * group opening, or a block-editor switch), so ToggleCleanScreen and TogglePaletteState can reopen
 * it later. The action's Checked flag is kept in step with each open and close, and a default
 * right-click menu offers transparency, roll-up, close and a sorted list of palettes.
 */
namespace LANDEFEN.UI.UILib
{
    #region Imports
    using System.Collections.Generic;
    using System.Windows.Forms;
    using LANDEFEN.AppApi;
    using LANDEFEN.CoreApi;
    using LANDEFEN.UI.CustomControls;
    #endregion

    /// <summary>
    /// Describes a palette shown in the dock panel; it owns the live content instance while the
    /// palette is open and stores its layout between sessions.
    /// </summary>
    internal class DockPaletteDesc : PaletteDesc
    {
        #region Private Constants

        /// <summary>
        /// Every stored setting lives in this category, keyed by the palette's ActionID followed by
        /// one of the suffixes below; for an ActionID of "A", the open flag is stored under
        /// "AOpened" and the dock state under "ADockState".
        /// </summary>
        private const string kCategory = "Palettes";
        private const string kDockStateKey = "DockState";
        private const string kOpenKey = "Opened";
        private const string kCompactKey = "Compacted";
        private const string kGroupIDKey = "GroupID";
        private const string kGroupProportionKey = "GroupProportion";
        private const string kIDKey = "ID";
        private const string kProportionKey = "Proportion";
        private const string kLocationXKey = "LocationX";
        private const string kLocationYKey = "LocationY";
        private const string kWidthKey = "Width";
        private const string kHeightKey = "Height";
        private const string kContentWidthKey = "ContentWidth";
        private const string kContentHeightKey = "ContentHeight";
        private const string kOpacityKey = "Opacity";
        private const string kUndockedContentWidthKey = "UndockedContentWidth";
        private const string kUndockedContentHeightKey = "UndockedContentHeight";
        private const string kZOrderKey = "ZOrder";
        private const string kUndockedCompactStateKey = "UndockedCompactState";
        private const string kTitleBarContentCompactedKey = "TitleBarContentCompacted";

        #endregion

        #region Private Fields

        /// <summary>
        /// The state the palette was registered with; it supplies the defaults for every load and
        /// is the state saved when a master group forces the palette closed.
        /// </summary>
        private PaletteStateInfo mInitStateInfo;
        /// <summary>
        /// Live content while the palette is open, null otherwise; most handlers test it for null
        /// before using it.
        /// </summary>
        private PaletteContentBase mPaletteContent;
        /// <summary>
        /// True while the palette counts as hidden by clean screen; it starts equal to the initial
        /// Opened value, and OpenPalette clears it.
        /// </summary>
        private bool mCleanScreenHidden;
        /// <summary>
        /// Set when CloseWhenOpenMasterGroup closed the palette; while it is set, SaveStateInfo
        /// stores Opened as true, and turning clean screen off reopens the palette.
        /// </summary>
        private bool mClosedWhenOpenMasterGroup;
        /// <summary>
        /// Set when entering the block editor closed the palette, so that exiting it or turning
        /// clean screen off reopens the palette.
        /// </summary>
        private bool mClosedWhenUIContextChange;

        #endregion

        #region Constructors

        public DockPaletteDesc(string type, string actionID, string uiName, string menuItemName, string desc, PaletteStateInfo initState)
            :
                base(type, actionID, uiName, menuItemName, desc, initState.Opened)
        {
            this.mInitStateInfo = initState;
            this.mCleanScreenHidden = initState.Opened;
            // Hooks application exit so that an open palette's layout is written out even if the
            // palette was never closed.
            Application.ApplicationExit += ApplicationExitHandler;
        }

        /// <summary>
        /// Saves the layout of a palette that is still open at exit and marks it opened, so it
        /// comes back open next session; nothing is saved for a closed palette, because closing
        /// already saved it.
        /// </summary>
        private void ApplicationExitHandler(object sender, System.EventArgs e)
        {
            if (this.mPaletteContent != null)
            {
                this.mPaletteContent.StateInfo.Opened = true;

                SaveStateInfo(this.mPaletteContent.StateInfo);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null while the palette is closed.
        /// </summary>
        public PaletteContentBase Palette
        {
            get { return this.mPaletteContent; }
        }

        /// <summary>
        /// Material palettes never open at startup; other palettes use the stored open flag, with
        /// the initial state's Opened passed as the default.
        /// </summary>
        public override bool InitOpen
        {
            get
            {
                if (this.mInitStateInfo.ContentType == ContentType.Material)
                {
                    return false;
                }

                return (bool)Core.DefaultsManager.GetDefault(kCategory, this.GetType(), this.ActionID + kOpenKey, this.mInitStateInfo.Opened);
            }
        }

        public override bool InMasterGroup
        {
            get { return this.mInitStateInfo.InMasterGroup; }
        }

        internal override ContentType PaletteContentType
        {
            get { return this.mInitStateInfo.ContentType; }
        }

        internal override bool SupportBlockEditor
        {
            get { return this.mInitStateInfo.SupportBlockEditor; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens with initializing set to true, so LoadStateInfo restores the full stored layout
        /// whatever the dock state; does nothing when InitOpen is false.
        /// </summary>
        public override void ShowPalette()
        {
            if (!this.InitOpen) return;
            
            OpenPalette(true);
        }

        /// <summary>
        /// After the base update, records the window's current z-order into the state info, but
        /// only for floating palettes (Undocked or PaletteGroup); docked palettes keep their stored
        /// ZOrder.
        /// </summary>
        protected override void UpdateInitialZOrder()
        {
            base.UpdateInitialZOrder();

            if (this.mPaletteContent == null) return;
            if ((this.mPaletteContent.StateInfo.DockState != DockState.Undocked) &&
                (this.mPaletteContent.StateInfo.DockState != DockState.PaletteGroup))
            {
                return;
            }


            // FindForm yields null when the content is not on a form, and ZOrder is then left
            // unchanged.
            Form form = this.mPaletteContent.FindForm();
            if (form != null)
            {
                this.mPaletteContent.StateInfo.ZOrder = Win32.GetFormZOrder(form);
            }
        }

        /// <summary>
        /// Builds a fresh state from the initial state and overlays the stored values;
        /// CreatePaletteContent makes the result the content's StateInfo.
        /// </summary>
        private PaletteStateInfo LoadStateInfo(bool initializing)
        {
            var stateInfo = new PaletteStateInfo(this.mInitStateInfo);
            stateInfo.DefaultLocation = this.mInitStateInfo.Location;
            DockState dockState = LoadDockState();
            // When not initializing, only a palette stored as Undocked gets its stored values; any
            // other returns the initial copy, whose DockState is the initial one rather than the
            // loaded one.
            if (!initializing && dockState != DockState.Undocked)
            {
                // The size is not critical if open/close a docked window. Only load size when a palette is swtich from 
                // undocked state to docked state during initialization.
                return stateInfo;
            }

            // Set last state info    
            var type = this.GetType();
            // The locals start at the copy's values and are applied only after every read below
            // succeeds.
            bool open = stateInfo.Opened;
            bool compact = stateInfo.Compacted;
            int groupID = stateInfo.GroupID;
            float groupProportion = stateInfo.GroupProportion;
            int id = stateInfo.ID;
            float proportion = stateInfo.Proportion;
            int locX = stateInfo.Location.X;
            int locY = stateInfo.Location.Y;
            int undockedContentWidth = stateInfo.UndockedContentWidth;
            int undockedContentHeight = stateInfo.UndockedContentHeight;
            int contentWidth = stateInfo.ContentWidth;
            int contentHeight = stateInfo.ContentHeight;
            double opacity = stateInfo.Opacity;
            int zOrder = stateInfo.ZOrder;
            bool undockedCompactState = stateInfo.UndockedCompactState;
            bool titleBarContentCompacted = stateInfo.TitleBarContentCompacted;
            // Each read passes the matching initial-state value as the default and casts the
            // returned object to the expected type.
            try
            {
                open = (bool)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kOpenKey, this.mInitStateInfo.Opened);
                compact = (bool)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kCompactKey, this.mInitStateInfo.Compacted);
                groupID = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kGroupIDKey, this.mInitStateInfo.GroupID);
                groupProportion = (float)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kGroupProportionKey, this.mInitStateInfo.GroupProportion);
                id = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kIDKey, this.mInitStateInfo.ID);
                proportion = (float)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kProportionKey, this.mInitStateInfo.Proportion);
                locX = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kLocationXKey, this.mInitStateInfo.Location.X);
                locY = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kLocationYKey, this.mInitStateInfo.Location.Y);
                undockedContentWidth = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kUndockedContentWidthKey, this.mInitStateInfo.UndockedContentWidth);
                undockedContentHeight = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kUndockedContentHeightKey, this.mInitStateInfo.UndockedContentHeight);                
                contentWidth = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kContentWidthKey, this.mInitStateInfo.ContentWidth);
                contentHeight = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kContentHeightKey, this.mInitStateInfo.ContentHeight);
                opacity = (double)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kOpacityKey, this.mInitStateInfo.Opacity);
                zOrder = (int)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kZOrderKey, this.mInitStateInfo.ZOrder);
                undockedCompactState = (bool)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kUndockedCompactStateKey, this.mInitStateInfo.UndockedCompactState);
                titleBarContentCompacted = (bool)Core.DefaultsManager.GetDefault(kCategory, type, this.ActionID + kTitleBarContentCompactedKey, this.mInitStateInfo.TitleBarContentCompacted);
            }
            catch
            {
                // If any read or cast throws, none of the stored values are applied, and the
                // result is the initial copy with its default location.
                return stateInfo;
            }

            // Only here does the loaded dock state reach the result.
            stateInfo.Compacted = compact;
            stateInfo.DockState = dockState;
            stateInfo.GroupID = groupID;
            stateInfo.GroupProportion = groupProportion;
            stateInfo.ID = id;
            stateInfo.Proportion = proportion;
            stateInfo.Opened = open;
            stateInfo.ContentWidth = contentWidth;
            stateInfo.ContentHeight = contentHeight;
            stateInfo.Location = new System.Drawing.Point(locX, locY);
            stateInfo.UndockedContentWidth = undockedContentWidth;
            stateInfo.UndockedContentHeight = undockedContentHeight;
            stateInfo.Opacity = opacity;
            stateInfo.ZOrder = zOrder;
            stateInfo.UndockedCompactState = undockedCompactState;
            stateInfo.TitleBarContentCompacted = titleBarContentCompacted;

            return stateInfo;
        }

        /// <summary>
        /// Writes every layout value and then the dock state under this palette's keys; it runs
        /// from CloseWithStateInfo and at application exit.
        /// </summary>
        private void SaveStateInfo(PaletteStateInfo statInfo)
        {
            // Save state info
            var type = this.GetType();
            bool open = statInfo.Opened;
            // A palette forced shut by a master group is recorded as open, so the next session
            // reopens it.
            if (this.mClosedWhenOpenMasterGroup)
            {
                // Make sure to reopen the palette
                open = true;
            }
            // An exception part-way through leaves the earlier keys written and the later ones,
            // including the dock state, unchanged; it is not passed to the caller, so closing
            // continues.
            try
            {
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kOpenKey, open);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kCompactKey, statInfo.Compacted);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kGroupIDKey, statInfo.GroupID);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kGroupProportionKey, statInfo.GroupProportion);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kIDKey, statInfo.ID);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kProportionKey, statInfo.Proportion);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kLocationXKey, statInfo.Location.X);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kLocationYKey, statInfo.Location.Y);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kUndockedContentWidthKey, statInfo.UndockedContentWidth);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kUndockedContentHeightKey, statInfo.UndockedContentHeight);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kContentWidthKey, statInfo.ContentWidth);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kContentHeightKey, statInfo.ContentHeight);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kOpacityKey, statInfo.Opacity);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kZOrderKey, statInfo.ZOrder);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kUndockedCompactStateKey, statInfo.UndockedCompactState);
                Core.DefaultsManager.SetDefault(kCategory, type, this.ActionID + kTitleBarContentCompactedKey, statInfo.TitleBarContentCompacted);

                SaveDockState(statInfo.DockState);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the dock state as its integer value; LoadDockState casts the returned object back
        /// to DockState, with the initial dock state as the default.
        /// </summary>
        private void SaveDockState(DockState dockState)
        {
            Core.DefaultsManager.SetDefault(kCategory, this.GetType(), this.ActionID + kDockStateKey, (int)dockState);
        }

        private DockState LoadDockState()
        {
            var dockState = (DockState)Core.DefaultsManager.GetDefault(kCategory, this.GetType(), this.ActionID + kDockStateKey, this.mInitStateInfo.DockState);

            return dockState;
        }

        /// <summary>
        /// These toggles are accepted here but leave the palette unchanged.
        /// </summary>
        public override void ToggleClosePalette(bool close)
        {
            // Do nothing
        }

        public override void ToggleExpandActiveState(bool rollUp)
        {
            // Do nothing
        }

        public override void ToggleExpandAllState(bool expandAll)
        {
            // Do nothing
        }

        public override void ToggleMaximizePalette(int expectedHeight)
        {
            // Do nothing
        }

        public override void ToggleShowDefaultPalette()
        {
            // Do nothing
        }

        /// <summary>
        /// Hides or restores the palette for clean-screen mode; material palettes are left alone.
        /// </summary>
        public override void ToggleCleanScreen(bool cleanScreen)
        {
            if (this.mInitStateInfo.ContentType == ContentType.Material)
            {
                return;
            }

            // In a block editor that this palette does not support, only the requested
            // clean-screen state is recorded, and the palette itself is left as it is.
            if (Core.ActiveUIContext.EditorType == UIContextEditorType.BlockEditor && !this.SupportBlockEditor)
            {
                this.mCleanScreenHidden = cleanScreen;
                return;
            }
            
            // A palette that is neither open nor hidden by clean screen has nothing to hide or
            // restore.
            if (!this.mCleanScreenHidden && this.mPaletteContent == null)
            {
                return;
            }

            // Turning clean screen on does not close the content here; it only marks the palette
            // hidden and unchecks its action.
            if (cleanScreen)
            {
                // Hide mPaletteContent if it's opened.
                if (this.mPaletteContent != null && this.mPaletteContent.StateInfo.Opened)
                {
                    this.mCleanScreenHidden = true;
                    Core.ActionManager[this.ActionID].Checked = false;
                }
            }
            else if (this.mCleanScreenHidden)
            {
                // If the palette was actually closed while hidden, it is reopened, which also
                // clears all three flags; otherwise only the hidden flag and the check mark are
                // restored.
                if (this.mClosedWhenOpenMasterGroup || this.mClosedWhenUIContextChange)
                {
                    // It means the PaletteContent is closed when opened a blocked MasterGroup or switch to another editiong context.
                    // Need to reopen the PaletteContent when turn off clean screen.
                    OpenPalette(false);
                }
                else
                {
                    this.mCleanScreenHidden = false;
                    Core.ActionManager[this.ActionID].Checked = true;
                }
            }
        }

        /// <summary>
        /// Closes a palette that is open, hidden by clean screen, docked in the given state and
        /// outside the master group; the initial state, not the current one, is saved, and the flag
        /// makes SaveStateInfo mark it open.
        /// </summary>
        public override void CloseWhenOpenMasterGroup(DockState state)
        {
            if (this.mCleanScreenHidden &&
                this.mPaletteContent != null &&
                this.mPaletteContent.StateInfo.Opened &&
                this.mPaletteContent.StateInfo.DockState == state &&
                !this.mPaletteContent.InMasterGroup)
            {
                this.mClosedWhenOpenMasterGroup = true;
                CloseWithStateInfo(this.mInitStateInfo);
            }
        }

        /// <summary>
        /// Returns the new checked state for the palette's action, given the kind of UI context
        /// change.
        /// </summary>
        public override bool TogglePaletteState(UIContextChangeType contextChangeType)
        {
            // The result starts as the action's current check mark and is returned unchanged when
            // no branch below alters it.
            bool open = Core.ActionManager[this.ActionID].Checked;

            // In draft/sketch mode, we need keep the palettes open and don't follow the UI rule to open/close palettes 
            // when entering/exiting block editor.
            if (contextChangeType != UIContextChangeType.None)
            {
                // Palettes that support the block editor ignore context changes and keep their
                // current state.
                if (this.SupportBlockEditor)
                {
                    return open;
                }
            }

            switch (contextChangeType)
            {
                // Trace for a palette that is open but hidden by clean screen: the first branch
                // closes it and nulls mPaletteContent, so the second test fails and the palette is
                // reopened, returning true.
                case UIContextChangeType.None:
                    // When switch palette on/off, always open the palette even it's hidden by clean screen.
                    if (this.mCleanScreenHidden && this.mPaletteContent != null && this.mPaletteContent.StateInfo.Opened)
                    {
                        // Simply update state by ClosePalette
                        ClosePalette();
                    }

                    if (this.mPaletteContent != null && this.mPaletteContent.StateInfo.Opened)
                    {
                        ClosePalette();
                        open = false;
                    }
                    else
                    {
                        OpenPalette(false);
                        open = true;
                    }

                    break;

                case UIContextChangeType.EnterBlockEditor:
                    // Closes the palette without clearing Opened and sets the flag so that
                    // ExitBlockEditor can reopen it.
                    if (this.mPaletteContent != null && this.mPaletteContent.StateInfo.Opened)
                    {
                        this.mClosedWhenUIContextChange = true;

                        // Close the PaletteContent without change the state info's opened flag.
                        CloseWithStateInfo(this.mPaletteContent.StateInfo);
                        
                        open = false;
                    }
                    break;

                case UIContextChangeType.ExitBlockEditor:
                    // Reopens only a palette that entering the block editor closed, that is still
                    // closed, and that is not hidden by clean screen.
                    if (this.mClosedWhenUIContextChange && this.mPaletteContent == null && !this.mCleanScreenHidden)
                    {
                        OpenPalette(false);
                        open = true;
                    }
                    break;
            }

            return open;
        }

        /// <summary>
        /// The toggle for a plain user action, with no context change.
        /// </summary>
        public override bool TogglePaletteState()
        {
            return this.TogglePaletteState(UIContextChangeType.None);
        }

        /// <summary>
        /// Creates a new content instance of this descriptor's type, attaches the loaded state and
        /// event handlers, and stores it in mPaletteContent.
        /// </summary>
        private PaletteContentBase CreatePaletteContent(bool initializing)
        {
            // The instance is cast to PaletteContentBase, so Type must name a class derived from
            // it.
            this.mPaletteContent = (PaletteContentBase)Core.TypeManager.CreateInstance(this.Type);
            this.mPaletteContent.StateInfo = LoadStateInfo(initializing);
            this.mPaletteContent.PaletteCloseButtonClicked += PaletteCloseButtonClicked;
            this.mPaletteContent.HelpRequested += PaletteHelpRequested;
            this.mPaletteContent.ShowRightClickMenu += PaletteContentShowRightClickMenu;

            return this.mPaletteContent;
        }

        /// <summary>
        /// Shows the content's own menu, or the default menu built here when the content asks for
        /// it; nothing is shown if the resulting menu is null.
        /// </summary>
        private void PaletteContentShowRightClickMenu(object sender, ShowContextMenuEventArgs e)
        {
            if (this.mPaletteContent == null) return;

            ContextMenu menu = this.mPaletteContent.RightClickMenu;
            if (this.mPaletteContent.UseDefaultRightClickMenu)
            {
                menu = CreateDefaultPaletteRCMenu(e.OwnerControl);
            }

            if (menu != null)
            {
                menu.Show(e.OwnerControl, e.Location);
            }
        }

        /// <summary>
        /// The content must exist before the dock panel opens it; afterwards the opened flag, the
        /// check mark and all three hidden flags are reset.
        /// </summary>
        private void OpenPalette(bool initializing)
        {
            CreatePaletteContent(initializing);

            App.DockPanel.OpenPalette(this.mPaletteContent);

            this.mPaletteContent.StateInfo.Opened = true;
            Core.ActionManager[this.ActionID].Checked = true;
            this.mCleanScreenHidden = false;
            this.mClosedWhenOpenMasterGroup = false;
            this.mClosedWhenUIContextChange = false;
        }

        private void PaletteCloseButtonClicked(object sender, System.EventArgs e)
        {
            this.ClosePalette();
        }

        /// <summary>
        /// Routes help requests to the help action with the content's topic and marks the event
        /// handled; without a topic, the event is left unhandled.
        /// </summary>
        private void PaletteHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (this.mPaletteContent != null && !string.IsNullOrEmpty(this.mPaletteContent.HelpTopicID))
            {
                Core.ActionManager["Action.Help.ShowHelpTopic"].Invoke(null, this.mPaletteContent.HelpTopicID);
                hlpevent.Handled = true;   
            }
        }

        /// <summary>
        /// Closes the palette on user request, clearing Opened first so that the saved state
        /// records it as closed.
        /// </summary>
        private void ClosePalette()
        {
            if (this.mPaletteContent != null)
            {
                this.mPaletteContent.StateInfo.Opened = false;
                CloseWithStateInfo(this.mPaletteContent.StateInfo);
            }
        }

        /// <summary>
        /// Order matters: the panel drops the content before its state is saved, and the content is
        /// disposed only after its state is written; callers must ensure mPaletteContent is not
        /// null.
        /// </summary>
        private void CloseWithStateInfo(PaletteStateInfo stateInfo)
        {
            App.DockPanel.ClosePalette(this.mPaletteContent);
            SaveStateInfo(stateInfo);
            this.mPaletteContent.Dispose();
            this.mPaletteContent = null;
            Core.ActionManager[this.ActionID].Checked = false;
        }

        /// <summary>
        /// Builds the default menu: a transparency item when the content sits in a form, then, for
        /// non-material palettes, a roll-up item, a close item and a submenu of palettes.
        /// </summary>
        private ContextMenu CreateDefaultPaletteRCMenu(Control ownerControl)
        {
            var menu = new ContextMenu();
            V12MenuItem menuItem;

            // Add Transparency menu for all palettes
            Form topLevelFrom = this.mPaletteContent.TopLevelContainer as Form;
            if (topLevelFrom != null)
            {
                menuItem = new V12MenuItem();
                menuItem.Text = StringTable.GetString("PaletteRCMenuTransparency");
                menuItem.Click += TransparencyHandler;
                menu.MenuItems.Add(menuItem);
            }

            // Material palettes get only the transparency item.
            if (this.mInitStateInfo.ContentType == ContentType.Material)
            {
                return menu;
            }

            DockPalette ownerPalette = ownerControl as DockPalette;
            // The roll-up item needs an owner DockPalette that can compact, and its label follows
            // the current RolledUp state.
            if (ownerPalette != null && ownerPalette.CanCompact)
            {
                menuItem = new V12MenuItem();
                if (this.mPaletteContent.RolledUp)
                {
                    menuItem.Text = StringTable.GetString("PaletteRCMenuExpand");
                }
                else
                {
                    menuItem.Text = StringTable.GetString("PaletteRCMenuCollapse");
                }
                menuItem.Click += RollupHandler;
                menu.MenuItems.Add(menuItem);
            }

            // Palettes in the master group, or without a close button, get no close item.
            if (!this.mPaletteContent.InMasterGroup && this.mPaletteContent.HasCloseButton)
            {
                menuItem = new V12MenuItem();
                menuItem.Text = StringTable.GetString("PaletteRCMenuClose");
                menuItem.Click += CloseHandler;
                menu.MenuItems.Add(menuItem);
            }

            // Sub menu to show palettes
            var paletteMenu = new V12MenuItem();
            paletteMenu.Text = StringTable.GetString("PaletteRCMenuPalettes");
            var actionItems = new List<ActionItemMenuItem>();
            // Lists every registered palette of type Palette that is outside the master group; the
            // submenu is added only if at least one palette matches.
            foreach (PaletteDesc palDesc in PaletteManager.Palettes)
            {
                if (!palDesc.InMasterGroup && palDesc.PaletteContentType == ContentType.Palette)
                {
                    ActionItemMenuItem item = new ActionItemMenuItem(palDesc.ActionID);
                    actionItems.Add(item);
                }
            }

            if (actionItems.Count > 0)
            {
                actionItems.Sort(new PaletteActionComparer());
                paletteMenu.MenuItems.AddRange(actionItems.ToArray());
                menu.MenuItems.Add(paletteMenu);
            }           

            return menu;
        }

        /// <summary>
        /// Opens a transparency slider for the palette's form; a Win32Exception raised while
        /// creating or showing it is ignored.
        /// </summary>
        private void TransparencyHandler(object sender, System.EventArgs e)
        {
            Form form = this.mPaletteContent.TopLevelContainer as Form;
            if (form != null)
            {
                try
                {
                    var slider = new TransparencySlider(form);
                    slider.OpacityValueChanged += OpacityValueChanged;
                    slider.Show();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
            }
        }

        /// <summary>
        /// Keeps a floating palette's OrigOpacity in step with the slider; other containers are not
        /// updated.
        /// </summary>
        private void OpacityValueChanged(object sender, System.EventArgs e)
        {
            if (this.mPaletteContent != null)
            {
                var floatPalette = this.mPaletteContent.TopLevelContainer as FloatPaletteForm;
                var slider = sender as TransparencySlider;
                if (floatPalette != null && slider != null)
                {
                    floatPalette.OrigOpacity = slider.OpacityValue;
                }
            }
        }

        private void CloseHandler(object sender, System.EventArgs e)
        {
            ClosePalette();
        }

        /// <summary>
        /// Flips the roll-up state of the open palette.
        /// </summary>
        private void RollupHandler(object sender, System.EventArgs e)
        {
            if (this.mPaletteContent != null)
            {
                this.mPaletteContent.RolledUp = !this.mPaletteContent.RolledUp;
            }
        }

        /// <summary>
        /// Orders the palette submenu by label with leading and trailing '&amp;' removed, so
        /// "&amp;Tools" sorts as "Tools" and comes after "Layers"; an '&amp;' inside a label stays,
        /// and the comparison is culture-sensitive.
        /// </summary>
        private class PaletteActionComparer : Comparer<ActionItemMenuItem>
        {
            public override int Compare(ActionItemMenuItem x, ActionItemMenuItem y)
            {
                string xText = x.Text.Trim(new[] { '&' });
                string yText = y.Text.Trim(new[] { '&' });
                return xText.CompareTo(yText);
            }
        }
        #endregion
    }
}

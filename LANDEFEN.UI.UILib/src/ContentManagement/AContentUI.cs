using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

//UI
using LANDEFEN.UI.CustomControls;
using LANDEFEN.UI.CustomControls.CommonListView;

using LANDEFEN.UI.UILib.FileDialog;

//Core
using LANDEFEN.CoreApi;


namespace LANDEFEN.UI.UILib.ContentManagement
{
    /// <summary>AContentUI represents the context UI of a content storage entity</summary>
    /// <remarks>The following is a template of a typical content storage entity:
    /// <example>
    /// string name = "IImpression";
    /// AContentUI library = new MyContentUI();
    /// ContentRegistry.AddContentUI(name, library);
    /// </example>
    /// </remarks>
    /// <description>This is class provide methods for operation content ui</description>
    /// <seealso cref="ContentRegistry">ContentRegistry is storage entity, provider by middle tier</seealso> 
    public abstract class AContentUI : IDisposable
	{

        #region Data 

        /// <summary>
        /// Shared key object for the UINameChanged entry in the per-instance EventHandlerList;
        /// every instance uses the same key, but each has its own list.
        /// </summary>
        private static Object msUINameChangedEvent = new Object(); 
        private EventHandlerList mEventHandlerList = null;

        //This is used to detect double click,if this control is a listview, microsoft listview use this way to do.
        protected System.Windows.Forms.Timer mSingleClickTimer = null;//检测是不是Click事件

        /// <summary>
        /// Set when a double click is detected, so the pending single-click timer can tell that the
        /// click should be ignored.
        /// </summary>
        protected bool mGotDoubleClick = false;

        //menu items used for switch listview size
        protected Dictionary<MenuItem, int> mSizeDic = null;
        //menu items used for switch view mode
        protected Dictionary<MenuItem, int> mModeDic = null;

        /// <summary>
        /// These three items are created by CreateThumnailSizeMenuItem and must exist before
        /// ViewModeChanged or TurnState runs, or those methods throw or dereference null.
        /// </summary>
        protected V12MenuItem mLargeSizeMenuItem = null;
        protected V12MenuItem mMediumSizeMenuItem = null;
        protected V12MenuItem mSmallSizeMenuItem = null;

        #endregion

        #region Properties

        /// <summary>the control of the UI</summary>
        /// <description>This is the control of the UI</description>
        public abstract System.Windows.Forms.Control ContentUI { get;}

        /// <summary>Set the view options of the UI</summary>
        /// <description>Set the view options of the UI</description>
        public abstract void SetViewOptions(ViewOptions2 viewOptions, bool shouldPersist);

        /// <summary>Update the context menu of the UI</summary>
        /// <description>Update the context menu of the UI</description>
        public abstract void UpdateContextMenu();

        /// <summary>Commands provided by this UI.</summary>
        /// <description>Commands provided by this UI.</description>
        /// <seealso cref="CommonToolBarButton">CommonToolBarButton</seealso>
        public virtual CommonToolBarButton[] Commands
        {
            get
            {
                // Returns a fresh empty array on each call, so callers never get null and can
                // always enumerate.
                return new CommonToolBarButton[0];
            }
        }

        /// <summary>Is the library embeded in system</summary>
        /// <description> get built in state</description>
        public virtual bool IsBuiltIn 
		{
			get { return false; }
		}

        /// <summary>Should the library be loaded when Vibrant start</summary>
        /// <description>Should the library be loaded when Vibrant start</description>
        public virtual bool LoadOnStartup 
		{
			get { return false; }
			// The setter discards the value; a derived class must override both accessors if the
			// flag has to persist.
			set {}
		}

        private bool mIsActive = false;
        public bool IsActive 
		{
			get { return mIsActive; }
			set { mIsActive = value; }
		}

        /// <summary>the id of a page</summary>
        /// <description>the id of a page</description>
        public virtual string PageID
		{
            get { return string.Empty; }
        }


        /// <summary>Library title</summary>
        /// <description>Library title</description>
        public virtual string ToolTipText 
		{
			get { return UIName; }
		}

        /// <summary>UI Name.</summary>
        /// <description>UI Name. </description>
        /// <seealso cref="UINameChanged">UINameChanged</seealso> 
        public virtual string UIName 
        {
            get { return string.Empty; }
        }

        /// <summary>ViewOptions options used to control the view mode of the list </summary>
        /// <description>ViewOptions options used to control the view mode of the list</description>
        /// <seealso cref="ViewOptions">ViewOptions</seealso>
        public virtual ViewOptions2 ViewOptions 
		{
			get { return null; }
			// The base class holds no options, so ViewModeChanged and ThumbnailSizeChanged throw
			// unless a derived class overrides this property.
			set {}
		}

        /// <summary>
        /// An empty ID here means TriggerChangeViewOptionsEvent raises under the empty key; derived
        /// classes override it to route the event to their own listeners.
        /// </summary>
        protected virtual string ChangeViewOptionsEventID { get { return string.Empty; } }


        /// <summary>A list of event handlers</summary>
        /// <description>A list of event handlers</description>
        protected EventHandlerList Events 
		{
			get 
			{
				// The list is created lazily, so an instance that never subscribes a handler never
				// allocates one.
				if (mEventHandlerList == null) 
				{
					mEventHandlerList = new EventHandlerList();
				}
				return mEventHandlerList;
			}
        }
        #endregion

        #region Events


        /// <summary>Triggered when UI name changed</summary>
        /// <description>Triggered when UI name changed</description>
        /// <seealso cref="UIName">UIName</seealso> 
        public event EventHandler UINameChanged 
		{
			add { Events.AddHandler(msUINameChangedEvent, value); }
			remove { Events.RemoveHandler(msUINameChangedEvent, value); }
		}

        #endregion

        #region Methods

        /// <summary>clean up any resources</summary>
        /// <description>clean up any resources</description>
        public virtual void Dispose()
        {
            // Dispose may run when no handler was ever added, so the list can still be null here.
            if (mEventHandlerList != null)
            {
                mEventHandlerList.Dispose();
            }
        }

        /// <summary>Initialize UI after contrustor</summary>
        /// <description>Initialize UI after contrustor</description>
        public virtual void Initialize()
        {
            
        }

        /// <summary>Tell UI to update selected state</summary>
        /// <description>Tell UI to update selected state</description>
        public virtual void UpdateSelectedState()
        {
            
        }

        /// <summary>Tell UI to Switch To Active Context UI</summary>
        /// <description>Tell UI to Switch To Active Context UI</description>
        public virtual void SwtichToActiveUIContext()
        {
            
        }

        /// <summary>Tell UI to sort list by name</summary>
        /// <description>Tell UI to Tell UI to sort list by name</description>
        public virtual void SortByName()
        {
            
        }

        /// <summary>
        /// Listeners get a clone, so they can keep or change the options without changing this UI's
        /// instance.
        /// </summary>
        public void TriggerChangeViewOptionsEvent(ViewOptions2 viewOptions)
        {
            ThrowHelper.CheckArgumentNull(viewOptions, "viewOptions");
            UIEventsManager.TriggerEvent(ChangeViewOptionsEventID, this, new ViewOptionsChangedEventArgs((ViewOptions2) viewOptions.Clone()));
        }

        /// <summary>Export library</summary>
        /// <description>Export library</description>
        public void ExportLibrary()
        {
            // Only list-view based UIs export; any other control makes this a no-op.
            CaltetroListView listView = ContentUI as CaltetroListView;
            if (listView != null)
            {
                ExportItems(listView.Items);
            }
        }

        /// <summary>Export selected items</summary>
        /// <description>Export selected items</description>
        public void ExportSelectedItems()
        {
            CaltetroListView listView = ContentUI as CaltetroListView;
            if (listView != null)
            {
                ExportItems(listView.SelectedItems);
            }
        }

        /// <summary>export items to file</summary>
        /// <description>export items to file</description>
        /// <param name="items">items need to export</param>
        protected virtual void ExportItems(IList<ICommonListViewItem> items)
        {
            
        }

        /// <summary>Show a dialog to select directory</summary>
        /// <description>Show a dialog to select directory</description>
        /// <param name="fileDialog">file dialog</param>
        protected string ShowExportFileDialog(FileDialog.FileDialog fileDialog)
        {
            // The filter index is set to 0 after the filter is added, and the current scene file
            // name is used as the default name.
            fileDialog.AddFilter("*.irf", StringTable.GetString("ImpressionFileFilterDesc"));
            fileDialog.FilterIndex = 0;
            fileDialog.FileName = Core.Scene.CurrentFileName;

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // Returns null when the user cancels, so callers must check for null before
                // exporting.
                return fileDialog.FileName;
            }
            else
                return null;           
        }

        /// <summary>Init view options</summary>
        /// <description>Init view options</description>
        /// <returns>the default view options</returns>
        protected virtual ViewOptions2 InitViewOptions()
        {
            ViewOptions2 viewOptions = new ViewOptions2();

            // Order matters: index 2 is IconTextModeDesc, which TurnState and
            // CreateThumnailSizeMenuItem treat as the mode that cannot use the small size.
            viewOptions.ViewModeDescs.Add(new OneColumnIconTextModeDesc());
            viewOptions.ViewModeDescs.Add(new IconOnlyModeDesc());
            viewOptions.ViewModeDescs.Add(new IconTextModeDesc());
            viewOptions.ViewModeDescSelectedIndex = 0;

            // Index 0 is the 16x16 small size and index 1 the default 48x48 size; the size menu
            // maps Small, Medium and Large to indices 0, 1 and 2.
            viewOptions.IconSizes.Add(new Size(16, 16));
            viewOptions.IconSizes.Add(new Size(48, 48));
            viewOptions.IconSizes.Add(new Size(100, 100));
            viewOptions.IconsizeSelectedIndex = 1;

            // Guards overrides that change the lists: the menu code assumes exactly three modes
            // and three sizes.
            if (viewOptions.ViewModeDescs.Count != 3)
            {
                throw new ArgumentException("ViewModeDescs count should be 3");
            }

            if (viewOptions.IconSizes.Count != 3)
            {
                throw new ArgumentException("IconSizes count should be 3");
            }

            return viewOptions;
        }

        /// <summary>Set listview by using view options</summary>
        /// <description>Set listview by using view options</description>
        /// <param name="listview">listview needs to set</param>
        /// <param name="option">view options </param>
        protected virtual void SetListView(LANDEFEN.UI.CustomControls.CommonListView.CommonListView listview, ViewOptions2 option)
        {
            // The list view's modes and sizes are replaced completely, not merged, so it always
            // mirrors the options.
            listview.ViewModes.Clear();
            foreach (AViewModeDesc viewModeDesc in option.ViewModeDescs)
            {
                listview.ViewModes.Add(viewModeDesc);
            }

            listview.IconSizes.Clear();
            foreach (Size iconSize in option.IconSizes)
            {
                listview.IconSizes.Add(iconSize);
            }

            if (listview.ViewModes.Count == 0)
            {
                throw new ArgumentException("ViewModeDescs count should not be 0");
            }

            if (listview.IconSizes.Count == 0)
            {
                throw new ArgumentException("IconSizes count should not be 0");
            }

            // An out-of-range saved index falls back to 0 instead of throwing; for example, index
            // 5 with 3 modes becomes 0. The correction is written back into the option object.
            if (option.ViewModeDescSelectedIndex < 0 || option.ViewModeDescSelectedIndex >= listview.ViewModes.Count)
            {
                option.ViewModeDescSelectedIndex = 0;
            }

            if (option.IconsizeSelectedIndex < 0 || option.IconsizeSelectedIndex >= listview.IconSizes.Count)
            {
                option.IconsizeSelectedIndex = 0;
            }

            listview.ViewModes.SelectedIndex = option.ViewModeDescSelectedIndex;
            listview.IconSizes.SelectedIndex = option.IconsizeSelectedIndex;

            UpdateStateIcon();
        }

        /// <summary>turn the state of listview, and set the options</summary>
        /// <description>turn the state of listview, and set the options</description>
        /// <param name="options">options which needs to be set</param>
        /// <param name="e">H/V wheel params</param>
        protected virtual void TurnState(ViewOptions2 options, System.Windows.Forms.MouseEventArgs e)
        {
            // A positive wheel delta moves forward and any other delta, including 0, moves back.
            // The icon-text mode with the small size (mode 2, size 0) is not allowed, so that
            // state is skipped with one extra step in the same direction.
            if (e.Delta > 0)
            {
                options.TurnNextState();
                if (options.ViewModeDescSelectedIndex == 2 &&
                    options.IconsizeSelectedIndex == 0)
                {
                    options.TurnNextState();
                }
                // Throws if the size menu items have not been created yet.
                mSmallSizeMenuItem.Enabled = (options.ViewModeDescSelectedIndex != 2);
            }
            else
            {
                options.TurnPreviousState();
                if (options.ViewModeDescSelectedIndex == 2 &&
                    options.IconsizeSelectedIndex == 0)
                {
                    options.TurnPreviousState();
                }
                mSmallSizeMenuItem.Enabled = (options.ViewModeDescSelectedIndex != 2);
            }
            TriggerChangeViewOptionsEvent(options);
        }

        /// <summary>Update state icon</summary>
        /// <description>Update state icon</description>
        protected virtual void UpdateStateIcon()
        {
            
        }

        /// <summary>Switch to a page</summary>
        /// <description>Switch to a page</description>
        protected virtual void SwitchPage(string viewID)
        {
            UIEventsManager.TriggerEvent("LANDEFEN.UIEvents.ContentPalette.SetActivePage",
                this, new SetActivePageEventArgs(viewID));
        }

        protected virtual void OnUINameChanged(EventArgs e)
		{
			// The handler is looked up by the shared static key in this instance's list; if
			// nothing is subscribed, it is null.
			EventHandler handler = (EventHandler) Events[msUINameChangedEvent];
			if (handler != null) handler(this, e);
		}

        protected virtual void ViewModeChanged(object sender, EventArgs e)
        {
            // Throws before any check state changes when setup is incomplete, so the menus are
            // never left half updated.
            if (mModeDic == null || mSizeDic == null ||
               mSmallSizeMenuItem == null || mMediumSizeMenuItem == null||mLargeSizeMenuItem == null||
               ViewOptions == null)
            {
                throw new Exception("You should init the Small/Medium/Large size menu items before invoke ViewModeChanged method.");
            }
            V12MenuItem item = sender as V12MenuItem;
            if (item != null && 
                mModeDic.ContainsKey(item))
            {
                foreach (V12MenuItem m in mModeDic.Keys)
                {
                    // Exactly one mode item ends up checked, working like a radio group.
                    m.Checked = m == item;
                }
                ViewOptions.ViewModeDescSelectedIndex = mModeDic[item];

                // The icon-text mode does not allow the small size, so a checked Small item is
                // moved to Medium and Small is disabled.
                if (item.Tag is IconTextModeDesc)
                {
                    if (mSmallSizeMenuItem.Checked)
                    {
                        mSmallSizeMenuItem.Checked = false;
                        mMediumSizeMenuItem.Checked = true;
                        ViewOptions.IconsizeSelectedIndex = mSizeDic[mMediumSizeMenuItem];
                    }
                    mSmallSizeMenuItem.Enabled = false;
                }
                else
                {
                    mSmallSizeMenuItem.Enabled = true;
                }
                TriggerChangeViewOptionsEvent(ViewOptions);
            }
        }

        protected virtual void ThumbnailSizeChanged(object sender, EventArgs e)
        {
            if ( mSizeDic == null || ViewOptions == null)
            {
                throw new Exception("You should init mViewOptions and mSizeDic before invoke this method.");
            }
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null &&
                mSizeDic.ContainsKey(menuItem))
            {
                // The cast to V12MenuItem throws if a plain MenuItem key was ever added to
                // mSizeDic.
                foreach (V12MenuItem m in mSizeDic.Keys)
                {
                    m.Checked = m == menuItem;
                }
                ViewOptions.IconsizeSelectedIndex = mSizeDic[menuItem];
                TriggerChangeViewOptionsEvent(ViewOptions);
            }
        }

        protected virtual V12MenuItem CreateThumnailSizeMenuItem()
        {
            V12MenuItem sizeMenu = new V12MenuItem(StringTable.GetString("ThumbnailSizeString"));

            // Creates a new dictionary on each call, so only the latest set of items is linked to
            // view options.
            mSizeDic = new Dictionary<MenuItem, int>();
            mLargeSizeMenuItem = new V12MenuItem(StringTable.GetString("LargeSizeString"),
                                                             ThumbnailSizeChanged);
            mMediumSizeMenuItem = new V12MenuItem(StringTable.GetString("MediumSizeString"),
                                                              ThumbnailSizeChanged);
            mSmallSizeMenuItem = new V12MenuItem(StringTable.GetString("SmallSizeString"),
                                                             ThumbnailSizeChanged);

            // The values match the IconSizes order in InitViewOptions: Small is 0, Medium is 1,
            // Large is 2.
            mSizeDic.Add(mSmallSizeMenuItem, 0);
            mSizeDic.Add(mMediumSizeMenuItem, 1);
            mSizeDic.Add(mLargeSizeMenuItem, 2);

            foreach (V12MenuItem m in mSizeDic.Keys)
            {
                // With no options yet, no item is checked; items are only ever checked here, never
                // cleared.
                if (ViewOptions != null)
                {
                    if (mSizeDic[m] == ViewOptions.IconsizeSelectedIndex)
                    {
                        m.Checked = mSizeDic[m] == ViewOptions.IconsizeSelectedIndex;
                    }
                }
            }
            // Small is disabled when the current mode is index 2, the icon-text mode.
            mSmallSizeMenuItem.Enabled = (ViewOptions == null || ViewOptions.ViewModeDescSelectedIndex != 2);
            // Items are listed largest first, the reverse of their index order.
            sizeMenu.MenuItems.AddRange(new MenuItem[]{mLargeSizeMenuItem,mMediumSizeMenuItem,mSmallSizeMenuItem});
            return sizeMenu;
        }
        #endregion
        
        internal void ShowLibraryInNewFiles()
        {
        }
    }

}

using System;
using System.ComponentModel;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    /// The places of the file dialog's places bar, with the selected place. A places list view
    /// bound to it mirrors every change. The list is kept in the defaults: a dialog opened for the
    /// first time, or after the standard folders are restored, shows History (the recent items
    /// folder), Desktop, My Documents, My Computer and Favorites.
    /// </summary>
    public class ShellPlacesList : SelectionList<PlaceItem>, IComponent
    {
        const string kPlacesCategory = "ShellPlaces";
        const string kCount = "Count";
        const string kName = "Name";
        const string kPath = "Path";
        const string kStandard = "Standard";

        bool mModified;
        ShellIDList mHistory;
        ISite mSite;

        public event EventHandler Disposed;

        public ShellPlacesList()
        {
        }

        public ShellPlacesList(IContainer container)
            : this()
        {
            ThrowHelper.CheckArgumentNull(container, "container");
            container.Add(this);
        }

        /// <summary>
        /// True when the places changed since they were loaded or saved.
        /// </summary>
        public bool Modified
        {
            get { return mModified; }
        }

        /// <summary>
        /// The recent items folder, shown as the standard place History. Null when the system has
        /// no such folder.
        /// </summary>
        public ShellIDList History
        {
            get
            {
                if (mHistory == null)
                {
                    mHistory = ShellIDList.FromPath(Environment.GetFolderPath(Environment.SpecialFolder.Recent));
                }
                return mHistory;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISite Site
        {
            get { return mSite; }
            set { mSite = value; }
        }

        /// <summary>
        /// Fills the list with the saved places, or with the standard folders when none were saved.
        /// The loaded list counts as unmodified.
        /// </summary>
        /// <param name="view">The places list view the items are shown in</param>
        public void InitShellPlacesList(PlaceListView view)
        {
            if (HasDefault(kCount))
            {
                int count = GetDefault(kCount, 0);
                for (int i = 0; i < count; i++)
                {
                    ShellIDList idList = ShellIDList.FromString(GetDefault(kPath + i, string.Empty));
                    PlaceItem item = new PlaceItem(GetDefault(kName + i, string.Empty), idList, view);
                    item.IsStandardItem = GetDefault(kStandard + i, 0) != 0;
                    Add(item);
                }
            }
            else
            {
                AddStandardFolders(view);
            }
            mModified = false;
        }

        /// <summary>
        /// Appends the standard folders. A folder the system does not have is left out.
        /// </summary>
        /// <param name="view">The places list view the items are shown in</param>
        public void AddStandardFolders(PlaceListView view)
        {
            ShellIDList history = History;
            AddStandardFolder(history == null ? null : (ShellIDList)history.Clone(), view);
            AddStandardFolder(ShellIDList.Desktop, view);
            AddStandardFolder(ShellIDList.MyDocuments, view);
            AddStandardFolder(ShellIDList.MyComputer, view);
            AddStandardFolder(ShellIDList.Favorites, view);
        }

        /// <summary>
        /// Gets the index of the place showing the given folder, or -1.
        /// </summary>
        public int FindIndex(ShellIDList idList)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ItemPath.Equals(idList))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Selects the place showing the given folder; with none, nothing is selected.
        /// </summary>
        public void SelectPlace(ShellIDList idList)
        {
            SelectedIndex = FindIndex(idList);
        }

        /// <summary>
        /// Saves the places to the defaults; the list then counts as unmodified.
        /// </summary>
        public void Save()
        {
            SetDefault(kCount, Count);
            for (int i = 0; i < Count; i++)
            {
                SetDefault(kName + i, this[i].ItemName);
                SetDefault(kPath + i, ShellIDList.ToStreamString(this[i].ItemPath));
                SetDefault(kStandard + i, this[i].IsStandardItem ? 1 : 0);
            }
            mModified = false;
        }

        public void Dispose()
        {
            if (mHistory != null)
            {
                mHistory.Dispose();
                mHistory = null;
            }
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        protected override void OnBindingListChanged(BindingListChangedEventArgs<PlaceItem> args)
        {
            base.OnBindingListChanged(args);
            mModified = true;
        }

        void AddStandardFolder(ShellIDList idList, PlaceListView view)
        {
            if (idList != null)
            {
                PlaceItem item = new PlaceItem(idList, view);
                item.IsStandardItem = true;
                Add(item);
            }
        }

        string GetDefault(string id, string defaultValue)
        {
            return (string)Core.DefaultsManager.GetDefault(kPlacesCategory, this.GetType(), id, defaultValue);
        }

        int GetDefault(string id, int defaultValue)
        {
            return (int)Core.DefaultsManager.GetDefault(kPlacesCategory, this.GetType(), id, defaultValue);
        }

        void SetDefault(string id, string value)
        {
            Core.DefaultsManager.SetDefault(kPlacesCategory, this.GetType(), id, value);
        }

        void SetDefault(string id, int value)
        {
            Core.DefaultsManager.SetDefault(kPlacesCategory, this.GetType(), id, value);
        }

        bool HasDefault(string id)
        {
            return Core.DefaultsManager.HasDefault(kPlacesCategory, this.GetType(), id);
        }
    }
}

using System;
using System.Drawing;
using LANDEFEN.UI.CustomControls.CommonListView;

namespace LANDEFEN.UI.UILib.FileDialog
{
    /// <summary>
    /// One entry of the file dialog's places bar: a folder, shown with the shell's icon for it and
    /// a name. The item owns its ID list and disposes it with itself.
    /// </summary>
    public class PlaceItem : AContentItem
    {
        /// <summary>
        /// The folder the place opens
        /// </summary>
        private ShellIDList mItemPath;

        /// <summary>
        /// The folder's icon, read from the shell on first use
        /// </summary>
        private Image mItemImage;

        /// <summary>
        /// Whether the icon was already asked for, so a folder without one is not asked again
        /// </summary>
        private bool mItemImageLoaded;

        /// <summary>
        /// Whether the place is one of the standard folders
        /// </summary>
        private bool mIsStandardItem;

        /// <summary>
        /// Creates a place named with the folder's display name.
        /// </summary>
        /// <param name="itemPath">The folder; the item takes it over</param>
        /// <param name="parent">The places list view showing the item</param>
        public PlaceItem(ShellIDList itemPath, CommonListView parent)
            : this(ShellIDList.GetShortName(itemPath), itemPath, parent)
        {
        }

        /// <summary>
        /// Creates a place with the given name.
        /// </summary>
        /// <param name="itemName">The name shown under the icon</param>
        /// <param name="itemPath">The folder; the item takes it over</param>
        /// <param name="parent">The places list view showing the item</param>
        public PlaceItem(string itemName, ShellIDList itemPath, CommonListView parent)
            : base(parent)
        {
            mItemPath = itemPath;
            ItemName = itemName;
        }

        /// <summary>
        /// Gets/sets the folder of the place. A new folder gets its own icon.
        /// </summary>
        public ShellIDList ItemPath
        {
            get { return mItemPath; }
            set
            {
                mItemPath = value;
                mItemImage = null;
                mItemImageLoaded = false;
                Invalidate();
            }
        }

        /// <summary>
        /// True for the standard folders, which can be removed but not edited.
        /// </summary>
        public bool IsStandardItem
        {
            get { return mIsStandardItem; }
            internal set { mIsStandardItem = value; }
        }

        /// <summary>
        /// The shell's large icon of the folder, or null when the shell gives none.
        /// </summary>
        public override Image ItemImage
        {
            get
            {
                if (!mItemImageLoaded && mItemPath != null)
                {
                    mItemImageLoaded = true;
                    using (IconInfo iconInfo = mItemPath.GetIcon(IntPtr.Zero))
                    {
                        if (iconInfo != null)
                        {
                            mItemImage = iconInfo.LargeIcon;
                        }
                    }
                }
                return mItemImage;
            }
        }

        /// <summary>
        /// Detaches the item from its list and releases its icon and folder.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (mItemImage != null)
            {
                mItemImage.Dispose();
                mItemImage = null;
            }
            if (mItemPath != null)
            {
                mItemPath.Dispose();
            }
        }
    }
}

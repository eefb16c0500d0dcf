using System;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// This class is specific to plugins, for the page size and content settings for Blocks under Pattern Builder.
    /// </summary>
    public static class ViewOptionsDefaults2
    {
        /// <summary>
        /// The subkey for the ContentManagement Palettes
        /// </summary>
        private const string kContentManagementPalettes = "ContentManagementPalettes";

        /// <summary>
        /// The name of the key that defines the selected View Mode Description
        /// </summary>
        private const string kViewModeDescIndexString = "ViewModeDescIndex";

        /// <summary>
        /// The string key defining the index of the icon size
        /// </summary>
        private const string kIconSizeIndexString = "IconSizeIndex";

        #region The methods for saving/loading the defaults

        /// <summary>
        /// Loads the default from the registry for the given panel
        /// </summary>
        /// <param name="categoryType">The type of the palette that we are setting the view options for</param>
        /// <param name="option">The options to load the defaults into</param>
        public static void LoadDefaults(System.Type categoryType, ViewOptions2 option)
        {
            IDefaultsManager manager = Core.DefaultsManager;

            // Both branches set the same starting indices, 2 and 1, which are used when no stored
            // default exists.
            if (categoryType.ToString() == "LANDEFEN.PlugIns.CaltetroUI.ContentManagement.Blocks.BlocksDocumentUI")
            {
                option.ViewModeDescSelectedIndex = 2;
                option.IconsizeSelectedIndex = 1;
            }
            else
            {
                option.ViewModeDescSelectedIndex = 2;
                option.IconsizeSelectedIndex = 1;
            }

            // Stored values are read per palette type, with the current indices as the fallback.
            int viewModeDesc = (int)manager.GetDefault(kContentManagementPalettes, categoryType, kViewModeDescIndexString, option.ViewModeDescSelectedIndex);

            int iconSize = (int)manager.GetDefault(kContentManagementPalettes, categoryType, kIconSizeIndexString, option.IconsizeSelectedIndex);

            // Verify that the loaded values are valid
            if (viewModeDesc >= option.ViewModeDescs.Count ||
                viewModeDesc < 0)
            {
                //set to the first item in the list
                viewModeDesc = 0;
            }
            if (iconSize >= option.IconSizes.Count ||
                iconSize < 0)
            {
                //set to the first item in the list
                iconSize = 0;
            }

            // now set the Options properties
            // Note, the ViewOptions class should handle ensuring that these are valid values.
            option.ViewModeDescSelectedIndex = viewModeDesc;
            option.IconsizeSelectedIndex = iconSize;
        }

        /// <summary>
        /// Call this method on application close to ensure the data comes back in the way the user expectedt
        /// </summary>
        /// <param name="categoryType">The type of the control that will be displayed</param>
        /// <param name="options">The options object that specifies how this type of control is to be displayed</param>
        public static void SaveDefaults(System.Type categoryType, ViewOptions2 options)
        {
            // Writes the two indices under the same subkey and type that LoadDefaults reads.
            IDefaultsManager manager = Core.DefaultsManager;
            manager.SetDefault(kContentManagementPalettes, categoryType, kViewModeDescIndexString, options.ViewModeDescSelectedIndex);
            manager.SetDefault(kContentManagementPalettes, categoryType, kIconSizeIndexString, options.IconsizeSelectedIndex);
        }
        #endregion
    }
}

namespace LANDEFEN.UI.UILib.ContentManagement
{
   using LANDEFEN.CoreApi;
   using LANDEFEN.UI.CustomControls;

   /// <summary>
   /// Page ID for Content Palette Pages
   /// </summary>
   public static class ContentPalettePageID
   {
      /// <summary>
      /// Saved styles page
      /// </summary>
      public const string SavedStyles = "LANDEFEN.StylesPalette.SavedStylesPage";

      /// <summary>
      /// In use styles page
      /// </summary>
      public const string InUseStyles = "LANDEFEN.StylesPalette.InUseStylesPage";

      /// <summary>
      /// Saved blocks page
      /// </summary>
      public const string SavedBlocks = "LANDEFEN.BlocksPalette.SavedBlocksPage";

      /// <summary>
      /// In use blocks page
      /// </summary>
      public const string InUseBlocks = "LANDEFEN.BlocksPalette.InUseBlocksPage";

      /// <summary>
      /// Libraries base page
      /// </summary>
      public const string StylesPaletteLibrariesBaseID = "LANDEFEN.StylesPalette.Libraries."; // file name with this

      /// <summary>
      /// Get the page ID for a libraries styles page
      /// </summary>
      public static string GetStylesLibraryPageID(string filename)
      {
         // A null or empty name is rejected before the path lookup.
         ThrowHelper.CheckStringNullOrEmpty(filename, "filename");

         // might be a short name, we really want the full path...
         string resolvedFilename = Core.PathManager.LocateExternalFile(filename);

         // If the name cannot be resolved, the name as given is used, so the same library may give
         // a different ID depending on whether it was found.
         if (!string.IsNullOrEmpty(resolvedFilename))
         {
            filename = resolvedFilename;
         }

         // Example: a resolved file gives "LANDEFEN.StylesPalette.Libraries." followed by its full
         // path.
         return StylesPaletteLibrariesBaseID + filename;
      }

      /// <summary>
      /// Gets the page ID for a libraries data page
      /// </summary>
      public static string GetBlocksLibraryPageID(string filename)
      {
         ThrowHelper.CheckStringNullOrEmpty(filename, "filename");

         // might be a short name, we really want the full path...
         string resolvedFilename = Core.PathManager.LocateExternalFile(filename);

         if (!string.IsNullOrEmpty(resolvedFilename))
         {
            filename = resolvedFilename;
         }

         return "LANDEFEN.BlocksPalette.Libraries." + filename;
      }

      /// <summary>
      /// Gets page id for block styles page
      /// </summary>      
      public static string GetBlockStylesPageID(string blockHandlerString)
      {
         // Only null is rejected here; an empty string gives the bare prefix as the page ID.
         ThrowHelper.CheckArgumentNull(blockHandlerString, "blockHandlerString");
         return "LANDEFEN.StylesPalette.BlocksStyles." + blockHandlerString;

      }
      /// <summary>
      /// Get styles search filter page id
      /// </summary>
      /// <param name="searchFilterName">search filter name</param>      
      public static string GetStyleSearchFilterPageID(string searchFilterName)
      {
         ThrowHelper.CheckArgumentNull(searchFilterName, "search filter name");
         return "LANDEFEN.StylesPalette.StylesSearchFilterPage." + searchFilterName;
      }

      /// <summary>
      /// Get blocks search filter page id
      /// </summary>
      /// <param name="searchFilterName">search filter name</param>      
      public static string GetBlockSearchFilterPageID(string searchFilterName)
      {
         ThrowHelper.CheckArgumentNull(searchFilterName, "search filter name");
         return "LANDEFEN.BlocksPalette.BlocksSearchFilterPage." + searchFilterName;
      }

      /// <summary>
      /// Check whether two Page Ids have the same namespace.
      /// </summary>
      /// <param name="pageID">page id</param>
      /// <param name="otherPageID">other page id</param>
      /// <returns>bool</returns>
      public static bool IsSameCategory(string pageID, string otherPageID)
      {
         // IDs match when both begin with the styles prefix or both with the blocks prefix. A null
         // ID throws, and the check is case-sensitive.
         return (pageID.StartsWith(@"LANDEFEN.StylesPalette") && otherPageID.StartsWith(@"LANDEFEN.StylesPalette") ||
                 pageID.StartsWith(@"LANDEFEN.BlocksPalette") && otherPageID.StartsWith(@"LANDEFEN.BlocksPalette"));
      }      
   }
}

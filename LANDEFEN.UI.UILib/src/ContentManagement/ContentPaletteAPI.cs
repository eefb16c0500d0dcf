using LANDEFEN.CoreApi;
using LANDEFEN.UI.UILib.ElementPropertyManager;
using LANDEFEN.UI.CustomControls;
using System.Windows.Forms;
using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.UILib.ContentManagement
{
    #region DataSourceChangeType enumeration

    /// <summary>
    /// None is first and so the value of an unset change type.
    /// </summary>
    public enum DataSourceChangeType
    {
        None,    
		Added,	
		Removed,
		Changed,
    }
    #endregion

    /// <summary>
    /// Represents a searchabled filter creator kinds.
    /// </summary>
    /// <remarks>
    /// External clients of CM API can  create their own filtered datasource by setting custom IContentManager/IContentPaletteDrv
    /// using SetDataSource method of the ContentPaletteCtrl. Only setting the datasource but not the custom filter creator will 
    /// cause the palette to use a default filter with standard searchable definitions. 
    /// </remarks>
    public enum SearchFilterCreatorCategory
    {
        Styles,
        Blockes,
    }

    #region IContentPaletteService interface
    // notifies the model of changes made by the viewer in palette UI.
    public interface IContentPaletteService
    {
        #region properties
        /// <summary>
        /// Settable, so the viewer can tell the model which page is now active.
        /// </summary>
        AContentUI ActivePage { get; set; }

        ViewOptions2 ViewOptions { get; }
        #endregion
    }
    #endregion

    #region ContentPalette enumeration
    /// <summary>
    /// Listed in the same order as the SearchFilterCreatorCategory kinds.
    /// </summary>
    public enum ContentPalette
    {
        StylesPalette,
        BlocksPalette,
    }
    #endregion

    #region ContentPaletteUIPart enumeration
    /// <summary>
    /// None is first and so the value when no part of the palette is set.
    /// </summary>
    public enum ContentPaletteUIPart
    {
        None,
        NavigationDropDownList,
        NavigationToolbar,
        NavigationList,
        PreviewPane,
        ContentPaletteToolbar,
    }
    #endregion

    /// <summary>
    /// Select and Indicate are separate modes and are not interchangeable values.
    /// </summary>
    public enum SelectionType
    {
        Select,
        Indicate,
    }
}

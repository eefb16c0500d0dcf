/*
 * Describes one display mode of a CommonListView: an identifier, a display name, and factories for
 * the list-wide layout UI and the per-item UI.
 */
namespace LANDEFEN.UI.CustomControls.CommonListView
{
    public abstract class AViewModeDesc
    {
        public abstract string ID
        {
            get;
        }

        public abstract string UIName
        {
            get;
        }

        public abstract ACommonListViewUI GetCommListViewUI(CommonListView parent); 
        
        public abstract AItemViewUI GetItemViewUI(CommonListView parent);
    }

}

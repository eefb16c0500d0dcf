/*
 * Saves a CommonListView's LabelEdit and MultiSelect flags as bits 0 and 1 of a two-bit array and
 * can write them back later. The constructor saves at once, and Restore reads the bits in the same
 * order Save wrote them.
 */
using System.Collections;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
    public class CommonListViewStateInfo
    {
        private BitArray mPropertiesValues;
        public CommonListViewStateInfo( CommonListView listView)
        {
            mPropertiesValues = new BitArray(2);
            SaveCommonListViewStates( listView );
            
        }
        public void SaveCommonListViewStates(CommonListView listView)
        {
            mPropertiesValues[0] = listView.LabelEdit;
            mPropertiesValues[1] = listView.MultiSelect;
        }
        public void RestoreCommonListViewStates( CommonListView listView )
        {
            listView.LabelEdit = mPropertiesValues[0];
            listView.MultiSelect = mPropertiesValues[1];
        }
    }
}

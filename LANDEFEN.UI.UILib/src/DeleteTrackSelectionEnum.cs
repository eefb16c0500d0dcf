/*
 * Deletes each element's selection during a scene traversal. The pre-child visit marks each
 * V12Object in the temp app data manager under the enumerator and returns Descend for one already
 * marked. The post-child visit asks the element's 2D UI handler to delete its selection.
 * EndEnumeration must run after the traversal to remove the marks.
 */
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
    internal class DeleteTrackSelectionEnum
    {
		private string mUICategory;
		
		public DeleteTrackSelectionEnum(string uiHandlerCategory) :
			base()
        {
			mUICategory = uiHandlerCategory;
		}
		
		public void EndEnumeration()
        {
			Core.TempAppDataManager.RemoveAll(this);
		}
		
		public FilterFlags Proc(ElementInfo eInfo, bool preChildTraversal)
        {
			ISceneElement e = eInfo.Element;

			if (preChildTraversal)
            {
                if (e is V12Object)
                {
                    if (Core.TempAppDataManager[(V12Object)e, this] != null)
                    {
                        return FilterFlags.Descend;
                    }
                    else
                    {
                        Core.TempAppDataManager.Add((V12Object) e, this, true);
                    }
                }
			}
            else
            {
                AControl2DUIHandler uIHandler = (AControl2DUIHandler) UIManager.GetUIHandler(mUICategory, e);
				if (uIHandler != null)
                {
					uIHandler.DeleteSelection(e);
				}
			}
			return FilterFlags.All;
		}
	}
}

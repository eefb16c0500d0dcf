/*
 * Maps the X of each selected element's keys to one snapped value during a scene traversal.
 * AlignKeysTimeMap is a value map that ignores its input and returns a single X. On the pre-child
 * visit, AlignSelectionEnum.Proc marks each V12Object in the temp app data manager under the
 * enumerator itself, and returns Descend for one already marked. On the post-child visit it asks
 * the element's 2D UI handler to remap X through the map. EndEnumeration must run after the
 * traversal to remove the marks.
 */
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
    internal class AlignKeysTimeMap : IValueMap
    {
        double mX;

        IControl2DViewParams mViewParams;

        public AlignKeysTimeMap(double x, IControl2DViewParams vp)
        {
            mViewParams = vp;
            // The value is snapped once here, so every Map call returns the same already-snapped
            // X.
            mX = mViewParams.SnapX(x);
        }

        public double X
        {
            get { return mX; }
            set { mX = value; }
        }

        public IControl2DViewParams ViewParams
        {
            get { return mViewParams; }
        }

        public double Map(double t, double weight)
        {
            // Both t and weight are ignored. With X snapped to 10, keys at 3 and at 7 both map to
            // 10.
            return mX;
        }

    }


    internal class AlignSelectionEnum
    {
		private AlignKeysTimeMap mMap;
        private string mUICategory;
		
		public AlignSelectionEnum(string uiHandlerCategory, double x, IControl2DViewParams vParams) :
			base()
        {
            mUICategory = uiHandlerCategory;
            mMap = new AlignKeysTimeMap(x, vParams);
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
				if(e is V12Object)
                {
					if(Core.TempAppDataManager[(V12Object)e, this] != null)
                    {
						return FilterFlags.Descend;
					}
                    else
                    {
						Core.TempAppDataManager.Add((V12Object)e, this, true);
					}
				}
			}
            else
            {
                AControl2DUIHandler uIHandler = (AControl2DUIHandler) UIManager.GetUIHandler(mUICategory, e);
                if (uIHandler != null)
                {
                    uIHandler.MapX(e, mMap, mMap.ViewParams, true, null);
				}
			}
			return FilterFlags.All;
		}
	}
}

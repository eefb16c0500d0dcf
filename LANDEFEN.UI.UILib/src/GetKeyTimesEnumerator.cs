using System;
using System.Collections;
using LANDEFEN.CoreApi;
using LANDEFEN.MathLib;

namespace LANDEFEN.UI.UILib
{
    /// <summary>
    /// Collects key times for one element and caches a copy on that element so later enumerations
    /// can reuse it.
    /// </summary>
    internal class GetKeyTimesEnumerator
    {
		private SortedList mKeyTimes;
		private ElementInfo mEInfo;
		private string mUICategory;

		public GetKeyTimesEnumerator(string uiCat, ElementInfo eInfo) : base()
		{
			mUICategory = uiCat;
			mKeyTimes = new SortedList();
			mEInfo = eInfo;
		}

		public FilterFlags Proc(ElementInfo eInfo, bool preChildTraversal)
		{
			ISceneElement e = eInfo.Element;
            if (preChildTraversal)
            {
                // if the scene element has already had its keys fetched then
                // descend but do not traverse.
                if(e is V12Object)
                {
					// A cached list means the keys were already gathered; its clone replaces
					// whatever was collected so far.
					SortedList cachedKeyTimes = (SortedList)Core.TempAppDataManager[(V12Object)e, Control2D.KeyTimeDataID];
					if(cachedKeyTimes != null)
                    {
						mKeyTimes = (SortedList)cachedKeyTimes.Clone();
						return FilterFlags.Descend;
					}
				}

                AControl2DUIHandler uIHandler = (AControl2DUIHandler)UIManager.GetUIHandler(mUICategory, e);
                if (uIHandler != null)
                {
                    // ask the user interface handler whether to descend or traverse
                    //the children of this element.
                    if (uIHandler.EditSubTree)
                    {
                        return FilterFlags.All;
                    }
					return FilterFlags.ChildrenOnly;
                }
			}
            else if(e is V12Object && mEInfo != null && e == mEInfo.Element)
            {
				// A clone is stored so later changes to mKeyTimes do not alter the cache.
				Core.TempAppDataManager.Add((V12Object)e, Control2D.KeyTimeDataID, mKeyTimes.Clone());
			}
			return FilterFlags.All;
		}

		/// <summary>
		/// Get the keytimes for a particular element
		/// </summary>
		public SortedList KeyTimes
        {
			get
            {
				return mKeyTimes;
			}
		}

        /// <summary>
        /// The function that will search for the next key in the key times callback class
        /// </summary>
        /// <param name="t">The time to query away from</param>
        /// <returns>index of the next higher key</returns>
        public int GetNextKeyIndex(TimeValue t)
        {
            // Returns the index of the first key later than t, or Count when none is later. With
            // one key at or before t this gives 1.
            if(mKeyTimes == null)
            {
                return 0;
            }

            int numTimes = mKeyTimes.Count;
            // if no keys are present then do nothing
            if(numTimes > 0)
            {
                // Every key is later than t, so the first key is the answer.
                if((TimeValue)mKeyTimes.GetKey(0) > t)
                {
                    return 0;
                }
                if(numTimes > 1)
                {
                    // The first probe lands near the middle, e.g. 10 keys give a step of 5 and a
                    // first probe at index 4.
                    int stepSize = Math.Max(1, numTimes / 2);
                    return LookForNextKey(t, 0, numTimes-1, stepSize);
                }
            }
            return 1;
        }

        /// <summary>
        /// quick search algorithm that performs a binary search to get 
        /// the time greater than time t
        /// </summary>
        /// <param name="t">Time to search for</param>
        /// <param name="start">beginning index for the search</param>
        /// <param name="end">ending index for the search</param>
        /// <param name="stepSize">stepsize times two is the interval for searching</param>
        /// <returns>inex into time for the next higher key</returns>
        int LookForNextKey(TimeValue t, int start, int end, int stepSize)
        {
            if(mKeyTimes == null)
            {
                return 0;
            }

            // the end of the time index
            int endResult = end;
            // the offset index in the time indices
            int offsetResult = start + (stepSize-1);

            for(;;)
            {
                // stepsize divided by 2
                int newStepSize = stepSize / 2;

                // if the result of the offset is greater than t
                if((TimeValue)mKeyTimes.GetKey(offsetResult) > t)
                {
                    // if we have more iterations then look left
                    if(newStepSize > 1)
                    {
                        return LookForNextKey(t, offsetResult-stepSize+1, endResult, newStepSize);
                    }
                    // else we can compare with the previous one and return it or this one
                    while((TimeValue)mKeyTimes.GetKey(--offsetResult) > t) {}
                    return ++offsetResult;
                }
                
                // else look right
                stepSize = (newStepSize > 1) ? newStepSize : 1;
                
                // check for the last index
                if(offsetResult == endResult)
                {
                    // The last key is still at or before t, so the next key lies past the end of
                    // the list.
                    return endResult + 1;
                }
                // Clamped so the probe never steps past the end index.
                offsetResult += Math.Min(stepSize, endResult - offsetResult);
            }
        }
	}
}

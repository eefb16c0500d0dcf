/*
 * A non-generic list that can append an array of objects in one call.
 */
using System.Collections.Generic;
using System.Collections;

namespace LANDEFEN.UI.CustomControls
{
    public interface IOptionListCollection : IList
    {
        void AddRange(object[] objs);
    }

}

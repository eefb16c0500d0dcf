/*
 * An IList<T> with bulk operations: replace everything, append, insert at a position, and remove a
 * set of items.
 */
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public interface IListEx<T> : IList<T>
    {
        void ReplaceWith(IEnumerable<T> collection);
        void AddRange(IEnumerable<T> collection);
        void InsertRange(int from, IEnumerable<T> collection);
        void RemoveRange(IEnumerable<T> collection);
    }
}

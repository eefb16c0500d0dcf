/*
 * An enumerable, indexed collection of PaletteTreeItem with list-style add, insert, remove, lookup
 * and clear. Its indexer can also replace an item in place.
 */
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls
{
    public interface IPaletteTreeIndexer : IEnumerable<PaletteTreeItem>
    {
        PaletteTreeItem this[int i] { get; set; }
        int Count { get; }

        void Add(PaletteTreeItem item);
        void Remove(PaletteTreeItem item);
        void RemoveAt(int index);
        void Clear();
        void Insert(int index, PaletteTreeItem item);
        bool Contains(PaletteTreeItem item);
        int IndexOf(PaletteTreeItem item);
    }

}

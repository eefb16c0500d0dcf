/*
 * A minimal indexed collection of TabEntry objects with add, remove and count.
 */
namespace LANDEFEN.UI.CustomControls
{
    public interface ITabEntryCollection
    {
        TabEntry this[int i] { get; }
        void Add(TabEntry tab);
        void Remove(TabEntry tab);
        int Count { get; }
    }
}

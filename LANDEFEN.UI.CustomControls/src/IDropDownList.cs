/*
 * A list of ICommonItem entries behind a drop-down, with one accepted index and an event when it
 * changes. GetControl returns the Windows Forms control that shows the list.
 */
using System;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public interface IDropDownList
    {
        int AcceptedIndex { get; set; }
        int Count { get; }

        event EventHandler AcceptedIndexChanged;

        void Add(ICommonItem item);

        void AddRange(ICommonItem[] items);
        void Clear();
        bool Contains(ICommonItem item);
        int IndexOf(ICommonItem item);
        void Insert(int index, ICommonItem item);
        bool Remove(ICommonItem item);
        void RemoveAt(int index);
        Control GetControl();
        ICommonItem this[int index] { get; }
    }
}

/*
 * Item contracts for combo boxes and drop-down lists. ICommonComboBoxItem pairs an image with
 * text, and IComboBoxItemIndexer is an indexed collection of them with a non-generic enumerator.
 * ICommonItem carries a name, a thumbnail and a value, and draws and measures itself from
 * owner-draw DrawItem and MeasureItem event arguments.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    public interface ICommonComboBoxItem
    {
        Image Image { get; set; }
        string Text { get; set; }   
    }

    public interface IComboBoxItemIndexer
    {
        void Add(ICommonComboBoxItem item);
        void AddRange(ICommonComboBoxItem[] items);
        void Clear();
        void Remove(ICommonComboBoxItem item);
        void RemoveAt(int index);
        void Insert(int index, ICommonComboBoxItem item);
        ICommonComboBoxItem this[int index] { get; set; }
        int Count { get; }
        System.Collections.IEnumerator GetEnumerator();
    }

    public interface ICommonItem
    {
        string ItemName
        {
            get;
            set;
        }

        Image Thumbnail
        {
            get;
            set;
        }

        object ItemValue
        {
            get;
            set;
        }

        void OnDrawItem(DrawItemEventArgs e);
        void OnMeasureItem(MeasureItemEventArgs e);
    }
}

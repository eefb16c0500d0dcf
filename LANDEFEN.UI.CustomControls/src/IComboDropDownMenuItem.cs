/*
 * An owner-drawn ComboBox drop-down entry. It says whether it can be selected, given whether the
 * list is dropped down, draws itself and raises Click.
 */
using System;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public interface IComboDropDownMenuItem
    {
        bool CanSelected(bool droppedDown);
        ComboBox Parent { get; set; }
        void DrawItem(DrawItemEventArgs e);
        event EventHandler Click;
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace LANDEFEN.UI.CustomControls.CommonListView
{
    /// <summary>
    /// Represents label items.
    /// </summary>
    public interface ICommonListViewItem : IDisposable
    {

        /// <summary>
        /// Get name.
        /// The mean value of the name of "CommonListViewItem" instance is one
        /// of the label of automatically managing by "CustomCommonListView".
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Get or set the item name
        /// </summary>
        string ItemName { get; set; }
        
        /// <summary>
        /// Text shown as the tooltip for this item.
        /// </summary>
        string ToolTipText { get; set; }
        
        /// <summary>
        /// Get or set a value indicating whether this item is selected.
        /// </summary>
        bool Selected {  get; set; }

        /// <summary>
        /// Get or set a value indicating whether this item is indicated.
        /// </summary>
        bool Indicated { get; set; }

        /// <summary>
        /// Get a value representing if this item is rolloverd
        /// </summary>
        bool Rollovered { get; }


        /// <summary>
        /// Get or set Image which is shown on this CommonListViewItem.
        /// </summary>
        System.Drawing.Image ItemImage { get; set; }

        /// <summary>
        /// Get or set state image which is shown on this CommonListViewItem.
        /// </summary>
        System.Drawing.Image StateImage { get; set; }

        /// <summary>
        /// Get or set the parent of item
        /// </summary>
        CommonListView Parent { get; set; }

        /// <summary>
        /// Get or set enabled state
        /// </summary>
        bool Enabled { get; set; }
    }

    /// <summary>
    /// Represents an item carrying buttons.
    /// </summary>
    public interface IButtonItem
    {
        /// <summary>
        /// Get the buttons of this item
        /// </summary>
        List<ButtonInfo> Buttons { get; }
    }

    /// <summary>
    /// Receives the drag-and-drop feedback and continue-drag queries for a drag started from a list
    /// view item.
    /// </summary>
    internal interface IDropSource
    {
        /// <summary>
        /// Lets the source change the cursor or other feedback while the drag moves over targets.
        /// </summary>
        void OnGiveFeedback(GiveFeedbackEventArgs gfbevent);
        /// <summary>
        /// Lets the source decide whether the drag goes on, drops or is cancelled, for example when
        /// Escape is pressed.
        /// </summary>
        void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent);
    }

    /// <summary>
    /// Represents a scrolling service.
    /// </summary>
    public interface IScrollService
    {
        void Show();
        void Hide();
        /// <summary>
        /// Sizes the scroll range from the visible length, the full content length and the length
        /// of one item.
        /// </summary>
        void SetStyle(int currentLength, int entireLength, int itemLength);
        /// <summary>
        /// Current scroll position, expected to lie between MinValue and MaxValue.
        /// </summary>
        int Value { get; set; }
        int MaxValue { get; }
        int MinValue { get; }
        /// <summary>
        /// MaxStep and MinStep are the large and small scroll increments.
        /// </summary>
        int MaxStep { get; }
        int MinStep { get; }
        bool Visible { get; }
        int Width { get; }
        int Height { get; }
    }
}

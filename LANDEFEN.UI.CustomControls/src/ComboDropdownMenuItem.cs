/*
 * Defines the entries of the menu combo box. The base item raises Click when the box invokes it
 * and can refuse selection depending on whether the list is open. A command item is selectable
 * only while the list is open, and a separator is never selectable, draws a line and ignores
 * invocation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public class ComboDropdownMenuItem : CommonComboBoxItem, IComboDropDownMenuItem
    {
        /// <summary>
        /// Set by the owning menu box when the item is added and cleared when it is removed.
        /// </summary>
        private ComboBox mParent;

        public ComboDropdownMenuItem()
        { }

        public ComboDropdownMenuItem(string text)
            : base(text)
        {
        }

        public ComboDropdownMenuItem(string text, Image icon)
            : base(icon, text)
        {
        }

        /// <summary>
        /// Called by the menu box when this item is committed as a new selection.
        /// </summary>
        internal void Invoke()
        {
            this.OnClick(EventArgs.Empty);
        }

        #region IComboDropDownMenuItem 成员

        /// <summary>
        /// Plain entries are selectable whether or not the list is open.
        /// </summary>
        public virtual bool CanSelected(bool droppedDown)
        {
            return true;
        }

        public ComboBox Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent = value;
            }
        }

        /// <summary>
        /// The menu box calls this only for separators; other entries are drawn by the base
        /// renderer.
        /// </summary>
        public virtual void DrawItem(DrawItemEventArgs e)
        {
        }

        #endregion

        #region Events

        protected virtual void OnClick(EventArgs e)
        {
            if (this.Click != null)
            {
                this.Click(this, e);
            }
        }

        public event EventHandler Click;

        #endregion
    }

    public class ComboDropDownCommandMenuItem : ComboDropdownMenuItem
    {
        public ComboDropDownCommandMenuItem(string text)
            : base(text)
        {
        }

        public ComboDropDownCommandMenuItem(string text, Image icon)
            : base(text, icon)
        {
        }

        /// <summary>
        /// Can be highlighted inside the open list, but the closed box skips it and reverts away
        /// from it after it runs.
        /// </summary>
        public override bool CanSelected(bool droppedDown)
        {
            return droppedDown;
        }
    }

    public class ComboDropDownMenuSeparatorItem : ComboDropdownMenuItem
    {

        public ComboDropDownMenuSeparatorItem()
            : base(string.Empty)
        { }


        public override bool CanSelected(bool droppedDown)
        {
            return false;
        }

        /// <summary>
        /// Draws a black line across the row at its vertical middle; for bounds from 20 to 36 the
        /// line sits at y 28.
        /// </summary>
        public override void DrawItem(DrawItemEventArgs e)
        {
            int height = (e.Bounds.Top + e.Bounds.Bottom) / 2;
            e.Graphics.DrawLine(Pens.Black, e.Bounds.Left, height, e.Bounds.Right, height);
        }

        /// <summary>
        /// Left empty so that invoking a separator raises no Click.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {

        }
    }
}

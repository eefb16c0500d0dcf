/*
 * Adapts a WinForms vertical scrollbar to IScrollService in the same way as HScroll, except that
 * hiding it also resets its range and position.
 */
#region

using System.Windows.Forms;

#endregion

namespace LANDEFEN.UI.CustomControls.CommonListView {
    public class VScroll : VScrollBar, IScrollService {
        #region IScrollService Members

        void IScrollService.Show() {
            Show();
        }

        void IScrollService.Hide() {
            Hide();
            // Zeroing the range and position on hide means a later Show starts at the top until
            // SetStyle sets a new range.
            Maximum = 0;
            Minimum = 0;
            Value = 0;
        }

        int IScrollService.Value {
            get { return Value; }
            set { Value = value; }
        }

        public int MaxValue {
            get { return Maximum; }
        }

        int IScrollService.MinValue {
            get { return Minimum; }
        }

        int IScrollService.MaxStep {
            get { return LargeChange; }
        }

        int IScrollService.MinStep {
            get { return SmallChange; }
        }

        bool IScrollService.Visible {
            get { return Visible; }
        }

        int IScrollService.Width {
            get { return Width; }
        }

        int IScrollService.Height {
            get { return Height; }
        }

        #endregion

        /// <summary>
        /// SmallChange is one item and LargeChange is one viewport. For example, 20-pixel items in
        /// a 200-pixel view of 1000 give steps of 20 and 200, and Value is kept at or below 800.
        /// </summary>
        public void SetStyle(int currentLength, int entireLength, int itemLength) {
            SmallChange = itemLength;
            LargeChange = currentLength;
            Maximum = entireLength;
            Minimum = 0;
            if (Value > entireLength - currentLength) {
                Value = System.Math.Max(0, entireLength - currentLength);
            }
        }
    }
}

/*
 * Adapts a WinForms horizontal scrollbar to IScrollService by mapping the service's value, range
 * and steps onto the scrollbar's own properties. SetStyle loads a new range from the visible,
 * total and item lengths.
 */
#region

using System.Windows.Forms;

#endregion

namespace LANDEFEN.UI.CustomControls.CommonListView {
    public class HScroll : HScrollBar, IScrollService {
        #region IScrollService Members

        void IScrollService.Show() {
            Show();
        }

        void IScrollService.Hide() {
            Hide();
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
        /// Clamps Value so the visible window fits inside the range. For example, 100 visible of
        /// 500 with Value 450 moves to 400. If the content is shorter than the view, Value goes to
        /// 0.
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

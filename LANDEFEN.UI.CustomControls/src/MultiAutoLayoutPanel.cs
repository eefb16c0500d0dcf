/*
 * Lays out appended controls as a column of row panels. With NumColumns at -1, each control gets a
 * row of its own and fills it. Otherwise controls fill the last row from left to right, and a new
 * row starts once that row holds NumColumns controls. Changing NumColumns raises NumColumnsChanged
 * through the control's Events list.
 */
#region

using System;
using System.Windows.Forms;

#endregion

namespace LANDEFEN.UI.CustomControls {
    public class MultiAutoLayoutPanel : AutoLayoutPanel {
        private static readonly object ColumnsChangedEvent = new object();
        private int mNumColumns = -1;
        private int mColumnWidth = 4;

        public MultiAutoLayoutPanel()
            : base(AutoLayoutPanelStyle.Column) {
        }

        public MultiAutoLayoutPanel(bool scrollable)
            : base(AutoLayoutPanelStyle.Column, scrollable) {
        }

        #region AutoRowPanel

        private class AutoRowPanel : AutoLayoutPanel {
            public AutoRowPanel()
                : base(AutoLayoutPanelStyle.Row) {
            }
        }

        #endregion

        #region Append

        private AutoRowPanel AddNewRow() {
            var newRow = new AutoRowPanel();
            AddControlLeftRightTop(newRow, UIInfo.RowHeight(1));
            return newRow;
        }

        /// <summary>
        /// Only the last child is checked; if it is not a row panel or is full, a new row is added.
        /// With NumColumns 3, seven appends give rows of 3, 3 and 1.
        /// </summary>
        private AutoRowPanel GetRow() {
            if (Controls.Count == 0) {
                return AddNewRow();
            }
            var lastRow = Controls[Controls.Count - 1] as AutoRowPanel;
            if (lastRow == null) {
                return AddNewRow();
            }
            return lastRow.Controls.Count == mNumColumns ? AddNewRow() : lastRow;
        }

        /// <summary>
        /// The -1 case returns the result of AddControlLeftRightTop for the new row. The grid case
        /// returns the row that received the control.
        /// </summary>
        public override IAutoLayoutControl Append(Control cont) {
            if (mNumColumns == -1) {
                var newRow = new AutoRowPanel();
                newRow.AddControlLeftRightTopBottom(cont);
                return AddControlLeftRightTop(newRow, UIInfo.RowHeight(1));
            }
            AutoRowPanel row = GetRow();
            // Every cell gets the same UIInfo.ColumnWidth(mColumnWidth) width.
            row.AddControlLeftTopBottom(cont, UIInfo.ColumnWidth(mColumnWidth));
            return row;
        }

        #endregion

        #region Columns

        public int NumColumns {
            get { return mNumColumns; }
            set {
                // Raises the event only on a real change. The rows already built are not regrouped
                // here.
                if (mNumColumns != value) {
                    mNumColumns = value;
                    OnNumColumnsChanged(new EventArgs());
                }
            }
        }

        protected virtual void OnNumColumnsChanged(EventArgs e) {
            TriggerColumnsChangedEvent(e);
        }

        public void TriggerColumnsChangedEvent(EventArgs e) {
            var handler = Events[ColumnsChangedEvent] as EventHandler;
            if (handler != null) {
                handler(this, e);
            }
        }

        public event EventHandler NumColumnsChanged {
            add { Events.AddHandler(ColumnsChangedEvent, value); }
            remove { Events.RemoveHandler(ColumnsChangedEvent, value); }
        }

        #endregion

        public int ColumnWidth {
            get { return mColumnWidth; }
            set { mColumnWidth = value; }
        }
    }
}

/*
 * Stores header Column objects in a CollectionBase and raises ColumnsChanged so listeners can
 * react to each change of the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LANDEFEN.UI.CustomControls {
    /// <summary>
    /// Typed list of header columns that raises ColumnsChanged after every change, including the
    /// inherited Clear and RemoveAt.
    /// </summary>
    public class ColumnCollection : CollectionBase {
		public event EventHandler ColumnsChanged;

        public Column this[int index] {
            get {
                Column column = new Column();
                column = List[index] as Column;
                return column;
            }
            set {
                List[index] = value;
                OnColumnsChanged();
            }
        }

        /// <summary>
        /// No insert or set hook is overridden here, so Add and the indexer setter raise the event
        /// themselves.
        /// </summary>
        public virtual void Add(Column value) {
            List.Add(value);
            OnColumnsChanged();
        }

        /// <summary>
        /// No explicit raise is needed here: List.Remove runs OnRemoveComplete, which raises
        /// ColumnsChanged.
        /// </summary>
        public virtual void Remove(Column value) {
            List.Remove(value);
        }

        /// <summary>
        /// Raises ColumnsChanged once after the whole array is added, not once per column. An empty
        /// array still raises it.
        /// </summary>
        public virtual void AddRange(Column[] items) {
            lock (List.SyncRoot) {
                for (int i = 0; i < items.Length; i++) {
                    List.Add(items[i]);
                }
            }
            OnColumnsChanged();
        }

        public int IndexOf(Column column) {
            return List.IndexOf(column);
        }

        protected override void OnClearComplete() {
            base.OnClearComplete();
            OnColumnsChanged();
        }

        protected override void OnRemoveComplete(int index, object value) {
            base.OnRemoveComplete(index, value);
            OnColumnsChanged();
        }

        private void OnColumnsChanged() {
            if (ColumnsChanged != null) {
                ColumnsChanged(this, new EventArgs());
            }
        }
    }
}

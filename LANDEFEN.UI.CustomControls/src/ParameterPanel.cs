/*
 * Holds an event-args type with no data, for a change of children, and UIInfo, a static set of
 * layout sizes. UIInfo provides a cell width and height scaled by column and row counts, rollup
 * title height and margin, panel width, and four margins callers may change. Because all of it is
 * static, every panel in the process shares one set of values.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;

namespace LANDEFEN.UI.CustomControls
{
    #region ChildrenChanged Event Handler
    public class ChildrenChangedEventArgs : System.EventArgs
    {
        public ChildrenChangedEventArgs()
        {
        }
    }
    #endregion

    public sealed class UIInfo
    {
        /// <summary>
        /// Cell size behind ColumnWidth and RowHeight: 3 columns give 93 and 2 rows give 48.
        /// </summary>
        private static int msWidth = 31;
        private static int msHeight = 24;
        private static int msMarginTop = 2;
        private static int msMarginBottom = 1;
        private static int msMarginRight = 2;
        private static int msMarginLeft = 2;
        private static int msRollupTitleHeight = 18;
        private static int msRollupMargin = 2;
        private static int msParamPanelWidth = 331;

        /// <summary>
        /// The margins are static and settable, so a change is seen by every later reader. The
        /// other sizes have getters only.
        /// </summary>
        public static int MarginTop
        {
            get { return msMarginTop; }
            set { msMarginTop = value; }
        }

        public static int MarginBottom
        {
            get { return msMarginBottom; }
            set { msMarginBottom = value; }
        }

        public static int MarginRight
        {
            get { return msMarginRight; }
            set { msMarginRight = value; }
        }

        public static int MarginLeft
        {
            get { return msMarginLeft; }
            set { msMarginLeft = value; }
        }

        /// <summary>
        /// Multiplies without checking, so 0 columns gives 0 and a negative count gives a negative
        /// width.
        /// </summary>
        public static int ColumnWidth(int numColums)
        {
            return msWidth * numColums;
        }

        public static int RowHeight(int numRows)
        {
            return msHeight * numRows;
        }

        public static int RollupTitleHeight
        {
            get { return msRollupTitleHeight; }
        }

        public static int RollupMargin
        {
            get { return msRollupMargin; }
        }

        public static int ParamPanelWidth
        {
            get { return msParamPanelWidth; }
        }
    }
}

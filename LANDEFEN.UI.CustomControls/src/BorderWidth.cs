/*
 * Holds four separate integer edge widths for a border and sums them across and down; no range
 * checks are made, so zero or negative widths pass through unchanged.
 */
namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// 边框的宽度
    /// </summary>
    public struct BorderWidth
    {
        /// <summary>
        /// One value is given to every edge, so BorderWidth(3) gives Horizontal 6 and Vertical 6.
        /// </summary>
        public BorderWidth(int all)
            : this(all, all, all, all)
        {
        }

        /// <summary>
        /// Arguments run left, top, right, bottom.
        /// </summary>
        public BorderWidth(int left, int top, int right, int bottom)
        {
            mLeft = left;
            mRight = right;
            mTop = top;
            mBottom = bottom;
        }

        private int mLeft;
        /// <summary>
        /// <para>左边框的宽度。</para>
        /// </summary>
        public int Left
        {
            get { return mLeft; }
            set { mLeft = value; }
        }

        private int mRight;
        /// <summary>
        /// <para>右边框的宽度。</para>
        /// </summary>
        public int Right
        {
            get { return mRight; }
            set { mRight = value; }
        }

        private int mTop;
        /// <summary>
        /// <para>上边框的宽度。</para>
        /// </summary>
        public int Top
        {
            get { return mTop; }
            set { mTop = value; }
        }
        
        private int mBottom;
        /// <summary>
        /// <para>下边框的宽度。</para>
        /// </summary>
        public int Bottom
        {
            get { return mBottom; }
            set { mBottom = value; }
        }

        /// <summary>
        /// Recomputed on each read, so it always matches the current edges; Left 2 and Right 5 give
        /// 7.
        /// </summary>
        public int Horizontal
        {
            get { return mLeft + mRight; }
        }

        /// <summary>
        /// Top 4 and Bottom 1 give 5.
        /// </summary>
        public int Vertical
        {
            get { return mTop + mBottom; }
        }
    }
}

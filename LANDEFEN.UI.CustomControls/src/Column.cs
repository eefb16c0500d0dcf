/*
 * Draws a column header cell that takes no input: ellipsized text, a border chosen by BorderType
 * and, when Sort is on, a filled triangle pointing up for ascending or down for descending. The
 * TextAlign override keeps a horizontal-only copy of the alignment. OnPaint uses that copy three
 * ways: for the TextRenderer flags, for the StringFormat that measures the text, and to place the
 * triangle. The properties only store values, so a change shows on the next paint.
 */
#region

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#endregion

namespace LANDEFEN.UI.CustomControls {
    public class Column : Label {
        /// <summary>
        /// Fractions of the height left blank above and below the left divider for MiddleColumn and
        /// TailColumn. With h = 24 the line runs from y 2.88 to 21.12.
        /// </summary>
        private const float kTopBlankWidthPercent = 0.12f;
        private const float kBottomBlankWidthPercent = 0.12f;
        private const float kTriangleHeight = 0.866f; //sqrt(3)/2

        private BorderType mBorderType;
        private Color mBorderColor;
        private float mBorderWidth;

        /// <summary>
        /// Horizontal part of TextAlign. It stays at HorizontalAlignment.Left, the enum's default,
        /// until TextAlign is set.
        /// </summary>
        private HorizontalAlignment mTextAlign;

        private bool mIsSortAscending;
        private bool mSort;
        private Color mSortIconColor;

        /// <summary>
        /// Pixels kept free to the left of the text. It also shifts the sort triangle in Center and
        /// Left alignment.
        /// </summary>
        private int mTextMargin;

        #region Properties

        public Color SortIconColor {
            get { return mSortIconColor; }
            set { mSortIconColor = value; }
        }

        public bool Sort {
            get { return mSort; }
            set { mSort = value; }
        }

        public bool IsSortAscending {
            get { return mIsSortAscending; }
            set { mIsSortAscending = value; }
        }

        public BorderType BorderType {
            get { return mBorderType; }
            set { mBorderType = value; }
        }

        public Color BorderColor {
            get { return mBorderColor; }
            set { mBorderColor = value; }
        }

        public float BorderWidth {
            get { return mBorderWidth; }
            set { mBorderWidth = value; }
        }

        public int TextMargin {
            get { return mTextMargin; }
            set { mTextMargin = value; }
        }

        #endregion


        /// <summary>
        /// The border type is set twice, so a new Column draws as MiddleColumn. Enabled false keeps
        /// the label from taking input; the text still uses ForeColor because OnPaint passes it to
        /// TextRenderer directly.
        /// </summary>
        public Column() {
            BorderStyle = BorderStyle.None;
            mBorderType = BorderType.Full;
            mBorderColor = UIColorManager.GetColor("TreeControlHeaderBorderColor");
            mBorderWidth = 1;

            Top = 0;

            AutoSize = false;

            BorderType = BorderType.MiddleColumn;
            Enabled = false;

            mIsSortAscending = false;
            mSort = false;
        }

        public override ContentAlignment TextAlign {
            get { return base.TextAlign; }
            // All three vertical variants map to the same horizontal value, so BottomRight and
            // TopRight both give Right. The vertical part is not kept, because OnPaint always
            // centers vertically.
            set {
                base.TextAlign = value;
                if (value == ContentAlignment.BottomCenter || value == ContentAlignment.MiddleCenter ||
                    value == ContentAlignment.TopCenter) {
                    mTextAlign = HorizontalAlignment.Center;
                }
                if (value == ContentAlignment.BottomLeft || value == ContentAlignment.MiddleLeft ||
                    value == ContentAlignment.TopLeft) {
                    mTextAlign = HorizontalAlignment.Left;
                }
                if (value == ContentAlignment.BottomRight || value == ContentAlignment.MiddleRight ||
                    value == ContentAlignment.TopRight) {
                    mTextAlign = HorizontalAlignment.Right;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            g.TextRenderingHint = V12Control.TextRenderingHint;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter;

            //Left = near, Right = far, Center = center for both the vertically and horizontally alignment.
            StringFormat stringFormat = new StringFormat();
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.Trimming = StringTrimming.EllipsisCharacter;
            stringFormat.FormatFlags = StringFormatFlags.NoWrap;
            switch (mTextAlign) {
                case HorizontalAlignment.Center:
                    stringFormat.Alignment = StringAlignment.Center;
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case HorizontalAlignment.Left:
                    stringFormat.Alignment = StringAlignment.Near;
                    flags &= ~TextFormatFlags.Left;
                    break;
                case HorizontalAlignment.Right:
                    stringFormat.Alignment = StringAlignment.Far;
                    flags |= TextFormatFlags.Right;
                    break;
            }


            // The text rectangle starts mTextMargin to the right and is narrowed by the same
            // amount, so its right edge stays at the client edge. For example, width 100 and
            // margin 6 give x 6 and width 94.
            Rectangle r = new Rectangle(ClientRectangle.X + mTextMargin, ClientRectangle.Y,
                ClientRectangle.Width - mTextMargin, ClientRectangle.Height);
            TextRenderer.DrawText(g, Text, Font, r, ForeColor, flags);


            //Draw Borders
            Pen borderPen = new Pen(new SolidBrush(mBorderColor), mBorderWidth);
            // One less than the size, so a one-pixel line at w or h falls on the last visible
            // column or row of pixels rather than just outside the control.
            int w = Width - 1, h = Height - 1;

            switch (mBorderType) {
                case BorderType.Full:
                    g.DrawRectangle(borderPen, new Rectangle(0, 0, w, h));
                    break;
                case BorderType.HeadColumn:
                    g.DrawLine(borderPen, 0, 0, w, 0);
                    g.DrawLine(borderPen, 0, h, w, h);
                    g.DrawLine(borderPen, 0, 0, 0, h);
                    break;
                case BorderType.MiddleColumn:
                    g.DrawLine(borderPen, 0, 0, w, 0);
                    g.DrawLine(borderPen, 0, h, w, h);
                    // Only the left divider is shortened; the top and bottom lines still span the
                    // full width.
                    g.DrawLine(borderPen, 0, h*kTopBlankWidthPercent, 0, h*(1 - kBottomBlankWidthPercent));
                    break;
                case BorderType.TailColumn:
                    g.DrawLine(borderPen, 0, 0, w, 0);
                    g.DrawLine(borderPen, 0, h, w, h);
                    g.DrawLine(borderPen, 0, h*kTopBlankWidthPercent, 0, h*(1 - kBottomBlankWidthPercent));
                    g.DrawLine(borderPen, w, 0, w, h);
                    break;
            }

            if (mSort) {
                //Draw Triangle
                int drawTriangleW = (int) (Height*0.6f);
                int triangleX = 0;


                switch (mTextAlign) {
                    case HorizontalAlignment.Center:
                        // Places the triangle just right of centered text: half the width, plus
                        // the margin, plus half the measured text width. Width 100, margin 4 and
                        // text 30 wide give x 69. The width is measured with GDI+ MeasureString
                        // while the text is drawn with TextRenderer, so the two can differ
                        // slightly.
                        triangleX =
                            (int)
                                ((Width*1f/2) + mTextMargin +
                                 g.MeasureString(Text, Font, new SizeF(ClientRectangle.Width - mTextMargin,
                                     ClientRectangle.Height),
                                     stringFormat).Width/2);
                        break;
                    case HorizontalAlignment.Left:
                        triangleX =
                            (int)
                                (mTextMargin +
                                 g.MeasureString(Text, Font, new SizeF(ClientRectangle.Width - mTextMargin,
                                     ClientRectangle.Height),
                                     stringFormat).Width);
                        break;
                    case HorizontalAlignment.Right:
                        // Right-aligned text gets the triangle at the left edge, clear of the
                        // text.
                        triangleX = 0;
                        break;
                }



                int triangleY = (int) (Height*0.2f);
                SolidBrush triangleBrush = new SolidBrush(mSortIconColor);
                // Ascending puts the base at the bottom and the peak on top; descending swaps
                // them. The first point is repeated to close the polygon.
                if (mIsSortAscending) {
                    //Ascending: Up
                    Point triangleStart = new Point(triangleX, (int) (drawTriangleW*kTriangleHeight + 0.5f) + triangleY);
                    Point triangleEnd = new Point(triangleX + drawTriangleW,
                        (int) (drawTriangleW*kTriangleHeight + 0.5f) + triangleY);
                    Point trianglePeak = new Point(triangleX + drawTriangleW/2, triangleY);
                    Point[] triangle = {triangleStart, triangleEnd, trianglePeak, triangleStart};
                    g.FillPolygon(triangleBrush, triangle);
                } else {
                    //Descending: Down
                    Point triangleStart = new Point(triangleX, triangleY);
                    Point triangleEnd = new Point(triangleX + drawTriangleW, triangleY);
                    Point trianglePeak = new Point(triangleX + drawTriangleW/2,
                        triangleY + (int) (drawTriangleW*kTriangleHeight + 0.5f));
                    Point[] triangle = {triangleStart, triangleEnd, trianglePeak, triangleStart};
                    g.FillPolygon(triangleBrush, triangle);
                }
                triangleBrush.Dispose();
            }
        }
    }
}

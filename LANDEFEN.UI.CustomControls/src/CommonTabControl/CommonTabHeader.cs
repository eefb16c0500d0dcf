/*
 * Draws a row of rounded tab headers for a CommonTabPageCollection and turns mouse input into
 * selection, context menus and drag-to-reorder requests. Header width comes from the control width
 * and the page count, and header height from the font. When the headers do not all fit, OnPaint
 * picks a window of visible pages that contains the selection and draws a stacked area to its
 * right. Cached geometry (paths, region, brush, thumbnail) is rebuilt whenever the width or height
 * changes. mStartPosition and mEndPosition are set during painting and then used by HitTest, drag
 * tracking and the name list menu, so mouse handling depends on an earlier paint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonTabControl
{
    public class CommonTabHeader: UserControl
    {
        // 圆角
        private const int kRoundRadius = 8;
        // 页头宽度
        private const int kMaxPageHeaderWidth = 100;
        private const int kMinPageHeaderWidth = 50;
        // 文字距顶端距离
        private const int kDistanceToTop = 6;
        // 文字距底部距离
        private const int kDistanceToBottom = 3;
        // 堆叠部分区域宽度
        private const int kStackedAreaWidth = 30;
        // 插入标记宽度
        private const int kInsertionMarkWidth = 2;

        // 页头宽度
        private int mPageHeaderWidth = 0;
        // 页头高度
        private int mPageHeaderHeight = 0;
        // 堆叠部分区域的矩形
        private Rectangle mStackedAreaRectangle = new Rectangle();
        // 页头矩形
        private Rectangle mPageHeaderRectangle = new Rectangle();

        // 所有Tab页的集合
        private CommonTabPageCollection mTabPageCollection = null;

        // 列表菜单
        private ContextMenu mNameListMenu = null;
        // 右击生成的菜单
        private ContextMenu mContextMenu = null;

        // 记录可见Tab页的起始和终止位置
        private int mStartPosition = 0;
        private int mEndPosition = 0;

        // 当前选中的Tab页的索引
        private int mSelectedIndex = 0;
        private int mCurrentlyClickedPageIndex = 0;

        // 当前可见的Tab页的个数
        private int mVisiblePageNumber = 0;

        // 页头的颜色画刷
        private LinearGradientBrush mForeColorBrush = null;

        // 堆叠部分的裁剪区域
        private Region mStackedRegion = null;
        // 堆叠部分的边框路径
        private GraphicsPath mStackedBoundaryPath = null;
        // 页头的路径
        private GraphicsPath mPageHeaderPath = null;

        /// <summary>
        /// Left edge of the pressed header in client coordinates. The drag thumbnail starts from
        /// here.
        /// </summary>
        private Point mLocation = new Point();
        /// <summary>
        /// Point where the left button went down. It is Point.Empty when no drag is pending.
        /// </summary>
        private Point mMousePosition = new Point();
        /// <summary>
        /// Drag threshold centred on the press point. It is only set when a page other than the
        /// first is pressed with reordering allowed, so it stays empty otherwise and OnMouseMove
        /// does nothing.
        /// </summary>
        private Rectangle mDragBox = new Rectangle();
        private bool mDragBegin = false;
        private ThumbnailForm mThumbnailForm = null;
        private Bitmap mThumbnailImage = null;
        /// <summary>
        /// Insertion slot under the mouse from GetDragOverPageIndex: a page index, Count for after
        /// the last page, or -1 for none.
        /// </summary>
        private int mMovingOverPageIndex = 0;
        /// <summary>
        /// Thin blue bar, kInsertionMarkWidth wide, placed at the left edge of the target slot
        /// while dragging.
        /// </summary>
        private Panel mInsertionMark = null;
        private bool mIsAllowReorder = true;

        private System.ComponentModel.IContainer components = null;

        public delegate void DropEventHandler(DropEventArgs e);
        public event DropEventHandler Drop = null;

        public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs se);
        public event ItemSelectedEventHandler ItemSelected = null;

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CommonTabHeader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.FontChanged += new System.EventHandler(this.CommonTabHeaderFontChanged);
            this.Name = "CommonTabHeader";
            this.ResumeLayout(true);

        }

        /// <summary>
        /// mInsertionMark must exist before ChangedPageHeaderHeight runs, because
        /// OnPageHeaderHeightChanged sets its height. It is created with height 0 because
        /// mPageHeaderHeight is still 0 at that point. Width-dependent geometry waits until a
        /// collection is assigned or the control loads.
        /// </summary>
        public CommonTabHeader()
        {
            InitializeComponent();

            mNameListMenu = new ContextMenu();
            mContextMenu = new ContextMenu();

            mInsertionMark = new Panel();
            mInsertionMark.Size = new Size(kInsertionMarkWidth, mPageHeaderHeight);
            mInsertionMark.BackColor = Color.Blue;
            mInsertionMark.Hide();
            Controls.Add(mInsertionMark);

            this.ChangedPageHeaderHeight();

            // All drawing goes through OnPaint into an off-screen buffer, which avoids flicker
            // from separate background erases.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                    | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Vertical gradient for header fills. The White and Black constructor colours are replaced
        /// by InterpolationColors. The seven stops step from 255 down to 215 over the upper half,
        /// then fade to 204 at the bottom. Header drawing only translates horizontally, so the
        /// gradient lines up with every header.
        /// </summary>
        private LinearGradientBrush CreateGradientBrush( int height )
        {
            Point start = System.Drawing.Point.Empty;
            Point end = new Point(0, height);
            LinearGradientBrush linearBrush = new LinearGradientBrush( start, end, Color.White, Color.Black );

            Color[] interpolationColors =
				{
					Color.FromArgb( 255, 255, 255 ),
					Color.FromArgb( 241, 241, 241 ),
					Color.FromArgb( 234, 234, 234 ),
					Color.FromArgb( 227, 227, 227 ),
					Color.FromArgb( 221, 221, 221 ),
					Color.FromArgb( 215, 215, 215 ),
					Color.FromArgb( 204, 204, 204 )
				};

            // 定义混合颜色的位置
            float[] positions =
            {
                0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 1.0f
            };

            // 定义颜色混合
            ColorBlend blend = new ColorBlend( 7 );
            blend.Colors = interpolationColors;
            blend.Positions = positions;
            linearBrush.InterpolationColors = blend;

            return linearBrush;
        }

        /// <summary>
        /// Releases the cached brush, paths, region, name list menu, thumbnail form and bitmap that
        /// the OnPage…Changed methods create.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }

            if ( mForeColorBrush != null )
            {
                mForeColorBrush.Dispose();
            }

            if ( mStackedRegion != null )
            {
                mStackedRegion.Dispose();
            }

            if ( mStackedBoundaryPath != null )
            {
                mStackedBoundaryPath.Dispose();
            }

            if ( mPageHeaderPath != null )
            {
                mPageHeaderPath.Dispose();
            }

            if ( mNameListMenu != null )
            {
                mNameListMenu.Dispose();
            }

            if ( mThumbnailForm != null )
            {
                mThumbnailForm.Dispose();
            }

            if ( mThumbnailImage != null )
            {
                mThumbnailImage.Dispose();
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Overridden so that right-clicking a header shows mContextMenu at the click point from
        /// OnMouseDown.
        /// </summary>
        public override ContextMenu ContextMenu
        {
            get
            {
                return mContextMenu;
            }
            set
            {
                mContextMenu = value;
            }
        }

        /// <summary>
        /// Assigning recomputes the header width from this.Width and the new Count, then repaints
        /// immediately through Update. ChangePageHeaderWidth reads Count, so the value must be
        /// non-null.
        /// </summary>
        public CommonTabPageCollection TabPageCollection
        {
            get
            {
                return mTabPageCollection;
            }
            set
            {
                mTabPageCollection = value;
                this.ChangePageHeaderWidth();
                Invalidate();
                this.Update();
            }
        }

        /// <summary>
        /// Only stores the index. It does not repaint, and no range check is made here. OnPaint's
        /// window calculation and DrawSelectedPageHeader use it on the next paint.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return mSelectedIndex;
            }
            set
            {
                mSelectedIndex = value;
            }
        }

        public int CurrentClickedPageIndex
        {
            get
            {
                return mCurrentlyClickedPageIndex;
            }
            set
            {
                mCurrentlyClickedPageIndex = value;
            }
        }

        /// <summary>
        /// Font height plus the top and bottom padding. Setting the font also resizes the control
        /// to this height.
        /// </summary>
        public int PageHeaderHeight
        {
            get
            {
                return mPageHeaderHeight;
            }
        }

        public bool IsAllowReorder
        {
            get
            {
                return mIsAllowReorder;
            }
            set
            {
                mIsAllowReorder = value;
            }
        }

        // 计算页头的宽度
        private int CalculatePageHeaderWidth( int totalWidth, int pageNumber )
        {
            if ( pageNumber <= 0 )
            {
                return 0;
            }
            
            // Divides the width evenly, then clamps to 50..100. Example: width 600 with 4 pages
            // gives 150, clamped to 100. With 10 pages it gives 60. With 20 pages it gives 30,
            // raised to 50, so the headers overflow and stacking starts.
            int pageHeaderWidth = totalWidth / pageNumber;
            if ( pageHeaderWidth > kMaxPageHeaderWidth )
            {
                pageHeaderWidth = kMaxPageHeaderWidth;
            }
            else if ( pageHeaderWidth < kMinPageHeaderWidth )
            {
                pageHeaderWidth = kMinPageHeaderWidth;
            }

            return pageHeaderWidth;
        }

        // 计算页头的高度
        private int CalculatePageHeaderHeight()
        {
            // Example: a font height of 13 gives 13 + 3 + 6 = 22 pixels.
            return this.Font.Height + kDistanceToBottom + kDistanceToTop;
        }

        // 修改页头宽度
        private void ChangePageHeaderWidth()
        {
            int pageHeaderWidth = this.CalculatePageHeaderWidth( this.Width, TabPageCollection.Count );
            // An empty collection keeps the previous width and cached geometry instead of
            // rebuilding them for zero pages.
            if ( pageHeaderWidth == 0 )
            {
                return;
            }

            if ( mPageHeaderWidth != pageHeaderWidth )
            {
                mPageHeaderWidth = pageHeaderWidth;
                this.OnPageHeaderWidthChanged();
            }
        }

        // 修改页头宽度后所需进行的个关联操作
        private void OnPageHeaderWidthChanged()
        {
            // Rebuilds only the width-dependent objects. The brush and stacked shapes depend on
            // height alone. The header rectangle sits at the origin, and other code offsets copies
            // of it by whole header widths.
            mPageHeaderRectangle = new Rectangle( Point.Empty, new Size( mPageHeaderWidth, mPageHeaderHeight ) );
            if ( mPageHeaderPath != null )
            {
                mPageHeaderPath.Dispose();
            }
            mPageHeaderPath = this.CreatePageHeadPath( mPageHeaderWidth, mPageHeaderHeight, kRoundRadius );

            if ( mThumbnailImage != null )
            {
                mThumbnailImage.Dispose();
            }
            mThumbnailImage = new Bitmap( mPageHeaderWidth, mPageHeaderHeight );

            if ( mThumbnailForm != null )
            {
                mThumbnailForm.Dispose();
            }
            // Recreated so the drag preview window matches the new header size.
            mThumbnailForm = new ThumbnailForm( mPageHeaderRectangle.Size );
        }

        // 修改页头高度
        private void ChangedPageHeaderHeight()
        {
            int pageHeaderHeight = this.CalculatePageHeaderHeight();

            if ( mPageHeaderHeight != pageHeaderHeight )
            {
                mPageHeaderHeight = pageHeaderHeight;
                this.OnPageHeaderHeightChanged();
            }
        }

        // 修改页头高度后所需进行的个关联操作
        private void OnPageHeaderHeightChanged()
        {
            // 生成页头的画笔
            if ( mForeColorBrush != null )
            {
                mForeColorBrush.Dispose();
            }
            // Everything that depends on the height is rebuilt. The header path, thumbnail and
            // form depend on both dimensions, so they are rebuilt as well once a width exists.
            mForeColorBrush = this.CreateGradientBrush( mPageHeaderHeight );

            // 生成堆叠部分的边框的路径
            if ( mStackedBoundaryPath != null )
            {
                mStackedBoundaryPath.Dispose();
            }
            mStackedBoundaryPath = this.CreateStackedBoundaryPath( mPageHeaderHeight, kRoundRadius );

            // 生成堆叠部分的裁剪区域
            if ( mStackedRegion != null )
            {
                mStackedRegion.Dispose();
            }
            mStackedRegion = this.CreateStackedRegion( kStackedAreaWidth, mPageHeaderHeight, kRoundRadius );

            mInsertionMark.Height = mPageHeaderHeight;

            // Before any collection has been measured the width is 0, so the width-dependent
            // objects are left for ChangePageHeaderWidth to build.
            if ( mPageHeaderWidth > 0 )
            {
                mPageHeaderRectangle = new Rectangle( Point.Empty, new Size( mPageHeaderWidth, mPageHeaderHeight ) );

                // 生成页头的路径
                if ( mPageHeaderPath != null )
                {
                    mPageHeaderPath.Dispose();
                }
                mPageHeaderPath = this.CreatePageHeadPath( mPageHeaderWidth, mPageHeaderHeight, kRoundRadius );

                if ( mThumbnailImage != null )
                {
                    mThumbnailImage.Dispose();
                }
                mThumbnailImage = new Bitmap( mPageHeaderWidth, mPageHeaderHeight );

                if ( mThumbnailForm != null )
                {
                    mThumbnailForm.Dispose();
                }
                mThumbnailForm = new ThumbnailForm( mPageHeaderRectangle.Size );
            }
        }

        // 页面字体改变后，需要改变一些关联属性
        private void CommonTabHeaderFontChanged( object sender, System.EventArgs e )
        {
            this.ChangedPageHeaderHeight();

            // Keeps the control exactly one header tall after a font change.
            Height = mPageHeaderHeight;
        }

        protected override void OnResize( System.EventArgs e )
        {
            // Clearing this makes HitTest report no stacked area until a paint that actually
            // stacks sets it again. This covers the case where all pages fit after the resize.
            mStackedAreaRectangle = Rectangle.Empty;

            if ( mTabPageCollection != null )
            {
                this.ChangePageHeaderWidth();
            }

            Invalidate();

            base.OnResize( e );
        }

        protected override void OnLoad( System.EventArgs e )
        {
            // Height is computed first because OnPageHeaderWidthChanged sizes its path and bitmap
            // from mPageHeaderHeight.
            this.ChangedPageHeaderHeight();
             
            if ( mTabPageCollection != null )
            {
                this.ChangePageHeaderWidth();
            }

            base.OnLoad( e );
        }

        // 路径生成函数
        private GraphicsPath CreatePageHeadPath( int width, int height, int radius )
        {
            // Open outline starting at the bottom-left: up the left side, round the top-left
            // corner, across the top, round the top-right corner and down the right side. The
            // bottom is left open. Example with width 100 and radius 8: the left line ends at
            // (0,7), the top runs from (7,0) to (91,0), the right arc box starts at (83,0), and
            // the right side runs at x = 99.
            GraphicsPath turnoverPath = new GraphicsPath();
    
            // 左边边框线
            Point startPoint = Point.Empty;
            Point endPoint = new Point( startPoint.X, height );

            Point pt1 = new Point( startPoint.X, startPoint.Y + radius - 1 );
            turnoverPath.AddLine( endPoint, pt1 );

            // 左上角圆弧
            Rectangle rect = new Rectangle( startPoint, new Size( 2 * radius, 2 * radius ) );
            turnoverPath.AddArc( rect, 180f, 90f );

            // 上边边框线
            Point pt2 = new Point( startPoint.X + radius - 1, startPoint.Y );
            Point pt3 = new Point( startPoint.X + width - 1 - 2 * radius, startPoint.Y );
            Point pt4 = new Point( pt3.X + radius, pt3.Y );
            turnoverPath.AddLine( pt2, pt4 );

            // 右上角圆弧
            rect = new Rectangle( pt3, new Size( 2 * radius, 2 * radius ) );
            turnoverPath.AddArc( rect, 270f, 90f );

            // 右边边框线
            Point pt5 = new Point( pt4.X + radius, pt4.Y + radius );

            Point pt6 = new Point( pt5.X, endPoint.Y );

            turnoverPath.AddLine( pt5, pt6 );

            return turnoverPath;
        }

        // 堆叠部分的边框线路径
        private GraphicsPath CreateStackedBoundaryPath( int height, int radius )
        {
            // Outline of one stacked page edge, drawn relative to the right end of the last
            // visible header. Example with radius 8: a top line from x = -24 to -8, then an arc in
            // the box at (-16,0) sized 16x16 that turns down to (0,8), then a vertical line at x =
            // 0 to the bottom.
            GraphicsPath stackedBoundaryPath = new GraphicsPath();

            Point pt1 = new Point( -3 * radius, 0 );
            Point pt2 = new Point( pt1.X + radius, 0 );
            Point pt3 = new Point( pt2.X + radius, 0 );
            stackedBoundaryPath.AddLine( pt1, pt3 );

            Rectangle rect = new Rectangle( pt2, new Size(2 * radius, 2 * radius) );
            stackedBoundaryPath.AddArc( rect, 270f, 90f );

            Point pt4 = new Point( pt3.X + radius, pt3.Y + radius - 1 );
            Point pt5 = new Point( pt4.X, height );
            stackedBoundaryPath.AddLine( pt4, pt5 );

            return stackedBoundaryPath;
        }

        private Region CreateStackedRegion( int width, int height, int radius )
        {
            // Fill shape for the stacked area. It rises up x = 0, curves left to (-radius, 0) so
            // it also fills above the previous header's rounded top-right corner, and runs across
            // the top. It then rounds down to x = width - 1 and closes along the bottom. Example
            // with width 30 and radius 8: the top spans -8..21 and the right side sits at x = 29.
            GraphicsPath stackedAreaPath = new GraphicsPath();

            Point pt1 = new Point( -2 * radius, 0 );
            Point pt2 = new Point( 0, height );
            Point pt3 = new Point( 0, radius - 1 );
            stackedAreaPath.AddLine( pt2, pt3 );

            Rectangle rect = new Rectangle( pt1, new Size( 2 * radius, 2 * radius ) );
            stackedAreaPath.AddArc( rect, 0f, -90f );

            Point pt4 = new Point( -radius, 0 );
            Point pt5 = new Point( pt4.X + width - 1, 0 );
            stackedAreaPath.AddLine( pt4, pt5 );
            
            Point pt6 = new Point( pt1.X + width - 1, 0 );
            rect = new Rectangle( pt6, new Size( 2 * radius, 2 * radius ) );
            stackedAreaPath.AddArc( rect, 270f, 90f );

            Point pt7 = new Point( width - 1, pt5.Y + radius );
            Point pt8 = new Point( pt7.X, pt2.Y );
            stackedAreaPath.AddLine( pt7, pt8 );
            stackedAreaPath.AddLine( pt8, pt2 );

            return new Region( stackedAreaPath );
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            Graphics g = e.Graphics;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            //如果分割页的集合不为空
            if ( mTabPageCollection != null && mTabPageCollection.Count > 0 ) 
            {
                // A header clamped to the 50-pixel minimum can be wider than the control, so at
                // least one page is always shown.
                if ( this.Width > mPageHeaderWidth )
                {
                    mVisiblePageNumber = this.Width / mPageHeaderWidth;
                }
                else
                {
                    mVisiblePageNumber = 1;
                }
                if ( mVisiblePageNumber >= mTabPageCollection.Count )
                {
                    mStartPosition = 0;
                    mEndPosition = mTabPageCollection.Count - 1;

                    //绘制页头
                    this.DrawPageHeader( g, mStartPosition, mEndPosition, true );
                }
                else
                {
                    // If the leftover strip after the whole headers is too narrow for the stacked
                    // area, one header is given up for it. Example: width 430 with 100-pixel
                    // headers and 6 pages gives 4 visible and 30 left over, which is not more than
                    // 30, so 3 are drawn. A width of 450 leaves 50 and keeps 4.
                    int remainWidth = this.Width % mPageHeaderWidth;
                    if ( remainWidth <= kStackedAreaWidth && mVisiblePageNumber >= 2 )
                    {
                        mVisiblePageNumber--;
                    }
                    // mStartPosition carries over between paints, so the window only scrolls when
                    // the selection moves out of it.
                    this.TestStartAndEndPosition( ref mStartPosition, ref mEndPosition, mVisiblePageNumber );

                    //绘制页头
                    this.DrawPageHeader( g, mStartPosition, mEndPosition, false );
                }
            }

            base.OnPaint( e );
        }

        private void DrawPageHeader( Graphics g, int startPosition, int endPosition, bool canDrawAll )
        {
            Pen foreColorPen = new Pen( Color.FromArgb( 122, 122, 122 ) );
            for ( int i = startPosition; i <= endPosition; i++ )
            {
                // Every header uses the same path at the origin. The transform moves right by one
                // header width per page, so after the loop the origin sits at the right end of the
                // last visible header.
                g.FillPath( mForeColorBrush, mPageHeaderPath );
                g.DrawPath( foreColorPen, mPageHeaderPath );
                DrawPageName( g, i, this.Font );

                g.TranslateTransform( mPageHeaderWidth, 0 );
            }

            // 如果还有剩余的空间
            if ( !canDrawAll )
            {
                // Drawn at the shifted origin, just right of the last visible header. Only the
                // rectangle's size is stored here. HitTest supplies its location from the position
                // after the last visible header.
                DrawStackedPages( g );
                mStackedAreaRectangle = new Rectangle( Point.Empty, new Size( kStackedAreaWidth, mPageHeaderHeight ) );
            }

            // The selected header is drawn last, with the transform reset, so it covers its
            // neighbours' outlines.
            g.ResetTransform();

            // 绘制当前选中的头
            DrawSelectedPageHeader( g, mSelectedIndex );

            foreColorPen.Dispose();
        }

        private void DrawPageName( Graphics g, int index, Font font )
        {
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;
            // Text is centred in the header's bounds. Long names end in an ellipsis, and LineLimit
            // drops any line that would only partly fit.
            sf.Trimming = StringTrimming.EllipsisCharacter;
            sf.FormatFlags = StringFormatFlags.LineLimit;
            string name = TabPageCollection[index].Text;
            g.DrawString( name, font, Brushes.Black, mPageHeaderPath.GetBounds(), sf );
            sf.Dispose();
        }

        // 绘制当前选中页
        private void DrawSelectedPageHeader( Graphics g, int index )
        {
            // Position within the visible window. TestStartAndEndPosition keeps the selection
            // inside that window when pages are stacked, and the window starts at 0 when all fit.
            int offsetNumber = index - mStartPosition;
            
            g.TranslateTransform( offsetNumber * mPageHeaderWidth, 0 );

            Pen penLeftAndTop = new Pen( Color.FromArgb( 0, 51, 153 ) );
            Pen penBottom = new Pen( Color.FromArgb( 51, 102, 204 ) );
            g.FillPath( Brushes.White, mPageHeaderPath );
            g.DrawPath( penLeftAndTop, mPageHeaderPath );
            this.DrawPageName( g, mSelectedIndex, this.Font );

            g.ResetTransform();

            // A bottom rule is drawn along the row everywhere except under the selected header, so
            // the selected tab appears open towards the content. Example: selected 4, start 3,
            // width 100 gives offset 1, rules from 0 to 100 and from 200 to this.Right, at y =
            // height - 1.
            if ( offsetNumber > 0 )
            {
                g.DrawLine( penBottom, 0, mPageHeaderHeight - 1, offsetNumber * mPageHeaderWidth, mPageHeaderHeight - 1 );
            }
            g.DrawLine( penBottom, ( offsetNumber + 1 ) * mPageHeaderWidth, mPageHeaderHeight - 1, this.Right, mPageHeaderHeight - 1 );

            penLeftAndTop.Dispose();
            penBottom.Dispose();
        }

        private void TestStartAndEndPosition( ref int startPosition, ref int endPosition, int totalDrawNum )
        {
            // Scrolls the window just enough to include the selection, then pulls it back if it
            // runs past the last page. Example: start 0 with 3 visible and selected 5 of 6 gives
            // start 3 and end 5. With start 4, 3 visible and 6 pages, end would be 6, so end
            // becomes 5 and start becomes 3.
            if ( mSelectedIndex > startPosition + totalDrawNum - 1 )
            {
                startPosition = mSelectedIndex - totalDrawNum + 1;
            }
            else if ( mSelectedIndex < startPosition )
            {
                startPosition = mSelectedIndex;
            }

            endPosition = startPosition + totalDrawNum - 1;

            if ( endPosition > TabPageCollection.Count - 1 )
            {
                endPosition = TabPageCollection.Count - 1;
                startPosition = endPosition - totalDrawNum + 1;
            }
        }

        private void DrawStackedPages( Graphics g )
        {
            Pen foreColorPen = new Pen( Color.FromArgb( 122, 122, 122 ) );

            g.FillRegion( mForeColorBrush, mStackedRegion );

            // The transform is not reset inside the loop, so the four edge outlines land 10 pixels
            // apart. DrawPageHeader resets the transform afterwards.
            for ( int i = 0; i < 4; i++ )
            {
                g.DrawPath( foreColorPen, mStackedBoundaryPath );
                g.TranslateTransform( 10, 0 );
            }

            foreColorPen.Dispose();
        }

        protected override void OnMouseDown( MouseEventArgs e )
        {
            // HitTest returns a page index, -1 for the stacked area or -2 for empty space.
            int index = HitTest( e.X, e.Y );
            if ( (e.Button == MouseButtons.Left) && (index >= 0 && index < mTabPageCollection.Count) )
            {
                // The first page cannot start a drag, and with reordering off no drag box is set,
                // so OnMouseMove ignores movement.
                if ( index > 0 && mIsAllowReorder)
                {
                    mMousePosition = new Point( e.X, e.Y );
                    Size dragSize = SystemInformation.DragSize;
                    // The drag only starts once the mouse leaves this system-sized box around the
                    // press point, so a small jitter during a click does not start a reorder.
                    mDragBox = new Rectangle( e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height );

                    int offsetIndex = index - mStartPosition;
                    Rectangle startRectangle = mPageHeaderRectangle;
                    startRectangle.Offset( offsetIndex * mPageHeaderRectangle.Width, 0 );
                    // Left edge of the pressed header, measured from the first visible page.
                    mLocation = startRectangle.Location;
                }
                // Selection changes on press, but ItemSelected is raised only on release in
                // OnMouseUp.
                mSelectedIndex = index;
                mCurrentlyClickedPageIndex = index;
            }

            if ( (e.Button == MouseButtons.Right) )
            {
                if ( index >= 0 && index < mTabPageCollection.Count )
                {
                    mCurrentlyClickedPageIndex = index;
                    // This.ContextMenu returns mContextMenu, so the property setter decides which
                    // menu appears.
                    this.ContextMenu.Show( this, new Point( e.X, e.Y ) );
                }
                else if ( index == -1 )
                {
                    // The stacked area shows a list of every page, rebuilt each time so it
                    // reflects the current names and visible window. Empty space (-2) shows
                    // nothing.
                    CreateNameListMenu( ref mNameListMenu, TabPageCollection );
                    mNameListMenu.Show( this, new Point( e.X, e.Y ) );
                }
            }

            base.OnMouseDown( e );
        }

        protected override void OnMouseMove( MouseEventArgs e )
        {
            // Runs only after a drag-eligible press, and only once the mouse has left the drag
            // threshold box.
            if ( !mDragBox.IsEmpty && !mDragBox.Contains( e.X, e.Y ) )
            {
                mMovingOverPageIndex = GetDragOverPageIndex( mMousePosition, new Point( e.X, e.Y ), mSelectedIndex );
                // Any slot after the first page shows the thumbnail and a mark at that slot's left
                // edge. A slot equal to Count places the mark just past the last header.
                if ( mMovingOverPageIndex > 0 )
                {
                    int offsetIndex = mMovingOverPageIndex - mStartPosition;
                    Rectangle movingOverRectangle = mPageHeaderRectangle;
                    movingOverRectangle.Offset( offsetIndex * mPageHeaderRectangle.Width, 0 );

                    OnDragBegin( mLocation, new Point( e.X, e.Y ) );

                    mInsertionMark.Location = movingOverRectangle.Location;
                    mInsertionMark.Show();
                }
                else if ( mMovingOverPageIndex == 0 )
                {
                    mThumbnailForm.Hide();
                    mInsertionMark.Hide();
                }
                else
                {
                    base.OnMouseMove( e );
                    return;
                }
            }

            base.OnMouseMove( e );
        }

        private void OnDragBegin( Point thumbnailLocation, Point currentMousePosition )
        {
            // Called on every qualifying move. It redraws the thumbnail from the pressed page,
            // which mSelectedIndex holds since the press.
            mDragBegin = true;

            CreatePageHeaderThumbnail( ref mThumbnailImage, mSelectedIndex, mPageHeaderRectangle.Size );

            mThumbnailForm.Thumbnail = mThumbnailImage;

            // 鼠标水平移动的距离
            int offsetX = currentMousePosition.X - mMousePosition.X;
            Point thumbnailMovingOverLocation = new Point( thumbnailLocation.X + offsetX, thumbnailLocation.Y );
            mThumbnailForm.Location = PointToScreen( thumbnailMovingOverLocation );

            mThumbnailForm.Show();
        }

        protected override void OnMouseUp( MouseEventArgs e )
        {
            if ( e.Button == MouseButtons.Left )
            {
                if ( mDragBegin && Drop != null )
                {
                    DropEventArgs ee = new DropEventArgs();
                    // StartDragIndex is the pressed page, because OnMouseDown set mSelectedIndex
                    // to it.
                    ee.StartDragIndex = mSelectedIndex;

                    Point currentPosition = new Point( e.X, e.Y );
                    int endDropIndex = GetDragOverPageIndex( mMousePosition, currentPosition, mSelectedIndex );
                    // Releasing outside any valid target cancels the drag: the state is reset and
                    // Drop is not raised. The pressed page is selected, as after a click.
                    if ( endDropIndex < 0 )
                    {
                        mDragBox = Rectangle.Empty;
                        mDragBegin = false;
                        mMousePosition = Point.Empty;
                        mThumbnailForm.Hide();
                        mInsertionMark.Hide();
                        if ( ItemSelected != null )
                        {
                            ItemSelectedEventArgs sse = new ItemSelectedEventArgs();
                            sse.Index = mSelectedIndex;
                            ItemSelected( this, sse );
                        }
                        
                        base.OnMouseUp( e );
                        return;
                    }

                    ee.EndDropIndex = endDropIndex;
                    Drop( ee );
                }
                else if ( ItemSelected != null )
                {
                    ItemSelectedEventArgs sse = new ItemSelectedEventArgs();
                    sse.Index = mSelectedIndex;
                    ItemSelected( this, sse );
                }

                Invalidate();
            }

            // Drag state is cleared for every button so the next press starts fresh.
            mDragBox = Rectangle.Empty;
            mDragBegin = false;
            mMousePosition = Point.Empty;
            if ( mThumbnailForm != null )
            {
                mThumbnailForm.Hide();
            }
            mInsertionMark.Hide();

            base.OnMouseUp( e );
        }

        private int GetDragOverPageIndex( Point startPosition, Point currentPosition, int startDragPageIndex )
        {
            Rectangle pageRectangle = mPageHeaderRectangle;
            for ( int i = mStartPosition; i <= mEndPosition; i++ )
            {
                if ( pageRectangle.Contains( currentPosition ) )
                {
                    // The left half of a header gives its own index and the right half gives the
                    // next one. Example with 100-pixel headers from page 0: x = 130 lies in page 1
                    // and returns 1, while x = 170 returns 2. A point exactly on a header's left
                    // edge counts as the right half.
                    if ( currentPosition.X > pageRectangle.Left && currentPosition.X < pageRectangle.X + pageRectangle.Width/2 )
                    {
                        return i;
                    }
                    else
                    {
                        return i + 1;
                    }
                }

                // Once the last page has been passed without a hit, any position further right on
                // the tab row counts as dropping after the last page.
                if ( i == mTabPageCollection.Count - 1 && currentPosition.Y >= pageRectangle.Top && currentPosition.Y < pageRectangle.Bottom )
                {
                    return mTabPageCollection.Count;
                }

                // Steps one header width per visible page, matching the layout that DrawPageHeader
                // painted.
                pageRectangle.Offset( mPageHeaderRectangle.Width, 0 );
            }

            // Also reached when the last page is not in the visible window and no visible header
            // contains the point.
            return -1;
        }

        private void CreateNameListMenu( ref ContextMenu pageListContextMenu, CommonTabPageCollection tabCollection )
        {
            // The same menu object is reused, so old items are removed before the list is rebuilt.
            if ( pageListContextMenu.MenuItems.Count != 0 )
            {
                pageListContextMenu.MenuItems.Clear();
            }

            for ( int i = 0; i < tabCollection.Count; i++ )
            {
                // Separators bracket the visible range when pages are hidden on either side.
                // Example: 8 pages with 3..5 visible gives 0, 1, 2, separator, 3, 4, 5, separator,
                // 6, 7.
                if ( i == mStartPosition && mStartPosition > 0 )
                {
                    pageListContextMenu.MenuItems.Add( new V12MenuItem( "-" ) );
                }

                string name = tabCollection[i].Text;
                V12MenuItem mi = new V12MenuItem( name, new EventHandler( OnSelectPageFromListMenu ) );
                // The page index is kept in Tag so the click handler can select it.
                mi.Tag = i;
                pageListContextMenu.MenuItems.Add( mi );

                if ( i == mEndPosition && mEndPosition < tabCollection.Count - 1 )
                {
                    pageListContextMenu.MenuItems.Add( new V12MenuItem( "-" ) );
                }
            }
        }

        private void OnSelectPageFromListMenu( object sender, System.EventArgs e )
        {
            V12MenuItem mi = (V12MenuItem)sender;

            // The Tag was set to the page index in CreateNameListMenu.
            int selectedIndex = (int)mi.Tag;
            mSelectedIndex = selectedIndex;

            //引发ItemSelectedEvent
            ItemSelectedEventArgs sse = new ItemSelectedEventArgs();
            sse.Index = selectedIndex;
            if ( ItemSelected != null )
            {
                ItemSelected( this, sse );
            }

            // The repaint runs TestStartAndEndPosition, which scrolls the window to show the newly
            // selected page.
            Invalidate();
        }

        // 判断某个坐标落在哪个Tab页中
        public int HitTest( int x, int y )
        {
            Point point = new Point( x, y );
            Rectangle pageRectangle = mPageHeaderRectangle;
            for ( int i = mStartPosition; i <= mEndPosition; i++ )
            {
                if ( pageRectangle.Contains( point ) )
                {
                    return i;
                }

                // Headers are laid out contiguously from the first visible page, so each step
                // moves to the next page's slot.
                pageRectangle.Offset( mPageHeaderWidth, 0 );
            }

            Rectangle stackedRectangle = mStackedAreaRectangle;
            if ( !stackedRectangle.IsEmpty )
            {
                // After the loop the rectangle sits just right of the last visible header, which
                // is where DrawPageHeader painted the stacked pages.
                stackedRectangle.Location = pageRectangle.Location;
                if ( stackedRectangle.Contains( point ) )
                {
                    return -1; // 表示落在了StackedArea中
                }
            }

            return -2; //表示没落在任何一个Tab页中
        }

        // 生成某一页页头的缩略图
        private void CreatePageHeaderThumbnail( ref Bitmap thumbnailImage, int index, Size imageSize )
        {
            string name = TabPageCollection[index].Text;
            // Draws onto the existing bitmap at the origin, where the header path lives. The
            // bitmap was sized to one header in OnPage…Changed.
            Graphics imageGraphics = Graphics.FromImage( thumbnailImage );

            imageGraphics.FillPath( mForeColorBrush, mPageHeaderPath );
            imageGraphics.DrawPath( Pens.Black, mPageHeaderPath );
            this.DrawPageName( imageGraphics, index, this.Font );

            imageGraphics.Dispose();
        }

        /// <summary>
        /// Its signature matches ItemSelectedEventHandler, so another object's selection event can
        /// drive this header. The repaint re-centres the visible window.
        /// </summary>
        public void OnSelectedIndexChanged( object sender, ItemSelectedEventArgs e )
        {
            mSelectedIndex = e.Index;
            Invalidate();
        }

        /// <summary>
        /// Borderless, half-transparent, taskbar-less window that shows the dragged header image
        /// while the mouse moves. One is created per header size and shown and hidden during each
        /// drag.
        /// </summary>
        private class ThumbnailForm: Form
        {
            private const double kImageOpacity = 0.5; //设置缩略图透明度

            public ThumbnailForm( Size imageSize )
            {
                FormBorderStyle = FormBorderStyle.None;
                Opacity = kImageOpacity;
                AllowDrop = true;
                ShowInTaskbar = false;
                BackgroundImageLayout = ImageLayout.Stretch;
                MinimizeBox = false;
                MaximizeBox = false;
                HelpButton = false;

                // 调整窗口大小
                Win32.MoveWindow( Handle, 0, 0, imageSize.Width, imageSize.Height, false );
            }

            public Image Thumbnail
            {
                get
                {
                    return BackgroundImage;
                }
                set
                {
                    BackgroundImage = value;
                }
            }

            public void ShowWindowNoActivate()
            {
                Win32.ShowTopMostWindowNoActivate( Handle, Bounds );
            }

            protected override void WndProc( ref Message m )
            {
                // -1 is HTTRANSPARENT. The window reports itself transparent to hit-testing, so
                // mouse input goes to the window beneath and the header keeps receiving moves and
                // the button release.
                if ( m.Msg == Win32.WM_NCHITTEST )
                {
                    // 使鼠标不能点击预览窗口
                    m.Result = (IntPtr)(-1);
                    return;
                }
                
                base.WndProc( ref m );
            }
        }
    }
}

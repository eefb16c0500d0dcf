/*
 * Lets the user resize a target control with the mouse by dragging its edges or corners, keeping
 * the result within minimum and maximum sizes. The component hooks the target's mouse events. A
 * left press records the pointer and the control's bounds in screen coordinates and hit-tests
 * which border strips the pointer is in. Each later move recomputes the bounds from that start
 * state plus the pointer offset, and a left release clears the state; hovering with no button only
 * updates the cursor shape. BeginResize, Resizing and EndResize are stored in the component's
 * event list under static keys. Resizing carries the proposed bounds, so a handler can apply them
 * itself when UpdateBoundsInDragging is false.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// 鼠标拖动调整控件大小组件
    /// </summary>
    public class MouseResizeComponent : Component
    {
        /// <summary>
        /// Resizing event
        /// </summary>
        private static readonly object msResizingEventObject = new object();
        /// <summary>
        /// BeginResize event
        /// </summary>
        private static readonly object msBeginResizeEventObject = new object();
        /// <summary>
        /// EndResize event
        /// </summary>
        private static readonly object msEndResizeEventObject = new object();
        /// <summary>
        /// 调整控件大小的大小
        /// </summary>
        private const int kExtendSize = 12;
        /// <summary>
        /// 目标控件
        /// </summary>       
        private Control mTargetControl;
        /// <summary>
        /// 调整大小的范围
        /// </summary>
        private ResizeCapabilities mResizeCapabilities;
        /// <summary>
        /// 边框宽度
        /// </summary>
        private BorderWidth mBorderWidth;
        /// <summary>
        /// 内部区域
        /// </summary>
        private Rectangle mInnerBounds;
        /// <summary>
        /// 控件最大宽度
        /// </summary>       
        private int mMaximumWidth;
        /// <summary>
        /// 控件最大高度
        /// </summary>       
        private int mMaximumHeight;
        /// <summary>
        /// 控件最小宽度
        /// </summary>    
        private int mMinimumWidth;
        /// <summary>
        /// 控件最小高度
        /// </summary>
        private int mMinimumHeight;
        /// <summary>
        /// 基础点位置不变
        /// </summary>     
        private Point mBasePoint;
        /// <summary>
        /// 基本坐标不变
        /// </summary>
        private Rectangle mBaseBounds;
        /// <summary>
        /// 鼠标拖动控件的方向
        /// </summary>
        private ResizeDirection mResizeState;
        /// <summary>
        /// 工作区域
        /// </summary>
        private Rectangle mWorkingArea = Rectangle.Empty;
        /// <summary>
        /// 调整控件区域的上一状态
        /// </summary>
        private Rectangle mPreviousBounds;
        /// <summary>
        /// 鼠标拖动时是否更新控件的区域
        /// </summary>
        private bool mUpdateInDragging = true;

        /// <summary>
        /// 构造新的MouseResizeComponent
        /// </summary>
        public MouseResizeComponent()
        {
            // Defaults: all edges allowed, 2-pixel borders and zero minimums; the maximums stay 0
            // until a target is assigned and InitializeParameters sets them from the screen.
            mResizeCapabilities = ResizeCapabilities.All;

            mBorderWidth = new BorderWidth(2);

            mMinimumWidth = 0;
            mMinimumHeight = 0;
            // Taken now so the pointer clamp has an area before the first press; it is refreshed
            // on each mouse down.
            mWorkingArea = GetWorkingArea();
        }

        /// <summary>
        /// 构造一个MouseResizeComponent并添加到容器
        /// </summary>
        /// <param name="container"></param>
        public MouseResizeComponent(IContainer container)
            : this()
        {
            ThrowHelper.CheckArgumentNull(container, "container");

            // No target yet, so nothing is hooked until Target is set.
            container.Add(this);
        }

        /// <summary>
        /// 构造一个MouseResizeComponent
        /// </summary>
        /// <param name="target">目标</param>
        public MouseResizeComponent(Control target)
            : this()
        {
            ThrowHelper.CheckArgumentNull(target, "target control");

            mTargetControl = target;
            // Limits are set up before the mouse handlers are attached.
            InitializeParameters();
            WireEvents(mTargetControl);
        }

        /// <summary>
        /// 获取或设置调整控件大小的控件
        /// </summary>
        public Control Target
        {
            get { return mTargetControl; }
            set
            {
                if (mTargetControl != value)
                {
                    // The old target is unhooked before the swap so it stops resizing; assigning
                    // the same control again does nothing.
                    UnwireEvents(mTargetControl);
                    mTargetControl = value;
                    // Resets MaximumWidth and MaximumHeight to the screen-based defaults, so
                    // limits set before a target change are overwritten; set them afterwards.
                    // Minimums are kept.
                    InitializeParameters();
                    WireEvents(mTargetControl);
                }               
            }
        }

        /// <summary>
        /// 获取或设置调整控件大小的范围     
        /// </summary>
        public ResizeCapabilities ResizeCapabilities
        {
            get { return mResizeCapabilities; }
            set { mResizeCapabilities = value; }
        }

        /// <summary>
        /// 获取实际的调整控件大小的范围
        /// </summary>
        private ResizeCapabilities ActualResizeCapabilities
        {
            get
            {
                ResizeCapabilities actual = mResizeCapabilities;
                // A dimension whose minimum equals its maximum cannot change, so its capability
                // flags are masked out and HitTest never reports those edges; without a target
                // both maximums are 0 and both dimensions are masked.
                if (mMinimumWidth == mMaximumWidth)
                    actual = (actual & ~ResizeCapabilities.Horizontal);
                if (mMinimumHeight == mMaximumHeight)
                    actual = (actual & ~ResizeCapabilities.Vertical);
                return actual;
            }
        }

        /// <summary>
        /// 获取或设置控件的边框宽度
        /// </summary>
        public BorderWidth BorderWidth
        {
            get { return mBorderWidth; }
            set
            {
                mBorderWidth = value;
                // Inner bounds depend on the border widths, so they are recomputed here; otherwise
                // they are computed only when the target is assigned.
                mInnerBounds = GetInnerBounds(mTargetControl);
            }
        }

        /// <summary>
        /// 获取或设置鼠标拖动时是否更新控件的区域
        /// </summary>
        public bool UpdateBoundsInDragging
        {
            get { return mUpdateInDragging; }
            set { mUpdateInDragging = value; }
        }

        /// <summary>
        /// 获取控件不包括边框的区域
        /// </summary>      
        public Rectangle InnerBounds
        {
            get { return mInnerBounds; }
        }

        /// <summary>
        /// 获取或设置控件的最大宽度
        /// </summary>
        public int MaximumWidth
        {
            get { return mMaximumWidth; }
            set
            {
                // Clamped to 0 through DefaultMaximumWidth; a maximum below the current minimum
                // pulls the minimum down with it, e.g. minimum 300 then maximum 200 leaves both at
                // 200.
                int width = Clamp(value, 0, DefaultMaximumWidth);
                if (width != mMaximumWidth)
                {
                    mMaximumWidth = width;
                    if (mMinimumWidth > mMaximumWidth)
                        mMinimumWidth = mMaximumWidth;
                }
            }
        }

        /// <summary>
        /// 获取或设置控件的最大高度
        /// </summary>
        public int MaximumHeight
        {
            get { return mMaximumHeight; }
            set
            {
                // Same rule for height: clamped to 0 through DefaultMaximumHeight, pulling the
                // minimum down if needed.
                int height = Clamp(value, 0, DefaultMaximumHeight);
                if (height != mMaximumHeight)
                {
                    mMaximumHeight = height;
                    if (mMinimumHeight > mMaximumHeight)
                        mMinimumHeight = mMaximumHeight;
                }

            }
        }

        /// <summary>
        /// 获取或设置控件的最小宽度
        /// </summary>
        public int MinimumWidth
        {
            get { return mMinimumWidth; }
            set
            {
                // Same clamp; a minimum above the current maximum pushes the maximum up, e.g.
                // maximum 200 then minimum 300 leaves both at 300.
                int width = Clamp(value, 0, DefaultMaximumWidth);
                if (width != mMinimumWidth)
                {
                    mMinimumWidth = width;
                    if (mMaximumWidth < mMinimumWidth)
                        mMaximumWidth = mMinimumWidth;
                }
            }
        }

        /// <summary>
        /// 获取或设置控件的最小高度
        /// </summary>
        public int MinimumHeight
        {
            get { return mMinimumHeight; }
            set
            {
                // Same rule for height, pushing the maximum up if needed.
                int height = Clamp(value, 0, DefaultMaximumHeight);
                if (height != mMinimumHeight)
                {
                    mMinimumHeight = height;
                    if (mMaximumHeight < mMinimumHeight)
                        mMaximumHeight = mMinimumHeight;
                }
            }
        }

        /// <summary>
        /// 获取控件的最大宽度
        /// </summary>
        public int DefaultMaximumWidth
        {
            get
            {
                // Uses the screen showing the target, or the primary screen when there is no
                // target; the limit is that screen's full width plus kExtendSize, 12 pixels.
                Screen sc = (mTargetControl != null) ?
                    Screen.FromControl(mTargetControl) : Screen.PrimaryScreen;
                return sc.Bounds.Width + kExtendSize;
            }
        }

        /// <summary>
        ///获取控件的最大高度
        /// </summary>
        public int DefaultMaximumHeight
        {
            get
            {
                // Same screen choice; the limit is the screen's full height plus 12.
                Screen sc = (mTargetControl != null) ?
                    Screen.FromControl(mTargetControl) : Screen.PrimaryScreen;
                return sc.Bounds.Height + kExtendSize;
            }
        }

        /// <summary>
        /// 开始调整大小时发生
        /// </summary>
        public event EventHandler BeginResize
        {
            add { Events.AddHandler(msBeginResizeEventObject, value); }
            remove { Events.RemoveHandler(msBeginResizeEventObject, value); }
        }

        /// <summary>
        /// 调整大小完成时发生
        /// </summary>
        public event EventHandler EndResize
        {
            add { Events.AddHandler(msEndResizeEventObject, value); }
            remove { Events.RemoveHandler(msEndResizeEventObject, value); }
        }

        /// <summary>
        /// 调整大小时发生
        /// </summary>
        public event EventHandler<ResizingEventArgs> Resizing
        {
            add { Events.AddHandler(msResizingEventObject, value); }
            remove { Events.RemoveHandler(msResizingEventObject, value); }
        }

        /// <summary>
        /// 当调整大小开始时引发BeginResize事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnBeginResize(EventArgs e)
        {
            EventHandler handler;
            // Handlers are looked up by the static key at raise time, so subscribers added or
            // removed between drags are honoured.
            handler = (EventHandler)Events[msBeginResizeEventObject];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// 当调整大小完成时引发EndResize事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnEndResize(EventArgs e)
        {
            EventHandler handler;
            handler = (EventHandler)Events[msEndResizeEventObject];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// 当调整大小时引发Resizing事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnResizing(ResizingEventArgs e)
        {
            EventHandler<ResizingEventArgs> handler;
            handler = (EventHandler<ResizingEventArgs>)Events[msResizingEventObject];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// 释放组件使用的资源
        /// </summary>
        /// <param name="disposing">指示是否清除控制对象的资源</param>
        protected override void Dispose(bool disposing)
        {
            // Only when disposing: the target's handlers are removed so the target no longer calls
            // into this component.
            if (disposing)
                UnwireEvents(mTargetControl);

            base.Dispose(disposing);
        }

        /// <summary>
        /// 加载目标控件事件
        /// </summary>
        /// <param name="target"></param>
        private void WireEvents(Control target)
        {
            if (target != null)
            {
                // Handlers take the control from sender rather than the field, so they act on
                // whichever control raised the event.
                target.MouseDown += new MouseEventHandler(TargetControlMouseDown);
                target.MouseMove += new MouseEventHandler(TargetControlMouseMove);
                target.MouseUp += new MouseEventHandler(TargetControlMouseUp);
                target.MouseLeave += new EventHandler(TargetControlMouseLeave);
            }
        }

        /// <summary>
        /// 卸载目标控件事件
        /// </summary>
        /// <param name="target"></param>
        private void UnwireEvents(Control target)
        {
            if (target != null)
            {
                target.MouseDown -= new MouseEventHandler(TargetControlMouseDown);
                target.MouseMove -= new MouseEventHandler(TargetControlMouseMove);
                target.MouseUp -= new MouseEventHandler(TargetControlMouseUp);
                target.MouseLeave -= new EventHandler(TargetControlMouseLeave);
            }
        }

        /// <summary>
        /// 鼠标按下时事件处理函数
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void TargetControlMouseDown(object sender, MouseEventArgs e)
        {
            Control target = sender as Control;
            if (target == null)
                return;
            if (e.Button == MouseButtons.Left)
            {
                // Press state is kept in screen coordinates: dragging the left or top edge moves
                // the control under the pointer, so client coordinates would shift while screen
                // ones do not.
                mBasePoint = target.PointToScreen(e.Location);
                // Bounds are relative to the parent and are converted to screen through it; a
                // control without a parent uses Bounds as they are.
                mBaseBounds = (target.Parent != null) ?
                    target.Parent.RectangleToScreen(target.Bounds) : target.Bounds;

                mPreviousBounds = mBaseBounds;
                // A press away from the borders gives ResizeDirection.None, yet BeginResize is
                // still raised on every left press.
                mResizeState = HitTest(target, e.Location);
                OnBeginResize(EventArgs.Empty);
            }
            // Refreshed on every press of any button, so the clamp follows the current working
            // area.
            mWorkingArea = GetWorkingArea();
        }

        /// <summary>
        /// 鼠标移动时事件处理函数
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void TargetControlMouseMove(object sender, MouseEventArgs e)
        {
            Control target = sender as Control;
            if (target == null)
                return;
            // Resizes only after a left press that landed on an allowed edge; otherwise a
            // buttonless move just updates the cursor.
            if (mResizeState != ResizeDirection.None)
            {
                Point p = target.PointToScreen(e.Location);
                // Clamping the pointer into the working area stops a dragged edge at that area's
                // border.
                p.X = Clamp(p.X, mWorkingArea.Left, mWorkingArea.Right);
                p.Y = Clamp(p.Y, mWorkingArea.Top, mWorkingArea.Bottom);

                // The offset is always taken from the press point, not the previous move, so each
                // rectangle is computed from the start state and moving back restores the original
                // bounds.
                Size mDelta = new Size(p.X - mBasePoint.X, p.Y - mBasePoint.Y);
                Rectangle newRect = ComputeNewBounds(target, mDelta, mResizeState);

                // Equal rectangles are skipped, so Resizing fires only on a real change.
                if (newRect != mPreviousBounds)
                {
                    mPreviousBounds = newRect;
                    ResizingEventArgs args = new ResizingEventArgs(newRect, mResizeState);
                    OnResizing(args);
                    // The event carries screen-coordinate bounds; before they are assigned to the
                    // control, they are converted back into its parent's client coordinates.
                    if (mUpdateInDragging)
                        target.Bounds = (target.Parent != null) ?
                            target.Parent.RectangleToClient(newRect) : newRect;
                }
            }
            else if (e.Button == MouseButtons.None)
                SetCursor(target, HitTest(target, e.Location));
        }

        /// <summary>
        /// 鼠标放开是事件处理函数
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void TargetControlMouseUp(object sender, MouseEventArgs e)
        {
            Control target = sender as Control;
            if (target == null)
                return;
            // EndResize is raised on every left release, even when no edge drag started; resetting
            // the direction makes later moves only update the cursor.
            if (e.Button == MouseButtons.Left)
            {
                mBasePoint = Point.Empty;
                mBaseBounds = Rectangle.Empty;
                mResizeState = ResizeDirection.None;
                mPreviousBounds = Rectangle.Empty;
                OnEndResize(EventArgs.Empty);
            }
        }

        /// <summary>
        /// 鼠标离开时事件处理函数
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件参数</param>
        private void TargetControlMouseLeave(object sender, EventArgs e)
        {
            Control target = sender as Control;
            // Resets the cursor on leave so a resize cursor is not left behind.
            if (target != null)
                target.Cursor = Cursors.Default;
        }

        /// <summary>
        /// 得到工作区域(减去12)
        /// </summary>
        /// <returns></returns>
        private Rectangle GetWorkingArea()
        {
            Rectangle workingArea = GraphicsHelper.GetWorkingArea();           
            // Shrinks the rectangle from GraphicsHelper.GetWorkingArea by 6 pixels on each side,
            // 12 per dimension.
            workingArea.Inflate(new Size(-6, -6));
            return workingArea;
        }

        /// <summary>
        /// 根据鼠标所在坐标判断控件应为调整大小的方向
        /// </summary>
        /// <param name="control">目标控件</param>   
        /// <param name="p">鼠标所在坐标</param>
        /// <returns></returns>
        private ResizeDirection HitTest(Control control, Point p)
        {
            ThrowHelper.CheckArgumentNull(control,"target control");
            // Border strips in client coordinates: with border 2 on a 100x50 control, top is y 0
            // to 1 and left x 0 to 1, while bottom covers y 48 to 50 and right x 98 to 100, one
            // pixel past the control.
            Rectangle top = new Rectangle(0, 0, control.Width, mBorderWidth.Top);
            Rectangle bottom = new Rectangle(0, control.Height - mBorderWidth.Bottom,
                                            control.Width + 1, mBorderWidth.Bottom + 1);
            Rectangle left = new Rectangle(0, 0, mBorderWidth.Left, control.Height);
            Rectangle right = new Rectangle(control.Width - mBorderWidth.Right, 0,
                                            mBorderWidth.Right + 1, control.Height + 1);

            ResizeDirection dir = ResizeDirection.None;
            ResizeCapabilities acrual = ActualResizeCapabilities;
            // Each strip adds its flag only if allowed, so a corner point such as (1,1) lies in
            // top and left and gets both, and (99,49) gets Bottom and Right.
            if (top.Contains(p) && ((acrual & ResizeCapabilities.Top) != 0))
                dir |= ResizeDirection.Top;
            if (bottom.Contains(p) && ((acrual & ResizeCapabilities.Bottom) != 0))
                dir |= ResizeDirection.Bottom;
            if (left.Contains(p) && ((acrual & ResizeCapabilities.Left) != 0))
                dir |= ResizeDirection.Left;
            if (right.Contains(p) && ((acrual & ResizeCapabilities.Right) != 0))
                dir |= ResizeDirection.Right;

            return dir;
        }

        /// <summary>
        /// 设置目标控件指针
        /// </summary>
        /// <param name="control">目标控件</param>
        /// <param name="direction">指针</param>
        private void SetCursor(Control control, ResizeDirection direction)
        {
            ThrowHelper.CheckArgumentNull(control, "target control");
            // Only the listed directions get a resize cursor; None and anything else show the
            // default cursor.
            switch (direction)
            {
                case ResizeDirection.Top:
                case ResizeDirection.Bottom:
                    control.Cursor = Cursors.SizeNS;
                    break;
                case ResizeDirection.Left:
                case ResizeDirection.Right:
                    control.Cursor = Cursors.SizeWE;
                    break;
                case ResizeDirection.TopLeft:
                case ResizeDirection.BottomRight:
                    control.Cursor = Cursors.SizeNWSE;
                    break;
                case ResizeDirection.BottomLeft:
                case ResizeDirection.TopRight:
                    control.Cursor = Cursors.SizeNESW;
                    break;
                default:
                    control.Cursor = Cursors.Default;
                    break;
            }
        }

        /// <summary>
        /// 限制范围
        /// </summary>
        /// <param name="value">当前值</param>
        /// <param name="min">范围最小值</param>
        /// <param name="max">范围最大值</param>
        /// <returns></returns>
        private int Clamp(int value, int min, int max)
        {
            // The minimum is applied first and the maximum second, so when min exceeds max the
            // result is max.
            return Math.Min(Math.Max(value, min), max);
        }

        /// <summary>
        /// 得到控件调整大小后的新区域
        /// </summary>
        /// <param name="control">目标空间</param>
        /// <param name="delta">鼠标移动的方向和距离</param>
        /// <param name="direction">调整大小的方向</param>
        /// <returns>控件调整大小后的区域</returns>
        private Rectangle ComputeNewBounds(Control control, Size delta, ResizeDirection direction)
        {
            ThrowHelper.CheckArgumentNull(control, "target control");
            // With no pointer offset, the control's current bounds are returned unchanged, in
            // screen coordinates when it has a parent.
            if (delta.IsEmpty)
                return (control.Parent != null) ?
                    control.Parent.RectangleToScreen(control.Bounds) : control.Bounds;

            // 当鼠标开始调整大小时移动方向
            Size cdir = new Size(0, 0);
            // 当前鼠标指针正在移动
            Size mdir = new Size(0, 0);

            // 获得控件的宽度
            if ((direction & ResizeDirection.Left) != 0)
            {
                // cdir is how far the location moves and mdir how much the size changes: dragging
                // the left edge by +30 moves X by 30 and narrows by 30, while dragging the right
                // edge only widens.
                cdir.Width += delta.Width;
                mdir.Width -= delta.Width;
            }
            if ((direction & ResizeDirection.Right) != 0)
                mdir.Width += delta.Width;

            // 获得控件的高度
            if ((direction & ResizeDirection.Top) != 0)
            {
                cdir.Height += delta.Height;
                mdir.Height -= delta.Height;
            }
            if ((direction & ResizeDirection.Bottom) != 0)
                mdir.Height += delta.Height;

            // 确保控件不小于MinimumSize和不大于MaximumSize
            int controlH = mBaseBounds.Height + mdir.Height;
            int controlW = mBaseBounds.Width + mdir.Width;
            // When a limit is hit while the top or left edge is dragged, the location shift is
            // reduced by the overflow so the opposite edge stays put.
            if (controlH < mMinimumHeight)
            {
                if (cdir.Height != 0)
                    cdir.Height += controlH - mMinimumHeight;
                controlH = mMinimumHeight;
            }
            if (controlW < mMinimumWidth)
            {
                // Example: base X 100, W 200, minimum 50, left edge dragged +180: cdir 180 and W
                // 20; adding 20 - 50 gives cdir 150 and W 50, so the right edge stays at 300.
                if (cdir.Width != 0)
                    cdir.Width += controlW - mMinimumWidth;
                controlW = mMinimumWidth;
            }           
            if (controlW > mMaximumWidth)
            {
                // Example: maximum 250, left edge dragged -100: W 300, cdir -100 plus 50 gives
                // -50, so X 50 and W 250 keep the right edge at 300; the next line sets the width
                // to exactly the maximum.
                if (cdir.Width != 0)
                    cdir.Width += controlW - mMaximumWidth;
                controlW += mMaximumWidth - controlW;
            }
            if (controlH > mMaximumHeight)
            {
                if (cdir.Height != 0)
                    cdir.Height += controlH - mMaximumHeight;
                controlH += mMaximumHeight - controlH;
            }

            // Built from mBaseBounds, so the result is in the same screen coordinates as the press
            // state.
            return new Rectangle(mBaseBounds.Location + cdir, new Size(controlW, controlH));
        }

        /// <summary>
        /// 初始化控件的参数
        /// </summary>
        private void InitializeParameters()
        {
            // Runs on every target change: inner bounds are taken from the current bounds, and
            // both maximums are reset to the screen defaults.
            mInnerBounds = GetInnerBounds(mTargetControl);
            mMaximumWidth = DefaultMaximumWidth;
            mMaximumHeight = DefaultMaximumHeight;
        }

        /// <summary>
        ///得到控件不包括边框的区域
        /// </summary>
        /// <param name="control">目标控件</param>
        /// <returns>控件不包括边框的区域</returns>
        private Rectangle GetInnerBounds(Control control)
        {
            Rectangle rect = Rectangle.Empty;
            // Without a control the result is Rectangle.Empty.
            if (control != null)
            {
                Rectangle bounds = control.Bounds;
                // The inner area is moved in by the left and top border widths and shrunk by
                // BorderWidth.Horizontal and Vertical, in the parent coordinates that Bounds uses.
                rect = new Rectangle(bounds.Left + mBorderWidth.Left,
                    control.Bounds.Top + mBorderWidth.Top,
                    control.Bounds.Width - mBorderWidth.Horizontal,
                    control.Bounds.Height - mBorderWidth.Vertical);
            }

            return rect;
        }
    }

    /// <summary>
    /// 调整控件大小事件参数
    /// </summary>
    public class ResizingEventArgs : EventArgs
    {
        /// <summary>
        /// 控件调整大小之后的区域
        /// </summary>
        private Rectangle mExpectBounds;

        /// <summary>
        /// 控件调整大小的方向
        /// </summary>
        private ResizeDirection mDirection;

        /// <summary>
        /// 获取控件调整大小之后的区域
        /// </summary>
        public Rectangle ExpectBounds
        {
            get { return mExpectBounds; }
        }

        /// <summary>
        /// 获取控件调整大小的方向
        /// </summary>
        public ResizeDirection Direction
        {
            get { return mDirection; }
        }

        /// <summary>
        /// 构造新的ResizingEventArgs
        /// </summary>
        /// <param name="expectBounds">控件调整大小后的新区域</param>       
        /// <param name="direction">调整大小的方向</param>
        public ResizingEventArgs(Rectangle expectBounds, ResizeDirection direction)
        {
            // Captures the proposed bounds and direction; both are exposed read-only.
            mExpectBounds = expectBounds;
            mDirection = direction;
        }
    }
}

/*
 * Links a flyout window to the mouse input of an owner control. The constructor passes both
 * arguments to ThrowHelper.CheckArgumentNull, stores them, and subscribes seven mouse events of
 * the control returned by GetOwnerControl to virtual handlers that do nothing in this class.
 * Derived binders override those handlers and reach the owner and window through FlyoutOwner and
 * FlyoutContainer. Dispose(true) removes the same subscriptions, so a disposed binder stops
 * receiving the events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls
{
    public abstract class AFlyoutBinderBase:Component
    {
        /// <summary>
        /// Both references are set once in the constructor and never replaced, so the events wired
        /// there and unwired in Dispose refer to the same owner.
        /// </summary>
        IFlyoutOwner mOwner;
        IFlyoutWindow mToolTipContainer;

        public AFlyoutBinderBase(IFlyoutOwner owner, IFlyoutWindow container)
        {
            ThrowHelper.CheckArgumentNull(owner, "owner");
            ThrowHelper.CheckArgumentNull(container, "container");
            mOwner = owner;
            mToolTipContainer = container;
            WireEvents(mOwner.GetOwnerControl());
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removal only matches if GetOwnerControl returns the same control it returned in
                // the constructor; a different control would keep the old subscriptions.
                UnWireEvents(mOwner.GetOwnerControl());
            }
            base.Dispose(disposing);
        }

        protected IFlyoutOwner FlyoutOwner
        {
            get { return mOwner; }
        }

        protected IFlyoutWindow FlyoutContainer
        {
            get { return mToolTipContainer; }
        }

        private void WireEvents(Control c)
        {
            // Each handler is a virtual method, so the delegate created here binds to the
            // most-derived override.
            c.MouseEnter += new EventHandler(FlyoutOwnerMouseEnterHandler);
            c.MouseMove += new MouseEventHandler(FlyoutOwnerMouseMoveHandler);
            c.MouseWheel += new MouseEventHandler(FlyoutOwnerMouseWheelHandler);
            c.MouseDown += new MouseEventHandler(FlyoutOwnerMouseDownHandler);
            c.MouseUp += new MouseEventHandler(FlyoutOwnerMouseUpHandler);
            c.MouseClick += new MouseEventHandler(FlyoutOwnerMouseClickHandler);
            c.MouseLeave += new EventHandler(FlyoutOwnerMouseLeaveHandler);
        }

        private void UnWireEvents(Control c)
        {
            // A new delegate over the same target and method compares equal to the one that was
            // added, so -= removes the original subscription.
            c.MouseEnter -= new EventHandler(FlyoutOwnerMouseEnterHandler);
            c.MouseMove -= new MouseEventHandler(FlyoutOwnerMouseMoveHandler);
            c.MouseWheel -= new MouseEventHandler(FlyoutOwnerMouseWheelHandler);
            c.MouseDown -= new MouseEventHandler(FlyoutOwnerMouseDownHandler);
            c.MouseUp -= new MouseEventHandler(FlyoutOwnerMouseUpHandler);
            c.MouseClick -= new MouseEventHandler(FlyoutOwnerMouseClickHandler);
            c.MouseLeave -= new EventHandler(FlyoutOwnerMouseLeaveHandler);
        }

        //保护方法。
        protected virtual void FlyoutOwnerMouseEnterHandler(object sender, EventArgs e)
        {
        }

        protected virtual void FlyoutOwnerMouseMoveHandler(object sender, MouseEventArgs e)
        {
        }

        protected virtual void FlyoutOwnerMouseLeaveHandler(object sender, EventArgs e)
        {
        }

        protected virtual void FlyoutOwnerMouseClickHandler(object sender, MouseEventArgs e)
        {
        }

        protected virtual void FlyoutOwnerMouseWheelHandler(object sender, MouseEventArgs e)
        {
        }

        protected virtual void FlyoutOwnerMouseUpHandler(object sender, MouseEventArgs e)
        {
        }

        protected virtual void FlyoutOwnerMouseDownHandler(object sender, MouseEventArgs e)
        {
        }
    }
}

using System;
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Main application window whose repainting can be paused through a nesting count, and which
	/// keeps its caption drawn active while a floating palette takes activation.
	/// </summary>
	public class AAppForm : SmartForm
	{
        private const int WM_NCACTIVATE = 0x0086;

        /// <summary>
        /// Number of outstanding freeze requests; redraw stays off while this is above zero.
        /// </summary>
        private int mPaintFrozen = 0;

		public AAppForm() 
		{
			ShowInTaskbar = true;
            TopLevel = true;
		}

        public bool FreezePainting
        {
            get
            {
                return mPaintFrozen > 0;
            }
            set
            {
                if (value)
                {
                    // A freeze is counted only when the window has a handle and is visible, so a
                    // request made earlier leaves the count at zero and the matching unfreeze
                    // returns early.
                    if (IsHandleCreated && Visible)
                    {
                        if (mPaintFrozen++ == 0)// only freeze once when freeze count =0
                        {
                            Win32.SendMessage(Handle, Win32.WM_SETREDRAW, 0, 0);
                        }
                    }
                }
                else
                {
                    // Extra unfreezes are ignored, so the count never goes below zero.
                    if(mPaintFrozen == 0)
                        return;
                    if (--mPaintFrozen == 0)// only Thaw when freeze count is 0
                    {
                        Win32.SendMessage(Handle, Win32.WM_SETREDRAW, 1, 0);
                        Invalidate(true);	// need the full invalidation because the contents of the window probably changed while it was frozen
                    }
                }
            }
        }

        protected override void WndProc(ref Message m)
        {
            int msg = m.Msg;

            // Replacing wParam with MA_ACTIVATE before the base handler runs makes the frame be
            // drawn as active.
            if (msg == WM_NCACTIVATE)
            {
                if (NeedForceActivate(ref m))
                {
                    m.WParam = new IntPtr(Win32.MA_ACTIVATE);
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Returns true only when this window is losing activation to a form marked as floating.
        /// The code reads lParam as the handle of that other window.
        /// </summary>
        bool NeedForceActivate(ref Message m)
        {
            int wParams = m.WParam.ToInt32();
            if (wParams == Win32.MA_ACTIVATE)
                return false;

            // get the other form taking part in the activation change
            Form clicking = Control.FromHandle(m.LParam) as Form;

            // if that form is one of the floating palettes
            if (clicking != null && IsFloatingWindow(clicking))
                return true;

            return false;
        }

        /// <summary>
        /// The first FloatingWindowAttribute found decides; a type without one counts as not
        /// floating.
        /// </summary>
        bool IsFloatingWindow(Form f)
        {
            if (null == f)
                return false;

            LANDEFEN.CoreApi.MetaDataCache desc = MetaDataCache.GetMetaData(f.GetType());

            // see if it is decorated with the FloatingWindowAttribute
            foreach (object o in desc.ClassAttributes)
            {
                FloatingWindowAttribute attr = o as FloatingWindowAttribute;
                if (null != attr)
                    return attr.IsFloatingWindow;
            }

            return false;
        }
	}
}

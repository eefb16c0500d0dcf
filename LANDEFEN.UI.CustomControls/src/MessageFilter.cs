using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using LANDEFEN.Kernel.ManagedUtilities;
using System.Diagnostics;
using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
	/// MessageFilter is responsible for managing how keys are handled by the application. It has
	/// the ability
    /// <list type="bullet">
    /// <item>
    ///		<description>to disable shortcuts for certain controls</description>
    /// </item>
    /// <item>
    ///		<description>to filter out system wide keys</description>
    /// </item>
    /// <item>
    ///		<description>to disable all shortcuts, if user is in a modal state</description>
    /// </item>
    /// <item>
    ///		<description>to broadcast key events</description>
    /// </item>
    /// </list>
	///	For example, if a textbox has the keyboard focus, any key shortcuts
    /// are disabled to protect the user from modifying information.
    /// </summary>
    public class MessageFilter: System.Windows.Forms.IMessageFilter
    {
        /// <summary>
        /// Middle-button messages are declared here because the shared constants only cover left
        /// and right buttons.
        /// </summary>
        const int WM_MBUTTONDOWN = 0x0207;
        const int WM_MBUTTONUP = 0x0208;

        /// <summary>
        /// These are static, so every subscriber sees messages from the single filter installed by
        /// InstallMessageFilter.
        /// </summary>
        public static MessageEventHandler MouseDownEvent;
        public static MessageEventHandler MouseMoveEvent;
        public static MessageEventHandler MouseUpEvent;
        public static MessageEventHandler LostFocus;
        public static MessageEventHandler KeyUpEvent;

        /// <summary>
        /// Holds ShortcutTable instances in registration order; dispatch walks it from the back, so
        /// later tables take priority.
        /// </summary>
        ArrayList mShortcutTables;
        bool mDisableShortcuts;
        /// <summary>
        /// Count of key-downs not yet matched by a key-up; FlushPressedKeys resets it to zero.
        /// </summary>
        int mKeyDown = 0;
        /// <summary>
        /// Virtual keys seen going down, kept so they can be released through the tables when focus
        /// is lost.
        /// </summary>
        ArrayList mPressedKeys;
        bool mIgnoreLostFocus;
		bool mDisableControlShortcut;

        /// <summary>
        /// Maps a control Type to a bool: true means shortcuts are suppressed while it has focus.
        /// IsFocusType caches derived types here too.
        /// </summary>
        static Hashtable msFocusTypes = new Hashtable();
		static Hashtable msFocusClasses = new Hashtable();

        /// <summary>
        /// The single instance that the static members act on; instances created elsewhere are not
        /// consulted by them.
        /// </summary>
        static MessageFilter msFilter = new MessageFilter();

		/// <summary>
		/// A false registration records the type, so the base-class search stops there, but
		/// shortcuts stay enabled for it.
		/// </summary>
		static MessageFilter()
		{
			RegisterFocusType(typeof(TextBox));
			RegisterFocusType(typeof(RichTextBox));
            RegisterFocusType(typeof(ListBox));
            RegisterFocusType(typeof(ListView));
            RegisterFocusType(typeof(System.Windows.Forms.ComboBox));
            RegisterFocusType(typeof(System.Windows.Forms.CheckBox));
            RegisterFocusType(typeof(V12CheckBox), false);
            RegisterFocusType(typeof(CommonListView.CommonListView), false);
			RegisterFocusType(typeof(TextBoxWithButton));
			RegisterFocusType(typeof(ToolStripDropDown));
            // Window class name match, for native edit windows that have no managed Control.
            RegisterFocusClass("Edit");
		}

        /// <summary>
        /// Last key that fired a shortcut on key-down; auto-repeat of the same key is ignored until
        /// a key-up resets it to -1.
        /// </summary>
        int mLastVirtKey = -1;
        
		/// <summary>
		/// Creates a new message filter.
		/// </summary>
		public MessageFilter()
        {
            mShortcutTables = new ArrayList();
            mPressedKeys = new ArrayList();
        }

        /// <summary>
        /// Sets the form whose deactivation releases all pressed keys.
        /// </summary>
        public Form Form
        {
            set
            {
				// Subscribes on every assignment, so setting the same form twice makes
				// Form_LostFocus run twice per deactivation.
				value.Deactivate += new EventHandler(Form_LostFocus);
            }
        }

		#region IMessageFilter implementation

        /// <summary>
        /// Filters out window messages for the whole application and checks
        /// for shurtcuts.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            // Returning true swallows the message; every unhandled case returns false so normal
            // routing continues.
            switch (m.Msg)
            {
                case Win32Constants.WM_KEYDOWN:
                    return DoKeyDown(ref m);

                case Win32Constants.WM_KEYUP:
                    return DoKeyUp(ref m);

                // System keys, including Alt combinations, go through the same path so Alt
                // shortcuts can be dispatched.
                case Win32Constants.WM_SYSKEYDOWN:
                    return DoKeyDown(ref m);

                case Win32Constants.WM_SYSKEYUP:
                    return DoKeyUp(ref m);


                case Win32Constants.WM_LBUTTONDOWN:
                case Win32Constants.WM_RBUTTONDOWN:
                case WM_MBUTTONDOWN:
                    if(MouseDownEvent!=null)
                    {
                        MessageEventArgs e = new MessageEventArgs(m);
                        MouseDownEvent(this, e);
                        return e.Results;
                    }
                    return false;

				case Win32Constants.WM_LBUTTONUP:
                case Win32Constants.WM_RBUTTONUP:
				case WM_MBUTTONUP:
                    if(MouseUpEvent!=null)
                    {
                        MessageEventArgs e = new MessageEventArgs(m);
						MouseUpEvent(this, e);
                        // The handler is cleared after one up event, so a drag subscribes for
                        // exactly one release; re-subscribe per gesture.
                        MouseUpEvent=null;
						return e.Results;
                    }
                    return false;

                case Win32Constants.WM_MOUSEMOVE:
                    if (MouseMoveEvent != null)
                    {
                        MessageEventArgs e = new MessageEventArgs(m);
                        MouseMoveEvent(this, e);
                        return e.Results;
                    }
                    return false;

                case Win32Constants.WM_MOUSEWHEEL:
                    return DoMouseWheel(ref m);

                default:
                    return false;
            }
        }

        bool DoMouseWheel(ref Message m)
        {
            // if not in modal...
            if (m.Msg == Win32Constants.WM_MOUSEWHEEL && !InModal())
            {
                // find window under wheel
                IntPtr hwnd = Win32.WindowFromPoint(Control.MousePosition);
                // The wheel is forwarded to the window under the cursor rather than the focused
                // one, but only within this process.
                if (hwnd != IntPtr.Zero && GetWindowProcessId(hwnd) == System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    // only send if our app owns window
                    Win32.SendMessage(hwnd, m.Msg, m.WParam, m.LParam);

                    // The original message is swallowed because a copy was already sent to the
                    // target window.
                    return true;
                }
            }

            return false;
        }

        // returns true if the currently selected app is in modal mode
        bool InModal()
        {
            // optimization
            Form form = Form.ActiveForm;
            // No active form means the application is not in front, which counts as not modal.
            if (form == null)
                return false;

            // if is IModalDialog
            IModalDialog modal = form as IModalDialog;
            // A form implementing IModalDialog decides for itself, overriding the Form.Modal flag.
            if (modal != null)
            {
                return modal.InModal;
            }

            return form.Modal;
        }

        int GetWindowProcessId(IntPtr hwnd)
        {
            if (hwnd == IntPtr.Zero)
                return -1;
            int pid;
            Win32.GetWindowThreadProcessId(hwnd, out pid);
            return pid;
        }

        #endregion

        #region Helper methods

        /// <summary>
		/// Tests whether a key down message is a shortcut and will either throw an event or
		/// call the shortcut.
		/// </summary>
		/// <param name="m">The message to test.</param>
		/// <returns>Whether a event has been thrown or a shortcut has been called.</returns>
		private bool DoKeyDown(ref Message m)
		{
			// if key down should go to textbox...
			if (IsFocusType(m.HWnd)) //m.HWnd is where the message will be sent to
			{
				// Text-entry controls receive keys unfiltered, so typing never triggers shortcuts.
				return false;
			}

            // A message consumed by the flyout filter is still passed on, not swallowed here.
            if (FlyoutDismissMessageFilter.PreProcessMessage(ref m))
                return false;

			// this is a cheap way, i know...
			Control control = Control.FromHandle(m.HWnd);

            if (control != null)
            {
                // Lets the control claim keys it handles itself, such as dialog keys, before
                // shortcut tables see them.
                PreProcessControlState res = control.PreProcessControlMessage(ref m);
                if (res != PreProcessControlState.MessageNotNeeded)
                {
                    if (res == PreProcessControlState.MessageProcessed)
                        return true;
                    else
                        return false;
                }
            }

            if (InModal())
                return false;

			// For key messages WParam carries the virtual key code.
			int virtKey = (int)m.WParam;

            // prevent from being recalled with same virtkey
            if (virtKey != mLastVirtKey)
            {   // alway need to store virt key value
                // The counter and pressed list are updated before the Control check so a later
                // key-up or flush still balances them.
                if (!mPressedKeys.Contains(virtKey))
                {
                    mKeyDown++;
                    mPressedKeys.Add(virtKey);
                }
                // With Control shortcuts disabled the Ctrl key is tracked as pressed but never
                // dispatched on its own.
                if (virtKey == Win32Constants.VK_CONTROL && mDisableControlShortcut)
                    return false;
                if (DispatchShortcut(virtKey, KeyState.KeyDown))
                {
                    // Remembering the key blocks repeated key-down messages from firing the
                    // shortcut again while held.
                    if (mKeyDown > 0)
                        mLastVirtKey = virtKey;
                    return true;
                }
            }

            return false;
        }

		public static bool DisableControlKeyShortcut
		{
			set
			{
				if (msFilter != null)
					msFilter.mDisableControlShortcut = value;
			}
		}

		
		/// <summary>
		/// Tests whether a key up is a shortcut and will either throw an event or
		/// call the shortcut.
		/// </summary>
		/// <param name="m">The message to test.</param>
		/// <returns>Whether a event has been thrown or a shortcut has been called.</returns>
		private bool DoKeyUp(ref Message m)
		{
            // Any key-up re-arms key-down dispatch, even for a different key than the one stored.
            mLastVirtKey = -1;

            try
            {
                if (KeyUpEvent != null)
                {
                    // Subscribers get an empty message, not the real one, and are cleared after
                    // the first call; exceptions from them are discarded.
                    KeyUpEvent(this, new MessageEventArgs(new Message()));
                    KeyUpEvent = null;
                }
            }
            catch
            {
            }

            // Keys released while in a text field or modal dialog release every tracked key, since
            // their key-downs may never have been recorded.
            if (IsFocusType(m.HWnd) || InModal())
			{
				// have to test array for items,
				// because VK_SHIFT is sometimes not send to key up (f.ex. with splitters)
				if (this.mPressedKeys.Count > 0)
					FlushPressedKeys();
				return false;
			}

			// this is a cheap way, i know...
			Control control = Control.FromHandle(m.HWnd);

			if (control != null)
			{
				PreProcessControlState res = control.PreProcessControlMessage(ref m);
				if (res != PreProcessControlState.MessageNotNeeded)
				{
					if (res == PreProcessControlState.MessageProcessed)
						return true;
					else
						return false;
				}
			}
            
			// Decremented unconditionally, so a key-up without a tracked key-down can drive the
			// count below zero.
			mKeyDown--;
			mPressedKeys.Remove((int)m.WParam);

            if (DispatchShortcut((int)m.WParam, KeyState.KeyUp))
			{
				return true;
			}

            return false;
        }

        public static bool IgnoreLostFocus
        {
            set
            {
                if (msFilter == null)
                    return;
                msFilter.mIgnoreLostFocus = value;
            }
        }

        /// <summary>
        /// Deactivation may swallow key-up and mouse-up messages, so pending releases are
        /// synthesized here.
        /// </summary>
        void Form_LostFocus(object sender, EventArgs e)
        {
            if (mIgnoreLostFocus)
                return;

            if(MouseUpEvent!=null)
            {
                MouseUpEvent(this, new MessageEventArgs(new Message()));
				MouseUpEvent = null;
            }

            FlushPressedKeys();

            if(LostFocus!=null)
            {
                LostFocus(this, new MessageEventArgs(new Message()));
            }
        }

        /// <summary>
        /// Releases all keys which are currently pressed. Useful if for example
        /// the form lost focus.
        /// </summary>
        private void FlushPressedKeys()
        {
            for (int i = 0; i < mPressedKeys.Count; i++)
            {
                // Each key goes through the public dispatch, so nothing is released while
                // shortcuts are globally disabled.
                DispatchShortcut((int)mPressedKeys[i], KeyState.KeyUp);
            }

            mPressedKeys.Clear();
            mKeyDown = 0;
            mLastVirtKey = -1;
        }

        #endregion

        #region Shortcuts

        /// <summary>
        /// Dispatches a shortcut to the shortcut tables. If shortcut
        /// is triggered, it will be invoked.
        /// </summary>
        public static bool DispatchShortcut(int virtKey, KeyState keyState)
        {
            if (msFilter == null)
                return false;

            if (msFilter.mDisableShortcuts)
                return false;

            // Searches all tables, newest first; with no tables the range is empty and false is
            // returned.
            return msFilter.DispatchShortcut(virtKey, keyState, 0, msFilter.mShortcutTables.Count - 1);
        }

        /// <summary>
        /// Dispatches a shortcut to the shortcut tables. If shortcut
        /// is triggered, it will be invoked.
        /// </summary>
        private bool DispatchShortcut(int virtKey, KeyState keyState, int start, int end)
        {
            // iterate from back to front
            for (int i = end; i >= start; i--)
            {
                // The first table whose shortcut fires wins; earlier tables are not consulted.
                ShortcutTable table = (ShortcutTable)mShortcutTables[i];

                if (table.DispatchShortcut(virtKey, keyState))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether shortcuts shall be disabled.
        /// <para>
        /// Note: This property is not subject to being stored in the .config file.
        /// Reason: If the app terminates with shortcuts disabled, the user wont
        /// be able to enable them again and use the shortcuts.
        /// </para>
        /// </summary>
        public static bool DisableShortcuts
        {
            get
            {
                if (msFilter == null)
                    return false;

                return msFilter.mDisableShortcuts;
            }
            set
            {
                if (msFilter == null)
                    return;

                msFilter.mDisableShortcuts = value;
            }
        }

        /// <summary>
        /// Adds the shortcutTable to the shortcutTables.
        /// </summary>
        public static void AddShortcutTable(ShortcutTable table)
        {
            // Adding the same table twice makes it appear twice in dispatch order.
            msFilter.mShortcutTables.Add(table);
        }

        /// <summary>
        /// Removes the shortcutTable from shortcutTables.
        /// </summary>
        public static void RemoveShortcutTable(ShortcutTable table)
        {
            msFilter.mShortcutTables.Remove(table);
        }
        #endregion

        #region Install method

        /// <summary>
        /// Installs the message filter for our application. The MessageFilter class
        /// is responsible for disabling shortcuts if a textbox is selected, etc.
        /// </summary>
        /// <param name="form"></param>
        public static void InstallMessageFilter(System.Windows.Forms.Form form)
        {
            // The form must be non-null; its Deactivate event is hooked before the filter starts
            // receiving messages.
            msFilter.Form = form;
			Application.AddMessageFilter(msFilter);
        }

        #endregion

        #region Disable key methods

        /// <summary>
        /// registers a Type to disable shortcuts while it has the focus.
        /// </summary>
        /// <param name="type"></param>
        public static void RegisterFocusType(Type type)
		{
			RegisterFocusType(type, true);
		}

        /// <summary>
        /// registers a Type to disable shortcuts while it has the focus.
        /// </summary>
		public static void RegisterFocusType(Type type, bool allFocus)
		{
			// Re-registering a type overwrites its previous flag.
			msFocusTypes[type]=allFocus;
        }

		public static void RegisterFocusClass(string cl)
		{
			msFocusClasses[cl]=true;
		}

        /// <summary>
        /// determines whether the window denotes a Type to disable shortcuts
        /// while it has the keyboard focus.
        /// </summary>
		static bool IsFocusType(IntPtr wnd)
		{			    
			// The class name check comes first because native windows have no managed Control to
			// look up.
			string wclass = Win32Util.GetWin32ClassName(wnd);
			
			object o2 = msFocusClasses[wclass];

            if(wclass!=null && o2!=null)
				return true;
			
            Control control = Control.FromHandle(wnd);

			if(control==null)
				return false;


			// test the whole class hiearchy, because TextBoxWithButton is inherited from UserControl
			object o = msFocusTypes[control.GetType()];

			if(o!=null)
				return (bool)o;
			
			
			// Walks base types so subclasses of registered controls inherit the setting; the
			// result is cached for the concrete type.
			for(Type t = control.GetType().BaseType; t!=typeof(object); t = t.BaseType)
			{
				o = msFocusTypes[t];

				if(o!=null)
				{
					msFocusTypes[control.GetType()]=o;
					return (bool)o;
				}
			}

			// Unregistered types are cached as false so the hierarchy walk runs only once per
			// type.
			msFocusTypes[control.GetType()]=false;

			return false;


        }
        #endregion

        #region Static members

        /// <summary>
        /// states if a mouse button is pressed
        /// </summary>
        public static bool IsMouseDown
        {
            get
            {
                return Control.MouseButtons != MouseButtons.None;
            }
        }

        /// <summary>
        /// states if a key is pressed
        /// </summary>
        public static bool IsKeyDown
        {
            get
            {
                // Can be wrong after unmatched key-ups, because mKeyDown may go negative.
                return msFilter.mKeyDown > 0;
            }
        }
        #endregion
    }
}

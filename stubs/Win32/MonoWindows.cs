// Stand-in for the Windows API on machines without Windows; not part of the product.
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LANDEFEN.Win32Host
{
	/// <summary>The window operations of Mono's WinForms (System.Windows.Forms.XplatUI and its X11
	/// driver) that have no public counterpart, reached by reflection, and the few X11 calls that
	/// answer questions about the stacking of windows.</summary>
	static class MonoWindows
	{
		const BindingFlags kStatic = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		const BindingFlags kInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static readonly Assembly msWinForms = typeof(Control).Assembly;
		static readonly Type msXplatUI = msWinForms.GetType("System.Windows.Forms.XplatUI");
		static readonly Type msX11 = msWinForms.GetType("System.Windows.Forms.XplatUIX11");
		static readonly Type msMsg = msWinForms.GetType("System.Windows.Forms.Msg");
		static readonly Type msHwnd = msWinForms.GetType("System.Windows.Forms.Hwnd");

		static MethodInfo XplatUI(string name, params Type[] types)
		{
			return msXplatUI.GetMethod(name, kStatic, null, types, null);
		}

		static readonly MethodInfo msSendMessage = XplatUI("SendMessage", typeof(IntPtr), msMsg, typeof(IntPtr), typeof(IntPtr));
		static readonly MethodInfo msIsEnabled = XplatUI("IsEnabled", typeof(IntPtr));
		static readonly MethodInfo msEnableWindow = XplatUI("EnableWindow", typeof(IntPtr), typeof(bool));
		static readonly MethodInfo msGetFocus = XplatUI("GetFocus");
		static readonly MethodInfo msSetFocus = XplatUI("SetFocus", typeof(IntPtr));
		static readonly MethodInfo msScrollWindow = XplatUI("ScrollWindow", typeof(IntPtr), typeof(Rectangle), typeof(int), typeof(int), typeof(bool));
		static readonly MethodInfo msObjectFromHandle = msHwnd.GetMethod("ObjectFromHandle", kStatic);
		static readonly MethodInfo msObjectFromWindow = msHwnd.GetMethod("ObjectFromWindow", kStatic);
		static readonly FieldInfo msHwndHandle = msHwnd.GetField("handle", kInstance);
		static readonly PropertyInfo msCreateParams = typeof(Control).GetProperty("CreateParams", kInstance);

		static readonly FieldInfo msWindowCollection = typeof(NativeWindow).GetField("window_collection", kStatic);

		/// <summary>Releases the windows (NativeWindow) assigned to a window's handle other than its
		/// control's own.</summary>
		public static void ReleaseSubclasses(IntPtr hWnd)
		{
			System.Collections.Hashtable table = (System.Collections.Hashtable)msWindowCollection.GetValue(null);
			System.Collections.ArrayList windows = new System.Collections.ArrayList();
			lock (table)
			{
				object entry = table[hWnd];
				if (entry is System.Collections.ArrayList)
					windows.AddRange((System.Collections.ArrayList)entry);
				else if (entry != null)
					windows.Add(entry);
			}
			foreach (NativeWindow window in windows)
				if (window.GetType().DeclaringType != typeof(Control))
					window.ReleaseHandle();
		}

		static object X11Field(string name)
		{
			return msX11.GetField(name, kStatic).GetValue(null);
		}

		/// <summary>Delivers a message to a window's procedure (what SendMessage does).</summary>
		public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			return (IntPtr)msSendMessage.Invoke(null, new object[] { hWnd, Enum.ToObject(msMsg, msg), wParam, lParam });
		}

		public static bool IsEnabled(IntPtr hWnd)
		{
			return (bool)msIsEnabled.Invoke(null, new object[] { hWnd });
		}

		public static void EnableWindow(IntPtr hWnd, bool enable)
		{
			msEnableWindow.Invoke(null, new object[] { hWnd, enable });
		}

		public static IntPtr GetFocus()
		{
			return (IntPtr)msGetFocus.Invoke(null, null);
		}

		public static void SetFocus(IntPtr hWnd)
		{
			msSetFocus.Invoke(null, new object[] { hWnd });
		}

		public static void ScrollWindow(IntPtr hWnd, Rectangle area, int dx, int dy)
		{
			msScrollWindow.Invoke(null, new object[] { hWnd, area, dx, dy, false });
		}

		/// <summary>The window class name the control was created with.</summary>
		public static string ClassName(Control control)
		{
			return ((CreateParams)msCreateParams.GetValue(control, null)).ClassName;
		}

		/// <summary>Whether the handle is one of Mono's windows.</summary>
		public static bool IsWindow(IntPtr hWnd)
		{
			return hWnd != IntPtr.Zero && msObjectFromHandle.Invoke(null, new object[] { hWnd }) != null;
		}

		/// <summary>The state of a key (VK code) as Mono's X11 keyboard driver keeps it from the
		/// key events it has processed: 0x80 down, 0x01 toggled.</summary>
		public static byte KeyState(int vk)
		{
			object keyboard = X11Field("Keyboard");
			if (keyboard == null)
				return 0;
			byte[] table = (byte[])keyboard.GetType().GetField("key_state_table", kInstance).GetValue(keyboard);
			return table[vk & 0xFF];
		}

		#region X11

		[DllImport("libX11.so.6")]
		static extern int XTranslateCoordinates(IntPtr display, IntPtr src, IntPtr dest, int x, int y, out int destX, out int destY, out IntPtr child);

		[DllImport("libX11.so.6")]
		static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

		[DllImport("libX11.so.6")]
		static extern int XFree(IntPtr data);

		[DllImport("libX11.so.6")]
		static extern int XReparentWindow(IntPtr display, IntPtr window, IntPtr parent, int x, int y);

		/// <summary>Mono moves a form's window under its hidden foster window when the form's owner
		/// is taken away (Form.Owner = null), where it is never seen again; a top-level form about
		/// to be shown is put back on the root window, as on Windows it stays on the desktop.</summary>
		public static void UnparkTopLevel(Control c)
		{
			Form form = c as Form;
			if (form == null || !form.TopLevel || !form.IsHandleCreated)
				return;
			object hwnd = msObjectFromHandle.Invoke(null, new object[] { form.Handle });
			IntPtr window = (IntPtr)msHwnd.GetField("whole_window", kInstance).GetValue(hwnd);
			lock (X11Field("XlibLock"))
			{
				IntPtr display = (IntPtr)X11Field("DisplayHandle");
				IntPtr root, parent, children;
				int count;
				if (XQueryTree(display, window, out root, out parent, out children, out count) == 0)
					return;
				if (children != IntPtr.Zero)
					XFree(children);
				if (parent == (IntPtr)X11Field("FosterParent"))
					XReparentWindow(display, window, root, form.Left, form.Top);
			}
		}

		/// <summary>The Mono window handle of an X window, or zero.</summary>
		static IntPtr HandleOfXWindow(IntPtr window)
		{
			object hwnd = msObjectFromWindow.Invoke(null, new object[] { window });
			return hwnd == null ? IntPtr.Zero : (IntPtr)msHwndHandle.GetValue(hwnd);
		}

		/// <summary>The deepest of Mono's windows shown at a point of the screen, topmost first, as
		/// the X server stacks them.</summary>
		public static IntPtr WindowFromPoint(Point screen)
		{
			lock (X11Field("XlibLock"))
			{
				IntPtr display = (IntPtr)X11Field("DisplayHandle");
				IntPtr root = (IntPtr)X11Field("RootWindow");
				IntPtr found = IntPtr.Zero;
				IntPtr window = root;
				IntPtr child;
				int x, y;
				while (XTranslateCoordinates(display, root, window, screen.X, screen.Y, out x, out y, out child) != 0 && child != IntPtr.Zero)
				{
					window = child;
					IntPtr handle = HandleOfXWindow(window);
					if (handle != IntPtr.Zero)
						found = handle;
				}
				return found;
			}
		}

		/// <summary>Mono's top-level windows from the bottom of the stacking order to the top.</summary>
		public static System.Collections.Generic.List<IntPtr> TopLevelWindows()
		{
			System.Collections.Generic.List<IntPtr> list = new System.Collections.Generic.List<IntPtr>();
			lock (X11Field("XlibLock"))
			{
				IntPtr display = (IntPtr)X11Field("DisplayHandle");
				CollectTopLevel(display, (IntPtr)X11Field("RootWindow"), list);
			}
			return list;
		}

		/// <summary>Adds the first of Mono's windows found in each subtree (a window manager may
		/// frame the top-level windows).</summary>
		static void CollectTopLevel(IntPtr display, IntPtr window, System.Collections.Generic.List<IntPtr> list)
		{
			IntPtr root, parent, children;
			int count;
			if (XQueryTree(display, window, out root, out parent, out children, out count) == 0)
				return;
			for (int i = 0; i < count; i++)
			{
				IntPtr child = Marshal.ReadIntPtr(children, i * IntPtr.Size);
				IntPtr handle = HandleOfXWindow(child);
				if (handle == IntPtr.Zero)
					CollectTopLevel(display, child, list);
				else if (!list.Contains(handle))
					list.Add(handle);
			}
			if (children != IntPtr.Zero)
				XFree(children);
		}

		#endregion
	}
}

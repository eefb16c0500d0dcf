// Stand-in for Windows' help key on machines without Windows; not part of the product.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace LANDEFEN.Win32Host
{
	/// <summary>On Windows, F1 sends WM_HELP to the window with the focus, and a control that leaves
	/// the help request unhandled passes it on to its parent. Mono sends no WM_HELP and passes no
	/// request on; this filter does both when F1 goes down.</summary>
	public static class HelpKey
	{
		static readonly MethodInfo msOnHelpRequested = typeof(Control).GetMethod("OnHelpRequested",
			BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(HelpEventArgs) }, null);

		sealed class Filter : IMessageFilter
		{
			public bool PreFilterMessage(ref Message m)
			{
				const int WM_KEYDOWN = 0x0100, VK_F1 = 0x70;
				if (m.Msg != WM_KEYDOWN || (int)m.WParam.ToInt64() != VK_F1)
					return false;
				Request(Control.FromChildHandle(m.HWnd));
				return false;
			}
		}

		/// <summary>Asks the control, and then its parents until one handles it, for help: what
		/// WM_HELP does on Windows (Mono's own WM_HELP asks the control alone).</summary>
		public static void Request(Control control)
		{
			HelpEventArgs e = new HelpEventArgs(Control.MousePosition);
			for (Control c = control; c != null && !e.Handled; c = c.Parent)
				msOnHelpRequested.Invoke(c, new object[] { e });
		}

		/// <summary>Makes F1 ask the focused control, and then its parents, for help (Windows does
		/// that itself).</summary>
		public static void Install()
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				Application.AddMessageFilter(new Filter());
		}
	}
}

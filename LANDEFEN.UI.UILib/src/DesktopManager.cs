/*
 * Holds the application's desktops in static state and switches between them. Setting CurDesktop
 * unticks the old desktop's command and ticks the new one. It then shows a cached control for that
 * file, or builds one from the layout loaded by CUIForm.LoadDesktop. SetDesktop swaps the control
 * inside the top-level form and caches it in msDesktops, keyed by file path, so earlier desktops
 * stay alive until DisposeDesktops disposes them.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;

using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;

namespace LANDEFEN.UI.UILib
{
	public sealed class DesktopManager
	{
		public DesktopManager()
		{

		}

		private static string msStandardFile = null;
		public static string StandardFile
		{
			get
			{
				if (msStandardFile == null)
				{
					// Only a stored default is cached; with none, the built-in Viewport.cui path
					// is returned and the defaults are asked again on the next read. The getter
					// treats the stored value as a name relative to the Desktops folder.
					object o = Core.DefaultsManager.GetDefault("Desktop", typeof(DesktopManager), "Startup");
					if (o == null)
					{
						return AppDomain.CurrentDomain.BaseDirectory + @"\User Interface\Desktops\Viewport.cui";
					}
					string s = AppDomain.CurrentDomain.BaseDirectory + @"\User Interface\Desktops\" + (string)o;
					msStandardFile = s;
				}
				return msStandardFile;
			}
			set
			{
				msStandardFile = value;
				Core.DefaultsManager.SetDefault("Desktop", typeof(DesktopManager), "Startup", msStandardFile);
			}
		}

		internal static void ActivateDesktop(Control desktop)
		{
			// Walks the control tree depth first, notifying a parent before its children;
			// DeactivateDesktop does the same walk with Deactivate.
			IViewChangeNotification vcn = desktop as IViewChangeNotification;
			if (vcn != null)
			{
				vcn.Activate();
			}
			foreach (Control cont in desktop.Controls)
			{
				ActivateDesktop(cont);
			}
		}

		internal static void DeactivateDesktop(Control desktop)
		{
			IViewChangeNotification vcn = desktop as IViewChangeNotification;
			if (vcn != null)
			{
				vcn.Deactivate();
			}
			foreach (Control cont in desktop.Controls)
			{
				DeactivateDesktop(cont);
			}
		}

		public static void DisposeDesktops()
		{
			foreach (Control cont in msDesktops.Values)
			{
				cont.Dispose();
			}
		}

		private static string msCurDesktop = "";
		private static Hashtable msDesktops = new Hashtable();

		public static string CurDesktop
		{
			get
			{
				return msCurDesktop;
			}
			set
			{
				if (msCurDesktop == value)
				{
					return;
				}
				// Check marks change before the desktop is loaded, so they have already moved if
				// LoadDesktop returns null below.
				if (!String.IsNullOrEmpty(msCurDesktop))
				{
					SetChecked(msCurDesktop, false);
				}
				if (!String.IsNullOrEmpty(value))
				{
					SetChecked(value, true);
				}

				Control newCur = (Control)msDesktops[value];
				if (newCur != null)
				{
					SetDesktop(newCur, value);
					return;
				}

				UIDesc desc = CUIForm.LoadDesktop(value);
				if (desc == null)
				{
					return;
				}
				Control cont = desc.CreateUI();
				SetDesktop(cont, value);
			}
		}

		private static void SetChecked(string desktop, bool value)
		{
			string desktopName = DesktopActionItem.GetDesktopName(desktop);
			string actionID = "Action.Desktops." +desktopName;
			AActionItem ai = Core.ActionManager[actionID];
			if (ai != null)
			{
				ai.Checked = value;
			}
		}

		private static void SetDesktop(Control cont, string file)
		{
			AAppForm aaf = (AAppForm)App.TopLevelForm;
			aaf.FreezePainting = true;
			// An empty msCurDesktop means no desktop is shown yet, so there is nothing to
			// deactivate or remove.
			if (msCurDesktop != "")
			{
				Control cd = (Control)msDesktops[msCurDesktop];
				DeactivateDesktop(cd);
				if (CUIForm.Form != null)
				{
					CUIForm.Form.CUIState = CUIState.None;
				}
				aaf.Controls.Remove(cd);
			}
			cont.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			cont.Size = aaf.ClientSize;
			ActivateDesktop(cont);
			aaf.Controls.Add(cont);
			msCurDesktop = file;
			aaf.FreezePainting = false;
			msDesktops[msCurDesktop] = cont;
		}

		internal static void ResetDesktop()
		{
			UIDesc desc = CUIForm.LoadDesktop(msCurDesktop);
			if (desc == null)
			{
				return;
			}
			Control cont = desc.CreateUI();
			SetDesktop(cont, msCurDesktop);
		}
	}
}

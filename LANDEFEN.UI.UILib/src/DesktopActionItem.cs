/*
 * Registers one menu command per desktop layout file once plug-ins have loaded, and each command
 * switches the application to its desktop. DesktopLoaderClass.ClassInit hands PostLoadCallback to
 * the type manager. The callback scans the Desktops folder under the application base directory
 * for *.cui files. Each command's ID is "Action.Desktops." plus the file's desktop name, which is
 * the same ID that DesktopManager.SetChecked builds to tick the active desktop.
 */
using System;
using System.Windows.Forms;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	internal class DesktopLoaderClass
	{
		public static void ClassInit(Type thisType)
		{
			Core.TypeManager.AddPlugInsLoadedCallback(new CoreEventHandler(PostLoadCallback), new Type[] {typeof(AProcNode)});
		}
		private static void PostLoadCallback()
		{
			DesktopActionItem.CreateActionItems();
		}
	}

	internal class DesktopActionItem: AActionItem
	{
		private string mFile;
		private string mName;
		private string mCat;

		public DesktopActionItem(string desktop)
		{
			mFile = desktop;
			mName = GetDesktopName(desktop);
		}

		/// <summary>
		/// Takes the text after the last backslash (or slash) and before the first dot, so
		/// "a\b.c.cui" gives "b". A name with no dot throws.
		/// </summary>
		public static string GetDesktopName(string file)
		{
			string n = file.Substring(file.LastIndexOfAny(new char[] {'\\', '/'})+1);
			return n.Substring(0, n.IndexOf('.'));
		}

		internal static void CreateActionItems()
		{
			// Each desktop file gets its command, named as StandardFile names the start-up desktop.
			string folder = AppDomain.CurrentDomain.BaseDirectory + @"\User Interface\Desktops\";
			foreach (string file in System.IO.Directory.GetFiles(folder, "*.cui"))
			{
				// GetFiles returns full paths, so only the file name is kept and joined back onto
				// folder. Files such as "a.cui" and "a.b.cui" both give the name "a" and so the
				// same ID.
				DesktopActionItem dai = new DesktopActionItem(folder + System.IO.Path.GetFileName(file));
				Core.ActionManager[dai.ID] = dai;
			}
		}

		public override object DoInvoke(object instance, Type classType, Type returnType, params object[] iparameters)
		{
			// The CurDesktop setter does the loading, the switching and the check marks; the
			// command itself only passes the file path.
			DesktopManager.CurDesktop = mFile;
			return null;
		}

		public override string ID
		{
			get
			{
				return "Action.Desktops." + mName;
			}
		}
		
		public override string UIName
		{
			get
			{
				return mName;
			}
		}

		public override string Description
		{
			get
			{
				return mName + " Desktop";
			}
		}

		public override Category Category
		{
			get
			{
				if (mCat != null)
				{
					return Core.CategoryManager[mCat];
				}
				mCat = "Category.Actions.UserInterface.Desktops";
				return Core.CategoryManager[mCat];
			}
		}

		public override bool AutoBeginAccept
		{
			get
			{
				return true;
			}
		}

		public override RecordModes Record
		{
			get
			{
				return RecordModes.Automatic | RecordModes.Replay;
			}
		}

		public override bool Public
		{
			get
			{
				return true;
			}
		}
	}
}

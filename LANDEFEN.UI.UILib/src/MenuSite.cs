using System;
using System.Windows.Forms;

using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Summary description for MenuSite.
	/// </summary>
	public class MenuSite : IComparable
	{
		string mID;
		string mName;
		string mActionID;

		public MenuSite(string siteID,string name,string actionID)
		{
			mID=siteID;
			mName=name;			
			mActionID=actionID;
		}

		/// <summary>
		/// Gets the ID of the menu site which is used when setting it's contents.
		/// </summary>
		public string ID { get { return mID; } }

		public string Name
		{
			get
			{
				return mName;
			}
		}

		public string ActionID
		{
			get
			{
				// A stored default overrides the constructor value and is copied into the field on
				// every read.
				object obj=Core.DefaultsManager.GetDefault("MenuSite",typeof(MenuSite),mID);
				if(obj!=null)
				{
					mActionID=(string)obj;
				}

				return mActionID;
			}
			set
			{
				mActionID=value;
				// Saved as the default for this site ID, so it lasts beyond this instance.
				Core.DefaultsManager.SetDefault("MenuSite",typeof(MenuSite),mID,mActionID);
			}
		}

		/// <summary>
		/// Gets the top level menu item associated with this menu site.
		/// </summary>
		public MenuItem Menu
		{
			get
			{
				AActionItem action=Core.ActionManager[ActionID];
				// The action must return an ActionGroup when invoked with null, or the cast
				// throws.
				ActionGroup grp=(ActionGroup)action.Invoke(null);
				return ActionGroupManager.ConvertToMenu(grp);
			}
		}

		public int CompareTo(object obj)
		{
			MenuSite ms=(MenuSite)obj;
			// Sites sort by display name. The argument must be a non-null MenuSite.
			return mName.CompareTo(ms.mName);
		}
	}
}

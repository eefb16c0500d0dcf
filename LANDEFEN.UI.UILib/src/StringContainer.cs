/*
 * Holds one string and saves and loads it under the key "Name". ToolbarBase uses it to persist the
 * action ID of its group.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;

using LANDEFEN.Kernel.V12Interfaces;

namespace LANDEFEN.UI.UILib
{
	internal class StringContainer : IOSupport
	{
		#region Constructors

        public StringContainer(string s)
		{
			mString = s;
		}

		#endregion Constructors

		#region IOSupport Members

		public void SaveObjectData(IOProvider info)
		{
			info.AddString("Name", mString);
		}
 
		public void LoadObjectData(IOProvider info)
		{
			mString = info.GetString("Name");
		}

		#endregion

		#region Properties

		public string String
		{
			get{return mString;}
		}

		#endregion Properties

		#region Fields

		private string mString;

		#endregion
	}
}

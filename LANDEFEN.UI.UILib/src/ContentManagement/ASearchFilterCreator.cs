/*
 * Abstract contract for objects that build a SearchFilter. A subclass describes itself for display
 * and ordering, supplies a Control for its options, produces the filter from CreateFilter and
 * reports its ClassDesc.
 */
using System.Drawing;
using System.Windows.Forms;
using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib.ContentManagement
{
	/// <summary>
	/// Summary description for ASearchFilterCreator.
	/// </summary>
	public abstract class ASearchFilterCreator : IClassDescProvider
	{
		public abstract string Category
		{
			get;
		}

		public abstract Image Image
		{
			get;
		}

		public abstract int UIPriority
		{
			get;
		}

		public abstract string Name
		{
			get;
		}

		public abstract Control GetOptionUI();

		public abstract SearchFilter CreateFilter();

		#region IClassDescProvider Members

		public abstract ClassDesc ClassDesc
		{
			get;
		}

		#endregion
	}
}

/*
 * Describes a status bar custom control to the UI framework. The constructor sets its display
 * name, action identifiers and layout flags, GetCustomControl builds a new V12StatusBar on each
 * call, and ClassDesc returns the shared static instance msCD.
 */
using System.Windows.Forms;
using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	internal class StatusBarClassDesc : ACustomControlClassDesc
	{
		public static StatusBarClassDesc msCD = new StatusBarClassDesc();
		#region Constructor

		public StatusBarClassDesc()
		{
			this.Name = StringTable.GetString("StatusBarName");
			this.ActionCategoryID = "Category.Actions.Debug";
			this.ActionID	      = "Action.CustomControls.StatusBar";
			this.ActionDescription = StringTable.GetString("StatusBarDesc");
			// Width is left free while height is fixed; the bar can dock but not float, and no
			// floater or secondary-view actions are requested.
			this.FixedWidth		  = false;
			this.FixedHeight	  = true;
			this.Dockable		  = true;
			this.Floatable		  = false;
			this.CreateFloaterAction = false;
			this.CreateSecondaryViewAction = false;
			this.Height = 27;
		}
		#endregion Constructor
		#region Overrided methods
		public override Control GetCustomControl()
		{
			return new V12StatusBar();
		}
		#endregion Overrided methods
		#region Inherited from ClassDesc class
		public override ClassDesc ClassDesc
		{
			get { return msCD; }
		}
		#endregion Inherited from ClassDesc class
	}
}

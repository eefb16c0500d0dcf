using System;
using System.Windows.Forms;

using LANDEFEN.AppApi;
using LANDEFEN.Kernel.V12Interfaces;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// Horizontal toolbar: buttons from left to right, separators spanning top to bottom.
	/// </summary>
	public class RowToolbar : ToolbarBase
    {
        #region Constructors

		public RowToolbar() : base(AutoLayoutPanelStyle.Row)
		{
			OffsetTop = 8;
		}

        #endregion Constructors

        #region Interface ToolbarBase Implementation

		/// <summary>
		/// Rebuilds every control from the group inside a suspended layout so the panel is laid out
		/// only once.
		/// </summary>
		protected override void PopulateToolbar()
		{
			this.SuspendLayout();
			Controls.Clear();
			foreach (string actionID in ActionGroup)
			{
				// if this string is a separator, we will just need to create a separator
				if (actionID == "Action.UI.Separator")
				{
					AddSeparator();
				}
				else
				{
					// if the string is not a separator, we will create an itembutton out of it.
					ActionItemButton itemButton = new ActionItemButton(actionID);
					// Every button gets the width of three grid columns.
					Append(itemButton, UIInfo.ColumnWidth(3));
				}
			}
			this.ResumeLayout();
		}

        #endregion

        #region Private Methods

		private void AddSeparator()
		{
			Separator sep = new Separator();
			// Registered as a separator control so that dragging it maps back to
			// "Action.UI.Separator".
			CustomControlsManager.RegisterInstance(sep, SeparatorClassDesc.msCD);
			this.AddControlLeftTopBottom(sep, 10);
		}
        #endregion
    }
}

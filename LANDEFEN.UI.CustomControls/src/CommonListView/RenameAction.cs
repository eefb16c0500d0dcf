namespace LANDEFEN.UI.CustomControls.CommonListView
{
	/// <summary>
	/// RenameAction
	/// </summary>
	public enum RenameAction
	{
		/// <summary>
		/// RenameAction.Continue
		/// </summary>
		Continue,
		/// <summary>
		/// RenameAction.BackEdit
		/// </summary>
		BackEdit,
		/// <summary>
		/// RenameAction.Cancel
		/// </summary>
		Cancel
	};
}

namespace LANDEFEN.UI.CustomControls.CommonTabControl
{
	/// <summary>
	///Enumrated type for indicating mouse position on CommonTabControl
	/// </summary>
	public enum MouseClickArea
	{
		/// <summary>
		/// Mouse position is on the buttons
		/// </summary>
		StackedArea = -1,
		/// <summary> 
		/// Mouse position is on the emptyspace，which area is below the tabpage.
		/// </summary>
		EmptySpace = -2,
		/// <summary>
		/// Mouse position is out of control
		/// </summary>
		ClickOutControl = -3
	}
	/// <summary>
	/// TabPageReorderedEventHandle
	/// </summary>
	/// <param name="from"></param>
	/// <param name="to"></param>
	public delegate void TabPageReorderedEventHandler(int from, int to);
}

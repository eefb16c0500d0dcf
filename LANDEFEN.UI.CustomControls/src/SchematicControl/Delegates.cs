using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.SchematicControl
{
	/// <summary>
	/// Delegate raised when the selection of a schematic view changes
	/// </summary>
	/// <param name="sender">The object that raised the event</param>
	/// <param name="e">Event arguments</param>
	public delegate void SelectionChangedEventHandler(object sender, System.EventArgs e);

	/// <summary>
	/// Delegate raised when nodes are added, removed or changed
	/// </summary>
	/// <param name="sender">The object that raised the event</param>
	/// <param name="e">Event arguments</param>
	public delegate void NodeEventHandler(object sender, SchematicControl.NodeChangedEventArgs e);

	/// <summary>
	/// Delegate raised when an object needs redrawing.
	/// </summary>
	/// <param name="sender">The object that raised the event</param>
	/// <param name="e">Event arguments</param>
	public delegate void RedrawHandler(object sender, PaintEventArgs e);

	/// <summary>
	/// Basic set of flags that are applicable to a schematic node
	/// </summary>
	[System.Flags]
	public enum SVNodeFlags
	{
		/// <summary>Node is selected</summary>
		Selected = 0x00000001,
		/// <summary>Node is not visible and cannot be selected</summary>
		Hidden = 0x00000002,
		/// <summary>Outgoing and ingoing links are locked, so they cannot be resized, but
		/// the node can be moved together with its links. The links are moved too.</summary>
		Frozen = 0x00000004,
		/// <summary>Node has its location defined by the user. This means the node will be automatically
		/// moved if the nodes that ingoing arcs connect to are moved</summary>
		UserLayout = 0x00000008,
		/// <summary>Unused flag</summary>
		UnusedFlag5 = 0x00000010,
		/// <summary>Unused flag</summary>
		UnusedFlag6 = 0x00000020,
		/// <summary>Unused flag</summary>
		UnusedFlag7 = 0x00000040,
		/// <summary>Unused flag</summary>
		UnusedFlag8 = 0x00000080,
		/// <summary>Unused flag</summary>
		UnusedFlag9 = 0x00000100,
		/// <summary>Unused flag</summary>
		UnusedFlag10 = 0x00000200,
		/// <summary>Unused flag</summary>
		UnusedFlag11 = 0x00000400,
		/// <summary>Unused flag</summary>
		UnusedFlag12 = 0x00000800,
		/// <summary>Flag freely available to the user</summary>
		UserFlag1 = 0x00001000,
		/// <summary>Flag freely available to the user</summary>
		UserFlag2 = 0x00002000,
		/// <summary>Flag freely available to the user</summary>
		UserFlag3 = 0x00004000,
		/// <summary>Flag freely available to the user</summary>
		UserFlag4 = 0x00008000
	}
}

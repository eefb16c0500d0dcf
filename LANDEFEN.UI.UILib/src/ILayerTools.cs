namespace LANDEFEN.UI.UILib
{
	public enum LayerToolsType
	{
		TurnLayerOff = 0,
		MakeLayerCurrent = 1,
		IsolateLayer = 2
	}

	/// <summary>
	/// Result of a layer tool step; only Continue keeps the mode running.
	/// </summary>
	public enum LayerToolsStatus
	{
		Finish = 0,
		Continue = 1,  // Mode still active
		Cancel = 2     // Mode abort
	}
}

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// UI handler of an element shown as a curve in the curve control; the curve control maps key
	/// values (MapY) only for these handlers.
	/// </summary>
	public abstract class ACurveControlUIHandler : AControl2DUIHandler
	{
	}
}

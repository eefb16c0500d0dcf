using LANDEFEN.CoreApi;

namespace LANDEFEN.UI.UILib
{
	/// <summary>
	/// UI handler of an element shown as a track in the track control.
	/// </summary>
	public abstract class ATrackControlUIHandler : AControl2DUIHandler
	{
		/// <summary>
		/// Removes the element's keys outside range.
		/// </summary>
		public abstract void TrimRange(ISceneElement element, Interval range);
	}
}

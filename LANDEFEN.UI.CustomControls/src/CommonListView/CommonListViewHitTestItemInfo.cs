/*
 * Plain holder for two independent boolean flags, HitText and HitSpecial. Each is a get/set
 * property over a private field. Both start false, and the class itself never sets or combines
 * them.
 */
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
	public class CommonListViewHitTestItemInfo
	{
		#region public members -------------------------------------------

		public bool  HitText {
			get {
				return mHitText;
			}

			set {
				mHitText = value;
			}
		}

		public bool  HitSpecial {
			get {
				return mHitSpecial;
			}

			set {
				mHitSpecial = value;
			}
		}
		
		#endregion
		// ------------------------------------------------------------------


		#region variables ------------------------------------------------

		private bool	mHitText;
		private bool	mHitSpecial;

		#endregion
		// ------------------------------------------------------------------
	}
}

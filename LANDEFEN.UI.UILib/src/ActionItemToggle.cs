/*
 * Builds toggle buttons bound to a named action, linking them with or without an instance; an
 * unknown name leaves a disabled, unlinked toggle with no caption whose tip names the missing
 * action.
 */
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib {
	/// <summary>
	/// Summary description for ActionItemToggle.
	/// </summary>
	public class ActionItemToggle : ToggleButton {
		public ActionItemToggle(string name) {
			mActionItem = Core.ActionManager[name];
			mActionName = name;
			// Returning before LinkToAction means the unlink in Dispose, guarded by the same null
			// check, only runs for toggles that were linked.
			if (mActionItem == null) {
				Enabled = false;
				return;
			}

			Text = mActionItem.UIName;
			mActionItem.LinkToAction(this);
		}		
		
		public ActionItemToggle(string name, object instance) {
			mActionItem = Core.ActionManager[name];
			mActionName = name;
			if (mActionItem == null) {
				Enabled = false;
				return;
			}

			Text = mActionItem.UIName;
			mActionItem.LinkToAction(this, instance);
		}

		/// <summary>
		/// Toggles whose name was not found have a null mActionItem and report the
		/// missing action name instead.
		/// </summary>
		public override string GetTip() {
			if (mActionItem == null) {
				return "Action not found: " + mActionName;
			}
			return mActionItem.Description;
		}		
		
		public AActionItem ActionItem {
			get {
				return mActionItem;
			}
		}

		public string ActionName {
			get {
				return mActionName;
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && mActionItem != null) {
				mActionItem.UnLinkFromAction(this);
			}

			base.Dispose(disposing);
		}

		private AActionItem mActionItem = null;
		private string mActionName;
	}
}

/*
 * Builds menu items bound to an action looked up by name, taking the menu text from the action and
 * staying linked to it until disposal.
 */
using System.Windows.Forms;

using LANDEFEN.CoreApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib {
	/// <summary>
	/// Summary description for ActionItemMenuItem.
	/// </summary>
	public class ActionItemMenuItem : V12MenuItem {
		private AActionItem mActionItem;
		private string mActionName;

		public ActionItemMenuItem() {
			mActionItem = null;
		}

		/// <summary>
		/// The name must resolve to an action, as act is used without a null check. A
		/// not-yet-implemented action gets a tab-separated localized suffix and italics instead of
		/// its shortcut.
		/// </summary>
		public ActionItemMenuItem(string name) {
			AActionItem act = Core.ActionManager[name];
			mActionItem = act;
			mActionName = name;
			string shortkey = KeyboardManager.GetActionShortcutString(act);
			this.Text = act.MenuItemName;
			if (act.NotYetImplemented) {
				this.Text = this.Text + "     \t" + StringTable.GetString("NotYetImplemented");
				this.ShowInItalics = true;
			}
			else if (shortkey != null && shortkey != "") {
				this.Text = this.Text + "     \t" + shortkey;
			}
			act.LinkToAction(this);
		}

		/// <summary>
		/// Links with the instance when the name resolves; this overload sets no text.
		/// </summary>
		public ActionItemMenuItem(string name, object instance) {
			AActionItem act = Core.ActionManager[name];
			mActionItem = act;
			mActionName = name;
			if (act != null) {
				act.LinkToAction(this, instance);
			}
		}

		/// <summary>
		/// The clone shares the action and name and is linked to the action itself, without an
		/// instance, so disposing it unlinks it apart from the original.
		/// </summary>
		public override MenuItem CloneMenu() {
			ActionItemMenuItem item = new ActionItemMenuItem();

			item.Text = this.Text;
			item.mActionItem = mActionItem;
			item.mActionName = mActionName;
			if (item.mActionItem != null) {
				item.mActionItem.LinkToAction(item);
			}
			
			return item;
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
	}
}

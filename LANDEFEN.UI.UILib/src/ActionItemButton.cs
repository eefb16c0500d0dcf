/*
 * Builds a push button bound to an action looked up by name in Core.ActionManager, taking its
 * caption, icon, tooltip and drop-down style from that action. An unknown name still yields a
 * button, shown in red with the raw name and a tooltip naming the missing action. When the action
 * returns an ActionGroup, the name-only constructor subscribes to the command modes behind the
 * group's members so the button's checked state follows mode entry and exit. Dispose walks the
 * same group to unsubscribe, then unlinks the action.
 */
using System;
using System.ComponentModel;

using LANDEFEN.CoreApi;
using LANDEFEN.Components.UI.CommandModes;
using LANDEFEN.Components.Viewport.ViewPanelAPI;
using LANDEFEN.AppApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib {
	/// <summary>
	/// Summary description for ActionItemButton.
	/// </summary>
	public class ActionItemButton : PushButton {
		/// <summary>
		/// Null when the name is not registered; every member that needs the action checks for null
		/// first.
		/// </summary>
		private AActionItem mActionItem = null;
		private string mActionName;

		/// <summary>
		/// Links to the action and then subscribes to command modes; the instance overload below
		/// links with the instance and subscribes to no modes, so modes never change its checked
		/// state.
		/// </summary>
		public ActionItemButton(string name) {
			Initialize(name);

			if (mActionItem != null) {
				mActionItem.LinkToAction(this);
			}

			LookForCommandMode();
		}
		
		public ActionItemButton(string name, object instance) {
			Initialize(name);

			if (mActionItem != null) {
				mActionItem.LinkToAction(this, instance);
			}
		}

		private void Initialize(string name) {
			mActionItem = Core.ActionManager[name];
			mActionName = name;
			// An unknown name leaves the button with no action and no icon, showing the raw name
			// in red.
			if (mActionItem == null) {
				ForeColor = System.Drawing.Color.Red;
				Text = mActionName;
				return;
			}

			Text = mActionItem.UIName;
			if (mActionItem.IconFile != null) {
				Icon = new V12Icon(mActionItem.IconFile, (int)mActionItem.IconIndex, mActionItem.IconWidth, mActionItem.IconHeight);
			}

			// Actions that return a menu item or a group render as a menu button.
			if (mActionItem.ReturnType == typeof(System.Windows.Forms.MenuItem) || mActionItem.ReturnType == typeof(ActionGroup)) {
				MenuButton = true;
			}
		}

		private void LookForCommandMode() {
			if (mActionItem == null) {
				return;
			}
			
			if (mActionItem.ReturnType == typeof(ActionGroup)) {
				ActionGroup group = ActionGroupManager.GroupFromAction(mActionItem);
				if (group != null) {
					foreach (string actionName in group) {
						CommandModeManager.CMGActionItem cmgActionItem = Core.ActionManager[actionName] as CommandModeManager.CMGActionItem;
						if (cmgActionItem != null) {
							ACommandModeClassDesc desc = cmgActionItem.CommandModeClassDesc;
							ACommandMode mode = desc.GetCommandMode();
							mode.ModeEntered += new EventHandler(this.ModeEntered);
							mode.ModeExited += new EventHandler(this.ModeExited);
							// The handlers only react to later entries and exits, so a mode that
							// is already the base mode is checked here at once.
							if (App.CommandModeManager.BaseMode == mode) {
								Checked = true;
							}
						}
					}
				}
			}
		}

		private void ModeEntered(object sender, EventArgs e) {
			Checked = true;
		}

		private void ModeExited(object sender, EventArgs e) {
			Checked = false;
		}

		public override string GetTip() {
			if (mActionItem == null) {
				return "Missing Action Item: " + mActionName;
			}
			string shortkeyString = KeyboardManager.GetActionShortcutString(mActionItem);
			// Example: description "Zoom" with shortcut "Z" gives "Zoom (Z)"; a null or empty
			// shortcut gives the description alone.
			if (shortkeyString != null && shortkeyString != "") {
				return mActionItem.Description + " (" + shortkeyString + ")";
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
				// Repeats the group lookup from LookForCommandMode so each mode reached there is
				// reached again for unsubscription.
				if (mActionItem.ReturnType == typeof(ActionGroup)) {
					ActionGroup group = ActionGroupManager.GroupFromAction(mActionItem);
					if (group != null) {
						foreach (string actionName in group) {
							CommandModeManager.CMGActionItem cmgActionItem = Core.ActionManager[actionName] as CommandModeManager.CMGActionItem;
							if (cmgActionItem != null) {
								ACommandModeClassDesc desc = cmgActionItem.CommandModeClassDesc;
								ACommandMode mode = desc.GetCommandMode();
								// Removing a freshly built delegate works because delegates
								// compare equal by target and method.
								mode.ModeEntered -= new EventHandler(this.ModeEntered);
								mode.ModeExited -= new EventHandler(this.ModeExited);
							}
						}
					}
				}

				mActionItem.UnLinkFromAction(this);
			}

			base.Dispose(disposing);
		}
	}
}

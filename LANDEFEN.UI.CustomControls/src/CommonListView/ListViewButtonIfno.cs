/*
 * Defines the arguments for a list-view button click event and the per-button data they carry.
 * ButtonInfo holds one button's text, tooltip, push-button visual state, focus and last-clicked
 * flags, size and font, with no logic of its own. The event args only wrap a ButtonInfo reference
 * that the code raising the event supplies.
 */
using System;

namespace LANDEFEN.UI.CustomControls.CommonListView
{
	public class ListViewButtonClickEventArgs : System.EventArgs
	{
		/// <summary>
		/// The reference is stored as given, with no null check, so handlers see the same
		/// ButtonInfo object the raiser passed.
		/// </summary>
		public ListViewButtonClickEventArgs(ButtonInfo info) {
			mButtonInfo = info;
		}

		public ButtonInfo ButtonInfo {
			get {
				return mButtonInfo;
			}
		}

		private ButtonInfo mButtonInfo;
	}

	public class ButtonInfo {
		public string ToolTipText {
			get {
				return mToolTipText;
			}
			set {
				mToolTipText = value;
			}
		}
		public string ButtonText {
			get {
				return mButtonText;
			}
			set {
				mButtonText = value;
			}
		}

		public System.Windows.Forms.VisualStyles.PushButtonState ButtonState {
			get {
				return mButtonState;
			}
			set {
				mButtonState = value;
			}
		}

		public bool ButtonFocused {
			get {
				return mButtonFocused;
			}
			set {
				mButtonFocused = value;
			}
		}

		public bool ButtonLastClicked {
			get {
				return mButtonLastClicked;
			}
			set {
				mButtonLastClicked = value;
			}
		}

		public System.Drawing.Size ButtonSize {
			get {
				return mButtonSize;
			}
			set {
				mButtonSize = value;
			}
		}

		public System.Drawing.Font ButtonFont {
			get {
				return mButtonFont;
			}
			set {
				mButtonFont = value;
			}
		}

		private string mButtonText;
		/// <summary>
		/// Only the visual state gets an explicit start value; the strings and font start null, the
		/// size empty and both flags false.
		/// </summary>
		private System.Windows.Forms.VisualStyles.PushButtonState mButtonState = System.Windows.Forms.VisualStyles.PushButtonState.Normal;
		private bool mButtonFocused;
		private System.Drawing.Size mButtonSize;
		private System.Drawing.Font mButtonFont;
		private bool mButtonLastClicked;
		private string mToolTipText;
	}
}

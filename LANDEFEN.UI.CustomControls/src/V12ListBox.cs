/*
 * A list box that takes its colours from UIColorManager and forwards every IAutoLayoutControl
 * property and flag method to an AutoLayoutControl it creates for itself. It holds no layout state
 * of its own, so the show flag, location and size hints, flags and margins all live in that
 * helper.
 */
using System.Windows.Forms;


namespace LANDEFEN.UI.CustomControls {
	public class V12ListBox : ListBox, IAutoLayoutControl {
		public V12ListBox() {
			this.BackColor = UIColorManager.GetColor("ListBoxBackground");
			this.ForeColor = UIColorManager.GetColor("ListBoxForeground");
			// Created with no flags, before any caller can set hints or margins through the
			// forwarding properties.
			mAutoLayoutControl = new AutoLayoutControl (this, AutoLayoutControlFlags.None, false);
		}

		public bool ShowControl {
			get {
				return mAutoLayoutControl.ShowControl;
			}
			set {
				mAutoLayoutControl.ShowControl = value;
			}
		}

		public System.Drawing.Point LocationHint {
			get {
				return mAutoLayoutControl.LocationHint;
			}
			set {
				mAutoLayoutControl.LocationHint = value;
			}
		}
		public int LocationHintX {
			get {
				return mAutoLayoutControl.LocationHintX;
			}
			set {
				mAutoLayoutControl.LocationHintX = value;
			}
		}
		public int LocationHintY {
			get {
				return mAutoLayoutControl.LocationHintY;
			}
			set {
				mAutoLayoutControl.LocationHintY = value;
			}
		}

		public System.Drawing.Size SizeHint {
			get {
				return mAutoLayoutControl.SizeHint;
			}
			set {
				mAutoLayoutControl.SizeHint = value;
			}
		}
		public int SizeHintWidth {
			get {
				return mAutoLayoutControl.SizeHintWidth;
			}
			set {
				mAutoLayoutControl.SizeHintWidth = value;
			}
		}
		public int SizeHintHeight {
			get {
				return mAutoLayoutControl.SizeHintHeight;
			}
			set {
				mAutoLayoutControl.SizeHintHeight = value;
			}
		}

		public void SetFlag (AutoLayoutControlFlags flag) {
			mAutoLayoutControl.SetFlag (flag);
		}

		public void ClearFlag (AutoLayoutControlFlags flag) {
			mAutoLayoutControl.ClearFlag (flag);
		}

		public bool TestFlag (AutoLayoutControlFlags flag) {
			return mAutoLayoutControl.TestFlag (flag);
		}

		/// <summary>
		/// Margins are stored only in the helper; OptionListButton's popup list sets all four to 2.
		/// </summary>
		public int MarginLeft {
			get { return mAutoLayoutControl.MarginLeft; }
			set { mAutoLayoutControl.MarginLeft = value; }
		}

		public int MarginRight {
			get { return mAutoLayoutControl.MarginRight; }
			set { mAutoLayoutControl.MarginRight = value; }
		}

		public int MarginTop {
			get { return mAutoLayoutControl.MarginTop; }
			set { mAutoLayoutControl.MarginTop = value; }
		}

		public int MarginBottom {
			get { return mAutoLayoutControl.MarginBottom; }
			set { mAutoLayoutControl.MarginBottom = value; }
		}

		AutoLayoutControl mAutoLayoutControl;
	}
}

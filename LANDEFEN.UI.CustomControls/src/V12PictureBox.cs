/*
 * Picture box whose layout members (the show flag, location and size hints, flag set/clear/test
 * and four margins) all forward to a private AutoLayoutControl. That helper is created in the
 * constructor with this control as its owner. The box keeps no layout state of its own, so what
 * the hints and flags do is decided by the helper.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LANDEFEN.UI.CustomControls {
	public class V12PictureBox : PictureBox, IAutoLayoutControl {
		
		#region public members -------------------------------------------

		public bool ShowControl {
			get {
				return mAutoLayoutControl.ShowControl;
			}
			set {
				mAutoLayoutControl.ShowControl = value;
			}
		}

		/// <summary>
		/// LocationHint and its X and Y parts are separate forwards, and the helper decides how
		/// they relate.
		/// </summary>
		public Point LocationHint {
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

		public Size SizeHint {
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

		/// <summary>
		/// Flag methods pass straight through, so combining or testing several flags follows the
		/// helper's rules.
		/// </summary>
		public void SetFlag(AutoLayoutControlFlags flag) {
			mAutoLayoutControl.SetFlag(flag);
		}

		public void ClearFlag(AutoLayoutControlFlags flag) {
			mAutoLayoutControl.ClearFlag(flag);
		}

		public bool TestFlag(AutoLayoutControlFlags flag) {
			return mAutoLayoutControl.TestFlag(flag);
		}

		/// <summary>
		/// These four margins belong to the helper and are separate from the control's own Margin
		/// property.
		/// </summary>
		public int MarginLeft {
			get {
				return mAutoLayoutControl.MarginLeft;
			}

			set {
				mAutoLayoutControl.MarginLeft = value;
			}
		}

		public int MarginRight {
			get {
				return mAutoLayoutControl.MarginRight;
			}

			set {
				mAutoLayoutControl.MarginRight = value;
			}
		}

		public int MarginTop {
			get {
				return mAutoLayoutControl.MarginTop;
			}
			set {
				mAutoLayoutControl.MarginTop = value;
			}
		}

		public int MarginBottom {
			get {
				return mAutoLayoutControl.MarginBottom;
			}
			set {
				mAutoLayoutControl.MarginBottom = value;
			}
		}

		#endregion
		// -----------------------------------------------------------------



		#region constructors and destructor ------------------------------

		public V12PictureBox() : base() {
			// Every forwarding member dereferences this field. Creating the helper in the
			// constructor ensures it exists before any of them runs.
			mAutoLayoutControl = new AutoLayoutControl(this, 0, false);
		}

		#endregion
		// -----------------------------------------------------------------



		#region private members ------------------------------------------

		AutoLayoutControl mAutoLayoutControl;

		#endregion
		// -----------------------------------------------------------------
	}
}

using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
	/// <summary>
	/// TextBox that can auto layout itself.
	/// </summary>
	public class V12RichTextBox : RichTextBox, IAutoLayoutControl
	{
		/// <summary>
		/// Holds all layout state. Every layout member of this box only forwards to it.
		/// </summary>
		private AutoLayoutControl mAutoLayoutControl;

		public V12RichTextBox()
		{
			// Starts with no flags set. Flags such as Fixed can be added later through SetFlag.
			mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, false);
		}

		/// <summary>
		/// A flag to hide the control
		/// </summary>
		public bool ShowControl { get { return mAutoLayoutControl.ShowControl; } set { mAutoLayoutControl.ShowControl = value; } }

		/// <summary>
		/// Hints the location in LANDEFEN coordinate which can be used by layout logic, can be any number if
		/// the Fixed flag is set in the constructor or through the AutoLayoutControlFlags which can be
		/// set by calling the SetFlag(flag) method later
		/// </summary>
		public Point LocationHint { get { return mAutoLayoutControl.LocationHint; } set { mAutoLayoutControl.LocationHint = value; } }

		/// <summary>
		/// Hints the X location in LANDEFEN coordinate which can be used by layout logic, can be any number if
		/// the Fixed flag is set in the constructor or through the AutoLayoutControlFlags which can be
		/// set by calling the SetFlag(flag) method later
		/// </summary>
		public int LocationHintX { get { return mAutoLayoutControl.LocationHintX; } set { mAutoLayoutControl.LocationHintX = value; } }

		/// <summary>
		/// Hints the Y location in LANDEFEN coordinate which can be used by layout logic, can be any number if
		/// the Fixed flag is set in the constructor or through the AutoLayoutControlFlags which can be
		/// set by calling the SetFlag(flag) method later
		/// </summary>
		public int LocationHintY { get { return mAutoLayoutControl.LocationHintY; } set { mAutoLayoutControl.LocationHintY = value; } }

		/// <summary>
		/// Hints the size which can be used by layout logic, can be any number if
		/// the Fixed flag is set in the constructor or through the AutoLayoutControlFlags
		/// which can be set by calling the SetFlag(flag) method later
		/// </summary>
		public Size SizeHint { get { return mAutoLayoutControl.SizeHint; } set { mAutoLayoutControl.SizeHint = value; } }

		/// <summary>
		/// Hints the width portion of the size which can be used by layout logic, can be any number if
		/// the Fixed flag is set in the constructor or through the AutoLayoutControlFlags
		/// which can be set by calling the SetFlag(flag) method later
		/// </summary>
		public int SizeHintWidth { get { return mAutoLayoutControl.SizeHintWidth; } set { mAutoLayoutControl.SizeHintWidth = value; } }

		/// <summary>
		/// Hints the height portion of the size which can be used by layout logic, can be any number if
		/// the Fixed flag is set in the constructor or through the AutoLayoutControlFlags
		/// which can be set by calling the SetFlag(flag) method later
		/// </summary>
		public int SizeHintHeight { get { return mAutoLayoutControl.SizeHintHeight; } set { mAutoLayoutControl.SizeHintHeight = value; } }

		/// <summary>
		/// Set the flag that control this watched controller's various properties
		/// </summary>
		/// <param name="flag">one of AutoLayoutControlFlah enum</param>
		public void SetFlag(AutoLayoutControlFlags flag) { mAutoLayoutControl.SetFlag(flag); }

		/// <summary>
		/// Clear the flag that control this watched controller's various properties
		/// </summary>
		/// <param name="flag">one of AutoLayoutControlFlah enum</param>
		public void ClearFlag(AutoLayoutControlFlags flag) { mAutoLayoutControl.ClearFlag(flag); }

		/// <summary>
		/// Test the flag that control this watched controller's various properties
		/// </summary>
		/// <param name="flag">one of AutoLayoutControlFlah enum</param>
		/// <returns>true if the flag is set, false otherwise</returns>
		public bool TestFlag(AutoLayoutControlFlags flag) { return mAutoLayoutControl.TestFlag(flag); }

		/// <summary>
		/// Layout margins kept by the helper, separate from the Margin property inherited from
		/// Control.
		/// </summary>
		public int MarginLeft { get { return mAutoLayoutControl.MarginLeft; } set { mAutoLayoutControl.MarginLeft = value; } }
		public int MarginRight { get { return mAutoLayoutControl.MarginRight; } set { mAutoLayoutControl.MarginRight = value; } }
		public int MarginTop { get { return mAutoLayoutControl.MarginTop; } set { mAutoLayoutControl.MarginTop = value; } }
		public int MarginBottom { get { return mAutoLayoutControl.MarginBottom; } set { mAutoLayoutControl.MarginBottom = value; } }
	}

} // namespace

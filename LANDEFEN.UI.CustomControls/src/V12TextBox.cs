/*
 * Text box that takes its colors from UIColorManager when it is built and selects all its text
 * whenever it gets focus. Every IAutoLayoutControl member is passed straight to one
 * AutoLayoutControl helper made in the constructor, so the box stores none of the hints, margins
 * or flags itself.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls
{
    /// <summary>
    /// Text box using the editable text colors that passes every layout member to an
    /// AutoLayoutControl helper, so it takes part in auto layout like the other controls.
    /// </summary>
    public class V12TextBox : TextBox, IAutoLayoutControl
    {
        /// <summary>
        /// Assigned only in the constructor and private, so every forwarding member below reads and
        /// writes this one helper, and none of them checks it for null.
        /// </summary>
        private AutoLayoutControl mAutoLayoutControl;
		/// <summary>
		/// Colors are set once here; later theme changes do not recolor boxes already made.
		/// </summary>
		public V12TextBox()
		{					
			BackColor = UIColorManager.GetColor("EditableTextBackground");
			ForeColor = UIColorManager.GetColor("EditableTextForeground");
            // The helper is given this box and AutoLayoutControlFlags.None; it must exist before
            // any layout member is touched, since each one uses it directly.
            mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, false);										  						  
		}
		/// <summary>
		/// Selects everything on focus so typing replaces the whole entry.
		/// </summary>
		protected override void OnGotFocus(EventArgs args)
		{
			// The base call comes first, so GotFocus handlers run before the selection, and any
			// text they set is then selected too.
			base.OnGotFocus(args);
			// SliderButton's edit box inherits this, so focusing it selects the number, and
			// pressing Enter there selects it again after the commit.
			this.SelectAll();
		}
		#region IAutoLayoutControl Members

        /// <summary>
        /// The box does not tie ShowControl to Visible; the value only goes to the helper.
        /// </summary>
        public bool ShowControl
        {
            get { return mAutoLayoutControl.ShowControl; }
            set { mAutoLayoutControl.ShowControl = value; }
        }

        public Point LocationHint
        {
            get { return mAutoLayoutControl.LocationHint; }
            set { mAutoLayoutControl.LocationHint = value; }
        }

        public int LocationHintX
        {
            get { return mAutoLayoutControl.LocationHintX; }
            set { mAutoLayoutControl.LocationHintX = value; }
        }

        public int LocationHintY
        {
            get { return mAutoLayoutControl.LocationHintY; }
            set { mAutoLayoutControl.LocationHintY = value; }
        }

        public Size SizeHint
        {
            get { return mAutoLayoutControl.SizeHint; }
            set { mAutoLayoutControl.SizeHint = value; }
        }

        public int SizeHintWidth
        {
            get { return mAutoLayoutControl.SizeHintWidth; }
            set { mAutoLayoutControl.SizeHintWidth = value; }
        }

        public int SizeHintHeight
        {
            get { return mAutoLayoutControl.SizeHintHeight; }
            set { mAutoLayoutControl.SizeHintHeight = value; }
        }

        public void SetFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.SetFlag(flag);
        }

        public void ClearFlag(AutoLayoutControlFlags flag)
        {
            mAutoLayoutControl.ClearFlag(flag);
        }

        public bool TestFlag(AutoLayoutControlFlags flag)
        {
            return mAutoLayoutControl.TestFlag(flag);
        }

        public int MarginLeft
        {
            get { return mAutoLayoutControl.MarginLeft; }
            set { mAutoLayoutControl.MarginLeft = value; }
        }

        public int MarginRight
        {
            get { return mAutoLayoutControl.MarginRight; }
            set { mAutoLayoutControl.MarginRight = value; }
        }

        public int MarginTop
        {
            get { return mAutoLayoutControl.MarginTop; }
            set { mAutoLayoutControl.MarginTop = value; }
        }

        public int MarginBottom
        {
            get { return mAutoLayoutControl.MarginBottom; }
            set { mAutoLayoutControl.MarginBottom = value; }
        }
		#endregion
	}
}
